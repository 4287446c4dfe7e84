/*
 * Pairs a source blend shape name with the destination name it maps to.
 */
using System.Numerics;
using ZalvaTia.OBRENIA;

namespace ZalvaTia.OBRENIAComponent
{
    public struct OBRENIABlendShapeTransName
    {
        public string SrcName { get; set; }
        public string DestName { get; set; }
    }
}
