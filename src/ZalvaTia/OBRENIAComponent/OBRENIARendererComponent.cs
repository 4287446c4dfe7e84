/*
 * Renderer components build a HELVertexBuffer asynchronously from Draco settings, bone table,
 * humanoid flag and node list. They also fill caller-supplied arrays with one blend shape frame's
 * deltas.
 */
using System.Threading.Tasks;
using System.Numerics;
using System.Collections.Generic;
using ZalvaTia.OBRENIA;
using ZalvaTia.Common;

namespace ZalvaTia.OBRENIAComponent
{
    public interface IHEORendererComponent : IHEOComponent
    {
        Task<HELVertexBuffer> CreateVertexBuffer(OBRENIADracoSettings obreniaDracoSettings, List<int> BoneTable, bool isHuman, CHEONodeList obreniaNodeList, int SelfNodeIndex);
        bool GetBlendShapeFrameVertices(int shapeIndex, int frameIndex, Vector3[] deltaVertices, Vector3[] deltaNormals, Vector3[] deltaTangents);
    }
}
