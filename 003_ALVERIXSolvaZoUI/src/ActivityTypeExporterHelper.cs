/*
 * Walks the exportable components under a VKCActivityExporter and copies the assets each one
 * references into the export root through ActivityPathHelper. It then writes the returned relative
 * paths into each component's data model. ExportHEO runs the steps in a fixed order: audio,
 * background textures, fields, particles, planes, objects, then video triggers. Component names
 * link to earlier export data: exporter.ItemPath supplies stored paths for fields and particles,
 * and the "items" array of exporter.SrcJson supplies the file names reused for audio, background
 * textures and objects. Fields are also converted to HEO files, and the converter's messages go to
 * the Unity log.
 */
using ALVERIX.SolvaZo.Builder.Components;
using ALVERIX.SolvaZo.Builder.Model;
using ALVERIX.SolvaZo.UI;
using System.IO;
using System.Threading.Tasks;
using HEOExporter;
using HEOExporter.HEO;
using ALVERIX.SolvaZo.Core;using UnityEditor;
using UnityEngine;
using ALVERIX.SolvaZo.DebugLog;
using Newtonsoft.Json.Linq;
using HELMediator;
using HELMediator.HELComponentModule;

namespace ALVERIX.SolvaZo.UI
{
    public static class ActivityTypeExporterHelper
    {
        /// <summary>
        /// The field step is awaited, so every field has its file name and HEO file, and any
        /// exception from its conversion reaches the caller, before the returned task ends.
        /// </summary>
        public static async Task ExportHEO(VKCActivityExporter exporter, string path, string jsonName)
        {
            exporter.ExportHEOAudio(path);
            exporter.ExportHEOBackgroundTexture(path);
            await exporter.ExportHEOField(path);
            exporter.ExportHEOParticle(path);
            exporter.ExportHEOPlane(path);
            exporter.ExportHEOObject(path);
            exporter.ExportHEOVideoTrigger(path, jsonName);
        }

        public static void ExportHEOVideoTrigger(this VKCActivityExporter exporter, string path, string jsonName)
        {
            // GetComponentsInChildren is called without includeInactive, so only components on
            // active objects are found. Each clip goes to the video folder, and its relative path
            // becomes the trigger's video url.
            foreach (var heoVideoTrigger in exporter.GetComponentsInChildren<HEOVideoTrigger>())
            {
                heoVideoTrigger.videoTrigger.videourl = ActivityPathHelper.CopyVideo(path, heoVideoTrigger.videoClip, jsonName);
            }
        }

        public static void ExportHEOPlane(this VKCActivityExporter exporter, string path)
        {
            foreach (var heoPlane in exporter.GetComponentsInChildren<HEOPlane>())
            {
                // The Japanese and English textures are copied separately, and each field gets the
                // path of its own copy.
                heoPlane.plane.filename = ActivityPathHelper.CopyImage(path, heoPlane.textureInJP);
                heoPlane.plane.filenameen = ActivityPathHelper.CopyImage(path, heoPlane.textureInEN);
            }
        }
        
        public static void ExportHEOParticle(this VKCActivityExporter exporter, string path)
        {
            foreach (var heoParticle in exporter.GetComponentsInChildren<HEOParticle>())
            {
                // A name found in ItemPath reuses the stored path as it is and copies nothing;
                // otherwise the .hep folder is copied and its new path is stored.
                if (exporter.ItemPath.TryGetValue(heoParticle.name, out var itemPath))
                {
                    heoParticle.particle.filename = itemPath;
                }
                else
                {
                    heoParticle.particle.filename = ActivityPathHelper.CopyParticle(path, heoParticle.hep);
                }
            }
        }
        
        /// <summary>
        /// The returned task ends once every field is converted; the fields are converted one
        /// after another inside this method.
        /// </summary>
        public static async Task ExportHEOField(this VKCActivityExporter exporter, string path)
        {
            var heoFields = exporter.GetComponentsInChildren<HEOField>();
            foreach (var heoField in heoFields)
            {
                string heoPath;
                // The stored path is taken as relative to the root: "data/field/Stage/Stage.heo"
                // under "C:\out" writes C:\out\data\field\Stage\Stage.heo and sets filename to
                // "./data/field/Stage/Stage.heo".
                if (exporter.ItemPath.TryGetValue(heoField.name, out var itemPath))
                {
                    heoPath = Path.Combine(path, itemPath);
                    heoField.field.filename = "./" + itemPath;
                }
                else
                {
                    // Without a stored path, the file goes to data/field/<name>/<name>.heo, which
                    // PathCut turns into something like "./data/field/Stage/Stage.heo".
                    var fieldPath = ActivityPathHelper.GetFieldFolderPath(path, heoField.name);
                    heoPath = Path.Combine(fieldPath, heoField.name + ".heo");
                    heoField.field.filename = ActivityPathHelper.PathCut(heoPath, path);
                }

                // The file name is set before conversion, so it stays set even when the conversion
                // below fails.
                var heoDracoSettings = HEODracoSettings.Default;

                // The game object is first turned into the converter's root object using default
                // Draco settings, and that object is then exported to heoPath.
                var result = await HEOExporter.CHEOExporter.Export(
                    await HELRootHEOGameObject.Create(heoField.gameObject, heoDracoSettings), heoPath);

                // Both outcomes log the same three lists at error, warning and info level, in the
                // format "[result]: name, param, original". A failed result is only logged, and
                // the loop goes on to the next field.
                if (!result.Success)
                {
                    foreach (var heoStatus in result.ErrorList)
                    {
                        var logMessage = string.Format("[{0}]: {1}, {2}, {3}", heoStatus.result, heoStatus.name, heoStatus.param, heoStatus.original);
                        Debug.LogError(logMessage);
                    }

                    foreach (var heoStatus in result.WarnList)
                    {
                        var logMessage = string.Format("[{0}]: {1}, {2}, {3}", heoStatus.result, heoStatus.name, heoStatus.param, heoStatus.original);
                        Debug.LogWarning(logMessage);
                    }

                    foreach (var heoStatus in result.LogList)
                    {
                        var logMessage = string.Format("[{0}]: {1}, {2}, {3}", heoStatus.result, heoStatus.name, heoStatus.param, heoStatus.original);
                        Debug.Log(logMessage);
                    }
                }
                else
                {
                    foreach (var heoStatus in result.ErrorList)
                    {
                        var logMessage = string.Format("[{0}]: {1}, {2}, {3}", heoStatus.result, heoStatus.name, heoStatus.param, heoStatus.original);
                        Debug.LogError(logMessage);
                    }

                    foreach (var heoStatus in result.WarnList)
                    {
                        var logMessage = string.Format("[{0}]: {1}, {2}, {3}", heoStatus.result, heoStatus.name, heoStatus.param, heoStatus.original);
                        Debug.LogWarning(logMessage);
                    }

                    foreach (var heoStatus in result.LogList)
                    {
                        var logMessage = string.Format("[{0}]: {1}, {2}, {3}", heoStatus.result, heoStatus.name, heoStatus.param, heoStatus.original);
                        Debug.Log(logMessage);
                    }
                }
            }
        }

        public static void ExportHEOBackgroundTexture(this VKCActivityExporter exporter, string path)
        {
            var heoBackgroundTextures = exporter.GetComponentsInChildren<HEOBackgroundTexture>();
            foreach (var heoBackgroundTexture in heoBackgroundTextures)
            {
                // Takes the first "items" entry whose "name" equals the component name. With no
                // SrcJson, no items array or no match, the file name stays empty.
                JObject heoBackgroundTextureJsonNode = null;
                JArray jsonArr = exporter.SrcJson?["items"] as JArray;
                if (jsonArr != null)
                {
                    foreach (JToken jsonToken in jsonArr)
                    {
                        if (jsonToken is JObject jsonNode)
                        {
                            if (jsonNode["name"].Value<string>() == heoBackgroundTexture.name)
                            {
                                heoBackgroundTextureJsonNode = jsonNode;
                                break;
                            }
                        }
                    }
                }
                // An empty name makes CopyImage pick data/image/<asset file name>; a stored name
                // is reused as the destination, so the same file is overwritten.
                var heoBackgroundTextureFilename = heoBackgroundTextureJsonNode?["filename"]?.Value<string>() ?? string.Empty;
                heoBackgroundTexture.backgroundTexture.filename = ActivityPathHelper.CopyImage(path, heoBackgroundTexture.texture, heoBackgroundTextureFilename);
            }
        }

        public static void ExportHEOAudio(this VKCActivityExporter exporter, string path)
        {
            var heoAudios = exporter.GetComponentsInChildren<HEOAudio>();
            foreach (var audio in heoAudios)
            {
                // Same first-match lookup by name as the background textures use.
                JObject heoAudioJsonNode = null;
                JArray jsonArr = exporter.SrcJson?["items"] as JArray;
                if (jsonArr != null)
                {
                    foreach (JToken jsonToken in jsonArr)
                    {
                        if (jsonToken is JObject jsonNode)
                        {
                            if (jsonNode["name"].Value<string>() == audio.name)
                            {
                                heoAudioJsonNode = jsonNode;
                                break;
                            }
                        }
                    }
                }

                // A stored "filename" is reused as the destination; otherwise CopyAudio picks the
                // audio folder or the exporter's audio override.
                var heoAudioFilename = heoAudioJsonNode?["filename"]?.Value<string>() ?? string.Empty;
                audio.Audio.filename = ActivityPathHelper.CopyAudio(path, audio.audioClip, heoAudioFilename);
            }
        }

        public static void ExportHEOObject(this VKCActivityExporter exporter, string path)
        {
            var heoObjects = exporter.GetComponentsInChildren<HEOObject>();

            foreach (var heoObject in heoObjects)
            {
                // The matching items entry supplies an earlier destination for each file kind:
                // "filename", "filename_png", "filename_astc" and "filename_etc2".
                JObject heoObjectJsonNode = null;
                JArray jsonArr = exporter.SrcJson?["items"] as JArray;

                if (jsonArr != null)
                {
                    foreach (JToken jsonToken in jsonArr)
                    {
                        if (jsonToken is JObject jsonNode)
                        {
                            if (jsonNode["name"].Value<string>() == heoObject.name)
                            {
                                heoObjectJsonNode = jsonNode;
                                break;
                            }
                        }
                    }
                }

                // Each check uses Unity's object truth test, which is true only for an assigned
                // asset that has not been destroyed. The checks are independent, so filename is
                // written by heoOrVrm, then vrm, then glb, and the last of these that is set wins.
                if (heoObject.heoOrVrm)
                {
                    // The HEO copy does not reuse a stored name; its folder is rebuilt from the
                    // asset's own name.
                    heoObject.@object.filename = ActivityPathHelper.CopyHEOFileObject(path, heoObject.heoOrVrm);
                }
                if (heoObject.vrm)
                {
                    var heoObjectFilename = heoObjectJsonNode?["filename"]?.Value<string>() ?? string.Empty;
                    heoObject.@object.filename = ActivityPathHelper.CopyVrm(path, heoObject.vrm, heoObjectFilename);
                }
                if (heoObject.hrmPng)
                {
                    var heoObjectFilename = heoObjectJsonNode?["filename_png"]?.Value<string>() ?? string.Empty;
                    // The texture-format variants also go through CopyVrm, so they land in the
                    // avatar folder, each under its own stored name.
                    heoObject.@object.filename_png = ActivityPathHelper.CopyVrm(path, heoObject.hrmPng, heoObjectFilename);
                }
                if (heoObject.hrmAstc)
                {
                    var heoObjectFilename = heoObjectJsonNode?["filename_astc"]?.Value<string>() ?? string.Empty;
                    heoObject.@object.filename_astc = ActivityPathHelper.CopyVrm(path, heoObject.hrmAstc, heoObjectFilename);
                }
                if (heoObject.hrmEtc2)
                {
                    var heoObjectFilename = heoObjectJsonNode?["filename_etc2"]?.Value<string>() ?? string.Empty;
                    heoObject.@object.filename_etc2 = ActivityPathHelper.CopyVrm(path, heoObject.hrmEtc2, heoObjectFilename);
                }
                if (heoObject.glb)
                {
                    var heoObjectFilename = heoObjectJsonNode?["filename"]?.Value<string>() ?? string.Empty;
                    heoObject.@object.filename = ActivityPathHelper.CopyVrm(path, heoObject.glb, heoObjectFilename);
                }

                // Pose mode copies the single hem into pose; Motion mode copies the hem of every
                // entry in motions and stores each path on that entry; any other mode copies no
                // motion.
                if (heoObject.objectMode == ObjectMode.Pose)
                {
                    heoObject.@object.pose = ActivityPathHelper.CopyMotion(path, heoObject.hem);
                }
                else if (heoObject.objectMode == ObjectMode.Motion)
                {
                    foreach (var motion in heoObject.@object.motions)
                    {
                        motion.filename = ActivityPathHelper.CopyMotion(path, motion.hem);
                    }
                }
            }
        }
    }
}
