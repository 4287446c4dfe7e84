/*
 * End-to-end export tests. Each builds a small scene with the TestScene helpers and exports it to
 * a fresh folder. It then checks the returned result, the bytes on disk, and ModelFile's parsed
 * view of model.obrenia.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;
using ZalvaTia.Common;
using ZalvaTia.OBRENIA;
using static ZalvaTia.Tests.TestScene;

namespace ZalvaTia.Tests
{
    public class ExportTests
    {
        /// <summary>
        /// A three-level chain with one textured quad on the middle node checks node order, parent
        /// links, and that only Child gets a mesh index.
        /// </summary>
        [Fact]
        public async Task ExportWritesNodeTableMeshMaterialAndTexture()
        {
            string dir = NewDirectory();
            string png = Png(dir, "wood.png", 2);
            var root = Node("Root", null);
            var child = Node("Child", root);
            Node("Grandchild", child);
            AddMesh(child, Quad(), new[] { Material("Wood", "Standard", png) });

            var result = await Export(root, dir);

            Assert.True(result.Success);
            // The first eight bytes must be OBRENIA followed by a zero byte, read here as chars,
            // one per byte.
            Assert.Equal("OBRENIA\0", new string(File.ReadAllBytes(Path.Combine(dir, "model.obrenia")).Take(8).Select(b => (char)b).ToArray()));
            var model = new ModelFile(Path.Combine(dir, "model.obrenia"));
            Assert.Equal(new[] { "Root", "Child", "Grandchild" }, model.Nodes.Select(n => n.Name));
            // Parents index into the node table and precede their children: Root has none, Child
            // points to 0, Grandchild to 1.
            Assert.Equal(new[] { -1, 0, 1 }, model.Nodes.Select(n => n.Parent));
            Assert.Equal(new[] { -1, 0, -1 }, model.Nodes.Select(n => n.Mesh));
            Assert.Equal(new[] { "000.png" }, model.Textures);
            Assert.Equal(0, model.NoCompressedTexture);
            // The quad is written as two triangles sharing the 0–2 diagonal, six 16-bit indices in
            // all.
            Assert.Equal(new[] { 0, 1, 2, 0, 2, 3 }, model.Meshes.Single().SubMeshes.Single().Indices);
            Assert.Equal(new float[] { 0, 0, -2, 1, 1, 0 }, model.Meshes[0].Box);
            Assert.Equal("Wood", model.Materials.Single().Name);
            Assert.Equal(0, model.Materials[0].Textures[0]);

            byte[] tex = File.ReadAllBytes(Path.Combine(dir, "tex", "000.png"));
            // The exported texture starts with HET, while tex_sample keeps a byte-for-byte copy of
            // the source PNG under its index-prefixed name.
            Assert.Equal("HET", new string(tex.Take(3).Select(b => (char)b).ToArray()));
            Assert.Equal(File.ReadAllBytes(png), File.ReadAllBytes(Path.Combine(dir, "tex_sample", "000_wood.png")));
            // NumofPolygon counts the quad's two triangles.
            Assert.Contains(result.LogList, s => s.name == "NumofPolygon" && s.param == "2");
        }

        /// <summary>
        /// Two nodes share one vertex buffer and one CHEOMeshRenderer object; both must point at
        /// mesh 0, and the shared PNG must be written once.
        /// </summary>
        [Fact]
        public async Task SharedMeshMaterialsAndTexturesAreWrittenOnce()
        {
            string dir = NewDirectory();
            string png = Png(dir, "shared.png", 2);
            var root = Node("Root", null);
            var first = Node("First", root);
            var second = Node("Second", root);
            var materials = new[] { Material("A", "Standard", png), Material("B", "Standard", png) };
            var vertexBuffer = Quad();
            var meshRenderer = AddMesh(first, vertexBuffer, materials).InternalDataStorage.Get<CHEOMeshRenderer>("OBRENIAMeshRenderer");
            second.AddOBRENIAComponent(new Renderer { VertexBuffer = vertexBuffer });
            // The second node receives the very same CHEOMeshRenderer instance stored on the
            // first.
            second.GetOBRENIAComponent<Renderer>().InternalDataStorage.Set("OBRENIAMeshRenderer", meshRenderer);

            var result = await Export(root, dir);
            var model = new ModelFile(Path.Combine(dir, "model.obrenia"));

            Assert.Equal(new[] { -1, 0, 0 }, model.Nodes.Select(n => n.Mesh));
            Assert.Single(model.Meshes);
            // The two materials stay separate even though both reference one PNG, which yields a
            // single texture entry.
            Assert.Equal(2, model.Materials.Count);
            Assert.Single(model.Textures);
            // Draw polygons count every node that draws: two nodes times two triangles gives 4.
            Assert.Contains(result.LogList, s => s.name == "NumofDrawPolygon" && s.param == "4");
        }

        /// <summary>
        /// Each case uses its own root, so one failure cannot mask another; all write into the same
        /// folder.
        /// </summary>
        [Fact]
        public async Task ExportReportsErrorsAndWarnings()
        {
            string dir = NewDirectory();
            // A null root fails with exactly one error, carrying the null-pointer result code.
            var nullTarget = await Export(null, dir);
            Assert.False(nullTarget.Success);
            Assert.Equal(HELResult.HEL_ERROR_NullPointerException, nullTarget.ErrorList.Single().result);

            var jpgRoot = Node("Root", null);
            // A .jpg-named texture is rejected with the invalid-type error.
            File.WriteAllBytes(Path.Combine(dir, "photo.jpg"), new byte[64]);
            AddMesh(jpgRoot, Quad(), new[] { Material("Photo", "Standard", Path.Combine(dir, "photo.jpg")) });
            var jpg = await Export(jpgRoot, dir);
            Assert.False(jpg.Success);
            Assert.Contains(jpg.ErrorList, s => s.result == HELResult.HEL_ERROR_TEXTURE_INVALID_TYPE);

            var upperRoot = Node("Root", null);
            // An upper-case .PNG extension is accepted.
            AddMesh(upperRoot, Quad(), new[] { Material("Upper", "Standard", Png(dir, "UPPER.PNG", 2)) });
            Assert.True((await Export(upperRoot, dir)).Success);

            var normalRoot = Node("Root", null);
            // Three normals for a four-vertex quad is a count mismatch that fails the export.
            AddMesh(normalRoot, Quad(normalCount: 3), new[] { Material("Plain") });
            var normal = await Export(normalRoot, dir);
            Assert.False(normal.Success);
            Assert.Contains(normal.ErrorList, s => s.result == HELResult.HEL_ERROR_MESH_INVALID_NORMAL_COUNT);

            var missingRoot = Node("Root", null);
            // With no vertex buffer, the failure is matched by message text rather than by a
            // result code.
            AddMesh(missingRoot, null, new[] { Material("Plain") });
            var missing = await Export(missingRoot, dir);
            Assert.False(missing.Success);
            Assert.Contains(missing.ErrorList, s => s.original.StartsWith("[Error] VertexBuffer is null."));

            // A lone node with no mesh still succeeds, but it warns exactly once about having no
            // polygons.
            var empty = await Export(Node("Root", null), dir);
            Assert.True(empty.Success);
            Assert.Equal(HELResult.HEL_WARNING_MESH_NO_POLYGON, empty.WarnList.Single().result);
        }
    }
}
