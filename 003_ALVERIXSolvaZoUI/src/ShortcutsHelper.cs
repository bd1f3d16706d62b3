/*
 * Registers Shortcut Manager entries under the SolvaZo category, each a parameterless static
 * method that forwards to one entry point elsewhere in the tool. The first ten declare a default
 * Shift+letter binding. The create entries declare no key, so they stay unbound until a user
 * assigns one in the Shortcuts window. Unity finds the methods through the Shortcut attribute, so
 * nothing here calls them. None takes a context argument, which makes each one global rather than
 * tied to one window.
 */
using UnityEngine;
using UnityEditor;
using UnityEditor.ShortcutManagement;
using UnityEditor.SceneManagement;
using ALVERIX.SolvaZo.DebugLog;
using UnityEngine.UIElements;
using ALVERIX.SolvaZo.Builder.Components;
using ALVERIX.SolvaZo.Core;
using ALVERIX.SolvaZo.FileManagement;

namespace ALVERIX.SolvaZo.UI
{
    /// <summary>
    /// Static holder only, because the Shortcut Manager invokes these attribute-marked methods as
    /// static methods.
    /// </summary>
    public static class ShortcutsHelper
    {

        /// <summary>
        /// Shortcut ids are the "SolvaZo/..." strings; renaming one drops any user rebinding
        /// saved under the old id.
        /// </summary>
        [Shortcut("SolvaZo/AddEssential", KeyCode.E, ShortcutModifiers.Shift)]
        public static void AddEssentialShortcuts()
        {
            // Shift+E. A shortcut has no validation hook the way a menu item does, so the call
            // happens on every press whatever the editor state.
            EssentialObjectsGenerator.Execution();
        }

        [Shortcut("SolvaZo/Open Release Folder", KeyCode.R, ShortcutModifiers.Shift)]
        public static void OpenReleaseFolderShortcuts()
        {
            // Shift+R. Nothing here catches errors, so any failure while opening the folder
            // surfaces from the called method.
            OpenReleaseDirectory.openExplorer();
        }

        [Shortcut("SolvaZo/Clear Cache", KeyCode.C, ShortcutModifiers.Shift)]
        public static void ClearCacheShortcuts()
        {

            // Shift+C runs the cache clear at once, and this method adds no confirmation step.
            ClearDataCache.clearCache();


        }

        [Shortcut("SolvaZo/Debug Console", KeyCode.D, ShortcutModifiers.Shift)]
        public static void DebugConsoleShortcuts()
        {
            DebugLogConsoleWindow.ShowWindow();
        }

        [Shortcut("SolvaZo/Particle Editor", KeyCode.P, ShortcutModifiers.Shift)]
        public static void ParticleEditorShortcuts()
        {
            ParticleEditorLauncher.Peditor();
        }

        [Shortcut("SolvaZo/Settings", KeyCode.S, ShortcutModifiers.Shift)]
        public static void SettingsShortcuts()
        {
            // Shift+S opens the settings window; the Shift+H, Shift+B, Shift+A and Shift+U entries
            // below follow the same one-call pattern.
            SettingsWindow.ShowWindow();
        }

        [Shortcut("SolvaZo/Help", KeyCode.H, ShortcutModifiers.Shift)]
        public static void HelpShortcuts()
        {
            Help.CallHelpPage();
        }

        [Shortcut("SolvaZo/Build and Run", KeyCode.B, ShortcutModifiers.Shift)]
        public static void BuildAndRunShortcuts()
        {
            BuildAndRun.ComposeProject();
        }

        [Shortcut("SolvaZo/HEM Anime Converter", KeyCode.A, ShortcutModifiers.Shift)]
        public static void HEMAnimeConverterShortcuts()
        {
            HEMAnimationConverterEditor.OpenAnim2HemWindow();
        }

        [Shortcut("SolvaZo/Upload to Remote Server", KeyCode.U, ShortcutModifiers.Shift)]
        public static void UploadToRemoteServerShortcuts()
        {
            // Any progress or error reporting for the upload belongs to the called method, not to
            // this shortcut.
            HostingUpload.Upload();
        }


        /// <summary>
        /// Each create entry pairs one id with one HEOHierarchy3DItemHelper factory method, so
        /// adding an item type means adding both an attribute id and a forwarding method here.
        /// </summary>
        [Shortcut("SolvaZo/Create VKC Sphere")]
        public static void CreateVKCSphereShortcuts()
        {
            HEOHierarchy3DItemHelper.SphereCreate();
        }

        [Shortcut("SolvaZo/Create VKC Cube")]
        public static void CreateVKCCubeShortcuts()
        {
            HEOHierarchy3DItemHelper.CubeCreate();
        }

        [Shortcut("SolvaZo/Create VKC Avatar")]
        public static void CreateVKCAvatarShortcuts()
        {
            HEOHierarchy3DItemHelper.AvatarCreate();
        }

        [Shortcut("SolvaZo/Create VKC Platform")]
        public static void CreateVKCPlatformShortcuts()
        {
            HEOHierarchy3DItemHelper.PlatformCreate();
        }

        [Shortcut("SolvaZo/Create VKC Plane")]
        public static void CreateVKCPlaneShortcuts()
        {
            HEOHierarchy3DItemHelper.HEOPlaneCreate();
        }

        [Shortcut("SolvaZo/Create VKC Text Plane")]
        public static void CreateVKCTextPlaneShortcuts()
        {
            HEOHierarchy3DItemHelper.HEOTextPlaneCreate();
        }

        [Shortcut("SolvaZo/Create VKC Audio Player")]
        public static void CreateVKCAudioPlayerShortcuts()
        {
            HEOHierarchy3DItemHelper.AudioPlayerCreate();
        }

        [Shortcut("SolvaZo/Create VKC Video Player")]
        public static void CreateVKCVideoPlayerShortcuts()
        {
            HEOHierarchy3DItemHelper.VideoPlayerCreate();
        }

        [Shortcut("SolvaZo/Create VKC Particle")]
        public static void CreateVKCParticleShortcuts()
        {
            HEOHierarchy3DItemHelper.ParticleCreate();
        }

        [Shortcut("SolvaZo/Create VKC SkyBox")]
        public static void CreateVKCSkyBoxShortcuts()
        {
            HEOHierarchy3DItemHelper.SkyboxCreate();
        }

        [Shortcut("SolvaZo/Create VKC Backgroud Texture")]
        public static void CreateVKCBackgroudTextureShortcuts()
        {
            HEOHierarchy3DItemHelper.BackgroundTextureCreate();
        }

        [Shortcut("SolvaZo/Create VKC Camera")]
        public static void CreateVKCCameraShortcuts()
        {
            HEOHierarchy3DItemHelper.CameraCreate();
        }

        [Shortcut("SolvaZo/Create VKC Action Trigger")]
        public static void CreateVKCActionTriggerShortcuts()
        {
            HEOHierarchy3DItemHelper.ActionTriggerCreate();
        }

        [Shortcut("SolvaZo/Create VKC Area Collider")]
        public static void CreateVKCAreaColliderShortcuts()
        {
            HEOHierarchy3DItemHelper.AreaColliderCreate();
        }

        [Shortcut("SolvaZo/Create VKC Spot")]
        public static void CreateVKCSpotShortcuts()
        {
            HEOHierarchy3DItemHelper.SpotCreate();
        }

    }
}
