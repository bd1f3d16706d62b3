// Stand-in for the web services the SDK calls (see DESIGN.md): one loopback port, each service under its host name
// as the first path segment, e.g. http://127.0.0.1:PORT/account.worldportal.example/oauth/token.
// Run: dotnet run --project stubs/Servers -- --urls http://127.0.0.1:5080 --Accounts <refresh token>[,<refresh token>...]
//      [--AvatarTypes <label>:<name>:<English name>[,...]]
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;

var app = WebApplication.CreateBuilder(args).Build();

// Sign-in: the account service issues tokens for the accounts it holds (their refresh tokens).
var accounts = new ConcurrentDictionary<string, bool>((app.Configuration["Accounts"] ?? "")
    .Split(',', StringSplitOptions.RemoveEmptyEntries).Select(t => new System.Collections.Generic.KeyValuePair<string, bool>(t.Trim(), true)));

app.MapPost("/account.worldportal.example/oauth/token", async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    var refreshToken = form["refresh_token"].ToString();
    if (form["grant_type"] != "refresh_token" || !accounts.ContainsKey(refreshToken))
        return Results.Json(new { error = "invalid_grant" }, statusCode: 401);
    return Results.Json(new
    {
        access_token = Guid.NewGuid().ToString("N"),
        token_type = "Bearer",
        expires_in = 3600,
        refresh_token = refreshToken,
        scope = "openid",
        created_at = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
        id_token = Guid.NewGuid().ToString("N"),
    });
});

// The database service's sign-in: accounts by e-mail and password; sign-up of a held e-mail and a wrong password are refused.
var users = new ConcurrentDictionary<string, (string password, string localId)>();
var idTokens = new ConcurrentDictionary<string, string>();
IResult SignedIn(string email, string localId)
{
    var idToken = Guid.NewGuid().ToString("N");
    idTokens[idToken] = localId;
    return Results.Json(new { kind = "identitytoolkit#SignInResponse", localId, email, idToken, refreshToken = Guid.NewGuid().ToString("N"), expiresIn = "3600" });
}
app.MapPost("/identitytoolkit.googleapis.com/v1/accounts:signUp", async (HttpRequest request) =>
{
    var body = await JsonNode.ParseAsync(request.Body);
    var email = (string)body?["email"] ?? "";
    var localId = Guid.NewGuid().ToString("N");
    if (email == "" || !users.TryAdd(email, ((string)body["password"] ?? "", localId)))
        return Results.Json(new { error = new { code = 400, message = "EMAIL_EXISTS" } }, statusCode: 400);
    return SignedIn(email, localId);
});
app.MapPost("/identitytoolkit.googleapis.com/v1/accounts:signInWithPassword", async (HttpRequest request) =>
{
    var body = await JsonNode.ParseAsync(request.Body);
    var email = (string)body?["email"] ?? "";
    if (!users.TryGetValue(email, out var user) || user.password != ((string)body["password"] ?? ""))
        return Results.Json(new { error = new { code = 400, message = "INVALID_PASSWORD" } }, statusCode: 400);
    return SignedIn(email, user.localId);
});

// The realtime database: one JSON tree in memory, read and written at <path>.json with a signed-in token.
var tree = new JsonObject();
app.Map("/sdk-database.example/{**path}", async (HttpRequest request, string path) =>
{
    if (!idTokens.ContainsKey(request.Query["auth"].ToString()))
        return Results.Json(new { error = "Permission denied" }, statusCode: 401);
    var keys = (path ?? "").EndsWith(".json") ? path[..^5].Split('/', StringSplitOptions.RemoveEmptyEntries) : null;
    if (keys == null) return Results.NotFound();
    var text = request.Method == "GET" ? null : await new System.IO.StreamReader(request.Body).ReadToEndAsync();
    lock (tree)
    {
        JsonObject parent = tree;
        for (var i = 0; i < keys.Length - 1; i++)
        {
            if (parent[keys[i]] is not JsonObject child)
            {
                if (request.Method == "GET") return Results.Content("null", "application/json");
                parent[keys[i]] = child = new JsonObject();
            }
            parent = child;
        }
        JsonNode Node() => keys.Length == 0 ? tree : parent[keys[^1]];
        if (request.Method == "GET") return Results.Content(Node()?.ToJsonString() ?? "null", "application/json");
        JsonNode data;
        try { data = JsonNode.Parse(text); }
        catch (System.Text.Json.JsonException) { return Results.Json(new { error = "Invalid data; couldn't parse JSON object." }, statusCode: 400); }
        if (request.Method == "PUT" && keys.Length > 0) parent[keys[^1]] = data;
        else if (request.Method == "PATCH" && data is not JsonObject && keys.Length > 0) parent[keys[^1]] = data;
        else if (request.Method == "PATCH" && data is JsonObject changes)
        {
            if (Node() is not JsonObject target) { target = new JsonObject(); if (keys.Length > 0) parent[keys[^1]] = target; }
            foreach (var change in changes.ToList()) { changes.Remove(change.Key); target[change.Key] = change.Value; }
        }
        else return Results.BadRequest();
        return Results.Content(Node()?.ToJsonString() ?? "null", "application/json");
    }
});

// Storage: keeps uploaded objects' bytes under their names and serves them back.
var objects = new ConcurrentDictionary<string, byte[]>();
app.MapPost("/firebasestorage.googleapis.com/v0/b/{bucket}/o/{name}", async (HttpRequest request, string bucket, string name) =>
{
    var bytes = new System.IO.MemoryStream();
    await request.Body.CopyToAsync(bytes);
    objects[bucket + "/" + name] = bytes.ToArray();
    return Results.Json(new { name, bucket, size = bytes.Length.ToString() });
});
app.MapGet("/firebasestorage.googleapis.com/v0/b/{bucket}/o/{name}", (string bucket, string name) =>
    objects.TryGetValue(bucket + "/" + name, out var bytes) ? Results.Bytes(bytes, "application/octet-stream") : Results.NotFound());

// The time service (NTP, UDP port 123, which the code fixes): answers each request with this machine's clock.
// Several stand-ins may share the port; if it can't be had, the code's wait for the time goes unanswered.
try
{
    var ntp = new System.Net.Sockets.UdpClient();
    ntp.Client.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.ReuseAddress, true);
    ntp.Client.Bind(new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, 123));
    _ = System.Threading.Tasks.Task.Run(async () =>
    {
        while (true)
        {
            var request = await ntp.ReceiveAsync();
            var reply = new byte[48];
            reply[0] = 0x1C;
            var since1900 = DateTime.UtcNow - new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            var seconds = (uint)since1900.TotalSeconds;
            var fraction = (uint)((since1900.TotalSeconds - seconds) * 4294967296.0);
            System.Buffers.Binary.BinaryPrimitives.WriteUInt32BigEndian(reply.AsSpan(40), seconds);
            System.Buffers.Binary.BinaryPrimitives.WriteUInt32BigEndian(reply.AsSpan(44), fraction);
            await ntp.SendAsync(reply, reply.Length, request.RemoteEndPoint);
        }
    });
}
catch (System.Net.Sockets.SocketException e) { Console.Error.WriteLine("time service not started: " + e.Message); }

// The SDK service answers the avatar types it holds (--AvatarTypes).
var avatarTypes = (app.Configuration["AvatarTypes"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries)
    .Select(t => t.Split(':')).Select(p => new { label = p[0].Trim(), name = p.Length > 1 ? p[1] : "", name_en = p.Length > 2 ? p[2] : "" }).ToArray();
app.MapGet("/sdk-api.example/sdk/avatar_types", () => Results.Json(new { avatar_types = avatarTypes }));

// The licence server always refuses.
app.Map("/license.api.worldportal.example/{**path}", () => Results.Json(new { error = "no licence" }, statusCode: 403));

Conversion.Map(app);
Store.Map(app);
Upload.Map(app);
app.MapDocs();

app.Run();
