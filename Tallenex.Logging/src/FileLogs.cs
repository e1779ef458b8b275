/*
 * Static registry mapping log ids to FileLog instances; an id must be registered with
 * CreateIfNotExists before other calls reach a file. Unknown ids are handled quietly: writes and
 * clears do nothing, the stamp flag reads as true, and Read returns a fixed message instead of
 * file text.
 */
using System.Collections.Generic;

using Tallenex.Logging.Forms;

namespace Tallenex.Logging
{
    public class FileLogs
    {
        private static Dictionary<string, FileLog> _logs;

        static FileLogs()
        {
            _logs = new Dictionary<string, FileLog>();
        }

        public static void CreateIfNotExists(string logId, string path)
        {
            // A second call with the same id keeps the first path, and the new path is ignored.
            if (!_logs.ContainsKey(logId))
            {
                _logs[logId] = new FileLog(path);
            }
        }

        public static bool get_IsStamped(string logId)
        {
            // Returning true for an unknown id matches the default that a new FileLog would have.
            if (_logs.ContainsKey(logId))
            {
                return _logs[logId].IsStamped;
            }
            else
                return true;
        }

        public static void set_IsStamped(string logId, bool value)
        {
            if (_logs.ContainsKey(logId))
            {
                _logs[logId].IsStamped = value;
            }
        }

        public static string Read(string logId)
        {
            if (_logs.ContainsKey(logId))
            {
                return _logs[logId].Read();
            }
            else
                return "Log does not exist.";
        }

        public static void Write(string logId, string text)
        {
            if (_logs.ContainsKey(logId))
            {
                _logs[logId].Write(text);
            }
        }

        public static void WriteLine(string logId, string text)
        {
            if (_logs.ContainsKey(logId))
            {
                _logs[logId].WriteLine(text);
            }
        }

        public static void Show(string logId)
        {
            // For an unregistered id the dialog shows the "Log does not exist." message from Read.
            FormLog formLog = new FormLog("FileLogs LogId: " + logId, Read(logId));
            formLog.ShowDialog();
        }

        public static void Clear(string logId)
        {
            if (_logs.ContainsKey(logId))
            {
                _logs[logId].Clear();
            }
        }
    }
}
