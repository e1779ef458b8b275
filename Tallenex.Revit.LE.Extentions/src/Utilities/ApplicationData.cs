using System;
using System.IO;
using Tallenex.Revit.LE.Extentions.Common;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    /// <summary>
    /// The part's settings files in the user's application data folder, under the product and
    /// sub-product folders that ConfigAppDomain.InitAppDomain sets, and reading and writing them as
    /// XML. (023's ApplicationData has the same members but reads its own product keys.)
    /// </summary>
    public partial class ApplicationData
    {
        /// <summary>
        /// The file's path in the product's sub-product folder, which is created; an existing file
        /// is deleted first when asked.
        /// </summary>
        public static string GetFileName(string FileName, bool DeleteIfExist)
        {
            string product = ConfigAppDomain.GetValue("ApplicationData_Product", Properties.Resources.ApplicationData_Product);
            string subProduct = ConfigAppDomain.GetValue("ApplicationData_SubProduct", Properties.Resources.ApplicationData_SubProduct);
            return GetFileName(Path.Combine(product, subProduct), Serializer.PrepareFileName(FileName), DeleteIfExist);
        }

        /// <summary>
        /// The same in the product's folder, which all its tools share.
        /// </summary>
        public static string GetFileNameInToolsFolder(string FileName, bool DeleteIfExist)
        {
            return GetFileName(ConfigAppDomain.GetValue("ApplicationData_Product", Properties.Resources.ApplicationData_Product), FileName, DeleteIfExist);
        }

        public static string GetFilePath(string sFileName)
        {
            return GetFileName(sFileName, false);
        }

        public static void SerializeXmlWithPath(Object oSerializationObject, string fullPath)
        {
            Serializer.SerializeXml(oSerializationObject, fullPath);
        }

        /// <summary>
        /// Null when there is no such file.
        /// </summary>
        public static object DeserializeXmlFromPath(Type oSerializationClass, string fullPath)
        {
            return File.Exists(fullPath) ? Serializer.DeserializeXml(oSerializationClass, fullPath) : null;
        }

        /// <summary>
        /// Writes the object as XML to the file of the name, replacing an older one.
        /// </summary>
        public static void SerializeXml(Object oSerializationObject, string sFileName)
        {
            Serializer.SerializeXml(oSerializationObject, GetFileName(sFileName, true));
        }

        /// <summary>
        /// The object read from the file of the name; null when there is no such file.
        /// </summary>
        public static object DeserializeXml(Type oSerializationClass, string sFileName)
        {
            return DeserializeXmlFromPath(oSerializationClass, GetFileName(sFileName, false));
        }

        /// <summary>
        /// The same, with any error read as null.
        /// </summary>
        public static object DeserializeXml(Type oSerializationClass, string sFileName, bool catchExceptions)
        {
            try
            {
                return DeserializeXml(oSerializationClass, sFileName);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// What to do with a file already there.
        /// </summary>
        public enum FileExistsAction
        {
            None,
            Delete,
            // 022's (see ApplicationData.Folders.cs):
            NoActionIfFileExists,
            Overwrite,
            overwrite,
            Rename,
            AutoGenerateName,
            ThrowException
        }

        /// <summary>
        /// The path of the file of the name (which may hold sub-folders) in the tool's folder;
        /// with Delete an older file is removed.
        /// </summary>
        public static string GetFileName(string FileName, FileExistsAction fileExistsAction)
        {
            if (fileExistsAction > FileExistsAction.Delete)
                return ApplyFileExistsAction(GetFileName(FileName, false), fileExistsAction);
            return GetFileName(FileName, fileExistsAction == FileExistsAction.Delete);
        }

        /// <summary>
        /// The tool's folder in the user's application data.
        /// </summary>
        public static string GetApplicationDataAndToolFolder()
        {
            return Path.GetDirectoryName(GetFileName("x", false));
        }

        /// <summary>
        /// Renames the file of the tool's folder (a relative name) or of the path; nothing happens
        /// when there is no such file.
        /// </summary>
        public static void RenameFile(string oldFileName, string newFileName)
        {
            string from = Path.IsPathRooted(oldFileName) ? oldFileName : GetFileName(oldFileName, false);
            string to = Path.IsPathRooted(newFileName) ? newFileName : GetFileName(newFileName, false);
            if (File.Exists(from) && !File.Exists(to))
                File.Move(from, to);
        }

        private static string GetFileName(string folder, string fileName, bool deleteIfExist)
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), folder, fileName);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            if (deleteIfExist && File.Exists(path))
                InputOutputUtilities.DeleteFile(path);
            return path;
        }

        public static void DeleteFile(string sFileName)
        {
            InputOutputUtilities.DeleteFile(GetFileName(sFileName, false));
        }
    }
}
