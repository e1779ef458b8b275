/*
 * Drives the saved-configuration combo box and the Save As command for interference-check
 * configurations, on top of the shared multi-configuration controller. When the selection changes,
 * the controller opens either a named configuration file or the default row, and then refreshes
 * the configuration controls. Save As asks for a name and derives the target paths from it. It
 * then copies the current selected-parameter and grouping files to those paths, saves the
 * sort/filter state under the new name and reloads the element browser. Both paths depend on
 * base-class state such as the combo box, the file names and SortFilterController.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Windows.Controls;
using System.Windows;
using System.Data;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Mui;
using Localization = Tallenex.Mui.Localization;
using Tallenex.Revit.LE.Extentions.Common.Controls;
using Tallenex.Revit.LE.Extentions.Common.Controls.DataSerializations;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers;

namespace Tallenex.Revit.LE.Extentions.Common.InterferenceCheck.WithTable
{
    public class Modify2MultiConfigurationControllerForInterference : MultiConfigurationController2
    {
        public Modify2MultiConfigurationControllerForInterference(string ConfigurationFolder)
            : base(ConfigurationFolder)
        {
        }

        public override void comboBoxSavedConfiguration_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            try
            {
                // Events raised before the controller is loaded do nothing, so binding the combo
                // during setup does not open a configuration.
                if (IsLoaded)
                {
                    // Selecting a DataRowView as the value means the combo is still binding, so
                    // the event is ignored.
                    if (_comboBoxSavedConfiguration.SelectedValue is DataRowView)
                    {
                        return;
                    }

                    // A non-empty value is the path of a saved configuration; an empty value can
                    // only be the default row, which opens through its FullPath.
                    if (!string.IsNullOrEmpty(_comboBoxSavedConfiguration.SelectedValue.ToString()))
                    {
                        OpenConfiguration1(_comboBoxSavedConfiguration.SelectedValue.ToString());
                    }
                    else
                    {
                        DataRowView selRowView = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
                        if (selRowView != null)
                        {
                            // A row with an empty value that is not flagged IsDefault opens
                            // nothing, but the controls below are still refreshed.
                            if (DataSetUtilities.GetValueBool(selRowView.Row, "IsDefault"))
                            {
                                OpenConfigurationDefault(selRowView["FullPath"].ToString());

                            }
                        }

                    }

                    // Controls refresh after any load so they show the configuration just opened.
                    SetConfigurationControls();

                }
            }
            catch (Exception exc)
            {
                // Errors are only logged, so a failed open also skips SetConfigurationControls and
                // leaves the controls showing the previous state.
                DebugUtilities.WriteLine(" comboBoxSavedConfiguration_SelectedIndexChanged(object sender, EventArgs e)  ", exc);
            }

        }


        public override void SaveFileAs()
        {

            string newConfigurationName = null;
            FormGetValue form = new FormGetValue(_buttonSaveAs.Text, typeof(string), Localization.GetString("messageEnterConfigurationName"));
            SetSelectedValue(ref form);
            // A cancelled dialog leaves the name null, and the check below then ends the method
            // without writing any file.
            if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                newConfigurationName = form.ReturnValue;
            }
            if (!string.IsNullOrEmpty(newConfigurationName))
            {
                string newFullPath = null;
                string newGroupingPath = null;
                // Both target paths come from the entered name: one for the parameter file and one
                // for the grouping file.
                GetFiles(newConfigurationName, out newFullPath, out newGroupingPath);

                // An existing name is refused with a message rather than overwriting that
                // configuration.
                if (File.Exists(newFullPath))
                {
                    Utilities.Utilities.ShowText(Localization.GetString("messageConfiguration001", newConfigurationName));
                    return;

                }

                // The sources are the current configuration's files, resolved through
                // ApplicationData from the base-class file names.
                string fileToCopyFrom = ApplicationData.GetFileName(_selectedParametersFileName, ApplicationData.FileExistsAction.None);
                string groupingFromFile = ApplicationData.GetFileName(_groupingFileName, ApplicationData.FileExistsAction.None);
                // Change configuration name
                ElementFilterSelected.SetConfigurationName(groupingFromFile, newConfigurationName);

                // SetConfigurationName has already run on the source grouping file, so any change
                // it made there is carried into the new grouping copy.
                InputOutputUtilities.CopyFile(fileToCopyFrom, newFullPath);
                InputOutputUtilities.CopyFile(groupingFromFile, newGroupingPath);
                // The sort/filter state is saved under the new name so the new configuration keeps
                // it.
                SerializeSortFilterController(newConfigurationName);
                if (SortFilterController != null)
                {
                    // The new configuration no longer reflects the current selection, so that mode
                    // is turned off before the refresh.
                    SortFilterController.FromSelection = false;
                }
                // CloseDataRefresh clears FromSelection too, then reloads the browser so it reads
                // the newly written files.
                CloseDataRefresh();

            }
        }

        /// <summary>
        /// Selection mode is cleared first, so the reload that follows always runs with
        /// FromSelection set to false.
        /// </summary>
        public override void CloseDataRefresh()
        {
            if (this.SortFilterController != null)
            {
                this.SortFilterController.FromSelection = false;
            }
            _elementBrowser.ReloadSelectedParameterAndRefreshBidBrowser();
        }
 

    }
}
