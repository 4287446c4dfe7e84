namespace HELMediator
{
    /// <summary>
    /// 動的コライダーの接地判定
    /// </summary>
    public enum EHEODynamicColliderGrounding
    {
        Quick = 0,
    }
}
