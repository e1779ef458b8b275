/*
 * Hosts a Revit dialog that loads shared parameter text files into one grid, lets the user tick
 * rows, and then does one of three things with them: adds the matching definitions to the open
 * family, binds them to given categories in a project, or hands the ticked rows back to the
 * caller. Files are read through SharedParameterCreationManagerData and merged into one DataTable,
 * which is shown in the BidBrowser control. The browser's data source, sort, edit and configure
 * events drive column visibility, the group combo boxes and row colouring. The chosen columns, the
 * last created rows and the directories to auto-load are kept in XML files through
 * ApplicationData. Creation points the application's shared parameters file at each row's source
 * file in turn and restores the original name afterwards.
 */
using Tallenex.Revit.LE.Extentions.Common.Controls;
using Tallenex.Revit.LE.Extentions.Utilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Tallenex.Mui;
using Tallenex.Revit.SmartBrowser.Applications;

namespace Tallenex.Revit.SmartBrowser.SharedParameterCreationManager
{
    public class SharedParameterCreationManagerForm : System.Windows.Forms.Form, Tallenex.Revit.LE.Extentions.Utilities.F1Help
    {
        /// <summary>
        /// Snapshot of the merged table. It is taken when the first file of a load becomes the base
        /// table, and again after each file merged through the Add menu. Later edits to dataTable
        /// do not reach it.
        /// </summary>
        private DataTable InitialDataTable = new DataTable();

        private IContainer components;
        private Tallenex.Revit.LE.Extentions.Common.Controls.BidBrowser bidBrowser;
        private ToolStripMenuItem menuItemFile;
        private ToolStripMenuItem menuItemOpen;
        private ToolStripMenuItem menuItemSave;
        private ToolStripMenuItem menuItemAdd;
        /// <summary>
        /// Gates two steps: restoring the rows ticked in an earlier creation run from
        /// CreatedSharedParametersFile.xml, and ticking matching rows again when files are
        /// auto-loaded.
        /// </summary>
        private bool PrviousCreatedParameter = false;
        private ToolStripMenuItem menuItemSaveView;
        private Button buttonOK;
        private Button buttonCancel;
        private ToolStripMenuItem menuItemOpenTemplateDirectory;
        private Label labelNumberOfElements;
        private TableLayoutPanel tableLayoutPanel2;
        private Button buttonCreateSubcategories;
        private SplitContainer splitContainer1;
        private CheckBox checkBoxShowAllCategories;
        private TableLayoutPanel tableLayoutPanelMain;
        private MenuStrip menuStrip;

        /// <summary>
        /// The merged table shown in the browser. Any file read after the first one is appended
        /// only if every column it has already exists here.
        /// </summary>
        private DataTable dataTable;
        private Dictionary<string, ColumnInfo> columnInfo;
        /// <summary>
        /// Data object of the last file read. Both save menus write through it, so a file must have
        /// been loaded before either can work.
        /// </summary>
        private SharedParameterCreationManagerData fd;
        private SharedParameterCreationManagerFormControler controler;
        /// <summary>
        /// Every user-facing column found by InitParameters. It is written out as the default
        /// column choice and passed to LoadSelectedParameters when no saved choice exists.
        /// </summary>
        private List<ParameterInfo> _defaultParameters = new List<ParameterInfo>();
        /// <summary>
        /// Full paths already merged into dataTable. Add refuses any path in this list; Open clears
        /// it and starts over.
        /// </summary>
        private List<string> _openFiles = new List<string>();
        private ExternalCommandData commandData;
        /// <summary>
        /// Column names the user chose to show. DataGridView_DataSourceChanged hides every other
        /// column except the browser's grouping fields.
        /// </summary>
        private List<string> selectedParameters;
        private Dictionary<string, ParameterInfo> commonParameters;
        private Dictionary<string, ParameterInfo> allParameters;
        private List<string> _locations;
        /// <summary>
        /// Names of parameters already present in the active family. The constructor fills it once,
        /// and ColorExistingParameters uses it to highlight matching rows.
        /// </summary>
        private HashSet<string> _existingParameters = new HashSet<string>();
        /// <summary>
        /// Filled only when OK is pressed in return-only mode, and null until then.
        /// </summary>
        private List<DataRow> _selectedRowsForCreation;
        private bool _returnOnlySelectedRows = false;
        /// <summary>
        /// Rows remembered from the last family creation run. Each row is a list of column name and
        /// string value pairs.
        /// </summary>
        private SelectedRowsToRemember previouslyCreatedParameters = new SelectedRowsToRemember();
        /// <summary>
        /// Parameter group names from UnitTypeEnumerator. FillGroupNames turns them into combo box
        /// choices, and SetSelectedRows restores a remembered group only if it is one of this
        /// dictionary's values.
        /// </summary>
        private Dictionary<string, string> _parameterGroupNames = new Dictionary<string, string>();
        /// <summary>
        /// GUIDs of the rows the grid showed before the browser reconfigured. They are used
        /// afterwards to filter the browser back to the same rows.
        /// </summary>
        private HashSet<string> _currentDataGridRows = new HashSet<string>();
        private string _XmlSelectedParametersFile = "SharedParameterCreationSelectedParameters.xml";
        /// <summary>
        /// When null, OK adds the ticked definitions to the open family. When set, OK binds them to
        /// these categories in the project instead.
        /// </summary>
        public List<Category> CategoriesForParameterCreation = null;
        /// <summary>
        /// Disposes the components container, when one exists, before the base form releases its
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
        /// Lays out the dialog in a three-row table: the menu strip, a split row with a hidden
        /// category check box and the element count label, and the browser filling the rest. The
        /// OK, Cancel and hidden subcategory buttons are placed in a small panel that is put into
        /// column 4 of the browser's own tableLayoutPanel4. Save, Save View and Add start disabled
        /// and are enabled once data is loaded. The form's Load, Shown, FormClosing and
        /// HelpRequested events are wired here as well.
        /// </summary>
        private void InitializeComponent()
        {
            this.menuItemFile = new ToolStripMenuItem();
            this.menuItemOpenTemplateDirectory = new ToolStripMenuItem();
            this.menuItemOpen = new ToolStripMenuItem();
            this.menuItemSave = new ToolStripMenuItem();
            this.menuItemSaveView = new ToolStripMenuItem();
            this.menuItemAdd = new ToolStripMenuItem();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.labelNumberOfElements = new Label();
            this.tableLayoutPanel2 = new TableLayoutPanel();
            this.buttonCreateSubcategories = new Button();
            this.bidBrowser = new Tallenex.Revit.LE.Extentions.Common.Controls.BidBrowser();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.checkBoxShowAllCategories = new System.Windows.Forms.CheckBox();
            this.tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
            this.menuStrip = new System.Windows.Forms.MenuStrip();
            this.tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.tableLayoutPanelMain.SuspendLayout();
            this.menuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuItemFile
            // 
            this.menuItemFile.DropDownItems.AddRange(new ToolStripItem[] {
            this.menuItemOpenTemplateDirectory,
            this.menuItemOpen,
            this.menuItemSave,
            this.menuItemSaveView,
            this.menuItemAdd});
            this.menuItemFile.Name = "menuItemFile";
            this.menuItemFile.Size = new System.Drawing.Size(35, 20);
            this.menuItemFile.Text = "File";
            // 
            // menuItemOpenTemplateDirectory
            // 
            this.menuItemOpenTemplateDirectory.Enabled = false;
            this.menuItemOpenTemplateDirectory.Name = "menuItemOpenTemplateDirectory";
            this.menuItemOpenTemplateDirectory.Size = new System.Drawing.Size(203, 22);
            this.menuItemOpenTemplateDirectory.Text = "Open template directory...";
            this.menuItemOpenTemplateDirectory.Visible = false;
            this.menuItemOpenTemplateDirectory.Click += new EventHandler(this.miOpenTemplateDirectory_Click);
            // 
            // menuItemOpen
            // 
            this.menuItemOpen.Name = "menuItemOpen";
            this.menuItemOpen.Size = new System.Drawing.Size(203, 22);
            this.menuItemOpen.Text = "Open...";
            this.menuItemOpen.Click += new EventHandler(this.miOpen_Click);
            // 
            // menuItemSave
            // 
            this.menuItemSave.Enabled = false;
            this.menuItemSave.Name = "menuItemSave";
            this.menuItemSave.Size = new System.Drawing.Size(203, 22);
            this.menuItemSave.Text = "Save As...";
            this.menuItemSave.Visible = false;
            this.menuItemSave.Click += new EventHandler(this.miSave_Click);
            // 
            // menuItemSaveView
            // 
            this.menuItemSaveView.Enabled = false;
            this.menuItemSaveView.Name = "menuItemSaveView";
            this.menuItemSaveView.Size = new System.Drawing.Size(203, 22);
            this.menuItemSaveView.Text = "Save Current View As...";
            this.menuItemSaveView.Visible = false;
            this.menuItemSaveView.Click += new EventHandler(this.miSaveView_Click);
            // 
            // menuItemAdd
            // 
            this.menuItemAdd.Enabled = false;
            this.menuItemAdd.Name = "menuItemAdd";
            this.menuItemAdd.Size = new System.Drawing.Size(203, 22);
            this.menuItemAdd.Text = "Add File...";
            this.menuItemAdd.Click += new EventHandler(this.miAdd_Click);
            // 
            // buttonOK
            // 
            this.buttonOK.AutoSize = true;
            this.buttonOK.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonOK.Location = new System.Drawing.Point(129, 3);
            this.buttonOK.MinimumSize = new System.Drawing.Size(80, 0);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(80, 23);
            this.buttonOK.TabIndex = 0;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new EventHandler(this.btOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.AutoSize = true;
            this.buttonCancel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonCancel.Location = new System.Drawing.Point(215, 3);
            this.buttonCancel.MinimumSize = new System.Drawing.Size(80, 0);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(80, 23);
            this.buttonCancel.TabIndex = 0;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new EventHandler(this.btCancel_Click);
            // 
            // labelNumberOfElements
            // 
            this.labelNumberOfElements.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left)));
            this.labelNumberOfElements.AutoSize = true;
            this.labelNumberOfElements.Location = new System.Drawing.Point(3, 5);
            this.labelNumberOfElements.Margin = new Padding(3);
            this.labelNumberOfElements.Name = "labelNumberOfElements";
            this.labelNumberOfElements.Padding = new Padding(0, 3, 0, 0);
            this.labelNumberOfElements.Size = new System.Drawing.Size(101, 16);
            this.labelNumberOfElements.TabIndex = 2;
            this.labelNumberOfElements.Text = "Number of elements";
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.tableLayoutPanel2.AutoSize = true;
            this.tableLayoutPanel2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel2.ColumnCount = 3;
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tableLayoutPanel2.Controls.Add(this.buttonCancel, 2, 0);
            this.tableLayoutPanel2.Controls.Add(this.buttonOK, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.buttonCreateSubcategories, 0, 0);
            this.tableLayoutPanel2.Location = new System.Drawing.Point(299, 3);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel2.Size = new System.Drawing.Size(298, 29);
            this.tableLayoutPanel2.TabIndex = 5;
            // 
            // buttonCreateSubcategories
            // 
            this.buttonCreateSubcategories.AutoSize = true;
            this.buttonCreateSubcategories.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonCreateSubcategories.Location = new System.Drawing.Point(3, 3);
            this.buttonCreateSubcategories.MinimumSize = new System.Drawing.Size(80, 23);
            this.buttonCreateSubcategories.Name = "buttonCreateSubcategories";
            this.buttonCreateSubcategories.Size = new System.Drawing.Size(120, 23);
            this.buttonCreateSubcategories.TabIndex = 1;
            this.buttonCreateSubcategories.Text = "Create SubCategories";
            this.buttonCreateSubcategories.UseVisualStyleBackColor = true;
            this.buttonCreateSubcategories.Visible = false;
            // 
            // bidBrowser
            // 
            this.bidBrowser.AutoSize = true;
            this.bidBrowser.DataTable = null;
            this.bidBrowser.Dock = DockStyle.Fill;
            this.bidBrowser.Location = new System.Drawing.Point(8, 59);
            this.bidBrowser.tableLayoutPanel4.Controls.Add(this.tableLayoutPanel2, 4, 0);
            this.bidBrowser.Margin = new Padding(8, 3, 8, 3);
            this.bidBrowser.Name = "bidBrowser";
            this.bidBrowser.Size = new System.Drawing.Size(787, 370);
            this.bidBrowser.TabIndex = 0;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.Location = new System.Drawing.Point(8, 27);
            this.splitContainer1.Margin = new System.Windows.Forms.Padding(8, 3, 8, 3);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.checkBoxShowAllCategories);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.labelNumberOfElements);
            this.splitContainer1.Size = new System.Drawing.Size(787, 26);
            this.splitContainer1.SplitterDistance = 176;
            this.splitContainer1.TabIndex = 6;
            // 
            // checkBoxShowAllCategories
            // 
            this.checkBoxShowAllCategories.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left)));
            this.checkBoxShowAllCategories.AutoSize = true;
            this.checkBoxShowAllCategories.Checked = true;
            this.checkBoxShowAllCategories.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxShowAllCategories.Enabled = false;
            this.checkBoxShowAllCategories.Location = new System.Drawing.Point(3, 6);
            this.checkBoxShowAllCategories.Name = "checkBoxShowAllCategories";
            this.checkBoxShowAllCategories.Size = new System.Drawing.Size(120, 17);
            this.checkBoxShowAllCategories.TabIndex = 0;
            this.checkBoxShowAllCategories.Text = "Show All Categories";
            this.checkBoxShowAllCategories.UseVisualStyleBackColor = true;
            this.checkBoxShowAllCategories.Visible = false;
            this.checkBoxShowAllCategories.CheckedChanged += new EventHandler(this.checkBoxShowAllCategories_CheckedChanged);
            this.checkBoxShowAllCategories.Click += new EventHandler(this.checkBoxShowAllCategories_Click);
            // 
            // tableLayoutPanelMain
            // 
            this.tableLayoutPanelMain.ColumnCount = 1;
            this.tableLayoutPanelMain.ColumnStyles.Add(new ColumnStyle(System.Windows.Forms.SizeType.Percent, 100.0F));
            this.tableLayoutPanelMain.Controls.Add(this.bidBrowser, 0, 2);
            this.tableLayoutPanelMain.Controls.Add(this.splitContainer1, 0, 1);
            this.tableLayoutPanelMain.Controls.Add(this.menuStrip, 0, 0);
            this.tableLayoutPanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelMain.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
            this.tableLayoutPanelMain.RowCount = 3;
            this.tableLayoutPanelMain.RowStyles.Add(new RowStyle());
            this.tableLayoutPanelMain.RowStyles.Add(new RowStyle());
            this.tableLayoutPanelMain.RowStyles.Add(new RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelMain.Size = new System.Drawing.Size(803, 432);
            this.tableLayoutPanelMain.TabIndex = 7;
            // 
            // menuStrip
            // 
            this.menuStrip.Items.AddRange(new ToolStripItem[] {
            this.menuItemFile});
            this.menuStrip.Location = new System.Drawing.Point(0, 0);
            this.menuStrip.Name = "menuStrip";
            this.menuStrip.Size = new System.Drawing.Size(803, 24);
            this.menuStrip.TabIndex = 7;
            this.menuStrip.Text = "menuStrip";
            // 
            // SharedParameterCreationManagerForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(803, 432);
            this.Controls.Add(this.tableLayoutPanelMain);
            this.MinimumSize = new System.Drawing.Size(215, 125);
            this.Name = "SharedParameterCreationManagerForm";
            this.ShowIcon = false;
            this.Text = "Create Shared Family Parameters";
            this.FormClosing += new FormClosingEventHandler(this.SharedParameterCreationManagerForm_FormClosing);
            this.Load += new EventHandler(this.SharedParameterCreationManagerForm_Load);
            this.Shown += new EventHandler(this.SharedParameterCreationManagerForm_Shown);
            this.HelpRequested += new HelpEventHandler(this.OpenHelp);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.tableLayoutPanelMain.ResumeLayout(false);
            this.tableLayoutPanelMain.PerformLayout();
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Loaded in the Load handler from SharedParametersLocationsConfigurationFile.xml. It is
        /// null when that file cannot be read, and in that case no directories are auto-loaded.
        /// </summary>
        public Tallenex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields saveSettings { get; set; }

        /// <summary>
        /// Rows ticked when OK was pressed in return-only mode, in table order. Read it only after
        /// the dialog closes with OK.
        /// </summary>
        public List<DataRow> GetSelectedRowsForCreation
        {
            get
            {
                return _selectedRowsForCreation;
            }
        }

        /// <summary>
        /// Set this before any file is opened, because the value is passed into each
        /// SharedParameterCreationManagerData. It also decides which branch OK takes and whether
        /// SetGridMultiLanguage labels the units and value columns.
        /// </summary>
        public bool ReturnOnlySelectedRows
        {
            set
            {
                _returnOnlySelectedRows = value;
            }
        }

        /// <summary>
        /// Builds the dialog for the active document held in commandData. Group names are loaded
        /// before the controls are built, and the localisation pass runs after InitializeComponent
        /// because it needs the controls to exist. The menu captions are then set explicitly from
        /// their resource keys.
        /// </summary>
        public SharedParameterCreationManagerForm(ExternalCommandData commandData)
        {
            this.commandData = commandData;
            FillParameterGroupNamesDictionary();
            InitializeComponent();
            Tallenex.Mui.Localization.SetControlsText(this);
            // The configure events save and restore the visible rows around a browser
            // reconfiguration. The dirty-state handler commits group combo edits at once.
            bidBrowser.BeforeConfigure += bidBrowser_BeforeConfigure;
            bidBrowser.AfterConfigure += bidBrowser_AfterConfigure;
            bidBrowser.dataGridView.CurrentCellDirtyStateChanged += dataGridView_CurrentCellDirtyStateChanged;
            bidBrowser.SortTreeView = true;
            bidBrowser.hideLastSeparator = true;
            bidBrowser.hideSearch = false;

            //Setam localizarile
            menuItemFile.Text = Tallenex.Mui.Localization.GetString("menuItemFile");
            menuItemOpen.Text = Tallenex.Mui.Localization.GetString("menuItemOpen");
            menuItemSave.Text = Tallenex.Mui.Localization.GetString("menuItemSave");
            menuItemAdd.Text = Tallenex.Mui.Localization.GetString("menuItemAdd");
            menuItemSaveView.Text = Tallenex.Mui.Localization.GetString("menuItemSaveView");
            menuItemOpenTemplateDirectory.Text = Tallenex.Mui.Localization.GetString("menuItemOpenTemplateDirectory");
            controler = new SharedParameterCreationManagerFormControler();
            // Hooked before any data is bound, so the first bind already runs the visibility,
            // header, combo and colouring pass.
            bidBrowser.DataGridView.DataSourceChanged += DataGridView_DataSourceChanged;
            bidBrowser.DataGridView.Sorted += DataGridView_Sorted;
            bidBrowser.DataGridView.CellValueChanged += DataGridView_CellValueChanged;
            // Only the value validation depends on StartUp.Pro. The braced block that follows runs
            // in every case.
            if(StartUp.Pro)
                bidBrowser.DataGridView.CellValidating += dataGridView_CellValidating;
            {
                bidBrowser.GenericButton.Text = Tallenex.Mui.Localization.GetString("buttonSelectParameters");
                bidBrowser.GenericButton.Click += GenericButton_Click;

                // This read happens while _defaultParameters is still empty. With no saved file
                // the result is null, so the column choice starts as an empty list.
                var savedParameters = LoadSelectedParameters();
                _existingParameters = new HashSet<string>();

                // Existing family parameters are gathered once, here; later loads reuse this set
                // to colour rows.
                ExtractExistingParametersInFamily(commandData, _existingParameters);

                if (savedParameters != null)
                {
                    selectedParameters = new List<string>(savedParameters.Select(x => x.Name));
                }
                else
                {
                    selectedParameters = new List<string>();
                }
            }
            if(PrviousCreatedParameter)
                RetrievePreviouslyCreatedSharedParameters();
        }

        /// <summary>
        /// Re-colours after any committed edit, so ticking a row's Selected cell highlights it at
        /// once.
        /// </summary>
        private void DataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            ColorCells();
        }
        /// <summary>
        /// Paints every non-grouping cell of each row whose Selected cell is true, using the same
        /// light green as for existing parameters. A row whose Selected value is not a bool, such
        /// as DBNull, throws on the cast and is skipped by the inner catch. This method only sets
        /// colours; it never clears them.
        /// </summary>
        private void ColorCells()
        {
            try
            {
                foreach (DataGridViewRow row in bidBrowser.DataGridView.Rows)
                {
                    try
                    {
                        if ((bool)row.Cells[SharedCreationManagerConstants.column_Selected].Value)
                        {
                            foreach (DataGridViewCell c in row.Cells)
                            {
                                if (!bidBrowser.GroupFields.Contains(c.OwningColumn.Name))
                                {
                                    c.Style.BackColor = System.Drawing.Color.FromArgb(255, 220, 231, 163);
                                }
                            }
                        }
                    }
                    catch { }
                }
            }
        
            catch { }
        }
        /// <summary>
        /// Checks a typed parameter value against the row's definition before the edit is
        /// committed. It acts only when exactly one cell is selected and the edited column is the
        /// string-typed parameter value column with non-empty text. The definition and storage type
        /// are read from the row of the selected cell, not from e.RowIndex. Cancelling keeps the
        /// user in the cell. Any exception, such as a missing column or a null definition, lets the
        /// value through.
        /// </summary>
        public void dataGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            if(bidBrowser.dataGridView.SelectedCells != null && bidBrowser.dataGridView.SelectedCells.Count == 1 && bidBrowser.dataGridView.Columns[e.ColumnIndex].ValueType == typeof(string) && !string.IsNullOrEmpty(e.FormattedValue.ToString()) && bidBrowser.dataGridView.Columns[e.ColumnIndex].Name.Equals(SharedCreationManagerConstants.column_ParameterValue))
            {
                try
                {
                    bool isElementType = false;

                    ExternalDefinition externalDefinition = (ExternalDefinition)(bidBrowser.dataGridView.SelectedCells[0].OwningRow.Cells[SharedCreationManagerConstants.column_ParameterDefinition].Value);
                    StorageType storageType = (StorageType)bidBrowser.dataGridView.SelectedCells[0].OwningRow.Cells[SharedCreationManagerConstants.column_BuiltInStorageType].Value;
                    
                    // Double storage is passed to ValidateValue as isElementType true; every other
                    // storage type passes false.
                    if (storageType != StorageType.None)
                        if (storageType == StorageType.Double)
                            isElementType = true;

                    if (!Tallenex.Revit.LE.Extentions.Utilities.ParameterUtilities.ValidateValue(isElementType, storageType, externalDefinition.ParameterType, e.FormattedValue.ToString()))
                    {
                        e.Cancel = true;
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Loads the rows ticked in the last creation run. If deserialisation throws, an empty
        /// record is used, so SetSelectedRows finds nothing to match.
        /// </summary>
        private void RetrievePreviouslyCreatedSharedParameters()
        {
            if (PrviousCreatedParameter)
            {
                try
                {
                    previouslyCreatedParameters = (SelectedRowsToRemember)Tallenex.Revit.LE.Extentions.Utilities.ApplicationData.DeserializeXml(typeof(SelectedRowsToRemember), "CreatedSharedParametersFile.xml");
                }
                catch
                {
                    previouslyCreatedParameters = new SelectedRowsToRemember();
                }
            }
        }

        /// <summary>
        /// Replaces the group dictionary with the standard names from UnitTypeEnumerator. Callers
        /// must run this before FillGroupNames or SetSelectedRows read it.
        /// </summary>
        private void FillParameterGroupNamesDictionary()
        {
            _parameterGroupNames = Tallenex.Revit.LE.Extentions.Common.Controls.DataReader.UnitTypeEnumerator.StandartGroupeNames();
        }

        /// <summary>
        /// Ends the edit as soon as a parameter group combo cell becomes dirty. This pushes the
        /// chosen item into the cell value and raises CellValueChanged without the user leaving the
        /// cell.
        /// </summary>
        private void dataGridView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            DataGridView dgv = sender as DataGridView;
            if (dgv != null && dgv.SelectedCells.Count != 0)
            {
                if (dgv.SelectedCells[0].OwningColumn.Name.Equals(SharedCreationManagerConstants.column_ParameterGroup))
                {
                    bidBrowser.dataGridView.EndEdit();
                }
            }
        }

        /// <summary>
        /// Collects the names of the active document's family parameters into the given set. The
        /// parameter list is read once per family type, so a family with no types adds nothing, and
        /// repeats are absorbed by the set. Any failure, such as a document without a
        /// FamilyManager, is swallowed and leaves what was collected so far.
        /// </summary>
        private static void ExtractExistingParametersInFamily(ExternalCommandData commandData, HashSet<string> existingParameters)
        {
            try
            {
                var fmTypeSet = commandData.Application.ActiveUIDocument.Document.FamilyManager.Types;
                foreach (FamilyType familyType in fmTypeSet)
                {
                    var parameters = commandData.Application.ActiveUIDocument.Document.FamilyManager.Parameters;
                    foreach (FamilyParameter item in parameters)
                    {
                        FamilyParameter tempParameter = item;
                        if (!existingParameters.Contains(tempParameter.Definition.Name))
                            existingParameters.Add(tempParameter.Definition.Name);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sorting reorders the bound rows, so the colours and the replaced group combo cells are
        /// applied again afterwards.
        /// </summary>
        private void DataGridView_Sorted(object sender, EventArgs e)
        {
            ColorExistingParameters();
            FillGroupNames();
            ColorCells();
        }

        /// <summary>
        /// Used when the caller already holds the data. The menu bar is hidden, the browser is
        /// bound first, and only then are the column lists built from the table.
        /// </summary>
        public SharedParameterCreationManagerForm(ExternalCommandData commandData, DataTable dataTable, Dictionary<string, ColumnInfo> columnInfo)
            : this(commandData)
        {
            menuStrip.Visible = false;
            this.dataTable = dataTable;
            bidBrowser.Init(commandData, dataTable, controler);
            this.columnInfo = columnInfo;
            InitParameters(dataTable);
        }

        //EVENTS
        private void SharedParameterCreationManagerForm_Load(object sender, EventArgs e)
        {
            // On load, the browser's generic button is disposed, then the saved window bounds are
            // applied and the saved directories are read and opened.
            if (bidBrowser.GenericButton != null)
            {
                try
                {
                    bidBrowser.GenericButton.Dispose();
                }
                catch { }
            }
            SetPosition();
            saveSettings = new Tallenex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields();
            try
            {
                // The locations file is read from the product's application data area. Any read
                // failure is treated as having no settings.
                saveSettings = (Tallenex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields)Tallenex.Revit.LE.Extentions.Utilities.ApplicationData.DeserializeXml(saveSettings.GetType(), "SharedParametersLocationsConfigurationFile.xml", Properties.Resources.ApplicationData_Product, Properties.Resources.ApplicationData_SubProduct);
            }
            catch
            {
                saveSettings = null;
            }
            // With no settings the list is empty. With settings it is whatever Locations holds,
            // which may be null, so the count check below guards the auto-load.
            if (saveSettings == null)
                _locations = new List<string>();

            if (saveSettings != null)
                _locations = saveSettings.Locations;

            if (saveSettings != null)
            {
                if (_locations != null && _locations.Count > 0)
                    OpenFilesFromSavedDirectories();
            }
        }

        private void SharedParameterCreationManagerForm_Shown(object sender, EventArgs e)
        {
            // In Pro mode, once the form appears, the File menu is dropped open with Open
            // highlighted so files can be picked straight away. Failures are ignored.
            if(StartUp.Pro)
            {
                try
                {
                    menuItemFile.ShowDropDown();
                    menuItemOpen.Select();
                }
                catch { }
            }
        }

        /// <summary>
        /// Auto-loads every top-level .txt file of each saved directory that exists, in list order,
        /// into one table. The first file in good format becomes the base table and its snapshot.
        /// Later files are merged under the same column check as Open. When rows were loaded, the
        /// table is bound and the save and add menus are enabled.
        /// </summary>
        private void OpenFilesFromSavedDirectories()
        {
            bool first = false;
            for (int i = 0; i < _locations.Count; i++)
            {
                if (Directory.Exists(_locations[i]))
                {
                    string[] Paths = Directory.GetFiles(_locations[i], "*.txt", SearchOption.TopDirectoryOnly);
                    for (int j = 0; j < Paths.Length; j++)
                    {
                        // A file in bad format is skipped without a message. The base table can
                        // therefore come from a later file, or from a later directory.
                        if (!first)
                        {
                            fd = new SharedParameterCreationManagerData(commandData, Paths[j], _returnOnlySelectedRows);
                            if (fd.goodFormat)
                            {
                                dataTable = fd.ToDataTable();
                                InitialDataTable = dataTable.Copy();
                                _openFiles.Add(Paths[j]);
                                first = true;
                            }
                        }
                        else
                        {
                            fd = new SharedParameterCreationManagerData(commandData, Paths[j], _returnOnlySelectedRows);
                            if (fd.goodFormat)
                            {
                                DataTable dataTableTEMP = fd.ToDataTable();
                                bool ok = true;
                                // A file is merged only if each of its columns already exists in
                                // the base table; a file with a column the base lacks is refused
                                // with a message. Rows are then copied column by column over the
                                // base table's columns.
                                foreach (DataColumn item in dataTableTEMP.Columns)
                                {
                                    if (!dataTable.Columns.Contains(item.ColumnName))
                                        ok = false;
                                }
                                if (ok)
                                {
                                    _openFiles.Add(Paths[j]);
                                    foreach (DataRow dataRow in dataTableTEMP.Rows)
                                    {
                                        DataRow newRow = dataTable.NewRow();
                                        foreach (DataColumn col in dataTable.Columns)
                                        {
                                            newRow[col.ColumnName] = dataRow[col.ColumnName];
                                        }
                                        dataTable.Rows.Add(newRow);
                                    }
                                }
                                else
                                {
                                    System.Windows.Forms.MessageBox.Show(string.Format(Tallenex.Mui.Localization.GetString("messageNotSameType"), Paths[j]), CurrentPackage.Package.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                                }
                            }
                        }
                    }
                }
            }
            // Nothing is bound when no rows were loaded, so the menus stay disabled and the grid
            // stays empty.
            if ((dataTable != null) && dataTable.Rows.Count > 0)
            {
                //First we set selected rows accordingly if needed
                if (PrviousCreatedParameter)
                {
                    // Remembered ticks are written into the table before binding, so they appear
                    // in the first display.
                    SetSelectedRows(dataTable);
                }

                // InitParameters resets the column choice before Init binds the table, so the
                // visibility pass sees the new columns.
                InitParameters(dataTable);
                bidBrowser.Init(commandData, dataTable, controler);
                menuItemSave.Enabled = true;
                menuItemSaveView.Enabled = true;
                menuItemAdd.Enabled = true;
                // Group combo cells replace cells in existing grid rows, so they can only be built
                // after the browser is bound.
                FillGroupNames();
            }
        }

        /// <summary>
        /// Ticks each table row that matches a row remembered from the last creation run, and
        /// restores its instance flag and group. A remembered row matches when every one of its
        /// columns, apart from group and instance, exists in the table and equals the row's value
        /// as text. For example, remembered pairs ParameterName "Width" and IsInstance "True" tick
        /// every row whose ParameterName is "Width" and set its instance flag. A table row may
        /// match several remembered rows; each match applies its own values.
        /// </summary>
        private void SetSelectedRows(DataTable dataTable)
        {
            if (PrviousCreatedParameter && previouslyCreatedParameters != null && previouslyCreatedParameters.selectedRows.Count > 0)
            {
                foreach (DataRow dataRow in dataTable.Rows)
                {
                    foreach (var selectedRow in previouslyCreatedParameters.selectedRows)
                    {
                        bool select = true;
                        bool instance = false;
                        string groupValue = string.Empty;
                        foreach (var columnValue in selectedRow)
                        {
                                // Empty column names are ignored. A column the table lacks, or any
                                // text difference, rejects the match for this remembered row.
                                if (!string.IsNullOrEmpty(columnValue.columnName) && !columnValue.columnName.Equals(SharedCreationManagerConstants.column_ParameterGroup) && !columnValue.columnName.Equals(SharedCreationManagerConstants.column_IsInstance))
                                {
                                    if (!dataTable.Columns.Contains(columnValue.columnName))
                                    {
                                        select = false;
                                        break;
                                    }
                                    else
                                    {
                                        if (!columnValue.rowValue.Equals(dataRow[columnValue.columnName].ToString()))
                                        {
                                            select = false;
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    if (!string.IsNullOrEmpty(columnValue.columnName) && columnValue.columnName.Equals(SharedCreationManagerConstants.column_IsInstance))
                                    {
                                        // The stored instance text is compared case-insensitively
                                        // with true, so "True" and "true" both set the flag.
                                        if (columnValue.rowValue.ToLower().Equals(true.ToString().ToLower()))
                                        {
                                            instance = true;
                                        }
                                    }
                                    if (!string.IsNullOrEmpty(columnValue.columnName) && columnValue.columnName.Equals(SharedCreationManagerConstants.column_ParameterGroup))
                                        groupValue = columnValue.rowValue;
                                }
                        }
                        if (select)
                        {
                            dataRow[SharedCreationManagerConstants.column_Selected] = true;
                            if(instance)
                                dataRow[SharedCreationManagerConstants.column_IsInstance] = true;
                            // A remembered group is restored only when it is still one of the
                            // known group values. Otherwise the row keeps the group it was loaded
                            // with.
                            if (!String.IsNullOrEmpty(groupValue) && _parameterGroupNames != null && _parameterGroupNames.Count > 0)
                                if(_parameterGroupNames.ContainsValue(groupValue))
                                    dataRow[SharedCreationManagerConstants.column_ParameterGroup] = groupValue;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Filters the reconfigured browser back to the rows captured before. When no rows were
        /// captured, no filter is applied and all rows show.
        /// </summary>
        private void bidBrowser_AfterConfigure(object sender, EventArgs e)
        {
            if (_currentDataGridRows != null && _currentDataGridRows.Count > 0)
            {
                bidBrowser.FilterRows(a => _currentDataGridRows.Contains((string)((DataRow)a)["guid"]));
            }
        }

        /// <summary>
        /// Records the GUID of each row currently in the grid, provided the grid has a GUID column,
        /// so AfterConfigure can show the same rows again.
        /// </summary>
        private void bidBrowser_BeforeConfigure(object sender, EventArgs e)
        {
            if (_currentDataGridRows == null)
                _currentDataGridRows = new HashSet<string>();

            if (_currentDataGridRows != null)
                _currentDataGridRows.Clear();
            
            foreach (DataGridViewRow row in bidBrowser.dataGridView.Rows)
            {
                if (bidBrowser.dataGridView.Columns.Contains(SharedCreationManagerConstants.column_GUID))
                    _currentDataGridRows.Add((string)row.Cells[SharedCreationManagerConstants.column_GUID].Value);
            }
        }

        /// <summary>
        /// Returns the saved column choice from the XML file when it exists. Without the file, if
        /// defaults are known, they are written, read back, and copied into selectedParameters as a
        /// side effect. Otherwise the result is null, and any exception also gives null.
        /// </summary>
        private List<ParameterInfo> LoadSelectedParameters()
        {
            try
            {
                if (File.Exists(Tallenex.Revit.LE.Extentions.Utilities.ApplicationData.GetFilePath(_XmlSelectedParametersFile)))
                {
                    return (List<ParameterInfo>)Tallenex.Revit.LE.Extentions.Utilities.ApplicationData.DeserializeXml(typeof(List<ParameterInfo>), _XmlSelectedParametersFile);
                }
                else
                    if (_defaultParameters != null && _defaultParameters.Count > 0)
                    {
                        SaveSelectedParameters(_defaultParameters);
                        var selectedParameters = (List<ParameterInfo>)Tallenex.Revit.LE.Extentions.Utilities.ApplicationData.DeserializeXml(typeof(List<ParameterInfo>), _XmlSelectedParametersFile);
                        this.selectedParameters = new List<string>(selectedParameters.Select(x => x.Name));
                        return selectedParameters;
                    }
                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Writes the column choice to the XML file and reports a failure in a message box.
        /// </summary>
        private void SaveSelectedParameters(List<ParameterInfo> selectedParameters)
        {
            try
            {
                Tallenex.Revit.LE.Extentions.Utilities.ApplicationData.SerializeXml(selectedParameters, _XmlSelectedParametersFile);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, CurrentPackage.Package.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Opens the column chooser with all known columns, the common set and the saved choice. On
        /// OK it saves the new choice, updates selectedParameters and reruns the data-source pass,
        /// so visibility, headers and colours follow the choice without rebinding.
        /// </summary>
        private void GenericButton_Click(object sender, EventArgs e)
        {
            SelectElementsForm f = new SelectElementsForm(allParameters, commonParameters, LoadSelectedParameters());
            f.ShowDialog();
            if (f.DialogResult == DialogResult.OK)
            {
                SaveSelectedParameters(f.SelectedParameters);
                selectedParameters = new List<string>(f.SelectedParameters.Select(x => x.Name));


                DataGridView_DataSourceChanged(bidBrowser.DataGridView, e);
            }
        }

        private void SetReadOnly(bool readOnly)
        {
        }

        /// <summary>
        /// Runs after each bind and after a new column choice. It sets column visibility and locks
        /// the derived columns, updates the row count, relabels the headers, rebuilds the group
        /// combo cells and re-colours the rows.
        /// </summary>
        private void DataGridView_DataSourceChanged(object sender, EventArgs e)
        {

            DataGridView dataGridView = (DataGridView)sender;

            if (dataGridView.Columns.Count > 0)
            {
                SetReadOnly(true);
            }
            foreach (DataGridViewColumn column in dataGridView.Columns)
            {
                // A column shows when its mapped name is in the chosen list or it is one of the
                // browser's grouping fields. If only ParameterName was chosen, every other
                // non-grouping column is hidden.
                string columnName = Tallenex.Revit.SmartBrowser.ParameterUtils.GlobalParameters.GetColumnName(column.Name);
                column.Visible = selectedParameters.Contains(columnName) || bidBrowser.GroupFields.Contains(column.Name);
            }

            // Units and type come from the parameter definition, so they are not editable in the
            // grid.
            if (dataGridView.Columns.Contains(SharedCreationManagerConstants.column_ParameterUnits))
                dataGridView.Columns[SharedCreationManagerConstants.column_ParameterUnits].ReadOnly = true;

            if (dataGridView.Columns.Contains(SharedCreationManagerConstants.column_ParameterType))
                dataGridView.Columns[SharedCreationManagerConstants.column_ParameterType].ReadOnly = true;

            // The count is the number of grid rows at this point, appended to the localised label
            // text.
            labelNumberOfElements.Text = Tallenex.Mui.Localization.GetString("labelNumberOfElements") + dataGridView.Rows.Count.ToString();
            SetGridMultiLanguage();
            ColorExistingParameters();
            FillGroupNames();
            ColorCells();
        }

        /// <summary>
        /// Highlights every non-grouping cell of each row whose ParameterName exactly matches a
        /// parameter already in the family. A null name cell throws on ToString, and the catch
        /// stops colouring the remaining rows.
        /// </summary>
        private void ColorExistingParameters()
        {
            try
            {
                if (dataTable != null)
                {
                    try
                    {
                        if (bidBrowser.dataGridView != null && bidBrowser.dataGridView.Rows.Count > 0 && _existingParameters != null && _existingParameters.Count > 0)
                        {
                            foreach (DataGridViewRow row in bidBrowser.dataGridView.Rows)
                            {
                                if (_existingParameters.Contains(row.Cells[SharedCreationManagerConstants.column_ParameterName].Value.ToString()))
                                {
                                    foreach (DataGridViewCell c in row.Cells)
                                    {
                                        if (!bidBrowser.GroupFields.Contains(c.OwningColumn.Name))
                                        {
                                            c.Style.BackColor = System.Drawing.Color.FromArgb(255, 220, 231, 163);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch { }
                }
            }
            catch { }
        }

        /// <summary>
        /// Builds the column lists from a loaded table, leaving out the GUID, definition, file path
        /// and built-in units, type and storage columns. Each remaining column is stored under its
        /// mapped name with its global caption. The full list is then saved as the column choice
        /// and read back, so every load starts with all user columns visible. If two columns map to
        /// the same name, allParameters.Add throws.
        /// </summary>
        private void InitParameters(DataTable dataTable)
        {
            allParameters = new Dictionary<string, ParameterInfo>();
            foreach (DataColumn column in dataTable.Columns)
            {
                if (!column.ColumnName.ToLower().Equals(SharedCreationManagerConstants.column_GUID) &&
                    !column.ColumnName.ToLower().Equals(SharedCreationManagerConstants.column_ParameterDefinition.ToLower()) &&
                    !column.ColumnName.ToLower().Equals(SharedCreationManagerConstants.column_FilePath.ToLower()) &&
                    !column.ColumnName.ToLower().Equals(SharedCreationManagerConstants.column_BuiltInUnits.ToLower()) &&
                    !column.ColumnName.ToLower().Equals(SharedCreationManagerConstants.column_BuiltInType.ToLower()) &&
                    !column.ColumnName.ToLower().Equals(SharedCreationManagerConstants.column_BuiltInStorageType.ToLower()) )
                {
                    string columnName = Tallenex.Revit.SmartBrowser.ParameterUtils.GlobalParameters.GetColumnName(column.ColumnName);
                    string captionName = Tallenex.Revit.SmartBrowser.ParameterUtils.GlobalParameters.GetGlobalCaptionName(column.ColumnName);
                    _defaultParameters.Add(new ParameterInfo(columnName, false, "BID Grouping", captionName));
                    allParameters.Add(columnName, new ParameterInfo(columnName, false, "BID Grouping", captionName));
                }
            }
            SaveSelectedParameters(_defaultParameters);
            var savedParameters = LoadSelectedParameters();
            if (savedParameters != null)
            {
                selectedParameters = new List<string>(savedParameters.Select(x => x.Name));
            }
            commonParameters = new Dictionary<string, ParameterInfo>();
                bidBrowser.GenericButton.Visible = true;
        }

        /// <summary>
        /// Opens one or more files and replaces the current data. The open list is cleared, and the
        /// first chosen file becomes the base table and its snapshot. If that file is not in good
        /// format, nothing else is read and the previous table stays bound.
        /// </summary>
        private void miOpen_Click(object sender, EventArgs e)
        {
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*";
            fileDialog.FilterIndex = 1;
            fileDialog.RestoreDirectory = true;

            fileDialog.Multiselect = true;
            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                if (fileDialog.FileNames != null && fileDialog.FileNames.Count() > 0)
                {
                    _openFiles.Clear();
                    fd = new SharedParameterCreationManagerData(commandData, fileDialog.FileNames[0], _returnOnlySelectedRows);
                    if (fd.goodFormat)
                    {

                        dataTable = fd.ToDataTable();
                        InitialDataTable = dataTable.Copy();
                        _openFiles.Add(fileDialog.FileNames[0]);
                        for (int i = 1; i < fileDialog.FileNames.Length; i++)
                        {

                            // Later files are not checked for good format before their columns are
                            // compared with the base table.
                            fd = new SharedParameterCreationManagerData(commandData, fileDialog.FileNames[i], _returnOnlySelectedRows);
                            DataTable dataTableTEMP = fd.ToDataTable();
                            bool ok = true;
                            foreach (DataColumn item in dataTableTEMP.Columns)
                            {
                                if (!dataTable.Columns.Contains(item.ColumnName))
                                    ok = false;
                            }
                            if (ok)
                            {
                                _openFiles.Add(fileDialog.FileNames[i]);
                                foreach (DataRow dataRow in dataTableTEMP.Rows)
                                {
                                    DataRow newRow = dataTable.NewRow();
                                    foreach (DataColumn col in dataTable.Columns)
                                    {
                                        newRow[col.ColumnName] = dataRow[col.ColumnName];
                                    }
                                    dataTable.Rows.Add(newRow);
                                }
                            }
                            else
                            {
                                System.Windows.Forms.MessageBox.Show(string.Format(Tallenex.Mui.Localization.GetString("messageNotSameType"), fileDialog.FileNames[i]), CurrentPackage.Package.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }
                        }
                        // The column choice is reset before binding, and the menus stay enabled
                        // from this point.
                        InitParameters(dataTable);
                        bidBrowser.Init(commandData, dataTable, controler);
                        menuItemSave.Enabled = true;
                        menuItemSaveView.Enabled = true;
                        menuItemAdd.Enabled = true;
                        FillGroupNames();
                    }
                }
            }
        }

        /// <summary>
        /// Gives every grid row a fresh parameter group combo cell backed by the group dictionary.
        /// The combo rows swap the dictionary's pairs: the dictionary value goes into the Key
        /// column and is stored in the cell, while the dictionary key goes into the Value column
        /// and is displayed. An entry mapping K to V therefore stores V and shows K.
        /// </summary>
        private void FillGroupNames()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("Key");
            dt.Columns.Add("Value");
            foreach (var item in _parameterGroupNames)
            {
                dt.Rows.Add(item.Value, item.Key);
            }
            DataGridViewComboBoxCell groups = new DataGridViewComboBoxCell();
            groups.DataSource = new DataView(dt);
            groups.ValueMember = "Key";
            groups.DisplayMember = "Value";
            if (bidBrowser.dataGridView != null && bidBrowser.dataGridView.RowCount > 0)
            {
                foreach (DataGridViewRow row in bidBrowser.dataGridView.Rows)
                {
                    // An empty group cell is given the label of BuiltInParameterGroup.INVALID. A
                    // failure to set it is ignored.
                    if (row.Cells[SharedCreationManagerConstants.column_ParameterGroup].Value == DBNull.Value)
                    {
                        row.Cells[SharedCreationManagerConstants.column_ParameterGroup] = (DataGridViewCell)groups.Clone();
                        try
                        {
                            row.Cells[SharedCreationManagerConstants.column_ParameterGroup].Value = LabelUtils.GetLabelFor(BuiltInParameterGroup.INVALID);
                        }
                        catch
                        { }
                    }
                    else
                    {
                        // The current value is read before the cell is replaced, because the new
                        // combo cell starts without a value.
                        string value;
                        value = row.Cells[SharedCreationManagerConstants.column_ParameterGroup].Value.ToString();
                        row.Cells[SharedCreationManagerConstants.column_ParameterGroup] = (DataGridViewCell)groups.Clone();
                        row.Cells[SharedCreationManagerConstants.column_ParameterGroup].Value = value;
                    }

                }
            }
        }

        private void miOpenTemplateDirectory_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Appends chosen files to the current table. A path already open is refused with a
        /// message, a file in bad format is skipped silently, and a compatible file is merged and
        /// refreshes the snapshot. The browser is rebound only when added is still true after the
        /// loop: each refused file sets it false, and each merged file sets it true.
        /// </summary>
        private void miAdd_Click(object sender, EventArgs e)
        {
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*";
            fileDialog.FilterIndex = 1;
            fileDialog.RestoreDirectory = true;
            bool added = true;
            fileDialog.Multiselect = true;
            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                for (int i = 0; i < fileDialog.FileNames.Length; i++)
                {
                    if (!_openFiles.Contains(fileDialog.FileNames[i]))
                    {
                        fd = new SharedParameterCreationManagerData(commandData, fileDialog.FileNames[i], _returnOnlySelectedRows);
                        if (fd.goodFormat)
                        {
                            DataTable dataTableTEMP = fd.ToDataTable();
                            bool ok = true;
                            foreach (DataColumn item in dataTableTEMP.Columns)
                            {
                                // Add is enabled only after a load has bound a table, so dataTable
                                // is already set here.
                                if (!dataTable.Columns.Contains(item.ColumnName))
                                    ok = false;
                            }
                            if (ok)
                            {
                                added = true;
                                _openFiles.Add(fileDialog.FileNames[i]);
                                foreach (DataRow dataRow in dataTableTEMP.Rows)
                                {
                                    DataRow newRow = dataTable.NewRow();
                                    foreach (DataColumn col in dataTable.Columns)
                                    {
                                        newRow[col.ColumnName] = dataRow[col.ColumnName];
                                    }
                                    dataTable.Rows.Add(newRow);
                                }
                                InitialDataTable = dataTable.Copy();
                            }
                            else
                            {
                                added = false;
                                System.Windows.Forms.MessageBox.Show(string.Format(Tallenex.Mui.Localization.GetString("messageNotSameType"), fileDialog.FileNames[i]), CurrentPackage.Package.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }
                        }
                    }
                    else
                    {
                        added = false;
                        System.Windows.Forms.MessageBox.Show(string.Format(Tallenex.Mui.Localization.GetString("messageAlreadyOpen"), fileDialog.FileNames[i]), CurrentPackage.Package.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
                if (added)
                {
                    bidBrowser.Init(commandData, dataTable, controler);
                    FillGroupNames();
                }
            }
        }

        //Here we must change the texts to match Revit 
        public void SetGridMultiLanguage()
        {
            // We work to Multi Language
            try
            {
                // Replaces the data column names in the grid headers with localised captions. A
                // missing column throws, and the catch skips the remaining headers.
                if (bidBrowser != null && bidBrowser.dataGridView != null && bidBrowser.dataGridView.Columns.Count > 0)
                {
                    bidBrowser.dataGridView.Columns[SharedCreationManagerConstants.column_FileName].HeaderText = Tallenex.Mui.Localization.GetString("globalCaptionFileName");
                    bidBrowser.dataGridView.Columns[SharedCreationManagerConstants.column_Group].HeaderText = Tallenex.Mui.Localization.GetString("globalCaptionGroup");
                    bidBrowser.dataGridView.Columns[SharedCreationManagerConstants.column_ParameterName].HeaderText = Tallenex.Mui.Localization.GetString("globalCaptionParameterName");
                    bidBrowser.dataGridView.Columns[SharedCreationManagerConstants.column_ParameterType].HeaderText = Tallenex.Mui.Localization.GetString("globalCaptionParameterType");
                    bidBrowser.dataGridView.Columns[SharedCreationManagerConstants.column_ParameterGroup].HeaderText = Tallenex.Mui.Localization.GetString("globalCaptionParameterGroup");
                    // The units and value headers are set only when rows are returned to a caller
                    // in Pro mode.
                    if (_returnOnlySelectedRows && StartUp.Pro)
                    {
                        bidBrowser.dataGridView.Columns[SharedCreationManagerConstants.column_ParameterUnits].HeaderText = Tallenex.Mui.Localization.GetString("columnHeaderParameterUnits");
                        bidBrowser.dataGridView.Columns[SharedCreationManagerConstants.column_ParameterValue].HeaderText = Tallenex.Mui.Localization.GetString("columnHeaderParameterValue");
                    }
                    bidBrowser.dataGridView.Columns[SharedCreationManagerConstants.column_IsInstance].HeaderText = Tallenex.Mui.Localization.GetString("globalCaptionIsInstance");
                    // Check box columns are not sortable by default, so header-click sorting is
                    // switched on for the instance and selected columns.
                    bidBrowser.dataGridView.Columns[SharedCreationManagerConstants.column_IsInstance].SortMode = DataGridViewColumnSortMode.Automatic;
                    bidBrowser.dataGridView.Columns[SharedCreationManagerConstants.column_Selected].HeaderText = Tallenex.Mui.Localization.GetString("globalCaptionSelected");
                    bidBrowser.dataGridView.Columns[SharedCreationManagerConstants.column_Selected].SortMode = DataGridViewColumnSortMode.Automatic;
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Picks the outcome of OK. In return-only mode the ticked rows are collected and the
        /// dialog returns OK. Otherwise parameters are created in the family or in the project, and
        /// the dialog returns OK or Cancel depending on the creation method's result.
        /// </summary>
        private void btOK_Click(object sender, EventArgs e)
        {
            if (!_returnOnlySelectedRows)
            {
                if (CategoriesForParameterCreation == null)
                    DialogResult = CreateSharedParameters() ? System.Windows.Forms.DialogResult.OK : System.Windows.Forms.DialogResult.Cancel;
                else
                    DialogResult = CreateSharedParametersInProject() ? System.Windows.Forms.DialogResult.OK : System.Windows.Forms.DialogResult.Cancel;
            }
            else
            {
                FillSelectedRowsCollection();
                DialogResult = System.Windows.Forms.DialogResult.OK;
            }
        }

        /// <summary>
        /// Collects the ticked rows in table order. A row whose Selected value is not a bool, such
        /// as DBNull, throws on the cast and is skipped.
        /// </summary>
        private void FillSelectedRowsCollection()
        {
            _selectedRowsForCreation = new List<DataRow>();
            foreach (DataRow dataRow in dataTable.Rows)
            {
                try
                {
                    if ((bool)dataRow[SharedCreationManagerConstants.column_Selected])
                        _selectedRowsForCreation.Add(dataRow);
                }
                catch { }
            }
        }

        /// <summary>
        /// Binds the ticked rows' definitions to CategoriesForParameterCreation in the project. The
        /// first pass opens each ticked row's source file and gathers matching definitions by file,
        /// group and name. The second pass makes each file current and calls
        /// CreateSharedParametersNew once per group. A summary of existing and created parameters
        /// decides the result.
        /// </summary>
        private bool CreateSharedParametersInProject()
        {
            CategorySet categorySet = new CategorySet();
            foreach (var cat in CategoriesForParameterCreation)
            {
                categorySet.Insert(cat);
            }
            var selectedRows = new List<DataRow>();
            // The current shared parameters file name is saved so it can be restored once the
            // rows' files have been made current.
            string originalSharedParametersFile = commandData.Application.ActiveUIDocument.Document.Application.SharedParametersFilename;
            Dictionary<string, Dictionary<string, Dictionary<string, SharedParameters.Definition>>> sharedParameters = new Dictionary<string, Dictionary<string, Dictionary<string, SharedParameters.Definition>>>();

            foreach (DataRow dataRow in dataTable.Rows)
            {
                try
                {
                    // Only ticked rows whose source file still exists are used. A row that fails
                    // anywhere, such as a non-bool Selected value, is skipped by the outer catch.
                    if ((bool)dataRow[SharedCreationManagerConstants.column_Selected] && File.Exists(dataRow[SharedCreationManagerConstants.column_FilePath].ToString()))
                    {
                        string currentSharedParametersFile = commandData.Application.ActiveUIDocument.Document.Application.SharedParametersFilename;
                        selectedRows.Add(dataRow);
                        try
                        {
                            commandData.Application.ActiveUIDocument.Document.Application.SharedParametersFilename = dataRow[SharedCreationManagerConstants.column_FilePath].ToString();
                            var spfile = commandData.Application.ActiveUIDocument.Document.Application.OpenSharedParameterFile();
                            // When the file cannot be opened, continue moves on to the next table
                            // row.
                            if (spfile == null)
                                continue;
                            foreach (DefinitionGroup group in spfile.Groups)
                            {
                                bool isOk = false;
                                foreach (ExternalDefinition definition in group.Definitions)
                                {
                                    if (definition.Name.Trim().Equals(dataRow[SharedCreationManagerConstants.column_ParameterName].ToString().Trim()))
                                    {

                                        // Definitions are keyed by source file path, then by their
                                        // group in that file, then by name. Two rows from the same
                                        // file and group end up in one inner dictionary and are
                                        // created in a single call. A name already present keeps
                                        // its first entry.
                                        if(!sharedParameters.ContainsKey(dataRow[SharedCreationManagerConstants.column_FilePath].ToString()))
                                        {
                                            sharedParameters.Add(dataRow[SharedCreationManagerConstants.column_FilePath].ToString(), new Dictionary<string, Dictionary<string, SharedParameters.Definition>>());
                                        }

                                        if(!sharedParameters[dataRow[SharedCreationManagerConstants.column_FilePath].ToString()].ContainsKey(definition.OwnerGroup.Name))
                                        {
                                            sharedParameters[dataRow[SharedCreationManagerConstants.column_FilePath].ToString()].Add(definition.OwnerGroup.Name, new Dictionary<string, SharedParameters.Definition>());
                                        }

                                        if(!sharedParameters[dataRow[SharedCreationManagerConstants.column_FilePath].ToString()][definition.OwnerGroup.Name].ContainsKey(definition.Name))
                                        {
                                            BuiltInParameterGroup paramGroup = BuiltInParameterGroup.INVALID;
                                            var tempParamGroup = Tallenex.Revit.LE.Extentions.Common.Controls.DataReader.UnitTypeEnumerator.GetParameterGroup(dataRow[SharedCreationManagerConstants.column_ParameterGroup].ToString());
                                            if (tempParamGroup != null)
                                            {
                                                paramGroup = (BuiltInParameterGroup)tempParamGroup;
                                            }
                                            // Every definition gets the same category set. The
                                            // last argument is the negated instance flag, so an
                                            // instance row passes false and a type row passes
                                            // true.
                                            sharedParameters[dataRow[SharedCreationManagerConstants.column_FilePath].ToString()][definition.OwnerGroup.Name][definition.Name] = new SharedParameters.Definition(definition.Name, definition.ParameterType,categorySet, paramGroup, true, !((bool)dataRow[SharedCreationManagerConstants.column_IsInstance]));
                                        }
                                    }
                                }
                                if (isOk)
                                    break;
                            }
                        }
                        catch (Exception e)
                        {
                            System.Windows.Forms.MessageBox.Show(e.Message);
                        }
                    }
                }
                catch { }
            }
            // With nothing collected, the saved file name is restored and the method returns
            // false, so OK gives Cancel.
            if(sharedParameters != null && sharedParameters.Count > 0)
            {
                string saveCurrentSharedParametersFile = originalSharedParametersFile;
                string allParameterToCreate = string.Empty;
                string sharedParametersExist = string.Empty;
                foreach(var filePath in sharedParameters)
                {
                    // Each file is made current before its groups are created, and each call's
                    // created and existing lists are appended to the totals.
                    commandData.Application.ActiveUIDocument.Document.Application.SharedParametersFilename = filePath.Key;
                    foreach (var gCategories in filePath.Value)
                    {
                        SharedParameters.CreateSharedParametersNew(commandData.Application.ActiveUIDocument.Document, filePath.Key, gCategories.Key, gCategories.Value, false, false, true);
                        allParameterToCreate += SharedParameters.CreatedParameters;
                        sharedParametersExist += SharedParameters.ExistingParameters;
                    }
                }

                string msg = string.Empty;
                // An empty list is shown as a dash, so both parts of the message always have
                // content.
                if (string.IsNullOrEmpty(sharedParametersExist))
                    sharedParametersExist += " - \n";
                msg += string.Format(Tallenex.Mui.Localization.GetString("messageSharedParametersExist"), sharedParametersExist);
                msg += "\n";
                if (string.IsNullOrEmpty(allParameterToCreate))
                    allParameterToCreate += " - \n";
                msg += string.Format(Tallenex.Mui.Localization.GetString("messageSharedParametersCreated"), allParameterToCreate);
                commandData.Application.ActiveUIDocument.Document.Application.SharedParametersFilename = saveCurrentSharedParametersFile;
                if (!string.IsNullOrEmpty(msg))
                {
                    // The result follows the user's choice in the summary: OK makes the dialog
                    // return OK, and Cancel makes it return Cancel, whatever was created.
                    if (MessageBox.Show(msg, Tallenex.Revit.LE.Extentions.Common.ConfigAppDomain.GetComponentName(), MessageBoxButtons.OKCancel, MessageBoxIcon.Information) == DialogResult.OK)
                        return true;
                    else
                        return false;
                }
                else
                    return false;
            }
            else
            {
                commandData.Application.ActiveUIDocument.Document.Application.SharedParametersFilename = originalSharedParametersFile;
                return false;
            }
        }

        /// <summary>
        /// Adds each ticked row's definition to the open family and returns the user's answer to a
        /// summary message. i counts ticked rows, and createdParameters counts those actually
        /// added. A row is skipped when its name already exists in the family, when its file is
        /// missing or cannot be opened, or when no definition in the file matches. Afterwards the
        /// original shared parameters file is restored and the ticked rows are remembered for the
        /// next run.
        /// </summary>
        private bool CreateSharedParameters()
        {
            int i = 0;
            int createdParameters = 0;
            FamilyManager fdManager = commandData.Application.ActiveUIDocument.Document.FamilyManager;
            List<DataRow> selectedRows = new List<DataRow>();
            string originalSharedParametersFile = commandData.Application.ActiveUIDocument.Document.Application.SharedParametersFilename;
            foreach (DataRow dataRow in dataTable.Rows)
            {
                try
                {
                    if ((bool)dataRow[SharedCreationManagerConstants.column_Selected])
                    {
                        selectedRows.Add(dataRow);
                        bool canBeAdded = true;
                        i++;
                        // A row whose name exactly equals an existing family parameter is counted
                        // as ticked but not added.
                        foreach (FamilyParameter fp in fdManager.Parameters)
                        {
                            if (fp.Definition.Name.Equals(dataRow[SharedCreationManagerConstants.column_ParameterName]))
                            {
                                canBeAdded = false;
                                break;
                            }
                        }
                        if (canBeAdded)
                        {
                            if (File.Exists(dataRow[SharedCreationManagerConstants.column_FilePath].ToString()))
                            {
                                try
                                {
                                    commandData.Application.ActiveUIDocument.Document.Application.SharedParametersFilename = dataRow[SharedCreationManagerConstants.column_FilePath].ToString();
                                    var spfile = commandData.Application.ActiveUIDocument.Document.Application.OpenSharedParameterFile();
                                    if (spfile == null)
                                        continue;
                                    foreach (DefinitionGroup group in spfile.Groups)
                                    {
                                        bool isOk = false;
                                        foreach (ExternalDefinition definition in group.Definitions)
                                        {
                                            // The type label is lowercased for comparison. If
                                            // getting it fails, it is tried once more and then
                                            // left empty, and an empty label matches only a row
                                            // whose type text is empty.
                                            string defParamTypeLabel = string.Empty;
                                            bool startUpOk = true;
                                            try
                                            {
                                                defParamTypeLabel = LabelUtils.GetLabelFor(definition.ParameterType).ToLower();
                                            }
                                            catch
                                            {
                                                startUpOk = false;
                                            }
                                            if (!startUpOk)
                                            {
                                                try
                                                {
                                                    defParamTypeLabel = LabelUtils.GetLabelFor(definition.ParameterType).ToLower();
                                                }
                                                catch
                                                {
                                                    defParamTypeLabel = string.Empty;
                                                }
                                            }

                                            // A definition matches when its name and its type
                                            // label both equal the row's values, ignoring case.
                                            // The first match in file order is added, and the
                                            // search stops for this row.
                                            if (
                                                definition.Name.ToLower().Equals(dataRow[SharedCreationManagerConstants.column_ParameterName].ToString().ToLower()) &&
                                                defParamTypeLabel.Equals(dataRow[SharedCreationManagerConstants.column_ParameterType].ToString().ToLower())
                                                )
                                            {
                                                var paramGroup = Tallenex.Revit.LE.Extentions.Common.Controls.DataReader.UnitTypeEnumerator.GetParameterGroup(dataRow[SharedCreationManagerConstants.column_ParameterGroup].ToString());
                                                // A group name that UnitTypeEnumerator cannot
                                                // resolve falls back to
                                                // BuiltInParameterGroup.INVALID.
                                                if (paramGroup != null)
                                                {
                                                    fdManager.AddParameter(definition, (BuiltInParameterGroup)paramGroup, (bool)dataRow[SharedCreationManagerConstants.column_IsInstance]);
                                                }
                                                else
                                                {
                                                    fdManager.AddParameter(definition, BuiltInParameterGroup.INVALID, (bool)dataRow[SharedCreationManagerConstants.column_IsInstance]);
                                                }

                                                createdParameters++;
                                                isOk = true;
                                                break;
                                            }
                                        }
                                        if (isOk)
                                            break;
                                    }
                                }
                                catch (Exception e)
                                {
                                    System.Windows.Forms.MessageBox.Show(e.Message);
                                }
                            }
                        }
                    }
                }
                catch { }
            }
            // The original file name is restored before the summary is shown. With five ticked
            // rows of which three were added, the message is formatted with 5 and 3.
            commandData.Application.ActiveUIDocument.Document.Application.SharedParametersFilename = originalSharedParametersFile;
            SaveSelectedRowsForCreation(selectedRows);
            if (MessageBox.Show(string.Format(Tallenex.Mui.Localization.GetString("messageCreatedParameters"), i, createdParameters), CurrentPackage.Package.DisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Information) == DialogResult.OK)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Saves the ticked rows as column name and text value pairs, so SetSelectedRows can match
        /// them on a later load. Only visible grid columns are saved, except Selected, and null or
        /// DBNull values become empty strings. A grid column with no matching table column throws,
        /// and the outer catch then abandons the whole save.
        /// </summary>
        private void SaveSelectedRowsForCreation(List<DataRow> selectedRowsForCreation)
        {
            if (selectedRowsForCreation != null && selectedRowsForCreation.Count > 0)
            {
                try
                {
                    SelectedRowsToRemember _selectedRowsToRemember = new SelectedRowsToRemember();

                    foreach (DataRow dr in selectedRowsForCreation)
                    {
                        List<ColumnNameValue> columnNames = new List<ColumnNameValue>();
                        foreach (DataGridViewColumn column in bidBrowser.dataGridView.Columns)
                        {
                            if (column.Visible && !column.Name.Equals(SharedCreationManagerConstants.column_Selected))
                            {
                                string value = string.Empty;
                                if (dr[column.Name] != null && dr[column.Name] != DBNull.Value)
                                {
                                    try
                                    {
                                        value = dr[column.Name].ToString();
                                    }
                                    catch { }
                                }
                                ColumnNameValue cnv = new ColumnNameValue(column.Name, value);
                                columnNames.Add(cnv);
                            }
                        }
                        _selectedRowsToRemember.selectedRows.Add(columnNames);
                    }
                    // The file is written only when at least one row was recorded, and it is
                    // rewritten with just this run's rows.
                    if (_selectedRowsToRemember.selectedRows.Count > 0)
                    {
                        try
                        {
                            ApplicationData.SerializeXml(_selectedRowsToRemember, "CreatedSharedParametersFile.xml");
                        }
                        catch { }
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Closes the dialog with Cancel without touching the family or the saved files.
        /// </summary>
        private void btCancel_Click(object sender, EventArgs e)
        {
            DialogResult = System.Windows.Forms.DialogResult.Cancel;
        }

        /// <summary>
        /// Saves the whole merged table, including rows filtered out of view, through the last data
        /// object. The dialog starts in the user's Documents folder when that path is known.
        /// </summary>
        private void miSave_Click(object sender, EventArgs e)
        {
            SaveFileDialog fileDialog = new SaveFileDialog();
            fileDialog.Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*";
            fileDialog.FilterIndex = 1;
            if (!string.IsNullOrEmpty(Environment.GetFolderPath(Environment.SpecialFolder.Personal)))
            {
                fileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            else
            {
                fileDialog.RestoreDirectory = true;
            }

            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    fd.SaveToFile(dataTable, fileDialog.FileName);
                }
                catch (Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message, CurrentPackage.Package.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Saves only what the browser is showing. The rows of the grid's data source are copied
        /// into a new table with the merged table's columns and written through the last data
        /// object.
        /// </summary>
        private void miSaveView_Click(object sender, EventArgs e)
        {
            SaveFileDialog fileDialog = new SaveFileDialog();
            fileDialog.Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*";
            fileDialog.FilterIndex = 1;
            if (!string.IsNullOrEmpty(Environment.GetFolderPath(Environment.SpecialFolder.Personal)))
            {
                fileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            else
            {
                fileDialog.RestoreDirectory = true;
            }
            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                DataTable dataTableTOSave = (DataTable)bidBrowser.DataGridView.DataSource;
                DataTable newDataTable = new DataTable();
                foreach (DataColumn c in dataTable.Columns)
                {
                    newDataTable.Columns.Add(c.ColumnName, c.DataType);
                }
                foreach (DataRow dataRow in dataTableTOSave.Rows)
                {
                    DataRow newRow = newDataTable.NewRow();
                    foreach (DataColumn col in dataTableTOSave.Columns)
                    {
                        newRow[col.ColumnName] = dataRow[col.ColumnName];
                    }
                    newDataTable.Rows.Add(newRow);
                }

                try
                {
                    fd.SaveToFile(newDataTable, fileDialog.FileName);
                }
                catch (Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message, CurrentPackage.Package.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void checkBoxShowAllCategories_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Returns the built-in category of the document's owner family, taken from the integer
        /// value of the category's id. Returns null when the document, owner family, category or id
        /// is missing.
        /// </summary>
        private object GetOwnerFamilyCategoryOST()
        {
            Document famDoc = commandData.Application.ActiveUIDocument.Document;

            if (famDoc != null && famDoc.OwnerFamily != null &&
                famDoc.OwnerFamily.FamilyCategory != null && famDoc.OwnerFamily.FamilyCategory.Id != null)
            {
                object categoryOST = (BuiltInCategory)famDoc.OwnerFamily.FamilyCategory.Id.IntegerValue;
                if (categoryOST != null)
                    return categoryOST;
            }
            return null;
        }

        /// <summary>
        /// Stores the window's position and size in the static fields, so the next form opened in
        /// this process reopens with the same bounds.
        /// </summary>
        private void SharedParameterCreationManagerForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            System.Drawing.Point p = this.Location;
            locationX = p.X;
            locationY = this.Location.Y;
            height = this.Height;
            width = this.Width;
        }

        /// <summary>
        /// Applies the bounds saved when a form was last closed. A saved X of zero is read as
        /// nothing saved: the form is then placed at 100,100 with its designed size. A form closed
        /// at X 0 therefore reopens at the default place.
        /// </summary>
        private void SetPosition()
        {
            if (locationX != 0)
            {
                this.Location = new System.Drawing.Point(locationX, locationY);
                this.Size = new System.Drawing.Size(width, height);
            }
            else
            {
                this.Location = new System.Drawing.Point(100, 100);
            }
        }

        /// <summary>
        /// Shared by every instance of the form in the process. They start at zero until a form
        /// closes.
        /// </summary>
        static int locationX = 0;
        static int locationY = 0;
        static int height = 0;
        static int width = 0;

        /// <summary>
        /// Handles F1 through HelpRequested by showing the product help; the event arguments are
        /// not used.
        /// </summary>
        public void OpenHelp(object sender, HelpEventArgs hlpevent)
        {
            Tallenex.Revit.LE.Extentions.Common.ConfigAppDomain.ShowHelp();
        }

        private void checkBoxShowAllCategories_CheckedChanged(object sender, EventArgs e)
        {

        }
    }
}
