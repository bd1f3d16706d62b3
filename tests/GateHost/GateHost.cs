using System;
using ALVERIX.SolvaZo.Core;
using UnityEditor;

/// <summary>Boots the start on a project, logs in as LoginManager does once a licence is found, then reads commands.</summary>
public static class GateHost
{
    public static int Main(string[] args)
    {
        Program.Boot(args[0]);
        LoginManager.isLogin = true;
        LoginManager.OnisLoginTrueCreateMenu();
        EditorHost.Settle();
        EditorHost.Run(Console.In);
        return 0;
    }
}
