using System.Reflection;

namespace ALVERIX.SolvaZo.Builder.Components
{
    /// <summary>
    /// Runs an action's own export step, if it has one: SetDataBeforeBuild for a local build,
    /// SetDataBeforeUpload for an upload (as OpenComicViewer writes its pages).
    /// </summary>
    public static class IActionHelper
    {
        public static void BuildExportMethod(IAction action)
        {
            Invoke(action, "SetDataBeforeBuild");
        }

        public static void UploadExportMethod(IAction action)
        {
            Invoke(action, "SetDataBeforeUpload");
        }

        private static void Invoke(IAction action, string methodName)
        {
            var method = action.GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.Instance, null, System.Type.EmptyTypes, null);
            method?.Invoke(action, null);
        }
    }
}
