using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using ALVERIX.SolvaZo.Core;
using ALVERIX.SolvaZo.FileManagement;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    /// <summary>
    /// Turns HEM motion files into .anim clips: each file is read by DecodeHEM for the model, and
    /// every clip in it is saved into the folder under its name with the prefix and suffix.
    /// </summary>
    public static class HEMConverter
    {
        /// <summary>
        /// A coroutine converting one file a step. Empty rows are skipped. Clips are made legacy
        /// only for ModelImporterAnimationType.Legacy. A file that cannot be read or saved is
        /// logged and the run goes on; the closing dialog says whether every file converted.
        /// </summary>
        public static IEnumerator Convert2Anim(List<TextAsset> hems, GameObject legacyObj, ModelImporterAnimationType animationType, string folderPath, string prefix, string suffix)
        {
            var animator = legacyObj != null ? legacyObj.GetComponent<Animator>() : null;
            bool failed = false;
            int saved = 0;
            for (int i = 0; i < hems.Count; i++)
            {
                if (hems[i] == null)
                {
                    continue;
                }
                var path = AssetDatabase.GetAssetPath(hems[i]);
                EditorUtility.DisplayProgressBar("HEM", Path.GetFileName(path), (float)i / hems.Count);
                try
                {
                    var clips = Path.GetExtension(path) == ".hem" ? DecodeHEM.GetAnimationClips(path, animator) : null;
                    if (clips == null)
                    {
                        throw new InvalidDataException("Not an HEM file: " + path);
                    }
                    foreach (var clip in clips)
                    {
                        clip.legacy = animationType == ModelImporterAnimationType.Legacy;
                        AssetUtility.SaveAsset(clip, folderPath, AssetUtility.AddPrefixSuffix(clip.name, prefix, suffix));
                        saved++;
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    failed = true;
                }
                yield return null;
            }
            EditorUtility.ClearProgressBar();
            AssetDatabase.Refresh();
            var message = failed || saved == 0 ? "HEMAnimationConverter_ConvertFailed" : "HEMAnimationConverter_ConvertSuccess";
            EditorUtility.DisplayDialog(TranslationDatabase.GetTranslation("Dialog_HEMAnimationConverter_ConvertingComplete"), TranslationDatabase.GetTranslation(message), "OK");
        }
    }
}
