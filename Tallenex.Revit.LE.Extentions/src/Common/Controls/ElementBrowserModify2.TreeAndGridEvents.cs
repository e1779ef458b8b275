/*
 * Rebuilds and drives an interference browser made of a tree view and a data grid, both owned by
 * bidBrowser. RegenerateTreeInterferenceWithTable collects the valid key elements and their child
 * elements from bidBrowser.ElementsDictionary, turns them into a DataTable and passes it to
 * bidBrowser.InitIntersection; before doing so it records the selected tree node as an index path
 * (FindAllParentNodes) so that ReselectTreeViewNode can walk back to the same position afterwards.
 * The grid handlers read each row's hidden "AGAElementHid" and "AGAElementHIDParameters" cells to
 * decide which cells may be edited, and they write edited values back to Revit parameters. A
 * calculation handler gathers the values of the selected rows into a dialog and writes its results
 * into the selected cells.
 */
namespace Tallenex.Revit.LE.Extentions.Common.Controls
{
    using Tallenex.Mui;
    using Tallenex.MELVOTOR.Revit.UnitUtilities;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Forms;
    using Color = System.Drawing.Color;

    public partial class ElementBrowserModify2 : UserControl
    {
        public void RegenerateTreeInterferenceWithTable(bool reselectTreeNode = false)
        {
            // Nothing happens when the dictionary is null or empty. The no-interference message
            // further down appears only when there are entries but the built table is null or has
            // no rows.
            if ((this.bidBrowser.ElementsDictionary != null) && (this.bidBrowser.ElementsDictionary.Count > 0))
            {
                // BuildTable fills allParameters and commonParameters through ref.
                // commonParameters is copied from the dictionary just created, so both start with
                // no entries.
                this.allParameters = new Dictionary<string, ParameterInfo>();
                this.hiddenColumns = new HashSet<string>();
                this.commonParameters = new Dictionary<string, ParameterInfo>(this.allParameters);
                ElementsToDataTable table = new ElementsToDataTable(false);
                this.allElements = new List<ElementInfoCS>();
                this.selectedElements = new HashSet<ElementInfoCS>();
                // Each key element and each of its children is added to both allElements and
                // selectedElements. An exception for one pair is swallowed, so the remaining pairs
                // still load.
                foreach (KeyValuePair<Element, List<Element>> pair in this.bidBrowser.ElementsDictionary)
                {
                    try
                    {
                        if (((pair.Key != null) && (pair.Key.Category != null)) && (pair.Key.Category.Id != null))
                        {
                            ElementInfoCS item = new ElementInfoCS(pair.Key, true);
                            this.selectedElements.Add(item);
                            this.allElements.Add(item);
                            if ((pair.Value != null) && (pair.Value.Count > 0))
                            {
                                foreach (Element childElement in pair.Value)
                                {
                                    try
                                    {
                                        if (((childElement != null) && (childElement.Category != null)) && (childElement.Category.Id != null))
                                        {
                                            // Reading Id serves as a probe. If the read throws,
                                            // only this child is skipped. The id value itself is
                                            // never used.
                                            bool isValid = true;
                                            try
                                            {
                                                ElementId id = childElement.Id;
                                            }
                                            catch
                                            {
                                                isValid = false;
                                            }
                                            if (isValid)
                                            {
                                                ElementInfoCS childInfo = new ElementInfoCS(childElement, true);
                                                this.selectedElements.Add(childInfo);
                                                this.allElements.Add(childInfo);
                                            }
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }
                // The index path must be captured here, because the tree nodes are cleared and
                // rebuilt below.
                TreeNode selectedNode = this.bidBrowser.TreeView.SelectedNode;
                List<int> pathToReselectNode = new List<int>();
                if (selectedNode != null)
                {
                    pathToReselectNode = new List<int>();
                    // FindAllParentNodes collects indexes from the selected node up to its root,
                    // so Reverse makes the path root-first. For example, child 2 of child 0 of
                    // root 1 yields [2,0,1], which becomes [1,0,2].
                    this.FindAllParentNodes(selectedNode, ref pathToReselectNode);
                    try
                    {
                        pathToReselectNode.Reverse();
                    }
                    catch
                    {
                    }
                }
                DataTable builtTable = table.BuildTable(this.allElements, this.hiddenColumns, ref this.allParameters, ref this.commonParameters, this._allDocuments, false, true, ref this.groupingParameters);
                if ((builtTable != null) && (builtTable.Rows.Count > 0))
                {
                    // Rows are given unique IDs and duplicates are removed before the table
                    // becomes _dataTable and is handed to InitIntersection.
                    AddUniqueIDandRemoveDublicatedRows(ref builtTable);
                    // Layout is suspended while the tree and grid are cleared and re-initialised,
                    // and resumed only after InitIntersection has run.
                    this.bidBrowser.dataGridView.SuspendLayout();
                    this.bidBrowser.treeView.SuspendLayout();
                    this._dataTable = builtTable;
                    this.bidBrowser._treeRows.Clear();
                    this.bidBrowser.TreeView.Nodes.Clear();
                    this.bidBrowser.InitIntersection(this.commandData, this._dataTable, this.selectedParameters, this.controler, this.commandData.Application.ActiveUIDocument.Document, null, this.bidBrowser.ElementsDictionary, this.bidBrowser.elementSpaceDictionary, this.bidBrowser.InterferenceRunManagerTable, this.bidBrowser.treeViewController);
                    this.bidBrowser.dataGridView.ResumeLayout();
                    this.bidBrowser.treeView.ResumeLayout();
                    try
                    {
                        // Reselection runs only when the caller asked for it and a node was
                        // selected before the rebuild. The path holds positions, not identities:
                        // if the rebuilt tree has a different order, the node now at that position
                        // is selected instead.
                        if ((reselectTreeNode && (selectedNode != null)) && ((pathToReselectNode != null) && (pathToReselectNode.Count > 0)))
                        {
                            foreach (TreeNode rootNode in this.bidBrowser.treeView.Nodes)
                            {
                                // Only the first root whose index matches the path head is
                                // expanded and selected. Deeper levels are handled by
                                // ReselectTreeViewNode.
                                if (pathToReselectNode[0] == rootNode.Index)
                                {
                                    rootNode.Expand();
                                    this.bidBrowser.treeView.SelectedNode = rootNode;
                                    if ((pathToReselectNode.Count > 1) && (rootNode.Nodes != null) && (rootNode.Nodes.Count > 0))
                                    {
                                        this.ReselectTreeViewNode(rootNode, 1, pathToReselectNode);
                                    }
                                    break;
                                }
                            }
                        }
                        // Both exits return, so the clean-up branch below runs only when the built
                        // table is null or empty. Exceptions during reselection are swallowed.
                        return;
                    }
                    catch
                    {
                        return;
                    }
                }
                // Empty result: the grid and tree are cleared, the localized no-interference
                // message is shown, and the hosting form is closed. Without a form, nothing is
                // cleared.
                Form form = base.Parent.FindForm();
                if (form != null)
                {
                    this._dataTable = new DataTable();
                    this.bidBrowser.dataGridView.DataSource = null;
                    this.bidBrowser._treeRows.Clear();
                    this.bidBrowser.TreeView.Nodes.Clear();
                    MessageBox.Show(Tallenex.Mui.Localization.GetString("messageNoInterference"), Tallenex.Mui.Localization.GetString("commandInterferenceCheck"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    form.Close();
                }
            }
        }

        /// <summary>
        /// Walks one tree level per call and matches the child at path position indexInPaths. Each
        /// match is expanded and made the selected node, so the deepest matched node ends up
        /// selected. For the path [1,0,2] started at index 1, child 0 is selected and the recursion
        /// continues with index 2 among its children. The check against Count stops the walk when
        /// the path runs out.
        /// </summary>
        private void ReselectTreeViewNode(TreeNode node, int indexInPaths, List<int> pathToReselectNode)
        {
            foreach (TreeNode childNode in node.Nodes)
            {
                if ((indexInPaths < pathToReselectNode.Count) && (pathToReselectNode[indexInPaths] == childNode.Index))
                {
                    childNode.Expand();
                    this.bidBrowser.treeView.SelectedNode = childNode;
                    if ((childNode.Nodes != null) && (childNode.Nodes.Count > 0))
                    {
                        this.ReselectTreeViewNode(childNode, indexInPaths + 1, pathToReselectNode);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the node's own index, then recurses to its parent, so the list ends up ordered from
        /// leaf to root. A null node adds nothing.
        /// </summary>
        private void FindAllParentNodes(TreeNode node, ref List<int> parentIndexes)
        {
            if (node != null)
            {
                parentIndexes.Add(node.Index);
                if (node.Parent != null)
                {
                    this.FindAllParentNodes(node.Parent, ref parentIndexes);
                }
            }
        }

        /// <summary>
        /// Filters the grid rows with IsRowOfSelectedElement. The handler then detaches itself, so
        /// it runs once per subscription. selectedElements, filled by
        /// RegenerateTreeInterferenceWithTable, is cleared only after the filtering.
        /// </summary>
        public virtual void bidBrowser_TreeAfterSelect(object sender, EventArgs args)
        {
            this.bidBrowser.FilterRows(new BidBrowserModify2.ShowRow<object>(this.IsRowOfSelectedElement));
            this.bidBrowser.TreeAfterSelect -= new EventHandler(this.bidBrowser_TreeAfterSelect);
            this.selectedElements.Clear();
        }

        public void DataGridView_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            // Casts assume the row has the "AGAElementHIDParameters" and "AGAElementHid" cells
            // holding these types. Otherwise an exception escapes this handler.
            DataGridView view = (DataGridView) sender;
            HashSet<string> set = (HashSet<string>) view.Rows[e.RowIndex].Cells["AGAElementHIDParameters"].Value;
            ElementInfoCS elementInfo = (ElementInfoCS) view.Rows[e.RowIndex].Cells["AGAElementHid"].Value;
            // An edit is allowed only when the column's name is in the row's set of editable
            // parameter names and the row's element is not read-only.
            if (!set.Contains(view.Columns[e.ColumnIndex].Name) || elementInfo.ReadOnly)
            {
                e.Cancel = true;
            }
        }

        public virtual void DataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // When CellFormatting is set it replaces this default formatting entirely. Its exceptions are
            // swallowed.
            if (this.CellFormatting == null)
            {
                try
                {
                    DataGridView view = (DataGridView) sender;
                    HashSet<string> set = (HashSet<string>) view.Rows[e.RowIndex].Cells["AGAElementHIDParameters"].Value;
                    ElementInfoCS elementInfo = (ElementInfoCS) view.Rows[e.RowIndex].Cells["AGAElementHid"].Value;
                    // Same editability rule as DataGridView_CellBeginEdit. Non-editable cells are
                    // painted light gray and marked read-only, but only when their column is not
                    // already read-only as a whole.
                    if (!set.Contains(view.Columns[e.ColumnIndex].Name) || elementInfo.ReadOnly)
                    {
                        if (!view.Columns[e.ColumnIndex].ReadOnly)
                        {
                            e.CellStyle.BackColor = Color.LightGray;
                            view.Rows[e.RowIndex].Cells[e.ColumnIndex].ReadOnly = true;
                        }
                        return;
                    }
                    return;
                }
                catch
                {
                    // Any failure, for example a missing cell or a failed cast, leaves the cell
                    // with the grid's default formatting.
                    return;
                }
            }
            try
            {
                this.CellFormatting(sender, e);
            }
            catch
            {
            }
        }

        private void bidBrowser_RowDeleted(object sender, DataRowChangeEventArgs e)
        {
            // Removing a bound DataRow deletes the corresponding element from the active document
            // through ElementInfoCS.DeleteElement.
            ElementInfoCS element = (ElementInfoCS) e.Row["AGAElementHid"];
            ElementInfoCS.DeleteElement(this.commandData.Application.ActiveUIDocument.Document, element.Element);
        }

        private void DataGridView_DataEror(object sender, DataGridViewDataErrorEventArgs e)
        {
            // Every grid data error is cancelled. Because a handler is attached, the grid does not
            // show its default error dialog.
            e.Cancel = true;
        }

        public void DataGridView_CellValueChangedTypeParam(object sender, DataGridViewCellEventArgs e)
        {
            DataGridViewRow row = null;
            // Indexing Rows fails for an invalid row index. The exception is swallowed and row
            // stays null, so nothing is written.
            try
            {
                row = this.bidBrowser.DataGridView.Rows[e.RowIndex];
            }
            catch
            {
            }
            if (row != null)
            {
                ElementInfoCS elementInfo = (ElementInfoCS) row.Cells["AGAElementHid"].Value;
                if (!elementInfo.ReadOnly)
                {
                    Element element = elementInfo.Element;
                    // The column name is used as the parameter name and is looked up on the
                    // element returned by ElementInfoCS.GetObjectTypeAsElement.
                    string name = this.bidBrowser.DataGridView.Columns[e.ColumnIndex].Name;
                    element = ElementInfoCS.GetObjectTypeAsElement(element);
                    if (element != null)
                    {
                        Parameter parameter = element.get_Parameter(name);
                        if (parameter != null)
                        {
                            // Any failure in Set is reported to the user in a message box.
                            try
                            {
                                // A value is written by storage type. Yes/No integers come from a
                                // bool as 1 or 0, other integers are unboxed directly, doubles
                                // pass through MyUnit.CovertToAPI with the parameter's display
                                // unit, and strings are written as they are. ElementId storage is
                                // not written in either branch.
                                if (!(row.Cells[e.ColumnIndex].Value is DBNull))
                                {
                                    switch (parameter.StorageType)
                                    {
                                        case StorageType.Integer:
                                            if (parameter.Definition.ParameterType == ParameterType.YesNo)
                                            {
                                                int yesNoValue = ((bool) row.Cells[e.ColumnIndex].Value) ? 1 : 0;
                                                parameter.Set(yesNoValue);
                                            }
                                            else
                                            {
                                                parameter.Set((int) row.Cells[e.ColumnIndex].Value);
                                            }
                                            break;

                                        case StorageType.Double:
                                            parameter.Set(MyUnit.CovertToAPI((double) row.Cells[e.ColumnIndex].Value, parameter.DisplayUnitType));
                                            break;

                                        case StorageType.String:
                                            parameter.Set((string) row.Cells[e.ColumnIndex].Value);
                                            break;
                                    }
                                }
                                else
                                {
                                    // A DBNull cell resets the parameter to 0, to a converted 0.0
                                    // or to an empty string. Yes/No parameters are left unchanged.
                                    switch (parameter.StorageType)
                                    {
                                        case StorageType.Integer:
                                            if (parameter.Definition.ParameterType == ParameterType.YesNo)
                                            {
                                                break;
                                            }
                                            parameter.Set(0);
                                            break;

                                        case StorageType.Double:
                                            parameter.Set(MyUnit.CovertToAPI(0.0, parameter.DisplayUnitType));
                                            break;

                                        case StorageType.String:
                                            parameter.Set("");
                                            break;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show(ex.Message, name, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            }
                        }
                    }
                }
            }
        }

        protected virtual void DataGridView_DataSourceChanged(object sender, EventArgs e)
        {
            // Column visibility is re-applied each time the data source changes. A column stays
            // visible only if its name is in neither hiddenColumns nor, when that set exists,
            // hiddenColumns4BimTree.
            this.cells = null;
            DataGridView dataGridView = (DataGridView) sender;
            foreach (DataGridViewColumn column in dataGridView.Columns)
            {
                column.Visible = !this.hiddenColumns.Contains(column.Name);
                if (column.Visible && (this.hiddenColumns4BimTree != null))
                {
                    column.Visible = !this.hiddenColumns4BimTree.Contains(column.Name);
                }
            }
            // Column header texts are set only after visibility has been applied.
            this.SetGridMultiLanguage();
        }

        /// <summary>
        /// Handles grids bound directly to DataRows and grids bound through a DataView, whose items
        /// are DataRowViews. Any other or missing bound item returns null.
        /// </summary>
        public DataRow GetBoundRow(DataGridViewRow row)
        {
            if (row.DataBoundItem is DataRow)
            {
                return (row.DataBoundItem as DataRow);
            }
            if (row.DataBoundItem is DataRowView)
            {
                DataRowView view = row.DataBoundItem as DataRowView;
                if (view != null)
                {
                    return view.Row;
                }
            }
            return null;
        }

        /// <summary>
        /// Builds a two-column table of parameter names and Parameter objects. Values that are not
        /// Parameter are added through the as cast, which yields null.
        /// </summary>
        private static DataTable PrepareDataTable(List<KeyValuePair<string, object>> allParameters)
        {
            DataTable table = new DataTable();
            table.Columns.Add("Parameter Name", typeof(string));
            table.Columns.Add("Parameter", typeof(Parameter));
            foreach (KeyValuePair<string, object> pair in allParameters)
            {
                object[] values = new object[] { pair.Key, pair.Value as Parameter };
                table.Rows.Add(values);
            }
            // Only DefaultView is sorted by name. The rows in the table keep their insertion
            // order.
            table.DefaultView.Sort = "Parameter Name";
            
            return table;
        }

        private void miCalculateValue_Click_old(object sender, EventArgs e)
        {
            IEnumerable<DataGridViewCell> gridSelectedCells = this.bidBrowser.DataGridView.SelectedCells.Cast<DataGridViewCell>();
            // The filter and selector delegates are created lazily on first use and cached for
            // later calls.
            if (isCellVisibleFilter == null)
            {
                isCellVisibleFilter = new Func<DataGridViewCell, bool>(IsCellVisible);
            }
            IEnumerable<DataGridViewCell> filteredCells = gridSelectedCells.Where<DataGridViewCell>(isCellVisibleFilter);
            if (owningRowSelector == null)
            {
                owningRowSelector = new Func<DataGridViewCell, DataGridViewRow>(GetOwningRow);
            }
            // Rows are derived from the selected cells that pass IsCellVisible, with duplicates
            // removed, so a row with several selected cells appears once.
            IEnumerable<DataGridViewRow> selectedRows = filteredCells.Select<DataGridViewCell, DataGridViewRow>(owningRowSelector).Distinct<DataGridViewRow>();
            // targetColumnIndex becomes the first column, in Columns order, that has a selected
            // cell in any selected row. Only that column's selected cells receive results.
            int targetColumnIndex = -1;
            if (columnNameAndHeaderSelector == null)
            {
                columnNameAndHeaderSelector = new Func<DataGridViewColumn, KeyValuePair<string, object>>(GetColumnNameAndHeader);
            }
            IEnumerable<KeyValuePair<string, object>> columnsInfo = this.bidBrowser.DataGridView.Columns.Cast<DataGridViewColumn>().Select<DataGridViewColumn, KeyValuePair<string, object>>(columnNameAndHeaderSelector);
            List<List<object>> allColumnsParameters = new List<List<object>>();
            List<DataGridViewCell> targetCells = new List<DataGridViewCell>();
            
            foreach (DataGridViewColumn column in this.bidBrowser.DataGridView.Columns)
            {
                List<object> columnParameters = new List<object>();
                foreach (DataGridViewRow row in selectedRows)
                {
                    if ((targetColumnIndex == -1) && row.Cells[column.Index].Selected)
                    {
                        targetColumnIndex = column.Index;
                    }
                    if ((targetColumnIndex == column.Index) && row.Cells[column.Index].Selected)
                    {
                        targetCells.Add(row.Cells[column.Index]);
                    }
                    // New rows and null values contribute 0, so every column list stays aligned
                    // with the selected rows.
                    if (!row.IsNewRow && (row.Cells[column.Index].Value != null))
                    {
                        string str = row.Cells[column.Index].Value.ToString();
                        // When the current culture groups digits with commas, they are stripped
                        // from the text, so "1,234.5" becomes "1234.5".
                        if (CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator == ",")
                        {
                            str = str.Replace(",", "");
                        }
                        // Numeric cells pass their raw value. All other cells pass their text
                        // wrapped in double quotes.
                        if ((row.Cells[column.Index].ValueType == typeof(double)) || (row.Cells[column.Index].ValueType == typeof(int)))
                        {
                            columnParameters.Add(row.Cells[column.Index].Value);
                        }
                        else
                        {
                            columnParameters.Add("\"" + str + "\"");
                        }
                    }
                    else
                    {
                        columnParameters.Add(0);
                    }
                }
                
                allColumnsParameters.Add(columnParameters);
            }
            // The dialog receives each column's name and header together with the per-column value
            // lists, and requests Double storage.
            CalculateValue.CalculateValue calculateDialog = new CalculateValue.CalculateValue(columnsInfo, allColumnsParameters, StorageType.Double);
            if (calculateDialog.ShowDialog() == DialogResult.OK)
            {
                List<object> calculatedValues = calculateDialog.SelectedCalculatedValues;
                // The calculated values are assigned by position: value i goes to target cell i,
                // in the order the cells were collected.
                for (int index = 0; index < targetCells.Count; index++)
                {
                    targetCells[index].Value = calculatedValues[index];
                }
            }
        }
    }
}
