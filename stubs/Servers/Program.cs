// Stand-in for the web services the SDK calls (see DESIGN.md): one loopback port, each service under its host name
// as the first path segment, e.g. http://127.0.0.1:PORT/account.worldportal.example/oauth/token.
// Run: dotnet run --project stubs/Servers -- --urls http://127.0.0.1:5080 --Accounts <refresh token>[,<refresh token>...]
using System;
using System.Collections.Concurrent;
using System.Linq;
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

// The licence server always refuses.
app.Map("/license.api.worldportal.example/{**path}", () => Results.Json(new { error = "no licence" }, statusCode: 403));

app.Run();
