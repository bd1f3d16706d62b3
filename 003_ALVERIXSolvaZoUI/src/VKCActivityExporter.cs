/*
 * Collects an activity's scripts, motions, thumbnail and item data for export, and can also read
 * paths back from an existing activity JSON. BuildBefore fills an ExpandoObject, used as a
 * key/value dictionary, in a fixed order, passing each asset with the JSON's folder to
 * ActivityPathHelper. The editor then writes that object out as JSON. ReadPathFromJson works the
 * other way: it keeps the parsed JSON in SrcJson, records folder and item file paths in the
 * NonSerialized fields and appends the referenced scripts.
 */
using System.Collections.Generic;
using ALVERIX.SolvaZo.Builder.Components;
using ALVERIX.SolvaZo.Core;
using ALVERIX.SolvaZo.FileManagement;
using ALVERIX.SolvaZo.Pipeline;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Dynamic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
	public class VKCActivityExporter : MonoBehaviour
	{
		[NonSerialized] public string SourceHeliScriptPath;
		
		[JsonIgnore] public List<TextAsset> scripts = new List<TextAsset>();
		
		[JsonIgnore] public Texture2D thumbnail;
		
		[JsonIgnore] public List<MotionBlock> motions = new List<MotionBlock>();

		[NonSerialized] public string MotionPath;
		[NonSerialized] public string ThumbnailPath;
		[NonSerialized] public string VrmPath;
		[NonSerialized] public string VideoPath;
		[NonSerialized] public string AudioPath;
		
		[NonSerialized] public Dictionary<string, string> ItemPath = new Dictionary<string, string>();
		[NonSerialized] public JObject SrcJson;

		/// <summary>
		/// Each Prepare step calls Add, which throws on a repeated key, so each key is written by
		/// one step only. sdkversion and thumbnail may be absent, while scripts, motions and items
		/// are always present, possibly empty.
		/// </summary>
		public ExpandoObject BuildBefore(string jsonFile)
		{
			var result = new ExpandoObject();
			var dic = result as IDictionary<string, object>;
			var rootPath = Path.GetDirectoryName(jsonFile);
			PerpareVersionInfo(dic);
			PrepareHeliScript(dic, rootPath);
			PrepareMotion(dic, rootPath);
			PerpareThumbnail(dic, rootPath);
			PrepareExporter(dic);
			PrepareItems(dic);
			return result;
		}

		private void PerpareVersionInfo(IDictionary<string, object> dic)
		{
			const string key = "sdkversion";
			var versionName = VersionUpdateManager.GetVersion();
			// While the version still reads "Loading..." the key is left out. Otherwise only the
			// major part is kept, e.g. "2.3.1" splits to "2" and is stored as the integer 2.
			if (versionName != "Loading...")
			{
				var version = int.Parse(versionName.Split('.')[0]);
				dic.Add(key,version);
			}
		}

		private void PerpareThumbnail(IDictionary<string, object> result, string rootPath)
		{
			if (thumbnail != null) {
				var path = ActivityPathHelper.CopyImage(rootPath, thumbnail);
				result.Add("thumbnail", path);
			}
		}

		private void PrepareHeliScript(IDictionary<string, object> dic, string rootPath)
		{
			var paths = new List<string>();
			foreach (var script in scripts) {
				var path = ActivityPathHelper.CopyHeliScript(rootPath, script);
				paths.Add(path);
			}
			dic.Add("scripts", paths);
		}

		private void PrepareMotion(IDictionary<string, object> dic, string rootPath)
		{
			// Keyed by motionName, so two motions with the same name make Add throw and stop the
			// build.
			var blocks = new Dictionary<string, MotionBlock>();
			for(var i = 0; i < motions.Count; i++) {
				ActivityPathHelper.CopyMotion(rootPath, motions[i].hem);
				blocks.Add(motions[i].motionName, motions[i]);
			}
			dic.Add("motions", blocks);
		}

		/// <summary>
		/// Adds nothing to the dictionary. It only runs the children's SetFilePath and
		/// CollectClickables hooks, and BuildBefore calls it before PrepareItems.
		/// </summary>
		private void PrepareExporter(IDictionary<string, object> dic)
		{
			foreach (var exporter in GetComponentsInChildren<IExportable>())
				exporter.SetFilePath(false);
			foreach (var clickable in GetComponentsInChildren<IHavingClickable>())
				clickable.CollectClickables(false);
		}

		public Task CopyFile(string jsonFile, string jsonName)
		{
			var rootFolder = Path.GetDirectoryName(jsonFile);
			return ActivityTypeExporterHelper.ExportHEO(this, rootFolder, jsonName);
		}
		
		private void PrepareItems(IDictionary<string, object> dic)
		{
			var props = new List<object>();
			foreach (var item in GetComponentsInChildren<IItem>())
			{
				item.SetLatestInfo(false);
				// Every non-null public property marked with JsonableProperty goes into one flat
				// list, so values from all children sit side by side under "items" with no
				// grouping per item.
				var properties = item.GetType().GetProperties();
				foreach (var prop in properties)
				{
					if (prop.GetCustomAttribute<JsonableProperty>() == null) continue;
					var obj = prop.GetValue(item);
					if (obj == null) continue;
					props.Add(obj);
				}
			}
			dic.Add("items", props);
		}

		public void ReadPathFromJson(TextAsset jsonFile)
		{
			var root = JObject.Parse(jsonFile.text);
			this.SrcJson = root;

			if (root["scripts"] is { } _scripts)
			{
				this.SourceHeliScriptPath = GetPath(_scripts as JArray);
				this.SetHeliScripts(jsonFile, _scripts as JArray);
			}
			if (root["motions"] is { } _motions)
			{
				this.MotionPath = GetPath(_motions as JArray);
			}
			if (root["thumbnail"] is { } _thumbnail)
			{
				ThumbnailPath = _thumbnail.Value<string>().Replace("./", "");
			}
			if (root["videos"] is { } _videos)
			{
				VideoPath = GetPath(_videos as JArray);
			}
			if (root["audios"] is { } _audios)
			{
				AudioPath = GetPath(_audios as JArray);
			}
			if (root["items"] is { } _items)
			{
				var items = _items as JArray;
				foreach (var item in items)
				{
					var obj = item as JObject;
					// Entries with no type, with a type outside these kinds, or with no filename
					// are skipped. name is the key, so a repeated name makes Add throw.
					if (!(obj["type"] is { } type)) continue;
					var value = type.Value<string>();
					if (value is "field" or "object" or "particle" or "HEOAudio" 
						or "bgtexture" or "video")
					{
						var filenameToken = obj["filename"];
						var name = obj["name"];
						if (filenameToken is null) continue;
						var path = filenameToken.Value<string>().Replace("./", "");
						if(path != null)ItemPath.Add(name.Value<string>(), path);
					}
				}
			}
		}

		/// <summary>
		/// Returns the folder of the first entry after "./" is removed, e.g. ["./motions/walk.hem"]
		/// gives "motions"; a null or empty array gives "".
		/// </summary>
		private static string GetPath(JArray array)
		{
			if (array is null) { return ""; }
			if(array.Count == 0) return "";
			return Path.GetDirectoryName(array[0].Value<string>().Replace("./",""));
		}

		private void SetHeliScripts(TextAsset jsonFile, JArray array)
		{
			// Script paths in the JSON are relative to the JSON asset's own folder, joined with
			// '/' for AssetDatabase. Loaded scripts are appended, so any earlier entries stay.
			var rootPath = Path.GetDirectoryName(AssetDatabase.GetAssetPath(jsonFile))
				.Replace(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

			if (array is null) return;
			var count = array.Count;
			if (count == 0) return;

			for (var i = 0; i < count; i++)
			{
				var path = array[i].Value<string>().Replace("./", "");
				var heliScript = AssetDatabase.LoadAssetAtPath<TextAsset>($"{rootPath}{Path.AltDirectorySeparatorChar}{path}");
				scripts.Add(heliScript);
			}
		}
	}
}
