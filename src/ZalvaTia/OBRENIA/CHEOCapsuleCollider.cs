namespace ZalvaTia.OBRENIA
{
    /// <summary>
    /// CapsuleCollider
    /// </summary>
    public class CHEOCapsuleCollider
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
        /// <summary>
        /// height
        /// </summary>
        public float m_Height { get; set; }
        /// <summary>
        /// direction (0 = X, 1 = Y, 2 = Z)
        /// </summary>
        public int m_Direction { get; set; }

        /// <summary>
        /// Direction stays 0-based here. CHEONode writes it as a float plus one, so Y (1) is
        /// written as 2.0.
        /// </summary>
        public CHEOCapsuleCollider(bool enabled, System.Numerics.Vector3 center, float radius, float height, int direction)
        {
            m_Enabled = enabled;
            m_Center = center;
            m_Radius = radius;
            m_Height = height;
            m_Direction = direction;
        }
    }
}
