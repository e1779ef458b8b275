/*
 * Provides a grid-and-tree browser whose rows describe families. It lets the user choose which
 * parameter columns appear, colours parameter cells from comparison results, and opens the file
 * behind a selected row. The column choice is read from and written to an XML file in application
 * data, pruned against the parameters collected from UserFamilies, and merged with a fixed set of
 * technical columns. Those technical columns are hidden again after every data-source change.
 * Before the grouping or column dialog runs, the GUIDs of the rows in the grid go into a shared
 * set; afterwards the rows are filtered back to that set and it is cleared. Colouring reruns after
 * each data-source change and sort, and stores per-cell colour lists that the cell-painting
 * handler draws as vertical stripes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using Autodesk.Revit.UI;

using Tallenex.Revit.LE.Extentions.Common.Controls;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.Forms;
using Tallenex.Mui;

using Tallenex.Revit.SmartBrowser.CommonFunctions;
using Tallenex.Revit.SmartBrowser.ModifyManager;

namespace Tallenex.Revit.SmartBrowser.ProjectManager
{
    public class SB_Reload_BidBrowser2 : Tallenex.Revit.LE.Extentions.Common.Controls.BidBrowserModify2
    {
        private IContainer components;
        /// <summary>
        /// Parameters currently chosen as grid columns, taken from the saved file, from the
        /// controller defaults, or from the parameter dialog.
        /// </summary>
        private List<ParameterInfo> _selectedParametersInfoList;
        /// <summary>
        /// Built by FillParameters from UserFamilies; commonParameters refers to the same
        /// dictionary instance, so a change to one shows in the other.
        /// </summary>
        public Dictionary<string, ParameterInfo> allParameters;
        public Dictionary<string, ParameterInfo> commonParameters;
        /// <summary>
        /// Must be assigned before InitForBrowser, the parameter button or LoadSelectedParameters,
        /// because FillParameters reads its OFamily without a null check.
        /// </summary>
        public LoadFamily.XMLDataClases.Families UserFamilies;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }
        public ToolStripStatusLabel MessageLabel { get; set; }

        /// <summary>
        /// Technical columns kept in the grid for lookups (path, GUID, type object) but hidden from
        /// view each time the data source changes.
        /// </summary>
        List<string> _hiddenColumns = new List<string>() {
            ModifyGlobalConstants.column_GUID,
            ModifyGlobalConstants.column_FullPath,
            ModifyGlobalConstants.column_PngPath,
            ModifyGlobalConstants.column_DwfxPath,
            ModifyGlobalConstants.column_ZALTEZAOriginalFamily,
            ModifyGlobalConstants.column_ZALTEZACurrentFamilyTypeInfo,
            ModifyGlobalConstants.column_AGAoType
        };

        /// <summary>
        /// GUIDs of the rows visible before a dialog, shared between CollectCurrentGridRowsGUIDS
        /// and FilterRowsByCollectedGUIDS so the same subset survives regrouping.
        /// </summary>
        HashSet<string> _currentDataGridRows = new HashSet<string>();
        /// <summary>
        /// Snapshot of the tree's expansion state, taken before the parameter dialog and restored
        /// after it.
        /// </summary>
        Dictionary<string, TreeState> _treeStates = new Dictionary<string, TreeState>();
        public SB_Reload_BidBrowser2()
        {
            InitializeComponent();
            // Wires the handlers that tie the steps together: the generic button opens parameter
            // selection, data-source changes and sorts recolour cells, the configure events
            // snapshot and restore the row subset, and cell painting draws the colour stripes.
            GenericButton.Click += new System.EventHandler(GenericButton_SelectParameters_Click);
            DataSourceChanged += new EventHandler(SB_BidBrowser2_DataSourceChanged);
            dataGridView.Sorted += dataGridView_Sorted;
            BeforeConfigure += new EventHandler(bidBrowser_BeforeConfigure);
            AfterConfigure += new EventHandler(bidBrowser_AfterConfigure);
            dataGridView.CellPainting += dataGridView_CellPainting;
            try
            {
                // Removes the last separator from the grid's context menu and hides the
                // delete-rows item; any failure here is ignored so that construction still
                // completes.
                int lastMenuSeparatorIndex = FormsUtilities.GetLastMenuSeparatorIndex(cmGrid.Items);
                cmGrid.Items.RemoveAt(lastMenuSeparatorIndex);
                menuItemDeleteRows.Visible = false;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Order matters: parameters are collected first so LoadSelectedParameters can prune
        /// against them, then visible columns are built, then the special columns are appended, and
        /// only then is the base initialised with that list.
        /// </summary>
        public void InitForBrowser(ExternalCommandData commandData, DataTable dataTable, BidBrowserControler controler)
        {
            if (allParameters == null && commonParameters == null)
            {
                FillParameters();
            }
            _selectedParametersInfoList = LoadSelectedParameters();
            // Controller defaults are used only when loading yields null; a failed load returns an
            // empty list, which is not null, so in that case no columns are selected.
            if (_selectedParametersInfoList == null && controler != null)
            {
                var typedControler = controler as SB_CommonControlers;
                if (typedControler != null && typedControler.FormDefaultParameters != null && typedControler.FormDefaultParameters.Count > 0)
                {
                    _selectedParametersInfoList = typedControler.FormDefaultParameters;
                }
            }
            if (_selectedParametersInfoList != null)
            {
                this._visibleColumns = new List<string>(_selectedParametersInfoList.Select(x => x.Name));
            }
            else
            {
                this._visibleColumns = new List<string>();
            }
            // Appends the technical columns so that lookups such as FullPath, GUID and the type
            // object still find their cells even if the user chose none of them.
            AddSpecialColumns();
            base.Init(commandData, dataTable, controler);
        }

        public override void buttonDrawTable_Click(object sender, System.EventArgs e)
        {
            // Uses only the first selected cell's row, so with several rows selected only that
            // row's file is opened.
            if (this.dataGridView.SelectedCells != null && this.dataGridView.SelectedCells.Count > 0)
            {
                MessageLabel.Text = "";
                var fullpath = this.dataGridView.SelectedCells[0].OwningRow.Cells[ModifyGlobalConstants.column_FullPath].Value.ToString();
                if (!string.IsNullOrEmpty(fullpath))
                {
                    // An existing file is opened only when command data is present; a missing file
                    // produces a not-found message with the path substituted into the localised
                    // text.
                    if (File.Exists(fullpath) && _commandData != null)
                    {
                        try
                        {
                            _commandData.Application.OpenAndActivateDocument(fullpath);
                        }
                        catch (Exception ex)
                        {
                            System.Windows.Forms.MessageBox.Show(ex.Message, this.buttonDrawTable.Text, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                        }
                    }
                    else if (!File.Exists(fullpath))
                    {
                        System.Windows.Forms.MessageBox.Show(string.Format(Localization.GetString("messageFileNotFound"), fullpath), this.buttonDrawTable.Text, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    }
                }
            }
        }

        /// <summary>
        /// Hides the technical columns on every rebind, then recolours, because the new rows carry
        /// no cell styles yet.
        /// </summary>
        private void SB_BidBrowser2_DataSourceChanged(object sender, EventArgs e)
        {
            DataGridView grid = (DataGridView)sender;
            foreach (DataGridViewColumn column in grid.Columns)
            {
                column.Visible = !_hiddenColumns.Contains(column.Name);
            }
            ColorCels();
        }

        void dataGridView_Sorted(object sender, EventArgs e)
        {
            // Recomputes the colouring after each sort.
            ColorCels();
        }

        private void bidBrowser_AfterConfigure(object sender, EventArgs e)
        {
            // Runs after a confirmed grouping and narrows the rows back to the GUIDs captured in
            // BeforeConfigure.
            FilterRowsByCollectedGUIDS();
        }

        private void bidBrowser_BeforeConfigure(object sender, EventArgs e)
        {
            // Snapshots the GUIDs of the currently shown rows before the grouping dialog changes
            // the tree.
            CollectCurrentGridRowsGUIDS();
        }

        private void GenericButton_SelectParameters_Click(object sender, EventArgs e)
        {
            if (allParameters == null && commonParameters == null)
            {
                FillParameters();
            }
            // The tree state and the row GUIDs are captured before the dialog, and restored after
            // it whether the dialog was confirmed or cancelled.
            _treeStates = TreeViewUtilities.SaveTreeState(TreeView);
            CollectCurrentGridRowsGUIDS();
            // The dialog starts from a freshly loaded and pruned selection rather than from
            // _selectedParametersInfoList.
            SelectElementsForm selectElementsForm = new SelectElementsForm(allParameters, commonParameters, LoadSelectedParameters());
            selectElementsForm.CheckBoxCommonParameters.Visible = false;
            selectElementsForm.ShowDialog();
            if (selectElementsForm.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                // On OK the choice is persisted first, then the in-memory list and the visible
                // columns are rebuilt, and the technical columns are re-added so they are not
                // lost.
                this.SaveSelectedParameters(selectElementsForm.SelectedParameters);
                this._selectedParametersInfoList = selectElementsForm.SelectedParameters;
                this._visibleColumns = new List<string>(selectElementsForm.SelectedParameters.Select(x => x.Name));
                AddSpecialColumns();
            }

            FilterRowsByCollectedGUIDS();
            TreeViewUtilities.RestoreTreeState(TreeView, _treeStates);
            // The state is discarded after restoring; the next click reassigns it from
            // SaveTreeState.
            if (_treeStates != null)
            {
                _treeStates.Clear();
                _treeStates = null;
            }
        }

        protected override void buttonConfigureGrouping_Click(object sender, EventArgs e)
        {
            // Raises BeforeConfigure itself before showing the dialog, so the row GUIDs are
            // captured even if the dialog is cancelled.
            if (BeforeConfigure != null)
            {
                BeforeConfigure(sender, e);
            }
            // The flag stays false when the dialog is cancelled; in that case AfterConfigure is
            // not raised and the captured GUIDs stay in the set until the next collect clears it.
            ConfigureGroupingOK = false;
            _controler.GetFilter(out _filter, out _filterSelected);
            FormConfgirueFilterModify2 form = new FormConfgirueFilterModify2(_filter, _filterSelected, ((Button)sender).Text);
            form.ShowDialog();
            if (form.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                this.CollectUiData();
                // Grouping fields come from the filter's deserialised selection; the tree is
                // rebuilt from them before the after-configure handlers run.
                this._groupFields = this._filter.DeserializeSelected().Fields;
                this.UpdateTree();
                this.ConfigureGroupingOK = true;
                if (this.AfterConfigure != null)
                {
                    this.AfterConfigure(sender, e);
                }
                if (this.AfterConfigureQuantity != null)
                {
                    // The data table is passed as the sender to quantity listeners, not the
                    // button.
                    this.AfterConfigureQuantity(this._dataTable, e);
                }
                this.SetUiData();
            }
        }

        /// <summary>
        /// Clears the set, then adds the GUID cell value of every grid row; if the GUID column is
        /// absent the set stays empty and the later filter does nothing.
        /// </summary>
        public void CollectCurrentGridRowsGUIDS()
        {
            if (_currentDataGridRows == null)
            {
                _currentDataGridRows = new HashSet<string>();
            }
            if (_currentDataGridRows != null)
            {
                _currentDataGridRows.Clear();
            }
            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                if (dataGridView.Columns.Contains(ModifyGlobalConstants.column_GUID))
                {
                    _currentDataGridRows.Add((string)row.Cells[ModifyGlobalConstants.column_GUID].Value);
                }
            }
        }

        /// <summary>
        /// Applies a row predicate that keeps DataRows whose GUID is in the collected set, then
        /// empties the set so a repeated call is a no-op until rows are collected again.
        /// </summary>
        public void FilterRowsByCollectedGUIDS()
        {
            if (_currentDataGridRows != null && _currentDataGridRows.Count > 0)
            {
                this.FilterRows((object a) => _currentDataGridRows.Contains((string)((DataRow)a)[ModifyGlobalConstants.column_GUID]));
                try
                {
                    _currentDataGridRows.Clear();
                }
                catch
                {
                    _currentDataGridRows = new HashSet<string>();
                }
            }
        }

        /// <summary>
        /// An empty or omitted file name writes to the shared selected-parameters file; any other
        /// name writes a separate file.
        /// </summary>
        public void SaveSelectedParameters(List<ParameterInfo> selectedParameters, string tmpFileName = "")
        {
            if (string.IsNullOrEmpty(tmpFileName))
            {
                ApplicationData.SerializeXml(selectedParameters, SB_CommonControlers.selectedParametersFileName);
            }
            else
            {
                ApplicationData.SerializeXml(selectedParameters, tmpFileName);
            }
        }
        /// <summary>
        /// Loads the saved selection, drops entries whose Name is not in allParameters, and writes
        /// the pruned list back to the same file. For example, a saved A, B, C with only A and C
        /// available returns A, C and rewrites the file with A, C.
        /// </summary>
        public List<ParameterInfo> LoadSelectedParameters()
        {
            try
            {
                if (allParameters == null)
                {
                    FillParameters();
                }
                // Any exception in filling or deserialising falls to the catch and yields an empty
                // list.
                List<ParameterInfo> parameterInfos = (List<ParameterInfo>)ApplicationData.DeserializeXml(typeof(List<ParameterInfo>), SB_CommonControlers.selectedParametersFileName);
                if (parameterInfos != null && parameterInfos.Count > 0 && allParameters != null)
                {
                    var totalInLocalParameters = new List<ParameterInfo>();
                    //find local not actual selected parameters
                    foreach (var item in parameterInfos)
                    {
                        if (!allParameters.ContainsKey(item.Name))
                        {
                            totalInLocalParameters.Add(item);
                        }
                    }

                    // Removal happens in a second pass because items cannot be removed from
                    // parameterInfos while the first loop enumerates it.
                    if (totalInLocalParameters != null && totalInLocalParameters.Count > 0)
                    {
                        foreach (var item in totalInLocalParameters)
                        {
                            parameterInfos.Remove(item);
                        }
                    }

                    // Runs whenever a non-empty list was loaded, even if nothing was removed.
                    this.SaveSelectedParameters(parameterInfos);

                }
                return parameterInfos;
            }
            catch
            {
                return new List<ParameterInfo>();
            }
        }

        private void FillParameters()
        {
            // Both dictionaries are the same instance, so the common-parameter view in the dialog
            // shows every parameter.
            allParameters = CommonFunctions.CommonFunctions.GetAllParameterAsParameterInfo(UserFamilies.OFamily);
            commonParameters = allParameters;
        }

        /// <summary>
        /// Gets the distinct rows of the selected cells.
        /// </summary>
        /// <returns>
        /// rows of the selected cells
        /// </returns>
        public List<DataGridViewRow> GetSelectedRows()
        {

            try
            {
                // Several selected cells in one row yield that row repeatedly, so Distinct reduces
                // them. For example, three cells spread over two rows give two rows.
                List<DataGridViewRow> _selectedRows = new List<DataGridViewRow>(
                    from DataGridViewCell cell
                    in dataGridView.SelectedCells
                    select cell.OwningRow).
                    Distinct().
                    ToList();
                return _selectedRows;
            }
            catch
            {
                // Unlike the other row getters, this returns null rather than an empty list on
                // failure, so callers must check for null.
                return null;
            }
        }

        /// <summary>
        /// Gets all rows of the grid.
        /// </summary>
        /// <returns>
        /// grid rows
        /// </returns>
        public List<DataGridViewRow> GetAllRows()
        {
            // Returns every grid row, skipping null entries, and an empty list if enumeration
            // throws.
            List<DataGridViewRow> _Rows = new List<DataGridViewRow>();
            try
            {
                foreach (DataGridViewRow row in dataGridView.Rows)
                {
                    if (row != null)
                    {
                        _Rows.Add(row);
                    }
                }
            }
            catch
            {
                _Rows = new List<DataGridViewRow>();
            }
            return _Rows;
        }

        /// <summary>
        /// Gets the data grid view selected rows.
        /// </summary>
        /// <returns>
        /// passed view selected rows
        /// </returns>
        public List<DataGridViewRow> GetDataGridViewSelectedRows()
        {
            List<DataGridViewRow> _selectedRows = new List<DataGridViewRow>();
            try
            {
                // Works from SelectedRows, so only fully selected rows count; rows with only some
                // cells selected are left out, unlike in GetSelectedRows.
                if (dataGridView.Rows != null && dataGridView.SelectedRows != null && dataGridView.SelectedRows.Count > 0)
                {
                    foreach (DataGridViewRow row in dataGridView.SelectedRows)
                    {
                        if (row != null)
                        {
                            _selectedRows.Add(row);
                        }
                    }
                }
            }
            catch
            {
                _selectedRows = new List<DataGridViewRow>();
            }
            return _selectedRows;
        }

        /// <summary>
        /// Each Contains check keeps the list free of duplicates, so calling this repeatedly after
        /// each rebuild is harmless.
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
            if (!_visibleColumns.Contains(ModifyGlobalConstants.column_ZALTEZACurrentFamilyTypeInfo))
            {
                _visibleColumns.Add(ModifyGlobalConstants.column_ZALTEZACurrentFamilyTypeInfo);
            }
            if (!_visibleColumns.Contains(ModifyGlobalConstants.column_AGAoType))
            {
                _visibleColumns.Add(ModifyGlobalConstants.column_AGAoType);
            }
        }

        /// <summary>
        /// Colors the cels.
        /// </summary>
        private void ColorCels()
        {
            try
            {
                // Rows whose type cell holds no type object are left uncoloured.
                foreach (DataGridViewRow row in dataGridView.Rows)
                {
                    LoadFamily.XMLDataClases.oType oType = (LoadFamily.XMLDataClases.oType)row.Cells[ModifyGlobalConstants.column_AGAoType].Value;
                    if (oType != null)
                    {
                        foreach (DataGridViewColumn column in dataGridView.Columns)
                        {
                            // Only editable, visible parameter columns are restyled, and each of
                            // their cells is made read-only; the type-name and family-name columns
                            // are handled separately below.
                            if (!column.ReadOnly && column.Visible && !column.Name.Equals(ModifyGlobalConstants.column_TypeName) && !column.Name.Equals(ModifyGlobalConstants.column_FamilyName))
                            {
                                row.Cells[column.Name].ReadOnly = true;
                                // The cell's parameter is found by matching ParameterName to the
                                // column name; when none matches, the cell gets the no-parameter
                                // colour.
                                IEnumerable<LoadFamily.ParameterData> t = (from p in oType.Parameters where p.ParameterName == column.Name select p);
                                if (t != null && t.Count() > 0)
                                {
                                    LoadFamily.ParameterData pd = t.First();
                                    if (pd != null)
                                    {
                                        List<Color> cellColors = new List<Color>();
                                        // Base colour: any shared parameter gets the shared
                                        // colour, a non-shared type parameter gets the type
                                        // colour, and a non-shared instance parameter keeps its
                                        // default background.
                                        if (pd.isShared || (pd.isShared && (pd.ParameterIsInstance || !pd.ParameterIsInstance)))
                                        {
                                            row.Cells[column.Name].Style.BackColor = ModifyGlobalConstants.color_sharedParameter;
                                        }
                                        else if (!pd.isShared && !pd.ParameterIsInstance)
                                        {
                                            row.Cells[column.Name].Style.BackColor = ModifyGlobalConstants.color_typeParameter;
                                        }
                                        // Each comparison flag below overwrites BackColor, so the
                                        // last matching flag decides the plain background. Each
                                        // flag is also appended to cellColors so that all of them
                                        // can be drawn as stripes.
                                        if (pd.comparisionResult != null && pd.comparisionResult.differentParameterNotFound && pd.isShared)
                                        {
                                            row.Cells[column.Name].Style.BackColor = ModifyGlobalConstants.color_newSharedParameter;
                                            cellColors.Add(ModifyGlobalConstants.color_newSharedParameter);
                                        }
                                        else if (pd.comparisionResult != null && pd.comparisionResult.differentParameterNotFound && !pd.isShared)
                                        {
                                            row.Cells[column.Name].Style.BackColor = ModifyGlobalConstants.color_newParameter;
                                            cellColors.Add(ModifyGlobalConstants.color_newParameter);
                                        }
                                        if (pd.comparisionResult != null && pd.comparisionResult.differentIsInstance)
                                        {
                                            row.Cells[column.Name].Style.BackColor = ModifyGlobalConstants.color_changedInstanceType;
                                            cellColors.Add(ModifyGlobalConstants.color_changedInstanceType);
                                        }
                                        if (pd.comparisionResult != null && pd.comparisionResult.differentParameterGroup)
                                        {
                                            row.Cells[column.Name].Style.BackColor = ModifyGlobalConstants.color_changedGroup;
                                            cellColors.Add(ModifyGlobalConstants.color_changedGroup);
                                        }
                                        if (pd.comparisionResult != null && pd.comparisionResult.differentParameterType)
                                        {
                                            row.Cells[column.Name].Style.BackColor = ModifyGlobalConstants.color_changedParameterType;
                                            cellColors.Add(ModifyGlobalConstants.color_changedParameterType);
                                        }
                                        if (pd.comparisionResult != null && pd.comparisionResult.differentBuiltInParameter)
                                        {
                                            row.Cells[column.Name].Style.BackColor = ModifyGlobalConstants.color_changedBuiltInParameter;
                                            cellColors.Add(ModifyGlobalConstants.color_changedBuiltInParameter);
                                        }
                                        if (pd.comparisionResult != null && pd.comparisionResult.differentIsShared)
                                        {
                                            row.Cells[column.Name].Style.BackColor = ModifyGlobalConstants.color_changedIsShared;
                                            cellColors.Add(ModifyGlobalConstants.color_changedIsShared);
                                        }
                                        // A changed type value only alters the text colour and
                                        // adds no stripe.
                                        if (pd.comparisionResult != null && pd.comparisionResult.differentTypeParameterValue)
                                        {
                                            row.Cells[column.Name].Style.ForeColor = ModifyGlobalConstants.color_changedValue;
                                        }
                                        if (cellColors.Count > 0)
                                        {
                                            // The list is stored in the style's Tag, where
                                            // dataGridView_CellPainting reads it back.
                                            row.Cells[column.Name].Style.Tag = cellColors;
                                        }
                                    }
                                }
                                else
                                {
                                    row.Cells[column.Name].Style.BackColor = ModifyGlobalConstants.color_noParameter;
                                }
                            }
                            else if (column.Name.Equals(ModifyGlobalConstants.column_TypeName) && oType.comparisionResult != null && oType.comparisionResult.typeNotFound)
                            {
                                // A type missing from the comparison gets the changed-value text
                                // colour on its type name.
                                row.Cells[column.Name].Style.ForeColor = ModifyGlobalConstants.color_changedValue;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Draws a cell's colour list as equal vertical stripes, skipping selected cells so the
        /// selection highlight still shows.
        /// </summary>
        void dataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e != null)
            {
                if (e.RowIndex >= 0 && e.ColumnIndex >= 0 && e.CellStyle.Tag != null && (e.State & DataGridViewElementStates.Selected) != DataGridViewElementStates.Selected)
                {
                    var cellColors = e.CellStyle.Tag as List<Color>;
                    if (cellColors != null && cellColors.Count > 0)
                    {
                        // Integer division leaves a remainder that goes to the last stripe. For
                        // example, width 100 with three colours gives stripes of 33, 33 and 34
                        // starting at X, X+33 and X+66.
                        var oneColorSize = e.CellBounds.Width / cellColors.Count;
                        var lastColorSize = e.CellBounds.Width - (oneColorSize * (cellColors.Count - 1));
                        for (int i = 0; i < cellColors.Count; i++)
                        {
                            Color currentColor = cellColors[i];
                            if (i == cellColors.Count - 1)
                            {
                                e.Graphics.FillRectangle(new SolidBrush(cellColors[i]), new Rectangle(e.CellBounds.X + (oneColorSize * i), e.CellBounds.Y, lastColorSize, e.CellBounds.Height));
                            }
                            else
                            {
                                e.Graphics.FillRectangle(new SolidBrush(cellColors[i]), new Rectangle(e.CellBounds.X + (oneColorSize * i), e.CellBounds.Y, oneColorSize, e.CellBounds.Height));
                            }
                        }
                    }
                    // Content and border are painted over the stripes, and Handled stops the
                    // default background from painting over them. A non-list Tag still reaches
                    // this point, so such a cell is painted without any background.
                    e.Paint(e.CellBounds, DataGridViewPaintParts.ContentForeground | DataGridViewPaintParts.Border);
                    e.Handled = true;
                }
            }
        }
    }
}
