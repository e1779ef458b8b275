/// <summary>
/// Class: CommonFunctions.cs
/// Description: Define common functions for use in classes. Those functions are not related to revit main functionality
/// Namespace: Tallenex.Revit.SmartBrowser.CommonFunctions
/// </summary>

namespace Tallenex.Revit.SmartBrowser.CommonFunctions
{
    using Tallenex.Revit.SmartBrowser.OleStorageRead;
    using System;
    using System.Data;
    using System.Text;
    using System.Linq;
    using System.IO;
    using System.Collections.Generic;

    using Autodesk.Revit.DB;
    
    using Tallenex.Mui;
    using Tallenex.Gui.Forms;
    using Tallenex.Products;

    using LoadFamily;
    using LoadFamily.XMLDataClases;

    using Tallenex.Revit.SmartBrowser.XMLDataClases;
    using Tallenex.Revit.SmartBrowser.CgTraderWeb;
    using Tallenex.Revit.SmartBrowser.ModifyManager;
    using Tallenex.Revit.SmartBrowser.FailuresHandling;
    using Tallenex.Revit.SmartBrowser.ParameterUtils;
    using Tallenex.Revit.SmartBrowser.LoggerUtilities;

    using Tallenex.Revit.LE.Extentions;
    using Tallenex.Revit.LE.Extentions.Common;
    using Tallenex.Revit.LE.Extentions.Utilities;

    using SharedParameters = Tallenex.Revit.LE.Extentions.Utilities.SharedParameters;
    using ParameterInfo = Tallenex.Revit.LE.Extentions.Common.Controls.ParameterInfo;
    using Parameter = Autodesk.Revit.DB.Parameter;
    using Image = System.Drawing.Image;
    using Bitmap = System.Drawing.Bitmap;
    using MessageBox = System.Windows.Forms.MessageBox;
    using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
    using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;
    using ComboBox = System.Windows.Forms.ComboBox;
    using DataGridView = System.Windows.Forms.DataGridView;

    /// <summary>
    /// class CommonFunctions.<para />
    /// Define common functions for use in classes. Those functions are not related to revit main functionality
    /// </summary>
    public class CommonFunctions
    {
        /// <summary>
        /// Gets the directory files.
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, List<string>> GetDirectoryFiles(Tallenex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields configuration)
        {
            // Builds a map from directory to the sorted file names in it, one entry per non-empty
            // configured path. A null configuration, or one with no paths, yields null. A
            // non-empty path list yields a dictionary, which is empty if every path was empty. Any
            // exception thrown while grouping is swallowed and also yields null, so callers must
            // treat null both as "nothing configured" and as "failed".
            Dictionary<string, List<string>> directoryFiles = new Dictionary<string, List<string>>();

            try
            {
                if (configuration != null && configuration.Paths != null && configuration.Paths.Count > 0)
                {
                    foreach (string path in configuration.Paths)
                    {
                        if (!string.IsNullOrEmpty(path))
                        {
                            // Each path is treated as a file, and a name not ending in ".xml" is
                            // completed with it. For example "C:\Lib\Families" becomes directory
                            // "C:\Lib" with file "Families.xml". EndsWith here is case-sensitive,
                            // so "A.XML" becomes "A.XML.xml".
                            string fileName = Path.GetFileName(path);

                            if (!fileName.EndsWith(".xml"))
                            {
                                fileName = fileName + ".xml";
                            }

                            // Path.GetDirectoryName returns null for a drive root such as "C:\". A
                            // null dictionary key throws, so such a path sends the whole call to
                            // the catch and the result becomes null.
                            string directory = Path.GetDirectoryName(path);

                            // Names are appended without a duplicate check, so the same file
                            // listed twice under one directory appears twice in the result.
                            if (!directoryFiles.ContainsKey(directory))
                            {
                                directoryFiles.Add(directory, new List<string>() { fileName });
                            }
                            else if (directoryFiles[directory] == null)
                            {
                                directoryFiles[directory] = new List<string>() { fileName };
                            }
                            else
                            {
                                directoryFiles[directory].Add(fileName);
                            }
                        }
                    }

                    // The second pass copies the grouping into a new dictionary and sorts each
                    // list with the default string comparer. For example ["b.xml", "A.xml"]
                    // becomes ["A.xml", "b.xml"] under culture-aware ordering.
                    Dictionary<string, List<string>> directoryFilesOrdered = new Dictionary<string, List<string>>();

                    if (directoryFiles != null && directoryFiles.Count > 0)
                    {
                        foreach (KeyValuePair<string, List<string>> kvp in directoryFiles)
                        {
                            // The empty list added here is replaced on the next line by the
                            // original list object, so single-name entries share their list with
                            // the first dictionary.
                            directoryFilesOrdered.Add(kvp.Key, new List<string>());

                            directoryFilesOrdered[kvp.Key] = kvp.Value;

                            if (kvp.Value != null && kvp.Value.Count > 1)
                            {
                                // Only lists with two or more names are re-created by sorting.
                                // Lists of one name are kept as the same instance.
                                directoryFilesOrdered[kvp.Key] = kvp.Value.OrderBy(x => x).ToList();
                            }
                        }
                    }

                    return directoryFilesOrdered;
                }
            }
            catch
            {

            }

            // Reached when the configuration has no usable path list or when the grouping threw.
            return null;
        }

        /// <summary>
        /// Gets the current XML file path.
        /// </summary>
        /// <returns></returns>
        public static string GetCurrentXMLFilePath()
        {
            // The configuration is deserialized again on every call, so the path reflects the
            // saved file as it is now. It is the Path that GetXMLConfiguration settled on after
            // its normalising steps and its fallbacks to the default families file.
            Tallenex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields configuration = GetXMLConfiguration();

            return configuration.Path;
        }

        /// <summary>
        /// Gets the current XML file path company.
        /// </summary>
        /// <returns></returns>
        public static string GetCurrentXMLFilePathCompany()
        {
            // GetXMLConfigurationCompany never returns null. When neither the saved company file
            // nor the install argument supplies a path, this is the Path of a freshly constructed
            // configuration.
            Tallenex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields configuration = GetXMLConfigurationCompany();

            return configuration.Path;
        }

        /// <summary>
        /// Gets the XML configuration.
        /// </summary>
        /// <returns></returns>
        public static Tallenex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields GetXMLConfigurationCompany()
        {
            // The instance exists only to provide its runtime type to DeserializeXml. The next
            // step replaces it with the deserialized object, or with null on failure.
            Tallenex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields configurationFields = new Tallenex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields();

            try
            {
                // Reads "XMLCompanyDataLoadConfiguration.xml" from the product and sub-product
                // application-data folder named by the resources. Any exception, such as a missing
                // or malformed file, is turned into null so the install-argument fallback below
                // runs.
                configurationFields = (Tallenex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields)Tallenex.Revit.LE.Extentions.Utilities.ApplicationData.DeserializeXml(configurationFields.GetType(), "XMLCompanyDataLoadConfiguration.xml", Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_Product, Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_SubProduct);                
            }
            catch
            {
                configurationFields = null;
            }

            // Fallback when there is no saved company configuration: an empty configuration,
            // possibly filled from the "CompanyXmlPath" install parameter.
            if (configurationFields == null)
            {
                configurationFields = new Tallenex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields();                

                try
                {                    
                    // The install-argument parser is built from the installed package. Any
                    // exception inside this try leaves the empty configuration as the result,
                    // without a path.
                    Tallenex.Revit.LE.NetworkLicense.Classes.InstallArgsParser installArgsParser = new Tallenex.Revit.LE.NetworkLicense.Classes.InstallArgsParser(CurrentPackage.InstalledPackage);

                    if (installArgsParser.Parameters != null)
                    {
                        // Any and Find use the same exact, case-sensitive key match, so Find here
                        // always has an element to return. When several parameters share the key,
                        // the first one wins.
                        if (installArgsParser.Parameters.Any(x => x != null && x.Key != null && x.Key == "CompanyXmlPath"))
                        {
                            configurationFields.Path = installArgsParser.Parameters.Find(x => x != null && x.Key == "CompanyXmlPath").Value;

                            // A newly constructed configuration may carry a null Paths list, so it
                            // is created before the install path is appended. Path and Paths[0]
                            // then hold the same value.
                            if(configurationFields.Paths == null)
                            {
                                configurationFields.Paths = new List<string>();
                            }

                            configurationFields.Paths.Add(configurationFields.Path);
                        }
                    }
                }
                catch
                {
                }
            }

            return configurationFields;
        }

        /// <summary>
        /// Gets the XML configuration.
        /// </summary>
        /// <returns></returns>
        public static Tallenex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields GetXMLConfiguration()
        {
            // Same deserialize-or-null pattern as the company variant, but for
            // "XMLDataLoadConfiguration.xml". The later branches normalise Path and Paths so that
            // callers get a single current file plus a list of files.
            Tallenex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields configurationFields = new Tallenex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields();
            
            try
            {
                configurationFields = (Tallenex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields)Tallenex.Revit.LE.Extentions.Utilities.ApplicationData.DeserializeXml(configurationFields.GetType(), "XMLDataLoadConfiguration.xml", Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_Product, Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_SubProduct);
            }
            catch
            {
                configurationFields = null;
            }
           
            // No saved configuration: both Path and Paths point to the families file in the
            // application-data folder. A fresh install therefore starts with exactly one library
            // path.
            if (configurationFields == null)
            {
                string appFolder = Tallenex.Revit.LE.Extentions.Utilities.ApplicationData.GetFolderPath(Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_Product, Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_SubProduct);

                string XMLFilePath = Path.Combine(appFolder, Tallenex.Revit.SmartBrowser.Properties.Resources.SmartBrowser_FamiliesFile);

                configurationFields = new Tallenex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields();

                configurationFields.Paths.Add(XMLFilePath);
                configurationFields.Path = XMLFilePath;
            }
            else
            {
                //Case when need to copy missing families to existed paths
                string existingPathInXml = configurationFields.Path;

                // Case with no current path and no list: fall back to the default families file.
                // The same value is used again below to seed Paths.
                if (string.IsNullOrEmpty(existingPathInXml) && (configurationFields.Paths == null || (configurationFields.Paths != null && configurationFields.Paths.Count == 0)))
                {
                    string appFolder = Tallenex.Revit.LE.Extentions.Utilities.ApplicationData.GetFolderPath(Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_Product, Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_SubProduct);

                    string XMLFilePath = Path.Combine(appFolder, Tallenex.Revit.SmartBrowser.Properties.Resources.SmartBrowser_FamiliesFile);

                    existingPathInXml = XMLFilePath;
                    configurationFields.Path = existingPathInXml;
                }
                //Check if path is XML size otherwise create new path
                else if(string.IsNullOrEmpty(existingPathInXml) && configurationFields.Paths != null && configurationFields.Paths.Count > 0)
                {    
                    // Case with no current path but a non-empty list: the list itself is sorted in
                    // place and its first entry becomes current. For example ["D:\Z.xml",
                    // "C:\A.xml"] becomes ["C:\A.xml", "D:\Z.xml"] with Path "C:\A.xml" under
                    // culture-aware ordering.
                    if(configurationFields.Paths.Count > 1)
                    {
                        configurationFields.Paths = configurationFields.Paths.OrderBy(x => x).ToList();
                    }

                    configurationFields.Path = configurationFields.Paths[0];                    
                }
                else if (!existingPathInXml.Trim().EndsWith(".xml"))
                {
                    existingPathInXml = Path.Combine(existingPathInXml, Tallenex.Revit.SmartBrowser.Properties.Resources.SmartBrowser_FamiliesFile);

                    configurationFields.Path = existingPathInXml;
                }

                //Check if paths exist and if not create new path
                if(configurationFields.Paths == null || (configurationFields.Paths != null && configurationFields.Paths.Count == 0))
                {
                    if (configurationFields.Paths == null)
                    {
                        configurationFields.Paths = new List<string>();                        
                    }

                    configurationFields.Paths.Add(existingPathInXml);
                }
            }

            //Remove default smart browser xml file path in case that we have more then 1 xml paths if it's not existing on machine
            if (configurationFields != null && configurationFields.Paths != null && configurationFields.Paths.Count > 1)
            {
                try
                {
                    string appFolder = Tallenex.Revit.LE.Extentions.Utilities.ApplicationData.GetFolderPath(Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_Product, Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_SubProduct);
                    string XMLFilePath = Path.Combine(appFolder, Tallenex.Revit.SmartBrowser.Properties.Resources.SmartBrowser_FamiliesFile);

                    if (configurationFields.Paths.Contains(XMLFilePath) && !File.Exists(XMLFilePath))
                    {
                        configurationFields.Paths.Remove(XMLFilePath);
                    }

                    // A null Path throws here and is swallowed by the catch, leaving the list as
                    // it was after the removal.
                    if (configurationFields.Path.Trim().Equals(XMLFilePath.Trim()))
                    {
                        configurationFields.Path = configurationFields.Paths[0];
                    }
                }
                catch
                {
                }
            }

            // Guarantees a non-null storage-location list, so callers can iterate it without
            // checks.
            if (configurationFields.PngDwfxStorageLocations == null)
            {
                configurationFields.PngDwfxStorageLocations = new List<Tallenex.Revit.SmartBrowser.Forms.DataLoadPNGDWFXLocations>();
            }

            return configurationFields;
        }

        /// <summary>
        /// Gets the current directory.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="directory">The directory.</param>
        /// <param name="fileName">Name of the file.</param>
        public static void GetCurrentDirectory(string path, ref string directory, ref string fileName)
        {
            // An empty path means "use the current configured library file". For example
            // "C:\Lib\Families.xml" yields directory "C:\Lib" and file name "Families.xml".
            if (string.IsNullOrEmpty(path))
            {
                path = CommonFunctions.GetCurrentXMLFilePath();
            }

            fileName = Path.GetFileName(path);
            directory = Path.GetDirectoryName(path);
        }

        /// <summary>
        /// Gets the current directory company.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="directory">The directory.</param>
        /// <param name="fileName">Name of the file.</param>
        public static void GetCurrentDirectoryCompany(string path, ref string directory, ref string fileName)
        {
            // Same split as GetCurrentDirectory, but an empty path falls back to the company
            // configuration's path.
            if (string.IsNullOrEmpty(path))
            {
                path = CommonFunctions.GetCurrentXMLFilePathCompany();
            }

            fileName = Path.GetFileName(path);
            directory = Path.GetDirectoryName(path);
        }

        /// <summary>
        /// Validate formula
        /// </summary>
        /// <param name="formula"></param>
        /// <returns></returns>
        public static bool ValidateFormula(string formula)
        {
            // Accepts only text wrapped in double quotes, with a length over one, whose inner part
            // uses a backslash solely to escape a backslash or a quote. For example "abc" in
            // quotes passes. Two quotes alone (empty inner) pass. An inner a\b fails, an inner
            // a\"b passes, and an inner a"b fails. Unquoted input returns false. A null formula
            // throws when Length is read.
            if (formula.Length > 1 && formula.StartsWith("\"") && formula.EndsWith("\""))
            {
                // Strips the surrounding quotes. The checks below look only at the characters
                // between them.
                string formulaCheck = formula.Substring(1);
                formulaCheck = formulaCheck.Substring(0, formulaCheck.Length - 1);

                // Holds the positions already consumed as part of an escape pair. The second
                // character of a pair is therefore not re-examined as a new backslash or as a bare
                // quote; without this, the pair \\ would be seen as a trailing lone backslash.
                List<int> validatedIndexes = new List<int>();

                // Inner text with no backslash and no quote skips the scan and is accepted
                // directly.
                if (formulaCheck.Contains("\\") || formulaCheck.Contains("\""))
                {
                    char[] chars = formulaCheck.ToCharArray();

                    for (int i = 0; i < chars.Length; i++)
                    {
                        if (!validatedIndexes.Contains(i))
                        {
                            if (chars[i].ToString() == "\\")
                            {
                                // A backslash at the very end has nothing to escape. For example,
                                // with a closing quote preceded by a backslash, the quote counts
                                // as the closing delimiter and the inner text ends in a lone
                                // backslash, so the result is false.
                                if (i + 1 >= chars.Length)
                                {
                                    return false;
                                }
                                else if (i + 1 < chars.Length)
                                {
                                    if (chars[i + 1].ToString() != "\\" && chars[i + 1].ToString() != "\"")
                                    {
                                        return false;
                                    }
                                }

                                // Reaching this point means the next character is a backslash or a
                                // quote, so both positions are recorded as one valid escape.
                                if (i + 1 < chars.Length && (chars[i + 1].ToString() == "\\" || chars[i + 1].ToString() == "\""))
                                {
                                    validatedIndexes.Add(i);
                                    validatedIndexes.Add(i + 1);
                                }
                            }
                            else if (chars[i].ToString() == "\"")
                            {
                                // A quote that is not preceded by an escaping backslash ends the
                                // formula early, so it is rejected.
                                return false;
                            }
                        }
                    }
                }
                
                return true;
            }

            return false;
        }

        /// <summary>
        /// Defines if families should be read from local machine.
        /// </summary>
        /// <returns></returns>
        public static bool DefineIfFamiliesShouldBeReadFromLocalMachine()
        {
            // Reads the location choice only when the company tab is shown and the product is not
            // in free mode. In every other case families are read from the local machine.
            if (!Tallenex.Revit.SmartBrowser.Applications.StartUp.HideCompanyTab && !Tallenex.Revit.SmartBrowser.Applications.StartUp.Free)
            {
                // Instance created for its runtime type; it is replaced by the deserialized or
                // default object below.
                XMLLocation xmlLocation = new XMLLocation();

                if (!Tallenex.Revit.SmartBrowser.Applications.StartUp.HideUserTab)
                {
                    try
                    {
                        // The user's saved choice lives in "XMLDataLocationFile.xml". A missing or
                        // unreadable file becomes null and is replaced by a default XMLLocation.
                        xmlLocation = (XMLLocation)Tallenex.Revit.LE.Extentions.Utilities.ApplicationData.DeserializeXml(xmlLocation.GetType(), "XMLDataLocationFile.xml", Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_Product, Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_SubProduct);
                    }
                    catch
                    {
                        xmlLocation = null;
                    }

                    if (xmlLocation == null)
                    {
                        xmlLocation = new XMLLocation();
                    }
                }
                else
                {
                    // With the user tab hidden, the saved file is ignored and the instance comes
                    // from the constructor taking false. Its FromUserLocations value decides the
                    // result.
                    xmlLocation = new XMLLocation(false);
                }

                return xmlLocation.FromUserLocations;
            }

            return true;
        }

        /// <summary>
        /// Checks if xml is old version.
        /// </summary>
        /// <param name="xmlInfo">The XML information.</param>
        /// <returns></returns>
        public static bool CheckIfXmlIsOldVersion(XMLInformation xmlInfo)
        {
            // Returns true when no information was read or its Version differs from the resource
            // XML_Version. The comparison is an exact, case-sensitive string match, and a null
            // Version throws.
            bool away = false;

            if (xmlInfo == null)
            {
                away = true;
            }
            else if (xmlInfo != null)
            {
                if (!xmlInfo.Version.Equals(Tallenex.Revit.SmartBrowser.Properties.Resources.XML_Version))
                {
                    away = true;
                }
            }

            return away;
        }               

        /// <summary>
        /// Disables the control.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <param name="status">if set to <c>true</c> [status].</param>
        public static void DisableControl(System.Windows.Forms.Control control, bool status)
        {
            // Recursively sets Enabled on every descendant of the control to the inverse of
            // status: true disables and false enables. The control passed in is left as it is. A
            // failure on one child is swallowed and skips only that child's subtree.
            if (control != null)
            {
                foreach (System.Windows.Forms.Control childControl in control.Controls)
                {
                    try
                    {
                        childControl.Enabled = !status;

                        if (childControl.Controls != null && childControl.Controls.Count > 0)
                        {
                            DisableControl(childControl, status);
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Collects the RFA file paths from root path.
        /// </summary>
        /// <param name="rootPath">The root path.</param>
        /// <param name="paths">The paths.</param>
        /// <param name="rootFolder">The root folder.</param>
        /// <returns></returns>
        public static bool CollectRfaFilePathsFromRootPath(string rootPath, ref HashSet<string> paths, ref string rootFolder)
        {
            // Set before the try, so the caller gets the last backslash-separated segment even
            // when the search fails. For example "C:\Lib\Doors" gives "Doors", while a trailing
            // backslash gives an empty string. A null rootPath throws here, outside the handler,
            // and reaches the caller.
            rootFolder = rootPath.Split('\\').Last();

            try
            {
                // Searches every subfolder for .rfa files. Access or path errors land in the
                // catch, which shows the exception message and returns false.
                string[] filePaths = Directory.GetFiles(rootPath, "*.rfa", SearchOption.AllDirectories);

                // When no family file is found, the user is asked to pick another folder and the
                // caller's set is left untouched.
                if (filePaths.Count() == 0)
                {
                    MessageBox.Show(Localization.GetString("messageSelectAnotherFolder"), ConfigAppDomain.GetComponentDisplayName(), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);

                    return false;
                }

                // The set is reused when given, otherwise created. Being passed by ref, a newly
                // created set reaches the caller.
                if (paths != null)
                {
                    paths.Clear();
                }
                else
                {
                    paths = new HashSet<string>();
                }

                foreach (string path in filePaths)
                {
                    // Files recognised as numbered backup copies are skipped, so a folder
                    // containing only backups gives false with an empty set and no message.
                    if (File.Exists(path) && !CommonFunctions.CheckIfFileIsBackupFile(path))
                    {
                        paths.Add(path);
                    }
                }

                if (paths != null && paths.Count > 0)
                {
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, ConfigAppDomain.GetComponentDisplayName(), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                return false;
            }
        }

        /// <summary>
        /// Checks if file is backup file.
        /// </summary>
        /// <param name="file">The file.</param>
        /// <returns></returns>
        public static bool CheckIfFileIsBackupFile(string file)
        {
            // Treats a file as a backup when its name without extension has at least one dot and
            // the last dot-separated part is exactly four characters that Convert.ToInt32 accepts.
            // For example "Door.0001.rfa" gives ["Door", "0001"] and true. "Door.rfa" and
            // "Door.v2.rfa" give false. "Door.abcd.rfa" fails conversion and gives false. A signed
            // value such as "-123" also converts and counts.
            bool backupFile = false;

            string fileWithoutExtension = Path.GetFileNameWithoutExtension(file);

            string[] fileWithoutExtentionSplit = fileWithoutExtension.Split(new char[] { '.' });

            if (fileWithoutExtentionSplit.Length > 1)
            {
                // Boxed result used as a flag: null means the last part was not accepted as a
                // number.
                object versionInt = null;

                string lastString = fileWithoutExtentionSplit[fileWithoutExtentionSplit.Length - 1];

                if (lastString.Length == 4)
                {
                    try
                    {
                        versionInt = Convert.ToInt32(lastString);
                    }
                    catch (Exception)
                    {
                        versionInt = null;
                    }
                }

                if (versionInt != null)
                {
                    backupFile = true;
                }
            }
            
            return backupFile;
        }

        /// <summary>
        /// Gets the type of the unit and display unit type for parameter.
        /// </summary>
        /// <param name="parameterType">Type of the parameter.</param>
        /// <param name="ut">The ut.</param>
        /// <param name="dut">The dut.</param>
        /// <returns></returns>
        public static bool GetUnitTypeAndDisplayUnitTypeForParameterType(
            Document document, ParameterType parameterType, 
            ref UnitType ut, ref DisplayUnitType dut, 
            ref StorageType storageType, string parameterName)
        {
            // Maps the parameter type to a unit type through the shared DataReader enumerator.
            // Undefined and custom units take the no-unit branch.
            ut = Tallenex.Revit.LE.Extentions.Common.Controls.DataReader.UnitTypeEnumerator.GetUnitType(parameterType);

            if (ut != UnitType.UT_Undefined && ut != UnitType.UT_Custom)
            {
                try
                {
                    // Reading the project's format options for the unit type fails for unit types
                    // the project cannot format. That sends control to the message branch and
                    // returns false. The display unit read here is then overwritten by the probe
                    // below.
                    FormatOptions fmtOpts = document.ProjectUnit.get_FormatOptions(ut);
                    dut = fmtOpts.Units;

                    // Reset so that a probe failing before it reads the parameter leaves the
                    // storage type as None rather than the caller's previous value.
                    storageType = StorageType.None;

                    // The probe returns DUT_UNDEFINED instead of throwing on its own errors, so
                    // the method still returns true in that case.
                    dut = CreateTMPSharedParameterToGetDisplayUnitType(document, parameterType, ut, ref storageType);

                    return true;
                }
                catch
                {
                    // The message names the parameter along with the localized labels of its
                    // parameter type and unit type, and the caller gets false.
                    MessageBox.Show(string.Format(Localization.GetString("messageParameterCannotBeCreated"), parameterName, LabelUtils.GetLabelFor(parameterType), LabelUtils.GetLabelFor(ut)), CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                    return false;
                }
            }
            else
            {
                // Unit-less types succeed with DUT_UNDEFINED, and the caller's storage type is
                // left unchanged.
                dut = DisplayUnitType.DUT_UNDEFINED;

                return true;
            }
        }

        /// <summary>
        /// Creates the TMP shared parameter to get display unit type.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="parameterType">Type of the parameter.</param>
        /// <param name="ut">The ut.</param>
        /// <returns></returns>
        public static DisplayUnitType CreateTMPSharedParameterToGetDisplayUnitType(Document document, ParameterType parameterType, UnitType ut, ref StorageType storageType)
        {
            // Creates a throwaway shared parameter of the requested type on Project Information
            // inside a transaction. It reads back the display unit and storage type Revit
            // assigned, then rolls everything back, so the document ends unchanged. Any failure
            // returns DUT_UNDEFINED.
            Transaction checkTransaction = null;

            try
            {
                // The time-based name serves both as the definition key and as the name looked up
                // below, so the two must stay identical.
                string guidValue = CgTraderWeb.Functions.GetTimestampWithHoursAndMinutesS(DateTime.Now, true);

                checkTransaction = new Transaction(document);
                checkTransaction.Start(CurrentComponent.Component.DisplayName);

                Dictionary<string, SharedParameters.Definition> definitionsInFile = new Dictionary<string, SharedParameters.Definition>();

                // Binding only to the Project Information category makes the new parameter
                // readable from document.ProjectInformation.
                Categories bics = document.Settings.Categories;
                CategorySet categories = new CategorySet();
                categories.Insert(bics[BuiltInCategory.OST_ProjectInformation]);

                definitionsInFile[guidValue] = new SharedParameters.Definition(guidValue, parameterType, categories, BuiltInParameterGroup.INVALID, true, false);
                // The definition is written to the temporary shared-parameter file named by
                // ModifyGlobalConstants, then bound to the document.
                SharedParameters.CreateSharedParametersNew(document, ModifyGlobalConstants.File_temporarySharedParametersFile, CurrentComponent.Component.DisplayName, definitionsInFile, true, false, false);

                // Looked up by name. If Revit did not create it, the null parameter throws on the
                // next line and the catch returns DUT_UNDEFINED.
                Parameter parameter = document.ProjectInformation.get_Parameter(guidValue);

                DisplayUnitType dut = parameter.DisplayUnitType;
                storageType = parameter.StorageType;

                // Rolling back removes the temporary parameter, so the document and its undo
                // history are left without it.
                checkTransaction.RollBack();
                checkTransaction.Dispose();

                try
                {
                    // Runs the rename action on the temporary shared-parameter file. Any failure
                    // here is ignored so it cannot change the unit already read.
                    ApplicationData.GetFileName(ModifyGlobalConstants.File_temporarySharedParametersFile, ApplicationData.FileExistsAction.Rename);
                }
                catch
                {
                }

                return dut;
            }
            catch
            {
                // Rolls back only while the transaction is still started. A transaction that never
                // started or has already ended is left alone.
                if (checkTransaction != null && checkTransaction.GetStatus() == TransactionStatus.Started)
                {
                    checkTransaction.RollBack();
                    checkTransaction.Dispose();
                }

                return DisplayUnitType.DUT_UNDEFINED;
            }
        }

        /// <summary>
        /// Creates the TMP shared parameter for check.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="parameterType">Type of the parameter.</param>
        /// <param name="parameterGroup">The parameter group.</param>
        /// <returns></returns>
        public static bool CreateTMPSharedParameterForCheck(Document document, ParameterType parameterType, BuiltInParameterGroup parameterGroup)
        {
            // Same temporary-parameter probe as CreateTMPSharedParameterToGetDisplayUnitType, but
            // with a caller-chosen parameter group. It answers whether Revit accepts that type and
            // group combination on Project Information. The document is rolled back in every
            // outcome.
            Transaction checkTransaction = null;

            try
            {
                bool status = true;

                string guidValue = CgTraderWeb.Functions.GetTimestampWithHoursAndMinutesS(DateTime.Now, true);

                checkTransaction = new Transaction(document);
                checkTransaction.Start(CurrentComponent.Component.DisplayName);

                Dictionary<string, SharedParameters.Definition> definitionsInFile = new Dictionary<string, SharedParameters.Definition>();

                Categories bics = document.Settings.Categories;
                CategorySet categories = new CategorySet();
                categories.Insert(bics[BuiltInCategory.OST_ProjectInformation]);

                // Unlike the display-unit probe, the group comes from the caller, so the result
                // depends on that group being valid for the type.
                definitionsInFile[guidValue] = new SharedParameters.Definition(guidValue, parameterType, categories, parameterGroup, true, false);
                SharedParameters.CreateSharedParametersNew(document, ModifyGlobalConstants.File_temporarySharedParametersFile, CurrentComponent.Component.DisplayName,definitionsInFile, true, false, false);

                Parameter parameter = document.ProjectInformation.get_Parameter(guidValue);

                // A missing parameter after creation means the combination was not accepted. The
                // rollback and file handling below still run before false is returned.
                if (parameter == null)
                {
                    status = false;
                }

                checkTransaction.RollBack();
                checkTransaction.Dispose();

                try
                {
                    ApplicationData.GetFileName(ModifyGlobalConstants.File_temporarySharedParametersFile, ApplicationData.FileExistsAction.Rename);
                }
                catch
                {
                }

                return status;
            }
            catch
            {
                // On any exception the transaction is rolled back if still open and the temporary
                // file action runs, so a failed check leaves the same state as a successful one.
                if (checkTransaction != null && checkTransaction.GetStatus() == TransactionStatus.Started)
                {
                    checkTransaction.RollBack();
                    checkTransaction.Dispose();
                }

                try
                {
                    ApplicationData.GetFileName(ModifyGlobalConstants.File_temporarySharedParametersFile, ApplicationData.FileExistsAction.Rename);
                }
                catch
                {
                }

                return false;
            }
        }

        /// <summary>
        /// Finds the common parameters for configuration.
        /// </summary>
        /// <param name="families">The families.</param>
        private static void FindCommonParametersForConfiguration(Families families)
        {
        }

        /// <summary>
        /// Finds the common parameters.
        /// </summary>
        /// <param name="families">The families.</param>
        /// <param name="paramaterNames">The paramater names.</param>
        /// <returns></returns>
        private static List<string> FindCommonParameters(Families families, List<string> paramaterNames)
        {
            // Returns the distinct names found in at least one type of every non-web family that
            // has types. Families marked fromWeb or without types impose no constraint. For
            // example, if family A has Width and Height and family B has only Width, the result is
            // ["Width"]. The result is null when nothing qualifies or the input list is empty.
            List<string> commonParameters = null;

            if (paramaterNames != null && paramaterNames.Count > 0)
            {
                // Distinct keeps the first occurrence order and compares case-sensitively, like
                // the Equals used below.
                List<string> paramaterNamesWithoutDuplicates = paramaterNames.Select(p => p).Distinct().ToList();

                if (paramaterNamesWithoutDuplicates != null && paramaterNamesWithoutDuplicates.Count > 0)
                {
                    foreach (string paramaterName in paramaterNamesWithoutDuplicates)
                    {
                        bool found = true;

                        foreach (oFamily family in families.OFamily)
                        {
                            if (family.fromWeb)
                            {
                                continue;
                            }

                            if (family.Types != null && family.Types.Count > 0)
                            {
                                bool currentFamilyContainsTheParameter = false;

                                // Stops scanning a family's types at the first type that holds the
                                // name, since one hit is enough for that family.
                                foreach (oType type in family.Types)
                                {
                                    if (type.Parameters != null && type.Parameters.Count > 0)
                                    {
                                        foreach (ParameterData parameterData in type.Parameters)
                                        {
                                            if (parameterData.ParameterName.Equals(paramaterName))
                                            {
                                                currentFamilyContainsTheParameter = true;
                                                break;
                                            }
                                        }

                                        if (currentFamilyContainsTheParameter)
                                        {
                                            break;
                                        }
                                    }
                                }

                                // One family with types but no match rules the name out, and the
                                // remaining families are not checked.
                                if (!currentFamilyContainsTheParameter)
                                {
                                    found = false;
                                    break;
                                }
                            }
                        }

                        if (found)
                        {
                            if (commonParameters == null)
                            {
                                commonParameters = new List<string>();
                            }

                            commonParameters.Add(paramaterName);
                        }
                    }
                }
            }

            return commonParameters;
        }

        /// <summary>
        /// Gets all parameter names with all parameterData for them.
        /// </summary>
        /// <param name="families">The families.</param>
        /// <param name="paramaterNames">The paramater names.</param>
        public static void GetAllParameterNamesWithAllParameterDataForThem(Families families, ref Dictionary<string, List<ParameterData>> paramaterNames)
        {
            // Delegates to the list overload. A null families object throws here, while a null
            // OFamily list is caught inside the overload and yields null.
            GetAllParameterNamesWithAllParameterDataForThem(families.OFamily, ref paramaterNames);
        }

        /// <summary>
        /// Gets the family types parameter info for modify.
        /// </summary>
        /// <param name="families">The families.</param>
        /// <returns></returns>
        public static Dictionary<string, Dictionary<string, List<ParameterData>>> GetFamilyTypesParameterInfoForModify(Families families)
        {
            // Builds family path, then type name, then that type's parameter list, for non-web
            // families with types. The lists are the same objects the types hold, not copies. When
            // two families share a path only the first is used, and duplicate type names keep the
            // first. A null path or type name throws, which makes the whole result null.
            Dictionary<string, Dictionary<string, List<ParameterData>>> parametersInTypes = null;

            try
            {
                if (families != null && families.OFamily != null && families.OFamily.Count > 0)
                {
                    parametersInTypes = new Dictionary<string, Dictionary<string, List<ParameterData>>>();

                    foreach (oFamily oFamily in families.OFamily)
                    {
                        if (oFamily.fromWeb)
                        {
                            continue;
                        }

                        if (oFamily.Types != null && oFamily.Types.Count > 0)
                        {
                            if (!parametersInTypes.ContainsKey(oFamily.oPath))
                            {
                                parametersInTypes.Add(oFamily.oPath, new Dictionary<string, List<ParameterData>>());

                                foreach (oType oType in oFamily.Types)
                                {
                                    if (oType != null)
                                    {
                                        if (!parametersInTypes[oFamily.oPath].ContainsKey(oType.TypeName))
                                        {
                                            parametersInTypes[oFamily.oPath].Add(oType.TypeName, oType.Parameters);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                parametersInTypes = null;
            }

            return parametersInTypes;
        }

        /// <summary>
        /// Gets all parameter names with all parameterData for them.
        /// </summary>
        /// <param name="families">The families.</param>
        /// <param name="paramaterNames">The paramater names.</param>
        public static void GetAllParameterNamesWithAllParameterDataForThem(List<oFamily> families, ref Dictionary<string, List<ParameterData>> paramaterNames)
        {
            // Groups parameter data by name across every type of every non-web family. Through
            // AddIfNotContains, each name keeps one entry per distinct combination of storage type
            // and parameter type. Entries already in the dictionary are kept and merged with the
            // new ones.
            try
            {
                foreach (oFamily family in families)
                {
                    if (family.fromWeb)
                    {
                        continue;
                    }

                    if (family.Types != null && family.Types.Count > 0)
                    {
                        foreach (oType type in family.Types)
                        {
                            if (type.Parameters != null && type.Parameters.Count > 0)
                            {
                                foreach (ParameterData parameterData in type.Parameters)
                                {
                                    // Created lazily, so a caller passing null still gets null
                                    // when no family has parameters.
                                    if (paramaterNames == null)
                                    {
                                        paramaterNames = new Dictionary<string, List<ParameterData>>();
                                    }

                                    if (!paramaterNames.ContainsKey(parameterData.ParameterName))
                                    {
                                        paramaterNames.Add(parameterData.ParameterName, new List<ParameterData>());
                                    }

                                    AddIfNotContains(parameterData, paramaterNames[parameterData.ParameterName]);
                                }
                            }
                        }
                    }
                }

                // When anything was collected, a synthetic type-name entry (text parameter, string
                // storage) is added unless present. The dictionary is then rebuilt in key order,
                // so consumers see type name and parameters sorted together.
                if (paramaterNames != null && paramaterNames.Count > 0)
                {
                    if (!paramaterNames.ContainsKey(ModifyGlobalConstants.column_TypeName))
                    {
                        paramaterNames.Add(ModifyGlobalConstants.column_TypeName, new List<ParameterData>());

                        ParameterData paramaterVisibleData = new ParameterData(ModifyGlobalConstants.column_TypeName, StorageType.String, DisplayUnitType.DUT_METERS, ParameterType.Text, BuiltInParameterGroup.INVALID, BuiltInParameter.INVALID, "BID", false, false, true);

                        paramaterNames[ModifyGlobalConstants.column_TypeName].Add(paramaterVisibleData);
                    }

                    // The rebuilt dictionary is a new object assigned through ref, so the caller's
                    // reference changes.
                    paramaterNames = paramaterNames.OrderBy(x => x.Key).ToDictionary(k => k.Key, k => k.Value);
                }
            }
            catch
            {
                // Any failure, including a null family list, discards the result, and the caller's
                // dictionary reference becomes null.
                paramaterNames = null;
            }
        }

        /// <summary>
        /// Adds if not contains.
        /// </summary>
        /// <param name="paramInfo">The parameter information.</param>
        /// <param name="paramInfos">The parameter infos.</param>
        public static void AddIfNotContains(ParameterData paramInfo, List<ParameterData> paramInfos)
        {
            // Appends paramInfo unless the list already has an entry with the same built-in
            // storage type and parameter type. Name, group and value are not compared. For
            // example, a second String/Text entry is skipped, while a Double/Length entry is
            // added.
            try
            {
                if (paramInfo != null)
                {
                    if (paramInfos == null)
                    {
                        paramInfos = new List<ParameterData>();
                        paramInfos.Add(paramInfo);
                    }
                    else
                    {
                        bool add = true;

                        // The loop keeps scanning after a match; the outcome is the same, since
                        // add only ever changes to false.
                        foreach (ParameterData paramInfoTmp in paramInfos)
                        {
                            if (paramInfoTmp.BuiltInStorageType == paramInfo.BuiltInStorageType && paramInfoTmp.ParameterType == paramInfo.ParameterType)
                            {
                                add = false;
                            }
                        }

                        if (add)
                        {
                            paramInfos.Add(paramInfo);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Converts the parameter data to parameter info.
        /// </summary>
        /// <param name="parametersData">The parameters data.</param>
        /// <returns></returns>
        public static List<ParameterInfo> ConvertParameterDataToParameterInfo(List<ParameterData> parametersData)
        {
            // One ParameterInfo per ParameterData, in input order and without deduplication. A
            // null or empty list gives null. A null element throws at the first property read,
            // which is outside the guarded reads.
            if (parametersData != null && parametersData.Count > 0)
            {
                List<ParameterInfo> parameterInfos = new List<ParameterInfo>();

                foreach (ParameterData parameterData in parametersData)
                {
                    ParameterInfo parameter = new ParameterInfo();
                    parameter.Name = parameterData.ParameterName;
                    parameter.Group = parameterData.ParameterGroup;

                    // Each typed property read is guarded on its own, so one throwing getter
                    // leaves only that field at its ParameterInfo default.
                    try
                    {
                        parameter.ParameterType = parameterData.BuiltInParameterType;
                    }
                    catch
                    {
                    }

                    try
                    {
                        parameter.StorageType = parameterData.BuiltInStorageType;
                    }
                    catch
                    {
                    }
                    
                    try
                    {
                        parameter.Instance = parameterData.ParameterIsInstance;
                    }
                    catch
                    {
                    }

                    parameter.IsShared = parameterData.isShared;
                    parameter.IsReadOnly = parameterData.isReadOnly;

                    parameterInfos.Add(parameter);
                }

                return parameterInfos;
            }

            return null;
        }

        /// <summary>
        /// Gets all parameters from families.
        /// </summary>
        /// <param name="families">The families.</param>
        /// <returns></returns>
        public static Dictionary<string, ParameterInfo> GetAllParameterAsParameterInfo(List<oFamily> families)
        {
            // Produces one ParameterInfo per parameter name from the grouped data, using the first
            // variant of each name. Other storage or parameter type variants for the same name are
            // ignored. The synthetic type-name entry is included. The result is empty when no
            // family has parameters and null on an exception.
            try
            {
                Dictionary<string, List<ParameterData>> paramaterNames = new Dictionary<string, List<ParameterData>>();
                // May come back replaced by a key-sorted copy or by null, which is why the null
                // check follows.
                GetAllParameterNamesWithAllParameterDataForThem(families, ref paramaterNames);

                Dictionary<string, ParameterInfo> parameterInfos = new Dictionary<string, ParameterInfo>();

                if (paramaterNames != null)
                {
                    foreach (KeyValuePair<string, List<ParameterData>> kvp in paramaterNames)
                    {
                        if (kvp.Value != null && kvp.Value.Count > 0)
                        {
                            // Keys in the source dictionary are unique, so each name is added
                            // once.
                            if (!parameterInfos.ContainsKey(kvp.Key))
                            {
                                ParameterInfo parameter = new ParameterInfo();
                                parameter.Name = kvp.Key;
                                parameter.Group = kvp.Value[0].ParameterGroup;

                                try
                                {
                                    parameter.ParameterType = kvp.Value[0].BuiltInParameterType;
                                }
                                catch
                                {
                                }

                                try
                                {
                                    parameter.StorageType = kvp.Value[0].BuiltInStorageType;
                                }
                                catch
                                {
                                }

                                try
                                {
                                    parameter.Instance = kvp.Value[0].ParameterIsInstance;
                                }
                                catch
                                {
                                }

                                parameter.IsShared = kvp.Value[0].isShared;
                                parameter.IsReadOnly = kvp.Value[0].isReadOnly;

                                parameterInfos.Add(kvp.Key, parameter);
                            }
                        }
                    }
                }

                return parameterInfos;
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Maps a tree-configuration filter code to the matching family value. Unknown codes give
        /// null, which the tree groups under "&lt;Empty&gt;". A null code throws. For "mlFolder"
        /// the tree code then replaces this value with one path segment per level.
        /// </summary>
        internal static object GetValueByFilterName(string filterField, oFamily family)
        {
            object value = null;

            if (filterField.Equals("mlCategory"))
            {
                value = family.oCategory;
            }

            if (filterField.Equals("mlFolder"))
            {
                value = family.oFolderName;
            }

            if (filterField.Equals("mlUnitSystem"))
            {
                value = family.oUnitType;
            }

            if (filterField.Equals("mlInsertType"))
            {
                string insertType = family.oHostType;

                // The host type is rewritten into its localized "based" label. If that yields an
                // empty string, the raw host type is used instead.
                insertType = CorrectBasedMessage(insertType);

                if (string.IsNullOrEmpty(insertType))
                {
                    insertType = family.oHostType;
                }

                value = insertType;
            }

            if (filterField.Equals("mlOmniClassTitle"))
            {
                value = family.OmniClassTitle;
            }

            return value;
        }

        private static string CorrectBasedMessage(string insertType)
        {
            // Removes the first token from the semicolon-separated resource Parameter_Based that
            // occurs in the text, then appends the localized "messageBased" word after a space.
            // For example, with token X, "Face X" becomes "Face" plus the localized word. The
            // suffix is added even when no token matched. Null or empty input is returned
            // unchanged, as is the current text on any exception.
            try
            {
                if (!string.IsNullOrEmpty(insertType))
                {
                    string baseOn = Tallenex.Revit.SmartBrowser.Properties.Resources.Parameter_Based;
                    string[] basedOnValues = baseOn.Split(new char[]{ ';' });

                    foreach (string basedOnValue in basedOnValues)
                    {
                        if(!string.IsNullOrEmpty(basedOnValue))
                        {
                            if (insertType.Contains(basedOnValue.Trim()))
                            {
                                // Replace removes every occurrence of the matched token, and the
                                // search stops after the first token that matches. Matching is
                                // case-sensitive.
                                insertType = insertType.Replace(basedOnValue.Trim(), "");

                                break;
                            }
                        }
                    }

                    insertType = insertType.Trim() + " " + Localization.GetString("messageBased").Trim();
                }
            }
            catch
            {    
            }

            return insertType;            
        }

        /// <summary>
        /// Deletes the TMP specific folder.
        /// </summary>
        /// <param name="folderSpecific">The folder specific.</param>
        /// <param name="productFolder">The product folder.</param>
        /// <param name="subProductFolder">The sub product folder.</param>
        public static void DeleteTmpSpecificFolder(string folderSpecific, string productFolder, string subProductFolder)
        {
            // Resolves the folder under roaming application data and deletes it recursively if
            // present. With product and sub-product both given, the folder is
            // product\sub-product\SellImagesTmp and folderSpecific is ignored. Otherwise
            // folderSpecific is used. Path.Combine returns a rooted folderSpecific unchanged, so
            // an absolute path is deleted where it is. All errors are swallowed.
            try
            {
                string folderSpecificTmp = string.Empty;

                if (!string.IsNullOrEmpty(productFolder) && !string.IsNullOrEmpty(subProductFolder))
                {
                    folderSpecificTmp = Path.Combine(productFolder, subProductFolder);
                }

                if (!string.IsNullOrEmpty(folderSpecificTmp))
                {
                    folderSpecificTmp = Path.Combine(folderSpecificTmp, "SellImagesTmp");
                }

                string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

                if (string.IsNullOrEmpty(folderSpecificTmp))
                {
                    folderSpecificTmp = folderSpecific;
                }

                string tmpFolder = Path.Combine(appData, folderSpecificTmp);

                if (Directory.Exists(tmpFolder))
                {
                    Directory.Delete(tmpFolder, true);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Gets the XML file path.
        /// </summary>
        /// <param name="XMLFilePath">The XML file path.</param>
        public static void GetXMLFilePath(ref string XMLFilePath)
        {
            // Unlike GetXMLConfiguration, this reads the configured Path as a folder. The families
            // file is appended only when that folder exists. For example an existing "C:\Lib"
            // gives "C:\Lib\" plus the families file name. A Path pointing at an .xml file fails
            // Directory.Exists and falls back to the application-data file.
            Tallenex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields configurationFields = new Tallenex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields();

            try
            {
                configurationFields = (Tallenex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields)Tallenex.Revit.LE.Extentions.Utilities.ApplicationData.DeserializeXml(configurationFields.GetType(), "XMLDataLoadConfiguration.xml", Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_Product, Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_SubProduct);
            }
            catch
            {
                configurationFields = null;
            }

            // Computed up front so the missing-configuration case can return immediately with the
            // default file.
            string appFolder = Tallenex.Revit.LE.Extentions.Utilities.ApplicationData.GetFolderPath(Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_Product, Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_SubProduct);

            if (configurationFields == null)
            {
                XMLFilePath = Path.Combine(appFolder, Tallenex.Revit.SmartBrowser.Properties.Resources.SmartBrowser_FamiliesFile);

                return;
            }

            try
            {
                if (!string.IsNullOrEmpty(configurationFields.Path) && Directory.Exists(configurationFields.Path))
                {
                    appFolder = configurationFields.Path;
                    XMLFilePath = Path.Combine(appFolder, Tallenex.Revit.SmartBrowser.Properties.Resources.SmartBrowser_FamiliesFile);
                }
                else
                {
                    // Same default as above; repeated here so the ref output is always assigned on
                    // this branch.
                    appFolder = Tallenex.Revit.LE.Extentions.Utilities.ApplicationData.GetFolderPath(Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_Product, Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_SubProduct);
                    XMLFilePath = Path.Combine(appFolder, Tallenex.Revit.SmartBrowser.Properties.Resources.SmartBrowser_FamiliesFile);
                }
            }
            catch
            {
                // Any exception during the checks also ends with the default application-data
                // file.
                appFolder = Tallenex.Revit.LE.Extentions.Utilities.ApplicationData.GetFolderPath(Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_Product, Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_SubProduct);
                XMLFilePath = Path.Combine(appFolder, Tallenex.Revit.SmartBrowser.Properties.Resources.SmartBrowser_FamiliesFile);
            }
        }

        /// <summary>
        /// Gets the XML file path.
        /// </summary>
        public static void GetXMLFilePath(ref string XMLFilePath, ref bool _exportDWFX)
        {
            // Same folder resolution as the single-argument overload, plus the DWFX export flag. A
            // missing configuration means export is on.
            Tallenex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields configurationFields = new Tallenex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields();

            try
            {
                configurationFields = (Tallenex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields)Tallenex.Revit.LE.Extentions.Utilities.ApplicationData.DeserializeXml(configurationFields.GetType(), "XMLDataLoadConfiguration.xml", Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_Product, Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_SubProduct);
            }
            catch
            {
                configurationFields = null;
            }

            string appFolder = Tallenex.Revit.LE.Extentions.Utilities.ApplicationData.GetFolderPath(Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_Product, Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_SubProduct);

            if (configurationFields == null)
            {
                XMLFilePath = Path.Combine(appFolder, Tallenex.Revit.SmartBrowser.Properties.Resources.SmartBrowser_FamiliesFile);
                _exportDWFX = true;

                return;
            }

            try
            {
                try
                {
                    // The flag is read inside its own try. A read that throws leaves export on
                    // here, whereas the permission-checking variant below turns it off.
                    global::System.Boolean exportDWFXot = configurationFields.exportDWFX;

                    _exportDWFX = configurationFields.exportDWFX;
                }
                catch
                {
                    _exportDWFX = true;
                }

                if (!string.IsNullOrEmpty(configurationFields.Path) && Directory.Exists(configurationFields.Path))
                {
                    appFolder = configurationFields.Path;
                    XMLFilePath = Path.Combine(appFolder, Tallenex.Revit.SmartBrowser.Properties.Resources.SmartBrowser_FamiliesFile);
                }
                else
                {
                    appFolder = Tallenex.Revit.LE.Extentions.Utilities.ApplicationData.GetFolderPath(Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_Product, Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_SubProduct);
                    XMLFilePath = Path.Combine(appFolder, Tallenex.Revit.SmartBrowser.Properties.Resources.SmartBrowser_FamiliesFile);
                }
            }
            catch
            {
                appFolder = Tallenex.Revit.LE.Extentions.Utilities.ApplicationData.GetFolderPath(Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_Product, Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_SubProduct);
                XMLFilePath = Path.Combine(appFolder, Tallenex.Revit.SmartBrowser.Properties.Resources.SmartBrowser_FamiliesFile);
            }
        }

        /// <summary>
        /// Gets the XML file folder.
        /// </summary>
        /// <param name="initiaFolder">The initia folder.</param>
        public static void GetXMLFileFolder(ref string initiaFolder)
        {
            // Returns the folder itself rather than a file path: the configured Path when it is an
            // existing directory, otherwise the application-data folder.
            Tallenex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields configurationFields = new Tallenex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields();

            try
            {
                configurationFields = (Tallenex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields)Tallenex.Revit.LE.Extentions.Utilities.ApplicationData.DeserializeXml(configurationFields.GetType(), "XMLDataLoadConfiguration.xml", Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_Product, Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_SubProduct);
            }
            catch
            {
                configurationFields = null;
            }

            string appFolder = Tallenex.Revit.LE.Extentions.Utilities.ApplicationData.GetFolderPath(Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_Product, Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_SubProduct);

            if (configurationFields == null)
            {
                initiaFolder = appFolder;

                return;
            }

            if (!string.IsNullOrEmpty(configurationFields.Path) && Directory.Exists(configurationFields.Path))
            {
                initiaFolder = configurationFields.Path;
            }
            else
            {
                initiaFolder = appFolder;
            }            
        }

        /// <summary>
        /// Gets the XML file path bool.
        /// </summary>
        /// <param name="XMLFilePath">The XML file path.</param>
        /// <returns></returns>
        public static bool GetXMLFilePathBool(ref string XMLFilePath)
        {
            // Returns false, leaving XMLFilePath untouched, when there is no configuration, no
            // Path, or the Path is not an existing directory. Otherwise it sets the families file
            // inside that folder and returns true. There is no fallback to the application-data
            // folder, so callers can tell "not configured" apart.
            Tallenex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields configurationFields = new Tallenex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields();

            try
            {
                configurationFields = (Tallenex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields)Tallenex.Revit.LE.Extentions.Utilities.ApplicationData.DeserializeXml(configurationFields.GetType(), "XMLDataLoadConfiguration.xml", Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_Product, Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_SubProduct);
            }
            catch
            {
                configurationFields = null;
            }

            string appFolder = Tallenex.Revit.LE.Extentions.Utilities.ApplicationData.GetFolderPath(Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_Product, Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_SubProduct);

            if (configurationFields == null || (configurationFields != null && string.IsNullOrEmpty(configurationFields.Path)) || (configurationFields != null && !string.IsNullOrEmpty(configurationFields.Path) && !Directory.Exists(configurationFields.Path)))
            {
                return false;
            }

            appFolder = configurationFields.Path;
            XMLFilePath = Path.Combine(appFolder, Tallenex.Revit.SmartBrowser.Properties.Resources.SmartBrowser_FamiliesFile);

            return true;
        }

        /// <summary>
        /// Gets the XML file path with permission check.
        /// </summary>
        /// <param name="XMLFilePath">The XML file path.</param>
        public static void GetXMLFilePathWithPermissionCheck(ref string XMLFilePath)
        {
            // Same resolution as GetXMLFilePath, with a write-permission test on the configured
            // folder. When the folder cannot be used, a message explains why and the
            // application-data file is used instead.
            Tallenex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields configurationFields = new Tallenex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields();

            try
            {
                configurationFields = (Tallenex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields)Tallenex.Revit.LE.Extentions.Utilities.ApplicationData.DeserializeXml(configurationFields.GetType(), "XMLDataLoadConfiguration.xml", Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_Product, Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_SubProduct);
            }
            catch
            {
                configurationFields = null;
            }

            string appFolder = Tallenex.Revit.LE.Extentions.Utilities.ApplicationData.GetFolderPath(Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_Product, Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_SubProduct);

            if (configurationFields == null)
            {
                XMLFilePath = Path.Combine(appFolder, Tallenex.Revit.SmartBrowser.Properties.Resources.SmartBrowser_FamiliesFile);

                return;
            }

            try
            {
                // Starts true, so a missing folder is not reported as a permission problem.
                // Permission is tested only when the folder exists.
                bool hasPermission = true;

                if (!string.IsNullOrEmpty(configurationFields.Path) && Directory.Exists(configurationFields.Path))
                {
                    if (hasPermission)
                    {
                        hasPermission = Tallenex.Revit.LE.Extentions.Utilities.ApplicationData.CheckWritePermissionsInApplicationDataFolder(configurationFields.Path);
                    }
                }

                if (!string.IsNullOrEmpty(configurationFields.Path) && Directory.Exists(configurationFields.Path) && hasPermission != false)
                {
                    appFolder = configurationFields.Path;
                    XMLFilePath = Path.Combine(appFolder, Tallenex.Revit.SmartBrowser.Properties.Resources.SmartBrowser_FamiliesFile);
                }
                else
                {
                    // An existing but read-only folder gives the no-permissions message. A missing
                    // folder gives the folder-not-found message. Directory.Exists is false for an
                    // empty Path, so an empty setting also shows the not-found message with a
                    // blank folder.
                    if (Directory.Exists(configurationFields.Path) && !hasPermission)
                    {
                        MessageBox.Show(string.Format(Localization.GetString("messageNoPermissions"), configurationFields.Path, CurrentPackage.Package.DisplayName), CurrentPackage.Package.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }

                    if (!Directory.Exists(configurationFields.Path))
                    {
                        MessageBox.Show(string.Format(Localization.GetString("messageFolderNotFound"), configurationFields.Path, CurrentPackage.Package.DisplayName), CurrentPackage.Package.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }

                    // After any message, the application-data families file is used.
                    appFolder = Tallenex.Revit.LE.Extentions.Utilities.ApplicationData.GetFolderPath(Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_Product, Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_SubProduct);
                    XMLFilePath = Path.Combine(appFolder, Tallenex.Revit.SmartBrowser.Properties.Resources.SmartBrowser_FamiliesFile);
                }
            }
            catch
            {
                appFolder = Tallenex.Revit.LE.Extentions.Utilities.ApplicationData.GetFolderPath(Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_Product, Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_SubProduct);
                XMLFilePath = Path.Combine(appFolder, Tallenex.Revit.SmartBrowser.Properties.Resources.SmartBrowser_FamiliesFile);
            }
        }

        /// <summary>
        /// Gets the XML file path with permission check.
        /// </summary>
        /// <param name="XMLFilePath">The XML file path.</param>
        public static void GetXMLFilePathWithPermisionAndExportCheck(ref string XMLFilePath, ref bool exportDWFX)
        {
            // Combines the permission checks of GetXMLFilePathWithPermissionCheck with the export
            // flag. A missing configuration gives export on. A flag read that throws gives export
            // off.
            Tallenex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields configurationFields = new Tallenex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields();

            try
            {
                configurationFields = (Tallenex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields)Tallenex.Revit.LE.Extentions.Utilities.ApplicationData.DeserializeXml(configurationFields.GetType(), "XMLDataLoadConfiguration.xml", Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_Product, Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_SubProduct);
            }
            catch
            {
                configurationFields = null;
            }

            string appFolder = Tallenex.Revit.LE.Extentions.Utilities.ApplicationData.GetFolderPath(Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_Product, Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_SubProduct);

            if (configurationFields == null)
            {
                XMLFilePath = Path.Combine(appFolder, Tallenex.Revit.SmartBrowser.Properties.Resources.SmartBrowser_FamiliesFile);
                exportDWFX = true;

                return;
            }

            try
            {
                bool hasPermission = true;

                try
                {
                    global::System.Boolean exportDWFXot = configurationFields.exportDWFX;

                    exportDWFX = configurationFields.exportDWFX;
                }
                catch
                {
                    exportDWFX = false;
                }

                if (!string.IsNullOrEmpty(configurationFields.Path) && Directory.Exists(configurationFields.Path))
                {
                    if (hasPermission)
                    {
                        hasPermission = Tallenex.Revit.LE.Extentions.Utilities.ApplicationData.CheckWritePermissionsInApplicationDataFolder(configurationFields.Path);
                    }
                }

                if (!string.IsNullOrEmpty(configurationFields.Path) && Directory.Exists(configurationFields.Path) && hasPermission != false)
                {
                    appFolder = configurationFields.Path;
                    XMLFilePath = Path.Combine(appFolder, Tallenex.Revit.SmartBrowser.Properties.Resources.SmartBrowser_FamiliesFile);
                }
                else
                {
                    if (Directory.Exists(configurationFields.Path) && !hasPermission)
                    {
                        MessageBox.Show(string.Format(Localization.GetString("messageNoPermissions"), configurationFields.Path, CurrentPackage.Package.DisplayName), CurrentPackage.Package.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }

                    if (!Directory.Exists(configurationFields.Path))
                    {
                        MessageBox.Show(string.Format(Localization.GetString("messageFolderNotFound"), configurationFields.Path, CurrentPackage.Package.DisplayName), CurrentPackage.Package.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }

                    appFolder = Tallenex.Revit.LE.Extentions.Utilities.ApplicationData.GetFolderPath(Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_Product, Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_SubProduct);
                    XMLFilePath = Path.Combine(appFolder, Tallenex.Revit.SmartBrowser.Properties.Resources.SmartBrowser_FamiliesFile);
                }
            }
            catch
            {
                appFolder = Tallenex.Revit.LE.Extentions.Utilities.ApplicationData.GetFolderPath(Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_Product, Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_SubProduct);
                XMLFilePath = Path.Combine(appFolder, Tallenex.Revit.SmartBrowser.Properties.Resources.SmartBrowser_FamiliesFile);
            }
        }

        /// <summary>
        /// Initializes the parameters dt.
        /// </summary>
        /// <param name="parametersDT">The parameters dt.</param>
        public static void InitializeParametersDT(ref DataTable parametersDT)
        {
            // Replaces the caller's table with a new one whose column names are the keys used by
            // PopulateDataGridView and ColorInstanceParameters. Renaming a column here requires
            // the same change in both. The three hid columns carry row state and are hidden from
            // the user.
            parametersDT = new DataTable();
            parametersDT.Columns.Add("tdParameterName", typeof(string));
            parametersDT.Columns.Add("tdParameterGroup", typeof(string));
            parametersDT.Columns.Add("tdParameterValue", typeof(string));
            parametersDT.Columns.Add("tdParameterFormula", typeof(string));
            parametersDT.Columns.Add("tdParameterType", typeof(string));
            parametersDT.Columns.Add("tdParameterUnits", typeof(string));
            parametersDT.Columns.Add("hidIsInstance", typeof(bool));
            parametersDT.Columns.Add("hidIsShared", typeof(bool));
            // Typed column, so ColorInstanceParameters can cast the cell value straight back to
            // the comparison result.
            parametersDT.Columns.Add("hidComparisionResult", typeof(FamilyComparisionResult));
        }

        /// <summary>
        /// Populates the search fields.
        /// </summary>
        /// <param name="comboBoxFilterTerm">The combo box filter term.</param>
        /// <param name="comboBoxSearchType">Type of the combo box search.</param>
        /// <param name="comboBoxFilterTermAnd">The combo box filter term and.</param>
        /// <param name="comboBoxSearchTypeAnd">The combo box search type and.</param>
        public static void PopulateSearchFields(System.Windows.Forms.ComboBox comboBoxFilterTerm, System.Windows.Forms.ComboBox comboBoxSearchType, System.Windows.Forms.ComboBox comboBoxFilterTermAnd, System.Windows.Forms.ComboBox comboBoxSearchTypeAnd)
        {
            // Sets of localized strings; if two keys translate to the same text, only one entry
            // remains. Items are read back with ElementAt, that is, in the set's enumeration
            // order.
            HashSet<string> filterTermCmbBoxItems = new HashSet<string>()
            {
                Localization.GetString("comboBoxItemSearchFamilyName"), 
                Localization.GetString("comboBoxItemSearchFamilyType"), 
                Localization.GetString("comboBoxItemSearchParameterName"), 
                Localization.GetString("comboBoxItemSearchPrice"),
                Localization.GetString("columnHeaderVersion")
            };

            HashSet<string> searchTypeCmbBoxItems = new HashSet<string>()
            {        
                Localization.GetString("comboBoxItemSearchParameterValue")
            };

            HashSet<string> filterTermAndCmbBoxItems = new HashSet<string>()
            {
                Localization.GetString("comboBoxItemSearchContains"),
                Localization.GetString("comboBoxItemSearchEquals"),
                Localization.GetString("comboBoxItemSearchDoesNotEqual"),
                Localization.GetString("comboBoxItemSearchDoesNotContain"),
                Localization.GetString("comboBoxItemSearchBeginsWith"),
                Localization.GetString("comboBoxItemSearchDoesNotBeginWith"),
                Localization.GetString("comboBoxItemSearchEndsWith"),
                Localization.GetString("comboBoxItemSearchDoesNotEndWith") 
            };

            HashSet<string> searchTypeAndCmbBoxItems = new HashSet<string>()
            {
                Localization.GetString("comboBoxItemSearchContains"),
                Localization.GetString("comboBoxItemSearchEquals"),
                Localization.GetString("comboBoxItemSearchDoesNotEqual"),
                Localization.GetString("comboBoxItemSearchIsGreaterThan"),
                Localization.GetString("comboBoxItemSearchIsGreaterThanOrEqualsTo"),
                Localization.GetString("comboBoxItemSearchIsLessThan"),
                Localization.GetString("comboBoxItemSearchIsLessThanOrEqualsTo"),
                Localization.GetString("comboBoxItemSearchDoesNotContain"),
                Localization.GetString("comboBoxItemSearchBeginsWith"),
                Localization.GetString("comboBoxItemSearchDoesNotBeginWith"),
                Localization.GetString("comboBoxItemSearchEndsWith"),
                Localization.GetString("comboBoxItemSearchDoesNotEndWith") 
            };

            // SEARCH FIELDS
            if (comboBoxFilterTerm.Items.Count == 0)
            {
                // The first set goes to comboBoxSearchType, the second to comboBoxSearchTypeAnd,
                // and the comparison-operator sets go to comboBoxFilterTerm and
                // comboBoxFilterTermAnd. Only comboBoxFilterTerm being empty is tested, so
                // repeated calls add nothing once it is filled.
                for (int i = 0; i < filterTermCmbBoxItems.Count; i++)
                {
                    comboBoxSearchType.Items.Add(filterTermCmbBoxItems.ElementAt(i));
                }

                for (int i = 0; i < filterTermAndCmbBoxItems.Count; i++)
                {
                    comboBoxFilterTerm.Items.Add(filterTermAndCmbBoxItems.ElementAt(i));
                }

                for (int i = 0; i < searchTypeAndCmbBoxItems.Count; i++)
                {
                    comboBoxFilterTermAnd.Items.Add(searchTypeAndCmbBoxItems.ElementAt(i));
                }

                for (int i = 0; i < searchTypeCmbBoxItems.Count; i++)
                {
                    comboBoxSearchTypeAnd.Items.Add(searchTypeCmbBoxItems.ElementAt(i));
                }

                // SEARCH VALUES
                comboBoxSearchType.SelectedIndex = 0;
                // Every box has at least one item at this point, so selecting index 0 cannot fail.
                comboBoxFilterTerm.SelectedIndex = 0;

                comboBoxSearchTypeAnd.SelectedIndex = 0;
                comboBoxFilterTermAnd.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Updates the tree.
        /// </summary>
        /// <param name="families">The families.</param>
        /// <param name="XMLFilePath">The XML file path.</param>
        /// <param name="treeFamilies">The tree families.</param>
        /// <param name="treeViewFamilies">The tree view families.</param>
        /// <param name="pathIndex">Index of the path.</param>
        /// <param name="parentNode">The parent node.</param>
        /// <param name="cofiguration">The cofiguration.</param>
        public static void UpdateTree(ref Families families, string XMLFilePath, 
                                        ref Dictionary<System.Windows.Forms.TreeNode, List<oFamily>> treeFamilies,                                          
                                        ref System.Windows.Forms.TreeView treeViewFamilies, ref int pathIndex,
                                        ref System.Windows.Forms.TreeNode parentNode,
                                        TreeConfigurationSettings cofiguration,
                                        bool onlyUpdate)
        {   
            // A full refresh reloads the library from XMLFilePath and shows progress unless
            // progress is already visible or the ITX menu mode is on. With onlyUpdate, the current
            // families are regrouped as they are.
            if (!onlyUpdate)
            {
                if(families != null)
                { 
                    if(families.OFamily != null && families.OFamily.Count > 0)
                    {
                        // Clearing empties the existing Families object for any other code holding
                        // it, before the reference is replaced by the freshly loaded library.
                        families.OFamily.Clear();
                    }
                }                                
                else if (families == null)
                {
                    families = new Families();
                }

                // A null or empty load skips the rest, leaving the tree and node map as they were.
                families = Families.OpenFamiliesLibraryFromPath(XMLFilePath, true);

                if (!Progress.IsShown && !Tallenex.Revit.SmartBrowser.Applications.StartUp.ITXMenu)
                {
                    Progress.Show(false);
                }
            }

            if (families != null && families.OFamily != null && families.OFamily.Count > 0)
            {
                if (!onlyUpdate)
                {
                    families.OrderFamiliesByFolderParentName();
                }

                if (families != null && families.OFamily.Count > 0)
                {
                    // Nodes are built in an off-screen TreeView, then sorted and copied into the
                    // visible one. treeFamilies ends up mapping each leaf node to the families
                    // placed under it.
                    treeFamilies.Clear();
                    treeViewFamilies.Nodes.Clear();
                    treeViewFamilies.BeginUpdate();
                    System.Windows.Forms.TreeView treeViewTmp = new System.Windows.Forms.TreeView();                    
                    System.Windows.Forms.TreeNode rootNode = treeViewTmp.Nodes.Add(ParameterUtils.GlobalParameters.treeRootFamilies);

                    int familiesCount = families.OFamily.Count;
                    
                    for (int iF = 0; iF < familiesCount; iF++)
                    { 
                        oFamily oFamily = families.OFamily[iF];

                        // Families whose .rfa file is gone from disk are left out of the tree.
                        if(System.IO.File.Exists(oFamily.oPath))
                        {
                            System.Windows.Forms.TreeNode ultraParentNode = rootNode;

                            int pathLength = 0;
                            pathIndex = 0;
                            // Reset per family, so each family computes its own folder segments.
                            string pathRoot = string.Empty;
                            string[] pathToRoot = null;

                            // Each selected field adds one tree level, in configuration order,
                            // except "mlFolder", which adds one level per directory segment by
                            // revisiting the same index. For example, fields [mlCategory,
                            // mlFolder] with category "Doors" and family "C:\Lib\Doors\A.rfa" give
                            // root, then "Doors", then "Lib", then "Doors".
                            for (int i = 0; i < cofiguration.TreeConfigurationFields.Count; i++)
                            {
                                if (cofiguration.TreeConfigurationFields[i].FilterFieldSelected)
                                {
                                    System.Windows.Forms.TreeNode currentUltraNode = null;

                                    object value = GetValueByFilterName(cofiguration.TreeConfigurationFields[i].MlCode, oFamily);

                                    // Segments are extracted on the first folder level only. Later
                                    // passes for the same field reuse pathToRoot.
                                    if (cofiguration.TreeConfigurationFields[i].MlCode == "mlFolder" && string.IsNullOrEmpty(pathRoot) && pathToRoot == null)
                                    {
                                        ExtractPathPartsFromFamily(oFamily.oPath, ref pathLength, ref pathRoot, ref pathToRoot);
                                    }

                                    if (cofiguration.TreeConfigurationFields[i].MlCode == "mlFolder")
                                    {
                                        // Picks the next segment and advances. With ["Lib",
                                        // "Doors"], the first pass gives "Lib" and pathIndex 1,
                                        // the second gives "Doors" and pathIndex 2.
                                        value = pathToRoot[pathIndex];

                                        pathIndex++;
                                    }

                                    parentNode = null;

                                    // Folder nodes are tagged with the drive root plus the
                                    // segments so far. For example "mlFolder.C:\Lib", then
                                    // "mlFolder.C:\LibDoors". Equal folder names under different
                                    // parents therefore get different tags and are not merged.
                                    string mlCodeLocal = cofiguration.TreeConfigurationFields[i].MlCode;

                                    if (cofiguration.TreeConfigurationFields[i].MlCode == "mlFolder" && !string.IsNullOrEmpty(pathRoot))
                                    {
                                        mlCodeLocal += "." + pathRoot;

                                        mlCodeLocal = AddPathPartsForName(pathIndex, pathToRoot, mlCodeLocal);
                                    }
                                    
                                    // SearchForNode looks through the whole subtree below the
                                    // current node, not only its direct children. A match with the
                                    // same text and tag deeper down is reused as this level's
                                    // node.
                                    parentNode = SearchForNode(value, mlCodeLocal, ultraParentNode);

                                    if (parentNode != null)
                                    {
                                        currentUltraNode = parentNode;
                                    }

                                    if (currentUltraNode == null)
                                    {
                                        // Null or blank values are grouped under one "<Empty>"
                                        // node per parent and tag. The new node gets its tag
                                        // below, so later families with the same gap find it.
                                        if (value == null || String.IsNullOrEmpty(value.ToString()))
                                        {
                                            currentUltraNode = SearchForNode("<Empty>", mlCodeLocal, ultraParentNode);

                                            if (currentUltraNode == null)
                                            {
                                                currentUltraNode = ultraParentNode.Nodes.Add("<Empty>");
                                            }
                                        }                                            
                                        else
                                        {
                                            // Folder nodes also carry the tag as Name, which
                                            // DublicateNode copies along with Text and Tag.
                                            currentUltraNode = new System.Windows.Forms.TreeNode(value.ToString());

                                            if (cofiguration.TreeConfigurationFields[i].MlCode == "mlFolder")
                                            {
                                                currentUltraNode.Name = mlCodeLocal;
                                            }

                                            ultraParentNode.Nodes.Add(currentUltraNode);
                                        }

                                        if (cofiguration.TreeConfigurationFields[i].MlCode == "mlFolder")
                                        {
                                            currentUltraNode.Tag = mlCodeLocal;
                                        }
                                        else
                                        {
                                            currentUltraNode.Tag = cofiguration.TreeConfigurationFields[i].MlCode;
                                        }                                            
                                    }

                                    ultraParentNode = currentUltraNode;

                                    // Stepping i back repeats the folder field until every segment
                                    // has its own level. For two segments, i visits the folder
                                    // field twice.
                                    if (cofiguration.TreeConfigurationFields[i].MlCode == "mlFolder" && pathIndex < pathLength)
                                    {
                                        i--;
                                    }
                                }
                            }

                            // The family is attached to the deepest node reached. With no selected
                            // fields, that is the root.
                            if (!treeFamilies.ContainsKey(ultraParentNode))
                            {
                                treeFamilies.Add(ultraParentNode, new List<oFamily>());
                            }

                            treeFamilies[ultraParentNode].Add(oFamily);                                                               
                        }
                    }

                    if(treeViewTmp != null && treeViewTmp.Nodes != null && treeViewTmp.Nodes.Count > 0)
                    {
                        // Sorts the off-screen tree by node text, then copies it from the root.
                        // The copies get their own node map, because the original nodes belong to
                        // the temporary view that is disposed next.
                        treeViewTmp.Sort();

                        Dictionary<System.Windows.Forms.TreeNode, List<oFamily>> treeFamiliesDublicated = new Dictionary<System.Windows.Forms.TreeNode, List<oFamily>>();

                        System.Windows.Forms.TreeNode newNode = DublicateNode(treeViewTmp.Nodes[0], treeFamilies, ref treeFamiliesDublicated);

                        if (newNode != null)
                        {
                            treeViewFamilies.Nodes.Add(newNode);
                            // The map is swapped for one keyed by the copied nodes, since the
                            // visible tree holds only copies.
                            treeFamilies = treeFamiliesDublicated;
                        }

                        treeViewTmp.Dispose();
                    }                    

                    treeViewFamilies.EndUpdate();

                    // When some family was placed, the root is selected and expanded and icons are
                    // assigned. Otherwise the map and the view are emptied, which happens when
                    // every family file is missing from disk.
                    if (treeFamilies != null && treeFamilies.Count > 0)
                    {
                        treeViewFamilies.SelectedNode = treeViewFamilies.Nodes[0];
                        treeViewFamilies.Nodes[0].Expand();
                        CommonFunctions.SetImages(treeViewFamilies.Nodes[0]);
                    }
                    else
                    {
                        if (treeFamilies != null)
                        {
                            try
                            {
                                treeFamilies.Clear();
                            }
                            catch
                            {
                            }
                        }

                        try
                        {
                            treeViewFamilies.Nodes.Clear();
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Dublicates the node.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns></returns>
        public static System.Windows.Forms.TreeNode DublicateNode(System.Windows.Forms.TreeNode node, Dictionary<System.Windows.Forms.TreeNode, List<oFamily>> treeFamilies, ref Dictionary<System.Windows.Forms.TreeNode, List<oFamily>> treeFamiliesDublicated)
        {
            // Deep-copies a node's Text, Name and Tag (as a string) and, recursively, its
            // children. Each copy that stands for a family-holding original gets that original's
            // families in a new list under the copy as key. Image indexes are not copied;
            // SetImages assigns them afterwards.
            System.Windows.Forms.TreeNode newNode = new System.Windows.Forms.TreeNode(node.Text);
            newNode.Name = node.Name;

            if (node.Tag != null)
            {
                try
                {
                    newNode.Tag = node.Tag.ToString();
                }
                catch
                {
                }
            }

            try
            {
                if (treeFamilies.ContainsKey(node))
                {
                    if (!treeFamiliesDublicated.ContainsKey(newNode))
                    {
                        treeFamiliesDublicated.Add(newNode, new List<oFamily>());
                    }

                    treeFamiliesDublicated[newNode].AddRange(treeFamilies[node]);                    
                }
            }
            catch
            {
            }

            if (node.Nodes != null && node.Nodes.Count > 0)
            {
                foreach (System.Windows.Forms.TreeNode childNode in node.Nodes)
                {
                    System.Windows.Forms.TreeNode returnNode = DublicateNode(childNode, treeFamilies, ref treeFamiliesDublicated);

                    newNode.Nodes.Add(returnNode);
                }
            }

            return newNode;
        }

        /// <summary>
        /// Adds the path parts for name.
        /// </summary>
        /// <param name="pathIndex">Index of the path.</param>
        /// <param name="pathToRoot">The path to root.</param>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        private static string AddPathPartsForName(int pathIndex, string[] pathToRoot, string name)
        {
            // Concatenates the first pathIndex segments onto name with no separators. For example
            // pathIndex 2 with ["Lib", "Doors"] appends "LibDoors".
            for (int i = 0; i < pathIndex; i++)
            {
                name += pathToRoot[i];
            }

            return name;
        }

        /// <summary>
        /// Extracts the path parts from family.
        /// </summary>
        /// <param name="familyPath">The family path.</param>
        /// <param name="pathLenght">The path lenght.</param>
        /// <param name="pathRoot">The path root.</param>
        /// <param name="pathToRoot">The path to root.</param>
        private static void ExtractPathPartsFromFamily(string familyPath, ref int pathLenght, ref string pathRoot, ref string[] pathToRoot)
        {
            //Extract pathparts from family
            pathRoot = Path.GetPathRoot(Path.GetDirectoryName(familyPath));

            // Removes every occurrence of the root string from the directory. For "C:\Lib\Doors"
            // with root "C:\" this leaves "Lib\Doors". A UNC root leaves a leading backslash,
            // which the next step strips.
            string directoryOfFamily = Path.GetDirectoryName(familyPath).Replace(pathRoot, "");

            if(directoryOfFamily.StartsWith("\\"))
            {
                directoryOfFamily = directoryOfFamily.Substring(1);
            }

            // A family stored directly in a drive root yields a single empty segment, which the
            // tree shows as "<Empty>".
            pathToRoot = directoryOfFamily.Split(new char[] { '\\' });
            pathLenght = pathToRoot.Length;
        }

        /// <summary>
        /// Searches for node.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="mlCode">The ml code.</param>
        /// <param name="node">The node.</param>
        /// <returns></returns>
        public static System.Windows.Forms.TreeNode SearchForNode(object value, string mlCode, System.Windows.Forms.TreeNode node)
        {
            // Depth-first and post-order: children are searched before the node itself, and the
            // first match is returned. object.Equals against Text matches only a string value with
            // the same content. mlCode.Equals(Tag) matches only a string tag with the same
            // content, so the untagged root never matches.
            System.Windows.Forms.TreeNode result = null;

            foreach (System.Windows.Forms.TreeNode childNode in node.Nodes)
            {
                System.Windows.Forms.TreeNode returnNode = SearchForNode(value, mlCode, childNode);

                if (returnNode != null)
                {
                    result = returnNode;

                    return result;
                }
            }

            if (object.Equals(value, node.Text) && mlCode.Equals(node.Tag))
            {
                if (mlCode.StartsWith("mlFolder"))
                {
                    if (node.Tag.ToString() == mlCode)
                    {
                        result = node;
                    }
                }
                else
                {
                    result = node;
                }
            }

            return result;
        }

        /// <summary>
        /// Sets the images.
        /// </summary>
        /// <param name="rootNode">The root node.</param>
        public static void SetImages(System.Windows.Forms.TreeNode rootNode)
        {
            // Post-order walk setting ImageIndex 0 on folder-tagged and untagged nodes (the root),
            // and 1 on nodes of every other field.
            foreach (System.Windows.Forms.TreeNode node in rootNode.Nodes)
            {
                SetImages(node);
            }

            if (rootNode.Tag == null || (rootNode.Tag != null && rootNode.Tag.ToString().StartsWith("mlFolder")))
            {
                rootNode.ImageIndex = 0;
            }
            else
            {
                if (rootNode.Tag != null && !rootNode.Tag.ToString().StartsWith("mlFolder"))
                {
                    rootNode.ImageIndex = 1;
                }
            }
        }

        public static void PopulateDataGridView(ref DataTable parametersDT, ComboBox comboBoxType, Dictionary<string, List<ParameterData>> CurrentFamilyTypesParameters, DataGridView dataGridViewParameters, bool FamilyReloadMode)
        {
            // Rows are cleared before the type is read, so an unknown or empty type leaves the
            // table empty.
            parametersDT.Rows.Clear();

            string typeName = string.Empty;

            if (comboBoxType.Items.Count > 0)
            {
                typeName = comboBoxType.SelectedItem.ToString();
            }

            // Requires a non-empty type name with at least one parameter. For example, a combo
            // with no items gives an empty name and no rows.
            if (CurrentFamilyTypesParameters.ContainsKey(typeName) && !string.IsNullOrEmpty(typeName) &&  CurrentFamilyTypesParameters[typeName].Count > 0)
            {
                // Rows are listed alphabetically by parameter name, whatever order the family
                // stored them in.
                List<ParameterData> ordered = CurrentFamilyTypesParameters[typeName].OrderBy(x => x.ParameterName).ToList();

                foreach (ParameterData parameterData in ordered)
                {
                    DataRow dataRow = parametersDT.NewRow();

                    dataRow["tdParameterName"] = parameterData.ParameterName;
                    dataRow["tdParameterGroup"] = parameterData.ParameterGroup;
                    dataRow["tdParameterValue"] = parameterData.ParameterValue;
                    dataRow["tdParameterFormula"] = parameterData.Formula;
                    dataRow["tdParameterType"] = parameterData.ParameterType;
                    dataRow["tdParameterUnits"] = parameterData.ParameterUnits;

                    dataRow["hidIsInstance"] = parameterData.ParameterIsInstance;
                    dataRow["hidIsShared"] = parameterData.isShared;

                    dataRow["hidComparisionResult"] = parameterData.comparisionResult;

                    parametersDT.Rows.Add(dataRow);
                }
            }

            // Binding and colouring happen only when rows were produced. Otherwise the grid keeps
            // its current data source, which shows no rows if it is already this cleared table.
            if (CurrentFamilyTypesParameters.ContainsKey(typeName) && !string.IsNullOrEmpty(typeName) && CurrentFamilyTypesParameters[typeName].Count > 0)
            {
                dataGridViewParameters.DataSource = parametersDT;
                ColorInstanceParameters(dataGridViewParameters, FamilyReloadMode);
            }
        }        

        /// <summary>
        /// Colors the instance parameters.
        /// </summary>
        /// <param name="dataGridViewParameters">The data grid view parameters.</param>
        public static void ColorInstanceParameters(DataGridView dataGridViewParameters, bool FamilyReloadMode)
        {
            // Headers are localized and the hid state columns hidden only when the grid has rows.
            // The column names must match InitializeParametersDT.
            if (dataGridViewParameters != null && dataGridViewParameters.RowCount > 0)
            {
                dataGridViewParameters.Columns["tdParameterName"].HeaderText = Localization.GetString("columnHeaderParameterName");
                dataGridViewParameters.Columns["tdParameterValue"].HeaderText = Localization.GetString("columnHeaderParameterValue");
                dataGridViewParameters.Columns["tdParameterFormula"].HeaderText = Localization.GetString("columnHeaderFormula");
                dataGridViewParameters.Columns["tdParameterGroup"].HeaderText = Localization.GetString("columnHeaderParameterGroup");
                dataGridViewParameters.Columns["tdParameterUnits"].HeaderText = Localization.GetString("columnHeaderParameterUnits");
                dataGridViewParameters.Columns["tdParameterType"].HeaderText = Localization.GetString("columnHeaderParameterType");
                dataGridViewParameters.Columns["hidIsInstance"].Visible = false;
                dataGridViewParameters.Columns["hidIsShared"].Visible = false;
                dataGridViewParameters.Columns["hidComparisionResult"].Visible = false;
            }

            if (dataGridViewParameters != null && dataGridViewParameters.RowCount > 0)
            {
                for (int i = 0; i < dataGridViewParameters.Rows.Count; i++)
                {
                    try
                    {
                        // Type (non-instance) parameters get a dark-gray value cell. A DBNull flag
                        // fails the cast and is skipped by the catch.
                        if (!(bool)dataGridViewParameters.Rows[i].Cells["hidIsInstance"].Value)
                        {
                            dataGridViewParameters.Rows[i].Cells["tdParameterValue"].
                                Style.BackColor = System.Drawing.Color.DarkGray;
                        }
                    }
                    catch
                    {
                    }

                    try
                    {
                        // Shared parameters are marked on the name cell with the shared-parameter
                        // colour.
                        if ((bool)dataGridViewParameters.Rows[i].Cells["hidIsShared"].Value)
                        {
                            dataGridViewParameters.Rows[i].Cells["tdParameterName"].
                                Style.BackColor = ModifyGlobalConstants.color_sharedParameter;
                        }
                    }
                    catch
                    {
                    }

                    // In reload mode the comparison result drives the colouring. A missing
                    // parameter paints all six visible cells, overriding the colours set above.
                    // Otherwise only the cells tied to each reported difference are painted.
                    if (FamilyReloadMode && dataGridViewParameters.Rows[i].Cells["hidComparisionResult"].Value != DBNull.Value)
                    {
                        try
                        {
                            FamilyComparisionResult parameterCompareResult =
                            (FamilyComparisionResult)dataGridViewParameters.Rows[i].
                            Cells["hidComparisionResult"].Value;

                            if (parameterCompareResult != null)
                            {
                                if (parameterCompareResult.differentParameterNotFound)
                                {
                                    dataGridViewParameters.Rows[i].Cells["tdParameterName"].
                                        Style.BackColor = ModifyGlobalConstants.color_missingParameter;

                                    dataGridViewParameters.Rows[i].Cells["tdParameterValue"].
                                        Style.BackColor = ModifyGlobalConstants.color_missingParameter;

                                    dataGridViewParameters.Rows[i].Cells["tdParameterFormula"].
                                        Style.BackColor = ModifyGlobalConstants.color_missingParameter;

                                    dataGridViewParameters.Rows[i].Cells["tdParameterGroup"].
                                        Style.BackColor = ModifyGlobalConstants.color_missingParameter;

                                    dataGridViewParameters.Rows[i].Cells["tdParameterUnits"].
                                        Style.BackColor = ModifyGlobalConstants.color_missingParameter;

                                    dataGridViewParameters.Rows[i].Cells["tdParameterType"].
                                        Style.BackColor = ModifyGlobalConstants.color_missingParameter;
                                }
                                else
                                {
                                    // An instance or shared difference both mark the value cell. A
                                    // shared difference also marks the name cell.
                                    if (parameterCompareResult.differentIsInstance || parameterCompareResult.differentIsShared)
                                    {
                                        dataGridViewParameters.Rows[i].Cells["tdParameterValue"].
                                            Style.BackColor = ModifyGlobalConstants.color_missingParameter;
                                    }

                                    if (parameterCompareResult.differentIsShared)
                                    {
                                        dataGridViewParameters.Rows[i].Cells["tdParameterName"].
                                            Style.BackColor = ModifyGlobalConstants.color_missingParameter;
                                    }

                                    if (parameterCompareResult.differentParameterGroup)
                                    {
                                        dataGridViewParameters.Rows[i].Cells["tdParameterGroup"].
                                            Style.BackColor = ModifyGlobalConstants.color_missingParameter;
                                    }

                                    if (parameterCompareResult.differentParameterType)
                                    {
                                        dataGridViewParameters.Rows[i].Cells["tdParameterType"].
                                            Style.BackColor = ModifyGlobalConstants.color_missingParameter;
                                    }
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Export Png pictures for family.
        /// </summary>
        /// <param name="doc">The document.</param>
        /// <param name="size">The size in pixels.</param>
        public static Image ExportImageWithApi(Document doc, int size)
        {
            // Exports the visible region of the current view as a lossless JPEG at 72 DPI, scaled
            // by the requested pixel size, into a timestamp-named temporary file. The file is read
            // back as a 128 by 128 thumbnail and then deleted. The returned image is always that
            // size, whatever size was passed.
            string fileName = ApplicationData.GetFileName(CgTraderWeb.Functions.GetTimestampWithMiliseconds(DateTime.Now), ApplicationData.FileExistsAction.Delete);

            ImageExportOptions imgExportOptions = new ImageExportOptions();
            imgExportOptions.ExportRange = ExportRange.VisibleRegionOfCurrentView;
            imgExportOptions.FilePath = fileName;
            imgExportOptions.ZoomType = ZoomFitType.FitToPage;
            imgExportOptions.ImageResolution = ImageResolution.DPI_72;
            imgExportOptions.ShadowViewsFileType = ImageFileType.JPEGLossless;
            imgExportOptions.HLRandWFViewsFileType = ImageFileType.JPEGLossless;

            imgExportOptions.PixelSize = size;

            doc.ExportImage(imgExportOptions);

            imgExportOptions.Dispose();

            // The image is produced from the temporary file before deletion, so the deletion on
            // the next step does not affect the returned thumbnail.
            Image image = AcListView.ThumbnailExtractor.ImageFromFile(fileName, new System.Drawing.Size(128, 128));

            InputOutputUtilities.DeleteFile(fileName);

            return image;
        }

        /// <summary>
        /// Export DWGX for family.
        /// </summary>
        /// <param name="family">The family.</param>
        /// <param name="familyDocument">The family document.</param>
        /// <param name="readParamsTransaction">The read params transaction.</param>
        public static void ExportDWFXFileForFamily(oFamily family, Document familyDocument, Transaction readParamsTransaction, string fileName, string name, string folder, int familiesCountTmp, string dwfxFileName = "")
        {
            // Adds a 0.01-foot model line (Revit internal units) at a point on existing geometry,
            // or at the origin, in the family document. It commits so the line is kept, then
            // exports every printable view into one merged DWFX. The transaction passed in must
            // already be started and is left started. The caller's later rollback therefore cannot
            // remove the committed lines.
            Autodesk.Revit.Creation.FamilyItemFactory factory = familyDocument.FamilyCreate;

            XYZ pt1 = new XYZ(0.0, 0.0, 0.0);
            XYZ pt2 = new  XYZ(0.01, 0.0, 0.0);

            // Replaces the default points with a point on the first face edge found plus a 0.01
            // offset in X. If no face is found the defaults stay.
            GetPointOfAnyFaceInFamilyDocument(familyDocument, ref pt1, ref pt2);

            if(pt1 == null)
            {
                pt1 = new XYZ(0.0, 0.0, 0.0);
            }

            if (pt2 == null)
            {
                XYZ pt2tmp = new XYZ(0.01, 0.0, 0.0);
            }

            // Points closer than 0.01 would give a degenerate line, so both are reset to the
            // origin pair. An offset that rounds just below 0.01 also triggers the reset.
            if (pt1.DistanceTo(pt2) < 0.01)
            {
                pt1 = new XYZ(0.0, 0.0, 0.0);
                pt2 = new XYZ(0.01, 0.0, 0.0);
            }

            Autodesk.Revit.Creation.Application appCreator = familyDocument.Application.Create;
            // A bound line on a horizontal plane through pt1, so the sketch plane contains the
            // curve.
            Line line = appCreator.NewLine(pt1, pt2, true);
            Curve curve = line;
            Plane plane = appCreator.NewPlane(XYZ.BasisZ, pt1);

            SketchPlane sketchPlane = null;

            bool sketchPlaneCreated = false;

            // A sketch plane that cannot be created is only logged against the family file and
            // count. Views are still exported, just without the added curve.
            try
            {
                sketchPlane = factory.NewSketchPlane(plane);
                sketchPlaneCreated = true;
            }
            catch (Exception ex)
            {                
                try
                {
                    string message = "Skech Plane Creation Error. " + ex.Message;
                    LoggingUtilities.WriteToLogFile(message, fileName, familiesCountTmp);
                }
                catch
                {
                }
            }

            ViewSet viewsToExport = new ViewSet();

            FilteredElementCollector views = new FilteredElementCollector(familyDocument).
                OfClass(typeof(View));

            views.ToElements();

            // Only printable views are exported. Each 3D view in the loop adds and commits another
            // curve, so several 3D views give several curves.
            foreach (Element view in views)
            {                
                View viewTemp = (View)view;

                if (viewTemp.CanBePrinted)
                {
                    if (viewTemp is View3D && sketchPlaneCreated)
                    {
                        if (sketchPlaneCreated)
                        {
                            try
                            {
                                factory.NewModelCurve(curve, sketchPlane);

                                // Commit then immediate restart keeps the transaction open for the
                                // caller, while the curve is already part of the document.
                                readParamsTransaction.Commit();

                                // restart transaction
                                readParamsTransaction.Start(ConfigAppDomain.GetComponentDisplayName());
                            }
                            catch (Exception ex)
                            {
                                try
                                {
                                    string message = "Model Curve Creation Error. " + ex.Message;
                                    LoggingUtilities.WriteToLogFile(message, fileName, familiesCountTmp);
                                }
                                catch
                                {
                                }
                            }
                        }                        
                    }
                    viewsToExport.Insert(viewTemp);
                }
            }

            try
            {
                // The folder is concatenated directly with the name, so it must end with a
                // separator. A non-blank dwfxFileName overrides the target.
                string dwfxFile = folder + name + ".dwfx";

                if(!string.IsNullOrEmpty(dwfxFileName.Trim()))
                {
                    dwfxFile = dwfxFileName;
                }

                // An existing DWFX file is not re-exported. The family still gets its path
                // recorded below.
                if (!File.Exists(dwfxFile))
                {
                    DWFXExportOptions dwfxOptions = new DWFXExportOptions();
                    dwfxOptions.MergedViews = true;
                    dwfxOptions.ImageQuality = DWFImageQuality.High;

                    familyDocument.Export(folder, name, viewsToExport, dwfxOptions);
                }

                // Set only when no exception occurred; a failed export is logged and leaves
                // oPathDWFX unchanged.
                family.oPathDWFX = dwfxFile;
            }
            catch (Exception ex)
            {
                try
                {
                    string message = "DWFX Export Error. " + ex.Message;
                    LoggingUtilities.WriteToLogFile(message, fileName, familiesCountTmp);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Gets the point of any face in family document.
        /// </summary>
        /// <param name="familyDocument">The family document.</param>
        /// <param name="p1">The p1.</param>
        /// <param name="p2">The p2.</param>
        public static void GetPointOfAnyFaceInFamilyDocument(Document familyDocument, 
            ref XYZ p1, ref XYZ p2)
        {
            // Scans non-type, view-independent elements for the first face with edge points. It
            // sets p1 to the first edge point and p2 to a point 0.01 further in X. Failures on one
            // element are swallowed and the scan moves on. If nothing qualifies, p1 and p2 keep
            // the caller's values; an outer failure resets them to the origin pair.
            try
            {
                FilteredElementCollector collector = new FilteredElementCollector(familyDocument);
                collector.WhereElementIsNotElementType().
                WhereElementIsViewIndependent();

                if (collector != null && collector.Count() > 0)
                {
                    foreach (Element familyElement in collector)
                    {
                        if (familyElement != null)
                        {
                            try
                            {
                                bool pointOk = false;
                                List<Face> faces = MyGeometry.GetFacesAll(familyElement);

                                if (faces != null && faces.Count > 0)
                                {
                                    foreach (Face face in faces)
                                    {
                                        List<XYZ> edgePoints = MyGeometry.GetPointsOfFaceEadges(face);

                                        if (edgePoints != null && edgePoints.Count > 0)
                                        {
                                            p1 = edgePoints[0];
                                            p2 = new XYZ(edgePoints[0].X + 0.010, edgePoints[0].Y, edgePoints[0].Z);

                                            pointOk = true;

                                            break;
                                        }
                                    }
                                }

                                if (pointOk)
                                {
                                    break;
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                    collector.Dispose();
                }
            }
            catch
            {
                p1 = new XYZ(0.0, 0.0, 0.0);
                p2 = new XYZ(0.01, 0.0, 0.0);
            }
        }

        /// <summary>
        /// Export DWFX for family 
        /// </summary>
        /// <param name="family">The family.</param>
        /// <param name="commandData">The commandData.</param>
        public static void ExportDWFXFileForFamily(oFamily family, Autodesk.Revit.UI.ExternalCommandData commandData)
        {
            // For "C:\Lib\Door.rfa" the target becomes "C:\Lib\Door.rfa.dwfx", name is "Door.rfa"
            // and pathWithoutName is "C:\Lib\". Folder plus name plus ".dwfx" in the export
            // routine then gives the same target.
            string DWFXfileName = family.oPath + ".dwfx";
            string[] pathNamePart = family.oPath.Split(new char[] { '\\' });
            string name = pathNamePart[pathNamePart.Length - 1];
            string folder = pathNamePart[pathNamePart.Length - 2];
            name.Replace(".rfa", string.Empty);

            // Replace removes every occurrence of the file name in the path, not only the final
            // segment.
            string pathWithoutName = family.oPath.ToString().Replace(name, string.Empty);
            Document familyDocument = commandData.Application.Application.OpenDocumentFile(family.oPath);            
            Transaction readParamsTransaction = new Transaction(familyDocument);

            // The failure preprocessor handles warnings raised while curves are added and
            // committed. Clearing after rollback drops any failures left when the transaction is
            // undone.
            FailureHandlingOptions failOpt = readParamsTransaction.GetFailureHandlingOptions();

            failOpt.SetFailuresPreprocessor(new FailureManager());
            failOpt.SetClearAfterRollback(true);

            readParamsTransaction.SetFailureHandlingOptions(failOpt);

            // start transaction
            readParamsTransaction.Start(ConfigAppDomain.GetComponentDisplayName());//transaction read params 

            try
            {
                // The family path doubles as the log file name and the count is fixed at 1 for log
                // entries.
                ExportDWFXFileForFamily(family, familyDocument, readParamsTransaction, family.oPath, name, pathWithoutName, 1, DWFXfileName);

                // The document is closed without saving, and only while the transaction is still
                // started, which is the state the export routine leaves it in.
                if (readParamsTransaction != null && readParamsTransaction.GetStatus() == TransactionStatus.Started)
                {
                    readParamsTransaction.RollBack();
                    familyDocument.Close(false);
                }
            }
            catch
            {
                if (readParamsTransaction != null && readParamsTransaction.GetStatus() == TransactionStatus.Started)
                {
                    readParamsTransaction.RollBack();
                    familyDocument.Close(false);
                }
            }
        }

        /// <summary>
        /// Creates the PNG with thumbnail creator.
        /// </summary>
        /// <param name="thumCreator">The thum creator.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="fileNamePng">The file name PNG.</param>
        /// <param name="pngCreated">if set to <c>true</c> [PNG created].</param>
        public static void CreatePngWithThumbnailCreator(ThumbnailCreator.ThumbnailCreator thumCreator, string fileName, string fileNamePng, bool pngCreated, int familiesCountTmp)
        {
            // Writes a PNG thumbnail when the PNG file is missing or the caller reports none was
            // created yet. Thumbnail errors and outer errors are written to the log and never
            // rethrown.
            try
            {
                if (!File.Exists(fileNamePng) || !pngCreated)
                {
                    try
                    {
                        Bitmap thumbnail = thumCreator.GetThumbNail(fileName);
                        thumbnail.Save(fileNamePng, System.Drawing.Imaging.ImageFormat.Png);
                    }
                    catch (Exception ex)
                    {
                        try
                        {
                            string message = "Thumbnail creation error. " + ex.Message;
                            LoggingUtilities.WriteToLogFile(message, fileName, familiesCountTmp);
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch (Exception exTmp2)
            {
                try
                {
                    string message = exTmp2.Message;
                    LoggingUtilities.WriteToLogFile(message, fileName, familiesCountTmp);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Creates the PNG from ole storage.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="fileNamePng">The file name PNG.</param>
        /// <param name="pngCreated">if set to <c>true</c> [PNG created].</param>
        public static bool CreatePngFromOleStorage(string fileName, string fileNamePng, bool pngCreated, ref string version, bool update = false)
        {
            // Reads the preview image and Revit build string stored in the family file's
            // structured storage. It saves the image as PNG when an image exists and the file's
            // last write time passes the year-and-month cutoff in the condition below. The build
            // string is returned through version even when no PNG is written.
            try
            {
                OleStorage oleStorage = new OleStorage(fileName);
                System.Drawing.Image image = oleStorage.OpenStructuredStorageFile();
                version = oleStorage.RevitBuild;

                // The file's last write time, not its content, decides whether its stored preview
                // is used.
                DateTime lastModifiedDate = File.GetLastWriteTime(fileName);

                try
                {
                    if (image != null)
                    {
                        if (lastModifiedDate.Year > 2007 || (lastModifiedDate.Year == 2007 && lastModifiedDate.Month > 9))
                        {
                            // A Bitmap copy is made before the source image is disposed, so the
                            // saved PNG does not depend on the disposed image.
                            Bitmap thumbnail = new Bitmap(image);
                            
                            if (thumbnail != null)
                            {
                                // With update set, an existing PNG is deleted first, so the new
                                // preview replaces it.
                                if(update && File.Exists(fileNamePng))
                                {
                                    InputOutputUtilities.DeleteFile(fileNamePng);
                                }

                                try
                                {
                                    image.Dispose();
                                }
                                catch
                                {
                                }

                                thumbnail.Save(fileNamePng, System.Drawing.Imaging.ImageFormat.Png);

                                // Success is judged by the file existing after Save. A missing
                                // image or an older file returns pngCreated exactly as the caller
                                // passed it.
                                if (File.Exists(fileNamePng))
                                {
                                    pngCreated = true;
                                }
                            }
                        }
                    }
                }
                catch
                {
                    // Any failure while saving, or while opening the storage, reports false,
                    // whatever the caller passed.
                    pngCreated = false;
                }
            }
            catch
            {
                pngCreated = false;
            }

            return pngCreated;
        }
    }
}
