/*
 * Execute gathers all MonoBehaviours once, inactive ones included, and reuses that array in every
 * phase and in the fail path. The phases run in this order: refresh hooks, the world JSON built
 * from the DalnevikCloudSetting's components and every IItem, file copying, HEOField writing, and
 * finally the end hooks. The refresh hooks run before any member is read, so the JSON and the
 * copied files reflect isUpload. ExportableFiles and JsonableMembers use reflection over public
 * and non-public instance members that carry the matching attribute.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using ALVERIX.SolvaZo.Builder;
using ALVERIX.SolvaZo.Builder.Components;
using ALVERIX.SolvaZo.Core;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace ALVERIX.SolvaZo.Pipeline
{
    /// <summary>
    /// The export stage: refreshes every component's data (file paths, clickables, latest info),
    /// then writes the world JSON into the release folder (the upload folder for an upload): the
    /// world setting's [JsonableProperty] members, and under "items" every item's. The files the
    /// components' [ExportableField]s name are copied there too, and each field is written as HEO. A
    /// failure runs the fail hooks and is passed on.
    /// </summary>
    public static class ExportProcessSystem
    {
        /// <summary>
        /// Reset at the start and set only after the end hooks, so it is false after any failed
        /// run.
        /// </summary>
        public static bool isExportProcessSucceed { get; private set; }

        public static async Task Execute(bool isUpload, bool isShowDialog)
        {
            isExportProcessSucceed = false;
            // true includes inactive objects.
            var behaviours = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>(true);
            try
            {
                var setting = UnityEngine.Object.FindObjectOfType<DalnevikCloudSetting>();
                // Thrown inside the try, so the fail hooks still run.
                if (setting == null) throw new InvalidOperationException("No DalnevikCloudSetting in the scene.");

                foreach (var jsonable in behaviours.OfType<IJsonable>()) jsonable.SetLatestJsonableValue(isUpload);
                foreach (var exportable in behaviours.OfType<IExportable>()) exportable.SetFilePath(isUpload);
                // The avatars listed on the setting get their paths too; null entries are skipped.
                foreach (var avatar in setting.avatars.Where(x => x != null)) avatar.SetFilePath(isUpload);
                foreach (var clickable in behaviours.OfType<IHavingClickable>()) clickable.CollectClickables(isUpload);
                foreach (var nameplates in behaviours.OfType<IHavingNameplateList>()) nameplates.SetLatestInfo(isUpload);

                var world = new JObject();
                foreach (var component in setting.GetComponents<MonoBehaviour>())
                {
                    // IItem components on the setting's object are skipped here because they are
                    // written under "items".
                    if (component is IItem) continue;
                    // A later component with the same key overwrites an earlier one.
                    foreach (var pair in JsonableMembers(component)) world[pair.Key] = pair.Value;
                }

                var items = new JArray();
                // Ascending Priority. OrderBy is stable, so items with equal priority keep the
                // order of the scene search.
                foreach (var item in behaviours.OfType<IItem>().OrderBy(x => x.Priority))
                {
                    item.SetLatestInfo(isUpload);
                    // Only values are appended, so the array holds one element per member, not one
                    // per item; for example, an item with two members adds two elements, and the
                    // keys are dropped.
                    foreach (var pair in JsonableMembers(item)) items.Add(pair.Value);
                }
                world["items"] = items;

                // The world name is concatenated directly; for example, worldname "Plaza" gives
                // folder + "Plaza.json".
                var folder = isUpload ? PathManager.GetUploadSceneFolderPath : PathManager.GetReleaseSceneFolderPath;
                Directory.CreateDirectory(folder);
                HEOJsonUtility.WriteJson(world, folder + setting.worldname + ".json", isShowDialog);

                // The components' files, and the avatar files' with their motions and the dummy avatars'.
                var avatars = setting.avatars.Where(x => x != null).ToList();
                // An avatar with null motions contributes no motions rather than throwing.
                var sources = behaviours.Cast<object>().Concat(avatars).Concat(avatars.SelectMany(x => x.motions ?? new List<MotionBlock>()))
                    .Concat(setting.dummyavatars.Where(x => x != null));
                // Distinct copies an asset referenced by several sources only once. ToList
                // evaluates the sequence before the awaits.
                foreach (var file in sources.SelectMany(ExportableFiles).Distinct().ToList())
                {
                    // isDirWorldName selects the overload that is also given the world name.
                    if (setting.isDirWorldName) await CopyOperation.ExportFileToReleaseFolder(file, isUpload, setting.worldname, 0);
                    else await CopyOperation.ExportFileToReleaseFolder(file, isUpload, 0);
                }
                var root = isUpload ? PathManager.GetUploadFolderPath : PathManager.GetReleaseFolderPath;
                foreach (var field in behaviours.OfType<HEOField>())
                {
                    // Each field is written with the default Draco settings to the root folder
                    // plus the field's file name.
                    var (written, _) = await HEOExporter.HEO.HEOExporterInternal.Export(field.gameObject, root + field.field.filename, HEOExporter.HEO.HEODracoSettings.Default);
                    // A failed write becomes an exception, so the fail hooks run and the export
                    // stops.
                    if (!written) throw new IOException("The field " + field.name + " could not be written.");
                }

                // The end hooks run only after the JSON, the files and the fields are all written.
                foreach (var handler in behaviours.OfType<IExportProcessEndHandler>()) handler.OnExportProcessEnd();
                isExportProcessSucceed = true;
            }
            catch (Exception)
            {
                // The fail hooks run, and then the bare throw rethrows the original exception with
                // its stack trace.
                foreach (var handler in behaviours.OfType<IExportProcessFailHandler>()) handler.OnExportProcessFail();
                throw;
            }
        }

        /// <summary>The assets a component's or model's [ExportableField]s hold, single or in lists.</summary>
        private static IEnumerable<UnityEngine.Object> ExportableFiles(object component)
        {
            // Only fields are searched, not properties; private ones are included.
            foreach (var field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (field.GetCustomAttribute<ExportableField>() == null) continue;
                var value = field.GetValue(component);
                // Unity's != null also drops destroyed objects. Strings are excluded from the list
                // branch because they enumerate as characters.
                if (value is UnityEngine.Object asset && asset != null) yield return asset;
                else if (value is System.Collections.IEnumerable list && !(value is string))
                    foreach (var item in list.OfType<UnityEngine.Object>().Where(x => x != null)) yield return item;
            }
        }

        /// <summary>
        /// The non-null [JsonableProperty] fields and properties of a component, keyed by the
        /// attribute's name or the member's own.
        /// </summary>
        private static IEnumerable<KeyValuePair<string, JToken>> JsonableMembers(object component)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            foreach (var member in component.GetType().GetMembers(flags))
            {
                var attribute = member.GetCustomAttribute<JsonableProperty>();
                if (attribute == null) continue;
                // Indexer properties and other member kinds, such as methods, give null and are
                // skipped.
                object value = member switch
                {
                    FieldInfo f => f.GetValue(component),
                    PropertyInfo p when p.GetIndexParameters().Length == 0 => p.GetValue(component),
                    _ => null
                };
                if (value == null) continue;
                // Keyed by the attribute's Name when it is set, otherwise by the member's own
                // name, and serialized with the default JSON serializer.
                yield return new KeyValuePair<string, JToken>(attribute.Name ?? member.Name, JToken.FromObject(value));
            }
        }
    }
}
