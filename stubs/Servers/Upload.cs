// Stand-in for the world service under license-api.worlds.example: world creation (keeps the world and its images),
// the account's world list, and the upload of a zipped build to a world (keeps the build and serves it back), in memory.
// Every request needs a bearer token.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

public static class Upload
{
    public static void Map(WebApplication app)
    {
        const string host = "/license-api.worlds.example";
        var worlds = new ConcurrentDictionary<string, JsonObject>();
        var images = new ConcurrentDictionary<string, byte[]>();
        var builds = new ConcurrentDictionary<string, byte[]>();
        bool Signed(HttpRequest r) => r.Headers.Authorization.ToString() is var a && a.StartsWith("Bearer ") && a.Length > 7;
        IResult Refused() => Results.Json(new { error = "unauthorized" }, statusCode: 401);

        app.MapGet(host + "/v1/worlds", (HttpRequest r) =>
        {
            if (!Signed(r)) return Refused();
            lock (worlds) return Results.Content(new JsonArray(worlds.Values.OrderBy(w => (long)w["created"]).Select(w => w.DeepClone()).ToArray()).ToJsonString(), "application/json");
        });

        app.MapPost(host + "/v1/worlds", async (HttpRequest r) =>
        {
            if (!Signed(r)) return Refused();
            var form = await r.ReadFormAsync();
            var name = form["name"].ToString();
            if (name.Trim() == "" || name.Length > 30 || form["description"].ToString().Length > 500)
                return Results.Json(new { error = "invalid name or description" }, statusCode: 422);
            var id = Guid.NewGuid().ToString("N").Substring(0, 12);
            var world = new JsonObject
            {
                ["id"] = id, ["name"] = name, ["description"] = form["description"].ToString(), ["license_label"] = form["license_label"].ToString(),
                ["creator_id"] = form["creator_id"].ToString(), ["private"] = form["private"] == "true", ["draft"] = form["draft"] == "true",
                ["published"] = form["published"] == "true", ["featured"] = form["featured"] == "true", ["created"] = DateTime.UtcNow.Ticks,
            };
            foreach (var file in form.Files)
            {
                using var bytes = new MemoryStream();
                await file.CopyToAsync(bytes);
                var key = $"{id}/{file.Name}/{(world[file.Name] as JsonArray)?.Count ?? 0}{Path.GetExtension(file.FileName)}";
                images[key] = bytes.ToArray();
                var url = $"{r.Scheme}://{r.Host}{host}/images/{key}";
                if (file.Name == "thumbnail") world["thumbnail_url"] = url;
                else ((world[file.Name] ??= new JsonArray()) as JsonArray).Add(url);
            }
            lock (worlds) worlds[id] = world;
            return Results.Content(world.ToJsonString(), "application/json");
        });

        app.MapPost(host + "/v1/worlds/{id}/builds", async (HttpRequest r, string id) =>
        {
            if (!Signed(r)) return Refused();
            if (!worlds.TryGetValue(id, out var world)) return Results.NotFound();
            var form = await r.ReadFormAsync();
            if (form.Files["build"] is not IFormFile build) return Results.BadRequest();
            using var bytes = new MemoryStream();
            await build.CopyToAsync(bytes);
            builds[id] = bytes.ToArray();
            lock (worlds) world["build_size"] = bytes.Length;
            return Results.Json(new { world_id = id, size = bytes.Length });
        });

        app.MapGet(host + "/v1/worlds/{id}/builds/latest", (HttpRequest r, string id) =>
            !Signed(r) ? Refused() : builds.TryGetValue(id, out var zip) ? Results.Bytes(zip, "application/zip") : Results.NotFound());

        app.MapGet(host + "/images/{**key}", (string key) =>
            images.TryGetValue(key, out var bytes) ? Results.Bytes(bytes, "application/octet-stream") : Results.NotFound());
    }
}
