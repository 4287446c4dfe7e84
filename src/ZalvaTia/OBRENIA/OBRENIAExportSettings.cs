/*
 * Export options held as two boolean switches, both on unless a caller turns them off.
 */
namespace ZalvaTia.OBRENIA
{
    public class OBRENIAExportSettings
    {
        /// <summary>
        /// 同一GameObject名のBoneについて、連番をつける
        /// </summary>
        public bool RenameBonesWithSameName { get; set; } = true;

        public bool NormalizedBone { get; set; } = true;

    }
}
