using System.Collections.Generic;
using UnityEngine;

namespace ALVERIX.SolvaZo.AssetGenerator
{
    /// <summary>
    /// Names of the humanoid bones: InvMaps turns Unity's human bone name ("LeftUpperArm",
    /// "Left Thumb Proximal") into the VRM bone name ("leftUpperArm", "leftThumbProximal").
    /// </summary>
    public static class HumanBone2String
    {
        public static readonly Dictionary<string, string> InvMaps = CreateInvMaps();

        private static Dictionary<string, string> CreateInvMaps()
        {
            var maps = new Dictionary<string, string>();
            var names = HumanTrait.BoneName;
            for (var i = 0; i < names.Length; i++)
            {
                var bone = ((HumanBodyBones)i).ToString();
                maps[names[i]] = char.ToLowerInvariant(bone[0]) + bone.Substring(1);
            }
            return maps;
        }
    }
}
