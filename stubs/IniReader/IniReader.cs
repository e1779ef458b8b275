// Stand-in for the third-party INI file class the installer names (Org.Mentalis.Files.IniReader),
// which can't be had here. Own code, written from the callers only: it reads and writes single
// values in place, as the Windows profile functions do, keeping the rest of the file and its
// encoding as they are. Section and key names are matched without regard to case.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Org.Mentalis.Files
{
    public class IniReader
    {
        private readonly string _file;
        private string _newLine = "\r\n";

        public IniReader(string file)
        {
            _file = file;
        }

        /// <summary>The value of key in section, trimmed; defVal when the file, section or key is missing.</summary>
        public string ReadString(string section, string key, string defVal)
        {
            Encoding encoding;
            List<string> lines = ReadLines(out encoding);
            int keyLine, sectionEnd;
            Find(lines, section, key, out keyLine, out sectionEnd);
            return keyLine < 0 ? defVal : lines[keyLine].Substring(lines[keyLine].IndexOf('=') + 1).Trim();
        }

        /// <summary>Sets key in section, adding the key, the section or the file when missing.</summary>
        public void Write(string section, string key, string value)
        {
            Encoding encoding;
            List<string> lines = ReadLines(out encoding);
            int keyLine, sectionEnd;
            Find(lines, section, key, out keyLine, out sectionEnd);
            if (keyLine >= 0)
                lines[keyLine] = key + "=" + value;
            else if (sectionEnd >= 0)
                lines.Insert(sectionEnd, key + "=" + value);
            else
                lines.AddRange(new[] { "[" + section + "]", key + "=" + value });
            File.WriteAllText(_file, string.Join(_newLine, lines) + _newLine, encoding);
        }

        private List<string> ReadLines(out Encoding encoding)
        {
            encoding = new UTF8Encoding(false);
            List<string> lines = new List<string>();
            if (!File.Exists(_file))
                return lines;
            using (StreamReader reader = new StreamReader(_file, encoding, true))
            {
                string text = reader.ReadToEnd();
                encoding = reader.CurrentEncoding;
                // The file keeps its own line ends; a new file gets Windows ones.
                if (text.Contains("\n") && !text.Contains("\r\n"))
                    _newLine = "\n";
                lines.AddRange(text.Split(new[] { _newLine }, StringSplitOptions.None));
                if (lines[lines.Count - 1].Length == 0)
                    lines.RemoveAt(lines.Count - 1);
            }
            return lines;
        }

        /// <summary>
        /// keyLine: the line holding the key, or -1. sectionEnd: where a new key of the section
        /// goes (after its last non-blank line), or -1 when the section is missing.
        /// </summary>
        private static void Find(List<string> lines, string section, string key, out int keyLine, out int sectionEnd)
        {
            keyLine = -1;
            sectionEnd = -1;
            bool inSection = false;
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                if (line.StartsWith("["))
                {
                    inSection = string.Equals(line.TrimEnd(']').Substring(1).Trim(), section, StringComparison.OrdinalIgnoreCase);
                    if (inSection)
                        sectionEnd = i + 1;
                }
                else if (inSection && line.Length > 0)
                {
                    sectionEnd = i + 1;
                    int equals = line.IndexOf('=');
                    if (keyLine < 0 && equals > 0 && string.Equals(line.Substring(0, equals).Trim(), key, StringComparison.OrdinalIgnoreCase))
                        keyLine = i;
                }
            }
        }
    }
}
