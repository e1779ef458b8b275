/*
 * Static wrapper that routes every read, write, clear and stamp setting to the shared in-memory
 * log under the fixed id "Common", so callers pass no id; MemLogs creates that entry on the first
 * write or stamp access.
 */
using Tallenex.Logging.Forms;

namespace Tallenex.Logging
{
    public class CommonMemLog
    {
        public static bool IsStamped
        {
            get
            {
                const string logId = "Common";

                return MemLogs.get_IsStamped(logId);
            }
            set
            {
                const string logId = "Common";

                MemLogs.set_IsStamped(logId, value);
            }
        }

        /// <summary>
        /// Returns "Log does not exist." until something has been written or the stamp flag
        /// touched, because MemLogs.Read never creates the entry.
        /// </summary>
        public static string Read()
        {
            const string logId = "Common";

            return MemLogs.Read(logId);
        }

        public static void Write(string text)
        {
            const string logId = "Common";

            MemLogs.Write(logId, text);
        }

        public static void WriteLine(string text)
        {
            const string logId = "Common";

            MemLogs.WriteLine(logId, text);
        }

        public static void Clear()
        {
            const string logId = "Common";

            MemLogs.Clear(logId);
        }

        public static void Show()
        {
            const string logId = "Common";

            FormLog formLog = new FormLog("AssemblyLog LogId: " + logId, MemLogs.Read(logId));
            formLog.ShowDialog();
        }
    }
}
