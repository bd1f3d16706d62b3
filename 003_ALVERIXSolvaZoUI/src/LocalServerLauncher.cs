/*
 * Starts and stops local web servers that serve the release folder so a world can be previewed in
 * a browser. LaunchLocalServer picks a free port, starting from the one saved in PlayerPrefs, and
 * builds the preview URL from the scene's DalnevikCloudSetting. It then starts a process for the
 * platform: a bundled executable or python3 on Windows, or a shell script on macOS. Each launch is
 * recorded in the static _servers list, which the listing and shutdown methods prune, and the
 * latest Process is also kept in process. A hook installed at editor load shuts servers down when
 * the editor quits.
 */
using ALVERIX.SolvaZo.Builder;
using ALVERIX.SolvaZo.Builder.Components;
using ALVERIX.SolvaZo.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using UnityEditor;
using UnityEditor.ShortcutManagement;
using UnityEngine;
using UnityEngine.Events;

namespace ALVERIX.SolvaZo.UI
{
    /// <summary>
    /// One launched server: the process started for it (the sh wrapper on macOS), the port it was
    /// given and the quoted preview URL.
    /// </summary>
    public class ServerInfo
    {
        public Process Process { get; set; }
        public int Port { get; set; }
        public string Url { get; set; }
    }
    public class LocalServerLauncher
    {
        // Local Server Launcher per platform&environment executable name. (placed on ${LAUNCHER_PROJECT_ROOT}/exe)
        private static readonly String EXE_NAME = "LocalServerLauncher.exe";

        // Darwin executable name. (placed on ${LAUNCHER_PROJECT_ROOT}/sh)
        private static readonly String APP_NAME = "LocalServerLauncher.sh";

        // Terminator executable name for Darwin. (placed on ${LAUNCHER_PROJECT_ROOT}/sh)
        private static readonly String TERMINATOR_APP_NAME = "LocalServerTarminator.sh";

        private const string MENU_NAME = "SolvaZo/Launch Local Server";

        /// <summary>
        /// Every server launched in this domain; pruned by GetRunningServers and the shutdown
        /// methods, and emptied by a domain reload like any static field.
        /// </summary>
        private static readonly List<ServerInfo> _servers = new List<ServerInfo>();
        /// <summary>
        /// PlayerPrefs key for the preferred port; it is read at launch but not written in this
        /// class.
        /// </summary>
        private const string VKETCLOUD_SERVER_PORT = "VKETCLOUD_SERVER_PORT";

        [SerializeField]
        private static int _portNumber = 0;

        public static int portNumber
        {
            get { return _portNumber; }
            set { _portNumber = value; }
        }

        /// <summary>
        /// ローカルサーバーを起動する
        /// </summary>
        [LocalizedMenuItem("SolvaZo/", "LaunchLocalServer_Title", "", false, 4)]
        [Shortcut("SolvaZo/Launch Local Server", KeyCode.L, ShortcutModifiers.Alt)]
        public static void LaunchLocalServer()
        {
            string path = Core.PathManager.GetReleaseFolderPath;
            // At least one DalnevikCloudSetting must be in the loaded scenes, because its
            // worldname goes into the URL.
            var sccene = GameObject.FindObjectOfType<DalnevikCloudSetting>();
            if (sccene == null)
            {
                UnityEngine.Debug.LogWarning("HEOWorldSetting is missing! It is needed at least one in the scene.");
                return;
            }
            // GetInt returns 0 when the key is unset, and GetAvailablePort turns 0 into 8000.
            portNumber = PlayerPrefs.GetInt(VKETCLOUD_SERVER_PORT);
            // For example, with nothing saved, 8000 is tried first; if it is busy, the first free
            // port from 49513 up to 65534 is used, and -1 means none was free.
            int availablePort = GetAvailablePort(portNumber, 49513, 65534);
            if (availablePort == -1)
            {
                UnityEngine.Debug.LogWarning("No available port found in the specified range.");
                return;
            }
            portNumber = availablePort;
            string url = $"\"http://localhost:{portNumber}/main.html?worldid={sccene.worldname}&Vary=abc\"";
            LaunchLocalServer(url, path, portNumber);
        }

        /// <summary>
        /// Returns currentPort if it is free (0 stands for 8000), otherwise the first free port
        /// scanning startRange to endRange inclusive, or -1; each probe goes through IsPortInUse
        /// and so is affected by ForceKeepPort.
        /// </summary>
        public static int GetAvailablePort(int currentPort, int startRange, int endRange)
        {
            if (currentPort == 0)
            {
                currentPort = 8000;
            }

            if (!IsPortInUse(currentPort))
            {
                return currentPort;
            }
            for (int port = startRange; port <= endRange; port++)
            {
                if (!IsPortInUse(port))
                {
                    return port;
                }
            }
            return -1;
        }

        /// <summary>
        /// When true, IsPortInUse first stops any recorded server on the port it probes, so a port
        /// used by an earlier launch is reclaimed instead of the launch moving to another port; set
        /// by ToggleForcePortMode.
        /// </summary>
        public static bool ForceKeepPort = false;

        public static bool IsPortInUse(int port)
        {
            bool isInUse = false;
            if (ForceKeepPort) 
            {
                ShutdownServerByPort(port);
            }

            try
            {
                // On Windows the port counts as in use when any active TCP listener reports it,
                // whatever address it is bound to.
                if (UnityEngine.SystemInfo.operatingSystemFamily == OperatingSystemFamily.Windows)
                {
                    IPGlobalProperties ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();
                    IPEndPoint[] tcpEndPoints = ipGlobalProperties.GetActiveTcpListeners();

                    foreach (IPEndPoint endPoint in tcpEndPoints)
                    {
                        if (endPoint.Port == port)
                        {
                            isInUse = true;
                            break;
                        }
                    }
                }
                else
                {
                    using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))  
                    {
                        socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1); // 他のソケットのバインドを許可する
                        // A bind to any address on a taken port throws AddressAlreadyInUse, which
                        // the catch turns into true; a successful bind and listen means the port
                        // is free, and the socket is closed at once.
                        socket.Bind(new IPEndPoint(IPAddress.Any, port));
                        socket.Listen(1);
                        socket.Close();
                    }
                }
            }
            catch (SocketException ex)
            {
                if (ex.SocketErrorCode == SocketError.AddressAlreadyInUse)
                {
                    return true;
                }

                // Any other socket error is not treated as in use and propagates to the caller,
                // through GetAvailablePort up to the menu action.
                throw;
            }

            return isInUse;
        }
        /// <summary>
        /// Configures a process for the current OS, starts it and records it in _servers with its
        /// port and URL; url is expected to carry its own quotes, as built by the menu action.
        /// </summary>
        public static void LaunchLocalServer(String url, String datapath, int port)
        {
            // Stored in the static field, replacing the previous reference;
            // CurrentLocalServerProcessShutdown acts only on this latest process.
            process = new Process();

            if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.Windows)
            {
                // The Python option is read from PlayerPrefs with a default of 0; when it is 1,
                // python3 -m http.server serves datapath, its working directory, on the given
                // port.
                if (PlayerPrefs.GetInt("VKETCLOUD_USE_PYTHON_SERVER", 0) == 1)
                {
                    String pythonExecutableFileName = "python3";
                    String pythonArgs = $"-m http.server {port}";
                    process.StartInfo.FileName = pythonExecutableFileName;
                    process.StartInfo.Arguments = pythonArgs;
                    process.StartInfo.CreateNoWindow = false;
                    process.StartInfo.WorkingDirectory = datapath;
                }
                else
                {
                    process.StartInfo.FileName = Path.GetFullPath(Core.PathManager.GetServerLauncherFolderPath + "exe/" + EXE_NAME);

                    // The bundled launcher receives the data path, the URL and the port as
                    // arguments, in that order.
                    process.StartInfo.Arguments = "\"" + datapath + "\" \"" + url + "\" \"" + port.ToString() + "\"";

                    process.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
                    process.StartInfo.UseShellExecute = true;
                }
            }
            else if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.MacOSX)
            {
                process.StartInfo.FileName = "sh";
                // The script and data paths are quoted so paths with spaces stay single
                // arguments; the URL already carries its own quotes.
                process.StartInfo.Arguments = "\"" + Path.GetFullPath(Core.PathManager.GetServerLauncherFolderPath + "sh/" + APP_NAME) + "\" \"" + datapath + "\" " + url + " " + port.ToString();
                process.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
                process.StartInfo.UseShellExecute = true;
                process.StartInfo.CreateNoWindow = false;
            }
            else
            {
                UnityEngine.Debug.LogWarning("DalnevikCloud SDK is not supported for Linux.");
            }

            // Starting happens in a second switch on the OS; only the Python path opens the
            // browser from the editor.
            if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.Windows)
            {
                if (PlayerPrefs.GetInt("VKETCLOUD_USE_PYTHON_SERVER", 0) == 1)
                {
                    process.Start();
                    // Trim removes the literal quotes added by the menu action, giving OpenURL a
                    // plain address.
                    Application.OpenURL(url.Trim('"'));
                }
                else
                {
                    process.Start();
                }
            }
            else if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.MacOSX)
            {
                process.Start();
            }
            else
            {
                UnityEngine.Debug.LogWarning("DalnevikCloud SDK is not supported for Linux.");
            }
            // Recorded with its port so that GetRunningServers and ShutdownServerByPort can find
            // it later.
            _servers.Add(new ServerInfo { Process = process, Port = port, Url = url });
        }


        /// <summary>
        /// Reads the stored flag from EditorUserSettings ("1" or "0", with a missing value meaning
        /// false), inverts it, sets the menu check mark, saves it and repaints the toolbar;
        /// ForceKeepPort is only assigned here, so until this runs it keeps its default of false.
        /// </summary>
        [LocalizedMenuItem("SolvaZo/", "BuildOption_ForceKeepPort", "", false, 2)]
        public static void ToggleForcePortMode()
        {
            var isForceKeepDefaultPort = EditorUserSettings.GetConfigValue("ForceKeepDefaultPort");
            // For example, a stored "1" gives true, which is inverted to false and saved as "0".
            ForceKeepPort = (!string.IsNullOrEmpty(isForceKeepDefaultPort)) && System.Convert.ToBoolean(int.Parse(isForceKeepDefaultPort));
            ForceKeepPort = !ForceKeepPort;
            // The check mark is set on the path built from the translated title, so it is the same
            // string the localized entry uses.
            Menu.SetChecked("SolvaZo/" + TranslationDatabase.GetTranslation("BuildOption_ForceKeepPort"), ForceKeepPort);
            EditorUserSettings.SetConfigValue("ForceKeepDefaultPort", ForceKeepPort ? "1" : "0");
            CustomToolbar.RepaintToggle();
        }


        public static void OpenBrowserByUrl(string url)
        {
            try
            {
                // With UseShellExecute the OS opens the URL in the default browser; a failure is
                // logged rather than thrown.
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogError("Failed to open URL: " + url + ". Exception: " + ex.Message);
            }
        }

        public static void CurrentLocalServerProcessShutdown()
        {
            // Only the most recently launched process is killed, and only if it is still running;
            // on Windows other recorded servers keep running.
            if ((process != null) && (!process.HasExited))
            {
                process.Kill();
            }

            if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.MacOSX)
            {
                // On macOS the process above is only the shell wrapper, so the servers started
                // here are stopped by their ports; other Python processes are left alone.
                ShutdownAllServers();
            }
        }

        /// <summary>
        /// Prunes _servers before returning it: on Windows entries whose process has exited are
        /// dropped, and on macOS entries whose port is no longer bound are dropped. On other OSes
        /// the list comes back unpruned after a warning; the read-only view is live, so later
        /// pruning shows through it.
        /// </summary>
        public static IReadOnlyList<ServerInfo> GetRunningServers()
        {
            if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.Windows)
            {
                _servers.RemoveAll(s => s.Process.HasExited);
                return _servers.AsReadOnly();
            }
            else if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.MacOSX)
            {
                _servers.RemoveAll(s => !IsPortInUse(s.Port));
                return _servers.AsReadOnly();
            }
            else
            {
                UnityEngine.Debug.LogWarning("DalnevikCloud SDK is not supported for Linux.");
            }
            return _servers.AsReadOnly();
        }

        /// <summary>
        /// Acts only on a server recorded in _servers for that port; a port held by anything else
        /// is left alone. Windows kills the process and macOS runs the terminator script with the
        /// port; in both cases the entry is then removed.
        /// </summary>
        public static void ShutdownServerByPort(int port)
        {
            if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.Windows)
            {
                var server = _servers.Find(s => s.Port == port);
                if (server != null)
                {
                    if (!server.Process.HasExited)
                    {
                        server.Process.Kill();
                    }
                    _servers.Remove(server);
                }
            }
            else if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.MacOSX)
            {
                var server = _servers.Find(s => s.Port == port);
                if (server != null)
                {
                    ShutdownServerByShell(port);
                    _servers.Remove(server);
                }
            }
        }

        /// <summary>
        /// Runs the terminator script through sh with the port as its argument and blocks the
        /// editor until the script exits.
        /// </summary>
        private static void ShutdownServerByShell(int port)
        {
            if (SystemInfo.operatingSystemFamily != OperatingSystemFamily.MacOSX) return;

            var startInfo = new ProcessStartInfo
            {
                FileName = "sh",
                Arguments = Path.GetFullPath(Core.PathManager.GetServerLauncherFolderPath + "sh/" + TERMINATOR_APP_NAME) + " " + port.ToString(),
                WindowStyle = ProcessWindowStyle.Normal,
                UseShellExecute = true,
                CreateNoWindow = false,
            };
            var process = Process.Start(startInfo);
            process.WaitForExit();
        }
        /// <summary>
        /// Stops each recorded server the same way ShutdownServerByPort does, then clears the list;
        /// on other OSes the list is cleared without stopping anything.
        /// </summary>
        public static void ShutdownAllServers()
        {
            foreach (var server in _servers)
            {
                if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.Windows)
                {
                    if (!server.Process.HasExited)
                    {
                        server.Process.Kill();
                    }
                }
                else if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.MacOSX)
                {
                    if (server != null)
                    {
                        ShutdownServerByShell(server.Port);
                    }
                }
            }
            _servers.Clear();
        }

        public static int ReserveEphemeralPort()
        {

            // Binding port 0 on loopback makes the OS pick a free port; the listener is stopped
            // right away, so the number was only known to be free at that moment.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Gives access to EditorApplication's non-public static editorApplicationQuit field
        /// through reflection; the getter returns the field's delegate, and the setter combines the
        /// given delegate with the current value before writing it back.
        /// </summary>
        [InitializeOnLoadAttribute]
        public static class EditorApplicationUtility
        {
            private const System.Reflection.BindingFlags BINDING_ATTR =
                        System.Reflection.BindingFlags.Static
                    | System.Reflection.BindingFlags.NonPublic
                    | System.Reflection.BindingFlags.Instance;

            private static readonly System.Reflection.FieldInfo m_info;

            static EditorApplicationUtility()
            {
                m_info = typeof(UnityEditor.EditorApplication).GetField(
                    "editorApplicationQuit", BINDING_ATTR);
            }

            public static UnityAction editorApplicationQuit
            {
                get
                {
                    return m_info.GetValue(null) as UnityAction;
                }
                set
                {
                    var info = m_info.GetValue(null) as UnityAction;

                    info += value;

                    m_info.SetValue(null, info);
                }
            }
        }

        // ユニティエディタが終了したときにサーバーをシャットダウンする
        [InitializeOnLoadMethod]
        private static void CallProcessShutdownOnEditorQuit()
        {
            EditorApplicationUtility.editorApplicationQuit += () =>
            {
                CurrentLocalServerProcessShutdown();
            };
        }

        /// <summary>
        /// Latest process from the launch overload; null until the first launch in this domain.
        /// </summary>
        private static Process process;
    }
}
