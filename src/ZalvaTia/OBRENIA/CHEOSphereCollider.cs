/*
 * Holds a sphere collider's enabled flag, center and radius; CHEONode writes the center and radius
 * only when the flag is set and no enabled box collider or own reflection probe takes priority.
 */
namespace ZalvaTia.OBRENIA
{
    /// <summary>
    /// SphereCollider
    /// </summary>
    public class CHEOSphereCollider
    {
        /// <summary>
        /// enabled
        /// </summary>
        public bool m_Enabled { get; set; }
        /// <summary>
        /// center
        /// </summary>
        public System.Numerics.Vector3 m_Center { get; set; }
        /// <summary>
        /// radius
        /// </summary>
        public float m_Radius { get; set; }

        public CHEOSphereCollider(bool enabled, System.Numerics.Vector3 center, float radius)
        {
            m_Enabled = enabled;
            m_Center = center;
            m_Radius = radius;
        }
    }
}
