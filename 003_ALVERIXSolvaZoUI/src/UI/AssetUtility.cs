using System.IO;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    /// <summary>
    /// Asset helpers of the HEM animation converter: output names, saving clips into a folder, and
    /// the legacy copy of a humanoid model that the HEM exporter reads.
    /// </summary>
    public static class AssetUtility
    {
        /// <summary>The name with the prefix put before it and the suffix after it.</summary>
        public static string AddPrefixSuffix(string name, string prefix, string suffix)
        {
            return prefix + name + suffix;
        }

        /// <summary>
        /// Saves the clip as folderPath/fileName.anim, making the folder when it is missing. A
        /// taken name gets a number (AddIncrementNum), so an earlier clip is kept. As with
        /// AssetDatabase.CreateAsset, the clip takes the name of its file.
        /// </summary>
        public static void SaveAsset(AnimationClip clip, string folderPath, string fileName)
        {
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
                AssetDatabase.Refresh();
            }
            if (File.Exists(Path.Combine(folderPath, fileName + ".anim")))
            {
                fileName = AddIncrementNum(folderPath, fileName, "anim");
            }
            AssetDatabase.CreateAsset(clip, folderPath + "/" + fileName + ".anim");
        }

        /// <summary>
        /// A scene copy of the model set up as a legacy rig: it plays clips through an Animation
        /// component, and unless keepAnimator its Animator (controller and avatar) is removed.
        /// modelImporter is the import settings of the model file the object comes from, or null
        /// when it comes from none.
        /// </summary>
        public static GameObject CreateLegacyPrefab(GameObject model, out ModelImporter modelImporter, bool keepAnimator)
        {
            var source = PrefabUtility.GetCorrespondingObjectFromOriginalSource(model);
            modelImporter = AssetImporter.GetAtPath(PrefabUtility.GetPrefabAssetPathOfNearestInstanceRoot(source)) as ModelImporter;
            var legacy = Object.Instantiate(model);
            legacy.name = model.name;
            if (!keepAnimator)
            {
                Object.DestroyImmediate(legacy.GetComponent<Animator>());
            }
            if (legacy.GetComponent<Animation>() == null)
            {
                legacy.AddComponent<Animation>();
            }
            return legacy;
        }

        /// <summary>
        /// Gives target an Animator (added when missing) holding the avatar of source's Animator.
        /// Nothing changes when source has no Animator.
        /// </summary>
        public static void CopyAvatar(GameObject source, GameObject target)
        {
            if (!source.TryGetComponent<Animator>(out var sourceAnimator))
            {
                return;
            }
            if (!target.TryGetComponent<Animator>(out var animator))
            {
                animator = target.AddComponent<Animator>();
            }
            animator.avatar = sourceAnimator.avatar;
        }

        /// <summary>
        /// The first of fileName_1, fileName_2, ... that has no file with the extension (given
        /// without the dot) in the folder.
        /// </summary>
        public static string AddIncrementNum(string folderPath, string fileName, string extension)
        {
            int num = 1;
            string name;
            do
            {
                name = fileName + "_" + num++;
            }
            while (File.Exists(Path.Combine(folderPath, name + "." + extension)));
            return name;
        }
    }
}
