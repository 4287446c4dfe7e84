/*
 * The Draco component exposes the same five settings as OBRENIADracoSettings: the enabled flag and
 * four quantization values.
 */
using ZalvaTia.OBRENIA;

namespace ZalvaTia.OBRENIAComponent
{
    public interface IHEODracoComponent : IHEOComponent
    {
        bool     Enabled { get; set; }
        int      PositionQuantization { get; set; }
        int      NormalQuantization { get; set; }
        int      TexCoordQuantization { get; set; }
        int      ColorQuantization { get; set; }
    }
}
