/*
 * Holds a color as four float channels, r, g, b and a, which the constructor sets together or
 * callers set one at a time.
 */
namespace ZalvaTia.Common
{
    public struct HELColor
    {
        public float r { get; set; }
        public float g { get; set; }
        public float b { get; set; }
        public float a { get; set; }

        public HELColor(float r_, float g_, float b_, float a_)
        {
            r = r_;
            g = g_;
            b = b_;
            a = a_;
        }
    }
}
