using System;
using UnityEngine;

namespace ALVERIX.SolvaZo.DebugLog
{
    /// <summary>
    /// Where a log came from: the editor's own log stream, or a known error the SDK checks for.
    /// </summary>
    public enum LogGroup
    {
        Editor,
        Known,
    }

    /// <summary>
    /// One log line of the console: type, group, text, stack trace and time, and for a known error
    /// the dialog that offers its fix.
    /// </summary>
    public class LogEntry
    {
        public LogType LogType;
        public LogGroup LogGroup;
        public string Message;
        public string StackTrace;
        public DateTimeOffset Timestamp = DateTimeOffset.Now;
        public ErrorDialogContext DialogContext;
    }
}
