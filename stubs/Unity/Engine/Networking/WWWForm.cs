// Stand-in for Unity's WWWForm: text fields sent as an application/x-www-form-urlencoded body,
// or as multipart/form-data once a file is added.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public WWWForm() { }

        readonly List<(string field, byte[] bytes, string fileName)> files = new List<(string, byte[], string)>();
        const string Boundary = "----UnityStandInFormBoundary";

        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) => files.Add((fieldName, contents ?? new byte[0], fileName ?? fieldName));

        /// <summary>The headers the form's body needs.</summary>
        internal Dictionary<string, string> headers => new Dictionary<string, string> { ["Content-Type"] = files.Count == 0 ? "application/x-www-form-urlencoded" : "multipart/form-data; boundary=" + Boundary };

        /// <summary>The body: name=value pairs joined by '&amp;', each URL-encoded; or the multipart parts.</summary>
        internal byte[] data
        {
            get
            {
                if (files.Count == 0) return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Encode(f.Key) + "=" + Encode(f.Value))));
                var body = new System.IO.MemoryStream();
                void Write(string text) { var b = Encoding.UTF8.GetBytes(text); body.Write(b, 0, b.Length); }
                foreach (var f in fields) Write($"--{Boundary}\r\nContent-Disposition: form-data; name=\"{f.Key}\"\r\n\r\n{f.Value}\r\n");
                foreach (var f in files)
                {
                    Write($"--{Boundary}\r\nContent-Disposition: form-data; name=\"{f.field}\"; filename=\"{f.fileName}\"\r\nContent-Type: application/octet-stream\r\n\r\n");
                    body.Write(f.bytes, 0, f.bytes.Length);
                    Write("\r\n");
                }
                Write($"--{Boundary}--\r\n");
                return body.ToArray();
            }
        }

        /// <summary>Percent-encodes UTF-8 text as Unity's transcoder does, with spaces as '+'.</summary>
        internal static string Encode(string s) => Uri.EscapeDataString(s ?? "").Replace("%20", "+");
    }
}
