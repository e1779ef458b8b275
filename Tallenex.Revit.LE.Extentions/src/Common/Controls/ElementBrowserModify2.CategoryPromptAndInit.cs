/*
 * Builds and manages the grid of model elements behind this browser control. Init and its
 * overloads store the command data, load the saved list of parameter columns (or save defaults
 * when none are found) and build the element table, then pass it to bidBrowser. Init(string) wires
 * the browser's buttons and grid events. PromptSelectCategory shows a sorted category dialog and
 * reports what the user picked. The openings variants take rows already prepared by the caller,
 * hide a fixed set of internal columns, and create the shared element manager _bem once, which the
 * delete handlers later flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Mui;
using Tallenex.Revit.LE.Extentions.Utilities;

using Tallenex.Revit.LE.Extentions.Common.Normatives;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls;
using Tallenex.Revit.LE.Extentions.Common.Controls.DataReader;
using Tallenex.Revit.LE.Extentions.Common.Forms;
using Tallenex.Revit.LE.Extentions.Common.Interfaces;
using Tallenex.Revit.LE.Extentions.Common.Openings;


using Tallenex.Revit.LE.Extentions.BID;


namespace Tallenex.Revit.LE.Extentions.Common.Controls
{
    public partial class ElementBrowserModify2 : UserControl
    {
        /// <summary>
        /// Gives each row the UniqueId of the element in its "AGAElementHid" cell, then keeps only
        /// the first row for each id. For example, rows with ids A, B, A, A leave allUniqueIds as
        /// {A, B} and duplicates as {A: [row 3, row 4]}, so rows 3 and 4 are removed and two rows
        /// remain. Rows without an id are never removed. The table must not already have a
        /// "UNIQUE_ID" column, because DataColumnCollection.Add throws on a repeated column name.
        /// </summary>
        static public void AddUniqueIDandRemoveDublicatedRows(ref DataTable dataTable)
        {
            // Add UNIQUE_ID 
            dataTable.Columns.Add("UNIQUE_ID", typeof(string));
            // A row keeps DBNull in UNIQUE_ID when its cell is not an ElementInfoCS, or when
            // reading the element throws, since the empty catch swallows that exception.
            foreach (DataRow row in dataTable.Rows)
            {
                try
                {
                    ElementInfoCS element = row["AGAElementHid"] as ElementInfoCS;
                    if (element != null)
                    {
                        row["UNIQUE_ID"] = element.Element.UniqueId;
                    }
                }
                catch { }
            }

            // Remove dublicate elements in Table

            Dictionary<string, List<DataRow>> duplicates = new Dictionary<string, List<DataRow>>(); // Unique_id, list of rows with this unique_id

            // Holds every id seen so far. Any later row with the same id goes into duplicates,
            // which is how the first occurrence is kept.
            HashSet<string> allUniqueIds = new HashSet<string>();
            foreach (DataRow row in dataTable.Rows)
            {
                try
                {
                    // Casting DBNull to string throws InvalidCastException, and the catch turns
                    // that into skipping the row. Rows with no id are therefore left out of
                    // duplicate detection.
                    string uniqueId = (string)row["UNIQUE_ID"];

                    if (!string.IsNullOrEmpty(uniqueId))
                    {
                        if (!allUniqueIds.Contains(uniqueId))
                        {
                            allUniqueIds.Add(uniqueId);
                        }
                        else
                        {
                            if (!duplicates.ContainsKey(uniqueId))
                            {
                                duplicates.Add(uniqueId, new List<DataRow>());
                            }
                            duplicates[uniqueId].Add(row);
                        }
                    }
                }
                catch { }
            }

            // Rows are removed only after the scan is finished, because removing from Rows while
            // the foreach is enumerating it would throw.
            if (duplicates != null && duplicates.Count > 0)
            {
                foreach (KeyValuePair<string, List<DataRow>> uniqueId_rows in duplicates)
                {
                    try
                    {
                        if (uniqueId_rows.Value != null && uniqueId_rows.Value.Count > 0)
                        {
                            foreach (DataRow row in uniqueId_rows.Value)
                            {
                                // DataRowCollection.Remove takes the row out of the table
                                // completely, rather than marking it Deleted.
                                dataTable.Rows.Remove(row);
                            }
                        }
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Returns true when at least one category ends up in selectedCats. The candidates come
        /// from ModifyElementsCategories.ChooseCategory, keyed by display name. When categoryIds is
        /// given, they are narrowed to those ids. The user then picks from a grid dialog sorted by
        /// name. In single-select mode, the first selected row is returned at once. Also sets
        /// _isMultipleCategories to reflect the mode of the last accepted pick.
        /// </summary>
        private bool PromptSelectCategory(out List<Category> selectedCats, bool multiSelect = false, HashSet<int> categoryIds = null)
        {
            selectedCats = new List<Category>();
            Dictionary<string, Category> categories = ModifyElementsCategories.ChooseCategory(commandData);


            // Ако трябва да имаме конкретни категории
            if (categories != null && categories.Count > 0 && categoryIds != null && categoryIds.Count > 0)
            {
                Dictionary<string, Category> tempCats = new Dictionary<string, Category>();
                foreach (KeyValuePair<string, Category> cat in categories)
                {
                    // Only categories whose integer id is in categoryIds are kept; entries with a
                    // null category or a null Id are dropped.
                    if (cat.Value != null && cat.Value.Id != null && categoryIds.Contains(cat.Value.Id.IntegerValue))
                    {
                        tempCats.Add(cat.Key, cat.Value);
                    }
                }
                if (tempCats != null && tempCats.Count > 0)
                {
                    // The dictionary returned by ChooseCategory is emptied before it is replaced
                    // by the filtered one.
                    categories.Clear();
                    categories = tempCats;
                }
                else
                {
                    // Builds one " - name" line per requested id for the message. For example, ids
                    // {a, b} give two lines, each ending in a newline.
                    string errorCategories = string.Empty;
                    foreach (int id in categoryIds)
                    {
                        // The id is cast to BuiltInCategory only to print its enum name; an id
                        // that is not a defined member prints as its number.
                        BuiltInCategory bic = (BuiltInCategory)id;
                        errorCategories += " - "
                        + bic.ToString() + "\n";
                    }


                    MessageBox.Show(string.Format(Localization.GetString("messageMissingCategories"), errorCategories)
                        , Localization.GetString("messageBoxCaptionMessage")
                        , MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                    // Emptying the dictionary skips the dialog, so the method returns false with
                    // an empty list.
                    categories.Clear();
                }
            }

            if (categories != null && categories.Count > 0)
            {
                #region UI

                DataTable categoriesTable = new DataTable();
                categoriesTable.Columns.Add("CategoryElement", typeof(Category));
                categoriesTable.Columns.Add("Category");
                // The view's sort applies to the DefaultView that is handed to the dialog, so rows
                // appear ordered by category name whatever order the dictionary gave.
                categoriesTable.DefaultView.Sort = "Category";

                foreach (var cat in categories)
                {
                    categoriesTable.Rows.Add(cat.Value, cat.Key);
                }
                categoriesTable.DefaultView.Sort = "Category";

                // Create and show the catagory dialog:
                // bug fix REVIT-126722: when modeless, an exception is issued if the user selects a second category and wants to change a Family parameter
                GC.Collect();


                string captionSelectCategories = Localization.GetString("globalCaptionSelectCategories");
                string captionCategory = Localization.GetString("globalCaptionCategory");
                // The "CategoryElement" column carries the Category object, which is read back
                // from the selected rows. The second column shows the display name under the
                // localized caption, with widths 10 and 300.
                FormShowData fs = new FormShowData(categoriesTable.DefaultView, captionSelectCategories, DataGridViewSelectionMode.FullRowSelect, new bool[] { false, true }, new int[] { 10, 300 }, new string[] { "CategoryElement", captionCategory });
                fs.EnableDoubleClick();

                // The grid's MultiSelect follows the parameter, so in single mode the user can
                // select only one row.
                fs.dataGrid.MultiSelect = multiSelect;
                fs.Width = 300;
                // The dialog is modal; its owner comes from RevitOwnerWindowHandler.
                DialogResult dialogResult = fs.ShowDialog(new RevitOwnerWindowHandler());

                Category selectedCat = null;

                // Cancel or close leaves selectedCats empty and leads to a false result.
                if (dialogResult == DialogResult.OK)
                {
                    // SelectedRows is read after the dialog closes; any exception from a row is
                    // swallowed and that row is skipped.
                    DataGridViewSelectedRowCollection rows = fs.dataGrid.SelectedRows;
                    if (rows != null)
                    {
                        foreach (DataGridViewRow selectedRow in rows)
                        {
                            try
                            {
                                if (multiSelect)
                                {
                                    selectedCat = selectedRow.Cells["CategoryElement"].Value as Category;
                                    // A category already in the list, compared with ==, is not
                                    // added again.
                                    if (!selectedCats.Any(p => p == selectedCat))
                                    {
                                        selectedCats.Add(selectedCat);
                                    }
                                    else
                                    {
                                        // do not get the category twice
                                    }
                                    _isMultipleCategories = true;
                                }
                                else
                                {
                                    // Single-select returns on the first selected row, so at most
                                    // one category is ever returned in this mode.
                                    selectedCat = selectedRow.Cells["CategoryElement"].Value as Category;
                                    selectedCats.Add(selectedCat);
                                    _isMultipleCategories = false;
                                    return true;
                                }
                            }
                            catch { }
                        }
                    }
                }

                #endregion
            }
            // Reached after multi-select, or when nothing was offered or chosen; the result is
            // true only if the list is non-empty.
            if (selectedCats.Count > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Stores the parameters file name, makes sure a controller exists, and subscribes this
        /// control to the browser's buttons, tree, rows and grid events before building the menu
        /// items. Handlers are attached with +=, so each further call attaches them again and they
        /// then fire once per call.
        /// </summary>
        public virtual void Init(string specifiedParametersFileName)
        {
            _specifiedParametersFileName = specifiedParametersFileName;
            if (controler == null)
            {
                controler = new ElementInfoControler();
            }

            // add new button for selecting new columns
            bidBrowser.GenericButton.Visible = true;
            // The first generic button is repurposed to open parameter column selection, through
            // GenericButton_Click.
            bidBrowser.GenericButton.Text = Localization.GetString("globalCaptionSelectParameters");
            bidBrowser.GenericButton.Click += GenericButton_Click;

            // Add new Button1 for selecting new Categories
            bidBrowser.GenericButton1.Visible = true;
            // The second generic button opens category selection; InitOpenings2 hides it again.
            bidBrowser.GenericButton1.Text = Localization.GetString("globalCaptionSelectCategories"); ;
            bidBrowser.GenericButton1.Click += GenericButton1_Click;

            this.bidBrowser.BeforeConfigure += new EventHandler(bidBrowser_BeforeConfigure);
            this.bidBrowser.AfterConfigure += new EventHandler(bidBrowser_AfterConfigure);
            this.bidBrowser.BeforeDelete += new EventHandler(bidBrowser_BeforeDelete);
            this.bidBrowser.AfterDelete += new EventHandler(bidBrowser_AfterDelete);
            this.bidBrowser.DataSourceChanged += new EventHandler(DataGridView_DataSourceChanged);

            this.bidBrowser.TreeAfterSelect += new EventHandler(bidBrowser_TreeAfterSelect);

            this.bidBrowser.RowDeleted += new DataRowChangeEventHandler(bidBrowser_RowDeleted);

            this.bidBrowser.DataGridView.CellValueChanged += new DataGridViewCellEventHandler(DataGridView_CellValueChanged);

            this.bidBrowser.DataGridView.CellFormatting += new DataGridViewCellFormattingEventHandler(DataGridView_CellFormatting);

            this.bidBrowser.DataGridView.CellBeginEdit += new DataGridViewCellCancelEventHandler(DataGridView_CellBeginEdit);

            this.bidBrowser.DataGridView.DataError += new DataGridViewDataErrorEventHandler(DataGridView_DataEror);

            // Menu items are built after all events are wired.
            InitalizeMenuItems();
        }

        /// <summary>
        /// Creates selection parameters for the selected rows, which must all belong to one
        /// category. It works only when the hosting form is a MODIFY2_TEST. With a LibraryLocation,
        /// it runs NormativeData inside a subtransaction that is committed only on success. Without
        /// one, it opens GeneralParameterCreatorForm. Either path refreshes the grid once the
        /// parameters exist.
        /// </summary>
        private void menuItemShowGeneralParameterCreationForm_Click(object sender, EventArgs e)
        {
            MODIFY2_TEST thisForm = this.FindForm() as MODIFY2_TEST;
            if (thisForm == null)
            {
                return;
            }

            List<ElementInfoCS> elementList = GetSelectedElementInfoCSList();
            if (elementList != null && elementList.Count > 0)
            {
                List<Element> elements = new List<Element>();
                // Collects the distinct category ids of the selected elements; elements without a
                // category add none.
                HashSet<int> categoryIds = new HashSet<int>();

                foreach (ElementInfoCS ele_Info in elementList)
                {

                    if (ele_Info != null && ele_Info.Element != null)
                    {
                        elements.Add(ele_Info.Element);

                        if (ele_Info.Element.Category != null &&
                            ele_Info.Element.Category.Id != null &&
                            !categoryIds.Contains(ele_Info.Element.Category.Id.IntegerValue))
                        {
                            categoryIds.Add(ele_Info.Element.Category.Id.IntegerValue);
                        }
                    }
                }

                // More than one category stops here. Zero categories, when no selected element has
                // a category, still passes.
                if (categoryIds.Count > 1)
                {
                    MessageBox.Show(Localization.GetString("messagePleaseSelectOnlyOneCartegory")
                        , Localization.GetString("messageBoxCaptionMessage")
                        , MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                    return;
                }


                // Use LibraryLocation is not null insted if file exists
                if (thisForm.LibraryLocation != null)
                {
                    // A Revit SubTransaction can only be started while a Transaction is open on
                    // the active document, so this path depends on the caller having one open.
                    SubTransaction subtr = new SubTransaction(commandData.Application.ActiveUIDocument.Document);
                    try
                    {
                        //1. Establish that there is only one category selected
                        Dictionary<int, Category> categories = GetAllElementsCategories();
                        // The subtransaction is started only when exactly one category is found;
                        // otherwise the method does nothing more, and nothing is committed or
                        // rolled back.
                        if (categories != null && categories.Count == 1)
                        {
                            subtr.Start();

                            // 2. Create Selection Parameters
                            NormativeData normativeData = new NormativeData(commandData, thisForm.LibraryLocation, null);
                            // ElementAt(0) is safe here because Count was checked to be 1; Key is
                            // that category's integer id.
                            normativeData.CategoryId = categories.ElementAt(0).Key;
                            normativeData.Elements = elements;
                            string cm = Localization.GetString("menuItemShowGeneralParameterCreationForm");
                            // "PV_M_" is passed to ManageData together with the localized menu
                            // caption; only Result.Succeeded leads to a commit.
                            Result result = normativeData.ManageData("PV_M_", cm);
                            if (result == Result.Succeeded)
                            {
                                // 3. Set Visual Parameters Value
                                Utilities.Utilities.RegenerateDocument(commandData.Application.ActiveUIDocument.Document);
                                // The grid refresh runs between two regenerations of the active
                                // document, and the commit comes last.
                                RefreshAllData(false);
                                Utilities.Utilities.RegenerateDocument(commandData.Application.ActiveUIDocument.Document);
                                SubTransactionUtilities.Commit(subtr);
                            }
                            else
                            {
                                SubTransactionUtilities.RollBack(subtr);
                            }
                        }
                    }
                    catch
                    {
                        // Any exception in the steps above rolls the subtransaction back and is
                        // not reported to the user.
                        SubTransactionUtilities.RollBack(subtr);
                    }
                }
                else
                {
                    // 1 Create Selection Parameters
                    // This will create only the selection parameter
                    GeneralParameterCreatorForm fp = new GeneralParameterCreatorForm(commandData
                        , Localization.GetString("commandCreateParametes")
                        , elements, true);
                    // This path has no subtransaction; the grid is refreshed only when the form
                    // returns OK.
                    if (fp.ShowDialog() == DialogResult.OK)
                    {
                        // 2 Set Visual Parameters Value
                        RefreshAllData(false);
                    }
                }
            }
            else
            {
                // Shown when no row is selected or GetSelectedElementInfoCSList returns null.
                MessageBox.Show(Localization.GetString("messagePleaseSelectOneDataRow"),
                                 Localization.GetString("messageBoxCaptionMessage"),
                                 MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
        }

        /// <summary>
        /// Loads the saved parameter columns. If loading throws or returns null, it saves
        /// defaultParametersList and uses it instead. It then calls Init(string) to wire the
        /// control.
        /// </summary>
        public virtual void InitWithDefaultSelectedParameters(string specifiedParametersFileName, List<ParameterInfo> defaultParametersList)
        {
            _specifiedParametersFileName = specifiedParametersFileName;

            // Read _selectedParametersInfoList
            try
            {
                _selectedParametersInfoList = LoadSelectedParameters();
            }
            catch
            {
                // A failed load is treated the same as no saved file, so the defaults are written.
                _selectedParametersInfoList = null;
            }

            if (_selectedParametersInfoList != null)
            {
                this.selectedParameters = new List<string>(_selectedParametersInfoList.Select(x => x.Name));
            }
            else
            {
                try
                {
                    this.SaveSelectedParameters(defaultParametersList);
                    _selectedParametersInfoList = defaultParametersList;
                    this.selectedParameters = new List<string>(_selectedParametersInfoList.Select(x => x.Name));
                }
                catch
                {
                    // If saving the defaults throws, the list becomes null and selectedParameters
                    // keeps whatever it held before.
                    _selectedParametersInfoList = null;
                }
            }
            Init(specifiedParametersFileName);
        }

        /// <summary>
        /// Returns the index of the first ToolStripSeparator, or 0 when there is none. A separator
        /// at position 0 also gives 0. For example, items [A, B, separator, C] give 2.
        /// </summary>
        internal int GetFirstMenuSeparatorIndex(ToolStripItemCollection toolStripItemCollection)
        {
            for (int i = 0; i < toolStripItemCollection.Count; i++)
            {
                if (toolStripItemCollection[i] is ToolStripSeparator)
                {
                    return i;
                }
            }
            return 0;
        }
        /// <summary>
        /// Sets the manager's flag once the browser finishes a delete. _bem must already exist when
        /// delete events fire.
        /// </summary>
        protected void bidBrowser_AfterDelete(object sender, EventArgs e)
        {
            _bem._deleteCompleted = true;
        }

        /// <summary>
        /// Clears the flag before a delete starts, so it reads true only after AfterDelete has run.
        /// </summary>
        protected virtual void bidBrowser_BeforeDelete(object sender, EventArgs e)
        {
            _bem._deleteCompleted = false;
        }


        /// <summary>
        /// Reloads the parameter columns for the given file. If nothing is loaded, it saves the
        /// default columns from DefaultColumnsInitialization and uses them. Then it adds the
        /// special columns. Unlike InitWithDefaultSelectedParameters, an exception from loading or
        /// saving is not caught here.
        /// </summary>
        public virtual void RefreshSelectedParameters(string specifiedParametersFileName)
        {
            _specifiedParametersFileName = specifiedParametersFileName;

            _selectedParametersInfoList = LoadSelectedParameters();
            if (_selectedParametersInfoList != null)
            {
                this.selectedParameters = new List<string>(_selectedParametersInfoList.Select(x => x.Name));
            }
            else
            {
                _selectedParametersInfoList = DefaultColumnsInitialization(_selectedParametersInfoList);
                this.SaveSelectedParameters(_selectedParametersInfoList);
                this.selectedParameters = new List<string>(_selectedParametersInfoList.Select(x => x.Name));
            }

            AddSpecialColumns();
        }

        /// <summary>
        /// Same as the full overload with no pre-built category dialog.
        /// </summary>
        public virtual bool Init(Form form, ExternalCommandData commandData, List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements)
        {
            return this.Init(form, commandData, allDocuments, elements, selectedElements, null);
        }

        /// <summary>
        /// Builds the element table and passes it to bidBrowser. If no elements are given, the user
        /// picks them through SelectCategoryModify2, and they are added to selectedElements, which
        /// must be non-null. Returns false on cancel or when no table is built. selectedParameters
        /// must already be loaded by one of the parameter methods above.
        /// </summary>
        public virtual bool Init(Form form, ExternalCommandData commandData, List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, SelectCategoryModify2 formSelectCategory)
        {
            this.commandData = commandData;
            this.selectedElements = selectedElements;

            allParameters = new Dictionary<string, ParameterInfo>();
            hiddenColumns = new HashSet<string>();

            // Copies the dictionary created on the line above, so commonParameters starts empty;
            // BuildTable fills both through ref.
            commonParameters = new Dictionary<string, ParameterInfo>(allParameters);

            ElementsToDataTable etd = new ElementsToDataTable(false);

            if (elements.Count == 0)
            {
                if (formSelectCategory == null)
                {
                    formSelectCategory = new SelectCategoryModify2(commandData);
                }

                // A dialog passed in by the caller is reused; otherwise a new one is built from
                // commandData.
                formSelectCategory.ShowDialog();

                if (formSelectCategory.DialogResult == DialogResult.OK)
                {
                    // The element list is replaced by the dialog's CategoryElements.
                    elements = formSelectCategory.CategoryElements;
                    foreach (ElementInfoCS elementCS in elements)
                    {
                        selectedElements.Add(elementCS);
                    }
                }
                else
                {
                    return false;
                }
            }

            if (HiddenParameters == null)
            {
                HiddenParameters = new HashSet<string>();
            }

            _dataTable = etd.BuildTable(elements
                , hiddenColumns
                , HiddenParameters
                , ref allParameters, ref commonParameters
                , allDocuments
                , AddBidGoupingParameters);

            if (_dataTable == null)
            {
                return false;
            }

            try
            {
                // A controller that implements IBidBrowserDataProceeder can adjust the table and
                // allParameters before display. Its exceptions are only logged, so the browser
                // still initializes.
                IBidBrowserDataProceeder bidControler = controler as IBidBrowserDataProceeder;
                if (bidControler != null)
                {
                    bidControler.PrepareBidBrowserData(_dataTable, ref allParameters);
                }
            }
            catch (Exception exp)
            {
                DebugUtilities.WriteLine(" public virtual bool Init(System.Windows.Forms.Form form ", exp);
            }

            bidBrowser.Init(commandData, _dataTable, selectedParameters, controler);

            return true;
        }

        /// <summary>
        /// Prepares openings mode. The table shown is the dtEPP passed in, not one built here, and
        /// _dataTable is left unchanged. It loads or defaults the parameter columns, records the
        /// category state of the elements, and sends dtEPP with the column names to
        /// bidBrowser.InitOpenings.
        /// </summary>
        public virtual bool InitOpenings(ExternalCommandData commandData, List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, HashSet<int> categoryIds, DataTable dtEPP, ref string selectedCategory, List<LinkedDocumentInformation> SelectedLinkedDocumentInformationData, bool useModlessBem = false)
        {
            this.commandData = commandData;

            _selectedCategories = new List<Category>();
            _allElements = elements;

            _allDocuments = allDocuments;
            this.selectedElements = selectedElements;
            allParameters = new Dictionary<string, ParameterInfo>();
            hiddenColumns = new HashSet<string>();

            commonParameters = new Dictionary<string, ParameterInfo>(allParameters);
            groupingParameters = new Dictionary<string, ParameterInfo>();

            ElementsToDataTable etd = new ElementsToDataTable(false);

            // Unlike the other loaders, this one has no try/catch, so a load error propagates to
            // the caller.
            _selectedParametersInfoList = LoadSelectedParameters();
            if (_selectedParametersInfoList != null)
            {
                this.selectedParameters = new List<string>(_selectedParametersInfoList.Select(x => x.Name));
                // When a saved list exists, its names are discarded and the visible columns become
                // exactly Family, Type and Name; _selectedParametersInfoList still holds the
                // loaded list.
                selectedParameters.Clear();
                selectedParameters.Add("Family");
                selectedParameters.Add("Type");
                selectedParameters.Add("Name");
            }
            else
            {
                _selectedParametersInfoList = DefaultColumnsInitialization(_selectedParametersInfoList);
                this.SaveSelectedParameters(_selectedParametersInfoList);
                this.selectedParameters = new List<string>(_selectedParametersInfoList.Select(x => x.Name));
            }

            AddSpecialColumns();

            CategoryNames.Clear();
            // CategoryNames is filled from each element's Category, in element order.
            for (int i = 0; i < elements.Count; i++)
            {
                CategoryNames.Add(elements[i].Category);
            }
            // One entry gives a " - " suffix with that name. More than one gives an empty suffix
            // and multiple-category mode. An empty element list leaves both values as they were.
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

            // The element-object columns are marked hidden after the table was already built by
            // the caller.
            hiddenColumns.Add("AGAElementHid");
            hiddenColumns.Add("AGAElementHIDParameters");

            bidBrowser.InitOpenings(commandData, dtEPP, selectedParameters, controler, commandData.Application.ActiveUIDocument.Document, SelectedLinkedDocumentInformationData);
            return true;
        }

        /// <summary>
        /// Prepares openings mode from the caller's (element, row) pairs. It loads or defaults the
        /// parameter columns and records category state as InitOpenings does, then builds
        /// _dataTable with BuildTableOpenings2. It then creates _bem if it is missing, hides the
        /// internal columns, passes the openings, relation and additional-info tables to
        /// bidBrowser, and initializes it with the built table.
        /// </summary>
        public virtual bool InitOpenings2(ExternalCommandData commandData, List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, HashSet<int> categoryIds, List<Tuple<ElementInfoCS, DataRow>> dTuples, ref string selectedCategory, List<LinkedDocumentInformation> SelectedLinkedDocumentInformationData, List<OpeningInfo> allOpenings, DataTable ElementRelations = null, DataTable AditionalInfo = null, bool useModlessBem = false)
        {
            this.commandData = commandData;

            _selectedCategories = new List<Category>();
            _allElements = elements;

            _allDocuments = allDocuments;
            this.selectedElements = selectedElements;
            allParameters = new Dictionary<string, ParameterInfo>();
            hiddenColumns = new HashSet<string>();

            commonParameters = new Dictionary<string, ParameterInfo>(allParameters);
            groupingParameters = new Dictionary<string, ParameterInfo>();

            ElementsToDataTable etd = new ElementsToDataTable(false);

            _selectedParametersInfoList = LoadSelectedParameters();
            if (_selectedParametersInfoList != null)
            {
                this.selectedParameters = new List<string>(_selectedParametersInfoList.Select(x => x.Name));
            }
            else
            {
                _selectedParametersInfoList = DefaultColumnsInitialization(_selectedParametersInfoList);
                this.SaveSelectedParameters(_selectedParametersInfoList);
                this.selectedParameters = new List<string>(_selectedParametersInfoList.Select(x => x.Name));
            }

            AddSpecialColumns();

            CategoryNames.Clear();
            for (int i = 0; i < elements.Count; i++)
            {
                CategoryNames.Add(elements[i].Category);
            }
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

            // An empty set is passed for hidden parameters. allParameters, commonParameters and
            // groupingParameters were all reset above and are filled here through ref.
            _dataTable = etd.BuildTableOpenings2(dTuples, hiddenColumns, new HashSet<string>(), ref allParameters, ref commonParameters, allDocuments, false, true, ref groupingParameters);

            // _bem is created only on the first call; later calls keep the manager built with the
            // bidBrowser, commandData and panel from that first call.
            if (_bem == null)
            {
                _bem = new InterFerenceCheck_BidBrowserElementManager(bidBrowser, "AGAElementHid", commandData, pnDynamicSection, ConfigAppDomain.GetComponentDisplayName(), TaskExecutor.ExecuteTaskModalOrModless);
                _bem.GenerateElementSelectionFunction();
            }

            // Each internal column (element objects, unique id, opening info, row visibility and
            // virtual-row flags, the type-change field) is added to hiddenColumns once, so later
            // steps keep it out of view.
            if (!hiddenColumns.Contains("AGAElementHid"))
            {
                hiddenColumns.Add("AGAElementHid");
            }
            if (!hiddenColumns.Contains("AGAElementHIDParameters"))
            {
                hiddenColumns.Add("AGAElementHIDParameters");
            }
            if (!hiddenColumns.Contains(bidBrowser.UNIQUEID))
            {
                hiddenColumns.Add(bidBrowser.UNIQUEID);
            }

            if (!hiddenColumns.Contains("OpeningInfo"))
            {
                hiddenColumns.Add("OpeningInfo");
            }

            if (!hiddenColumns.Contains(GlobalConstantsBid.AGARowVisible_ParameterName))
            {
                hiddenColumns.Add(GlobalConstantsBid.AGARowVisible_ParameterName);
            }

            if (!hiddenColumns.Contains("PelreLiaHasWHParam"))
            {
                hiddenColumns.Add("PelreLiaHasWHParam");
            }

            if (!hiddenColumns.Contains(GlobalConstantsBid.VIRTUAL_ROW))
            {
                hiddenColumns.Add(GlobalConstantsBid.VIRTUAL_ROW);
            }

            if (!hiddenColumns.Contains(GlobalParametersOpenings.ChangeTypeOpeningFiledName))
            {
                hiddenColumns.Add(GlobalParametersOpenings.ChangeTypeOpeningFiledName);
            }

            bidBrowser.allOpenings = allOpenings;

            bidBrowser.ElementRelations = ElementRelations;
            bidBrowser.AdditionalInfo = AditionalInfo;

            {
                // The category button is hidden in this mode; a later call to Init(string) would
                // make it visible again.
                bidBrowser.GenericButton1.Visible = false;
            }

            // bidBrowser.allOpenings, ElementRelations and AdditionalInfo are set before this
            // call.
            bidBrowser.InitOpenings(commandData, _dataTable, selectedParameters, controler, commandData.Application.ActiveUIDocument.Document, SelectedLinkedDocumentInformationData);

            return true;
        }

    }
}
