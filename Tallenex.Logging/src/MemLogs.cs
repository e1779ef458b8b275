/*
 * Static registry of in-memory logs by id that, unlike FileLogs, creates a MemLog on demand: the
 * stamp getter and setter, Write and WriteLine each add a missing id, so any string becomes a live
 * log on first use. Read, Show and Clear never create one.
 */
using System.Collections.Generic;

using Tallenex.Logging.Forms;

namespace Tallenex.Logging
{
    public class MemLogs
    {
        private static Dictionary<string, MemLog> _logs;

        static MemLogs()
        {
            _logs = new Dictionary<string, MemLog>();
        }

        public static bool get_IsStamped(string logId)
        {
            if (!_logs.ContainsKey(logId))
            {
                _logs[logId] = new MemLog();
            }

            return _logs[logId].IsStamped;
        }

        public static void set_IsStamped(string logId, bool value)
        {
            if (!_logs.ContainsKey(logId))
            {
                // Creating the entry first lets stamping be turned off before anything is written,
                // and later writes find that setting.
                _logs[logId] = new MemLog();
            }

            _logs[logId].IsStamped = value;
        }

        public static string Read(string logId)
        {
            // Reading an id that was never written returns this message rather than an empty
            // string, and does not register the id.
            if (_logs.ContainsKey(logId))
            {
                return _logs[logId].Read();
            }
            else
                return "Log does not exist.";
        }

        public static void Write(string logId, string text)
        {
            if (!_logs.ContainsKey(logId))
            {
                _logs[logId] = new MemLog();
            }

            _logs[logId].Write(text);
        }

        public static void WriteLine(string logId, string text)
        {
            if (!_logs.ContainsKey(logId))
            {
                _logs[logId] = new MemLog();
            }

            _logs[logId].WriteLine(text);
        }

        public static void Show(string logId)
        {
            FormLog formLog = new FormLog("MemLogs LogId: " + logId, Read(logId));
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
