// Stand-in for the licence API behind the asset store (license-api.example): like the licence server, it always
// refuses: the profile (/v1/profile/me) and the licence lists with their items, files and purchases.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

public static class Store
{
    public static void Map(WebApplication app)
    {
        app.Map("/license-api.example/{**path}", () => Results.Json(new { error = "no licence" }, statusCode: 403));
    }
}
