using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using ALVERIX.SolvaZo.Core;
using Newtonsoft.Json;
using UnityEditor;
using UnityEngine;
using UnityEngine.Networking;

namespace ALVERIX.SolvaZo.Pipeline
{
    /// <summary>
    /// Upload of a world: trades the stored refresh token for an ID token, builds the open scene
    /// into the upload folder (its previews hidden as Build does), then hands the account's worlds
    /// to OnUploadBuildResult, from where a world is picked and the zipped upload folder sent
    /// (UploadToWorld).
    /// </summary>
    public static class AssetUploader
    {
        public static string DalnevikCloudBaseUrl => User.DalnevikCloudBaseUrl;
        public static string DalnevikAccountClientId => User.DalnevikAccountClientId;
        public static string DalnevikLicenseApiBaseUrl => "https://license-api.worlds.example";

        public static Action<Worlds> OnUploadBuildResult;

        private const string _UPLOADING_FLAG = "_UPLOADING_FLAG";

        public class TokenResult
        {
            public string access_token;
            public string refresh_token;
            public string id_token;
            public string IdToken => id_token;
        }

        /// <summary>
        /// Posts the refresh-token grant to {oauthServer}/oauth/token; null when refused.
        /// </summary>
        public static async Task<TokenResult> GetAccessTokenAsync(string oauthServer, string clientId, string redirectUri, string refreshToken)
        {
            var form = new Dictionary<string, string>
            {
                { "grant_type", "refresh_token" },
                { "client_id", clientId },
                { "redirect_uri", redirectUri },
                { "refresh_token", refreshToken },
            };
            using var request = UnityWebRequest.Post($"{oauthServer}/oauth/token", form);
            var operation = request.SendWebRequest();
            while (!operation.isDone) await Task.Delay(10);
            if (request.result != UnityWebRequest.Result.Success) return null;
            return JsonConvert.DeserializeObject<TokenResult>(request.downloadHandler.text);
        }

        public static async Task UploadBuildResult()
        {
            var refreshToken = EditorPrefs.GetString("SolvaZoUserToken");
            if (string.IsNullOrEmpty(refreshToken))
            {
                LoginManager.ShowLoginBrowser();
                return;
            }
            var token = await GetAccessTokenAsync(DalnevikCloudBaseUrl, DalnevikAccountClientId, User.DalnevikAccountRedirect, refreshToken)
                ?? throw new Exception(TranslationDatabase.GetTranslation("LoginFailException_Message"));

            // The upload folder is emptied first unless the Build page keeps it; the avatar files
            // read the flag to export into it.
            if (!UI.BuildSetting.GetBool(UI.BuildSetting.VKETCLOUD_CUSTOM_RemoveUploadFolderBeforeUpload) && Directory.Exists(PathManager.GetUploadFolderPath))
                Directory.Delete(PathManager.GetUploadFolderPath, true);
            PlayerPrefs.SetInt(_UPLOADING_FLAG, 1);
            var scenePreserver = UI.BuildAndRun.HidePreviewsForBuild();
            try
            {
                await BuildProcessSystem.Execute(true);
                await ExportProcessSystem.Execute(true, false);
            }
            finally
            {
                PlayerPrefs.SetInt(_UPLOADING_FLAG, 0);
                UI.BuildAndRun.ShowPreviewsAfterBuild(scenePreserver);
            }

            var worlds = new Worlds(DalnevikLicenseApiBaseUrl, token.IdToken);
            await worlds.GetWorldsAsync();
            OnUploadBuildResult?.Invoke(worlds);
        }

        /// <summary>
        /// Zips the upload folder and sends it to the world.
        /// </summary>
        public static async Task UploadToWorld(Worlds worlds, Worlds.World world)
        {
            var zipPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".zip");
            System.IO.Compression.ZipFile.CreateFromDirectory(PathManager.GetUploadFolderPath, zipPath);
            try
            {
                await worlds.UploadBuildAsync(world, zipPath);
            }
            finally
            {
                File.Delete(zipPath);
            }
        }
    }
}
