/*
 * Renderer data shared by plain and skinned meshes: mesh, material array, lightmap index and
 * lightmap scale-offset, all set at construction, with the skinned variant adding bone transforms.
 * CHEONode reads these to pick the mesh entry and the lightmap fields; a lightmap index of -1
 * makes it write no lightmap.
 */
namespace ZalvaTia.OBRENIA
{
    /// <summary>
    /// Base class of OBRENIARenderer
    /// </summary>
    public abstract class CHEORenderer
    {
        internal CHEOMesh m_OBRENIAMesh { get; set; }
        internal CHEOMaterial[] m_MaterialList { get; set; }

        internal int m_LightmapIndex { get; set; }
        internal System.Numerics.Vector4 m_LightmapScaleOffset { get; set; }

        protected CHEORenderer(CHEOMesh obreniaMesh, CHEOMaterial[] materialList, int lightmapIndex, System.Numerics.Vector4 lightmapScaleOffset)
        {
            m_OBRENIAMesh = obreniaMesh;
            m_MaterialList = materialList;
            m_LightmapIndex = lightmapIndex;
            m_LightmapScaleOffset = lightmapScaleOffset;
        }
    }

    /// <summary>
    /// OBRENIARenderer for MeshRenderer
    /// </summary>
    public class CHEOMeshRenderer : CHEORenderer
    {
        public CHEOMeshRenderer(CHEOMesh obreniaMesh, CHEOMaterial[] materialList, int lightmapIndex, System.Numerics.Vector4 lightmapScaleOffset)
            :base(obreniaMesh, materialList, lightmapIndex, lightmapScaleOffset)
        {

        }
    }

    /// <summary>
    /// OBRENIARenderer for SkinnedMeshRenderer
    /// </summary>
    public class CHEOSkinnedMeshRenderer : CHEORenderer
    {
        /// <summary>
        /// Bone transforms; CHEONode keeps them even for inactive objects.
        /// </summary>
        public ZalvaTia.Common.HELTransform[] m_Bones { get; set; }

        public CHEOSkinnedMeshRenderer(CHEOMesh obreniaMesh, CHEOMaterial[] materialList, int lightmapIndex, System.Numerics.Vector4 lightmapScaleOffset, ZalvaTia.Common.HELTransform[] bones)
            :base(obreniaMesh, materialList, lightmapIndex, lightmapScaleOffset)
        {
            m_Bones = bones;
        }
    }
}
