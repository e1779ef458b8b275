/*
 * Finds normative data files under a library folder, lists them in DataTables and opens parameter
 * forms over them. The constructor fixes the normatives root from the library path and a
 * sub-folder. ManageData asks CalculationStandard for a standard directory and lists its prefixed
 * files. It then opens a wizard form over them inside a Revit SubTransaction and commits only when
 * the form returns OK. Init_PV_A finds the file tied to a calculation parameter, reads it into a
 * single-row table, and GetMonthValue reads monthly columns from that row. Most methods catch
 * exceptions, log them, and return null or Result.Failed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Mui;
using Tallenex.Revit.LE.Extentions.Common.Controls;
using Tallenex.Revit.LE.Extentions.Common.Controls.DataReader;
using Tallenex.Revit.LE.Extentions.Common.Forms;
using Tallenex.Revit.LE.Extentions.Utilities;
using Color = System.Drawing.Color;


namespace Tallenex.Revit.LE.Extentions.Common.Normatives
{
    public class NormativeData
    {
        /// <summary>
        /// Optional element set. When null, the forms are built without elements; otherwise the
        /// elements are passed to the form constructor.
        /// </summary>
        public List<Element> Elements;

        /// <summary>
        /// File category filter for the prefixed file listing. -1 disables it; any other value
        /// keeps only files whose parsed category, cast to int, equals it.
        /// </summary>
        public int CategoryId = -1;

        /// <summary>
        /// Default sub-folder under the library path. The constructor replaces it only when a
        /// non-null folder name is given.
        /// </summary>
        private string _subFolder = GlobalConstantsBid.Global_Normatives;
        private ExternalCommandData _commandData;
        private Document _document;
        private string _libraryPath;
        private string _libraryPathNormatives;
        
        /// <summary>
        /// Shows a picker of the immediate sub-folders of the normatives root and returns the
        /// chosen folder name. It returns null on cancel, on a selection other than exactly one
        /// row, or on any exception.
        /// </summary>
        private string GetDirectory_00()
        {
            string[] subDirs;
            DataTable directoriesDt;
            try
            {
                subDirs = System.IO.Directory.GetDirectories(_libraryPathNormatives);

                directoriesDt = new DataTable();
                directoriesDt.Columns.Add("Directories");
                foreach (string directory in subDirs)
                {
                    string name = Path.GetFileName(directory);
                    // Folders whose name starts with an underscore are left out of the picker.
                    if (name[0] != '_')
                    {
                        directoriesDt.Rows.Add(name);
                    }
                }
                // The sort applies to the DefaultView passed to the dialog, so folders appear in
                // name order.
                directoriesDt.DefaultView.Sort = "Directories";
                System.GC.Collect();


                FormShowData formShowData = new FormShowData(directoriesDt.DefaultView,
                 "Project Data - Get Folder",
                 DataGridViewSelectionMode.FullRowSelect,
                 new bool[] { true },
                 new int[] { 250 },
                 new string[] { "Directories" },
                 1,
                 new Size(350, 300),
                 null);

                formShowData.ShowDialog();
                if (formShowData.DialogResult == DialogResult.OK)
                {
                    DataGridViewSelectedRowCollection selectedRows = formShowData.dataGrid.SelectedRows;
                    if (selectedRows != null && selectedRows.Count == 1)
                    {
                        // The cell is read by the column name "Directories", which must match the
                        // column added above.
                        string normDirName = selectedRows[0].Cells["Directories"].Value.ToString();
                        return normDirName;
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetDirectory()  ", ex);
            }

            return null;
        }
       

        /// <summary>
        /// File name prefixes that select a group of normative files; Init_PV_A searches with the
        /// PV_A_ prefix.
        /// </summary>
        public static string PV_A_FileNamePrefix = "PV_A_";
        public static string CP_FileNamePrefix = "CP_";

        /// <summary>
        /// Filled only by Init_PV_A, which guarantees exactly one row; GetMonthValue reads this row
        /// and this parameter name.
        /// </summary>
        private DataTable _dt_PV_A;
        private string _PV_A_ParameterName;

        public NormativeData(ExternalCommandData commandData, string libraryPath, string normativeFolderName = null)
        {

            if (normativeFolderName != null)
            {
                _subFolder = normativeFolderName;
            }

            _commandData = commandData;
            // The document is taken once, here, so later calls keep working on the document that
            // was active at construction.
            _document = _commandData.Application.ActiveUIDocument.Document;
            _libraryPath = libraryPath;
            // For example, library path C:\Lib with sub-folder Norm gives the root C:\Lib\Norm.
            _libraryPathNormatives = Path.Combine(_libraryPath, _subFolder);
        }

        /// <summary>
        /// Returns Failed when no standard directory is chosen, when ProceedFiles fails, or on an
        /// exception; otherwise it returns ProceedFiles' result.
        /// </summary>
        public Result ManageData(string filePrefix, string formCaption)
        {
            try
            {
                string normDirName = CalculationStandard.GetDirectory(_document, _libraryPathNormatives, true, true);
                if (normDirName != null)
                {
                    return ProceedFiles(normDirName, filePrefix, formCaption);
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" ManageData()  ", ex);
            }
            return Result.Failed;
        }
        /// <summary>
        /// Builds a table of full path, file name and wizard step for the files in one standard
        /// folder whose names start with filePrefix. It returns null when the folder holds no files
        /// at all, but an empty table when files exist and none match.
        /// </summary>
        public DataTable GetNormativeFilesDataTable(string dirNorm, string filePrefix)
        {
            DataTable dt = null;
            try
            {
                string newPath2 = Path.Combine(_libraryPathNormatives, dirNorm);
                string[] files = System.IO.Directory.GetFiles(newPath2);
                if (files.Length == 0) { return null; }

                dt = new DataTable();
                dt.Columns.Add(GlobalConstantsBid.FullPath_ColumnName);
                dt.Columns.Add("Files");
                dt.Columns.Add("WizzardStep", typeof(String));
                foreach (string item in files)
                {
                    try
                    {
                        string fileNamePath = Path.GetFileName(item);

                        // The comparison is case-sensitive. A name shorter than the prefix makes
                        // Substring throw, and the empty catch below skips that file.
                        if (fileNamePath.Substring(0, filePrefix.Length) == filePrefix)
                        {
                            if (CategoryId != -1)
                            {
                                if ((int)DataReaderData.FileNameInfoData.Init(fileNamePath).Category == CategoryId)
                                {
                                    // The third column gets the step name parsed by
                                    // GetWizzardStepName from the same file name.
                                    dt.Rows.Add(item, fileNamePath, GetWizzardStepName(fileNamePath));
                                }
                            }
                            else
                            {
                                dt.Rows.Add(item, fileNamePath, GetWizzardStepName(fileNamePath));
                            }
                        }
                    }
                    catch { }

                }
                // Only the DefaultView is sorted; dt.Rows keeps the order returned by
                // Directory.GetFiles, and ProceedFiles reads dt.Rows[0].
                dt.DefaultView.Sort = "Files";
                System.GC.Collect();
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetDataTable(string dirNorm, string filePrefix)  ", ex);
            }

            return dt;
        }
     
        /// <summary>
        /// Lists the files directly in the normatives root, with full path and name without
        /// extension, ordered by full path. addNone puts a first row with an empty path and the
        /// localized none caption. justStructure returns just the columns and that optional row
        /// without touching the disk.
        /// </summary>
        public DataTable GetNormativeFilesDataTable(bool addNone = false, bool justStructure = false)
        {
            DataTable dt = null;
            try
            {
                dt = new DataTable();
                dt.Columns.Add(GlobalConstantsBid.FullPath_ColumnName);
                dt.Columns.Add(GlobalConstantsBid.Name_ColumnName);

                if (addNone)
                {
                    dt.Rows.Add("", Localization.GetString("globalCaptionNone"));
                }


                if (justStructure)
                {
                    return dt;
                }

                string newPath2 = _libraryPathNormatives;
                string[] files = System.IO.Directory.GetFiles(newPath2);
                // An empty folder still returns the table, so the optional none row survives.
                if (files.Length == 0) { return dt; }

                IOrderedEnumerable<string> dirNames = files.OrderBy(f => f);
                foreach (string item in dirNames)
                {
                    try
                    {
                        string nameWithoutExtension = Path.GetFileNameWithoutExtension(item);

                        dt.Rows.Add(item, nameWithoutExtension);
                    }
                    catch { }

                }

                System.GC.Collect();
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }

            return dt;
        }
        /// <summary>
        /// Lists the sub-folders of the normatives root with full path and folder name, ordered by
        /// path. When there are no sub-folders it returns null, even if a none row was added.
        /// </summary>
        public DataTable GetNormativeFoldersDataTable(bool addNone = false)
        {
            DataTable dt = null;


            try
            {
                dt = new DataTable();
                dt.Columns.Add(GlobalConstantsBid.FullPath_ColumnName);
                dt.Columns.Add(GlobalConstantsBid.Name_ColumnName);

                if (addNone)
                {
                    dt.Rows.Add("", Localization.GetString("globalCaptionNone"));
                }

                string newPath2 = _libraryPathNormatives;

                string[] subDirs = Directory.GetDirectories(newPath2);

                if (subDirs.Length == 0) { return null; }


                IOrderedEnumerable<string> dirNames = subDirs.OrderBy(f => f);
                foreach (string item in dirNames)
                {
                    try
                    {
                        string nameWithoutExtension = Path.GetFileName(item);

                        dt.Rows.Add(item, nameWithoutExtension);
                    }
                    catch { }

                }

                System.GC.Collect();
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }

            return dt;

        }




        /// <summary>
        /// Lists the matching files of dirNorm and shows a message and fails when there are none.
        /// Otherwise it opens the wizard form over them and keeps its changes only when the form
        /// closes with OK.
        /// </summary>
        private Result ProceedFiles(string dirNorm, string filePrefix, string formCaption)
        {
            try
            {
                DataTable dt = GetNormativeFilesDataTable(dirNorm, filePrefix);
                if (dt == null || (dt != null && dt.Rows.Count == 0))
                {
                    MessageBox.Show(String.Format(Localization.GetString("messageFilesForNormativeNotFound"), dirNorm), Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return Result.Failed;
                }

                // A Revit SubTransaction can only start inside an open Transaction, so the caller
                // must already hold one.
                SubTransaction _subTransaction = new SubTransaction(_document);
                _subTransaction.Start();
                try
                {
                    GeneralParameterCreatorFormWithWizzard formSp = null;
                    if (Elements == null)
                    {
                        formSp = new GeneralParameterCreatorFormWithWizzard(_commandData,
                            Localization.GetString("globalCaptionProjectData"), dt);
                    }
                    else
                    {
                        formSp = new GeneralParameterCreatorFormWithWizzard(_commandData,
                            Localization.GetString("globalCaptionProjectData"), Elements, dt);
                    }

                    formSp.dataReader.UseProjectInfoFilter = true;
                    formSp.dataReader.InsertOnlyYellowFieldsToConfigure = true;
                    formSp.dataReader.LibraryDirectory = _libraryPath;
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        // The initial file is the first row in Directory.GetFiles order, not the
                        // first file of the sorted view.
                        formSp.dataReader.InitialFilePath = dt.Rows[0][GlobalConstantsBid.FullPath_ColumnName].ToString();
                    }

                    if (!String.IsNullOrEmpty(formCaption))
                    {
                        formSp.Text = formCaption;
                    }
                    formSp.CenterForm = true;
                    DialogResult dialgRes = formSp.ShowDialog();

                    if (dialgRes == DialogResult.OK)
                    {
                        _subTransaction.Commit();
                        return Result.Succeeded;
                    }
                    // Any result other than OK, or any exception from the form, rolls back the
                    // changes made while the form was open.
                    _subTransaction.RollBack();
                    return Result.Failed;
                }
                catch
                {
                    _subTransaction.RollBack();
                    return Result.Failed;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" ProceedFiles(string dirNorm)  ", ex);
            }

            return Result.Failed;
        }
        /// <summary>
        /// Splits the name on dots and returns the segment before the first one starting with
        /// "SN_", ignoring case. For example "PV_A_Roof.Step2.SN_01.txt" gives parts PV_A_Roof,
        /// Step2, SN_01, txt; pos becomes 2 and "Step2" is returned. With no such segment, or one
        /// at index 0 or 1, pos ends at 0 and the first segment is returned.
        /// </summary>
        private string GetWizzardStepName(string file)
        {
            if (!String.IsNullOrEmpty(file))
            {
                string[] parts = file.Split('.');
                int pos = 0;
                for (int i = 0; i < parts.Length; i++)
                {
                    if (parts[i].ToLower().StartsWith("SN_".ToLower()))
                    {
                        pos = i;
                        break;
                    }
                }
                if (pos != 0) { pos = pos - 1; }

                return parts[pos];
            }
            return "Undefined Step";
        }
        /// <summary>
        /// Opens the plain parameter form for the file in the double-clicked row inside a
        /// SubTransaction. After a commit it regenerates the document, and it colours the current
        /// cell light green when the form reports that project parameters were created. A header
        /// double-click gives RowIndex -1, so the row indexer throws and the inner catch rolls
        /// back.
        /// </summary>
        private void ProceedFiles_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                DataGridView dataGridView = sender as DataGridView;
                if (dataGridView != null)
                {
                    SubTransaction _subTrans = new SubTransaction(_document);
                    _subTrans.Start();
                    try
                    {
                        GeneralParameterCreatorForm formSp = null;
                        if (Elements == null)
                        {
                            formSp = new GeneralParameterCreatorForm(_commandData, Localization.GetString("globalCaptionProjectData"));

                        }
                        else
                        {
                            formSp = new GeneralParameterCreatorForm(_commandData, Localization.GetString("globalCaptionProjectData"), Elements);
                        }

                        formSp.dataReader.UseProjectInfoFilter = true;
                        formSp.dataReader.InsertOnlyYellowFieldsToConfigure = true;

                        formSp.dataReader.LibraryDirectory = _libraryPath;
                        formSp.dataReader.InitialFilePath = dataGridView.Rows[e.RowIndex].Cells[GlobalConstantsBid.FullPath_ColumnName].Value.ToString();

                        DialogResult dialgRes = formSp.ShowDialog();

                        if (dialgRes == DialogResult.OK)
                        {
                            _subTrans.Commit();

                            // Regeneration runs only after a commit, never after a rollback.
                            Utilities.Utilities.RegenerateDocument(_document);

                            if (formSp.CreateProjectParametersRun)
                            {
                                dataGridView.CurrentCell.Style.BackColor = Color.LightGreen;
                            }
                        }
                        else
                        {
                            _subTrans.RollBack();
                        }
                    }
                    catch
                    {
                        _subTrans.RollBack();
                    }
                }
            }
            catch { }
        }


        /// <summary>
        /// Resolves the file for the parameter and reads it with DataReaderData. It returns the
        /// table only when the file has a good format and yields at least one row, and null
        /// otherwise.
        /// </summary>
        public DataTable GetDataTableByCalculationParameterName(string fileGroupPrefix, string parameterName)
        {
            try
            {
                string fileNamePath = GetFileNameByCalculationParameterName(fileGroupPrefix, parameterName);
                if (fileNamePath == null)
                {
                    return null;
                }

                DataTable dt = null;
                DataReaderData drd = new DataReaderData(_document, fileNamePath);
                if (drd.goodFormat)
                {
                    dt = drd.ToDataTable(_document);
                }
                else { return null; }

                if (dt.Rows.Count == 0) { return null; };
                return dt;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetDataTableByCalculationParameterName(string fileGroupPrefix, string parameterName)  ", ex);
            }

            return null;
        }

        public string GetFileNameByCalculationParameterName(string fileGroupPrefix, string parameterName)
        {
            try
            {
                // The search root comes from CalculationStandard.GetNormativeLibraryPath, not from
                // the _libraryPathNormatives built in the constructor.
                string normativeLibraryPath = CalculationStandard.GetNormativeLibraryPath(_libraryPath);
                string normativeDirectory = CalculationStandard.GetDirectory(this._document, normativeLibraryPath, true, true, true);

                if (normativeDirectory == null) { return null; };

                string normativePath = System.IO.Path.Combine(normativeLibraryPath, normativeDirectory);

                // Only *.txt files in the chosen standard directory are searched, by group prefix
                // and parameter name.
                string fileName = DataReaderData.FileNameInfoData.GetFileNameByCalculationParameterName(normativePath, "*.txt", fileGroupPrefix, parameterName);
                return fileName;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetFileNameByCalculationParameterName(string parameterName)  ", ex);
            }

            return null;
        }
    
        /// <summary>
        /// Builds an instance with the default sub-folder and loads the PV_A_ table for
        /// parameterName. It returns null unless exactly one row is found, so a non-null result is
        /// ready for GetMonthValue.
        /// </summary>
        public static NormativeData Init_PV_A(ExternalCommandData _commandData, string _libraryLocation, string parameterName)
        {
            try
            {
                NormativeData normativeData = new NormativeData(_commandData, _libraryLocation, null);
                normativeData._PV_A_ParameterName = parameterName;
                normativeData._dt_PV_A = normativeData.GetDataTableByCalculationParameterName(PV_A_FileNamePrefix, normativeData._PV_A_ParameterName);
                if (normativeData._dt_PV_A == null)
                {
                    return null;
                }
                if (normativeData._dt_PV_A.Rows.Count != 1)
                {
                    return null;
                }
                return normativeData;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" Init_PV_A  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Reads the column named parameter name plus the two-digit month; parameter "P" with month
        /// 3 reads column "P03", and month 12 reads "P12". It works only on an instance from
        /// Init_PV_A. The unboxing cast throws unless the cell holds a double.
        /// </summary>
        public double GetMonthValue(int month)
        {
            string monthparameterName = _PV_A_ParameterName + String.Format("{0:00}", month);
            return (double)_dt_PV_A.Rows[0][monthparameterName];
        }
    }
}
