/*
 * Collects the distinct textures of a material list and gives each a stable index, used both to
 * look textures up and to write them. The constructor adds each material's textures in order and
 * drops repeats by source path. GetIndex returns the same position that Write later passes as the
 * export index, so index 0 is exported as 000.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ZalvaTia.OBRENIA
{
    public class CHEOTextureList
    {
        private List<CHEOTexture> m_List = new List<CHEOTexture>();
        private Dictionary<string, int> m_IndexTable = new Dictionary<string, int>();

        /// <summary>
        /// texture0 to texture2 are passed straight through because AddTexture ignores null;
        /// texture3 to texture6 are null-checked here, with the same effect.
        /// </summary>
        public CHEOTextureList(CHEOMaterialList obreniaMaterialList)
        {
            foreach(var material in obreniaMaterialList.m_List)
            {
                AddTexture(material.texture0);
                AddTexture(material.texture1);
                AddTexture(material.texture2);
                if(material.texture3 != null)
                {
                    AddTexture(material.texture3);
                }
                if(material.texture4 != null)
                {
                    AddTexture(material.texture4);
                }
                if(material.texture5 != null)
                {
                    AddTexture(material.texture5);
                }
                if(material.texture6 != null)
                {
                    AddTexture(material.texture6);
                }

            }
        }
        /// <summary>
        /// Returns -1 for a null texture or a path never added. Matching is by path alone, so a
        /// texture with another wrap mode but the same path gets the existing index.
        /// </summary>
        public int GetIndex(CHEOTexture texture)
        {
            if(texture == null)
            {
                return -1;
            }

            if(!m_IndexTable.ContainsKey(texture.m_TexPath))
            {
                return -1;
            }
            return m_IndexTable[texture.m_TexPath];
        }

        private void AddTexture(CHEOTexture texture)
        {
            if (texture == null)
            {
                return;
            }

            // The first texture for a path wins; later ones with that path are dropped, whatever
            // their wrap mode.
            if (m_IndexTable.ContainsKey(texture.m_TexPath))
            {
                return;
            }

            // The index is the count before adding, so indices run 0, 1, 2 in insertion order.
            m_IndexTable.Add(texture.m_TexPath, m_List.Count);
            m_List.Add((CHEOTexture)texture.Clone());
        }

        public void Write(BinaryWriter writer, string exportFolderName, string textureSampleFolderName, List<string> SampleTextureFileNameList)
        {
            writer.Write(m_List.Count);

            for(int i=0; i < m_List.Count; i++)
            {
                m_List[i].Write(writer, i, exportFolderName, textureSampleFolderName, SampleTextureFileNameList);
            }
        }
    }
}
