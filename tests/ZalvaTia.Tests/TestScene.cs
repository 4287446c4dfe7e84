/*
 * Builds small in-memory scenes for export tests and runs the exporter on them. Stub components
 * hold key/value pairs given at construction and copy them into a fresh internal data storage when
 * Initialize runs. TestScene helpers create nodes whose transforms get unique instance IDs from a
 * shared counter, attach meshes with the renderer entry the exporter reads, and make materials,
 * temporary directories and minimal PNG files. ExportAndRead exports a root node into a directory,
 * asserts success and opens the written file for checks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Numerics;
using System.Threading;
using System.Threading.Tasks;
using ZalvaTia.Common;
using ZalvaTia.OBRENIA;
using ZalvaTia.OBRENIAComponent;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ZalvaTia.Tests
{
    // The caller's side of an export: components that hold the values the tests give them.
    class Component : IHEOComponent
    {
        /// <summary>
        /// Pairs kept until Initialize copies them into storage; empty when the component is built
        /// without arguments, as Renderer always is.
        /// </summary>
        private readonly (string Key, object Value)[] m_Data;
        public Component(params (string, object)[] data) { m_Data = data; }
        public CHEOInternalDataStorage InternalDataStorage { get; set; }
        /// <summary>
        /// Each call replaces the storage with a new one, so values set earlier, such as the
        /// renderer entry AddMesh writes, would be dropped if Initialize ran again afterwards.
        /// </summary>
        public void Initialize()
        {
            InternalDataStorage = new CHEOInternalDataStorage();
            foreach (var (key, value) in m_Data) InternalDataStorage.Set(key, value);
        }
    }

    class Renderer : Component, IHEORendererComponent
    {
        public HELVertexBuffer VertexBuffer;
        public Vector3[] BlendShapeDeltas;
        /// <summary>
        /// Ignores every argument and hands back the preset buffer, which is null unless a test
        /// assigned VertexBuffer.
        /// </summary>
        public Task<HELVertexBuffer> CreateVertexBuffer(OBRENIADracoSettings settings, List<int> BoneTable, bool isHuman, CHEONodeList nodeList, int SelfNodeIndex) => Task.FromResult(VertexBuffer);
        /// <summary>
        /// Copies the preset deltas into deltaVertices from index 0 for any shape and frame,
        /// leaving normals and tangents untouched; it reports no data when BlendShapeDeltas is
        /// null, and CopyTo throws if deltaVertices is shorter than the preset array.
        /// </summary>
        public bool GetBlendShapeFrameVertices(int shapeIndex, int frameIndex, Vector3[] deltaVertices, Vector3[] deltaNormals, Vector3[] deltaTangents)
        {
            BlendShapeDeltas?.CopyTo(deltaVertices, 0);
            return BlendShapeDeltas != null;
        }
    }

    class Collider : Component, IHEOColliderComponent
    {
        public Collider(params (string, object)[] data) : base(data) { }
        /// <summary>
        /// The defaults below differ from the type defaults, so a test can tell written values from
        /// missing ones.
        /// </summary>
        public EHEOColliderType m_ColliderType { get; set; } = EHEOColliderType.Clickable;
        public EHEOColliderTarget m_ColliderTarget { get; set; } = EHEOColliderTarget.AvatarOnly;
        public bool m_UsePhysics { get; set; } = true;
        public bool m_Fixed { get; set; }
        public bool m_EnableBody { get; set; } = true;
        public float m_Mass { get; set; } = 2.5f;
        public float m_Restitution { get; set; } = 0.5f;
        public bool m_AllowCrossOver { get; set; } = true;
        public float m_CrossOverRate { get; set; } = 0.25f;
        public float m_ExtrudeSpeed { get; set; } = 3f;
        public EHEOGroundingDetectionMode m_GroundingDetection { get; set; } = EHEOGroundingDetectionMode.Disable;
    }

    class MeshColliderMark : Component, IHEOMeshColliderComponent { }
    class CylinderColliderMark : Component, IHEOCylinderColliderComponent { }
    class Animator : Component, IHEOAnimatorComponent { public Animator(params (string, object)[] data) : base(data) { } }
    class Info : Component, IHEOInfoComponent { public List<OBRENIABlendShapeTransName> m_BlendShapeTransNameTable { get; set; } }
    class Rotate : Component, IHEORotateAnimationComponent { public Vector3 m_RotatePerSec { get; set; } }
    class Shadow : Component, IHEOShadowComponent { public bool m_IsShadowCaster { get; set; } public bool m_IsShadowReceiver { get; set; } }
    class Mirror : Component, IHEOMirrorComponent { public bool m_EnableMirror { get; set; } }
    class AlphaAnimation : Component, IHEOAlphaAnimationComponent { public bool m_Enabled { get; set; } }
    class DetectType : Component, IHEOReflectionProbeDetectTypeComponent { public EHEOReflectionProbeDetectType m_ObjectType { get; set; } }

    class UVScroller : Component, IHEOUVScrollerComponent
    {
        public float m_WaitTime { get; set; }
        public float m_ScrollTime { get; set; }
        public List<Vector2> m_StepUVList { get; set; }
    }

    class Lightmap : Component, IHEOLightmapComponent
    {
        public Dictionary<int, string> m_LightmapTexturePathTable { get; set; }
        public LightMapEncodeType m_EncodeType { get; set; }
    }

    class Probe : Component, IHEOReflectionProbeComponent
    {
        public List<byte[]> Images;
        public Probe(params (string, object)[] data) : base(data) { }
        public List<byte[]> GetPNGBinaryList() => Images;
    }

    static class TestScene
    {
        /// <summary>
        /// Shared by every Transform call; with Interlocked.Increment, the first call gets ID 1,
        /// the next gets 2, and so on.
        /// </summary>
        private static int s_InstanceID;
        public static readonly Vector4 LightmapScaleOffset = new Vector4(0.5f, 0.25f, 0.125f, 0.75f);

        /// <summary>
        /// Position (1, 2, 3), identity rotation and unit scale for every node; only the instance
        /// ID differs.
        /// </summary>
        public static HELTransform Transform() => new HELTransform(new Vector3(1, 2, 3), Quaternion.Identity, Vector3.One, Interlocked.Increment(ref s_InstanceID));

        public static CHEOGameObject Node(string name, CHEOGameObject parent, params IHEOComponent[] components)
        {
            var node = new CHEOGameObject(name, Transform());
            // A null parent leaves the node unattached, which is how a root is made.
            parent?.m_ChildObjectList.Add(node);
            foreach (var component in components) node.AddOBRENIAComponent(component);
            return node;
        }

        // A quad (two triangles) with the given normals and tangents, or none.
        public static HELVertexBuffer Quad(int normalCount = 0, int blendShapeCount = 0, List<HELBoneWeight> boneWeights = null, int tangentCount = 0) => new HELVertexBuffer(
            new List<Vector3> { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(1, 1, 0), new Vector3(0, 1, -2) },
            new List<Vector3>(new Vector3[normalCount]), new List<Vector4>(new Vector4[tangentCount]), new List<Vector2>(), new List<Vector2>(), new List<HELColor>(),
            boneWeights ?? new List<HELBoneWeight>(), 1, new List<int[]> { new[] { 0, 1, 2, 0, 2, 3 } }, blendShapeCount, 4, new List<string> { "smile" });

        public static Renderer AddMesh(CHEOGameObject node, HELVertexBuffer vertexBuffer, CHEOMaterial[] materials, int lightmapIndex = -1, HELTransform[] bones = null)
        {
            var renderer = new Renderer { VertexBuffer = vertexBuffer };
            node.AddOBRENIAComponent(renderer);
            // The mesh's lightmap flag is true for any index but -1, e.g. lightmapIndex 0 gives
            // true.
            var mesh = new CHEOMesh(lightmapIndex != -1, bones, materials, node.m_Name, renderer);
            // The Set calls below need InternalDataStorage to be non-null, and in the code shown
            // only Initialize assigns it.
            if (bones == null)
            {
                // Without bones the plain renderer entry is stored under the mesh-renderer key;
                // passing bones switches to the skinned key and type.
                renderer.InternalDataStorage.Set("OBRENIAMeshRenderer", new CHEOMeshRenderer(mesh, materials, lightmapIndex, LightmapScaleOffset));
            }
            else
            {
                renderer.InternalDataStorage.Set("OBRENIASkinnedMeshRenderer", new CHEOSkinnedMeshRenderer(mesh, materials, lightmapIndex, LightmapScaleOffset, bones));
            }
            return renderer;
        }

        public static CHEOMaterial Material(string name, string shader = "Standard", string texturePath = null)
        {
            var material = new CHEOMaterial(name, shader);
            // The texture slot is added only when a path is given, so a material made with
            // defaults has no textures.
            if (texturePath != null) material.AddTexture("_MainTex", new CHEOTexture(texturePath, EHEOTextureWrapMode.Repeat));
            return material;
        }

        public static string NewDirectory()
        {
            // The "N" format gives 32 hex digits without hyphens, so each call makes a separate
            // folder under the temp path.
            string dir = Path.Combine(Path.GetTempPath(), "zalvatia-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        // The PNG signature and IHDR chunk of a 2x2 image of the given colour type (2 = RGB, 6 = RGBA).
        public static string Png(string dir, string name, byte colorType)
        {
            // Bytes are the 8-byte PNG signature, an IHDR length of 13 and its type, width 2,
            // height 2, bit depth 8 and the colour type, then zeros for compression, filter and
            // interlace and four zero bytes in the CRC position; the file ends there.
            byte[] png = { 0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R',
                           0, 0, 0, 2, 0, 0, 0, 2, 8, colorType, 0, 0, 0, 0, 0, 0, 0 };
            string path = Path.Combine(dir, name);
            File.WriteAllBytes(path, png);
            return path;
        }

        /// <summary>
        /// The output name is always model.obrenia inside dir, the same path ExportAndRead opens.
        /// </summary>
        public static Task<HELExportResult> Export(CHEOGameObject root, string dir) => CZalvaTia.Export(root, Path.Combine(dir, "model.obrenia"));

        public static async Task<ModelFile> ExportAndRead(CHEOGameObject root, string dir)
        {
            var result = await Export(root, dir);
            // On failure the message lists each error's result and original text, one per line,
            // and the test stops before any reading.
            Xunit.Assert.True(result.Success, string.Join("\n", result.ErrorList.ConvertAll(e => e.result + " " + e.original)));
            return new ModelFile(Path.Combine(dir, "model.obrenia"));
        }
    }
}
