/*
 * Holds a box collider's enabled flag, center and size as plain settable values; the tests expect
 * the center and then the size as six floats after the shared collider settings.
 */
namespace ZalvaTia.OBRENIA
{
    /// <summary>
    /// BoxCollider
    /// </summary>
    public class CHEOBoxCollider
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
        /// size
        /// </summary>
        public System.Numerics.Vector3 m_Size { get; set; }

        public CHEOBoxCollider(bool enabled, System.Numerics.Vector3 center, System.Numerics.Vector3 size)
        {
            m_Enabled = enabled;
            m_Center = center;
            m_Size = size;
        }
    }
}
