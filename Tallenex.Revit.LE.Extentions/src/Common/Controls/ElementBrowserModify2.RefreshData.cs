/*
 * Keeps a list of element wrappers (_allElements), the chosen parameter names and their saved
 * list, and the bidBrowser grid in step with one another. InitTypes fills these fields, collecting
 * elements itself when none are passed, then builds the DataTable, binds it to the grid and
 * creates the element manager _bem once. RefreshDataLIGHT refills columns of the existing table,
 * while RefreshDataHEAVY reloads everything through RefreshAllData. Both copy the sort, row
 * filters and shown rows before the rebuild, put them back afterwards and then raise
 * AfterSelectParameters. StoreFormState and RestoreFormState hold the same snapshot in _formState,
 * and the remaining methods read elements or add and remove rows of the bound table in place.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Gui.Forms;
using Tallenex.Mui;
using Tallenex.Products;
using Tallenex.Revit.LE.Extentions.Common.Serializations;
using Tallenex.Revit.LE.Extentions.Forms;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.MELVOTOR.Revit.UnitUtilities;


namespace Tallenex.Revit.LE.Extentions.Common.Controls
{
    public partial class ElementBrowserModify2 : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Scans _allElements and returns a new list of the elements whose category id equals
        /// catId, skipping null wrappers, null elements and elements without a category; the list
        /// is empty when nothing matches.
        /// </summary>
        public List<Element> GetAllElementsAsElementsForCategory(int catId)
        {
            var ret = new List<Element>();
            foreach (ElementInfoCS elementInfo in _allElements)
            {
                if (elementInfo != null && elementInfo.Element != null && elementInfo.Element.Category != null && elementInfo.Element.Category.Id.IntegerValue == catId)
                {
                    ret.Add(elementInfo.Element);
                }
            }
            return ret;
        }

        /// <summary>
        /// Filters the result of GetSelectedElements by category id; each entry is dereferenced
        /// directly, so that list is expected to hold no null elements.
        /// </summary>
        public List<Element> GetSelectedElementsCategory(int catId)
        {
            var selList = GetSelectedElements();
            var ret = new List<Element>();
            foreach (Element element in selList)
            {
                if (element.Category != null && element.Category.Id.IntegerValue == catId)
                {
                    ret.Add(element);
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns every non-null element of _allElements in list order, as a new list that the
        /// caller may change freely.
        /// </summary>
        public List<Element> GetAllElementsAsElements()
        {
            var ret = new List<Element>();
            foreach (ElementInfoCS elementInfo in _allElements)
            {
                if (elementInfo != null && elementInfo.Element != null)
                {
                    ret.Add(elementInfo.Element);
                }
            }
            return ret;
        }




        /// <summary>
        /// Adds the name only when selectedParameters exists, does not already hold it, and
        /// allParameters has an entry whose Name matches; otherwise nothing changes.
        /// </summary>
        public void AddToSelectedParameters(string parameterName)
        {
            if (selectedParameters != null && !selectedParameters.Any(a => a == parameterName))
            {
                // FirstOrDefault on the dictionary yields a KeyValuePair, and when no entry
                // matches it is the default pair whose Value is null, which the next check tests.
                var param = allParameters.FirstOrDefault(p => p.Value.Name == parameterName);

                if (param.Value != null)
                {
                    // The name goes into selectedParameters before the saved list is loaded; when
                    // LoadSelectedParameters returns null the name stays there but is neither
                    // saved nor tracked.
                    selectedParameters.Add(parameterName);
                    List<ParameterInfo> FirstTimeList = LoadSelectedParameters();
                    if (FirstTimeList != null)
                    {
                        FirstTimeList.Add(param.Value);
                        this.SaveSelectedParameters(FirstTimeList);

                        if (_addedSelectedParametersByCommans == null)
                        {
                            _addedSelectedParametersByCommans = new List<string>();
                        }
                        // Names added here are recorded once each so that ButtonCancelClicked can
                        // take them out of both lists again.
                        if (!_addedSelectedParametersByCommans.Any(a => a == parameterName))
                        {
                            _addedSelectedParametersByCommans.Add(parameterName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This method light can only add an parameter existing in allParameters and in ElementInfoCS
        /// </summary>
        public void RefreshDataLIGHT(string parameterName, List<string> parameterNames = null, bool regenerate = true, bool resetFilter = true)
        {
            // Any failure in this block skips the remaining steps silently, but the event and the
            // grid refresh at the end still run.
            try
            {
                // Regenerata the document.
                if (regenerate)
                {
                    // Regenerating first lets the values read into the refilled columns reflect
                    // pending changes in the active document.
                    DocumentManager.RegenerateDocument(commandData.Application.ActiveUIDocument.Document);
                }

                // Save the grid view state and data.
                var state = new DataGridViewState(bidBrowser.dataGridView);
                // dta is passed by ref, so RefillColumn can hand back a different table; that
                // reference is what Init receives below.
                var dta = bidBrowser._dataTable;

                // parameterName is used only when the list is null or empty; with a non-empty list
                // it is ignored and each listed name is refilled instead.
                if (parameterNames == null || (parameterNames != null && parameterNames.Count == 0))
                {
                    ElementsToDataTable.RefillColumn(ref dta, parameterName); 
                }
                else
                {
                    // Add each parameter asked in the list.
                    foreach (var pn in parameterNames)
                    {
                        // Each name has its own try, so one failing column is logged and the rest
                        // are still refilled, whereas a failure in the single-name path above
                        // aborts the whole refresh.
                        try
                        {
                            ElementsToDataTable.RefillColumn(ref dta, pn); 
                        }
                        catch (Exception e)
                        {
                            DebugUtilities.WriteLine("DataTable refil from list of parameter names", e);
                        }
                    }
                }

                // With resetFilter false the grid is not re-initialised; only the saved view state
                // below is reapplied.
                if (resetFilter)
                {
                    // Redefine the filters and settings.
                    var rowFilter = new List<KeyValue>();
                    // Copies of the sort and filter lists are taken before Init and written back
                    // after it, so the user's settings survive the rebinding.
                    if (this.bidBrowser.RowFilter != null) rowFilter.AddRange(this.bidBrowser.RowFilter);

                    var sort = new List<string>();
                    if (this.bidBrowser.Sort != null) sort.AddRange(this.bidBrowser.Sort);

                    var rowFilterGrid = new List<KeyValue>();
                    if (this.bidBrowser.RowFilterGrid != null) rowFilterGrid.AddRange(this.bidBrowser.RowFilterGrid);

                    // Keep the currently shown rows in order to regenerate the grid view select rows.
                    var selectedElementsFromCurrentGridView = GetCurrentGridViewRows();

                    this.bidBrowser.Init(this.commandData, dta, this.selectedParameters, this.controler, _allElements, _allDocuments);
                    this.bidBrowser.RowCountChanged += SetRowsCountCallBack;
                    this.bidBrowser.AfterConfigure += this.bidBrowser.FillMoreElementInfoIfNeeded;

                    // The element manager is built once and then reused by later refreshes.
                    if (_bem == null)
                    {
                        _bem = new BidBrowserElementManagerModify2(this.bidBrowser, "AGAElementHid", this.commandData, this.pnDynamicSection);
                        _bem.GenerateElementSelectionFunction();
                    }

                    // Keeps only rows whose hidden element column holds one of the elements shown
                    // before the refresh; with an empty or null set no row filter is applied.
                    if (selectedElementsFromCurrentGridView != null && selectedElementsFromCurrentGridView.Count > 0)
                        bidBrowser.FilterRows<object>((row, tag) => selectedElementsFromCurrentGridView.Contains((ElementInfoCS)row[GlobalConstantsBid.BidBrowserField_AGAElementHid]));

                    // Reports the new row count through the same callback the grid uses for count
                    // changes.
                    SetRowsCountCallBack(bidBrowser.dataGridView.Rows.Count, null);

                    this.bidBrowser.Sort = sort;
                    this.bidBrowser.RowFilter = rowFilter;
                    this.bidBrowser.RowFilterGrid = rowFilterGrid;

                    // Actualize the new grid view.
                    this.bidBrowser.CollectUiData();
                    this.bidBrowser.SetUiData();
                }

                // Restore the state and selection of the grid.
                try
                {
                    // _deleteCompleted is false only while the saved selection and scroll state
                    // are reapplied, after which the column handler is invoked directly with null
                    // sender and arguments.
                    this._bem._deleteCompleted = false;
                    state.RestoreState(this.bidBrowser.dataGridView);
                    this._bem._deleteCompleted = true;
                    this._bem._bidBrowser_AfterSelectColumns(null, null);
                }
                catch
                {
                }
            }
            catch
            {
            }

            // This block is outside the main try, so AfterSelectParameters still runs when the refresh itself fails.
            try
            {
                if (AfterSelectParameters != null)
                {
                    AfterSelectParameters(null, null);
                }
            }
            catch
            {
            }

            // Runs even after a failed refresh, so the grid is always redrawn.
            bidBrowser.dataGridView.Refresh();
        }

        /// <summary>
        /// Full reload: RefreshAllData rebuilds the data, then the earlier rows, sort and filters
        /// are reapplied under a progress window.
        /// </summary>
        public void RefreshDataHEAVY(bool newElementsCreated = false, bool refreshElementInfo = false)
        {
            Progress.Show(Localization.GetString("globalCaptionProceedingData"), true);

            try
            {
                // Save the grid view state and data.
                var selectedElementsFromCurrentGridView = GetCurrentGridViewRows();

                var state = new DataGridViewState(bidBrowser.dataGridView);

                // Redefine the filters and settings.
                var rowFilter = new List<KeyValue>();
                if (bidBrowser.RowFilter != null) rowFilter.AddRange(this.bidBrowser.RowFilter);

                var sort = new List<string>();
                if (this.bidBrowser.Sort != null) sort.AddRange(this.bidBrowser.Sort);

                var rowFilterGrid = new List<KeyValue>();
                if (this.bidBrowser.RowFilterGrid != null) rowFilterGrid.AddRange(this.bidBrowser.RowFilterGrid);

                // If the filtered table is empty, the data is refreshed once more without the row selection.
                bool refreshDataEmptyTable = false;

                // Runs at most twice. If the first pass, filtered to the earlier rows, leaves the
                // grid empty, the set is cleared and a second pass reloads without that filter;
                // the second pass always ends the loop. Example: three shown elements that were
                // all deleted give zero rows, so the second pass shows every row.
                while (true)
                {
                    RefreshAllData(refreshElementInfo);

                    // When new elements were created the earlier-row filter is skipped, so the new
                    // elements are not hidden.
                    if (newElementsCreated == false && selectedElementsFromCurrentGridView != null && selectedElementsFromCurrentGridView.Count > 0)
                        bidBrowser.FilterRows<object>((row, tag) => selectedElementsFromCurrentGridView.Contains((ElementInfoCS)row[GlobalConstantsBid.BidBrowserField_AGAElementHid]));

                    if (refreshDataEmptyTable || bidBrowser.dataGridView.RowCount != 0)
                        break;
                    refreshDataEmptyTable = true;
                    selectedElementsFromCurrentGridView.Clear();
                }

                // The count is reported after the loop, so it reflects whichever pass ended it.
                SetRowsCountCallBack(bidBrowser.dataGridView.Rows.Count, null);

                this.bidBrowser.Sort = sort;
                this.bidBrowser.RowFilter = rowFilter;
                this.bidBrowser.RowFilterGrid = rowFilterGrid;

                // Actualize the new grid view.
                this.bidBrowser.CollectUiData();
                this.bidBrowser.SetUiData();

                // Restore the state and selection of the grid.
                try
                {
                    // Same restore sequence as in RefreshDataLIGHT, with _deleteCompleted false
                    // only while the view state is reapplied.
                    this._bem._deleteCompleted = false;
                    state.RestoreState(this.bidBrowser.dataGridView);
                    this._bem._deleteCompleted = true;
                    this._bem._bidBrowser_AfterSelectColumns(null, null);
                }
                catch { }

                bidBrowser.dataGridView.Refresh();
            }
            catch
            {
            }

            // Outside the main try, so listeners hear about the refresh even when it failed.
            try
            {
                if (AfterSelectParameters != null)
                {
                    AfterSelectParameters(null, null);
                }
            }
            catch
            {
            }

            // Hiding only when shown also covers the case where the progress window was already
            // closed during the reload.
            if (Progress.IsShown) Progress.Hide();
        }

        /// <summary>
        /// Replaces any earlier snapshot with a new Modify2State holding the shown rows, grid view
        /// state and copies of the sort and both filter lists, the same items the refresh methods
        /// keep.
        /// </summary>
        public void StoreFormState()
        {
            _formState = new Modify2State();
            HashSet<ElementInfoCS> sgrdwr = GetCurrentGridViewRows();
            DataGridViewState sdgstate = new DataGridViewState(bidBrowser.dataGridView);
            List<KeyValue> srowFilter = new List<KeyValue>();
            if (this.bidBrowser.RowFilter != null) srowFilter.AddRange(this.bidBrowser.RowFilter);
            List<string> ssort = new List<string>();
            if (this.bidBrowser.Sort != null) ssort.AddRange(this.bidBrowser.Sort);
            List<KeyValue> ssowFilterGrid = new List<KeyValue>();
            if (this.bidBrowser.RowFilterGrid != null) ssowFilterGrid.AddRange(this.bidBrowser.RowFilterGrid);

            _formState.dgState = sdgstate;
            _formState.RowFilter = srowFilter;
            _formState.RowFilterGrid = ssowFilterGrid;
            _formState.selectedElementsFromCurrentGridView = sgrdwr;
            _formState.Sort = ssort;
        }

        /// <summary>
        /// Reapplies the snapshot without reloading data; it needs StoreFormState to have run,
        /// otherwise _formState is null and the exception is swallowed with nothing restored.
        /// </summary>
        public void RestoreFormState()
        {
            try
            {
                // Restore the state and selection of the grid.
                if (_formState.selectedElementsFromCurrentGridView != null && _formState.selectedElementsFromCurrentGridView.Count > 0)
                    bidBrowser.FilterRows<object>((row, tag) => _formState.selectedElementsFromCurrentGridView.Contains((ElementInfoCS)row[GlobalConstantsBid.BidBrowserField_AGAElementHid]));

                SetRowsCountCallBack(bidBrowser.dataGridView.Rows.Count, null);

                // The stored lists themselves are assigned, not copies, so one snapshot restored
                // twice hands the grid the same list objects.
                this.bidBrowser.Sort = _formState.Sort;
                this.bidBrowser.RowFilter = _formState.RowFilter;
                this.bidBrowser.RowFilterGrid = _formState.RowFilterGrid;

                // Actualize the new grid view.
                this.bidBrowser.CollectUiData();
                this.bidBrowser.SetUiData();
                // The grid view state is applied last, after SetUiData has rebuilt the view it
                // refers to.
                _formState.dgState.RestoreState(bidBrowser.dataGridView);

                bidBrowser.dataGridView.Refresh();
            }
            catch { }
        }

        /// <summary>
        /// The Category of each wrapper is a string here; Distinct keeps each name once in order of
        /// first appearance. On an exception the names gathered so far are returned and the error
        /// is logged.
        /// </summary>
        public List<string> GetAllElementsCategoriesNames()
        {
            List<string> ret = new List<string>();
            try
            {
                foreach (string s in
                    this._allElements.Select(a => a.Category).Distinct())
                {
                    ret.Add(s);
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetSelectedCategoriesNames()  ", ex);
            }
            return ret;
        }

        /// <summary>
        /// Returns the field itself, so a caller changing the list changes _selectedCategories as
        /// well.
        /// </summary>
        public List<Category> GetSelectedCategories()
        {
            return _selectedCategories;
        }

        /// <summary>
        /// Only the reference is replaced; the grid shows the new elements after one of the refresh
        /// methods runs.
        /// </summary>
        public void SetAllElememts(List<ElementInfoCS> newWallElements)
        {
            _allElements = newWallElements;            
        }


        /// <summary>
        /// Undoes the additions made by AddToSelectedParameters: each tracked name still selected
        /// and known in allParameters is removed from selectedParameters and from the saved list,
        /// which is then saved once.
        /// </summary>
        internal void ButtonCancelClicked()
        {
            if (_addedSelectedParametersByCommans != null && _addedSelectedParametersByCommans.Count > 0)
            {
                List<ParameterInfo> FirstTimeList = LoadSelectedParameters();
                foreach (string parameterName in _addedSelectedParametersByCommans)
                {
                    if (selectedParameters != null && selectedParameters.Any(a => a == parameterName))
                    {
                        var param = allParameters.FirstOrDefault(p => p.Value.Name == parameterName);

                        if (param.Value != null)
                        {
                            selectedParameters.Remove(parameterName);
                            if (FirstTimeList != null)
                            {
                                // The index of the first matching entry is found first and removed
                                // after the loop, because removing inside the foreach would
                                // invalidate the enumerator.
                                int i = -1;
                                bool inlist = false;
                                foreach (var p in FirstTimeList)
                                {
                                    i++;
                                    if (p.Name == parameterName)
                                    {
                                        inlist = true;
                                        break;
                                    }
                                }
                                if (inlist)
                                {
                                    FirstTimeList.RemoveAt(i);
                                }
                            }
                        }
                    }
                }
                this.SaveSelectedParameters(FirstTimeList);
            }
        }


        /// <summary>
        /// Returns each column that has at least one selected cell once, in the order the selected
        /// cells are enumerated; empty when no cell is selected.
        /// </summary>
        internal List<string> GetSelectedColumnsNames()
        {
            List<string> ret = new List<string>();

            foreach (System.Windows.Forms.DataGridViewColumn dgvCol in bidBrowser.dataGridView.SelectedCells.Cast<System.Windows.Forms.DataGridViewCell>().Select(a => a.OwningColumn).Distinct())
            {
                ret.Add(dgvCol.Name);
            }
            return ret;
        }


        /// <summary>
        /// Rebuilds _allElements from every open document for one category, then does a heavy
        /// refresh with newElementsCreated set, so no earlier-row filter hides the new list.
        /// </summary>
        public void RefreshData(Category category)
        {
            GetCurrentGridViewRows();

            // Clear acts on the list object, so a list handed in through InitTypes or
            // SetAllElememts is emptied and refilled as well.
            _allElements.Clear();
            foreach (var adocunment in _allDocuments)
            {
                var collector = new FilteredElementCollector(adocunment);
                foreach (Element c in collector.OfCategoryId(category.Id).WhereElementIsNotElementType())
                {
                    ElementInfoCS elementInfo = new ElementInfoCS(c, true);
                    // Elements from documents whose PathName differs from the active document are
                    // marked read-only, so only the active document's elements stay editable.
                    if (commandData.Application.ActiveUIDocument.Document.PathName != adocunment.PathName)
                    {
                        elementInfo.ReadOnly = true;
                    }
                    _allElements.Add(elementInfo);
                }
            }

            RefreshDataHEAVY(newElementsCreated:true);
        }

        /// <summary>
        /// Returns false when BuildTable yields no table, true once the grid and element manager
        /// are set up. When the passed list is empty, elements of the first category id are
        /// collected from all documents into that same list.
        /// </summary>
        internal bool InitTypes(ExternalCommandData commandData, List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<int> categoryIds)
        {
            _selectedCategories = new List<Category>();
            _allElements = elements;
            _allDocuments = allDocuments;
            this.commandData = commandData;

            selectedElements = new HashSet<ElementInfoCS>();
            allParameters = new Dictionary<string, ParameterInfo>();

            hiddenColumns = new HashSet<string>();

            // allParameters was just created empty, so commonParameters also starts empty and is
            // filled by BuildTable below.
            commonParameters = new Dictionary<string, ParameterInfo>(this.allParameters);

            groupingParameters = new Dictionary<string, ParameterInfo>();

            ElementsToDataTableSpecific ElementsToDataTableObj = new ElementsToDataTableSpecific(false);

            if (elements.Count == 0)
            {
                bidBrowser._controler = this.controler;
                if (Progress.IsShown)
                {
                    Progress.Hide();
                }
                string selectedParametersFilePreffixCategoryName = string.Empty;
                // Only the first id of categoryIds is used, cast to BuiltInCategory and looked up
                // in the active document's category settings.
                List<Category> allCategories = new List<Category>() { commandData.Application.ActiveUIDocument.Document.Settings.Categories[(BuiltInCategory)categoryIds.FirstOrDefault()] };
                var realCategories = allCategories;
                bool isMultipleCategories = true;
                if (isMultipleCategories)
                {
                    // With a single category its Name becomes the file name suffix and the only
                    // entry of _selectedCategories.
                    if (realCategories.Count == 1)
                    {
                        Category category = realCategories.First();
                        selectedParametersFilePreffixCategoryName = category.Name;
                        _selectedCategories.Add(category);
                    }
                    if (realCategories.Count > 0)
                    {
                        var controlerTypes = (this.controler as ElementInfoControlerModify2);

                        // With a category named Walls this gives selectedParametersFilePreffix +
                        // "Walls.xml", and the grouping file adds groupingFilePreffix in front of
                        // that name.
                        string selectedParametersFileName = selectedParametersFilePreffix + selectedParametersFilePreffixCategoryName + ".xml";
                        string groupingFileName = groupingFilePreffix + selectedParametersFilePreffix + selectedParametersFilePreffixCategoryName + ".xml";

                        // A controller of another type, or none, is replaced; an existing
                        // ElementInfoControlerModify2 is re-initialised with the new file names
                        // instead.
                        if (controlerTypes == null)
                        {
                            this.controler = new ElementInfoControlerModify2(groupingFileName, selectedParametersFileName, null);
                        }
                        else
                        {
                            controlerTypes.Init(groupingFileName, selectedParametersFileName);
                        }
                        bidBrowser._controler = this.controler;
                        // The selected groups decide which field groups InitalizeFieldsByGroups
                        // fills for each collected element.
                        ElementInfoCS.ElementFieldGroups selectedGroups = bidBrowser.GetSelectedGroups();

                        foreach (Category category in realCategories) 
                        {
                            foreach (Document doc in allDocuments)
                            {
                                var collector = new FilteredElementCollector(doc);
                                foreach (Element c in collector.OfCategoryId(category.Id).WhereElementIsNotElementType())
                                {
                                    ElementInfoCS elementInfo = new ElementInfoCS(c, false);
                                    elementInfo.InitalizeFieldsByGroups(c, allDocuments, false, selectedGroups);
                                    if (commandData.Application.ActiveUIDocument.Document.PathName != doc.PathName)
                                    {
                                        elementInfo.ReadOnly = true;
                                    }
                                    // elements is the same list object as _allElements, so adding
                                    // here fills both.
                                    elements.Add(elementInfo);
                                }
                            }
                        }

                        RefreshSelectedParameters(selectedParametersFileName);

                        // Every collected element starts out in selectedElements.
                        foreach (var ei in elements)
                        {
                            selectedElements.Add(ei);
                        }
                    }
                }
                else
                {
                    if (Progress.IsShown)
                        Progress.Hide();
                    return false;
                }

                // Shows the progress window again, since it was hidden at the start of this
                // branch.
                Progress.Show(false);
            }

            // The saved parameter list wins; when none exists, the default columns are built,
            // saved at once and used as the selection.
            this._selectedParametersInfoList = LoadSelectedParameters();
            if (this._selectedParametersInfoList != null)
            {
                this.selectedParameters = new List<string>(this._selectedParametersInfoList.Select(p => p.Name));
            }
            else
            {
                this._selectedParametersInfoList = DefaultColumnsInitialization(this._selectedParametersInfoList);
                this.SaveSelectedParameters(this._selectedParametersInfoList);
                this.selectedParameters = new List<string>(this._selectedParametersInfoList.Select(p => p.Name));
            }

            AddSpecialColumns();

            // With exactly one entry in CategoryNames its name is appended after a dash, giving "
            // - Walls"; with more, CategoryName is empty and multiple-category mode is set; with
            // none, both fields keep their earlier values.
            CategoryNames.Clear();
            for (int i = 0; i < elements.Count; i++)
            {
                CategoryNames.Add(elements[i].Category);
            }
            if (CategoryNames.Count == 1)
            {
                CategoryName = " - " + CategoryNames.ElementAt<string>(0);
                _isMultipleCategories = false;
            }
            else if (CategoryNames.Count > 1)
            {
                CategoryName = "";
                _isMultipleCategories = true;
            }

            HashSet<string> commonKeys = new HashSet<string>();
            // The localised Selected caption is seeded as a common key before BuildTable adds the
            // parameter keys.
            commonKeys.Add(Localization.GetString("globalCaptionSelected"));
            _dataTable = new DataTable();
            // The table starts with a GAPDISTANCE string column, and BuildTable returns the table
            // that is actually used, so the reference is reassigned.
            _dataTable.Columns.Add("GAPDISTANCE", typeof(string));

            _dataTable = ElementsToDataTableObj.BuildTable(elements, hiddenColumns, allParameters, commonParameters, allDocuments, _dataTable, commonKeys);
            if (_dataTable == null)
                return false;

            bidBrowser.Init(commandData, _dataTable, selectedParameters, this.controler, elements, allDocuments);

            bidBrowser.AfterConfigure += bidBrowser.FillMoreElementInfoIfNeeded;
            // As in the refreshes, the element manager is created only the first time.
            if (_bem == null)
            {
                _bem = new BidBrowserElementManagerModify2(bidBrowser, "AGAElementHid", commandData, pnDynamicSection);
                _bem.GenerateElementSelectionFunction();
            }
            
            return true;
        }

        /// <summary>
        /// Adds new rows to the dataGridView.DataSource.
        /// </summary>
        public void AddNewDataRowsToGrid(DataTable newDataTable)
        {
            // Copies each new row that passes the grid's current row filter into the bound table,
            // column by column by name. A column missing from the new row is skipped and keeps its
            // default value. If the grid is not bound to a DataTable nothing is added.
            try
            {
                DataTable dtGridViewContent = this.bidBrowser.dataGridView.DataSource as DataTable;
                if (dtGridViewContent != null && dtGridViewContent.Columns != null)
                {
                    foreach (var dr in newDataTable.Rows)
                    {
                        if (this.bidBrowser.CheckRowFilter((DataRow)dr))
                        {
                            var nr = dtGridViewContent.NewRow();
                            foreach (DataColumn dcol in dtGridViewContent.Columns)
                            {
                                try
                                {
                                    nr[dcol.ColumnName] = ((DataRow)dr)[dcol.ColumnName];
                                }
                                catch { }
                            }
                            dtGridViewContent.Rows.Add(nr);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" AddNewDataRowsToGrid(DataTable newDataTable)  ", ex);
            }
        }

        /// <summary>
        /// Finds the rows of the removed elements and deletes them from the dataGridView.DataSource.
        /// </summary>
        public void RemoveDataRowsFromGrid(HashSet<int> elementIdsForRemove)
        {
            // For each id, removes at most one row, the first whose hidden element has that Id.
            // Errors are logged, including the case where the grid is not bound to a DataTable.
            try
            {
                DataTable dtGridViewContent = this.bidBrowser.dataGridView.DataSource as DataTable;
                foreach (int eid in elementIdsForRemove)
                {
                    foreach (var dr in dtGridViewContent.Rows)
                    {
                        try
                        {
                            var ei = ((DataRow)dr)[GlobalConstantsBid.BidBrowserField_AGAElementHid] as ElementInfoCS;
                            if (ei != null && eid == ei.Id)
                            {
                                dtGridViewContent.Rows.Remove((DataRow)dr);
                                // Leaving the inner loop right after Remove is required, because
                                // continuing the foreach over a changed row collection would
                                // throw.
                                break;
                            }
                        }
                        catch (Exception ex)
                        {
                            DebugUtilities.WriteLine(" aaaa  ", ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }

    }
}
