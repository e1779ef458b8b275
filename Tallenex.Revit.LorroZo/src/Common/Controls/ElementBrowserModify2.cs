/*
 * Loads Revit elements into the bid browser grid and sets up the element manager that links grid
 * rows to the model. The first Init overload can ask the user for categories, and in partial mode
 * for a saved sort/filter configuration. It then collects matching elements from every document
 * through ExtraxtElements and runs the tail shared by all loading overloads: load or create the
 * saved column list, build a DataTable with ElementsToDataTable, hand it to bidBrowser and create
 * _bem once. The two interference overloads skip the prompt and show prepared elements with their
 * maps; the table-based one also drops rows that repeat an element's UniqueId. The string overload
 * wires buttons and event handlers on bidBrowser and sets a fallback controler, which the loading
 * overloads pass to the browser.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Revit.LorroZo.Common.Controls.Modify2.Controllers;
using System.Data;
using Tallenex.Revit.LorroZo.BID;
using Autodesk.Revit.DB.Architecture;
using Tallenex.Revit.LorroZo.Common.Enums;
using Tallenex.Revit.UnitUtilitiesLD;
using System.Windows.Forms;
using Tallenex.Mui;
using BIDButton = Tallenex.SharedWin.Mui.Button;
using Tallenex.SharedWin.Mui;
using Tallenex.Revit.LorroZo.Utilities;
using Autodesk.Revit.DB.Electrical;
using Tallenex.Revit.LorroZo.Statistics.Counters;
using Tallenex.Revit.LorroZo.Common.Controls.BidController;

using Tallenex.Products;
using Tallenex.NetworkLicence;
using static Tallenex.NetworkLicence.Logic.Configuration;
using Tallenex.SharedWin;
using Tallenex.Gui.Forms;
using System.Security.Cryptography;
using Tallenex.Revit.LorroZo.BIDDataGrid2;
using Tallenex.Revit.LorroZo.Common.Grouping;
using Tallenex.Revit.LorroZo.Utilities.InterferenceCheckInterferenceRun;
using Tallenex.Revit.LorroZo.Common.InterferenceCheck.WithTable;

using static Tallenex.Revit.LorroZo.Common.Modify.Handlers.AC_BEM_AssignValues_ModifyDirective;
using Tallenex.Revit.LorroZo.Common.Controls.Modify2Classes.ModifyDirectives;
using System.CodeDom.Compiler;
using Tallenex.SharedWin.Drawing;
using System.Drawing.Text;
using Tallenex.Revit.LorroZo.Common.Revit.CustomRows;
using Tallenex.Revit.LorroZo.Common.Forms;

namespace Tallenex.Revit.LorroZo.Common.Controls
{
    public partial class ElementBrowserModify2 : UserControl
    {
        /// <summary>
        /// Returns false when the user cancels, picks no category, or the table cannot be built,
        /// and true once the grid and element manager are ready. An empty elements list triggers
        /// category selection and extraction; a non-empty one is shown as given. selectedCategory
        /// is written back to the caller: the single chosen category's name, or
        /// GlobalConstantsBid.Default_Global for several. That value also names the settings files.
        /// </summary>
        public virtual bool Init(ExternalCommandData commandData, List<Document> allDocuments,
            List<ElementInfoCS> elements, 
            HashSet<
                ElementInfoCS> selectedElements,
            HashSet<int> categoryIds, bool temp, 
            ref string selectedCategory, bool useModlessBem = false)
        {
            // _selectedCategories is kept between calls, so a later partial load can preselect the
            // previous choice in the category dialog.
            if (_selectedCategories == null)
            {
                _selectedCategories = new List<Category>();
            }

            // The list is stored by reference, so elements that extraction adds to it below are
            // also seen through _allElements.
            _allElements = elements;

            _allDocuments = allDocuments;
            this.commandData = commandData;
            
            this.selectedElements = selectedElements;
            allParameters = new Dictionary<string, ParameterInfo>();
            hiddenColumns = new HashSet<string>();
            commonParameters = new Dictionary<string, ParameterInfo>(allParameters);
            groupingParameters = new Dictionary<string, ParameterInfo>();
            ElementsToDataTable elementsToDataTable = new ElementsToDataTable(false);

            // Partial loading always starts over. Emptying the caller's list forces the selection
            // branch below, which fills that same list again.
            if (LoadOptions == Modify2LoadOptions.Partial)
            {
                elements.Clear();
            }

            if (elements.Count == 0)
            {
                // The current controller is attached before any dialog opens, so the browser
                // already has it if this call returns early.
                bidBrowser._controler = controler;

                if (Tallenex.Gui.Forms.Progress.IsShown)
                {
                    Tallenex.Gui.Forms.Progress.Hide();
                }

                // Stays null unless a branch below fills it; IsSelectCategorySuccess decides
                // whether it is read.
                List<Category> selectedCats = null;
                bool IsSelectCategorySuccess = false;

                // form configuration
                string configurationFilePath = null;
                // Remains null when no saved configuration is chosen, and ExtraxtElements then
                // keeps every element.
                SortFilterSerialization2 configuration = null;

                if (LoadOptions == Modify2LoadOptions.Partial)
                {
                    // Exceptions in the dialog flow are swallowed. If one happens after the dialog
                    // has returned, for example when no saved configuration is selected and
                    // SelectedValue is null, IsSelectCategorySuccess and selectedCats are already
                    // set. The load then continues with those categories and an unfiltered
                    // configuration.
                    try
                    {
                        ModifyElementsCategories form_ece_mec = new ModifyElementsCategories(commandData.Application.ActiveUIDocument.Document);
                        form_ece_mec.categoryIds = categoryIds;
                        form_ece_mec.multiSelect = MultiSelect;
                        // The host form's configuration controller is shared with the dialog so
                        // that saved configurations are read through it; it is null when this
                        // control does not sit on a MODIFY2_TEST form.
                        form_ece_mec.FormMultiConfigurationController = GetFormMultiConfigurationController(); ;
                        if (_selectedCategories != null && _selectedCategories.Count > 0)
                        {
                            form_ece_mec.preselectedCategories = _selectedCategories;
                        }
                        IsSelectCategorySuccess = form_ece_mec.PromptSelectCategoryWithCategoryGroupingTabs();
                        selectedCats = form_ece_mec.selectedCategories;

                        // get configuration
                        configurationFilePath = form_ece_mec.SavedConfiguration.SelectedValue.ToString();

                        // An empty path means the load goes on without a saved configuration, and
                        // the host form's load option is reset to Undefined.
                        if (string.IsNullOrEmpty(configurationFilePath))
                        {
                            MODIFY2_TEST m2Form = this.FindForm() as MODIFY2_TEST;
                            if (m2Form != null)
                            {
                                m2Form.SetLoadOptions(Modify2LoadOptions.Undefined);
                            }
                        }
                        else
                        {
                            #region deserialize configuration and move files to working directory 

                            // get configuration's name
                            string configurationName = form_ece_mec.FormMultiConfigurationController._multiCategoryName; // folder name
                            // Several categories use the controller's multi-category name as the
                            // folder. With exactly one category its name is used instead, e.g.
                            // choosing only Walls gives the folder Walls.
                            if (selectedCats.Count == 1)
                            {
                                configurationName = selectedCats[0].Name;
                            }

                            // move configurations's file to proper working directory
                            form_ece_mec.FormMultiConfigurationController.CopyConfigurationFiles(configurationName, configurationFilePath);

                            // deserialize configuration and copy file to working directory
                            configuration = form_ece_mec.FormMultiConfigurationController.SortFilterController.Deserialize(configurationName, configurationFilePath + ".xml");
                            #endregion

                            // this is open mode, not selection mode
                            try
                            {
                                // The configuration is being opened here, not taken from a
                                // selection, so FromSelection is turned off; failures while
                                // setting it are ignored.
                                form_ece_mec.FormMultiConfigurationController.SortFilterController.FromSelection = false;
                            }
                            catch { }
                        }
                    }
                    catch { }
                    
                    // Cleared after the dialog has used it for preselection, so the categories
                    // added below replace the earlier choice instead of extending it.
                    _selectedCategories.Clear();
                    
                }
                else if (categoryIds != null && categoryIds.Count == 1) // << option category selected first
                {
                    // With exactly one id the dialog is skipped. The id is cast to BuiltInCategory
                    // and looked up in the active document's category settings, and the selection
                    // counts as successful.
                    int categoryId = (int)categoryIds.FirstOrDefault();
                    List<Category> selectedCatsCollection = new List<Category>();
                    selectedCatsCollection.Add(commandData.Application.ActiveUIDocument.Document.Settings.Categories[(BuiltInCategory)categoryIds.FirstOrDefault()]);
                    selectedCats = selectedCatsCollection;
                    IsSelectCategorySuccess = true;
                }
                else  // << MultiSelection radio button has to be checked, so categories are selected
                {
                    // With several ids or none, the user chooses in the category dialog;
                    // categoryIds and MultiSelect are passed on to it.
                    ModifyElementsCategories form_ece_mec = new ModifyElementsCategories(commandData.Application.ActiveUIDocument.Document);
                    form_ece_mec.categoryIds = categoryIds;
                    form_ece_mec.multiSelect = MultiSelect;
                    IsSelectCategorySuccess = form_ece_mec.PromptSelectCategoryWithCategoryGroupingTabs();
                    selectedCats = form_ece_mec.selectedCategories;
                }

                if (IsSelectCategorySuccess == true)
                {


                    // One category: its name becomes selectedCategory and it is appended to
                    // _selectedCategories. Several: the list object itself is taken over and
                    // selectedCategory becomes the global default name.
                    if (selectedCats.Count == 1)
                    {
                        Category category = selectedCats.First();
                        selectedCategory = category.Name;
                        _selectedCategories.Add(category);
                    }
                    else
                    {
                        _selectedCategories = selectedCats;
                        selectedCategory = GlobalConstantsBid.Default_Global;
                    }

                    if (selectedCats.Count > 0)
                    {
                        ElementInfoControlerModify2 controlerModify2 = controler as ElementInfoControlerModify2;

                        // The settings file names come from the prefixes plus selectedCategory.
                        // With Walls the parameter file is selectedParametersFilePreffix +
                        // Walls.xml, and the grouping file puts groupingFilePreffix in front of
                        // that name. An existing ElementInfoControlerModify2 is reinitialised with
                        // these names; any other controller, or none, is replaced by a new one.
                        if (controlerModify2 == null)
                            controler = new ElementInfoControlerModify2(
                                                 groupingFilePreffix + selectedParametersFilePreffix + selectedCategory + ".xml",
                                                 selectedParametersFilePreffix + selectedCategory + ".xml",
                                                 null);
                        else
                            controlerModify2.Init(groupingFilePreffix + selectedParametersFilePreffix + selectedCategory + ".xml",
                                                  selectedParametersFilePreffix + selectedCategory + ".xml");

                        // attach controller to bid browser
                        bidBrowser._controler = controler;

                        // Fills the caller's list in place and applies the row filter of a loaded
                        // configuration, if there is one.
                        ExtraxtElements(commandData, ref elements, allDocuments, selectedCats, configuration);

                        // The column choice is reloaded from the file that matches the category
                        // just chosen.
                        RefreshSelectedParameters(selectedParametersFilePreffix + selectedCategory + ".xml");

                        // Every extracted element starts out selected.
                        foreach (var elementInfo in elements)
                        {
                            selectedElements.Add(elementInfo);
                        }
                    }
                    else
                    {

                        if (Tallenex.Gui.Forms.Progress.IsShown)
                        {
                            Tallenex.Gui.Forms.Progress.Hide();
                        }

                        return false;
                    }

                    // Progress is shown again only after a successful selection. Both failure
                    // paths hide it and return false before the grid is touched.
                    Tallenex.Gui.Forms.Progress.Show(false);
                }
                else
                {
                    if (Tallenex.Gui.Forms.Progress.IsShown)
                    {
                        Tallenex.Gui.Forms.Progress.Hide();
                    }

                    return false;
                }
            }

            // A null result means no saved column list exists yet. Defaults are then built and
            // saved at once, so the next load finds them.
            _selectedParametersInfoList = LoadSelectedParameters();
            if (_selectedParametersInfoList != null)
            {
                selectedParameters = new List<string>(from p in _selectedParametersInfoList select p.Name);
            }
            else
            {
                _selectedParametersInfoList = DefaultColumnsInitialization(_selectedParametersInfoList);
                SaveSelectedParameters(_selectedParametersInfoList);
                selectedParameters = new List<string>(from p in _selectedParametersInfoList select p.Name);
            }

            AddSpecialColumns();

            // CategoryNames is not reset here, so entries from earlier Init calls still count.
            // Exactly one entry gives a caption suffix of a dash and that category; more than one
            // clears the suffix and marks the view as multi-category. With none, both keep their
            // previous values.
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

            // hiddenColumns and the parameter dictionaries were all freshly emptied above, so
            // nothing from an earlier load reaches BuildTable. The dictionaries are passed by ref
            // so BuildTable can fill or replace them.
            _dataTable = elementsToDataTable.BuildTable(
                elements, hiddenColumns,
                ref allParameters, ref commonParameters, allDocuments,
                false, true, ref groupingParameters);

            if (_dataTable == null)
            {
                return false;
            }

            // The controller is cast to BidBrowserControler here, so a controller of any other
            // type makes this call throw InvalidCastException.
            bidBrowser.Init(commandData, _dataTable, selectedParameters, (BidBrowserControler)controler, elements, allDocuments);
             
            
            // Each call adds one more subscription, so after repeated Init calls
            // FillMoreElementInfoIfNeeded runs once per call on every configure.
            bidBrowser.AfterConfigure += new EventHandler(bidBrowser.FillMoreElementInfoIfNeeded);


            // The element manager is created only on the first Init that reaches this point, and
            // is reused afterwards. useModlessBem chooses the interference-check manager instead
            // of the standard one. Both are bound to bidBrowser, the hidden element column
            // AGAElementHid and pnDynamicSection.
            if (_bem == null)
            {
                if (!useModlessBem)
                    _bem = new BidBrowserElementManagerModify2(bidBrowser, "AGAElementHid", commandData, pnDynamicSection);
                else
                    _bem = new InterFerenceCheck_BidBrowserElementManager(bidBrowser, "AGAElementHid", commandData, pnDynamicSection, ConfigAppDomain.GetComponentDisplayName());
    
                _bem.GenerateElementSelectionFunction();
                try
                {
                    // Restores the dynamic section box checkbox from the session value; if that
                    // fails, the checkbox is left as it is.
                    _bem.CheckBoxDynamicSectionBox.Checked = dynamicCheckboxCheckedSessionVar;
                }
                catch { }
            }

            return true;
        }
        /// <summary>
        /// Appends to the list the caller passed. Elements are visited category by category, and
        /// within each category document by document. Only instances are taken, never element
        /// types.
        /// </summary>
        public void ExtraxtElements(ExternalCommandData commandData,
    ref List<ElementInfoCS> elements, List<Document> allDocuments,
    List<Category> selectedCats, SortFilterSerialization2 SortFilter)
        {
            // Field groups are read once from the browser, so every ElementInfoCS is initialised
            // with the same set of fields.
            ElementInfoCS.ElementFieldGroups groups = bidBrowser.GetSelectedGroups();
            foreach (Category selectedCat in selectedCats)
            {

                foreach (Document document in allDocuments)
                {

                    FilteredElementCollector fec = new FilteredElementCollector(document);

                    foreach (Element element in fec.OfCategoryId(selectedCat.Id).WhereElementIsNotElementType())
                    {

                        ElementInfoCS elementInfo = new ElementInfoCS(element, false);
                        elementInfo.InitalizeFieldsByGroups(element, allDocuments, false, groups);
                        // Elements from any document whose PathName differs from the active
                        // document's are marked read-only.
                        if (commandData.Application.ActiveUIDocument.Document.PathName != document.PathName)
                        {
                            elementInfo.ReadOnly = true;
                        }

                        // ignore instance if it doesn't match the row filter
                        if (SortFilter != null && SortFilter.RowFilter != null && SortFilter.RowFilter.Count > 0)
                        {

                            // A configuration with at least one row filter keeps only elements
                            // that pass CheckElement. With no configuration, or an empty filter,
                            // every element is kept.
                            if (SortFilter.CheckElement(elementInfo))
                            {
                                elements.Add(elementInfo);
                            }
                        }
                        else
                        {
                            elements.Add(elementInfo);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the host form's configuration controller. It returns null when this control is
        /// not on a MODIFY2_TEST form or the lookup throws; the exception is only logged.
        /// </summary>
        private MultiConfigurationController2 GetFormMultiConfigurationController()
        {
            try
            {
                MODIFY2_TEST m2Form = this.FindForm() as MODIFY2_TEST;
                if (m2Form != null)
                {
                    return m2Form.FormMultiConfigurationController;
                }
            }
            catch (Exception exexex)
            {
                DebugUtilities.WriteLine(" aaaa  ", exexex);
            }

            return null;
        }

        /// <summary>
        /// Interference overload: there is no category prompt and no extraction, and the given
        /// elements and maps are shown as passed. _selectedCategories is always replaced with an
        /// empty list, and the interference element manager is always used. Returns false only when
        /// the table cannot be built.
        /// </summary>
        public virtual bool Init(ExternalCommandData commandData,
            Dictionary<Element, List<Element>> elementsDictionary,
            List<Document> allDocuments,
            List<ElementInfoCS> elements,
            HashSet<ElementInfoCS> selectedElements,
            HashSet<int> categoryIds, bool temp,
            ref string selectedCategory,
            Dictionary<int,int> elementSpaceDictionary, 
            Tallenex.Revit.LorroZo.Utilities.InterferenceCheckInterferenceRun.I_InterferenceRun InterferenceRunManager)
        {
            _selectedCategories = new List<Category>();

            _allElements = elements;

            _allDocuments = allDocuments;
            this.commandData = commandData;
            this.selectedElements = selectedElements;
            allParameters = new Dictionary<string, ParameterInfo>();
            hiddenColumns = new HashSet<string>();
            commonParameters = new Dictionary<string, ParameterInfo>(allParameters);
            groupingParameters = new Dictionary<string, ParameterInfo>();
            ElementsToDataTable elementsToDataTable = new ElementsToDataTable(false);

            // Same load-or-create step for the column list as in the first overload, including
            // saving the defaults.
            _selectedParametersInfoList = LoadSelectedParameters();
            if (_selectedParametersInfoList != null)
            {
                selectedParameters = new List<string>(from p in _selectedParametersInfoList select p.Name);
            }
            else
            {
                _selectedParametersInfoList = DefaultColumnsInitialization(_selectedParametersInfoList);
                SaveSelectedParameters(_selectedParametersInfoList);
                selectedParameters = new List<string>(from p in _selectedParametersInfoList select p.Name);
            }

            AddSpecialColumns();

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

            _dataTable = elementsToDataTable.BuildTable(
                elements, hiddenColumns,
                ref allParameters, ref commonParameters, allDocuments,
                false, true, ref groupingParameters);

            if (_dataTable == null)
            {
                return false;
            }

                // Unlike the first overload, bidBrowser also receives elementsDictionary,
                // elementSpaceDictionary and the run manager.
                bidBrowser.Init(commandData, _dataTable, selectedParameters, (BidBrowserControler)controler, elements, elementsDictionary, allDocuments, elementSpaceDictionary, InterferenceRunManager);

            {
                // The braces only form a scope; the handler is still added again on every call.
                bidBrowser.AfterConfigure += new EventHandler(bidBrowser.FillMoreElementInfoIfNeeded);
            }

            if (_bem == null)
            {
                // Created once and reused afterwards. No session checkbox value is restored here,
                // unlike in the first overload.
                _bem = new InterFerenceCheck_BidBrowserElementManager(bidBrowser, "AGAElementHid", commandData, pnDynamicSection, ConfigAppDomain.GetComponentDisplayName());

                _bem.GenerateElementSelectionFunction();
            }

            return true;
        }
        /// <summary>
        /// WithTable
        /// </summary>
        public virtual bool Init(ExternalCommandData commandData,
    Dictionary<Element, List<Element>> elementsDictionary,
    List<Document> allDocuments,
    List<ElementInfoCS> elements,
    HashSet<ElementInfoCS> selectedElements,
    HashSet<int> categoryIds, bool temp,
    ref string selectedCategory,
    Dictionary<int, int> elementSpaceDictionary,
    Tallenex.Revit.LorroZo.Common.InterferenceCheck.WithTable.I_InterferenceRun InterferenceRunManager,
    DataTable ElementRelations,
    DataTable AditionalInfo)
        {
            // Table-based interference overload. It follows the same load steps as the previous
            // overload, removes rows that repeat an element, and gives the browser two extra
            // tables.
            _selectedCategories = new List<Category>();

            _allElements = elements;

            _allDocuments = allDocuments;
            this.commandData = commandData;
            this.selectedElements = selectedElements;
            allParameters = new Dictionary<string, ParameterInfo>();
            hiddenColumns = new HashSet<string>();
            commonParameters = new Dictionary<string, ParameterInfo>(allParameters);
            groupingParameters = new Dictionary<string, ParameterInfo>();
            ElementsToDataTable elementsToDataTable = new ElementsToDataTable(false);

            _selectedParametersInfoList = LoadSelectedParameters();
            if (_selectedParametersInfoList != null)
            {
                selectedParameters = new List<string>(from p in _selectedParametersInfoList select p.Name);
            }
            else
            {
                _selectedParametersInfoList = DefaultColumnsInitialization(_selectedParametersInfoList);
                SaveSelectedParameters(_selectedParametersInfoList);
                selectedParameters = new List<string>(from p in _selectedParametersInfoList select p.Name);
            }

            AddSpecialColumns();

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

            _dataTable = elementsToDataTable.BuildTable(
                elements, hiddenColumns,
                ref allParameters, ref commonParameters, allDocuments,
                false, true, ref groupingParameters);

            if (_dataTable == null)
            {
                return false;
            }
            // DODATO DA BI SE DODAO ID I OBRISALI DUPLIKATI
            AddUniqueIDandRemoveDublicatedRows(ref _dataTable);

            // Both tables are set on the browser before InitIntersection is called with the
            // de-duplicated table.
            bidBrowser.ElementRelations = ElementRelations;
            bidBrowser.AdditionalInfo = AditionalInfo;

            // The controller is passed without a cast, and the active document is passed
            // explicitly.
            bidBrowser.InitIntersection(commandData, _dataTable, selectedParameters, controler, commandData.Application.ActiveUIDocument.Document, null, elementsDictionary, elementSpaceDictionary, InterferenceRunManager, null);

            {
                bidBrowser.AfterConfigure += new EventHandler(bidBrowser.FillMoreElementInfoIfNeeded);
            }

            if (_bem == null)
            {
                _bem = new InterFerenceCheck_BidBrowserElementManager(bidBrowser, "AGAElementHid", commandData, pnDynamicSection, ConfigAppDomain.GetComponentDisplayName());

                _bem.GenerateElementSelectionFunction();
            }

            return true;
        }

        /// <summary>
        /// Adds a string UNIQUE_ID column filled from each row's element, then removes every later
        /// row whose UniqueId was already seen, keeping the first. For UniqueIds a, b, a, a in row
        /// order, rows one and two stay and rows three and four are removed. The table must not
        /// already have a UNIQUE_ID column, because adding a column with an existing name throws
        /// DuplicateNameException.
        /// </summary>
        public static void AddUniqueIDandRemoveDublicatedRows(ref DataTable dataTable)
        {

            dataTable.Columns.Add("UNIQUE_ID", typeof(string));

            foreach (DataRow row in dataTable.Rows)
            {
                try
                {

                    // A row whose AGAElementHid cell holds no ElementInfoCS keeps DBNull in
                    // UNIQUE_ID. Errors while reading the element are ignored for that row only.
                    ElementInfoCS elementInfoCS = row["AGAElementHid"] as ElementInfoCS;
                    if (elementInfoCS != null)
                        row["UNIQUE_ID"] = elementInfoCS.Element.UniqueId;
                }
                catch { }
            }


            Dictionary<string, List<DataRow>> dublicatedRows = new Dictionary<string, List<DataRow>>();
            HashSet<string> uniqueRows = new HashSet<string>();

            foreach (DataRow row in dataTable.Rows)
            {
                try
                {
                    // Casting DBNull to string throws and the catch skips the row. So rows without
                    // a UniqueId are never treated as duplicates and always stay.
                    string UID = (string)row["UNIQUE_ID"];

                    if (!string.IsNullOrEmpty(UID))
                    {

                        // The first row with a UID is only recorded; only later rows with the same
                        // UID are listed for removal.
                        if (!uniqueRows.Contains(UID))
                        {
                            uniqueRows.Add(UID);
                        }
                        else
                        {

                            if (!dublicatedRows.ContainsKey(UID))
                            {
                                dublicatedRows.Add(UID, new List<DataRow>());
                            }
                            dublicatedRows[UID].Add(row);

                        }
                    }
                }
                catch { }
            }

            // Rows are removed after the scan, because changing Rows while a foreach enumerates it
            // throws InvalidOperationException.
            if (dublicatedRows != null && dublicatedRows.Count > 0)
            {
                foreach (var dubRow in dublicatedRows)
                {
                    try
                    {
                        if (dubRow.Value != null && dubRow.Value.Count > 0)
                        {
                            foreach (var row in dubRow.Value)
                            {
                                dataTable.Rows.Remove(row);
                            }
                        }
                    }
                    catch { }


                }
            }
        }

        /// <summary>
        /// Lets the user pick categories from a grid dialog sorted by name. When categoryIds is
        /// given, only categories whose id is in it are offered. Returns true when at least one
        /// category ends up in selectedCats, and also sets _isMultipleCategories.
        /// </summary>
        private bool PromptSelectCategory(out List<Category> selectedCats,
            bool multiSelect = false, HashSet<int> categoryIds = null)
        {
            selectedCats = new List<Category>();

            // Maps display names to categories; the keys become the visible name column below.
            Dictionary<string, Category> ddcategories = ModifyElementsCategories.ChooseCategory(commandData);

            if (ddcategories != null && ddcategories.Count > 0
                && categoryIds != null && categoryIds.Count > 0)
            {

                            Dictionary<string, Category> ddcategories_updated = new Dictionary<string, Category>();


                            foreach (var item in ddcategories)
                            {
                                    // A category is kept only when it and its id are present and
                                    // the id's integer value is in categoryIds. With two ids in
                                    // categoryIds, at most those two categories remain.
                                    if(item.Value!=null && 
                                    item.Value.Id!=null && 
                                    categoryIds.Contains(item.Value.Id.IntegerValue))
                                    ddcategories_updated.Add(item.Key, item.Value);

                                
                            }

                

                if (ddcategories_updated != null && ddcategories_updated.Count > 0)
                {
                    ddcategories.Clear(); 
                    ddcategories = ddcategories_updated;
                }
                else
                {
                    // None of the requested ids matched. Each id is listed as its BuiltInCategory
                    // name, one per line after a dash; an id that is not a defined enum value
                    // prints as its number. The map is then emptied, so no dialog opens and false
                    // is returned.
                    string categoryNames = string.Empty;
                    foreach (var id in categoryIds)
                    {
                        BuiltInCategory builtInCategory = (BuiltInCategory)id;
                        categoryNames += " - " + builtInCategory + "\n";
                    }

                    MessageBox.Show(string.Format(
                        Localization.GetString("messageMissingCategories"),
                        categoryNames),
                        Localization.GetString("messageBoxCaptionMessage"),
                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                    ddcategories.Clear();
                }
            }

            if (ddcategories != null && ddcategories.Count > 0)
            {
                DataTable dt = new DataTable();

                // The Category object is kept in its own column so the selected row can return it
                // below; the name column is used for sorting.
                dt.Columns.Add("CategoryElement", typeof(Category));
                dt.Columns.Add("Category");
                dt.DefaultView.Sort = "Category";

                foreach (var item in ddcategories)
                {
                    dt.Rows.Add(item.Value, item.Key);
                }

                dt.DefaultView.Sort = "Category";

                System.GC.Collect();

                #region User form declaration

                string titleCaption = Localization.GetString("globalCaptionSelectCategories");
                string categoryCaption = Localization.GetString("globalCaptionCategory");

                FormShowData formShowData = new FormShowData(dt.DefaultView, titleCaption, DataGridViewSelectionMode.FullRowSelect,
                    new bool[2] { false, true }, new int[2] { 10, 300 },
                    new string[2] { "CategoryElement", categoryCaption });



                formShowData.EnableDoubleClick();
                // The grid's MultiSelect follows the multiSelect argument, so a single-select call
                // yields at most one row.
                formShowData.dataGrid.MultiSelect = multiSelect;

                formShowData.Width = 300;
                #endregion

                DialogResult res = formShowData.ShowDialog();

                Category selectedCat = null;

                if (res == DialogResult.OK)
                {
                    var selectedRows = formShowData.dataGrid.SelectedRows;
                    if (selectedRows != null)
                    {
                        foreach (DataGridViewRow selRow in selectedRows)
                        {
                            try
                            {
                                // In multi-select mode each category is added once, compared by
                                // Id, and _isMultipleCategories is set even if only one row was
                                // chosen. A row that throws, for example because its cell holds no
                                // Category, is skipped.
                                if (multiSelect)
                                {
                                    selectedCat = selRow.Cells["CategoryElement"].Value as Category;

                                    if (!selectedCats.Any(cat => cat.Id == selectedCat.Id))
                                    {
                                        selectedCats.Add(selectedCat);
                                    }

                                    _isMultipleCategories = true;
                                }
                                else
                                {
                                    // In single-select mode the method returns true on the first
                                    // row handled.
                                    selectedCat = selRow.Cells["CategoryElement"].Value as Category;

                                    selectedCats.Add(selectedCat);

                                    _isMultipleCategories = false;

                                    return true;
                                }
                            }
                            catch { }
                        }
                    }
                }
            }

            // Reached in multi-select mode, on cancel, or when no categories were offered. Returns
            // true only when something was collected.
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
        /// Prepares the browser for a view based on a parameter file. Stores the file name, falls
        /// back to a plain ElementInfoControler when none is set, shows two buttons for choosing
        /// parameters and categories, and attaches the browser and grid event handlers. Calling it
        /// twice attaches every handler twice, so each event would run its handler twice.
        /// </summary>
        public virtual void Init(string specifiedParametersFileName)
        {
            _specifiedParametersFileName = specifiedParametersFileName;

            // A controller set beforehand, such as an ElementInfoControlerModify2 created by an
            // earlier load, is kept.
            if (controler == null)
            {
                controler = new ElementInfoControler();
            }

            bidBrowser.GenericButton.Visible = true;
            bidBrowser.GenericButton.Text = Localization.GetString("globalCaptionSelectParameters");
            bidBrowser.GenericButton.Click += new EventHandler(GenericButton_Click);

            bidBrowser.GenericButton1.Visible = true;
            bidBrowser.GenericButton1.Text = Localization.GetString("globalCaptionSelectCategories");
            bidBrowser.GenericButton1.Click += new EventHandler(GenericButton1_Click);

            bidBrowser.BeforeConfigure += new EventHandler(bidBrowser_BeforeConfigure);
            bidBrowser.AfterConfigure += new EventHandler(bidBrowser_AfterConfigure);
            bidBrowser.BeforeDelete += new EventHandler(bidBrowser_BeforeDelete);
            bidBrowser.AfterDelete += new EventHandler(bidBrowser_AfterDelete);

            // Handlers for data source changes, tree selection, row deletion, and grid cell
            // editing, formatting and data errors are attached here. InitalizeMenuItems runs after
            // all of them are in place.
            bidBrowser.DataSourceChanged += new EventHandler(DataGridView_DataSourceChanged);
            bidBrowser.TreeAfterSelect += new EventHandler(bidBrowser_TreeAfterSelect);
            bidBrowser.RowDeleted += new DataRowChangeEventHandler(bidBrowser_RowDeleted);
            bidBrowser.DataGridView.CellValueChanged += new DataGridViewCellEventHandler(DataGridView_CellValueChanged);
            bidBrowser.DataGridView.CellFormatting += new DataGridViewCellFormattingEventHandler(DataGridView_CellFormatting);
            bidBrowser.DataGridView.CellBeginEdit += new DataGridViewCellCancelEventHandler(DataGridView_CellBeginEdit);
            bidBrowser.DataGridView.DataError += new DataGridViewDataErrorEventHandler(DataGridView_DataEror);
            InitalizeMenuItems();
        }
    }
}
