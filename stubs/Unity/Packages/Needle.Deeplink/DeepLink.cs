// Stand-in for the Needle.Deeplink package: [DeepLink] marks static methods that handle a URL the editor is opened with;
// DeepLinkHandler.Handle gives a URL to every handler whose regular expression matches it.
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEditor;
using UnityEngine;

namespace Needle.Deeplink
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class DeepLinkAttribute : Attribute
    {
        public string RegexFilter { get; set; }
    }

    public static class DeepLinkHandler
    {
        /// <summary>Calls each static [DeepLink] method whose RegexFilter matches the URL, with the first captured group if the
        /// expression has one, else the URL; returns whether one handled it (returned true, or returns nothing).</summary>
        public static bool Handle(string url)
        {
            bool handled = false;
            const BindingFlags all = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            foreach (var m in AppDomain.CurrentDomain.GetAssemblies().SelectMany(EditorHost.TypesOf).SelectMany(t => t.GetMethods(all)))
                foreach (var a in m.GetCustomAttributes<DeepLinkAttribute>())
                {
                    if (string.IsNullOrEmpty(a.RegexFilter)) continue;
                    var match = Regex.Match(url, a.RegexFilter);
                    if (!match.Success) continue;
                    var arg = match.Groups.Count > 1 ? match.Groups[1].Value : url;
                    var ps = m.GetParameters();
                    try
                    {
                        var r = m.Invoke(null, ps.Length == 0 ? null : new object[] { arg });
                        if (!(r is bool b) || b) handled = true;
                    }
                    catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
                }
            return handled;
        }
    }
}
