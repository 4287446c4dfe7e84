/*
 * Builds one exported scene node from a game object and serializes it as a flat binary record. The
 * constructor pulls the renderer, collider, animation, probe, shadow, mirror and alpha components
 * off the game object. As a side effect it appends reflection probes to lists shared by the whole
 * CHEONodeList, so each probe gets a single position. Write emits the name, local transform,
 * parent and mesh indices, at most one collider block, and a fixed tail of animation, probe,
 * lightmap and render flags. Parent and probe indices are resolved against the CHEONodeList, so
 * every node must be constructed before any node is written. CalcNumofDrawPolygon asks the mesh
 * list for the polygon count of this node's mesh and material pairing.
 */
using ZalvaTia.Common;
using ZalvaTia.OBRENIAComponent;
using HELMediator;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace ZalvaTia.OBRENIA
{
    public class CHEONode
    {
        public string m_Name { get; set; } = "";
        /// <summary>
        /// Position of this node in CHEONodeList.m_List; the constructor also stamps it onto the
        /// node's mesh.
        /// </summary>
        public int m_NodeIndex { get; private set; } = -1;

        public CHEOGameObject m_OBRENIAGameObject { get; set; }
        /// <summary>
        /// Null for the root node, which makes Write emit a parent index of -1.
        /// </summary>
        public CHEOGameObject m_ParentOBRENIAGameObject { get; set; }

        public CHEOMesh m_Mesh { get; private set; }
        /// <summary>
        /// Probe the renderer recorded as its closest one; Write uses it for the probe reference
        /// only when the node carries no probe of its own.
        /// </summary>
        private IHEOReflectionProbeComponent m_UsedClosestOBRENIAReflectionProbe = null;

        public CHEORenderer m_Renderer { get; private set; }

        /// <summary>
        /// Materials, and the mesh and renderer above, stay null when the object is inactive or has
        /// no mesh or skinned renderer; bones come only from a skinned renderer, and are kept even
        /// for an inactive object.
        /// </summary>
        public CHEOMaterial[] m_Materials { get; private set; } = null;
        public HELTransform[] m_Bones { get; private set; } = null;
        public HELTransform m_Transform { get; set; }

        /// <summary>
        /// Shared collider settings (type, target, physics values); the shape objects below come
        /// from its internal storage and hold only geometry and the enabled flag.
        /// </summary>
        private IHEOColliderComponent m_OBRENIACollider = null;
        private CHEOBoxCollider m_OBRENIABoxCollider = null;
        private CHEOSphereCollider m_OBRENIASphereCollider = null;
        private CHEOMeshCollider m_OBRENIAMeshCollider = null;
        private CHEOCapsuleCollider m_OBRENIACapsuleCollider = null;
        /// <summary>
        /// Set from marker components: the mesh flag must be true for a mesh collider to be
        /// exported, and the cylinder flag turns capsule data into a cylinder shape.
        /// </summary>
        private bool m_UseMeshCollider = false;
        private bool m_UseCylinderCollider = false;

        private IHEORotateAnimationComponent m_OBRENIAAnimation = null;
        private IHEOReflectionProbeComponent m_OBRENIAReflectionProbe = null;

        private IHEOShadowComponent m_OBRENIAShadow = null;
        private IHEOMirrorComponent m_OBRENIAMirror = null;

        /// <summary>
        /// Its value is written near the end of the record as the node's reflection detect type;
        /// when absent, None is written.
        /// </summary>
        private IHEOReflectionProbeDetectTypeComponent m_ObjectType = null;

        public IHEOUVScrollerComponent m_HEOUVScroller { get; private set; } = null;

        private IHEOAlphaAnimationComponent m_AlphaAnimation { get; set; } = null;



        //constructor..

        public CHEONode(int NodeIndex, CHEOGameObject obreniaGameObject, CHEOGameObject parent, ref List<IHEOReflectionProbeComponent> obreniaReflectionProbeList, ref List<int> HEORPIdKeyList, IHEOLODLevelComponent obreniaLODLevel)
        {
            // Identity and transform are copied before the active check, so even an inactive node
            // writes a name, transform and parent index.
            m_OBRENIAGameObject = obreniaGameObject;
            m_ParentOBRENIAGameObject = parent;
            m_Name = obreniaGameObject.m_Name;
            m_Transform = obreniaGameObject.m_Transform;
            m_NodeIndex = NodeIndex;


            IHEORendererComponent OBRENIARenderer = m_OBRENIAGameObject.GetOBRENIAComponent<IHEORendererComponent>();

            // An inactive object returns early, so its mesh, renderer, materials, colliders and
            // other components stay null and it registers no reflection probes; Write then emits
            // no collider, no animation and default probe, lightmap and flag values.
            if (m_OBRENIAGameObject.m_IsActive == false)
            {
                //If it is not displayed, only the bone information is stored.
                if (OBRENIARenderer != null)
                {
                    CHEOSkinnedMeshRenderer OBRENIASkinnedMeshRenderer = OBRENIARenderer.InternalDataStorage.Get<CHEOSkinnedMeshRenderer>("OBRENIASkinnedMeshRenderer");
                    if (OBRENIASkinnedMeshRenderer != null)
                    {
                        m_Bones = OBRENIASkinnedMeshRenderer.m_Bones;
                    }
                }

                return;
            }

            if (OBRENIARenderer != null)
            {
                // When both kinds are stored, the skinned renderer wins, and only it supplies
                // bones.
                CHEOSkinnedMeshRenderer OBRENIASkinnedMeshRenderer = OBRENIARenderer.InternalDataStorage.Get<CHEOSkinnedMeshRenderer>("OBRENIASkinnedMeshRenderer");
                CHEOMeshRenderer OBRENIAMeshRenderer = OBRENIARenderer.InternalDataStorage.Get<CHEOMeshRenderer>("OBRENIAMeshRenderer");

                m_UsedClosestOBRENIAReflectionProbe = OBRENIARenderer.InternalDataStorage.Get<IHEOReflectionProbeComponent>("ClosestOBRENIAReflectionProbe");


                if (OBRENIASkinnedMeshRenderer != null)
                {
                    m_Mesh = OBRENIASkinnedMeshRenderer.m_OBRENIAMesh;
                    m_Renderer = OBRENIASkinnedMeshRenderer;

                    m_Bones = OBRENIASkinnedMeshRenderer.m_Bones;
                    m_Materials = OBRENIASkinnedMeshRenderer.m_MaterialList;
                }
                else if (OBRENIAMeshRenderer != null)
                {
                    m_Mesh = OBRENIAMeshRenderer.m_OBRENIAMesh;
                    m_Renderer = OBRENIAMeshRenderer;

                    m_Materials = OBRENIAMeshRenderer.m_MaterialList;
                }

                // Stamping the node index onto the mesh links the mesh back to its node; if
                // several nodes hold the same mesh object, the index of the last one constructed
                // remains.
                if (m_Mesh != null)
                {
                    m_Mesh.m_NodeIndex = NodeIndex;
                }
            }

            // Colliders are read whether or not there is a renderer, so a collider-only object
            // still exports its shape.
            m_OBRENIACollider = obreniaGameObject.GetOBRENIAComponent<IHEOColliderComponent>();
            if (m_OBRENIACollider != null)
            {
                // Each shape is looked up on its own; several may be present, and Write picks one
                // by a fixed priority.
                m_OBRENIABoxCollider = m_OBRENIACollider.InternalDataStorage.Get<CHEOBoxCollider>("OBRENIABoxCollider");
                m_OBRENIASphereCollider = m_OBRENIACollider.InternalDataStorage.Get<CHEOSphereCollider>("OBRENIASphereCollider");
                m_OBRENIAMeshCollider = m_OBRENIACollider.InternalDataStorage.Get<CHEOMeshCollider>("OBRENIAMeshCollider");
                m_OBRENIACapsuleCollider = m_OBRENIACollider.InternalDataStorage.Get<CHEOCapsuleCollider>("OBRENIACapsuleCollider");
            }

            m_UseMeshCollider = obreniaGameObject.GetOBRENIAComponent<IHEOMeshColliderComponent>() != null;
            m_UseCylinderCollider = obreniaGameObject.GetOBRENIAComponent<IHEOCylinderColliderComponent>() != null;

            m_OBRENIAAnimation = obreniaGameObject.GetOBRENIAComponent<IHEORotateAnimationComponent>();

            m_HEOUVScroller = obreniaGameObject.GetOBRENIAComponent<IHEOUVScrollerComponent>();

            m_OBRENIAReflectionProbe = obreniaGameObject.GetOBRENIAComponent<IHEOReflectionProbeComponent>();
            // The node's own probe is appended only if its InstanceID is not yet in the key list.
            // The two lists grow together, so a probe's position in obreniaReflectionProbeList
            // becomes its exported index. Example: two nodes whose probes both have InstanceID 7
            // produce a single entry at index 0.
            if (m_OBRENIAReflectionProbe != null && HEORPIdKeyList.Contains(m_OBRENIAReflectionProbe.InternalDataStorage.Get<int>("InstanceID")) == false)
            {
                obreniaReflectionProbeList.Add(m_OBRENIAReflectionProbe);
                HEORPIdKeyList.Add(m_OBRENIAReflectionProbe.InternalDataStorage.Get<int>("InstanceID"));
            }

            if (m_UsedClosestOBRENIAReflectionProbe != null)
            {
                //Even if there is no reference, if there is a Renderer, it is supposed to have actually used it if it is dynamic loading, so add it.
                if (obreniaReflectionProbeList.Contains(m_UsedClosestOBRENIAReflectionProbe) == false)
                {
                    // After the reference check, the InstanceID check still matters, because a
                    // different object with the same InstanceID may already be listed.
                    int InstanceID = m_UsedClosestOBRENIAReflectionProbe.InternalDataStorage.Get<int>("InstanceID");
                    if (HEORPIdKeyList.Contains(InstanceID) == false)
                    {
                        obreniaReflectionProbeList.Add(m_UsedClosestOBRENIAReflectionProbe);
                        HEORPIdKeyList.Add(InstanceID);
                    }
                }
            }

            m_OBRENIAShadow = obreniaGameObject.GetOBRENIAComponent<IHEOShadowComponent>();

            m_OBRENIAMirror = obreniaGameObject.GetOBRENIAComponent<IHEOMirrorComponent>();

            m_ObjectType = obreniaGameObject.GetOBRENIAComponent<IHEOReflectionProbeDetectTypeComponent>();

            m_AlphaAnimation = obreniaGameObject.GetOBRENIAComponent<IHEOAlphaAnimationComponent>();

        }


        //functions..

        private EHEOColliderTargetFlagBits GetColliderTargetFlagBits(EHEOColliderTarget target)
        {
            // Starts at All, so any target value the switch does not match also exports as All.
            EHEOColliderTargetFlagBits bits = EHEOColliderTargetFlagBits.All;

            switch (target)
            {
                case EHEOColliderTarget.All:
                    bits = EHEOColliderTargetFlagBits.All;
                    break;
                case EHEOColliderTarget.AvatarOnly:
                    bits = EHEOColliderTargetFlagBits.Avatar;
                    break;
                case EHEOColliderTarget.SelfPlayerOnly:
                    bits = EHEOColliderTargetFlagBits.SelfPlayer;
                    break;
            }

            return bits;
        }

        /// <summary>
        /// Writes one node record; the field order below is the file layout. The collider block
        /// varies in length by shape, and every field after it is fixed. obreniaNodeList must be
        /// the list holding every node, since parent and probe indices are looked up in it.
        /// </summary>
        public void Write(BinaryWriter writer, CHEONodeList obreniaNodeList, CHEOMeshList obreniaMeshList, CHEOLightmapList obreniaLightmapList)
        {
            // The name goes out as raw characters in the writer's encoding with no length prefix,
            // followed by a NUL char that marks its end.
            writer.Write(m_Name.ToCharArray());
            writer.Write('\0');
            // Local transform: 3 position floats, 4 rotation floats in X, Y, Z, W order, then 3
            // scale floats.
            writer.Write(m_Transform.localPosition.X); writer.Write(m_Transform.localPosition.Y); writer.Write(m_Transform.localPosition.Z);
            writer.Write(m_Transform.localRotation.X); writer.Write(m_Transform.localRotation.Y); writer.Write(m_Transform.localRotation.Z); writer.Write(m_Transform.localRotation.W);
            writer.Write(m_Transform.localScale.X); writer.Write(m_Transform.localScale.Y); writer.Write(m_Transform.localScale.Z);

            int parentIndex = -1;  //Set to -1 for the top node
            if (m_ParentOBRENIAGameObject != null)
            {
                // The parent is looked up by its game object InstanceID; the result is -1 if that
                // object is not in the list.
                parentIndex = obreniaNodeList.GetIndex(m_ParentOBRENIAGameObject.m_Transform.gameobjectInstanceID);
            }
            writer.Write(parentIndex);

            int meshIndex = obreniaMeshList.GetIndex(m_Mesh, m_Materials);
            writer.Write(meshIndex); //Index of m_List corresponding to OBRENIAMesh (set to -1 if there is no mesh and no material)


            // Exactly one collider block is written, chosen in this order: enabled box, the node's
            // own reflection probe as a portal box, enabled sphere, enabled mesh with the mesh
            // marker, enabled capsule without the cylinder marker, enabled capsule with it,
            // otherwise None. A probe therefore hides any sphere, mesh or capsule collider on the
            // same node.
            if (m_OBRENIABoxCollider != null && m_OBRENIABoxCollider.m_Enabled)
            {
                //BoxCollider

                writer.Write((int)EHEOColliderShape.Box);

                // Without the shared collider component, fixed defaults keep the block the same
                // size: no physics, zero mass and restitution, rates of 1, and Quick grounding.
                if (m_OBRENIACollider != null)
                {
                    writer.Write((int)m_OBRENIACollider.m_ColliderType);
                    writer.Write((uint)GetColliderTargetFlagBits(m_OBRENIACollider.m_ColliderTarget)); //collider target
                    writer.Write(m_OBRENIACollider.m_UsePhysics == true ? 1 : 0);
                    writer.Write(m_OBRENIACollider.m_Fixed == true ? 1 : 0);
                    writer.Write(m_OBRENIACollider.m_EnableBody == true ? 1 : 0);
                    writer.Write(m_OBRENIACollider.m_Mass);
                    writer.Write(m_OBRENIACollider.m_Restitution);
                    writer.Write(m_OBRENIACollider.m_AllowCrossOver == true ? 1 : 0);
                    writer.Write(m_OBRENIACollider.m_CrossOverRate);
                    writer.Write(m_OBRENIACollider.m_ExtrudeSpeed);
                    writer.Write((int)m_OBRENIACollider.m_GroundingDetection);
                }
                else
                {
                    writer.Write(0);    //Box
                    writer.Write((uint)EHEOColliderTargetFlagBits.All);
                    writer.Write(0);    //UsePhysics - disabled
                    writer.Write(0);    //Fixed - disabled
                    writer.Write(0);    //EnableBody - disabled
                    writer.Write(0.0f);    //Mass
                    writer.Write(0.0f);    //Restitution
                    writer.Write(0);    //AllowCrossOver - disable
                    writer.Write(1.0f);    //CrossOverRate
                    writer.Write(1.0f);    //ExtrudeSpeed
                    writer.Write((int)EHEODynamicColliderGrounding.Quick);   //GroundingDetection - Quick
                }

                // Box geometry follows the settings: center, then size, 3 floats each.
                writer.Write(m_OBRENIABoxCollider.m_Center.X); writer.Write(m_OBRENIABoxCollider.m_Center.Y); writer.Write(m_OBRENIABoxCollider.m_Center.Z);
                writer.Write(m_OBRENIABoxCollider.m_Size.X); writer.Write(m_OBRENIABoxCollider.m_Size.Y); writer.Write(m_OBRENIABoxCollider.m_Size.Z);
            }
            else if (m_OBRENIAReflectionProbe != null)
            {
                // The position found here only confirms the probe is in the shared list; when it
                // is absent, shape None is written and no other collider is tried.
                int targetIndex = -1;

                int ProbeInstanceID = m_OBRENIAReflectionProbe.InternalDataStorage.Get<int>("InstanceID");

                int cur = -1;
                foreach (var ReflectionProbe in obreniaNodeList.m_OBRENIAReflectionProbeList)
                {
                    cur++;
                    int CheckID = ReflectionProbe.InternalDataStorage.Get<int>("InstanceID");
                    if (ProbeInstanceID == CheckID)
                    {
                        targetIndex = cur;
                        break;
                    }
                }

                if (targetIndex != -1)
                {
                    writer.Write((int)EHEOColliderShape.Box);        //Same as Collider to enhance compression efficiency
                    // A portal reuses the box layout with fixed settings, and uses the probe's
                    // stored Center and Size as its box.
                    writer.Write((int)EHEOColliderType.Portal);  //Collider Type : Portal
                    writer.Write((uint)EHEOColliderTargetFlagBits.All);

                    writer.Write(0);    //UsePhysics - disabled
                    writer.Write(0);    //Fixed - disabled 
                    writer.Write(0);    //EnableBody - disabled
                    writer.Write(0.0f);    //Mass
                    writer.Write(0.0f);    //Restitution
                    writer.Write(0);    //AllowCrossOver - disable
                    writer.Write(1.0f);    //CrossOverRate
                    writer.Write(1.0f);    //ExtrudeSpeed
                    writer.Write((int)EHEODynamicColliderGrounding.Quick);   //GroundingDetection - Quick


                    var Center = m_OBRENIAReflectionProbe.InternalDataStorage.Get<System.Numerics.Vector3>("Center");
                    writer.Write(Center.X); writer.Write(Center.Y); writer.Write(Center.Z);

                    var Size = m_OBRENIAReflectionProbe.InternalDataStorage.Get<System.Numerics.Vector3>("Size");
                    writer.Write(Size.X); writer.Write(Size.Y); writer.Write(Size.Z);
                }
                else
                {
                    writer.Write((int)EHEOColliderShape.None);
                }
            }
            else if (m_OBRENIASphereCollider != null && m_OBRENIASphereCollider.m_Enabled)
            {
                //SphereCollider

                writer.Write((int)EHEOColliderShape.Sphere);

                // Same settings layout as the box; the default type value written is 1 rather than
                // 0.
                if (m_OBRENIACollider != null)
                {
                    writer.Write((int)m_OBRENIACollider.m_ColliderType);
                    writer.Write((uint)GetColliderTargetFlagBits(m_OBRENIACollider.m_ColliderTarget)); //collider target
                    writer.Write(m_OBRENIACollider.m_UsePhysics == true ? 1 : 0);
                    writer.Write(m_OBRENIACollider.m_Fixed == true ? 1 : 0);
                    writer.Write(m_OBRENIACollider.m_EnableBody == true ? 1 : 0);
                    writer.Write(m_OBRENIACollider.m_Mass);
                    writer.Write(m_OBRENIACollider.m_Restitution);
                    writer.Write(m_OBRENIACollider.m_AllowCrossOver == true ? 1 : 0);
                    writer.Write(m_OBRENIACollider.m_CrossOverRate);
                    writer.Write(m_OBRENIACollider.m_ExtrudeSpeed);
                    writer.Write((int)m_OBRENIACollider.m_GroundingDetection);
                }
                else
                {
                    writer.Write(1);    //Sphere
                    writer.Write((uint)EHEOColliderTargetFlagBits.All);
                    writer.Write(0);    //UsePhysics - disabled
                    writer.Write(0);    //Fixed - disabled
                    writer.Write(0);    //EnableBody - disabled
                    writer.Write(0.0f);    //Mass
                    writer.Write(0.0f);    //Restitution
                    writer.Write(0);    //AllowCrossOver - disable
                    writer.Write(1.0f);    //CrossOverRate
                    writer.Write(1.0f);    //ExtrudeSpeed
                    writer.Write((int)EHEODynamicColliderGrounding.Quick);   //GroundingDetection - Quick
                }


                // Sphere geometry is the center plus a single radius, 4 floats in all.
                writer.Write(m_OBRENIASphereCollider.m_Center.X); writer.Write(m_OBRENIASphereCollider.m_Center.Y); writer.Write(m_OBRENIASphereCollider.m_Center.Z);
                writer.Write(m_OBRENIASphereCollider.m_Radius);

            }
            else if (m_OBRENIAMeshCollider != null && m_OBRENIAMeshCollider.m_Enabled && m_UseMeshCollider)   //Own specifications
            {
                //MeshCollider

                HELVertexBuffer obreniaVertexBuffer = m_OBRENIAMeshCollider.m_VertexBuffer;

                // A mesh collider with no vertex buffer exports as None instead of an empty mesh.
                if (obreniaVertexBuffer != null)
                {
                    writer.Write((int)EHEOColliderShape.Mesh);

                    // The mesh block carries fewer settings than the other shapes: it has no
                    // UsePhysics, Fixed, EnableBody, Mass or Restitution.
                    if (m_OBRENIACollider != null)
                    {
                        writer.Write((int)m_OBRENIACollider.m_ColliderType);
                        writer.Write((uint)GetColliderTargetFlagBits(m_OBRENIACollider.m_ColliderTarget)); //collider target
                        writer.Write(m_OBRENIACollider.m_AllowCrossOver == true ? 1 : 0);
                        writer.Write(m_OBRENIACollider.m_CrossOverRate);
                        writer.Write(m_OBRENIACollider.m_ExtrudeSpeed);
                        writer.Write((int)m_OBRENIACollider.m_GroundingDetection);
                    }
                    else
                    {
                        writer.Write(0);    //Box
                        writer.Write((uint)EHEOColliderTargetFlagBits.All);
                        writer.Write(0);    //AllowCrossOver - disable
                        writer.Write(1.0f);    //CrossOverRate
                        writer.Write(1.0f);    //ExtrudeSpeed
                        writer.Write((int)EHEODynamicColliderGrounding.Quick);   //GroundingDetection - Quick
                    }

                    // A fixed zero center and unit size, then a Quick grounding value, come before
                    // the vertex data.
                    writer.Write(0.0f); writer.Write(0.0f); writer.Write(0.0f); //center
                    writer.Write(1.0f); writer.Write(1.0f); writer.Write(1.0f); //size
                    writer.Write((int)EHEODynamicColliderGrounding.Quick);   //GroundingDetection - Quick


                    // The vertex buffer is wrapped in a temporary CHEOMesh only to use its
                    // vertex-only writer; that mesh is not added to the mesh list.
                    CHEOMesh obreniaMesh = new CHEOMesh(obreniaVertexBuffer);
                    obreniaMesh.WriteVertexOnly(writer);
                }
                else
                {
                    writer.Write((int)EHEOColliderShape.None); //Invalid collider
                }
            }
            else if (m_OBRENIACapsuleCollider != null && m_OBRENIACapsuleCollider.m_Enabled && m_UseCylinderCollider == false)  //Own specifications
            {
                //CapsuleCollider
                writer.Write((int)EHEOColliderShape.Capsule);

                if (m_OBRENIACollider != null)
                {
                    writer.Write((int)m_OBRENIACollider.m_ColliderType);
                    writer.Write((uint)GetColliderTargetFlagBits(m_OBRENIACollider.m_ColliderTarget)); //collider target
                    writer.Write(m_OBRENIACollider.m_UsePhysics == true ? 1 : 0);
                    writer.Write(m_OBRENIACollider.m_Fixed == true ? 1 : 0);
                    writer.Write(m_OBRENIACollider.m_EnableBody == true ? 1 : 0);
                    writer.Write(m_OBRENIACollider.m_Mass);
                    writer.Write(m_OBRENIACollider.m_Restitution);
                    writer.Write(m_OBRENIACollider.m_AllowCrossOver == true ? 1 : 0);
                    writer.Write(m_OBRENIACollider.m_CrossOverRate);
                    writer.Write(m_OBRENIACollider.m_ExtrudeSpeed);
                    writer.Write((int)m_OBRENIACollider.m_GroundingDetection);
                }
                else
                {
                    writer.Write(0);    //Box
                    writer.Write((uint)EHEOColliderTargetFlagBits.All);
                    writer.Write(0);    //UsePhysics - disabled
                    writer.Write(0);    //Fixed - disabled
                    writer.Write(0);    //EnableBody - disabled
                    writer.Write(0.0f);    //Mass
                    writer.Write(0.0f);    //Restitution
                    writer.Write(0);    //AllowCrossOver - disable
                    writer.Write(1.0f);    //CrossOverRate
                    writer.Write(1.0f);    //ExtrudeSpeed
                    writer.Write((int)EHEODynamicColliderGrounding.Quick);   //GroundingDetection - Quick
                }

                // Capsule geometry: center, radius, height, then the direction shifted up by one
                // and stored as a float, so direction 0 is written as 1.0 and 2 as 3.0.
                writer.Write(m_OBRENIACapsuleCollider.m_Center.X); writer.Write(m_OBRENIACapsuleCollider.m_Center.Y); writer.Write(m_OBRENIACapsuleCollider.m_Center.Z);
                writer.Write(m_OBRENIACapsuleCollider.m_Radius);
                writer.Write(m_OBRENIACapsuleCollider.m_Height);
                writer.Write((float)(m_OBRENIACapsuleCollider.m_Direction + 1));

            }
            else if (m_OBRENIACapsuleCollider != null && m_OBRENIACapsuleCollider.m_Enabled && m_UseCylinderCollider == true)  //Own specifications
            {
                //CylinderCollider
                writer.Write((int)EHEOColliderShape.Cylinder);

                if (m_OBRENIACollider != null)
                {
                    writer.Write((int)m_OBRENIACollider.m_ColliderType);
                    writer.Write((uint)GetColliderTargetFlagBits(m_OBRENIACollider.m_ColliderTarget)); //collider target
                    writer.Write(m_OBRENIACollider.m_UsePhysics == true ? 1 : 0);
                    writer.Write(m_OBRENIACollider.m_Fixed == true ? 1 : 0);
                    writer.Write(m_OBRENIACollider.m_EnableBody == true ? 1 : 0);
                    writer.Write(m_OBRENIACollider.m_Mass);
                    writer.Write(m_OBRENIACollider.m_Restitution);
                    writer.Write(m_OBRENIACollider.m_AllowCrossOver == true ? 1 : 0);
                    writer.Write(m_OBRENIACollider.m_CrossOverRate);
                    writer.Write(m_OBRENIACollider.m_ExtrudeSpeed);
                    writer.Write((int)m_OBRENIACollider.m_GroundingDetection);
                }
                else
                {
                    writer.Write(0);    //Box
                    writer.Write((uint)EHEOColliderTargetFlagBits.All);
                    writer.Write(0);    //UsePhysics - disabled
                    writer.Write(0);    //Fixed - disabled
                    writer.Write(0);    //EnableBody - disabled
                    writer.Write(0.0f);    //Mass
                    writer.Write(0.0f);    //Restitution
                    writer.Write(0);    //AllowCrossOver - disable
                    writer.Write(1.0f);    //CrossOverRate
                    writer.Write(1.0f);    //ExtrudeSpeed
                    writer.Write((int)EHEODynamicColliderGrounding.Quick);   //GroundingDetection - Quick
                }

                // The cylinder reads the capsule's fields in the same layout, so the two records
                // differ only in their shape code.
                writer.Write(m_OBRENIACapsuleCollider.m_Center.X); writer.Write(m_OBRENIACapsuleCollider.m_Center.Y); writer.Write(m_OBRENIACapsuleCollider.m_Center.Z);
                writer.Write(m_OBRENIACapsuleCollider.m_Radius);
                writer.Write(m_OBRENIACapsuleCollider.m_Height);
                writer.Write((float)(m_OBRENIACapsuleCollider.m_Direction + 1));

            }
            else
            {
                writer.Write((int)EHEOColliderShape.None);   //No collider assigned
            }


            // Rotation animation is flag 1 followed by 3 floats of rotation per second, or flag 0
            // with no floats.
            if (m_OBRENIAAnimation != null)
            {
                writer.Write(1);    //With animation

                writer.Write(m_OBRENIAAnimation.m_RotatePerSec.X); writer.Write(m_OBRENIAAnimation.m_RotatePerSec.Y); writer.Write(m_OBRENIAAnimation.m_RotatePerSec.Z);
            }
            else
            {
                writer.Write(0);    //No animation
            }


            // The probe block is always two ints: a flag that is 1 only for a node carrying its
            // own listed probe, then an index into the exported probe list or -1.
            if ((obreniaNodeList.m_OBRENIAReflectionProbeList != null) && (obreniaNodeList.m_OBRENIAReflectionProbeList.Count > 0))
            {
                if (m_OBRENIAReflectionProbe != null)
                {
                    //If it is an object (OBRENIAReflectionProbe) to which you assigned OBRENIAReflectionProbe component (=cube map),
                    //Object ReflectionProbe and reference ReflectionProbe are both OK

                    int targetIndex = -1;

                    int ProbeInstanceID = m_OBRENIAReflectionProbe.InternalDataStorage.Get<int>("InstanceID");

                    int cur = -1;
                    // This loop has no break, so the last match is kept; constructors append only
                    // unseen InstanceIDs, so that is also the only match.
                    foreach (var ReflectionProbe in obreniaNodeList.m_OBRENIAReflectionProbeList)
                    {
                        cur++;
                        int CheckID = ReflectionProbe.InternalDataStorage.Get<int>("InstanceID");
                        if (ProbeInstanceID == CheckID)
                        {
                            targetIndex = cur;
                        }
                    }

                    if (targetIndex != -1)
                    {
                        writer.Write(1);    //There is a reflectionProbe to be referenced by renderer
                        writer.Write(targetIndex);
                    }
                    else
                    {
                        //It is assumed that there are no reflectionProbes (actually it is not possible this situation)
                        System.Diagnostics.Debug.Assert(false);

                        writer.Write(0);    //There is no reflectionProbe to be referenced by renderer
                        writer.Write(-1);
                    }
                }
                else if (m_Renderer != null && m_UsedClosestOBRENIAReflectionProbe != null)
                {
                    //When referring to a renderer whose m_OBRENIAReflectionProbe = null (= cubemap that does not have OBRENIAReflectionProbe applied in the first place)
                    //(You can not refer to ReflectionProbe using the actual used closestReflectionProbe from the standpoint (actual contents) of OBRENIAPackage.)

                    int targetIndex = -1;

                    // Writes flag 0 with the closest probe's position, so the renderer refers to a
                    // probe it does not own; the index stays -1 when that probe's InstanceID is
                    // not listed.
                    int cur = -1;
                    foreach (var ReflectionProbe in obreniaNodeList.m_OBRENIAReflectionProbeList)
                    {
                        cur++;
                        int CheckID = ReflectionProbe.InternalDataStorage.Get<int>("InstanceID");
                        if (m_UsedClosestOBRENIAReflectionProbe.InternalDataStorage.Get<int>("InstanceID") == CheckID)
                        {
                            targetIndex = cur;
                        }
                    }

                    writer.Write(0);    //No direct ReflectionProbe specification
                    writer.Write(targetIndex);
                }
                else
                {
                    writer.Write(0);    //No direct ReflectionProbe specification
                    writer.Write(-1);   //No ReflectionProbe references
                }

            }
            else
            {
                writer.Write(0);    //No direct ReflectionProbe specification
                writer.Write(-1);    //No ReflectionProbe references
            }


            // A lightmap is written only for a renderer whose index is not -1; the source index is
            // translated to its position in the exported lightmap list.
            if (m_Renderer != null && m_Renderer.m_LightmapIndex != -1)
            {
                //Rendrer and there is a valid lightmap value

                int lightmapIndex = obreniaLightmapList.FindLightmapIndexToOutputIndex(m_Renderer.m_LightmapIndex);

                writer.Write(lightmapIndex);

                // Scale and offset go out as X, Y, Z, W; the default branch writes scale 1 and
                // offset 0.
                System.Numerics.Vector4 lightmapScaleOffset = m_Renderer.m_LightmapScaleOffset;
                writer.Write(lightmapScaleOffset.X);
                writer.Write(lightmapScaleOffset.Y);
                writer.Write(lightmapScaleOffset.Z);
                writer.Write(lightmapScaleOffset.W);
            }
            else
            {
                //If there is no valid Lightmap value

                writer.Write(-1);   // no lightmap
                writer.Write(1.0f); // ScaleU
                writer.Write(1.0f); // ScaleV
                writer.Write(0.0f); // OffsetU
                writer.Write(0.0f); // OffsetV
            }

            // Next comes the reflection detect type as an int, None by default.
            if (m_ObjectType != null)
            {
                writer.Write((int)m_ObjectType.m_ObjectType);
            }
            else
            {
                writer.Write((int)EHEOReflectionProbeDetectType.None);  //Temporarily as default, do not reflect
            }


            // v4.8.8 Add information.
            if (m_OBRENIAShadow != null)
            {
                // The last four ints are the shadow caster, shadow receiver, mirror and alpha
                // animation flags, each 1 or 0, and 0 when the component is missing.
                writer.Write(m_OBRENIAShadow.m_IsShadowCaster == true ? 1 : 0);
                writer.Write(m_OBRENIAShadow.m_IsShadowReceiver == true ? 1 : 0);
            }
            else
            {
                writer.Write(0);    //Not a shadow caster.
                writer.Write(0);    //Not a shadow receiver.
            }

            // v4.8.8 Add information.
            if (m_OBRENIAMirror != null)
            {
                writer.Write(m_OBRENIAMirror.m_EnableMirror == true ? 1 : 0);
            }
            else
            {
                writer.Write(0);    //Unsupported Mirror
            }



            // v4.8.9 Add information.
            if (m_AlphaAnimation != null)
            {
                writer.Write(m_AlphaAnimation.m_Enabled == true ? 1 : 0);  
            }
            else
            {
                writer.Write(0);    //Does not support AlphaAnimation.
            }


        }

        //Number of rendering polygons for the whole model
        public int CalcNumofDrawPolygon(CHEOMeshList obreniaMeshList)
        {
            // m_Materials must not be null here, and it is null for inactive nodes and nodes
            // without a renderer; CHEONodeList.CalcNumofDrawPolygon filters those out before
            // calling.
            if (m_Materials.Length == 0)
            {
                return 0;
            }

            // -1 means the mesh list has no entry for this mesh and material pair, which counts as
            // zero polygons.
            int meshIndex = obreniaMeshList.GetIndex(m_Mesh, m_Materials);

            if (meshIndex == -1)
            {
                return 0;
            }

            return obreniaMeshList.m_List[meshIndex].CalcNumofPolygon();
        }
    }
}
