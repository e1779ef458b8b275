using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LoadFamily;
using LoadFamily.XMLDataClases;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.MEP.Global;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.SmartBrowser.FailuresHandling;
using Tallenex.Revit.SmartBrowser.LoggerUtilities;
using Tallenex.Mui;

namespace Tallenex.Revit.SmartBrowser.ParameterUtils
{
    /// <summary>
    /// The catalogue engine: reads one family file into a catalogue entry (preview, build,
    /// category, host, folders, types with their parameters), the same way the catalogue's
    /// reader (LoadFamily.ReadParameters) does for each file.
    /// </summary>
    public class FamilyUtility
    {
        private readonly UIApplication _uiApp;
        private ThumbnailCreator.ThumbnailCreator _thumbnailCreator = new ThumbnailCreator.ThumbnailCreator(128, 128);

        /// <summary>Number of files of the run, for the log.</summary>
        public int Count { get; set; }
        /// <summary>Name of the library's root folder, where the folder path of an entry starts.</summary>
        public string RootFolder { get; set; }
        public string RootPath { get; set; }
        /// <summary>Where previews and DWFX files go; beside the family when empty.</summary>
        public string PngDwfxLocation { get; set; }

        public FamilyUtility(UIApplication uiApp)
        {
            _uiApp = uiApp;
        }

        /// <summary>
        /// The catalogue entry of the family file, or null when it can't be read; failedToOpen is
        /// set when the file could not be opened.
        /// </summary>
        public oFamily AnalizeFamily(string filePath, ref bool failedToOpen, bool exportDwfx)
        {
            string[] parts = filePath.Split('\\', '/');
            string file = parts[parts.Length - 1];
            string folder = Path.GetDirectoryName(filePath) + Path.DirectorySeparatorChar;
            string outputFolder = string.IsNullOrEmpty(PngDwfxLocation) ? folder : PngDwfxLocation;
            string pngPath = Path.Combine(outputFolder, file + ".png");

            oFamily family = new oFamily();
            string version = string.Empty;
            bool pngCreated = CommonFunctions.CommonFunctions.CreatePngFromOleStorage(filePath, pngPath, false, ref version, true);
            if (string.IsNullOrEmpty(version) || !version.StartsWith("20"))
                version = File.GetLastWriteTime(filePath).Year.ToString();
            family.oVersion = version;
            CommonFunctions.CommonFunctions.CreatePngWithThumbnailCreator(_thumbnailCreator, filePath, pngPath, pngCreated, Count);
            family.oPathPng = pngPath;

            Document document;
            try
            {
                document = _uiApp.Application.OpenDocumentFile(filePath);
            }
            catch (Exception e)
            {
                failedToOpen = true;
                LoggingUtilities.WriteToLogFile(e.Message, filePath, Count);
                return null;
            }

            Transaction transaction = new Transaction(document);
            try
            {
                FailureHandlingOptions options = transaction.GetFailureHandlingOptions();
                options.SetFailuresPreprocessor(new FailureManager());
                options.SetClearAfterRollback(true);
                transaction.SetFailureHandlingOptions(options);
                transaction.Start(ConfigAppDomain.GetComponentDisplayName());

                family.oCategory = document.OwnerFamily.FamilyCategory.Name;
                family.oFamilyName = file.Replace(".rfa", string.Empty);
                family.oFolderName = parts.Length > 1 ? parts[parts.Length - 2] : string.Empty;
                family.oRootFolder = RootPath;
                family.oUnitType = document.DisplayUnitSystem.ToString();
                // The root folder's name (also when given as a path, with either separator).
                int start = Array.IndexOf(parts, (RootFolder ?? string.Empty).Split('\\', '/').Last());
                family.oFolderParentName = string.Join("\\", parts, Math.Max(start, 0), parts.Length - 1 - Math.Max(start, 0));
                family.oHostType = HostTypeManager.GetFamilyHostType(document, document.FamilyManager).ToString() + Localization.GetString("messageBased");
                if (exportDwfx)
                    CommonFunctions.CommonFunctions.ExportDWFXFileForFamily(family, document, transaction, filePath, file, outputFolder, Count, "");
                family.oDateModified = File.GetLastWriteTime(filePath).ToString();
                family.oPath = filePath;
                family.Types = ReadTypes(document, family.oFamilyName);

                if (transaction.GetStatus() == TransactionStatus.Started)
                    transaction.Commit();
            }
            catch (Exception e)
            {
                if (transaction.GetStatus() == TransactionStatus.Started)
                    transaction.RollBack();
                LoggingUtilities.WriteToLogFile(e.Message, filePath, Count);
                family = null;
            }
            document.Close(false);
            return family;
        }

        /// <summary>
        /// Reads the family again when its file changed since it was catalogued (or the catalogue
        /// is of an older version, or its preview is gone); true when the entry was replaced.
        /// </summary>
        public bool UpdateFamily(ref oFamily family, bool exportDwfx, bool oldXmlVersion)
        {
            if (family == null || !File.Exists(family.oPath))
                return false;
            bool changed = oldXmlVersion || family.oDateModified != File.GetLastWriteTime(family.oPath).ToString()
                || string.IsNullOrEmpty(family.oPathPng) || !File.Exists(family.oPathPng);
            if (!changed)
                return false;
            bool failedToOpen = false;
            oFamily updated = AnalizeFamily(family.oPath, ref failedToOpen, exportDwfx);
            if (updated == null)
                return false;
            updated.XMLVersion = Properties.Resources.XML_Version;
            family = updated;
            return true;
        }

        /// <summary>Deletes the host's backups of the family (Name.0001.rfa and so on) beside it.</summary>
        public static void DeleteBackupFiles(string familyPath)
        {
            string folder = Path.GetDirectoryName(familyPath);
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                return;
            string name = Path.GetFileNameWithoutExtension(familyPath);
            foreach (string file in Directory.GetFiles(folder, name + ".*.rfa"))
            {
                if (Path.GetFileNameWithoutExtension(Path.GetFileNameWithoutExtension(file)) == name
                    && CommonFunctions.CommonFunctions.CheckIfFileIsBackupFile(file))
                    InputOutputUtilities.DeleteFile(file);
            }
        }

        public void DisposeThumCreator()
        {
            if (_thumbnailCreator != null)
                _thumbnailCreator.Dispose();
            _thumbnailCreator = null;
        }

        /// <summary>The family's types with their parameters (blank names only when it has one type).</summary>
        private static List<oType> ReadTypes(Document document, string familyName)
        {
            List<oType> types = new List<oType>();
            FamilyManager manager = document.FamilyManager;
            foreach (FamilyType familyType in manager.Types)
            {
                if (manager.Types.Size > 1 && string.IsNullOrEmpty(familyType.Name.Trim()))
                    continue;
                oType type = new oType();
                type.TypeName = string.IsNullOrEmpty(familyType.Name.Trim()) ? familyName : familyType.Name;
                type.Parameters = new List<ParameterData>();
                foreach (FamilyParameter parameter in manager.Parameters)
                {
                    string name = parameter.Definition.Name;
                    if (string.IsNullOrEmpty(name))
                        continue;
                    string value = name.Trim().Equals(GlobalDiffusersParameters.chartReaderConfiguration)
                        ? string.Empty : GetFamilyParameters.GetParameterValueAsString(document, familyType, parameter);
                    type.Parameters.Add(new ParameterData(name, value, parameter.IsInstance, parameter.StorageType == StorageType.String));
                }
                types.Add(type);
            }
            return types;
        }
    }
}
