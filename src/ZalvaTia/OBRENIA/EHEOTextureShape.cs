/*
 * Distinguishes two texture shapes: a flat 2D texture or a cube.
 */
namespace ZalvaTia.OBRENIA
{
    public enum EHEOTextureShape
    {
        Texture2D,
        Cube,
    }
}
