/*
 * Append-only text log kept in one file: every write opens the file in append mode as UTF-16,
 * writes and closes it, so no handle stays open between calls and the first write creates the
 * file.
 */
using System;
using System.IO;
using System.Text;

using Tallenex.Logging.Forms;

namespace Tallenex.Logging
{
    public class FileLog : ILog
    {
        private string _path;
        private bool _isStamped;

        public FileLog(string path)
        {
            _path = path;
            // Stamping is on by default, and only WriteLine honours it.
            _isStamped = true;
        }

        public bool IsStamped
        {
            get { return _isStamped; }
            set { _isStamped = value; }
        }

        public string Read()
        {
            using (StreamReader streamReader = new StreamReader(_path))
            {
                return streamReader.ReadToEnd();
            }
        }

        public void Write(string text)
        {
            StreamWriter streamWriter = new StreamWriter(_path, true, Encoding.Unicode);
            streamWriter.Write(text);
            streamWriter.Close();
        }

        public void WriteLine(string text)
        {
            StreamWriter streamWriter = new StreamWriter(_path, true, Encoding.Unicode);
            // A local-time stamp in yyyy-MM-dd HH:mm:ss form and a tab precede the text; Write
            // never adds one.
            if (_isStamped)
            {
                streamWriter.Write(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                streamWriter.Write("\t");
            }
            streamWriter.WriteLine(text);
            streamWriter.Close();
        }

        public void Clear()
        {
            // Opening with append set to false truncates the file to zero length, and closing at
            // once leaves it empty.
            StreamWriter streamWriter = new StreamWriter(_path, false, Encoding.Unicode);
            streamWriter.Close();
        }

        public void Show()
        {
            FormLog formLog = new FormLog("FileLog", Read());
            formLog.ShowDialog();
        }
    }
}
