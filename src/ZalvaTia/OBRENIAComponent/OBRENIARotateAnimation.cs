/*
 * The rotate animation component stores its rotation per second for each axis as a Vector3.
 */
using System.Numerics;
using ZalvaTia.OBRENIA;

namespace ZalvaTia.OBRENIAComponent
{
    public interface IHEORotateAnimationComponent : IHEOComponent
    {
        Vector3 m_RotatePerSec { get; set; }
    }
}
