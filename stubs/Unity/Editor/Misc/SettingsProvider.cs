// Stand-in for Unity's Settings window pages (SettingsProvider, [SettingsProvider], SettingsScope): the pages the loaded
// assemblies provide, found by path; an opened page is activated once and draws its OnGUI like a window.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UIElements;

namespace UnityEditor
{
    public enum SettingsScope { User, Project }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class SettingsProviderAttribute : Attribute { }

    public class SettingsProvider
    {
        public string settingsPath { get; }
        public SettingsScope scope { get; }
        public IEnumerable<string> keywords { get; }

        public SettingsProvider(string path, SettingsScope scopes, IEnumerable<string> keywords = null)
        {
            settingsPath = path;
            scope = scopes;
            this.keywords = keywords ?? new string[0];
        }

        public virtual void OnActivate(string searchContext, VisualElement rootElement) { }
        public virtual void OnGUI(string searchContext) { }

        /// <summary>Every page the [SettingsProvider] methods of the loaded assemblies make.</summary>
        internal static List<SettingsProvider> All()
        {
            var list = new List<SettingsProvider>();
            foreach (var t in AppDomain.CurrentDomain.GetAssemblies().SelectMany(EditorHost.TypesOf))
                foreach (var m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.GetCustomAttribute<SettingsProviderAttribute>() == null || m.GetParameters().Length != 0) continue;
                    try { if (m.Invoke(null, null) is SettingsProvider p) list.Add(p); }
                    catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
                }
            return list;
        }

        /// <summary>Opens the page at a path ("Preferences/..." or "Project/..."): activates it and returns it, or null if there is none.</summary>
        internal static SettingsProvider Open(string path)
        {
            var p = All().FirstOrDefault(x => x.settingsPath == path) ?? All().FirstOrDefault(x => string.Equals(x.settingsPath, path, StringComparison.OrdinalIgnoreCase));
            if (p == null) return null;
            p.OnActivate("", new VisualElement());
            return p;
        }
    }
}
