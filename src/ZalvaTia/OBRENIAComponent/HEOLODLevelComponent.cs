/*
 * LOD0 to LOD7 map to 0 to 7, with ALL at 8 and NONE at 9. The interface holds the chosen export
 * level.
 */
using ZalvaTia.OBRENIA;

namespace ZalvaTia.OBRENIAComponent
{
    public enum LODLevel
    {
        LOD0 = 0,
        LOD1,
        LOD2,
        LOD3,
        LOD4,
        LOD5,
        LOD6,
        LOD7,
        ALL,
        NONE,
    }

    public interface IHEOLODLevelComponent : IHEOComponent
    {
        LODLevel m_ExportLODLevel { get; set; }
    }
}
