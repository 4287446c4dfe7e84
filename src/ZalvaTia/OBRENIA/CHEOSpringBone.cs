using System.Collections.Generic;
using System.Numerics;

namespace ZalvaTia.OBRENIA
{
    /// <summary>
    ///     Spring Bone情報を保持するクラス
    /// </summary>
    public class CHEOSpringBone
    {
        /// <summary>
        ///     SpringBoneのルート設定
        /// </summary>
        public List<int> RootBoneIDList { get; set; } = new List<int>();

        /// <summary>
        ///     SpringBoneの剛性
        /// </summary>
        public float StiffnessForce { get; set; }

        /// <summary>
        ///     SpringBoneの当たり判定
        /// </summary>
        public Dictionary<int, List<(Vector3 center, float radius)>> ColliderGroups { get; set; } =
            new Dictionary<int, List<(Vector3 center, float radius)>>();

        /// <summary>
        ///     SpringBoneの重力
        /// </summary>
        public float GravityPower { get; set; }

        /// <summary>
        ///     SpringBoneの空気抵抗
        /// </summary>
        public float DragForce { get; set; }

        /// <summary>
        ///     SpringBoneの当たり判定の大きさ
        /// </summary>
        public float HitRadius { get; set; }

    }
}
