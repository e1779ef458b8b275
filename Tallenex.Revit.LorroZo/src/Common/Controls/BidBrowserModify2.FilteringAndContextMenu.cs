/*
 * Filters and edits the rows shown in the grid without touching the source table directly. Each
 * filter builds an empty table with the right columns (GetTmpTable), copies the rows that pass
 * into it, and shows it (ShowTmpTable). The shared _newOldRows map links every displayed copy to
 * its source row, so cell edits and row deletions can be written back to the source. Context-menu
 * handlers filter by selected or distinct values, change values in bulk, and delete rows together
 * with their Revit elements inside a transaction. When _displayDTController is set, building and
 * showing the table are handed to it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit;

using Tallenex.Revit.LorroZo.RevitAPI;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Tallenex.Gui.Forms;
using Tallenex.Revit.LorroZo.Filters.FilterData;
using Tallenex.Revit.LorroZo.Common.Serializations;
using Tallenex.Mui;
using Tallenex.Revit.LorroZo.Utilities;
using Tallenex.Revit.LorroZo.Filter.FilterExtensions;
using Tallenex.Revit.LorroZo.Common.Controls;

namespace Tallenex.Revit.LorroZo.Common.Controls
{
     public partial class BidBrowserModify2
    {
        #region Methods

        #region Obtain Row From: ElementId

        /// <summary>
        /// Scans the rows of _dataTable's default view in order and returns the first whose
        /// "AGAElementHid" cell holds an ElementInfoCS with a matching element id. It returns null
        /// when nothing matches. An exception on a row, such as a missing column or a null Element,
        /// is swallowed and the row is skipped.
        /// </summary>
        public System.Data.DataRow GetDataRowByElementIdEPP(int elementId)
        {
            System.Data.DataRow result = null;
            System.Data.DataRow r;
            ElementInfoCS eICS;
            foreach (System.Data.DataRowView rView in _dataTable.DefaultView)
            {
                r = (System.Data.DataRow)rView.Row;
                try
                {
                    eICS = r["AGAElementHid"] as ElementInfoCS;
                    if (eICS != null)
                    {
                        if (eICS.Element.Id.IntegerValue == elementId)
                        {
                            return r;
                        }
                    }
                }
                catch { }
            }

            return result;
        }

        #endregion

        #region Filter Methods

        #region Filter Rows

        /// <summary>
        /// Stores the selected cells and turns them into column-name and text pairs kept in
        /// RowFilterGrid. It filters with that list and then reports the new grid row count through
        /// FilteredRowsCountChanged, passing the count as the sender.
        /// </summary>
        private void miFilterBySelectedData_Click(object sender, EventArgs e)
        {
            selected = new List<DataGridViewCell>();
            foreach (DataGridViewCell item in dataGridView.SelectedCells)
            {
                selected.Add(item);
            }

            RowFilterGrid = GetDictionary(selected);
            FilterByCells(RowFilterGrid);
            if (FilteredRowsCountChanged != null)
            {
                FilteredRowsCountChanged(dataGridView.Rows.Count, null);
            }
        }

        /// <summary>
        /// Despite its name, builds a list, not a dictionary, so two cells with the same column and
        /// text give two entries. Each entry pairs the owning column's name with the cell value's
        /// ToString().
        /// </summary>
        private List<KeyValue> GetDictionary(List<DataGridViewCell> cells)
        {
            List<KeyValue> result = new List<KeyValue>();

            foreach (var cell in cells)
            {
                result.Add(new KeyValue(cell.OwningColumn.Name, cell.Value.ToString()));
            }

            return result;
        }


        /// <summary>
        /// A row is kept when, for every column that has a selected cell, it equals at least one of
        /// that column's selected values: OR within a column, AND across columns. For example, with
        /// selected cells A="x", A="y" and B="1", a row with A="y", B="1" is kept and a row with
        /// A="x", B="2" is dropped. Values are compared with Equals. An empty cell list keeps every
        /// row.
        /// </summary>
        private void FilterByCells(List<DataGridViewCell> cells)
        {
            DataTable newDataTable = GetTmpTable();

            Dictionary<int, bool> fullData = new Dictionary<int, bool>(cells.Count);

            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                // Holds one flag per distinct column index, and is reused for each row, so it must
                // be cleared here.
                fullData.Clear();
                //add all combinations to fulldata
                foreach (DataGridViewCell cell in cells)
                {
                    if (!fullData.ContainsKey(cell.ColumnIndex))
                    {
                        fullData.Add(cell.ColumnIndex, false);
                    }

                    if (row.Cells[cell.ColumnIndex].Value.Equals(cell.Value))
                    {
                        fullData[cell.ColumnIndex] = true;
                    }
                }

                bool addRow = true;
                
                foreach (var isAdd in fullData.Values)
                {
                    if (isAdd == false)
                    {
                        addRow = false;
                        break;
                    }
                }
                
                // The bound row is the current display copy. If it is in _newOldRows, its source
                // row is looked up and the stale entry removed, whether or not the row survives.
                // Otherwise the bound row is treated as the source itself.
                DataRow originalRow = ((DataRowView)row.DataBoundItem).Row;

                DataRow originalRow2 = null;

                if (_newOldRows.ContainsKey(originalRow))
                {
                    originalRow2 = _newOldRows[originalRow];
                    _newOldRows.Remove(originalRow);
                }
                else
                {
                    originalRow2 = originalRow;
                }

                if (addRow)
                {
                    DataRow rowData = newDataTable.NewRow();
                    foreach (DataColumn dc in newDataTable.Columns)
                    {
                        rowData[dc.ColumnName] = originalRow[dc.ColumnName];
                    }
                    newDataTable.Rows.Add(rowData);
                    // Links the new copy to the source row, so the map again describes exactly the
                    // rows being displayed.
                    _newOldRows.Add(rowData, originalRow2);
                }
            }

            ShowTmpTable(newDataTable);
        }

        /// <summary>
        /// Works like the cell overload, but each filter entry names its column and holds text. A
        /// row's cell matches when its ToString() equals that text, so the filter needs no live
        /// cell objects. The same rules apply: OR within a column, AND across columns, and an empty
        /// list keeps every row.
        /// </summary>
        public void FilterByCells(List<KeyValue> filterData)
        {
            DataTable newDataTable = GetTmpTable();

            Dictionary<int, bool> fullData = new Dictionary<int, bool>(filterData.Count);

            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                fullData.Clear();
                //add all combinations to fulldata
                foreach (KeyValue kv in filterData)
                {
                    DataGridViewColumn c = dataGridView.Columns[kv.Key];
                    if (!fullData.ContainsKey(c.Index))
                    {
                        fullData.Add(c.Index, false);
                    }

                    if (row.Cells[c.Index].Value.ToString() == kv.Value)
                    {
                        fullData[c.Index] = true;
                    }
                }

                bool addRow = true;

                foreach (var isAdd in fullData.Values)
                {
                    if (isAdd == false)
                    {
                        addRow = false;
                        break;
                    }
                }

                DataRow originalRow = ((DataRowView)row.DataBoundItem).Row;

                DataRow originalRow2 = null;

                if (_newOldRows.ContainsKey(originalRow))
                {
                    originalRow2 = _newOldRows[originalRow];
                    _newOldRows.Remove(originalRow);
                }
                else
                {
                    originalRow2 = originalRow;
                }

                if (addRow)
                {
                    DataRow rowData = newDataTable.NewRow();
                    foreach (DataColumn dc in newDataTable.Columns)
                    {
                        rowData[dc.ColumnName] = originalRow[dc.ColumnName];
                    }
                    newDataTable.Rows.Add(rowData);
                    _newOldRows.Add(rowData, originalRow2);
                }
            }

            ShowTmpTable(newDataTable);
        }

        #endregion //Filter Rows

        #region Filter Rows By Function

        /// <summary>
        /// Keeps only the displayed rows for which the predicate returns true on the bound display
        /// row, and relinks each copy to the same source row. The indexer needs every displayed row
        /// to be present in _newOldRows. A null predicate leaves the new table empty.
        /// </summary>
        public void FilterRows(ShowRow<object> showRow)
        {
            DataTable newDataTable = GetTmpTable();
            
            foreach (DataGridViewRow rowGrid in dataGridView.Rows)
            {
                DataRow rowTable = ((DataRowView)rowGrid.DataBoundItem).Row;
                
                DataRow rowStart = _newOldRows[rowTable];
                _newOldRows.Remove(rowTable);
                
                if (showRow != null && showRow(rowTable))
                {
                    DataRow newRow = newDataTable.NewRow();
                    foreach (DataColumn dc in newDataTable.Columns)
                    {
                        // A column that cannot be copied is skipped and keeps its default value in
                        // the new row.
                        try
                        {
                            newRow[dc.ColumnName] = rowTable[dc.ColumnName];
                        }
                        catch { }
                    }
                    newDataTable.Rows.Add(newRow);
                    _newOldRows.Add(newRow, rowStart);
                }
                
            }

            ShowTmpTable(newDataTable);
        }

        #endregion //Filter Rows By Function

        #endregion //Filter Methods

        /// <summary>
        /// Binds the filtered table to the grid and restores tooltips, the group-column colour and
        /// saved widths. It then raises FilteredDataForEnyway with the grid as sender. Without a
        /// controller, a call made while RefreshDataNeeded is false only sets the flag and returns,
        /// and the given table is not shown.
        /// </summary>
        public virtual void ShowTmpTable(DataTable t)
        {
            if (_displayDTController == null)
            {
                if (!RefreshDataNeeded)
                {
                    RefreshDataNeeded = true;
                    return;
                }
                
                // The grid is unbound before the garbage collector runs, so the previously bound
                // table is no longer referenced by the grid when the new one is set.
                dataGridView.DataSource = null;
                GC.Collect();
                dataGridView.DataSource = t;
                
                if (ParameterData != null)
                    ParameterData.SetToolTips(ref dataGridView);

                // Group-by columns get a pale yellow background so they stand out from the
                // ordinary columns.
                foreach (var item in _groupFields)
                {
                    if (_dataTable.Columns.Contains(item))
                    {
                        dataGridView.Columns[item].DefaultCellStyle.BackColor = Color.FromArgb(255, 255, 255, 128);
                    }
                }

                // The width handler is detached while saved widths are restored, so the restore
                // itself is not recorded back into _columnsWidths.
                dataGridView.ColumnWidthChanged -= new DataGridViewColumnEventHandler(dataGridView_ColumnWidthChanged);
                foreach (var item in _columnsWidths.Keys)
                {
                    if (dataGridView.Columns.Contains(item))
                        dataGridView.Columns[item].Width = _columnsWidths[item];
                }
                dataGridView.ColumnWidthChanged += new DataGridViewColumnEventHandler(dataGridView_ColumnWidthChanged);

                if (FilteredDataForEnyway != null)
                {
                    FilteredDataForEnyway(dataGridView, new EventArgs());
                }

            }
            else
            {
                // The handler is detached here as well, so any widths the controller sets are not
                // saved as user changes.
                dataGridView.ColumnWidthChanged -= new DataGridViewColumnEventHandler(dataGridView_ColumnWidthChanged);
                _displayDTController.ShowTmpTable(t, RefreshDataNeeded, dataGridView, _groupFields, _dataTable, ParameterData, FilteredRowsCountChanged, _columnsWidths);
                dataGridView.ColumnWidthChanged += new DataGridViewColumnEventHandler(dataGridView_ColumnWidthChanged);
            }
        }

        /// <summary>
        /// Returns an empty table with the columns a filtered view needs. Group fields come first
        /// and are read-only. Next come the visible columns, or every source column when no visible
        /// list is set. Group fields and names already added are skipped. Types are taken from
        /// _dataTable.
        /// </summary>
        public virtual DataTable GetTmpTable()
        {
            if (_displayDTController == null)
            {
                DataTable tmp = new DataTable();

                foreach (var item in _groupFields)
                {
                    if (_dataTable.Columns.Contains(item) && !tmp.Columns.Contains(item))
                    {
                        tmp.Columns.Add(item, _dataTable.Columns[item].DataType).ReadOnly = true;
                    }
                }


                if (_visibleColumns != null)
                {
                    foreach (var item in _visibleColumns)
                    {
                        if ((_dataTable.Columns.Contains(item, true)) && !_groupFields.Contains(item) && !tmp.Columns.Contains(item, true))
                        {
                            tmp.Columns.Add(item, _dataTable.Columns[item].DataType);
                        }
                    }
                }
                else
                {
                    foreach (DataColumn item in _dataTable.Columns)
                    {
                        if (!_groupFields.Contains(item.ColumnName) && !tmp.Columns.Contains(item.ColumnName))
                        {
                            tmp.Columns.Add(item.ColumnName, item.DataType);
                        }
                    }
                }

                return tmp;
            }
            else
            {
                return _displayDTController.GetTmpTable(_dataTable, _groupFields, _visibleColumns);
            }
        }

        /// <summary>
        /// Runs after a tree selection change, and only when
        /// SelectAllRowsAfterTreeViewSelectionChanged is set and the grid has rows. It selects
        /// every row between the ViewGridRowsStart and ViewGridRowsEnded events. SelectingAllRows
        /// is true during SelectAll so that other selection handlers can tell this bulk selection
        /// apart. Exceptions are swallowed.
        /// </summary>
        public void SelectAllRows(object sender, TreeViewEventArgs e)
        {
            if (SelectAllRowsAfterTreeViewSelectionChanged && dataGridView != null && dataGridView.Rows.Count > 0)
            {
                try
                {
                    if (ViewGridRowsStart != null)
                    {
                        ViewGridRowsStart(sender, e);
                    }

                    SelectingAllRows = true;
                    dataGridView.SelectAll();
                    SelectingAllRows = false;

                    if (ViewGridRowsEnded != null)
                    {
                        ViewGridRowsEnded(sender, e);
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Recursively fills the table with copies of the rows attached to the node and all its
        /// descendants, skipping deleted or detached rows, and links each copy to its source in
        /// _newOldRows. Without a controller, children are added before the node's own rows. With a
        /// controller, the node's rows come first, so the row order of the table differs between
        /// the two modes. The table must hold only columns that exist in the source rows.
        /// </summary>
        public virtual void ViewGridRows(DataTable t, TreeNode node)
        {
            bool displayDT = true;
            try
            { if (_displayDTController != null) { displayDT = false; } }
            catch { }

            if (displayDT)
            {
                foreach (TreeNode item in node.Nodes)
                {
                    ViewGridRows(t, item);
                }
                if (_treeRows.ContainsKey(node))
                {
                    foreach (DataRow row in _treeRows[node])
                    {
                        if (row.RowState != DataRowState.Deleted && row.RowState != DataRowState.Detached)
                        {
                            DataRow rr = t.NewRow();

                            foreach (DataColumn column in t.Columns)
                            {
                                rr[column.ColumnName] = row[column.ColumnName];
                            }

                            _newOldRows.Add(rr, row);
                            t.Rows.Add(rr);
                        }
                    }
                }
            }
            else
            {
                if (_treeRows.ContainsKey(node))
                {
                    foreach (DataRow row in _treeRows[node])
                    {
                        if (row.RowState != DataRowState.Deleted && row.RowState != DataRowState.Detached)
                        {
                            DataRow rr = t.NewRow();

                            foreach (DataColumn column in t.Columns)
                            {
                                rr[column.ColumnName] = row[column.ColumnName];
                            }
                            _newOldRows.Add(rr, row);
                            t.Rows.Add(rr);
                        }
                    }
                }
                foreach (TreeNode item in node.Nodes)
                {
                    ViewGridRows(t, item);
                }
            }
            


            
        }

        /// <summary>
        /// Builds a table with one column for each column that has a selected cell, in grid column
        /// order, and lists that column's distinct values from the visible rows in row order. The
        /// user picks values in DistinctValuesForm. On OK the grid is filtered to those values.
        /// </summary>
        private void miDistinctValues_Click(object sender, EventArgs e)
        {

            //Get selected cells
            IEnumerable<DataGridViewColumn> distinctColumns =
                (from dgvCell in dataGridView.SelectedCells.Cast<DataGridViewCell>()
                where dgvCell.Selected
                select dgvCell.OwningColumn).Distinct();

            DataTable dt = new DataTable();
            Dictionary<string, string> headerNames = new Dictionary<string, string>();

            foreach (DataGridViewColumn item in dataGridView.Columns)
            {
                if (distinctColumns.Contains(item) && !dt.Columns.Contains(item.Name, true))
                {
                    dt.Columns.Add(item.Name, item.ValueType);
                    headerNames.Add(item.Name, item.HeaderText);
                }
            }

            // Each column writes its values down from row 0, reusing rows that earlier columns
            // created. The columns are therefore independent lists placed side by side. For
            // example, A with {x, y, z} and B with {1, 2} give three rows, and the third row has z
            // with an empty B.
            foreach (var column in distinctColumns)
            {
                IEnumerable<object> cellValues =
                    from dgvRow in dataGridView.Rows.Cast<DataGridViewRow>()
                    where dgvRow.Visible
                    orderby dgvRow.Index
                    select dgvRow.Cells[column.Name].Value into value
                    select value;

                int counter = 0;
                DataRow row;
                foreach (var cellValue in cellValues.Distinct())
                {
                    if (counter < dt.Rows.Count)
                    {
                        row = dt.Rows[counter];
                    }
                    else
                    {
                        row = dt.NewRow();
                        dt.Rows.Add(row);
                    }

                    row[column.Name] = cellValue;

                    counter++;
                }
            }

            DistinctValuesForm f = new DistinctValuesForm(dt, headerNames);

            // Allows 120 pixels per column, applied only between 300 and this control's width. For
            // example, 4 columns give 480, while 2 columns give 240 and the form keeps its own
            // width.
            double DialogWidth = dt.Columns.Count * 120;

            if (DialogWidth < this.Width && DialogWidth > 300)
            {
                f.Width = (int)DialogWidth;
            }

            f.ShowDialog();

            if (f.DialogResult == DialogResult.OK)
            {
                List<DataGridViewCell> cells = new List<DataGridViewCell>();

                // For each picked value, the first grid cell in the same column that equals it
                // serves as the filter template. These cells then follow the same OR-within-column
                // and AND-across-columns rules.
                foreach (var selected in f.SelectedCells)
                {
                    foreach (DataGridViewRow rGrid in dataGridView.Rows)
                    {
                        if (selected.Value.Equals(rGrid.Cells[selected.OwningColumn.Name].Value))
                        {
                            cells.Add(rGrid.Cells[selected.OwningColumn.Name]);
                            break;
                        }
                    }
                    
                }
                RowFilterGrid = GetDictionary(cells);
                FilterByCells(cells);
            }
            // The count is reported even when the dialog is cancelled and nothing was filtered.
            if (FilteredRowsCountChanged != null)
            {
                FilteredRowsCountChanged(dataGridView.Rows.Count, null);
            }
        }

        /// <summary>
        /// Having any handler for this event, even an empty one, stops the DataGridView from
        /// showing its default error dialog. As a result, data errors pass silently.
        /// </summary>
        private void dataGridView_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
        }

        /// <summary>
        /// Copies every column of the edited display row back into its linked source row. This is
        /// how edits made through the filtered view reach the source table. Header events (row
        /// index -1) and rows not in the map are ignored. Columns that fail to copy, such as
        /// read-only ones, are skipped.
        /// </summary>
        private void dataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0)
            {
                DataRow currentRow = ((DataRowView)dataGridView.Rows[e.RowIndex].DataBoundItem).Row;
                if (_newOldRows.ContainsKey(currentRow))
                {
                    DataRow finalRow = _newOldRows[currentRow];
                    foreach (DataColumn dc in currentRow.Table.Columns)
                    {
                        try
                        { finalRow[dc.ColumnName] = currentRow[dc.ColumnName]; }
                        catch { }
                    }
                }
            }
        }

        #region Context Menu

        /// <summary>
        /// Select Column is enabled only when the selection covers exactly one column. Change Value
        /// additionally needs that column to be writable. The cell loop runs last, so one read-only
        /// selected cell disables Change Value again. Enabling Delete Rows is left to
        /// ElementInfoControler.
        /// </summary>
        private void cmGrid_Opening(object sender, CancelEventArgs e)
        {
            List<DataGridViewColumn> col = GetSelectedColumns();
            menuItemChangeValue.Enabled = false;
            menuItemSelectColumn.Enabled = false;

            if (col.Count == 1)
            {
                menuItemSelectColumn.Enabled = true;
                if (!col[0].ReadOnly)
                {
                    menuItemChangeValue.Enabled = true;
                }
            }

            ElementInfoControler.EnableElementDeleteMenu(ref menuItemDeleteRows, dataGridView, _commandData);

            foreach (DataGridViewCell item in dataGridView.SelectedCells)
            {
                if (item.ReadOnly)
                {
                    menuItemChangeValue.Enabled = false;
                    break;
                }
            }

        }

        /// <summary>
        /// Without changeValueCustom, asks for a value seeded from the first selected cell and
        /// writes it into every writable selected cell. Each write fires CellValueChanged, which
        /// also updates the source row. IfColumnSortedBeforeChange captures the grid state in ss
        /// and DGstate, and these are passed to IfColumnSortedAfterChange once the edits are done.
        /// A set changeValueCustom replaces this whole behaviour.
        /// </summary>
        public virtual void miChangeValue_Click(object sender, EventArgs e)
        {
            if (changeValueCustom == null)
            {
                if (dataGridView.SelectedCells.Count > 0)
                {
                    FormGetValue fgv = new FormGetValue(Tallenex.Mui.Localization.GetString("menuItemChangeValue"), dataGridView.SelectedCells[0]);
                    fgv.ShowDialog();
                    if (fgv.DialogResult == DialogResult.OK)
                    {
                        string ss;
                        List<Tuple<DataRow, string>> DGstate;
                        IfColumnSortedBeforeChange(dataGridView, out ss, out DGstate);
                        foreach (DataGridViewCell item in dataGridView.SelectedCells)
                        {
                            if (!item.ReadOnly)
                                item.Value = fgv.ReturnValue;
                        }
                        IfColumnSortedAfterChange(dataGridView, ss, DGstate);
                        buttonExport2Excel.Focus();
                    }
                }
            }
            else
            {
                changeValueCustom(dataGridView);
            }
        }

        private void ChangeFamilyTypeEPP()
        {
        }

        /// <summary>
        /// Works only when whole rows are selected. It deletes the source and display rows of the
        /// selection and, when RemoveRowsManual has subscribers, the Revit elements stored in
        /// "AGAElementHid". After that it refreshes the tree. Any exception rolls back the
        /// transaction, hides the progress window and raises FilteredDataForEnyway.
        /// </summary>
        private void miDeleteRows_Click(object sender, EventArgs e)
        {
            if (dataGridView.SelectedRows.Count > 0)
            {
                Transaction t = null;
              
                try
                {

                    // A transaction is opened only when the host form is not modal. In the modal
                    // case t stays null and no commit is made.
                    Form frm = this.FindForm();
                    //Only create transaction if the form is not modal
                    if (!frm.Modal)
                    {
                        t=TransactionUtilities.Start(_document, frm.Text);
                    }
                    else
                    {
                        t = null;
                    }

              

            if (RemoveRowsManualStart != null)
            {
                RemoveRowsManualStart(sender, e);
                }

                    List<DataRow> rows = new List<DataRow>(dataGridView.SelectedRows.Count);
            ElementSet elementSetForDelete = new ElementSet();
            foreach (DataGridViewRow item in dataGridView.SelectedRows)
            {
                rows.Add(((DataRowView)item.DataBoundItem).Row);

                // Adding elements for delete

                if (RemoveRowsManual != null && item.DataGridView.Columns.Contains("AGAElementHid"))
                {
                    if (item.Cells["AGAElementHid"].Value is Element)
                    {
                        Element el_otmp = item.Cells["AGAElementHid"].Value as Element;
                        if (e != null)
                        {
                            try
                            {
                                elementSetForDelete.Insert(el_otmp);
                            }
                            catch { }
                        }
                    }
                    if (item.Cells["AGAElementHid"].Value is ElementInfoCS)
                    {
                        ElementInfoCS eICS = item.Cells["AGAElementHid"].Value as ElementInfoCS;
                        if (eICS != null && eICS.Element != null)
                        {
                            try
                            {
                                elementSetForDelete.Insert(eICS.Element);
                            }
                            catch { }
                        }
                    }
                }
            }

            DataTable dt = (DataTable)dataGridView.DataSource;

            Progress.Show(Tallenex.Mui.Localization.GetString("messageBoxCaptionDeletingElements"), true);
            Progress.ProgressMargue();

            int rCount = rows.Count;
            int _rCount = rows.Count;

            for (int a = 0; a < rows.Count; a++)
            {
                Progress.SetComment(string.Format(Tallenex.Mui.Localization.GetString("messageDeletingElement"),
                    rCount.ToString(), _rCount));
                // Every selected row must be in _newOldRows. Otherwise the indexer throws and the
                // catch block rolls back. The source row is deleted first, then the display copy.
                DataRow curRow = _newOldRows[rows[a]];
                _newOldRows.Remove(rows[a]);
                curRow.Delete();
                rows[a].Delete();
                // FilteredDataForEnyway is raised once, on the last row, after all rows in the
                // selection have been deleted.
                if (rCount-1 == a)
                {
                    if (FilteredDataForEnyway != null && FilteredDataForEnyway != null)
                    {
                        FilteredDataForEnyway(sender, e);
                    }
                }
            }

            // FilterElementsForDelete, if set, may replace the collected set before the elements
            // are deleted.
            if (RemoveRowsManual != null)
            {
                if (FilterElementsForDelete != null)
                {
                    elementSetForDelete = FilterElementsForDelete(elementSetForDelete);
                }
                DeleteElements(elementSetForDelete);
                
            }



            if (RemoveRowsManualEnded != null)
            {
                RemoveRowsManualEnded(sender, e);
            }

            Progress.Hide();
            UpdateTree();

            if(t!=null)
            {
                TransactionUtilities.Commit(t);
            }
                }
                catch (Exception)
                {
                    TransactionUtilities.RollBack(t);
                    Progress.Hide();

                    if (FilteredDataForEnyway != null)
                    {
                        FilteredDataForEnyway(sender, e);
                    }
                }
            }
        }
        
        /// <summary>
        /// Deletes the elements from the active document, but only when the set is non-empty and
        /// command data is present. Failures are swallowed, so the caller still goes on to commit
        /// the row changes.
        /// </summary>
        private void DeleteElements(ElementSet elementSetForDelete)
        {
            try
            {
                if (elementSetForDelete != null && elementSetForDelete.Size > 0 && _commandData != null)
                {
                    ElementInfoCS.DeleteElement(_commandData.Application.ActiveUIDocument.Document, elementSetForDelete);
                }
            }
            catch { }
        }

        #endregion //Context Menu

        /// <summary>
        /// When the grid is shorter than the tree, the grouping button's bottom margin is set to
        /// the height difference. For example, a tree of 400 and a grid of 370 give a bottom margin
        /// of 30. The other margins keep their values.
        /// </summary>
        private void BidBrowser_Load(object sender, EventArgs e)
        {
            try
            {
                if (dataGridView.Height != treeView.Height)
                {
                    if (dataGridView.Height < treeView.Height)
                    {
                        this.buttonConfigureGrouping.Margin = new Padding(this.buttonConfigureGrouping.Margin.Left,
                            this.buttonConfigureGrouping.Margin.Top, this.buttonConfigureGrouping.Margin.Right, treeView.Height - dataGridView.Height);
                    }
                }
            }
            catch { }
        }
        #region save columns widths
        /// <summary>
        /// Records the user's width for each column name. ShowTmpTable reapplies these widths
        /// whenever a new table is bound.
        /// </summary>
        private void dataGridView_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            _columnsWidths[e.Column.Name] = e.Column.Width;
        }
        /// <summary>
        /// Replaces the source table that GetTmpTable, ShowTmpTable and the element-id lookup read
        /// from. It does not rebind the grid.
        /// </summary>
        public void SetDataTable(DataTable dataTable)
        {
            _dataTable = dataTable;
        }
        #endregion
        #endregion //Methods
    }
}
