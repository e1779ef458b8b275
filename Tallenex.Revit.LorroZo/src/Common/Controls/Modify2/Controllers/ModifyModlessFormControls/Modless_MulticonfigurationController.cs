/*
 * Handles save, save-as, rename and delete for named configurations chosen from a combo box in a
 * modeless element browser. Each saved configuration is a pair of files that GetFiles resolves
 * from its name: a copy of the working selected-parameters file and a copy of the working grouping
 * file. The grouping file first gets the configuration name written into it through
 * ElementFilterSelected.SetConfigurationName. The sort/filter controller state is serialized
 * alongside the file pair. After a name is added or changed, the SelectedIndexChanged handler is
 * detached while the list is rebuilt and then reattached.
 */
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;
using Tallenex.Mui;
using Tallenex.Revit.LorroZo.Common.Controls.DataSerializations;
using Tallenex.Revit.LorroZo.Utilities;

namespace Tallenex.Revit.LorroZo.Common.Controls.Modify2.Controllers.ModifyModlessFormControls
{
    public class Modless_MulticonfigurationController : MultiConfigurationController2
    {
        public Modless_MulticonfigurationController(string ConfigurationFolder) : base(ConfigurationFolder) { }

        /// <summary>
        /// Reloads the browser configuration first. Sort and filter are reapplied only when the
        /// browser has a configuration controller that holds a sort/filter controller; otherwise
        /// the method stops after the reload.
        /// </summary>
        public override void CloseDataRefresh()
        {
            this._elementBrowser.RefreshConfiguration();
            if (this._elementBrowser.FormMultiConfigurationController == null) return;

            if (this._elementBrowser.FormMultiConfigurationController.SortFilterController != null)
            {
                this._elementBrowser.FormMultiConfigurationController.SetSortFilter();
            }
        }

        /// <summary>
        /// Asks for a name and creates a new configuration. A cancelled dialog or an empty name
        /// ends the method with nothing changed. A name whose file already exists is reported and
        /// left as it is, not overwritten.
        /// </summary>
        public override void SaveFileAs()
        {
            string configurationName = null;

            FormGetValue formGetValue = new FormGetValue(_buttonSaveAs.Text, typeof(String), Localization.GetString("messageEnterConfigurationName"));
            SetSelectedValue(ref formGetValue);

            if (formGetValue.ShowDialog() == DialogResult.OK)
            {
                configurationName = formGetValue.ReturnValue;
            }

            if (String.IsNullOrEmpty(configurationName)) return;

            string filePath = null;
            string sortFilterXmlFile = null;
            GetFiles(configurationName, out filePath, out sortFilterXmlFile);

            if (File.Exists(filePath))
            {
                Utilities.Utilities.ShowText(Localization.GetString("messageConfiguration001", configurationName));
                return;
            }

            string selectedParametersFileName = ApplicationData.GetFileName(_selectedParametersFileName);
            string groupingFileName = ApplicationData.GetFileName(_groupingFileName);
            // The name goes into the working grouping file before the copy, so the saved copy
            // carries its own configuration name.
            ElementFilterSelected.SetConfigurationName(groupingFileName, configurationName);
            this._elementFilterSelected.ConfigurationName = configurationName;
            InputOutputUtilities.CopyFile(selectedParametersFileName, filePath);
            InputOutputUtilities.CopyFile(groupingFileName, sortFilterXmlFile);
            SerializeSortFilterController(configurationName);
            if (this.SortFilterController != null)
            {
                this.SortFilterController.FromSelection = false;
            }

            // Rebuilding the list changes the selection, so the handler is detached during
            // SetSavedConfiguration and SetConfigurationControls and attached again afterwards;
            // otherwise the rebuild would fire it.
            this._comboBoxSavedConfiguration.SelectedIndexChanged -= comboBoxSavedConfiguration_SelectedIndexChanged;
            SetSavedConfiguration(null, null);
            this.SetConfigurationControls();
            this._comboBoxSavedConfiguration.SelectedIndexChanged += comboBoxSavedConfiguration_SelectedIndexChanged;
        }

        /// <summary>
        /// Overwrites the selected configuration under its existing name. It falls back to
        /// SaveFileAs when the combo box has fewer than two items, for example only one entry, or
        /// when the selected row's Value is DBNull. A selection that is not a DataRowView does
        /// nothing.
        /// </summary>
        public override void SaveClick()
        {
            try
            {
                if (this._comboBoxSavedConfiguration.Items.Count < 2)
                {
                    this.SaveFileAs();
                    return;
                }

                DataRowView rowView = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
                if (rowView == null) return;
                if (rowView["Value"] is DBNull)
                {
                    this.SaveFileAs();
                    return;
                }

                string name = rowView["Value"].ToString();

                string filePath = null;
                string sortFilterXmlFile = null;
                GetFiles(name, out filePath, out sortFilterXmlFile);
                // The old file pair is deleted first, and fresh copies of the working files are
                // then written to the same paths.
                InputOutputUtilities.DeleteFile(filePath);
                InputOutputUtilities.DeleteFile(sortFilterXmlFile);

                string selectedParametersFileName = ApplicationData.GetFileName(_selectedParametersFileName);
                string groupingFileName = ApplicationData.GetFileName(_groupingFileName);
                ElementFilterSelected.SetConfigurationName(groupingFileName, name);
                InputOutputUtilities.CopyFile(selectedParametersFileName, filePath);
                InputOutputUtilities.CopyFile(groupingFileName, sortFilterXmlFile);
                // The sort/filter state is stored under the combo box's SelectedValue text.
                SerializeSortFilterController(this._comboBoxSavedConfiguration.SelectedValue.ToString());
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" buttonSave_Click(object sender, EventArgs e)  ", ex);
            }
        }

        /// <summary>
        /// Renames the selected configuration by deleting its files and writing fresh copies of the
        /// working files under the new name. Nothing happens when the combo box has fewer than two
        /// items, when the row's Value is DBNull, or when the dialog is cancelled or returns an
        /// empty name.
        /// </summary>
        public override void RenameClick()
        {
            try
            {
                if (this._comboBoxSavedConfiguration.Items.Count < 2) return;

                string selectedName = null;
                DataRowView rowView = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
                if (rowView["Value"] is DBNull) return;
                selectedName = rowView["Value"].ToString();
                
                string name = null; 

                FormGetValue formGetValue = new FormGetValue(this._buttonRename.Text, typeof(String), Localization.GetString("messageEnterConfigurationName"));
                this.SetSelectedValue(ref formGetValue);

                if (formGetValue.ShowDialog() == DialogResult.OK)
                {
                    name = formGetValue.ReturnValue;
                }

                if (String.IsNullOrEmpty(name)) return;

                string newFilePath = null;
                string newSortFilterXmlFile = null;
                GetFiles(name, out newFilePath, out newSortFilterXmlFile);
                // A name that matches the current one apart from letter case skips the existence
                // check, because that file belongs to the configuration being renamed.
                if (!String.Equals(name, selectedName, StringComparison.OrdinalIgnoreCase) && File.Exists(newFilePath))
                {
                    Utilities.Utilities.ShowText(Localization.GetString("messageConfiguration001", name));
                    return;
                }

                string filePath = null;
                string sortFilterXmlFile = null;
                GetFiles(selectedName, out filePath, out sortFilterXmlFile);

                // The old files are deleted before the copies are written, so when the old and new
                // paths are the same, the fresh copies are what remains.
                InputOutputUtilities.DeleteFile(filePath);
                InputOutputUtilities.DeleteFile(sortFilterXmlFile);

                string selectedParametersFileName = ApplicationData.GetFileName(this._selectedParametersFileName);
                string groupingFileName = ApplicationData.GetFileName(this._groupingFileName);
                ElementFilterSelected.SetConfigurationName(groupingFileName, name);

                // The same out variables are reused, now holding the paths for the new name.
                this.GetFiles(name, out filePath, out sortFilterXmlFile);

                InputOutputUtilities.CopyFile(selectedParametersFileName, filePath);
                InputOutputUtilities.CopyFile(groupingFileName, sortFilterXmlFile);
                
                // The stored sort/filter entry is renamed only when a single category is set.
                if (this.SortFilterController != null && !String.IsNullOrEmpty(this.singleCategory))
                {
                    this.SortFilterController.Rename(this.singleCategory, selectedName, name);
                }
                this._elementFilterSelected.ConfigurationName = name;

                this._comboBoxSavedConfiguration.SelectedIndexChanged -= comboBoxSavedConfiguration_SelectedIndexChanged;
                this.SetSavedConfiguration(null, null);
                this.SetConfigurationControls();
                this._comboBoxSavedConfiguration.SelectedIndexChanged += comboBoxSavedConfiguration_SelectedIndexChanged;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" buttonRename_Click(object sender, EventArgs e)  ", ex);
            }
        }

        /// <summary>
        /// Deletes the configuration named by the combo box text. A selected row whose Value is
        /// DBNull is kept. Selection moves to index 0 before the files are removed. Then the list
        /// is rebuilt and CloseDataRefresh reapplies the browser state.
        /// </summary>
        public override void DeleteClick()
        {
            try
            {
                DataRowView rowView = _comboBoxSavedConfiguration.SelectedItem as DataRowView;

                if (rowView != null && rowView["Value"] is DBNull) return;

                int currentIndex = this._comboBoxSavedConfiguration.SelectedIndex;
                // The name comes from the combo box Text, not from the row's Value column.
                string selectedName = this._comboBoxSavedConfiguration.Text;

                string filePath = null;
                string sortFilterXmlFile = null;
                GetFiles(selectedName, out filePath, out sortFilterXmlFile);
 
                // The handler is not detached here, so moving to index 0 raises
                // SelectedIndexChanged.
                this._comboBoxSavedConfiguration.SelectedIndex = 0;
                InputOutputUtilities.DeleteFile(filePath);
                InputOutputUtilities.DeleteFile(sortFilterXmlFile);

                if (this.SortFilterController != null && !String.IsNullOrEmpty(this.singleCategory))
                {
                    this.SortFilterController.Delete(this.singleCategory, selectedName);
                }

                this.SetSavedConfiguration(null, null);
                this.SetConfigurationControls();
                this.CloseDataRefresh();
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" buttonDelete_Click(object sender, EventArgs e)  ", ex);
            }
        }
    }
}
