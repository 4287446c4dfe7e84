/*
 * The alpha animation component exposes a single enabled flag.
 */
using ZalvaTia.OBRENIA;

namespace ZalvaTia.OBRENIAComponent
{
    public interface IHEOAlphaAnimationComponent : IHEOComponent
    {
        bool m_Enabled { get; set; }
    }
}
