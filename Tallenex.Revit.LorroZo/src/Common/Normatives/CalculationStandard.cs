/*
 * Lets the user pick the calculation standard a Revit project uses, as a subfolder name under a
 * normatives library folder, and stores it in a "Calculation Standard" text parameter on the
 * project information. GetDirectory reads the stored value first and can return it without asking.
 * Otherwise it lists the subfolders in a FormShowData dialog, whose after-shown handler preselects
 * the stored value. That value reaches the handler through the static _defaultNormative, so it has
 * to be read before the dialog is shown. SetDirectory always prompts and writes the choice back.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Windows;
using System.IO;

using Autodesk.Revit;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;

using Tallenex.Revit.LorroZo.Utilities;
using Tallenex.Revit.LorroZo.Common;
using Tallenex.Revit.LorroZo.Common.Forms;
using Tallenex.Revit.LorroZo.Common.Elements;

namespace Tallenex.Revit.LorroZo.Common.Normatives
{
    public class CalculationStandard
    {
        /// <summary>
        /// Appends the normatives subfolder name to libraryPath; a null argument makes Path.Combine
        /// throw, which is logged and gives null.
        /// </summary>
        public static string GetNormativeLibraryPath(string libraryPath)
        {
            try
            {
                return Path.Combine(libraryPath, _subFolder);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetNormativeLibraryPath(Document document, string libraryPath)  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Always shows the dialog, because returnProjectInformation is false, and writes the pick
        /// to the project. True means a folder was chosen; false covers cancel, no selection and
        /// errors.
        /// </summary>
        public static bool SetDirectory(Document document, string libraryPathNormatives)
        {
            try
            {
                String dir = GetDirectory(document, libraryPathNormatives, false, true);
                if (dir != null)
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
        /// <summary>
        /// With returnProjectInformation true and a stored value, returns that value without a
        /// dialog. Otherwise getOnlyExisting true returns null, even when a value is stored. Any
        /// exception is logged and gives null.
        /// </summary>
        public static string GetDirectory(Document document, string libraryPathNormatives, bool returnProjectInformation, bool writeProjectInformation, bool getOnlyExisting)
        {
            try
            {
                // Reset on every call so the dialog never preselects a value read from an earlier
                // document.
                _defaultNormative = null;

                Parameter parameter = ElementInfoCS.GetParameter(document.ProjectInformation, CalculationStandard_ParameterName);
                if (parameter != null)
                {
                    _defaultNormative = parameter.AsString();
                }

                if (returnProjectInformation)
                {
                    if (_defaultNormative != null)
                        return _defaultNormative;
                }

                if (getOnlyExisting)
                    return null;

                // Lists the immediate subfolders and skips any whose name begins with an
                // underscore, so a folder named "_archive" is not offered; the view then sorts the
                // names alphabetically.
                string[] dirs = Directory.GetDirectories(libraryPathNormatives);

                DataTable dt = new DataTable();
                dt.Columns.Add("Directories");
                foreach (string dir in dirs)
                {
                    string dirName = Path.GetFileName(dir);
                    if (dirName[0] != '_')
                        dt.Rows.Add(dirName);
                }
                dt.DefaultView.Sort = "Directories";

                System.GC.Collect();
                FormShowData fsd = new FormShowData(dt.DefaultView, "Project Data - Get Folder",
                    DataGridViewSelectionMode.FullRowSelect, new bool[]{true}, new int[] {250} , new String[]{ "Directories" },  1,  new System.Drawing.Size(350, 300), null);
                // The handler is attached before ShowDialog so it runs once the grid is filled and
                // can move the selection to the stored standard.
                fsd.ShowDataAfterShown += new EventHandler( GetDirectory_FormAfterShown);

                fsd.ShowDialog();

                // Only OK with exactly one selected row yields a value; cancel or any other
                // selection count falls through to null.
                if (fsd.DialogResult == DialogResult.OK)
                {
                    DataGridViewSelectedRowCollection drv = fsd.dataGrid.SelectedRows;
                    if (drv != null)
                        if (drv.Count == 1)
                        {
                            string value = drv[0].Cells["Directories"].Value.ToString();
                            // Creates the shared parameter on the project information category
                            // before setting it, regenerating the document before the write and
                            // again after. A failure here is swallowed, so the chosen name is
                            // still returned even when it was not stored.
                            if (writeProjectInformation)
                            {
                                try
                                {
                                    Dictionary<string, SharedParameters.Definition> definitions = new Dictionary<string, SharedParameters.Definition>();

                                    CategorySet categorySet = new CategorySet();
                                    categorySet.Insert(document.Settings.Categories[BuiltInCategory.OST_ProjectInformation]);

                                    SharedParameters.Definition definition1 = new SharedParameters.Definition(CalculationStandard_ParameterName,
                                        ParameterType.Text,
                                        categorySet,
                                        true);
                                    definitions.Add(CalculationStandard_ParameterName, definition1);
                                    SharedParameters.CreateSharedParametersNew(document, "CalculationStandard.txt", "CalculationStandard", definitions, true, false, false);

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

        /// <summary>
        /// Makes the first cell whose text equals the stored standard the current cell, so the
        /// dialog opens on the previous choice. Rows whose value cannot be read are skipped by the
        /// inner catch, and nothing changes when no value is stored.
        /// </summary>
        private static void GetDirectory_FormAfterShown(object sender, EventArgs e)
        {
            try
            {
                if (_defaultNormative != null)
                {
                    FormShowData fsd = sender as FormShowData;
                    if (fsd != null)
                    {
                        foreach (DataGridViewRow dgv in fsd.dataGrid.Rows)
                            try
                            {
                                string value = dgv.Cells["Directories"].Value.ToString();
                                if (value == _defaultNormative)
                                {
                                    fsd.dataGrid.CurrentCell = dgv.Cells["Directories"];
                                    break;
                                }
                            }
                            catch
                            {
                            }

                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetDirectory_FormAfterShown(object sender, EventArgs e)  ", ex);
            }
        }

        #region Variables
        /// <summary>
        /// Public and not readonly; GetDirectory reads and writes the project parameter under
        /// whatever name this holds at call time.
        /// </summary>
        public static string CalculationStandard_ParameterName = "Calculation Standard";
        private static string _subFolder = GlobalConstantsBid.Global_Normatives;
        private static string _defaultNormative = null;
        #endregion
    }
}
