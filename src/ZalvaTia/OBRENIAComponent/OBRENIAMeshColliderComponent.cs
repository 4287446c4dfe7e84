/*
 * Adds no members to IHEOComponent; implementing it marks the component's kind.
 */
using ZalvaTia.OBRENIA;

namespace ZalvaTia.OBRENIAComponent
{
    public interface IHEOMeshColliderComponent : IHEOComponent
    {
    }
}
