/*
 * Carries one mesh's per-vertex data, index arrays and blend shape names, plus optional
 * Draco-compressed primitives. The full constructor stores the caller's lists by reference, so
 * later changes to those lists show through here. The parameterless constructor leaves every list
 * empty and every count zero.
 */
using System;
using System.Collections.Generic;
using System.Numerics;

namespace ZalvaTia.Common
{
    /// <summary>
    /// One compressed primitive: its index and vertex counts, the encoded bytes, and a pair of
    /// values for each HELVertexAttribute key.
    /// </summary>
    public struct HELDracoPrimitive
    {
        public UInt32 indexCount;
        public UInt32 vertexCount;
        public byte[] data;
        public Dictionary<HELVertexAttribute,(UInt32, int)> vertexAttributes;
    }

    public class HELVertexBuffer
    {
        /// <summary>
        /// The counts are stored as given and are not compared with the list lengths.
        /// </summary>
        internal int subMeshCount { get; set; }
        internal int blendShapeCount { get; set; }
        internal int vertexCount { get; set; }
        internal List<Vector3> vertices { get; set; } = new List<Vector3>();
        internal List<Vector3> normals { get; set; } = new List<Vector3>();
        internal List<Vector4> tangents { get; set; } = new List<Vector4>();
        internal List<Vector2> uv { get; set; } = new List<Vector2>();
        internal List<Vector2> uv2 { get; set; } = new List<Vector2>();
        internal List<HELColor> colors { get; set; } = new List<HELColor>();
        internal List<HELBoneWeight> boneweights { get; set; } = new List<HELBoneWeight>();
        internal List<int[]> indices { get; set; } = new List<int[]>();
        private List<string> blendShapeNameList { get; set; } = new List<string>();

        public bool useDracoComp;
        public List<HELDracoPrimitive> DracoPrimitiveList = new List<HELDracoPrimitive>();

        public HELVertexBuffer OriginVertexBuffer;


        public HELVertexBuffer()
        {
            

        }

        public HELVertexBuffer(List<Vector3> v, List<Vector3> n, List<Vector4> t, List<Vector2> texcoord1, List<Vector2> texcoord2, List<HELColor> col, List<HELBoneWeight> boneweights_, 
            int subMeshCount_, List<int[]> indices_, int blendShapeCount_, int vertexCount_, List<string> blendShapeNameList_)
        {
            this.vertices = v;
            this.normals = n;
            this.tangents = t;
            this.uv = texcoord1;
            this.uv2 = texcoord2;
            this.colors = col;
            this.boneweights = boneweights_;
            this.subMeshCount = subMeshCount_;
            this.indices = indices_;
            this.blendShapeCount = blendShapeCount_;
            this.vertexCount = vertexCount_;
            this.blendShapeNameList = blendShapeNameList_;
        }
        /// <summary>
        /// Returns an empty string for any index outside 0 to Count-1, such as -1 or Count. A null
        /// name list passed to the constructor makes this throw instead.
        /// </summary>
        public string GetBlendShapeName(int shapeIndex)
        {
            string shapeName = String.Empty;
            if (shapeIndex >= 0 && shapeIndex < this.blendShapeNameList.Count)
            {
                shapeName = this.blendShapeNameList[shapeIndex];
            }
            return shapeName;
        }
    }
}
