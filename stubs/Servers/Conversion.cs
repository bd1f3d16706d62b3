// Stand-in for the conversion service (conversion-api.example) that compresses HEO, HEP and VRM files: it runs the
// code's sequence (request -> upload URL -> upload -> start -> poll -> result) in memory. It cannot compress the
// engine's formats, so the result it hands back is the file it was given (the zip for HEO/HEP, each HRM variant for VRM).
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

public static class Conversion
{
    class Job
    {
        public string Kind;
        public string Status = "waiting";
        public byte[] Upload;
        public byte[] Result;
    }

    public static void Map(WebApplication app)
    {
        var jobs = new ConcurrentDictionary<int, Job>();
        var lastId = 0;

        // The code joins its paths to the base in more than one way ("v2/heo/compress", "hep/compress"), so the path
        // is read by its non-empty segments.
        app.Map("/conversion-api.example/{**path}", async (HttpRequest request, string path) =>
        {
            var parts = (path ?? "").Split('/', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length > 0 && parts[0] == "v2") parts = parts[1..];
            var self = $"{request.Scheme}://{request.Host}/conversion-api.example/";
            Job job;

            // PUT uploads/<id>: the presigned upload link.
            if (parts.Length == 2 && parts[0] == "uploads" && request.Method == "PUT")
            {
                if (!int.TryParse(parts[1], out var id) || !jobs.TryGetValue(id, out job)) return Results.NotFound();
                var bytes = new MemoryStream();
                await request.Body.CopyToAsync(bytes);
                job.Upload = bytes.ToArray();
                return Results.Ok();
            }
            // GET results/<id>: the converted file.
            if (parts.Length == 2 && parts[0] == "results" && request.Method == "GET")
                return int.TryParse(parts[1], out var id) && jobs.TryGetValue(id, out job) && job.Result != null
                    ? Results.Bytes(job.Result, "application/octet-stream") : Results.NotFound();

            if (parts.Length < 2 || !new[] { "heo", "hep", "vrm" }.Contains(parts[0]) || parts[1] != "compress") return Results.NotFound();
            var kind = parts[0];

            // POST <kind>/compress: a new request and its upload link.
            if (parts.Length == 2 && request.Method == "POST")
            {
                var id = Interlocked.Increment(ref lastId);
                job = jobs[id] = new Job { Kind = kind };
                return Answer(id, job, self, self + "uploads/" + id);
            }
            if (parts.Length < 3 || !int.TryParse(parts[2], out var jobId) || !jobs.TryGetValue(jobId, out job) || job.Kind != kind)
                return Results.NotFound();

            // PUT <kind>/compress/<id>/start: converts what was uploaded (here: hands it back as it is).
            if (parts.Length == 4 && parts[3] == "start" && request.Method == "PUT")
            {
                if (job.Upload == null) return Results.BadRequest(new { error = "nothing uploaded" });
                job.Result = job.Upload;
                job.Status = "finished";
                return Answer(jobId, job, self, null);
            }
            // GET <kind>/compress/<id>: the request's state, with the result links once finished.
            if (parts.Length == 3 && request.Method == "GET") return Answer(jobId, job, self, null);
            return Results.NotFound();
        });
    }

    static IResult Answer(int id, Job job, string self, string uploadUrl)
    {
        var result = job.Status == "finished" ? self + "results/" + id : null;
        object record = job.Kind == "vrm"
            ? new { id, status = job.Status, hrm_png = result, hrm_astc = result, hrm_etc2 = result }
            : new { id, status = job.Status, zip = result };
        return job.Kind switch
        {
            "heo" => Results.Json(new { heo_compress_request = record, upload_url = uploadUrl }),
            "hep" => Results.Json(new { hep_compress_request = record, upload_url = uploadUrl }),
            _ => Results.Json(new { vrm_compress_request = record, upload_url = uploadUrl }),
        };
    }
}
