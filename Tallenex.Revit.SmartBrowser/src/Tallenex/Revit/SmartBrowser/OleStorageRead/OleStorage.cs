using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using OpenMcdf;

namespace Tallenex.Revit.SmartBrowser.OleStorageRead
{
    /// <summary>
    /// Reads a family file's structured storage: the build that saved it (stream "BasicFileInfo")
    /// and its preview image (stream "RevitPreview4.0", a header followed by a PNG).
    /// </summary>
    public class OleStorage
    {
        private static readonly byte[] PngSignature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
        private readonly string _fileName;

        /// <summary>The build that saved the file; empty when the file names none.</summary>
        public string RevitBuild { get; private set; } = "";

        public OleStorage(string fileName)
        {
            _fileName = fileName;
        }

        /// <summary>Reads the build and returns the preview image (null when the file has none).</summary>
        public Image OpenStructuredStorageFile()
        {
            using (RootStorage root = RootStorage.OpenRead(_fileName))
            {
                byte[] info = ReadStream(root, "BasicFileInfo");
                if (info != null)
                    RevitBuild = ReadBuild(info);
                byte[] preview = ReadStream(root, "RevitPreview4.0");
                int start = preview == null ? -1 : IndexOf(preview, PngSignature);
                if (start < 0)
                    return null;
                using (MemoryStream png = new MemoryStream(preview, start, preview.Length - start))
                using (Image image = Image.FromStream(png))
                    return new Bitmap(image);
            }
        }

        private static byte[] ReadStream(RootStorage root, string name)
        {
            if (!root.TryOpenStream(name, out CfbStream stream))
                return null;
            using (stream)
            using (MemoryStream copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                return copy.ToArray();
            }
        }

        /// <summary>The "Build: ..." entry of the file information, written as UTF-16 text.</summary>
        private static string ReadBuild(byte[] info)
        {
            Match match = Regex.Match(Encoding.Unicode.GetString(info), @"Build:\s*([^\r\n\0]+)");
            return match.Success ? match.Groups[1].Value.Trim() : "";
        }

        private static int IndexOf(byte[] data, byte[] pattern)
        {
            for (int i = 0; i + pattern.Length <= data.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j]) j++;
                if (j == pattern.Length) return i;
            }
            return -1;
        }
    }
}
