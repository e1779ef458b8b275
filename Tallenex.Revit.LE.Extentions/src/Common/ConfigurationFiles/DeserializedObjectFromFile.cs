/*
 * Pairs an object with the file it came from, and keeps a FileInfo for that file only if the file
 * exists when the object is built.
 */
using System.IO;

namespace Tallenex.Revit.LE.Extentions.Common.ConfigurationFiles
{
    public class DeserializedObjectFromFile<T>
    {
        string path;
        T item;
        FileInfo fileInformation;

        public T Item { get { return item; } set { item = value; } }
        public FileInfo FileInformation { get { return fileInformation; } set { fileInformation = value; } }
        public DeserializedObjectFromFile(T item, string fullPath)
        {
            this.item = item;
            path = fullPath;
            // If the file is missing or building the FileInfo throws, FileInformation stays null,
            // so callers must check it before use.
            if (File.Exists(fullPath))
            {
                try
                {
                    fileInformation = new FileInfo(fullPath);
                }
                catch
                {
                }
            }
        }
    }
}
