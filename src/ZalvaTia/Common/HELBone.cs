/*
 * Holds one bone's name, bind-pose matrix and integer instance ID; only the constructor can set
 * the ID.
 */
using System.Numerics;

namespace ZalvaTia.Common
{
    public class HELBone
    {
        public string name { get; set; }
        public Matrix4x4 bindPoseMatrix { get; set; }
        public int bone_GameobjectInstanceID { get; private set; }

        public HELBone(string n, Matrix4x4 mat, int boneID)
        {
            this.name = n;
            this.bindPoseMatrix = mat;
            this.bone_GameobjectInstanceID = boneID;
        }
    }
}
