/*
 * Adds Save and Open entries to the element browser's grid context menu so the user can keep named
 * copies of the current selected-parameters and grouping files and load them back later. A
 * configuration is a pair of XML files, sp_<name>.xml and sg_<name>.xml, kept in a folder under MC
 * named after the selected category. Saving copies the two current files into that pair. Opening
 * lists the sp_ files, lets the user choose one, copies the pair back over the current files and
 * asks the host form to close and refresh. InitController must run first, since it sets the fields
 * the handlers use, and both actions need exactly one selected category.
 */
using System;
using System.Text;
using System.Data;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Revit.LorroZo.Common.Forms;
using Microsoft.VisualBasic;
using System.IO;
using Tallenex.Revit.LorroZo.BID;
using Tallenex.Revit.LorroZo.Utilities;
using Tallenex.Revit.LorroZo.Common.Interfaces;
namespace Tallenex.Revit.LorroZo.Common.Controls.Modify2.Controllers
{
    public class MultiConfigurationController
    {
        /// <summary>
        /// Relative folder holding the per-category configurations; every path built from it is
        /// resolved through ApplicationData.GetFileName.
        /// </summary>
        string _multiConfigurationFolder = "MC";
        string selectedParametersFileName;
        string groupingFileName;
        ElementBrowser _elementBrowser;

        ExternalCommandData _commandData;
        Document _document;
        ToolStripSeparator miSeparatorMultiConfiguration;
        ToolStripMenuItem miOpen;
        ToolStripMenuItem miSave;
        /// <summary>
        /// Does nothing unless the browser's controller is an ElementInfoControlerModify2, whose
        /// two file names are copied here.
        /// </summary>
        public void InitController(ref ElementBrowser elementBrowser)
        {
            _elementBrowser = elementBrowser;
            var ctrl = _elementBrowser.controler as ElementInfoControlerModify2;
            if (ctrl != null)
            {
                groupingFileName = ctrl.groupingFileName;
                selectedParametersFileName = ctrl.selectedParametersFileName;
                _commandData = _elementBrowser.commandData;
                _document = _elementBrowser.commandData.Application.ActiveUIDocument.Document;

                ContextMenuStrip context = elementBrowser.bidBrowser.GridContextMenu;
                if (context.Items[0].Name == "toolStripSeparator4")
                {
                    context.Items.RemoveAt(0);
                }

                // All three items are inserted at the same index, so each new item pushes the
                // previous one down. The final order is miSave, miOpen, then the separator, placed
                // after the separator whose index GetFirstMenuSeparatorIndex returns.
                int idx = FormsUtilities.GetFirstMenuSeparatorIndex(context.Items) + 1;
                miSeparatorMultiConfiguration = new ToolStripSeparator();
                miSeparatorMultiConfiguration.Name = "miSeparatorMultiConfiguration";
                context.Items.Insert(idx, miSeparatorMultiConfiguration);

                miOpen = new ToolStripMenuItem();
                miOpen.Name = "miOpen";
                miOpen.Text = "miOpen";
                miOpen.Click += new System.EventHandler(miOpen_Click);
                context.Items.Insert(idx, miOpen);
                miSave = new ToolStripMenuItem();
                miSave.Name = "miSave";
                miSave.Text = "miSave";
                miSave.Click += new System.EventHandler(miSave_Click);
                context.Items.Insert(idx, miSave);
            }
        }



        void miOpen_Click(object sender, EventArgs e)
        {
            OpenConfiguration("sp_", "vz");
        }

        void miSave_Click(object sender, EventArgs e)
        {
            SaveFile();
        }

        /// <summary>
        /// Asks for a name, and an empty answer, which is also what a cancelled input box returns,
        /// saves nothing. For name A and category Walls, the copies go to MC/Walls/sp_A.xml and
        /// MC/Walls/sg_A.xml.
        /// </summary>
        void SaveFile()
        {
            string fileName = Interaction.InputBox("vz", "", "");
            if (!string.IsNullOrEmpty(fileName))
            {
                var selectedCoorienNames = _elementBrowser.GetSelectedCategoriesNames();
                if (selectedCoorienNames.Count != 1)
                {
                    return;
                }
                string dir = Path.Combine(_multiConfigurationFolder, selectedCoorienNames[0]);
                string spFileName = Path.Combine(dir, "sp_" + fileName + ".xml");
                string sgFileName = Path.Combine(dir, "sg_" + fileName + ".xml");
                

                // Destination paths are resolved with the Delete action and sources with None,
                // because File.Copy without overwrite throws if the destination already exists. No
                // exception is caught in this method.
                string spFileNameExt = ApplicationData.GetFileName(spFileName,ApplicationData.FileExistsAction.Delete);
                string sgFileNameExt = ApplicationData.GetFileName(sgFileName, ApplicationData.FileExistsAction.Delete);

                string selectedParametersFileNameExt = ApplicationData.GetFileName(selectedParametersFileName, ApplicationData.FileExistsAction.None);
                string groupingFileNameExt = ApplicationData.GetFileName(groupingFileName, ApplicationData.FileExistsAction.None);

   
                File.Copy(selectedParametersFileNameExt, spFileNameExt);
                File.Copy(groupingFileNameExt, sgFileNameExt);

            }
        }

        /// <summary>
        /// filePrefix only selects which files are listed; the chosen name is rebuilt into both the
        /// sp_ and sg_ paths with fixed prefixes.
        /// </summary>
        void OpenConfiguration(string filePrefix, string formCaption)
        {
            try
            {
                var selectedCoorienNames = _elementBrowser.GetSelectedCategoriesNames();
                if (selectedCoorienNames.Count != 1)
                {
                    return;
                }
                string dir = Path.Combine(_multiConfigurationFolder, selectedCoorienNames[0]);
                string dirNorm = ApplicationData.GetFileName(dir, ApplicationData.FileExistsAction.None);
                string[] fileNames = Directory.GetFiles(dirNorm);
                DataTable dataTable = new DataTable();
                dataTable.Columns.Add("FullPath");
                dataTable.Columns.Add("Files");
                foreach (var fName in fileNames)
                {
                    try
                    {
                        string nameShort = Path.GetFileName(fName);
                        // A name shorter than the prefix makes Substring throw, and the inner
                        // catch skips that file. For sp_Walls.xml the listed name is Walls: the
                        // extension is dropped and the prefix cut off.
                        if (nameShort.Substring(0, filePrefix.Length) == filePrefix)
                        {
                            dataTable.Rows.Add(fName, Path.GetFileNameWithoutExtension(nameShort).Substring(filePrefix.Length));
                        }
                    }
                    catch {}
                }
                dataTable.DefaultView.Sort = "Files";
                GC.Collect();

                string gridFilesHeader = Tallenex.Mui.Localization.GetString("globalCaptionFiles");
                FormShowData formShowData = new FormShowData(dataTable.DefaultView
                    , formCaption, DataGridViewSelectionMode.FullRowSelect
                    , new bool[] { false, true }, new int[] { 10, 250 }
                    , new string[] {  "FullPath", gridFilesHeader
                    }, 1, new System.Drawing.Size(550, 300));

                ToolStripMenuItem vz = new ToolStripMenuItem();
                vz.Name = "vzTestToolStripMenuItem";
                vz.Size = new System.Drawing.Size(118, 22);
                vz.Text = "vz 444444";
                vz.Click += new System.EventHandler(vzTestToolStripMenuItem_Click);
                formShowData.ShowDialog();
                // Nothing is loaded unless the dialog is confirmed with exactly one selected row.
                if (formShowData.DialogResult == DialogResult.OK && formShowData.dataGrid.SelectedRows.Count == 1)
                {
                    DataGridViewRow dgvR = formShowData.dataGrid.SelectedRows[0];
                    string fileName = dgvR.Cells["Files"].Value.ToString();
                    string spFileName = Path.Combine(dir, "sp_" + fileName + ".xml");
                    string sgFileName = Path.Combine(dir, "sg_" + fileName + ".xml");

                    string spFileNameExt = ApplicationData.GetFileName(spFileName, ApplicationData.FileExistsAction.None);
                    string sgFileNameExt = ApplicationData.GetFileName(sgFileName, ApplicationData.FileExistsAction.None);
                    // Both files of the pair must exist; otherwise nothing is copied and the
                    // current files stay as they were.
                    if (!File.Exists(spFileNameExt) || !File.Exists(sgFileNameExt))
                    {
                        return;
                    }

                    // The current files are resolved with the Delete action before they are
                    // overwritten by copies of the chosen pair.
                    string selectedParametersFileNameExt = ApplicationData.GetFileName(selectedParametersFileName, ApplicationData.FileExistsAction.Delete);
                    string groupingFileNameExt = ApplicationData.GetFileName(groupingFileName, ApplicationData.FileExistsAction.Delete);


                    File.Copy(spFileNameExt, selectedParametersFileNameExt);
                    File.Copy(sgFileNameExt, groupingFileNameExt);

                    // After copying, the host form is asked to close and refresh if it implements
                    // IExitCodes; otherwise no refresh is requested.
                    IExitCodes exitCodes = _elementBrowser.FindForm()as IExitCodes;
                    if (exitCodes != null)
                    {
                        exitCodes.CloseDataRefresh();
                    }
                }
            }
            catch (Exception exc)
            {
                // Any failure is logged and the open flow ends, including the
                // DirectoryNotFoundException that Directory.GetFiles throws when the category
                // folder is missing.
                DebugUtilities.WriteLine(" ProceedFiles(string dirNorm)  ", exc);
            }
        }

        void vzTestToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        
    }
}
