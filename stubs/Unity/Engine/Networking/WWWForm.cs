// Stand-in for Unity's WWWForm: text fields sent as an application/x-www-form-urlencoded body.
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

        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));

        /// <summary>The headers the form's body needs.</summary>
        internal Dictionary<string, string> headers => new Dictionary<string, string> { ["Content-Type"] = "application/x-www-form-urlencoded" };

        /// <summary>The body: name=value pairs joined by '&amp;', each URL-encoded.</summary>
        internal byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Encode(f.Key) + "=" + Encode(f.Value))));

        /// <summary>Percent-encodes UTF-8 text as Unity's transcoder does, with spaces as '+'.</summary>
        internal static string Encode(string s) => Uri.EscapeDataString(s ?? "").Replace("%20", "+");
    }
}
