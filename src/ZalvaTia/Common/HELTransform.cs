/*
 * Local position, rotation and scale of an object plus its instance ID, which only the constructor
 * sets; with no equality override, dictionaries keyed on it compare references.
 */
using System.Numerics;

namespace ZalvaTia.Common
{
    public class HELTransform
    {
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; }
        public Vector3 localScale { get; set; }
        public int gameobjectInstanceID { get; private set; }

        public HELTransform(Vector3 pos, Quaternion rot, Vector3 scale, int instanceID)
        {
            localPosition = pos;
            localRotation = rot;
            localScale = scale;
            gameobjectInstanceID = instanceID;
        }
    }
}
