/*
 * Lightmap component contract: the per-index PNG paths and the encode type that CHEOLightmapList
 * reads.
 */
using System.Collections.Generic;
using ZalvaTia.OBRENIA;

namespace ZalvaTia.OBRENIAComponent
{
    public interface IHEOLightmapComponent : IHEOComponent
    {
        /// <summary>
        /// LightmapIndex ごとのPNGファイルのパス
        /// </summary>
        Dictionary<int, string> m_LightmapTexturePathTable { get; set; }
        LightMapEncodeType m_EncodeType { get; set; }
    }
}
