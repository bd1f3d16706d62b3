// Stand-in for the documentation site (docs.example): its pages are the files under the folder --Docs names (e.g. a test's
// own folder holding sdk-documents/master/mkdocs.yml and the release notes), served as text; a page it lacks is not found.
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;

static class Docs
{
    public static void MapDocs(this WebApplication app)
    {
        var root = app.Configuration["Docs"];
        app.MapGet("/docs.example/{**path}", (string path) =>
        {
            var file = string.IsNullOrEmpty(root) ? null : Path.GetFullPath(Path.Combine(root, path ?? ""));
            if (file == null || !file.StartsWith(Path.GetFullPath(root)) || !File.Exists(file)) return Results.NotFound();
            return Results.Text(File.ReadAllText(file), "text/plain; charset=utf-8");
        });
    }
}
