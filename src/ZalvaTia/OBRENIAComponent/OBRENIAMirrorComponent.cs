/*
 * The mirror component exposes a single flag that turns the mirror on.
 */
using ZalvaTia.OBRENIA;

namespace ZalvaTia.OBRENIAComponent
{
    public interface IHEOMirrorComponent : IHEOComponent
    {
        bool   m_EnableMirror {get; set;}
    }
}
