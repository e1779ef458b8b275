/*
 * Hosts the element browser grid. Each Init overload gets Revit elements from the caller, from a
 * category dialog or from a per-document collector. It converts them with a table builder into a
 * DataTable plus parameter dictionaries, then hands the table, the selected parameter names and
 * the controller to the embedded bidBrowser. The overloads share public state that each call
 * resets or extends, such as the parameter dictionaries, hiddenColumns, CategoryNames and
 * selectedElements. controler and MultiSelect are read during Init, so they must be set
 * beforehand. The openings variant sets grouping fields and a tree view controller instead of
 * prompting for categories.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Data;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Mechanical;

using Tallenex.Revit.LE.Extentions.Common.Controls.Modify2;
using Tallenex.Revit.LE.Extentions.Common.Forms;
using Tallenex.Gui.Forms;
using System.ComponentModel;
using Tallenex.Gui.Controls;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify3.Classes;
using Tallenex.Revit.LE.Extentions.Common.Openings;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify3.Controllers;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.Modify3
{
    public partial class ElementBrowser3 : UserControl
    {
        #region fields
        public Modify2State _formState;
        /// <summary>
        /// Distinct category names of the elements each Init sees. It is never cleared here, so a
        /// second Init call adds to the names of the first and can turn a single-category browser
        /// into a multi-category one.
        /// </summary>
        public HashSet<string> CategoryNames = new HashSet<string>();
        public Dictionary<string, Category> selectedCategories = new Dictionary<string, Category>();
        /// <summary>
        /// Title suffix: " - " plus the name when exactly one category is loaded, and empty when
        /// there are several. It is left unchanged when no elements are loaded.
        /// </summary>
        public string CategoryName = string.Empty;
        /// <summary>
        /// The same set the caller passes to Init. Overloads that load elements themselves add
        /// every loaded element to it, so the caller's set grows too.
        /// </summary>
        public HashSet<ElementInfoCS> selectedElements;
        public Dictionary<string, ParameterInfo> allParameters;
        public Dictionary<string, ParameterInfo> groupingParameters;
        public HashSet<string> hiddenColumns;
        public HashSet<string> HiddenParameters;
        public Dictionary<string, ParameterInfo> commonParameters;
        public DataTable _dataTable;
        public List<string> selectedParameters;
        public BidBrowserElementManagerModify2 _bem;
        /// <summary>
        /// Prefixes for the per-category XML file names. With category "Doors", the category-driven
        /// Init builds "sp_Doors.xml" and "grouping_sp_Doors.xml".
        /// </summary>
        public string selectedParametersFilePreffix = "sp_";
        public string groupingFilePreffix = "grouping_";
        public List<Category> assCategories;
        public List<string> _addedSelectedParametersByCommans;

        public event EventHandler SelectedCategoriesChanged;

        /// <summary>
        /// Forwarded to PromptSelectCategory in the category-driven Init.
        /// </summary>
        public bool MultiSelect = false;

        public MultiConfigurationController2 FormMultiConfigurationController;

        List<Zone> _zones = new List<Zone>();
        private ToolStripMenuItem menuItemShowGeneralParameterCreationForm;

        #endregion fields

        /// <summary>
        /// True only when the loaded elements carry more than one category name.
        /// </summary>
        public bool _isMultipleCategories = false;

        /// <summary>
        /// Its commandData is overwritten at the start of every Init overload.
        /// </summary>
        public WrapedCommandData wrapedCommandData = new WrapedCommandData();

        #region PROPERTIES

        /// <summary>
        /// Handed to bidBrowser.Init after a cast to BidBrowserControler. The category-driven Init
        /// replaces it with a new ElementInfoControlerModify2 unless it already is one.
        /// </summary>
        public ElementInfoControler controler;

        /// <summary>
        /// Read only by the SelectCategoryModify2 overload of Init, which forwards it to the table
        /// builder.
        /// </summary>
        public bool AddBidGoupingParameters = true;         // if true add the specific parameters eg room number for grouping

        private HashSet<ElementInfoCS> selectedElementsForDefineConnection { get; set; }

        /// <summary>
        /// Exposes the grid control created by the designer.
        /// </summary>
        public BidBrowser3 BidBrowser { get { return bidBrowser; } }

        #endregion PROPERTIES

        #region CONSTRUCTOR

        public ElementBrowser3()
        {
            this.InitializeComponent();
            // The localization and row-count subscription run only outside design mode.
            if (!DesignMode)
            {
                Tallenex.Mui.Localization.SetControlsText(this);

                this.bidBrowser.RowCountChanged += SetRowsCountCallBack;
            }
        }

        public ElementBrowser3(string specifiedParametersFileName)
        {
            this.InitializeComponent();
            // The name is stored before Init(string) runs, so the field already holds it during
            // that call.
            this._specifiedParametersFileName = specifiedParametersFileName;
            if (!DesignMode)
            {
                Tallenex.Mui.Localization.SetControlsText(this);

                this.bidBrowser.RowCountChanged += SetRowsCountCallBack;
                Init(specifiedParametersFileName);
            }
        }

        #endregion CONSTRUCTOR

        #region INIT

        public List<Document> _allDocuments;

        public List<ElementInfoCS> _allElements;

        protected List<Category> _selectedCategories = new List<Category>();

        protected List<ParameterInfo> _selectedParametersInfoList;
        public string _specifiedParametersFileName;
        protected bool ConfigureGroupingOK;
        private ToolStripMenuItem miCreateBluePrint;
        public virtual bool Init(ExternalCommandData commandData, List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements)
        {
            // A null form makes the SelectCategoryModify2 overload create its own dialog when no
            // elements are given.
            bool ret = Init(commandData, allDocuments, elements, selectedElements, null);
            return ret;
        }

        public bool Init(ExternalCommandData commandData, List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, DataTable dataTable, HashSet<string> notReadOnlySpecificParameters)
        {
            wrapedCommandData.commandData = commandData;
            this.selectedElements = selectedElements;

            // Each call gets fresh dictionaries. commonParameters is copied from the just-created
            // empty allParameters, so both start empty and the converter fills them.
            allParameters = new Dictionary<string, ParameterInfo>();
            hiddenColumns = new HashSet<string>();
            commonParameters = new Dictionary<string, ParameterInfo>(allParameters);

            // This overload uses the specific converter, which also receives a prepared DataTable
            // and a set of specific parameter names.
            ElementsToDataTableSpecific converter = new ElementsToDataTableSpecific(false);
            _dataTable = converter.BuildTable(elements, hiddenColumns, allParameters, commonParameters, allDocuments, dataTable, notReadOnlySpecificParameters);
            // A null table means nothing was built: false is returned and the grid is not
            // initialized.
            if (_dataTable == null)
                return false;

            // This overload never assigns selectedParameters, so the grid gets whatever list the
            // field already holds, which is null if no earlier call set it.
            bidBrowser.Init(commandData, _dataTable, selectedParameters, (BidBrowserControler)controler);
            return true;
        }

        private int minRowIndex = -1;
        private int minColumnIndex = -1;
        List<DataGridViewCell> cells = new List<DataGridViewCell>();
        private HashSet<ElementInfoCS> selectedElementsFromCurrentGridView;
        public virtual bool Init(ExternalCommandData commandData, List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, SelectCategoryModify2 form)
        {
            wrapedCommandData.commandData = commandData;
            this.selectedElements = selectedElements;

            allParameters = new Dictionary<string, ParameterInfo>();
            hiddenColumns = new HashSet<string>();
            commonParameters = new Dictionary<string, ParameterInfo>(allParameters);

            ElementsToDataTable converter = new ElementsToDataTable(false);

            // With no elements, the user picks categories in a dialog. The loaded elements replace
            // only the local list, not the caller's list, but they are added to the caller's
            // selectedElements set.
            if (elements.Count == 0)
            {
                if (form == null)
                    form = new SelectCategoryModify2(commandData);

                form.ShowDialog();
                if (form.DialogResult == DialogResult.OK)
                {
                    elements = form.CategoryElements;
                    foreach (ElementInfoCS e in elements)
                        selectedElements.Add(e);
                }
                else
                {
                    // Cancelling returns false before CategoryNames is touched or any table is
                    // built.
                    return false;
                }
            }

            for (int i = 0; i < elements.Count; ++i)
                CategoryNames.Add(elements[i].Category);

            // Example: elements from Doors only give " - Doors". Doors plus Windows give an empty
            // suffix and set the multi-category flag.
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

            // The ref arguments let the converter assign the dictionaries; hiddenColumns is filled
            // in place.
            _dataTable = converter.BuildTable(elements, hiddenColumns, ref allParameters, ref commonParameters, allDocuments, AddBidGoupingParameters);
            if (_dataTable == null)
                return false;

            bidBrowser.Init(commandData, _dataTable, selectedParameters, (BidBrowserControler)controler);
            return true;
        }

        public virtual bool Init(ExternalCommandData commandData, List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, HashSet<int> categoryIds, bool temp, ref string selectedCategory, bool useModlessBem = false)
        {
            // Keeps references to the caller's element list and documents. Elements loaded below
            // are appended to that same list, so _allElements and the caller both see them.
            _selectedCategories = new List<Category>();
            _allElements = elements;
            _allDocuments = allDocuments;
            wrapedCommandData.commandData = commandData;
            this.selectedElements = selectedElements;

            allParameters = new Dictionary<string, ParameterInfo>();
            hiddenColumns = new HashSet<string>();
            commonParameters = new Dictionary<string, ParameterInfo>(allParameters);
            groupingParameters = new Dictionary<string, ParameterInfo>();
            
            ElementsToDataTable converter = new ElementsToDataTable(false);

            if (elements.Count == 0)
            {
                bidBrowser._controler = controler;
                // Progress is hidden before any prompt and shown again once elements are loaded.
                if (Progress.IsShown)
                    Progress.Hide();

                List<Category> listCats = null;
                bool showCatDialog = false;
                // A single category id skips the prompt: the id is cast to BuiltInCategory and
                // resolved in the active document's categories. showCatDialog then just means
                // "proceed".
                if (categoryIds != null && categoryIds.Count == 1)
                {
                    listCats = new List<Category>() { commandData.Application.ActiveUIDocument.Document.Settings.Categories[(BuiltInCategory)categoryIds.FirstOrDefault()] };
                    showCatDialog = true;
                }
                else
                {
                    showCatDialog = PromptSelectCategory(out listCats, this.MultiSelect, categoryIds);
                }
                if (showCatDialog)
                {
                    // With one category, its name becomes selectedCategory and so picks the file
                    // names. With several, selectedCategory is empty and the files become
                    // "sp_.xml" and "grouping_sp_.xml".
                    if (listCats.Count == 1)
                    {
                        Category cat = listCats.First();
                        selectedCategory = cat.Name;
                        _selectedCategories.Add(cat);
                    }
                    else
                    {
                        this._selectedCategories = listCats;
                        selectedCategory = "";
                    }

                    // An empty selection still proceeds, but it configures no controller and loads
                    // no elements.
                    if (listCats.Count > 0)
                    {
                        // An existing ElementInfoControlerModify2 is re-initialized with the new
                        // file names; any other controller is replaced.
                        ElementInfoControlerModify2 c = controler as ElementInfoControlerModify2;
                        if(c == null)
                            controler = new ElementInfoControlerModify2(groupingFilePreffix + selectedParametersFilePreffix + selectedCategory + ".xml", selectedParametersFilePreffix + selectedCategory + ".xml", null);
                        else
                            c.Init(groupingFilePreffix + selectedParametersFilePreffix + selectedCategory + ".xml", selectedParametersFilePreffix + selectedCategory + ".xml");

                        bidBrowser._controler = controler;
                        // Collects instances, not element types, of each chosen category from
                        // every document. Elements from a document whose PathName differs from the
                        // active document's are marked read-only.
                        foreach (Category cat in listCats)
                        {
                            foreach (Document doc in allDocuments)
                            {
                                FilteredElementCollector fec = new FilteredElementCollector(doc);
                                foreach (Autodesk.Revit.DB.Element e in fec.OfCategoryId(cat.Id).WhereElementIsNotElementType())
                                {
                                    ElementInfoCS elementInfo = new ElementInfoCS(e, true);
                                    if (commandData.Application.ActiveUIDocument.Document.PathName != doc.PathName)
                                        elementInfo.ReadOnly = true;
                                    elements.Add(elementInfo);
                                }
                            }
                        }

                        // Uses the same per-category file name that the controller was given.
                        RefreshSelectedParameters(selectedParametersFilePreffix + selectedCategory + ".xml");

                        foreach (ElementInfoCS e in elements)
                            selectedElements.Add(e);
                    }
                }
                else
                {
                    if (Progress.IsShown)
                        Progress.Hide();
                    // A cancelled prompt returns false with Progress left hidden.
                    return false;
                }

                Progress.Show(false);
            }

            // Columns come from the saved selection. When none is loaded, defaults are built,
            // saved so the next call finds them, and then used.
            _selectedParametersInfoList = LoadSelectedParameters();
            if (_selectedParametersInfoList != null)
                this.selectedParameters = new List<string>(_selectedParametersInfoList.Select(item => item.Parameter));
            else
            {
                _selectedParametersInfoList = DefaultColumnsInitialization(_selectedParametersInfoList);
                SaveSelectedParameters(_selectedParametersInfoList);
                this.selectedParameters = new List<string>(_selectedParametersInfoList.Select(item => item.Parameter));
            }

            AddSpecialColumns();

            for (int i = 0; i < elements.Count; ++i)
                CategoryNames.Add(elements[i].Category);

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

            // Unlike the other overloads, this call also fills groupingParameters through its ref
            // argument.
            _dataTable = converter.BuildTable(elements, hiddenColumns, ref allParameters, ref commonParameters, allDocuments, false, true, ref groupingParameters);
            if (_dataTable == null)
                return false;

            bidBrowser.Init(commandData, _dataTable, selectedParameters, (BidBrowserControler)controler);
            return true;
        }

        public virtual bool InitOpenings(ExternalCommandData commandData, List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, HashSet<int> categoryIds, DataTable dtEPP, ref string selectedCategory, bool useModlessBem = false)
        {
            // Same state reset as Init, but elements are used as given, with no category prompt
            // and no element collection.
            _selectedCategories = new List<Category>();
            _allElements = elements;
            _allDocuments = allDocuments;
            wrapedCommandData.commandData = commandData;
            this.selectedElements = selectedElements;

            allParameters = new Dictionary<string, ParameterInfo>();
            hiddenColumns = new HashSet<string>();
            commonParameters = new Dictionary<string, ParameterInfo>(allParameters);
            groupingParameters = new Dictionary<string, ParameterInfo>();

            ElementsToDataTable converter = new ElementsToDataTable(false);

            _selectedParametersInfoList = LoadSelectedParameters();
            if (_selectedParametersInfoList != null)
                this.selectedParameters = new List<string>(_selectedParametersInfoList.Select(item => item.Parameter));
            else
            {
                _selectedParametersInfoList = DefaultColumnsInitialization(_selectedParametersInfoList);
                SaveSelectedParameters(_selectedParametersInfoList);
                this.selectedParameters = new List<string>(_selectedParametersInfoList.Select(item => item.Parameter));
            }

            AddSpecialColumns();

            for (int i = 0; i < elements.Count; ++i)
                CategoryNames.Add(elements[i].Category);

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

            // The openings builder takes an extra set, passed here as a new empty set.
            _dataTable = converter.BuildTableOpenings(elements, hiddenColumns, new HashSet<string>(), ref allParameters, ref commonParameters, allDocuments, false, true, ref groupingParameters);

            
            // Adds a column typed OpeningInfo. The null-conditional call skips this when no table
            // was built, and the next check then returns false.
            _dataTable?.Columns.Add("OpeningInfo", typeof(Tallenex.Revit.LE.Extentions.Common.Openings.OpeningInfo));

            if (_dataTable == null)
                return false;

            // Grid grouping fields, in this order: the opening type field, the window UID, then
            // the opening UID.
            bidBrowser._groupFields = new List<string>
            {
                GlobalParametersOpenings.ChangeTypeOpeningFiledName,
                "WindowUID",
                "OpeningUID",
            };

            // The tree view controller and the grid reference each other, so the controller can
            // reach its grid.
            OpeningsTreeViewController olc = new OpeningsTreeViewController();
            olc.bidBrowser = bidBrowser;
            bidBrowser.TreeViewController = olc;

            // The grid is bound to the caller's dtEPP table; the _dataTable built above stays only
            // in the field.
            bidBrowser.Init(commandData, dtEPP, selectedParameters, (BidBrowserControler)controler);
            return true;
        }
        #endregion

        #region joins
        /// <summary>
        /// Builds two in-memory tables, joins them on CustID with LINQ and writes each joined row
        /// to the console. It touches no control state.
        /// </summary>
        public void join()
        {
            DataTable dt1 = new DataTable();
            dt1.Columns.Add("CustID", typeof(Int32));
            dt1.Columns.Add("ColX", typeof(Int32));
            dt1.Columns.Add("ColY", typeof(Int32));

            DataTable dt2 = new DataTable();
            dt2.Columns.Add("CustID", typeof(Int32));
            dt2.Columns.Add("ColZ", typeof(Int32));

            // Row i gets ColX 10+i, ColY 20+i and ColZ 30+i. So CustID 3 prints "ID = 3, ColX =
            // 13, ColY = 23, ColZ = 33".
            for (int i = 1; i <= 5; i++)
            {
                DataRow dr = dt1.NewRow();
                dr["CustID"] = i;
                dr["ColX"] = 10 + i;
                dr["ColY"] = 20 + i;
                dt1.Rows.Add(dr);

                dr = dt2.NewRow();
                dr["CustID"] = i;
                dr["ColZ"] = 30 + i;
                dt2.Rows.Add(dr);
            }

            // An inner join keeps only CustID values present in both tables; here all five match.
            var query1 = from row1 in dt1.AsEnumerable()
                         join row2 in dt2.AsEnumerable()
                         on row1.Field<int>("CustID") 
                         equals row2.Field<int>("CustID")
                         select new { CustID = row1.Field<int>("CustID"),
                             ColX = row1.Field<int>("ColX"),
                             ColY = row1.Field<int>("ColY"),
                             ColZ = row2.Field<int>("ColZ") };

            foreach (var row in query1)
            {
                Console.WriteLine("ID = {0}, ColX = {1}, ColY = {2}, ColZ = {3}", row.CustID, row.ColX, row.ColY, row.ColZ);
            }
        }
        #endregion


    }
}
