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
        public static string Run(string project, params string[] commands) => RunWith(project, "http://127.0.0.1:9", commands);

        /// <summary>The same, begun behind the login gate (tests/GateHost).</summary>
        public static string RunLoggedIn(string project, params string[] commands) => RunWith(project, "http://127.0.0.1:9", commands, "GateHost.dll");

        public static string RunWith(string project, string servers, string[] commands, string host = "example.dll", string arguments = "")
        {
            using var process = Begin(project, servers, host, arguments);
            var stderr = process.StandardError.ReadToEndAsync();
            var stdout = process.StandardOutput.ReadToEndAsync();
            foreach (var c in commands) process.StandardInput.WriteLine(c);
            process.StandardInput.Close();
            if (!process.WaitForExit(120000)) { process.Kill(true); throw new TimeoutException(stdout.Result); }
            return stdout.Result + stderr.Result;
        }

        /// <summary>Starts the start on the project and leaves its standard input open for commands.</summary>
        public static Process Begin(string project, string servers = "http://127.0.0.1:9", string host = "example.dll", string arguments = "")
        {
            var dll = Path.Combine(AppContext.BaseDirectory, host);
            var psi = new ProcessStartInfo("dotnet", $"exec \"{dll}\" \"{project}\" {arguments}")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            // By default nothing listens there: no fixed server is called.
            psi.Environment["SOLVAZO_SERVERS"] = servers;
            // The code keeps fixed temp file names; runs side by side each get their own temp folder.
            psi.Environment["TMPDIR"] = NewProject();
            return Process.Start(psi);
        }
    }
}

namespace SolvaZo.Tests
{
    /// <summary>The web services' stand-in (stubs/Servers) on a free loopback port.</summary>
    public sealed class Servers : IDisposable
    {
        readonly Process process;
        public readonly string Url;

        public Servers(string accounts = "", string arguments = "")
        {
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            Url = "http://127.0.0.1:" + ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var configuration = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd('/', '\\')).Parent.Name;
            var dll = Path.Combine(Start.Root, "stubs", "Servers", "bin", configuration, "net10.0", "Servers.dll");
            if (!File.Exists(dll)) throw new FileNotFoundException(dll);
            process = Process.Start(new ProcessStartInfo("dotnet", $"exec \"{dll}\" --urls {Url} --Accounts \"{accounts}\" {arguments}")
            {
                RedirectStandardOutput = true,
                UseShellExecute = false,
            });
            using var started = new System.Threading.ManualResetEventSlim();
            process.OutputDataReceived += (_, e) => { if (e.Data != null && e.Data.Contains("Application started")) started.Set(); };
            process.BeginOutputReadLine();
            if (!started.Wait(30000)) throw new TimeoutException("stubs/Servers did not start");
        }

        public void Dispose()
        {
            process.Kill(true);
            process.Dispose();
        }
    }
}
