/*
 * Enumerates four alert kinds: success, log, warning and error.
 */
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    /// <summary>
    ///     アラートの種類
    /// </summary>
    public enum AlertType
    {
        Success,
        Log,
        Warning,
        Error,
    }
}
