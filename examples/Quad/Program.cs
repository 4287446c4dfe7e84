/*
 * Builds a two-node scene, a root with one child holding a flat textured square, exports it to a
 * file, and prints the result. Main creates the nodes, a material with one texture, and a
 * QuadRenderer component. It then stores a mesh renderer under "OBRENIAMeshRenderer" in that
 * component's storage before calling Export. During export, CreateVertexBuffer supplies the
 * square's geometry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Numerics;
using System.Threading.Tasks;
using ZalvaTia;
using ZalvaTia.Common;
using ZalvaTia.OBRENIA;
using ZalvaTia.OBRENIAComponent;

// Exports a root node with one child holding a textured quad: dotnet run --project examples/Quad -- <output folder>
class QuadRenderer : IHEORendererComponent
{
    public CHEOInternalDataStorage InternalDataStorage { get; set; }

    public void Initialize()
    {
        InternalDataStorage = new CHEOInternalDataStorage();
    }

    public Task<HELVertexBuffer> CreateVertexBuffer(OBRENIADracoSettings obreniaDracoSettings, List<int> BoneTable, bool isHuman, CHEONodeList obreniaNodeList, int SelfNodeIndex)
    {
        var vertices = new List<Vector3> { new Vector3(-1, -1, 0), new Vector3(1, -1, 0), new Vector3(1, 1, 0), new Vector3(-1, 1, 0) };
        var normals = new List<Vector3> { Vector3.UnitZ, Vector3.UnitZ, Vector3.UnitZ, Vector3.UnitZ };
        var uv = new List<Vector2> { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1) };
        // Two triangles, 0-1-2 and 0-2-3, cover the square from (-1,-1) to (1,1). Both wind
        // counter-clockwise when seen from +Z, which matches the normals.
        var indices = new List<int[]> { new[] { 0, 1, 2, 0, 2, 3 } };
        // Only positions, normals, the first UV list and one index list hold data; every other
        // channel is an empty list.
        return Task.FromResult(new HELVertexBuffer(vertices, normals, new List<Vector4>(), uv, new List<Vector2>(), new List<HELColor>(),
                                                   new List<HELBoneWeight>(), 1, indices, 0, vertices.Count, new List<string>()));
    }

    public bool GetBlendShapeFrameVertices(int shapeIndex, int frameIndex, Vector3[] deltaVertices, Vector3[] deltaNormals, Vector3[] deltaTangents)
    {
        // False means the quad has no blend shape frames, and the delta arrays are left unchanged.
        return false;
    }
}

class Program
{
    static async Task Main(string[] args)
    {
        var root = new CHEOGameObject("Root", new HELTransform(Vector3.Zero, Quaternion.Identity, Vector3.One, 1));
        var quad = new CHEOGameObject("Quad", new HELTransform(new Vector3(0, 1, 0), Quaternion.Identity, Vector3.One, 2));
        root.m_ChildObjectList.Add(quad);

        var material = new CHEOMaterial("Checker", "Standard");
        // The texture is loaded from beside the built program, so checker.png must be copied to
        // the output folder.
        material.AddTexture("_MainTex", new CHEOTexture(Path.Combine(AppContext.BaseDirectory, "checker.png"), EHEOTextureWrapMode.Repeat));
        var materials = new[] { material };

        var renderer = new QuadRenderer();
        quad.AddOBRENIAComponent(renderer);
        var mesh = new CHEOMesh(false, null, materials, quad.m_Name, renderer);
        renderer.InternalDataStorage.Set("OBRENIAMeshRenderer", new CHEOMeshRenderer(mesh, materials, -1, Vector4.Zero));

        // args[0] must be given; without it, indexing args throws before any export happens.
        HELExportResult result = await CZalvaTia.Export(root, Path.Combine(args[0], "quad.obrenia"));

        Console.WriteLine("Success " + result.Success);
        foreach (var status in result.ErrorList) Console.WriteLine("Error " + status.result + " " + status.original);
        foreach (var status in result.WarnList) Console.WriteLine("Warning " + status.result + " " + status.original);
        foreach (var status in result.LogList) Console.WriteLine("Log " + status.result + " " + status.original);
    }
}
