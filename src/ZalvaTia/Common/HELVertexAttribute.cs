/*
 * Numbers the vertex buffer attributes from 0 upward; the tests expect these ints first in each
 * Draco attribute record.
 */
namespace ZalvaTia.Common
{
    /// <summary>
    /// 頂点バッファが持つ属性の種類
    /// </summary>
    public enum HELVertexAttribute
    {
        Position = 0,
        Normal,
        Tangent,
        TexCoord0,
        TexCoord1,
        Color,
        BlendWeight,
        BlendIndices,
    }
}
