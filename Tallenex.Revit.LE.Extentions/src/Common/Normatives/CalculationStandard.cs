/*
 * Picks a project's calculation standard, which is the name of a subfolder under a normatives
 * library path, and stores it in the Project Information text parameter "Calculation Standard".
 * GetDirectory reads that parameter into the static _defaultNormative and may return it directly.
 * Otherwise it lists the subfolders in a FormShowData dialog, whose after-shown handler reads
 * _defaultNormative to preselect the current standard. The field must therefore be set before
 * ShowDialog. A confirmed single choice can be written back as a shared parameter, and errors are
 * logged through DebugUtilities and become a null or false result.
 */
using System;
using System.IO;
using System.Data;

using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.Common.Forms;
using Autodesk.Revit.DB;
using System.Windows.Forms;

namespace Tallenex.Revit.LE.Extentions.Common.Normatives
{
    public class CalculationStandard
    {
        public static string CalculationStandard_ParameterName = "Calculation Standard";

        private static string _subFolder = GlobalConstantsBid.Global_Normatives;

        /// <summary>
        /// Appends the normatives subfolder name to libraryPath. If Path.Combine throws, for
        /// example on a null argument, the error is logged and null is returned.
        /// </summary>
        public static string GetNormativeLibraryPath(string libraryPath)
        {
            try
            {
                return Path.Combine(libraryPath, _subFolder);
            }
            catch(Exception ex)
            {
                DebugUtilities.WriteLine(" GetNormativeLibraryPath(Document document, string libraryPath)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Always shows the dialog and writes the choice to the project; returns true only when one
        /// folder was confirmed.
        /// </summary>
        public static bool SetDirectory(Document document, string libraryPathNormatives)
        {
            try
            {
                string library = GetDirectory(document, libraryPathNormatives, false, true);
                if (library != null)
                    return true;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" SetDirectory(Document document, string libraryPathNormatives)  ", ex);
            }
            return false;
        }

        public static string GetDirectory(Document document, string libraryPathNormatives, bool returnProjectInformation, bool writeProjectInformation)
        {
            return GetDirectory(document, libraryPathNormatives, returnProjectInformation, writeProjectInformation, false);
        }
        public static string GetDirectory(Document document, string libraryPathNormatives, bool returnProjectInformation, 
                                                                    bool writeProjectInformation, bool getOnlyExisting)
        {
            try
            {
                // Cleared first so a value from an earlier call or document is not used for
                // preselection when the parameter is missing.
                _defaultNormative = null;
                
                Parameter p = ElementInfoCS.GetParameter(document.ProjectInformation, CalculationStandard_ParameterName);
                if (p != null)
                {
                    _defaultNormative = p.AsString();
                }
                
                // With returnProjectInformation, a stored value is returned without a dialog.
                // getOnlyExisting stops before the dialog and returns null, whether no value was
                // stored or returnProjectInformation is false.
                if (returnProjectInformation && _defaultNormative != null)
                    return _defaultNormative;
                else if(getOnlyExisting)
                    return null;

                // Only direct subfolders are offered, and names starting with '_' are left out. A
                // missing folder makes GetDirectories throw, which is logged and yields null.
                string[] folders = Directory.GetDirectories(libraryPathNormatives);

                DataTable dataTable = new DataTable();
                dataTable.Columns.Add("Directories");
                foreach (string folder in folders)
                {
                    string normativeDirectory = Path.GetFileName(folder);
                    if (normativeDirectory[0] != '_')
                        dataTable.Rows.Add(normativeDirectory);
                }
                //sorting
                dataTable.DefaultView.Sort = "Directories";

                GC.Collect();
                FormShowData f = new FormShowData(dataTable.DefaultView, "Project Data - Get Folder", DataGridViewSelectionMode.FullRowSelect, new bool[] { true },
                                                      new int[] { 250 }, new string[] { "Directories" }, 1, new System.Drawing.Size(350, 300));
                // Attached before ShowDialog, which blocks until the dialog closes, so the
                // preselection runs while the dialog is open.
                f.ShowDataAfterShown += new EventHandler(GetDirectory_FormAfterShown);
                f.ShowDialog();

                if (f.DialogResult == DialogResult.OK)
                {
                    DataGridViewSelectedRowCollection selectedRows = f.dataGrid.SelectedRows;
                    // A value is taken only when exactly one row is selected; otherwise null is
                    // returned even after OK.
                    if (selectedRows != null && selectedRows.Count == 1)
                    {
                        string value = selectedRows[0].Cells["Directories"].Value.ToString();
                        if (writeProjectInformation)
                        {
                            try
                            {

                                // Defines a text shared parameter bound to the Project Information
                                // category, regenerates, sets the value and regenerates again. Any
                                // failure here is swallowed, so the chosen name is returned even
                                // if it was not stored.
                                var definitions = new System.Collections.Generic.Dictionary<string, Utilities.SharedParameters.Definition>();
                                CategorySet cs = new CategorySet();
                                cs.Insert(document.Settings.Categories.get_Item(BuiltInCategory.OST_ProjectInformation));
                                Utilities.SharedParameters.Definition def = new Utilities.SharedParameters.Definition(CalculationStandard_ParameterName, ParameterType.Text, cs, true);
                                definitions.Add(CalculationStandard_ParameterName, def);
                                Utilities.SharedParameters.CreateSharedParametersNew(document, "CalculationStandard.txt", "CalculationStandard", definitions, true);

                                Utilities.Utilities.RegenerateDocument(document);

                                ElementInfoCS.SetParameterValue(document.ProjectInformation, CalculationStandard_ParameterName, value);

                                Utilities.Utilities.RegenerateDocument(document);
                            }
                            catch
                            {
                            }
                        }
                        return value;
                    }
                }
                
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetDirectory()  ", ex);
            }
            return null;
        }

        private static string _defaultNormative = null;

        /// <summary>
        /// Moves the grid's current cell to the first row whose name equals _defaultNormative. A
        /// row with a null cell value throws inside the inner try and is skipped.
        /// </summary>
        private static void GetDirectory_FormAfterShown(object sender, EventArgs e)
        {
            try
            {
                if (_defaultNormative != null)
                {
                    FormShowData form = sender as FormShowData;
                    if (form != null)
                    {
                        foreach (DataGridViewRow r in form.dataGrid.Rows)
                        {
                            try
                            {
                                string normativeDirectory = r.Cells["Directories"].Value.ToString();
                                if (normativeDirectory == _defaultNormative)
                                {
                                    form.dataGrid.CurrentCell = r.Cells["Directories"];
                                    break;
                                }
                            }
                            catch 
                            {}
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetDirectory_FormAfterShown(object sender, EventArgs e)  ", ex);
            }
        }


    }   
}
