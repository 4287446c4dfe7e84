/*
 * Holds five mesh-compression settings: an on/off flag and quantization values for positions,
 * normals, texture coordinates and colors. It also provides three shared presets. The only
 * constructor sets every value, so the property initializers are always overwritten.
 */
namespace ZalvaTia.OBRENIA
{
    public class OBRENIADracoSettings
    {
        public bool Enabled { get; set; } = true;
        public int  PositionQuantization { get; set; } = k_DefaultPositionQuantization;
        public int  NormalQuantization { get; set; } = k_DefaultNormalQuantization;
        public int  TexCoordQuantization { get; set; } = k_DefaultTexCoordQuantization;
        public int  ColorQuantization { get; set; } = k_DefaultColorQuantization;

        public const int k_DefaultPositionQuantization = 14;
        public const int k_DefaultNormalQuantization = 10;
        public const int k_DefaultTexCoordQuantization = 12;
        public const int k_DefaultColorQuantization = 8;

        public OBRENIADracoSettings(bool _Enabled, int _PositionQuantization, int _NormalQuantization, int _TexCoordQuantization, int _ColorQuantization)
        {
            Enabled = _Enabled;
            PositionQuantization = _PositionQuantization;
            NormalQuantization = _NormalQuantization;
            TexCoordQuantization = _TexCoordQuantization;
            ColorQuantization = _ColorQuantization;
        }

        /// <summary>
        /// The presets are static readonly references whose properties have public setters, so
        /// changing a property on Default, Low or High changes it for every user. Each Low value is
        /// below Default, and each High value is above it.
        /// </summary>
        static public readonly OBRENIADracoSettings Default = new OBRENIADracoSettings(true, k_DefaultPositionQuantization, k_DefaultNormalQuantization, k_DefaultTexCoordQuantization, k_DefaultColorQuantization);
        static public readonly OBRENIADracoSettings Low = new OBRENIADracoSettings(true, 8, 6, 6, 6);
        static public readonly OBRENIADracoSettings High = new OBRENIADracoSettings(true, 16, 14, 14, 12);
    }
}
