/*
 * Resolves file and folder paths under the user's roaming application data folder. The paths are
 * built from a product folder name and a sub-product folder name, each read from ConfigAppDomain
 * with a resource string as the default. Many resolvers create missing folders along the way. When
 * the target file already exists, they apply a FileExistsAction: keep it, delete it, or pick a
 * free indexed name beside it. The XML helpers call these resolvers before
 * SerializationUtils.Serializer, so reading through them can create folders and writing through
 * them removes an existing file first. The names are read from the current AppDomain on every
 * call, so configured names apply only once ConfigAppDomain.InitAppDomain has run; before that the
 * resource defaults are used.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;

namespace RaldaLia.Pelvodor.Utilities.AppDomainUtils
{
    public class ApplicationData
    {
        /// <summary>
        /// Behavior when the resolved file already exists. None returns the existing path
        /// untouched. Delete removes the file through InputOutputUtilities.DeleteFile.
        /// DeleteOrAddIndex tries File.Delete and falls back to an indexed name only if that
        /// throws. AddIndex leaves the file and returns the first free indexed name.
        /// GetFileNameInUserLocal honors only Delete.
        /// </summary>
        public enum FileExistsAction
        {
            None,
            Delete,
            DeleteOrAddIndex,
            AddIndex
        }

        /// <summary>
        /// Maps true to Delete and false to None; with false an existing file stays in place and
        /// its path is returned.
        /// </summary>
        public static string GetFileName(string FileName, bool DeleteIfExist)
        {
            return GetFileName(FileName, (DeleteIfExist ? FileExistsAction.Delete : FileExistsAction.None));
        }

        /// <summary>
        /// Same true-to-Delete, false-to-None mapping, but the target is the product folder without
        /// a sub-product level.
        /// </summary>
        public static string GetFileNameInToolsFolder(string FileName, bool DeleteIfExist)
        {
            return GetFileNameInToolsFolder(FileName, (DeleteIfExist ? FileExistsAction.Delete : FileExistsAction.None));
        }

        /// <summary>
        /// Returns AppData\product\sub-product without touching the disk. Each name is looked up in
        /// the AppDomain first and falls back to the resource string, e.g. product P and
        /// sub-product S give &lt;AppData&gt;\P\S.
        /// </summary>
        public static string GetApplicationDataAndToolFolder()
        {
            string AppData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

            string defProduct = Properties.Resources.ApplicationData_ProductBELVEVEX;
            string defSubProduct = Properties.Resources.ApplicationData_SubProductBELVEVEX;

            string ApplicationData_ProductBELVEVEX =
                ConfigAppDomain.GetValue("ApplicationData_ProductBELVEVEX", defProduct);
            string ApplicationData_SubProductBELVEVEX =
                ConfigAppDomain.GetValue("ApplicationData_SubProductBELVEVEX", defSubProduct);
            // The override key is read with the previous result as its default. When it is unset,
            // the normal sub-product key (or, failing that, the resource) still wins; when it is
            // set, it replaces both.
            ApplicationData_SubProductBELVEVEX =
                     ConfigAppDomain.GetValue("ApplicationData_SubProductBELVEVEX_HACK", ApplicationData_SubProductBELVEVEX);

            string productFolder = Path.Combine(ApplicationData_ProductBELVEVEX, ApplicationData_SubProductBELVEVEX);

            string folderApplicationDataAndTools = Path.Combine(AppData, productFolder);
            return folderApplicationDataAndTools;
        }

        /// <summary>
        /// Appends folderName to the product\sub-product folder and creates it by default; with
        /// createIfNotExist false the returned folder may not exist.
        /// </summary>
        public static string GetFolderInApplicationDataAndToolFolder(string folderName, bool createIfNotExist = true)
        {
            string folderApplicationDataAndTools =  GetApplicationDataAndToolFolder();
            folderApplicationDataAndTools = Path.Combine(folderApplicationDataAndTools, folderName);
            if(createIfNotExist && !InputOutputUtilities.DirectoryExists(folderApplicationDataAndTools))
            {
                InputOutputUtilities.CreateDirectory(folderApplicationDataAndTools);
            }
            return folderApplicationDataAndTools;
        }

        /// <summary>
        /// Uses toolName in place of the configured sub-product, so only the product name comes
        /// from configuration. Unlike the folder helper above, creation is off by default.
        /// </summary>
        public static string GetApplicationDataAndToolFolder(string toolName, bool createIfNotExist = false)
        {
            string AppData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

            string defProduct = Properties.Resources.ApplicationData_ProductBELVEVEX;

            string ApplicationData_ProductBELVEVEX =
                ConfigAppDomain.GetValue("ApplicationData_ProductBELVEVEX", defProduct);

            string ApplicationData_SubProductBELVEVEX = toolName;
            string productFolder = Path.Combine(ApplicationData_ProductBELVEVEX, ApplicationData_SubProductBELVEVEX);

            string folderApplicationDataAndTools = Path.Combine(AppData, productFolder);
            if(createIfNotExist && !InputOutputUtilities.DirectoryExists(folderApplicationDataAndTools))
            {
                InputOutputUtilities.CreateDirectory(folderApplicationDataAndTools);
            }
            return folderApplicationDataAndTools;
        }
        /// <summary>
        /// Plain combination of AppData with both given names, with no configuration lookup and no
        /// directory creation.
        /// </summary>
        public static string GetApplicationDataAndToolFolder(string t4rName, string toolWithVersionName)
        {
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), t4rName, toolWithVersionName );
            return path;
        }

        /// <summary>
        /// Returns the product-level folder only, one level above the sub-product folders the other
        /// resolvers use; nothing is created.
        /// </summary>
        public static string GetApplicationData()
        {
            string AppData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

            string defProduct = Properties.Resources.ApplicationData_ProductBELVEVEX;

            string ApplicationData_ProductBELVEVEX =
                ConfigAppDomain.GetValue("ApplicationData_ProductBELVEVEX", defProduct);

            // Path.Combine with a single argument returns it unchanged, so productFolder equals
            // the product name.
            string productFolder = Path.Combine(ApplicationData_ProductBELVEVEX);

            string folderApplicationDataAndTools = Path.Combine(AppData, productFolder);
            return folderApplicationDataAndTools;
        }

        /// <summary>
        /// Main resolver for a relative FileName under AppData\product\sub-product. Subfolders in
        /// FileName are split off, each missing level is created, then the FileExistsAction is
        /// applied. No file is created; when nothing exists at the path, the plain path is
        /// returned.
        /// </summary>
        public static string GetFileName(string FileName, FileExistsAction fileExistsAction)
        {
            FileName = StringUtils.PrepareFileName(FileName);

            string AppData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

            string defProduct = Properties.Resources.ApplicationData_ProductBELVEVEX;
            string defSubProduct = Properties.Resources.ApplicationData_SubProductBELVEVEX;

            string ApplicationData_ProductBELVEVEX =
                ConfigAppDomain.GetValue("ApplicationData_ProductBELVEVEX", defProduct);
            string ApplicationData_SubProductBELVEVEX =
                ConfigAppDomain.GetValue("ApplicationData_SubProductBELVEVEX", defSubProduct);
            ApplicationData_SubProductBELVEVEX =
                     ConfigAppDomain.GetValue("ApplicationData_SubProductBELVEVEX_HACK", ApplicationData_SubProductBELVEVEX);

            string productFolder = Path.Combine(ApplicationData_ProductBELVEVEX, ApplicationData_SubProductBELVEVEX);

            // Combining and then splitting again lets FileName carry subfolders. Example: product
            // P, sub-product S and FileName cache\a.xml give the file name a.xml and the folder
            // P\S\cache.
            string deviationFolder = Path.Combine(productFolder, FileName);

            string deviationFileName = Path.GetFileName(deviationFolder);
            string deviationFolderName = Path.GetDirectoryName(deviationFolder);



            // Absolute folder the file will live in, e.g. <AppData>\P\S\cache.
            string possibleDeviationFolder = Path.Combine(AppData, deviationFolderName);

            if (!Directory.Exists(possibleDeviationFolder))
            {

                // Only backslash separates levels here. Each growing prefix is combined under
                // AppData and created when missing: P, then P\S, then P\S\cache.
                string[] folderNames = deviationFolderName.Split('\\');

                string folder1 = AppData;

                for (int i = 0; i < folderNames.Length; i++)
                {
                    folder1 = Path.Combine(folder1, folderNames[i]);

                    if (!Directory.Exists(folder1))
                        Directory.CreateDirectory(folder1);
                }


            }

            // Joined with a literal backslash rather than Path.Combine, giving a Windows-style
            // path.
            string foundDeviationFile = possibleDeviationFolder + "\\" + deviationFileName;

            // Without an existing file the action is not consulted and the path is returned as is.
            if (File.Exists(foundDeviationFile))
            {
                switch (fileExistsAction)
                {
                    case FileExistsAction.Delete:
                        InputOutputUtilities.DeleteFile(foundDeviationFile);
                        break;
                    // Any exception from File.Delete, for example on a file held open elsewhere,
                    // switches to an indexed name instead of reaching the caller.
                    case FileExistsAction.DeleteOrAddIndex:
                        try
                        {
                            File.Delete(foundDeviationFile);
                        }
                        catch (Exception)
                        {
                            //add index to file name
                            int index = 1;
                            do
                            {
                                // The index starts at 1 and grows until a name is free. With a.xml
                                // and a1.xml present, a1.xml is checked first and a2.xml is
                                // returned. Only the bare file name is used, so the indexed file
                                // sits in the same folder.
                                string newFileName = Path.GetFileNameWithoutExtension(FileName) + index.ToString() + Path.GetExtension(FileName);

                                foundDeviationFile = Path.Combine(possibleDeviationFolder, newFileName);
                                index++;
                            } while (File.Exists(foundDeviationFile));
                        }
                        break;
                    // Unlike DeleteOrAddIndex, the existing file is never removed here; the first
                    // free indexed name is returned.
                    case FileExistsAction.AddIndex:
                        {
                            //add index to file name
                            int index = 1;
                            do
                            {
                                string newFileName = Path.GetFileNameWithoutExtension(FileName) + index.ToString() + Path.GetExtension(FileName);

                                foundDeviationFile = Path.Combine(possibleDeviationFolder, newFileName);
                                index++;
                            } while (File.Exists(foundDeviationFile));
                        }
                        break;
                    default:
                        break;
                }
            }

            return foundDeviationFile;
        }

        /// <summary>
        /// Variant under the local, non-roaming application data folder, with a caller-given Folder
        /// and no configuration lookup. Folder levels are created as in GetFileName. Only Delete
        /// has an effect; any other action returns the existing path untouched.
        /// </summary>
        public static string GetFileNameInUserLocal(string Folder, string FileName, FileExistsAction fileExistsAction)
        {
            string AppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

            string possibleDeviationFolder = Path.Combine(AppData, Folder);

            if (!Directory.Exists(possibleDeviationFolder))
            {

                string[] folderNames = Folder.Split('\\');

                string folder1 = AppData;

                for (int i = 0; i < folderNames.Length; i++)
                {
                    // Levels are joined with a literal backslash, e.g. <LocalAppData>\A, then
                    // <LocalAppData>\A\B for Folder A\B.
                    folder1 = folder1 + "\\" + folderNames[i];

                    if (!Directory.Exists(folder1))
                        Directory.CreateDirectory(folder1);
                }


            }

            string foundDeviationFile = Path.Combine(possibleDeviationFolder, FileName);

            if (File.Exists(foundDeviationFile))
                if (fileExistsAction == FileExistsAction.Delete)
                    InputOutputUtilities.DeleteFile(foundDeviationFile);

            return foundDeviationFile;
        }


        /// <summary>
        /// Resolves FileName inside an explicitly given Folder, then applies the same
        /// FileExistsAction handling as GetFileName.
        /// </summary>
        public static string GetFileNameInFolder(string FileName, string Folder, FileExistsAction fileExistsAction)
        {
            string possibleDeviationFolder = Folder;

            if (!Directory.Exists(possibleDeviationFolder))
            {
                // When Folder is missing, it is created and the loop walks the folder parts of
                // FileName under it. Its last part is the file name and is left out.
                Directory.CreateDirectory(Folder);
                string[] folderNames = FileName.Split('\\');

                string folder1 = Folder;

                for (int i = 0; i < folderNames.Length - 1; i++)
                {
                    folder1 = folder1 + "\\" + folderNames[i];

                    if (!Directory.Exists(folder1))
                        Directory.CreateDirectory(folder1);
                }
            }

            // FileName is appended whole, subfolders included. Those subfolders are created above
            // only in the branch where Folder did not yet exist.
            string foundDeviationFile = possibleDeviationFolder + "\\" + FileName;

            if (File.Exists(foundDeviationFile))
            {
                switch (fileExistsAction)
                {
                    case FileExistsAction.Delete:
                        InputOutputUtilities.DeleteFile(foundDeviationFile);
                        break;
                    case FileExistsAction.DeleteOrAddIndex:
                        try
                        {
                            File.Delete(foundDeviationFile);
                        }
                        catch (Exception)
                        {
                            //add index to file name
                            int index = 1;
                            do
                            {
                                // The indexed name is built from the bare file name and combined
                                // directly with Folder, so subfolders named in FileName are not
                                // part of it.
                                string newFileName = Path.GetFileNameWithoutExtension(FileName) + index.ToString() + Path.GetExtension(FileName);

                                foundDeviationFile = Path.Combine(possibleDeviationFolder, newFileName);
                                index++;
                            } while (File.Exists(foundDeviationFile));
                        }
                        break;
                    case FileExistsAction.AddIndex:
                        {
                            //add index to file name
                            int index = 1;
                            do
                            {
                                string newFileName = Path.GetFileNameWithoutExtension(FileName) + index.ToString() + Path.GetExtension(FileName);

                                foundDeviationFile = Path.Combine(possibleDeviationFolder, newFileName);
                                index++;
                            } while (File.Exists(foundDeviationFile));
                        }
                        break;
                    default:
                        break;
                }

            }
            return foundDeviationFile;
        }


        /// <summary>
        /// Returns only the configured product folder name, falling back to the resource string; no
        /// path is built.
        /// </summary>
        public static string GetToolNameFolderName()
        {
            string defProduct = Properties.Resources.ApplicationData_ProductBELVEVEX;

            return ConfigAppDomain.GetValue("ApplicationData_ProductBELVEVEX", defProduct);
        }

        /// <summary>
        /// Combines Folder and FolderName, creates each missing level of FolderName beneath Folder,
        /// and returns the combined path.
        /// </summary>
        public static string GetFolderNameInFolder(string FolderName, string Folder, FileExistsAction fileExistsAction)
        {
            string possibleDeviationFolder = Path.Combine(Folder, FolderName);

            if (!Directory.Exists(possibleDeviationFolder))
            {
                string[] folderNames = FolderName.Split('\\');

                string folder1 = Folder;

                for (int i = 0; i < folderNames.Length; i++)
                {
                    // Levels are joined with a literal backslash; Directory.Exists skips levels
                    // that are already present.
                    folder1 = folder1 + "\\" + folderNames[i];

                    if (!Directory.Exists(folder1))
                        Directory.CreateDirectory(folder1);
                }
            }


            return possibleDeviationFolder;
        }

        /// <summary>
        /// Resolves FileName directly under AppData\product, skipping the sub-product level. Only
        /// the product folder chain is created; FileName is appended as given, so any subfolders
        /// inside it are not created here.
        /// </summary>
        public static string GetFileNameInToolsFolder(string FileName, FileExistsAction fileExistsAction)
        {
            string AppData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

            string defProduct = Properties.Resources.ApplicationData_ProductBELVEVEX;

            string ApplicationData_ProductBELVEVEX =
                ConfigAppDomain.GetValue("ApplicationData_ProductBELVEVEX", defProduct);


            string productFolder = Path.Combine(AppData, ApplicationData_ProductBELVEVEX);

            if (!Directory.Exists(productFolder))
            {
                // The product name itself may contain backslash-separated levels; each one is
                // created under AppData in turn.
                string[] folderNames = ApplicationData_ProductBELVEVEX.Split('\\');

                string folder1 = AppData;


                for (int i = 0; i < folderNames.Length; i++)
                {
                    folder1 = folder1 + "\\" + folderNames[i];

                    if (!Directory.Exists(folder1))
                        Directory.CreateDirectory(folder1);
                }
            }

            string foundDeviationFile = productFolder + "\\" + FileName;

            if (File.Exists(foundDeviationFile))
            {
                switch (fileExistsAction)
                {
                    case FileExistsAction.Delete:
                        InputOutputUtilities.DeleteFile(foundDeviationFile);
                        break;
                    case FileExistsAction.DeleteOrAddIndex:
                        try
                        {
                            File.Delete(foundDeviationFile);
                        }
                        catch (Exception)
                        {
                            //add index to file name
                            int index = 1;
                            do
                            {
                                string newFileName = Path.GetFileNameWithoutExtension(FileName) + index.ToString() + Path.GetExtension(FileName);

                                foundDeviationFile = Path.Combine(productFolder, newFileName);
                                index++;
                            } while (File.Exists(foundDeviationFile));
                        }
                        break;
                    case FileExistsAction.AddIndex:
                        {
                            //add index to file name
                            int index = 1;
                            do
                            {
                                string newFileName = Path.GetFileNameWithoutExtension(FileName) + index.ToString() + Path.GetExtension(FileName);

                                foundDeviationFile = Path.Combine(productFolder, newFileName);
                                index++;
                            } while (File.Exists(foundDeviationFile));
                        }
                        break;
                    default:
                        break;
                }

            }

            return foundDeviationFile;
        }

        /// <summary>
        /// Writes to the GetFileName path with Delete, so folders are created and any existing file
        /// is removed before the serializer runs.
        /// </summary>
        public static void SerializeXml(Object oSerializationObject, string sFileName)
        {
            string file = GetFileName(sFileName, true);
            SerializationUtils.Serializer.SerializeXml(oSerializationObject, file);
        }

        /// <summary>
        /// Same write, but the product and sub-product names come from the arguments instead of
        /// configuration. The folder chain is created first, then GetFullPath with Delete clears an
        /// existing file.
        /// </summary>
        public static void SerializeXml(Object oSerializationObject, string sFileName, string productFolder, string subProductFolder)
        {
            string deviationFolder = Path.Combine(productFolder, subProductFolder);
            string AppData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

            string possibleDeviationFolder = Path.Combine(AppData, deviationFolder);
            if (!Directory.Exists(possibleDeviationFolder))
            {
                string[] folderNames = deviationFolder.Split('\\');
                string folder1 = AppData; ;
                for (int i = 0; i < folderNames.Length; i++)
                {
                    folder1 = folder1 + "\\" + folderNames[i];

                    if (!Directory.Exists(folder1))
                        Directory.CreateDirectory(folder1);
                }
            }
            string file = GetFullPath(possibleDeviationFolder, sFileName, FileExistsAction.Delete);
            SerializationUtils.Serializer.SerializeXml(oSerializationObject, file);
        }

        /// <summary>
        /// Resolving with Delete creates any missing folders and removes an existing file before
        /// InputOutputUtilities.DeleteFile receives the path.
        /// </summary>
        public static void DeleteFile(string sFileName)
        {
            InputOutputUtilities.DeleteFile(GetFileName(sFileName, true));
        }

        /// <summary>
        /// Returns null when no file exists at the resolved path, but resolving still creates
        /// missing folders. Exceptions from the serializer are not caught here.
        /// </summary>
        public static object DeserializeXml(Type oSerializationClass, string sFileName)
        {
            string fileName = GetFileName(sFileName, false);

            if (File.Exists(fileName))
            {
                return SerializationUtils.Serializer.DeserializeXml(oSerializationClass, fileName, false, false);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Reads from AppData\productFolder\subProductFolder as given by the caller. GetFullPath
        /// with None only builds the path, and no folders are created.
        /// </summary>
        public static object DeserializeXml(Type oSerializationClass, string sFileName, string productFolder, string subProductFolder)
        {
            string deviationFolder = Path.Combine(productFolder, subProductFolder);
            string file = GetFullPath(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), deviationFolder), sFileName, ApplicationData.FileExistsAction.None);

            if (File.Exists(file))
            {
                return SerializationUtils.Serializer.DeserializeXml(oSerializationClass, file, false, false);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Path-only counterpart of the overload above: no file check and no folder creation.
        /// </summary>
        public static string GetFilePath(string sFileName, string productFolder, string subProductFolder)
        {
            string deviationFolder = Path.Combine(productFolder, subProductFolder);
            string file = GetFullPath(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), deviationFolder), sFileName, ApplicationData.FileExistsAction.None);
            return file;
        }

        /// <summary>
        /// Appends FileName to folder with a backslash and applies the FileExistsAction with the
        /// same delete and index rules as GetFileName. It creates no folders, and with None it is a
        /// pure path join.
        /// </summary>
        public static string GetFullPath(string folder, string FileName, FileExistsAction fileExistsAction)
        {
            string deviationFolder = folder;
            string deviationFile = deviationFolder + "\\" + FileName;
            if (File.Exists(deviationFile))
            {
                switch (fileExistsAction)
                {
                    case FileExistsAction.Delete:
                        InputOutputUtilities.DeleteFile(deviationFile);
                        break;
                    case FileExistsAction.DeleteOrAddIndex:
                        try
                        {
                            File.Delete(deviationFile);
                        }
                        catch (Exception)
                        {
                            //add index to file name
                            int index = 1;
                            do
                            {
                                // Reached only when File.Delete threw; the undeletable file stays
                                // and a free indexed name is chosen beside it.
                                string newFileName = Path.GetFileNameWithoutExtension(FileName) + index.ToString() + Path.GetExtension(FileName);
                                deviationFile = Path.Combine(folder, newFileName);
                                index++;
                            } while (File.Exists(deviationFile));
                        }
                        break;
                    case FileExistsAction.AddIndex:
                        {
                            //add index to file name
                            int index = 1;
                            do
                            {
                                // Example: with report.xml and report1.xml in folder, this returns
                                // report2.xml in folder.
                                string newFileName = Path.GetFileNameWithoutExtension(FileName) + index.ToString() + Path.GetExtension(FileName);
                                deviationFile = Path.Combine(folder, newFileName);
                                index++;
                            } while (File.Exists(deviationFile));
                        }
                        break;
                    default:
                        break;
                }
            }
            return deviationFile;
        }

        /// <summary>
        /// Probes write access by creating, writing and deleting test_Permissions.txt. The probe
        /// folder is built from the resource names only, not from configured overrides. When that
        /// folder is missing, the AppData root is probed instead. Any exception gives false.
        /// </summary>
        public static bool CheckWritePermissionsInApplicationDataFolder()
        {
            string AppData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

            string deviationFolder = Path.Combine(
                Properties.Resources.ApplicationData_ProductBELVEVEX,
                Properties.Resources.ApplicationData_SubProductBELVEVEX);

            string possibleDeviationFolder = Path.Combine(AppData, deviationFolder);
            string testFileName = possibleDeviationFolder + "\\test_Permissions.txt";

            if (Directory.Exists(possibleDeviationFolder))
            {
                try
                {

                    // FileMode.Create overwrites an existing probe file of the same name rather
                    // than failing.
                    using (FileStream fs = new FileStream(testFileName, FileMode.Create))
                    {
                        using (TextWriter tw = new StreamWriter(fs))
                            tw.WriteLine("some text");
                    }
                    File.Delete(testFileName);
                }
                catch (UnauthorizedAccessException)
                {
                    //file cannot be created insufficient permissions in directory
                    return false;
                }
                catch (Exception)
                {
                    //another type of error
                    return false;
                }
            }
            else
            {
                testFileName = AppData + "\\test_Permissions.txt";
                try
                {

                    using (FileStream fs = new FileStream(testFileName, FileMode.Create))
                    {
                        using (TextWriter tw = new StreamWriter(fs))
                            tw.WriteLine("sometext");
                    }
                    File.Delete(testFileName);
                }
                catch (UnauthorizedAccessException)
                {
                    //file cannot be created insufficient permissions in directory
                    return false;
                }
                catch (Exception)
                {
                    //another type of error
                    return false;
                }

            }
            return true;
        }



        /// <summary>
        /// Same probe in a caller-given folder. A folder that does not exist is not probed and
        /// yields true.
        /// </summary>
        public static bool CheckWritePermissionsInApplicationDataFolder(string folder)
        {

            string testFileName = folder + "\\test_Permissions.txt";

            if (Directory.Exists(folder))
            {
                try
                {

                    using (FileStream fs = new FileStream(testFileName, FileMode.Create))
                    {
                        using (TextWriter tw = new StreamWriter(fs))
                            tw.WriteLine("some text");
                    }
                    File.Delete(testFileName);
                }
                catch (UnauthorizedAccessException)
                {
                    //file cannot be created insufficient permissions in directory
                    return false;
                }
                catch (Exception)
                {
                    //another type of error
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Method deserialize  specific  xml file and returns deserialized object
        /// </summary>
        /// <param name="oSerializationClass">Type of oject needed to be deserialized</param>
        /// <param name="sFileName">Serialize File Name</param>
        /// <param name="catchExceptions">Whether method should catches errors</param>
        public static object DeserializeXml(Type oSerializationClass, string sFileName, bool catchExceptions)
        {
            // Any exception, from resolving or from deserializing, yields null, the same value as
            // for a missing file.
            try
            {
                string fileName = GetFileName(sFileName, false);

                if (File.Exists(fileName))
                {
                    return SerializationUtils.Serializer.DeserializeXml(oSerializationClass, fileName, false, false);
                }
                else
                {
                    return null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Uses fullPath as given, with no folder resolution or creation, and returns null when the
        /// file is missing. The flag is passed through as the serializer's last argument.
        /// </summary>
        public static object DeserializeXmlFromPath(Type oSerializationClass, string fullPath, bool useCanDeserializeToCheck = false)
        {
            if (File.Exists(fullPath))
            {
                return SerializationUtils.Serializer.DeserializeXml(oSerializationClass, fullPath, false, useCanDeserializeToCheck);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Method retruns full file name of specific file
        /// </summary>
        /// <param name="sFileName">File name</param>
        /// <returns>File path</returns>
        public static string GetFilePath(string sFileName)
        {
            // Resolving with None creates any missing folders but leaves an existing file
            // untouched.
            return GetFileName(sFileName, false);
        }

        /// <summary>
        /// Method renames and moves file within the application data folder
        /// </summary>
        /// <param name="pathOld">Old Path</param>
        /// <param name="pathNew">New Path</param>
        public static void RenameFile(string pathOld, string pathNew)
        {
            // Copy then delete. The target is cleared first by GetFileName(true). A failure reaches
            // the caller.
            try
            {
                string fullPathOld = GetFileName(pathOld, false);
                string fullPathNew = GetFileName(pathNew, true);

                // Copy runs before delete, so if the copy throws the old file remains; the catch
                // only rethrows.
                File.Copy(fullPathOld, fullPathNew);
                File.Delete(fullPathOld);
            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Method serializes whole object into the xml file with the specified full path.
        /// </summary>
        /// <param name="oSerializationObject">Object needed to be serialized</param>
        /// <param name="fullPath">Full Path</param>
        public static void SerializeXmlWithPath(Object oSerializationObject, string fullPath)
        {
            // No folder is created here; the serializer receives fullPath as passed.
            SerializationUtils.Serializer.SerializeXml(oSerializationObject, fullPath);
        }

        /// <summary>
        /// Method returns folder path.
        /// </summary>
        /// <param name="productFolder">Product Folder</param>
        /// <param name="subProductFolder">Sub Product Folder</param>
        public static string GetFolderPath(string productFolder, string subProductFolder)
        {
            // Builds AppData\productFolder\subProductFolder without configuration lookup or folder
            // creation.
            string deviationFolder = Path.Combine(productFolder, subProductFolder);
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), deviationFolder);

            return folder;
        }

        /// <summary>
        /// Method deletes the file with specific full path.
        /// </summary>
        /// <param name="fullPath">File Path</param>
        public static void DeleteFileByFullPath(string fullPath)
        {
            // Any exception from File.Delete is swallowed, so the caller gets no signal of
            // failure.
            try
            {
                System.IO.File.Delete(fullPath);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Method copies file.
        /// </summary>
        /// <param name="sourceFullFileName">Source Full File Path</param>
        /// <param name="destinationFileName">Destination File Path</param>
        public static string CopyFile2IsolatedStorage(string sourceFullFileName, string destinationFileName)
        {
            // The destination is resolved by GetFileName with Delete, so it lies under the
            // configured product folders and any existing file there is removed first. That lets
            // File.Copy run without overwrite. Any failure returns String.Empty instead of the
            // path.
            string destinationFullFileName = GetFileName(destinationFileName, true);

            try
            {
                File.Copy(sourceFullFileName, destinationFullFileName);

                return destinationFullFileName;
            }
            catch
            {

            }

            return String.Empty;
        }
    }
}
