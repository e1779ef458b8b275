/*
 * Adds save and open entries to the element browser's grid context menu and uses them to keep
 * named copies of two live settings files, the selected-parameters file and the grouping file, for
 * each category. Saving copies the live pair into "MC/<category>" under prefixed names built from
 * a name the user types. Opening lists the saved names for that category, copies the chosen pair
 * back over the live files and asks the hosting form to close and refresh. InitController must run
 * first, since both handlers read the browser, document and file names it stores.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Architecture;
using Tallenex.Revit.LE.Extentions;
using Tallenex.Revit.LE.Extentions.MEP.Utilities;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Common.Forms;
using Tallenex.Revit.LE.Extentions.Common.Interfaces;
using Tallenex.Revit.LE.Extentions.Common.InterferenceCheck.WithTable;
using Tallenex.Revit.LE.Extentions.Utilities;
using Microsoft.VisualBasic;
using System.Drawing;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers
{
  public class MultiConfigurationController
  {
    private ElementBrowser _elementBrowser;
    ExternalCommandData _commandData;
    Document _document;
    /// <summary>
    /// Relative folder name with one subfolder per category; ApplicationData.GetFileName turns the
    /// combined relative paths into the paths used for file access.
    /// </summary>
    string _multiConfigurationFolder = "MC";
    ToolStripSeparator miSeparatorMultiConfiguration;
    ToolStripMenuItem miOpen, miSave;

    /// <summary>
    /// Names of the live settings files, taken from the Modify2 controller; they stay null when the
    /// browser's controller is of any other type.
    /// </summary>
    private string selectedParametersFileName;
    private string groupingFileName;


    public void InitController(ref ElementBrowser elementBrowser)
    {
      _elementBrowser = elementBrowser;
      var elementInfoControlerModify2 = _elementBrowser.controler as ElementInfoControlerModify2;
      if (elementInfoControlerModify2 != null)
      {
        groupingFileName = elementInfoControlerModify2.groupingFileName;
        this.selectedParametersFileName = elementInfoControlerModify2.selectedParametersFileName;
      }
      {
        _commandData = _elementBrowser.commandData;
        _document = _elementBrowser.commandData.Application.ActiveUIDocument.Document;
        ContextMenuStrip contextMenuStrip = elementBrowser.bidBrowser.GridContextMenu;
        // Items[0] is read unconditionally, so the menu must hold at least one item; a leading
        // separator with this name is dropped.
        if (contextMenuStrip.Items[0].Name == "toolStripSeparator4")
        {
          contextMenuStrip.Items.RemoveAt(0);
        }
        Int32 toolStripSeparatorIndex = FormsUtilities.GetFirstMenuSeparatorIndex(contextMenuStrip.Items) + 1;
        miSeparatorMultiConfiguration = new ToolStripSeparator();
        miSeparatorMultiConfiguration.Name = "miSeparatorMultiConfiguration";
        // All three inserts use the same index, so each pushes the earlier ones down: the final
        // order is miSave, miOpen, then the new separator.
        contextMenuStrip.Items.Insert(toolStripSeparatorIndex, miSeparatorMultiConfiguration);

        miOpen = new ToolStripMenuItem();
        miOpen.Name = "miOpen";
        miOpen.Text = "miOpen";
        miOpen.Click += new System.EventHandler(this.miOpen_Click);
        contextMenuStrip.Items.Insert(toolStripSeparatorIndex, miOpen);

        miSave = new ToolStripMenuItem();
        miSave.Name = "miSave";
        miSave.Text = "miSave";
        miSave.Click += new System.EventHandler(this.miSave_Click);
        contextMenuStrip.Items.Insert(toolStripSeparatorIndex, miSave);




      }
    }

    //////////////////////////////////////////////////////////////////////////
    private void miOpen_Click(object sender, EventArgs e)
    {
      // Only files starting with the parameter prefix are listed, so each saved pair shows up
      // once, under its name.
      OpenConfiguration(GlobalConstantsMEP.SystemParameterPrefix,"vz");
    }
    private void miSave_Click(object sender, EventArgs e)
    {
      SaveFile();
    }


    private void SaveFile()
    {
      // InputBox returns an empty string when cancelled or left blank, and nothing is saved then.
      string configName = Interaction.InputBox("vz", "", "", -1, -1);
      if (!String.IsNullOrEmpty(configName))
      {
        List<string> names = _elementBrowser.GetSelectedCategoriesNames();
        // Zero or several selected categories give no single target folder, so the method returns
        // silently.
        if (names.Count != 1)
        {
          return;
        }
        try
        {
        string dirNorm = Path.Combine(_multiConfigurationFolder, names[0]);
        string dirParameter = Path.Combine(dirNorm, GlobalConstantsMEP.SystemParameterPrefix + configName + ".xml");
        string dirGrouping = Path.Combine(dirNorm, GlobalConstantsMEP.SystemGroupingPrefix + configName + ".xml");
        // The Delete action clears an earlier save of the same name, so File.Copy, which here does
        // not overwrite, can replace it.
        string pathParameters = ApplicationData.GetFileName(dirParameter, ApplicationData.FileExistsAction.Delete);
        string pathGrouping = ApplicationData.GetFileName(dirGrouping, ApplicationData.FileExistsAction.Delete);
        string selectedParametersPath = ApplicationData.GetFileName(this.selectedParametersFileName, ApplicationData.FileExistsAction.None);
        string groupingPath = ApplicationData.GetFileName(this.groupingFileName, ApplicationData.FileExistsAction.None);
        // If this copy succeeds and the next one fails, only the parameter file is saved and the
        // catch just logs; OpenConfiguration then never loads that name, because it needs both
        // files.
        File.Copy(selectedParametersPath, pathParameters);
        File.Copy(groupingPath, pathGrouping);
        }
        catch (Exception ex)
        {
          DebugUtilities.WriteLine(" SaveFile()  ", ex);
        }
      }
    }

    /// <summary>
    /// Lists the saved configurations of the single selected category whose file names start with
    /// filePrefix, shows them in a dialog captioned formCaption, and loads the chosen pair.
    /// </summary>
    private void OpenConfiguration(String filePrefix,String formCaption)
    {
      try
      {
        List<string> names = _elementBrowser.GetSelectedCategoriesNames();
        if (names.Count != 1)
        {
          return;
        }
        string dirNorm = Path.Combine(_multiConfigurationFolder, names[0]);
        // Directory.GetFiles throws when the category folder does not exist yet; the outer catch
        // only logs it, so no dialog appears.
        string path = ApplicationData.GetFileName(dirNorm, ApplicationData.FileExistsAction.None);
        string[] fileEntries = Directory.GetFiles(path);
        //Display previously saved parameters
        System.Data.DataTable dataTable = new System.Data.DataTable();
        dataTable.Columns.Add("FullPath");

        dataTable.Columns.Add("Files");

        foreach (string fileName in fileEntries)
        {

          try
          {
            string fileShortName = Path.GetFileName(fileName);
            // Substring throws for file names shorter than the prefix, and the empty catch skips
            // those files.
            if (fileShortName.Substring(0, filePrefix.Length) == filePrefix)
            {
              // The display name drops the prefix and extension: with prefix "abc",
              // "abcOffice.xml" is listed as "Office".
              dataTable.Rows.Add(fileName, (Path.GetFileNameWithoutExtension(fileShortName)).Substring(filePrefix.Length));
            }
          }
          catch
          {
          }

        }//        foreach (string fileName in fileEntries)
        dataTable.DefaultView.Sort = "Files";

        System.GC.Collect();
        

        string s1 = Tallenex.Mui.Localization.GetString("globalCaptionFiles");
        FormShowData frmShowData = new FormShowData(dataTable.DefaultView, formCaption, DataGridViewSelectionMode.FullRowSelect, new Boolean[] { false, true }, new int[] { 10, 250 }, new String[] { "FullPath", s1 }, 1, new Size(550, 300), null);

        ToolStripMenuItem vzTestToolStripMenuItem = new ToolStripMenuItem();
        vzTestToolStripMenuItem.Name = "vzTestToolStripMenuItem";
        vzTestToolStripMenuItem.Size = new System.Drawing.Size(118, 22);
        vzTestToolStripMenuItem.Text = "vz 444444";
        vzTestToolStripMenuItem.Click += new System.EventHandler(this.vzTestToolStripMenuItem_Click);

        frmShowData.ShowDialog();
        // Loading goes ahead only on OK with exactly one selected row.
        if (frmShowData.DialogResult == DialogResult.OK)
        {
          if (frmShowData.dataGrid.SelectedRows.Count == 1)
          {
            DataGridViewRow row = frmShowData.dataGrid.SelectedRows[0];
            // Both file paths are rebuilt from this display name, so the grouping file is found
            // because it shares the parameter file's name.
            string configName = row.Cells["Files"].Value.ToString();
            string dirParameter = Path.Combine(dirNorm, GlobalConstantsMEP.SystemParameterPrefix + configName + ".xml");
            string dirGrouping = Path.Combine(dirNorm, GlobalConstantsMEP.SystemGroupingPrefix + configName + ".xml");
            string pathParameters = ApplicationData.GetFileName(dirParameter, ApplicationData.FileExistsAction.None);
            string pathGrouping = ApplicationData.GetFileName(dirGrouping, ApplicationData.FileExistsAction.None);
            if (!File.Exists(pathParameters) || !File.Exists(pathGrouping))
            {
              return;
            }
            // The live settings files are deleted before the copy, so File.Copy can write them;
            // a pair with a missing file is not loaded, so nothing is replaced.
            string selectedParametersPath = ApplicationData.GetFileName(this.selectedParametersFileName, ApplicationData.FileExistsAction.Delete);
            string groupingPath = ApplicationData.GetFileName(this.groupingFileName, ApplicationData.FileExistsAction.Delete);
            File.Copy(pathParameters, selectedParametersPath);
            File.Copy(pathGrouping, groupingPath);

            // Only a hosting form that implements IExitCodes is told to close and refresh after
            // the live files are replaced.
            IExitCodes exitCodes = _elementBrowser.FindForm() as IExitCodes;
            if (exitCodes != null)
            {
              exitCodes.CloseDataRefresh();
            }



          }
        }
      }
      catch (Exception ex)
      {
        DebugUtilities.WriteLine(" ProceedFiles(string dirNorm)  ", ex);
      }
    }

    private void vzTestToolStripMenuItem_Click(object sender, EventArgs e)
    { 
      
    }




  }
}
