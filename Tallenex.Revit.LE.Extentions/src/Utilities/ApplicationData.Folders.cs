using System;
using System.IO;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    /// <summary>
    /// What 022 adds: files in a named product and sub-product folder of the user's application
    /// data, a file name alone, a folder's write test and the other ways to treat an existing file.
    /// </summary>
    public partial class ApplicationData
    {
        public static string GetFileName(string FileName)
        {
            return GetFileName(FileName, false);
        }

        /// <summary>The product's sub-product folder, which is created.</summary>
        public static string GetFolderPath(string productFolder, string subProductFolder)
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), productFolder, subProductFolder);
            Directory.CreateDirectory(path);
            return path;
        }

        public static void SerializeXml(Object oSerializationObject, string sFileName, string productFolder, string subProductFolder)
        {
            Serializer.SerializeXml(oSerializationObject, Path.Combine(GetFolderPath(productFolder, subProductFolder), sFileName));
        }

        /// <summary>Null when there is no such file.</summary>
        public static object DeserializeXml(Type oSerializationClass, string sFileName, string productFolder, string subProductFolder)
        {
            return DeserializeXmlFromPath(oSerializationClass, Path.Combine(GetFolderPath(productFolder, subProductFolder), sFileName));
        }

        /// <summary>Whether a file can be written in the folder (tried with a file that is removed again).</summary>
        public static bool CheckWritePermissionsInApplicationDataFolder(string folder)
        {
            try
            {
                string probe = Path.Combine(folder, Guid.NewGuid().ToString("N") + ".tmp");
                File.WriteAllText(probe, string.Empty);
                File.Delete(probe);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Overwrite deletes an existing file; Rename moves it to a free numbered name; AutoGenerateName
        /// gives a free numbered name instead; ThrowException refuses; otherwise the path is kept.
        /// </summary>
        private static string ApplyFileExistsAction(string path, FileExistsAction fileExistsAction)
        {
            if (!File.Exists(path))
                return path;
            switch (fileExistsAction)
            {
                case FileExistsAction.Overwrite:
                case FileExistsAction.overwrite:
                    InputOutputUtilities.DeleteFile(path);
                    return path;
                case FileExistsAction.Rename:
                    File.Move(path, FreeName(path));
                    return path;
                case FileExistsAction.AutoGenerateName:
                    return FreeName(path);
                case FileExistsAction.ThrowException:
                    throw new IOException("The file exists: " + path);
                default:
                    return path;
            }
        }

        /// <summary>The first of name(1).ext, name(2).ext ... that does not exist.</summary>
        private static string FreeName(string path)
        {
            string folder = Path.GetDirectoryName(path), name = Path.GetFileNameWithoutExtension(path), extension = Path.GetExtension(path);
            for (int i = 1; ; i++)
            {
                string candidate = Path.Combine(folder, name + "(" + i + ")" + extension);
                if (!File.Exists(candidate))
                    return candidate;
            }
        }
    }
}
