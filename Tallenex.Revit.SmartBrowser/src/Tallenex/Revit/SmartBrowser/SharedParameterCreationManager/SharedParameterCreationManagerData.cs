/*
 * Loads a Revit shared parameter file and turns its definitions into a DataTable for choosing
 * parameters to create, and can also write such a table out as comma-separated text. The
 * constructor points the application's shared parameter file setting at the given path, opens the
 * file and stores the outcome in goodFormat. ToDataTable then walks every group and definition and
 * adds one row per definition. When the table is built for the modify-families path under
 * StartUp.Pro, the extra unit and storage columns are filled by creating the parameter on Project
 * Information inside a transaction that is rolled back afterwards. Unit results are cached per
 * parameter-type label across rows, so a successful probe is not repeated for the same type.
 */
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Common.Controls.DataReader;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.SmartBrowser;
using Tallenex.Revit.SmartBrowser.Applications;
using Tallenex.Revit.SmartBrowser.ModifyManager;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Mui;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Linq;

namespace Tallenex.Revit.SmartBrowser.SharedParameterCreationManager
{
    public class SharedParameterCreationManagerData
    {
        private Dictionary <String, int> parameterIndex;
        /// <summary>
        /// The string indexer reads this dictionary, so looking up a key that is not present throws
        /// KeyNotFoundException.
        /// </summary>
        private Dictionary <String, FamilyDataRow> rowIndex;
        private List <FamilyDataRow> rows;
        private List < String > columns;
        private String firstLine;

        /// <summary>
        /// True only when the file exists, a document is available and Revit opened the file as a
        /// shared parameter file.
        /// </summary>
        public bool goodFormat;

        private ExternalCommandData commandData;
        private Document _document;
        /// <summary>
        /// Together with StartUp.Pro, this flag decides whether the table gets the unit, value and
        /// built-in columns and whether those columns are filled.
        /// </summary>
        private bool _fromModifyFamilies;
        private ProjectUnit _projectUnit;
        /// <summary>
        /// Holds the opened shared parameter file. It stays null when reading failed, and
        /// ToDataTable then returns a table with columns but no rows.
        /// </summary>
        private DefinitionFile _informationFile;

        public SharedParameterCreationManagerData(ExternalCommandData commandData, string txtFileName, bool fromModifyFamilies)
        {
            _fromModifyFamilies = fromModifyFamilies;

            this.commandData = commandData;

            // Without command data there is no document, so ReadFile returns false and no
            // definitions are read.
            if (commandData != null)
            {
                _document = commandData.Application.ActiveUIDocument.Document;
                _projectUnit = _document.ProjectUnit;
            }
            // ReadFile runs last because it needs _document, which is set just above.
            goodFormat = ReadFile(txtFileName);
        }

        public string [] Columns
        {
            get { return columns.ToArray(); }
        }

        public FamilyDataRow [] Rows
        {
            get { return rows.ToArray(); }
        }

        public FamilyDataRow this [string key]
        {
            get { return rowIndex [key]; }
        }

        /// <summary>
        /// Resets the index collections, then overwrites the application's SharedParametersFilename
        /// with the given path before opening it. That setting changes for the whole Revit session
        /// and is not restored here.
        /// </summary>
        private bool ReadFile(string fileName)
        {
            parameterIndex = new Dictionary <String, int>();
            rowIndex = new Dictionary <String, FamilyDataRow>();
            rows = new List <FamilyDataRow>(100);

            if (File.Exists(fileName) && _document != null)
            {
                try
                {
                    // Set the shared parameter filename to the file just selected.
                    _document.Application.SharedParametersFilename = fileName;

                    // Open the file
                    _informationFile = _document.Application.OpenSharedParameterFile();

                    // A null result is handled the same way as an exception: a message naming the
                    // file is shown and the method returns false.
                    if (_informationFile == null)
                    {
                        MessageBox.Show(string.Format(Localization.GetString("messageNotASharedParameterFile"), fileName), CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return false;
                    }

                    return true;
                }
                catch
                {
                    MessageBox.Show(string.Format(Localization.GetString("messageNotASharedParameterFile"), fileName), CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Writes firstLine, then one line per table row, joining every column except the GUID
        /// column with commas. Booleans become 1 or 0 and other values use ToString, so a row
        /// ending with IsInstance true and Selected false ends in ,1,0 before FilePath. Columns are
        /// written in table order, which is the order set in
        /// CreateDataTableForSharedParametersCreation.
        /// </summary>
        public void SaveToFile(DataTable dataTable, string fileName)
        {
            StreamWriter fo = null;
            try
            {
                // The existing file is replaced (append is false) and the text is encoded as
                // UTF-8.
                using (fo = new StreamWriter(fileName, false, Encoding.UTF8))
                {
                    fo.WriteLine(firstLine);
                    foreach (DataRow dr in dataTable.Rows)
                    {
                        String name = "";
                        foreach (DataColumn dc in dataTable.Columns)
                        {
                            // The GUID column is skipped by comparing the lower-cased column name
                            // with column_GUID.
                            if (dc.ColumnName.ToLower() != SharedCreationManagerConstants.column_GUID)
                            {
                                if (name != "")
                                {
                                    name += ",";
                                }
                                if (dc.DataType == typeof (bool))
                                {
                                    if ((bool)dr [dc])
                                    {
                                        name += "1";
                                    }
                                    else
                                    {
                                        name += "0";
                                    }
                                }
                                else
                                {
                                    name += dr [dc].ToString();
                                }
                            }
                        }
                        fo.WriteLine(name);
                    }
                }
            }
            catch (System.UnauthorizedAccessException Err)
            {
                if (fo != null)
                {
                    fo.Dispose();
                }
                MessageBox.Show(Err.Message, ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Builds a fresh table on every call. The two caches start null and are passed by ref, so
        /// the first successful unit probe creates them and later rows of the same parameter type
        /// reuse them.
        /// </summary>
        public DataTable ToDataTable()
        {
            Dictionary <string, DisplayUnitType> createdDefaultUnitTypes = null;
            Dictionary <string, StorageType> cretedDefaultStorageSypes = null;

            DataTable dt = CreateDataTableForSharedParametersCreation(_fromModifyFamilies);

            // The path is split on backslashes so each row can show only its last segment; for
            // example, a\b\Shared.txt gives Shared.txt.
            string[] filename = _informationFile != null ? _informationFile.Filename.Split(new char[] { '\\' }) : null;

            if (_informationFile != null)
            {
                foreach (DefinitionGroup dg in _informationFile.Groups)
                {
                    foreach (ExternalDefinition df in dg.Definitions)
                    {
                        FillSharedParametersCreationTable(ref createdDefaultUnitTypes, ref cretedDefaultStorageSypes, dt, filename, dg, df);
                    }
                }
            }

            return dt;
        }

        /// <summary>
        /// The unit, value and built-in columns are added only in the modify-families Pro case.
        /// FillSharedParametersCreationTable writes to those columns under the same condition, so
        /// the two checks must stay in step or the writes will hit columns that do not exist.
        /// </summary>
        private static DataTable CreateDataTableForSharedParametersCreation(bool fromModifyForm)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add(SharedCreationManagerConstants.column_FileName, typeof(string));
            dt.Columns.Add(SharedCreationManagerConstants.column_Group, typeof(string));
            dt.Columns.Add(SharedCreationManagerConstants.column_ParameterName, typeof(string));
            dt.Columns.Add(SharedCreationManagerConstants.column_ParameterType, typeof(string));
            // No type is given here, so the DataTable makes this a string column.
            dt.Columns.Add(SharedCreationManagerConstants.column_ParameterGroup);

            if (fromModifyForm && StartUp.Pro)
            {
                dt.Columns.Add(SharedCreationManagerConstants.column_ParameterUnits);
                dt.Columns.Add(SharedCreationManagerConstants.column_ParameterValue);
                dt.Columns.Add(SharedCreationManagerConstants.column_BuiltInType, typeof(ParameterType));
                dt.Columns.Add(SharedCreationManagerConstants.column_BuiltInUnits, typeof(DisplayUnitType));
                dt.Columns.Add(SharedCreationManagerConstants.column_BuiltInStorageType, typeof(StorageType));
            }

            dt.Columns.Add(SharedCreationManagerConstants.column_IsInstance, typeof(bool));
            dt.Columns.Add(SharedCreationManagerConstants.column_Selected, typeof(bool));
            dt.Columns.Add(SharedCreationManagerConstants.column_GUID, typeof(string));
            dt.Columns.Add(SharedCreationManagerConstants.column_FilePath, typeof (string));
            // Stores the ExternalDefinition object itself, so the row keeps a direct link to the
            // definition it came from.
            dt.Columns.Add(SharedCreationManagerConstants.column_ParameterDefinition, typeof(ExternalDefinition));

            return dt;
        }

        /// <summary>
        /// Builds and appends one row for definition df in group dg. The filename argument is the
        /// backslash-split path from ToDataTable.
        /// </summary>
        private void FillSharedParametersCreationTable(ref Dictionary <string, DisplayUnitType> createdDefaultUnitTypes, ref Dictionary <string, StorageType> cretedDefaultStorageSypes, DataTable dt, string[] filename, DefinitionGroup dg, ExternalDefinition df)
        {

            DataRow dr = dt.NewRow();
            dr[SharedCreationManagerConstants.column_FileName] = filename.Last();
            dr[SharedCreationManagerConstants.column_Group] = dg.Name;
            dr[SharedCreationManagerConstants.column_ParameterName] = df.Name;

            string parameterType = "";

            bool _supported = true;
            // The type label comes from LabelUtils. If that throws, the enum name is used instead,
            // and if even that fails the cell is left empty.
            try
            {
                parameterType = LabelUtils.GetLabelFor(df.ParameterType);
            }
            catch
            {
                _supported = false;
            }

            if (!_supported)
            {
                try
                {
                    parameterType = df.ParameterType.ToString();
                }
                catch
                {
                    parameterType = string.Empty;
                }
            }

            dr[SharedCreationManagerConstants.column_ParameterType] = parameterType;

            // The built-in and unit columns exist only under this same condition, so the call must
            // stay guarded by it.
            if (_fromModifyFamilies && StartUp.Pro)
            {
                FillDisplayUnitsTypeField(ref createdDefaultUnitTypes, ref cretedDefaultStorageSypes, df, dr);
            }

            // Every row starts unselected and marked as a type parameter.
            dr[SharedCreationManagerConstants.column_IsInstance] = false;
            dr[SharedCreationManagerConstants.column_Selected] = false;
            // Each row gets a new random GUID rather than the definition's own GUID, so the value
            // changes on every load.
            dr[SharedCreationManagerConstants.column_GUID] = Guid.NewGuid();
            // The full path is kept here, while the FileName column holds only the last segment.
            dr[SharedCreationManagerConstants.column_FilePath] = _informationFile.Filename;
            dr[SharedCreationManagerConstants.column_ParameterDefinition] = df;

            dt.Rows.Add(dr);
        }

        /// <summary>
        /// Sets a first-guess storage type from the parameter type: Text and URL map to String,
        /// Number to Double, Material and FamilyType to ElementId, and anything else to None. Units
        /// start as undefined. For measurable types, these guesses are then replaced with the
        /// values Revit actually assigns to the parameter. The outer catch means any failure leaves
        /// the guesses in place.
        /// </summary>
        private void FillDisplayUnitsTypeField(ref Dictionary<string, DisplayUnitType> createdDefaultUnitTypes, ref Dictionary<string, StorageType> cretedDefaultStorageSypes, ExternalDefinition df, DataRow row)
        {
            row[SharedCreationManagerConstants.column_BuiltInType] = df.ParameterType;
            row[SharedCreationManagerConstants.column_BuiltInStorageType] = StorageType.None;

            if (df.ParameterType == ParameterType.Text || df.ParameterType == ParameterType.URL)
            {
                row[SharedCreationManagerConstants.column_BuiltInStorageType] = StorageType.String;
            }
            else if (df.ParameterType == ParameterType.Number)
            {
                row[SharedCreationManagerConstants.column_BuiltInStorageType] = StorageType.Double;
            }
            else if (df.ParameterType == ParameterType.Material || df.ParameterType == ParameterType.FamilyType)
            {
                row[SharedCreationManagerConstants.column_BuiltInStorageType] = StorageType.ElementId;
            }

            row[SharedCreationManagerConstants.column_BuiltInUnits] = DisplayUnitType.DUT_UNDEFINED;

            try
            {
                // Maps the parameter type to its unit category. Undefined and plain number unit
                // types skip the probe below.
                UnitType _parameterUnit = UnitTypeEnumerator.GetUnitType(df.ParameterType);

                string _parameterType = "";

                bool _supported = true;
                try
                {
                    _parameterType = LabelUtils.GetLabelFor(df.ParameterType);
                }
                catch
                {
                    _supported = false;
                }

                if (!_supported)
                {
                    try
                    {
                        _parameterType = df.ParameterType.ToString();
                    }
                    catch
                    {
                        _parameterType = string.Empty;
                    }
                }

                // A probe needs a measurable unit type and a non-empty label, because the label is
                // the cache key.
                if (_parameterUnit != UnitType.UT_Undefined && _parameterUnit != UnitType.UT_Number && !string.IsNullOrEmpty(_parameterType))
                {
                    // Probes only when this type label is not cached yet. The caches are created
                    // together, so both are null or both are set.
                    if (createdDefaultUnitTypes == null || (createdDefaultUnitTypes != null && !createdDefaultUnitTypes.ContainsKey(_parameterType)))
                    {
                        Transaction transaction = null;
                        try
                        {
                            // The transaction exists only to create a temporary parameter, and it
                            // is rolled back on both the success and failure paths.
                            transaction = new Transaction(_document);
                            transaction.Start(CurrentComponent.Component.DisplayName);

                            Dictionary<string, SharedParameters.Definition> sharedParameters = new Dictionary<string, SharedParameters.Definition>();

                            Categories docCategories = _document.Settings.Categories;
                            CategorySet categorySet = new CategorySet();
                            // Binding to Project Information gives a single element from which the
                            // new parameter can be read back.
                            categorySet.Insert(docCategories.get_Item(BuiltInCategory.OST_ProjectInformation));

                            sharedParameters[df.Name] = new SharedParameters.Definition(df.Name, df.ParameterType, categorySet, BuiltInParameterGroup.PG_DATA, true, false);

                            // Creates df as a shared parameter through the temporary shared
                            // parameter file, so that Revit assigns its default display unit and
                            // storage type.
                            SharedParameters.CreateSharedParametersNew(_document, ModifyGlobalConstants.File_temporarySharedParametersFile, CurrentComponent.Component.DisplayName, sharedParameters, true, false, false);

                            try
                            {
                                // The result is discarded and any exception is ignored.
                                ApplicationData.GetFileName(ModifyGlobalConstants.File_temporarySharedParametersFile, ApplicationData.FileExistsAction.Overwrite);
                            }
                            catch
                            {
                            }

                            // Reads the just-created parameter back by name from Project
                            // Information.
                            Parameter parameter = _document.ProjectInformation.get_Parameter(df.Name);

                            try
                            {
                                // A missing label only leaves the units text unset; the built-in
                                // values below are still written.
                                row[SharedCreationManagerConstants.column_ParameterUnits] = LabelUtils.GetLabelFor(parameter.DisplayUnitType);
                            }
                            catch
                            {
                            }
                            row[SharedCreationManagerConstants.column_BuiltInUnits] = parameter.DisplayUnitType;
                            row[SharedCreationManagerConstants.column_BuiltInStorageType] = parameter.StorageType;

                            // The caches are created only on the first successful probe, so a
                            // failing type never creates them.
                            if (createdDefaultUnitTypes == null)
                            {
                                createdDefaultUnitTypes = new Dictionary<string, DisplayUnitType>();
                                cretedDefaultStorageSypes = new Dictionary<string, StorageType>();
                            }
                            // Add cannot meet a duplicate here because the check above ensures the
                            // label is absent.
                            createdDefaultUnitTypes.Add(_parameterType, parameter.DisplayUnitType);
                            cretedDefaultStorageSypes.Add(_parameterType, parameter.StorageType);

                            // Rolling back removes the temporary parameter from the document. Only
                            // the unit and storage values copied into the row and the caches are
                            // kept.
                            transaction.RollBack();
                        }
                        catch
                        {
                            // On failure, the row keeps whatever was written before the error and
                            // nothing is cached for this type, so the next row of the same type
                            // probes again.
                            if (transaction != null && transaction.GetStatus() == TransactionStatus.Started)
                            {
                                transaction.RollBack();
                            }
                        }
                    }
                    else
                    {
                        // Cached path: copies the units label, display unit and storage type
                        // recorded for this type label without touching the document.
                        try
                        {
                            if (createdDefaultUnitTypes.ContainsKey(_parameterType))
                            {
                                row[SharedCreationManagerConstants.column_ParameterUnits] = LabelUtils.GetLabelFor(createdDefaultUnitTypes[_parameterType]);
                            }
                        }
                        catch
                        {
                        }

                        try
                        {
                            if (createdDefaultUnitTypes.ContainsKey(_parameterType))
                            {
                                row[SharedCreationManagerConstants.column_BuiltInUnits] = createdDefaultUnitTypes[_parameterType];
                            }
                        }
                        catch
                        {
                        }

                        try
                        {
                            if (cretedDefaultStorageSypes.ContainsKey(_parameterType))
                            {
                                row[SharedCreationManagerConstants.column_BuiltInStorageType] = cretedDefaultStorageSypes[_parameterType];
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                else
                {
                    // For unitless types the type label itself is shown as the units text.
                    row[SharedCreationManagerConstants.column_ParameterUnits] = _parameterType;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns true only for the string 1; 0 and every other value, such as yes or true, give
        /// false. A null value throws when ToLower is called on it.
        /// </summary>
        public bool GetAsBool(String value)
        {
            if (value.ToLower() == "0")
            {
                return false;
            }
            else if (value.ToLower() == "1")
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
