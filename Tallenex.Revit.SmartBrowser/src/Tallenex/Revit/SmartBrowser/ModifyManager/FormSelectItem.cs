/*
 * Shows a picker dialog built on FormShowData. It displays one DataTable at a time from a
 * dictionary of captioned tables, and a category combo box switches between them. The constructor
 * makes only the Select column editable, rebuilds the layout as combo box, grid and a four-button
 * row, and then fills the combo box; selecting the first caption there loads its table. Each grid
 * selection change checks the current row's Select cell and, unless MultiSelect is set, unchecks
 * all others. When the saved-jobs category is showing, Delete removes the checked jobs from the
 * saved-jobs XML and from disk, then either rebuilds that table or drops the category entirely.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Data;
using Tallenex.Revit.SmartBrowser.XMLDataClases;
using Tallenex.Revit.LE.Extentions.Common.Forms;
using Tallenex.Revit.SmartBrowser.CgTraderWeb;
using Tallenex.Revit.LE.Extentions.Utilities;
using System.IO;

namespace Tallenex.Revit.SmartBrowser.ModifyManager
{
    public class FormSelectItem : FormShowData
    {
        /// <summary>
        /// When false, which is the default, each selection change clears every Select cell and
        /// checks only the current row's cell.
        /// </summary>
        bool _multiSelect;
        public bool MultiSelect
        {
            get
            {
                return _multiSelect;
            }
            set
            {
                _multiSelect = value;
            }
        }

        private TableLayoutPanel tableLayoutPanelMain;
        private TableLayoutPanel tableLayoutPanelSuper;
        private ComboBox comboBoxSelectItemCategory;

        private Button buttonDelete;
        private Button buttonShowHistory;
        public Button ButtonShowHistory
        {
            get { return buttonShowHistory; }
            set { buttonShowHistory = value; }
        }

        public Button ButtonDelete
        {
            get { return buttonDelete; }
            set { buttonDelete = value; }
        }

        public ComboBox ComboBoxSelectItemCategory
        {
            get { return comboBoxSelectItemCategory; }
            set { comboBoxSelectItemCategory = value; }
        }

        /// <summary>
        /// Order matters here. The grid columns are configured first and the layout is rebuilt
        /// next. The dictionary must be assigned before FillComboBox, because selecting index 0
        /// there raises SelectedIndexChanged, which reads the dictionary and buttonDelete.
        /// </summary>
        public FormSelectItem(Dictionary<string,DataTable> filesDictionary, DataView dataView, string capture, 
                                DataGridViewSelectionMode selectionMode, bool[] columnsVisibilityMatrix, int[] columnsWidthsMatrix, string[] columnsHeaderTextsMatrix)
            : base(dataView, capture, selectionMode, columnsVisibilityMatrix, columnsWidthsMatrix, columnsHeaderTextsMatrix, true)
        {
            // The initial view is kept so it can be shown again when the saved-jobs category is
            // removed after its last job is deleted.
            _emptyDataView = dataView;
            SetFormFields();
            this._msg.Visible = false;
            this.Width = 677;
            this.Height = 300;

            // Grid-level multi-select is turned off. Picking several rows is done through the
            // Select check boxes, governed by MultiSelect.
            dataGrid.MultiSelect = false;
            dataGrid.SelectionChanged += new System.EventHandler(dataGrid_SelectionChanged);

            RemakeFormDesign();
            _filesDictionary = filesDictionary;
            FillComboBox();
        }

        /// <summary>
        /// Detaches the base form's grid and button panel and re-parents them. The main panel has
        /// three rows: the combo box at auto height, the grid filling the remaining height, and the
        /// buttons at auto height. This panel sits inside a padded outer panel that docks to fill
        /// the form.
        /// </summary>
        private void RemakeFormDesign()
        {
            this.Controls.Remove(dataGrid);
            this.Controls.Remove(this.TableLayoutPanel1);

            buttonShowHistory = new System.Windows.Forms.Button();
            this.buttonShowHistory.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Right));
            this.buttonShowHistory.AutoSize = true;
            this.buttonShowHistory.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonShowHistory.Location = new System.Drawing.Point(3, 3);
            this.buttonShowHistory.MinimumSize = new System.Drawing.Size(80, 0);
            this.buttonShowHistory.Name = "buttonShowHistory";
            this.buttonShowHistory.Size = new System.Drawing.Size(80, 23);
            this.buttonShowHistory.TabIndex = 27;
            this.buttonShowHistory.Text = Tallenex.Mui.Localization.GetString("buttonShowHistory");
            this.buttonShowHistory.UseVisualStyleBackColor = true;
            this.buttonShowHistory.Click += new EventHandler(buttonShowHistory_Click);
            // Show History starts hidden and disabled. ManageShowHistoryButtonState does nothing
            // while the button is hidden, so it only becomes usable once a caller makes it visible
            // through ButtonShowHistory.
            this.buttonShowHistory.Enabled = false;
            this.buttonShowHistory.Visible = false;

            buttonDelete = new System.Windows.Forms.Button();
            this.buttonDelete.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Right));
            this.buttonDelete.AutoSize = true;
            this.buttonDelete.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonDelete.Location = new System.Drawing.Point(3, 3);
            this.buttonDelete.MinimumSize = new System.Drawing.Size(80, 0);
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.Size = new System.Drawing.Size(80, 23);
            this.buttonDelete.TabIndex = 27;
            this.buttonDelete.Text = Tallenex.Mui.Localization.GetString("buttonDelete");
            this.buttonDelete.UseVisualStyleBackColor = true;
            this.buttonDelete.Click += new EventHandler(buttonDelete_Click);
            // Delete starts disabled. FillComboBox and SelectedIndexChanged enable it only while
            // the saved-jobs caption is selected.
            this.buttonDelete.Enabled = false;

            // OK and Cancel are removed and added back so that, with the two new buttons, the row
            // reads Show History, Delete, OK, Cancel in columns 0 to 3.
            TableLayoutPanel1.Controls.Remove(this.buttonOK);
            TableLayoutPanel1.Controls.Remove(this.buttonCancel);
            TableLayoutPanel1.ColumnCount = 4;
            TableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
            TableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));

            TableLayoutPanel1.Controls.Add(this.buttonShowHistory, 0, 0);
            TableLayoutPanel1.Controls.Add(this.buttonDelete, 1, 0);
            TableLayoutPanel1.Controls.Add(buttonOK, 2, 0);
            TableLayoutPanel1.Controls.Add(buttonCancel, 3, 0);

            comboBoxSelectItemCategory = new ComboBox();
            this.comboBoxSelectItemCategory.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxSelectItemCategory.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSelectItemCategory.FormattingEnabled = true;
            this.comboBoxSelectItemCategory.Dock = System.Windows.Forms.DockStyle.Fill;
            this.comboBoxSelectItemCategory.Location = new System.Drawing.Point(3, 3);
            this.comboBoxSelectItemCategory.Name = "comboBoxSelectItemCategory";
            this.comboBoxSelectItemCategory.Size = new System.Drawing.Size(221, 21);
            this.comboBoxSelectItemCategory.TabIndex = 16;
            this.comboBoxSelectItemCategory.SelectedIndexChanged += new System.EventHandler(this.comboBoxSelectItemCategory_SelectedIndexChanged);


            tableLayoutPanelMain = new TableLayoutPanel();
            this.tableLayoutPanelMain.AutoSize = true;
            this.tableLayoutPanelMain.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanelMain.ColumnCount = 1;
            this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelMain.Controls.Add(this.comboBoxSelectItemCategory, 0, 0);
            this.tableLayoutPanelMain.Controls.Add(this.dataGrid, 0, 1);
            this.tableLayoutPanelMain.Controls.Add(this.TableLayoutPanel1, 0, 2);
            this.tableLayoutPanelMain.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
            this.tableLayoutPanelMain.RowCount = 3;
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tableLayoutPanelMain.Size = new System.Drawing.Size(400, 390);
            this.tableLayoutPanelMain.TabIndex = 0;

            this.tableLayoutPanelSuper = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanelSuper.AutoSize = true;
            this.tableLayoutPanelSuper.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanelSuper.ColumnCount = 1;
            this.tableLayoutPanelSuper.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelSuper.Controls.Add(this.tableLayoutPanelMain, 0, 0);
            this.tableLayoutPanelSuper.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelSuper.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelSuper.Name = "tableLayoutPanelSuper";
            this.tableLayoutPanelSuper.Padding = new System.Windows.Forms.Padding(8, 8, 8, 2);
            this.tableLayoutPanelSuper.RowCount = 0;
            this.tableLayoutPanelSuper.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelSuper.Size = new System.Drawing.Size(400, 390);
            this.tableLayoutPanelSuper.TabIndex = 1;

            this.Controls.Add(this.tableLayoutPanelSuper);
        }

        /// <summary>
        /// Uses the SavedJob object stored in the first selected row. ManageShowHistoryButtonState
        /// enables this button only when exactly one row is selected, that job's History folder
        /// exists and it has a run date.
        /// </summary>
        private void buttonShowHistory_Click(object sender, EventArgs e)
        {
            List<DataGridViewRow> selectedRows = Tallenex.Revit.LE.Extentions.Utilities.DataGridViewUtilities.GetSelectedRows(dataGrid);
            SavedJob savedJob = selectedRows[0].Cells[ModifyGlobalConstants.column_SavedJob].Value as SavedJob;
            savedJob.ShowHistory();
        }

        /// <summary>
        /// Acts only while the saved-jobs caption is selected and the user confirms. Rows are
        /// chosen by their checked Select cell, not by grid selection.
        /// </summary>
        private void buttonDelete_Click(object sender, EventArgs e)
        {
            if (comboBoxSelectItemCategory != null && comboBoxSelectItemCategory.SelectedItem.ToString().Equals(Tallenex.Mui.Localization.GetString("globalCaptionSavedJobs")))
            {
                if (MessageBox.Show(Tallenex.Mui.Localization.GetString("messageAreYouSureDeleteSavedJobs"), CurrentComponent.Component.DisplayName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    List<DataGridViewRow> tableRows = dataGrid.GetDataGridViewRows();
                    // The query runs lazily, when the foreach enumerates it. Rows built by
                    // FormDataTableForSavedJobsForFormSelectItem start with Select set to false,
                    // so the cast sees a bool.
                    IEnumerable<DataGridViewRow> selectedRows = (from item in tableRows
                                                                 let isSelected = (bool)item.Cells[ModifyGlobalConstants.column_Select].Value
                                                                 where isSelected
                                                                 select item);
                    if (selectedRows != null)
                    {
                        // The saved-jobs list is loaded once. Each matched job is removed from
                        // this in-memory copy, and the whole copy is written back after the loop.
                        SavedJobsData savedJobsData = SavedJobsData.GetExistingSavedJobs();

                        foreach (DataGridViewRow dataRow in selectedRows)
                        {
                            // Each row is processed inside its own catch, so a failure on one job
                            // does not stop the others from being deleted.
                            try
                            {
                                string jobFolder;
                                SavedJob savedJob = null;
                                {
                                    string fullPath = dataRow.Cells[ModifyGlobalConstants.column_FullPath].Value as string;
                                    jobFolder = dataRow.Cells[ModifyGlobalConstants.column_JobFolder].Value as string;
                                    string jobName = dataRow.Cells[ModifyGlobalConstants.column_JobName].Value as string;
                                    string jobOriginalFilePath = dataRow.Cells[ModifyGlobalConstants.column_OriginailFilePath].Value as string;

                                    savedJob = null;
                                    if (savedJobsData != null && savedJobsData.SavedJobs != null && savedJobsData.SavedJobs.Count > 0)
                                    {
                                        // A job matches when its name equals the row's job name
                                        // and its JobOriginalFilePath equals the row's FullPath,
                                        // which holds that same path. Only the first match is
                                        // removed.
                                        var savedJobs = savedJobsData.SavedJobs.Where(s => s.JobName.Equals(jobName) &&
                                                                                      (s.JobOriginalFilePath.Equals(fullPath)));
                                        if (savedJobs != null && savedJobs.Count() > 0)
                                        {
                                            savedJob = savedJobs.First();
                                        }
                                    }
                                    if (savedJob != null)
                                    {
                                        savedJobsData.SavedJobs.Remove(savedJob);
                                    }

                                    SavedJobsData.DeleteAllTopFilesofSavedJob(jobFolder, jobName);
                                }

                                try
                                {
                                    // The job folder is the directory containing the job's file,
                                    // and it is deleted recursively. Errors here are ignored after
                                    // the top files were already removed.
                                    Directory.Delete(jobFolder, true);
                                }
                                catch
                                {

                                }

                            }
                            catch
                            {

                            }

                        }
                        // The list is written back even when no entry matched. Then the category
                        // is either dropped, when no jobs remain, or its table is rebuilt from
                        // what is left.
                        ApplicationData.SerializeXml(savedJobsData, ModifyGlobalConstants.File_SavedJobs);

                        if (savedJobsData.SavedJobs.Count == 0)
                        {
                            this.comboBoxSelectItemCategory.Items.Remove(Tallenex.Mui.Localization.GetString("globalCaptionSavedJobs"));
                            _filesDictionary.Remove(Tallenex.Mui.Localization.GetString("globalCaptionSavedJobs"));

                            // _isLoaded is off while the grid is rebound, so selection events
                            // raised by the rebind do not rewrite the Select cells.
                            _isLoaded = false;
                            dataGrid.DataSource = _emptyDataView;
                            _isLoaded = true;

                            if (comboBoxSelectItemCategory.Items.Count > 0)
                            {
                                // Choosing index 0 raises SelectedIndexChanged, which loads the
                                // first remaining category's table.
                                comboBoxSelectItemCategory.SelectedIndex = 0;
                            }

                            if (buttonDelete != null)
                            {
                                buttonDelete.Enabled = false;
                            }
                        }
                        else
                        {
                            // The rebuilt table skips jobs whose file no longer exists. It
                            // replaces the saved-jobs entry in the dictionary and is bound to the
                            // grid directly.
                            DataTable newDataTable = FormDataTableForSavedJobsForFormSelectItem(savedJobsData);
                            _filesDictionary[Tallenex.Mui.Localization.GetString("globalCaptionSavedJobs")] = newDataTable;
                            dataGrid.DataSource = newDataTable;
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Adds the dictionary keys as captions in enumeration order and selects the first one.
        /// That selection change loads the matching table. Delete is enabled when the first caption
        /// is the saved-jobs caption.
        /// </summary>
        public void FillComboBox()
        {
            if (comboBoxSelectItemCategory != null)
            {
                if (_filesDictionary != null && _filesDictionary.Count > 0)
                {
                    foreach (var filesItem in _filesDictionary)
                    {
                        comboBoxSelectItemCategory.Items.Add(filesItem.Key);
                    }
                    if (comboBoxSelectItemCategory.Items.Count > 0)
                    {
                        comboBoxSelectItemCategory.SelectedIndex = 0;
                        if (comboBoxSelectItemCategory.SelectedItem.ToString().Equals(Tallenex.Mui.Localization.GetString("globalCaptionSavedJobs")))
                        {
                            buttonDelete.Enabled = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Cleared while the grid's data source is being replaced, so SelectionChanged calls made
        /// during the rebind skip SetMultiSelection.
        /// </summary>
        bool _isLoaded = false;
        DataView _emptyDataView;
        /// <summary>
        /// Binds the DefaultView of the table keyed by the selected caption, so captions and
        /// dictionary keys must stay identical. Delete is enabled only for the saved-jobs caption.
        /// </summary>
        private void comboBoxSelectItemCategory_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_filesDictionary != null && _filesDictionary.Count > 0)
            {
                _isLoaded = false;
                dataGrid.DataSource = _filesDictionary[comboBoxSelectItemCategory.SelectedItem.ToString()].DefaultView;
                buttonDelete.Enabled = comboBoxSelectItemCategory.SelectedItem.ToString().Equals(Tallenex.Mui.Localization.GetString("globalCaptionSavedJobs"));
                _isLoaded = true;
            }
        }

        /// <summary>
        /// The history button state is recomputed on every selection change, including those fired
        /// while a table is being bound.
        /// </summary>
        private void dataGrid_SelectionChanged(object sender, EventArgs e)
        {
            if (_isLoaded)
            {
                SetMultiSelection(sender, true);
            }
            ManageShowHistoryButtonState();
        }

        /// <summary>
        /// The button is enabled only when it is visible, exactly one row is selected, that row's
        /// job folder contains the History subfolder and its ModificationRunDate is not blank. For
        /// example, with two rows selected it stays disabled. Any exception also leaves it
        /// disabled.
        /// </summary>
        private void ManageShowHistoryButtonState()
        {
            if (buttonShowHistory != null && buttonShowHistory.Visible)
            {
                buttonShowHistory.Enabled = false;
                try
                {
                    List<DataGridViewRow> selectedRows = Tallenex.Revit.LE.Extentions.Utilities.DataGridViewUtilities.GetSelectedRows(dataGrid);
                    if (selectedRows.Count == 1)
                    {
                        string jobFolder = (string)selectedRows[0].Cells[ModifyGlobalConstants.column_JobFolder].Value;
                        jobFolder = Path.Combine(jobFolder, ModifyGlobalConstants.Folder_History);
                        if (Directory.Exists(jobFolder))
                        {
                            string savedDate = (string)selectedRows[0].Cells[ModifyGlobalConstants.column_ModificationRunDate].Value;
                            if (!string.IsNullOrWhiteSpace(savedDate))
                            {
                                buttonShowHistory.Enabled = true;
                            }
                        }
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Works only when the grid's form is a FormShowData whose _isLoded flag is set; that flag
        /// is separate from this class's _isLoaded. With MultiSelect on, this method changes
        /// nothing. Exceptions, such as a missing current cell, are written to the debug log
        /// instead of being thrown.
        /// </summary>
        private void SetMultiSelection(object sender, bool setNewValue)
        {
            try
            {
                DataGridView dataGridView = sender as DataGridView;
                if (dataGridView != null)
                {
                    Tallenex.Revit.LE.Extentions.Common.Forms.FormShowData formShowData = dataGridView.FindForm() as Tallenex.Revit.LE.Extentions.Common.Forms.FormShowData;

                    if (formShowData != null && formShowData._isLoded)
                    {
                        if (!_multiSelect)
                        {
                            foreach (DataGridViewRow dataGridViewRow in dataGridView.Rows)
                            {
                                dataGridViewRow.Cells[ModifyGlobalConstants.column_Select].Value = false;
                            }
                            if (setNewValue)
                            {
                                dataGridView.CurrentCell.OwningRow.Cells[ModifyGlobalConstants.column_Select].Value = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Tallenex.Revit.LE.Extentions.Utilities.DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }

        /// <summary>
        /// Makes every column read-only except Select, so the user can only toggle the check boxes.
        /// The Select column can also be sorted by clicking its header.
        /// </summary>
        private void SetFormFields()
        {
            dataGrid.ReadOnly = false;
            foreach (DataGridViewColumn item in dataGrid.Columns)
            {
                item.ReadOnly = true;
            }
            dataGrid.Columns[ModifyGlobalConstants.column_Select].ReadOnly = false;

            dataGrid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;

            dataGrid.Columns[ModifyGlobalConstants.column_Select].SortMode = DataGridViewColumnSortMode.Automatic;
        }

        /// <summary>
        /// Builds the saved-jobs table. The SavedJob object is kept in its own column so Show
        /// History can reach it. Jobs whose JobOriginalFilePath no longer exists are skipped. Any
        /// exception returns null instead of a table.
        /// </summary>
        public static DataTable FormDataTableForSavedJobsForFormSelectItem(SavedJobsData savedJobs)
        {
            try
            {
                DataTable dataTable = new DataTable();
                dataTable.Columns.Add(ModifyGlobalConstants.column_SavedJob, typeof(SavedJob));
                dataTable.Columns.Add(ModifyGlobalConstants.column_FullPath, typeof(string));
                dataTable.Columns.Add(ModifyGlobalConstants.column_JobFolder, typeof(string));
                dataTable.Columns.Add(ModifyGlobalConstants.column_OriginailFilePath, typeof(string));
                // The values passed to Rows.Add below follow this column order, so the two lists
                // must change together.
                dataTable.Columns.Add(ModifyGlobalConstants.column_Select, typeof(bool));

                dataTable.Columns.Add(ModifyGlobalConstants.column_OriginalFileName, typeof(string));
                dataTable.Columns.Add(ModifyGlobalConstants.column_JobName, typeof(string));
                dataTable.Columns.Add(ModifyGlobalConstants.column_Date, typeof(string));
                dataTable.Columns.Add(ModifyGlobalConstants.column_ModificationRunDate, typeof(string));

                if (savedJobs != null)
                {
                    if (savedJobs.SavedJobs != null)
                    {
                        if (savedJobs.SavedJobs.Count > 0)
                        {
                            foreach (SavedJob savedJob in savedJobs.SavedJobs)
                            {
                                if (System.IO.File.Exists(savedJob.JobOriginalFilePath))
                                {
                                    string jobFolder = Path.GetDirectoryName(savedJob.JobOriginalFilePath);
                                    // The date shown is taken from the latest file
                                    // GetLatestFileofSavedJob returns when that file exists.
                                    // Otherwise it falls back to the job file's own last write
                                    // time, formatted with hours and minutes.
                                    string timeStamp = Functions.GetTimestampWithHoursAndMinutes(File.GetLastWriteTime(savedJob.JobOriginalFilePath), false);

                                    string filePath = SavedJobsData.GetLatestFileofSavedJob(jobFolder, savedJob.JobName);
                                    if (File.Exists(filePath))
                                    {
                                        timeStamp = Functions.GetTimestampWithHoursAndMinutes(File.GetLastWriteTime(filePath), false);
                                    }

                                    dataTable.Rows.Add(savedJob,
                                                       savedJob.JobOriginalFilePath,
                                                       jobFolder,
                                                       savedJob.OriginalFilePath,
                                                       false,

                                                       savedJob.OriginalFileName,
                                                       savedJob.JobName,
                                                       timeStamp,
                                                       savedJob.ModificationRunDate);
                                }

                            }
                        }
                    }
                }
                return dataTable;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Keys are the combo-box captions and values are the tables shown. The constructor stores
        /// the caller's dictionary itself, and Delete removes or replaces its saved-jobs entry.
        /// </summary>
        private Dictionary<string ,DataTable> _filesDictionary = null;
    }
}
