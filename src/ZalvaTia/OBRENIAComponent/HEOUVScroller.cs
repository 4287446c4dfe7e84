/*
 * The UV scroller component exposes a wait time, a scroll time and a list of UV steps.
 */
using System.Collections.Generic;
using System.Numerics;
using ZalvaTia.OBRENIA;

namespace ZalvaTia.OBRENIAComponent
{
    public interface IHEOUVScrollerComponent : IHEOComponent
    {
        float m_WaitTime { get; set; }
        float m_ScrollTime { get; set; }
        List<Vector2> m_StepUVList { get; set; }
    }
}
