/*
 * Sorts the bid browser grid's DataTable, restores a tree-based row filter, and builds Revit
 * assemblies from grid rows. Sorting either copies the DataTable's sorted default view into a
 * fresh temporary table or hands the source and temporary tables to the bgz handler, then shows
 * the temporary table. The sort menu and column-header clicks both record the selected cell in
 * ColumnIndex/RowIndex so it can be put back by position afterwards. SetData walks RowFilter down
 * the tree view one value per level, and treeView_MouseClick re-arms it. Assembly creation groups
 * elements by host id, asks once for a host parameter whose value names each assembly, creates the
 * assemblies in one transaction and renames their types in a second.
 */
namespace Tallenex.Revit.LorroZo.Common.Controls
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Linq;
    using System.Text;
    using System.Windows.Forms;
    using Tallenex.Revit.LorroZo.CalculateValue;
    using Tallenex.Revit.LorroZo.Common.Controls.DataSerializations;
    using Tallenex.Revit.LorroZo.Common.Controls.Modify2.Controllers;
    using Tallenex.Revit.LorroZo.Common.EventHandlers;
    using Tallenex.Revit.LorroZo.Common.Interfaces;
    using Tallenex.Revit.LorroZo.Common.Serializations;
    using Tallenex.Revit.LorroZo.Forms;
    using Tallenex.Revit.LorroZo.Utilities;
    using Tallenex.Revit.UnitUtilitiesLD;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;

    public partial class BidBrowserModify2 : UserControl
    {
        /// <summary>
        /// Show <see cref="FormConfgirueFilter"/> form to configure the sorting fields and sort the grid by them.
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">EventArgs</param>
        private void miSort_Click(object sender, EventArgs e)
        {
            // The controller builds the filter and selection that the dialog works on; after OK
            // the sort fields are read back from filter, so the dialog's choices reach the sort
            // only through these two objects.
            var brc = new BidBrowserSortControler(dataGridView) ;

            DataSerializations.ElementFilter     filter;
            DataSerializations.ElementFilterSelected selected;

            brc.GetFilter(out filter, out selected);

            // SelectedCells[0] throws when nothing is selected; the catch turns that into -1,
            // which later skips restoring the current cell.
            try
            {
                ColumnIndex = dataGridView.SelectedCells[0].ColumnIndex;
                RowIndex    = dataGridView.SelectedCells[0].RowIndex;
            }
            catch
            {
                ColumnIndex = -1;
                RowIndex = -1;
            }

            var form = new FormConfgirueFilter(filter, selected, Mui.Localization.GetString("message052"));

            form.ShowDialog();

            if (form.DialogResult == DialogResult.OK)
            {
                try
                {
                    var sortingFields = filter.DeserializeSelected().Fields;

                    SortDataGridView(sortingFields);
     
                    // The current cell is restored by row and column position, not by data row, so
                    // after sorting it lands on whatever row now sits at that index; an index past
                    // the new row count is swallowed by the empty catch.
                    if (ColumnIndex >= 0 && RowIndex >= 0)
                    {
                        try { dataGridView.CurrentCell = dataGridView.Rows[RowIndex].Cells[ColumnIndex]; }
                        catch { }
                    }
                }
                catch (Exception exc)
                {
                    DebugUtilities.WriteLine("miSort_Click(object sender, EventArgs e)", exc);
                }
            }

            // Both indices are reset on every path, including cancel, so a later SetCurrentCell
            // call finds nothing to restore.
            ColumnIndex = -1;
            RowIndex = -1;
        }

        /// <summary>
        /// Sort DataTable by list iof fields
        /// </summary>
        public void SortDataGridView(List<string> fields)
        {
            try
            {
                // Only a DataTable source is sorted; any other DataSource leaves the grid
                // unchanged, though _newOldRows is still cleared.
                var dt = dataGridView.DataSource as DataTable;
                _newOldRows.Clear();
                if (dt != null)
                {
                    // GetTmpTable supplies the table that receives the sorted rows; it is passed
                    // to ShowTmpTable once filled.
                    var tmp = GetTmpTable();
                    // With no bgz handler the sort is done here; with one, the handler gets the
                    // source table, the empty temporary table, the fields and _newOldRows, and the
                    // temporary table is shown afterwards with whatever the handler put in it.
                    // Sort is only updated on this local path.
                    if (bgz == null)
                    {
                        var dv = dt.DefaultView;
                        // The sort string is built from the field list and set on the source
                        // table's DefaultView, which stays sorted after this call; the loop below
                        // visits rows in that order.
                        dv.Sort = DataSetUtilities.GetSortString4DataView(fields); 
                        Sort    = fields;

                        foreach (DataRowView dr in dv)
                        {
                            var row = tmp.NewRow();
                            // Only columns the temporary table also has are copied; other source
                            // columns are left out of the sorted copy.
                            foreach(DataColumn col in dt.Columns)
                                if (tmp.Columns.Contains(col.ColumnName))
                                {
                                    row[col.ColumnName] = dr[col.ColumnName];
                                }

                            tmp.Rows.Add(row);
                            // On this path each key in _newOldRows maps to the same new row, as
                            // there is no separate original row to pair it with.
                            _newOldRows.Add(row, row);
                        }
                    }
                    else
                    {
                        var arg = new BidBrowserSortDataEventArgs(dt, tmp, fields, _newOldRows);
                        bgz(this, arg);
                    }
                    
                    this.ShowTmpTable(tmp);
                }
            }
            catch (Exception exc)
            {
                // A failed sort leaves Sort empty rather than holding fields from a sort that did
                // not finish.
                Sort = new List<string>();
                DebugUtilities.WriteLine(" SortDataGridView(List<String> fields) ", exc);
            }
        }

        /// <summary>
        /// Show the given row filter in dataGridView.
        /// </summary>
        public void SetData()
        {
            // check does users really want to see the new filter in dataGridView
            if(DataSettingsStarted) return;

            // The flag is set before the checks below, so even an early return uses up this call;
            // only treeView_MouseClick clears it and lets the next SetData act.
            DataSettingsStarted = true;

            // check the need for row filter
            if (treeView.Nodes == null) return;
            // Filtering needs exactly one root node; with none or several the call ends here.
            if (treeView.Nodes.Count != 1) return;

            // index counts how many RowFilter values have been matched level by level, and
            // allNodesFound ends true only when every value matched a child at its depth. With an
            // empty RowFilter the first call selects the root and returns with allNodesFound still
            // false, so the reset branch below also runs.
            var allNodesFound = false;
            var index = 0;

            // try to expand proper levels of the treeview
            ExpandNodes(treeView.Nodes[0], ref index, ref allNodesFound);

            // expanding failed - need to create new level because the level selected by the user doesn't exits in treeview
            if (!allNodesFound)
            {
                try
                {
                    // The unmatched filter is replaced by an empty list and the root is selected;
                    // nodes expanded during a partial match stay expanded.
                    RowFilter = new List<Common.Serializations.KeyValue>();
                    treeView.SelectedNode = treeView.Nodes[0]; // cut all the levels down to root
                    treeView.Focus();
                }
                catch
                { }
            }
        }

        /// <summary>
        /// Expand given node if the node satisfies the filter and it's descendants satisfy the filter too.
        /// Return index pointing to the last successfully expanded node.
        /// </summary>
        private void ExpandNodes(TreeNode node, ref int index, ref bool allNodesFound )
        {
            // Recursion ends once every RowFilter value has been used, and the node reached is
            // selected. Example: values "A", "B" with root > A > B expand A (index 1), then B
            // (index 2), and the third call selects B.
            if(RowFilter.Count <= index) // stop recursion
            {
                // select last node
                treeView.SelectedNode = node;
                treeView.Focus();
                return;
            }

            var canContinue = false;

            foreach (TreeNode childNode in node.Nodes)
            {
                // A child matches on its exact text, or on the localized empty caption when the
                // filter value is empty, so a blank value maps to that caption node. Only the
                // first matching child is followed.
                if (childNode.Text == RowFilter[index].Value.ToString()
                     ||        
                     (
                         childNode.Text == Tallenex.Revit.LorroZo.Utilities.Utilities.GetMessageText("globalCaptionEmptyPlus") 
                           &&
                         string.IsNullOrEmpty(RowFilter[index].Value.ToString())
                     )
                )
                {
                    childNode.Expand();
                    index ++;
                    allNodesFound = true;
                    canContinue = true;
                    ExpandNodes(childNode, ref index, ref allNodesFound);
                    break;
                }
            }

            // A match whose deeper levels failed comes back with allNodesFound cleared by the
            // inner call, and every incomplete path clears it here, so a miss at any depth reaches
            // the top. Example: with "A", "B" and no B under A, the inner call clears the flag and
            // the outer call keeps it false.
            if (canContinue && allNodesFound) return;
            allNodesFound = false;
        }

        /// <summary>
        /// If the parent form implements <see cref="IBidBrowserForm"/> then we send message to it to restrict it's datagridview.
        /// Otherwise we update row filter inside this object.
        /// </summary>
        /// <param name="node">Node that should be shown in dataGridView</param>
        private void SetRowFilter(TreeNode node)
        {
            // Handlers are tried in a fixed order: an IBidBrowserForm parent, then an
            // IBidBrowserSortFilter2 parent with a controller, then the bgy handler; the first one
            // found handles the node alone. With none of them the local RowFilter is just cleared.
            var form = this.FindForm() as IBidBrowserForm; 
            if (form != null)
            {
                form.SetRowFilter(node);
                return;
            }
            
            var form2 = this.FindForm() as IBidBrowserSortFilter2;
            if (form2 != null && form2.SortFilterController != null)
            {
                form2.SortFilterController.SetRowFilter(this, node);
                return;
            }

            if (bgy != null)
            {
                // The handler receives a one-element list holding the node itself, not its filter
                // values.
                var values = new List<object>();
                values.Add(node);
                var args = new ListOfObjectsEventArgs(values);
                bgy(this, args);
            }
            else RowFilter.Clear();
        }

        /// <summary>
        /// Creates list of <see cref="BidBrowserTreeViewTag"/> fields from tree node sorting. The list contains all the fields up to root.
        /// </summary>
        private void SetRowFilter(TreeNode node, ref List<BidBrowserTreeViewTag> fields)
        {
            // Stops at the root, so the root's tag is never added, and tags go in from the given
            // node upward. Example: root > A > B called on B yields B's tag, then A's. A Tag of
            // another type is added as null by the as cast.
            if (node.Parent == null) return;
            fields.Add(node.Tag as BidBrowserTreeViewTag);
            SetRowFilter(node.Parent, ref fields);
        }

        private void dataGridView_Sorted(object sender, EventArgs e)
        {
            // The flag arms dataGridView_ColumnHeaderMouseClick, which acts only while it is set
            // and clears it afterwards; a header click with no sort recorded does nothing.
            sorted = true;

            try
            {
                // The selection is recorded so the header-click handler can put the current cell
                // back at the same position after any re-sort; an empty selection throws, is
                // logged, and leaves both indices at -1.
                ColumnIndex = dataGridView.SelectedCells[0].ColumnIndex;
                RowIndex = dataGridView.SelectedCells[0].RowIndex; 
            }
            catch (Exception exc)
            {
                ColumnIndex = -1;
                RowIndex    = -1;
                DebugUtilities.WriteLine(" dataGridView_Sorted(object sender, EventArgs e) ", exc);
            }
        }

        private void dataGridView_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {

            if (sorted)
            {
                // A header sort keeps only the clicked column as Sort, replacing any multi-field
                // sort set from the sort dialog.
                Sort = new List<string>();
                try
                {
                    Sort.Add(dataGridView.Columns[e.ColumnIndex].Name);

                    // Without a bgz handler the grid's own sort stands and only the cell position
                    // is restored; with one, the data is re-sorted into a new temporary table
                    // through the handler, as SortDataGridView does when a handler exists.
                    if (bgz != null)
                    {
                        var dt = dataGridView.DataSource as DataTable;
                        _newOldRows.Clear();

                        
                        if (dt != null)
                        {
                            var tmp    = GetTmpTable();
                            var arg    = new BidBrowserSortDataEventArgs(dt, tmp, Sort, _newOldRows);
                            bgz(this, arg);
                            
                            // The table shown is whatever is left in arg.Temporary, so a handler
                            // may supply a table other than tmp.
                            this.ShowTmpTable(arg.Temporary);
                        }
                    }

                    SetCurrentCell();

                }
                catch (Exception exc)
                {
                    DebugUtilities.WriteLine(" dataGridView_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e) ", exc);
                }

                ColumnIndex = -1;
                RowIndex    = -1;

                GC.Collect(); // clear old tmp DataTable
                // Clearing the flag means the next header click needs a new Sorted event before it
                // acts.
                sorted = false;
            }
        }

        private void SetCurrentCell()
        {
            // Restores the recorded position only when both indices are set; an index beyond the
            // current rows or columns is swallowed, and the finally resets both indices either
            // way, so each recorded position is used at most once.
            if (ColumnIndex >= 0 && RowIndex >= 0)
            {
                try
                {
                    try { dataGridView.CurrentCell = dataGridView.Rows[RowIndex].Cells[ColumnIndex]; }
                    catch { }
                }
                finally
                {
                    RowIndex    = -1;
                    ColumnIndex = -1;
                }
            }
        }

        private void treeView_MouseClick(object sender, MouseEventArgs e)
        {
            // A click on the tree lets the next SetData call apply RowFilter again and marks the
            // grid's row filter for reset.
            DataSettingsStarted = false;
            _resetRowFilterGrid  = true;
        }

        public void menuItemCreateAssembly_Click(object sender, EventArgs e)
        {
            string nameTemplate = "";

            // A single selected row, a single cell, or cells all on one row take this branch,
            // which builds assemblies from every row in the grid rather than only the selection.
            // An empty selection also lands here, because IsSelectedCellsOnSameRow returns true
            // for no cells.
            if (dataGridView.SelectedRows.Count == 1 || dataGridView.SelectedCells.Count == 1 || IsSelectedCellsOnSameRow(dataGridView.SelectedCells))
            {
                List<ElementInfoCS> elementsForAssemblies = new List<ElementInfoCS>();
                foreach (DataGridViewRow item in dataGridView.Rows)
                {
                  // Each row's element info comes from the AGAElementHid cell; a value of another
                  // type is added as null by the as cast.
                  elementsForAssemblies.Add( item.Cells["AGAElementHid"].Value as ElementInfoCS);
                }
                GroupByHostIdAndCreateAssemblystFromElementInfo(elementsForAssemblies, nameTemplate);
            }
            else if (dataGridView.SelectedRows.Count > 1 || !IsSelectedCellsOnSameRow(dataGridView.SelectedCells))
            {
                // Several rows, or cells spread over rows, use only the selection: first the fully
                // selected rows, then the row of each selected cell whose row is not among them.
                List<ElementInfoCS> elementsForAssemblies = new List<ElementInfoCS>();
                List<int> indexes = new List<int>();

                foreach (DataGridViewRow item in dataGridView.SelectedRows)
                {

                    elementsForAssemblies.Add(item.Cells["AGAElementHid"].Value as ElementInfoCS);
                    indexes.Add( item.Index);

                }

                foreach (DataGridViewCell cell in dataGridView.SelectedCells)
                {
                    // The check uses only the selected-row index list, so a row with two selected
                    // cells and no full-row selection is added once per cell.
                    if (!indexes.Contains(cell.RowIndex) )
                    {
                        elementsForAssemblies.Add(cell.OwningRow.Cells["AGAElementHid"].Value as ElementInfoCS);
                    }

                }
                GroupByHostIdAndCreateAssemblystFromElementInfo(elementsForAssemblies, nameTemplate);
            }

        }

        private bool IsSelectedCellsOnSameRow(DataGridViewSelectedCellCollection dataGridViewSelectedCellCollection)
        {
            // -1 marks that no cell has been seen yet; the first cell fixes the row and any later
            // cell on another row returns false. No cells or one cell give true.
            int rowCell = -1;
            foreach (DataGridViewCell cell in dataGridViewSelectedCellCollection)
            {
                if (rowCell == -1)
                {
                    rowCell = cell.RowIndex;
                    continue;
                }
                else if (cell.RowIndex == rowCell)
                {
                    continue;
                }
                else
                    return false;
            }

            return true;
        }

        private void GroupByHostIdAndCreateAssemblystFromElementInfo(List<ElementInfoCS> elementsForAssemblies , string nameTemplate)
        {
            AssemblyCreationController assemblyCreationController = new AssemblyCreationController();
            // Groups are keyed and ordered by the HostID string, so ordering is textual: host ids
            // "12" and "9" come as "12", then "9".
            var grouped =
                from pt in elementsForAssemblies
                group pt by pt.HostID into result
                orderby result.Key
                select result;

            int i = 1;
            // The user picks the naming parameter once, from the first element's host; a null
            // result returns before any transaction is opened, so nothing is created.
            Definition definition = FindHostElementsParameters(elementsForAssemblies);

            if (definition == null)
                return;

            int countAssemblies = 0;
            // The dictionary is passed by ref to CreateAssembly, and its entries, each assembly
            // with a desired type name, are what the second transaction renames.
            Dictionary<AssemblyInstance, string> dictionary = new Dictionary<AssemblyInstance, string>();
            Transaction transaction = new Transaction(_commandData.Application.ActiveUIDocument.Document);
            transaction.SetName("Create Assembly Instance");
            FailureHandlingOptions options = transaction.GetFailureHandlingOptions();
            // Failures raised while creating go through NewAssemblyCreatedMessageSwallower, and
            // SetClearAfterRollback(true) clears failure messages if the transaction is rolled
            // back.
            options.SetFailuresPreprocessor(new NewAssemblyCreatedMessageSwallower());
            options.SetClearAfterRollback(true);
            transaction.SetFailureHandlingOptions(options);
            transaction.Start();
            foreach (var gr in grouped)
            {
                ElementId hostId = null;


                List<ElementId> elementIds = new List<ElementId>();
                int id;
                // A HostID that is not an integer, null included, gives no host: the group gets a
                // null hostId, an empty parameter value and only its members' ids.
                bool isInt = int.TryParse(gr.Key, out id);
                string parameterValue = "";
                if (isInt)
                {
                    var ElId = new ElementId(id);
                    var host = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, ElId);
                    // The chosen Definition is looked up on each group's own host; a host lacking
                    // it leaves parameterValue empty.
                    if (definition != null && host != null && host.get_Parameter(definition) != null)
                    {
                        var hostPar = host.get_Parameter(definition);
                        switch (hostPar.StorageType)
                        {
                            case StorageType.None:
                                break;

                            case StorageType.Integer:

                                // Yes/No parameters become "true" for any positive integer and
                                // "false" otherwise; 1 gives "true", 0 gives "false".
                                if (hostPar.Definition.ParameterType == ParameterType.YesNo)
                                {
                                    parameterValue = (hostPar.AsInteger() > 0) ? "true" : "false";
                                }
                                else
                                {
                                    var value = hostPar.AsInteger();
                                    parameterValue = value.ToString();
                                }

                                break;

                            case StorageType.Double:
                                // Doubles are converted from internal units with rounding by
                                // MyUnit, then formatted by ToString with the current culture.
                                var doubleValue = MyUnit.CovertFromApiWithRounding(hostPar);
                                parameterValue = doubleValue.ToString();
                                break;

                            case StorageType.String:
                                parameterValue = hostPar.AsString();
                                break;

                            case StorageType.ElementId:

                                var refElementId = hostPar.AsElementId(); //Element should be http://help.autodesk.com/view/RVT/2017/ENU/?guid=GUID-553395B1-A19E-4F95-9726-7F866FC1BCF9

                                // A reference to an element gives that element's Name; a negative
                                // id, such as an unset reference, gives an empty value.
                                if (refElementId != null && refElementId.IntegerValue >= 0)
                                {
                                    var refelement = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, refElementId);
                                    parameterValue = refelement.Name;
                                }
                                else
                                {
                                    parameterValue = "";
                                }


                                break;

                            default:
                                break;
                        }
                    }



                    // The host's category id is passed to CreateAssembly as hostId; a host without
                    // a category leaves it null.
                    if (host != null && host.Category != null)
                        hostId = host.Category.Id;//http://help.autodesk.com/view/RVT/2017/ENU/?guid=GUID-D06F198A-E2CC-480B-A256-B039CFAE83FB

                    // The host itself goes into the id list first, before the group's members.
                    if (host != null && host != null && host.Id != null && host.Id.IntegerValue != -1)
                    {
                        elementIds.Add(host.Id);
                    }
                }




                foreach (var member in gr)
                {
                    // Reading member.Id may throw; such a member is skipped rather than failing
                    // the whole group, and an id of -1 is skipped too.
                    int idMember = -1;
                    try
                    {
                        idMember = member.Id;
                    }
                    catch
                    {
                        continue;
                    }

                    var memberId = new ElementId(idMember);

                    if (memberId != null && memberId.IntegerValue != -1)
                    {
                        elementIds.Add(memberId);
                    }
                }

                // i and dictionary are shared by ref across all groups; each creation that reports
                // success adds one to countAssemblies.
                bool isAssemblyCreated = assemblyCreationController.CreateAssembly(elementIds, hostId, _commandData.Application.ActiveUIDocument.Document, parameterValue, ref i, ref dictionary);
                if (isAssemblyCreated)
                    countAssemblies++;



            }

            // Creation is committed before renaming starts, so the created assemblies stay in the
            // document whatever the rename step does; the same Transaction object is then started
            // again for the renames.
            transaction.Commit();

            transaction.Start();
            int counter = 1;
            // typeCount, the number of element types in the document plus one, bounds the suffix
            // retries below; since counter is 1, the suffix starts at 1.
            int typeCount = new FilteredElementCollector(_commandData.Application.ActiveUIDocument.Document).OfClass(typeof(ElementType)).GetElementCount() + 1;
            foreach (var item in dictionary)
            {
                var key = item.Key;
                var defaultValue = item.Value;
                int duplicateNameIndex = 1;
                if (counter > 1)
                {
                    duplicateNameIndex = counter;
                }
                while (true)
                {
                    try
                    {
                        // A name that already starts with the desired value is left as it is.
                        // Otherwise the rename is tried, and each failure appends the next index
                        // and retries, so "Wall" becomes "Wall1", then "Wall2", until a rename
                        // succeeds or more suffixes than types were tried (a name no rename accepts).
                        if(!AssemblyCreationController.IsAssemblyTypeNameStartingWithString(key.AssemblyTypeName, defaultValue))
                            key.AssemblyTypeName = defaultValue;

                        break;
                    }
                    catch (Exception exc)
                    {
                        DebugUtilities.WriteLine(exc);
                        if (duplicateNameIndex > typeCount) break;
                        defaultValue = item.Value + duplicateNameIndex;
                        duplicateNameIndex++;
                    }
                }

            }
            transaction.Commit();
            // The count message appears only when at least one assembly was created.
            if (countAssemblies != 0)
            {
                System.Windows.Forms.MessageBox.Show(countAssemblies.ToString() + " assembly(-s) created.", "Message", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
            }

        }

        /// <summary>
        /// The parameter list comes only from the host of the first element, and the chosen
        /// Definition is applied to every group's host. An empty list or a null first element gives null.
        /// </summary>
        private Definition FindHostElementsParameters(List<ElementInfoCS> elementsForAssemblies)
        {
            // A HostID that does not parse as an integer also gives null, as does cancelling the
            // dialog or a negative SelectedId.
            if (elementsForAssemblies.FirstOrDefault() != null && elementsForAssemblies.First().HostID != null)
            {
                int hostId;
                var isInt = int.TryParse(elementsForAssemblies.First().HostID, out hostId);
                if (isInt)
                {
                    var ElId = new ElementId(hostId);
                    var host = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, ElId);
                    List<string> parameters = new List<string>();
                    foreach (var item in host.Parameters)
                    {
                        if (item != null && ((Parameter)item).Definition != null)
                            parameters.Add(((Parameter)item).Definition.Name);
                    }
                    // Names are sorted so SelectedId indexes this sorted list; duplicate names
                    // stay in it.
                    parameters.Sort();
                    SelectParameterListForm2 selectParameterListData = new SelectParameterListForm2(parameters, "Select " + host.Category.Name + " Parameter");
                    if (selectParameterListData.ShowDialog() == DialogResult.OK)
                    {
                        if (selectParameterListData.SelectedId >= 0)
                        {
                            string data = "";
                            try
                            {
                                // An out-of-range index is logged and leaves data empty before the
                                // lookup below.
                                data = parameters[selectParameterListData.SelectedId];
                            }
                            catch (Exception exc)
                            {

                                DebugUtilities.WriteLine(exc);
                            }

                            // The Definition is found again by name, in host.Parameters order, so
                            // when two parameters share a name the first one wins.
                            foreach (var item in host.Parameters)
                            {
                                if (item != null && ((Parameter)item).Definition != null && ((Parameter)item).Definition.Name == data)
                                {
                                    return ((Parameter)item).Definition;
                                }
                            }
                        }
                    }

                }
            }
            return null;
        }

        private void GroubByHostIdAndCreateAssemblies(DataTable dt, string nameTemplate)
        {
            // Follows the same flow as GroupByHostIdAndCreateAssemblystFromElementInfo, but reads
            // each row's host id from the HostID column and member ids from the Id column, and
            // picks the naming parameter through the DataTable overload of
            // FindHostElementsParameters.
            AssemblyCreationController assemblyCreationController = new AssemblyCreationController();
            var grouped =
                from pt in dt.AsEnumerable()
                group pt by pt.Field<string>("HostID") into result
                orderby result.Key
                select result;

            int i = 1;
            Definition definition = FindHostElementsParameters(dt);

            if (definition == null)
                return;

            int countAssemblies = 0;
            Dictionary<AssemblyInstance, string> dictionary = new Dictionary<AssemblyInstance, string>();
            Transaction transaction = new Transaction(_commandData.Application.ActiveUIDocument.Document);
            transaction.SetName("Create Assembly Instance");
            FailureHandlingOptions options = transaction.GetFailureHandlingOptions();
            options.SetFailuresPreprocessor(new NewAssemblyCreatedMessageSwallower());
            options.SetClearAfterRollback(true);
            transaction.SetFailureHandlingOptions(options);
            transaction.Start();
            foreach (var gr in grouped)
            {
                ElementId hostId = null;


                List<ElementId> elementIds = new List<ElementId>();
                int id;
                // Non-integer HostID keys, null included, get no host, category or parameter
                // value, only their rows' ids.
                bool isInt = int.TryParse(gr.Key, out id);
                string parameterValue = "";
                if (isInt)
                {
                    var ElId = new ElementId(id);
                    var host = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, ElId);
                    if (definition != null && host != null && host.get_Parameter(definition) != null)
                    {
                        var hostPar = host.get_Parameter(definition);
                        switch (hostPar.StorageType)
                        {
                            case StorageType.None:
                                break;

                            case StorageType.Integer:

                                if (hostPar.Definition.ParameterType == ParameterType.YesNo)
                                {
                                    parameterValue = (hostPar.AsInteger() > 0) ? "true" : "false";
                                }
                                else
                                {
                                    var value = hostPar.AsInteger();
                                    parameterValue = value.ToString();
                                }

                                break;

                            case StorageType.Double:
                                var doubleValue = MyUnit.CovertFromApiWithRounding(hostPar);
                                parameterValue = doubleValue.ToString();
                                break;

                            case StorageType.String:
                                parameterValue = hostPar.AsString();
                                break;

                            case StorageType.ElementId:

                                var refElementId = hostPar.AsElementId(); //Element should be http://help.autodesk.com/view/RVT/2017/ENU/?guid=GUID-553395B1-A19E-4F95-9726-7F866FC1BCF9

                                if (refElementId != null && refElementId.IntegerValue >= 0)
                                {
                                    var refelement = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, refElementId);
                                    parameterValue = refelement.Name;
                                }
                                else
                                {
                                    parameterValue = "";
                                }


                                break;

                            default:
                                break;
                        }
                    }

                    if (host != null && host.Category != null)
                        hostId = host.Category.Id;//http://help.autodesk.com/view/RVT/2017/ENU/?guid=GUID-D06F198A-E2CC-480B-A256-B039CFAE83FB

                    if (host != null && host != null && host.Id != null && host.Id.IntegerValue != -1)
                    {
                        elementIds.Add(host.Id);
                    }
                }




                foreach (DataRow member in gr)
                {
                    // Each Id value goes through Convert.ToInt32; a row whose Id converts to -1 is
                    // left out.
                    var id2 = new ElementId(Convert.ToInt32(member["Id"]));

                    if (id2 != null && id2.IntegerValue != -1)
                    {
                        elementIds.Add(id2);
                    }
                }

                // The shared i and dictionary work as in the element-info method, and the rename
                // pass below repeats that method's steps.
                bool isAssemblyCreated = assemblyCreationController.CreateAssembly(elementIds, hostId, _commandData.Application.ActiveUIDocument.Document, parameterValue, ref i, ref dictionary);
                if (isAssemblyCreated)
                    countAssemblies++;
            }

            transaction.Commit();

            transaction.Start();
            int counter = 1;
            int typeCount = new FilteredElementCollector(_commandData.Application.ActiveUIDocument.Document).OfClass(typeof(ElementType)).GetElementCount() + 1;
            foreach (var item in dictionary)
            {
                var key = item.Key;
                var defaultValue = item.Value;
                int duplicateNameIndex = 1;
                if (counter > 1)
                {
                    duplicateNameIndex = counter;
                }
                while (true)
                {
                    try
                    {
                        if(!AssemblyCreationController.IsAssemblyTypeNameStartingWithString(key.AssemblyTypeName, defaultValue))
                            key.AssemblyTypeName = defaultValue;
                        break;
                    }
                    catch (Exception exc)
                    {
                        DebugUtilities.WriteLine(exc);
                        if (duplicateNameIndex > typeCount) break;
                        defaultValue = item.Value + duplicateNameIndex;
                        duplicateNameIndex++;
                    }
                }

            }
            transaction.Commit();
            if (countAssemblies != 0)
            {
                System.Windows.Forms.MessageBox.Show(countAssemblies.ToString() + " assembly(-s) created.", "Message", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
            }

        }
    }
}
