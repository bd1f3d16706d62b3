/*
 * Static helpers that rebuild parts of an activity JSON and run an export of an HEOActivity.
 * UpdateHeliScript and UpdateMotions copy each file through ActivityPathHelper and then replace
 * the scripts or motions entry of a JObject. UpdateActivity exports a copy of the preview objects
 * using a temporary VKCActivityExporter. FromJson turns one motions entry back into a MotionBlock
 * with its data file loaded.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ALVERIX.SolvaZo.Builder.Components;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

namespace ALVERIX.SolvaZo.UI
{
    public static class ActivityEditorHelper
    {
        public static void UpdateHeliScript(JObject json, List<TextAsset> heliScripts, string rootPath)
        {
            // The scripts entry must already be a JSON array. It is emptied in place and refilled,
            // in list order, with the paths that CopyHeliScript returns.
            var jsonScripts = (JArray)json["scripts"];
            jsonScripts.RemoveAll();
            foreach (var script in heliScripts)
            {
                var path = ActivityPathHelper.CopyHeliScript(rootPath, script);
                jsonScripts.Add(path);
            }
        }

        public static void UpdateMotions(JObject json, List<MotionBlock> motions, string rootPath)
        {
            var jsonMotions = (JObject)json["motions"];
            jsonMotions.RemoveAll();

            // Keyed by motionName; two motions with the same name make Add throw before the JSON
            // entry is replaced.
            var container = new Dictionary<string, MotionBlock>();
            foreach (var motion in motions)
            {
                ActivityPathHelper.CopyMotion(rootPath, motion.hem);
                container.Add(motion.motionName, motion);
            }

            json["motions"] = JObject.FromObject(container);
        }

        public static async void UpdateActivity(HEOActivity activity)
        {
            var previewObjRoot = activity.transform.Find("PreviewObjectRoot");
            if (previewObjRoot == null) return;

            GameObject copiedPreviewObjRoot = null;
            try
            {
                // The export runs on a copy so the scene's preview objects stay unchanged; the
                // finally block destroys the copy even when the export fails.
                copiedPreviewObjRoot = Object.Instantiate(previewObjRoot.gameObject);
                var exporter = copiedPreviewObjRoot.AddComponent<VKCActivityExporter>();
                exporter.ReadPathFromJson(activity.json);
                // Scripts already read from the JSON come first, followed by the non-null
                // inspector scripts not already listed.
                exporter.scripts = exporter.scripts.Concat(activity.HeliScripts.Where(t => t != null)).Distinct().ToList();
                exporter.motions = activity.Motions.Where(t => t.hem != null).ToList();

                ActivityPathHelper.CurrentExporter = exporter;

                VKCActivityExporterEditor editor =
                    UnityEditor.Editor.CreateEditor(exporter) as VKCActivityExporterEditor;

                var path = AssetDatabase.GetAssetPath(activity.json);
                // For example, a JSON file at "Assets/Acts/Foo/act.json" gives root "Assets/Acts"
                // and folder "Assets/Acts/Foo".
                var root = Path.GetDirectoryName(Path.GetDirectoryName(path));
                await editor!.ExportJson(path, root, Path.GetDirectoryName(path));
                Object.DestroyImmediate(exporter);
            }
            catch (System.Exception e)
            {
                // The method is async void, so errors are logged here instead of reaching a
                // caller.
                Debug.LogError(e);
            }
            finally
            {
                if (copiedPreviewObjRoot != null)
                {
                    Object.DestroyImmediate(copiedPreviewObjRoot);
                }
            }
        }

        /// <summary>
        /// Reads the entry twice: once as a MotionBlock for its fields, and once as a JObject for
        /// filename. The filename names a file under folder/data, for example
        /// "Assets/A/data/m.hem". The dictionary key becomes motionName.
        /// </summary>
        public static MotionBlock FromJson(string key, string json, string folder)
        {
            var jsonObj = JObject.Parse(json);

            var jsonBlock = JsonConvert.DeserializeObject<MotionBlock>(json);
            var filename = jsonObj["filename"].Value<string>();
            var hem = AssetDatabase.LoadAssetAtPath<TextAsset>(Path.Combine(folder, "data", filename));
            jsonBlock.hem = hem;
            jsonBlock.motionName = key;

            return jsonBlock;
        }
    }
}
