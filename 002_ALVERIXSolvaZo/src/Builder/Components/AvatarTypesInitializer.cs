/*
 * Fetches the avatar type list from ShenronApi once when the Unity editor loads scripts, and
 * exposes it read-only through AvatarTypes.
 */
using System.Linq;
using ALVERIX.SolvaZo.Core;
using ALVERIX.SolvaZo.Builder.Model;
using UnityEditor;
using System.Threading;
using UnityEngine;

namespace ALVERIX.SolvaZo.Builder.Components
{
    public static class AvatarTypesInitializer
    {
        private static AvatarType[] _avatarTypes;
        public static AvatarType[] AvatarTypes => _avatarTypes;

        [InitializeOnLoadMethod]
        private static async void Initialize()
        {
            try
            {
                var cancellation = new CancellationTokenSource();
                ResponseAvatarTypes resp = await ShenronApi.GetAvatarTypesAsync(cancellation.Token);
                _avatarTypes = resp.Data.Select(x => new AvatarType(x.Label, x.Name, x.NameEn)).ToArray();
            }
            catch
            {
                Debug.LogError(TranslationDatabase.GetTranslation("DebugConsole_AvatarFile_AvatarType"));
                return;
            }
        }
    }
}
