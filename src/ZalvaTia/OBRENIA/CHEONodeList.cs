/*
 * Flattens a game object hierarchy into an ordered node list and writes it, together with the
 * reflection probes its nodes collected, to binary. The constructor reads the root's LOD
 * component, then walks the hierarchy depth-first, parents before children. Each node's index is
 * therefore its list position, and a parent's index is always lower than its children's. While
 * being built, nodes share the probe list and its InstanceID key list. Write and
 * WriteReflectionProbe then emit them in that order, so probe indices in node records match the
 * positions written by WriteReflectionProbe.
 */
using ZalvaTia.OBRENIAComponent;
using System.Collections.Generic;
using System.IO;

namespace ZalvaTia.OBRENIA
{

    public class CHEONodeList
    {
        public List<CHEONode> m_List { get; set; } = new List<CHEONode>();
        /// <summary>
        /// Maps game object InstanceID to position in m_List, for parent lookups during Write.
        /// </summary>
        private Dictionary<int, int> m_IndexTable = new Dictionary<int, int>();

        //Everything because you need to specify with the actual array (in reverse if LODLevel is set)
        public List<IHEOReflectionProbeComponent> m_OBRENIAReflectionProbeList = new List<IHEOReflectionProbeComponent>();

        private List<int> m_HEORPIdKeyList = new List<int>();   //OBRENIAComponent.InstanceID

        //Not m_List is not List of nodes, but for LODLevel node must have reverse order adjustment information
        public IHEOLODLevelComponent m_HEOLODLevel = null;

        public CHEONodeList(CHEOGameObject obreniaGameObject)
        {
            // The LOD component must be read before the walk, because every node constructor
            // receives it.
            m_HEOLODLevel = obreniaGameObject.GetOBRENIAComponent<IHEOLODLevelComponent>();

            //Current nodes all under themselves
            FindNode(obreniaGameObject, null);
        }


        public int GetReflectionProbeNum()
        {
            return m_OBRENIAReflectionProbeList.Count;
        }


        private void FindNode(CHEOGameObject obreniaGameObject, CHEOGameObject parent)
        {
            int index = m_List.Count;
            // The index is registered before the node is built; Dictionary.Add throws if two game
            // objects share an InstanceID.
            m_IndexTable.Add(obreniaGameObject.m_Transform.gameobjectInstanceID, index);
            m_List.Add(new CHEONode(index, obreniaGameObject, parent, ref m_OBRENIAReflectionProbeList, ref m_HEORPIdKeyList, m_HEOLODLevel));

            // Recursion follows child order, so siblings keep their order and the call depth
            // equals the hierarchy depth.
            for (int cur = 0; cur < obreniaGameObject.m_ChildObjectList.Count; cur++)
            {
                FindNode(obreniaGameObject.m_ChildObjectList[cur], obreniaGameObject);
            }
        }

        public int GetIndex(int gameobjectInstanceID)
        {
            // Unknown IDs give -1, the same value a root node writes as its parent.
            if (m_IndexTable.ContainsKey(gameobjectInstanceID) == false)
            {
                return -1;
            }

            return m_IndexTable[gameobjectInstanceID];
        }

        public void Write(BinaryWriter writer, CHEOMeshList obreniaMeshList, CHEOLightmapList obreniaLightmapList)
        {
            writer.Write(m_List.Count);

            foreach (CHEONode node in m_List)
            {
                node.Write(writer, this, obreniaMeshList, obreniaLightmapList);
            }
        }

        public int CalcNumofDrawPolygon(CHEOMeshList obreniaMeshList)
        {
            int numof = 0;

            foreach (var node in m_List)
            {
                // A non-null m_Materials is only set together with m_Renderer in the node
                // constructor, so the renderer read below is present; nodes with no materials or a
                // null first material add nothing.
                if (node.m_Materials != null && node.m_Materials.Length > 0)
                {
                    if (node.m_Renderer.m_MaterialList.Length > 0)  //v3.6.1 BugFix (Editor side) Added restrictions if the material is nothing in the result already confirmed
                    {
                        if (node.m_Renderer.m_MaterialList[0] != null)
                        {
                            numof += node.CalcNumofDrawPolygon(obreniaMeshList);
                        }
                    }
                }
            }

            return numof;
        }


        public void WriteReflectionProbe(BinaryWriter writer, string textureReflectionCubeFolderName)
        {
            // Per probe: box projection flag, center, size, mipmap count, four zero bytes, the
            // probe index as decimal text ending in NUL, then its PNGs saved as separate files.
            writer.Write(m_OBRENIAReflectionProbeList.Count);

            int index = -1;

            foreach (var obreniaReflectionProbe in m_OBRENIAReflectionProbeList)
            {
                index++;

                // Null entries are skipped without writing anything.
                if (obreniaReflectionProbe != null)
                {
                    if (obreniaReflectionProbe.InternalDataStorage.Get<bool>("UseBoxProjection") == true)
                    {
                        writer.Write(1);
                    }
                    else
                    {
                        writer.Write(0);
                    }

                    var Center = obreniaReflectionProbe.InternalDataStorage.Get<System.Numerics.Vector3>("Center");
                    writer.Write(Center.X); writer.Write(Center.Y); writer.Write(Center.Z);

                    var Size = obreniaReflectionProbe.InternalDataStorage.Get<System.Numerics.Vector3>("Size");
                    writer.Write(Size.X); writer.Write(Size.Y); writer.Write(Size.Z);

                    int MipmapCount = obreniaReflectionProbe.InternalDataStorage.Get<int>("MipmapCount");

                    writer.Write(MipmapCount);

                    writer.Write((byte)0); //reserved
                    writer.Write((byte)0);
                    writer.Write((byte)0);
                    writer.Write((byte)0);


                    writer.Write(index.ToString().ToCharArray());
                    writer.Write('\0');


                    //Write cubemap to outside binary.

                    List<byte[]> PNGList = obreniaReflectionProbe.GetPNGBinaryList();
                    System.Diagnostics.Debug.Assert(PNGList != null);

                    for(int  i = 0; i < PNGList.Count; ++i)
                    {
                        byte[] PNG = PNGList[i];

                        string FileName = string.Format("reflection_cube_{0}.png", i);
                        // Each probe gets a subfolder named by its index. CreateDirectory does
                        // nothing if the folder exists, and WriteAllBytes replaces any earlier
                        // file. For example, probe 2's third image goes to
                        // folder/2/reflection_cube_2.png.
                        string folder = System.IO.Path.Combine(textureReflectionCubeFolderName, index.ToString());
                        System.IO.Directory.CreateDirectory(folder);
                        System.IO.File.WriteAllBytes(System.IO.Path.Combine(folder, FileName), PNG);
                    }
                }

            }

        }

    }
}
