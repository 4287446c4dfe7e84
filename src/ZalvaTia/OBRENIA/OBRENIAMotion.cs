/*
 * Clip contract: Create builds from a game object and a humanoid bone table keyed by HELTransform;
 * Write emits it using animator and info components.
 */
using System.Collections.Generic;
using System.IO;
using ZalvaTia.Debug;
using ZalvaTia.Common;
using ZalvaTia.OBRENIAComponent;

namespace ZalvaTia.OBRENIA
{
    public interface IHEMClip
    {
        bool Create(CHEOGameObject obreniaGameObject, Dictionary<HELTransform, OBRENIAHumanBodyBones> HumanoidBoneTable);

        void Write(BinaryWriter writer, IHEOAnimatorComponent animator, IHEOInfoComponent obreniaInfo);
    }
}
