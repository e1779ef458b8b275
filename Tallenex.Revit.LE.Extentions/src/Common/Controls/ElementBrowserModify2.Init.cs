/*
 * Sets up a Revit element browser control that shows element parameters in a grid. Each
 * element-list Init overload resets the parameter maps, gets elements (from the caller, a category
 * dialog, or by collecting category instances across the given documents) and turns them into
 * `_dataTable` with `ElementsToDataTable` or `ElementsToDataTableSpecific`. It then hands that
 * table, the `selectedParameters` names and `controler` to the embedded `bidBrowser`. The
 * category-driven overloads pick categories first, then point the controller at per-category
 * "grouping_sp_" and "sp_" files, extract elements and load the saved parameter names. The richer
 * overloads also create the element manager `_bem` the first time it is null. An Init returns
 * false when category selection is cancelled or the table comes back null.
 */
#region Using
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI.Selection;

using Tallenex;
using Tallenex.Gui.Forms;
using Tallenex.Revit;
using Tallenex.Revit.LE.Extentions;
using Tallenex.Revit.LE.Extentions.Common.Forms;
using Tallenex.Revit.LE.Extentions.Common.Controls;
using System.Xml.Serialization;
#endregion // NameSpaces Using Statements;

namespace Tallenex.Revit.LE.Extentions.Common.Controls
{
    /// <summary>
    /// control show parameters from given element, and allow to change parameters value
    /// </summary>
    public partial class ElementBrowserModify2 : UserControl
    {

        #region Private Fields

        #region String

        /// <summary>
        /// Prefix for the per-category selected-parameter file; with category "Doors" the name
        /// becomes "sp_Doors.xml".
        /// </summary>
        private string selectedParametersFilePreffix = "sp_";
        /// <summary>
        /// Put in front of the sp_ prefix, so the grouping file for category "Doors" is
        /// "grouping_sp_Doors.xml".
        /// </summary>
        private string groupingFilePreffix = "grouping_"; /*grouping_ */

        #endregion // String

        #region Dictionary

        #endregion // Dictionary

        #region Object

        #endregion // Object

        #endregion // Private Fields

        #region New Fields

        /// <summary>
        /// Last selected categories
        /// </summary>
        public List<Category> SelectedCategories
        {
            get
            {
                // Null until the categoryIds overload creates it lazily or an interference
                // overload replaces it with a new empty list.
                return _selectedCategories;
            }
        }

        /// <summary>
        /// Filled by the Init overloads from `LoadSelectedParameters`, or from
        /// `DefaultColumnsInitialization` when nothing was loaded.
        /// </summary>
        public List<ParameterInfo> SelectedParametersInfoList
        {
            get
            {
                return _selectedParametersInfoList;
            }
            set
            {
                _selectedParametersInfoList = value;
            }
        }

        private HashSet<ElementInfoCS> selectedElementsForDefineConnection
        {
            get;
            set;
        }

        public event EventHandler AfterSelectParameters;

        public event DataGridViewCellFormattingEventHandler CellFormatting;

        public event EventHandler SelectedCategoriesChanged;


        #endregion // New Fields

        #region Public Properties

        /// <summary>
        /// Exposes the inner grid control that every Init overload finally initializes with the
        /// built table.
        /// </summary>
        public BidBrowserModify2 BidBrowser
        {
            get
            {
                return this.bidBrowser;
            }
        }

        #endregion // Public Properties

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public ElementBrowserModify2()
        {
            // These start empty; the Init overloads refill `CategoryNames` from element categories
            // and set `CategoryName` from it.
            CategoryNames = new HashSet<string>();
            // Initialization of class fields
            selectedCategories = new Dictionary<string, Category>();
            CategoryName = string.Empty;

            // Initiaize Visual Components field
            InitializeComponent();
            
            // Localization and the row-count subscription are done only outside design mode, so
            // `SetRowsCountCallBack` hears row count changes from `bidBrowser` at run time.
            if (!DesignMode)
            {
                // Set text in windows localized components
                Tallenex.Mui.Localization.SetControlsText(this);

                // Add event handler to get changes from this result
                this.bidBrowser.RowCountChanged += SetRowsCountCallBack;
            }
        }


        /// <summary>
        /// Runs the parameterless constructor first, so fields and components exist before Init is
        /// called with the parameter file name.
        /// </summary>
        public ElementBrowserModify2(string specifiedParametersFileName)
            : this()
        {
            if (!DesignMode)
            {
                // Initialize UI controls
                this.Init( specifiedParametersFileName );
            }
        }


        #endregion // Constructors

        #region Select and Show initial Data

        /// <summary>
        /// Passes a null form, so if `elements` is empty the form overload creates its own
        /// `SelectCategoryModify2` dialog.
        /// </summary>
        public virtual bool Init(
            ExternalCommandData commandData,
            List<Document> allDocuments,
            List<ElementInfoCS> elements,
            HashSet<ElementInfoCS> selectedElements)
        {
            return Init(commandData, allDocuments, elements, selectedElements, (SelectCategoryModify2)null);
        }


        /// <summary>
        /// Builds the table from a caller-supplied DataTable with `ElementsToDataTableSpecific` and
        /// never prompts for categories.
        /// </summary>
        public bool Init(
            ExternalCommandData commandData,
            List<Document> allDocuments,
            List<ElementInfoCS> elements,
            HashSet<ElementInfoCS> selectedElements,
            DataTable dataTable,
            HashSet<string> notReadOnlySpecificParameters)
        {
            // `selectedElements` is kept by reference, so elements other overloads add to it are
            // visible to the caller's set.
            this.commandData = commandData;

            this.selectedElements = selectedElements;

            // The maps are recreated on each call; `commonParameters` is a copy of the
            // just-created empty `allParameters`, giving two separate empty dictionaries rather
            // than one shared instance.
            this.allParameters = new Dictionary<string, ParameterInfo>();
            this.hiddenColumns = new HashSet<string>();

            // All potential something in that dictionary available for existing parameters.
            this.commonParameters = new Dictionary<string, ParameterInfo>(this.allParameters);

            // Convert data from element to table
            Common.ElementsToDataTableSpecific elementsToTable = new ElementsToDataTableSpecific(false);

            // The dictionaries are passed without ref here, so `BuildTable` can fill them but
            // cannot replace them; the caller's DataTable and the names of parameters that stay
            // editable go along.
            _dataTable = elementsToTable.BuildTable(
                elements,
                hiddenColumns,
                allParameters,
                commonParameters,
                 allDocuments, dataTable, notReadOnlySpecificParameters);

            // A null table means nothing can be shown, so `bidBrowser` is left untouched and the
            // caller gets false.
            if (_dataTable == null)
            {
                return false;
            }

            // `selectedParameters` and `controler` are not changed by this overload, so whatever
            // an earlier call or the caller set is what the grid receives.
            bidBrowser.Init(
                commandData,
                _dataTable,
                selectedParameters,
                controler);

            return true;
        }


        /// <summary>
        /// Same as the overload above, plus a list of default parameters that is saved and merged
        /// into the selection in one case.
        /// </summary>
        public bool Init(
            ExternalCommandData commandData,
            List<Document> allDocuments,
            List<ElementInfoCS> elements,
            HashSet<ElementInfoCS> selectedElements,
            DataTable dataTable,
            HashSet<string> notReadOnlySpecificParameters,
            List<ParameterInfo> defaultParameters
          
            )
        {
            this.commandData = commandData;

            this.selectedElements = selectedElements;

            this.allParameters = new Dictionary<string, ParameterInfo>();
            this.hiddenColumns = new HashSet<string>();

            // All potential something in that dictionary available for existing parameters.
            this.commonParameters = new Dictionary<string, ParameterInfo>(this.allParameters);

            // Convert data from element to table
            Tallenex.Revit.LE.Extentions.Common.ElementsToDataTableSpecific elementsToTable = new ElementsToDataTableSpecific(false);

            _dataTable = elementsToTable.BuildTable(
                elements,
                hiddenColumns,
                allParameters,
                commonParameters,
               allDocuments, dataTable, notReadOnlySpecificParameters);

            if (_dataTable == null)
            {
                return false;
            }

            // Runs only when `selectedParameters` exists and holds exactly two names.
            // `defaultParameters` is first written with `SaveSelectedParameters` and then read
            // back with `LoadSelectedParameters`.
            if (this.selectedParameters != null && this.selectedParameters.Count == 2)
            {
                this.SaveSelectedParameters(defaultParameters);

                // If loading returns null, nothing is appended and the list keeps only its
                // existing two names.
                var SelParameters = LoadSelectedParameters();
                List<string> colSel = new List<string>();
                if (SelParameters != null)
                {
                    colSel = new List<string>(from item in SelParameters select item.Name);
                    // Loaded names are appended after the existing entries in file order. For
                    // example, existing [A, B] plus loaded [C, D] gives [A, B, C, D].
                    this.selectedParameters.AddRange(colSel);
                }
            }

            bidBrowser.Init(
                commandData,
                _dataTable,
                selectedParameters,
                controler);

            return true;
        }


        /// <summary>
        /// Shows a category dialog when no elements are given, then builds the table with the
        /// grouping-parameter callback `AddBidGoupingParameters`.
        /// </summary>
        public virtual bool Init(
            ExternalCommandData commandData,
            List<Document> allDocuments,
            List<ElementInfoCS> elements,
            HashSet<ElementInfoCS> selectedElements,
            SelectCategoryModify2 form)
        {
            this.commandData = commandData;

            this.selectedElements = selectedElements;

            this.allParameters = new Dictionary<string, ParameterInfo>();
            this.hiddenColumns = new HashSet<string>();

            // All potential something in that dictionary available for existing parameters.
            this.commonParameters = new Dictionary<string, ParameterInfo>(this.allParameters);

            // Convert data from element to table
            Common.ElementsToDataTable elementsToTable = new ElementsToDataTable(false);

            // Only an empty element list triggers the dialog; a non-empty list is used as given.
            if (elements.Count == 0)
            {
                // A caller-supplied form is reused; otherwise a new dialog is created from
                // `commandData`.
                if (form == null)
                {
                    form = new SelectCategoryModify2(commandData);
                }
                form.ShowDialog();

                // Any result other than OK cancels the whole Init with false before any table is
                // built.
                if (form.DialogResult == DialogResult.OK)
                {
                    // `elements` is not a ref parameter, so this reassignment is local. The
                    // caller's list stays as it was, but `selectedElements` receives each chosen
                    // element.
                    elements = form.CategoryElements;
                    foreach (ElementInfoCS elem in elements)
                    {
                        selectedElements.Add(elem);
                    }
                }
                else
                {
                    return false;
                }
            }

            // store the categories names, if there's more than one type of category selected
            CategoryNames.Clear();
            // Collects distinct category names; the HashSet drops repeats, so two doors and a wall
            // give the set {Doors, Walls}.
            for (int i = 0; i < elements.Count; i++)
            {
                CategoryNames.Add(elements[i].Category);
            }

            // One category such as "Doors" gives `CategoryName` " - Doors". With zero names
            // neither branch runs, and `CategoryName` and `_isMultipleCategories` keep their
            // previous values.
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

            // Both dictionaries go by ref, so `BuildTable` may replace the instances created
            // above.
            _dataTable = elementsToTable.BuildTable(
                elements,
                hiddenColumns,
                ref allParameters,
                ref commonParameters,
                allDocuments, AddBidGoupingParameters);

            if (_dataTable == null)
            {
                return false;
            }

            bidBrowser.Init(
                commandData,
                _dataTable,
                selectedParameters,
                controler);

            return true;
        }

        /// <summary>
        /// Category-driven setup: prompts for or derives categories, points `controler` at the
        /// matching files, and extracts elements from `allDocuments`. It then builds the table and
        /// creates the element manager on first use. `selectedCategory` returns the single
        /// category's name or `Default_Global`.
        /// </summary>
        public virtual bool Init(
            ExternalCommandData commandData,
            List<Document> allDocuments,
            List<ElementInfoCS> elements,
            HashSet<ElementInfoCS> selectedElements,
            HashSet<int> categoryIds,
            bool temp, ref string selectedCategory, bool useModlessBem = false)
        {
            // Created lazily so the categories picked in an earlier call survive and can be
            // offered as preselection.
            if (_selectedCategories == null)
            {
                _selectedCategories = new List<Category>();
            }

            // `_allElements` holds the same list instance as `elements`, so the Clear below and
            // the later extraction change it too.
            _allElements = elements;
            _allDocuments = allDocuments;

            this.commandData = commandData;

            this.selectedElements = selectedElements;

            this.allParameters = new Dictionary<string, ParameterInfo>();
            this.hiddenColumns = new HashSet<string>();

            // All potential something in that dictionary available for existing parameters.
            this.commonParameters = new Dictionary<string, ParameterInfo>(this.allParameters);
            // Recreated each call; `BuildTable` gets it by ref and may fill or replace it.
            this.groupingParameters = new Dictionary<string, ParameterInfo>();

            // Convert data from element to table
            Common.ElementsToDataTable elementsToTable = new ElementsToDataTable(false);

            // Partial loading empties the caller's list on purpose, which forces the category
            // selection branch below.
            if (LoadOptions == Tallenex.Revit.LE.Extentions.Common.Enums.Modify2LoadOptions.Partial)
                elements.Clear();


            if (elements.Count == 0)
            {

                // The grid gets the current controller before any dialog runs; it is replaced once
                // the categories are known.
                bidBrowser._controler = controler;


                // Hides any progress window still showing so the category dialog is not covered.
                if (Progress.IsShown) { Progress.Hide(); }//hide the progressbar, when clicking update button

                List<Category> selectedCats = null;
                bool result = false;
                string savFile = null;
                Modify2.Controllers.SortFilterSerialization2 SortFilter = null;

                //Load Stats
                if (LoadOptions == Tallenex.Revit.LE.Extentions.Common.Enums.Modify2LoadOptions.Partial)
                {

                    // Any exception in this block is swallowed. `result` and `selectedCats` keep
                    // whatever they held when it happened, and if the prompt never returned,
                    // `result` stays false and Init returns false below.
                    try
                    {


                        #region New Multi Cat configuration form controller

                        // The Partial dialog also gets the host form's configuration controller
                        // and the last chosen categories, so saved configurations can be picked.
                        Tallenex.Revit.LE.Extentions.BID.ModifyElementsCategories selectCategoryWithConfigurationForm = new Tallenex.Revit.LE.Extentions.BID.ModifyElementsCategories(commandData.Application.ActiveUIDocument.Document);
                        selectCategoryWithConfigurationForm.categoryIds = categoryIds;
                        selectCategoryWithConfigurationForm.multiSelect = MultiSelect;
                        selectCategoryWithConfigurationForm.FormMultiConfigurationController = GetFormMultiConfigurationController();
                       
                        // Preselection is set only when earlier categories exist; an empty list
                        // leaves the dialog's default.
                        if (_selectedCategories != null && _selectedCategories.Count > 0)
                        {
                            selectCategoryWithConfigurationForm.preselectedCategories = _selectedCategories;
                        }
                        
                        // The prompt's return value decides later whether to continue; the chosen
                        // categories are read from the form afterwards.
                        result = selectCategoryWithConfigurationForm.PromptSelectCategoryWithCategoryGroupingTabs();
                        selectedCats = selectCategoryWithConfigurationForm.selectedCategories;

                        #endregion

                        // The saved configuration name comes from the dialog's selected value. An
                        // empty name tells the hosting `MODIFY2_TEST` form to set its load options
                        // to Undefined.
                        savFile = selectCategoryWithConfigurationForm.SavedConfiguration.SelectedValue.ToString();

                        if (string.IsNullOrEmpty(savFile))
                        {
                            MODIFY2_TEST mthis = this.FindForm() as MODIFY2_TEST;
                            if ((mthis) != null)
                            {
                                mthis.SetLoadOptions(Tallenex.Revit.LE.Extentions.Common.Enums.Modify2LoadOptions.Undefined);
                            }
                        }
                        else
                        {
                            // copy custom category config from temp directory to permanent directory
                            string savetodir = selectCategoryWithConfigurationForm.FormMultiConfigurationController._multiCategoryName;
                            // One category such as "Walls" makes "Walls" the target folder;
                            // several categories use the controller's `_multiCategoryName`.
                            if (selectedCats.Count == 1)
                            {
                                savetodir = selectedCats[0].Name;
                            }
                            // Copies the chosen configuration files, then reads the sort/filter
                            // settings from the target folder and the configuration name plus
                            // ".xml"; `SortFilter` stays null when no configuration name was
                            // given.
                            selectCategoryWithConfigurationForm.FormMultiConfigurationController.CopyConfigurationFiles(savetodir, savFile);

                            //Get Sort or filter configuration
                            SortFilter = selectCategoryWithConfigurationForm.FormMultiConfigurationController.SortFilterController.Deserialize(savetodir, savFile + ".xml");
                            try
                            { //to ensure we dont apply configuration from selection a second time.
                                selectCategoryWithConfigurationForm.FormMultiConfigurationController.SortFilterController.FromSelection = false;
                            }
                            catch
                            {
                            }
                        }
                    }
                    catch
                    {
                    }

                    // Clear the variable - selectedCategory qich is set to contain all the elements, so that it does not load again on load parameters
                    _selectedCategories.Clear();

                }
                // if the categoryIds is having only one cat, then no need to show dialog
                else if (categoryIds != null && categoryIds.Count == 1)
                {
                    // With exactly one category id there is no dialog: the id is cast to
                    // `BuiltInCategory` and looked up in the active document's categories, so ids
                    // must be built-in category values.
                    int singleElementId = categoryIds.FirstOrDefault();
                    List<Category> dummyCatList = new List<Category>();
                    dummyCatList.Add(commandData.Application.ActiveUIDocument.Document.Settings.Categories.get_Item((BuiltInCategory)(categoryIds.FirstOrDefault())));

                    selectedCats = dummyCatList;
                    result = true;
                }
                else
                {
                  
                    // Plain selection dialog with no configuration controller and no preselection,
                    // so `SortFilter` remains null on this path.
                    Tallenex.Revit.LE.Extentions.BID.ModifyElementsCategories selectCategoryWithConfigurationForm = new Tallenex.Revit.LE.Extentions.BID.ModifyElementsCategories(commandData.Application.ActiveUIDocument.Document);
                    selectCategoryWithConfigurationForm.categoryIds = categoryIds;
                    selectCategoryWithConfigurationForm.multiSelect = MultiSelect;
                    result = selectCategoryWithConfigurationForm.PromptSelectCategoryWithCategoryGroupingTabs();
                    selectedCats = selectCategoryWithConfigurationForm.selectedCategories;
                }

                //Did we select a category
                if (result)
                {
                    // In Partial mode `_selectedCategories` was cleared just before, so a single
                    // category becomes its only entry. Otherwise the new category is appended.
                    // Several or zero categories replace the list and report `Default_Global`.
                    if (selectedCats.Count == 1)
                    {
                        Category selectedCategoryItem = selectedCats.First<Category>();
                        selectedCategory = selectedCategoryItem.Name;
                        _selectedCategories.Add(selectedCategoryItem);
                    }
                    else
                    {
                        _selectedCategories = selectedCats;
                        selectedCategory = Tallenex.Revit.LE.Extentions.GlobalConstantsBid.Default_Global;
                    }


                    // Extraction runs only with at least one category; an accepted but empty
                    // selection skips it and continues with an empty element list.
                    if (selectedCats.Count > 0)
                    {
                        // An existing `ElementInfoControlerModify2` is re-pointed with Init
                        // instead of being recreated.
                        ElementInfoControlerModify2 controler = this.controler as ElementInfoControlerModify2;
                        if (controler == null)
                        {
                            // With category "Doors" the controller gets "grouping_sp_Doors.xml"
                            // and "sp_Doors.xml"; with several categories the `Default_Global`
                            // name takes the category's place.
                            this.controler = new ElementInfoControlerModify2(groupingFilePreffix + selectedParametersFilePreffix + selectedCategory + ".xml", selectedParametersFilePreffix + selectedCategory + ".xml", null);
                        }
                        else
                        {
                            controler.Init(groupingFilePreffix + selectedParametersFilePreffix + selectedCategory + ".xml", selectedParametersFilePreffix + selectedCategory + ".xml");                            
                        }
                        
                        bidBrowser._controler = this.controler;
                        // Appends the collected instances to `elements` by ref and applies
                        // `SortFilter` when it has row filters.
                        ExtraxtElements(commandData, ref elements, allDocuments, selectedCats, SortFilter);

                        // Reloads the selected parameter names from the same "sp_" file the
                        // controller was given.
                        RefreshSelectedParameters(selectedParametersFilePreffix + selectedCategory + ".xml");


                        foreach (ElementInfoCS elem in elements)
                        {
                            selectedElements.Add(elem);
                        }

                    }

                    // Progress is shown after a successful selection; on cancel it is hidden and
                    // Init returns false with nothing built.
                    Progress.Show(false);
                }
                else
                {
                    if (Progress.IsShown) Progress.Hide();
                    return false;
                }


            }


            // Add special parameters, otherwise they are not selected when loaded from a sp_ file.
            this._selectedParametersInfoList = LoadSelectedParameters();
            // Saved names become the column list when a file was found.
            if (_selectedParametersInfoList != null)
            {
                this.selectedParameters = new List<string>(from item in _selectedParametersInfoList select item.Name);
            }
            else
            {
                // With no saved selection, default columns are created and saved at once, so the
                // next load finds a file instead of starting from defaults again.
                _selectedParametersInfoList = this.DefaultColumnsInitialization(_selectedParametersInfoList);
                // We need to save it as much as probably it is the first door and in this case if we need more data than 5 BidBrowser also crashes
                this.SaveSelectedParameters(_selectedParametersInfoList);

                this.selectedParameters = new List<string>(from item in _selectedParametersInfoList select item.Name);
            }


            AddSpecialColumns();

            // store the categories names, if there's more than one type of category selected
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

            // This form of `BuildTable` also takes `groupingParameters` by ref, so grouping
            // columns can be collected alongside the other parameters.
            _dataTable = elementsToTable.BuildTable(
                elements,
                hiddenColumns,
                ref allParameters,
                ref commonParameters,
                allDocuments, false, true, ref groupingParameters);

            if (_dataTable == null)
            {
                return false;
            }

            // Unlike the simpler overloads, the grid also receives the element list and documents.
            bidBrowser.Init(
                commandData, _dataTable, selectedParameters,
                controler,
                elements, allDocuments);

            // After the grid finishes configuring, `FillMoreElementInfoIfNeeded` is run on it.
            bidBrowser.AfterConfigure += new EventHandler(bidBrowser.FillMoreElementInfoIfNeeded);

            // The manager is created only while `_bem` is null. A later call keeps the first one,
            // even if `useModlessBem` changes.
            if (this._bem == null)
            {
                // The default manager needs only the grid, the hidden-element key, `commandData`
                // and `pnDynamicSection`. The modeless variant also gets the component display
                // name and the modeless task executor.
                if (!useModlessBem)
                {
                    _bem = new BidBrowserElementManagerModify2(bidBrowser, "AGAElementHid", commandData, pnDynamicSection);
                }
                else
                {
                    _bem = new Tallenex.Revit.LE.Extentions.Utilities.InterFerenceCheck_BidBrowserElementManager(bidBrowser, "AGAElementHid", commandData, pnDynamicSection, Tallenex.Revit.LE.Extentions.Common.ConfigAppDomain.GetComponentDisplayName(), Tallenex.Revit.LE.Extentions.Common.ConfigAppDomain.GetModellesTaskExecutor());
                }
                _bem.GenerateElementSelectionFunction();
                try
                {
                    // Restores the dynamic section box checkbox from the session value; any
                    // failure here is ignored.
                    _bem.CheckBoxDynamicSectionBox.Checked = dynamicCheckboxCheckedSessionVar;
                }
                catch { }

            }
            return true;
        }




        /// <summary>
        /// Collects the elements of the selected categories from all documents
        /// </summary>
        /// <param name="commandData"></param>
        /// <param name="elements"></param>
        /// <param name="allDocuments"></param>
        /// <param name="selectedCats"></param>
        public void ExtraxtElements(ExternalCommandData commandData, ref List<ElementInfoCS> elements, List<Document> allDocuments, List<Category> selectedCats, Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers.SortFilterSerialization2 SortFilter)
        {
            // Field groups are read once from the grid before the loops, so every element is
            // initialized with the same groups.
            ElementInfoCS.ElementFieldGroups _currentFieldGroups = bidBrowser.GetSelectedGroups();



            // Loops per category, then per document; two categories and three documents give six
            // collectors, and results are appended in that order.
            foreach (Category cat in selectedCats)
            {
                foreach (Document allDocumentsItem in allDocuments)
                {
                    FilteredElementCollector collector = new FilteredElementCollector(allDocumentsItem);

                    // Only instances are collected; element types of the category are skipped.
                    foreach (Element elem in collector.OfCategoryId(cat.Id).WhereElementIsNotElementType())
                    {

                        // Each new element's fields are filled for the selected groups, with
                        // `allDocuments` passed in for lookups.
                        ElementInfoCS element = new ElementInfoCS(elem, false);

                        element.InitalizeFieldsByGroups(elem, allDocuments, false, _currentFieldGroups);


                        // Elements from any document whose `PathName` differs from the active
                        // document's are marked `ReadOnly`.
                        if (commandData.Application.ActiveUIDocument.Document.PathName != allDocumentsItem.PathName)
                        {
                            element.ReadOnly = true;
                        }

                        // Filtering applies only when `SortFilter` has at least one row filter;
                        // otherwise every instance is kept. `elements` is never cleared here, so
                        // earlier entries stay.
                        if (SortFilter != null && SortFilter.RowFilter != null && SortFilter.RowFilter.Count > 0)
                        {
                            if (SortFilter.CheckElement(element))
                            {
                                elements.Add(element);
                            }
                        }
                        else
                        {
                            elements.Add(element);
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Returns the hosting `MODIFY2_TEST` form's configuration controller, or null when the
        /// control sits in another form.
        /// </summary>
        private Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers.MultiConfigurationController2 GetFormMultiConfigurationController()
        {
            
            try
            {
                MODIFY2_TEST mthis = this.FindForm() as MODIFY2_TEST;
                if ((mthis) != null)
                {
                    return mthis.FormMultiConfigurationController;
                }
            }
            catch (Exception ex)
            {
                 // Exceptions are logged through `DebugUtilities` and the method falls through to
                 // return null.
                 Utilities.DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }
        #endregion // Select and Show initial Data


        /// <summary>
        /// Interference variant: uses `elements` exactly as given, with no category prompt and no
        /// `LoadOptions` check, and passes the element and space dictionaries plus the run manager
        /// to the grid.
        /// </summary>
        public virtual bool Init(
            ExternalCommandData commandData,
            Dictionary<Element, List<Element>> elementsDictionary,
            List<Document> allDocuments,
            List<ElementInfoCS> elements,
            HashSet<ElementInfoCS> selectedElements,
            HashSet<int> categoryIds,
            bool temp, ref string selectedCategory,
            Dictionary<int, int> elementSpaceDictionary, Tallenex.Revit.LE.Extentions.Utilities.InterferenceCheckInterferenceRun.I_InterferenceRun InterferenceRunManager)
        {

            // A fresh empty category list on every call, unlike the lazy creation in the
            // category-driven overload.
            _selectedCategories = new List<Category>();
            _allElements = elements;
            _allDocuments = allDocuments;


            this.commandData = commandData;

            this.selectedElements = selectedElements;

            this.allParameters = new Dictionary<string, ParameterInfo>();
            this.hiddenColumns = new HashSet<string>();

            // All potential something in that dictionary available for existing parameters.
            this.commonParameters = new Dictionary<string, ParameterInfo>(this.allParameters);
            this.groupingParameters = new Dictionary<string, ParameterInfo>();

            // Convert data from element to table
            Common.ElementsToDataTable elementsToTable = new ElementsToDataTable(false);



            // Same load-or-create-defaults sequence as the category-driven overload: a missing
            // selection is replaced by defaults and saved before use.
            _selectedParametersInfoList = LoadSelectedParameters();
            if (_selectedParametersInfoList != null)
            {
                this.selectedParameters = new List<string>(from item in _selectedParametersInfoList select item.Name);
            }
            else
            {
                _selectedParametersInfoList = this.DefaultColumnsInitialization(_selectedParametersInfoList);
                this.SaveSelectedParameters(_selectedParametersInfoList);


                this.selectedParameters = new List<string>(from item in _selectedParametersInfoList select item.Name);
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

            // Built with grouping parameters by ref, matching the category-driven overload.
            _dataTable = elementsToTable.BuildTable(
                elements,
                hiddenColumns,
                ref allParameters,
                ref commonParameters,
                allDocuments, false, true, ref groupingParameters);

            if (_dataTable == null)
            {
                return false;
            }

            // The grid gets the element dictionary, space mapping and interference run manager
            // along with the table and documents.
            bidBrowser.Init(
                commandData, _dataTable, selectedParameters,
                controler,
                elements, elementsDictionary, allDocuments, elementSpaceDictionary, InterferenceRunManager);


            bidBrowser.AfterConfigure += new EventHandler(bidBrowser.FillMoreElementInfoIfNeeded);

            // `_bem` is created only when null and is always the interference manager here; a
            // manager from an earlier Init is kept.
            if (this._bem == null)
            {
                _bem = new Tallenex.Revit.LE.Extentions.Utilities.InterFerenceCheck_BidBrowserElementManager(bidBrowser, "AGAElementHid", commandData, pnDynamicSection, Tallenex.Revit.LE.Extentions.Common.ConfigAppDomain.GetComponentDisplayName(), Tallenex.Revit.LE.Extentions.Common.ConfigAppDomain.GetModellesTaskExecutor());
                _bem.GenerateElementSelectionFunction();
            }
            return true;
        }




        /// <summary>
        /// Table-based interference variant: like the overload above, but it uses
        /// `InitIntersection` and also hands relation and additional-info tables to the grid.
        /// </summary>
        public virtual bool Init(
            ExternalCommandData commandData,
            Dictionary<Element, List<Element>> elementsDictionary,
            List<Document> allDocuments,
            List<ElementInfoCS> elements,
            HashSet<ElementInfoCS> selectedElements,
            HashSet<int> categoryIds,
            bool temp, ref string selectedCategory,
            Dictionary<int, int> elementSpaceDictionary, Tallenex.Revit.LE.Extentions.Common.InterferenceCheck.WithTable.I_InterferenceRun InterferenceRunManager, System.Data.DataTable ElementRelations, System.Data.DataTable AditionalInfo)
        {

            // Resets the categories to an empty list and stores the given elements and documents
            // for later use.
            _selectedCategories = new List<Category>();
            _allElements = elements;
            _allDocuments = allDocuments;


            this.commandData = commandData;

            this.selectedElements = selectedElements;

            this.allParameters = new Dictionary<string, ParameterInfo>();
            this.hiddenColumns = new HashSet<string>();

            // All potential something in that dictionary available for existing parameters.
            this.commonParameters = new Dictionary<string, ParameterInfo>(this.allParameters);
            this.groupingParameters = new Dictionary<string, ParameterInfo>();

            // Convert data from element to table
            Common.ElementsToDataTable elementsToTable = new ElementsToDataTable(false);


            _selectedParametersInfoList = LoadSelectedParameters();
            if (_selectedParametersInfoList != null)
            {
                this.selectedParameters = new List<string>(from item in _selectedParametersInfoList select item.Name);
            }
            else
            {
                _selectedParametersInfoList = this.DefaultColumnsInitialization(_selectedParametersInfoList);
                this.SaveSelectedParameters(_selectedParametersInfoList);


                this.selectedParameters = new List<string>(from item in _selectedParametersInfoList select item.Name);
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

            _dataTable = elementsToTable.BuildTable(
                elements,
                hiddenColumns,
                ref allParameters,
                ref commonParameters,
                allDocuments, false, true, ref groupingParameters);

            if (_dataTable == null)
            {
                return false;
            }

            // The table goes by ref, so `AddUniqueIDandRemoveDublicatedRows` may replace
            // `_dataTable` before the grid sees it.
            AddUniqueIDandRemoveDublicatedRows(ref _dataTable);


            // Both tables are set on the grid before `InitIntersection` is called.
            bidBrowser.ElementRelations = ElementRelations;
            bidBrowser.AdditionalInfo = AditionalInfo;


            // The grid receives the active document rather than `allDocuments`, with null for two
            // of its arguments.
            bidBrowser.InitIntersection(
                commandData, _dataTable, selectedParameters,
                controler,
                commandData.Application.ActiveUIDocument.Document, null, elementsDictionary, elementSpaceDictionary, InterferenceRunManager, null);






            bidBrowser.AfterConfigure += new EventHandler(bidBrowser.FillMoreElementInfoIfNeeded);

            if (this._bem == null)
            {
                // As in the overload above, the interference manager is created only when `_bem`
                // is still null.
                _bem = new Tallenex.Revit.LE.Extentions.Utilities.InterFerenceCheck_BidBrowserElementManager(bidBrowser, "AGAElementHid", commandData, pnDynamicSection, Tallenex.Revit.LE.Extentions.Common.ConfigAppDomain.GetComponentDisplayName(), Tallenex.Revit.LE.Extentions.Common.ConfigAppDomain.GetModellesTaskExecutor());
                _bem.GenerateElementSelectionFunction();
            }
            return true;
        }

    }
}
