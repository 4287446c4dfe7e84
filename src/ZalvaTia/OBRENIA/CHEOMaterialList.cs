/*
 * Builds the deduplicated material table for a node list and writes it as a count followed by each
 * material's record. Each distinct material instance is cloned and initialised with the UV
 * scroller of the first node that uses it. Indices are looked up by the original instance, not the
 * clone.
 */
using System;
using System.IO;
using System.Numerics;
using System.Collections.Generic;

using ZalvaTia.OBRENIAComponent;

namespace ZalvaTia.OBRENIA
{
    // マテリアルリスト
    public class CHEOMaterialList
    {
        /// <summary>
        /// Nodes are visited in list order, so the first node holding a material decides both its
        /// index and its scroller.
        /// </summary>
        public CHEOMaterialList(CHEONodeList obreniaNodeList)
        {
            foreach (CHEONode node in obreniaNodeList.m_List)
            {
                AddMaterials(node.m_Materials, node.m_HEOUVScroller);
            }
        }
        /// <summary>
        /// Returns -1 for null or for an instance never added. Lookup uses reference identity,
        /// because the class does not override Equals.
        /// </summary>
        public int GetIndex(CHEOMaterial material)
        {
            if (material == null)
            {
                return -1;
            }
            if (!m_IndexTable.ContainsKey(material))
            {
                return -1;
            }
            return m_IndexTable[material];
        }
        private void AddMaterials(CHEOMaterial[] materials, IHEOUVScrollerComponent obreniaUVScroller)
        {
            if (materials == null || materials.Length == 0)
            {
                return;
            }
            foreach (CHEOMaterial material in materials)
            {
                if (material == null)
                {
                    continue;
                }
                AddMaterial(material, obreniaUVScroller);
            }
        }
        private void AddMaterial(CHEOMaterial material, IHEOUVScrollerComponent obreniaUVScroller)
        {
            if (material == null)
            {
                return;
            }
            if (m_IndexTable.ContainsKey(material))
            {
                return;
            }
            // The index is recorded under the original before cloning, and it equals the clone's
            // position in m_List.
            m_IndexTable.Add(material, m_List.Count);

            // Working on a clone keeps InitUsedProperty and Write from changing the node's own
            // material fields, although the property maps stay shared.
            CHEOMaterial addmaterial = (CHEOMaterial)material.Clone();
            addmaterial.InitUsedProperty(obreniaUVScroller);

            m_List.Add(addmaterial);
        }

        /// <summary>
        /// The int count comes first, then each record in index order, so positions match the
        /// indices handed out by GetIndex.
        /// </summary>
        public void Write(BinaryWriter writer, CHEOTextureList obreniaTextureList)
        {
            writer.Write(m_List.Count);
            foreach (CHEOMaterial material in m_List)
            {
                material.Write(writer, obreniaTextureList);
            }
        }

        public List<CHEOMaterial> m_List { get; private set; } = new List<CHEOMaterial>();
        /// <summary>
        /// Maps the original instances to their positions in m_List.
        /// </summary>
        Dictionary<CHEOMaterial, int> m_IndexTable = new Dictionary<CHEOMaterial, int>();
    }
}
