/*
 * Talks to the worlds endpoints of a web API: it lists the account's worlds, creates one from a
 * multipart form with images, and uploads a zipped build to a world. Every request goes through
 * SendAsync, which sets the bearer header, waits for the request to finish and throws on any
 * result other than success. List is shared state: GetWorldsAsync replaces it and CreateWorldAsync
 * appends to it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using ALVERIX.SolvaZo.Core;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

namespace ALVERIX.SolvaZo.Pipeline
{
    /// <summary>
    /// The account's worlds on the licence API: lists them, creates one, and uploads a build to one.
    /// Every request carries the ID token as its bearer.
    /// </summary>
    public class Worlds
    {
        /// <summary>
        /// Field names match the snake_case JSON keys, so Newtonsoft fills them by name.
        /// </summary>
        public class World
        {
            public string id;
            public string name;
            public string description;
            public string license_label;
            public string creator_id;
            public string thumbnail_url;
        }

        private readonly string _baseUrl;
        private readonly string _idToken;

        public List<World> List { get; private set; } = new List<World>();

        public Worlds(string baseUrl, string idToken)
        {
            _baseUrl = WebServiceUrl.Map(baseUrl).TrimEnd('/');
            _idToken = idToken;
        }

        public async Task<List<World>> GetWorldsAsync()
        {
            using var request = UnityWebRequest.Get($"{_baseUrl}/v1/worlds");
            var text = await SendAsync(request, _idToken);
            // A body of "null" deserializes to null, so the cache becomes an empty list instead.
            List = JsonConvert.DeserializeObject<List<World>>(text) ?? new List<World>();
            return List;
        }

        /// <summary>
        /// This request carries the idToken argument, not the token given to the constructor. The
        /// image lists are walked with foreach, so they must not be null.
        /// </summary>
        public async Task<World> CreateWorldAsync(string idToken, string licenseLabel, string creatorId, string name, string description,
            string thumbnailPath, List<string> additionalImagePaths, List<string> pcLoadingImagePaths, List<string> mobileLoadingImagePaths,
            bool isPrivate, bool isDraft, bool isPublished, bool isFeatured)
        {
            var form = new WWWForm();
            form.AddField("license_label", licenseLabel ?? "");
            form.AddField("creator_id", creatorId ?? "");
            form.AddField("name", name ?? "");
            form.AddField("description", description ?? "");
            // The bool.ToString() result is lowercased, so True is sent as "true".
            form.AddField("private", isPrivate.ToString().ToLowerInvariant());
            form.AddField("draft", isDraft.ToString().ToLowerInvariant());
            form.AddField("published", isPublished.ToString().ToLowerInvariant());
            form.AddField("featured", isFeatured.ToString().ToLowerInvariant());
            // AddFile skips a null, empty or missing path, so the thumbnail and every image are
            // optional. A field repeated in the form gives one part per file.
            AddFile(form, "thumbnail", thumbnailPath);
            foreach (var path in additionalImagePaths) AddFile(form, "additional_images", path);
            foreach (var path in pcLoadingImagePaths) AddFile(form, "pc_loading_images", path);
            foreach (var path in mobileLoadingImagePaths) AddFile(form, "mobile_loading_images", path);

            using var request = UnityWebRequest.Post($"{_baseUrl}/v1/worlds", form);
            var text = await SendAsync(request, idToken);
            var world = JsonConvert.DeserializeObject<World>(text);
            // The new world is cached only when the response parses to an object.
            if (world != null) List.Add(world);
            return world;
        }

        /// <summary>
        /// Uploads a zipped build to the world.
        /// </summary>
        public async Task UploadBuildAsync(World world, string zipPath)
        {
            var form = new WWWForm();
            // A missing zip leaves the form without a "build" part, and the request is still sent.
            AddFile(form, "build", zipPath);
            using var request = UnityWebRequest.Post($"{_baseUrl}/v1/worlds/{world.id}/builds", form);
            await SendAsync(request, _idToken);
        }

        private static void AddFile(WWWForm form, string field, string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) return;
            form.AddBinaryData(field, File.ReadAllBytes(path), Path.GetFileName(path));
        }

        private static async Task<string> SendAsync(UnityWebRequest request, string idToken)
        {
            request.SetRequestHeader("Authorization", "Bearer " + idToken);
            // The operation is polled every 10 ms with Task.Delay until isDone, so the caller's
            // context is not blocked while it waits.
            var operation = request.SendWebRequest();
            while (!operation.isDone) await Task.Delay(10);
            // HTTP error codes and connection failures both end here and surface as an exception
            // with the URL, status code and error text.
            if (request.result != UnityWebRequest.Result.Success)
                throw new Exception($"{request.url}: {request.responseCode} {request.error}");
            return request.downloadHandler.text;
        }
    }
}
