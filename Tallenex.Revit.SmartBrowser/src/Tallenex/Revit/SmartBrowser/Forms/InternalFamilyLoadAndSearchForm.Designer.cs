using System.Threading;
using System.Windows.Forms;
using Tallenex.Revit.LE.Extentions.Utilities;

namespace Tallenex.Revit.SmartBrowser.Forms
{
    /// <summary>
    /// The browser's controls (the form came without its designer part): the library tree and
    /// the search on the left, the thumbnail list in the middle, the family's types, parameters
    /// and buttons on the right, the product tabs beside the browser tab.
    /// </summary>
    partial class InternalFamilyLoadAndSearchForm
    {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tabControlMainWindow = new TabControl();
            this.tabPageSmartBrowser = new TabPage();
            this.tabPageBIMSolutions = new TabPage();
            this.tabPageEvbeVik = new TabPage();
            this.tabPageSmartBorwserPro = new TabPage();
            this.tabPageHowtoUse = new TabPage();
            this.splitContainer1 = new SplitContainer();
            this.treeViewFamilies = new TreeView();
            this.comboBoxFiles = new ComboBox();
            this.buttonConfigureFilter = new Button();
            this.tableLayoutPanelShowCG = new TableLayoutPanel();
            this.checkBoxShowCgTrader = new CheckBox();
            this.comboBoxFilterTerm = new ComboBox();
            this.comboBoxSearchType = new ComboBox();
            this.textBoxSearch = new TextBox();
            this.comboBoxFilterTermAnd = new ComboBox();
            this.comboBoxSearchTypeAnd = new ComboBox();
            this.textBoxSearchAnd = new TextBox();
            this.checkBoxSearchAll = new CheckBox();
            this.buttonSearch = new Button();
            this.acListView1 = new Tallenex.Revit.AcListView.AcListView();
            this.labelCountInListView = new Label();
            this.tableLayoutPanel4 = new TableLayoutPanel();
            this.labelType = new Label();
            this.comboBoxType = new ComboBox();
            this.dataGridViewParameters = new DataGridView();
            this.richTextBoxDescription = new RichTextBox();
            this.tableLayoutPanelPreviewImage = new TableLayoutPanel();
            this.pictureBoxPreviewImage = new PictureBox();
            this.textBoxFileLocation = new TextBox();
            this.buttonGoToLocation = new Button();
            this.buttonLoadFamily = new Button();
            this.buttonLoadType = new Button();
            this.buttonEditFamily = new Button();
            this.buttonPreview3d = new Button();
            this.buttonModifyFamilies = new Button();
            this.buttonReload = new Button();
            this.buttonBuy = new Button();
            this.buttonShare = new Button();
            this.buttonAboutSeller = new Button();
            this.buttonClose = new Button();
            this.flowLayoutPanelForToolsAdds = new FlowLayoutPanel();
            this.comboBoxCategories = new ComboBox();
            this.flowLayoutPanelForBIMToolsAdds = new FlowLayoutPanel();
            this.comboBoxBIMCategories = new ComboBox();
            this.cmFiles = new ContextMenuStrip(this.components);
            this.menuItemView = new ToolStripMenuItem();
            this.menuItemViewList = new ToolStripMenuItem();
            this.menuItemDetails = new ToolStripMenuItem();
            this.menuItemViewThumbnails = new ToolStripMenuItem();
            this.menuItemSortBy = new ToolStripMenuItem();
            this.menuItemLowestPrice = new ToolStripMenuItem();
            this.menuItemHighestPrice = new ToolStripMenuItem();
            this.menuItemEditFamily = new ToolStripMenuItem();
            this.menuItemPreview3D = new ToolStripMenuItem();
            this.familySmartCleanToolStripMenuItem = new ToolStripMenuItem();
            this.menuItemBuyIt = new ToolStripMenuItem();
            this.menuItemSellOrShareIt = new ToolStripMenuItem();
            this.menuItemAboutSeller = new ToolStripMenuItem();
            this.cmTree = new ContextMenuStrip(this.components);
            this.menuItemDeleteDirectoryFromXMLToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripMenuItemSmartClean = new ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)this.dataGridViewParameters).BeginInit();
            ((System.ComponentModel.ISupportInitialize)this.splitContainer1).BeginInit();
            this.SuspendLayout();

            // Left: library file, tree, Show CGTrader, search rows.
            Panel left = new Panel { Dock = DockStyle.Left, Width = 260 };
            this.comboBoxFiles.Name = "comboBoxFiles";
            this.comboBoxFiles.Dock = DockStyle.Top;
            this.comboBoxFiles.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxFiles.SelectedIndexChanged += new System.EventHandler(this.comboBoxFiles_SelectedIndexChanged);
            this.treeViewFamilies.Name = "treeViewFamilies";
            this.treeViewFamilies.Dock = DockStyle.Fill;
            this.treeViewFamilies.HideSelection = false;
            this.treeViewFamilies.ContextMenuStrip = this.cmTree;
            this.treeViewFamilies.AfterSelect += new TreeViewEventHandler(this.treeViewFamilies_AfterSelect);
            this.buttonConfigureFilter.Name = "buttonConfigureFilter";
            this.buttonConfigureFilter.Text = "Configure";
            this.buttonConfigureFilter.Dock = DockStyle.Top;
            this.buttonConfigureFilter.Click += new System.EventHandler(this.buttonConfigureFilter_Click);
            this.tableLayoutPanelShowCG.Name = "tableLayoutPanelShowCG";
            this.tableLayoutPanelShowCG.Dock = DockStyle.Bottom;
            this.tableLayoutPanelShowCG.Height = 25;
            this.tableLayoutPanelShowCG.Controls.Add(this.checkBoxShowCgTrader, 0, 0);
            this.checkBoxShowCgTrader.Name = "checkBoxShowCgTrader";
            this.checkBoxShowCgTrader.Text = "Show CGTrader";
            this.checkBoxShowCgTrader.Checked = true;
            this.checkBoxShowCgTrader.Click += new System.EventHandler(this.checkBoxShowCgTrader_Click);
            TableLayoutPanel search = new TableLayoutPanel { Dock = DockStyle.Bottom, Height = 170, ColumnCount = 1 };
            foreach (Control c in new Control[] { this.comboBoxFilterTerm, this.comboBoxSearchType, this.textBoxSearch, this.comboBoxFilterTermAnd, this.comboBoxSearchTypeAnd, this.textBoxSearchAnd, this.checkBoxSearchAll, this.buttonSearch })
            {
                c.Dock = DockStyle.Fill;
                search.Controls.Add(c);
            }
            this.comboBoxFilterTerm.Name = "comboBoxFilterTerm";
            this.comboBoxSearchType.Name = "comboBoxSearchType";
            this.comboBoxSearchType.SelectedIndexChanged += new System.EventHandler(this.comboBoxSearchType_SelectedIndexChanged);
            this.textBoxSearch.Name = "textBoxSearch";
            this.comboBoxFilterTermAnd.Name = "comboBoxFilterTermAnd";
            this.comboBoxSearchTypeAnd.Name = "comboBoxSearchTypeAnd";
            this.textBoxSearchAnd.Name = "textBoxSearchAnd";
            this.checkBoxSearchAll.Name = "checkBoxSearchAll";
            this.checkBoxSearchAll.Text = "Search all";
            this.buttonSearch.Name = "buttonSearch";
            this.buttonSearch.Text = "Search";
            this.buttonSearch.Click += new System.EventHandler(this.buttonSearch_Click);
            left.Controls.Add(this.treeViewFamilies);
            left.Controls.Add(this.buttonConfigureFilter);
            left.Controls.Add(this.comboBoxFiles);
            left.Controls.Add(this.tableLayoutPanelShowCG);
            left.Controls.Add(search);

            // Middle: the thumbnails and their count.
            this.acListView1.Name = "acListView1";
            this.acListView1.Dock = DockStyle.Fill;
            this.acListView1.ContextMenuStrip = this.cmFiles;
            this.acListView1.SelectionChanged += new System.EventHandler(this.acListView1_SelectionChanged);
            this.acListView1.ColumnClick += new System.EventHandler<Tallenex.Revit.AcListView.ColumnClickEventArgs>(this.acListView1_ColumnClick);
            this.acListView1.ItemCollectionChanged += new System.EventHandler<Tallenex.Revit.AcListView.ItemCollectionChangedEventArgs>(this.acListView1_ItemCollectionChanged);
            this.labelCountInListView.Name = "labelCountInListView";
            this.labelCountInListView.Dock = DockStyle.Bottom;
            this.labelCountInListView.Text = "0";
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Dock = DockStyle.Fill;
            this.splitContainer1.SplitterDistance = 420;
            this.splitContainer1.Panel1.Controls.Add(this.acListView1);
            this.splitContainer1.Panel1.Controls.Add(this.labelCountInListView);

            // Right: preview, types, parameters (or the description), location and buttons.
            this.tableLayoutPanelPreviewImage.Name = "tableLayoutPanelPreviewImage";
            this.tableLayoutPanelPreviewImage.Dock = DockStyle.Top;
            this.tableLayoutPanelPreviewImage.Height = 134;
            this.tableLayoutPanelPreviewImage.Visible = false;
            this.tableLayoutPanelPreviewImage.Controls.Add(this.pictureBoxPreviewImage, 0, 0);
            this.pictureBoxPreviewImage.Name = "pictureBoxPreviewImage";
            this.pictureBoxPreviewImage.Size = new System.Drawing.Size(128, 128);
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            this.tableLayoutPanel4.Dock = DockStyle.Fill;
            this.tableLayoutPanel4.ColumnCount = 2;
            this.tableLayoutPanel4.RowCount = 2;
            this.tableLayoutPanel4.RowStyles.Add(new RowStyle(SizeType.Absolute, 28));
            this.tableLayoutPanel4.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            this.tableLayoutPanel4.Controls.Add(this.labelType, 0, 0);
            this.tableLayoutPanel4.Controls.Add(this.comboBoxType, 1, 0);
            this.tableLayoutPanel4.Controls.Add(this.dataGridViewParameters, 0, 1);
            this.tableLayoutPanel4.SetColumnSpan(this.dataGridViewParameters, 2);
            this.labelType.Name = "labelType";
            this.labelType.Text = "Type";
            this.comboBoxType.Name = "comboBoxType";
            this.comboBoxType.Dock = DockStyle.Fill;
            this.comboBoxType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxType.SelectedIndexChanged += new System.EventHandler(this.comboBoxType_SelectedIndexChanged);
            this.dataGridViewParameters.Name = "dataGridViewParameters";
            this.dataGridViewParameters.Dock = DockStyle.Fill;
            this.dataGridViewParameters.AllowUserToAddRows = false;
            this.dataGridViewParameters.ReadOnly = true;
            this.dataGridViewParameters.Sorted += new System.EventHandler(this.dataGridViewParameters_Sorted);
            this.richTextBoxDescription.Name = "richTextBoxDescription";
            this.richTextBoxDescription.Dock = DockStyle.Fill;
            this.richTextBoxDescription.ReadOnly = true;
            this.richTextBoxDescription.Visible = false;
            Panel location = new Panel { Dock = DockStyle.Bottom, Height = 24 };
            this.textBoxFileLocation.Name = "textBoxFileLocation";
            this.textBoxFileLocation.Dock = DockStyle.Fill;
            this.textBoxFileLocation.ReadOnly = true;
            this.buttonGoToLocation.Name = "buttonGoToLocation";
            this.buttonGoToLocation.Text = "...";
            this.buttonGoToLocation.Dock = DockStyle.Right;
            this.buttonGoToLocation.Width = 30;
            this.buttonGoToLocation.Click += new System.EventHandler(this.buttonGoToLocation_Click);
            location.Controls.Add(this.textBoxFileLocation);
            location.Controls.Add(this.buttonGoToLocation);
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 64 };
            AddButton(buttons, this.buttonLoadFamily, "buttonLoadFamily", "Load family", this.buttonLoadFamily_Click);
            AddButton(buttons, this.buttonLoadType, "buttonLoadType", "Load type", this.buttonLoadType_Click);
            AddButton(buttons, this.buttonEditFamily, "buttonEditFamily", "Edit family", this.buttonEditFamily_Click);
            AddButton(buttons, this.buttonPreview3d, "buttonPreview3d", "Preview 3D", this.buttonPreview3d_Click);
            AddButton(buttons, this.buttonModifyFamilies, "buttonModifyFamilies", "Modify families", this.buttonModifyFamilies_Click);
            AddButton(buttons, this.buttonReload, "buttonReload", "Reload", this.buttonReload_Click);
            this.buttonReload.Visible = false;
            AddButton(buttons, this.buttonBuy, "buttonBuy", "Buy", null);
            this.buttonBuy.MouseClick += new MouseEventHandler(this.buttonBuy_ClickButtonArea);
            AddButton(buttons, this.buttonShare, "buttonShare", "Share", null);
            this.buttonShare.MouseClick += new MouseEventHandler(this.buttonSell_ClickButtonArea);
            AddButton(buttons, this.buttonAboutSeller, "buttonAboutSeller", "About seller", this.buttonAboutSeller_Click);
            AddButton(buttons, this.buttonClose, "buttonClose", "Close", this.buttonClose_Click);
            this.splitContainer1.Panel2.Controls.Add(this.tableLayoutPanel4);
            this.splitContainer1.Panel2.Controls.Add(this.tableLayoutPanelPreviewImage);
            this.splitContainer1.Panel2.Controls.Add(location);
            this.splitContainer1.Panel2.Controls.Add(buttons);

            // The browser tab and the product tabs.
            this.tabPageSmartBrowser.Name = "tabPageSmartBrowser";
            this.tabPageSmartBrowser.Text = "Browser";
            this.tabPageSmartBrowser.Controls.Add(this.splitContainer1);
            this.tabPageSmartBrowser.Controls.Add(left);
            this.tabPageEvbeVik.Name = "tabPageEvbeVik";
            this.tabPageEvbeVik.Controls.Add(this.flowLayoutPanelForToolsAdds);
            this.tabPageEvbeVik.Controls.Add(this.comboBoxCategories);
            this.tabPageEvbeVik.Enter += new System.EventHandler(this.tabPageEvbeVik_Enter);
            this.tabPageEvbeVik.Leave += new System.EventHandler(this.tabPageEvbeVik_Leave);
            this.flowLayoutPanelForToolsAdds.Name = "flowLayoutPanelForToolsAdds";
            this.flowLayoutPanelForToolsAdds.Dock = DockStyle.Fill;
            this.flowLayoutPanelForToolsAdds.AutoScroll = true;
            this.comboBoxCategories.Name = "comboBoxCategories";
            this.comboBoxCategories.Dock = DockStyle.Top;
            this.comboBoxCategories.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxCategories.SelectedIndexChanged += new System.EventHandler(this.comboBoxCategories_SelectedIndexChanged);
            this.tabPageBIMSolutions.Name = "tabPageBIMSolutions";
            this.tabPageBIMSolutions.Controls.Add(this.flowLayoutPanelForBIMToolsAdds);
            this.tabPageBIMSolutions.Controls.Add(this.comboBoxBIMCategories);
            this.tabPageBIMSolutions.Enter += new System.EventHandler(this.tabPageBIMSolutions_Enter);
            this.tabPageBIMSolutions.Leave += new System.EventHandler(this.tabPageBIMSolutions_Leave);
            this.flowLayoutPanelForBIMToolsAdds.Name = "flowLayoutPanelForBIMToolsAdds";
            this.flowLayoutPanelForBIMToolsAdds.Dock = DockStyle.Fill;
            this.flowLayoutPanelForBIMToolsAdds.AutoScroll = true;
            this.comboBoxBIMCategories.Name = "comboBoxBIMCategories";
            this.comboBoxBIMCategories.Dock = DockStyle.Top;
            this.comboBoxBIMCategories.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxBIMCategories.SelectedIndexChanged += new System.EventHandler(this.comboBoxBIMCategories_SelectedIndexChanged);
            this.tabPageSmartBorwserPro.Name = "tabPageSmartBorwserPro";
            this.tabPageHowtoUse.Name = "tabPageHowtoUse";
            this.tabPageHowtoUse.Enter += new System.EventHandler(this.tabPageHowtoUse_Enter);
            this.tabControlMainWindow.Name = "tabControlMainWindow";
            this.tabControlMainWindow.Dock = DockStyle.Fill;
            this.tabControlMainWindow.TabPages.AddRange(new TabPage[] { this.tabPageSmartBrowser, this.tabPageBIMSolutions, this.tabPageEvbeVik, this.tabPageSmartBorwserPro, this.tabPageHowtoUse });

            // The list's menu and the tree's menu.
            this.menuItemView.Name = "menuItemView";
            this.menuItemView.DropDownItems.AddRange(new ToolStripItem[] { this.menuItemViewList, this.menuItemDetails, this.menuItemViewThumbnails });
            this.menuItemViewList.Name = "menuItemViewList";
            this.menuItemDetails.Name = "menuItemDetails";
            this.menuItemDetails.Click += new System.EventHandler(this.miDetails_Click);
            this.menuItemViewThumbnails.Name = "menuItemViewThumbnails";
            this.menuItemViewThumbnails.Click += new System.EventHandler(this.miViewThumbnails_Click);
            this.menuItemSortBy.Name = "menuItemSortBy";
            this.menuItemSortBy.DropDownItems.AddRange(new ToolStripItem[] { this.menuItemLowestPrice, this.menuItemHighestPrice });
            this.menuItemSortBy.Click += new System.EventHandler(this.menuItemSortByPrice_Click);
            this.menuItemLowestPrice.Name = "menuItemLowestPrice";
            this.menuItemLowestPrice.Click += new System.EventHandler(this.menuItemLowestPrice_Click);
            this.menuItemHighestPrice.Name = "menuItemHighestPrice";
            this.menuItemHighestPrice.Click += new System.EventHandler(this.menuItemHighestPrice_Click);
            this.menuItemEditFamily.Name = "menuItemEditFamily";
            this.menuItemEditFamily.Click += new System.EventHandler(this.menuItemEditFamily_Click);
            this.menuItemPreview3D.Name = "menuItemPreview3D";
            this.menuItemPreview3D.Click += new System.EventHandler(this.menuItemPreview3D_Click);
            this.familySmartCleanToolStripMenuItem.Name = "familySmartCleanToolStripMenuItem";
            this.familySmartCleanToolStripMenuItem.Text = "Smart clean";
            this.familySmartCleanToolStripMenuItem.Click += new System.EventHandler(this.familySmartCleanToolStripMenuItem_Click);
            this.menuItemBuyIt.Name = "menuItemBuyIt";
            this.menuItemBuyIt.Click += new System.EventHandler(this.menuItemBuyIt_Click);
            this.menuItemSellOrShareIt.Name = "menuItemSellOrShareIt";
            this.menuItemSellOrShareIt.Click += new System.EventHandler(this.menuItemSellOrShareIt_Click);
            this.menuItemAboutSeller.Name = "menuItemAboutSeller";
            this.menuItemAboutSeller.Click += new System.EventHandler(this.menuItemAboutSeller_Click);
            this.cmFiles.Name = "cmFiles";
            this.cmFiles.Items.AddRange(new ToolStripItem[] { this.menuItemView, this.menuItemSortBy, this.menuItemEditFamily, this.menuItemPreview3D, this.familySmartCleanToolStripMenuItem, this.menuItemBuyIt, this.menuItemSellOrShareIt, this.menuItemAboutSeller });
            this.cmFiles.Opening += new System.ComponentModel.CancelEventHandler(this.cmFiles_Opening);
            this.menuItemDeleteDirectoryFromXMLToolStripMenuItem.Name = "menuItemDeleteDirectoryFromXMLToolStripMenuItem";
            this.menuItemDeleteDirectoryFromXMLToolStripMenuItem.Click += new System.EventHandler(this.menuItemDeleteDirectoryFromXML_Click);
            this.toolStripMenuItemSmartClean.Name = "toolStripMenuItemSmartClean";
            this.toolStripMenuItemSmartClean.Text = "Smart clean";
            this.toolStripMenuItemSmartClean.Click += new System.EventHandler(this.toolStripMenuItemSmartClean_Click);
            this.cmTree.Name = "cmTree";
            this.cmTree.Items.AddRange(new ToolStripItem[] { this.menuItemDeleteDirectoryFromXMLToolStripMenuItem, this.toolStripMenuItemSmartClean });
            this.cmTree.Opened += new System.EventHandler(this.cmTree_Opened);

            this.Name = "InternalFamilyLoadAndSearchForm";
            this.ClientSize = new System.Drawing.Size(1100, 700);
            this.Controls.Add(this.tabControlMainWindow);
            this.Load += new System.EventHandler(this.InternalFamilyLoadAndSearchForm_Load);
            this.Shown += new System.EventHandler(this.InternalFamilyLoadAndSearchForm_Shown);
            this.FormClosing += new FormClosingEventHandler(this.InternalFamilyLoadAndSearchForm_FormClosing);
            ((System.ComponentModel.ISupportInitialize)this.dataGridViewParameters).EndInit();
            ((System.ComponentModel.ISupportInitialize)this.splitContainer1).EndInit();
            this.ResumeLayout(false);
        }

        private static void AddButton(FlowLayoutPanel panel, Button button, string name, string text, System.EventHandler click)
        {
            button.Name = name;
            button.Text = text;
            button.AutoSize = true;
            if (click != null)
                button.Click += click;
            panel.Controls.Add(button);
        }

        private TabControl tabControlMainWindow;
        private TabPage tabPageSmartBrowser;
        private TabPage tabPageBIMSolutions;
        private TabPage tabPageEvbeVik;
        private TabPage tabPageSmartBorwserPro;
        private TabPage tabPageHowtoUse;
        private SplitContainer splitContainer1;
        private TreeView treeViewFamilies;
        private ComboBox comboBoxFiles;
        private Button buttonConfigureFilter;
        private TableLayoutPanel tableLayoutPanelShowCG;
        private CheckBox checkBoxShowCgTrader;
        private ComboBox comboBoxFilterTerm;
        private ComboBox comboBoxSearchType;
        private TextBox textBoxSearch;
        private ComboBox comboBoxFilterTermAnd;
        private ComboBox comboBoxSearchTypeAnd;
        private TextBox textBoxSearchAnd;
        private CheckBox checkBoxSearchAll;
        private Button buttonSearch;
        private Tallenex.Revit.AcListView.AcListView acListView1;
        private Label labelCountInListView;
        private TableLayoutPanel tableLayoutPanel4;
        private Label labelType;
        private ComboBox comboBoxType;
        private DataGridView dataGridViewParameters;
        private RichTextBox richTextBoxDescription;
        private TableLayoutPanel tableLayoutPanelPreviewImage;
        private PictureBox pictureBoxPreviewImage;
        private TextBox textBoxFileLocation;
        private Button buttonGoToLocation;
        private Button buttonLoadFamily;
        private Button buttonLoadType;
        private Button buttonEditFamily;
        private Button buttonPreview3d;
        private Button buttonModifyFamilies;
        private Button buttonReload;
        private Button buttonBuy;
        private Button buttonShare;
        private Button buttonAboutSeller;
        private Button buttonClose;
        private FlowLayoutPanel flowLayoutPanelForToolsAdds;
        private ComboBox comboBoxCategories;
        private FlowLayoutPanel flowLayoutPanelForBIMToolsAdds;
        private ComboBox comboBoxBIMCategories;
        private ContextMenuStrip cmFiles;
        private ToolStripMenuItem menuItemView;
        private ToolStripMenuItem menuItemViewList;
        private ToolStripMenuItem menuItemDetails;
        private ToolStripMenuItem menuItemViewThumbnails;
        private ToolStripMenuItem menuItemSortBy;
        private ToolStripMenuItem menuItemLowestPrice;
        private ToolStripMenuItem menuItemHighestPrice;
        private ToolStripMenuItem menuItemEditFamily;
        private ToolStripMenuItem menuItemPreview3D;
        private ToolStripMenuItem familySmartCleanToolStripMenuItem;
        private ToolStripMenuItem menuItemBuyIt;
        private ToolStripMenuItem menuItemSellOrShareIt;
        private ToolStripMenuItem menuItemAboutSeller;
        private ContextMenuStrip cmTree;
        private ToolStripMenuItem menuItemDeleteDirectoryFromXMLToolStripMenuItem;
        private ToolStripMenuItem toolStripMenuItemSmartClean;

        // State the form's code keeps: the share window and its wrapper, the saved bounds, focus.
        private SellForm sellForm;
        private FormWrapper winWrap;
        private bool CanShowForm;
        private static ManualResetEvent[] resetEvents = { new ManualResetEvent(false) };
        private int locationX;
        private int locationY;
        private int formWidth;
        private int formHeight;
        private bool _listViewLostFocus;
        private bool _treeViewLostFocus;
    }
}
