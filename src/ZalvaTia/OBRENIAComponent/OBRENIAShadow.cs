/*
 * The shadow component holds two flags: whether the object casts shadows and whether it receives
 * them.
 */
using ZalvaTia.OBRENIA;

namespace ZalvaTia.OBRENIAComponent
{
    public interface IHEOShadowComponent : IHEOComponent
    {
        bool m_IsShadowCaster { get; set; }
        bool m_IsShadowReceiver { get; set; }
    }
}
