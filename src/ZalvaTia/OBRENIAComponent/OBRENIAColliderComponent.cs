/*
 * Enums and a component interface for collider settings: type, shape, target and grounding mode,
 * plus physics values such as mass, restitution and cross-over rate.
 */
using System.Numerics;
using ZalvaTia.OBRENIA;

namespace ZalvaTia.OBRENIAComponent
{
    public enum EHEOColliderType
    {
        Collider = 0,
        Clickable = 1,
        Area = 2,
        Occlusion = 3,
        ReflectionProbe = 4,
        InView = 5,
        Portal = 6,
    }

    public enum EHEOColliderShape
    {
        None = -1,
        Box = 0,
        Sphere = 1,
        Mesh = 2,
        Capsule = 3,
        Cylinder = 4,
    }

    public enum EHEOGroundingDetectionMode
    {
        Auto = 0,
        Enable = 1,
        Disable = 2,
    }

    public enum EHEOColliderTarget
    {
        All = -1,
        AvatarOnly = 0,
        SelfPlayerOnly = 1,
    }

    /// <summary>
    /// The flag bits are distinct powers of two, so they can be combined with bitwise OR. Their
    /// values differ from EHEOColliderTarget, where All is -1, so casting one to the other does not
    /// keep the meaning.
    /// </summary>
    enum EHEOColliderTargetFlagBits
    {
        All     = 0x01,
        Avatar  = 0x02,
        Camera  = 0x04,
        SelfPlayer = 0x08
    };

    public interface IHEOColliderComponent : IHEOComponent
    {
        EHEOColliderType m_ColliderType { get; set; }
        EHEOColliderTarget m_ColliderTarget { get; set; }
        bool m_UsePhysics { get; set; }
        bool m_Fixed { get; set; }
        bool m_EnableBody { get; set; }
        float m_Mass { get; set; }
        float m_Restitution { get; set; }
        bool m_AllowCrossOver { get; set; }
        float m_CrossOverRate { get; set; }
        float m_ExtrudeSpeed { get; set; }
        EHEOGroundingDetectionMode m_GroundingDetection { get; set; }
    }
}
