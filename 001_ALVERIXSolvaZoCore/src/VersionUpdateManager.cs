/*
 * Detects package version changes and notifies code through reflection. On editor load, the static
 * constructor registers an instance as a Package Manager extension. It reads the name, display
 * name and version from the package's package.json and loads the last recorded version from
 * PlayerPrefs. If the versions differ, it invokes the static methods marked with
 * VersionUpdateAttribute across loaded assemblies and records the new version.
 * OnPackageAddedOrUpdated repeats this for events about this package, and ActiveUpdate runs the
 * handlers without the comparison.
 */
using System;
using System.IO;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEditor;
using UnityEditor.PackageManager;
using UnityEditor.PackageManager.UI;
using UnityEngine;
using UnityEngine.UIElements;

namespace ALVERIX.SolvaZo.Core
{
  [InitializeOnLoad]
  public class VersionUpdateManager : VisualElement, IPackageManagerExtension
  {
    public const string LOADING_VERSION = "Loading...";
    /// <summary>
    /// When the PlayerPrefs key is missing, "0.0.0" is used, so a first load fires the handlers
    /// unless the package is itself 0.0.0.
    /// </summary>
    public const string VERSION_PATH = "LastUsedVersion";
    private static string DISPLAY_NAME;
    private static string PACKAGE_NAME;
    private static string PACKAGE_VERSION;
    private static string _oldVersion;

    public static string PackageVersion => PACKAGE_VERSION;

    static VersionUpdateManager()
    {
      PackageManagerExtensions.RegisterExtension(new VersionUpdateManager());
      LoadPackageInfo();
      LoadPackageVersionInfo();
      if (!ThrowEvent(PACKAGE_VERSION, _oldVersion))
        return;
      WritePackageVersionInfo(PACKAGE_VERSION);
    }

    public static void ActiveUpdate()
    {
      // The current version is passed as both old and new, with sameCheck off, so the handlers
      // always run.
      ThrowEvent(PACKAGE_VERSION, PACKAGE_VERSION, false);
    }

    private static void LoadPackageVersionInfo() =>
      _oldVersion = PlayerPrefs.GetString(VERSION_PATH, "0.0.0");

    private static void WritePackageVersionInfo(string newVersion)
    {
      _oldVersion = newVersion;
      PlayerPrefs.SetString(VERSION_PATH, newVersion);
    }

    private static void LoadPackageInfo()
    {
      string packagePath = Path.Combine(PathManager.GetPackagePath, "package.json");
      // The package path is resolved from the project root, the parent of the Assets folder.
      JObject jobject = JObject.Parse(File.ReadAllText(Path.Combine(Application.dataPath, "..", packagePath)));
      PACKAGE_NAME = jobject["name"].Value<string>();
      DISPLAY_NAME = jobject["displayName"].Value<string>();
      PACKAGE_VERSION = jobject["version"].Value<string>();
    }

    public VisualElement CreateExtensionUI() => this;

    public void OnPackageAddedOrUpdated(PackageInfo packageInfo)
    {
      // Events for other packages are ignored.
      if (DISPLAY_NAME != packageInfo.displayName || PACKAGE_NAME != packageInfo.name)
        return;

      // _oldVersion tracks the last stored version, so this compares against it.
      if (ThrowEvent(packageInfo.version, _oldVersion))
      {
        WritePackageVersionInfo(packageInfo.version);
      }
    }

    private static bool ThrowEvent(string newVersion, string oldVersion, bool sameCheck = true)
    {
      if (sameCheck && newVersion == oldVersion) return false;

      VersionInfo versionInfo = new VersionInfo()
      {
        OldVersion = oldVersion,
        NewVersion = newVersion
      };

      // The same array goes to every handler, so handlers must take one VersionInfo parameter. An
      // Invoke failure is logged and the scan goes on.
      object[] parameters = { versionInfo };
      foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
      {
        foreach (Type type in GetLoadableTypes(assembly))
        {
          foreach (MethodInfo method in type.GetMethods(BindingFlags.Static
                                                        | BindingFlags.NonPublic |
                                                        BindingFlags.Public))
          {
            try
            {
              if (method.GetCustomAttribute<VersionUpdateAttribute>() !=
                  null)
                method.Invoke(null, parameters);
            }
            catch (Exception ex)
            {
              Debug.LogException(ex);
            }
          }
        }
      }
      return true;
    }

    private static Type[] GetLoadableTypes(Assembly assembly)
    {
      try
      {
        return assembly.GetTypes();
      }
      catch (ReflectionTypeLoadException ex)
      {
        // ex.Types holds null for each type that failed to load; the rest are still scanned.
        return Array.FindAll(ex.Types, t => t != null);
      }
    }

    public void OnPackageRemoved(PackageInfo packageInfo)
    {
    }

    public void OnPackageSelectionChange(PackageInfo packageInfo)
    {
    }

    public static string GetVersion()
    {
      string versionString = LOADING_VERSION;
      try
      {
        var packageInfo = PackageInfo.FindForAssembly(typeof(VersionUpdateManager).Assembly);
        // Falls back to LOADING_VERSION when no package owns this assembly or the lookup throws.
        versionString = packageInfo != null ? packageInfo.version : LOADING_VERSION;
      }
      catch (Exception ex)
      {
        Debug.LogException(ex);
      }

      return versionString;
    }
  }
}
