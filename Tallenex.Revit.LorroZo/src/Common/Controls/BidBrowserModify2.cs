/*
 * Hosts a Revit browser control made of a tree and a data grid, and ties it to interference
 * (clash) results and to a per-component toggle that chooses how the clash tree is grouped.
 * InitIntersection must run first: it stores the clash map, the relation tables' owner data, the
 * document, the filters and the tree controller, then builds the tree. The lookup helpers query
 * two DataTables, ElementRelations (ElementID to JoinsToElementID pairs) and AdditionalInfo
 * (per-element rows keyed by unique id). They map clash pairs back to grid rows and spatial
 * elements. When the checkbox changes, the tree is rebuilt from ElementsDictionary, either as
 * spatial element, then clashing element, then elements, or by the other dependence layout. The
 * checkbox's last state is kept in a static dictionary, so it outlives this control instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Forms;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI.Selection;

using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;

using Revit.SDK.Samples.MEPExtendedAPI.CS;

namespace Tallenex.Revit.LorroZo.Common.Controls
{
    public partial class BidBrowserModify2 : UserControl
    {
        #region Clash behaviour management

        /// <summary>
        /// Static, so the stored toggle state is shared by every instance of this control and lasts
        /// as long as the class stays loaded; it is keyed by component name.
        /// </summary>
        private static Dictionary<string, bool> _selectedClashDepenedence;

        /// <summary>
        /// Stays null until CreateSwitchForInterferenceCheckTreeManagement builds it; assigning a
        /// box through the property does not attach the CheckedChanged handler.
        /// </summary>
        private CheckBox _checkBoxInverseTreeDependence;
        public CheckBox CheckBoxInverseTreeDependence
        {
            get { return _checkBoxInverseTreeDependence; }
            set { _checkBoxInverseTreeDependence = value; }
        }


        /// <summary>
        /// Created lazily on first read, so callers never see null.
        /// </summary>
        public static Dictionary<string, bool> SelectedClashDepenedence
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
        /// Returns the stored state for the current component name; when no entry exists or the
        /// lookup throws, it falls back to true, so the clash-element layout is the default.
        /// </summary>
        public bool GetClashDepenedenceSessionValue()
        {
            try
            {
                var assemblyName = Common.Controls.ConfigAppDomain.GetComponentName();
                if (SelectedClashDepenedence.ContainsKey(assemblyName))
                {
                    return SelectedClashDepenedence[assemblyName];
                }
            }
            catch
            {
            }
            // Reached both when no entry exists and after any exception in the lookup.
            return true;
        }

        /// <summary>
        /// Copies the checkbox state into the static store, adding or overwriting the entry for
        /// this component. If the checkbox has not been created, the resulting exception is
        /// swallowed and nothing is stored.
        /// </summary>
        public void SetClashDepenedenceSessionValue()
        {
            try
            {
                var assemblyName = Common.Controls.ConfigAppDomain.GetComponentName();
                if (SelectedClashDepenedence.ContainsKey(assemblyName))
                {
                    SelectedClashDepenedence[assemblyName] = _checkBoxInverseTreeDependence.Checked;
                }
                else
                {
                    SelectedClashDepenedence.Add(assemblyName, _checkBoxInverseTreeDependence.Checked);
                }
            }
            catch
            {
            }
        }

        
        #endregion        
        
        
        #region Members

        /// <summary>
        /// Backing field for a list-of-objects event; no code in this class raises it.
        /// </summary>
        private BidBrowserModify2.ListOfObjectsEventHandler _onActionListOfObjects;
        public bool initTransaction4Modless;

        private BidBrowserModify2.SortDataEventHandler _onActionSortData;


        public bool UniformatReader = false;
        /// <summary>
        /// Entries for a classification tree, used together with the UniformatReader flag.
        /// </summary>
        public List<Tallenex.Revit.LorroZo.UniformatClasificationReader.UniformatEntry> UniformatEntries;

        public List<Tallenex.Revit.LorroZo.UniformatClasificationReader.CCSSEntry> CCSSEntries;
        public Tallenex.Revit.LorroZo.UniformatClasificationReader.Controls.TreeSearchText treeSearch;

        protected bool ConfigureGroupingOK;

        protected Autodesk.Revit.UI.ExternalCommandData _commandData;

        /// <summary>
        /// Supplies the filters in InitIntersection through GetFilter, so it must be set before
        /// those are read.
        /// </summary>
        public Controls.BidBrowserControler _controler;

        /// <summary>
        /// Maps each tree node to the grid rows grouped under it.
        /// </summary>
        public Dictionary<System.Windows.Forms.TreeNode, List<DataRow>> _treeRows;
        public DataSerializations.ElementFilter _filter;
        public DataSerializations.ElementFilterSelected _filterSelected;
        /// <summary>
        /// Field names used to group the tree; taken from the deserialized filter in
        /// InitIntersection.
        /// </summary>
        public List<string> _groupFields;
        private Dictionary<DataRow, DataRow> _newOldRows;

        public List<string> _visibleColumns;
        protected Autodesk.Revit.DB.Document _document;
        public UIDocument _uidoc;

        public EventHandler BeforeConfigure;

        public EventHandler AfterConfigure;

        public EventHandler AfterConfigureQuantity;

        /// <summary>
        /// Optional hook that can narrow the set of elements before a delete.
        /// </summary>
        public Func<ElementSet, ElementSet> FilterElementsForDelete;

        private Dictionary<string, int> _columnsWidths;

        private bool sorted;

        private System.ComponentModel.IContainer components = null;

        public Tallenex.Revit.LorroZo.Common.Openings.OpeningsProjectInfoPersistence _openingsPersistance;

        public bool _resetRowFilterGrid = false;

        public bool SelectingAllRows;
        private List<DataGridViewCell> selected;

        public Func<DataGridView, bool> changeValueCustom = null;
        public bool SelectAllRowsAfterTreeViewSelectionChanged;

        /// <summary>
        /// Linked-document details passed in by InitIntersection.
        /// </summary>
        public List<LinkedDocumentInformation> SelectedLinkedDocumentInformationData;
        /// <summary>
        /// Relation table with ElementID and JoinsToElementID columns; each row links one element
        /// to one element it clashes with, by unique id string.
        /// </summary>
        public DataTable ElementRelations;
        /// <summary>
        /// Per-element table keyed by UNIQUE_ID (also read through the UNIQUEID column name) that
        /// carries a SpatialElementId integer.
        /// </summary>
        public DataTable AdditionalInfo;

        public System.Windows.Forms.TreeView treeView;
        public System.Windows.Forms.DataGridView dataGridView;
        public System.Windows.Forms.ContextMenuStrip cmGrid;
        public System.Windows.Forms.Button btGeneric;
        public System.Windows.Forms.Button btGeneric1;
        public System.Windows.Forms.Button buttonExport2Excel;
        public System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        public System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.ToolStripMenuItem menuItemCopyToClipboard;
        public System.Windows.Forms.ToolStripMenuItem menuItemSelectColumn;

        private System.Windows.Forms.ToolStripMenuItem menuItemFilterBySelectedData;
        private System.Windows.Forms.ToolStripMenuItem menuItemRemoveFilter;

        private System.Windows.Forms.ToolStripMenuItem menuItemDistinctValues;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        public System.Windows.Forms.Button buttonDrawTable;

        public System.Windows.Forms.Button buttonConfigureGrouping;
        
        private System.Windows.Forms.ToolStripMenuItem menuItemSort;
        private System.Windows.Forms.ToolStripMenuItem menuItemCreateAssembly;
        public System.Windows.Forms.ImageList imageList;

        public System.Windows.Forms.TableLayoutPanel tableLayoutPanelGrouping;
        public System.Windows.Forms.TableLayoutPanel tableLayoutPanelButtons;
        public System.Windows.Forms.ToolStripMenuItem menuItemChangeValue;
        public System.Windows.Forms.ToolStripMenuItem menuItemDeleteRows;
        public System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        public System.Windows.Forms.ToolStripSeparator toolStripSeparator3;

        #endregion


        #region IntersectionCheck
        public Common.Controls.Modify2.Controllers.IDislapayDataTable _displayDTController;
        public Common.Controls.Modify3.Interfaces.ITreeViewController treeViewController;

        private List<Document> _allDocuments;
        public List<ElementInfoCS> _elements;
        public List<ParameterInfo> _allParameters;
        public List<ParameterInfo> _selectedParameter;
        /// <summary>
        /// Maps each checked element to the elements it clashes with; entries with a null or empty
        /// list are skipped by the tree builders.
        /// </summary>
        public Dictionary<Element, List<Element>> ElementsDictionary;
        /// <summary>
        /// Optional override from element integer id to spatial element integer id, used in place
        /// of the spatial element found geometrically.
        /// </summary>
        public Dictionary<int, int> elementSpaceDictionary;
        public Utilities.InterferenceCheckInterferenceRun.I_InterferenceRun InterferenceRunManager;
        public Common.InterferenceCheck.WithTable.I_InterferenceRun InterferenceRunManagerTable;
        public ParameterDataManager ParameterData;
        public System.Data.DataTable _dataTable;


        public bool DataSettingsStarted;
        public bool SortTreeView;

        #region IntersectionCheck with table


        /// <summary>
        /// Sets up the control for table-based clash results and builds the first tree. Everything
        /// read by UpdateTree, including the document, filters, group fields and both controllers,
        /// is assigned before the call at the end. The active UI document is used as the working
        /// document.
        /// </summary>
        public void InitIntersection(Autodesk.Revit.UI.ExternalCommandData commandData, System.Data.DataTable dataTable, List<string> visibleColumns,
            Controls.BidBrowserControler controler, Autodesk.Revit.DB.Document currentDocument,
            List<LinkedDocumentInformation> SelectedLinkedDocumentInformationData, Dictionary<Autodesk.Revit.DB.Element, List<Autodesk.Revit.DB.Element>> elementsDictionary, 
            Dictionary<int, int> elementSpaceDictionary, Tallenex.Revit.LorroZo.Common.InterferenceCheck.WithTable.I_InterferenceRun InterferenceRunManager, Common.Controls.Modify3.Interfaces.ITreeViewController treeViewController = null)
        {
            this.SelectedLinkedDocumentInformationData = SelectedLinkedDocumentInformationData;
            this._visibleColumns = visibleColumns;

            this._dataTable = dataTable;

            this._commandData = commandData;

            this._controler = controler;


            this.ElementsDictionary = elementsDictionary;
            this.elementSpaceDictionary = elementSpaceDictionary;

            this.InterferenceRunManagerTable = InterferenceRunManager;

            // Records each clash-source element by integer id, once only, into the shared lookup;
            // an element whose id access throws is skipped.
            if (this.ElementsDictionary != null && this.ElementsDictionary.Count > 0)
            {
                if (mainInterferenceCheckElements == null)
                {
                    mainInterferenceCheckElements = new Dictionary<int, Element>();
                }
                foreach (var item in this.ElementsDictionary)
                {
                    try
                    {
                        if (item.Key.Id != null && !mainInterferenceCheckElements.ContainsKey(item.Key.Id.IntegerValue))
                        {
                            mainInterferenceCheckElements.Add(item.Key.Id.IntegerValue, item.Key);    
                        }                        
                    }
                    catch
                    {
                    }
                }
            }


            // Taken from the active UI document and wrapped in a new UIDocument for selection
            // work.
            _document = _commandData.Application.ActiveUIDocument.Document;
            _uidoc = new UIDocument(_document);

            _controler.GetFilter(out _filter, out _filterSelected);
            // The grouping fields come from the first filter's selected fields, so the tree groups
            // as the filter was last set.
            this._groupFields = _filter.DeserializeSelected().Fields;

            buttonConfigureGrouping.Enabled = true;
            buttonExport2Excel.Enabled = true;
            buttonDrawTable.Enabled = true;
            cmGrid.Enabled = true;



            // Controller choice: null gets a new sprinkler controller; a sprinkler controller is
            // reused; anything else is cast to the reverse-space controller. If it is neither
            // type, the cast gives null, setting bidBrowser throws, and the catch installs the
            // default sprinkler controller. Each path points the controller back at this control.
            if (treeViewController == null)
            {
                this.treeViewController = new Common.InterferenceCheck.WithTable.SprinklerSystemIntersectTreeViewController() { bidBrowser = this };
            }
            else
                try
                {
                    if (treeViewController is Common.InterferenceCheck.WithTable.SprinklerSystemIntersectTreeViewController)
                    {
                        var sprinklerController = treeViewController as Common.InterferenceCheck.WithTable.SprinklerSystemIntersectTreeViewController;
                        sprinklerController.bidBrowser = this;
                        this.treeViewController = sprinklerController;
                    }
                    else
                    {
                        var reverseSpaceController = treeViewController as Common.InterferenceCheck.WithTable.SprinklerSystemIntersectTreeView_ReverseSpace_Controller;
                        reverseSpaceController.bidBrowser = this;
                        this.treeViewController = reverseSpaceController;
                    }
                }
                catch
                {
                    this.treeViewController = new Common.InterferenceCheck.WithTable.SprinklerSystemIntersectTreeViewController() { bidBrowser = this };
                }


            this._displayDTController = new Common.Controls.Modify2.Controllers.ShowDataTableOpenings();

            // Must stay last, since building the tree reads every field set above.
            UpdateTree();

        }

        /// <summary>
        /// Doubles single quotes so a value fits inside a quoted DataTable.Select literal; for
        /// example a'b becomes a''b. Null gives null, which string concatenation turns into an
        /// empty literal ''.
        /// </summary>
        private static string EscapeFilterValue(object value)
        {
            return value == null ? null : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// Forward lookup: finds relation rows whose ElementID equals the given id, then collects
        /// every row of dt whose UNIQUEID column equals that relation's JoinsToElementID. Results
        /// follow relation order, and a row appears once per relation that points to it. No match
        /// gives an empty list. The dt reference is not reassigned.
        /// </summary>
        public List<DataRow> GetRelatedRowsInterference(string UniqueId, ref DataTable dt)
        {
            List<DataRow> rows = new List<DataRow>();
            var Filter = "[ElementID] = '" + EscapeFilterValue(UniqueId) + "'";
            var rel = this.ElementRelations.Select(Filter);

            foreach (var r in rel)
            {
                // Scans all of dt for each relation row, so the cost is relations times table
                // rows.
                var relElements = from p in dt.AsEnumerable()
                                  where p.Field<string>(UNIQUEID) == r["JoinsToElementID"].ToString()
                                  select p;

                foreach (var row in relElements)
                {
                    rows.Add(row);
                }
            }

            return rows;
        }

        /// <summary>
        /// For each id, drops its outgoing relation rows (matched on ElementID only, not on
        /// JoinsToElementID) and its AdditionalInfo rows. Each table has its own try block, so a
        /// failure in one still lets the other be cleaned, and each row removal is guarded on its
        /// own, so one bad row does not stop the rest.
        /// </summary>
        public void RemoveRowsFromRelatedElement(HashSet<string> ElementsID)
        {
            foreach (var elementID in ElementsID)
            {

                var Filter = "[ElementID] = '" + EscapeFilterValue(elementID) + "'";

                try
                {
                    // Select returns an array snapshot, so removing rows from the table while
                    // looping over this array does not disturb the loop.
                    var rel = this.ElementRelations.Select(Filter);

                    if (rel != null && rel.Count() > 0)
                    {
                        foreach (var r in rel)
                        {
                            try
                            {
                                this.ElementRelations.Rows.Remove(r);
                            }
                            catch
                            {
                            }
                        }
                    }

                }
                catch
                {

                }
                try
                {
                    Filter = "[UNIQUE_ID] = '" + EscapeFilterValue(elementID) + "'";
                    var rel = this.AdditionalInfo.Select(Filter);


                    if (rel != null && rel.Count() > 0)
                    {
                        foreach (var r in rel)
                        {
                            try
                            {
                                this.AdditionalInfo.Rows.Remove(r);
                            }
                            catch
                            {

                            }
                        }
                    }
                }
                catch
                {

                }


            }

        }

        /// <summary>
        /// Reverse of GetRelatedRowsInterference: matches the id against JoinsToElementID and
        /// returns the dt rows whose UNIQUEID equals each relation's ElementID.
        /// </summary>
        public List<DataRow> GetRelatedRowsInterferenceReverse(string UniqueId, ref DataTable dt)
        {
            List<DataRow> rows = new List<DataRow>();
            var Filter = "[JoinsToElementID] = '" + EscapeFilterValue(UniqueId) + "'";
            var rel = this.ElementRelations.Select(Filter);

            foreach (var r in rel)
            {
                var relElements = from p in dt.AsEnumerable()
                                  where p.Field<string>(UNIQUEID) == r["ElementID"].ToString()
                                  select p;

                foreach (var row in relElements)
                {
                    rows.Add(row);
                }
            }

            return rows;
        }

        /// <summary>
        /// Returns the first dt row whose UNIQUEID column matches, or null when none match or the
        /// query throws (for example when the column is missing).
        /// </summary>
        public DataRow GetRowByUNIQUEID(string UniqueId, ref DataTable dt)
        {
            try
            {
                DataRow result = null;
                var relElements = from p in dt.AsEnumerable()
                                  where p.Field<string>(UNIQUEID) == UniqueId
                                  select p;
                foreach (var row in relElements)
                {
                    result = row;
                    break;
                }
                return result;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Finds the spatial element tied to a clash pair. It first tries relations where the id is
        /// the ElementID and, if there are none, relations where it is the JoinsToElementID. In
        /// both cases the first relation's ElementID is used, so a reverse match resolves through
        /// the other element's AdditionalInfo row. Any exception gives null.
        /// </summary>
        public Autodesk.Revit.DB.SpatialElement GetSpatialElementFromReletions(string uid)
        {
            try
            {
                // This list is never filled or returned.
                List<DataRow> rows = new List<DataRow>();

                var Filter = "[ElementID] = '" + EscapeFilterValue(uid) + "'";
                var rel = ElementRelations.Select(Filter);
                if (rel == null || (rel != null && rel.Count() == 0))
                {
                    Filter = "[JoinsToElementID] = '" + EscapeFilterValue(uid) + "'";
                    rel = ElementRelations.Select(Filter);
                }
                if (rel == null || (rel != null && rel.Count() == 0)) return null;

                Filter = "[" + UNIQUEID + "] = '" + EscapeFilterValue(rel[0]["ElementID"]) + "'";


                var AdditionalInfoOpening = AdditionalInfo.Select(Filter);
                if (AdditionalInfoOpening == null || (AdditionalInfoOpening != null && AdditionalInfoOpening.Count() == 0)) return null;
                // The SpatialElementId cell is unboxed straight to int, so a value stored with
                // another type throws and the method returns null. An element that is not a
                // SpatialElement also yields null through the as cast.
                var sp = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, (int)AdditionalInfoOpening[0]["SpatialElementId"]) as Autodesk.Revit.DB.SpatialElement;
                return sp;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Looks the id up in the active document; it returns null when the element is missing, is
        /// not spatial, or the lookup throws.
        /// </summary>
        public Autodesk.Revit.DB.SpatialElement GetSpatialElement(int spatialId)
        {
            try
            {
                return ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, spatialId) as Autodesk.Revit.DB.SpatialElement;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Builds the grouping-mode checkbox with its localized caption and adds it to the grouping
        /// panel. Checked is set from the stored session value before the handler is attached, so
        /// creating the box does not rebuild the tree. Failures are swallowed, which leaves the
        /// control without the switch.
        /// </summary>
        public void CreateSwitchForInterferenceCheckTreeManagement()
        {
            try
            {
                _checkBoxInverseTreeDependence = new CheckBox();
                _checkBoxInverseTreeDependence.Name = "checkBoxInverseTreeDependence";
                _checkBoxInverseTreeDependence.Text = Tallenex.Mui.Localization.GetString("checkBoxClashDepenedence");

                _checkBoxInverseTreeDependence.Checked = GetClashDepenedenceSessionValue();
                _checkBoxInverseTreeDependence.AutoSize = true;
                _checkBoxInverseTreeDependence.CheckedChanged += checkBoxInverseTreeDependence_CheckedChanged;


                tableLayoutPanelGrouping.AutoSize = true;
                tableLayoutPanelGrouping.Controls.Add(_checkBoxInverseTreeDependence);
            }
            catch
            {
            }
        }


        /// <summary>
        /// Checked rebuilds the tree grouped by clashing element; unchecked rebuilds it by element
        /// dependence. The new state is not saved here; SetClashDepenedenceSessionValue does that.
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


        /// <summary>
        /// When no element resolves to a spatial element, the dictionary is null and the current
        /// tree is left as it is.
        /// </summary>
        private void CreateTreeByDocumentCategoryClashElementElement()
        {
            var dictionary = FillElementsDictionaryWithSpatialeCategoryClashDependence();
            if (dictionary != null && dictionary.Count > 0)
            {
                CreateTree(dictionary);
            }
        }

        /// <summary>
        /// Groups clash results by spatial element, then by clashing element, listing the source
        /// elements of each clash. The first pass collects every source and clashing element by
        /// integer id, once per id, for later lookup. The last pass fills spatial id, then clash
        /// id, then source ids. For example, source 10 in space 5 clashing with 20 and 30, plus
        /// source 11 in space 5 clashing with 20, gives {5: {20: [10, 11], 30: [10]}}. That
        /// nesting, with the element lookup, is handed to
        /// FillElementsDictionaryWithSpatialeCategoryDependence. When no source resolves to a
        /// spatial element, the result is null.
        /// </summary>
        private Dictionary<int, Dictionary<int, Dictionary<Autodesk.Revit.DB.Element, List<Autodesk.Revit.DB.Element>>>> FillElementsDictionaryWithSpatialeCategoryClashDependence()
        {
            Dictionary<int, Autodesk.Revit.DB.Element> relatedInverseElements = new Dictionary<int, Autodesk.Revit.DB.Element>();
            // Sources with no clashes are left out, as are elements whose id access throws.
            foreach (var element in ElementsDictionary)
            {
                try
                {
                    if (element.Key.Id != null && element.Value != null && element.Value.Count > 0)
                    {
                        if (!relatedInverseElements.ContainsKey(element.Key.Id.IntegerValue))
                        {
                            relatedInverseElements.Add(element.Key.Id.IntegerValue, element.Key);
                        }
                        foreach (var elementClash in element.Value)
                        {
                            try
                            {
                                if (!relatedInverseElements.ContainsKey(elementClash.Id.IntegerValue))
                                {
                                    relatedInverseElements.Add(elementClash.Id.IntegerValue, elementClash);
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                catch
                {
                }


            }

            Dictionary<int, List<int>> clashElementsKeyDictionaryClash = new Dictionary<int, List<int>>();
            foreach (var element in ElementsDictionary)
            {
                try
                {
                    if (element.Key.Id != null && element.Value != null && element.Value.Count > 0)
                    {
                        foreach (var elementClash in element.Value)
                        {
                            try
                            {
                                if (!clashElementsKeyDictionaryClash.ContainsKey(elementClash.Id.IntegerValue))
                                {
                                    clashElementsKeyDictionaryClash.Add(elementClash.Id.IntegerValue, new List<int>() { element.Key.Id.IntegerValue });
                                }
                                else
                                {
                                    clashElementsKeyDictionaryClash[elementClash.Id.IntegerValue].Add(element.Key.Id.IntegerValue);
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                catch
                {
                }

            }

            // Keyed by spatial element id, then by clashing element id, holding the ids of the
            // source elements in that space which hit it.
            Dictionary<int, Dictionary<int, List<int>>> joinedElementsCategoryDictionaryClash = new Dictionary<int, Dictionary<int, List<int>>>();
            foreach (var element in ElementsDictionary)
            {
                try
                {
                    if (element.Key.Id != null && element.Value != null && element.Value.Count > 0)
                    {

                        // The geometric lookup is the default. An entry in elementSpaceDictionary
                        // replaces it; if that replacement throws, the geometric result is kept,
                        // but if it returns a non-spatial element the as cast gives null and the
                        // source is skipped.
                        Autodesk.Revit.DB.SpatialElement spatialElement = ElementInfoCS.GetSpatialElement(element.Key, false);
                        if (elementSpaceDictionary != null && elementSpaceDictionary.Count > 0 && elementSpaceDictionary.ContainsKey(element.Key.Id.IntegerValue))
                        {
                            try
                            {
                                spatialElement = ElementInfoCS.GetElement(element.Key.Document, elementSpaceDictionary[element.Key.Id.IntegerValue]) as Autodesk.Revit.DB.SpatialElement;                                
                            }
                            catch
                            {                                
                            }
                        }

                        if (spatialElement != null)
                        {
                            int spatialElementID = spatialElement.Id.IntegerValue;
                            foreach (var elementClash in element.Value)
                            {
                                try
                                {
                                    // The spatial bucket is created on first use, and a repeat
                                    // clash in the same space appends the source id to the
                                    // existing list rather than replacing it.
                                    if (!joinedElementsCategoryDictionaryClash.ContainsKey(spatialElementID))
                                    {
                                        joinedElementsCategoryDictionaryClash.Add(spatialElementID, new Dictionary<int, List<int>>());
                                    }
                                    if (!joinedElementsCategoryDictionaryClash[spatialElementID].ContainsKey(elementClash.Id.IntegerValue))
                                    {
                                        joinedElementsCategoryDictionaryClash[spatialElementID].Add(elementClash.Id.IntegerValue, new List<int>() { element.Key.Id.IntegerValue });
                                    }
                                    else
                                    {
                                        joinedElementsCategoryDictionaryClash[spatialElementID][elementClash.Id.IntegerValue].Add(element.Key.Id.IntegerValue);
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

            if (joinedElementsCategoryDictionaryClash != null && joinedElementsCategoryDictionaryClash.Count > 0)
            {

                // Turns the id nesting back into Element objects through relatedInverseElements;
                // the result is what CreateTree receives.
                var elementsDictionaryClash = FillElementsDictionaryWithSpatialeCategoryDependence(joinedElementsCategoryDictionaryClash, relatedInverseElements);
                return elementsDictionaryClash;

            }


            return null;
        }
        #endregion

        #endregion
    }


}
