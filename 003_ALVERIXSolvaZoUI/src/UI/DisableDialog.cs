using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    /// <summary>
    /// Dialogs that are skipped where none can be shown (batch mode): the given choice is taken
    /// then; otherwise the user's button is.
    /// </summary>
    public static class DisableDialog
    {
        public static SelectionsWhenSkip SkippableDisplayDialogComplex(SelectionsWhenSkip whenSkip, string title, string message, string ok, string cancel, string alt)
        {
            if (Application.isBatchMode) return whenSkip;
            switch (EditorUtility.DisplayDialogComplex(title, message, ok, cancel, alt))
            {
                case 0: return SelectionsWhenSkip.Ok;
                case 2: return SelectionsWhenSkip.Alt;
                default: return SelectionsWhenSkip.Cancel;
            }
        }
    }
}
