/*
 * Key pairing a mesh ID with an ordered array of material IDs, compared by contents rather than by
 * array reference.
 */
using System;

namespace ZalvaTia.OBRENIA
{
    /// <summary>
    /// meshIDとマテリアルIDのリストの組をキーとする
    /// </summary>
    public class CMeshMaterialsKey : IEquatable<CMeshMaterialsKey>
    {
        public int meshID;
        public int[] materialIDs;

        public CMeshMaterialsKey(int meshID, int[] materialIDs)
        {
            this.meshID = meshID;
            this.materialIDs = materialIDs;
        }

        public bool Equals(CMeshMaterialsKey other)
        {
            if (other == null)
            {
                return false;
            }
            if (meshID != other.meshID)
            {
                return false;
            }
            // Arrays must match in length and element order, so [1,2] and [2,1] make different
            // keys.
            if (materialIDs.Length != other.materialIDs.Length)
            {
                return false;
            }
            for (int i = 0; i < materialIDs.Length; i++)
            {
                if (materialIDs[i] != other.materialIDs[i])
                {
                    return false;
                }
            }
            return true;
        }

        public override int GetHashCode()
        {
            int result = meshID;
            // A null array leaves the hash as the mesh ID alone.
            if (materialIDs != null)
            {
                foreach (var id in materialIDs)
                {
                    // Folds each ID in with a factor of 31; for example, mesh 2 with materials
                    // [5,7] gives 2*31+5=67, then 67*31+7=2084, and large values wrap in the
                    // default unchecked context.
                    result = (result * 31) + id;
                }
            }
            return result;
        }

    }
}
