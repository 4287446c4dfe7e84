/*
 * Contract for texture data that reads out as a list of byte arrays.
 */
using System.Collections.Generic;

namespace ZalvaTia.Interface
{
    public interface IHEOTextureData
    {
        List<byte[]> ReadBinaryList();
    }
}
