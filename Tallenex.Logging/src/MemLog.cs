/*
 * Log held in a StringBuilder in process memory and lost when the process ends; WriteLine builds
 * each line through Write, so stamp, text and newline all land in the same buffer.
 */
using System;
using System.Text;

using Tallenex.Logging.Forms;

namespace Tallenex.Logging
{
    public class MemLog : ILog
    {
        private StringBuilder _log;
        private bool _isStamped;

        public MemLog()
        {
            _log = new StringBuilder();
            _isStamped = true;
        }

        public bool IsStamped
        {
            get { return _isStamped; }
            set { _isStamped = value; }
        }

        public string Read()
        {
            return _log.ToString();
        }

        public void Write(string text)
        {
            _log.Append(text);
        }

        public void WriteLine(string text)
        {
            if (_isStamped)
            {
                // The stamp uses local time in yyyy-MM-dd HH:mm:ss form, followed by a tab.
                this.Write(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                this.Write("\t");
            }
            this.Write(text);
            this.Write(Environment.NewLine);
        }

        public void Clear()
        {
            // Replaces the buffer rather than emptying it, and the stamp setting is kept.
            _log = new StringBuilder();
        }

        public void Show()
        {
            FormLog formLog = new FormLog("MemLog", Read());
            formLog.ShowDialog();
        }
    }
}
