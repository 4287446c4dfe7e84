/*
 * Tests one part of the output at a time: lightmaps, humanoid bones, compression scripts,
 * colliders, reflection probes, node options, meshes and materials. Each builds a scene with the
 * TestScene helpers, exports it to a new folder with ExportAndRead, and checks ModelFile's parsed
 * values. Floats stored inside int arrays are compared through Bits, and exported textures through
 * IsHET.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Threading.Tasks;
using Xunit;
using ZalvaTia.Common;
using ZalvaTia.OBRENIA;
using ZalvaTia.OBRENIAComponent;
using static ZalvaTia.Tests.TestScene;

namespace ZalvaTia.Tests
{
    public class ModelPartTests
    {
        /// <summary>
        /// Turns floats into their 32-bit patterns so they compare with ModelFile's raw int fields;
        /// e.g. 1f becomes 1065353216.
        /// </summary>
        private static int[] Bits(params float[] values) => values.Select(BitConverter.SingleToInt32Bits).ToArray();

        /// <summary>
        /// A file shorter than three bytes yields false, because Take returns fewer bytes than the
        /// sequence it is compared with.
        /// </summary>
        private static bool IsHET(string path) => File.ReadAllBytes(path).Take(3).SequenceEqual(new[] { (byte)'H', (byte)'E', (byte)'T' });

        /// <summary>
        /// Lightmaps must be numbered by first use in node order, kept apart from the regular
        /// texture numbering, and dropped entirely without a lightmap component.
        /// </summary>
        [Fact]
        public async Task LightmapsAreNumberedInNodeOrderBesideTheTextures()
        {
            string dir = NewDirectory();
            // The source table uses indices 1 and 3 only, so output numbers cannot simply copy the
            // source indices.
            var lightmap = new Lightmap
            {
                m_LightmapTexturePathTable = new Dictionary<int, string> { [1] = Png(dir, "near.png", 6), [3] = Png(dir, "far.png", 6) },
                m_EncodeType = LightMapEncodeType.RGBM,
            };
            var materials = new[] { Material("Wall", "Standard", Png(dir, "wall.png", 2)) };
            var root = Node("Root", null, lightmap);
            // Renderers use 3, 1, 3 and none, so 3 is seen first and becomes output 0, and 1
            // becomes output 1.
            foreach (int lightmapIndex in new[] { 3, 1, 3, -1 })
            {
                AddMesh(Node("Lit", root), Quad(), materials, lightmapIndex);
            }

            var model = await ExportAndRead(root, dir);

            // File names follow output order, not source index.
            Assert.Equal(new[] { "lightmap_000.png", "lightmap_001.png" }, model.Lightmaps);
            Assert.Equal((int)LightMapEncodeType.RGBM, model.LightmapEncode);
            // Root has no renderer, so the five nodes map to -1, 0, 1, 0, -1.
            Assert.Equal(new[] { -1, 0, 1, 0, -1 }, model.Nodes.Select(n => n.Lightmap));
            Assert.Equal(new[] { 0.5f, 0.25f, 0.125f, 0.75f }, model.Nodes[1].LightmapScaleOffset);
            // The last node has no lightmap and gets scale 1, 1 and offset 0, 0.
            Assert.Equal(new[] { 1f, 1f, 0f, 0f }, model.Nodes[4].LightmapScaleOffset);
            Assert.True(IsHET(Path.Combine(dir, "tex", "lightmap_000.png")) && IsHET(Path.Combine(dir, "tex", "lightmap_001.png")));
            // Sample copies append the source name: far.png was index 3, output 0, so it becomes
            // lightmap_000_far.
            Assert.True(File.Exists(Path.Combine(dir, "tex_sample", "lightmap_000_far.png")) && File.Exists(Path.Combine(dir, "tex_sample", "lightmap_001_near.png")));
            // The wall texture still takes 000.png, so lightmaps do not consume texture numbers.
            Assert.Equal(new[] { "000.png" }, model.Textures);
            Assert.Equal(2, File.ReadAllBytes(Path.Combine(dir, "tex", "000.png"))[25]);

            // Without a lightmap component on the root, renderer index 3 is dropped: no lightmaps
            // are written and every node reports -1.
            var unlitRoot = Node("Root", null);
            AddMesh(Node("Lit", unlitRoot), Quad(), materials, 3);
            var unlit = await ExportAndRead(unlitRoot, NewDirectory());
            Assert.Empty(unlit.Lightmaps);
            Assert.All(unlit.Nodes, n => Assert.Equal(-1, n.Lightmap));
        }

        /// <summary>
        /// Humanoid bones must be paired with node indices, ordered by bone, skipping bones outside
        /// the tree; a root with no animator writes an empty table.
        /// </summary>
        [Fact]
        public async Task HumanoidBoneTableMapsBonesToNodesInBoneOrder()
        {
            var root = Node("Root", null);
            var hips = Node("Hips", root);
            var head = Node("Head", hips);
            // Jaw's transform belongs to no node in the tree, so it must be left out; Head is
            // inserted before Hips.
            var table = new Dictionary<HELTransform, OBRENIAHumanBodyBones>
            {
                [head.m_Transform] = OBRENIAHumanBodyBones.Head,
                [Transform()] = OBRENIAHumanBodyBones.Jaw,
                [hips.m_Transform] = OBRENIAHumanBodyBones.Hips,
            };
            root.AddOBRENIAComponent(new Animator(("isHuman", true), ("HumanoidBoneTable", table)));

            var model = await ExportAndRead(root, NewDirectory());
            // Pairs are sorted by bone value, so Hips (0, node 1) comes before Head (10, node 2)
            // despite insertion order.
            Assert.Equal(new[] { (0, 1), (10, 2) }, model.BoneTable);

            var withoutAnimator = await ExportAndRead(Node("Root", null), NewDirectory());
            Assert.Empty(withoutAnimator.BoneTable);
        }

        /// <summary>
        /// The compression scripts must list textures by number, lightmaps by file name, and each
        /// probe's cube images in their own folders.
        /// </summary>
        [Fact]
        public async Task CompressionScriptsCoverTexturesLightmapsAndProbes()
        {
            string dir = NewDirectory();
            // The lightmap uses index 0, and the first mesh's renderer uses index 0, so exactly
            // one lightmap is exported.
            var lightmap = new Lightmap { m_LightmapTexturePathTable = new Dictionary<int, string> { [0] = Png(dir, "baked.png", 2) } };
            // The probe has one image, so its cube folder holds one file, which the script is
            // expected to skip rather than compress.
            var probe = new Probe(("InstanceID", 7)) { Images = new List<byte[]> { new byte[] { 1, 2, 3 } } };
            var root = Node("Root", null, lightmap, probe);
            // rgb.png and rgba.png are created with third arguments 2 and 6; the script expects
            // ETC2_RGB for the first and ETC2_RGBA for the second.
            AddMesh(Node("Rgb", root), Quad(), new[] { Material("Rgb", "Standard", Png(dir, "rgb.png", 2)) }, 0);
            AddMesh(Node("Rgba", root), Quad(), new[] { Material("Rgba", "Standard", Png(dir, "rgba.png", 6)) });
            // A Japanese file name checks that non-ASCII names reach the script intact.
            AddMesh(Node("Wood", root), Quad(), new[] { Material("Wood", "Standard", Png(dir, "木目.png", 2)) });

            await ExportAndRead(root, dir);

            string etc2 = File.ReadAllText(Path.Combine(dir, "model_etc2.sh"));
            string astc = File.ReadAllText(Path.Combine(dir, "model_astc.sh"));
            Assert.Contains("mkdir -p texetc2/ \n", etc2);
            Assert.Contains("-i \"tex_sample/000_rgb.png\" -o \"texetc2/000.pvr\" -m 16 -f ETC2_RGB,UBN,sRGB\n", etc2);
            Assert.Contains("-i \"tex_sample/001_rgba.png\" -o \"texetc2/001.pvr\" -m 16 -f ETC2_RGBA,UBN,sRGB\n", etc2);
            Assert.Contains("-i \"tex_sample/lightmap_000_baked.png\" -o \"texetc2/lightmap_000_baked.pvr\"", etc2);
            Assert.Contains("mkdir -p texetc2/reflection_cube/0/ \n", etc2);
            Assert.Contains("echo skip tex_reflection_cube/0/reflection_cube_0.png\n", etc2);
            Assert.Equal(2, etc2.Split("mkdir -p").Length - 1); // the textures' and the probe's, none for the lightmaps
            Assert.Contains("-i \"tex_sample/001_rgba.png\" -o \"texastc/001.pvr\" -m 16 -f ASTC_4x4,UBN,sRGB\n", astc);
            // Texture numbers follow mesh order: rgb 000, rgba 001, wood 002.
            Assert.Contains("-i \"tex_sample/002_木目.png\" -o \"texetc2/002.pvr\"", etc2);

            Directory.SetCurrentDirectory(dir); // a file name without a folder: the current one
            Assert.True((await CZalvaTia.Export(root, "model.obrenia")).Success);
        }

        /// <summary>
        /// Each collider kind must write its own shape code and parameter block; a disabled
        /// collider writes none.
        /// </summary>
        [Fact]
        public async Task CollidersWriteTheirShapeAndParameters()
        {
            var root = Node("Root", null);
            // One capsule object with direction 2 is shared by the Capsule and Cylinder nodes, so
            // their parameters must match.
            var capsule = new CHEOCapsuleCollider(true, new Vector3(1, 2, 3), 0.5f, 2f, 2);
            Node("Box", root, new Collider(("OBRENIABoxCollider", new CHEOBoxCollider(true, new Vector3(1, 2, 3), new Vector3(4, 5, 6)))));
            Node("Sphere", root, new Collider(("OBRENIASphereCollider", new CHEOSphereCollider(true, new Vector3(1, 2, 3), 0.5f))));
            Node("Capsule", root, new Collider(("OBRENIACapsuleCollider", capsule)));
            // The cylinder mark changes only the shape code, from 3 to 4, and leaves the
            // parameters alone.
            Node("Cylinder", root, new Collider(("OBRENIACapsuleCollider", capsule)), new CylinderColliderMark());
            // The mesh collider also carries the mesh mark; it writes shape 2 and its own vertex
            // mesh.
            Node("Mesh", root, new Collider(("OBRENIAMeshCollider", new CHEOMeshCollider(true, Quad()))), new MeshColliderMark());
            // A disabled collider writes shape -1 and no parameter ints.
            Node("DisabledBox", root, new Collider(("OBRENIABoxCollider", new CHEOBoxCollider(false, Vector3.Zero, Vector3.One))));

            var nodes = (await ExportAndRead(root, NewDirectory())).Nodes;

            // Clickable, avatar bit, physics, not fixed, body, mass, restitution, cross over, rate, extrude speed, grounding Disable
            int[] common = new[] { 1, 2, 1, 0, 1 }.Concat(Bits(2.5f, 0.5f)).Append(1).Concat(Bits(0.25f, 3f)).Append(2).ToArray();
            // Shape codes in node order: box 0, sphere 1, capsule 3, cylinder 4 and mesh 2; the
            // root and the disabled box have none.
            Assert.Equal(new[] { -1, 0, 1, 3, 4, 2, -1 }, nodes.Select(n => n.ColliderShape));
            Assert.Equal(common.Concat(Bits(1, 2, 3, 4, 5, 6)), nodes[1].Collider);
            Assert.Equal(common.Concat(Bits(1, 2, 3, 0.5f)), nodes[2].Collider);
            Assert.Equal(common.Concat(Bits(1, 2, 3, 0.5f, 2f, 3f)), nodes[3].Collider);
            Assert.Equal(nodes[3].Collider, nodes[4].Collider);
            // The mesh collider's block keeps only part of the common prefix (1, 2, 1, the 0.25
            // and 3 floats, and 2), then six floats and a 0: thirteen ints, as ModelFile expects
            // for shape 2.
            Assert.Equal(new[] { 1, 2, 1 }.Concat(Bits(0.25f, 3f)).Append(2).Concat(Bits(0, 0, 0, 1, 1, 1)).Append(0), nodes[5].Collider);
            Assert.Equal(4, nodes[5].ColliderMesh.Positions.Count);
            // Its vertex mesh is the quad's four positions and two triangles.
            Assert.Equal(new[] { 0, 1, 2, 0, 2, 3 }, nodes[5].ColliderMesh.SubMeshes.Single().Indices);
        }

        /// <summary>
        /// A probe on the root and one reached only through storage must both be written, with face
        /// images, a portal collider on the owning node, and per-node references.
        /// </summary>
        [Fact]
        public async Task ReflectionProbesAreWrittenWithCubeImagesAndReferences()
        {
            string dir = NewDirectory();
            // The own probe sets box projection, center, size and mipmap count; closest is a
            // second probe referenced only through storage.
            var own = new Probe(("InstanceID", 100), ("UseBoxProjection", true), ("Center", new Vector3(1, 2, 3)), ("Size", new Vector3(4, 5, 6)), ("MipmapCount", 5))
            {
                Images = Enumerable.Range(0, 6).Select(face => new[] { (byte)face }).ToList(),
            };
            var closest = new Probe(("InstanceID", 200)) { Images = new List<byte[]> { new byte[] { 6 } } };
            // closest is never attached with AddOBRENIAComponent, so it must be initialized by
            // hand.
            closest.Initialize();
            var root = Node("Root", null, own);
            // The mesh node refers to closest under the ClosestOBRENIAReflectionProbe key instead
            // of owning a probe.
            AddMesh(Node("Shiny", root), Quad(), new[] { Material("Metal") }).InternalDataStorage.Set("ClosestOBRENIAReflectionProbe", closest);

            var model = await ExportAndRead(root, dir);

            // Probe record: box projection 1, center and size as float bits, mipmap count 5, then
            // 0.
            Assert.Equal(new[] { 1 }.Concat(Bits(1, 2, 3, 4, 5, 6)).Concat(new[] { 5, 0 }), model.Probes[0]);
            // Both probes are written, named by output index, with the attached one first.
            Assert.Equal(new[] { "0", "1" }, model.ProbeNames);
            // Six face images become reflection_cube_0 to reflection_cube_5 under folder 0, and
            // the file for face 5 holds byte 5.
            Assert.Equal(new byte[] { 5 }, File.ReadAllBytes(Path.Combine(dir, "tex_reflection_cube", "0", "reflection_cube_5.png")));
            Assert.Equal(0, model.Nodes[0].ColliderShape);
            // The owning node gets a Portal-type collider block ending with the probe's center and
            // size.
            Assert.Equal(new[] { (int)EHEOColliderType.Portal, 1, 0, 0, 0, 0, 0, 0 }.Concat(Bits(1, 1)).Append(0).Concat(Bits(1, 2, 3, 4, 5, 6)), model.Nodes[0].Collider);
            // The owning node refers to probe 0 with ProbeDirect 1; the shiny node refers to probe
            // 1 with ProbeDirect 0.
            Assert.Equal((1, 0), (model.Nodes[0].ProbeDirect, model.Nodes[0].ProbeIndex));
            Assert.Equal((0, 1), (model.Nodes[1].ProbeDirect, model.Nodes[1].ProbeIndex));
        }

        /// <summary>
        /// Node option components must write their values, and a node without them must write
        /// defaults.
        /// </summary>
        [Fact]
        public async Task NodeOptionsWriteTheirValuesOrDefaults()
        {
            var root = Node("Root", null);
            // Options attaches rotation, a shadow caster, a mirror, alpha animation and the
            // Dynamic detect type; the root attaches none.
            Node("Options", root, new Rotate { m_RotatePerSec = new Vector3(0, 90, 0) }, new Shadow { m_IsShadowCaster = true }, new Mirror { m_EnableMirror = true },
                 new AlphaAnimation { m_Enabled = true }, new DetectType { m_ObjectType = EHEOReflectionProbeDetectType.Dynamic });

            var nodes = (await ExportAndRead(root, NewDirectory())).Nodes;

            var defaults = nodes[0];
            // Defaults: no rotation, ProbeDirect 0, probe index -1, object type -1, and every flag
            // 0.
            Assert.Equal(new[] { 0, 0, -1, -1, 0, 0, 0, 0 }, new[] { defaults.Rotate, defaults.ProbeDirect, defaults.ProbeIndex, defaults.ObjectType, defaults.Caster, defaults.Receiver, defaults.Mirror, defaults.Alpha });
            var options = nodes[1];
            Assert.Equal(new[] { 0f, 90f, 0f }, options.RotatePerSec);
            // Receiver stays 0 because only the caster was set; Dynamic is written as object type
            // 1.
            Assert.Equal(new[] { 1, 1, 1, 0, 1, 1 }, new[] { options.Rotate, options.ObjectType, options.Caster, options.Receiver, options.Mirror, options.Alpha });
        }

        /// <summary>
        /// Meshes must support Draco primitives, bone indices remapped to nodes, renamed blend
        /// shapes, empty material slots and unreadable frames.
        /// </summary>
        [Fact]
        public async Task MeshesWriteDracoSkinningAndBlendShapes()
        {
            // The info table maps the blend shape name smile to joy, and the exported morph is
            // expected to be named joy.
            var info = new Info { m_BlendShapeTransNameTable = new List<OBRENIABlendShapeTransName> { new OBRENIABlendShapeTransName { SrcName = "smile", DestName = "joy" } } };
            var root = Node("Root", null, info);
            var materials = new[] { Material("Skin") };
            // The Draco buffer keeps the original quad beside one compressed primitive, whose
            // fields must come back unchanged.
            var draco = new HELVertexBuffer { useDracoComp = true, OriginVertexBuffer = Quad() };
            draco.DracoPrimitiveList.Add(new HELDracoPrimitive
            {
                indexCount = 6, vertexCount = 4, data = new byte[] { 9, 8, 7 },
                vertexAttributes = new Dictionary<HELVertexAttribute, (uint, int)> { [HELVertexAttribute.Normal] = (1u, 3) },
            });
            AddMesh(Node("Draco", root), draco, materials);
            var hidden = Node("Hidden", root);
            // The inactive node is still written as a node but gets no mesh index, which is why
            // the meshes are indexed -1, 0, -1, 1.
            hidden.m_IsActive = false;
            AddMesh(hidden, Quad(), materials);
            var weights = Enumerable.Repeat(new HELBoneWeight(new Vector4(0, 1, 0, 0), new Vector4(0.75f, 0.25f, 0, 0)), 4).ToList();
            // The skinned mesh's bones are the hidden node and the root, in that order.
            var skinned = AddMesh(Node("Skinned", root), Quad(blendShapeCount: 1, boneWeights: weights), materials, bones: new[] { hidden.m_Transform, root.m_Transform });
            skinned.BlendShapeDeltas = Enumerable.Repeat(new Vector3(0, 0, 1), 4).ToArray();

            var model = await ExportAndRead(root, NewDirectory());

            Assert.Equal(new[] { -1, 0, -1, 1 }, model.Nodes.Select(n => n.Mesh));
            var prim = model.Meshes[0].Prims.Single();
            Assert.True(model.Meshes[0].Draco);
            Assert.Equal((6u, 4u, 0), (prim.IndexCount, prim.VertexCount, prim.Material));
            Assert.Equal(new byte[] { 9, 8, 7 }, prim.Data);
            Assert.Equal(new[] { (int)HELVertexAttribute.Normal, 1, 3 }, prim.Attributes.Single());
            // The Draco mesh's box matches the box that the raw quad gets in ExportTests.
            Assert.Equal(new float[] { 0, 0, -2, 1, 1, 0 }, model.Meshes[0].Box);
            // Bone slot 0 is Hidden (node 2) and slot 1 is Root (node 0); weights naming slots 0,
            // 1, 0, 0 give 2, 0, 2, 2 for every vertex.
            Assert.All(model.Meshes[1].BoneIndexes, bones => Assert.Equal(new short[] { 2, 0, 2, 2 }, bones));
            Assert.Equal("joy", model.Meshes[1].Morphs.Single().Name);
            Assert.Equal(skinned.BlendShapeDeltas, model.Meshes[1].Morphs[0].Deltas);

            // An empty material slot beside a material without a bump map, and a blend shape whose frame can't be read (written unmoved)
            var slotsRoot = Node("Root", null);
            AddMesh(Node("Slots", slotsRoot), Quad(tangentCount: 4), new[] { Material("Skin"), null });
            AddMesh(Node("Unread", slotsRoot), Quad(blendShapeCount: 1), materials);
            var slots = await ExportAndRead(slotsRoot, NewDirectory());
            Assert.Equal(0, slots.Meshes[0].Use[1]);
            Assert.Equal(new Vector3[4], slots.Meshes[1].Morphs.Single().Deltas);
        }

        /// <summary>
        /// Shader names must map to shader codes with their parameter blocks, and a UVScroller must
        /// write scroll data.
        /// </summary>
        [Fact]
        public async Task MaterialsWriteShaderParametersAndUVScroll()
        {
            // The MToon shader maps to shader 1; it gets three colors and nine float properties.
            var toon = Material("Toon", "VRM/MToon");
            toon.AddColorProperty("_Color", new Vector4(1, 0, 0, 1));
            toon.AddColorProperty("_RimColor", new Vector4(0, 1, 0, 1));
            toon.AddColorProperty("_OutlineColor", new Vector4(0, 0, 1, 1));
            foreach (var (name, value) in new[] { ("_BlendMode", 1f), ("_ShadeShift", 0.1f), ("_ShadeToony", 0.9f), ("_RimLightingMix", 0.2f), ("_RimFresnelPower", 5f),
                                                  ("_RimLift", 0.3f), ("_OutlineWidthMode", 1f), ("_OutlineWidth", 0.05f), ("_UvAnimScrollX", 0.5f) })
            {
                toon.AddFloatProperty(name, value);
            }
            var root = Node("Root", null);
            AddMesh(Node("Toon", root), Quad(), new[] { toon });
            var scroller = new UVScroller { m_WaitTime = 1f, m_ScrollTime = 2f, m_StepUVList = new List<Vector2> { new Vector2(0.5f, 0.25f) } };
            AddMesh(Node("Scroll", root, scroller), Quad(), new[] { Material("Scrolled") });
            AddMesh(Node("Custom", root), Quad(), new[] { Material("Custom", "Custom/Shader") });

            var materials = (await ExportAndRead(root, NewDirectory())).Materials;

            // Blend 1 follows the _BlendMode property set to 1.
            Assert.Equal((1, 1), (materials[0].Shader, materials[0].Blend));
            Assert.Equal(new[] { 1f, 0, 0, 1 }, materials[0].Color);
            // Twenty-one ints: sixteen base parameters, the last of which is 1, plus five more,
            // matching ModelFile's rule for shader 1. Shade shift and toony, the rim color, the
            // rim values, the outline color and width, and the 0.5 scroll X appear in that order.
            Assert.Equal(Bits(0.1f, 0.9f, 0, 1, 0, 1, 0.2f, 5f, 0.3f).Append(1).Concat(Bits(0, 0, 1, 1, 0.05f)).Append(1).Concat(Bits(0, 1)).Append(1).Concat(Bits(0.5f, 0)),
                         materials[0].Params);
            // Scroll stays 0 without a UVScroller on the node, even though _UvAnimScrollX is set.
            Assert.Equal(0, materials[0].Scroll);
            Assert.Equal((0, 1), (materials[1].Shader, materials[1].Scroll));
            // Wait time 1, scroll time 2, then the single step (0.5, 0.25).
            Assert.Equal(new[] { 1f, 2f, 0.5f, 0.25f }, materials[1].ScrollParams);
            // An unknown shader writes -1, three texture slots and no parameters.
            Assert.Equal((-1, 0, 3), (materials[2].Shader, materials[2].Scroll, materials[2].Textures.Length));
            Assert.Empty(materials[2].Params);
        }
    }
}
