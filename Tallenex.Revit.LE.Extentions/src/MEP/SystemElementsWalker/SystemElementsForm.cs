/*
 * Lets the user browse a system tree of Revit elements beside a grid of their parameter values,
 * edit values back into the model, filter rows, export them and draw them as a table. Init
 * flattens a SystemTreeElement hierarchy into one master DataTable and builds matching TreeView
 * nodes labelled with pressure drop, total line drop and fixture count; _treeRows links each node
 * to its master row. Selecting a node copies that node's rows and every descendant's rows into a
 * temporary table trimmed to the chosen parameter columns, and binds it to the grid; each filter
 * rebuilds such a temporary table from the rows on screen. Grid edits go straight to element
 * parameters, and grid selection is mirrored into the Revit selection. CalculateFixtureElements
 * and SetDesignPoints mark tree elements as design points, which Init and BuildTree then show in
 * red, and Init fills the tables and fields that the tree and grid handlers read, so it has to run
 * before those handlers fire.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Common.Controls;
using Tallenex.Revit.LE.Extentions.Export;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.MELVOTOR.Revit.UnitUtilities;
using Binding = Autodesk.Revit.DB.Binding;
using Color = System.Drawing.Color;
using DataTable = System.Data.DataTable;
using Form = System.Windows.Forms.Form;
using Localization = Tallenex.Mui.Localization;
using Point = System.Drawing.Point;


namespace Tallenex.Revit.LE.Extentions.MEP.SystemElementsWalker
{
    public class SystemElementsForm : Form, F1Help
    {
        #region Components
        /// <summary>
        /// Owns the context menu, which is created with this container, so disposing the container
        /// releases the menu as well.
        /// </summary>
        private IContainer components;
        private TreeView treeViewIn;
        private TableLayoutPanel tableLayoutPanelGrid;
        private DataGridView dataGridView;
        private ContextMenuStrip cmGrid;
        private ToolStripMenuItem menuItemChangeValue;
        private ToolStripMenuItem menuItemDeleteRows;
        private ToolStripMenuItem menuItemSelectColumn;
        private ToolStripMenuItem menuItemfilterBySelectedData;
        private ToolStripMenuItem menuItemdistinctValuesInColumn;
        private ToolStripMenuItem menuItemRemoveAllFilters;
        private ToolStripMenuItem menuItemCopyToClipboard;
        private ToolStripSeparator toolStripSeparator2;
        private SplitContainer splitContainer1;
        private TableLayoutPanel tableLayoutPanel5;
        private ToolStripSeparator toolStripSeparator3;
        private TableLayoutPanel tableLayoutPanelMain;
        private TableLayoutPanel tableLayoutPanelExportDrawSelect;
        private Button buttonSelectParameters;
        private TableLayoutPanel tableLayoutPanelOKCancel;
        private Button buttonOK;
        private Button buttonCancel;
        private Button buttonExcel;
        private Button buttonDrawTable;
        #endregion

        /// <summary>
        /// Source of the active UI document, used for the Revit selection, category names in
        /// messages and fixture lookups.
        /// </summary>
        private readonly ExternalCommandData commandData;
        /// <summary>
        /// Master table built once in Init from every element of the tree; the grid is never bound
        /// to it directly, only to copies made from its rows.
        /// </summary>
        private DataTable _dataTable = null;
        /// <summary>
        /// Holds only the active document and is handed to the table builder.
        /// </summary>
        private List<Document> allDocuments = null;
        /// <summary>
        /// Each tree node maps to the master row of its own element; rows of descendants are
        /// collected by walking the child nodes, not stored here.
        /// </summary>
        public Dictionary<TreeNode, List<DataRow>> _treeRows = null;
        /// <summary>
        /// Created empty in Init and passed to the table builder; any column name it ends up
        /// holding is hidden whenever the grid is rebound.
        /// </summary>
        private HashSet<string> hiddenColumns = null;
        /// <summary>
        /// Both parameter dictionaries are filled by the table builder through ref arguments and
        /// are offered in the parameter selection dialog.
        /// </summary>
        private Dictionary<string, ParameterInfo> allParameters;
        private Dictionary<string, ParameterInfo> commonParameters;
        /// <summary>
        /// User-set column widths by column name; binding a new DataSource regenerates the columns,
        /// so these widths are reapplied after each rebinding.
        /// </summary>
        private Dictionary<string, int> columnsWidths = new Dictionary<string, int>();
        /// <summary>
        /// Names of the columns to show and copy into temporary tables; after AddSpecialColumns it
        /// also holds the two element-info columns the grid handlers read.
        /// </summary>
        List<string> selectedParameters;
        /// <summary>
        /// Fixture data keyed by element integer id, only for elements whose category id is
        /// -2008044; the qvz calculation reads it.
        /// </summary>
        private Dictionary<int, PipeFixtureInformation> pipeFixtureInformationDictionary = new Dictionary<int, PipeFixtureInformation>();

        private SystemTreeElement _mainPlumbingTreeElement = null;

        public bool DesignPointMode = false;
        /// <summary>
        /// Ids of elements CheckLeaves has already marked as design points; it keeps an element
        /// from being added twice across calls.
        /// </summary>
        public List<ElementId> setPointElements = new List<ElementId>();

        #region Dispose

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            treeViewIn = new TreeView();
            tableLayoutPanelGrid = new TableLayoutPanel();
            dataGridView = new DataGridView();
            cmGrid = new ContextMenuStrip(components);
            menuItemChangeValue = new ToolStripMenuItem();
            menuItemDeleteRows = new ToolStripMenuItem();
            toolStripSeparator3 = new ToolStripSeparator();
            menuItemSelectColumn = new ToolStripMenuItem();
            menuItemfilterBySelectedData = new ToolStripMenuItem();
            menuItemdistinctValuesInColumn = new ToolStripMenuItem();
            menuItemRemoveAllFilters = new ToolStripMenuItem();
            toolStripSeparator2 = new ToolStripSeparator();
            menuItemCopyToClipboard = new ToolStripMenuItem();
            splitContainer1 = new SplitContainer();
            tableLayoutPanel5 = new TableLayoutPanel();
            tableLayoutPanelMain = new TableLayoutPanel();
            buttonDrawTable = new Button();
            buttonExcel = new Button();
            tableLayoutPanelOKCancel = new TableLayoutPanel();
            buttonCancel = new Button();
            buttonOK = new Button();
            buttonSelectParameters = new Button();
            tableLayoutPanelExportDrawSelect = new TableLayoutPanel();
            tableLayoutPanelGrid.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)dataGridView).BeginInit();
            cmGrid.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)splitContainer1).BeginInit();
            splitContainer1.Panel1.SuspendLayout();
            splitContainer1.Panel2.SuspendLayout();
            splitContainer1.SuspendLayout();
            tableLayoutPanel5.SuspendLayout();
            tableLayoutPanelMain.SuspendLayout();
            tableLayoutPanelOKCancel.SuspendLayout();
            tableLayoutPanelExportDrawSelect.SuspendLayout();
            SuspendLayout();
            // 
            // treeViewIn
            // 
            treeViewIn.Dock = DockStyle.Fill;
            treeViewIn.HideSelection = false;
            treeViewIn.Location = new Point(3, 3);
            treeViewIn.Name = "treeViewIn";
            treeViewIn.Size = new Size(184, 451);
            treeViewIn.TabIndex = 1;
            treeViewIn.AfterSelect += treeViewIn_AfterSelect;
            // 
            // tableLayoutPanelGrid
            // 
            tableLayoutPanelGrid.AutoSize = true;
            tableLayoutPanelGrid.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            tableLayoutPanelGrid.ColumnCount = 1;
            tableLayoutPanelGrid.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanelGrid.Controls.Add(tableLayoutPanelExportDrawSelect, 0, 1);
            tableLayoutPanelGrid.Controls.Add(dataGridView, 0, 0);
            tableLayoutPanelGrid.Dock = DockStyle.Fill;
            tableLayoutPanelGrid.Location = new Point(0, 0);
            tableLayoutPanelGrid.Name = "tableLayoutPanelGrid";
            tableLayoutPanelGrid.RowCount = 2;
            tableLayoutPanelGrid.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanelGrid.RowStyles.Add(new RowStyle());
            tableLayoutPanelGrid.Size = new Size(673, 457);
            tableLayoutPanelGrid.TabIndex = 0;
            // 
            // dataGridView
            // 
            dataGridView.AllowUserToAddRows = false;
            dataGridView.AllowUserToDeleteRows = false;
            dataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridView.ContextMenuStrip = cmGrid;
            dataGridView.Dock = DockStyle.Fill;
            dataGridView.Location = new Point(3, 3);
            dataGridView.Name = "dataGridView";
            dataGridView.Size = new Size(667, 410);
            dataGridView.TabIndex = 5;
            dataGridView.DataSourceChanged += dataGridView_DataSourceChanged;
            // 
            // cmGrid
            // 
            cmGrid.Items.AddRange(new ToolStripItem[] {
            menuItemChangeValue,
            menuItemDeleteRows,
            toolStripSeparator3,
            menuItemSelectColumn,
            menuItemfilterBySelectedData,
            menuItemdistinctValuesInColumn,
            menuItemRemoveAllFilters,
            toolStripSeparator2,
            menuItemCopyToClipboard});
            cmGrid.Name = "cmGrid";
            cmGrid.Size = new Size(193, 170);
            cmGrid.Opening += cmGrid_Opening;
            // 
            // menuItemChangeValue
            // 
            menuItemChangeValue.Name = "menuItemChangeValue";
            menuItemChangeValue.Size = new Size(192, 22);
            menuItemChangeValue.Text = "Change Value";
            menuItemChangeValue.Click += changeValueToolStripMenuItem_Click;
            // 
            // menuItemDeleteRows
            // 
            menuItemDeleteRows.Enabled = false;
            menuItemDeleteRows.Name = "menuItemDeleteRows";
            menuItemDeleteRows.Size = new Size(192, 22);
            menuItemDeleteRows.Text = "Delete Rows";
            // 
            // toolStripSeparator3
            // 
            toolStripSeparator3.Name = "toolStripSeparator3";
            toolStripSeparator3.Size = new Size(189, 6);
            // 
            // menuItemSelectColumn
            // 
            menuItemSelectColumn.Name = "menuItemSelectColumn";
            menuItemSelectColumn.Size = new Size(192, 22);
            menuItemSelectColumn.Text = "Select Column";
            menuItemSelectColumn.Click += selectColumnToolStripMenuItem_Click;
            // 
            // menuItemfilterBySelectedData
            // 
            menuItemfilterBySelectedData.Name = "menuItemfilterBySelectedData";
            menuItemfilterBySelectedData.Size = new Size(192, 22);
            menuItemfilterBySelectedData.Text = "Filter by Selected Data";
            menuItemfilterBySelectedData.Click += filterBySelectedDataToolStripMenuItem_Click;
            // 
            // menuItemdistinctValuesInColumn
            // 
            menuItemdistinctValuesInColumn.Name = "menuItemdistinctValuesInColumn";
            menuItemdistinctValuesInColumn.Size = new Size(192, 22);
            menuItemdistinctValuesInColumn.Text = "Distinct Values in Column";
            menuItemdistinctValuesInColumn.Click += distinctValuesInColumnToolStripMenuItem_Click;
            // 
            // menuItemRemoveAllFilters
            // 
            menuItemRemoveAllFilters.Name = "menuItemRemoveAllFilters";
            menuItemRemoveAllFilters.Size = new Size(192, 22);
            menuItemRemoveAllFilters.Text = "Remove All Filters";
            menuItemRemoveAllFilters.Click += removeAllFiltersToolStripMenuItem_Click;
            // 
            // toolStripSeparator2
            // 
            toolStripSeparator2.Name = "toolStripSeparator2";
            toolStripSeparator2.Size = new Size(189, 6);
            // 
            // menuItemCopyToClipboard
            // 
            menuItemCopyToClipboard.Name = "menuItemCopyToClipboard";
            menuItemCopyToClipboard.Size = new Size(192, 22);
            menuItemCopyToClipboard.Text = "Copy to Clipboard";
            menuItemCopyToClipboard.Click += copyToClipboardToolStripMenuItem_Click;
            // 
            // splitContainer1
            // 
            splitContainer1.Dock = DockStyle.Fill;
            splitContainer1.FixedPanel = FixedPanel.Panel1;
            splitContainer1.Location = new Point(8, 8);
            splitContainer1.Margin = new Padding(8, 8, 8, 4);
            splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            splitContainer1.Panel1.Controls.Add(tableLayoutPanel5);
            // 
            // splitContainer1.Panel2
            // 
            splitContainer1.Panel2.Controls.Add(tableLayoutPanelGrid);
            splitContainer1.Size = new Size(867, 457);
            splitContainer1.SplitterDistance = 190;
            splitContainer1.TabIndex = 3;
            // 
            // tableLayoutPanel5
            // 
            tableLayoutPanel5.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            tableLayoutPanel5.ColumnCount = 1;
            tableLayoutPanel5.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanel5.Controls.Add(treeViewIn, 0, 0);
            tableLayoutPanel5.Dock = DockStyle.Fill;
            tableLayoutPanel5.Location = new Point(0, 0);
            tableLayoutPanel5.Name = "tableLayoutPanel5";
            tableLayoutPanel5.RowCount = 1;
            tableLayoutPanel5.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            tableLayoutPanel5.Size = new Size(190, 457);
            tableLayoutPanel5.TabIndex = 2;
            // 
            // tableLayoutPanelMain
            // 
            tableLayoutPanelMain.ColumnCount = 1;
            tableLayoutPanelMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanelMain.Controls.Add(splitContainer1, 0, 0);
            tableLayoutPanelMain.Dock = DockStyle.Fill;
            tableLayoutPanelMain.Location = new Point(0, 0);
            tableLayoutPanelMain.Name = "tableLayoutPanelMain";
            tableLayoutPanelMain.RowCount = 1;
            tableLayoutPanelMain.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            tableLayoutPanelMain.Size = new Size(883, 469);
            tableLayoutPanelMain.TabIndex = 4;
            // 
            // buttonDrawTable
            // 
            buttonDrawTable.Anchor = AnchorStyles.Left;
            buttonDrawTable.AutoSize = true;
            buttonDrawTable.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            buttonDrawTable.Location = new Point(97, 6);
            buttonDrawTable.MinimumSize = new Size(80, 0);
            buttonDrawTable.Name = "buttonDrawTable";
            buttonDrawTable.Size = new Size(80, 23);
            buttonDrawTable.TabIndex = 3;
            buttonDrawTable.Text = "Draw Table";
            buttonDrawTable.UseVisualStyleBackColor = true;
            buttonDrawTable.Click += btDrawTable_Click;
            // 
            // buttonExcel
            // 
            buttonExcel.Anchor = AnchorStyles.Left;
            buttonExcel.AutoSize = true;
            buttonExcel.Location = new Point(3, 6);
            buttonExcel.MinimumSize = new Size(80, 0);
            buttonExcel.Name = "buttonExcel";
            buttonExcel.Size = new Size(88, 23);
            buttonExcel.TabIndex = 2;
            buttonExcel.Text = "Export to Excel";
            buttonExcel.UseVisualStyleBackColor = true;
            buttonExcel.Click += btExcel_Click;
            // 
            // tableLayoutPanelOKCancel
            // 
            tableLayoutPanelOKCancel.Anchor = AnchorStyles.Right;
            tableLayoutPanelOKCancel.AutoSize = true;
            tableLayoutPanelOKCancel.ColumnCount = 2;
            tableLayoutPanelOKCancel.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanelOKCancel.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanelOKCancel.Controls.Add(buttonOK, 0, 0);
            tableLayoutPanelOKCancel.Controls.Add(buttonCancel, 1, 0);
            tableLayoutPanelOKCancel.Location = new Point(492, 3);
            tableLayoutPanelOKCancel.Name = "tableLayoutPanelOKCancel";
            tableLayoutPanelOKCancel.RowCount = 1;
            tableLayoutPanelOKCancel.RowStyles.Add(new RowStyle());
            tableLayoutPanelOKCancel.Size = new Size(172, 29);
            tableLayoutPanelOKCancel.TabIndex = 3;
            // 
            // buttonCancel
            // 
            buttonCancel.AutoSize = true;
            buttonCancel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            buttonCancel.Location = new Point(89, 3);
            buttonCancel.MinimumSize = new Size(80, 0);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new Size(80, 23);
            buttonCancel.TabIndex = 1;
            buttonCancel.Text = "Cancel";
            buttonCancel.UseVisualStyleBackColor = true;
            buttonCancel.Click += btCancel_Click;
            // 
            // buttonOK
            // 
            buttonOK.AutoSize = true;
            buttonOK.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            buttonOK.Location = new Point(3, 3);
            buttonOK.MinimumSize = new Size(80, 0);
            buttonOK.Name = "buttonOK";
            buttonOK.Size = new Size(80, 23);
            buttonOK.TabIndex = 0;
            buttonOK.Text = "OK";
            buttonOK.UseVisualStyleBackColor = true;
            buttonOK.Click += btOk_Click;
            // 
            // buttonSelectParameters
            // 
            buttonSelectParameters.Anchor = AnchorStyles.Left;
            buttonSelectParameters.AutoSize = true;
            buttonSelectParameters.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            buttonSelectParameters.Location = new Point(183, 6);
            buttonSelectParameters.MinimumSize = new Size(80, 0);
            buttonSelectParameters.Name = "buttonSelectParameters";
            buttonSelectParameters.Size = new Size(103, 23);
            buttonSelectParameters.TabIndex = 1;
            buttonSelectParameters.Text = "Select Parameters";
            buttonSelectParameters.UseVisualStyleBackColor = true;
            buttonSelectParameters.Click += btSelectParameters_Click;
            // 
            // tableLayoutPanelExportDrawSelect
            // 
            tableLayoutPanelExportDrawSelect.AutoSize = true;
            tableLayoutPanelExportDrawSelect.ColumnCount = 4;
            tableLayoutPanelExportDrawSelect.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanelExportDrawSelect.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanelExportDrawSelect.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanelExportDrawSelect.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanelExportDrawSelect.Controls.Add(buttonSelectParameters, 2, 0);
            tableLayoutPanelExportDrawSelect.Controls.Add(tableLayoutPanelOKCancel, 3, 0);
            tableLayoutPanelExportDrawSelect.Controls.Add(buttonExcel, 0, 0);
            tableLayoutPanelExportDrawSelect.Controls.Add(buttonDrawTable, 1, 0);
            tableLayoutPanelExportDrawSelect.Dock = DockStyle.Fill;
            tableLayoutPanelExportDrawSelect.Location = new Point(3, 419);
            tableLayoutPanelExportDrawSelect.Name = "tableLayoutPanelExportDrawSelect";
            tableLayoutPanelExportDrawSelect.RowCount = 1;
            tableLayoutPanelExportDrawSelect.RowStyles.Add(new RowStyle());
            tableLayoutPanelExportDrawSelect.Size = new Size(667, 35);
            tableLayoutPanelExportDrawSelect.TabIndex = 4;
            // 
            // SystemElementsForm
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(883, 469);
            Controls.Add(tableLayoutPanelMain);
            MinimumSize = new Size(726, 125);
            Name = "SystemElementsForm";
            ShowIcon = false;
            Text = "Balance ";
            FormClosing += BalancingForm_FormClosing;
            Load += BalancingFormForm_Load;
            HelpRequested += OpenHelp;
            tableLayoutPanelGrid.ResumeLayout(false);
            tableLayoutPanelGrid.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)dataGridView).EndInit();
            cmGrid.ResumeLayout(false);
            splitContainer1.Panel1.ResumeLayout(false);
            splitContainer1.Panel2.ResumeLayout(false);
            splitContainer1.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)splitContainer1).EndInit();
            splitContainer1.ResumeLayout(false);
            tableLayoutPanel5.ResumeLayout(false);
            tableLayoutPanelMain.ResumeLayout(false);
            tableLayoutPanelOKCancel.ResumeLayout(false);
            tableLayoutPanelOKCancel.PerformLayout();
            tableLayoutPanelExportDrawSelect.ResumeLayout(false);
            tableLayoutPanelExportDrawSelect.PerformLayout();
            ResumeLayout(false);
        }

        #endregion

        #region  Ctors
        /// <summary>
        /// When readOnly is true the grid is locked and none of the edit handlers are attached, so
        /// no cell change ever reaches the model; otherwise edits are written to parameters as they
        /// happen.
        /// </summary>
        public SystemElementsForm(ExternalCommandData commandData, bool readOnly, string text)
        {
            InitializeComponent();
            Localization.SetControlsText(this);
            menuItemChangeValue.Text = Localization.GetString("menuItemChangeValue");
            menuItemDeleteRows.Text = Localization.GetString("menuItemDeleteRows");
            menuItemSelectColumn.Text = Localization.GetString("menuItemSelectColumn");
            menuItemfilterBySelectedData.Text = Localization.GetString("menuItemFilterBySelectedData");
            menuItemdistinctValuesInColumn.Text = Localization.GetString("menuItemdistinctValuesInColumn");
            menuItemRemoveAllFilters.Text = Localization.GetString("menuItemRemoveAllFilters");
            menuItemCopyToClipboard.Text = Localization.GetString("menuItemCopyToClipboard");
            // A null or empty text keeps the caption set in the designer.
            if (!String.IsNullOrEmpty(text))
            {
                Text = text;
            }
            this.commandData = commandData;
            // Only the active document is used for building the table.
            allDocuments = new List<Document> { commandData.Application.ActiveUIDocument.Document };

            if (readOnly)
            {
                dataGridView.ReadOnly = true;
            }
            else
            {
                dataGridView.CellValueChanged += DataGridView_CellValueChanged;
                dataGridView.CellFormatting += DataGridView_CellFormatting;
                dataGridView.CellBeginEdit += DataGridView_CellBeginEdit;
            }
        }
        #endregion

        #region Grid tools
        /// <summary>
        /// Writes an edited cell straight to the parameter of the row's element whose name equals
        /// the column name, so column names must match parameter names. Parameter.Set changes the
        /// document, which Revit allows only inside an open transaction; this handler does not
        /// start one itself.
        /// </summary>
        private void DataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            var row = dataGridView.Rows[e.RowIndex];
            // The element-info column holds the ElementInfoCS for the row; read-only elements keep
            // their model value even though the cell changed.
            var elementInfo = (ElementInfoCS)row.Cells[SystemGlobalParameters.ZALTEZAElementHid_ParameterName].Value;
            if (elementInfo.ReadOnly)
                return;
            var element = elementInfo.Element;
            var parameterName = dataGridView.Columns[e.ColumnIndex].Name;
            var parameter = element.get_Parameter(parameterName);

            // A column with no matching parameter on the element is left unwritten.
            if (parameter != null)
                switch (parameter.StorageType)
                {
                    case StorageType.Integer:

                        // Yes/No parameters are stored as integers, so an unchecked cell (false)
                        // is written as 0 and a checked one as 1.
                        if (parameter.Definition.ParameterType == ParameterType.YesNo)
                        {
                            parameter.Set(((bool)row.Cells[e.ColumnIndex].Value == false) ? 0 : 1);
                        }
                        else
                        {
                            parameter.Set((int)row.Cells[e.ColumnIndex].Value);
                        }
                        break;
                    case StorageType.Double:
                        // A cleared numeric cell holds DBNull and is not written, so the parameter
                        // keeps its old value.
                        if (row.Cells[e.ColumnIndex].Value == DBNull.Value)
                            return;
                        // The grid shows values in the parameter's display unit, so the value is
                        // converted back to Revit internal units before Set.
                        double value = MyUnit.CovertToAPI((double)row.Cells[e.ColumnIndex].Value,
                            parameter.DisplayUnitType);
                        parameter.Set(value);
                        break;
                    case StorageType.String:
                        parameter.Set(Convert.ToString(row.Cells[e.ColumnIndex].Value));
                        break;
                    // Other storage types, such as ElementId, are never written from the grid.
                    default:
                        return;
                }
        }

        /// <summary>
        /// Cancels an edit unless the column name is in the row's set of editable parameter names
        /// and the element is not read-only. Both lookups read the special columns that
        /// AddSpecialColumns keeps in every temporary table.
        /// </summary>
        private void DataGridView_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            var dataGrid = (DataGridView)sender;
            var grids = (HashSet<string>)dataGrid.Rows[e.RowIndex].Cells[SystemGlobalParameters.ZALTEZAElementHIDParameters_ParameterName].Value;
            var elementInfo = (ElementInfoCS)dataGrid.Rows[e.RowIndex].Cells[SystemGlobalParameters.ZALTEZAElementHid_ParameterName].Value;

            // The editable set is per row, so the same column can be editable for one element and
            // locked for another.
            if (!grids.Contains(dataGrid.Columns[e.ColumnIndex].Name) || elementInfo.ReadOnly)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Applies the same editability test as CellBeginEdit, but also greys the cell and marks it
        /// read-only, so the lock shows and the context menu can see it.
        /// </summary>
        private void DataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            var dataGrid = (DataGridView)sender;
            var grids = (HashSet<string>)dataGrid.Rows[e.RowIndex].Cells[SystemGlobalParameters.ZALTEZAElementHIDParameters_ParameterName].Value;
            var elementInfo = (ElementInfoCS)dataGrid.Rows[e.RowIndex].Cells[SystemGlobalParameters.ZALTEZAElementHid_ParameterName].Value;

            if (!grids.Contains(dataGrid.Columns[e.ColumnIndex].Name) || elementInfo.ReadOnly)
            {
                // Cells whose whole column is already read-only are left with their normal colour.
                if (!dataGrid.Columns[e.ColumnIndex].ReadOnly)
                {
                    e.CellStyle.BackColor = Color.LightGray;
                    dataGrid.Rows[e.RowIndex].Cells[e.ColumnIndex].ReadOnly = true;
                }
            }
        }
        #endregion

        #region Tree methods

        /// <summary>
        /// Builds all data the form shows from the tree root te; a null te leaves the tree and grid
        /// empty.
        /// </summary>
        public void Init(SystemTreeElement te)
        {
            if (te != null)
            {
                List<ParameterInfo> systemPreferredSelectedPatameters = new List<ParameterInfo>();
                // A null result means no saved parameter choice could be read; the default list is
                // then stored so the next opening finds it.
                systemPreferredSelectedPatameters = LoadSelectedParameters();
                if (systemPreferredSelectedPatameters != null)
                {
                    selectedParameters = new List<string>(systemPreferredSelectedPatameters.Select(x=>x.Name));
                }
                else
                { 
                    systemPreferredSelectedPatameters = DefaultColumnsInitialization(systemPreferredSelectedPatameters);
                    SaveSelectedParameters(systemPreferredSelectedPatameters);
                    selectedParameters = new List<string>(systemPreferredSelectedPatameters.Select(x => x.Name));
                }
                // The two element-info columns are added after the saved list is read, so they are
                // in selectedParameters but not in the saved file.
                AddSpecialColumns();

                // Pascals serve as the display unit when no element on the first-child path has a
                // static pressure parameter.
                var pressureDUT = DisplayUnitType.DUT_PASCALS;
                var dtb = new ElementsToDataTable(false);
                allParameters = new Dictionary<string, ParameterInfo>();
                hiddenColumns = new HashSet<string>() { };
                // This is a copy of the still empty allParameters; both dictionaries are filled by
                // BuildTable through ref.
                commonParameters = new Dictionary<string, ParameterInfo>(allParameters);
                var elements = new List<ElementInfoCS>();
                // Every element of the tree goes into the master table, in pre-order, each wrapped
                // as ElementInfoCS with true as second argument.
                CollectElements(elements, te);
                _dataTable = dtb.BuildTable(elements, hiddenColumns, ref allParameters, ref commonParameters, allDocuments);
                // Walks down the chain of first children from the root until an element has a pipe
                // or a duct static pressure parameter; that parameter's display unit is then used
                // for every label. For example, if the root has no element and its first child has
                // the pipe parameter, the child's unit wins and the walk stops there.
                var te1 = te;
                while (te1 != null)
                {
                    if (te1.Element != null)
                    {
                        Parameter prm = null;
                        try
                        {
                            prm = te1.Element.get_Parameter(BuiltInParameter.RBS_PIPE_STATIC_PRESSURE_PARAM);

                            if (prm == null)
                            {
                                prm = te1.Element.get_Parameter(BuiltInParameter.RBS_DUCT_STATIC_PRESSURE_PARAM);
                            }
                        }
                        catch
                        {
                            prm = null;
                        }
                        if (prm != null)
                        {
                            pressureDUT = prm.DisplayUnitType;
                            break;
                        }
                    }
                    if (te1.Childs.Count <= 0)
                        break;
                    te1 = te1.Childs[0];
                }
                // Pressure drop and total line drop are converted from internal units to the
                // chosen display unit and rounded to three decimals for the label.
                double pressureLoss = Math.Round(MyUnit.CovertFromAPI(pressureDUT, te.PressureDrop), 3);
                var totalLineDrop = Math.Round(MyUnit.CovertFromAPI(pressureDUT, te.TotalLineDrop), 3);

                TreeNode node = null;
                // Fresh dictionaries on each Init, so fixture data and node rows from an earlier
                // call are not kept.
                pipeFixtureInformationDictionary = new Dictionary<int, PipeFixtureInformation>();
                _treeRows = new Dictionary<TreeNode, List<DataRow>>();

                // A root node for the element is created only when its row is found in the master
                // table; otherwise the generic parent node below stands in.
                if (te.Element != null)
                {
                    var row = GetDataRowByElementId(te.Element.Id.IntegerValue);
                    if (row != null)
                    {
                        // Fixture data is computed lazily: when none is set yet, the fixtures
                        // under te are counted.
                        if (te.PipeFixtureInformation == null)
                        {
                            PipeFixtureInformation pipeFixtureInformation = new PipeFixtureInformation();
                            pipeFixtureInformation = CalculateTreeFixtures(te, pipeFixtureInformation);
                            te.PipeFixtureInformation = pipeFixtureInformation;
                        }
                        // Only elements with category id -2008044 are recorded for the qvz
                        // calculation, each id once.
                        if (!pipeFixtureInformationDictionary.ContainsKey(te.Element.Id.IntegerValue) && te.Element.Category != null && te.Element.Category.Id.IntegerValue == -2008044)
                        {
                            pipeFixtureInformationDictionary.Add(te.Element.Id.IntegerValue, te.PipeFixtureInformation);
                        }

                        // Labels read "Category: PD=x;  LPD=y; NPF=n", where n is the fixture
                        // count SK, for example "…: PD=12.5;  LPD=40.125; NPF=3". Design points
                        // get a localized prefix, red text, and their design parameter set to 1 in
                        // the model.
                        if (!te.DesignPoint)
                        {
                            node = treeViewIn.Nodes.Add(te.Element.Category.Name + ": PD=" + pressureLoss + ";  LPD=" + totalLineDrop + "; NPF=" + te.PipeFixtureInformation.SK.ToString());
                        }
                        else
                        {
                            node = treeViewIn.Nodes.Add(Localization.GetString("globalCaptionDesingPoint") + " - " + te.Element.Category.Name + ": PD=" + pressureLoss + ";  LPD=" + totalLineDrop + "; NPF=" + te.PipeFixtureInformation.SK.ToString());
                            node.ForeColor = Color.Red;
                            SystemGlobalParameters.SetDesignParameterForElement(te.Element, 1);
                        }
                        // A node that was just added is never already a key, so its list holds one
                        // row.
                        if (!_treeRows.ContainsKey(node))
                        {
                            _treeRows.Add(node, new List<DataRow>());
                        }
                        _treeRows[node].Add(row);
                    }
                }
                if (node == null)
                {
                    node = treeViewIn.Nodes.Add(SystemGlobalParameters.treeParentNodeName);
                }
                // The tag keeps the SystemTreeElement behind each node.
                node.Tag = te;
                BuildTree(node, te, pressureDUT);

                _mainPlumbingTreeElement = te;
                // Adds the fixture data of every descendant with category id -2008044; the root
                // was handled above.
                FillPipeFixtureInformationDictionary(te);

                // Setting SelectedNode raises AfterSelect, which fills the grid for the root
                // before the selection and width handlers are attached; each call of Init attaches
                // these two handlers again.
                treeViewIn.SelectedNode = node;
                dataGridView.SelectionChanged += dataGridView_SelectionChanged;
                dataGridView.ColumnWidthChanged += dataGridView_ColumnWidthChanged;
            }
        }

        /// <summary>
        /// Adds one child node per child tree element and recurses. A child whose element has no
        /// master row is skipped with its whole subtree. Each child must have an element, since its
        /// id is read without a null check.
        /// </summary>
        private void BuildTree(TreeNode rootNode, SystemTreeElement e, DisplayUnitType pressureDUT)
        {
            foreach (var te in e.Childs)
            {
                var row = GetDataRowByElementId((te).Element.Id.IntegerValue);
                if (row != null)
                {
                    double pressureLoss =
                        Math.Round(MyUnit.CovertFromAPI(pressureDUT, te.PressureDrop), 3);
                    var totalLineDrop = System.Math.Round(MyUnit.CovertFromAPI(pressureDUT, te.TotalLineDrop), 3);

                    // Same lazy fixture count as for the root.
                    if (te.PipeFixtureInformation == null)
                    {
                        PipeFixtureInformation pipeFixtureInformation = new PipeFixtureInformation();
                        pipeFixtureInformation = CalculateTreeFixtures(te, pipeFixtureInformation);
                        te.PipeFixtureInformation = pipeFixtureInformation;
                    }

                    TreeNode node = null;
                    if (!te.DesignPoint)
                    {
                        node = rootNode.Nodes.Add(te.Element.Category.Name + ": PD=" + pressureLoss + ";  LPD=" + totalLineDrop + "; NPF=" + te.PipeFixtureInformation.SK.ToString());
                    }
                    else
                    {
                        node = rootNode.Nodes.Add(Localization.GetString("globalCaptionDesingPoint") + " - " + te.Element.Category.Name + ": PD=" + pressureLoss + ";  LPD=" + totalLineDrop + "; NPF=" + te.PipeFixtureInformation.SK.ToString());
                        node.ForeColor = Color.Red;
                        SystemGlobalParameters.SetDesignParameterForElement(te.Element, 1);
                    }
                    
                    node.Tag = te;
                    if (!_treeRows.ContainsKey(node))
                    {
                        _treeRows.Add(node, new List<DataRow>());
                    }
                    _treeRows[node].Add(row);

                    BuildTree(node, te, pressureDUT);
                }
            }
        }

        /// <summary>
        /// Assigns fixture counts from the top down and resets the design parameter to 0 on
        /// elements of category id -2008049, clearing earlier marks before SetDesignPoints runs.
        /// e.PipeFixtureInformation must already be set on the root, because children directly
        /// connected to a pipe take their count from it.
        /// </summary>
        public void CalculateFixtureElements(SystemTreeElement e)
        {
            // remove fixsaddle symbol
            try
            {
              // Only errors from resetting the root element are swallowed; resetting children
              // below is not guarded.
              if (e.Element != null && e.Element.Category != null && e.Element.Category.Id != null && e.Element.Category.Id.IntegerValue == -2008049)
              {
                  SystemGlobalParameters.SetDesignParameterForElement(e.Element, 0);
              }
            }
            catch { }
            foreach (var te in e.Childs)
            {
                // By default a child's count is the number of fixtures in its own subtree.
                PipeFixtureInformation pipeFixtureInformation = new PipeFixtureInformation();
                pipeFixtureInformation = CalculateTreeFixtures(te, pipeFixtureInformation);
                // For a child directly connected to a pipe, the count becomes the parent's count
                // minus the fixtures of directly connected siblings with a lower orderNumber. For
                // example, with a parent count of 10 and such siblings ordered 1, 2 and 3 holding
                // 3, 4 and 3 fixtures, the child ordered 2 gets 10 - 3 = 7.
                if (te.directConnectionToPipe && te.Parent != null)
                {
                    int numberOfElementsPriorTei = 0;
                    foreach (var tmpTe in e.Childs)
                    {
                        if (tmpTe != null)
                        {
                            if (tmpTe.directConnectionToPipe)
                            {
                                if (tmpTe.orderNumber < te.orderNumber)
                                {
                                    PipeFixtureInformation pipeFixtureInformationTmp = new PipeFixtureInformation();
                                    pipeFixtureInformationTmp = CalculateTreeFixtures(tmpTe, pipeFixtureInformationTmp);
                                    numberOfElementsPriorTei = numberOfElementsPriorTei + pipeFixtureInformationTmp.SK;
                                }
                            }
                        }
                    }
                    pipeFixtureInformation.SK = e.PipeFixtureInformation.SK - numberOfElementsPriorTei;
                }
                // The child's count is set before recursing, because its own children read it as
                // their parent count.
                te.PipeFixtureInformation = pipeFixtureInformation;

                // remove fixsaddle symbol
                if (te.Element != null && te.Element.Category != null && te.Element.Category.Id != null && te.Element.Category.Id.IntegerValue == -2008049)
                {
                    SystemGlobalParameters.SetDesignParameterForElement(te.Element, 0);
                }

                CalculateFixtureElements(te);
            }
        }

        /// <summary>
        /// Walks the whole tree; for each element of category id -2008049 whose count exceeds
        /// FireRatingMaxValue, CheckLeaves searches its subtree for design points. Every node needs
        /// PipeFixtureInformation set, for example by CalculateFixtureElements.
        /// </summary>
        public void SetDesignPoints(SystemTreeElement e, ref List<Element> setElements, ref bool showDesignPointParameterMissing)
        {
            // A null list from the caller is replaced, so the caller always gets a list back
            // through the ref.
            if (setElements == null)
                setElements = new List<Element>();
          foreach (var te in e.Childs)
          {
            if (te.Element != null && te.Element.Category != null && te.Element.Category.Id != null && te.Element.Category.Id.IntegerValue == -2008049)
            {
              if (te.PipeFixtureInformation.SK > SystemElementsWalkerManager.FireRatingMaxValue)
              {
                CheckLeaves(te, ref setElements, ref showDesignPointParameterMissing);
              }
            }
            // Recursion goes on into every child whether or not CheckLeaves ran, so subtrees can
            // be searched more than once; setPointElements keeps repeated elements from being
            // added again.
            SetDesignPoints(te, ref setElements, ref showDesignPointParameterMissing);
          }
        }

        /// <summary>
        /// Descends only through children whose count reaches FireRatingMaxValue. A child of
        /// category id -2008049 becomes a design point when its count is at most the limit, which
        /// given the outer test means exactly equal, or when none of its own children reach the
        /// limit. For example, with a limit of 5, a child with count 7 whose children have 3 and 4
        /// is a leaf and is marked.
        /// </summary>
        private void CheckLeaves(SystemTreeElement e, ref List<Element>setElements, ref bool showDesignPointParameterMissing)
        {
            foreach (var te in e.Childs)
            {
                if (te.PipeFixtureInformation.SK >= SystemElementsWalkerManager.FireRatingMaxValue)
                {
                    if (te.Element != null && te.Element.Category != null && te.Element.Category.Id != null && te.Element.Category.Id.IntegerValue == -2008049)
                    {
                        bool itIsLeaf = true;
                        // Any child at or above the limit makes te not a leaf, so the search
                        // continues below it instead.
                        foreach (var tmpTe in te.Childs)
                        {
                            if (tmpTe.PipeFixtureInformation.SK >= SystemElementsWalkerManager.FireRatingMaxValue)
                            {
                                itIsLeaf = false;
                            }
                        }
                        if (te.PipeFixtureInformation.SK <= SystemElementsWalkerManager.FireRatingMaxValue || itIsLeaf)
                        {
                            te.DesignPoint = true;

                            if (te.Element == null)
                                break;

                            // The design point parameter is checked only while the flag is true;
                            // it is cleared after the first element either way, so the
                            // missing-parameter message appears at most once per run.
                            if (showDesignPointParameterMissing)
                            {
                                try
                                {
                                    Parameter designPointParam = te.Element.get_Parameter(SystemGlobalParameters.DesignPoint_ParameterName);
                                    if (designPointParam != null)
                                    {
                                        showDesignPointParameterMissing = false;
                                    }
                                    else
                                    {
                                        // The progress window is hidden so the message box is not
                                        // covered, then shown again afterwards.
                                        if (global::Tallenex.Gui.Forms.Progress.IsShown)
                                        {
                                            global::Tallenex.Gui.Forms.Progress.Hide();
                                        }
                                        try
                                        {
                                            MessageBox.Show(String.Format(Localization.GetString("messageNoDesignPoint"), SystemGlobalParameters.DesignPoint_ParameterName, commandData.Application.ActiveUIDocument.Document.Settings.Categories[BuiltInCategory.OST_PipeFitting].Name),
                                            ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Information);
                                        }
                                        catch
                                        {
                                            MessageBox.Show(String.Format(Localization.GetString("messageNoDesignPoint"), SystemGlobalParameters.DesignPoint_ParameterName, "Pipe Fittings"),
                                            ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Information);
                                        }
                                        showDesignPointParameterMissing = false;
                                        if (!Tallenex.Gui.Forms.Progress.IsShown)
                                        {
                                            Tallenex.Gui.Forms.Progress.Show(false);
                                        }
                                    }
                                }
                                catch
                                {
                                }
                            }

                              // Marks the element in the model by setting its design parameter to
                              // 1.
                              SystemGlobalParameters.SetDesignParameterForElement(te.Element, 1);
                              // An element already recorded is not added again; either way,
                              // marking a child ends the loop over the remaining siblings, so no
                              // later sibling or its subtree is searched from here.
                              if(setPointElements.Contains(te.Element.Id))
                                break;
                              setPointElements.Add(te.Element.Id);
                              setElements.Add(te.Element);
                            break;
                        }
                    }
                    CheckLeaves(te, ref setElements, ref showDesignPointParameterMissing);
                }
            }
        }

        /// <summary>
        /// Clones the master schema (name, type, read-only flag), copies in the rows of the node
        /// and all its descendants, then trims the result to the selected columns and binds it.
        /// Because the grid works on copies, edits reach the element parameters but not _dataTable.
        /// </summary>
        private void treeViewIn_AfterSelect(object sender, TreeViewEventArgs e)
        {
            var table = new DataTable();
            foreach (DataColumn dc in _dataTable.Columns)
            {
                if (!table.Columns.Contains(dc.ColumnName))
                {
                    table.Columns.Add(dc.ColumnName, _dataTable.Columns[dc.ColumnName].DataType);
                    table.Columns[dc.ColumnName].ReadOnly = _dataTable.Columns[dc.ColumnName].ReadOnly;
                }
            }

            ViewGridRows(table, e.Node);

            ShowTmpTable(GetTmpTable(table, true));
        }

        /// <summary>
        /// Copies rows in pre-order: a node's own rows come before those of its children. Deleted
        /// or detached master rows are skipped.
        /// </summary>
        private void ViewGridRows(DataTable t, TreeNode node)
        {
            if (_treeRows.ContainsKey(node))
            {
                foreach (DataRow row in _treeRows[node])
                {
                    if (row.RowState != DataRowState.Deleted && row.RowState != DataRowState.Detached)
                    {
                        var newRow = t.NewRow();
                        foreach (DataColumn dc in _dataTable.Columns)
                        {
                            newRow[dc.ColumnName] = row[dc.ColumnName];
                        }

                        t.Rows.Add(newRow);
                    }
                }
            }
            foreach (var child in node.Nodes)
            {
                var n = (TreeNode)child;
                ViewGridRows(t, n);
            }
        }

        /// <summary>
        /// Scans the master table's default view for the row whose ElementInfoCS has the given id
        /// and returns null when there is none. It is called once per tree node, so building the
        /// tree costs nodes times rows.
        /// </summary>
        public DataRow GetDataRowByElementId(int elementId)
        {
            DataRow newRow = null;
            foreach (DataRowView dataRow in _dataTable.DefaultView)
            {
                var row = dataRow.Row;
                try
                {
                    // Cells that do not hold an ElementInfoCS give null here and are skipped;
                    // other errors are swallowed and the scan goes on.
                    var eid = row[SystemGlobalParameters.ZALTEZAElementHid_ParameterName] as ElementInfoCS;
                    if (eid!=null && eid.Id == elementId)
                    {
                        return row;
                    }
                }
                catch { }
            }
            return newRow;
        }

        #endregion

        #region DataGridView methods

        /// <summary>
        /// Widths are recorded only while this handler is attached; ShowTmpTable detaches it during
        /// rebinding so the widths of newly generated columns do not overwrite the stored ones.
        /// </summary>
        private void dataGridView_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            columnsWidths[e.Column.Name] = e.Column.Width;
        }
                               
        /// <summary>
        /// The argument is ignored; the default choice is always just the Mark parameter.
        /// </summary>
        private List<ParameterInfo> DefaultColumnsInitialization(List<ParameterInfo> list)
        {
              list = new List<ParameterInfo>()
                 {
                     GlobalValuesBID.GetMarkParameterInfo(),
                 };
                 return list;
        }

        /// <summary>
        /// Mirrors the grid selection into Revit: the current selection is cleared, then the
        /// elements of every row touched by a selected cell are selected, each row once. Errors
        /// while selecting are swallowed, and the view is refreshed either way.
        /// </summary>
        private void dataGridView_SelectionChanged(object sender, EventArgs e)
        {
            var cells = dataGridView.SelectedCells.Cast<DataGridViewCell>();
            var rows = cells.Select(cell => cell.OwningRow).Distinct();
            var uidoc = commandData.Application.ActiveUIDocument;
            ((ElementSet)uidoc.Selection.Elements).Clear();
            try
            {
                var elementList = new List<Element>();
                foreach (var row in rows)
                {
                    var elementInfo = (ElementInfoCS)row.Cells[SystemGlobalParameters.ZALTEZAElementHid_ParameterName].Value;                   
                    if (elementInfo != null && elementInfo.Element != null)
                    elementList.Add(elementInfo.Element);
                }
                if (elementList != null && elementList.Count > 0)
                {
                    SelectionUtils.SelectElementsInDocument(uidoc, elementList, false);
                }
            }
            catch
            {
            }
            uidoc.RefreshActiveView();
        }

        /// <summary>
        /// Counts, depth-first, the descendants of e (not e itself) whose category id is -2001160
        /// or -2008099. SK grows on every hit while FixturIdList holds each id once, so an element
        /// reached twice counts 2 in SK but appears once in the list. The count accumulates into
        /// the object passed in, so a fresh object gives a fresh count; for example, a fixture
        /// child that has a fixture child of its own gives SK 2.
        /// </summary>
        public PipeFixtureInformation CalculateTreeFixtures(SystemTreeElement e, PipeFixtureInformation pipeFixtureInformation)
        {
            foreach (var te in e.Childs)
            {
                // Every child must have an element, since Category is read from it without a null
                // check.
                if (te.Element.Category != null)
                {
                    if (te.Element.Category.Id.IntegerValue == -2001160 || te.Element.Category.Id.IntegerValue == -2008099)
                    {
                        pipeFixtureInformation.SK = pipeFixtureInformation.SK + 1;
                        if(!pipeFixtureInformation.FixturIdList.Contains(te.Element.Id.IntegerValue))
                            pipeFixtureInformation.FixturIdList.Add(te.Element.Id.IntegerValue);
                    }
                }

                pipeFixtureInformation = CalculateTreeFixtures(te, pipeFixtureInformation);
            }
            return pipeFixtureInformation;
        }

        /// <summary>
        /// Adds every descendant with category id -2008044 to the fixture dictionary; when an id
        /// repeats, the first entry is kept.
        /// </summary>
        private void FillPipeFixtureInformationDictionary(SystemTreeElement e)
        {
            foreach (var te in e.Childs)
            {
                if (!pipeFixtureInformationDictionary.ContainsKey(te.Element.Id.IntegerValue) && te.Element.Category != null && te.Element.Category.Id.IntegerValue == -2008044)
                {
                    pipeFixtureInformationDictionary.Add(te.Element.Id.IntegerValue, te.PipeFixtureInformation);
                }
                FillPipeFixtureInformationDictionary(te);
            }
        }

        /// <summary>
        /// For each selected row whose element is a curve of category id -2008044, finds the
        /// fixture with the largest "qpt" type value under that curve, reads "qhmax" and "U" from
        /// the curve's system and writes the result into the curve's "qvz" parameter. Rows without
        /// fixture data, or missing any of these parameters, are skipped.
        /// </summary>
        private void menuItemCalculateQvz_Click(object sender, EventArgs e)
        {
            MEPSystem tempSystem = null;
            var cells = dataGridView.SelectedCells.Cast<DataGridViewCell>();
            var rows = cells.Select(cell => cell.OwningRow).Distinct();
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            foreach (var row in rows)
            {
                var elementInfoA = (ElementInfoCS)row.Cells[SystemGlobalParameters.ZALTEZAElementHid_ParameterName].Value;
                if (elementInfoA != null && elementInfoA.Element != null && elementInfoA.Element.Category != null && elementInfoA.Element.Category.Id.IntegerValue == -2008044)
                {
                    try
                    {
                        if (elementInfoA.Element is MEPCurve)
                        {
                            var curve = (MEPCurve)elementInfoA.Element;
                            if (tempSystem == null || (tempSystem != null && tempSystem.Id.IntegerValue != curve.MEPSystem.Id.IntegerValue))
                            {
                                tempSystem = curve.MEPSystem;
                            }
                            // SingleOrDefault on the pairs gives a default pair whose Value is
                            // null when the curve has no entry.
                            var pipeFixtureInformation = pipeFixtureInformationDictionary.Where(x => x.Key == elementInfoA.Element.Id.IntegerValue).SingleOrDefault();
                            if (pipeFixtureInformation.Value != null)
                            {
                                PipeFixtureInformation pipeFixtures = pipeFixtureInformation.Value;
                                if (pipeFixtures.FixturIdList != null && pipeFixtures.FixturIdList.Count > 0)
                                {
                                    // Starting at double.MinValue lets the first "qpt" value win;
                                    // on ties the earliest fixture in the list is kept.
                                    double qmax = double.MinValue;
                                    FamilyInstance fixtureFI = null;
                                    Parameter qpParam = null;
                                    Parameter qhmaxParam = tempSystem.get_Parameter("qhmax");
                                    Parameter nParam = tempSystem.get_Parameter("U");
                                    for (int i = 0; i < pipeFixtures.FixturIdList.Count; i++)
                                    {
                                        Autodesk.Revit.DB.Element elm = ElementInfoCS.GetElement(uidoc.Document, pipeFixtures.FixturIdList[i]);
                                        if (elm is FamilyInstance)
                                        {
                                            if (((FamilyInstance)elm).Symbol != null)
                                            {
                                                Parameter qp = ((FamilyInstance)elm).Symbol.get_Parameter("qpt");
                                                if (qp != null)
                                                {
                                                    double qValue = qp.AsDouble();
                                                    if (qValue > qmax)
                                                    {
                                                        fixtureFI = (FamilyInstance)elm;
                                                        qpParam = qp;
                                                        qmax = qValue;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    if (fixtureFI != null && qpParam != null && qhmaxParam != null && nParam != null)
                                    {
                                        int n = nParam.AsInteger();
                                        int totalFixtureConnectedChecked = pipeFixtures.SK;
                                        // The fixture total is recounted over the system's
                                        // elements with category id -2001160; the subtree count SK
                                        // is used only when the system or its element set is null.
                                        if (curve.MEPSystem != null && curve.MEPSystem.Elements != null)
                                        {
                                            totalFixtureConnectedChecked = 0;
                                            ElementSet elementSetPitch = curve.MEPSystem.Elements;
                                            foreach (Autodesk.Revit.DB.Element elemnetPitch in elementSetPitch)
                                            {
                                                if (elemnetPitch.Category != null && elemnetPitch.Category.Id.IntegerValue == -2001160)
                                                {
                                                    totalFixtureConnectedChecked = totalFixtureConnectedChecked + 1;
                                                }
                                            }
                                        }
                                        int M = pipeFixtures.SK;

                                        double qhmax = qhmaxParam.AsDouble();
                                        // Worked case: qhmax 1, U 3, qmax 0.5 and 12 connected
                                        // fixtures give pitchQv = 3 / 6 = 0.5; with M = 2, n1 = 1,
                                        // n2 = 0.985, the flow is 0.2 + 0.777 × 0.985^0.686 ≈
                                        // 0.969, and qvz = 5 × 0.5 × 0.969 ≈ 2.42.
                                        double pitchQv = ((qhmax * n) / (qmax * totalFixtureConnectedChecked));
                                        double pitchFlowV = 0;
                                        double n1 = ((double)M) * pitchQv;
                                        // Below 0.015 the flow is fixed at 0.2; above 10 neither
                                        // branch runs, so the flow stays 0 and qvz is written as
                                        // 0.
                                        if (0.015 <= n1 && n1 <= 10)
                                        {
                                            double n2 = n1 - 0.015;
                                            pitchFlowV = 0.2 + 0.777 * Math.Pow(n2, 0.686);
                                        }
                                        else if (n1 < 0.015)
                                        {
                                            pitchFlowV = 0.2;
                                        }
                                        double pitchGivenValue = (5.0) * qmax * pitchFlowV;
                                        Parameter pitchParameter = elementInfoA.Element.get_Parameter("qvz");
                                        try
                                        {
                                            // A failed Set is caught and dropped; any other error
                                            // in a row is shown in a message box, and the loop
                                            // continues with the next row.
                                            pitchParameter.Set(pitchGivenValue);
                                        }
                                        catch (Exception e1)
                                        {
                                            string ss = e1.Message;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, ConfigAppDomain.GetComponentName(),
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
            }
        }

        /// <summary>
        /// Clearing DataSource before assigning forces the columns to regenerate even when the same
        /// table is bound again, and each assignment raises DataSourceChanged, which sets column
        /// visibility.
        /// </summary>
        private void ShowTmpTable(DataTable dt)
        {
            dataGridView.ColumnWidthChanged -= dataGridView_ColumnWidthChanged;
            dataGridView.DataSource = null;
            dataGridView.DataSource = dt;
            foreach (var columnName in columnsWidths.Keys)
            {
                if (dataGridView.Columns.Contains(columnName))
                {
                    dataGridView.Columns[columnName].Width = columnsWidths[columnName];
                }
            }
            dataGridView.ColumnWidthChanged += dataGridView_ColumnWidthChanged;
        }

        /// <summary>
        /// Builds a table whose column order follows selectedParameters, skipping names the source
        /// table lacks. DataColumn.ReadOnly is not carried over, so editability in the grid comes
        /// from the per-cell checks. With withData false only the empty schema is returned, which
        /// the filters then fill.
        /// </summary>
        private DataTable GetTmpTable(DataTable table, bool withData)
        {
            var tmpTable = new DataTable();
            foreach (var parameterName in selectedParameters)
            {
                if (table.Columns.Contains(parameterName))
                {
                    tmpTable.Columns.Add(parameterName, table.Columns[parameterName].DataType);
                }
            }

            if (withData)
            {
                foreach (DataRow row in table.Rows)
                {
                    var newRow = tmpTable.NewRow();
                    foreach (DataColumn column in tmpTable.Columns)
                    {
                        newRow[column] = row[column.ColumnName];
                    }
                    tmpTable.Rows.Add(newRow);
                }
            }
           
            return tmpTable;
        }

        /// <summary>
        /// Guarantees that every temporary table has the element-info and editable-parameters
        /// columns that the edit, formatting and selection handlers read by name.
        /// </summary>
        private void AddSpecialColumns()
        {
            if (!selectedParameters.Contains(SystemGlobalParameters.ZALTEZAElementHid_ParameterName))
            {
                selectedParameters.Add(SystemGlobalParameters.ZALTEZAElementHid_ParameterName);
            }
            if (!selectedParameters.Contains(SystemGlobalParameters.ZALTEZAElementHIDParameters_ParameterName))
            {
                selectedParameters.Add(SystemGlobalParameters.ZALTEZAElementHIDParameters_ParameterName);
            }
        }

        /// <summary>
        /// Pre-order walk; nodes without an element are skipped, but their children are still
        /// visited.
        /// </summary>
        private void CollectElements(List<ElementInfoCS> elements, SystemTreeElement e)
        {
            if (e.Element != null)
            {
                elements.Add(new ElementInfoCS(e.Element, true));
            }
            foreach (var te in e.Childs)
            {
                CollectElements(elements, te);
            }
        }

        private void dataGridView_DataSourceChanged(object sender, EventArgs e)
        {
            var dataGrid = (DataGridView)sender;
            // A column shows only if it is selected and not hidden by the table builder.
            foreach (DataGridViewColumn c in dataGrid.Columns)
            {
                c.Visible = !hiddenColumns.Contains(c.Name) && selectedParameters.Contains(c.Name);
            }
        }

        /// <summary>
        /// Any read or cast failure returns null, which Init treats as no saved choice.
        /// </summary>
        private List<ParameterInfo> LoadSelectedParameters()
        {
            List<ParameterInfo> selectedParameters;
            try
            {
                selectedParameters = (List<ParameterInfo>)ApplicationData.DeserializeXml(typeof(List<ParameterInfo>), SystemGlobalParameters.SelectedParametersRadiatorsDataFile);
            }
            catch
            {
                selectedParameters = null;
            }
            return selectedParameters;
        }

        /// <summary>
        /// Save errors are shown to the user and not rethrown, so the in-memory choice still takes
        /// effect.
        /// </summary>
        private void SaveSelectedParameters(List<ParameterInfo> selectedParameters)
        {
            try
            {
                ApplicationData.SerializeXml(selectedParameters, SystemGlobalParameters.SelectedParametersRadiatorsDataFile);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void btSelectParameters_Click(object sender, EventArgs e)
        {
            // The dialog starts from the saved list rather than the in-memory one.
            var form = new SelectElementsForm(allParameters, commonParameters, LoadSelectedParameters());
            form.ShowDialog();
            if (form.DialogResult == DialogResult.OK)
            {
                SaveSelectedParameters(form.SelectedParameters);
                selectedParameters = new List<string>(form.SelectedParameters.Select(x => x.Name));
                AddSpecialColumns();
                if (treeViewIn.SelectedNode != null)
                {
                    // Records which elements are on screen before the node is rebuilt, so that a
                    // filter the user applied survives the column change.
                    var selectedElementsFromCurrentGridView = new HashSet<ElementInfoCS> { };
                    foreach (DataGridViewRow r in dataGridView.Rows)
                    {
                        if (dataGridView.Columns.Contains(SystemGlobalParameters.ZALTEZAElementHid_ParameterName))
                        {
                            var o = (ElementInfoCS) r.Cells[SystemGlobalParameters.ZALTEZAElementHid_ParameterName].Value;
                            selectedElementsFromCurrentGridView.Add(o);
                        }
                    }
                    treeViewIn_AfterSelect(treeViewIn,new TreeViewEventArgs(treeViewIn.SelectedNode));
                    // Rows are matched by their ElementInfoCS objects, which are copied from row
                    // to row, so the refreshed table is narrowed back to the rows that were shown
                    // before.
                    FilterRows(a => selectedElementsFromCurrentGridView.Contains((ElementInfoCS)((DataRow)a)[SystemGlobalParameters.ZALTEZAElementHid_ParameterName]));
                }
            }
        }

        private delegate bool ShowRow<T>(T x);

        /// <summary>
        /// Builds the new table from the rows currently bound to the grid, so filters stack and
        /// each one narrows what is already shown. A null predicate keeps no rows.
        /// </summary>
        private void FilterRows(ShowRow<object> showRow)
        {
            var tmpTable = GetTmpTable((DataTable)dataGridView.DataSource, false);
            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                var rowView = (DataRowView)row.DataBoundItem;
                var r = rowView.Row;
                if (showRow != null && showRow(r))
                {
                    var tmpRow = tmpTable.NewRow();

                    foreach (DataColumn c in tmpTable.Columns)
                    {
                        tmpRow[c.ColumnName] = r[c.ColumnName];
                    }
                    tmpTable.Rows.Add(tmpRow);
                }
            }
            ShowTmpTable(tmpTable);
        }
        #endregion

        #region Button actions

        private void btOk_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void btExcel_Click(object sender, EventArgs e)
        {
            // Hands the grid as it is currently bound to the export helper.
            Excel.ExportToExcel(dataGridView);
        }

        private void btDrawTable_Click(object sender, EventArgs e)
        {
            FindForm();
            dataGridView.AllowUserToAddRows = false;
            // The drawing dialog receives the live grid and the command data, and is shown
            // modally.
            DrawDataTable.TableDataFormatForm form = new DrawDataTable.TableDataFormatForm(dataGridView, this.commandData);
            form.ShowDialog();
        }

        private void copyToClipboardToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The clipboard is cleared first, so copying with nothing selected leaves it empty.
            Clipboard.Clear();
            if (dataGridView.SelectedCells.Count > 0)
            {
                Clipboard.SetDataObject(dataGridView.GetClipboardContent());
            }
        }

        /// <summary>
        /// Takes the first visible column among the selected cells and selects all its cells.
        /// SelectionChanged is detached meanwhile so the Revit selection is not rewritten once per
        /// cell; it keeps what it held before.
        /// </summary>
        private void selectColumnToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var cells = dataGridView.SelectedCells.Cast<DataGridViewCell>().Where(c => c.OwningColumn.Visible);
            var column = cells.Select(c => c.OwningColumn).Distinct().FirstOrDefault();
            if (column != null)
            {
                dataGridView.SelectionChanged -= dataGridView_SelectionChanged;
                foreach (DataGridViewRow row in dataGridView.Rows)
                {
                    row.Cells[column.Index].Selected = true;
                }
                dataGridView.SelectionChanged += dataGridView_SelectionChanged;
            }
        }

        /// <summary>
        /// Opens the value dialog for the first selected cell and writes the result into every
        /// selected cell that is not read-only. With edit handlers attached, each assignment raises
        /// CellValueChanged and reaches the model. The sort helpers get the sorted column and
        /// selected rows captured before the change.
        /// </summary>
        private void changeValueToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (dataGridView.SelectedCells.Count > 0)
            {
                var form = new Tallenex.Revit.LE.Extentions.Common.Controls.FormGetValue(Localization.GetString("globalCaptionChangeValue"), dataGridView.SelectedCells[0]);
                form.ShowDialog();
                if (form.DialogResult == DialogResult.OK)
                {
                    string sortedColumn;
                    List<Tuple<DataRow, string>> listSelectedRows;
                    Tallenex.Revit.LE.Extentions.Common.Controls.BidBrowserModify2.IfColumnSortedBeforeChange(dataGridView, out sortedColumn, out listSelectedRows);

                    foreach (DataGridViewCell c in dataGridView.SelectedCells)
                    {
                        if (!c.ReadOnly)
                        {
                            c.Value = form.ReturnValue;
                        }
                    }

                    Tallenex.Revit.LE.Extentions.Common.Controls.BidBrowserModify2.IfColumnSortedAfterChange(dataGridView, sortedColumn, listSelectedRows);
                    buttonExcel.Focus();
                }
            }
        }

        private void filterBySelectedDataToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var cells = new List<DataGridViewCell>();
            foreach (DataGridViewCell c in dataGridView.SelectedCells)
            {
                cells.Add(c);
            }
            FilterByCells(cells);
        }

        /// <summary>
        /// Keeps a row when, for every column among the given cells, its value equals the value of
        /// at least one given cell in that column: OR within a column, AND across columns. For
        /// example, cells A=1, A=2 and B=x keep rows where A is 1 or 2 and B is x. Rows come from
        /// the grid as shown, so the result narrows further.
        /// </summary>
        private void FilterByCells(List<DataGridViewCell> cells)
        {
            var tmpTable = GetTmpTable((DataTable)dataGridView.DataSource, false);
            var temp = new Dictionary<int, bool>(cells.Count);
            foreach (DataGridViewRow r in dataGridView.Rows)
            {
                // The map is rebuilt per row, with one entry per column involved, starting as not
                // matched.
                temp.Clear();
                foreach (DataGridViewCell cell in cells)
                {
                    if (!temp.ContainsKey(cell.ColumnIndex))
                    {
                        temp.Add(cell.ColumnIndex, false);
                    }
                    if (r.Cells[cell.ColumnIndex].Value.Equals(cell.Value))
                        temp[cell.ColumnIndex] = true;
                }
                bool allTrue = true;
                foreach (bool b in temp.Values)
                {
                    if (b == false)
                    {
                        allTrue = false;
                        break;
                    }
                }
                var dataRow = ((DataRowView)r.DataBoundItem).Row;
                if (allTrue)
                {
                    var tmpRow = tmpTable.NewRow();
                    foreach (DataColumn c in tmpTable.Columns)
                    {
                        tmpRow[c.ColumnName] = dataRow[c.ColumnName];
                    }
                    tmpTable.Rows.Add(tmpRow);
                }
            }

            ShowTmpTable(tmpTable);
        }

        private void removeAllFiltersToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Removing filters replays the node selection, which rebuilds the grid from the master
            // rows.
            var ch = new TreeViewEventArgs(treeViewIn.SelectedNode);
            treeViewIn_AfterSelect(sender, ch);
        }

        /// <summary>
        /// Builds a table with one column per selected visible column, filled with that column's
        /// distinct non-null values from the visible rows, sorted and stacked from the first row.
        /// Columns with fewer values leave empty cells below; for example, 3 values in A and 1 in B
        /// give 3 rows, with B filled only in the first.
        /// </summary>
        private void distinctValuesInColumnToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var cells = dataGridView.SelectedCells.Cast<DataGridViewCell>().Where(c => c.OwningColumn.Visible);
            var columns = cells.Select(c => c.OwningColumn).Distinct();
            var rDataTable = new DataTable();
            foreach (DataGridViewColumn c in dataGridView.Columns)
            {
                if (columns.Contains(c))
                {
                    rDataTable.Columns.Add(c.Name, c.ValueType);
                }
            }

            foreach (var column in columns)
            {
                var s = from DataGridViewRow row in dataGridView.Rows
                        where row.Visible && row.Cells[column.Index].Value != DBNull.Value
                        orderby row.Cells[column.Index].Value
                        select row.Cells[column.Index].Value;
                var distinctValues = from x in s
                                     select x;
                var distinctElements = distinctValues.Distinct();
                int index = 0;
                foreach (var value in distinctElements)
                {
                    // Rows are reused across columns, and a new row is added only when this column
                    // has more values than any column before it.
                    DataRow dr = index < rDataTable.Rows.Count ? rDataTable.Rows[index] : rDataTable.NewRow();
                    if (index == rDataTable.Rows.Count)
                        rDataTable.Rows.Add(dr);
                    dr[column.Name] = value;
                    index++;
                }
            }
            var form = new Tallenex.Revit.LE.Extentions.Common.Controls.DistinctValuesForm(rDataTable);
            form.ShowDialog();
            if (form.DialogResult == DialogResult.OK)
            {
                var distinctCells = new List<DataGridViewCell>();
                // Each chosen value is mapped back to the first grid cell holding it in that
                // column, so FilterByCells can compare against grid values.
                foreach (var r in form.SelectedCells)
                {
                    foreach (DataGridViewRow gRow in dataGridView.Rows)
                    {
                        if (r.Value.Equals(gRow.Cells[r.OwningColumn.Name].Value))
                        {
                            distinctCells.Add(gRow.Cells[r.OwningColumn.Name]);
                            break;
                        }
                    }
                }
                FilterByCells(distinctCells);
            }
        }
        #endregion

        /// <summary>
        /// Change Value is enabled only when exactly one column is selected, that column is not
        /// read-only, and no selected cell is read-only; Select Column needs exactly one column.
        /// The other items keep their state.
        /// </summary>
        private void cmGrid_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            var columns = GetSelectedColumns();
            menuItemChangeValue.Enabled = false;
            menuItemSelectColumn.Enabled = false;
            if (columns.Count == 1)
            {
                menuItemSelectColumn.Enabled = true;
                if (!columns[0].ReadOnly)
                {
                    menuItemChangeValue.Enabled = true;
                }
            }

            foreach (DataGridViewCell cell in dataGridView.SelectedCells)
            {
                if (cell.ReadOnly)
                {
                    menuItemChangeValue.Enabled = false;
                    break;
                }
            }
        }

        private List<DataGridViewColumn> GetSelectedColumns()
        {
            var cells = dataGridView.SelectedCells.Cast<DataGridViewCell>();
            return cells.Select(c => c.OwningColumn).Distinct().ToList();
        }

        private void btCancel_Click(object sender, EventArgs e)
        {
            // When the form is shown with ShowDialog, setting DialogResult is enough to close it.
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Static, so the last window bounds are shared by every instance in the process. A value
        /// of 0 means the form was never closed, so a form closed at X exactly 0 reopens at (100,
        /// 100).
        /// </summary>
        private static int locationX = 0; // startup
        private static int locationY = 0;
        private static int height = 0;
        private static int width = 0;

        /// <summary>
        /// Stores the bounds on each close so the next instance opens at the same place and size.
        /// </summary>
        private void BalancingForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            locationX = Location.X;
            locationY = Location.Y;
            height = Height;
            width = Width;
        }

        private void SetPosition()
        {
            // The size is restored only together with a remembered location; a first opening keeps
            // the designer size.
            if (locationX != 0) { Location = new Point(locationX, locationY); Size = new Size(width, height); } else { Location = new Point(100, 100); }
        }


        private void BalancingFormForm_Load(object sender, EventArgs e)
        {
            SetPosition();
        }

        #region F1 Help Online
        /// <summary>
        /// F1 opens the help through ConfigAppDomain, whatever control has focus.
        /// </summary>
        public void OpenHelp(object sender, HelpEventArgs hlpevent)
        {
            ConfigAppDomain.ShowHelp();
        }
        #endregion
    }
}
