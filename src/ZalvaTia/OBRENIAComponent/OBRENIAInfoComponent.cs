/*
 * The info component holds the list of blend shape source-to-destination name pairs.
 */
using System.Collections.Generic;
using ZalvaTia.OBRENIA;

namespace ZalvaTia.OBRENIAComponent
{
    public interface IHEOInfoComponent : IHEOComponent
    {
        List<OBRENIABlendShapeTransName> m_BlendShapeTransNameTable { get; set; }
    }
}
