/*
 * Reads the file's sections in a fixed order: header, textures, probes, lightmaps, the
 * uncompressed-texture value, nodes, meshes, materials, then the bone table. All reading goes
 * through Str, Ints, Floats and Repeat, which share one BinaryReader. Values the tests never
 * inspect are still read and discarded to keep the stream aligned. The final position check then
 * fails if the writer emitted more or fewer bytes than this layout describes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Numerics;
using System.Text;
using Xunit;

namespace ZalvaTia.Tests
{
    // Reads an exported OBRENIA file back, field by field, and checks that nothing is left over.
    class ModelFile
    {
        /// <summary>
        /// Parsed node record; ColliderMesh is set only for collider shape 2, and RotatePerSec only
        /// when Rotate is 1.
        /// </summary>
        public class Node
        {
            public string Name;
            public int Parent, Mesh, ColliderShape, Rotate, ProbeDirect, ProbeIndex, Lightmap, ObjectType, Caster, Receiver, Mirror, Alpha;
            public int[] Collider;
            public Mesh ColliderMesh;
            public float[] RotatePerSec, LightmapScaleOffset;
        }

        /// <summary>
        /// A mesh fills either Prims (Draco) or Positions, BoneIndexes and SubMeshes (raw); for
        /// Draco, VertexCount is summed over the primitives.
        /// </summary>
        public class Mesh
        {
            public bool Draco;
            public int VertexCount;
            public byte[] Use;
            public List<Vector3> Positions = new List<Vector3>();
            public List<short[]> BoneIndexes = new List<short[]>();
            public List<(uint IndexCount, uint VertexCount, byte[] Data, List<int[]> Attributes, int Material)> Prims = new List<(uint, uint, byte[], List<int[]>, int)>();
            public float[] Box;
            public List<(int Material, int[] Indices)> SubMeshes = new List<(int, int[])>();
            public List<(string Name, Vector3[] Deltas)> Morphs = new List<(string, Vector3[])>();
        }

        /// <summary>
        /// ScrollParams stays null unless Scroll is 1; the lengths of Textures and Params depend on
        /// Shader.
        /// </summary>
        public class Material
        {
            public string Name;
            public int Shader, Blend, Scroll;
            public float[] Color, Emission, ScaleOffset, ScrollParams;
            public int[] Textures, Params;
        }

        public int NoCompressedTexture, LightmapEncode;
        public List<string> Textures = new List<string>(), Lightmaps = new List<string>(), ProbeNames = new List<string>();
        public List<int[]> Probes = new List<int[]>();
        public List<Node> Nodes = new List<Node>();
        public List<Mesh> Meshes = new List<Mesh>();
        public List<Material> Materials = new List<Material>();
        public List<(int Bone, int Node)> BoneTable = new List<(int, int)>();

        /// <summary>
        /// Assigned by the constructor's using statement and disposed at its end, so the reader
        /// helpers work only during construction.
        /// </summary>
        private readonly BinaryReader r;

        public ModelFile(string path)
        {
            using (r = new BinaryReader(File.OpenRead(path)))
            {
                // Str consumes bytes up to and including a zero, so this also checks the
                // terminator after the magic text.
                Assert.Equal("OBRENIA", Str());
                // Both header ints are pinned; any change to them fails every test that reads a
                // file.
                Assert.Equal(new[] { 40, 0 }, Ints(2));
                // Each texture entry is a name followed by two ints, which are skipped.
                Repeat(() => { Textures.Add(Str()); Ints(2); });
                // Each probe entry is nine ints and then a name; the tests compare float fields
                // inside it as raw bits.
                Repeat(() => { Probes.Add(Ints(9)); ProbeNames.Add(Str()); });
                // Not read with Repeat, because the encode type sits between the lightmap count
                // and the names.
                int lightmapCount = r.ReadInt32();
                LightmapEncode = r.ReadInt32();
                for (int i = 0; i < lightmapCount; i++) Lightmaps.Add(Str());
                NoCompressedTexture = r.ReadInt32();
                // Twelve ints before the node table are skipped unread.
                Ints(12);
                Repeat(() => Nodes.Add(ReadNode()));
                Repeat(() => Meshes.Add(ReadMesh(true)));
                Repeat(() => Materials.Add(ReadMaterial()));
                Repeat(() => BoneTable.Add((r.ReadInt32(), r.ReadInt32())));
                // Equal position and length proves the reader consumed exactly the bytes that were
                // written.
                Assert.Equal(r.BaseStream.Length, r.BaseStream.Position);
            }
        }

        /// <summary>
        /// Reinterprets an int's bits as a float, e.g. 0x3F800000 gives 1.0.
        /// </summary>
        public static float F(int bits) => BitConverter.Int32BitsToSingle(bits);

        private void Repeat(Action read)
        {
            // The count comes first from the stream, so a zero count reads nothing further.
            for (int count = r.ReadInt32(), i = 0; i < count; i++) read();
        }

        private string Str()
        {
            var bytes = new List<byte>();
            // Collects bytes up to the first zero, which is consumed and dropped; reaching the end
            // of the stream first throws EndOfStreamException.
            for (byte b; (b = r.ReadByte()) != 0;) bytes.Add(b);
            // Decoded as UTF-8, so non-ASCII names such as 木目 round-trip.
            return Encoding.UTF8.GetString(bytes.ToArray());
        }

        private int[] Ints(int count)
        {
            var values = new int[count];
            for (int i = 0; i < count; i++) values[i] = r.ReadInt32();
            return values;
        }

        /// <summary>
        /// Reading the 32-bit patterns and converting them bit for bit gives the same values as
        /// ReadSingle would.
        /// </summary>
        private float[] Floats(int count) => Array.ConvertAll(Ints(count), F);

        private Node ReadNode()
        {
            var node = new Node { Name = Str() };
            // Ten floats after the name are skipped.
            Floats(10);
            node.Parent = r.ReadInt32();
            node.Mesh = r.ReadInt32();
            node.ColliderShape = r.ReadInt32();
            // The shape decides how many ints follow; -1 or any other unlisted value reads none,
            // which is how nodes without colliders parse.
            node.Collider = Ints(node.ColliderShape switch { 0 or 3 or 4 => 17, 1 => 15, 2 => 13, _ => 0 });
            // Shape 2 also carries a vertex-only mesh right after its ints.
            if (node.ColliderShape == 2) node.ColliderMesh = ReadMesh(false);
            node.Rotate = r.ReadInt32();
            // Rotation speed exists in the stream only when Rotate is 1.
            node.RotatePerSec = node.Rotate == 1 ? Floats(3) : null;
            node.ProbeDirect = r.ReadInt32();
            node.ProbeIndex = r.ReadInt32();
            node.Lightmap = r.ReadInt32();
            node.LightmapScaleOffset = Floats(4);
            node.ObjectType = r.ReadInt32();
            node.Caster = r.ReadInt32();
            node.Receiver = r.ReadInt32();
            node.Mirror = r.ReadInt32();
            node.Alpha = r.ReadInt32();
            return node;
        }

        // withMaterials: a model mesh (materials and blend shapes); otherwise a collider's vertex-only mesh
        private Mesh ReadMesh(bool withMaterials)
        {
            var mesh = new Mesh { Draco = r.ReadByte() == 1 };
            if (mesh.Draco)
            {
                Repeat(() =>
                {
                    uint indexCount = r.ReadUInt32(), vertexCount = r.ReadUInt32();
                    byte[] data = r.ReadBytes(r.ReadInt32());
                    var attributes = new List<int[]>();
                    Repeat(() => attributes.Add(Ints(3)));
                    mesh.Prims.Add((indexCount, vertexCount, data, attributes, r.ReadInt32()));
                    mesh.VertexCount += (int)vertexCount;
                });
            }
            else
            {
                mesh.VertexCount = r.ReadInt32();
                mesh.Use = r.ReadBytes(6);
                for (int i = 0; i < mesh.VertexCount; i++)
                {
                    mesh.Positions.Add(new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle()));
                    // Skips the remaining per-vertex floats: flags 0 and 1 add three each, 2 and 3
                    // add two each, 4 adds four; e.g. flags 1,0,1,0,0 skip five floats.
                    Floats((mesh.Use[0] + mesh.Use[1]) * 3 + (mesh.Use[2] + mesh.Use[3]) * 2 + mesh.Use[4] * 4);
                    // With the sixth flag set, four 16-bit bone indices and then four floats
                    // follow each vertex.
                    if (mesh.Use[5] == 1)
                    {
                        mesh.BoneIndexes.Add(new[] { r.ReadInt16(), r.ReadInt16(), r.ReadInt16(), r.ReadInt16() });
                        Floats(4);
                    }
                }
            }
            // The six-float box follows the vertex data in both encodings.
            mesh.Box = Floats(6);
            if (!mesh.Draco)
            {
                // Only raw meshes have sub-meshes; collider meshes carry no material index, so -1
                // is recorded.
                Repeat(() =>
                {
                    int material = withMaterials ? r.ReadInt32() : -1;
                    int[] indices = new int[r.ReadInt32()];
                    // Index width follows the vertex count: up to 65536 vertices use 16-bit
                    // indices and more use 32-bit, so a 4-vertex quad reads ushorts.
                    for (int i = 0; i < indices.Length; i++) indices[i] = mesh.VertexCount <= 65536 ? r.ReadUInt16() : r.ReadInt32();
                    mesh.SubMeshes.Add((material, indices));
                });
            }
            if (withMaterials)
            {
                // Each morph is a name plus one delta per vertex, so VertexCount must already be
                // known here.
                Repeat(() =>
                {
                    string name = Str();
                    var deltas = new Vector3[mesh.VertexCount];
                    for (int i = 0; i < deltas.Length; i++) deltas[i] = new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
                    mesh.Morphs.Add((name, deltas));
                });
            }
            return mesh;
        }

        private Material ReadMaterial()
        {
            var material = new Material { Name = Str(), Shader = r.ReadInt32(), Blend = r.ReadInt32() };
            // A float and three bytes after the blend value are skipped.
            r.ReadSingle();
            r.ReadBytes(3);
            material.Color = Floats(4);
            material.Emission = Floats(4);
            // Slot count depends on the shader: 4 for 0 and 7, 6 for 1, and 3 for every other
            // value, including -1.
            material.Textures = Ints(material.Shader switch { 0 or 7 => 4, 1 => 6, _ => 3 });
            material.ScaleOffset = Floats(8);
            material.Scroll = r.ReadInt32();
            if (material.Scroll == 1)
            {
                // Scroll data is two floats and then a counted list of float pairs, flattened;
                // e.g. wait 1, scroll 2 and one step (0.5, 0.25) gives [1, 2, 0.5, 0.25].
                var scroll = new List<float>(Floats(2));
                Repeat(() => scroll.AddRange(Floats(2)));
                material.ScrollParams = scroll.ToArray();
            }
            // Unlisted shaders, such as -1, carry no parameter ints.
            var parameters = new List<int>(Ints(material.Shader switch { 0 or 6 or 7 => 2, 1 => 16, 2 => 17, 3 => 13, _ => 0 }));
            // For shader 1, a sixteenth parameter of 1 means five more ints follow.
            if (material.Shader == 1 && parameters[15] == 1) parameters.AddRange(Ints(5));
            material.Params = parameters.ToArray();
            return material;
        }
    }
}
