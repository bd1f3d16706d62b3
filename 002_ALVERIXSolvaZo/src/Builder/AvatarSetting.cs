/*
 * Holds a scene's avatar settings: whether the avatar icon is shown, a list of dummy avatars and a
 * list of avatar file assets. Each is exposed through a property marked JsonableProperty, which
 * the JSON export reads. A further list of avatar blocks stays in Unity's serialized data, but its
 * property is marked JsonIgnore, so it never reaches JSON. When the editor adds or resets the
 * component, Reset fills the lists with preinstalled assets loaded by path, and
 * SetLatestJsonableValue has nothing to update.
 */
#region

using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEditor;
using UnityEngine;
using UnityEngine.Scripting.APIUpdating;
using ALVERIX.SolvaZo.Builder.Model;
using Object = UnityEngine.Object;
using AvatarFile = ALVERIX.SolvaZo.Builder.Components.AvatarFile;

#endregion

namespace ALVERIX.SolvaZo.Builder
{
    /// <summary>
    ///   アバターに関する情報のコンポーネントです。
    /// </summary>
    [AddComponentMenu("")]
    [DisallowMultipleComponent]
    [MovedFrom(false, "ALVERIX.SolvaZo.Builder", "ALVERIX.SolvaZo.Builder.Components")]
    public class AvatarSetting : MonoBehaviour, Components.IJsonable
    {
        [HideInInspector]
        [SerializeField]
        bool _AvatarIcon = false;
        [HideInInspector]
        [SerializeField]
        List<DummyAvatar> _dummyAvatars = new List<DummyAvatar>();
        [HideInInspector]
        [SerializeField]
        List<AvatarFile> _avatarFiles = new List<AvatarFile>();
        [HideInInspector]
        [SerializeField]
        List<AvatarBlock> _avatars = new List<AvatarBlock>();

        /// <summary>
        /// Reset joins these file names to the folder paths from Core.PathManager. If no asset sits
        /// at the resulting path, LoadAssetAtPath returns null and that null becomes the list
        /// entry.
        /// </summary>
        static readonly string INITIAL_DUMMY_AVATAR_NAME  = "dummy_human_02.heo";
        static readonly string INITIAL_AVATAR_NAME1 = "Vketchan_v1.6_MToon_blendshape.asset";
        static readonly string INITIAL_AVATAR_NAME2 = "Vketchan2_v1.6_MToon_blendshape.asset";
        static readonly string INITIAL_AVATAR_NAME3 = "Vketnyan_MToon_blendshape.asset";
        static readonly string INITIAL_AVATAR_NAME4 = "LesserMokuri_blendshape.asset";

        [Components.JsonableProperty]
        public bool avatariconshow
        {
            get => _AvatarIcon;
            set => _AvatarIcon = value;
        }
        [Components.JsonableProperty]
        public List<DummyAvatar> dummyavatars
        {
            get => _dummyAvatars;
            set => _dummyAvatars = value;
        }
        [Components.JsonableProperty]
        public List<AvatarFile> avatars
        {
            get => _avatarFiles;
            set => _avatarFiles = value;
        }

        [JsonIgnore]
        public List<AvatarBlock> Oldavatars_3_6
        {
            get => _avatars;
            set => _avatars = value;
        }

#region IJsonable

        public void SetLatestJsonableValue(bool isUpload) { }

#endregion
        /// <summary>
        /// The dummy list is appended to while the avatar file list is replaced. A second Reset
        /// therefore adds a second dummy entry but still leaves exactly four avatar file entries.
        /// </summary>
        void Reset()
        {
            //初期アバターとダミーアバターが、設置済みのものを指すように設定する.
            var dummyAvatar1Phoxel = new DummyAvatar(AssetDatabase.LoadAssetAtPath<TextAsset>(Path.Combine(Core.PathManager.GetDummyAvatarFolderPath,INITIAL_DUMMY_AVATAR_NAME)));
            _dummyAvatars.Add(dummyAvatar1Phoxel);
            _avatarFiles = new List<AvatarFile>
            {
                AssetDatabase.LoadAssetAtPath<AvatarFile>(Path.Combine(Core.PathManager.GetAvatarFileFolderPath, INITIAL_AVATAR_NAME1)),
                AssetDatabase.LoadAssetAtPath<AvatarFile>(Path.Combine(Core.PathManager.GetAvatarFileFolderPath, INITIAL_AVATAR_NAME2)),
                AssetDatabase.LoadAssetAtPath<AvatarFile>(Path.Combine(Core.PathManager.GetAvatarFileFolderPath, INITIAL_AVATAR_NAME3)),
                AssetDatabase.LoadAssetAtPath<AvatarFile>(Path.Combine(Core.PathManager.GetAvatarFileFolderPath, INITIAL_AVATAR_NAME4))
            };
        }
    }
}
