/*
 * Light map encodings, blend modes and outline width types, each numbered from zero in declaration
 * order.
 */
using System.Numerics;

namespace ZalvaTia.OBRENIA
{
    public enum LightMapEncodeType
    {
        dLDR    = 0,
        RGBM    = 1,
        HDR     = 2
    };


    internal enum EHEOBlendMode
    {
        Opaque = 0,
        Cutout,
        Fade,
        Transparent,
    }

    internal enum EHEOOutlineWidthType
    {
        None = 0,
        WorldCoordinate,
        ScreenCoordinate,
    }
}
