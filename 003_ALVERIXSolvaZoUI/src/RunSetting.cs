/*
 * Builds the run-server page, which has three sections: local server settings, the list of running
 * local servers, and remote-debug access. The port and, on macOS, the Python-server toggle are
 * stored in PlayerPrefs and held in static fields that all instances share. Each frame, the server
 * list is read again from LocalServerLauncher. Shutdown buttons call back into
 * LocalServerLauncher. The remote-debug section offers firewall rule buttons and a foldout for
 * each running port. Each foldout lists a local URL for every address of this host, and any URL
 * can be turned into a QR code texture. The QR codes are made by the ZXing writer in Create and
 * Write and cached by link text.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEditor;
using UnityEngine;
using ALVERIX.SolvaZo.Core;
using Debug = UnityEngine.Debug;

namespace ALVERIX.SolvaZo.UI
{
    public class RunSetting : Setting
    {
        private Vector2 _scrollPosition;
        private QRCodeUtil _qrCodeUtil;
        /// <summary>
        /// Static, so every instance shares it; OnEnable loads it from PlayerPrefs.
        /// </summary>
        private static int _portNumber = 8000;
        private static bool _usePythonServer = false;
        /// <summary>
        /// Width and height, in pixels, of each generated QR texture.
        /// </summary>
        private readonly int _qrCodeSize = 256;
        /// <summary>
        /// Remembers whether each port's foldout is open. Entries are added per port and are not
        /// removed.
        /// </summary>
        private readonly Dictionary<int, bool> _foldoutStates = new Dictionary<int, bool>();
        /// <summary>
        /// Caches QR textures under their full link text, so each address and port pair keeps at
        /// most one texture.
        /// </summary>
        private readonly Dictionary<string, Texture2D> _qrCodeTextures = new Dictionary<string, Texture2D>();

        private const string VKETCLOUD_SERVER_PORT = "VKETCLOUD_SERVER_PORT";
        private const string VKETCLOUD_USE_PYTHON_SERVER = "VKETCLOUD_USE_PYTHON_SERVER";

        public RunSetting()
        {
            Title = TranslationDatabase.GetTranslation("HEOPreferences_RunServer");
            Icon = AssetDatabase.LoadAssetAtPath<Texture2D>(PathManager.GetSettingIconsFolderPath + "icon_run_server@2x.png");

            GUIActions.Add(new GUIAction(
                $"Run server, Local Server Settings, Default Port Number,実行サーバー,ローカルサーバー設定、デフォルトポート番号",
                DrawLocalServerSettings
            ));
            GUIActions.Add(new GUIAction(
                $"Run server, Local Server Info, 実行サーバー, ローカルサーバー情報",
                DrawLocalServerInfo
            ));
            GUIActions.Add(new GUIAction(
                $"Run server, Remote Debug, firewall, port, 実行サーバー, リモートデバッグ, ファイアウォール,ポート",
                DrawRemoteDebug
            ));
        }

        public override void OnEnable()
        {
            // PlayerPrefs.GetInt returns 0 when the key has never been saved.
            _portNumber = PlayerPrefs.GetInt(VKETCLOUD_SERVER_PORT);
            _qrCodeUtil = new QRCodeUtil();
            _usePythonServer = GetBool(VKETCLOUD_USE_PYTHON_SERVER);
            
        }

        public override void OnDisable()
        {
        }

        /// <summary>
        /// Stores a bool as 1 or 0 and saves to disk immediately.
        /// </summary>
        public static void SetBool(string key, bool state)
        {
            PlayerPrefs.SetInt(key, state ? 1 : 0);
            PlayerPrefs.Save();
        }

        public static bool GetBool(string key, bool defaultValue = false)
        {
            int defaultState = defaultValue ? 1 : 0;
            // Only a stored 1 reads as true; any other stored integer reads as false.
            return PlayerPrefs.GetInt(key, defaultState) == 1 ? true : false;
        }

        public override void OnGUI()
        {
            using (var scrollView = new EditorGUILayout.ScrollViewScope(_scrollPosition))
            {
                _scrollPosition = scrollView.scrollPosition;

                Label.Title(TranslationDatabase.GetTranslation("HEOPreferences_RunServer"));

                DrawLocalServerSettings();

                EditorGUILayout.Space();

                DrawLocalServerInfo();

                EditorGUILayout.Space();

                DrawRemoteDebug();
                EditorGUILayout.Space();
            }
        }


        /// <summary>
        /// Runs "python --version" and counts Python as present when nothing is written to stderr.
        /// A launch failure, such as no executable on PATH, is caught and returns false.
        /// </summary>
        private static bool CheckPythonInPath()
        {
            try
            {
                System.Diagnostics.Process process = new System.Diagnostics.Process
                {
                    StartInfo =
                    {
                        FileName = "python",
                        Arguments = "--version",
                        RedirectStandardOutput = true,
                        RedirectStandardError = true,
                        UseShellExecute = false,
                        CreateNoWindow = true
                    }
                };

                process.Start();

                string output = process.StandardOutput.ReadToEnd();
                string error = process.StandardError.ReadToEnd();

                // Waits for the process to exit after both streams have been read to their end.
                process.WaitForExit();

                if (string.IsNullOrEmpty(error))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("An error occurred while checking Python in PATH: " + ex.Message);
                return false;
            }
        }

        public void DrawLocalServerSettings()
        {
            Label.Header1(TranslationDatabase.GetTranslation("HEOPreferences_LocalServerSettings"));

            // The Python-server toggle is drawn only on macOS; other systems never show the stored
            // value.
            if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.MacOSX)
            {
                EditorGUI.BeginChangeCheck();
                _usePythonServer = GUILayout.Toggle(_usePythonServer, TranslationDatabase.GetTranslation("HEOPreferences_UsePythonServer"));

                if (EditorGUI.EndChangeCheck())
                {
                    SetBool(VKETCLOUD_USE_PYTHON_SERVER,_usePythonServer);
                }
                EditorGUILayout.HelpBox(TranslationDatabase.GetTranslation("HEOPreferences_UsePythonServer_Warning"), MessageType.Warning);

            }
            
            EditorGUILayout.BeginHorizontal();
            EditorGUI.BeginChangeCheck();
            int inputPortNumber = EditorGUILayout.IntField(TranslationDatabase.GetTranslation("HEOPreferences_LocalServerPort"), _portNumber
            );
            if (EditorGUI.EndChangeCheck())
            {
                // A new value between 49513 and 65534 is kept. Anything else, such as 8080, is
                // replaced by 8000.
                if (inputPortNumber != _portNumber)
                {
                    if (inputPortNumber >= 49513 && inputPortNumber <= 65534)
                    {
                        _portNumber = inputPortNumber;
                    }
                    else
                    {
                        _portNumber = 8000;
                    }
                }

                // Saved whenever the field reports a change, including when the reset to 8000 was
                // applied.
                PlayerPrefs.SetInt(VKETCLOUD_SERVER_PORT, _portNumber);
                PlayerPrefs.Save();
            }

            EditorGUILayout.EndHorizontal();
            EditorGUILayout.HelpBox(TranslationDatabase.GetTranslation("HEOPreferences_LocalServerPortAlert"),
                MessageType.Warning);
        }

        public void DrawLocalServerInfo()
        {
            Label.Header1(TranslationDatabase.GetTranslation("HEOPreferences_LocalServerInfo"));

            // Queried on every GUI pass, so the list follows servers that start or stop.
            IReadOnlyList<ServerInfo> servers = LocalServerLauncher.GetRunningServers();
            if (servers.Count > 0)
            {
                for (int i = 0; i < servers.Count; ++i)
                {
                    GUILayout.BeginHorizontal();
                    GUILayout.Label(
                        $"{TranslationDatabase.GetTranslation("HEOPreferences_LocalServerInfo_Port")} {servers[i].Port} {TranslationDatabase.GetTranslation("HEOPreferences_LocalServerInfo_Status")} Running");
                    if (GUILayout.Button(
                            TranslationDatabase.GetTranslation("HEOPreferences_LocalServerInfo_Shutdown"),
                            GUILayout.Width(100)
                        ))
                    {
                        // Shuts down only the server on this row's port.
                        LocalServerLauncher.ShutdownServerByPort(servers[i].Port);
                    }

                    GUILayout.EndHorizontal();
                }

                if (GUILayout.Button(
                        TranslationDatabase.GetTranslation("HEOPreferences_LocalServerInfo_ShutdownAll")
                    ))
                {
                    LocalServerLauncher.ShutdownAllServers();
                }
            }
            else
            {
                GUILayout.Label(
                    $"{TranslationDatabase.GetTranslation("HEOPreferences_LocalServerInfo_NoServer")}"
                );
            }
        }

        public void DrawRemoteDebug()
        {
            Label.Header1(TranslationDatabase.GetTranslation("HEOPreferences_RemoteDebugSetting"));
            using (new EditorGUI.IndentLevelScope())
            {
                using (new GUILayout.VerticalScope())
                {
                    GUILayout.Label(
                        $"{TranslationDatabase.GetTranslation("HEOPreferences_RemoteDebugSetting_FirewallSetting")}"
                    );
                    // The translated text holds a literal backslash-n for line breaks and "~" in
                    // place of commas. Both are converted here before display.
                    EditorGUILayout.HelpBox(TranslationDatabase
                        .GetTranslation("HEOPreferences_RemoteDebugSetting_FirewallSetting_Description").Replace("\\n",
                            "\n").Replace("~", ","), MessageType.Info);
                    if (GUILayout.Button(
                            $"{TranslationDatabase.GetTranslation("HEOPreferences_RemoteDebugSetting_FirewallSetting_AddRule")}"
                        ))
                    {
                        FirewallRuleModifier.AddFirewallRule();
                    }

                    if (GUILayout.Button(
                            $"{TranslationDatabase.GetTranslation("HEOPreferences_RemoteDebugSetting_FirewallSetting_DeleteRule")}"
                        ))
                    {
                        FirewallRuleModifier.DeleteFirewallRule();
                    }
                }

                using (new GUILayout.VerticalScope())
                {
                    
                    GUILayout.Label(
                        $"{TranslationDatabase.GetTranslation("HEOPreferences_RemoteDebugSetting_Access")}"
                    );
                    EditorGUILayout.HelpBox(TranslationDatabase
                        .GetTranslation("HEOPreferences_RemoteDebugSetting_Access_Description").Replace("\\n", "\n"), MessageType.Info);
                    // Looks up this machine's addresses on each GUI pass. One link is produced for
                    // each address the lookup returns.
                    IPHostEntry hostEntry = Dns.GetHostEntry(Dns.GetHostName());
                    IReadOnlyList<ServerInfo> servers = LocalServerLauncher.GetRunningServers();

                    if (servers.Count > 0)
                    {
                        for (int serverIndex = 0; serverIndex < servers.Count; ++serverIndex)
                        {
                            int port = servers[serverIndex].Port;
                            // A port seen for the first time starts with its foldout collapsed.
                            if (!_foldoutStates.ContainsKey(port))
                            {
                                _foldoutStates[port] = false;
                            }

                            _foldoutStates[port] = EditorGUILayout.Foldout(_foldoutStates[port],
                                $"{TranslationDatabase.GetTranslation("HEOPreferences_LocalServerInfo_Port")} {port}");

                            if (_foldoutStates[port])
                            {
                                foreach (IPAddress ip in hostEntry.AddressList)
                                {
                                    // Rebuilt each pass from the address and port, with fixed
                                    // query parameters.
                                    string link =
                                        $"https://{ip}:{servers[serverIndex].Port}/main.html?worldid=world&avatar=0&multi=0&private=0&Vary=abc";
                                    using (new GUILayout.HorizontalScope())
                                    {
                                        link = GUILayout.TextField(link);
                                        if (GUILayout.Button(
                                                $"{TranslationDatabase.GetTranslation("HEOPreferences_GenerateQRCode")}",
                                                GUILayout.Width(100)))
                                        {
                                            // Pressing the button again replaces the cached
                                            // texture for this link.
                                            _qrCodeTextures[link] = _qrCodeUtil.Create(link, _qrCodeSize, _qrCodeSize);
                                        }
                                    }

                                    // A QR code stays visible until its "X" button removes it from
                                    // the cache.
                                    if (_qrCodeTextures.ContainsKey(link))
                                    {
                                        GUILayout.BeginHorizontal();
                                        GUILayout.FlexibleSpace();
                                        GUILayout.Label(_qrCodeTextures[link]);
                                        if (GUILayout.Button("X", GUILayout.Width(20)))
                                        {
                                            _qrCodeTextures.Remove(link);
                                        }

                                        GUILayout.FlexibleSpace();
                                        GUILayout.EndHorizontal();
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        GUILayout.Label(
                            $"{TranslationDatabase.GetTranslation("HEOPreferences_LocalServerInfo_NoServer")}"
                        );
                    }
                }
            }
        }

        /// <summary>
        /// Fills a width-by-height texture with the pixel colors from Write. Apply uploads the
        /// pixels so the texture can be drawn.
        /// </summary>
        public Texture2D Create(string inputString, int width, int height)
        {
            var texture2d = new Texture2D(width, height);
            var colorBuffer = Write(inputString, width, height);
            texture2d.SetPixels32(colorBuffer);
            texture2d.Apply();
            return texture2d;
        }

        private Color32[] Write(string content, int width, int height)
        {
            // Encodes the content as a QR code at the requested size; the writer returns it as a
            // Color32 array.
            var writer = new ZXing.BarcodeWriter
            {
                Format = ZXing.BarcodeFormat.QR_CODE,
                Options = new ZXing.QrCode.QrCodeEncodingOptions
                {
                    Height = height,
                    Width = width
                }
            };
            return writer.Write(content);
        }
    }
}
