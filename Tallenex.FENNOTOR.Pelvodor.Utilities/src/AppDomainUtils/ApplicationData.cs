/*
 * Resolves file and folder paths under the user's roaming application data folder (and, in one
 * method, the local one), creates missing directories, and applies a FileExistsAction when the
 * target file already exists; it also wraps Serializer so objects are saved to and loaded from
 * those paths. The product and sub-product folder names are read from AppDomain data through
 * ConfigAppDomain.GetValue, with the Resources strings as fallback, so values stored there (for
 * example by ConfigAppDomain.InitAppDomain) need to be set before paths are resolved.
 * GetFileName(string, FileExistsAction) is the central resolver. The single-name SerializeXml,
 * DeserializeXml and GetFilePath overloads, DeleteFile, RenameFile and CopyFile2IsolatedStorage
 * all go through it. The overloads that take explicit product and sub-product folders use
 * GetFullPath instead, and GetFullPath never creates directories.
 */
using System;
using System.IO;
using System.Security;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Tallenex.FENNOTOR.Pelvodor.Utilities.Properties;
using Tallenex.FENNOTOR.Pelvodor.Utilities.SerializationUtils;
using Tallenex.FENNOTOR.Pelvodor.Utilities.XMLUtils;

namespace Tallenex.FENNOTOR.Pelvodor.Utilities.AppDomainUtils
{
    /// <summary>
    /// Stateless static helpers with no fields: every call recomputes the folder names from
    /// AppDomain data, so a changed value takes effect on the next call.
    /// </summary>
    public class ApplicationData
    {
        /// <summary>
        /// Chooses what the resolvers do when the resolved file already exists. None returns the
        /// existing path untouched. Delete removes the file and returns the same path.
        /// DeleteOrAddIndex tries to delete and, if deletion throws, falls back to the first free
        /// indexed name. AddIndex always moves to the first free indexed name (name1.ext,
        /// name2.ext, ...). GetFileNameInUserLocal acts only on Delete.
        /// </summary>
        public enum FileExistsAction
        {
            None = 0,
            Delete = 1,
            DeleteOrAddIndex = 2,
            AddIndex = 3
        }

        /// <summary>
        /// If file dont exist return a valid filename with parameter file and base directory.
        /// </summary>
        /// <param name="FileName"></param>
        /// <returns></returns>
        public static string GetFileName(string FileName, bool DeleteIfExist)
        {
            // true maps to Delete and false to None, so indexed names cannot be reached through
            // this overload.
            return GetFileName(FileName, DeleteIfExist ? FileExistsAction.Delete : FileExistsAction.None);
        }

        public static string GetFileNameInToolsFolder(string FileName, bool DeleteIfExist)
        {
            return GetFileNameInToolsFolder(FileName, DeleteIfExist ? FileExistsAction.Delete : FileExistsAction.None);
        }

        /// <summary>
        /// Returns the same folder GetFileName places files in, computed the same way, but nothing
        /// is created on disk.
        /// </summary>
        public static string GetApplicationDataAndToolFolder()
        {
            string rootFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string defProductFENNOTOR = Resources.ApplicationData_ProductFENNOTOR;
            string defSubProductFENNOTOR = Resources.ApplicationData_SubProductFENNOTOR;
            // Each name is looked up in AppDomain data under its key, and the resource string is
            // used only when that key is unset.
            string ProductFENNOTOR = ConfigAppDomain.GetValue("ApplicationData_ProductFENNOTOR", defProductFENNOTOR);
            string SubProductFENNOTOR = ConfigAppDomain.GetValue("ApplicationData_SubProductFENNOTOR", defSubProductFENNOTOR);
            // A value stored under the _HACK key, when present, overrides the sub-product name
            // read on the line before; otherwise that value passes through unchanged as the
            // default.
            SubProductFENNOTOR = ConfigAppDomain.GetValue("ApplicationData_SubProductFENNOTOR_HACK", SubProductFENNOTOR);
            string folder = Path.Combine(ProductFENNOTOR, SubProductFENNOTOR);
            return Path.Combine(rootFolder, folder);
        }

        /// <summary>
        /// Appends folderName to the product/sub-product folder and creates it by default; with
        /// createIfNotExist false the returned path may not exist.
        /// </summary>
        public static string GetFolderInApplicationDataAndToolFolder(string folderName, bool createIfNotExist = true)
        {
            string ApplicationDataAndToolFolder = GetApplicationDataAndToolFolder();
            ApplicationDataAndToolFolder = Path.Combine(ApplicationDataAndToolFolder, folderName);
            if(createIfNotExist && InputOutputUtilities.DirectoryExists(ApplicationDataAndToolFolder) == false)
            {
                InputOutputUtilities.CreateDirectory(ApplicationDataAndToolFolder);
            }
            return ApplicationDataAndToolFolder;
        }

        /// <summary>
        /// Unlike the parameterless overload, toolName takes the place of the configured
        /// sub-product, and the folder is created only on request (the default is false).
        /// </summary>
        public static string GetApplicationDataAndToolFolder(string toolName, bool createIfNotExist = false)
        {
            string rootFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string defProductFENNOTOR = Resources.ApplicationData_ProductFENNOTOR;
            string ProductFENNOTOR = ConfigAppDomain.GetValue("ApplicationData_ProductFENNOTOR", defProductFENNOTOR);
            string SubProductFENNOTOR = toolName;
            string folder = Path.Combine(ProductFENNOTOR, SubProductFENNOTOR);
            string fullPath = Path.Combine(rootFolder, folder);
            if (createIfNotExist && InputOutputUtilities.DirectoryExists(fullPath) == false)
            {
                InputOutputUtilities.CreateDirectory(fullPath);
            }
            return fullPath;
        }

        /// <summary>
        /// Plain combination under the roaming root: neither AppDomain data nor Resources are
        /// consulted and nothing is created.
        /// </summary>
        public static string GetApplicationDataAndToolFolder(string t4rName, string toolWithVersionName)
        {
            string rootFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            return Path.Combine(rootFolder, t4rName, toolWithVersionName);
        }

        /// <summary>
        /// Product folder only, one level above where GetFileName places files; it is not created.
        /// </summary>
        public static string GetApplicationData()
        {
            string rootFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string defProductFENNOTOR = Resources.ApplicationData_ProductFENNOTOR;
            string ProductFENNOTOR = ConfigAppDomain.GetValue("ApplicationData_ProductFENNOTOR", defProductFENNOTOR);
            return Path.Combine(rootFolder, ProductFENNOTOR);
        }

        /// <summary>
        /// Central resolver: builds AppData\Product\SubProduct\FileName, creates every missing
        /// directory on the way, then applies fileExistsAction.
        /// </summary>
        public static string GetFileName(string FileName, FileExistsAction fileExistsAction)
        {
            FileName = StringUtils.PrepareFileName(FileName);

            string rootFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string defProductFENNOTOR = Resources.ApplicationData_ProductFENNOTOR;
            string defSubProductFENNOTOR = Resources.ApplicationData_SubProductFENNOTOR;
            string ProductFENNOTOR = ConfigAppDomain.GetValue("ApplicationData_ProductFENNOTOR", defProductFENNOTOR);
            string SubProductFENNOTOR = ConfigAppDomain.GetValue("ApplicationData_SubProductFENNOTOR", defSubProductFENNOTOR);
            SubProductFENNOTOR = ConfigAppDomain.GetValue("ApplicationData_SubProductFENNOTOR_HACK", SubProductFENNOTOR);
            string folder = Path.Combine(ProductFENNOTOR, SubProductFENNOTOR);
            // FileName may carry subfolders: combining first and then splitting back into name and
            // directory moves them into folder. Example: with product Prod, sub-product Sub and a
            // prepared name cfg\a.xml, folder becomes Prod\Sub\cfg and name becomes a.xml.
            string filename = Path.Combine(folder, FileName);
            string name = Path.GetFileName(filename);
            folder = Path.GetDirectoryName(filename);

            string fullFolder = Path.Combine(rootFolder, folder);
            if (!Directory.Exists(fullFolder))
            {
                // The relative folder is split on backslash, the separator Path.Combine produced
                // above on Windows, and each level is created under the root in turn when missing.
                string[] subfolders = folder.Split('\\');
                string myDynFolderPath = rootFolder;
                foreach (string subfolder in subfolders)
                {
                    myDynFolderPath = Path.Combine(myDynFolderPath, subfolder);
                    if (!Directory.Exists(myDynFolderPath))
                    {
                        Directory.CreateDirectory(myDynFolderPath);
                    }
                }
            }

            // fullFolder comes from Path.Combine without a trailing separator, so the literal
            // backslash gives a single separator.
            string FilenameToReturn = fullFolder + "\\" + name;

            if (File.Exists(FilenameToReturn))
            {
                switch (fileExistsAction)
                {
                    case FileExistsAction.Delete:
                        InputOutputUtilities.DeleteFile(FilenameToReturn);
                        return FilenameToReturn;

                    case FileExistsAction.DeleteOrAddIndex:
                        try
                        {
                            // Deletion is tried first so the caller normally gets the plain name;
                            // a file that cannot be deleted throws and sends control to the
                            // indexed search.
                            File.Delete(FilenameToReturn);
                        }
                        catch (Exception)
                        {
                            int index = 1;
                            do
                            {
                                // Indexes go before the extension and start at 1: for a.xml the
                                // candidates are a1.xml, a2.xml, ..., and the first one not on
                                // disk is returned. Only the file part of FileName is used, placed
                                // in fullFolder.
                                string nameWithoutExt = Path.GetFileNameWithoutExtension(FileName) + index.ToString() + Path.GetExtension(FileName);
                                FilenameToReturn = Path.Combine(fullFolder, nameWithoutExt);
                                index++;
                            }
                            while (File.Exists(FilenameToReturn));
                        }
                        // Returns the plain path when deletion succeeded, otherwise the indexed
                        // one.
                        return FilenameToReturn;

                    case FileExistsAction.AddIndex:
                        {
                            // AddIndex never deletes and always returns an indexed name,
                            // restarting at 1 on each call; with a.xml and a1.xml present, the
                            // result is a2.xml.
                            int index = 1;
                            do
                            {
                                string nameWithoutExt = Path.GetFileNameWithoutExtension(FileName) + index.ToString() + Path.GetExtension(FileName);
                                FilenameToReturn = Path.Combine(fullFolder, nameWithoutExt);
                                index++;
                            }
                            while (File.Exists(FilenameToReturn));
                        }
                        return FilenameToReturn;
                }
            }
         
            // Reached when the file does not exist or the action is None; in the None case the
            // path names an existing file.
            return FilenameToReturn;
        }

        /// <summary>
        /// Para poner archivos de forma persistynente en la carpeta del usuario local
        /// </summary>
        /// <param name="Folder">Carpeta nombre del tool</param>
        /// <param name="FileName">Nombre del fichero</param>
        /// <param name="fileExistsAction">Accion para repetidos</param>
        /// <returns></returns>
        public static string GetFileNameInUserLocal(string Folder, string FileName, FileExistsAction fileExistsAction)
        {
            // Uses the local, non-roaming application data folder and takes the folder from the
            // caller rather than from AppDomain data.
            string rootFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string fullFolder = Path.Combine(rootFolder, Folder);
            if (!Directory.Exists(fullFolder))
            {
                // Folder may be nested, for example Tool\Cache; each level is created under the
                // local root in turn.
                string[] subfolders = Folder.Split('\\');
                string myDynFolderPath = rootFolder;
                for (int i = 0; i <= subfolders.Length - 1; i++)
                {
                    myDynFolderPath = myDynFolderPath + "\\" + subfolders[i];
                    if (!Directory.Exists(myDynFolderPath))
                    {
                        Directory.CreateDirectory(myDynFolderPath);
                    }
                }
            }
            string FullFilenameToReturn = Path.Combine(fullFolder, FileName);
            if (File.Exists(FullFilenameToReturn))
            {
                // Only Delete is acted on here; DeleteOrAddIndex and AddIndex fall through and
                // return the existing file's path, as None does.
                if (fileExistsAction == FileExistsAction.Delete)
                {
                    InputOutputUtilities.DeleteFile(FullFilenameToReturn);
                }
            }
            return FullFilenameToReturn;
        }

        /// <summary>
        /// Devuelve el nombre del fichero en una carpeta
        /// </summary>
        /// <param name="FileName">Nombre del fichero</param>
        /// <param name="Folder">Carpeta Raiz</param>
        /// <param name="fileExistsAction">Accion para repetido</param>
        /// <returns></returns>
        public static string GetFileNameInFolder(string FileName, string Folder, FileExistsAction fileExistsAction)
        {
            // Folder is used as given, absolute or relative to the current directory; no AppDomain
            // data is read.
            string fullFolder = Folder;
            // When Folder already exists this block is skipped, so directories named inside
            // FileName are not created here.
            if (!Directory.Exists(fullFolder))
            {
                // Folder is created first. The subfolders are taken from FileName, not from Folder,
                // and are created beneath Folder. The last part of FileName is the file itself and
                // is not created as a directory.
                string[] subfolders = FileName.Split('\\');
                string myDynFolderPath = Folder;
                Directory.CreateDirectory(myDynFolderPath);
                for (int i = 0; i < subfolders.Length - 1; i++)
                {
                    myDynFolderPath = myDynFolderPath + "\\" + subfolders[i];
                    if (!Directory.Exists(myDynFolderPath))
                    {
                        Directory.CreateDirectory(myDynFolderPath);
                    }
                }
            }

            // Folder is created above when it was missing, before the loop starts inside it.
            string FilenameToReturn = fullFolder + "\\" + FileName;

            // Same exists handling as GetFileName; indexed names are built in Folder itself from
            // the file part of FileName.
            if (File.Exists(FilenameToReturn))
            {
                switch (fileExistsAction)
                {
                    case FileExistsAction.Delete:
                        InputOutputUtilities.DeleteFile(FilenameToReturn);
                        return FilenameToReturn;

                    case FileExistsAction.DeleteOrAddIndex:
                        try
                        {
                            File.Delete(FilenameToReturn);
                        }
                        catch (Exception)
                        {
                            int index = 1;
                            do
                            {
                                string nameWithoutExt = Path.GetFileNameWithoutExtension(FileName) + index.ToString() + Path.GetExtension(FileName);
                                FilenameToReturn = Path.Combine(fullFolder, nameWithoutExt);
                                index++;
                            }
                            while (File.Exists(FilenameToReturn));
                        }
                        return FilenameToReturn;

                    case FileExistsAction.AddIndex:
                        {
                            int index = 1;
                            do
                            {
                                string nameWithoutExt = Path.GetFileNameWithoutExtension(FileName) + index.ToString() + Path.GetExtension(FileName);
                                FilenameToReturn = Path.Combine(fullFolder, nameWithoutExt);
                                index++;
                            }
                            while (File.Exists(FilenameToReturn));
                        }
                        return FilenameToReturn;
                }
            }


            return FilenameToReturn;
        }

        /// <summary>
        /// Returns only the product folder name, with the AppDomain value taking precedence over
        /// the resource default.
        /// </summary>
        public static string GetToolNameFolderName()
        {
            string prod = Resources.ApplicationData_ProductFENNOTOR;
            return ConfigAppDomain.GetValue("ApplicationData_ProductFENNOTOR", prod);
        }

        /// <summary>
        /// Each backslash-separated level of FolderName is created below Folder in turn, and
        /// Folder\FolderName is returned.
        /// </summary>
        public static string GetFolderNameInFolder(string FolderName, string Folder, FileExistsAction fileExistsAction)
        {
            string fullFolder = Path.Combine(Folder, FolderName); 
            if (!Directory.Exists(fullFolder))
            {
                string[] subfolders = FolderName.Split('\\');
                string myDynFolderPath = Folder;
                for (int i = 0; i <= subfolders.Length - 1; i++)
                {
                    myDynFolderPath = myDynFolderPath + "\\" + subfolders[i];
                    if (!Directory.Exists(myDynFolderPath))
                    {
                        Directory.CreateDirectory(myDynFolderPath);
                    }
                }
            }
            return fullFolder;
        }

        /// <summary>
        /// Resolves AppData\Product\FileName, one level above GetFileName's folder, because the
        /// sub-product is not used.
        /// </summary>
        public static string GetFileNameInToolsFolder(string FileName, FileExistsAction fileExistsAction)
        {
            string rootFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string prod = Resources.ApplicationData_ProductFENNOTOR;
            string nameTool = ConfigAppDomain.GetValue("ApplicationData_ProductFENNOTOR", prod);
            string folder = Path.Combine(rootFolder, nameTool);

            if (!Directory.Exists(folder))
            {
                // The product name may itself contain backslashes; each of its levels is created
                // under the root.
                string[] subfolders = nameTool.Split('\\');
                string myDynFolderPath = rootFolder;
                for (int i = 0; i <= subfolders.Length - 1; i++)
                {
                    myDynFolderPath = myDynFolderPath + "\\" + subfolders[i];
                    if (!Directory.Exists(myDynFolderPath))
                    {
                        Directory.CreateDirectory(myDynFolderPath);
                    }
                }
            }

            // FileName is appended as given, without PrepareFileName, and any directories it names
            // are not created.
            string FilenameToReturn = folder + "\\" + FileName;

            if (File.Exists(FilenameToReturn))
            {
                // Same handling as GetFileName, with indexed names placed in the product folder.
                switch (fileExistsAction)
                {
                    case FileExistsAction.Delete:
                        InputOutputUtilities.DeleteFile(FilenameToReturn);
                        return FilenameToReturn;

                    case FileExistsAction.DeleteOrAddIndex:
                        try
                        {
                            File.Delete(FilenameToReturn);
                        }
                        catch (Exception)
                        {
                            int index = 1;
                            do
                            {
                                string nameWithoutExt = Path.GetFileNameWithoutExtension(FileName) + index.ToString() + Path.GetExtension(FileName);
                                FilenameToReturn = Path.Combine(folder, nameWithoutExt);
                                index++;
                            }
                            while (File.Exists(FilenameToReturn));
                        }
                        return FilenameToReturn;

                    case FileExistsAction.AddIndex:
                        {
                            int index = 1;
                            do
                            {
                                string nameWithoutExt = Path.GetFileNameWithoutExtension(FileName) + index.ToString() + Path.GetExtension(FileName);
                                FilenameToReturn = Path.Combine(folder, nameWithoutExt);
                                index++;
                            }
                            while (File.Exists(FilenameToReturn));
                        }
                        return FilenameToReturn;
                }
            }


            return FilenameToReturn;
        }

        // Auxiliars

        /// <summary>
        /// Serialize Xml for a class of type T, saved in file name
        /// </summary>
        /// <param name="oSerializationClass"></param>
        /// <param name="sFileName"></param>
        public static void SerializeXml(Object oSerializationObject, string sFileName)
        {
            // Resolving with DeleteIfExist true removes an existing file first and creates missing
            // product folders, so the serializer writes a new file.
            string sFile2Save = GetFileName(sFileName, true);

            Serializer.SerializeXml(oSerializationObject, sFile2Save);
        }


        

        /// <summary>
        /// Serialize Xml for a class of type T, saved in file name
        /// </summary>
        /// <param name="oSerializationClass"></param>
        /// <param name="sFileName"></param>
        public static void SerializeXml(Object oSerializationObject, string sFileName, string productFolder, string subProductFolder)
        {


            string folder;
            // The explicit product and sub-product folders bypass AppDomain data; each level of
            // their combination is created under the roaming root before the path is resolved.
            folder = Path.Combine(productFolder, subProductFolder);
            string rootFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string fullFolder = Path.Combine(rootFolder, folder);
            
            if (!Directory.Exists(fullFolder))
            {
                string[] subfolders = folder.Split('\\');
                string myDynFolderPath = rootFolder;
                for (int i = 0; i <= subfolders.Length - 1; i++)
                {
                    myDynFolderPath = myDynFolderPath + "\\" + subfolders[i];
                    if (!Directory.Exists(myDynFolderPath))
                    {
                        Directory.CreateDirectory(myDynFolderPath);
                    }
                }
            }

            // GetFullPath with Delete removes an existing file but creates no folders, which is
            // why they are created above.
            string sFile2Save = GetFullPath(fullFolder, sFileName, FileExistsAction.Delete);
            Serializer.SerializeXml(oSerializationObject, sFile2Save);
        }

        /// <summary>
        /// Delete configuration file
        /// </summary>
        public static void DeleteFile(string sFileName)
        {
            // Resolving with DeleteIfExist true already deletes an existing file and creates
            // missing product folders; the explicit delete then runs on the same path.
            string sFile2Delete = GetFileName(sFileName, true);
            InputOutputUtilities.DeleteFile(sFile2Delete);
        }

        /// <summary>
        /// Deserialize Xml for a class of type T, read an configuration parameter from filename
        /// </summary>
        /// <param name="oSerializationClass"></param>
        /// <param name="sFileName"></param>
        public static object DeserializeXml(Type oSerializationClass, string sFileName)
        {


            // Resolving with false leaves an existing file in place but still creates missing
            // product folders. A missing file yields null rather than an exception.
            string sFile2Read = GetFileName(sFileName, false);
            if (File.Exists(sFile2Read))
            {
                // As we have no schema, we always have a validation error. We need a schema support to avoid it
                return Serializer.DeserializeXml(oSerializationClass, sFile2Read, false);
            }
            else
                return null;
        }

        public static object DeserializeXml(Type oSerializationClass, string sFileName, string productFolder, string subProductFolder)
        {
            string folder = Path.Combine(productFolder, subProductFolder);
            string fullPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), folder);
            // None keeps the file; this overload creates no directories and returns null when the
            // file is absent.
            string sFile2Read = GetFullPath(fullPath, sFileName, FileExistsAction.None);
            if (File.Exists(sFile2Read))
            {
                // As we have no schema, we always have a validation error. We need a schema support to avoid it
                return Serializer.DeserializeXml(oSerializationClass, sFile2Read, false);
            }
            else
                return null;
        }

        public static string GetFilePath(string sFileName, string productFolder, string subProductFolder)
        {
            string folder = Path.Combine(productFolder, subProductFolder);
            // Gives the same path the matching DeserializeXml overload reads, with no directory
            // creation or deletion.
            string fullFilePath = GetFullPath(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), folder), sFileName, FileExistsAction.None);
            
            return fullFilePath;
        }

        /// <summary>
        /// Joins folder and FileName with a backslash and applies the exists action. Unlike
        /// GetFileName, it neither prepares the name nor creates folders, so callers that write
        /// must create the folder first.
        /// </summary>
        public static string GetFullPath(string folder, string FileName, FileExistsAction fileExistsAction)
        {
            string FilenameToReturn = folder + "\\" + FileName;

            if (File.Exists(FilenameToReturn))
            {
                switch (fileExistsAction)
                {
                    case FileExistsAction.Delete:
                        InputOutputUtilities.DeleteFile(FilenameToReturn);
                        return FilenameToReturn;

                    case FileExistsAction.DeleteOrAddIndex:
                        try
                        {
                            File.Delete(FilenameToReturn);
                        }
                        catch (Exception)
                        {
                            int index = 1;
                            do
                            {
                                string nameWithoutExt = Path.GetFileNameWithoutExtension(FileName) + index.ToString() + Path.GetExtension(FileName);
                                FilenameToReturn = Path.Combine(folder, nameWithoutExt);
                                index++;
                            }
                            while (File.Exists(FilenameToReturn));
                        }
                        return FilenameToReturn;

                    case FileExistsAction.AddIndex:
                        {
                            int index = 1;
                            do
                            {
                                string nameWithoutExt = Path.GetFileNameWithoutExtension(FileName) + index.ToString() + Path.GetExtension(FileName);
                                FilenameToReturn = Path.Combine(folder, nameWithoutExt);
                                index++;
                            }
                            while (File.Exists(FilenameToReturn));
                        }
                        return FilenameToReturn;
                }
            }


            return FilenameToReturn;
        }

        /// <summary>
        /// Probes writability by creating, writing and deleting test_Permissions.txt. The folder is
        /// built from the Resources defaults only, so AppDomain overrides and the _HACK key are
        /// ignored here. When that folder is missing, the probe runs in the roaming root instead.
        /// Any exception, including one from the final delete, returns false.
        /// </summary>
        public static bool CheckWritePermissionsInApplicationDataFolder()
        {
            string rootFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string folder = Path.Combine(Resources.ApplicationData_ProductFENNOTOR, Resources.ApplicationData_SubProductFENNOTOR);
            string fullFolder = Path.Combine(rootFolder, folder);
            string FilenameToReturn = fullFolder + "\\" + "test_Permissions.txt";

            if (Directory.Exists(fullFolder))
            {
                try
                {
                    // FileMode.Create overwrites a test file left behind by an earlier probe.
                    using (FileStream stream = new FileStream(FilenameToReturn, FileMode.Create))
                    {
                        using (TextWriter writer = new StreamWriter(stream))
                        {
                            writer.WriteLine("some text");
                        }
                    }
                    File.Delete(FilenameToReturn);
                }

                catch (UnauthorizedAccessException)
                {
                    return false;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            else
            {

                FilenameToReturn = rootFolder + "\\" + "test_Permissions.txt";
                try
                {
                    using (FileStream stream = new FileStream(FilenameToReturn, FileMode.Create))
                    {
                        using (TextWriter writer = new StreamWriter(stream))
                        {
                            writer.WriteLine("sometext");
                        }
                    }
                    File.Delete(FilenameToReturn);
                }

                catch (UnauthorizedAccessException)
                {
                    return false;
                }
                catch (Exception)
                {
                    return false;
                }

            }
            return true;
        }

        /// <summary>
        /// Probes the given folder; when it does not exist, nothing is written and true is
        /// returned.
        /// </summary>
        public static bool CheckWritePermissionsInApplicationDataFolder(string folder)
        {
            string FilenameToReturn = folder + "\\" + "test_Permissions.txt";
            if (Directory.Exists(folder))
            {
                try
                {
                    using (FileStream stream = new FileStream(FilenameToReturn, FileMode.Create))
                    {
                        using (TextWriter writer = new StreamWriter(stream))
                        {
                            writer.WriteLine("some text");
                        }
                    }
                    File.Delete(FilenameToReturn);
                }

                catch (UnauthorizedAccessException)
                {
                    return false;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            
            return true;
        }

        // Si no pasa la validación ni siquiera intenta deserializar
        public static object DeserializeXml(Type oSerializationClass, string sFileName, bool catchExceptions)
        {
            // Any exception, whether from path resolution or from the serializer, yields null, the
            // same result as a missing file, so callers cannot tell the two apart.
            try
            {


                string sFile2Read = GetFileName(sFileName, false);
                if (File.Exists(sFile2Read))
                {
                    // As we have no schema, we always have a validation error. We need a schema support to avoid it
                    return Serializer.DeserializeXml(oSerializationClass, sFile2Read, false);
                }
                else
                    return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Reads an absolute path directly, with no product folders and no directory creation;
        /// useCanDeserializeToCheck is passed to Serializer unchanged, and null is returned when
        /// the file is absent.
        /// </summary>
        public static object DeserializeXmlFromPath(Type oSerializationClass, string fullPath, bool useCanDeserializeToCheck = false)
        {
            if (File.Exists(fullPath))
            {
                // As we have no schema, we always have a validation error. We need a schema support to avoid it
                return Serializer.DeserializeXml(oSerializationClass, fullPath, false, useCanDeserializeToCheck);
            }
            else
                return null;
        }

        // Obtiene el path completo de un fichero
        public static string GetFilePath(string sFileName)
        {
            // Resolves without deleting, but missing product folders are still created.
            return GetFileName(sFileName, false);
        }

        /// <summary>
        /// Implemented as copy then delete, with the target name cleared first. A failure reaches
        /// the caller.
        /// </summary>
        public static void RenameFile(string pathOld, string pathNew)
        {
            try
            {
                // Both names are resolved under the product folders; passing false keeps the old
                // file in place until it has been copied.
                string sFile2ReadOld = GetFileName(pathOld, false);
                string sFile2ReadNew = GetFileName(pathNew, true);
                // If the copy succeeds but deleting the old file throws, both files remain and the
                // exception is rethrown.
                File.Copy(sFile2ReadOld, sFile2ReadNew);
                File.Delete(sFile2ReadOld);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Guarda un objeto en un archivo path pasando el path completo
        /// </summary>
        /// <param name="oSerializationObject"></param>
        /// <param name="fullPath"></param>
        public static void SerializeXmlWithPath(Object oSerializationObject, string fullPath)
        {
            // The path is passed to Serializer as is, with no folder creation or existing-file
            // handling.
            Serializer.SerializeXml(oSerializationObject, fullPath);
        }

        /// <summary>
        /// obtiene la ruta a la carpeta de datos local del usuario con el producto y el sub producto
        /// </summary>
        /// <param name="productFolder"></param>
        /// <param name="subProductFolder"></param>
        public static string GetFolderPath(string productFolder, string subProductFolder)
        {
            string folder = Path.Combine(productFolder, subProductFolder);
            // Uses the roaming ApplicationData folder, not LocalApplicationData; the path is only
            // computed and nothing is created.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), folder);
        }

        /// <summary>
        /// elimina un archivo por su paht
        /// </summary>
        /// <param name="fullPath"></param>
        public static void DeleteFileByFullPath(string fullPath)
        {
            try
            {
                // Every exception is swallowed, so a failed delete goes unnoticed.
                File.Delete(fullPath);
            }
            catch (Exception)
            {
                
            }
        }

        public static string CopyFile2IsolatedStorage(string sourceFullFileName, string destinationFileName)
        {

            // The destination is resolved under the product folders with DeleteIfExist true, so an
            // earlier copy is removed before File.Copy, which does not overwrite.
            string FilenameToCopy = GetFileName(destinationFileName, true);

            try
            {
                File.Copy(sourceFullFileName, FilenameToCopy);
                return FilenameToCopy;
            }
            catch
            {
            }

            // Reached only when the copy throws; an empty string signals failure, and the
            // exception itself is discarded.
            return string.Empty;
        }
    }
}
