/*
 * Runs a Windows Forms browser for Revit families. It reads a families XML file from either the
 * local machine or the company location, and lists the families in a tree and in a column list
 * view. The constructors set which controls are shown, based on the pro flag, the local-or-company
 * choice and the StartUp switches. They also start a hidden DWFx viewer. Load finds and hides that
 * viewer, fills the file combo box from the configuration, and warns about a missing or undefined
 * file. Shown, and any later file choice, call InitializeBrowserAndLoadFamilies to read the
 * families and rebuild the tree. _isLoaded is set last in Load so that selecting a file during
 * Load does not start a load before Shown.
 */
using Tallenex.Revit.SmartBrowser.EvbeVikManager;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.IO;
using System.ServiceModel;
using System.Text;
using System.Web;
using System.Windows.Forms;
using System.Windows.Interop;
using Tallenex.Revit.LE.Extentions.Utilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Diagnostics.Eventing.Reader;
using Tallenex.Gui.Forms;
using Tallenex.Revit.SmartBrowser.CommonFunctions;
using Tallenex.Revit.SmartBrowser.DwfxManager;
using Tallenex.Revit.SmartBrowser.ProjectManager;
using Tallenex.Revit.SmartBrowser.XMLDataClases;
using LoadFamily;
using LoadFamily.XMLDataClases;
using Tallenex.Revit.SmartBrowser.Properties;
using Tallenex.Revit.SmartBrowser.Applications;
using Newtonsoft.Json.Linq;
using Form = System.Windows.Forms.Form;
using System.Runtime.InteropServices;

namespace Tallenex.Revit.SmartBrowser.Forms
{
    public partial class InternalFamilyLoadAndSearchForm : Form, Tallenex.Revit.LE.Extentions.Utilities.F1Help
    {
        /// <summary>
        /// Win32 ShowWindow, called with the window handle as an int. It is used only to hide the
        /// external viewer window once Load has found its handle.
        /// </summary>
        [DllImport("user32")]
        private static extern int ShowWindow(int hwnd, int nCmdShow);

        /// <summary>
        /// Set in Load from the handle returned by the viewer manager. It stays 0 when that call
        /// returns null, and ShowWindow is then called with 0.
        /// </summary>
        internal int hWnd = 0; // дескриптор окна
        private const int SW_HIDE = 0; // скрыть окно 
        private const int SW_SHOWNORMAL = 1; // показать новое окно
        private const int SW_RESTORE = 9; // Вывод на передний план ранее свернутого приложения. 

        #region fields and properies

        #region privat 

        /// <summary>
        /// True reads the local XML path and configuration. False reads the company ones and also
        /// hides the open-folder button and the modify-families commands. The constructor
        /// overwrites this default before anything reads it.
        /// </summary>
        private bool _fromLocal = true;
        /// <summary>
        /// The constructor replaces this initial instance with the one returned by
        /// TreeViewFamiliesConfigurationManager.
        /// </summary>
        private TreeConfigurationSettings _cofiguration = new TreeConfigurationSettings();
        /// <summary>
        /// Maps tree nodes to their families. If it is null or empty after UpdateTree,
        /// InitializeBrowserAndLoadFamilies disables the search controls.
        /// </summary>
        private Dictionary<TreeNode, List<oFamily>> _treeFamilies;
        /// <summary>
        /// Passed by ref to GetAllFamilies, so each load replaces it. In reload mode its OFamily
        /// list is then replaced with the matches found in the project.
        /// </summary>
        private Families _families = new Families();
        /// <summary>
        /// Filled by GetAllFamilies. Whether it is null decides the first checked state of
        /// checkBoxShowCgTrader.
        /// </summary>
        private Families _familiesWeb;
        /// <summary>
        /// The XML file being browsed. Load picks it from the configuration, a combo box selection
        /// overwrites it with the combo text, and the window title shows its file name.
        /// </summary>
        private string XMLFilePath = string.Empty;
        private List<oFamily> _currentFamilies;
        private DataSet _dataSetParameters;
        private int pathIndex;
        private Dictionary<string, List<ParameterData>> _currentFamilyTypesParameters;
        private bool growingPrice = true;
        private TreeNode _parentNode;
        private Dictionary<string, List<EvbeVikItem>> allToolsExtentions = new Dictionary<string, List<EvbeVikItem>>();
        private Dictionary<string, List<EvbeVikItem>> allToolsBimExtentions = new Dictionary<string, List<EvbeVikItem>>();
        private DataTable parametersDT;
        private TreeNode webFamiliesRoot;
        /// <summary>
        /// Set as the last step of Load. Until then, comboBoxFiles_SelectedIndexChanged ignores
        /// selection changes, including the one Load itself causes.
        /// </summary>
        private bool _isLoaded;
        /// <summary>
        /// Load adds these six headers to acListView1 in the order they are declared here, which
        /// sets the column order. Only the name column is an image column.
        /// </summary>
        private AcListView.AcListView.AcListViewColumnHeader nameHeader = new AcListView.AcListView.AcListViewColumnHeader(AcListView.ColumnType.image);
        private AcListView.AcListView.AcListViewColumnHeader versionHeader = new AcListView.AcListView.AcListViewColumnHeader(AcListView.ColumnType.text, "Version");
        private AcListView.AcListView.AcListViewColumnHeader priceHeader = new AcListView.AcListView.AcListViewColumnHeader(AcListView.ColumnType.text, "Price");
        private AcListView.AcListView.AcListViewColumnHeader descriptionHeader = new AcListView.AcListView.AcListViewColumnHeader(AcListView.ColumnType.text, "Description");
        private AcListView.AcListView.AcListViewColumnHeader sellerHeader = new AcListView.AcListView.AcListViewColumnHeader(AcListView.ColumnType.text, "Seller");
        private AcListView.AcListView.AcListViewColumnHeader manufacturerHeader = new AcListView.AcListView.AcListViewColumnHeader(AcListView.ColumnType.text, "Manufacturer");
        /// <summary>
        /// These four items are created only when _fromLocal and _pro are both true; otherwise they
        /// stay null.
        /// </summary>
        private ToolStripMenuItem menuItemModifyFamilies;
        private ToolStripMenuItem menuItemAddFamiliesForModify;
        private ToolStripMenuItem menuItemModifyFamiliesTree;
        private ToolStripMenuItem menuItemAddFamiliesForModifyTree;

        #endregion


        public oFamily selectedFamily;
        public ExternalCommandData _commandData;
        public FamilySymbol selectedFamilySymbol;
        public static List<oFamily> familiesForSale;
        /// <summary>
        /// Must be set before the form is shown. When it is true and families were read, the list
        /// is narrowed to families that match the project, and the reload button and focus-loss
        /// handlers are turned on.
        /// </summary>
        public bool FamilyReloadMode = false;
        /// <summary>
        /// Cleared to an empty string at the start of each Load.
        /// </summary>
        public string exitCode = string.Empty;
        private List<oFamily> FoundFamilies { get; set; }

        private bool _boolCollapsed = true;
        public bool VIEWEROK { get; set; }

        /// <summary>
        /// Read-only view of the list the constructor creates, so it is never null after
        /// construction.
        /// </summary>
        public List<oFamily> CurrentFamilies
        {
            get { return _currentFamilies; }
        }

        public Dictionary<string, List<ParameterData>> CurrentFamilyTypesParameters
        {
            get { return _currentFamilyTypesParameters; }
            set { _currentFamilyTypesParameters = value; }
        }

        public DataSet DataSetParameters
        {
            get
            {
                return _dataSetParameters;
            }
            set
            {
                _dataSetParameters = value;
            }
        }

        /// <summary>
        /// Set from the constructor argument. Together with _fromLocal it decides whether the
        /// modify-families button and menu items exist. It is separate from StartUp.Pro, which
        /// controls the pro tab.
        /// </summary>
        public bool _pro;

        #endregion

        /// <summary>
        /// InitializeComponent must run first because every later step changes designer controls.
        /// _fromLocal is computed before the visibility checks that depend on it.
        /// </summary>
        public InternalFamilyLoadAndSearchForm(bool pro)
        {
            InitializeComponent();
            _pro = pro;
            _fromLocal = CommonFunctions.CommonFunctions.DefineIfFamiliesShouldBeReadFromLocalMachine();

            // The modify button is shown, with localized text, only for a local source in pro
            // mode. Otherwise it is hidden.
            if (buttonModifyFamilies != null)
            {
                if (_fromLocal && _pro)
                {
                    this.buttonModifyFamilies.Text = Mui.Localization.GetString("CommandModifyFamilies");
                }
                else
                {
                    this.buttonModifyFamilies.Visible = false;
                }
            }

            // The open-folder button is hidden for a company source, or when the startup switch
            // asks for it.
            if (_fromLocal == false || StartUp.HideOpenFolderButtonInBrowserForm)
            {
                buttonGoToLocation.Visible = false;
            }

            // With selling hidden, the CGTrader option is unchecked and the tree is made 25 pixels
            // taller. The related panel and buttons are hidden in the design-mode check below.
            if (StartUp.HideSell)
            {
                this.checkBoxShowCgTrader.Checked = false;
                this.treeViewFamilies.Height += 25;
            }

            if (!this.DesignMode)
            {
                if (StartUp.HideSell)
                {
                    this.buttonAboutSeller.Visible = false;
                    this.buttonBuy.Visible = false;
                    this.buttonShare.Visible = false;
                    this.tableLayoutPanelShowCG.Visible = false;

                    this.menuItemAboutSeller.Visible = false;
                    this.menuItemBuyIt.Visible = false;
                    this.menuItemHighestPrice.Visible = false;
                    this.menuItemLowestPrice.Visible = false;
                    this.menuItemSellOrShareIt.Visible = false;
                    this.menuItemSortBy.Visible = false;
                }

                // Without tabs, splitContainer1 is moved from the browser tab straight onto the
                // form and the tab control is hidden. The container is then made 30 pixels taller
                // and the form padding is set to match.
                if (StartUp.HideTabs)
                {
                    this.tabPageSmartBrowser.Controls.Remove(this.splitContainer1);
                    this.tabControlMainWindow.Visible = false;
                    this.Controls.Add(this.splitContainer1);
                    this.splitContainer1.Height += 30;
                    this.Padding = new Padding(8, 8, 8, 4);
                }
                else
                {
                    // Any exception while reading tab texts is swallowed, and the tabs keep their
                    // designer texts.
                    try
                    {
                        this.tabPageSmartBrowser.Text = Mui.Localization.GetString("tabPageSmartBrowser");
                        this.tabPageBIMSolutions.Text = Mui.Localization.GetString("tabPageBIMSolutions");
                        this.tabPageEvbeVik.Text = Mui.Localization.GetString("tabPageEvbeVik");
                        this.tabPageSmartBorwserPro.Text = Mui.Localization.GetString("tabPageSmartBorwserPro");
                        this.tabPageHowtoUse.Text = Mui.Localization.GetString("tabPageHowtoUse");
                    }
                    catch
                    {
                    }
                }
            }

            // Follows StartUp.Pro, not the pro argument. The pro tab page is removed from the
            // collection rather than hidden.
            if (StartUp.Pro)
            {
                this.tabControlMainWindow.TabPages.Remove(this.tabPageSmartBorwserPro);
            }

            // Started here so the viewer process already exists when Load asks for its window
            // handle.
            DwfxExternalFormManager.StartHiddenDwfxViewForm();

            // The collections are created empty so later code can read them before any file has
            // been loaded.
            FoundFamilies = new List<oFamily>();
            _treeFamilies = new Dictionary<TreeNode, List<oFamily>>();
            _cofiguration = TreeViewFamiliesConfigurationManager.GetTreeViewFamiliesConfiguration();
            _currentFamilies = new List<oFamily>();
        }

        /// <summary>
        /// Runs the pro constructor first, so all visibility decisions are made before any texts
        /// are localized.
        /// </summary>
        public InternalFamilyLoadAndSearchForm(ExternalCommandData commandData, bool pro) : this(pro)
        {
            _commandData = commandData;
            // SetControlsText localizes the form's controls; the context-menu items below are then
            // given their texts one by one.
            Mui.Localization.SetControlsText(this);

            this.menuItemDeleteDirectoryFromXMLToolStripMenuItem.Text = Mui.Localization.GetString("menuItemDeleteDirectoryFromXMLToolStripMenuItem");
            this.menuItemDetails.Text = Mui.Localization.GetString("menuItemDetails");
            this.menuItemView.Text = Mui.Localization.GetString("menuItemView");
            this.menuItemViewList.Text = Mui.Localization.GetString("menuItemViewList");
            this.menuItemViewThumbnails.Text = Mui.Localization.GetString("menuItemViewThumbnails");
            // Several menu items reuse the resource keys of matching buttons, for example
            // menuItemAboutSeller uses buttonAboutSeller. Changing one of those strings changes
            // both controls.
            this.menuItemSortBy.Text = Mui.Localization.GetString("menuItemSortByPrice");
            this.menuItemLowestPrice.Text = Mui.Localization.GetString("menuItemLowestPrice");
            this.menuItemHighestPrice.Text = Mui.Localization.GetString("menuItemHighestPrice");
            this.menuItemAboutSeller.Text = Mui.Localization.GetString("buttonAboutSeller");
            this.menuItemBuyIt.Text = Mui.Localization.GetString("buttonBuyIt");
            this.menuItemEditFamily.Text = Mui.Localization.GetString("buttonEditFamily");
            this.menuItemSellOrShareIt.Text = Mui.Localization.GetString("buttonSell");
            this.menuItemPreview3D.Text = Mui.Localization.GetString("buttonPreview3d");

            // Same condition as the modify button in the pro constructor. Two items go at the end
            // of the file list menu cmFiles and two at the end of the tree menu cmTree, each wired
            // to its own click handler.
            if (_fromLocal && _pro)
            {
                menuItemModifyFamilies = new ToolStripMenuItem();
                this.menuItemModifyFamilies.Name = "menuItemModifyFamilies";
                this.menuItemModifyFamilies.Size = new System.Drawing.Size(137, 22);
                this.menuItemModifyFamilies.Text = Mui.Localization.GetString("CommandModifyFamilies");
                this.menuItemModifyFamilies.Visible = true;
                this.menuItemModifyFamilies.Click += new System.EventHandler(this.menuItemModifyFamilies_Click);
                this.cmFiles.Items.Add(this.menuItemModifyFamilies);

                menuItemAddFamiliesForModify = new ToolStripMenuItem();
                this.menuItemAddFamiliesForModify.Name = "menuItemModifyFamilies";
                this.menuItemAddFamiliesForModify.Size = new System.Drawing.Size(137, 22);
                this.menuItemAddFamiliesForModify.Text = Mui.Localization.GetString("menuItemAddFamiliesForModifyTree");
                this.menuItemAddFamiliesForModify.Visible = true;
                this.menuItemAddFamiliesForModify.Click += new System.EventHandler(this.menuItemAddFamiliesForModify_Click);
                this.cmFiles.Items.Add(this.menuItemAddFamiliesForModify);

                menuItemModifyFamiliesTree = new ToolStripMenuItem();
                this.menuItemModifyFamiliesTree.Name = "menuItemModifyFamiliesTree";
                this.menuItemModifyFamiliesTree.Size = new System.Drawing.Size(210, 22);
                this.menuItemModifyFamiliesTree.Text = Mui.Localization.GetString("CommandModifyFamilies");
                this.cmTree.Items.Add(this.menuItemModifyFamiliesTree);
                this.menuItemModifyFamiliesTree.Click += new System.EventHandler(this.menuItemModifyFamiliesTree_Click);

                menuItemAddFamiliesForModifyTree = new ToolStripMenuItem();
                this.menuItemAddFamiliesForModifyTree.Name = "menuItemModifyFamiliesTree";
                this.menuItemAddFamiliesForModifyTree.Size = new System.Drawing.Size(210, 22);
                this.menuItemAddFamiliesForModifyTree.Text = Mui.Localization.GetString("menuItemAddFamiliesForModifyTree");
                this.cmTree.Items.Add(this.menuItemAddFamiliesForModifyTree);
                this.menuItemAddFamiliesForModifyTree.Click += new System.EventHandler(this.menuItemAddFamiliesForModifyTree_Click);
            }

            this.buttonBuy.Text = Mui.Localization.GetString("buttonBuy");
            this.buttonShare.Text = Mui.Localization.GetString("buttonShare");

            // Each width is twice the measured width of one space plus the measured width of the
            // text. For example, if the helper returns 10 for the space and 60 for the text, the
            // width is 2 * 10 + 60 = 80. Any exception leaves the designer widths.
            try
            {
                Graphics grfx = this.CreateGraphics();
                this.buttonBuy.Width = 2 * FormsUtilities.GetWidthForText(" ", buttonBuy.Font, grfx, 10, 10) + FormsUtilities.GetWidthForText(buttonBuy.Text, buttonBuy.Font, grfx, buttonBuy.MinimumSize.Width, 10);
                this.buttonShare.Width = 2 * FormsUtilities.GetWidthForText(" ", buttonShare.Font, grfx, 10, 10) + FormsUtilities.GetWidthForText(buttonShare.Text, buttonShare.Font, grfx, buttonShare.MinimumSize.Width, 10);
                grfx.Dispose();
            }
            catch
            {
            }

            // Subscribed in code rather than in the designer, so drag support exists only when
            // this constructor is used.
            this.acListView1.ItemDrag += acListView1_ItemDrag;
        }

        /// <summary>
        /// Runs before Shown. It prepares the viewer, the columns, the search fields and the file
        /// list, but leaves reading the families to Shown.
        /// </summary>
        private void InternalFamilyLoadAndSearchForm_Load(object sender, EventArgs e)
        {
            this.hWnd = 0;

            object handle;
            // Asks once for the handle of the viewer started in the constructor; a null result
            // leaves hWnd at 0 and Load goes on without it.
            {
                // A single request to the viewer manager, with the argument 5000 as given. A null
                // result leaves hWnd at 0.
                handle = DwfxExternalFormManager.GetStartedProcessWithProceseCountCheckLoopHWND(5000);
                if (handle != null)
                {
                    this.hWnd = (int)handle;
                }
            }

            ShowWindow(this.hWnd, SW_HIDE); // делаем окно невидимым

            // Added on every Load of this instance; the order here is the display order.
            acListView1.Columns.Add(nameHeader);
            acListView1.Columns.Add(versionHeader);
            acListView1.Columns.Add(priceHeader);
            acListView1.Columns.Add(descriptionHeader);
            acListView1.Columns.Add(sellerHeader);
            acListView1.Columns.Add(manufacturerHeader);


            selectedFamilySymbol = null;
            exitCode = string.Empty;

            // Progress is shown only if it is not already showing. Later steps hide it around
            // message boxes and show it again.
            if (!Progress.IsShown)
            {
                Progress.Show(Mui.Localization.GetString("messageBoxCaptionPreparingContent"), true);
            }

            // parametersDT is passed by ref, so the helper can create or replace the table.
            CommonFunctions.CommonFunctions.InitializeParametersDT(ref parametersDT);

            CommonFunctions.CommonFunctions.PopulateSearchFields(this.comboBoxFilterTerm, this.comboBoxSearchType, this.comboBoxFilterTermAnd, this.comboBoxSearchTypeAnd);

            DataLoadConfigurationFields configure = null;

            // The source choice picks both the current file path and the configuration that lists
            // the other candidate files.
            if (_fromLocal)
            {
                XMLFilePath = CommonFunctions.CommonFunctions.GetCurrentXMLFilePath();
                configure = CommonFunctions.CommonFunctions.GetXMLConfiguration();
            }
            else
            {
                XMLFilePath = CommonFunctions.CommonFunctions.GetCurrentXMLFilePathCompany();
                configure = CommonFunctions.CommonFunctions.GetXMLConfigurationCompany();
            }

            // Each configured path is checked. Empty paths are ignored. A path whose directory is
            // missing hits an empty branch and is not added. A path whose file is missing is
            // skipped. A duplicate is skipped. Anything else is added. For example, [a.xml, a.xml,
            // missing.xml] with a.xml present yields one entry.
            if (configure != null && configure.Paths != null && configure.Paths.Count > 0)
            {
                foreach (string path in configure.Paths)
                {
                    if (!string.IsNullOrEmpty(path))
                    {
                        if (!Directory.Exists(Path.GetDirectoryName(path)))
                        {

                        }
                        else if (!File.Exists(path))
                        {
                            continue;
                        }
                        else if (comboBoxFiles.Items.Contains(path))
                        {
                            continue;
                        }
                        else
                        {
                            comboBoxFiles.Items.Add(path);
                        }
                    }
                }

                // The current file is selected only if it survived the filtering above. That
                // selection raises SelectedIndexChanged, which does nothing yet because _isLoaded
                // is still false.
                if (!string.IsNullOrEmpty(XMLFilePath))
                {
                    if (comboBoxFiles.Items != null && comboBoxFiles.Items.Count > 0 && comboBoxFiles.Items.Contains(XMLFilePath))
                    {
                        comboBoxFiles.SelectedItem = XMLFilePath;
                    }
                }
            }

            // A current file that does not exist gets one of two messages. Its name differs from
            // the default families file, or it is the default but more than one path is
            // configured: show file-not-found. It is the default with at most one path: ask the
            // user to run the browser options.
            if (!string.IsNullOrEmpty(XMLFilePath) && !File.Exists(XMLFilePath))
            {
                if (Progress.IsShown)
                {
                    Progress.Hide(false);
                }
                string fileName = Path.GetFileName(XMLFilePath); 
                if(fileName != Resources.SmartBrowser_FamiliesFile || (fileName == Resources.SmartBrowser_FamiliesFile && configure != null && configure.Paths != null && configure.Paths.Count > 1))
                {
                    MessageBox.Show(string.Format(Mui.Localization.GetString("messageFileNotFound"), XMLFilePath), CurrentComponent.Component.DisplayName,
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else if (fileName == Resources.SmartBrowser_FamiliesFile)
                {
                    MessageBox.Show(Mui.Localization.GetString("messageRunBrowserOptions"), CurrentComponent.Component.DisplayName,
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                if (!Progress.IsShown)
                {
                    Progress.Show(false);
                }
            }
            else if (string.IsNullOrEmpty(XMLFilePath) && !_fromLocal)
            {
                if (Progress.IsShown)
                {
                    Progress.Hide(false);
                }
                MessageBox.Show(Mui.Localization.GetString("messagePleaseDefineFile"), CurrentComponent.Component.DisplayName,
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                if (!Progress.IsShown)
                {
                    Progress.Show(false);
                }

            }

            // After the fields and window position are set, all family-specific buttons and menu
            // items are hidden or disabled, since no family is selected yet.
            SetAndFilterFields();
            SetPosition();
            buttonEditFamily.Visible = false;
            buttonGoToLocation.Enabled = false;
            buttonShare.Visible = false;
            buttonBuy.Visible = false;
            menuItemAboutSeller.Visible = false;
            menuItemBuyIt.Visible = false;
            menuItemSellOrShareIt.Visible = false;
            menuItemEditFamily.Visible = false;
            buttonPreview3d.Enabled = false;
            menuItemPreview3D.Visible = false;
            this.buttonAboutSeller.Visible = false;
            // Set again at the end of InitializeBrowserAndLoadFamilies, after the progress window
            // is hidden.
            WindowState = FormWindowState.Normal;

            _isLoaded = true;
        }

        /// <summary>
        /// Uses the combo's Text rather than SelectedItem. It ignores changes before Load finishes
        /// and blank or whitespace-only text.
        /// </summary>
        private void comboBoxFiles_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_isLoaded && comboBoxFiles != null && comboBoxFiles.Items != null && comboBoxFiles.Items.Count > 0 && !string.IsNullOrEmpty(comboBoxFiles.Text.Trim()))
            {
                XMLFilePath = comboBoxFiles.Text;
                this.InitializeBrowserAndLoadFamilies();
            }
        }

        /// <summary>
        /// The first family load happens here, after the form is visible, and uses the XMLFilePath
        /// chosen in Load.
        /// </summary>
        private void InternalFamilyLoadAndSearchForm_Shown(object sender, EventArgs e)
        {
            InitializeBrowserAndLoadFamilies();
        }

        /// <summary>
        /// Shared by Shown and by file selection. It reads the families for XMLFilePath, sets the
        /// CGTrader checkbox, applies reload filtering, rebuilds the tree and updates the search
        /// controls and the title.
        /// </summary>
        private void InitializeBrowserAndLoadFamilies()
        {
            // Defaults to true. It is read from the saved form settings only when selling is
            // visible and the switch to remember the checkbox is on.
            bool boolShowCG = true;
            if (!StartUp.HideSell)
            {
                if (StartUp.RememberShowCGTraderCheckBoxState)
                {
                    CgTraderState stateCG = null;
                    try
                    {
                        stateCG = new CgTraderState();
                        // A failed read, or a null result, falls back to a new CgTraderState, so
                        // boolShowCG takes that object's ShowCgTrader value.
                        stateCG = (CgTraderState) Tallenex.Revit.LE.Extentions.Utilities.ApplicationData.DeserializeXml(stateCG.GetType(), "FormSetting.xml", Resources.ApplicationData_Product, Resources.ApplicationData_SubProduct);
                    }
                    catch
                    {
                        stateCG = null;
                    }

                    if (stateCG == null)
                    {
                        stateCG = new CgTraderState();
                    }

                    boolShowCG = stateCG.ShowCgTrader;
                }
            }

            // Both family collections are replaced through ref. The web set is requested according
            // to boolShowCG.
            GetAllFamilies(XMLFilePath, ref _families, ref _familiesWeb, boolShowCG, _fromLocal);
            if (!StartUp.HideSell)
            {
                // First checked only if web families came back, then overridden by the remembered
                // state. For example, web families are null: unchecked. Web families exist and the
                // saved value is false: unchecked.
                this.checkBoxShowCgTrader.Checked = _familiesWeb != null;
                if (checkBoxShowCgTrader.Checked && StartUp.RememberShowCGTraderCheckBoxState)
                {
                    checkBoxShowCgTrader.Checked = boolShowCG;
                }
            }

            // An empty or missing family list shows a message after progress is hidden. Execution
            // still continues to build an empty tree.
            if (_families != null)
            {
                if (_families.OFamily == null || (_families.OFamily != null && _families.OFamily.Count == 0))
                {
                    if (Progress.IsShown)
                    {
                        Progress.Hide(true);
                    }

                    MessageBox.Show(Mui.Localization.GetString("messageNoFile"), CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }

            // Skipped when no families were read. Otherwise the list is replaced by the project
            // matches, and the reload button and the handlers for focus loss on the tree and list
            // are turned on.
            if (FamilyReloadMode && _families != null && _families.OFamily != null && _families.OFamily.Count > 0)
            {
                ProjectFamiliesManager pf = new ProjectFamiliesManager(_commandData);
                _families.OFamily = pf.SearchForSameFamiliesForRealoadInProject(_families, true);

                treeViewFamilies.LostFocus += treeViewFamilies_LostFocus;
                acListView1.LostFocus += acListView1_LostFocus;

                if (this.buttonReload != null)
                {
                    this.buttonReload.Visible = true;
                }
            }

            // Rebuilds the tree from the families just read, which also refills _treeFamilies.
            UpdateTree(true);

            if (Progress.IsShown)
            {
                Progress.Hide(true);
            }

            WindowState = FormWindowState.Normal;

            // An empty tree disables the search button, the search fields and the search-all
            // checkbox.
            if (_treeFamilies == null || (_treeFamilies != null && _treeFamilies.Count == 0))
            {
                buttonSearch.Enabled = false;
                comboBoxSearchType.Enabled = false;
                comboBoxFilterTerm.Enabled = false;
                textBoxSearch.Enabled = false;
                checkBoxSearchAll.Enabled = false;
            }

            // The title becomes the localized form name, then " - ", then the file name. For
            // example, a path ending in families.xml gives "<localized name> - families.xml".
            if (!string.IsNullOrEmpty(XMLFilePath))
            {
                this.Text = Mui.Localization.GetString(this.Name);
                this.Text = this.Text + " - " + Path.GetFileName(XMLFilePath);
            }
        }
    }
}
