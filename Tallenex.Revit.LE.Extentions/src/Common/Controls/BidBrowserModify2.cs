/*
 * Provides a WinForms control that pairs a tree view with a data grid for browsing a DataTable of
 * Revit element data. The constructor builds the designer layout, localizes the texts, creates the
 * row and width dictionaries, and keeps the grouping, export and draw buttons and the grid menu
 * disabled until Init runs. The Init overloads first store their optional extras: visible columns,
 * element lists, documents and interference lookups. Each then calls the virtual three-argument
 * Init, which takes the active document, asks the controller for its filters, reads the group
 * fields, calls UpdateTree and enables the controls. Menu handlers copy the grid selection or
 * widen it to a whole column, and Refresh replays the tree's after-select handling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using System.Text;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;


using Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers;
using Tallenex.Revit.LE.Extentions.Common.Controls.DataSerializations;
using ElementFilter = Tallenex.Revit.LE.Extentions.Common.Controls.DataSerializations.ElementFilter;
using Tallenex.Revit.LE.Extentions.Common.Serializations;
using Tallenex.Revit.LE.Extentions.UniformatClasificationReader;
using Tallenex.Revit.LE.Extentions;
using Tallenex.Revit.LE.Extentions.UniformatClasificationReader.Controls;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify3.Interfaces;
using System.Reflection;

namespace Tallenex.Revit.LE.Extentions.Common.Controls
{
    public partial class BidBrowserModify2 : UserControl
    {
        #region Members

        public IDislapayDataTable _displayDTController;

        public ITreeViewController treeViewController = null;

        private List<Document> _allDocuments;
        public List<ElementInfoCS> _elements;
        public List<Tallenex.Revit.LE.Extentions.Common.Controls.ParameterInfo> _allParameters;
        public List<Tallenex.Revit.LE.Extentions.Common.Controls.ParameterInfo> _selectedParameter;
        /// <summary>
        /// Assigned only by the longest Init overload, and its keys are copied into
        /// mainInterferenceCheckElements there.
        /// </summary>
        public Dictionary<Element, List<Element>> ElementsDictionary;
        public Dictionary<int, int> elementSpaceDictionary;
        /// <summary>
        /// Keyed by each element's Id.IntegerValue. It is created here, so Init only builds a new
        /// one if outside code has set it to null. Init adds to it but never clears it, so entries
        /// from earlier Init calls remain.
        /// </summary>
        public Dictionary<int, Element> mainInterferenceCheckElements = new Dictionary<int, Element>();
        public Tallenex.Revit.LE.Extentions.Utilities.InterferenceCheckInterferenceRun.I_InterferenceRun InterferenceRunManager;
        public Common.InterferenceCheck.WithTable.I_InterferenceRun InterferenceRunManagerTable;
        public List<string> Sort = new List<string>();
        public List<KeyValue> RowFilter = new List<KeyValue>();
        public List<KeyValue> RowFilterGrid = new List<KeyValue>();
        public UIDocument _uidoc;
        public int ColumnIndex = -1;
        public int RowIndex = -1;
        public ParameterDataManager ParameterData = null;
        public DataTable _dataTable;

        public bool RefreshDataNeeded = true;
        public bool DataSettingsStarted = false;
        public bool SortTreeView = false;

        public bool isFlat = true;

        #region EVENTS

        public event EventHandler DataSourceChanged;
        public event EventHandler TreeAfterSelect;
        public event EventHandler DataUpdate;
        public event DataRowChangeEventHandler RowDeleted;
        /// <summary>
        /// These three are public delegate fields, not events, so outside code can invoke them or
        /// overwrite them with plain assignment.
        /// </summary>
        public EventHandler BeforeConfigure;
        public EventHandler AfterConfigure;
        public EventHandler AfterConfigureQuantity;
        public event EventHandler BeforeSelectColumns;
        public event EventHandler AfterSelectColumns;
        public event EventHandler RowCountChanged;

        public event EventHandler AfterDeletedAllOfSelected;
        public event EventHandler BeforeDelete;
        public event EventHandler AfterDelete;

        #endregion

        public Func<ElementSet, ElementSet> FilterElementsForDelete;
        public bool SelectAllRowsAfterTreeViewSelectionChanged = false;

        public event ListOfObjectsEventHandler SetRowFilterEvent;
        public bool initTransaction4Modless = false;

        List<string> _sortTmp = new List<string>();
        public List<KeyValue> _rowFilterTmp = new List<KeyValue>();

        public event SortDataEventHandler SortDataEvent;

        public bool UniformatReader = false;
        public List<UniformatEntry> UniformatEntries = new List<UniformatEntry>();
        public List<CCSSEntry> CCSSEntries = new List<CCSSEntry>();

        public TreeSearchText treeSearch;

        protected bool ConfigureGroupingOK;

        /// <summary>
        /// The value is copied from GlobalParameters when the control is constructed. Later changes
        /// to the global value do not reach this field unless it is reassigned.
        /// </summary>
        public string Column_Code = UniformatClasificationReader.GlobalParameters.Column_Code;

        private int emptySpatialElementId = -1234567890;

        public List<Tallenex.Revit.LE.Extentions.Common.Openings.OpeningInfo> allOpenings = new List<Tallenex.Revit.LE.Extentions.Common.Openings.OpeningInfo>();

        public string UNIQUEID = "UNIQUE_ID";
        public string JOINS_TO_ELEMENT = "JoinsToElementID";

        public string VIRTUAL_ROW = "IS_VIRTUAL_ROW";

        public List<string> _visibleColumns;
       
        protected Autodesk.Revit.UI.ExternalCommandData _commandData;
        protected Document _document;

        public BidBrowserControler _controler;

        /// <summary>
        /// Created empty in the constructor. None of the shown methods fill it.
        /// </summary>
        public Dictionary<TreeNode, List<DataRow>> _treeRows;

        public ElementFilter _filter;
        public ElementFilterSelected _filterSelected;

        public List<string> _groupFields;

        /// <summary>
        /// Created once in the constructor and exposed read-only through NewOldRows. The reference
        /// stays fixed, but callers can change its contents.
        /// </summary>
        Dictionary<DataRow, DataRow> _newOldRows;

        #region ColumnWidths DictionarY

        Dictionary<string, int> _columnsWidths;

        #endregion

        private bool sorted;
        public bool _resetRowFilterGrid;
        private List<DataGridViewCell> selected;
        public bool SelectingAllRows;
        public Func<DataGridView, bool> changeValueCustom;

        public Tallenex.Revit.LE.Extentions.Common.Openings.OpeningsProjectInfoPersistence _openingsPersistance;
        public List<LinkedDocumentInformation> SelectedLinkedDocumentInformationData;
        public DataTable ElementRelations;
        public DataTable AdditionalInfo;

        #endregion

        #region Controls

        private System.ComponentModel.IContainer components;
        public System.Windows.Forms.TreeView treeView;
        public System.Windows.Forms.DataGridView dataGridView;
        public ContextMenuStrip cmGrid;
        public Button btGeneric;
        public Button btGeneric1;
        public Button buttonExport2Excel;
        public TableLayoutPanel tableLayoutPanel1;
        public SplitContainer splitContainer1;
        private TableLayoutPanel tableLayoutPanel3;
        private ToolStripMenuItem menuItemCopyToClipboard;
        public ToolStripMenuItem menuItemSelectColumn;
        private ToolStripMenuItem menuItemFilterBySelectedData;
        private ToolStripMenuItem menuItemRemoveFilter;
        private ToolStripMenuItem menuItemDistinctValues;
        private ToolStripSeparator toolStripSeparator2;
        public Button buttonDrawTable;
        public Button buttonConfigureGrouping;
        private ToolStripMenuItem menuItemSort;
        private ToolStripMenuItem menuItemCreateAssembly;
        public ImageList imageList;
        public TableLayoutPanel tableLayoutPanelGrouping;
        public TableLayoutPanel tableLayoutPanelButtons;
        public ToolStripMenuItem menuItemChangeValue;
        public ToolStripMenuItem menuItemDeleteRows;
        public ToolStripSeparator toolStripSeparator1;
        public ToolStripSeparator toolStripSeparator3;

        #endregion

        #region Accessor

        /// <summary>
        /// Replacing the command data here does not update _document or _uidoc. Only Init derives
        /// those from the active UI document.
        /// </summary>
        public ExternalCommandData CommandData 
        {
            get 
            {
                return _commandData;
            }
            set
            {
                _commandData = value;
            }
        }

        /// <summary>
        /// Returns the live dictionary, not a copy, so additions or removals by callers affect this
        /// control's own map.
        /// </summary>
        public Dictionary<DataRow, DataRow> NewOldRows
        {
            get
            {
                return _newOldRows;
            }
        }

        public ContextMenuStrip GridContextMenu
        {
            get
            {
                return cmGrid;
            }
        }

        public DataGridView DataGridView
        {
            get
            {
                return dataGridView;    
            }
        }

        /// <summary>
        /// The setter only swaps the backing field. The tree is not rebuilt and the grid is not
        /// rebound until code such as Init or UpdateTree runs.
        /// </summary>
        public DataTable DataTable
        {
            get
            {
                return _dataTable;
            }
            set
            {
                _dataTable = value;
            }
        }

        /// <summary>
        /// Stays null until Init reads it from the filter. If that read throws, it keeps whatever
        /// value it had before.
        /// </summary>
        public List<string> GroupFields 
        {
            get
            {
                return _groupFields;
            }
        }

        public ElementFilterSelected FilterSelected 
        {
            get
            {
                return _filterSelected;
            }
        }

        public Button GenericButton
        {
            get
            {
                return btGeneric; 
            }
        }

        public Button GenericButton1
        {
            get
            {
                return btGeneric1;
            }
        }

        public Button ConfigureGroupingButton
        {
            get
            {
                return buttonConfigureGrouping; 
            }
        }

        public TreeView TreeView
        {
            get
            {
                return treeView;
            }
        }

        public string TreeViewRootName
        {
            get;
            set;
        }

        #endregion

        #region Methods

        public BidBrowserModify2()
        {
            InitializeComponent();

            // Localization, dictionary creation and disabling the controls run only when the
            // control is not in design mode, so the designer surface skips this runtime setup.
            if (DesignMode == false)
            {
                Tallenex.Mui.Localization.SetControlsText(this);

                SetMenuItemsMultiLanguage();

                _treeRows = new Dictionary<TreeNode, List<DataRow>>();
                _newOldRows = new Dictionary<DataRow, DataRow>();

                _columnsWidths = new Dictionary<string, int>();

                //Disable buttons
                buttonConfigureGrouping.Enabled = false;
                buttonExport2Excel.Enabled = false;
                buttonDrawTable.Enabled = false;
                cmGrid.Enabled = false;
            }
        }

        /// <summary>
        /// Each menu item's text is looked up with a resource key that matches the item's field
        /// name. Only these eight items are localized here; the separators and the sort-dependent
        /// items keep their designer text.
        /// </summary>
        void SetMenuItemsMultiLanguage()
        {
            menuItemDeleteRows.Text = Tallenex.Mui.Localization.GetString("menuItemDeleteRows");

            menuItemChangeValue.Text = Tallenex.Mui.Localization.GetString("menuItemChangeValue");

            menuItemSelectColumn.Text = Tallenex.Mui.Localization.GetString("menuItemSelectColumn");
            menuItemSort.Text = Tallenex.Mui.Localization.GetString("menuItemSort");
            menuItemFilterBySelectedData.Text = Tallenex.Mui.Localization.GetString("menuItemFilterBySelectedData");
            menuItemDistinctValues.Text = Tallenex.Mui.Localization.GetString("menuItemDistinctValues");
            menuItemRemoveFilter.Text = Tallenex.Mui.Localization.GetString("menuItemRemoveFilter");
            menuItemCopyToClipboard.Text = Tallenex.Mui.Localization.GetString("menuItemCopyToClipboard");
        }

        public void setRowCount()
        {
        }

        #region Init

        /// <summary>
        /// The caller must supply command data with an active UI document, because the document and
        /// a new UIDocument wrapper are taken from it with no null check. The overloads set their
        /// extra fields before calling this method, so an override sees them already filled.
        /// </summary>
        public virtual void Init(ExternalCommandData commandData, DataTable dataTable, BidBrowserControler controler)
        {
            _dataTable = dataTable;
            _commandData = commandData;
            _controler = controler;
            
            _document = _commandData.Application.ActiveUIDocument.Document;
            _uidoc = new UIDocument(_document);

            // Any exception from the controller or from deserializing the filter is swallowed. The
            // tree update and the enabling of the controls still run, and _filter, _filterSelected
            // and _groupFields may be left unset or keep earlier values.
            try
            {
                _controler.GetFilter(out _filter, out _filterSelected);

                _groupFields = _filter.DeserializeSelected().Fields;
            }
            catch { }

            // Called after the filters and group fields are in place, and before the controls are
            // enabled.
            UpdateTree();

            //Enable buttons
            buttonConfigureGrouping.Enabled = true;
            buttonExport2Excel.Enabled = true;
            buttonDrawTable.Enabled = true;
            cmGrid.Enabled = true;
        }

        /// <summary>
        /// Visible columns are stored before delegating, so the shared Init and any override of it
        /// can already read them.
        /// </summary>
        public void Init(ExternalCommandData commandData, DataTable dataTable, List<string> visibleColumns, BidBrowserControler controler)
        {
            _visibleColumns = visibleColumns;
            Init(commandData, dataTable, controler);
        }

        /// <summary>
        /// Stores the element list and the documents, then the visible columns, and delegates. The
        /// interference fields keep whatever values they had before.
        /// </summary>
        public void Init(ExternalCommandData commandData, DataTable dataTable, List<string> visibleColumns, BidBrowserControler controler, List<ElementInfoCS> elements, List<Document> allDocuments)
        {
            _allDocuments = allDocuments;
            _elements = elements;

            _visibleColumns = visibleColumns;
            Init(commandData, dataTable, controler);
        }

        public void Init(ExternalCommandData commandData, DataTable dataTable, List<string> visibleColumns, BidBrowserControler controler
            , List<ElementInfoCS> elements, Dictionary<Element, List<Element>> elementsDictionary, List<Document> allDocuments, Dictionary<int, int> elementSpaceDictionary, Tallenex.Revit.LE.Extentions.Utilities.InterferenceCheckInterferenceRun.I_InterferenceRun InterferenceRunManager)
        {
            _allDocuments = allDocuments;
            _elements = elements;

            ElementsDictionary = elementsDictionary;
            this.elementSpaceDictionary = elementSpaceDictionary;
            this.InterferenceRunManager = InterferenceRunManager;

            // A null or empty dictionary skips the copy entirely, and
            // mainInterferenceCheckElements keeps its previous contents.
            if (ElementsDictionary != null && ElementsDictionary.Count > 0)
            {
                if (mainInterferenceCheckElements == null)
                {
                    mainInterferenceCheckElements = new Dictionary<int, Element>();
                }

                foreach (var item in ElementsDictionary)
                {
                    // A key that throws while being read is skipped, and the loop goes on with the
                    // remaining keys.
                    try
                    {
                        // Duplicate ids keep their first element. For example, if two keys both
                        // have IntegerValue 42, only the first one enumerated is stored under 42.
                        if (item.Key.Id != null
                            && !mainInterferenceCheckElements.ContainsKey(item.Key.Id.IntegerValue))
                        {
                            mainInterferenceCheckElements.Add(item.Key.Id.IntegerValue, item.Key);
                        }
                    }
                    catch { }
                }
            }

            _visibleColumns = visibleColumns;

            Init(commandData, dataTable, controler);
        }

        #endregion

        #region Button Events

        private void buttonExport2Excel_Click(object sender, EventArgs e)
        {
            // Export runs only when the grid exists and has a data source. Otherwise the click
            // does nothing.
            if (dataGridView != null && dataGridView.DataSource != null)
            {
                Tallenex.Revit.LE.Extentions.Export.Excel.ExportToExcel(dataGridView);
            }
        }

        #endregion

        #region MenuItem Events

        private void miCopyToClipboard_Click(object sender, EventArgs e)
        {
            //Step 1 yank the data from the datagridview
            Clipboard.Clear();
            if( dataGridView.SelectedCells.Count > 0 )
                Clipboard.SetDataObject( dataGridView.GetClipboardContent() );
        }
        
        /// <summary>
        /// BeforeSelectColumns and AfterSelectColumns are raised even when no cell is selected and
        /// nothing changes in between.
        /// </summary>
        private void miSelectColumn_Click(object sender, EventArgs e)
        {
            if (BeforeSelectColumns != null)
            {
                BeforeSelectColumns(sender, e);
            }

            // Only one column is taken: the column of the first selected cell in SelectedCells
            // order. For example, with cells selected in columns 3 and 5, only one of those two
            // columns is widened.
            DataGridViewColumn selectedColumn = dataGridView.SelectedCells.Cast<DataGridViewCell>().Where(c => c.Selected == true).Select(c => dataGridView.Columns[c.ColumnIndex]).Distinct().FirstOrDefault();

            //http://stackoverflow.com/questions/5148714/selecting-a-column-by-heather-text-in-datagridview
            //http://msdn.microsoft.com/en-gb/library/02tk4hh3.aspx
            if (selectedColumn != null)
            {
                // Selecting each row's cell adds to the current selection rather than replacing
                // it, so cells selected in other columns stay selected.
                foreach (DataGridViewRow row in dataGridView.Rows)
                {
                    row.Cells[selectedColumn.Index].Selected = true;
                }
            }
            
            if (AfterSelectColumns != null)
            {
                AfterSelectColumns(sender, e);
            }
        }

        #endregion

        #region GUI Helpers

        /// <summary>
        /// Returns each column that holds at least one selected cell, once, in the order of first
        /// appearance in SelectedCells. The list is empty when nothing is selected.
        /// </summary>
        public List<DataGridViewColumn> GetSelectedColumns()
        {
            //http://stackoverflow.com/questions/5148714/selecting-a-column-by-heather-text-in-datagridview
            //http://msdn.microsoft.com/en-gb/library/02tk4hh3.aspx
            return dataGridView.SelectedCells.Cast<DataGridViewCell>().Select(c => dataGridView.Columns[c.ColumnIndex]).Distinct().ToList();
        }

        #endregion

        /// <summary>
        /// Builds after-select arguments for the current node and passes them straight to the
        /// handler, even when SelectedNode is null. Because it is declared without override, a call
        /// through a Control-typed reference runs the base Control.Refresh instead of this method.
        /// </summary>
        public void Refresh()
        {
            TreeViewEventArgs treeViewEventArgs = new TreeViewEventArgs(treeView.SelectedNode);
            treeView_AfterSelect(treeView, treeViewEventArgs);
        }

        #endregion
    }
}
