/*
 * Serializes meshes into a binary stream: CHEOMeshList collects one shallow-copied CHEOMesh for
 * each distinct pairing of mesh and material array found on the nodes, and its Write emits the
 * list count followed by each mesh. For each mesh, Write asks the renderer to build a vertex
 * buffer, then writes a compression flag, then either Draco primitives or raw per-vertex streams,
 * then a bounding box, then raw submesh indices, and last the blend-shape deltas. Bones are mapped
 * to node-table indices before the buffer is built, so the vertex bone references point into the
 * node list.
 */
using ZalvaTia.Common;
using ZalvaTia.Debug;
using ZalvaTia.OBRENIAComponent;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Threading.Tasks;

namespace ZalvaTia.OBRENIA
{
    /// <summary>
    /// Holds what is needed to serialize one renderer's mesh. It supports shallow cloning so that a
    /// deduplicating list can keep its own copy.
    /// </summary>
    public class CHEOMesh : ICloneable
    {
        /// <summary>
        /// This stays null after the first constructor until Write fills it through the renderer.
        /// The second constructor supplies it directly for WriteVertexOnly.
        /// </summary>
        private HELVertexBuffer m_VertexBuffer;

        /// <summary>
        /// This is the source of the vertex buffer, the Draco settings and the blend-shape frames.
        /// It is null when the vertex-buffer constructor is used, so only WriteVertexOnly and
        /// CalcNumofPolygon fit that case.
        /// </summary>
        IHEORendererComponent m_Renderer;

        /// <summary>
        /// When this is false, uv2 is never written, even if the buffer contains it.
        /// </summary>
        bool m_UseLightmap;
        /// <summary>
        /// Entry n is the material for submesh or Draco primitive n. The submesh count written is
        /// clamped to this length, so extra submeshes without a material are dropped.
        /// </summary>
        public CHEOMaterial[] m_Materials { get; private set; } = new CHEOMaterial[0];
        private HELTransform[] m_Bones;
        public string m_NodeName = "";
        /// <summary>
        /// The getter is private and the setter is public. The value is passed to
        /// CreateVertexBuffer and is also written as the fallback bone index for humanoid meshes.
        /// The default of -1 means no node was assigned.
        /// </summary>
        public int m_NodeIndex { private get; set; } = -1;

        public CHEOMesh(bool UseLightmap, HELTransform[] bones, CHEOMaterial[] materials, string nodename, IHEORendererComponent obreniaRenderer)
        {
            this.m_UseLightmap = UseLightmap;
            this.m_Bones = bones;
            this.m_Materials = materials;
            this.m_NodeName = nodename;
            this.m_Renderer = obreniaRenderer;
        }
        public CHEOMesh(HELVertexBuffer vertexBuffer)
        {
            this.m_VertexBuffer = vertexBuffer;
        }
        /// <summary>
        /// MemberwiseClone copies fields shallowly, so the clone shares the bones array, the
        /// materials array and the renderer with the original. Assigning m_VertexBuffer on the
        /// clone later does not touch the original.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        /// <summary>
        /// The stream layout is fixed and must match the reader: a Draco flag byte, then the vertex
        /// data, then six bounding-box floats, then the raw index section (non-Draco only), then
        /// the morphs. Reordering or skipping any step shifts every later field.
        /// </summary>
        internal async Task Write(System.IO.BinaryWriter writer, CHEONodeList obreniaNodeList, CHEOMaterialList obreniaMaterialList, CHEOLightmapList obreniaLightmapList, IHEOInfoComponent obreniaInfo, IHEOAnimatorComponent animator)
        {
            // ボーンをノードテーブルのインデックス値に変換
            List<int> BoneTable = new List<int>();
            // Each bone slot becomes the node-list index of its game object, or -1 for a null
            // slot. Per-vertex bone indices are later looked up through this table.
            if (m_Bones != null)
            {
                for (int i = 0; i < m_Bones.Length; ++i)
                {
                    if (m_Bones[i] == null)
                    {
                        BoneTable.Add(-1);
                    }
                    else
                    {
                        int idx = obreniaNodeList.GetIndex(m_Bones[i].gameobjectInstanceID);
                        BoneTable.Add(idx);
                    }
                }

            }

            // Without an animator the mesh is treated as non-humanoid.
            bool isHuman = animator != null && animator.InternalDataStorage.Get<bool>("isHuman");

            OBRENIADracoSettings obreniaDracoSettings = m_Renderer.InternalDataStorage.Get<OBRENIADracoSettings>("OBRENIADracoSettings");
            // This overwrites any earlier buffer on every call, so the bounding box and indices
            // always come from the freshly built data.
            m_VertexBuffer = await m_Renderer.CreateVertexBuffer(obreniaDracoSettings, BoneTable, isHuman, obreniaNodeList, m_NodeIndex);
            if(m_VertexBuffer == null)
            {
                Log.OutPutError("[Error] VertexBuffer is null. - " + m_NodeName);
                throw new Exception("[Error] VertexBuffer is null. - " + m_NodeName);
            }

            // The flag byte tells the reader which of the two layouts follows.
            writer.Write((byte)(m_VertexBuffer.useDracoComp ? 1 : 0));

            if (m_VertexBuffer.useDracoComp)
            {
                // Example: 3 Draco primitives and 2 materials write only 2 primitives.
                int numofSubmesh = Math.Min(m_VertexBuffer.DracoPrimitiveList.Count, m_Materials.Length);
                WriteDracoVertexBuffer(writer, obreniaMaterialList, numofSubmesh);
            }
            else
            {
                WriteVertexBuffer(writer, isHuman, BoneTable);
            }


            // For Draco data, the box is computed from the uncompressed source buffer, because the
            // compressed form has no readable positions.
            CalcBoundingBox(m_VertexBuffer.useDracoComp ? m_VertexBuffer.OriginVertexBuffer : m_VertexBuffer, out Vector3 MinPos, out Vector3 MaxPos);
            writer.Write(MinPos.X);
            writer.Write(MinPos.Y);
            writer.Write(MinPos.Z);
            writer.Write(MaxPos.X);
            writer.Write(MaxPos.Y);
            writer.Write(MaxPos.Z);

            // Draco primitives already carry their own indices, so this section exists only in the
            // raw layout.
            if (!m_VertexBuffer.useDracoComp)
            {
                // With at most 65536 vertices, the largest index is 65535, which fits in UInt16. A
                // mesh with 65537 vertices switches every submesh to 32-bit indices. The reader
                // must use the same vertex-count rule to tell the two widths apart.
                bool UseShortIndices = (m_VertexBuffer.vertices.Count <= 65536);

                // サブメッシュを表す indices
                int numofSubmesh = Math.Min(m_VertexBuffer.subMeshCount, m_Materials.Length);
                writer.Write(numofSubmesh);
                for (int no = 0; no < numofSubmesh; ++no)
                {
                    var material = m_Materials[no];
                    // This writes the material's position in the shared material list, not the
                    // material itself.
                    int materialIndex = obreniaMaterialList.GetIndex(material);
                    writer.Write(materialIndex);

                    // Submesh number is the array index, so indices[no] pairs with
                    // m_Materials[no].
                    var submesh_indices = m_VertexBuffer.indices[no];
                    writer.Write(submesh_indices.Length);

                    if (UseShortIndices)
                    {
                        foreach (var ind in submesh_indices)
                        {
                            writer.Write((UInt16)ind);
                        }
                    }
                    else
                    {
                        foreach (var ind in submesh_indices)
                        {
                            writer.Write(ind);
                        }
                    }
                }
            }

            // ブレンドシェイプ (モーフ)
            WriteMorph(writer, obreniaInfo);
        }

        /// <summary>
        /// This writes the raw vertex layout. First comes the vertex count, then six presence
        /// bytes, then one interleaved record per vertex. Each stream that is enabled must have
        /// exactly one entry per vertex, or an error is logged and the method throws before
        /// anything is written.
        /// </summary>
        private void WriteVertexBuffer(System.IO.BinaryWriter writer, bool isHuman, List<int> BoneTable)
        {
            var vertices = m_VertexBuffer.vertices;
            var normals = m_VertexBuffer.normals;
            var tangents = m_VertexBuffer.tangents;
            var uv = m_VertexBuffer.uv;
            var uv2 = m_VertexBuffer.uv2;
            var colors = m_VertexBuffer.colors;
            var boneweights = m_VertexBuffer.boneweights;

            // A stream is used only when it is non-empty. An empty BoneTable turns off bone
            // weights for non-humanoid meshes. This is the path WriteVertexOnly relies on.
            bool UseNormals = ((normals.Count > 0));
            bool UseTangents = ((tangents.Count > 0) && IsExistBumpMapInMaterials());   // NOTE: モデル入力にタンジェントがあっても、バンプ（ノーマル）マップが利用されていなければ、見た目が変わるため使わない。
            bool UseUv = ((uv.Count) > 0);
            bool UseUv2 = (m_UseLightmap && (uv2.Count > 0));
            bool UseColors = ((colors.Count > 0));
            bool UseBoneweights = ((boneweights.Count > 0) && (BoneTable.Count > 0));

            if (isHuman)
            {
                // Humanoid の場合は、ボーンウェイトがなくても転送しないと Unity が動かなくなる。
                UseBoneweights = true;
            }

            // These checks run before the vertex count is written, so a mismatch aborts without
            // leaving a partial vertex block in the stream.
            if (UseNormals && vertices.Count != normals.Count)
            {
                Log.OutPutError(HELResult.HEL_ERROR_MESH_INVALID_NORMAL_COUNT, "", "", "メッシュの頂点数と法線数が一致していません");
                throw new Exception("メッシュの頂点数と法線数が一致していません");
            }

            if (UseTangents && vertices.Count != tangents.Count)
            {
                Log.OutPutError(HELResult.HEL_ERROR_MESH_INVALID_TANGENTL_COUNT, "", "", "メッシュの頂点数とTangent数が一致していません");
                throw new Exception("メッシュの頂点数とTangent数が一致していません");
            }

            if (UseUv && vertices.Count != uv.Count)
            {
                Log.OutPutError(HELResult.HEL_ERROR_MESH_INVALID_UV_COUNT, "", "", "メッシュの頂点数とUV数が一致していません");
                throw new Exception("メッシュの頂点数とUV数が一致していません");
            }

            if (UseUv2 && vertices.Count != uv2.Count)
            {
                Log.OutPutError(HELResult.HEL_ERROR_MESH_INVALID_UV2_COUNT, "", "", "メッシュの頂点数とUV2数が一致していません");
                throw new Exception("メッシュの頂点数とUV2数が一致していません");
            }

            if (UseColors && vertices.Count != colors.Count)
            {
                Log.OutPutError(HELResult.HEL_ERROR_MESH_INVALID_COLOR_COUNT, "", "", "メッシュの頂点数とカラー数が一致していません");
                throw new Exception("メッシュの頂点数とカラー数が一致していません");
            }

            // NOTE: boneweights にはボーンウェイトではない場合がある。(例：フラッグのアニメーションに使う、頂点ごとのフレーム情報) つまり、メッシュの頂点数と必ず一致するとは限らないので、Humanoid でない限り、このチェックは行わない。
            if (UseBoneweights && !isHuman && vertices.Count != boneweights.Count)
            {
                Log.OutPutError(HELResult.HEL_ERROR_MESH_INVALID_BONEWEIGHT_COUNT, "", "", "メッシュの頂点数とボーンウェイト数が一致していません");
                throw new Exception("メッシュの頂点数とボーンウェイト数が一致していません");
            }


            writer.Write(vertices.Count);

            // UseNormals から順に、0/1で書き込む。
            writer.Write((byte)(UseNormals ? 1 : 0));
            writer.Write((byte)(UseTangents ? 1 : 0));
            writer.Write((byte)(UseUv ? 1 : 0));
            writer.Write((byte)(UseUv2 ? 1 : 0));
            writer.Write((byte)(UseColors ? 1 : 0));
            writer.Write((byte)(UseBoneweights ? 1 : 0));

            // Per vertex, in order: position (3 floats), normal (3), tangent (3), uv (2), uv2 (2),
            // color (4 components), then 4 Int16 bone node indices and 4 float weights. Only the
            // streams flagged present are written.
            for (int i = 0; i < vertices.Count; i++)
            {
                writer.Write(vertices[i].X);
                writer.Write(vertices[i].Y);
                writer.Write(vertices[i].Z);

                if (UseNormals)
                {
                    writer.Write(normals[i].X);
                    writer.Write(normals[i].Y);
                    writer.Write(normals[i].Z);
                }
                if (UseTangents)
                {
                    // Unity は　bitangent.w に反射係数を格納している。
                    writer.Write(tangents[i].X * tangents[i].W);
                    writer.Write(tangents[i].Y * tangents[i].W);
                    writer.Write(tangents[i].Z * tangents[i].W);
                }
                if (UseUv)
                {
                    writer.Write(uv[i].X);
                    // V is flipped. Example: 0.25 is written as 0.75. The same flip applies to
                    // uv2.
                    writer.Write(1.0f - uv[i].Y);
                }
                if (UseUv2)
                {
                    writer.Write(uv2[i].X);
                    writer.Write(1.0f - uv2[i].Y);
                }
                if (UseColors)
                {
                    writer.Write(colors[i].r);
                    writer.Write(colors[i].g);
                    writer.Write(colors[i].b);
                    writer.Write(colors[i].a);
                }
                if (UseBoneweights)
                {
                    // Humanoid は特殊
                    if (isHuman)
                    {
                        // A humanoid without per-vertex weights or bones still needs a bone
                        // record, because UseBoneweights was forced on. Each such vertex binds all
                        // four slots to m_NodeIndex with weight 1.0, and continue skips the normal
                        // lookup.
                        if ((vertices.Count != boneweights.Count) || BoneTable.Count == 0)
                        {
                            // 現状 Humanoid SkinndMeshRenderer の場合、無理に違うノードのボーンを指定すると、ゲームオブジェクトが Destory されます。
                            // なのでとりあえず、メッシュが配置されているオブジェクトのインデックスを入れておきます。
                            writer.Write((Int16)(m_NodeIndex));
                            writer.Write((Int16)(m_NodeIndex));
                            writer.Write((Int16)(m_NodeIndex));
                            writer.Write((Int16)(m_NodeIndex));
                            writer.Write(1.0f);
                            writer.Write(1.0f);
                            writer.Write(1.0f);
                            writer.Write(1.0f);
                            continue;
                        }
                    }
                    var bw = boneweights[i];
                    // Each of the four per-vertex bone slots is translated through BoneTable into
                    // a node index. A bone index outside the table throws from the List indexer,
                    // and a null bone gives -1.
                    writer.Write((Int16)(BoneTable[(int)bw.m_BoneIndexes.X]));
                    writer.Write((Int16)(BoneTable[(int)bw.m_BoneIndexes.Y]));
                    writer.Write((Int16)(BoneTable[(int)bw.m_BoneIndexes.Z]));
                    writer.Write((Int16)(BoneTable[(int)bw.m_BoneIndexes.W]));
                    writer.Write(bw.m_Weights.X);
                    writer.Write(bw.m_Weights.Y);
                    writer.Write(bw.m_Weights.Z);
                    writer.Write(bw.m_Weights.W);
                }
            }
        }

        /// <summary>
        /// For each primitive this writes index count, vertex count, the length and items of the
        /// compressed data, then the attribute entries, then the material index. When
        /// obreniaMaterialList is null, as in WriteVertexOnly, -1 is written and m_Materials is
        /// never read.
        /// </summary>
        private void WriteDracoVertexBuffer(System.IO.BinaryWriter writer, CHEOMaterialList obreniaMaterialList, int NumofSubMesh)
        {
            writer.Write(NumofSubMesh);
            for (int i = 0; i < NumofSubMesh; ++i)
            {
                HELDracoPrimitive dracoPrim = m_VertexBuffer.DracoPrimitiveList[i];

                // Index
                writer.Write(dracoPrim.indexCount);

                // Vertex
                writer.Write(dracoPrim.vertexCount);

                // dracoで圧縮された生データ
                writer.Write(dracoPrim.data.Length);
                foreach (var data in dracoPrim.data)
                    writer.Write(data);

                // Default Value
                writer.Write(dracoPrim.vertexAttributes.Count);
                foreach (var vertexAttribute in dracoPrim.vertexAttributes)
                {
                    // Each attribute entry is written as the key cast to int followed by both
                    // tuple values.
                    writer.Write((int)(vertexAttribute.Key));
                    writer.Write(vertexAttribute.Value.Item1);
                    writer.Write(vertexAttribute.Value.Item2);
                }

                int materialIndex = -1;
                if (obreniaMaterialList != null)
                {
                    var material = m_Materials[i];
                    materialIndex = obreniaMaterialList.GetIndex(material);
                }
                writer.Write(materialIndex);
            }
        }

        // マテリアルにバンプマップ（ノーマルマップ）が使われているか 
        private bool IsExistBumpMapInMaterials()
        {
            if(m_Materials == null)
            {
                return false;
            }
            foreach (var material in m_Materials)
            {
                if(material != null && material.m_TextureMap.ContainsKey("_BumpMap") && material.m_TextureMap["_BumpMap"] != null)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// This writes the same leading layout as Write but without bones, material indices or
        /// morphs. It uses the whole Draco primitive list and subMeshCount rather than clamping
        /// them to the material count. m_VertexBuffer must already be set, normally by the
        /// vertex-buffer constructor.
        /// </summary>
        public void WriteVertexOnly(System.IO.BinaryWriter writer)
        {
            // ボーンは扱わない
            bool isHuman = false;
            // An empty table makes WriteVertexBuffer leave bone weights out, because isHuman is
            // false.
            List<int> emptyBoneTable = new List<int>();
            writer.Write((byte)(m_VertexBuffer.useDracoComp ? 1 : 0));

            if (m_VertexBuffer.useDracoComp)
            {
                int numofSubmesh = m_VertexBuffer.DracoPrimitiveList.Count;
                WriteDracoVertexBuffer(writer, null, numofSubmesh);
            }
            else
            {
                WriteVertexBuffer(writer, isHuman, emptyBoneTable);
            }

            CalcBoundingBox(m_VertexBuffer.useDracoComp ? m_VertexBuffer.OriginVertexBuffer : m_VertexBuffer, out Vector3 MinPos, out Vector3 MaxPos);
            writer.Write(MinPos.X);
            writer.Write(MinPos.Y);
            writer.Write(MinPos.Z);
            writer.Write(MaxPos.X);
            writer.Write(MaxPos.Y);
            writer.Write(MaxPos.Z);

            if (!m_VertexBuffer.useDracoComp)
            {
                bool UseShortIndices = (m_VertexBuffer.vertices.Count <= 65536);

                // サブメッシュを表す indices
                int numofSubmesh = m_VertexBuffer.subMeshCount;
                writer.Write(numofSubmesh);
                for (int no = 0; no < numofSubmesh; ++no)
                {
                    var submesh_indices = m_VertexBuffer.indices[no];
                    writer.Write(submesh_indices.Length);

                    if (UseShortIndices)
                    {
                        foreach (var ind in submesh_indices)
                        {
                            writer.Write((UInt16)ind);
                        }
                    }
                    else
                    {
                        foreach (var ind in submesh_indices)
                        {
                            writer.Write(ind);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This counts triangles as indices divided by three, using integer division per submesh or
        /// primitive. Example: submeshes with 7 and 6 indices give 2 + 2 = 4. It returns 0 before
        /// Write has built a buffer.
        /// </summary>
        public int CalcNumofPolygon()
        {
            if(m_VertexBuffer == null)
            {
                return 0;
            }

            int numPolygon = 0;
            if (m_VertexBuffer.useDracoComp)
            {
                foreach (var dracoPrim in m_VertexBuffer.DracoPrimitiveList)
                {
                    numPolygon += ((int)dracoPrim.indexCount) / 3;
                }
            }
            else
            {
                // サブメッシュを表す indices
                int numofSubmesh = m_VertexBuffer.subMeshCount;
                for (int no = 0; no < numofSubmesh; ++no)
                {
                    var submesh_indices = m_VertexBuffer.indices[no];
                    numPolygon += (submesh_indices.Length) / 3;
                }
            }

            return numPolygon;
        }

        /// <summary>
        /// This writes the blend-shape count, then for each shape a null-terminated name followed
        /// by vertexCount position deltas of frame 0. Normal and tangent deltas are fetched, but
        /// only the positions reach the stream.
        /// </summary>
        private void WriteMorph(System.IO.BinaryWriter writer, IHEOInfoComponent obreniaInfo)
        {
            writer.Write(m_VertexBuffer.blendShapeCount);
            for (int i = 0; i < m_VertexBuffer.blendShapeCount; ++i)
            {
                string name = m_VertexBuffer.GetBlendShapeName(i);
                if(obreniaInfo != null)
                {
                    name = TransBlendShapeName(name, obreniaInfo);
                }
                // Writing a char array adds no length prefix, so the following '\0' is what marks
                // the end of the name for the reader.
                writer.Write(name.ToCharArray());
                writer.Write('\0');

                Vector3[] deltaVertices = new Vector3[m_VertexBuffer.vertexCount];
                Vector3[] deltaNormals = new Vector3[m_VertexBuffer.vertexCount];
                Vector3[] deltaTangents = new Vector3[m_VertexBuffer.vertexCount];
                if (false == m_Renderer.GetBlendShapeFrameVertices(i, 0, deltaVertices, deltaNormals, deltaTangents))
                {
                    Log.OutPutWarn("[Warning] Failed to GetBlendShapeFrameVertices.");
                    // On failure the deltas are zeroed, so the record still has vertexCount
                    // entries and the stream stays aligned.
                    Array.Clear(deltaVertices);
                }
                foreach (var vertex in deltaVertices)
                {
                    writer.Write(vertex.X);
                    writer.Write(vertex.Y);
                    writer.Write(vertex.Z);
                }
            }
        }

        /// <summary>
        /// The first table entry whose SrcName matches exactly wins. An unmatched name is returned
        /// unchanged.
        /// </summary>
        static string TransBlendShapeName(string name, IHEOInfoComponent obreniaInfo)
        {
            foreach (var trans in obreniaInfo.m_BlendShapeTransNameTable)
            {
                if (trans.SrcName == name)
                {
                    return trans.DestName;
                }
            }
            return name;
        }

        // バウンディングボックス計算
        void CalcBoundingBox(HELVertexBuffer VertexBuffer, out Vector3 MinPos, out Vector3 MaxPos)
        {

            // A missing or empty buffer yields an all-zero box instead of the untouched
            // MaxValue/MinValue extremes.
            if (null == VertexBuffer || 0 == VertexBuffer.vertices.Count)
            {
                MinPos = new Vector3(0, 0, 0);
                MaxPos = new Vector3(0, 0, 0);
                return;
            }

            // Starting at the opposite extremes means the first vertex sets both corners. Example:
            // vertices (1,2,3) and (-1,5,0) give min (-1,2,0) and max (1,5,3).
            MinPos = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            MaxPos = new Vector3(float.MinValue, float.MinValue, float.MinValue);


            foreach (var vertex in VertexBuffer.vertices)
            {
                if (MinPos.X > vertex.X)
                {
                    MinPos.X = vertex.X;
                }
                if (MinPos.Y > vertex.Y)
                {
                    MinPos.Y = vertex.Y;
                }
                if (MinPos.Z > vertex.Z)
                {
                    MinPos.Z = vertex.Z;
                }
                if (MaxPos.X < vertex.X)
                {
                    MaxPos.X = vertex.X;
                }
                if (MaxPos.Y < vertex.Y)
                {
                    MaxPos.Y = vertex.Y;
                }
                if (MaxPos.Z < vertex.Z)
                {
                    MaxPos.Z = vertex.Z;
                }
            }
        }
    }


    /// <summary>
    /// Pairs a vertex buffer with an enabled flag. Nothing in this class serializes it.
    /// </summary>
    public class CHEOMeshCollider
    {
        public bool m_Enabled { get; set; }
        public HELVertexBuffer m_VertexBuffer { get; set; }

        public CHEOMeshCollider(bool enabled, HELVertexBuffer vertexBuffer)
        {
            m_Enabled = enabled;
            m_VertexBuffer = vertexBuffer;
        }

    }

    /// <summary>
    /// Deduplicates meshes by the mesh reference together with the reference of each material in
    /// order. m_IndexTable values are always positions in m_List.
    /// </summary>
    public class CHEOMeshList
    {
        public List<CHEOMesh> m_List { get; private set; } = new List<CHEOMesh>();

        // 同じメッシュを登録しないため
        private Dictionary<System.Tuple<CHEOMesh, CHEOMaterial[]>, int> m_IndexTable = new Dictionary<Tuple<CHEOMesh, CHEOMaterial[]>, int>();

        /// <summary>
        /// Only nodes with a renderer and a non-null first material are offered to Add, which
        /// applies its own null and empty checks as well.
        /// </summary>
        public CHEOMeshList(CHEONodeList obreniaNodeList)
        {
            foreach (var obreniaNode in obreniaNodeList.m_List)
            {
                if (obreniaNode.m_Renderer != null && obreniaNode.m_Materials.Count() != 0 && obreniaNode.m_Materials != null && obreniaNode.m_Materials[0] != null)
                {
                    Add(obreniaNode.m_Mesh, obreniaNode.m_Renderer, obreniaNode.m_Bones, obreniaNode.m_Materials, obreniaNode.m_Name);
                }
            }
        }

        // 検索して追加する
        public int GetIndex(CHEOMesh mesh, CHEOMaterial[] materials)
        {
            if (mesh == null)
            {
                return -1;
            }
            var key = Tuple.Create<CHEOMesh, CHEOMaterial[]>(mesh, materials);

            foreach (var keyValue in m_IndexTable)
            {
                if (ReferenceEquals(keyValue.Key.Item1, key.Item1) && (keyValue.Key.Item2.Length == key.Item2.Length))
                {
                    int i = 0;
                    for (; i < keyValue.Key.Item2.Length; ++i)
                    {
                        if (!ReferenceEquals(keyValue.Key.Item2[i], key.Item2[i]))
                        {
                            break;
                        }
                    }
                    if (i >= keyValue.Key.Item2.Length)
                    {
                        return keyValue.Value;
                    }
                }
            }
            int index = -1;
            if (m_IndexTable.TryGetValue(key, out index))
            {
                return index;
            }
            return -1;
        }

        // 初期化したのち、ファイルに書き込み
        public async Task Write(System.IO.BinaryWriter writer, CHEONodeList obreniaNodeList, CHEOMaterialList obreniaMaterialList, CHEOLightmapList obreniaLightmapList, IHEOInfoComponent obreniaInfo, IHEOAnimatorComponent animator)
        {
            // The count written is the full list size.
            writer.Write(m_List.Count);

            foreach (var mesh in m_List)
            {
                // メッシュに付与されているマテリアル数を確認する。（Humanoid の白いボーン用メッシュなどの為）
                if (mesh.m_Materials.Count() == 0 || mesh.m_Materials == null)
                {
                    ZalvaTia.Debug.Log.OutPutWarn(ZalvaTia.Common.HELResult.HEL_WARNING_MESH_UNKNOWN_MATERIAL, mesh.m_NodeName, "", "メッシュ：" + mesh.m_NodeName + "のマテリアルが不明のため無視します");
                    continue;
                }
                await mesh.Write(writer, obreniaNodeList, obreniaMaterialList, obreniaLightmapList, obreniaInfo, animator);
            }
        }

        // ポリゴン数の取得
        public Int32 CalcNumofPolygon()
        {
            Int32 numofPolygon = 0;
            foreach (var mesh in m_List)
            {
                // メッシュに付与されているマテリアル数を確認する。（Humanoid の白いボーン用メッシュなどの為）
                if (mesh.m_Materials.Count() == 0)
                {
                    continue;
                }
                numofPolygon += mesh.CalcNumofPolygon();
            }
            return numofPolygon;
        }

        // リストされていないなら登録する
        private void Add(CHEOMesh mesh, CHEORenderer renderer, HELTransform[] bones, CHEOMaterial[] materials, string nodeName)
        {
            if (mesh == null)
            {
                return; // 無くても大丈夫
            }
            if (materials == null || materials.Length == 0)
            {
                return; // マテリアル無しのメッシュ登録は無視
            }

            var key = Tuple.Create<CHEOMesh, CHEOMaterial[]>(mesh, materials);

            foreach (var keyValue in m_IndexTable)
            {
                if (ReferenceEquals(keyValue.Key.Item1, key.Item1) && (keyValue.Key.Item2.Length == key.Item2.Length))
                {
                    int i = 0;
                    for (; i < keyValue.Key.Item2.Length; ++i)
                    {
                        if (!ReferenceEquals(keyValue.Key.Item2[i], key.Item2[i]))
                        {
                            break;
                        }
                    }
                    if (i >= keyValue.Key.Item2.Length)
                    {
                        return; // 既存
                    }
                }
            }


            // 登録します

            m_IndexTable.Add(key, m_List.Count);
            // The index recorded just above is m_List.Count before this append, so it equals the
            // new item's position. The list stores a shallow clone, so Write later sets the vertex
            // buffer on the copy and not on the node's own mesh.
            m_List.Add((CHEOMesh)mesh.Clone());
        }
    }


    public class CHEOModel
    {
        /// <summary>
        /// Holds nodes privately. Nothing in this class reads or fills the list.
        /// </summary>
        private List<CHEONode> m_NodeList = new List<CHEONode>() { };
    }
}
