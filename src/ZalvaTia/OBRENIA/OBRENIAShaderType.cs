/*
 * Internal shader kinds. None is -1, Standard is 0, and the rest count up in order.
 */
namespace ZalvaTia.OBRENIA
{
    internal enum EHEOShaderType
    {
        None = -1,
        Standard = 0,
        MToon,
        UTS,
        WaterPlane,
        Empty0,
        Unlit,
        Fur,
        AutodeskInteractive,
        UnlitWF,
    }
}
