/*
 * Builds a grouping tree over a DataTable of element rows and filters the bound grid by tree node
 * or by cell values. Group names from the controller's selected filter are turned into
 * ElementFieldGroups flags, and newly added groups trigger a table refill followed by a tree
 * rebuild. UpdateTree walks the table's default view and creates one child node per distinct value
 * of each group field, in field order, recording the rows that end at each node in _treeRows.
 * Selecting a node fills a temporary table and shows it. Cell filters copy matching grid rows into
 * a new temporary table and track each copy's source row in _newOldRows. CollectUiData and
 * SetUiData bracket a reconfiguration by saving and then restoring sort, row filter and current
 * cell.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Linq;

using Tallenex.Mui;
using Tallenex.Revit.LE.Extentions;
using Tallenex.Revit.LE.Extentions.Common.Controls.DataSerializations;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify3.Interfaces;
using Tallenex.Revit.LE.Extentions.Common.Interfaces;
using Tallenex.Revit.LE.Extentions.Common.Serializations;
using Tallenex.Revit.LE.Extentions.Forms;
using Tallenex.Revit.LE.Extentions.Properties;
using Tallenex.Revit.LE.Extentions.Utilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using ElementFilter = Tallenex.Revit.LE.Extentions.Common.Controls.DataSerializations.ElementFilter;

namespace Tallenex.Revit.LE.Extentions.Common.Controls
{
    /// <summary>
    /// The window for working with client Revit. Creates browser element tree view and corresponding data grid view base on element selection in tree view.
    /// </summary>
    public partial class BidBrowserModify2 : System.Windows.Forms.UserControl
    {
        #region Menu

        /// <summary>
        /// Clear all filters on grid - recreate current node - repaint data with no filters.
        /// </summary>
        private void miRemoveFilter_Click(object sender, System.EventArgs e)
        {
            // Re-running the select handler on the current node with _resetRowFilterGrid set
            // rebuilds the grid from the node's rows and replaces the cell filter list with an
            // empty one. The flag is only consumed when DataSettingsStarted is false; otherwise it
            // stays set for a later selection.
            var arg = new TreeViewEventArgs(this.treeView.SelectedNode);
            this._resetRowFilterGrid = true;
            this.treeView_AfterSelect(sender, arg);

            // The count is taken after the grid has been refilled, so listeners receive the row
            // count without the cell filter.
            if (this.RowCountChanged != null)
            {
                this.RowCountChanged(this.dataGridView.Rows.Count, null);
            }
        }



        #endregion

        /// <summary>
        /// Reads the controller's current selection and returns flags only for groups not yet
        /// present in _filterSelected.Groups, so the result is None when nothing new was added.
        /// </summary>
        public ElementInfoCS.ElementFieldGroups GetSelectedGrouping()
        {
            ElementFilterSelected _selectedTemp;
            ElementFilter _filter;
            // The outputs go to locals, so the fields _filter and _filterSelected keep their
            // earlier values and remain the baseline for the comparison in GetNewlyAddedGroups.
            this._controler.GetFilter(out _filter, out _selectedTemp);
            ElementInfoCS.ElementFieldGroups newGroup = this.GetNewlyAddedGroups(_selectedTemp.Groups);

            return newGroup;
        }

        /// <summary>
        /// Read update - grouping.
        /// </summary>
        /// <returns></returns>
        public ElementInfoCS.ElementFieldGroups GetSelectedGroups()
        {
            ElementFilterSelected _selectedTemp;
            ElementFilter _filter;
            // Unlike GetSelectedGrouping, every selected group is converted, whether or not it was
            // already present in _filterSelected.
            this._controler.GetFilter(out _filter, out _selectedTemp);
            ElementInfoCS.ElementFieldGroups newGroup = this.GetAllGroups(_selectedTemp.Groups);

            return newGroup;
        }

        /// <summary>
        /// Refills processors and refreshes the tree.
        /// </summary>
        public void FillMoreElementInfoIfNeeded(
            object sender, System.EventArgs e)
        {
            ElementFilterSelected _selectedTemp;
            ElementFilter _filter;
            // The outputs go to locals, so the stored _filterSelected is not replaced here. A
            // second call sees the same baseline and refills the same groups again.
            this._controler.GetFilter(out _filter, out _selectedTemp);

            ElementInfoCS.ElementFieldGroups newGroup = this.GetNewlyAddedGroups(_selectedTemp.Groups);

            // None means every selected group was already known, so the table and the tree are
            // left unchanged.
            if(newGroup != ElementInfoCS.ElementFieldGroups.None)
            {
                ElementsToDataTable elementTotable = new ElementsToDataTable(false);

                // All three shared-parameter collections start empty. oldSharedPar is built from
                // the still-empty allSharedParameters, so no shared-parameter state carries over
                // into the refill.
                Dictionary<string, ParameterInfo> allSharedParameters = new Dictionary<string, ParameterInfo>();
                HashSet<string> newSharedPar = new HashSet<string>();
                Dictionary<string, ParameterInfo> oldSharedPar = new Dictionary<string, ParameterInfo>(allSharedParameters);

                // The refill receives the current table and only the newly added group flags. Its
                // return value replaces _dataTable, and UpdateTree then rebuilds the tree from the
                // new table.
                this._dataTable = elementTotable.RefillDataTable(
                    this._elements,
                    newSharedPar,
                    ref allSharedParameters,
                    ref oldSharedPar,
                    this._allDocuments,
                    true,
                    this._dataTable,
                    newGroup,
                    this._allDocuments);
                this.UpdateTree();

            }

        }

        /// <summary>
        /// Returns newly added groups list.
        /// </summary>
        /// <param name="groupList"></param>
        /// <returns></returns>
        public ElementInfoCS.ElementFieldGroups GetNewlyAddedGroups(
            List<string> groupList)
        {
            // Flags accumulate by OR starting from None. Example: for {"Common", "Costs"} with
            // "Common" already in _filterSelected.Groups, only Cost is returned. Unrecognised
            // names add nothing, an empty list yields None, and duplicates do not change the
            // result.
            ElementInfoCS.ElementFieldGroups group = ElementInfoCS.ElementFieldGroups.None;
            foreach (var groupName in groupList)
            {
                if(!this._filterSelected.Groups.Contains(groupName))
                {
                    // The name "Costs" maps to the Cost flag. The other five names map to flags of
                    // the same name.
                    if(groupName == "Architectural")
                        group = group | ElementInfoCS.ElementFieldGroups.Architectural;
                    if(groupName == "Common")
                        group = group | ElementInfoCS.ElementFieldGroups.Common;
                    if (groupName == "Host")
                        group = group | ElementInfoCS.ElementFieldGroups.Host;
                    if (groupName == "Mechanical")
                        group = group | ElementInfoCS.ElementFieldGroups.Mechanical;
                    if (groupName == "Costs")
                        group = group | ElementInfoCS.ElementFieldGroups.Cost;
                    if (groupName == "Assembly")
                        group = group | ElementInfoCS.ElementFieldGroups.Assembly;
                }
            }
            return group;

        }

        /// <summary>
        /// Returns all grouped groups.
        /// </summary>
        /// <param name="groupList"></param>
        /// <returns></returns>
        public ElementInfoCS.ElementFieldGroups GetAllGroups(
            List<string> groupList)
        {
            // Same name-to-flag mapping as GetNewlyAddedGroups, without the comparison. Example:
            // {"Host", "Assembly"} gives Host | Assembly, and unknown names are ignored.
            ElementInfoCS.ElementFieldGroups group = ElementInfoCS.ElementFieldGroups.None;
            foreach (var groupName in groupList)
            {
                if (groupName == "Architectural")
                    group = group | ElementInfoCS.ElementFieldGroups.Architectural;
                if (groupName == "Common")
                    group = group | ElementInfoCS.ElementFieldGroups.Common;
                if (groupName == "Host")
                    group = group | ElementInfoCS.ElementFieldGroups.Host;
                if (groupName == "Mechanical")
                    group = group | ElementInfoCS.ElementFieldGroups.Mechanical;
                if (groupName == "Costs")
                    group = group | ElementInfoCS.ElementFieldGroups.Cost;
                if (groupName == "Assembly")
                    group = group | ElementInfoCS.ElementFieldGroups.Assembly;
            }
            return group;

        }

        /// <summary>
        /// Configures grouping by button click.
        /// </summary>
        protected virtual void buttonConfigureGrouping_Click(
            object sender, System.EventArgs e)
        {
            // BeforeConfigure fires before the filter is read, so a handler can still change what
            // the dialog starts from.
            if (this.BeforeConfigure != null)
                this.BeforeConfigure(sender, e);

            // Cleared first so ConfigureGroupingOK is true only after a confirmed dialog has been
            // applied. Cancelling leaves it false.
            this.ConfigureGroupingOK = false;
            // Unlike the getters above, this call writes into the fields. The dialog therefore
            // starts from the controller's current state, and _filterSelected becomes the baseline
            // for later GetNewlyAddedGroups calls.
            this._controler.GetFilter(out _filter, out _filterSelected);
            FormConfgirueFilterModify2 f = new FormConfgirueFilterModify2(
                this._filter, this._filterSelected, ((Button)sender).Text);
            // ShowDialog is modal, so DialogResult is only read after the user closes the form.
            f.ShowDialog();

            if (f.DialogResult == DialogResult.OK)
            {
                // UpdateTree clears the tree, refills it and selects a node, which replaces the
                // grid's contents. Sort, row filter and current cell are therefore saved first and
                // restored by SetUiData at the end.
                this.CollectUiData();
                // The deserialized field list fixes the tree's levels: the first field gives the
                // first level under the root, and so on.
                this._groupFields = this._filter.DeserializeSelected().Fields;
                this.UpdateTree();

                this.ConfigureGroupingOK = true;

                if (this.AfterConfigure != null)
                    this.AfterConfigure(sender, e);
                // This event receives the data table as its sender argument rather than the
                // button.
                if (this.AfterConfigureQuantity != null)
                    this.AfterConfigureQuantity(this._dataTable, e);

                // Restoring runs after the AfterConfigure handlers, so the saved view state is
                // applied to whatever the tree and grid show by then.
                this.SetUiData();
            }
        }

        public void CollectUiData()
        {
            // The saved lists are made through the Clone helpers and held in the temporary fields
            // until SetUiData restores and then resets them.
            this._sortTmp = Utilities.Utilities.Clone(this.Sort);
            this._rowFilterTmp = KeyValue.Clone(this.RowFilter);

            try
            {
                // Indexing SelectedCells throws when no cell is selected. The catch then stores -1
                // for both indices, which SetUiData reads as "no cell to restore".
                this.ColumnIndex = this.dataGridView.SelectedCells[0].ColumnIndex;
                this.RowIndex = this.dataGridView.SelectedCells[0].RowIndex;
            }
            catch (Exception exceptRowColumn)
            {
                this.ColumnIndex = -1;
                this.RowIndex = -1;
                DebugUtilities.WriteLine(" CollectUiData() ", exceptRowColumn);
            }
        }

        public void SetUiData()
        {
            try
            {
                // The row filter is restored only when one was saved. DataSettingsStarted is set
                // to false before SetData, which is the state in which treeView_AfterSelect
                // applies a node's row filter.
                if (this._rowFilterTmp.Count > 0)
                {
                    this.RowFilter = KeyValue.Clone(this._rowFilterTmp);
                    this.DataSettingsStarted = false;

                    this.SetData();
                }
                try
                {
                    // Failures while reapplying the cell filter are swallowed, so sort and current
                    // cell are still restored.
                    if (this.RowFilterGrid.Count > 0)
                    {
                        this.FilterByCells(this.RowFilterGrid);
                    }
                }
                catch { }

                // An empty saved sort leaves the grid's current order as it is.
                if (this._sortTmp.Count > 0)
                {
                    this.Sort = Utilities.Utilities.Clone(this._sortTmp);
                    this.SortDataGridView(this.Sort);
                }

                // The temporaries are emptied so that a later SetUiData without a preceding
                // CollectUiData restores nothing stale.
                this._sortTmp = new List<string>();
                this._rowFilterTmp = new List<KeyValue>();

                // The cell is restored only when both indices were captured. If the grid now has
                // fewer rows or columns, the indexing failure is ignored.
                if (this.ColumnIndex >= 0 && this.RowIndex >= 0)
                {
                    try
                    {
                        this.dataGridView.CurrentCell =
                        this.dataGridView.Rows[this.RowIndex].Cells[this.ColumnIndex];
                    }
                    catch { }
                }

                this.ColumnIndex = -1;
                this.RowIndex = -1;
            }
            catch (Exception exceptSetUiData)
            {
                DebugUtilities.WriteLine(" SetUiData() ", exceptSetUiData);
            }

        }
        /// <summary>
        /// With a treeViewController set, building is delegated to it. Otherwise an empty or
        /// missing ElementsDictionary selects the grouping tree built from _dataTable, and a
        /// non-empty one selects the element dependence tree.
        /// </summary>
        public virtual void UpdateTree()
        {

            if (this.treeViewController == null)
            {
                if (this.ElementsDictionary == null || (this.ElementsDictionary != null && this.ElementsDictionary.Count == 0))
                {

                    // The row map and the nodes are cleared on every grouping rebuild, so the tree
                    // is always rebuilt from scratch.
                    this._treeRows.Clear();
                    this.treeView.Nodes.Clear();
                    this.treeView.BeginUpdate();

                    TreeNode rootNode = null;
                    // Root label precedence: TreeViewRootName if set, then the project name of the
                    // active document, then the localized document caption.
                    if (string.IsNullOrEmpty(this.TreeViewRootName))
                    {
                        if (this._uidoc != null
                            && this._uidoc.Document != null
                            && this._uidoc.Document.ProjectInformation != null
                            && !string.IsNullOrEmpty(this._uidoc.Document.ProjectInformation.Name))
                        {
                            rootNode = this.treeView.Nodes.Add(this._uidoc.Document.ProjectInformation.Name);
                        }
                        else
                        {
                            rootNode = this.treeView.Nodes.Add(Localization.GetString("globalCaptionDocument"));
                        }
                    }
                    else
                    {
                        rootNode = this.treeView.Nodes.Add(this.TreeViewRootName);
                    }

                    // Nodes are created in the order their values are first met. Sorting the view
                    // by the group fields therefore also orders sibling nodes. If the sort string
                    // is rejected, the error is ignored and the table's order is kept.
                    if (this.SortTreeView)
                    {
                        try
                        {
                            string sort = DataSetUtilities.GetSortString4DataView(this._groupFields);
                            this._dataTable.DefaultView.Sort = sort;
                        }
                        catch { }
                    }

                    // Example with group fields ["Level", "Category"]: a row L1/Walls creates
                    // Root→L1→Walls and is recorded under Walls. A following row L1/Doors reuses
                    // L1 and adds Doors beside Walls. With no group fields, every row is recorded
                    // under the root.
                    foreach (DataRowView drv in this._dataTable.DefaultView)
                    {
                        DataRow dr = drv.Row;

                        TreeNode node = rootNode;
                        foreach (string propName in this._groupFields)
                        {
                            // A group field that is not a column of the table is skipped for every
                            // row, so rows end at a shallower node instead of causing an error.
                            if (this._dataTable.Columns.Contains(propName))
                            {
                                object propValue = dr[propName];
                                TreeNode tmpNode = null;
                                foreach (TreeNode subNode in node.Nodes)
                                {
                                    BidBrowserTreeViewTag tag = subNode.Tag as BidBrowserTreeViewTag;

                                    // Nodes are matched on the stored value with Equals, not on
                                    // the displayed text, so a sibling is reused only when the
                                    // values are equal.
                                    if (propValue.Equals(tag.FieldValue))
                                    {
                                        tmpNode = subNode;
                                        break;
                                    }
                                }

                                if (tmpNode == null)
                                {
                                    // A DBNull value prints as an empty string, so missing values
                                    // share a node labelled with the localized empty caption. The
                                    // tag still keeps the real value for matching.
                                    if (propValue == null || string.IsNullOrEmpty(propValue.ToString()))
                                        tmpNode = node.Nodes.Add(Utilities.Utilities.GetMessageText("globalCaptionEmptyPlus"));
                                    else
                                        tmpNode = node.Nodes.Add(propValue.ToString());

                                    tmpNode.Tag = new BidBrowserTreeViewTag(propName, propValue);
                                }
                                node = tmpNode;
                            }
                        }
                        // Rows are recorded only at the node where the walk ends. Intermediate
                        // group nodes get no entry of their own in _treeRows.
                        if (!this._treeRows.ContainsKey(node))
                            this._treeRows.Add(node, new List<DataRow>());
                        this._treeRows[node].Add(dr);
                    }
                    this.treeView.EndUpdate();
                    rootNode.Expand();
                    // Selecting the root after EndUpdate shows every row of the table in the grid
                    // once the selection handler runs.
                    this.treeView.SelectedNode = rootNode;

                    if (this.SortTreeView)
                    {
                        // Clearing the sort returns DefaultView to table order, which the lookup
                        // methods below iterate.
                        this._dataTable.DefaultView.Sort = "";
                    }
                }
                else
                {

                    // The dependence tree ignores grouping, so the field list is emptied. Callers
                    // reading _groupFields afterwards see no grouping.
                    if (this._groupFields != null)
                    {
                        this._groupFields.Clear();
                    }

                    // The dependence tree is only built when the tree is empty, so existing nodes
                    // survive. A missing or unchecked checkbox builds the dependence tree; a
                    // checked one builds the inverse clash tree.
                    if (this.treeView.Nodes.Count == 0)
                    {
                        if (this._checkBoxInverseTreeDependence == null)
                        {
                            this.CreateTreeByDocumentCategoryElementDependence();
                        }
                        else if (this._checkBoxInverseTreeDependence.Checked)
                        {
                            this.CreateTreeByDocumentCategoryClashElementElement();
                        }
                        else
                        {
                            this.CreateTreeByDocumentCategoryElementDependence();
                        }
                    }
                    this.treeView.EndUpdate();
                    // The first node is selected when nothing is selected; otherwise the current
                    // selection is expanded.
                    if (this.treeView.Nodes.Count > 0 && this.treeView.SelectedNode == null)
                        this.treeView.SelectedNode = this.treeView.Nodes[0];
                    else
                        this.treeView.SelectedNode.Expand();

                    if (this.SortTreeView)
                    {
                        this._dataTable.DefaultView.Sort = "";
                    }

                }
            }
            else
            {
                this.treeViewController.UpdateTree(this._groupFields);
            }
            
        }

        /// <summary>
        /// Scans DefaultView in its current order and returns the first row whose Column_Code value
        /// Equals the code, or null if none does. A match needs the stored value itself to equal
        /// the string. Rows whose lookup throws are skipped.
        /// </summary>
        public DataRow GetDataRowByUniformatCode(string code)
        {
            DataRow result = null;
            foreach (DataRowView drv in this._dataTable.DefaultView)
            {
                DataRow dr = drv.Row;
                try
                {
                    if (dr[this.Column_Code].Equals(code))
                        return dr;
                }
                catch
                {
                }
            }
            return result;
        }

        #region Tree View Events

        /// <summary>
        /// Necessary for filling data grid view according to selected tree node.
        /// </summary>
        public virtual void treeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Every exception is swallowed, so a failure part-way leaves the grid and events in
            // whatever state was reached.
            try
            {
                TreeViewNodeCommands treeViewNodeCommands =
                e.Node.Tag as TreeViewNodeCommands;

                // Nodes tagged with commands are handed to the hosting form when it implements
                // ITreeViewNodeCommandsProceeder. With any other form nothing happens and the grid
                // is not refilled.
                if (treeViewNodeCommands != null)
                {
                    ITreeViewNodeCommandsProceeder proceeder =
                            this.FindForm() as ITreeViewNodeCommandsProceeder;

                    if (proceeder != null)
                    {
                        proceeder.AfterSelect(
                        ref this.dataGridView,
                        e.Node);
                    }
                }
                else
                {
                    this._newOldRows.Clear(); // If not cleared - valid new DataRows are not correctly combined with Old values.
                    DataTable tmp = this.GetTmpTable();
                    // The node's row filter and the reset of the cell filter are applied only
                    // while DataSettingsStarted is false. While it is true, the grid is refilled
                    // with the existing filter.
                    if (!this.DataSettingsStarted)
                    {
                        this.SetRowFilter(e.Node);

                        if (this._resetRowFilterGrid)
                        {
                            this.RowFilterGrid = new List<KeyValue>();
                            this._resetRowFilterGrid = false;
                        }
                    }

                    // The temporary table is filled for the node before it is shown, so the events
                    // below already see the new rows.
                    this.ViewGridRows(tmp, e.Node);
                    this.ShowTmpTable(tmp);

                    if (this.TreeAfterSelect != null)
                    {
                        this.TreeAfterSelect(
                        sender, e);
                    }
                    if (this.RowCountChanged != null)
                    {
                        this.RowCountChanged(
                            this.dataGridView.Rows.Count, null);
                    }

                    // Selecting every row is optional and runs only when the grid is non-empty.
                    if(this.SelectAllRowsAfterTreeViewSelectionChanged & this.dataGridView!=null && this.dataGridView.Rows.Count>0)
                    {
                        this.SelectAllRows(sender, e);
                    }

                }
            }
            catch { }
        }

        #endregion

        #region Element Select

        /// <summary>
        /// Removes rows whose "Id" column value is in the set, first from the table and then from
        /// the grid. The Id value must unbox to int. A null or empty set does nothing.
        /// </summary>
        public void RemoveElementsFromDataTableTreeView(HashSet<int> ElementIdsForRemove)
        {
            if (ElementIdsForRemove != null && ElementIdsForRemove.Count > 0)
            {
                // Matching rows are collected before removal because removing from Rows while
                // enumerating it with foreach throws.
                HashSet<DataRow> DataRowForRemoveFromDataTable = new HashSet<DataRow>();
                foreach (DataRow r in this._dataTable.Rows)
                {
                    if (ElementIdsForRemove.Contains((int)r["Id"]) && !DataRowForRemoveFromDataTable.Contains(r))
                        DataRowForRemoveFromDataTable.Add(r);
                }
                
                if (DataRowForRemoveFromDataTable != null && DataRowForRemoveFromDataTable.Count > 0)
                {
                    foreach (DataRow RemoveRow in DataRowForRemoveFromDataTable)
                    {
                        this._dataTable.Rows.Remove(RemoveRow);
                    }
                    // AcceptChanges commits the removals as the table's current state.
                    this._dataTable.AcceptChanges();
                }

                try
                {
                    // ToList takes a snapshot, so grid rows can be removed inside the loop. Each
                    // iteration's set holds at most the current row. Any exception ends the grid
                    // pass silently, leaving the remaining rows in place.
                    foreach (DataGridViewRow r in this.dataGridView.Rows.Cast<DataGridViewRow>().ToList())
                    {
                        HashSet<DataGridViewRow> DataGridViewRowForRemoveFromDataTable = new HashSet<DataGridViewRow>();
                        if (ElementIdsForRemove.Contains((int)r.Cells["Id"].Value) && !DataGridViewRowForRemoveFromDataTable.Contains(r))
                            DataGridViewRowForRemoveFromDataTable.Add(r);

                        if (DataGridViewRowForRemoveFromDataTable != null && DataGridViewRowForRemoveFromDataTable.Count > 0)
                        {
                            foreach (DataGridViewRow RemoveRow in DataGridViewRowForRemoveFromDataTable)
                            {
                                this.dataGridView.Rows.Remove(RemoveRow);
                            }
                        }
                    }
                }
                catch
                { }
            }
        }

        /// <summary>
        /// Adds tree nodes for table rows into the existing tree without clearing it. The existing
        /// root is reused, and a new root is made only when the tree is empty; that new root does
        /// not use TreeViewRootName. Because of the Contains check, calling this again after
        /// appending rows records only rows not already under their node.
        /// </summary>
        public void AddNewDataRowentryToTreeView()
        {
            this.treeView.BeginUpdate();

            TreeNode rootNode = null;
            if (this.treeView.Nodes == null || this.treeView.Nodes.Count == 0)
            {
                if (this._uidoc != null
                && this._uidoc.Document != null
                && this._uidoc.Document.ProjectInformation != null
                && !string.IsNullOrEmpty(this._uidoc.Document.ProjectInformation.Name))
                {
                    rootNode = this.treeView.Nodes.Add(this._uidoc.Document.ProjectInformation.Name);
                }
                else
                {
                    rootNode = this.treeView.Nodes.Add(Localization.GetString("globalCaptionDocument"));
                }
            }
            else
            {
                rootNode = this.treeView.Nodes[0];
            }

            // Walks Rows in table order rather than DefaultView, so the order of new siblings
            // follows insertion order, not sort order.
            foreach (DataRow dr in this._dataTable.Rows)
            {
                TreeNode node = rootNode;
                foreach (string propName in this._groupFields)
                {
                    if (this._dataTable.Columns.Contains(propName))
                    {
                        object propValue = dr[propName];
                        TreeNode tmpNode = null;
                        foreach (TreeNode subNode in node.Nodes)
                        {
                            BidBrowserTreeViewTag tag = subNode.Tag as BidBrowserTreeViewTag;
                            if (propValue.Equals(tag.FieldValue))
                            {
                                tmpNode = subNode;
                                break;
                            }
                        }
                        if (tmpNode == null)
                        {
                            if (propValue == null || string.IsNullOrEmpty(propValue.ToString()))
                                tmpNode = node.Nodes.Add(Utilities.Utilities.GetMessageText("globalCaptionEmptyPlus"));
                            else
                                tmpNode = node.Nodes.Add(propValue.ToString());

                            tmpNode.Tag = new BidBrowserTreeViewTag(propName, propValue);
                        }
                        node = tmpNode;
                    }
                }
                if (!this._treeRows.ContainsKey(node))
                    this._treeRows.Add(node, new List<DataRow>());

                if (!this._treeRows[node].Contains(dr))
                {
                    this._treeRows[node].Add(dr);
                }
            }
            this.treeView.EndUpdate();
        }

        /// <summary>
        /// Returns the row whose element info has the given id.
        /// </summary>
        public DataRow GetDataRowByElementId(int elementId)
        {
            // Matches on the ElementInfoCS Id stored in the hidden "AGAElementHid" column. Rows
            // without such an object are skipped, and the result is null when nothing matches.
            DataRow result = null;
            foreach (DataRowView drv in this._dataTable.DefaultView)
            {
                DataRow dr = drv.Row;
                try
                {
                    ElementInfoCS elementInfo = dr["AGAElementHid"] as ElementInfoCS;
                    if (elementInfo != null && elementInfo.Id == elementId)
                        return dr;
                }
                catch
                {
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the row whose Revit element has the given id.
        /// </summary>
        public DataRow GetDataRowByElementIdEPP(int elementId)
        {
            DataRow result = null;
            foreach (DataRowView drv in this._dataTable.DefaultView)
            {
                DataRow dr = drv.Row;
                try
                {
                    ElementInfoCS elementInfo = dr["AGAElementHid"] as ElementInfoCS;
                    // Unlike GetDataRowByElementId, this compares the Revit element's ElementId
                    // integer value. A row whose element access throws is skipped.
                    if (elementInfo != null && elementInfo.Element.Id.IntegerValue == elementId)
                        return dr;
                }
                catch
                {
                }
            }
            return result;
        }

        /// <summary>
        /// Selects elements according to row selection in tree view.
        /// </summary>
        private void miFilterBySelectedData_Click(object sender, System.EventArgs e)
        {
            // The selected cells are stored and converted into name/text pairs in RowFilterGrid,
            // so SetUiData can reapply the same filter after a rebuild.
            this.selected =
                    new List<DataGridViewCell>();
            foreach (DataGridViewCell cell in this.dataGridView.SelectedCells)
            {
                this.selected.Add(cell);
            }
            this.RowFilterGrid = this.GetDictionary(this.selected);
            this.FilterByCells(this.RowFilterGrid);

            if (this.RowCountChanged != null)
            {
                this.RowCountChanged(
                    this.dataGridView.Rows.Count, null);
            }

        }

        /// <summary>
        /// Fills dictionary with cell values.
        /// </summary>
        private List<KeyValue> GetDictionary(
            List<DataGridViewCell> cells)
        {
            // Each pair holds the column name and the cell's text. Two cells in one column give
            // two pairs with the same key, which the filter treats as alternatives.
            List<KeyValue> strDictList =
                new List<KeyValue>();
            foreach (DataGridViewCell cell in cells)
            {
                strDictList.Add(
                    new KeyValue(
                        cell.OwningColumn.Name,
                        cell.Value.ToString()));
            }
            return strDictList;
        }

        /// <summary>
        /// Performs data grid view filtering based on cells selection.
        /// </summary>
        private void FilterByCells(
            List<DataGridViewCell> cells)
        {
            // For each grid row, one flag is kept per distinct column among the given cells. A
            // flag becomes true when the row's value in that column Equals any given cell's value
            // there. The row is copied only when every flag is true. Example: cells Walls and
            // Doors in Category plus L1 in Level keep L1/Doors and drop L2/Walls.
            DataTable newtmp =
                this.GetTmpTable();

            Dictionary<int, bool> columnsPassed =
                    new Dictionary<int, bool>(cells.Count);

            foreach (DataGridViewRow row in this.dataGridView.Rows)
            {
                columnsPassed.Clear();

                foreach (DataGridViewCell selectedCell in cells)
                {
                    if (!columnsPassed.ContainsKey(selectedCell.ColumnIndex))
                        columnsPassed.Add(selectedCell.ColumnIndex, false);
                    if (
                        row.Cells[selectedCell.ColumnIndex].Value.Equals(selectedCell.Value)
                       )
                        {
                            columnsPassed[selectedCell.ColumnIndex] = true;
                        }
                }

                bool dontShow = true;
                foreach (bool pass in columnsPassed.Values)
                {
                    if (!pass)
                    {
                        dontShow = false;
                        break;
                    }
                }

                // _newOldRows maps each displayed copy to its original row. The current row's
                // entry is removed and re-keyed to the new copy, so repeated filtering still
                // traces back. Example: A→R becomes B→R. A row with no entry is its own original.
                DataRow newoldDr = ((DataRowView)(row.DataBoundItem)).Row;
                DataRow oldrow = null;
                if (this._newOldRows.ContainsKey(newoldDr))
                {
                    oldrow = this._newOldRows[newoldDr];
                    this._newOldRows.Remove(newoldDr);
                }
                else
                {
                    oldrow = newoldDr;
                }
                // Despite its name, dontShow stays true only when every column matched, and true
                // is the case in which the row is copied.
                if (dontShow)
                {
                    DataRow agrDr = newtmp.NewRow();
                    foreach (DataColumn c in newtmp.Columns)
                    {
                        agrDr[c.ColumnName] = newoldDr[c.ColumnName];
                    }
                    newtmp.Rows.Add(agrDr);
                    this._newOldRows.Add(agrDr, oldrow);
                }
            }

            this.ShowTmpTable(newtmp);

        }

        /// <summary>
        /// Performs data grid view filtering based on cells selection.
        /// </summary>
        public void FilterByCells(
            List<KeyValue> filterData)
        {
            // Same AND-across-columns, OR-within-a-column rule as the cell overload, but it
            // compares ToString text with the stored string. That lets KeyValue lists saved by
            // GetDictionary be reapplied to freshly bound rows. Columns are looked up by name.
            DataTable newtmp =
                this.GetTmpTable();

            Dictionary<int, bool> columnsPassed =
                    new Dictionary<int, bool>(filterData.Count);

            DataGridViewColumn column;

            foreach (DataGridViewRow row in this.dataGridView.Rows)
            {
                columnsPassed.Clear();

                foreach (KeyValue kvp in filterData)
                {
                    column = this.dataGridView.Columns[kvp.Key];
                    if (!columnsPassed.ContainsKey(column.Index))
                        columnsPassed.Add(column.Index, false);
                    if (
                        row.Cells[column.Index].Value.ToString() == kvp.Value
                       )
                    {
                        columnsPassed[column.Index] = true;
                    }
                }

                bool dontShow = true;
                foreach (bool pass in columnsPassed.Values)
                {
                    if (!pass)
                    {
                        dontShow = false;
                        break;
                    }
                }

                // Rows that fail the filter lose their _newOldRows entry, so the map only covers
                // rows still displayed.
                DataRow newoldDr = ((DataRowView)(row.DataBoundItem)).Row;
                DataRow oldrow = null;
                if (this._newOldRows.ContainsKey(newoldDr))
                {
                    oldrow = this._newOldRows[newoldDr];
                    this._newOldRows.Remove(newoldDr);
                }
                else
                {
                    oldrow = newoldDr;
                }
                if (dontShow)
                {
                    DataRow agrDr = newtmp.NewRow();
                    foreach (DataColumn c in newtmp.Columns)
                    {
                        agrDr[c.ColumnName] = newoldDr[c.ColumnName];
                    }
                    newtmp.Rows.Add(agrDr);
                    this._newOldRows.Add(agrDr, oldrow);
                }
            }

            this.ShowTmpTable(newtmp);
        }


        /// <summary>
        /// Performs data grid view filtering based on customised function.
        /// </summary>
        public void FilterRows(ShowRow<object> showRow)
        {
            // Keeps rows for which the predicate returns true, passing it the currently displayed
            // row rather than its original. A null predicate drops every row.
            DataTable newtmp =
                    this.GetTmpTable();

            DataRow newoldDr;
            DataRow oldrow;

            foreach (DataGridViewRow row in this.dataGridView.Rows)
            {

                newoldDr = ((DataRowView)(row.DataBoundItem)).Row;
                // The indexer requires every displayed row to already have an entry in
                // _newOldRows; a row without one raises KeyNotFoundException.
                oldrow = this._newOldRows[newoldDr];
                this._newOldRows.Remove(newoldDr);

                if (showRow != null &&
                    showRow.Invoke(
                    newoldDr))
                {
                    DataRow agrDr =
                        newtmp.NewRow();
                    foreach (DataColumn c in newtmp.Columns)
                    {
                        // Copy failures for single columns are ignored, so such a column stays at
                        // its default value in the copied row.
                        try
                        {
                            agrDr[c.ColumnName] =
                                newoldDr[c.ColumnName];
                        }
                        catch { }
                    }
                    newtmp.Rows.Add(agrDr);
                    this._newOldRows.Add(agrDr, oldrow);
                }
            }

            this.ShowTmpTable(newtmp);

        }


        #endregion

    }
}
