/*
 * Pairs four bone indexes with four matching weights, each packed into a Vector4 and set by the
 * constructor.
 */
using System.Numerics;

namespace ZalvaTia.Common
{
    public struct HELBoneWeight
    {
        internal Vector4 m_BoneIndexes { get; set; }
        internal Vector4 m_Weights { get; set; }

        public HELBoneWeight(Vector4 boneIndexes, Vector4 weights)
        {
            m_BoneIndexes = boneIndexes;
            m_Weights = weights;
        }
    }
}
