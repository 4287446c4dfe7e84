/*
 * Collects the distinct lightmap indices used by renderers, in node-list order. Write emits the
 * count, the encode type, and one exported texture name per entry. Output positions follow first
 * appearance, so FindLightmapIndexToOutputIndex gives the position at which Write places a source
 * index's texture.
 */
using System.Collections.Generic;
using System.IO;
using ZalvaTia.OBRENIAComponent;

namespace ZalvaTia.OBRENIA
{
    public class CHEOLightmapList
    {
        private IHEOLightmapComponent m_OBRENIALightmap = null;

        // 出力インデックス順の LightmapIndex
        private List<int> m_LightmapIndexList = new List<int>();

        public CHEOLightmapList(CHEONodeList obreniaNodeList, IHEOLightmapComponent obreniaLightmap)
        {
            m_OBRENIALightmap = obreniaLightmap;
            if (m_OBRENIALightmap == null)
            {
                return; // Lightmap は出力しない
            }

            // Index -1 and repeats are skipped: for renderers using 3, 1, 3 and -1 the list
            // becomes [3, 1], so 3 outputs as 0 and 1 as 1.
            foreach (var node in obreniaNodeList.m_List)
            {
                if (node.m_Renderer != null && node.m_Renderer.m_LightmapIndex != -1 && m_LightmapIndexList.Contains(node.m_Renderer.m_LightmapIndex) == false)
                {
                    m_LightmapIndexList.Add(node.m_Renderer.m_LightmapIndex);
                }
            }
        }

        // 出力しない LightmapIndex なら -1
        public int FindLightmapIndexToOutputIndex(int lightmapIndex)
        {
            // Gives -1 for any index that was not collected, which is every index when no lightmap
            // component was given.
            return m_LightmapIndexList.IndexOf(lightmapIndex);
        }

        public void Write(BinaryWriter writer, string exportFolderName, string textureSampleFolderName, List<string> SampleLightmapFileNameList)
        {
            writer.Write(m_LightmapIndexList.Count);
            // Without a lightmap component the count is 0 and dLDR is written, so the loop below
            // never reads the null component.
            writer.Write((int)(m_OBRENIALightmap != null ? m_OBRENIALightmap.m_EncodeType : LightMapEncodeType.dLDR));

            for (int i = 0; i < m_LightmapIndexList.Count; i++)
            {
                var texture = new CHEOTexture(m_OBRENIALightmap.m_LightmapTexturePathTable[m_LightmapIndexList[i]], EHEOTextureWrapMode.Clamp);
                // Names use the output position with three digits, e.g. lightmap_000, not the
                // source index.
                string exportTextureName = texture.Export(string.Format("lightmap_{0:D3}", i), exportFolderName, textureSampleFolderName, SampleLightmapFileNameList);
                writer.Write(exportTextureName.ToCharArray());
                writer.Write('\0');   // NULL文字
            }
        }
    }
}
