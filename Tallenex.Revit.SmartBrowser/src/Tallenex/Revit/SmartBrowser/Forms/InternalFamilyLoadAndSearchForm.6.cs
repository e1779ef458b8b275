/*
 * Shows the family catalogue read from FamilyParameters.xml as a tree and lets the user inspect
 * families and load them into the active Revit document. The levels of the tree come from the
 * stored tree configuration. UpdateTree builds the nodes and records in _treeFamilies which
 * families end at which node. Selecting a node gathers the families of that node and every node
 * below it into _currentFamilies, which feeds the list view, the search and the clean actions.
 * Clicking a single list item resolves it by name to selectedFamily and fills the type list and
 * CurrentFamilyTypesParameters, and PopulateDataGridView then shows the chosen type's parameters
 * through parametersDT. The load buttons and dragging run LoadFamily or LoadFamilySymbol inside a
 * transaction through _commandData, while static fields carry the window bounds from one instance
 * to the next.
 */
#region Namespaces
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using LoadFamily;
using LoadFamily.XMLUtils;
using LoadFamily.XMLDataClases;
using Autodesk.Revit.Creation;
using Autodesk.Revit.UI;
using Autodesk.Revit;
using System.Web;

using Des=Autodesk.Revit.DB;
using Tallenex.Mui;
using Tallenex.Revit.SmartBrowser.XMLDataClases;
#endregion

namespace Tallenex.Revit.SmartBrowser.Forms
{

    /// <summary>
    /// Browses the families listed in FamilyParameters.xml in a tree whose levels follow the
    /// configured fields. It shows each type's parameters and loads families or single types into
    /// the active document.
    /// </summary>
    public class InternalFamilyLoadAndSearchForm : Form
    {

        #region Variables and constants
        bool _notSys = false;
        /// <summary>
        /// Maps the deepest node each family reached in UpdateTree to the families placed there.
        /// The keys are TreeNode references, so the map only fits the nodes currently in
        /// treeViewFamilies and has to be cleared whenever they are rebuilt.
        /// </summary>
        Dictionary<TreeNode, List<oFamily>> _treeFamilies = null;
        public bool VIEWEROK { get; set; }
        public bool ViewerOk { get; set; }

        /// <summary>
        /// Result of the last search. While it holds entries, lvFiles_Click resolves list items
        /// against it instead of _currentFamilies. Selecting a tree node or deleting a folder
        /// empties it, and a search that returns null leaves it null.
        /// </summary>
        List<oFamily> FoundFamilies { get; set; }
        /// <summary>
        /// Families of the selected tree node and all its descendants, refilled by
        /// treeViewFamilies_AfterSelect through ViewNodeFamilies. The search, the drag load and
        /// both clean actions read from this list, and list items are matched to it by oFamilyName.
        /// </summary>
        List<oFamily> _currentFamilies = null;
        /// <summary>
        /// Returns the field's list instance itself, so a caller holding it sees every later Clear
        /// and refill.
        /// </summary>
        public List<oFamily> CurrentFamilies { get { return _currentFamilies; } }

        DataSet _dataSetParameters = null;
        public DataSet DataSetParameters 
        {
            get { return _dataSetParameters; }
            set { _dataSetParameters = value; }
        }
        /// <summary>
        /// Index of the next folder segment while UpdateTree expands the mlFolder field for one
        /// family. It only carries meaning inside that loop.
        /// </summary>
        int pathIndex = 0;

        /// <summary>
        /// Family picked by a single click in lvFiles, and null again when the list selection
        /// becomes empty. Load Type, Load Family and Edit Family do nothing while it is null, and
        /// Sell shows a message instead.
        /// </summary>
        public oFamily selectedFamily = null;

        /// <summary>
        /// Parameters of the selected family, keyed by type name. PopulateDataGridView calls
        /// ContainsKey on it, so it must exist before the grid is filled. lvFiles_Click creates it
        /// before adding the type names whose selection triggers the fill.
        /// </summary>
        Dictionary<string, List<ParameterData>> _currentFamilyTypesParameters = null;
        public Dictionary<string, List<ParameterData>> CurrentFamilyTypesParameters 
        {
            get { return _currentFamilyTypesParameters; }
            set { _currentFamilyTypesParameters = value; }
        }

        /// <summary>
        /// Set by SearchForNode and read by UpdateTree straight after each call.
        /// </summary>
        TreeNode _parentNode = null;
        /// <summary>
        /// Ordered list of tree fields, where each entry with FilterFieldSelected set adds one
        /// level in UpdateTree. The instance built here is replaced in the constructor and again
        /// after the configure dialog returns OK.
        /// </summary>
        TreeConfigurationSettings _cofiguration = new TreeConfigurationSettings();

        /// <summary>
        /// The whole catalogue as read from FamilyParameters.xml. It is null after a failed read,
        /// and UpdateTree then leaves the tree as it is.
        /// </summary>
        Families _families = new Families();
        /// <summary>
        /// A single table reused for every type shown. It is created in the load handler, cleared
        /// and refilled by PopulateDataGridView, and bound to the grid as its DataSource.
        /// </summary>
        private DataTable parametersDT;

        /// <summary>
        /// Gives the load, drag and clean actions access to the application and its active
        /// document.
        /// </summary>
        public ExternalCommandData _commandData = null;

        /// <summary>
        /// These four bounds fields are static and therefore shared by every instance of the form
        /// in the process. FormClosing writes them and SetPosition reads them.
        /// </summary>
        private static int locationX = 0;
        private static int locationY = 0;
        private static int formHeight = 0;

        private static int formWidth = 0;
        #endregion Variables and constants

        #region Constructors

        /// <summary>
        /// InitializeComponent runs first, so the controls exist before the collections are set up
        /// and before Localization.SetControlsText changes their texts.
        /// </summary>
        public InternalFamilyLoadAndSearchForm()
        {
            InitializeComponent();
            FoundFamilies = new List<oFamily>();
            _treeFamilies = new Dictionary<TreeNode, List<oFamily>>();
            // The empty settings from the field initializer are replaced by the stored tree
            // configuration.
            _cofiguration = TreeViewFamiliesConfigurationManager.GetTreeViewFamiliesConfiguration();
            // Must not be null, because treeViewFamilies_AfterSelect clears it without checking.
            _currentFamilies = new List<oFamily>();

            // Runs last, after every control has been created, so all of them receive their
            // localized text.
            Localization.SetControlsText(this);
        }

        /// <summary>
        /// Only this constructor sets _commandData, which the load buttons and the drag handler
        /// need to reach the active document.
        /// </summary>
        public InternalFamilyLoadAndSearchForm(Autodesk.Revit.UI.ExternalCommandData commandData)
            : this()
        {
            // The parameterless constructor has already run through : this(), so the lists and the
            // configuration are in place when the command data is stored.
            _commandData = commandData;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Each view handler sets View first and then passes the list view by reference to
        /// ImageManager.ChangeListViewType.
        /// </summary>
        private void miViewList_Click(object sender, EventArgs e)
        {
            this.lvFiles.View = System.Windows.Forms.View.List;
            ImageManager.ChangeListViewType(ref this.lvFiles);
        }

        private void miDetails_Click(object sender, EventArgs e)
        {
            this.lvFiles.View = System.Windows.Forms.View.Details;
            // A ListView in Details view shows items only through its columns, so one wide column
            // is recreated here. Clearing first keeps repeated clicks from stacking up columns.
            lvFiles.Columns.Clear();

            // Create columns for the items and subitems.
            lvFiles.Columns.Add(" ", 500, HorizontalAlignment.Left);
            ImageManager.ChangeListViewType(ref this.lvFiles);
        }

        private void miViewThumbnails_Click(object sender, EventArgs e)
        {
            this.lvFiles.View = System.Windows.Forms.View.LargeIcon;
            ImageManager.ChangeListViewType(ref this.lvFiles);
        }

        /// <summary>
        /// Closing raises FormClosing, which stores the bounds for the next instance.
        /// </summary>
        private void buttonClose_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Runs once, when the form is first shown. It builds the parameter table, fills the search
        /// lists, reads the catalogue and builds the tree, and only then restores the saved
        /// position and size.
        /// </summary>
        private void FamilyLoadAndSearchForm_Load(object sender, EventArgs e)
        {
            // These column names are looked up again in ColorInstanceParameters and also serve as
            // localization keys for the headers.
            parametersDT = new DataTable();
            parametersDT.Columns.Add("tdParameterName", typeof(string));
            parametersDT.Columns.Add("tdParameterValue", typeof(string));
            // Typed bool so that ColorInstanceParameters can cast the cell value directly.
            parametersDT.Columns.Add("hidIsInstance", typeof(bool));
            PopulateSearchFields();

            // load / update the tree control
            try
            {
                // A missing or unreadable XML leaves _families null, which skips the tree build
                // below.
                _families = (Families)ApplicationData.DeserializeXml(_families.GetType(), "FamilyParameters.xml");
            }
            catch { _families = null; }

            // Neither a null nor an empty catalogue builds a tree, so the form then opens with an
            // empty tree and an empty list.
            if (_families != null && _families.OFamily.Count > 0)
            {
                UpdateTree();
            }

            // Needs comboBoxSearchType to have a selection, which PopulateSearchFields has just
            // set.
            SetAndFilterFields();

            // Because StartPosition is Manual, the location set here is used exactly as given.
            SetPosition();
        }

        /// <summary>
        /// Replaces the list content with the families of the selected node and all nodes below it.
        /// The details panel is cleared because no list item is selected afterwards.
        /// </summary>
        private void treeViewFamilies_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Emptying the search results makes lvFiles_Click look families up in the tree
            // selection again instead of in an old search.
            if (FoundFamilies != null)
                FoundFamilies.Clear();

            this.comboBoxType.Items.Clear();
            this.textBoxFileLocation.Clear();
            this.dataGridViewParameters.DataSource = null;

            // Cleared here because ViewNodeFamilies only appends.
            _currentFamilies.Clear();
            ViewNodeFamilies(this._currentFamilies, e.Node);
            // The list view is rebuilt from _currentFamilies, the same list that lvFiles_Click and
            // the drag handler later search by name.
            ImageManager.PopulateListView(ref this.ilRevitIcons, ref this.lvFiles, this._currentFamilies);
        }

        /// <summary>
        /// Clears the details when the selection becomes empty. Filling them is left to
        /// lvFiles_Click, which acts only when exactly one item is selected.
        /// </summary>
        private void lvFiles_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (this.lvFiles.SelectedItems.Count == 0)
            {
                selectedFamily = null;
                this.comboBoxType.Items.Clear();
                this.textBoxFileLocation.Clear();
                this.dataGridViewParameters.DataSource = null;
            }
        }

        /// <summary>
        /// Handles Click rather than SelectedIndexChanged, so the details panel is filled when an
        /// item is clicked.
        /// </summary>
        private void lvFiles_Click(object sender, EventArgs e)
        {
            // With several items selected, nothing changes here and the details of the earlier
            // single selection stay on screen.
            if (this.lvFiles.SelectedItems.Count == 1)
            {
                this.comboBoxType.Items.Clear();

                // A non-empty search result takes priority over the tree selection. The family is
                // matched by the list item's text. First throws if no family has that name, and
                // with duplicate names the first one wins.
                if (FoundFamilies == null || FoundFamilies != null && FoundFamilies.Count == 0)
                    selectedFamily = _currentFamilies.Where(fm => fm.oFamilyName == this.lvFiles.SelectedItems[0].Text.ToString()).First();
                else
                    selectedFamily = FoundFamilies.Where(fm => fm.oFamilyName == this.lvFiles.SelectedItems[0].Text.ToString()).First();
                // The type count bounds the loop that fills the dictionary and the combo box.
                int i = selectedFamily.Types.Count;
                _notSys = false;

                this.textBoxFileLocation.Text = selectedFamily.oPath;

                // A new dictionary is made on each click, so no type of the previously shown
                // family remains.
                CurrentFamilyTypesParameters = new Dictionary<string, List<ParameterData>>();
                for (int n = 0; n < i; n++)
                {
                    List<ParameterData> fp = selectedFamily.Types[n].Parameters;
                    // Add throws if a family has two types with the same TypeName.
                    CurrentFamilyTypesParameters.Add(selectedFamily.Types[n].TypeName, fp);
                    // The combo box lists the type names in the family's type order, and those
                    // names are the keys PopulateDataGridView looks up.
                    this.comboBoxType.Items.Add(selectedFamily.Types[n].TypeName);
                }
                // Setting the index fires comboBoxType_SelectedIndexChanged, which fills the grid.
                // The explicit call after it also covers a family with no types, where it only
                // clears the rows.
                if (this.comboBoxType.Items.Count > 0)
                    this.comboBoxType.SelectedIndex = 0;
                PopulateDataGridView();
            }
            else if (this.lvFiles.SelectedItems.Count == 0)
            {
                // Clears the same fields as lvFiles_SelectedIndexChanged does for an empty
                // selection.
                this.comboBoxType.Items.Clear();
                this.textBoxFileLocation.Clear();
                this.dataGridViewParameters.DataSource = null;
            }
        }

        /// <summary>
        /// Fires when lvFiles_Click sets index 0 and whenever the user picks another type.
        /// </summary>
        private void comboBoxType_SelectedIndexChanged(object sender, EventArgs e)
        {
            PopulateDataGridView();
        }

        /// <summary>
        /// ShowDialog blocks until the dialog closes. On any result other than OK, the tree and the
        /// configuration in use stay as they were.
        /// </summary>
        private void buttonConfigureFilter_Click(object sender, EventArgs e)
        {
            ConfigureTreeForm configureForm = new ConfigureTreeForm();
            configureForm.ShowDialog();
            if (configureForm.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                // The tree is rebuilt only after OK, from the configuration the dialog stored.
                _cofiguration = TreeViewFamiliesConfigurationManager.GetTreeViewFamiliesConfiguration();
                UpdateTree();
            }
        }

        /// <summary>
        /// Dragging items loads them straight into the active document, and no drag-and-drop
        /// operation is started. Each selected family is looked up by name in _currentFamilies and
        /// loaded in its own transaction. A false result from LoadFamily rolls back only that
        /// transaction, and the loop goes on with the next family.
        /// </summary>
        private void lvFiles_ItemDrag(object sender, ItemDragEventArgs e)
        {
            int count = lvFiles.SelectedItems.Count;
            Array fileFullPath = Array.CreateInstance(typeof(string), count);
            oFamily fam;
            Des.Transaction myTrans;

            for (int i = 0; i < count; i++)
            {
                // Items are matched by name in _currentFamilies even when the list shows search
                // results. First throws if no family in it has that name.
                fam = _currentFamilies.Where(fm => fm.oFamilyName == this.lvFiles.SelectedItems[i].Text.ToString()).First();
                // An entry without a path is skipped and no transaction is opened for it.
                if (!string.IsNullOrEmpty(fam.oPath))
                {
                    myTrans = new Des.Transaction(_commandData.Application.ActiveUIDocument.Document);
                    // Revit only allows a document change inside a started transaction, and the
                    // name given here is the one shown in Revit's undo list.
                    myTrans.Start("load type");
                    if (!_commandData.Application.ActiveUIDocument.Document.LoadFamily(fam.oPath))
                        myTrans.RollBack();
                    else
                        myTrans.Commit();
                }
            }
        }

        private void buttonGoToLocation_Click(object sender, EventArgs e)
        {
            // Only an existing file is shown, so an empty or stale path does nothing.
            if (this.textBoxFileLocation.Text.Length > 0 && File.Exists(textBoxFileLocation.Text))
            {
                // /select makes Explorer open the containing folder with the file highlighted. The
                // quotes keep a path with spaces as one argument.
                string argument = "/select, \"" + textBoxFileLocation.Text + "\"";
                System.Diagnostics.Process.Start("explorer.exe", argument);
            }
        }

        /// <summary>
        /// Only the first search text is checked. When it is empty, a message is shown and the list
        /// stays as it was.
        /// </summary>
        private void buttonSearch_Click(object sender, EventArgs e)
        {
            if (this.textBoxSearch.Text.Length > 0)
            {
                // The list and the details are cleared before the search runs, so a null or empty
                // result leaves an empty list.
                this.lvFiles.Items.Clear();
                this.comboBoxType.Items.Clear();
                this.textBoxFileLocation.Clear();
                this.dataGridViewParameters.DataSource = null;
                // The request is given the localized texts shown in the combo boxes, exactly as
                // they appear there.
                SearchRequestManager sq = new LoadFamily.SearchRequestManager();
                sq.SearchType = this.comboBoxSearchType.SelectedItem.ToString();
                sq.SearchCondition = this.comboBoxFilterTerm.SelectedItem.ToString();
                sq.SearchText = this.textBoxSearch.Text;
                // The second condition is sent only when its text box holds text.
                if (this.textBoxSearchAnd.Text.Length > 0)
                {
                    sq.SearchTextAnd = this.comboBoxSearchTypeAnd.SelectedItem.ToString();
                    sq.SearchConditionAnd = this.comboBoxFilterTermAnd.SelectedItem.ToString();
                    sq.SearchTextAnd = this.textBoxSearchAnd.Text;
                }
                // The search runs over _currentFamilies, that is, the families under the selected
                // tree node, not the whole catalogue.
                SearchManager searchManager = new LoadFamily.SearchManager(this._currentFamilies, sq);
                // From here on, as long as the result holds at least one family, lvFiles_Click
                // resolves clicked items in it rather than in the tree selection.
                FoundFamilies = searchManager.Search();

                // A null result shows a message. An empty list is passed on to the list view,
                // which was already cleared above.
                if (FoundFamilies != null)
                {
                    PopulateListViewWithSearchRezults();
                }
                else
                {
                    MessageBox.Show(Localization.GetString("msgNoFamily"));
                }

            }
            else
            { MessageBox.Show(Localization.GetString("msgEnterValue")); }
        }

        private void comboBoxSearchType_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetAndFilterFields();
        }

        private void buttonSell_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Loads only the type chosen in comboBoxType from the selected family file. The
        /// transaction is rolled back when LoadFamilySymbol returns false.
        /// </summary>
        private void buttonLoadType_Click(object sender, EventArgs e)
        {
            // Every check must pass. A missing family, path or type makes the click do nothing,
            // and no message is shown.
            if (this.selectedFamily != null && !String.IsNullOrEmpty(this.selectedFamily.oPath) && this.comboBoxType.SelectedItem != null && (!String.IsNullOrEmpty(this.comboBoxType.SelectedItem.ToString())))
            {
                Des.Transaction myTrans = new Des.Transaction(_commandData.Application.ActiveUIDocument.Document);
                myTrans.Start("load type");
                // The file path is paired with the type name taken from the combo box, which holds
                // the TypeName values read from the XML.
                if (!_commandData.Application.ActiveUIDocument.Document.LoadFamilySymbol(this.selectedFamily.oPath, this.comboBoxType.SelectedItem.ToString()))
                    myTrans.RollBack();
                else
                    myTrans.Commit();
            }
        }

        /// <summary>
        /// Loads the whole family file, with the transaction rolled back when LoadFamily returns
        /// false.
        /// </summary>
        private void buttonLoadFamily_Click(object sender, EventArgs e)
        {
            // Unlike Load Type, this needs no type to be selected and brings in the whole family
            // file.
            if (this.selectedFamily != null && !String.IsNullOrEmpty(this.selectedFamily.oPath))
            {
                Des.Transaction myTrans = new Des.Transaction(_commandData.Application.ActiveUIDocument.Document);
                myTrans.Start("load type");
                if (!_commandData.Application.ActiveUIDocument.Document.LoadFamily(this.selectedFamily.oPath))
                    myTrans.RollBack();
                else
                    myTrans.Commit();
            }
        }
        #endregion Methods
        /// <summary>
        /// Called both by comboBoxType_SelectedIndexChanged and directly by lvFiles_Click, so after
        /// a click it can run twice in a row. Clearing the table first keeps the rows from
        /// doubling.
        /// </summary>
        private void PopulateDataGridView()
        {
            // While the grid is bound to this same table, clearing its rows also empties the grid
            // when the new type has no parameters.
            parametersDT.Rows.Clear();
            string typeName = string.Empty;

            // SelectedItem is read only when the box has items. lvFiles_Click sets index 0 before
            // it calls this method, so SelectedItem is set by then.
            if (this.comboBoxType.Items.Count > 0)
                typeName = this.comboBoxType.SelectedItem.ToString();

            // The empty type name used for a family with no types fails this check, so no rows are
            // added.
            if (CurrentFamilyTypesParameters.ContainsKey(typeName) && !string.IsNullOrEmpty(typeName) &&
                CurrentFamilyTypesParameters[typeName].Count > 0)
            {
                foreach (ParameterData par in CurrentFamilyTypesParameters[typeName])
                {
                    // Rows come from the table's own NewRow, so they carry its three columns.
                    DataRow dataRow = parametersDT.NewRow();
                    dataRow["tdParameterName"] = par.ParameterName;
                    dataRow["tdParameterValue"] = par.ParameterValue;
                    dataRow["hidIsInstance"] = par.ParameterIsInstance;
                    parametersDT.Rows.Add(dataRow);
                }
            }

            // Binding and colouring happen only when rows were added. ColorInstanceParameters runs
            // after the binding so that it sees the new grid rows.
            if (CurrentFamilyTypesParameters.ContainsKey(typeName) && !string.IsNullOrEmpty(typeName) &&
                CurrentFamilyTypesParameters[typeName].Count > 0)
            {
                this.dataGridViewParameters.DataSource = parametersDT;
                ColorInstanceParameters();
            }

        }

        /// <summary>
        /// Type parameters (hidIsInstance false) get a dark grey value cell, and instance
        /// parameters keep the default colour. The cast needs every row to hold a bool in
        /// hidIsInstance.
        /// </summary>
        private void ColorInstanceParameters()
        {
            // set the headers and hide the instance flag column
            if (dataGridViewParameters != null && dataGridViewParameters.RowCount > 0)
            {
                this.dataGridViewParameters.Columns["tdParameterName"].HeaderText = Localization.GetString("tdParameterName");
                this.dataGridViewParameters.Columns["tdParameterValue"].HeaderText = Localization.GetString("tdParameterValue");
                // The flag stays in the bound data for the colour check but is hidden from view.
                this.dataGridViewParameters.Columns["hidIsInstance"].Visible = false;

            }

            // set the color
            if (dataGridViewParameters != null && dataGridViewParameters.RowCount > 0)
            {
                // Colours are set cell by cell after each binding, and again after each sort
                // through dataGridViewParameters_Sorted.
                for (int rowCount = 0; rowCount < dataGridViewParameters.Rows.Count; rowCount++)
                {
                    if (!(bool)dataGridViewParameters.Rows[rowCount].Cells["hidIsInstance"].Value)
                        dataGridViewParameters.Rows[rowCount].Cells["tdParameterValue"].Style.BackColor = System.Drawing.Color.DarkGray;
                }
            }
        }

        /// <summary>
        /// Rebuilds the whole tree from the XML using the current configuration. It runs only when
        /// _families already holds families. With none loaded, or once the list is null or empty,
        /// the tree is left as it is.
        /// </summary>
        private void UpdateTree()
        {
            // if load/searh form proceed with the update
            if (_families != null && _families.OFamily.Count > 0)
            {
                // The object is emptied but kept, because _families.GetType() below needs an
                // instance to name the type to deserialize.
                _families.OFamily.Clear();
                // re load the xml file
                try
                {
                    // The XML is read again on every rebuild, so changes saved by other actions
                    // show up. A read failure leaves _families null and the existing tree
                    // untouched.
                    _families = (Families)ApplicationData.DeserializeXml(_families.GetType(), "FamilyParameters.xml");
                }
                catch { _families = null; }

                if (_families != null && _families.OFamily.Count > 0)
                {
                    // order by path
                    List<oFamily> sortedList = _families.OFamily.OrderBy(kv => kv.oFolderParentName).ToList();
                    if (sortedList != null)
                    {
                        // The existing list is refilled rather than replaced, so _families.OFamily
                        // itself is in sorted order when
                        // deleteDirectoryFromXMLToolStripMenuItem_Click later saves it back to the
                        // XML.
                        _families.OFamily.Clear();
                        foreach (oFamily fm in sortedList)
                        {
                            _families.OFamily.Add(fm);
                        }
                    }

                    if (_families != null && _families.OFamily.Count > 0)
                    {
                        // The old nodes are discarded, so the map keyed by node references is
                        // cleared with them.
                        _treeFamilies.Clear();
                        treeViewFamilies.Nodes.Clear();
                        // Adding all nodes between BeginUpdate and EndUpdate keeps the tree from
                        // repainting after each node.
                        treeViewFamilies.BeginUpdate();
                        // The root node has no Tag, and SetImages and cmTree_Opened rely on that
                        // to tell it apart from the field levels.
                        TreeNode rootNode = treeViewFamilies.Nodes.Add("Families");

                        int familyCount = _families.OFamily.Count;

                        for (int familyIndex = 0; familyIndex < familyCount; familyIndex++)
                        {
                            oFamily fam = _families.OFamily[familyIndex];
                            // Families whose file is missing on disk are left out of the tree,
                            // though they stay in _families and in the XML.
                            if (File.Exists(fam.oPath))
                            {
                                TreeNode parent = rootNode;
                                // Stays 0 unless the folder field is selected, so the step-back
                                // check further down cannot fire for other fields.
                                int directoriesCount = 0;
                                // pathIndex is a field but is reset for every family, so segment
                                // counting always starts at the first folder of that family's
                                // path.
                                pathIndex = 0;

                                // Each selected configuration field adds one level below the
                                // previous one, in configuration order. A family ends up under the
                                // deepest node reached, which becomes its key in _treeFamilies.
                                for (int index = 0; index < _cofiguration.TreeConfigurationFields.Count; index++)
                                {
                                    // An unselected field adds no level. With no field selected at
                                    // all, every family sits directly on the root node.
                                    if (_cofiguration.TreeConfigurationFields[index].FilterFieldSelected)
                                    {
                                        TreeNode node = null;

                                        object value = GetValueByFilterName(_cofiguration.TreeConfigurationFields[index].MlCode, fam);

                                        // The folder field expands into one tree level per path
                                        // segment. For oFolderParentName "Doors\Interior" the
                                        // split gives 2 segments: the first pass uses "Doors" and
                                        // leaves pathIndex at 1, which is below 2, so index is
                                        // stepped back and the same field runs again with
                                        // "Interior". Then pathIndex is 2 and the loop moves on to
                                        // the next field.
                                        if (_cofiguration.TreeConfigurationFields[index].MlCode == "mlFolder") // for the folder string need to split for each folder
                                        {
                                            // A folder name without a backslash gives one segment,
                                            // so the field adds a single level and is not
                                            // repeated.
                                            string[] directories = fam.oFolderParentName.Split('\\');
                                            directoriesCount = directories.Length;
                                            value = directories[pathIndex];
                                            pathIndex++;

                                        }
                                        // _parentNode is the only result of SearchForNode and must
                                        // be reset before each call. Otherwise a match from an
                                        // earlier level or family would be reused.
                                        _parentNode = null;
                                        // Reuses an existing node with the same text and field
                                        // code under parent, so families with equal values share
                                        // one branch instead of getting duplicate siblings.
                                        SearchForNode(value,
                                            _cofiguration.TreeConfigurationFields[index].MlCode, parent);
                                        if (_parentNode != null)
                                        {
                                            node = _parentNode;
                                        }
                                        if (node == null)
                                        {
                                            // An empty value still gets its own level, labelled
                                            // "<Empty>".
                                            if (value == null || string.IsNullOrEmpty(value.ToString()))
                                            {
                                                node = parent.Nodes.Add("<Empty>");
                                            }
                                            else
                                            {
                                                node = parent.Nodes.Add(value.ToString());
                                            }
                                            // The Tag keeps the field code. SearchForNode matches
                                            // on it, SetImages picks the icon from it, and
                                            // cmTree_Opened enables folder deletion only for
                                            // "mlFolder".
                                            node.Tag = _cofiguration.TreeConfigurationFields[index].MlCode;
                                        }
                                        // The new or reused node becomes the parent for the next
                                        // selected field, or the final node when none follows.
                                        parent = node;

                                        // special case if folder go back one-step
                                        if (_cofiguration.TreeConfigurationFields[index].MlCode == "mlFolder" &&
                                            pathIndex < directoriesCount)
                                        {
                                            // step back
                                            index--;
                                        }
                                    }
                                }

                                // Families with the same values for all selected fields end at the
                                // same node and share one list here.
                                if (!_treeFamilies.ContainsKey(parent))
                                {
                                    _treeFamilies.Add(parent, new List<oFamily>());
                                }
                                _treeFamilies[parent].Add(fam);
                            }
                        }

                        treeViewFamilies.EndUpdate();
                        // Selecting the root fires AfterSelect, which fills the list with every
                        // family in the tree.
                        treeViewFamilies.SelectedNode = rootNode;
                        // Only the root is expanded, and the deeper levels stay collapsed until
                        // the user opens them.
                        rootNode.Expand();

                        // Images are set after EndUpdate, over the finished tree.
                        SetImages(rootNode);

                    }
                }
            }
        }

        /// <summary>
        /// Children are handled before the node itself. The root (no Tag) and folder levels get
        /// image 0, and every other field level gets image 1.
        /// </summary>
        private void SetImages(TreeNode rootNode)
        {
            foreach (TreeNode node in rootNode.Nodes)
            {
                SetImages(node);
            }

            // set images
            if (rootNode.Tag == null || (rootNode.Tag != null && rootNode.Tag.ToString().Equals("mlFolder")))
            {
                // Only ImageIndex is set, so a selected node still shows the tree's
                // SelectedImageIndex image, which is index 2.
                rootNode.ImageIndex = 0;
            }
            else if (rootNode.Tag != null && !rootNode.Tag.ToString().Equals("mlFolder"))
            {
                rootNode.ImageIndex = 1;
            }
        }

        /// <summary>
        /// Maps a configuration field code to the family value for that tree level. An unknown code
        /// gives null. For "mlFolder", the caller replaces this value with a single path segment.
        /// </summary>
        private object GetValueByFilterName(string filterField, oFamily family)
        {
            // The codes are compared with case-sensitive string Equals, and since the four codes
            // differ, at most one branch sets the value.
            object value = null;

            if (filterField.Equals("mlCategory"))
            {
                value = family.oCategory;
            }

            if (filterField.Equals("mlFolder"))
            {
                value = family.oFolderName;
            }

            if (filterField.Equals("mlUnitSystem"))
            {
                value = family.oUnitType;
            }

            if (filterField.Equals("mlInsertType"))
            {
                value = family.oHostType;
            }
            return value;
        }

        /// <summary>
        /// Searches only the direct children of node. Each match overwrites _parentNode, so when
        /// several children match, the last one visited wins. A null value never matches.
        /// </summary>
        private void SearchForNode(object value, string mlCode, TreeNode node)
        {
            // A match needs both the text and the Tag code. A category and a folder both named
            // "Doors" under the same parent therefore stay separate nodes.
            foreach (TreeNode nodeChild in node.Nodes)
            {
                if (value != null && value.Equals(nodeChild.Text) && mlCode.Equals(nodeChild.Tag))
                {
                    _parentNode = nodeChild;
                }
            }
        }

        /// <summary>
        /// Appends the families of node and of every node below it to _currentFamilies, children
        /// first. Nothing here removes entries, so the caller clears the list beforehand.
        /// </summary>
        private void ViewNodeFamilies(List<oFamily> families, TreeNode node)
        {
            foreach (TreeNode nodeChild in node.Nodes)
            {
                ViewNodeFamilies(_currentFamilies, nodeChild);
            }

            // A node has an entry only if some family ended exactly there, so intermediate nodes
            // are guarded by ContainsKey.
            if (_treeFamilies.ContainsKey(node))
                foreach (oFamily fam in _treeFamilies[node])
                {
                    _currentFamilies.Add(fam);
                }
        }

        /// <summary>
        /// Builds four sets of localized options and copies them into the search combo boxes,
        /// together with their default selections.
        /// </summary>
        private void PopulateSearchFields()
        {
            // A HashSet drops a localized string equal to one already added, so two keys with the
            // same translation appear once.
            HashSet<string> comboBoxSearchTypeItems = new HashSet<string>
            {
                Localization.GetString("searchFamilyName"),
                Localization.GetString("searchFamilyType"),
                Localization.GetString("tdParameterName")
            };

            // The second condition offers only the parameter-value search type, so this set has a
            // single entry.
            HashSet<string> comboBoxSearchTypeAndItems = new HashSet<string>
            {
                Localization.GetString("tdParameterValue")
            };

            HashSet<string> comboBoxFilterTermItems = new HashSet<string>
            {
                Localization.GetString("searchContains"),
                Localization.GetString("searchEquals"),
                Localization.GetString("searchDoesNotEqual"),
                Localization.GetString("searchDoesNotContain"),
                Localization.GetString("searchBeginsWith"),
                Localization.GetString("searchDoesNotBeginWith"),
                Localization.GetString("searchEndsWith"),
                Localization.GetString("searchDoesNotEndWith")
            };

            // Compared with the first condition, the second one adds the greater-than and
            // less-than comparisons.
            HashSet<string> comboBoxFilterTermAndItems = new HashSet<string>
            {
                Localization.GetString("searchContains"),
                Localization.GetString("searchEquals"),
                Localization.GetString("searchDoesNotEqual"),
                Localization.GetString("searchIsGreaterThan"),
                Localization.GetString("searchIsGreaterThanOrEqualsTo"),
                Localization.GetString("searchIsLessThan"),
                Localization.GetString("searchIsLessThanOrEqualsTo"),
                Localization.GetString("searchDoesNotContain"),
                Localization.GetString("searchBeginsWith"),
                Localization.GetString("searchDoesNotBeginWith"),
                Localization.GetString("searchEndsWith"),
                Localization.GetString("searchDoesNotEndWith")
            };

            // The lists are filled only once per form, so running this again does not duplicate
            // the entries.
            if (this.comboBoxFilterTerm.Items.Count == 0)
            {


                // Items are added in the order in which each set enumerates its entries.
                for (int i = 0; i < comboBoxSearchTypeItems.Count; i++)
                {
                    this.comboBoxSearchType.Items.Add(comboBoxSearchTypeItems.ElementAt(i));
                }

                for (int i = 0; i < comboBoxFilterTermItems.Count; i++)
                {
                    this.comboBoxFilterTerm.Items.Add(comboBoxFilterTermItems.ElementAt(i));
                }

                for (int i = 0; i < comboBoxFilterTermAndItems.Count; i++)
                {
                    this.comboBoxFilterTermAnd.Items.Add(comboBoxFilterTermAndItems.ElementAt(i));
                }

                for (int i = 0; i < comboBoxSearchTypeAndItems.Count; i++)
                {
                    this.comboBoxSearchTypeAnd.Items.Add(comboBoxSearchTypeAndItems.ElementAt(i));
                }

                // Selecting the first search type fires comboBoxSearchType_SelectedIndexChanged,
                // which sets the state of the second-condition fields.
                this.comboBoxSearchType.SelectedIndex = 0;
                // Index 0 in every box gives a default choice, so SelectedItem holds an entry when
                // buttonSearch_Click reads it.
                this.comboBoxFilterTerm.SelectedIndex = 0;
                this.comboBoxSearchTypeAnd.SelectedIndex = 0;
                this.comboBoxFilterTermAnd.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Shows FoundFamilies through the same ImageManager call that the tree selection uses.
        /// </summary>
        private void PopulateListViewWithSearchRezults()
        {
            ImageManager.PopulateListView(ref this.ilRevitIcons, ref this.lvFiles, this.FoundFamilies);
        }

        /// <summary>
        /// The second condition is offered only for parameter-name searches. Otherwise its text is
        /// cleared, so buttonSearch_Click skips it through its length check.
        /// </summary>
        private void SetAndFilterFields()
        {
            // Compares against a freshly localized string, the same one PopulateSearchFields put
            // into the list, so the check follows the current language.
            if (this.comboBoxSearchType.SelectedItem.ToString() == Localization.GetString("tdParameterName"))
            {
                this.comboBoxSearchTypeAnd.Enabled = true;
                this.comboBoxFilterTermAnd.Enabled = true;
                this.textBoxSearchAnd.Enabled = true;
            }
            else
            {
                this.comboBoxSearchTypeAnd.Enabled = false;
                this.comboBoxFilterTermAnd.Enabled = false;
                this.textBoxSearchAnd.Clear();
                this.textBoxSearchAnd.Enabled = false;
            }
        }

        /// <summary>
        /// The bounds are kept in static fields, so the next instance of this form in the same
        /// process reopens where this one closed.
        /// </summary>
        private void FamilyLoadAndSearchForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Stores the outer Height and Width, which SetPosition gives back through Size, itself
            // the outer size.
            System.Drawing.Point loc = this.Location;
            locationX = loc.X;
            locationY = this.Location.Y;
            formHeight = this.Height;
            formWidth = this.Width;
        }

        /// <summary>
        /// locationX 0 means no saved bounds. A form closed with its left edge at x = 0 therefore
        /// reopens at (100, 100) with the designer size.
        /// </summary>
        private void SetPosition()
        {
            if (locationX != 0)
            {
                this.Location = new System.Drawing.Point(locationX, locationY);
                this.Size = new System.Drawing.Size(formWidth, formHeight);
            }
            else
            {
                this.Location = new System.Drawing.Point(100, 100);
            }
        }

        /// <summary>
        /// Runs after each column sort, so the grey type-parameter cells are coloured again on the
        /// rows in their new order.
        /// </summary>
        private void dataGridViewParameters_Sorted(object sender, EventArgs e)
        {
            ColorInstanceParameters();
        }

        private void buttonEditFamily_Click(object sender, EventArgs e)
        {
            if (selectedFamily != null)
            {
                // The path is passed as state, so it is read before Close returns. Process.Start
                // opens the file with the program registered for its type on a thread-pool thread,
                // so this handler does not wait for that program to start.
                this.Close();
                System.Threading.ThreadPool.QueueUserWorkItem(
                     new System.Threading.WaitCallback(OpenFamily),
                     selectedFamily.oPath);
            }
        }

        /// <summary>
        /// stateInfo is the path handed to QueueUserWorkItem, and the cast expects a string.
        /// </summary>
        private static void OpenFamily(Object stateInfo)
        {
            string cmd = (string)stateInfo;
            Process.Start(cmd);
        }

        /// <summary>
        /// Removes from the XML every family whose first or last folder segment equals the selected
        /// node's text, saves the file and rebuilds the tree. A family in "Doors\Interior" is
        /// removed by selecting either "Doors" or "Interior". A family in "Doors\Interior\Fire" is
        /// removed by "Doors" but not by "Interior".
        /// </summary>
        private void deleteDirectoryFromXMLToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The list and the details are emptied because the families they show may be among
            // those removed.
            if (_currentFamilies != null)
                _currentFamilies.Clear();

            if (lvFiles.Items != null && lvFiles.Items.Count > 0)
                lvFiles.Items.Clear();

            if (textBoxFileLocation.Text.Length > 0)
                textBoxFileLocation.Text = string.Empty;

            if (FoundFamilies != null)
                FoundFamilies.Clear();

            //  remove selected data

            this.comboBoxType.Items.Clear();
            this.textBoxFileLocation.Clear();
            this.dataGridViewParameters.DataSource = null;

            // remove list 
            for (int index1 = 0; index1 < _families.OFamily.Count; index1++)
            {
                oFamily fam = _families.OFamily[index1];
                // Both checks compare whole segments with the node text, case-sensitively.
                string[] directories = fam.oFolderParentName.Split('\\');
                if (directories[directories.Length - 1].Equals(treeViewFamilies.SelectedNode.Text) ||
                    directories[0].Equals(treeViewFamilies.SelectedNode.Text))
                {
                    _families.OFamily.RemoveAt(index1);
                    // After each removal the scan starts over, because the loop's increment turns
                    // -1 into 0.
                    index1 = -1; // reset count
                }
            }

            // The tree is emptied before saving. If the reload below fails, _families is null,
            // UpdateTree does nothing and the tree stays empty.
            _treeFamilies.Clear();
            treeViewFamilies.Nodes.Clear();

            // The file is written before the reload, so UpdateTree reads the trimmed list. If
            // every family was removed, UpdateTree skips the rebuild and the tree stays empty.
            ApplicationData.SerializeXml(_families, "FamilyParameters.xml");

            // refresh the tree
            _families.OFamily.Clear();

            try
            {
                // Read here as well because UpdateTree only rebuilds when _families already holds
                // families, and it then reads the file once more itself.
                _families = (Families)ApplicationData.DeserializeXml(_families.GetType(), "FamilyParameters.xml");
            }
            catch { _families = null; }

            UpdateTree();

        }

        /// <summary>
        /// The delete entry is enabled only for folder-level nodes. A folder node whose text is
        /// "Families" is excluded as well, besides the root, which has no Tag.
        /// </summary>
        private void cmTree_Opened(object sender, EventArgs e)
        {
            if (treeViewFamilies.SelectedNode != null && treeViewFamilies.SelectedNode.Tag != null &&
                treeViewFamilies.SelectedNode.Tag.ToString().Equals("mlFolder") &&
                !treeViewFamilies.SelectedNode.Text.Equals("Families"))
            {
                // Items[0] is the delete entry, the first item added to cmTree in
                // InitializeComponent.
                cmTree.Items[0].Enabled = true;
            }
            else
            {
                cmTree.Items[0].Enabled = false;
            }
        }

        /// <summary>
        /// Cleans the selected list items in turn with the settings chosen in the dialog. The
        /// selection count is taken before the dialog opens.
        /// </summary>
        private void toolStripMenuItemSmartClean_Click(object sender, EventArgs e)
        {
            int count = lvFiles.SelectedItems.Count;

            CleanSettingsForm cs = new CleanSettingsForm();
            cs.ShowDialog();
            if (cs.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                PurgeSettingsXML purgeSettings = cs.CleanSettings;

                if (cs != null)
                {
                    // One cleaner instance processes every selected family in turn.
                    FamilyCleaner cleanFam = new FamilyCleaner();

                    oFamily fam;


                    for (int i = 0; i < count; i++)
                    {
                        // As in the drag handler, items are matched by name in _currentFamilies.
                        fam = _currentFamilies.Where(fm => fm.oFamilyName == this.lvFiles.SelectedItems[i].Text.ToString()).First();
                        if (!string.IsNullOrEmpty(fam.oPath))
                        {
                            cleanFam.CleanFamily(_commandData, null, fam.oPath, purgeSettings, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens the sell dialog modally for the family picked in the list.
        /// </summary>
        private void buttonSell_Click_1(object sender, EventArgs e)
        {
            if (selectedFamily != null)
            {
                SellForm sellForm = new SellForm(selectedFamily);
                sellForm.ShowDialog();
            }
            else
            {
                MessageBox.Show(Localization.GetString("msg000"));
            }
        }


        /// <summary>
        /// Cleans every family listed for the selected branch with the chosen settings, one file at
        /// a time, skipping entries without a path.
        /// </summary>
        private void familySmartCleanToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // When the branch lists no families, nothing happens and the settings dialog does not
            // open.
            if (_currentFamilies != null && _currentFamilies.Count > 0)
            {
                CleanSettingsForm cs = new CleanSettingsForm();
                cs.ShowDialog();
                if (cs.DialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    PurgeSettingsXML purgeSettings = cs.CleanSettings;

                    if (cs != null)
                    {
                        FamilyCleaner cleanFam = new FamilyCleaner();


                        for (int i = 0; i < _currentFamilies.Count; i++)
                        {
                            // get one by one family
                            if (!string.IsNullOrEmpty(_currentFamilies[i].oPath))
                            {
                                cleanFam.CleanFamily(_commandData, null, _currentFamilies[i].oPath, purgeSettings, true);
                            }
                        }
                    }
                }
            }
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Holds the components created with it in InitializeComponent, the two context menus and
        /// two image lists, so that Dispose can release them.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Disposes the container's components first and then lets the base class dispose the
        /// controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out every control and hooks the handlers above to their events, with
        /// layout suspended during setup and resumed at the end. The Sell button's Click goes to
        /// buttonSell_Click_1. Both Family Smart Clean entries and the Sell button start disabled
        /// and hidden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InternalFamilyLoadAndSearchForm));
            this.treeViewFamilies = new System.Windows.Forms.TreeView();
            this.cmTree = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.deleteDirectoryFromXMLToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.familySmartCleanToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.imageListForTree = new System.Windows.Forms.ImageList(this.components);
            this.buttonConfigureFilter = new System.Windows.Forms.Button();
            this.lvFiles = new System.Windows.Forms.ListView();
            this.cmFiles = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.miView = new System.Windows.Forms.ToolStripMenuItem();
            this.miViewList = new System.Windows.Forms.ToolStripMenuItem();
            this.miDetails = new System.Windows.Forms.ToolStripMenuItem();
            this.miViewThumbnails = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemSmartClean = new System.Windows.Forms.ToolStripMenuItem();
            this.ilRevitIcons = new System.Windows.Forms.ImageList(this.components);
            this.comboBoxSearchType = new System.Windows.Forms.ComboBox();
            this.comboBoxFilterTerm = new System.Windows.Forms.ComboBox();
            this.textBoxSearch = new System.Windows.Forms.TextBox();
            this.labelFilterBy = new System.Windows.Forms.Label();
            this.textBoxSearchAnd = new System.Windows.Forms.TextBox();
            this.comboBoxFilterTermAnd = new System.Windows.Forms.ComboBox();
            this.comboBoxSearchTypeAnd = new System.Windows.Forms.ComboBox();
            this.labelAnd = new System.Windows.Forms.Label();
            this.buttonSearch = new System.Windows.Forms.Button();
            this.labelFileLocation = new System.Windows.Forms.Label();
            this.textBoxFileLocation = new System.Windows.Forms.TextBox();
            this.buttonGoToLocation = new System.Windows.Forms.Button();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.buttonSell = new System.Windows.Forms.Button();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.buttonClose = new System.Windows.Forms.Button();
            this.buttonLoadType = new System.Windows.Forms.Button();
            this.buttonLoadFamily = new System.Windows.Forms.Button();
            this.buttonEditFamily = new System.Windows.Forms.Button();
            this.comboBoxType = new System.Windows.Forms.ComboBox();
            this.labelType = new System.Windows.Forms.Label();
            this.dataGridViewParameters = new System.Windows.Forms.DataGridView();
            this.cmTree.SuspendLayout();
            this.cmFiles.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewParameters)).BeginInit();
            this.SuspendLayout();
            // 
            // treeViewFamilies
            // 
            this.treeViewFamilies.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.treeViewFamilies.ContextMenuStrip = this.cmTree;
            this.treeViewFamilies.HideSelection = false;
            this.treeViewFamilies.ImageIndex = 2;
            this.treeViewFamilies.ImageList = this.imageListForTree;
            this.treeViewFamilies.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.treeViewFamilies.Indent = 19;
            this.treeViewFamilies.ItemHeight = 17;
            this.treeViewFamilies.Location = new System.Drawing.Point(14, 32);
            this.treeViewFamilies.Name = "treeViewFamilies";
            this.treeViewFamilies.SelectedImageIndex = 2;
            this.treeViewFamilies.Size = new System.Drawing.Size(180, 242);
            this.treeViewFamilies.TabIndex = 7;
            this.treeViewFamilies.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewFamilies_AfterSelect);
            // 
            // cmTree
            // 
            this.cmTree.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.deleteDirectoryFromXMLToolStripMenuItem,
            this.familySmartCleanToolStripMenuItem});
            this.cmTree.Name = "cmTree";
            this.cmTree.Size = new System.Drawing.Size(211, 48);
            this.cmTree.Opened += new System.EventHandler(this.cmTree_Opened);
            // 
            // deleteDirectoryFromXMLToolStripMenuItem
            // 
            this.deleteDirectoryFromXMLToolStripMenuItem.Name = "deleteDirectoryFromXMLToolStripMenuItem";
            this.deleteDirectoryFromXMLToolStripMenuItem.Size = new System.Drawing.Size(210, 22);
            this.deleteDirectoryFromXMLToolStripMenuItem.Text = "Delete Directory from XML";
            this.deleteDirectoryFromXMLToolStripMenuItem.Click += new System.EventHandler(this.deleteDirectoryFromXMLToolStripMenuItem_Click);
            // 
            // familySmartCleanToolStripMenuItem
            // 
            this.familySmartCleanToolStripMenuItem.Enabled = false;
            this.familySmartCleanToolStripMenuItem.Name = "familySmartCleanToolStripMenuItem";
            this.familySmartCleanToolStripMenuItem.Size = new System.Drawing.Size(210, 22);
            this.familySmartCleanToolStripMenuItem.Text = "Family Smart Clean";
            this.familySmartCleanToolStripMenuItem.Visible = false;
            this.familySmartCleanToolStripMenuItem.Click += new System.EventHandler(this.familySmartCleanToolStripMenuItem_Click);
            // 
            // imageListForTree
            // 
            this.imageListForTree.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListForTree.ImageStream")));
            this.imageListForTree.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListForTree.Images.SetKeyName(0, "folderIcon.JPG");
            this.imageListForTree.Images.SetKeyName(1, "emptyIcon.JPG");
            this.imageListForTree.Images.SetKeyName(2, "agt_forward-32.png");
            // 
            // buttonConfigureFilter
            // 
            this.buttonConfigureFilter.Location = new System.Drawing.Point(14, 3);
            this.buttonConfigureFilter.Name = "buttonConfigureFilter";
            this.buttonConfigureFilter.Size = new System.Drawing.Size(180, 23);
            this.buttonConfigureFilter.TabIndex = 8;
            this.buttonConfigureFilter.Text = "Configure Tree";
            this.buttonConfigureFilter.UseVisualStyleBackColor = true;
            this.buttonConfigureFilter.Click += new System.EventHandler(this.buttonConfigureFilter_Click);
            // 
            // lvFiles
            // 
            this.lvFiles.Activation = System.Windows.Forms.ItemActivation.OneClick;
            this.lvFiles.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.lvFiles.ContextMenuStrip = this.cmFiles;
            this.lvFiles.HideSelection = false;
            this.lvFiles.Location = new System.Drawing.Point(9, 32);
            this.lvFiles.Name = "lvFiles";
            this.lvFiles.Size = new System.Drawing.Size(607, 169);
            this.lvFiles.TabIndex = 9;
            this.lvFiles.UseCompatibleStateImageBehavior = false;
            this.lvFiles.SelectedIndexChanged += new System.EventHandler(this.lvFiles_SelectedIndexChanged);
            this.lvFiles.Click += new System.EventHandler(this.lvFiles_Click);
            // 
            // cmFiles
            // 
            this.cmFiles.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miView,
            this.toolStripMenuItemSmartClean});
            this.cmFiles.Name = "cmFiles";
            this.cmFiles.Size = new System.Drawing.Size(177, 48);
            // 
            // miView
            // 
            this.miView.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miViewList,
            this.miDetails,
            this.miViewThumbnails});
            this.miView.Name = "miView";
            this.miView.Size = new System.Drawing.Size(176, 22);
            this.miView.Text = "View";
            // 
            // miViewList
            // 
            this.miViewList.Name = "miViewList";
            this.miViewList.Size = new System.Drawing.Size(138, 22);
            this.miViewList.Text = "List";
            this.miViewList.Click += new System.EventHandler(this.miViewList_Click);
            // 
            // miDetails
            // 
            this.miDetails.Name = "miDetails";
            this.miDetails.Size = new System.Drawing.Size(138, 22);
            this.miDetails.Text = "Details";
            this.miDetails.Click += new System.EventHandler(this.miDetails_Click);
            // 
            // miViewThumbnails
            // 
            this.miViewThumbnails.Name = "miViewThumbnails";
            this.miViewThumbnails.Size = new System.Drawing.Size(138, 22);
            this.miViewThumbnails.Text = "Thumbnails";
            this.miViewThumbnails.Click += new System.EventHandler(this.miViewThumbnails_Click);
            // 
            // toolStripMenuItemSmartClean
            // 
            this.toolStripMenuItemSmartClean.Enabled = false;
            this.toolStripMenuItemSmartClean.Name = "toolStripMenuItemSmartClean";
            this.toolStripMenuItemSmartClean.Size = new System.Drawing.Size(176, 22);
            this.toolStripMenuItemSmartClean.Text = "Family Smart Clean";
            this.toolStripMenuItemSmartClean.Visible = false;
            this.toolStripMenuItemSmartClean.Click += new System.EventHandler(this.toolStripMenuItemSmartClean_Click);
            // 
            // ilRevitIcons
            // 
            this.ilRevitIcons.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.ilRevitIcons.ImageSize = new System.Drawing.Size(128, 128);
            this.ilRevitIcons.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // comboBoxSearchType
            // 
            this.comboBoxSearchType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxSearchType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSearchType.FormattingEnabled = true;
            this.comboBoxSearchType.Location = new System.Drawing.Point(14, 294);
            this.comboBoxSearchType.Name = "comboBoxSearchType";
            this.comboBoxSearchType.Size = new System.Drawing.Size(180, 21);
            this.comboBoxSearchType.TabIndex = 16;
            this.comboBoxSearchType.SelectedIndexChanged += new System.EventHandler(this.comboBoxSearchType_SelectedIndexChanged);
            // 
            // comboBoxFilterTerm
            // 
            this.comboBoxFilterTerm.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxFilterTerm.DropDownHeight = 170;
            this.comboBoxFilterTerm.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxFilterTerm.FormattingEnabled = true;
            this.comboBoxFilterTerm.IntegralHeight = false;
            this.comboBoxFilterTerm.Location = new System.Drawing.Point(13, 322);
            this.comboBoxFilterTerm.Name = "comboBoxFilterTerm";
            this.comboBoxFilterTerm.Size = new System.Drawing.Size(181, 21);
            this.comboBoxFilterTerm.TabIndex = 17;
            // 
            // textBoxSearch
            // 
            this.textBoxSearch.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxSearch.Location = new System.Drawing.Point(13, 349);
            this.textBoxSearch.Name = "textBoxSearch";
            this.textBoxSearch.Size = new System.Drawing.Size(181, 20);
            this.textBoxSearch.TabIndex = 18;
            // 
            // labelFilterBy
            // 
            this.labelFilterBy.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelFilterBy.AutoSize = true;
            this.labelFilterBy.Location = new System.Drawing.Point(14, 277);
            this.labelFilterBy.Name = "labelFilterBy";
            this.labelFilterBy.Size = new System.Drawing.Size(49, 13);
            this.labelFilterBy.TabIndex = 19;
            this.labelFilterBy.Text = "Filter by :";
            // 
            // textBoxSearchAnd
            // 
            this.textBoxSearchAnd.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxSearchAnd.Location = new System.Drawing.Point(13, 447);
            this.textBoxSearchAnd.Name = "textBoxSearchAnd";
            this.textBoxSearchAnd.Size = new System.Drawing.Size(181, 20);
            this.textBoxSearchAnd.TabIndex = 22;
            // 
            // comboBoxFilterTermAnd
            // 
            this.comboBoxFilterTermAnd.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxFilterTermAnd.DropDownHeight = 170;
            this.comboBoxFilterTermAnd.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxFilterTermAnd.FormattingEnabled = true;
            this.comboBoxFilterTermAnd.IntegralHeight = false;
            this.comboBoxFilterTermAnd.Location = new System.Drawing.Point(13, 420);
            this.comboBoxFilterTermAnd.Name = "comboBoxFilterTermAnd";
            this.comboBoxFilterTermAnd.Size = new System.Drawing.Size(181, 21);
            this.comboBoxFilterTermAnd.TabIndex = 21;
            // 
            // comboBoxSearchTypeAnd
            // 
            this.comboBoxSearchTypeAnd.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxSearchTypeAnd.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSearchTypeAnd.FormattingEnabled = true;
            this.comboBoxSearchTypeAnd.Location = new System.Drawing.Point(14, 392);
            this.comboBoxSearchTypeAnd.Name = "comboBoxSearchTypeAnd";
            this.comboBoxSearchTypeAnd.Size = new System.Drawing.Size(180, 21);
            this.comboBoxSearchTypeAnd.TabIndex = 20;
            // 
            // labelAnd
            // 
            this.labelAnd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelAnd.AutoSize = true;
            this.labelAnd.Location = new System.Drawing.Point(13, 373);
            this.labelAnd.Name = "labelAnd";
            this.labelAnd.Size = new System.Drawing.Size(32, 13);
            this.labelAnd.TabIndex = 23;
            this.labelAnd.Text = "And :";
            // 
            // buttonSearch
            // 
            this.buttonSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonSearch.Location = new System.Drawing.Point(119, 483);
            this.buttonSearch.Name = "buttonSearch";
            this.buttonSearch.Size = new System.Drawing.Size(75, 23);
            this.buttonSearch.TabIndex = 24;
            this.buttonSearch.Text = "Search";
            this.buttonSearch.UseVisualStyleBackColor = true;
            this.buttonSearch.Click += new System.EventHandler(this.buttonSearch_Click);
            // 
            // labelFileLocation
            // 
            this.labelFileLocation.AutoSize = true;
            this.labelFileLocation.Location = new System.Drawing.Point(6, 8);
            this.labelFileLocation.Name = "labelFileLocation";
            this.labelFileLocation.Size = new System.Drawing.Size(67, 13);
            this.labelFileLocation.TabIndex = 25;
            this.labelFileLocation.Text = "File Location";
            // 
            // textBoxFileLocation
            // 
            this.textBoxFileLocation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxFileLocation.Location = new System.Drawing.Point(91, 5);
            this.textBoxFileLocation.Name = "textBoxFileLocation";
            this.textBoxFileLocation.Size = new System.Drawing.Size(441, 20);
            this.textBoxFileLocation.TabIndex = 26;
            // 
            // buttonGoToLocation
            // 
            this.buttonGoToLocation.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonGoToLocation.Location = new System.Drawing.Point(538, 5);
            this.buttonGoToLocation.Name = "buttonGoToLocation";
            this.buttonGoToLocation.Size = new System.Drawing.Size(78, 23);
            this.buttonGoToLocation.TabIndex = 27;
            this.buttonGoToLocation.Text = "Open Folder";
            this.buttonGoToLocation.UseVisualStyleBackColor = true;
            this.buttonGoToLocation.Click += new System.EventHandler(this.buttonGoToLocation_Click);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.Location = new System.Drawing.Point(0, 12);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.buttonSearch);
            this.splitContainer1.Panel1.Controls.Add(this.comboBoxSearchType);
            this.splitContainer1.Panel1.Controls.Add(this.comboBoxFilterTerm);
            this.splitContainer1.Panel1.Controls.Add(this.textBoxSearch);
            this.splitContainer1.Panel1.Controls.Add(this.labelFilterBy);
            this.splitContainer1.Panel1.Controls.Add(this.comboBoxSearchTypeAnd);
            this.splitContainer1.Panel1.Controls.Add(this.comboBoxFilterTermAnd);
            this.splitContainer1.Panel1.Controls.Add(this.textBoxSearchAnd);
            this.splitContainer1.Panel1.Controls.Add(this.labelAnd);
            this.splitContainer1.Panel1.Controls.Add(this.treeViewFamilies);
            this.splitContainer1.Panel1.Controls.Add(this.buttonConfigureFilter);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.splitContainer2);
            this.splitContainer1.Size = new System.Drawing.Size(833, 516);
            this.splitContainer1.SplitterDistance = 202;
            this.splitContainer1.TabIndex = 29;
            // 
            // splitContainer2
            // 
            this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer2.Location = new System.Drawing.Point(0, 0);
            this.splitContainer2.Name = "splitContainer2";
            this.splitContainer2.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer2.Panel1
            // 
            this.splitContainer2.Panel1.Controls.Add(this.buttonGoToLocation);
            this.splitContainer2.Panel1.Controls.Add(this.lvFiles);
            this.splitContainer2.Panel1.Controls.Add(this.labelFileLocation);
            this.splitContainer2.Panel1.Controls.Add(this.textBoxFileLocation);
            this.splitContainer2.Panel1.Controls.Add(this.buttonSell);
            // 
            // splitContainer2.Panel2
            // 
            this.splitContainer2.Panel2.Controls.Add(this.tableLayoutPanel1);
            this.splitContainer2.Panel2.Controls.Add(this.comboBoxType);
            this.splitContainer2.Panel2.Controls.Add(this.labelType);
            this.splitContainer2.Panel2.Controls.Add(this.dataGridViewParameters);
            this.splitContainer2.Size = new System.Drawing.Size(627, 516);
            this.splitContainer2.SplitterDistance = 204;
            this.splitContainer2.TabIndex = 0;
            // 
            // buttonSell
            // 
            this.buttonSell.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonSell.Enabled = false;
            this.buttonSell.Location = new System.Drawing.Point(542, 5);
            this.buttonSell.Name = "buttonSell";
            this.buttonSell.Size = new System.Drawing.Size(75, 23);
            this.buttonSell.TabIndex = 28;
            this.buttonSell.Text = "Sell";
            this.buttonSell.UseVisualStyleBackColor = true;
            this.buttonSell.Visible = false;
            this.buttonSell.Click += new System.EventHandler(this.buttonSell_Click_1);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 5;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Controls.Add(this.buttonClose, 3, 0);
            this.tableLayoutPanel1.Controls.Add(this.buttonLoadType, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.buttonLoadFamily, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.buttonEditFamily, 2, 0);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(274, 269);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(342, 29);
            this.tableLayoutPanel1.TabIndex = 18;
            // 
            // buttonClose
            // 
            this.buttonClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonClose.AutoSize = true;
            this.buttonClose.Location = new System.Drawing.Point(264, 3);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(75, 23);
            this.buttonClose.TabIndex = 13;
            this.buttonClose.Text = "Close";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
            // 
            // buttonLoadType
            // 
            this.buttonLoadType.AutoSize = true;
            this.buttonLoadType.Location = new System.Drawing.Point(3, 3);
            this.buttonLoadType.Name = "buttonLoadType";
            this.buttonLoadType.Size = new System.Drawing.Size(75, 23);
            this.buttonLoadType.TabIndex = 17;
            this.buttonLoadType.Text = "Load Type";
            this.buttonLoadType.UseVisualStyleBackColor = true;
            this.buttonLoadType.Click += new System.EventHandler(this.buttonLoadType_Click);
            // 
            // buttonLoadFamily
            // 
            this.buttonLoadFamily.AutoSize = true;
            this.buttonLoadFamily.Location = new System.Drawing.Point(89, 3);
            this.buttonLoadFamily.Margin = new System.Windows.Forms.Padding(8, 3, 8, 3);
            this.buttonLoadFamily.Name = "buttonLoadFamily";
            this.buttonLoadFamily.Size = new System.Drawing.Size(83, 23);
            this.buttonLoadFamily.TabIndex = 18;
            this.buttonLoadFamily.Text = "Load Family";
            this.buttonLoadFamily.UseVisualStyleBackColor = true;
            this.buttonLoadFamily.Click += new System.EventHandler(this.buttonLoadFamily_Click);
            // 
            // buttonEditFamily
            // 
            this.buttonEditFamily.Location = new System.Drawing.Point(183, 3);
            this.buttonEditFamily.Name = "buttonEditFamily";
            this.buttonEditFamily.Size = new System.Drawing.Size(75, 23);
            this.buttonEditFamily.TabIndex = 19;
            this.buttonEditFamily.Text = "Edit Family";
            this.buttonEditFamily.UseVisualStyleBackColor = true;
            this.buttonEditFamily.Click += new System.EventHandler(this.buttonEditFamily_Click);
            // 
            // comboBoxType
            // 
            this.comboBoxType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxType.FormattingEnabled = true;
            this.comboBoxType.Location = new System.Drawing.Point(52, 3);
            this.comboBoxType.Name = "comboBoxType";
            this.comboBoxType.Size = new System.Drawing.Size(564, 21);
            this.comboBoxType.TabIndex = 15;
            this.comboBoxType.SelectedIndexChanged += new System.EventHandler(this.comboBoxType_SelectedIndexChanged);
            // 
            // labelType
            // 
            this.labelType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.labelType.AutoSize = true;
            this.labelType.Location = new System.Drawing.Point(15, 6);
            this.labelType.Name = "labelType";
            this.labelType.Size = new System.Drawing.Size(31, 13);
            this.labelType.TabIndex = 16;
            this.labelType.Text = "Type";
            // 
            // dataGridViewParameters
            // 
            this.dataGridViewParameters.AllowUserToAddRows = false;
            this.dataGridViewParameters.AllowUserToDeleteRows = false;
            this.dataGridViewParameters.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridViewParameters.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridViewParameters.Location = new System.Drawing.Point(18, 30);
            this.dataGridViewParameters.Name = "dataGridViewParameters";
            this.dataGridViewParameters.ReadOnly = true;
            this.dataGridViewParameters.RowHeadersVisible = false;
            this.dataGridViewParameters.Size = new System.Drawing.Size(598, 229);
            this.dataGridViewParameters.TabIndex = 14;
            // 
            // InternalFamilyLoadAndSearchForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(834, 530);
            this.Controls.Add(this.splitContainer1);
            this.Location = new System.Drawing.Point(100, 100);
            this.MinimumSize = new System.Drawing.Size(213, 129);
            this.Name = "InternalFamilyLoadAndSearchForm";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Smart Browser";
            this.Load += new System.EventHandler(this.FamilyLoadAndSearchForm_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FamilyLoadAndSearchForm_FormClosing);
            this.cmTree.ResumeLayout(false);
            this.cmFiles.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel1.PerformLayout();
            this.splitContainer2.Panel2.ResumeLayout(false);
            this.splitContainer2.Panel2.PerformLayout();
            this.splitContainer2.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewParameters)).EndInit();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.TreeView treeViewFamilies;
        private System.Windows.Forms.Button buttonConfigureFilter;
        /// <summary>
        /// Public, so code outside the form can reach the list view.
        /// </summary>
        public System.Windows.Forms.ListView lvFiles;
        internal System.Windows.Forms.ImageList ilRevitIcons;
        private System.Windows.Forms.ComboBox comboBoxSearchType;
        private System.Windows.Forms.ComboBox comboBoxFilterTerm;
        private System.Windows.Forms.TextBox textBoxSearch;
        private System.Windows.Forms.Label labelFilterBy;
        private System.Windows.Forms.TextBox textBoxSearchAnd;
        private System.Windows.Forms.ComboBox comboBoxFilterTermAnd;
        private System.Windows.Forms.ComboBox comboBoxSearchTypeAnd;
        private System.Windows.Forms.Label labelAnd;
        private System.Windows.Forms.Button buttonSearch;
        private System.Windows.Forms.Label labelFileLocation;
        private System.Windows.Forms.TextBox textBoxFileLocation;
        private System.Windows.Forms.Button buttonGoToLocation;
        internal System.Windows.Forms.ContextMenuStrip cmFiles;
        internal System.Windows.Forms.ToolStripMenuItem miView;
        internal System.Windows.Forms.ToolStripMenuItem miViewList;
        internal System.Windows.Forms.ToolStripMenuItem miDetails;
        internal System.Windows.Forms.ToolStripMenuItem miViewThumbnails;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.SplitContainer splitContainer2;
        internal System.Windows.Forms.ImageList imageListForTree;
        /// <summary>
        /// Holds the type names of the selected family, and its SelectedItem is the type that Load
        /// Type loads.
        /// </summary>
        internal System.Windows.Forms.ComboBox comboBoxType;
        internal System.Windows.Forms.Label labelType;
        /// <summary>
        /// Read-only grid bound to parametersDT, with one row per parameter of the chosen type.
        /// </summary>
        internal System.Windows.Forms.DataGridView dataGridViewParameters;
        private System.Windows.Forms.Button buttonClose;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Button buttonLoadType;
        private System.Windows.Forms.Button buttonLoadFamily;
        private System.Windows.Forms.Button buttonEditFamily;
        /// <summary>
        /// Context menu of the tree, whose first entry is the folder delete item toggled in
        /// cmTree_Opened.
        /// </summary>
        private System.Windows.Forms.ContextMenuStrip cmTree;
        private System.Windows.Forms.ToolStripMenuItem deleteDirectoryFromXMLToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemSmartClean;
        private System.Windows.Forms.Button buttonSell;
        private System.Windows.Forms.ToolStripMenuItem familySmartCleanToolStripMenuItem;
        #endregion
    }

}
