/*
 * Moves data between a source DataTable, a tree of grouping nodes and a DataGridView, and handles
 * the grid's context menu, sorting and tree-driven row filtering. Rows are copied, either from
 * _treeRows or from a sorted DataView, into an empty-schema table built by GetTmpTable. Each copy
 * is registered in _newOldRows against its source row, and the table is bound through
 * ShowTmpTable; CellValueChanged later uses _newOldRows to push grid edits back to those source
 * rows. When _displayDTController is set, building and binding the table are handed to it, and
 * SortDataEvent, SetRowFilterEvent and changeValueCustom let a host replace the built-in sorting,
 * filtering and value editing. ColumnIndex and RowIndex carry the current cell across a sort and
 * are reset to -1 afterwards, while the sorted flag links dataGridView_Sorted to the header-click
 * handler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

using System.Data;
using System.Windows.Forms;
using System.Xml.Serialization;

using System.Drawing;
using System.Linq;

using Tallenex.Mui;
using Tallenex.Revit.LE.Extentions;
using Tallenex.Revit.LE.Extentions.Common.Controls.DataSerializations;
using Tallenex.Revit.LE.Extentions.Common.EventHandlers;
using Tallenex.Revit.LE.Extentions.Common.Interfaces;
using Tallenex.Revit.LE.Extentions.Common.Serializations;
using Tallenex.Revit.LE.Extentions.Forms;
using Tallenex.Revit.LE.Extentions.Utilities;

namespace Tallenex.Revit.LE.Extentions.Common.Controls
{
    public partial class BidBrowserModify2 : UserControl
    {

        #region Temporary data table

        /// <summary>
        /// Binds a prepared table to the grid, then restores group-column colouring, tooltips and
        /// the column widths saved by dataGridView_ColumnWidthChanged.
        /// </summary>
        public virtual void ShowTmpTable(DataTable t)
        {
            if (_displayDTController != null)
            {
                // The width handler is detached while the controller rebinds, so widths set during
                // binding are not recorded as user changes in _columnsWidths.
                dataGridView.ColumnWidthChanged -=
                    new DataGridViewColumnEventHandler(
                    this.dataGridView_ColumnWidthChanged);
                _displayDTController.ShowTmpTable(t, RefreshDataNeeded, dataGridView, _groupFields, _dataTable, 
                    ParameterData, DataSourceChanged, _columnsWidths);
                dataGridView.ColumnWidthChanged +=
                    new DataGridViewColumnEventHandler(
                    this.dataGridView_ColumnWidthChanged);
                return;
            }
            // When RefreshDataNeeded is false, one call is skipped and the flag is re-armed, so
            // the next call binds.
            if (!RefreshDataNeeded)
            {
                RefreshDataNeeded = true;
                return;
            }
            // The grid is unbound before the new table is assigned, so the new table fully
            // replaces the old binding rather than being merged into it.
            dataGridView.DataSource = null; ;
            GC.Collect();
            dataGridView.DataSource = t;
            if (ParameterData != null)
                ParameterData.SetToolTips(ref dataGridView);
            // Group fields are checked against _dataTable, but their cells are painted in the
            // grid, so the grid must hold a column of the same name. FromArgb(255,255,255,128) is
            // opaque pale yellow.
            foreach (String s in this._groupFields)
            {
                if (_dataTable.Columns.Contains(s))
                {
                    dataGridView.Columns[s].DefaultCellStyle.BackColor =
                        Color.FromArgb(255, 255, 255, 128);
                }
            }
            // The handler is detached so that applying the stored widths does not feed back into
            // _columnsWidths while its Keys are being enumerated.
            dataGridView.ColumnWidthChanged -=
                new DataGridViewColumnEventHandler(
                dataGridView_ColumnWidthChanged);
            foreach (String s in _columnsWidths.Keys)
            {
                if (dataGridView.Columns.Contains(s))
                {
                    dataGridView.Columns[s].Width = _columnsWidths[s];
                }
            }
            dataGridView.ColumnWidthChanged +=
                new DataGridViewColumnEventHandler(
                dataGridView_ColumnWidthChanged);
            if (DataSourceChanged != null) DataSourceChanged(dataGridView, new EventArgs());
        }
        /// <summary>
        /// Returns an empty table whose column order drives the grid. Group fields come first and
        /// are marked read-only. Then come the visible columns, or every data column when
        /// _visibleColumns is null, skipping any that are already present. Example: group [Level]
        /// and visible [Mark, Level, Width] give Level (read-only), Mark, Width.
        /// </summary>
        public virtual DataTable GetTmpTable()
        {
            if (_displayDTController != null)
                return _displayDTController.GetTmpTable(_dataTable, _groupFields, _visibleColumns);
            DataTable t = new DataTable();
            foreach (String s in _groupFields)
            {
                if (_dataTable.Columns.Contains(s))
                {
                    if (!t.Columns.Contains(s))
                        t.Columns.Add(s, _dataTable.Columns[s].DataType).ReadOnly = true;
                }
            }
            if (_visibleColumns != null)
            {
                foreach (String s in _visibleColumns)
                {
                    if (_dataTable.Columns.Contains(s, true) &&
                        !_groupFields.Contains(s) &&
                        !t.Columns.Contains(s, true))
                    {
                        t.Columns.Add(s, _dataTable.Columns[s].DataType);
                    }
                }
            }
            else
            {
                foreach (DataColumn dc in _dataTable.Columns)
                {
                    if (!_groupFields.Contains(dc.ColumnName) &&
                       !t.Columns.Contains(dc.ColumnName))
                        t.Columns.Add(dc.ColumnName, dc.DataType);
                }
            }
            return t;
        }
        #endregion
        #region Select all selected rows in dataGridView
        /// <summary>
        /// Runs only when SelectAllRowsAfterTreeViewSelectionChanged is set and the grid has rows.
        /// SelectingAllRows stays true for the duration of SelectAll, so handlers raised by the
        /// selection change can tell that it is programmatic. Exceptions are swallowed.
        /// </summary>
        public void SelectAllRows(object sender, TreeViewEventArgs e)
        {
            if (
                SelectAllRowsAfterTreeViewSelectionChanged &&
                dataGridView != null &&
                dataGridView.Rows.Count > 0
                )
            {
                try
                {
                    if (BeforeSelectColumns != null) BeforeSelectColumns.Invoke(sender, e);
                    SelectingAllRows = true;
                    dataGridView.SelectAll();
                    SelectingAllRows = false;
                    if (AfterSelectColumns != null) AfterSelectColumns.Invoke(sender, e);
                }
                catch
                {
                }
            }
        }
        #endregion
        #region TreeNode rows

        /// <summary>
        /// Recursively copies the rows attached to a node and to all its descendants into t,
        /// registering each copy in _newOldRows against its source row. Without a controller,
        /// children are copied before the node's own rows (post-order); with a controller, the
        /// node's own rows come first (pre-order).
        /// </summary>
        public virtual void ViewGridRows(DataTable t, TreeNode node)
        {
            bool showDataGroupingRows = true;
            try
            {
                if (_displayDTController != null)
                    showDataGroupingRows = false;
            }
            catch { }
            if (showDataGroupingRows)
            {
                foreach (TreeNode n in node.Nodes)
                {
                    ViewGridRows(t, n);
                }
                if (_treeRows.ContainsKey(node))
                {
                    foreach (DataRow r in _treeRows[node])
                    {
                        // Deleted and detached rows are skipped because their current values
                        // cannot be read. Each copy takes only t's columns, so the source row must
                        // contain every column of t.
                        if (r.RowState != DataRowState.Deleted && r.RowState != DataRowState.Detached)
                        {
                            DataRow temp = t.NewRow();
                            foreach (DataColumn c in t.Columns)
                            {
                                temp[c.ColumnName] = r[c.ColumnName];
                            }
                            _newOldRows.Add(temp, r);
                            t.Rows.Add(temp);
                        }
                    }
                }
            }
            else
            {
                if (_treeRows.ContainsKey(node))
                {
                    foreach (DataRow r in _treeRows[node])
                    {
                        if (r.RowState != DataRowState.Deleted && r.RowState != DataRowState.Detached)
                        {
                            DataRow temp = t.NewRow();
                            foreach (DataColumn c in t.Columns)
                            {
                                temp[c.ColumnName] = r[c.ColumnName];
                            }
                            _newOldRows.Add(temp, r);
                            t.Rows.Add(temp);
                        }
                    }
                }
                foreach (TreeNode n in node.Nodes)
                {
                    ViewGridRows(t, n);
                }
            }
        }

        #endregion
        #region DataGridView - Context menu

        /// <summary>
        /// Opens a dialog listing the distinct values of every editable column that has a selected
        /// cell, and filters the grid by the values the user picks.
        /// </summary>
        private void miDistinctValues_Click(object sender, EventArgs e)
        {
            // The query is deferred, so every cols.Contains call and the enumeration below rerun
            // it over the current selection.
            IEnumerable<DataGridViewColumn> cols =
                (from DataGridViewCell c in dataGridView.SelectedCells
                 where c.ReadOnly == false
                 select c.OwningColumn).Distinct();
            DataTable dt = new DataTable();
            Dictionary<string, string> columns = new Dictionary<string, string>();
            // формування таблиці з відібраних колонок, клітинках в колонці
            foreach (DataGridViewColumn dataGridViewColumn in dataGridView.Columns)
            {
                // Columns are added in the grid's display order. The header texts are passed to
                // the dialog separately.
                if (cols.Contains(dataGridViewColumn) && !dt.Columns.Contains(dataGridViewColumn.Name, true))
                {
                    dt.Columns.Add(dataGridViewColumn.Name, dataGridViewColumn.ValueType);
                    columns.Add(dataGridViewColumn.Name, dataGridViewColumn.HeaderText);
                }
            }
            IEnumerator<DataGridViewColumn> en = cols.GetEnumerator();
            while (en.MoveNext())
            {
                // The distinct values are non-null and non-empty, ordered by value, and are
                // gathered from every grid row, not just the selected ones.
                var distRows = dataGridView.Rows
                               .Cast<DataGridViewRow>()
                               .Where(r => r.Cells[en.Current.Name].Value != null && !string.IsNullOrEmpty(r.Cells[en.Current.Name].Value.ToString()))
                               .OrderBy(r => r.Cells[en.Current.Name].Value)
                               .Select(r => r.Cells[en.Current.Name].Value)
                               .Distinct();
                // Values fill the table column by column, reusing rows that already exist, so row
                // n holds the n-th distinct value of each column. Example: Mark with 3 values and
                // Width with 2 gives 3 rows, and Width is empty in the third.
                int n = 0;
                IEnumerator<object> en1 = distRows.GetEnumerator();
                while (en1.MoveNext())
                {
                    DataRow dataRow;
                    if (n < dt.Rows.Count) dataRow = dt.Rows[n];
                    else
                    {
                        dataRow = dt.NewRow();
                        dt.Rows.Add(dataRow);
                    }
                    dataRow[en.Current.Name] = en1.Current;
                    n++;
                }
            }
            DistinctValuesForm dvf = new DistinctValuesForm(dt, columns);
            // Each column is allowed 120 pixels, and the width is used only when it lies strictly
            // between 300 and this control's width. Example: 4 columns give 480, which is applied
            // when the control is 800 wide; 2 columns give 240, so the default width is kept.
            double tableWidth = dt.Columns.Count * 120;
            if (tableWidth < this.Width && tableWidth > 300) dvf.Width = (int)tableWidth;
            dvf.ShowDialog();
            if (dvf.DialogResult == DialogResult.OK)
            {
                // DistinctValuesForm повертає/записує вибрані клітинки
                // але таблиця дисплеєра(ДР) не співпадає з таблицею 
                // DistinctValuesForm тому записуємо в newSetted
                // клітинки ДР, які співпали з клітинками DistinctValuesForm
                List<DataGridViewCell> newSetted =
                    new List<DataGridViewCell>();
                // For each picked cell, the first grid row whose same-named column holds an equal
                // value supplies the grid cell used for filtering.
                foreach (DataGridViewCell cell in dvf.SelectedCells)
                {
                    foreach (DataGridViewRow row in dataGridView.Rows)
                    {
                        if (cell.Value.Equals(row.Cells[cell.OwningColumn.Name].Value))
                        {
                            newSetted.Add(row.Cells[cell.OwningColumn.Name]);
                            break;
                        }
                    }
                }
                RowFilterGrid = GetDictionary(newSetted);
                FilterByCells(newSetted);
            }
            // The row count is reported whether or not the dialog was confirmed.
            if (RowCountChanged != null) RowCountChanged.Invoke(dataGridView.Rows.Count, null);
        }
        /// <summary>
        /// An attached DataError handler, even an empty one, stops the grid from showing its
        /// default error dialog.
        /// </summary>
        private void dataGridView_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
        }
        /// <summary>
        /// Pushes an edit from the displayed copy back to its source row through _newOldRows. All
        /// columns are copied, not just the edited one, and each failing column is skipped on its
        /// own. The DataBoundItem cast assumes the grid is bound to a DataTable.
        /// </summary>
        private void dataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {

            if (e.RowIndex >= 0)
            {
                DataRow row = ((DataRowView)dataGridView.Rows[e.RowIndex].DataBoundItem).Row;
                if (_newOldRows.ContainsKey(row))
                {
                    DataRow oldRow = _newOldRows[row];
                    foreach (DataColumn column in row.Table.Columns)
                    {
                        try
                        {
                            oldRow[column.ColumnName] = row[column.ColumnName];
                        }
                        catch { }
                    }
                }
            }
        }

        /// <summary>
        /// Select-column is enabled only when exactly one column is selected. Change-value
        /// additionally needs that column, and every selected cell, to be writable. Enabling the
        /// delete item is left to ElementInfoControler.
        /// </summary>
        private void cmGrid_Opening(object sender, CancelEventArgs e)
        {
            List<DataGridViewColumn> dataGridViewColumns = GetSelectedColumns();
            menuItemChangeValue.Enabled = false;

            menuItemSelectColumn.Enabled = false;
            if (dataGridViewColumns.Count == 1)
            {
                menuItemSelectColumn.Enabled = true;

                if (!dataGridViewColumns[0].ReadOnly)
                {
                    menuItemChangeValue.Enabled = true;
                }
            }

            ElementInfoControler.EnableElementDeleteMenu(ref menuItemDeleteRows, dataGridView, _commandData);

            foreach (DataGridViewCell cell in dataGridView.SelectedCells)
            {
                if (cell.ReadOnly)
                {
                    menuItemChangeValue.Enabled = false;
                    break;
                }
            }
        }

        /// <summary>
        /// When changeValueCustom is set, it handles the whole edit. Otherwise a dialog, seeded
        /// from the first selected cell, asks for a single value that is written to every writable
        /// selected cell.
        /// </summary>
        public virtual void miChangeValue_Click(object sender, EventArgs e)
        {
            if (changeValueCustom == null)
            {
                if (dataGridView.SelectedCells.Count > 0)
                {
                    FormGetValue fgv =
                        new FormGetValue(
                            Localization.GetString("menuItemChangeValue"),
                            dataGridView.SelectedCells[0]);
                    fgv.ShowDialog();
                    if (fgv.DialogResult == DialogResult.OK)
                    {
                        string sortedColumn = String.Empty;
                        List<Tuple<DataRow, String>> rows = new List<Tuple<DataRow, String>>();
                        // The sort state is captured before the writes and passed to
                        // IfColumnSortedAfterChange afterwards, bracketing changes that may touch
                        // the sorted column.
                        IfColumnSortedBeforeChange(dataGridView, out sortedColumn, out rows);
                        foreach (DataGridViewCell cell in dataGridView.SelectedCells)
                        {
                            if (!cell.ReadOnly)
                                cell.Value = fgv.ReturnValue;
                        }
                        IfColumnSortedAfterChange(dataGridView, sortedColumn, rows);
                        buttonExport2Excel.Focus();
                    }
                }
                return;
            }
            changeValueCustom(dataGridView);

        }
        #region NotPossibleActions
        private void ChangeFamilyTypeEPP()
        {
        }
        #endregion
        /// <summary>
        /// Deletes the elements from the active Revit document, but only when the set is non-empty
        /// and command data exists. Exceptions are swallowed.
        /// </summary>
        private void DeleteElements(Autodesk.Revit.DB.ElementSet elementSetForDelete)
        {
            try
            {
                if (elementSetForDelete != null &&
                    elementSetForDelete.Size > 0 &&
                    _commandData != null)
                {
                    Autodesk.Revit.DB.Document doc =
                        _commandData.Application.ActiveUIDocument.Document;
                    ElementInfoCS.DeleteElement(doc, elementSetForDelete);
                }
            }
            catch { }
        }
        #endregion
        /// <summary>
        /// When the grid is shorter than the tree, the difference is added as the grouping button's
        /// bottom margin. Example: tree 400 and grid 360 give a margin of 40.
        /// </summary>
        private void BidBrowser_Load(object sender, EventArgs e)
        {
            try
            {
                if (dataGridView.Height != treeView.Height &&
                   dataGridView.Height < treeView.Height)
                {
                    buttonConfigureGrouping.Margin = new Padding(
                    buttonConfigureGrouping.Margin.Left,
                    buttonConfigureGrouping.Margin.Top,
                    buttonConfigureGrouping.Margin.Right,
                    treeView.Height - dataGridView.Height);
                }
            }
            catch { }
        }
        /// <summary>
        /// Records the width under the column name, and ShowTmpTable reapplies it after every
        /// rebind.
        /// </summary>
        private void dataGridView_ColumnWidthChanged(object sender,
            DataGridViewColumnEventArgs e)
        {
            _columnsWidths[e.Column.Name] = e.Column.Width;
        }

        /// <summary>
        /// Only replaces the source table used by GetTmpTable and the group colouring; nothing is
        /// rebound.
        /// </summary>
        public void SetDataTable(DataTable dataTable)
        {
            _dataTable = dataTable;
        }

        #region SortFilter
        /// <summary>
        /// Shows the sort configuration dialog built from the grid's columns, and on OK sorts by
        /// the chosen fields.
        /// </summary>
        private void miSort_Click(object sender, EventArgs e)
        {
            BidBrowserSortControler bidBrowserSortControler = new BidBrowserSortControler(dataGridView);

            ElementFilter editElementFilter;
            ElementFilterSelected editElementFilterSelected;
            bidBrowserSortControler.GetFilter(out editElementFilter, out editElementFilterSelected);


            
            // Indexing an empty SelectedCells throws, and the catch turns that into -1, meaning
            // there is no cell to restore.
            try
            {
                ColumnIndex = dataGridView.SelectedCells[0].ColumnIndex;
                RowIndex = dataGridView.SelectedCells[0].RowIndex;
            }
            catch
            {
                ColumnIndex = -1; RowIndex = -1;
            }
            FormConfgirueFilter fse = new FormConfgirueFilter(editElementFilter,
                editElementFilterSelected, Localization.GetString("message052"));
            fse.ShowDialog();

            if (fse.DialogResult == DialogResult.OK)
            {
                try
                {
                    List<String> fields = editElementFilter.DeserializeSelected().Fields;
                    SortDataGridView(fields);
                    // The current cell is restored by position, not by row identity, so after
                    // sorting it may point at a different record.
                    if (ColumnIndex >= 0 && RowIndex >= 0)
                    {
                        try
                        {
                            dataGridView.CurrentCell =
                                dataGridView.Rows[RowIndex].Cells[ColumnIndex];
                        }
                        catch { }
                    }
                }
                catch (Exception ex)
                {
                    DebugUtilities.WriteLine(
                        "miSort_Click(object sender, EventArgs e)", ex);
                }
            }
            // The indexes are reset whatever the outcome, so a later Sorted or header click does
            // not reuse a stale position.
            ColumnIndex = -1;
            RowIndex = -1;
        }

        /// <summary>
        /// Rebuilds the displayed table in the order given by fields and rebinds it. It does
        /// nothing when the grid is not bound to a DataTable.
        /// </summary>
        public void SortDataGridView(List<String> fields)
        {
            try
            {
                DataTable dt = dataGridView.DataSource as DataTable;
                // _newOldRows is cleared first, so mappings to rows from the previous table do not
                // remain.
                _newOldRows.Clear();
                if (dt != null)
                {
                    DataTable t = GetTmpTable();

                    if (SortDataEvent == null)
                    {
                        // Setting Sort on the current table's DefaultView makes enumerating dv
                        // yield rows in the new order, and they are copied into t in that order.
                        DataView dv = dt.DefaultView;
                        dv.Sort = DataSetUtilities.GetSortString4DataView(fields);
                        // Щоб сортування по грідсу працювало треба запам'ятати 
                        // сортування до того як викроється процедура sorted
                        Sort = fields;
                        foreach (DataRowView dataRowView in dv)
                        {
                            DataRow temp = t.NewRow();
                            foreach (DataColumn c in dt.Columns)
                            {
                                if (t.Columns.Contains(c.ColumnName))
                                {
                                    temp[c.ColumnName] = dataRowView[c.ColumnName];
                                }
                            }
                            t.Rows.Add(temp);
                            // Each copy maps to itself, so after this sort CellValueChanged writes
                            // edits onto the same row and not onto a row of _dataTable.
                            _newOldRows.Add(temp, temp);
                        }
                    }
                    else
                    {
                        // A SortDataEvent handler is expected to fill t and _newOldRows itself.
                        BidBrowserSortDataEventArgs e =
                                new BidBrowserSortDataEventArgs(dt, t, fields, _newOldRows);
                        SortDataEvent(this, e);
                    }
                    // ShowTmpTable may skip one binding if RefreshDataNeeded is false.
                    ShowTmpTable(t);
                }
            }
            catch (Exception ex)
            {
                // On any failure the recorded sort is cleared.
                Sort = new List<String>();
                DebugUtilities.WriteLine(" SortDataGridView(List<String> fields) ", ex);
            }
        }
        #endregion

        # region Row filter
        /// <summary>
        /// Re-selects the tree node described by RowFilter. It runs once until treeView_MouseClick
        /// clears DataSettingsStarted, and the flag is already set when the early returns leave.
        /// </summary>
        public void SetData()
        {
            if (DataSettingsStarted) return;
            DataSettingsStarted = true;
            if (treeView.Nodes == null) return;
            if (treeView.Nodes.Count != 1) return;
            bool allNodesFound = false;
            int index = 0;
            ExpandNodes(treeView.Nodes[0], ref index, ref allNodesFound);
           // When the path was not fully matched, the filter is emptied and the root is selected.
           // This also happens when RowFilter is empty, because ExpandNodes then never sets
           // allNodesFound.
           if(!allNodesFound)
           {
            try
            {
                RowFilter = new List<KeyValue>();
                treeView.SelectedNode = treeView.Nodes[0];
                treeView.Focus();
            }
            catch { }
           }
        }

        /// <summary>
        /// Walks RowFilter level by level, descending into the first child whose text matches the
        /// entry at index, and selects the node reached once every entry has been used. Example:
        /// [Level 1, Wall] expands Level 1, then Wall, and selects Wall.
        /// </summary>
        private void ExpandNodes(TreeNode node, ref int index,
            ref bool allNodesFound)
        {
            if (RowFilter.Count <= index)
            {
                treeView.SelectedNode = node;
                treeView.Focus();
                return;
            }
            bool nodeFound = false;
            foreach (TreeNode n in node.Nodes)
            {
                // && binds tighter than ||, so a node matches when its text equals the value, or
                // when it carries the empty-value caption and the value is empty.
                if (n.Text == RowFilter[index].Value.ToString() ||
                    n.Text == Utilities.Utilities.GetMessageText("globalCaptionEmptyPlus") &&
                    string.IsNullOrEmpty(RowFilter[index].Value.ToString()))
                {
                    n.Expand();
                    index++;
                    allNodesFound = true;
                    nodeFound = true;
                    ExpandNodes(n, ref index, ref allNodesFound);
                    break;
                }
            }
            // allNodesFound is cleared when no child matched or when a deeper level failed, and
            // the clear propagates up through every caller.
            if (nodeFound && allNodesFound) return;
            allNodesFound = false;
        }

        /// <summary>
        /// Фільтрує строчки в таблиці в залежності від 
        /// вибраного вузла в дереві
        /// </summary>
        /// <param name="node"></param>
        private void SetRowFilter(TreeNode node)
        {
            Form frm = this.FindForm();
            IBidBrowserForm ibbf = frm as IBidBrowserForm;
            // Precedence: the form's own handler, then the form's sort-filter controller, then
            // SetRowFilterEvent. Otherwise the filter is only cleared.
            if (ibbf != null)
            {
                ibbf.SetRowFilter(node);
                return;
            }

            // A null FindForm result makes both casts null, so control then passes to the event or
            // to the clear.
            IBidBrowserSortFilter2 ibbsf = frm as IBidBrowserSortFilter2;
            if(ibbsf != null && ibbsf.SortFilterController != null)
            { 
                ibbsf.SortFilterController.SetRowFilter(this, node);
                return;
            }

            if (SetRowFilterEvent != null)
            {
                // The event receives a one-item list that holds the node.
                List<Object> objs = new List<Object>();
                objs.Add(node);
                ListOfObjectsEventArgs e =
                    new ListOfObjectsEventArgs(objs);
                SetRowFilterEvent(this, e);
                return;
            }

            RowFilter.Clear();
        }

        /// <summary>
        /// Метод який заповнює список необхідний для заміни критеріїв 
        /// сортування(загрупування) при виборі вузла в дереву
        /// </summary>
        /// <param name="node"></param>
        /// <param name="fields">Список заповнюється значеннями з тегів вибраного 
        /// вузла та всіх вузлів які є вищими в ієрархії дерева</param>
        private void SetRowFilter(TreeNode node, ref List<BidBrowserTreeViewTag> fields)
        {
            if (node.Parent == null) return;
            fields.Add(node.Tag as BidBrowserTreeViewTag);
            SetRowFilter(node.Parent, ref fields);
        }
        #endregion
        #region Treeview and grid sorting
        /// <summary>
        /// Marks that a grid sort happened and saves the selected cell position; the header-click
        /// handler acts only while this flag is set.
        /// </summary>
        private void dataGridView_Sorted(object sender, EventArgs e)
        {
            sorted = true;
            try
            {
                ColumnIndex = dataGridView.SelectedCells[0].ColumnIndex;
                RowIndex = dataGridView.SelectedCells[0].RowIndex;
            }
            catch(Exception ex)
            {
                ColumnIndex = -1;
                RowIndex = -1;
                DebugUtilities.WriteLine(" dataGridView_Sorted(object sender, EventArgs e) ", ex);
            }
        }
        /// <summary>
        /// After a grid sort, records the clicked column as the only sort field. With
        /// SortDataEvent, the host rebuilds the table and its Temporary result is shown; otherwise
        /// the grid's own sort stands. The flag and indexes are then cleared.
        /// </summary>
        private void dataGridView_ColumnHeaderMouseClick(object sender,
            DataGridViewCellMouseEventArgs e)
        {
            if (sorted)
            {
                Sort = new List<String>();
                try
                {
                    Sort.Add(dataGridView.Columns[e.ColumnIndex].Name);
                    if (SortDataEvent != null)
                    {
                        DataTable dt = dataGridView.DataSource as DataTable;
                        _newOldRows.Clear();
                        if (dt != null)
                        {
                            DataTable t = GetTmpTable();
                            BidBrowserSortDataEventArgs eS =
                                new BidBrowserSortDataEventArgs(dt, t, Sort, _newOldRows);
                            SortDataEvent(this, eS);
                            ShowTmpTable(eS.Temporary);
                        }
                    }
                    SetCurrentCell();
                }
                catch (Exception ex)
                {
                    DebugUtilities.WriteLine(
                    " dataGridView_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e) ", ex);
                }
                
                ColumnIndex = -1;
                RowIndex = -1;
                GC.Collect();
                sorted = false;
            }
        }

        /// <summary>
        /// Restores the current cell only when both saved indexes are valid. The finally block
        /// resets them after every attempt, including a failed one.
        /// </summary>
        private void SetCurrentCell()
        {
            if (ColumnIndex >= 0 && RowIndex >= 0)
            {
                try
                {
                    try
                    {
                        dataGridView.CurrentCell =
                             dataGridView.Rows[RowIndex].Cells[ColumnIndex];
                    }
                    catch { }
                }
                finally
                {
                RowIndex = -1; ColumnIndex = -1;
                }
                
            }
        }
        /// <summary>
        /// Re-arms SetData and marks the grid row filter for reset on the next tree interaction.
        /// </summary>
        private void treeView_MouseClick(object sender, MouseEventArgs e)
        {
            DataSettingsStarted = false;
            _resetRowFilterGrid = true;
        }
        #endregion

        #region CreateAssemblyst

        /// <summary>
        /// Collects the ElementInfoCS objects held in the AGAElementHid cell of the selected rows
        /// and passes them to the assembly creation. A value of another type is added as null.
        /// </summary>
        public void menuItemCreateAssembly_Click(object sender, EventArgs e)
        {
            string viewAery = ""; // Для майбутнього!!!

            // An empty selection also lands here, because IsSelectedCellsOnSameRow returns true
            // for it. This branch collects the element of the selected row only.
            if (dataGridView.SelectedRows.Count == 1 ||
                dataGridView.SelectedCells.Count == 1 ||
                IsSelectedCellsOnSameRow(dataGridView.SelectedCells))  // Виділений лише один рядок
            {
                List<ElementInfoCS> elementInfos = new List<ElementInfoCS>();

                foreach (DataGridViewRow row in dataGridView.SelectedCells
                    .Cast<DataGridViewCell>().Select(c => c.OwningRow).Distinct())
                {
                    elementInfos.Add(row.Cells["AGAElementHid"].Value as ElementInfoCS);
                }

                GroupByHostIdAndCreateAssemblystFromElementInfo(
                    elementInfos,
                    viewAery);
            }
            else if (dataGridView.SelectedRows.Count > 1 ||
                    !IsSelectedCellsOnSameRow(dataGridView.SelectedCells)) // Виділено більше одного рядка
            {
                // This branch takes every fully selected row, then adds rows from loose selected
                // cells, skipping cells whose row was already taken as a full row.
                List<ElementInfoCS> elementInfos = new List<ElementInfoCS>();
                List<int> rindexes = new List<int>();
                foreach (DataGridViewRow row in dataGridView.SelectedRows)
                {
                    elementInfos.Add(row.Cells["AGAElementHid"].Value as ElementInfoCS);
                    rindexes.Add(row.Index);
                }
                foreach (DataGridViewCell cell in dataGridView.SelectedCells)
                {
                    if (!rindexes.Contains(cell.RowIndex))
                        elementInfos.Add(cell.OwningRow.Cells["AGAElementHid"].Value as ElementInfoCS);
                }
                GroupByHostIdAndCreateAssemblystFromElementInfo(
                    elementInfos,
                    viewAery);
            }
        }

        /// <summary>
        /// Compares every selected cell's row with the first cell's row. Example: rows [3,3,3] give
        /// true, while [3,4] give false at the second cell.
        /// </summary>
        private bool IsSelectedCellsOnSameRow(DataGridViewSelectedCellCollection dataGridViewSelectedCellCollection)
        {
            int rindex = -1;
            foreach (DataGridViewCell cell in dataGridViewSelectedCellCollection)
            {
                if (rindex != -1)
                {
                    if (cell.RowIndex != rindex)
                        return false;
                }
                else
                    rindex = cell.RowIndex;
            }
            return true;
        }
    }
    #endregion
}
