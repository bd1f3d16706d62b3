using System;
using System.Diagnostics;
using System.IO;

namespace SolvaZo.Tests
{
    /// <summary>Runs the start (example/) as a process on a project folder, feeding it commands.</summary>
    public static class Start
    {
        public static readonly string Root = FindRoot();
        static string FindRoot()
        {
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
                if (File.Exists(Path.Combine(dir.FullName, "SolvaZo.slnx"))) return dir.FullName;
            throw new DirectoryNotFoundException("repository root");
        }

        public static string NewProject()
        {
            var dir = Path.Combine(Path.GetTempPath(), "solvazo-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>Boots the start on the project, runs the commands and returns all it printed.</summary>
        public static string Run(string project, params string[] commands)
        {
            var dll = Path.Combine(AppContext.BaseDirectory, "example.dll");
            var psi = new ProcessStartInfo("dotnet", $"exec \"{dll}\" \"{project}\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            // Nothing listens there: no fixed server is called.
            psi.Environment["SOLVAZO_SERVERS"] = "http://127.0.0.1:9";
            using var process = Process.Start(psi);
            var stderr = process.StandardError.ReadToEndAsync();
            var stdout = process.StandardOutput.ReadToEndAsync();
            foreach (var c in commands) process.StandardInput.WriteLine(c);
            process.StandardInput.Close();
            if (!process.WaitForExit(120000)) { process.Kill(true); throw new TimeoutException(stdout.Result); }
            return stdout.Result + stderr.Result;
        }
    }
}
