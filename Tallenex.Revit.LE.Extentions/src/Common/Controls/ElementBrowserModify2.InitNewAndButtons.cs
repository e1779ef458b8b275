/*
 * Builds and refreshes the element browser grid. Each entry point turns a list of ElementInfoCS
 * into a DataTable through ElementsToDataTable.BuildTable and hands it to bidBrowser, along with
 * the selected parameter names and the controler. InitNew opens a category prompt
 * (InitFromEmptySelection) when it gets no elements, and InitData then builds the table;
 * InitCutOpening builds its own table with a fixed set of hidden columns. Fields such as
 * allParameters, commonParameters, hiddenColumns, _dataTable and selectedParameters are reset or
 * reassigned on these paths and then read by the button handlers, which reopen the category or
 * parameter choice and re-init bidBrowser. Copy must run before paste, since paste reads the cells
 * and minimum indexes that copy stores.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.BID.Controllers;
using Tallenex.Revit.LE.Extentions.BID;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers;
using Autodesk.Revit.UI;
using System.Linq;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify2;
using Tallenex.Revit.LE.Extentions.Common.Forms;
using Tallenex.Mui;

namespace Tallenex.Revit.LE.Extentions.Common.Controls
{
    public partial class ElementBrowserModify2 : UserControl
    {
        /// <summary>
        /// Resets the shared state for the cut-opening view and builds a fresh table from elements.
        /// It returns false when BuildTable yields null, leaving bidBrowser untouched, and true
        /// after bidBrowser.InitCutOpening. The caller's defaultVisibleParametersCutOpening list is
        /// extended in place, so passing the same list twice adds the selected names twice.
        /// </summary>
        public virtual bool InitCutOpening(ExternalCommandData commandData, List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, List<String> defaultVisibleParametersCutOpening)
        {
            this.commandData = commandData;
            _selectedCategories = new List<Category>();
            _allElements = elements;
            _allDocuments = allDocuments;
            this.selectedElements = selectedElements;
            allParameters = new Dictionary<string, ParameterInfo>();
            hiddenColumns = new HashSet<string>();
            // commonParameters starts as a copy of the allParameters dictionary created just
            // above, so both are empty until BuildTable fills them by ref.
            this.commonParameters = new Dictionary<string, ParameterInfo>(allParameters);
            groupingParameters = new Dictionary<string, ParameterInfo>();
            var elementsToArHelper = new ElementsToDataTable(false);
            this._selectedParametersInfoList = LoadSelectedParameters();
            // A saved selection keys each entry by its Guid when it has one and by its Name
            // otherwise, so shared parameters are matched by Guid.
            if (this._selectedParametersInfoList != null)
            {
                this.selectedParameters = new List<string>(this._selectedParametersInfoList.Select(x => x.Guid == null ? x.Name : x.Guid));
            }
            else
            {
                // With no saved selection, two built-in parameters given by fixed ids make up the
                // default columns. The list is saved straight away, so the next load takes the
                // branch above.
                this._selectedParametersInfoList = new List<ParameterInfo>();
                ParameterInfo parameterInfo = new ParameterInfo(LabelUtils.GetLabelFor((BuiltInParameter)(-1150431)), StorageType.String);
                parameterInfo.ParameterId = -1150431;
                ParameterInfo parameterInfo1 = new ParameterInfo(LabelUtils.GetLabelFor((BuiltInParameter)(-1150430)), StorageType.String);
                parameterInfo1.ParameterId = -1150430;
                this._selectedParametersInfoList.Add(parameterInfo);
                this._selectedParametersInfoList.Add(parameterInfo1);
                this.SaveSelectedParameters(this._selectedParametersInfoList);
                // The default entries are keyed by Name only, unlike the saved-list branch.
                this.selectedParameters = new List<string>(this._selectedParametersInfoList.Select(x => x.Name));
            }
            this.AddSpecialColumns();

            // CategoryNames is refilled from every element's Category, and its count then chooses
            // between single-category and multiple-category mode.
            CategoryNames.Clear();
            for (int i = 0; i < elements.Count; i++)
            {
                CategoryNames.Add(elements[i].Category);
            }

            // With one entry, the caption suffix becomes " - " plus that name. With an empty
            // elements list, neither CategoryName nor _isMultipleCategories is changed and both
            // keep their previous values.
            if (CategoryNames.Count == 1)
            {
                CategoryName = " - " + CategoryNames.ElementAt(0);
                _isMultipleCategories = false;
            }
            else if (CategoryNames.Count > 1)
            {
                CategoryName = "";
                _isMultipleCategories = true;
            }
            // These columns stay in the table but are listed in hiddenColumns, which BuildTable
            // receives below; hiddenColumns was recreated empty above, so these names are the
            // whole hidden set for this view.
            if (!hiddenColumns.Contains("AGAElementHid"))
                hiddenColumns.Add("AGAElementHid");
            if (!hiddenColumns.Contains("AGAElementHIDParameters"))
                hiddenColumns.Add("AGAElementHIDParameters");
            if (!hiddenColumns.Contains(GlobalConstantsBid.AGAElementHID_All_Parameters_ParameterName))
                hiddenColumns.Add(GlobalConstantsBid.AGAElementHID_All_Parameters_ParameterName);
            if (!hiddenColumns.Contains(bidBrowser.VIRTUAL_ROW))
                hiddenColumns.Add(bidBrowser.VIRTUAL_ROW);
            if (!hiddenColumns.Contains(GlobalConstantsBid.AGARowVisible_ParameterName))
                hiddenColumns.Add(GlobalConstantsBid.AGARowVisible_ParameterName);

            if (!hiddenColumns.Contains("globalCaptionOriginalShape"))
                hiddenColumns.Add("globalCaptionOriginalShape");
            if (!hiddenColumns.Contains("globalCaptionShapeLock"))
                hiddenColumns.Add("globalCaptionShapeLock");
            if (!hiddenColumns.Contains(bidBrowser.UNIQUEID))
                hiddenColumns.Add(bidBrowser.UNIQUEID);


            if (!hiddenColumns.Contains("COPseudoUID"))
                hiddenColumns.Add("COPseudoUID");

            if (!hiddenColumns.Contains("Selected"))
                hiddenColumns.Add("Selected");
            if (!hiddenColumns.Contains("PelreLiaElementPair"))
                hiddenColumns.Add("PelreLiaElementPair");
            if (!hiddenColumns.Contains("PelreLiaCutOut"))
                hiddenColumns.Add("PelreLiaCutOut");

            // The caller's visible list is extended before the table is built, so bidBrowser
            // receives the defaults plus the current selection.
            defaultVisibleParametersCutOpening.AddRange(selectedParameters);
            // _dataTable is rebuilt here from the passed elements before it is given to the grid.
            this._dataTable = elementsToArHelper.BuildTable(elements, this.hiddenColumns, ref this.allParameters, ref this.commonParameters, allDocuments, false, true, ref this.groupingParameters);

            // A null table stops initialization before bidBrowser ever receives it.
            if (this._dataTable == null)
            {
                return false;
            }

            // The active document from commandData is passed as the last argument, in addition to
            // the table and the visible names.
            this.bidBrowser.InitCutOpening(commandData, this._dataTable, defaultVisibleParametersCutOpening, this.controler,
                                           commandData.Application.ActiveUIDocument.Document);

            return true;
        }

        /// <summary>
        /// Rebuilds _dataTable from _allElements and _allDocuments, using the current hiddenColumns
        /// and parameter dictionaries, then re-inits bidBrowser with selectedParameters. Callers
        /// set those fields first: InitNew assigns _allElements, and GenericButton1_Click relies on
        /// InitFromEmptySelection having replaced it. It returns false on a null table and leaves
        /// bidBrowser as it was.
        /// </summary>
        protected bool InitData()
        {
            var elementsToArHelper = new ElementsToDataTable(false);
            _dataTable = elementsToArHelper.BuildTable(this._allElements, this.hiddenColumns,
                                                       ref this.allParameters, ref this.commonParameters, _allDocuments, false, true, ref groupingParameters);

            if (this._dataTable == null)
            {
                return false;
            }

            this.bidBrowser.Init(this.commandData, this._dataTable, this.selectedParameters, this.controler);
            return true;
        }

        /// <summary>
        /// Shows the category picker. On OK it resets _selectedCategories and the caller's elements
        /// list, records the chosen categories, switches the controler and the parameter file, then
        /// collects each category's elements into elements. It returns true on OK even when no
        /// category was picked, in which case elements is a new empty list. It returns false on
        /// cancel and leaves elements untouched.
        /// </summary>
        protected virtual bool InitFromEmptySelection(List<Document> allDocuments, ref List<ElementInfoCS> elements)
        {
            GC.Collect();

            // No id set is passed, and the current _selectedCategories is given as the
            // preselection.
            ModifyElementsCategories selectCategoryForm = new ModifyElementsCategories(this.commandData.Application.ActiveUIDocument.Document, (HashSet<int>)null, this._selectedCategories);
            selectCategoryForm.multiSelect = true;

            bool formOkResult = selectCategoryForm.PromptSelectCategoryWithCategoryGroupingTabs();
            if (formOkResult)
            {
                List<Category> cats = selectCategoryForm.selectedCategories;
                _selectedCategories = new List<Category>();
                elements = new List<ElementInfoCS>();
                if (cats != null && cats.Count > 0)
                {
                    // selectedCategories is keyed by category name. A duplicate name throws inside
                    // the inner try and is only logged, while _selectedCategories still receives
                    // that category.
                    this.selectedCategories.Clear();
                    foreach (var cat in cats)
                    {
                        try
                        {
                            _selectedCategories.Add(cat);
                            try
                            {
                                this.selectedCategories.Add(cat.Name, cat);
                            }
                            catch (Exception ex)
                            {
                                DebugUtilities.WriteLine(ex);
                            }
                        }
                        catch { }
                    }

                    // Picking only "Walls" gives fileName selectedParametersFilePreffix +
                    // "Walls.xml", and the grouping file is that name with groupingFilePreffix in
                    // front. Two or more categories share the "Default.xml" name instead.
                    if (_selectedCategories.Count == 1)
                    {
                        _isMultipleCategories = false;
                        string fileName = selectedParametersFilePreffix + _selectedCategories[0].Name + ".xml";
                        controler = new ElementInfoControlerModify2(groupingFilePreffix + fileName, fileName, null);
                        // The same controler instance is given to bidBrowser, so both refer to one
                        // set of grouping and parameter files.
                        this.bidBrowser._controler = controler;
                        this._specifiedParametersFileName = fileName;
                        this.RefreshSelectedParameters(fileName);
                        // SelectedCategoriesChanged is invoked without a null check, so it needs
                        // at least one handler attached; invoking a null delegate throws
                        // NullReferenceException.
                        SelectedCategoriesChanged.Invoke(_selectedCategories[0].Name, null);
                    }
                    else
                    {
                        _isMultipleCategories = true;
                        string fileName = selectedParametersFilePreffix + "Default.xml";
                        controler = new ElementInfoControlerModify2(groupingFilePreffix + fileName, fileName, null);
                        this.bidBrowser._controler = controler;
                        this._specifiedParametersFileName = fileName;
                        this.RefreshSelectedParameters(fileName);
                        SelectedCategoriesChanged.Invoke("", null);
                    }
                    // The group selection is read once, after the controler swap, and reused for
                    // every category. elements accumulates across categories through the ref
                    // parameter.
                    var tmp = this.bidBrowser.GetSelectedGroups();
                    foreach (var category in _selectedCategories)
                    {
                        DocumentManager.GetCategoryPartialElementInfoCS(allDocuments, category, ref elements, tmp);
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Resets the parameter dictionaries and the hidden columns, then prompts for categories
        /// when no elements were passed. A cancelled prompt returns false before _allElements is
        /// assigned. groupingParameters is not reset here, so InitData reuses whatever it already
        /// holds.
        /// </summary>
        public virtual bool InitNew(ExternalCommandData commandData, List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements)
        {
            this.commandData = commandData;
            this.selectedElements = selectedElements;
            this._allDocuments = allDocuments;
            _selectedCategories = new List<Category>();
            allParameters = new Dictionary<string, ParameterInfo>();
            hiddenColumns = new HashSet<string>();
            this.commonParameters = new Dictionary<string, ParameterInfo>(allParameters);

            if (elements.Count == 0)
            {
                if (!this.InitFromEmptySelection(allDocuments, ref elements))
                {
                    return false;
                }
            }

            _allElements = elements;
            return this.InitData();
        }

        /// <summary>
        /// For each row whose CategoryElement cell holds a Category, the row is selected exactly
        /// when a category with the same Name is in _selectedCategories. Matching is by name, not
        /// by reference. Rows whose cell holds anything else are left as they are.
        /// </summary>
        protected virtual void FormShowData_FormAfterShown(object sender, EventArgs e)
        {
            if (_selectedCategories != null && _selectedCategories.Count > 0)
            {
                FormShowData form = sender as FormShowData;

                if (form != null)
                {
                    foreach (DataGridViewRow row in form.dataGrid.Rows)
                    {
                        Category cell1Value = row.Cells["CategoryElement"].Value as Category;
                        if (cell1Value != null)
                        {
                            bool isSelected = false;
                            foreach (Category cat in _selectedCategories)
                            {
                                if (cat.Name == cell1Value.Name)
                                {
                                    isSelected = true;
                                    break;
                                }
                            }
                            if (isSelected)
                            {
                                row.Selected = true;
                            }
                            else
                            {
                                row.Selected = false;
                            }
                        }
                    }
                    // The width is set only when the sender is a FormShowData and at least one
                    // category is selected.
                    form.Width = 300;
                }
            }
        }

        /// <summary>
        /// Reapplies the row filter after bidBrowser reconfigures, keeping only rows whose
        /// AGAElementHid value is among the rows captured in bidBrowser_BeforeConfigure. Any
        /// exception from filtering is swallowed.
        /// </summary>
        protected virtual void bidBrowser_AfterConfigure(object sender, EventArgs e)
        {
            if (selectedElementsFromCurrentGridView != null && selectedElementsFromCurrentGridView.Count > 0)
            {
                try
                {
                    this.bidBrowser.FilterRows(delegate (object eElem)
                    {
                        if (selectedElementsFromCurrentGridView.Contains((ElementInfoCS)((DataRow)eElem)["AGAElementHid"]))
                        {
                            return true;
                        }
                        return false;
                    });
                }
                catch
                { }
            }
        }

        /// <summary>
        /// Captures the visible rows before bidBrowser reconfigures, so bidBrowser_AfterConfigure
        /// can restore the same subset afterward.
        /// </summary>
        private void bidBrowser_BeforeConfigure(object sender, EventArgs e)
        {
            selectedElementsFromCurrentGridView = this.GetCurrentGridViewRows();
        }

        /// <summary>
        /// Takes the first cell's row index as the reference and returns false at the first cell on
        /// another row. Cells on rows 3, 3, 3 give true; rows 3 then 4 give false at the second
        /// cell. An empty collection returns true.
        /// </summary>
        private bool IsSelectedCellsOnSameRow(DataGridViewSelectedCellCollection dataGridViewSelectedCellCollection)
        {
            int rowIndex = -1;
            foreach (DataGridViewCell cell in dataGridViewSelectedCellCollection)
            {
                if (rowIndex != -1)
                {
                    if (cell.RowIndex == rowIndex)
                    {
                        continue;
                    }
                    return false;
                }
                else
                {
                    rowIndex = cell.RowIndex;
                }
            }
            return true;

        }

        /// <summary>
        /// Pastes only when exactly one cell is selected as the anchor and a copy has been made.
        /// Each copied cell keeps its offset from the top-left of the copied block. For example,
        /// copied cells at row 2, col 1 and row 3, col 2 have minimums 2 and 1; with the anchor at
        /// row 5, col 4 they land at (5,4) and (6,5).
        /// </summary>
        private void miPaste_Click(object sender, EventArgs e)
        {
            if (this.bidBrowser.DataGridView.SelectedCells.Count == 1 && cells != null)
            {
                DataGridViewCell firstSelectedCell = this.bidBrowser.DataGridView.SelectedCells[0];

                // Paste clipboard results:
                foreach (DataGridViewCell resultCell in cells)
                {
                    int columnIndex = firstSelectedCell.ColumnIndex + resultCell.ColumnIndex - minColumnIndex ;
                    int rowIndex = firstSelectedCell.RowIndex + resultCell.RowIndex - minRowIndex;
                    // Targets outside the grid are skipped, as are read-only cells. Values are
                    // read from the stored cell objects now, so they reflect those cells' current
                    // values rather than their values at copy time.
                    if (columnIndex >= 0 && columnIndex < this.bidBrowser.DataGridView.ColumnCount && rowIndex < this.bidBrowser.DataGridView.RowCount && rowIndex >= 0)
                    {
                        DataGridViewCell pasteCell = this.bidBrowser.DataGridView.Rows[rowIndex].Cells[columnIndex];
                        if (!pasteCell.ReadOnly)
                        {
                            pasteCell.Value = resultCell.Value;
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Stores references to the selected cells and their smallest row and column indexes. With
        /// nothing selected, the list stays empty and paste does nothing.
        /// </summary>
        private void miCopy_Click(object sender, EventArgs e)
        {
            this.cells = new List<DataGridViewCell>();
            minRowIndex = int.MaxValue;
            minColumnIndex = int.MaxValue;
            foreach (DataGridViewCell rsCell in this.bidBrowser.DataGridView.SelectedCells)
            {
                if (rsCell.ColumnIndex < minColumnIndex)
                {
                    minColumnIndex = rsCell.ColumnIndex;
                }
                if (rsCell.RowIndex < minRowIndex)
                {
                    minRowIndex = rsCell.RowIndex;
                }
                this.cells.Add(rsCell);
            }
        }

        /// <summary>
        /// Prompts for categories again into _allElements and does nothing on cancel. If the host
        /// form is a modal MODIFY2_TEST, it selects those categories' elements in the Revit
        /// document, sets the RefreshData exit code and closes, leaving the reload to whoever
        /// opened the form. Otherwise it rebuilds in place and reinitializes the
        /// multi-configuration controller, and any failure there is swallowed.
        /// </summary>
        public virtual void GenericButton1_Click(object sender, EventArgs e)
        {
            if (InitFromEmptySelection(this._allDocuments, ref this._allElements))
            {
                MODIFY2_TEST modify2 = this.FindForm() as MODIFY2_TEST;

                if (modify2 != null && modify2.Modal)
                {
                    SelectionUtils.SelectElementsInDocument(commandData.Application.ActiveUIDocument, this._selectedCategories, true);
                    modify2.ExitCode = FormExitCodes.RefreshData;
                    modify2.Close();
                    return;
                }                
                this.InitData();
                try
                {
                if (this.FormMultiConfigurationController != null)
                {
                    // A class's this cannot be passed by ref, so a local copy is passed and any
                    // reassignment by InitController lands only in that local.
                    ElementBrowserModify2 elementBrowser = this;
                    FormMultiConfigurationController.InitController(ref elementBrowser, false);
                    if (FormMultiConfigurationController.SortFilterController != null)
                        FormMultiConfigurationController.CloseDataRefresh();
                }
                }
                catch
                {}
            }
        }

        /// <summary>
        /// Captures the visible rows before opening the parameter selector, so the filter can be
        /// restored after re-init. _selectedParametersInfoList is cleared first and stays null if
        /// the dialog is cancelled. Key presses in dgAvailable move the current cell using the
        /// Description column.
        /// </summary>
        public virtual void GenericButton_Click(object sender, EventArgs e)
        {
            _selectedParametersInfoList = null;
            HashSet<ElementInfoCS> selectedElementsFromCurrentGridView = this.GetCurrentGridViewRows();
            bool hasElements = false;
            if (this.bidBrowser.ElementsDictionary != null && this.bidBrowser.ElementsDictionary.Count > 0)
            {
                hasElements = true;
            }
            SelectElementsForm form = new SelectElementsForm(this.allParameters, this.commonParameters, this.LoadSelectedParameters());
            FormsUtilities keyPress = new FormsUtilities();
            keyPress.KeyFieldName = "Description";
            form.dgAvailable.KeyPress += keyPress.DataGridView_SetCurrentCell;
            form.ShowDialog();
            if (form.DialogResult == DialogResult.OK)
            {
                // The accepted selection is saved and then keyed by Name, even for entries that
                // have a Guid.
                this.SaveSelectedParameters(form.SelectedParameters);
                this._selectedParametersInfoList = form.SelectedParameters;
                this.selectedParameters = new List<string>(form.SelectedParameters.Select(x => x.Name));
                this.AddSpecialColumns();

                bool shouldRefresh = true;
                // When AfterSelectParameters is set, it handles the refresh and none of the local rebuilding runs.
                if (this.AfterSelectParameters == null)
                {
                    // With a tree controller and grouped elements, bidBrowser is re-inited and the
                    // filter is not reapplied. Otherwise it is re-inited, and the tree is rebuilt
                    // with node reselection when elements existed before the dialog.
                    if (this.bidBrowser.treeViewController != null && this.bidBrowser.ElementsDictionary != null &&
                        this.bidBrowser.ElementsDictionary.Count > 0)
                    {
                        this.bidBrowser.Init(commandData, this._dataTable, this.selectedParameters, this.controler);
                        shouldRefresh = false;
                    }
                    else
                    {
                        this.bidBrowser.Init(commandData, this._dataTable, this.selectedParameters, this.controler);
                        if (hasElements)
                        {
                            this.RegenerateTree(hasElements);
                        }
                    }
                    // Only rows whose AGAElementHid value was visible before the dialog remain.
                    if (shouldRefresh && selectedElementsFromCurrentGridView != null && selectedElementsFromCurrentGridView.Count > 0)
                    {
                        bidBrowser.FilterRows(delegate(object eElem)
                        {
                            if (selectedElementsFromCurrentGridView.Contains((ElementInfoCS)((DataRow)eElem)["AGAElementHid"]))
                            {
                                return true;
                            }
                            return false;
                        });
                    }

                }
                else
                {
                    this.AfterSelectParameters.Invoke(null, null);
                }
            }
        }
        /// <summary>
        /// Follows the same flow as GenericButton_Click, but without the key-press navigation hook
        /// on the available-parameters grid.
        /// </summary>
        protected virtual void GenericButtonReadElements_Clickxx(object sender, EventArgs e)
        {
            _selectedParametersInfoList = null;
            HashSet<ElementInfoCS> selectedElementsFromCurrentGridView = this.GetCurrentGridViewRows();
            bool hasElements = false;
            if (this.bidBrowser.ElementsDictionary != null && this.bidBrowser.ElementsDictionary.Count > 0)
            {
                hasElements = true;
            }
            SelectElementsForm form = new SelectElementsForm(this.allParameters, this.commonParameters, this.LoadSelectedParameters());
            form.ShowDialog();
            if (form.DialogResult == DialogResult.OK)
            {
                this.SaveSelectedParameters(form.SelectedParameters);
                this._selectedParametersInfoList = form.SelectedParameters;
                this.selectedParameters = new List<string>(form.SelectedParameters.Select(x => x.Name));
                this.AddSpecialColumns();

                bool shouldRefresh = true;
                if (this.AfterSelectParameters == null)
                {
                    if (this.bidBrowser.treeViewController != null &&
                        this.bidBrowser.ElementsDictionary != null && this.bidBrowser.ElementsDictionary.Count > 0)
                    {
                        this.bidBrowser.Init(commandData, this._dataTable, this.selectedParameters, this.controler);
                        shouldRefresh = false;
                    }
                    else
                    {
                        this.bidBrowser.Init(commandData, this._dataTable, this.selectedParameters, this.controler);
                        if (hasElements)
                        {
                            this.RegenerateTree(hasElements);
                        }
                    }

                    if (shouldRefresh && selectedElementsFromCurrentGridView != null && selectedElementsFromCurrentGridView.Count > 0)
                    {
                        bidBrowser.FilterRows(delegate(object eElem)
                        {
                            if (selectedElementsFromCurrentGridView.Contains((ElementInfoCS)((DataRow)eElem)["AGAElementHid"]))
                            {
                                return true;
                            }
                            return false;
                        });
                    }

                }
                else
                {
                    this.AfterSelectParameters.Invoke(null, null);
                }
            }
        }

        /// <summary>
        /// Reloads the parameter selection from storage and re-inits bidBrowser on the existing
        /// _dataTable without rebuilding it. Names are keyed by Name here, even when an entry has a
        /// Guid.
        /// </summary>
        public void ReloadSelectedParameterAndRefreshBidBrowser()
        {
            _selectedParametersInfoList = null;
            HashSet<ElementInfoCS> selectedElementsFromCurrentGridView = this.GetCurrentGridViewRows();

            _selectedParametersInfoList = LoadSelectedParameters();
            if (this._selectedParametersInfoList != null)
            {
                this.selectedParameters = new List<string>(this._selectedParametersInfoList.Select(x => x.Name));
            }
            else
            {
                // With nothing saved, DefaultColumnsInitialization receives the null list and its
                // result is saved, so later reloads find it.
                this._selectedParametersInfoList = DefaultColumnsInitialization(this._selectedParametersInfoList);
                this.SaveSelectedParameters(this._selectedParametersInfoList);
                this.selectedParameters = new List<string>(this._selectedParametersInfoList.Select(x => x.Name));
            }

            this.AddSpecialColumns();
            this.bidBrowser.Init(commandData, this._dataTable, this.selectedParameters, this.controler);

            // The previously visible rows are restored every time any rows were captured, unlike
            // the button handlers, which sometimes skip this step.
            if (selectedElementsFromCurrentGridView != null && selectedElementsFromCurrentGridView.Count > 0)
            {
                this.bidBrowser.FilterRows(delegate(object eElem)
                {
                    if (selectedElementsFromCurrentGridView.Contains((ElementInfoCS)((DataRow)eElem)["AGAElementHid"]))
                    {
                        return true;
                    }
                    return false;
                });
            }
        }

        /// <summary>
        /// Rebuilds allElements and selectedElements from bidBrowser.ElementsDictionary. Each key
        /// becomes a root ElementInfoCS followed by its own value elements, and the table and
        /// bidBrowser are then rebuilt, optionally restoring the selected tree node. With an empty
        /// dictionary it clears the grid and the tree and shows a message instead.
        /// </summary>
        public void RegenerateTree(bool reselectTreeNode = false)
        {
            if (this.bidBrowser.ElementsDictionary != null && this.bidBrowser.ElementsDictionary.Count > 0)
            {
                this.allParameters = new Dictionary<string, ParameterInfo>();
                this.hiddenColumns = new HashSet<string>();
                this.commonParameters = new Dictionary<string, ParameterInfo>(this.allParameters);
                var elementsToArHelper = new ElementsToDataTable(false);

                this.allElements = new List<ElementInfoCS>();
                this.selectedElements = new HashSet<ElementInfoCS>();

                foreach (var group in this.bidBrowser.ElementsDictionary)
                {
                    try
                    {
                        // Keys without a category id are skipped, and an exception anywhere in a
                        // group drops the rest of that group.
                        if (group.Key != null && group.Key.Category != null && group.Key.Category.Id != null)
                        {
                            var rootElement = new ElementInfoCS(group.Key, true);
                            this.selectedElements.Add(rootElement);
                            allElements.Add(rootElement);
                            if (group.Value != null && group.Value.Count > 0)
                            {
                                foreach (Element element in group.Value)
                                {
                                    try
                                    {
                                        if (element != null && element.Category != null && element.Category.Id != null)
                                        {
                                            bool shouldRefresh = true;
                                            // Reading element.Id serves as a probe: an element
                                            // whose Id cannot be read is skipped rather than
                                            // added.
                                            try
                                            {
                                                var idElem = element.Id;
                                            }
                                            catch
                                            {
                                                shouldRefresh = false;
                                            }

                                            if (shouldRefresh)
                                            {
                                                var resultElement = new ElementInfoCS(element, true);
                                                this.selectedElements.Add(resultElement);
                                                allElements.Add(resultElement);
                                            }
                                        }
                                    }
                                    catch
                                    { }
                                }
                            }
                        }
                    }
                    catch { }
                }
                // The selected node's path is recorded before the nodes are cleared. After
                // Reverse, nodesList[0] is compared with top-level node indexes, so the list is
                // used root-first. A path of [2, 0, 3] expands and selects top node 2, then
                // continues from position 1.
                var selectedTreeNode = this.bidBrowser.TreeView.SelectedNode;
                List<int> nodesList = new List<int>();
                if (selectedTreeNode != null)
                {
                    nodesList = new List<int>();
                    this.FindAllParentNodes(selectedTreeNode, ref nodesList);
                    try
                    {
                        nodesList.Reverse(0, nodesList.Count);
                    }
                    catch { }
                }

                DataTable result = elementsToArHelper.BuildTable(this.allElements, this.hiddenColumns,
                                                                 ref this.allParameters, ref this.commonParameters, _allDocuments,
                                                                 false, true,
                                                                 ref this.groupingParameters);
                // A null or empty result leaves the previous table and tree in place.
                if (result != null && result.Rows.Count > 0)
                {
                    // Layout is suspended during the swap, and _treeRows and the tree nodes are
                    // cleared before Init repopulates them.
                    this.bidBrowser.dataGridView.SuspendLayout();
                    this.bidBrowser.treeView.SuspendLayout();
                    this._dataTable = result;
                    this.bidBrowser._treeRows.Clear();
                    this.bidBrowser.TreeView.Nodes.Clear();
                    this.bidBrowser.Init(commandData, this._dataTable, this.selectedParameters, this.controler);
                    this.bidBrowser.dataGridView.ResumeLayout();
                    this.bidBrowser.treeView.ResumeLayout();

                    try
                    {
                        // Nodes are restored by position index, not by text, so the same positions
                        // are reselected in the new tree.
                        if (reselectTreeNode && selectedTreeNode != null && nodesList != null && nodesList.Count > 0)
                        {
                            foreach (TreeNode visibleNode in this.bidBrowser.treeView.Nodes)
                            {
                                if (nodesList[0] == visibleNode.Index)
                                {
                                    visibleNode.Expand();
                                    this.bidBrowser.treeView.SelectedNode = visibleNode;
                                    if (nodesList.Count > 1 &&
                                        visibleNode.Nodes != null && visibleNode.Nodes.Count > 0)
                                    {
                                        this.ReselectTreeViewNode(visibleNode, 1, nodesList);
                                    }
                                    break;
                                }
                            }
                        }
                    }
                    catch
                    { }
                }
            }
            else
            {
                // Clearing the grid and tree and showing the message happen only when a parent
                // form is found.
                System.Windows.Forms.Form parentForm = this.Parent.FindForm();
                if (parentForm != null)
                {
                    this.bidBrowser.dataGridView.DataSource = null;
                    this.bidBrowser.TreeView.Nodes.Clear();
                    MessageBox.Show(
                                    Localization.GetString("messageNoInterference"), Localization.GetString("commandInterferenceCheck"),
                                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
        }
    }
}
