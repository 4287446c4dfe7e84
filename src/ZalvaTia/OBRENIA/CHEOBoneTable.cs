/*
 * Maps humanoid bones to node-table indices from the animator's stored isHuman flag and
 * HumanoidBoneTable. Write emits a count, then (bone, node) int pairs in ascending bone order,
 * because the table is sorted. Index it against the same node list that is exported.
 */
using System.Collections.Generic;
using System.IO;
using ZalvaTia.Common;
using ZalvaTia.OBRENIAComponent;

namespace ZalvaTia.OBRENIA
{
    /// <summary>
    /// Humanoid のボーンとノードテーブルのインデックスの対応表
    /// </summary>
    public class CHEOBoneTable
    {
        private SortedDictionary<OBRENIAHumanBodyBones, int> m_BoneNodeIndexTable = new SortedDictionary<OBRENIAHumanBodyBones, int>();

        public CHEOBoneTable(CHEONodeList obreniaNodeList, IHEOAnimatorComponent animator)
        {
            // With no animator, or isHuman unset or false, the table stays empty and Write emits
            // only a zero count.
            if (animator == null || animator.InternalDataStorage.Get<bool>("isHuman") == false)
            {
                return;
            }

            var HumanoidBoneTable = animator.InternalDataStorage.Get<Dictionary<HELTransform, OBRENIAHumanBodyBones>>("HumanoidBoneTable");
            foreach (var bone in HumanoidBoneTable)
            {
                int nodeIndex = obreniaNodeList.GetIndex(bone.Key.gameobjectInstanceID);
                if (nodeIndex != -1)    // 出力するツリーに無いボーンは除く
                {
                    // Indexer assignment means that when two transforms name the same bone, the
                    // later one's node wins without throwing.
                    m_BoneNodeIndexTable[bone.Value] = nodeIndex;
                }
            }
        }

        public void Write(BinaryWriter writer)
        {
            writer.Write(m_BoneNodeIndexTable.Count);
            foreach (var bone in m_BoneNodeIndexTable)
            {
                writer.Write((int)bone.Key);
                writer.Write(bone.Value);
            }
        }
    }
}
