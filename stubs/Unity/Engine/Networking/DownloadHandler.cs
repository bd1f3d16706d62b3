// Stand-in for Unity's download handlers: the response body kept in memory (DownloadHandlerBuffer), written to a file
// (DownloadHandlerFile), or decoded into a Texture2D (DownloadHandlerTexture).
using System;
using System.IO;
using System.Net.Http.Headers;
using System.Text;

namespace UnityEngine.Networking
{
    public abstract class DownloadHandler : IDisposable
    {
        Encoding encoding = Encoding.UTF8;

        public byte[] data => GetData();
        public string text => GetText();

        protected virtual byte[] GetData() => null;
        protected virtual string GetText()
        {
            var d = GetData();
            return d != null && d.Length > 0 ? encoding.GetString(d) : "";
        }

        /// <summary>The response starts: its length (-1 if unknown) and content type.</summary>
        internal virtual void Begin(long contentLength, string contentType)
        {
            try
            {
                var charset = contentType == null ? null : MediaTypeHeaderValue.Parse(contentType).CharSet;
                if (!string.IsNullOrEmpty(charset)) encoding = Encoding.GetEncoding(charset.Trim('"'));
            }
            catch (Exception) { }
        }
        internal abstract void Receive(byte[] buffer, int count);
        internal virtual void Complete() { }
        public virtual void Dispose() => Complete();
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        readonly MemoryStream buffer = new MemoryStream();
        internal override void Receive(byte[] b, int count) { lock (buffer) buffer.Write(b, 0, count); }
        protected override byte[] GetData() { lock (buffer) return buffer.ToArray(); }
    }

    /// <summary>Writes the body straight to a file (created with its folder when the response starts); its data can't be read back.</summary>
    public sealed class DownloadHandlerFile : DownloadHandler
    {
        readonly string path;
        readonly object gate = new object();
        FileStream file;
        bool closed;

        public DownloadHandlerFile(string path)
        {
            if (string.IsNullOrEmpty(path)) throw new ArgumentException("Path cannot be null or empty", nameof(path));
            this.path = path;
        }

        internal override void Begin(long contentLength, string contentType)
        {
            lock (gate)
            {
                if (closed) return;
                var dir = Path.GetDirectoryName(Path.GetFullPath(path));
                if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
                file = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read);
            }
        }
        internal override void Receive(byte[] b, int count) { lock (gate) { if (!closed) file?.Write(b, 0, count); } }
        /// <summary>
        /// Complete only closes the file. Unity's class also has removeFileOnAbort to delete a
        /// partial file after a failed or aborted download. This stub lacks that property, so such
        /// a file stays on disk.
        /// </summary>
        internal override void Complete() { lock (gate) { closed = true; file?.Dispose(); file = null; } }
        protected override byte[] GetData() => throw new NotSupportedException("Raw data access is not supported");
        protected override string GetText() => throw new NotSupportedException("String access is not supported");
    }

    /// <summary>Keeps the body and decodes it into a Texture2D when the texture is first asked for.</summary>
    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        readonly MemoryStream buffer = new MemoryStream();
        /// <summary>
        /// readable is stored but never read, so the texture is always readable here. In Unity,
        /// false makes its pixels unreadable from script.
        /// </summary>
        readonly bool readable;
        Texture2D texture_;
        bool decoded;

        public DownloadHandlerTexture() : this(true) { }
        public DownloadHandlerTexture(bool readable) { this.readable = readable; }

        internal override void Receive(byte[] b, int count) { lock (buffer) buffer.Write(b, 0, count); }
        protected override byte[] GetData() { lock (buffer) return buffer.ToArray(); }

        /// <summary>The decoded image, or null when the body is no image.</summary>
        public Texture2D texture
        {
            get
            {
                if (decoded) return texture_;
                decoded = true;
                var tex = new Texture2D(2, 2);
                if (tex.LoadImage(GetData())) texture_ = tex;
                else Object.DestroyImmediate(tex);
                return texture_;
            }
        }

        public static Texture2D GetContent(UnityWebRequest www)
        {
            if (www?.downloadHandler is DownloadHandlerTexture h) return h.texture;
            throw new InvalidOperationException("The UnityWebRequest has no DownloadHandlerTexture");
        }
    }
}
