using ZalvaTia.OBRENIA;

namespace ZalvaTia.OBRENIAComponent
{
    /// <summary>
    /// Animator ("isHuman", "HumanoidBoneTable" は InternalDataStorage に持つ)
    /// </summary>
    public interface IHEOAnimatorComponent : IHEOComponent
    {
    }
}
