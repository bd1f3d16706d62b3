using System;
using ALVERIX.SolvaZo.Core;

namespace ALVERIX.SolvaZo.DebugLog
{
    /// <summary>
    /// The dialog offered for an error: its title and detail, and the fix run on OK.
    /// </summary>
    public class ErrorDialogContext
    {
        public string Title;
        public string Detail;
        public Action Resolver;

        public ErrorDialogContext(string title, string detail, Action resolver)
        {
            Title = title;
            Detail = detail;
            Resolver = resolver;
        }

        /// <summary>
        /// For an error without its own fix: points at the console, and OK opens it.
        /// </summary>
        public static ErrorDialogContext Default => new ErrorDialogContext(
            "SolvaZo",
            TranslationDatabase.GetTranslation("Dialog_ExportProcessSystem_Fail"),
            DebugLogConsoleWindow.ShowWindow);
    }
}
