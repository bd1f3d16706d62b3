/*
 * Opens the particle editor from the SolvaZo menu, by default in the browser at its release URL. A
 * private method can instead start a local server for it.
 */
using UnityEngine;
using System.IO;
using ALVERIX.SolvaZo.Core;
using Debug = ALVERIX.SolvaZo.DebugLog.CustomLog;

namespace ALVERIX.SolvaZo.UI
{
    public class ParticleEditorLauncher : MonoBehaviour
    {
        private const string VKETCLOUD_SERVER_PORT = "VKETCLOUD_SERVER_PORT";
        private const string PARTICLE_EDITOR_URL = "https://particleeditor.example/";
        private const string PARTICLE_EDITOR_URL_DEV = "https://particleeditor-dev.example/";
        private static int _portNumber = 0;

        public static int portNumber
        {
            get { return _portNumber; }
            set { _portNumber = value; }
        }

        [LocalizedMenuItem("SolvaZo/", "ParticleEditor_Title", "", false, 30)]
        public static void Peditor()
        {
            LaunchRemoteTool();
        }

        private static void LaunchRemoteTool(bool isDev = false)
        {
            // isDev selects the development URL. The menu item passes no argument, so the release
            // URL opens.
            Application.OpenURL(isDev ? PARTICLE_EDITOR_URL_DEV : PARTICLE_EDITOR_URL);
        }

        private static void LaunchLocalTool()
        {
            string particleEditorFullPath = new DirectoryInfo(Directory.GetParent(PathManager.GetParticleEditorPath).FullName).FullName;
            /// ポート番号の割り当て処理
            portNumber = ushort.MaxValue;
            LocalServerLauncher.LaunchLocalServer(string.Format("\"http://localhost:{0}\"", portNumber), particleEditorFullPath, portNumber);
        }
    }
}
