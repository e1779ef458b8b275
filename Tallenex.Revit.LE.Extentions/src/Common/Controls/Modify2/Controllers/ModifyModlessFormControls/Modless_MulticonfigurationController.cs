/*
 * Saves, overwrites, renames and deletes named configurations for a modeless element-browser form.
 * It does this by copying the form's two working files, the selected-parameters XML and the
 * grouping file, to a pair of per-name files that GetFiles derives from a configuration name. Save
 * As and rename write the chosen name into the working grouping file before copying. Each action
 * then stores, moves or removes the sort-filter settings under that name and rebuilds the
 * saved-configuration combo box and the controls that depend on it. SaveFileAs and RenameClick
 * detach the combo box's SelectedIndexChanged handler around that rebuild. DeleteClick rebuilds
 * with the handler attached and then refreshes the browser through CloseDataRefresh.
 */
using System.Windows.Forms;
using System.Data;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Mui;
using Tallenex.Revit.LE.Extentions.Common.Controls.DataSerializations;
using System.IO;
using Tallenex.Revit.LE.Extentions.Common.Controls;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers;
using System;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls
{
    public class Modless_MulticonfigurationController : MultiConfigurationController2
    {
        public Modless_MulticonfigurationController(string ConfigurationFolder)
            : base(ConfigurationFolder)
        {
        }
        public override void CloseDataRefresh()
        {
            // Reloads the browser's configuration and then reapplies the sort filter; the null
            // checks skip the filter step when the form has no controller or that controller has
            // no sort-filter controller.
            _elementBrowser.RefreshConfiguration();
            if (_elementBrowser.FormMultiConfigurationController != null && _elementBrowser.FormMultiConfigurationController.SortFilterController != null)
            {
                _elementBrowser.FormMultiConfigurationController.SetSortFilter();
            }
        }


        /// <summary>
        /// Prompt for a new configuration name and saves current configuration under the new name.
        /// </summary>
        public override void SaveFileAs()
        {
            string getResult = null;

            // The dialog title is the Save As button's caption and the value type is string;
            // SetSelectedValue fills in a starting value before the dialog is shown.
            FormGetValue fgvc = new FormGetValue(_buttonSaveAs.Text
                , typeof(string)
                , Localization.GetString("messageEnterConfigurationName"));

            SetSelectedValue(ref fgvc);
            if (fgvc.ShowDialog() == DialogResult.OK)
            {
                getResult = fgvc.ReturnValue;
            }

             
            // Cancelling leaves getResult null, and an empty entry is handled the same way, so in
            // both cases nothing is written.
            if (!string.IsNullOrEmpty(getResult))
           {
                string xmlFileName = null;
                string groupFileName = null;
                GetFiles(getResult, out xmlFileName, out groupFileName);
                // An existing XML file for the name means the name is taken: the user is told and
                // nothing is copied, so Save As never overwrites. Overwriting an existing name
                // goes through SaveClick instead.
                if (File.Exists(xmlFileName))
                {
                    Utilities.Utilities.ShowText(Localization.GetString("messageConfiguration001", getResult));
                    return;
                }

                // The sources are the working files of the current session; the named files are
                // copies of them.
                string xmlSourceFileName = ApplicationData.GetFileName(_selectedParametersFileName, ApplicationData.FileExistsAction.None);
                string groupSourceFileName = ApplicationData.GetFileName(_groupingFileName, ApplicationData.FileExistsAction.None);
                // The new name is written into the working grouping file before it is copied, so
                // the saved copy carries its own name, and the in-memory filter gets the same
                // name.
                ElementFilterSelected.SetConfigurationName(groupSourceFileName, getResult);
                _elementFilterSelected.ConfigurationName = getResult;
                InputOutputUtilities.CopyFile(xmlSourceFileName, xmlFileName);
                InputOutputUtilities.CopyFile(groupSourceFileName, groupFileName);
                SerializeSortFilterController(getResult);
                if (SortFilterController != null )
                    SortFilterController.FromSelection = false;
                // The handler is detached while the combo box is repopulated, so rebuilding the
                // list does not run the selection handler; it is reattached after the controls are
                // updated.
                _comboBoxSavedConfiguration.SelectedIndexChanged -= comboBoxSavedConfiguration_SelectedIndexChanged;

                SetSavedConfiguration(null,null);
                SetConfigurationControls();
                _comboBoxSavedConfiguration.SelectedIndexChanged += comboBoxSavedConfiguration_SelectedIndexChanged;
            }
        }

        public override void SaveClick()
        {
            try
            {
                // With fewer than two entries in the list, the save falls back to the Save As
                // prompt, as it also does below when the selected row has a null Value.
                if (_comboBoxSavedConfiguration.Items.Count < 2)
                {
                    SaveFileAs();
                    return;
                }
                DataRowView drv = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
                if (drv == null)
                    return;
                // A row whose Value is DBNull holds no configuration name, so there is no pair of
                // files to overwrite and the user is asked for a name.
                if (drv["Value"] == DBNull.Value)
                {
                    SaveFileAs();
                    return;
                }
                string name = drv["Value"].ToString();
                string xmlFileName = null;
                string groupFileName = null;
                GetFiles(name, out xmlFileName, out groupFileName);
                 
                // Overwriting deletes the named pair and copies the working pair over it. Unlike
                // SaveFileAs, there is no existence check, and the in-memory configuration name
                // and the combo box are left as they were.
                InputOutputUtilities.DeleteFile(xmlFileName);
                InputOutputUtilities.DeleteFile(groupFileName);

                string xmlSourceFileName = ApplicationData.GetFileName(_selectedParametersFileName, ApplicationData.FileExistsAction.None);
                string groupSourceFileName = ApplicationData.GetFileName(_groupingFileName, ApplicationData.FileExistsAction.None);
                ElementFilterSelected.SetConfigurationName(groupSourceFileName, name);

                InputOutputUtilities.CopyFile(xmlSourceFileName, xmlFileName);
                InputOutputUtilities.CopyFile(groupSourceFileName, groupFileName);

                SerializeSortFilterController(_comboBoxSavedConfiguration.SelectedValue.ToString());
            }
            catch (Exception ex)
            {
                // Failures anywhere in the save are only written to the debug log; the user sees
                // no message.
                DebugUtilities.WriteLine(" buttonSave_Click(object sender, EventArgs e)  ", ex);
            }
        }

        public override void RenameClick()
        {
            try
            {
                // Renaming needs at least two list entries and a selected row with a non-null
                // Value, and that Value becomes the old name.
                if (_comboBoxSavedConfiguration.Items.Count < 2)
                    return;
                string getResult = null;

                string oldFileName = null;
                DataRowView drv = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
                if (drv["Value"] == DBNull.Value)
                    return;
                oldFileName = drv["Value"].ToString();


                FormGetValue fgvc = new FormGetValue(_buttonRename.Text,
                    typeof(string),
                    Localization.GetString("messageEnterConfigurationName"));
                SetSelectedValue(ref fgvc);
                if (fgvc.ShowDialog() == DialogResult.OK)
                {
                    getResult = fgvc.ReturnValue;
                }

                if (!string.IsNullOrEmpty(getResult))
                {
                    string xmlFileName = null;
                    string groupFileName = null;
                    GetFiles(getResult, out xmlFileName, out groupFileName);
                    // The clash check is case-insensitive and skips the old name itself. Keeping
                    // the name, or changing only its case, is therefore allowed, while any other
                    // name whose XML file already exists is rejected.
                    if (!string.Equals(getResult, oldFileName, StringComparison.OrdinalIgnoreCase) && File.Exists(xmlFileName))
                    {
                        Utilities.Utilities.ShowText(Localization.GetString("messageConfiguration001", getResult));
                        return;
                    }
                    // The two output variables are reused: first for the new name's clash check,
                    // now for the old name's files to delete, and then again for the new name's
                    // files to write.
                    GetFiles(oldFileName, out xmlFileName, out groupFileName);

                    InputOutputUtilities.DeleteFile(xmlFileName);
                    InputOutputUtilities.DeleteFile(groupFileName);

                    // The new files are copied from the working files with the new name stamped
                    // in; they are not moved from the old files, so they hold whatever the form
                    // currently has loaded.
                    string xmlSourceFileName = ApplicationData.GetFileName(_selectedParametersFileName, ApplicationData.FileExistsAction.None);
                    string groupSourceFileName = ApplicationData.GetFileName(_groupingFileName, ApplicationData.FileExistsAction.None);
                    ElementFilterSelected.SetConfigurationName(groupSourceFileName, getResult);
                    GetFiles(getResult, out xmlFileName, out groupFileName);
                    InputOutputUtilities.CopyFile(xmlSourceFileName, xmlFileName);
                    InputOutputUtilities.CopyFile(groupSourceFileName, groupFileName);
                    // Sort-filter settings are moved only when a single category is set; otherwise
                    // nothing is renamed in the sort-filter controller.
                    if (SortFilterController != null && !string.IsNullOrEmpty(singleCategory))
                    {
                        SortFilterController.Rename(singleCategory, oldFileName, getResult);
                    }
                    _elementFilterSelected.ConfigurationName = getResult;
                    _comboBoxSavedConfiguration.SelectedIndexChanged -= comboBoxSavedConfiguration_SelectedIndexChanged;
                    SetSavedConfiguration(null, null);
                    SetConfigurationControls();
                    _comboBoxSavedConfiguration.SelectedIndexChanged += comboBoxSavedConfiguration_SelectedIndexChanged;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" buttonRename_Click(object sender, EventArgs e)  ", ex);
            }
        }

        public override void DeleteClick()
        {
            try
            {
                // A selected row with a null Value names no configuration, so nothing is deleted;
                // with no row selected, the method carries on using the combo box text.
                DataRowView drv = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
                if (drv != null)
                {
                    if (drv["Value"] == DBNull.Value)
                        return;
                }
               // The name comes from the combo box text rather than the row's Value, so the files
               // deleted are the ones GetFiles derives from the displayed text.
               string name = _comboBoxSavedConfiguration.Text;
                string xmlFileName = null;
                string groupFileName = null;
                GetFiles(name, out xmlFileName, out groupFileName);
                    // Selection moves to the first entry before the files are removed; the
                    // SelectedIndexChanged handler stays attached here, so it runs for that
                    // change.
                    _comboBoxSavedConfiguration.SelectedIndex = 0;
                InputOutputUtilities.DeleteFile(xmlFileName);
                InputOutputUtilities.DeleteFile(groupFileName);

                if (SortFilterController != null && !string.IsNullOrEmpty(singleCategory) )
                {
                    SortFilterController.Delete(singleCategory, name);
                }

                // After the list and controls are rebuilt, CloseDataRefresh runs through virtual
                // dispatch: here it reloads the browser configuration and sort filter, while a
                // subclass override may do something else.
                SetSavedConfiguration(null,null);
                SetConfigurationControls();
                CloseDataRefresh();
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" buttonDelete_Click(object sender, EventArgs e)  ", ex);
            }
        }
    }
}
