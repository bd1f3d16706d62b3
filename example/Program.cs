// The start: opens a Unity project folder in the Unity editor stand-in with the SDK's three assemblies loaded,
// then reads commands, one a line, from standard input and prints what the editor shows.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEditor;

public static class Program
{
    public const string PackageName = "com.alverix.solvazo";
    static readonly string[] Sdk = { "ALVERIXSolvaZoCore", "ALVERIXSolvaZo", "ALVERIXSolvaZoUI" };

    public static int Main(string[] args)
    {
        if (args.Length < 1)
        {
            Console.Error.WriteLine("usage: dotnet run --project example -- <project folder>");
            return 2;
        }
        Boot(args[0]);
        EditorHost.Run(Console.In);
        return 0;
    }

    /// <summary>Makes the folder a Unity project if need be, links the package and boots the editor with the SDK.</summary>
    public static void Boot(string projectFolder)
    {
        var assemblies = Sdk.Select(name => Assembly.Load(name)).ToList();
        EditorHost.Boot(projectFolder, PackageName, PackageRoot(), assemblies);
    }

    /// <summary>The repository root: the folder above this program that holds the package's package.json.</summary>
    static string PackageRoot()
    {
        for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            if (File.Exists(Path.Combine(dir.FullName, "package.json")) && File.ReadAllText(Path.Combine(dir.FullName, "package.json")).Contains(PackageName))
                return dir.FullName;
        throw new DirectoryNotFoundException("package.json of " + PackageName + " not found above " + AppContext.BaseDirectory);
    }
}
