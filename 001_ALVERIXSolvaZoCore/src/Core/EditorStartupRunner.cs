/*
 * Calls attributed methods when the editor loads its scripts: each [EditorStartup] method first,
 * then each [EditorInitialStartup] method while a per-project user setting is unset, after which
 * the setting is written so that group is skipped later.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEditor;

namespace ALVERIX.SolvaZo.Core
{
    /// <summary>
    /// Runs the [EditorStartup] methods at every editor start, and the [EditorInitialStartup]
    /// methods at the first start of a project. Instance methods run on a new instance.
    /// </summary>
    [InitializeOnLoad]
    public static class EditorStartupRunner
    {
        const string InitialStartupDone = "SolvaZo_InitialStartupDone";

        static EditorStartupRunner()
        {
            Run<EditorStartupAttribute>();
            // Any non-empty stored value counts as done, and the flag is written only after the
            // initial methods return, so an exception in one of them leaves it unset.
            if (string.IsNullOrEmpty(EditorUserSettings.GetConfigValue(InitialStartupDone)))
            {
                Run<EditorInitialStartupAttribute>();
                EditorUserSettings.SetConfigValue(InitialStartupDone, "1");
            }
        }

        static void Run<T>() where T : Attribute
        {
            const BindingFlags flags = BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            // DeclaredOnly stops a method from being found again through each subclass, and a
            // partly loadable assembly still gives up the types that did load.
            var methods = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(assembly => { try { return assembly.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(type => type != null).ToArray(); } })
                .SelectMany(type => type.GetMethods(flags))
                .Where(method => method.GetCustomAttribute<T>() != null);
            foreach (var method in methods)
            {
                // Passing true lets a non-public parameterless constructor be used for instance
                // methods.
                var target = method.IsStatic ? null : Activator.CreateInstance(method.DeclaringType, true);
                method.Invoke(target, null);
            }
        }
    }
}
