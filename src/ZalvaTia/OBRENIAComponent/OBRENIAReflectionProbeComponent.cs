/*
 * Declares a detect type (None = -1, Static = 0, Dynamic) and a probe component whose
 * GetPNGBinaryList returns a list of byte arrays.
 */
using System.Collections.Generic;
using ZalvaTia.OBRENIA;

namespace ZalvaTia.OBRENIAComponent
{
    public enum EHEOReflectionProbeDetectType
    {
        None = -1,
        Static = 0,
        Dynamic,
    }
    public interface IHEOReflectionProbeDetectTypeComponent : IHEOComponent
    {
        EHEOReflectionProbeDetectType m_ObjectType { get; set; }
    }

    public interface IHEOReflectionProbeComponent : IHEOComponent
    {
        List<byte[]> GetPNGBinaryList();
    }
}
