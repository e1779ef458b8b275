/*
 * Part of the SB_BidBrowser2 form that saves and restores the grid's scroll position and
 * selection, merges newly added parameters into the selected-parameter list and saves it, and
 * reloads the grid from a list of families on a BackgroundWorker. RefillData starts the worker,
 * and bw_DoWork builds the parameter data and the DataTable off the UI thread.
 * bw_RunWorkerCompleted then swaps in the new families, either initializes the browser or
 * re-applies the current configuration, and restores the tree state saved by
 * RefreshDataGridViewWithNewParameter. The helpers at the end collect distinct paths, type names,
 * formulas and values from the selected cells.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Tallenex.Revit.LE.Extentions.Common.Controls;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.FamilyUI.WinForms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LoadFamily;
using LoadFamily.XMLDataClases;
using Tallenex.Revit.SmartBrowser.CommonFunctions;
using Tallenex.Revit.SmartBrowser.Properties;
using System.IO;
using System.Linq;
using System.Threading;
using System.ComponentModel;
using Tallenex.Revit.SmartBrowser.Common;
using System.Data;
using Tallenex.Mui;

namespace Tallenex.Revit.SmartBrowser.ModifyManager
{
    public partial class SB_BidBrowser2 : BidBrowserModify2
    {
        /// <summary>
        /// Reapplies what SaveDataGridViewState captured after the grid has been rebuilt. Each step
        /// has its own empty catch, so an index that no longer fits the new grid is skipped without
        /// stopping the other steps. The ref indexes come back as Count - 1 when they were greater
        /// than the count.
        /// </summary>
        private void RestoreDataGridViewState(ref int rowIndex, ref int columnIndex, Dictionary<int, List<int>> selectedCellsIndexes)
        {
            try
            {
                if (rowIndex > dataGridView.Rows.Count)
                {
                    rowIndex = dataGridView.Rows.Count - 1;
                }
                dataGridView.FirstDisplayedScrollingRowIndex = rowIndex;
            }
            catch { }

            try
            {
                if (columnIndex > dataGridView.Columns.Count)
                {
                    columnIndex = dataGridView.Columns.Count - 1;
                }
                dataGridView.FirstDisplayedScrollingColumnIndex = columnIndex;
            }
            catch { }

            if (selectedCellsIndexes != null && selectedCellsIndexes.Count > 0)
            {
                try
                {
                    // Deselects the top-left cell before reselecting the saved cells, so it stays
                    // selected only if it was one of them.
                    dataGridView.Rows[0].Cells[0].Selected = false;
                }
                catch
                { }

                foreach (KeyValuePair<int, List<int>> keyValuePair in selectedCellsIndexes)
                {
                    if (keyValuePair.Value != null && keyValuePair.Value.Count > 0)
                    {
                        foreach (int int32 in keyValuePair.Value)
                        {
                            try
                            {
                                // Keys are row indexes and values are column indexes, so {3: [1,
                                // 4]} selects cells (3,1) and (3,4). A cell outside the current
                                // grid throws and is skipped.
                                dataGridView.Rows[keyValuePair.Key].Cells[int32].Selected = true;
                            }
                            catch { }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Captures the first displayed row and column and the selected cells grouped by row index.
        /// RestoreDataGridViewState reapplies these after a reload.
        /// </summary>
        private void SaveDataGridViewState(out int rowIndex, out int columnIndex, out Dictionary<int, List<int>> selectedCellsIndexes)
        {
            rowIndex = dataGridView.FirstDisplayedScrollingRowIndex;
            columnIndex= dataGridView.FirstDisplayedScrollingColumnIndex;

            selectedCellsIndexes = new Dictionary<int, List<int>>();

            if (dataGridView.SelectedCells != null && dataGridView.SelectedCells.Count > 0)
            {
                foreach (DataGridViewCell selectedCell in dataGridView.SelectedCells)
                {
                    if (!selectedCellsIndexes.ContainsKey(selectedCell.RowIndex))
                    {
                        // A row gets one list the first time one of its cells appears, and every
                        // later cell in that row adds its column index to the same list.
                        selectedCellsIndexes.Add(selectedCell.RowIndex, new List<int>());
                    }

                    selectedCellsIndexes[selectedCell.RowIndex].Add(selectedCell.ColumnIndex);
                }
            }

            try
            {
                // Replaces the column index with the display index of the last displayed column.
                // If no column is displayed, GetLastColumn returns null, the DisplayIndex read
                // throws, and the catch keeps the first scrolling column index.
                DataGridViewColumn dgvColumn = dataGridView.Columns.GetLastColumn(DataGridViewElementStates.Displayed, DataGridViewElementStates.None);
                columnIndex = dgvColumn.DisplayIndex;
            }
            catch { }
        }

        /// <summary>
        /// With no configuration controller yet, builds the browser from the stored command data,
        /// table and controller. Otherwise it re-invokes the configuration with true, the flag
        /// bw_RunWorkerCompleted passes for a saved configuration.
        /// </summary>
        private void ReinitBrowserData()
        {
            if (_configurationController == null)
            {
                InitForBrowser(_commandData, _dataTable, _controler);
            }
            else
            {
                _configurationController.InvokeConfiguration(true);
            }
        }

        /// <summary>
        /// Maps each selected cell to its owning row and removes duplicates, so a row with three
        /// selected cells appears once. Returns null if anything throws.
        /// </summary>
        public List<DataGridViewRow> GetSelectedRows()
        {
            try
            {
                List<DataGridViewRow> selectedRows = dataGridView.SelectedCells
                    .Cast<DataGridViewCell>()
                    .Select(cell => cell.OwningRow)
                    .Distinct()
                    .ToList();

                return selectedRows;
            }
            catch { return null; }
        }

        /// <summary>
        /// Keeps the first entry for each parameter name, converts the list to ParameterInfo and
        /// merges it into _selectedParametersInfoList. saveTMP chooses between saving to the
        /// temporary selected-parameters file and calling SaveSelectedParameters with an empty file
        /// name. Nothing happens when the conversion yields null or an empty list.
        /// </summary>
        private void ResaveSelectedParameters(List<ParameterData> addedParameters, bool saveTMP)
        {
            // Two entries named "Width" from different families reduce to the first one, so one
            // column is added per name.
            addedParameters = addedParameters
               .GroupBy(p => p.ParameterName)
               .Select(g => g.First())
               .ToList();

            List<ParameterInfo> convertedParameters = CommonFunctions.CommonFunctions.ConvertParameterDataToParameterInfo(addedParameters);
            if (convertedParameters != null && convertedParameters.Count > 0)
            {
                if (saveTMP)
                {
                    ResaveSelectedParametersWithCopy(convertedParameters);
                }
                else
                {
                    AddNewParametersToExistingSelectedParameters(convertedParameters);
                    SaveSelectedParameters(_selectedParametersInfoList, "");
                }
            }
        }

        private void ResaveSelectedParametersWithCopy(List<ParameterInfo> convertedParameters)
        {
            if (convertedParameters != null && convertedParameters.Count > 0)
            {
                // Errors from merging or saving are swallowed, so a failed temporary save shows no
                // message and leaves whatever the merge already appended.
                try
                {
                    AddNewParametersToExistingSelectedParameters(convertedParameters);
                    SaveSelectedParameters(_selectedParametersInfoList, ModifyGlobalConstants.File_SelectedParametersTMP);
                }
                catch { }
            }
        }

        /// <summary>
        /// Creates the list on first use, then appends only the converted items whose Name is not
        /// already present. Existing entries keep their order and content.
        /// </summary>
        private void AddNewParametersToExistingSelectedParameters(List<ParameterInfo> convertedParameters)
        {
            if (_selectedParametersInfoList == null)
            {
                _selectedParametersInfoList = new List<ParameterInfo>();
            }

            var parametersToAdd = convertedParameters.Where(o1 => !_selectedParametersInfoList.Select(o2 => o2.Name).Contains(o1.Name));
            _selectedParametersInfoList.AddRange(parametersToAdd);
        }

        private void RefreshDataGridViewWithNewParameter(List<ParameterData> addedParameters)
        {
            // Saves the tree state before the asynchronous reload so bw_RunWorkerCompleted can
            // restore it once the new data is assigned.
            _treeStates = TreeViewUtilities.SaveTreeState(treeView);
            // Same first-per-name reduction as in ResaveSelectedParameters, followed by the same
            // merge and save, but written inline here.
            addedParameters = addedParameters
                .GroupBy(p => p.ParameterName)
                .Select(g => g.First())
                .ToList();

            List<ParameterInfo> convertedParameters = CommonFunctions.CommonFunctions.ConvertParameterDataToParameterInfo(addedParameters);
            if (convertedParameters != null && convertedParameters.Count > 0)
            {
                if (_selectedParametersInfoList == null)
                {
                    _selectedParametersInfoList = new List<ParameterInfo>();
                }

                var parametersToAdd = convertedParameters.Where(o1 => !_selectedParametersInfoList.Select(o2 => o2.Name).Contains(o1.Name));
                _selectedParametersInfoList.AddRange(parametersToAdd);

                SaveSelectedParameters(_selectedParametersInfoList, "");
            }
            // The reload runs even when no parameter was converted, so the grid is rebuilt from
            // the current families every time.
            RefillData(UserFamilies.OFamily);
        }

        /// <summary>
        /// Opens the family file named in the full-path cell of the first selected cell's row and
        /// makes it the active Revit document. Open failures and a missing file are shown in
        /// MessageLabel.
        /// </summary>
        public override void buttonDrawTable_Click(System.Object sender, System.EventArgs e)
        {
            if (dataGridView.SelectedCells != null && dataGridView.SelectedCells.Count > 0)
            {
                MessageLabel.Text = "";
                string familyPath = dataGridView.SelectedCells[0].OwningRow.Cells[ModifyGlobalConstants.column_FullPath].Value.ToString();
                if (!string.IsNullOrEmpty(familyPath))
                {
                    // If the file exists but _commandData is null, nothing is opened and the
                    // message stays cleared.
                    if (System.IO.File.Exists(familyPath) && _commandData != null)
                    {
                        try
                        {
                            _commandData.Application.OpenAndActivateDocument(familyPath);
                        }
                        catch (System.Exception ex)
                        {
                            MessageLabel.Text = ex.Message;
                        }
                    }
                    else if (!System.IO.File.Exists(familyPath))
                    {
                        MessageLabel.Text = string.Format(Localization.GetString("messageFileNotFound"), familyPath);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the six ModifyGlobalConstants internal column names (GUID, full path, PNG path,
        /// DWFX path, column_AGACurrentFamilyTypeInfo and column_AGAoType) to _visibleColumns,
        /// skipping any already listed, so repeated calls add nothing.
        /// </summary>
        protected void AddSpecialColumns()
        {
            if (_visibleColumns == null)
            {
                _visibleColumns = new List<string>();
            }
            if (!_visibleColumns.Contains(ModifyGlobalConstants.column_GUID))
            {
                _visibleColumns.Add(ModifyGlobalConstants.column_GUID);
            }
            if (!_visibleColumns.Contains(ModifyGlobalConstants.column_FullPath))
            {
                _visibleColumns.Add(ModifyGlobalConstants.column_FullPath);
            }
            if (!_visibleColumns.Contains(ModifyGlobalConstants.column_PngPath))
            {
                _visibleColumns.Add(ModifyGlobalConstants.column_PngPath);
            }
            if (!_visibleColumns.Contains(ModifyGlobalConstants.column_DwfxPath))
            {
                _visibleColumns.Add(ModifyGlobalConstants.column_DwfxPath);
            }
            if (!_visibleColumns.Contains(ModifyGlobalConstants.column_AGACurrentFamilyTypeInfo))
            {
                _visibleColumns.Add(ModifyGlobalConstants.column_AGACurrentFamilyTypeInfo);
            }
            if (!_visibleColumns.Contains(ModifyGlobalConstants.column_AGAoType))
            {
                _visibleColumns.Add(ModifyGlobalConstants.column_AGAoType);
            }
        }

        /// <summary>
        /// A null list does nothing. Calling this again while the worker is still busy makes
        /// RunWorkerAsync throw InvalidOperationException.
        /// </summary>
        public void RefillData(List<oFamily> families)
        {
            if (families != null)
            {
                InitializeBackGroundWorker();
                _bw.RunWorkerAsync(families);
            }
        }
        /// <summary>
        /// Creates the worker only once and wires its three handlers there, so later calls reuse it
        /// and no handler is attached twice.
        /// </summary>
        private void InitializeBackGroundWorker()
        {
            if (_bw == null)
            {
                _bw = new BackgroundWorker();

                _bw.WorkerSupportsCancellation = true;
                _bw.WorkerReportsProgress = true;

                _bw.DoWork += new DoWorkEventHandler(bw_DoWork);
                _bw.ProgressChanged += new ProgressChangedEventHandler(bw_ProgressChanged);
                _bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_RunWorkerCompleted);
            }
        }
        /// <summary>
        /// Runs on a worker thread. It checks cancellation once at the start, then gathers
        /// parameter data for every family, builds the grid DataTable, and returns both with the
        /// families through e.Result as a RefiledResult.
        /// </summary>
        private void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;

            if (worker.CancellationPending)
            {
                e.Cancel = true;
                return;
            }
            else
            {
                List<oFamily> families = (List<oFamily>)e.Argument;

                Dictionary<string, List<ParameterData>> allParameterNamesWithAllParameterDataPerFamily = null;
                // The dictionary starts as null and is filled through the ref parameter before it
                // is passed to BuildDataTable.
                CommonFunctions.CommonFunctions.GetAllParameterNamesWithAllParameterDataForThem(families, ref allParameterNamesWithAllParameterDataPerFamily);

                Families userFamilies = new Families();
                userFamilies.OFamily = families;
                DataTable dt = DataManager.BuildDataTable(
                    worker,
                    userFamilies,
                    allParameterNamesWithAllParameterDataPerFamily,
                    _commandData.Application.ActiveUIDocument.Document,
                    FormModifyFamilies.FamilyTypesAndParameters);

                RefiledResult result = new RefiledResult(families, dt);

                e.Result = result;
                dt.Dispose();
            }
        }
        /// <summary>
        /// Raised on the thread that called RunWorkerAsync. At 40 percent, for example, the label
        /// shows _readingData followed by " 40%".
        /// </summary>
        private void bw_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (MessageLabel != null)
            {
                MessageLabel.Text = _readingData + " " + e.ProgressPercentage.ToString() + "%";
            }
        }
        /// <summary>
        /// Reports cancellation or an error in MessageLabel. On success it installs the loaded
        /// families and table and refreshes the UI.
        /// </summary>
        private void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                if (MessageLabel != null)
                {
                    MessageLabel.Text = "Canceled!";
                }
            }
            else if (e.Error != null)
            {
                if (MessageLabel != null)
                {
                    MessageLabel.Text = "Error: " + e.Error.Message;
                }
            }
            else
            {
                Thread.Sleep(1);
                if (MessageLabel != null)
                {
                    MessageLabel.Text = Localization.GetString("messageAssigningData");
                }

                RefiledResult result = (RefiledResult)e.Result;

                // Clears the old family list only when it is a different object from the result.
                // Clearing the same object would empty the families just loaded.
                if (UserFamilies.OFamily != null && !ReferenceEquals(UserFamilies.OFamily, result.families))
                {
                    UserFamilies.OFamily.Clear();
                }
                UserFamilies.OFamily = result.families;

                FillParameters();

                if (_configurationController == null)
                {
                    InitForBrowser(_commandData, result.dt, _controler);
                }
                else
                {
                    _dataTable = result.dt;
                    bool savedConfiguration = true;
                    // After a Save As, if the combo box still shows the "please select
                    // configuration" caption, the configuration is invoked as not saved (false).
                    // In every other case it is invoked with true, and SavingAs is then reset.
                    if (_xmlController.SavingAs)
                    {
                        if (_configurationController.ComboBoxSavedConfiguration.Text.Equals(Localization.GetString("globalCaptionPleaseSelectConfiguration")))
                        {
                            savedConfiguration = false;
                        }
                    }
                    _configurationController.InvokeConfiguration(savedConfiguration);
                    _xmlController.SavingAs = false;
                }

                if (MessageLabel != null)
                {
                    Thread.Sleep(1);
                    MessageLabel.Text = Localization.GetString("messageDone");
                }

                // _treeStates is not cleared after restoring, so each later reload applies the
                // same saved state until RefreshDataGridViewWithNewParameter saves it again.
                if (_treeStates != null)
                {
                    TreeViewUtilities.RestoreTreeState(TreeView, _treeStates);
                }
            }
        }

        /// <summary>
        /// Returns each distinct full path of the rows holding selected cells, in the order the
        /// grid enumerates the selection. A cell whose path value cannot be cast to string is
        /// skipped by the catch, and a null path is added once.
        /// </summary>
        private List<string> GetFamilyPathsFromSelectedCells()
        {
            List<string> familyPaths = new List<string>();
            string path;
            foreach (DataGridViewCell cell in dataGridView.SelectedCells)
            {
                try
                {
                    if (cell.OwningRow != null)
                    {
                        path = (string)cell.OwningRow.Cells[ModifyGlobalConstants.column_FullPath].Value;
                        if (!familyPaths.Contains(path))
                        {
                            familyPaths.Add(path);
                        }
                    }
                }
                catch { }
            }
            return familyPaths;
        }
        /// <summary>
        /// Groups the distinct type names from each selected row's current FamilyTypeInfo under
        /// that row's full path. Cells in rows of types "A" and "B" of one family give {path: ["A",
        /// "B"]}, and a row without type info still adds its path with an empty list.
        /// </summary>
        private Dictionary<string, List<string>> GetFamilyPathsAndTypeNamesFromSelectedCells()
        {
            Dictionary<string, List<string>> familyPaths_Types = new Dictionary<string, List<string>>();
            string path;
            foreach (DataGridViewCell cell in dataGridView.SelectedCells)
            {
                try
                {
                    if (cell.OwningRow != null)
                    {
                        path = (string)cell.OwningRow.Cells[ModifyGlobalConstants.column_FullPath].Value;
                        if (!familyPaths_Types.ContainsKey(path))
                        {
                            familyPaths_Types.Add(path, new List<string>());
                        }
                        FamilyTypeInfo currentFamilyTypeInfo = (FamilyTypeInfo)cell.OwningRow.Cells[ModifyGlobalConstants.column_AGACurrentFamilyTypeInfo].Value;
                        if (currentFamilyTypeInfo != null)
                        {
                            if (!familyPaths_Types[path].Contains(currentFamilyTypeInfo.typeName))
                            {
                                familyPaths_Types[path].Add(currentFamilyTypeInfo.typeName);
                            }
                        }
                    }
                }
                catch { }
            }
            return familyPaths_Types;
        }

        /// <summary>
        /// For each selected cell, looks up the parameter in the row's current type whose name
        /// equals the cell's column name and collects its formula when the value is set by a
        /// formula. The result is distinct and sorted. There is no catch here, so a failing cast or
        /// a null parameter list propagates to the caller.
        /// </summary>
        private List<string> GetFormulasFromSelectedCells()
        {
            List<string> formulas = new List<string>();
            foreach (DataGridViewCell cell in dataGridView.SelectedCells)
            {
                FamilyTypeInfo currentFamilyTypeInfo = (FamilyTypeInfo)cell.OwningRow.Cells[ModifyGlobalConstants.column_AGACurrentFamilyTypeInfo].Value;
                if (currentFamilyTypeInfo != null)
                {
                    List<ParameterData> currentParameters = currentFamilyTypeInfo.typeParamsCurrent;
                    IEnumerable<ParameterData> result = from p in currentParameters where p.ParameterName.Equals(cell.OwningColumn.Name) select p;
                    // When several parameters share the column's name, only the first one counts.
                    if (result != null && result.Count() > 0)
                    {
                        ParameterData t = result.First();
                        if (t.IsDeterminedByFormula)
                        {
                            if (!string.IsNullOrWhiteSpace(t.Formula) && !formulas.Contains(t.Formula))
                            {
                                formulas.Add(t.Formula);
                            }
                        }
                    }
                }
            }
            if (formulas != null && formulas.Count > 0)
            {
                // Sorts ascending with the default string comparer, so the caller gets a stable,
                // alphabetical list.
                formulas = (from x in formulas orderby x select x).ToList();
            }
            return formulas;
        }
        /// <summary>
        /// Uses the same lookup as GetFormulasFromSelectedCells but collects the distinct,
        /// non-blank current values. The sort is textual, so selected values "10", "2" and "10"
        /// give ["10", "2"].
        /// </summary>
        private List<string> GetValuesFromSelectedCells()
        {
            List<string> values = new List<string>();
            foreach (DataGridViewCell cell in dataGridView.SelectedCells)
            {
                FamilyTypeInfo currentFamilyTypeInfo = (FamilyTypeInfo)cell.OwningRow.Cells[ModifyGlobalConstants.column_AGACurrentFamilyTypeInfo].Value;
                if (currentFamilyTypeInfo != null)
                {
                    List<ParameterData> currentParameters = currentFamilyTypeInfo.typeParamsCurrent;
                    IEnumerable<ParameterData> result = from p in currentParameters where p.ParameterName.Equals(cell.OwningColumn.Name) select p;
                    if (result != null && result.Count() > 0)
                    {
                        ParameterData t = result.First();
                        if (!string.IsNullOrWhiteSpace(t.ParameterValue))
                        {
                            if (!values.Contains(t.ParameterValue))
                            {
                                values.Add(t.ParameterValue);
                            }
                        }
                    }
                }
            }
            if (values != null && values.Count > 0)
            {
                values = (from x in values orderby x select x).ToList();
            }
            return values;
        }
        /// <summary>
        /// Wraps each entry in double quotes in place, so 10 mm becomes "10 mm". Quotes already
        /// inside a value are left as they are, and a null or empty list is unchanged.
        /// </summary>
        private void AddDoubleQuotesInStartAndEndOfValues(ref List<string> values)
        {
            if (values != null && values.Count > 0)
            {
                for (int i = 0; i < values.Count; i++)
                {
                    values[i] = "\"" + values[i] + "\"";
                }
            }
        }
    }
}
