using System;
using System.IO;
using System.Reflection;
using ALVERIX.SolvaZo.Core;
using ALVERIX.SolvaZo.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEditor;

/// <summary>Boots the start on a project, logs in as LoginManager does once a licence is found, then reads commands.</summary>
public static class GateHost
{
    public static int Main(string[] args)
    {
        // The login the project holds (its stored token, login time and profile): the licence server refuses it at
        // start-up, which clears it; with a licence found it stays, and the profile fills User.
        var prefs = Path.Combine(args[0], "Library", "EditorPrefs.json");
        var held = File.Exists(prefs) ? JObject.Parse(File.ReadAllText(prefs)) : new JObject();
        Program.Boot(args[0]);
        foreach (var key in new[] { "SolvaZoUserToken", "SolvaZo_LoginDatas" })
            if (held[key] != null && !EditorPrefs.HasKey(key)) EditorPrefs.SetString(key, (string)held[key]);
        if (held["SolvaZo_LoginTime"] != null && !EditorPrefs.HasKey("SolvaZo_LoginTime"))
            EditorPrefs.SetInt("SolvaZo_LoginTime", (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds());
        var profile = JsonConvert.DeserializeObject<User.Profile>(EditorPrefs.GetString("SolvaZo_LoginDatas", "{}"));
        if (profile?._User != null)
        {
            User.id = profile._User._Id;
            User.dalnevik_id = profile._User._Dalnevik_id;
            User.name_ja = profile._User._Name_ja;
            User.name_en = profile._User._Name_en;
        }
        if (profile?._Licenses != null) User.licenese = profile._Licenses;
        LoginManager.isLogin = true;
        LoginManager.OnisLoginTrueCreateMenu();
        EditorHost.Settle();
        // Behind the store's licence as well: with "--import <name> <asset id> <zip url>", it does what DownloadHybridAsset
        // does once the licence API has given the item's detail (LoadDownloadInfo's furniture metadata), then reads commands.
        if (args.Length > 4 && args[1] == "--import")
        {
            var import = ImportAssetsManager.DownloadAndImportAsset(new ImportAssetsManager.AssetMetadata
            {
                id = int.Parse(args[3]), name = args[2], asset_type = "furniture",
                latest_version = new ImportAssetsManager.AssetVersion { download_url = new ImportAssetsManager.DownloadUrlInfo { url = args[4] } },
            });
            EditorHost.Settle();
            Console.WriteLine("imported: " + (import.IsCompleted && import.Result));
        }
        // With "--catalogue <json file>" (items in the form FetchAssetsFromLicenseAPI returns), it opens Import Assets and hands
        // the window the items as LoadAssetCatalog does once the licence API has answered, then reads commands.
        if (args.Length > 2 && args[1] == "--catalogue")
        {
            ImportAssetsWindow.ShowWindow();
            EditorHost.Settle();
            var window = EditorWindow.GetWindow<ImportAssetsWindow>();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
            object Call(string name, params object[] arguments) => typeof(ImportAssetsWindow).GetMethod(name, flags).Invoke(window, arguments);
            var itemType = typeof(ImportAssetsWindow).GetNestedType("AssetItem", BindingFlags.NonPublic);
            var items = (System.Collections.IList)typeof(ImportAssetsWindow).GetField("_allAssets", flags).GetValue(window);
            foreach (var metadata in JsonConvert.DeserializeObject<ImportAssetsManager.HybridAssetMetadata[]>(File.ReadAllText(args[2])))
            {
                if ((bool)Call("IsTempInvalidAsset", metadata.asset_id)) continue;
                var item = Activator.CreateInstance(itemType, true);
                foreach (var (field, value) in new (string, object)[] { ("id", metadata.asset_id.ToString()), ("name", metadata.name),
                    ("category", Call("ParseCategoryFromLicenseAPI", metadata.category)), ("thumbnailUrl", metadata.thumbnail_url), ("downloadUrl", ""),
                    ("downloads", metadata.number_of_likes), ("rating", metadata.number_of_likes / 10f), ("hybridMetadata", metadata) })
                    itemType.GetField(field).SetValue(item, value);
                items.Add(item);
            }
            Call("FilterAssets");
            EditorHost.Settle();
        }
        EditorHost.Run(Console.In);
        return 0;
    }
}
