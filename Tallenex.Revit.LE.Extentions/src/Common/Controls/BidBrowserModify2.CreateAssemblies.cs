/*
 * Groups elements by host, asks the user to pick one of a host's parameters, and builds one Revit
 * assembly per host from the host plus the elements grouped under it, naming each assembly type
 * from that parameter's value. It also filters and reselects grid rows and keeps a per-component,
 * session-wide switch between two tree layouts. There are two entry paths: one over ElementInfoCS
 * lists and one over DataTable rows keyed by the host column. Each path calls its own parameter
 * picker before opening a transaction. Assembly work runs in two committed phases on one
 * transaction object: AssemblyCreationController first creates the assemblies and fills an
 * instance-to-name dictionary, then those names are applied, with numeric suffixes on failure. The
 * two static sort helpers form a pair: the first returns the sort and selection that the second
 * puts back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Tallenex.Mui;
using Tallenex.Revit.LE.Extentions.CalculateValue;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers;
using Tallenex.Revit.LE.Extentions.Common.Serializations;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.MELVOTOR.Revit.UnitUtilities;
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Common.Controls
{
    public partial class BidBrowserModify2 : UserControl
    {
        /// <summary>
        /// Creates one assembly per distinct HostID among the given elements. The user first picks
        /// a host parameter, and its value becomes the assembly name. If the picker returns null,
        /// the method returns before any transaction starts, so nothing is created and no message
        /// is shown.
        /// </summary>
        private void GroupByHostIdAndCreateAssemblystFromElementInfo(
            List<ElementInfoCS> elementsForAssemblies
            , string nameTemplate
            )
        {
            //create assembly:
            var assemblyCreationController = new AssemblyCreationController();

            // Each element is paired with itself: the second side gives the HostID key and the
            // first side becomes the group member, so each group holds the elements that share one
            // host. Keys sort as strings, so host "10" comes before host "9".
            var treeElements = elementsForAssemblies
                .Select(p => new LetterJoin<ElementInfoCS, ElementInfoCS>(p, p))
                .GroupBy(
                    k => k.p2.HostID
                    , k => k.p1
                )
                .OrderBy(o => o.Key);

            // Passed by reference to every CreateAssembly call, so its value carries over from one
            // group to the next instead of restarting per group.
            var cnt = 1;
            // The user is asked once, based on the first element's host, and the chosen definition
            // is then read from every group's host.
            Definition prop = FindHostElementsParameters(elementsForAssemblies);
            if (prop == null)
            {
                return;
            }

            var countCreated = 0;

            // Filled through the by-reference argument of CreateAssembly and read only in the
            // renaming phase further down.
            var assemblyWithName = new Dictionary<AssemblyInstance, string>();
            var transNewAssembly = new Transaction(_commandData.Application.ActiveUIDocument.Document);
            transNewAssembly.SetName("Create Assembly Instance");
            var failOpt = transNewAssembly.GetFailureHandlingOptions();
            // Failures raised while assemblies are created go through this preprocessor, and
            // failures are cleared after a rollback rather than kept.
            failOpt.SetFailuresPreprocessor(new NewAssemblyCreatedMessageSwallower());
            failOpt.SetClearAfterRollback(true);
            transNewAssembly.SetFailureHandlingOptions(failOpt);
            transNewAssembly.Start();
            // Each group leads to exactly one CreateAssembly call, whether or not its host key
            // could be resolved.
            foreach (var treeElement in treeElements)
            {
                ElementId el = null;
                var elementsForAssembly = new List<ElementId>();
                int tryCatchRes;
                // A non-numeric key, such as an empty HostID, leaves the host out: no host id, a
                // null category and an empty name value. The group's own elements are still
                // collected below.
                bool success = Int32.TryParse(treeElement.Key, out tryCatchRes);

                string val = "";
                if (success)
                {
                    var selectedElementId = new ElementId(tryCatchRes);
                    Element currentElement = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document,
                                                                     selectedElementId);
                    // A host that lacks the chosen parameter, or a host that is not found, leaves
                    // val as an empty string.
                    if (prop != null && currentElement != null && currentElement.get_Parameter(prop) != null)
                    {
                        Parameter param = currentElement.get_Parameter(prop);

                        switch (param.StorageType)
                        {
                            // Yes/No parameters become "true" for any positive stored integer and
                            // "false" otherwise; other integers are written as digits, so 42 gives
                            // "42".
                            case StorageType.Integer:
                                if (param.Definition.ParameterType ==
                                    ParameterType.YesNo)
                                {
                                    val = param.AsInteger() > 0 ? "true" : "false";
                                    break;
                                }
                                val = param.AsInteger().ToString();
                                break;
                            case StorageType.Double:
                                // The double goes through MyUnit.CovertFromApiWithRounding and the
                                // result is formatted with ToString, so the decimal separator
                                // follows the current culture.
                                double valRouned = MyUnit.CovertFromApiWithRounding(param);
                                val = valRouned.ToString();
                                break;
                            case StorageType.String:
                                val = param.AsString();
                                break;
                            case StorageType.ElementId:
                                // A non-negative id is resolved to the referenced element's Name;
                                // a negative id, such as the invalid id -1, gives an empty value.
                                ElementId elemId = param.AsElementId();
                                if (elemId != null &&
                                    elemId.IntegerValue >= 0)
                                {
                                    Element elem = ElementInfoCS.GetElement(
                                        _commandData.Application.ActiveUIDocument.Document,
                                        elemId);
                                    val = elem.Name;
                                }
                                else
                                {
                                    val = "";
                                }
                            break;
                        }
                    }
                    
                    // The host's category id is handed to CreateAssembly; a host without a
                    // category leaves it null.
                    if (currentElement != null && currentElement.Category != null)
                    {
                        el = currentElement.Category.Id;
                    }

                    // The host id is added first, ahead of the group's own elements.
                    if (selectedElementId != null &&
                        selectedElementId.IntegerValue != -1)
                    {
                        elementsForAssembly.Add(selectedElementId);
                    }
                }
                // Adds the Id of each element in the group. An Id of -1 is skipped, and a failing
                // read skips only that one element.
                foreach (var row in treeElement)
                {
                    var elementID = -1;
                    try
                    {
                        elementID = (row.Id);
                    }
                    catch (Exception er)
                    {
                        continue;
                    }
                    var selectedElementId = new ElementId(elementID);
                    if (selectedElementId != null && selectedElementId.IntegerValue != -1)
                    {
                        elementsForAssembly.Add(selectedElementId);
                    }
                }
                // Only calls that return true count toward the summary message.
                if (assemblyCreationController.CreateAssembly(
                        elementsForAssembly
                        , el
                        , _commandData.Application.ActiveUIDocument.Document
                        , val
                        , ref cnt
                        , ref assemblyWithName))
                {
                    countCreated++;
                }

            }
            
            // Creation is committed before renaming starts, so anything that goes wrong while
            // renaming cannot roll back the assemblies already made.
            transNewAssembly.Commit();

            // The same transaction object is started again for the naming phase.
            transNewAssembly.Start();
            var res = 1;
            // Bounds the suffix search. With 500 element types in the document this is 501, so
            // once the original name fails, suffixes 1 through 501 are tried, and the next failure
            // gives up and leaves the assembly with its current type name.
            var typeCount = new FilteredElementCollector(_commandData.Application.ActiveUIDocument.Document).OfClass(typeof(ElementType)).GetElementCount() + 1;
            foreach (var keyValuePair in assemblyWithName)
            {
                String name = keyValuePair.Value;
                int count = 1;
                if (res > 1)
                {
                    count = res;
                }
                // When the setter throws, for example because the type name is already in use, the
                // original value gets an increasing suffix: "Wall A" fails, then "Wall A1", then
                // "Wall A2", until more suffixes than types were tried. The suffix replaces the
                // earlier one rather than piling up.
                while (true)
                {
                    try
                    {
                        // A blank or whitespace value is never assigned, so that assembly keeps
                        // its current type name and the loop ends at once.
                        if (!string.IsNullOrWhiteSpace(name))
                            keyValuePair.Key.AssemblyTypeName = name;
                    }
                    catch (Exception er)
                    {
                        DebugUtilities.WriteLine(er);
                        if (count > typeCount)
                            break;
                        name = keyValuePair.Value + count.ToString();
                        count++;
                        continue;
                    }
                    break;
                }
            }
            transNewAssembly.Commit();
            // No message appears when no call succeeded, so an empty run is silent.
            if (countCreated != 0)
            {
                MessageBox.Show(countCreated.ToString() + " assembly(-s) created.", "Message", MessageBoxButtons.OK,
                                MessageBoxIcon.Information);
            }
        }
        /// <summary>
        ///     Находит хост первого элемента списка
        ///     и выводит список его параметров.
        /// </summary>
        /// <param name="elementsForAssemblies">список элементов</param>
        /// <returns>Выбранный пользователем параметр хоста первого элемента</returns> 
        private Definition FindHostElementsParameters(
            List<ElementInfoCS> elementsForAssemblies)
        {
            // An empty list, or a null, null-host or non-numeric first element, returns null, and
            // the caller then creates nothing.
            if (elementsForAssemblies.FirstOrDefault() != null && elementsForAssemblies.First().HostID != null)
            {
                int tryCatchRes;
                // HostID is a string, and only a value that parses as Int32 leads to an element
                // lookup.
                bool success = Int32.TryParse(elementsForAssemblies.First().HostID, out tryCatchRes);
                if (success)
                {
                    var selectedElementId = new ElementId(tryCatchRes);
                    Element currentElement = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document,
                                                                     selectedElementId);
                    
                    // Names from every parameter of the host are gathered and sorted, and the
                    // dialog's SelectedId is an index into this sorted list.
                    List<string> FirstElementParameters = new List<string>();
                    foreach (Parameter currParameter in currentElement.Parameters)
                    {
                        if (currParameter != null && currParameter.Definition !=null)
                        {
                            FirstElementParameters.Add(currParameter.Definition.Name);
                        }
                    }
                    FirstElementParameters.Sort();
                    // The dialog title is built from the host's category name, for example "Select
                    // Walls Parameter".
                    var selectElementNameFrom = new SelectParameterListForm2(FirstElementParameters, 
                        "Select "+currentElement.Category.Name+" Parameter");
                    if (selectElementNameFrom.ShowDialog() == DialogResult.OK && selectElementNameFrom.SelectedId >= 0)
                    {
                        string selectedElementParameter = "";
                        try
                        {
                            // An index outside the list is logged and leaves the name empty for
                            // the search below.
                            selectedElementParameter = FirstElementParameters[selectElementNameFrom.SelectedId];
                        }
                        catch (Exception er)
                        {
                            DebugUtilities.WriteLine(er);
                        }

                        // The definition is found again by name; when two parameters share a name,
                        // the first one in the host's enumeration wins.
                        foreach (Parameter currParameter in currentElement.Parameters)
                        {
                            if (currParameter != null && currParameter.Definition != null && 
                                currParameter.Definition.Name == selectedElementParameter)
                            {
                                return currParameter.Definition;
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// DataTable counterpart of the list version. It groups rows by the text in the
        /// elementHostCellName column and creates one assembly per group inside the same two-phase
        /// transaction.
        /// </summary>
        private void GroubByHostIdAndCreateAssemblies(DataTable dt
                                                    , string nameTemplate)
        {
            //create assembly:
            var assemblyCreationController = new AssemblyCreationController();

            // A DBNull host cell becomes an empty key, which fails the number parse below, so that
            // group gets no host element, category or name value.
            var treeElements = dt.AsEnumerable()
                .Select(p => new LetterJoin<DataRow, DataRow>(p, p))
                .GroupBy(
                    k => k.p2[elementHostCellName].ToString()
                    , k => k.p1
                )
                .OrderBy(o => o.Key);

            var cnt = 1;
            // Uses the DataTable picker, which walks the host groups in the same order as the loop
            // below.
            Definition prop = FindHostElementsParameters(dt);
            if (prop == null)
            {
                return;
            }

            var countCreated = 0;

            var assemblyWithName = new Dictionary<AssemblyInstance, string>();
            var transNewAssembly = new Transaction(_commandData.Application.ActiveUIDocument.Document);
            transNewAssembly.SetName("Create Assembly Instance");
            var failOpt = transNewAssembly.GetFailureHandlingOptions();
            failOpt.SetFailuresPreprocessor(new NewAssemblyCreatedMessageSwallower());
            failOpt.SetClearAfterRollback(true);
            transNewAssembly.SetFailureHandlingOptions(failOpt);
            transNewAssembly.Start();
            foreach (var treeElement in treeElements)
            {
                ElementId el = null;
                var elementsForAssembly = new List<ElementId>();

                //GROUP HOST ELEMENT NAME 
                int tryCatchRes;
                bool success = Int32.TryParse(treeElement.Key, out tryCatchRes);

                string val = "";
                if (success)
                {
                    var selectedElementId = new ElementId(tryCatchRes);
                    Element currentElement = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document,
                                                                     selectedElementId);
                    
                    if (prop != null && currentElement != null && currentElement.get_Parameter(prop) != null)
                    {
                        Parameter param = currentElement.get_Parameter(prop);
                        
                        switch (param.StorageType)
                        {
                            case StorageType.Integer:
                                if (param.Definition.ParameterType ==
                                    ParameterType.YesNo)
                                {
                                    val = param.AsInteger() > 0 ? "true" : "false";
                                    break;
                                }
                                val = param.AsInteger().ToString();
                                break;
                            case StorageType.Double:
                                double valRouned = MyUnit.CovertFromApiWithRounding(param);
                                val = valRouned.ToString();
                                break;
                            case StorageType.String:
                                val = param.AsString();
                                break;
                            case StorageType.ElementId:
                                ElementId elemId = param.AsElementId();
                                if (elemId != null &&
                                    elemId.IntegerValue >= 0)
                                {
                                    Element elem = ElementInfoCS.GetElement(
                                        _commandData.Application.ActiveUIDocument.Document,
                                        elemId);
                                    val = elem.Name;
                                }
                                else
                                {
                                    val = "";
                                }
                                break;
                        }
                    }
                    
                    if (currentElement != null && currentElement.Category != null)
                    {
                        el = currentElement.Category.Id;
                    }

                    if (selectedElementId != null &&
                        selectedElementId.IntegerValue != -1)
                    {
                        elementsForAssembly.Add(selectedElementId);
                    }

                }
                //GROUP CHILD ELEMENTS 
                foreach (var row in treeElement)
                {
                    int elementID = -1;
                    try
                    {
                        // The cast only succeeds when the cell holds a boxed Int32. DBNull, a long
                        // or a string makes it throw, and only that row is skipped.
                        elementID = (Int32)row["Id"];
                    }
                    catch
                    {
                        continue;
                    }
                        var selectedElementId = new ElementId(elementID);
                    if (selectedElementId != null && selectedElementId.IntegerValue != -1)
                    {
                        elementsForAssembly.Add(selectedElementId);
                    }
                }
                if (assemblyCreationController.CreateAssembly(
                        elementsForAssembly
                        , el
                        , _commandData.Application.ActiveUIDocument.Document
                        , val
                        , ref cnt
                        , ref assemblyWithName))
                {
                    countCreated++;
                }

            }

                
            transNewAssembly.Commit();

            transNewAssembly.Start();
            var res = 1;
            var typeCount = new FilteredElementCollector(_commandData.Application.ActiveUIDocument.Document).OfClass(typeof(ElementType)).GetElementCount() + 1;
            foreach (var keyValuePair in assemblyWithName)
            {
                String name = keyValuePair.Value;
                int count = 1;
                if (res > 1)
                {
                    count = res;
                }
                while (true)
                {
                    try
                    {
                        // Unlike the list version, the name is assigned only when
                        // IsAssemblyTypeNameStartingWithString returns false for the current type
                        // name and the candidate; when it returns true, the current name is kept
                        // and the loop ends.
                        if (!AssemblyCreationController.IsAssemblyTypeNameStartingWithString(keyValuePair.Key.AssemblyTypeName, name))
                            keyValuePair.Key.AssemblyTypeName = name;
                    }
                    catch (Exception er)
                    {
                        DebugUtilities.WriteLine(er);
                        if (count > typeCount)
                            break;
                        name = keyValuePair.Value + count.ToString();
                        count++;
                        continue;
                    }
                    break;
                }
            }
            transNewAssembly.Commit();
            if (countCreated != 0)
            {
                MessageBox.Show(countCreated.ToString() + " assembly(-s) created.", "Message", MessageBoxButtons.OK,
                                MessageBoxIcon.Information);
            }
        }
        /// <summary>
        ///     Находит любой элемент в первом многоуровневом  родительском дереве
        ///     и выводит список его параметров.
        /// </summary>
        /// <param name="dt">дерево элементов</param>
        /// <returns>Выбранный пользователем параметр любого из элементов первого дерева</returns> 
        private Definition FindHostElementsParameters(DataTable dt)
        {
                // Groups are built exactly as in the caller, so the hosts are offered in the same
                // string order.
                var treeElements = dt.AsEnumerable()
                .Select(p => new LetterJoin<DataRow, DataRow>(p, p))
                .GroupBy(
                    k => k.p2[elementHostCellName].ToString()
                    , k => k.p1
                )
                .OrderBy(o => o.Key);
            // Walks the groups until one yields a definition; groups whose key is not numeric are
            // passed over.
            foreach (var treeElement in treeElements)
            {
                int tryCatchRes;
                bool success = Int32.TryParse(treeElement.Key, out tryCatchRes);
                if (success)
                {
                    var selectedElementId = new ElementId(tryCatchRes);
                    Element currentElement = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document,
                                                                     selectedElementId);

                    List<string> FirstElementParameters = new List<string>();
                    foreach (Parameter currParameter in currentElement.Parameters)
                    {
                        if (currParameter != null && currParameter.Definition != null)
                        {
                            FirstElementParameters.Add(currParameter.Definition.Name);
                        }
                    }
                    FirstElementParameters.Sort();
                    var selectElementNameFrom = new SelectParameterListForm2(FirstElementParameters,
                        "Select " + currentElement.Category.Name + " Parameter");
                    // If the dialog is cancelled or no parameter matches, the loop goes on to the
                    // next numeric host and shows the dialog again, so null comes back only after
                    // every group has been passed.
                    if (selectElementNameFrom.ShowDialog() == DialogResult.OK && selectElementNameFrom.SelectedId >= 0)
                    {
                        string selectedElementParameter = "";
                        try
                        {
                            selectedElementParameter = FirstElementParameters[selectElementNameFrom.SelectedId];
                        }
                        catch (Exception er)
                        {
                            DebugUtilities.WriteLine(er);
                        }

                        foreach (Parameter currParameter in currentElement.Parameters)
                        {
                            if (currParameter != null && currParameter.Definition != null &&
                                currParameter.Definition.Name == selectedElementParameter)
                            {
                                return currParameter.Definition;
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// A row passes only when it matches both RowFilter and RowFilterGrid. A grid not bound to
        /// a DataTable, or any exception, counts as a failed match.
        /// </summary>
        internal bool CheckRowFilter(DataRow row)
        {
            try
            {
                var dt = dataGridView.DataSource as DataTable;
                if (dt == null)
                {
                    return false;
                }

                bool result = CheckRowFilter(RowFilter, dt, row);
                if (!result)
                {
                    return false;
                }

                result = CheckRowFilter(RowFilterGrid, dt, row);
                if (!result)
                {
                    return false;
                }

                return true;
            }
            catch (Exception er)
            {
                DebugUtilities.WriteLine(" CheckRowFilter(DataRow row)  ", er);
            }
            return false;
        }

        /// <summary>
        /// Every pair must name an existing column and equal the cell's ToString text exactly, case
        /// included, so {Level, "L1"} passes a row holding "L1" and fails one holding "l1". A null
        /// or empty list passes every row, and a DBNull cell matches only an empty value.
        /// </summary>
        private bool CheckRowFilter(List<KeyValue> list, DataTable dt, DataRow row)
        {
            try
            {
                if (list != null)
                {
                    foreach (KeyValue kv in list)
                    {
                        if (!dt.Columns.Contains(kv.Key))
                        {
                            return false;
                        }
                        if (row[kv.Key].ToString() != kv.Value)
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
            catch (Exception er)
            {
                DebugUtilities.WriteLine(" aaaa  ", er);
            }
            return false;
        }

        /// <summary>
        /// Always cancelled, so the user can never delete rows from the grid.
        /// </summary>
        private void dataGridView_UserDeletingRow(object sender, DataGridViewRowCancelEventArgs e)
        {
            e.Cancel = true;
        }
        /// <summary>
        ///     select 1st cell of datagrid
        /// </summary>
        public void SelectFirstCellOfGrid()
        {
            // Clears any earlier selection first so that only the top-left cell is selected. An
            // empty grid is left alone, and any exception is ignored.
            try
            {
                if (dataGridView != null && dataGridView.Rows != null && dataGridView.Rows.Count > 0)
                {
                    dataGridView.ClearSelection();
                    dataGridView.Rows[0].Cells[0].Selected = true;
                }
            }
            catch
            {

            }
        }
        public DataGridView GetDataGridView()
        {
            return dataGridView;
        }

        /// <summary>
        /// First half of a pair with IfColumnSortedAfterChange. When the view's sort is cleared
        /// here, its old text comes back through sort; in every other case, including no selected
        /// cell, sort stays "" and the after-call does nothing.
        /// </summary>
        public static void IfColumnSortedBeforeChange(DataGridView dataGridView, out string sort,
                                                      out List<Tuple<DataRow, string>> selectedPrior)
        {
            sort = "";
            selectedPrior = new List<Tuple<DataRow, string>>();
            try
            {
                // Acts only when the grid is sorted on the column of the first selected cell.
                // Every stored entry records that first cell's column, so after restoring, each
                // row gets one cell selected in that column even if other columns were selected
                // too.
                if (dataGridView.SortedColumn != null
                    && dataGridView.SortedColumn.Name ==
                    dataGridView.SelectedCells[0].OwningColumn.Name)
                {
                    // cloin is user-sorted manually, it would be troublesome after .DefaultViews.Sort change
                    foreach (DataGridViewCell dg in dataGridView.SelectedCells)
                    {
                        //store selected nodes
                        selectedPrior.Add(new Tuple<DataRow, string>(
                                              ((DataRowView)dg.OwningRow.DataBoundItem).Row,
                                              dataGridView.SelectedCells[0].OwningColumn.Name));
                    }

                    // The grid must be bound to a DataTable. Otherwise the cast yields null, the
                    // exception is swallowed, and sort stays empty.
                    sort = (dataGridView.DataSource as DataTable).DefaultView.Sort;
                    (dataGridView.DataSource as DataTable).DefaultView.Sort = "";
                    dataGridView.Refresh();
                    dataGridView.ClearSelection();
                    // Rows are matched by DataRow reference rather than position, because clearing
                    // the sort reorders the grid rows.
                    foreach (DataGridViewRow r in dataGridView.Rows)
                    {
                        //restore selected nodes
                        Tuple<DataRow, string> t = selectedPrior.Find(p => p.Item1 == ((DataRowView)r.DataBoundItem).Row);
                        if (t != null)
                        {
                            r.Cells[t.Item2].Selected = true;
                        }
                    }
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Does nothing for an empty sort. Otherwise it puts the saved sort back, refreshes, and
        /// reselects the stored rows by DataRow reference, in the column recorded for each.
        /// </summary>
        public static void IfColumnSortedAfterChange(DataGridView dataGridView, string sort, List<Tuple<DataRow, string>> selectedPrior)
        {
            try
            {
                if (sort != "")
                {
                    (dataGridView.DataSource as DataTable).DefaultView.Sort = sort;
                    // AcceptChanges commits pending edits, leaving every row Unchanged, so change
                    // tracking starts again from this point; a failure here is ignored and the
                    // reselection still runs.
                    try
                    {
                        (dataGridView.DataSource as DataTable).DefaultView.Table.AcceptChanges();
                    }
                    catch
                    {

                    }

                    dataGridView.Refresh();
                    dataGridView.ClearSelection();
                    foreach (DataGridViewRow r in dataGridView.Rows)
                    {
                        //restore selected nodes
                        Tuple<DataRow, string> t = selectedPrior.Find(p => p.Item1 == ((DataRowView)r.DataBoundItem).Row);
                        if (t != null)
                        {
                            r.Cells[t.Item2].Selected = true;
                        }
                    }
                }
            }
            catch
            {

            }
        }

        private CheckBox _checkBoxInverseTreeDependence;
        /// <summary>
        /// Lets callers read or replace the checkbox that the session helpers read; assigning one
        /// here does not attach the CheckedChanged handler.
        /// </summary>
        public CheckBox CheckBoxInverseTreeDependence
        {
            get
            {
                return _checkBoxInverseTreeDependence;
            }
            set
            {
                _checkBoxInverseTreeDependence = value;

            }
        }

        /// <summary>
        /// Static, so the stored choices are shared by every instance for the life of the
        /// AppDomain; the dictionary is created on first access and keyed by component name.
        /// </summary>
        private static Dictionary<String, Boolean> _selectedClashDepenedence = null;
        public static Dictionary<String, Boolean> SelectedClashDepenedence
        {
            get
            {
                if (_selectedClashDepenedence == null)
                {
                    _selectedClashDepenedence = new Dictionary<string, bool>();
                }
                return _selectedClashDepenedence;
            }
        }

        /// <summary>
        /// Returns the stored choice for the current component name, or true when nothing is stored
        /// yet or the lookup throws.
        /// </summary>
        public bool GetClashDepenedenceSessionValue()
        {
            try
            {
                string name = ConfigAppDomain.GetComponentName();
                if (SelectedClashDepenedence.ContainsKey(name))
                {
                    return SelectedClashDepenedence[name];
                }
            }
            catch
            {
            }
            return true;
        }

        /// <summary>
        /// Stores the checkbox state under the current component name, overwriting any earlier
        /// value. If the checkbox does not exist yet, the exception is swallowed and nothing is
        /// stored.
        /// </summary>
        public void SetClashDepenedenceSessionValue()
        {

            try
            {
                string name = ConfigAppDomain.GetComponentName();
                if (SelectedClashDepenedence.ContainsKey(name))
                {
                    SelectedClashDepenedence[name] = _checkBoxInverseTreeDependence.Checked;
                }
                else
                {
                    SelectedClashDepenedence.Add(name, _checkBoxInverseTreeDependence.Checked);
                }
            }
            catch
            {
            }

        }

        /// <summary>
        /// Checked is set from the session value before the CheckedChanged handler is attached, so
        /// restoring the saved state does not trigger a tree rebuild.
        /// </summary>
        public void CreateSwitchForInterferenceCheckTreeManagement()
        {
            try
            {
                _checkBoxInverseTreeDependence = new System.Windows.Forms.CheckBox();
                _checkBoxInverseTreeDependence.Name = "checkBoxInverseTreeDependence";
                _checkBoxInverseTreeDependence.Text = Localization.GetString("checkBoxClashDepenedence");
                _checkBoxInverseTreeDependence.Checked = GetClashDepenedenceSessionValue();

                _checkBoxInverseTreeDependence.AutoSize = true;
                _checkBoxInverseTreeDependence.CheckedChanged +=
                    new System.EventHandler(this.checkBoxInverseTreeDependence_CheckedChanged);

                tableLayoutPanelGrouping.AutoSize = true;
                tableLayoutPanelGrouping.Controls.Add(_checkBoxInverseTreeDependence);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Each change of the box rebuilds the tree with one of two builders chosen by the new
        /// state; a null checkbox does nothing.
        /// </summary>
        private void checkBoxInverseTreeDependence_CheckedChanged(object sender, EventArgs e)
        {
            if (_checkBoxInverseTreeDependence != null)
            {
                if (_checkBoxInverseTreeDependence.Checked)
                {
                    CreateTreeByDocumentCategoryClashElementElement();
                }
                else
                {
                    CreateTreeByDocumentCategoryElementDependence();
                }
            }
        }


    }
}
