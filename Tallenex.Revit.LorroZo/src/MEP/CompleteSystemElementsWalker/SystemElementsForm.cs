/*
 * Shows a piping-system tree inside Revit and, in its full mode, a grid of element parameters that
 * follows the selected tree node. Init turns a SystemTreeElement hierarchy into a master DataTable
 * through ElementsToDataTable and builds tree nodes that map to its rows through _treeRows; each
 * node selection then binds a column-projected copy of those rows to the grid. InitOnlyTree
 * instead builds labelled nodes with no table, and selecting a node then selects the matching
 * model elements. In editable mode grid edits are written back to Revit parameters, and grid
 * selection is mirrored into the Revit selection. Context-menu filters only ever rebuild the bound
 * copy, while fixture counting and design-point marking walk the same tree recursively and store
 * their results on its nodes.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Revit.LorroZo.Common;
using Tallenex.Revit.LorroZo.Common.Controls;
using Tallenex.Revit.LorroZo.Utilities;
using Autodesk.Revit.UI.Selection;
using Tallenex.Mui;
using System.Collections.Generic;

using Tallenex.Revit.UnitUtilitiesLD;
using Tallenex.Gui.Forms;

namespace Tallenex.Revit.LorroZo.MEP.CompleteSystemElementsWalker
{
    /// <summary>
    /// Implements F1Help through OpenHelp, which the designer wires to HelpRequested, so pressing
    /// F1 in the form shows the component help.
    /// </summary>
    public class SystemElementsForm : System.Windows.Forms.Form, Tallenex.Revit.LorroZo.Utilities.F1Help
    {
        /// <summary>
        /// Owns the context menu, since cmGrid is created with this container, so Dispose releases
        /// the menu together with the form.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TreeView treeViewIn;
        public System.Windows.Forms.TableLayoutPanel tableLayoutPanelGrid;
        private System.Windows.Forms.DataGridView dataGridView;
        private System.Windows.Forms.ContextMenuStrip cmGrid;
        private System.Windows.Forms.ToolStripMenuItem menuItemChangeValue;
        private System.Windows.Forms.ToolStripMenuItem menuItemDeleteRows;
        private System.Windows.Forms.ToolStripMenuItem menuItemSelectColumn;
        private System.Windows.Forms.ToolStripMenuItem menuItemfilterBySelectedData;
        private System.Windows.Forms.ToolStripMenuItem menuItemdistinctValuesInColumn;
        private System.Windows.Forms.ToolStripMenuItem menuItemRemoveAllFilters;
        private System.Windows.Forms.ToolStripMenuItem menuItemCopyToClipboard;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        public System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel5;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelMain;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelExportDrawSelect;
        private System.Windows.Forms.Button buttonSelectParameters;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelOKCancel;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonExcel;
        private System.Windows.Forms.Button buttonDrawTable;

        /// <summary>
        /// Source of the active UI document, used for selection sync, zooming to elements and the
        /// category name in the design-point message.
        /// </summary>
        private ExternalCommandData commandData;
        /// <summary>
        /// Master table built once by Init and never bound directly; each view binds a fresh copy,
        /// so filters and column choices leave it unchanged. It stays null in tree-only mode, which
        /// is how treeViewIn_AfterSelect tells the two modes apart.
        /// </summary>
        private DataTable _dataTable;
        /// <summary>
        /// Holds just the active document and is handed to BuildTable.
        /// </summary>
        private List<Document> allDocuments = null;
        /// <summary>
        /// Maps each tree node built by Init to the master rows of its element; ViewGridRows unions
        /// these over a node's subtree to fill the grid.
        /// </summary>
        public Dictionary<TreeNode, List<DataRow>> _treeRows = null;

        /// <summary>
        /// Filled by BuildTable; dataGridView_DataSourceChanged hides any column named here even
        /// when the user selected it.
        /// </summary>
        private HashSet<string> hiddenColumns;
        /// <summary>
        /// Both parameter dictionaries are filled by BuildTable through ref and later offered to
        /// SelectElementsForm as the available choices.
        /// </summary>
        private Dictionary<string, ParameterInfo> allParameters;
        private Dictionary<string, ParameterInfo> commonParameters = null;
        /// <summary>
        /// Widths keyed by column name, recorded when the user resizes and reapplied by
        /// ShowTmpTable after each rebind, because rebinding regenerates the columns.
        /// </summary>
        private Dictionary<string, int> columnsWidths = new Dictionary<string, int>();
        /// <summary>
        /// Names of the columns to show, in display order, since GetTmpTable builds columns in this
        /// order. AddSpecialColumns appends the two element columns so every bound copy keeps the
        /// ElementInfoCS and the per-row parameter set that the edit handlers read.
        /// </summary>
        private List<string> selectedParameters = null;
        /// <summary>
        /// Keyed by integer element id; Init fills it with pipe curves only, and the first entry
        /// stored for an id is kept.
        /// </summary>
        private Dictionary<int, PipeFixtureInformation> pipeFixtureInformationDictionary = new Dictionary<int, PipeFixtureInformation>();
        private SystemTreeElement _mainPlumbingTreeElement = null;

        public bool DesignPointMode = false;
        public bool UseNearestConnectorToLookFrom = true;
        public bool CompleteSystemInvestigationMode = false;
        /// <summary>
        /// Set by InitOnlyTree when the root is a range pipe; range fittings below then get their
        /// description without the range number.
        /// </summary>
        private bool _doNotShowRangeNumber = false;

        /// <summary>
        /// Ids of elements already marked as design points; CheckLeaves consults it so an element
        /// is not added twice, and nothing in this class clears it, so it accumulates over calls on
        /// one form.
        /// </summary>
        public List<ElementId> setPointElements = new List<ElementId>();

        /// <summary>
        /// Lets CheckLeaves report a missing design-point parameter at most once per
        /// SetDesignPoints call.
        /// </summary>
        bool showDesignPointParameterMissing = true;

        /// <summary>
        /// Static, so the bounds saved by the last closed form are reused by the next instance in
        /// the same process; a locationX of 0 means no form has closed yet.
        /// </summary>
        private static int locationX;
        private static int locationY;
        private static int height;
        private static int width;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>

        protected override void Dispose(bool disposing)
        {
            // Managed components are released only on an explicit Dispose, not when called from a
            // finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.treeViewIn = new System.Windows.Forms.TreeView();
            this.tableLayoutPanelGrid = new System.Windows.Forms.TableLayoutPanel();
            this.dataGridView = new System.Windows.Forms.DataGridView();
            this.cmGrid = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuItemChangeValue = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemDeleteRows = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItemSelectColumn = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemfilterBySelectedData = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemdistinctValuesInColumn = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemRemoveAllFilters = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItemCopyToClipboard = new System.Windows.Forms.ToolStripMenuItem();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.tableLayoutPanel5 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
            this.buttonDrawTable = new System.Windows.Forms.Button();
            this.buttonExcel = new System.Windows.Forms.Button();
            this.tableLayoutPanelOKCancel = new System.Windows.Forms.TableLayoutPanel();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonSelectParameters = new System.Windows.Forms.Button();
            this.tableLayoutPanelExportDrawSelect = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanelGrid.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.cmGrid.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.tableLayoutPanel5.SuspendLayout();
            this.tableLayoutPanelMain.SuspendLayout();
            this.tableLayoutPanelOKCancel.SuspendLayout();
            this.tableLayoutPanelExportDrawSelect.SuspendLayout();
            this.SuspendLayout();
            // 
            // treeViewIn
            // 
            this.treeViewIn.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeViewIn.HideSelection = false;
            this.treeViewIn.Location = new System.Drawing.Point(3, 3);
            this.treeViewIn.Name = "treeViewIn";
            this.treeViewIn.Size = new System.Drawing.Size(184, 451);
            this.treeViewIn.TabIndex = 1;
            this.treeViewIn.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewIn_AfterSelect);
            // 
            // tableLayoutPanelGrid
            // 
            this.tableLayoutPanelGrid.AutoSize = true;
            this.tableLayoutPanelGrid.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanelGrid.ColumnCount = 1;
            this.tableLayoutPanelGrid.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelGrid.Controls.Add(this.tableLayoutPanelExportDrawSelect, 0, 1);
            this.tableLayoutPanelGrid.Controls.Add(this.dataGridView, 0, 0);
            this.tableLayoutPanelGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelGrid.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelGrid.Name = "tableLayoutPanelGrid";
            this.tableLayoutPanelGrid.RowCount = 2;
            this.tableLayoutPanelGrid.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelGrid.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelGrid.Size = new System.Drawing.Size(673, 457);
            this.tableLayoutPanelGrid.TabIndex = 0;
            // 
            // dataGridView
            // 
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView.ContextMenuStrip = this.cmGrid;
            this.dataGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView.Location = new System.Drawing.Point(3, 3);
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.Size = new System.Drawing.Size(667, 410);
            this.dataGridView.TabIndex = 5;
            this.dataGridView.DataSourceChanged += new System.EventHandler(this.dataGridView_DataSourceChanged);
            // 
            // cmGrid
            // 
            this.cmGrid.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemChangeValue,
            this.menuItemDeleteRows,
            this.toolStripSeparator3,
            this.menuItemSelectColumn,
            this.menuItemfilterBySelectedData,
            this.menuItemdistinctValuesInColumn,
            this.menuItemRemoveAllFilters,
            this.toolStripSeparator2,
            this.menuItemCopyToClipboard});
            this.cmGrid.Name = "cmGrid";
            this.cmGrid.Size = new System.Drawing.Size(193, 170);
            this.cmGrid.Opening += new System.ComponentModel.CancelEventHandler(this.cmGrid_Opening);
            // 
            // menuItemChangeValue
            // 
            this.menuItemChangeValue.Name = "menuItemChangeValue";
            this.menuItemChangeValue.Size = new System.Drawing.Size(192, 22);
            this.menuItemChangeValue.Text = "Change Value";
            this.menuItemChangeValue.Click += new System.EventHandler(this.changeValueToolStripMenuItem_Click);
            // 
            // menuItemDeleteRows
            // 
            this.menuItemDeleteRows.Enabled = false;
            this.menuItemDeleteRows.Name = "menuItemDeleteRows";
            this.menuItemDeleteRows.Size = new System.Drawing.Size(192, 22);
            this.menuItemDeleteRows.Text = "Delete Rows";
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(189, 6);
            // 
            // menuItemSelectColumn
            // 
            this.menuItemSelectColumn.Name = "menuItemSelectColumn";
            this.menuItemSelectColumn.Size = new System.Drawing.Size(192, 22);
            this.menuItemSelectColumn.Text = "Select Column";
            this.menuItemSelectColumn.Click += new System.EventHandler(this.selectColumnToolStripMenuItem_Click);
            // 
            // menuItemfilterBySelectedData
            // 
            this.menuItemfilterBySelectedData.Name = "menuItemfilterBySelectedData";
            this.menuItemfilterBySelectedData.Size = new System.Drawing.Size(192, 22);
            this.menuItemfilterBySelectedData.Text = "Filter by Selected Data";
            this.menuItemfilterBySelectedData.Click += new System.EventHandler(this.filterBySelectedDataToolStripMenuItem_Click);
            // 
            // menuItemdistinctValuesInColumn
            // 
            this.menuItemdistinctValuesInColumn.Name = "menuItemdistinctValuesInColumn";
            this.menuItemdistinctValuesInColumn.Size = new System.Drawing.Size(192, 22);
            this.menuItemdistinctValuesInColumn.Text = "Distinct Values in Column";
            this.menuItemdistinctValuesInColumn.Click += new System.EventHandler(this.distinctValuesInColumnToolStripMenuItem_Click);
            // 
            // menuItemRemoveAllFilters
            // 
            this.menuItemRemoveAllFilters.Name = "menuItemRemoveAllFilters";
            this.menuItemRemoveAllFilters.Size = new System.Drawing.Size(192, 22);
            this.menuItemRemoveAllFilters.Text = "Remove All Filters";
            this.menuItemRemoveAllFilters.Click += new System.EventHandler(this.removeAllFiltersToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(189, 6);
            // 
            // menuItemCopyToClipboard
            // 
            this.menuItemCopyToClipboard.Name = "menuItemCopyToClipboard";
            this.menuItemCopyToClipboard.Size = new System.Drawing.Size(192, 22);
            this.menuItemCopyToClipboard.Text = "Copy to Clipboard";
            this.menuItemCopyToClipboard.Click += new System.EventHandler(this.copyToClipboardToolStripMenuItem_Click);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.Location = new System.Drawing.Point(8, 8);
            this.splitContainer1.Margin = new System.Windows.Forms.Padding(8, 8, 8, 4);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.tableLayoutPanel5);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.tableLayoutPanelGrid);
            this.splitContainer1.Size = new System.Drawing.Size(867, 457);
            this.splitContainer1.SplitterDistance = 190;
            this.splitContainer1.TabIndex = 3;
            // 
            // tableLayoutPanel5
            // 
            this.tableLayoutPanel5.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel5.ColumnCount = 1;
            this.tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel5.Controls.Add(this.treeViewIn, 0, 0);
            this.tableLayoutPanel5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel5.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel5.Name = "tableLayoutPanel5";
            this.tableLayoutPanel5.RowCount = 1;
            this.tableLayoutPanel5.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel5.Size = new System.Drawing.Size(190, 457);
            this.tableLayoutPanel5.TabIndex = 2;
            // 
            // tableLayoutPanelMain
            // 
            this.tableLayoutPanelMain.ColumnCount = 1;
            this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelMain.Controls.Add(this.splitContainer1, 0, 0);
            this.tableLayoutPanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelMain.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
            this.tableLayoutPanelMain.RowCount = 1;
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelMain.Size = new System.Drawing.Size(883, 469);
            this.tableLayoutPanelMain.TabIndex = 4;
            // 
            // buttonDrawTable
            // 
            this.buttonDrawTable.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonDrawTable.AutoSize = true;
            this.buttonDrawTable.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonDrawTable.Location = new System.Drawing.Point(97, 6);
            this.buttonDrawTable.MinimumSize = new System.Drawing.Size(80, 0);
            this.buttonDrawTable.Name = "buttonDrawTable";
            this.buttonDrawTable.Size = new System.Drawing.Size(80, 23);
            this.buttonDrawTable.TabIndex = 3;
            this.buttonDrawTable.Text = "Draw Table";
            this.buttonDrawTable.UseVisualStyleBackColor = true;
            this.buttonDrawTable.Click += new System.EventHandler(this.btDrawTable_Click);
            // 
            // buttonExcel
            // 
            this.buttonExcel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonExcel.AutoSize = true;
            this.buttonExcel.Location = new System.Drawing.Point(3, 6);
            this.buttonExcel.MinimumSize = new System.Drawing.Size(80, 0);
            this.buttonExcel.Name = "buttonExcel";
            this.buttonExcel.Size = new System.Drawing.Size(88, 23);
            this.buttonExcel.TabIndex = 2;
            this.buttonExcel.Text = "Export to Excel";
            this.buttonExcel.UseVisualStyleBackColor = true;
            this.buttonExcel.Click += new System.EventHandler(this.btExcel_Click);
            // 
            // tableLayoutPanelOKCancel
            // 
            this.tableLayoutPanelOKCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanelOKCancel.AutoSize = true;
            this.tableLayoutPanelOKCancel.ColumnCount = 2;
            this.tableLayoutPanelOKCancel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelOKCancel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelOKCancel.Controls.Add(this.buttonOK, 0, 0);
            this.tableLayoutPanelOKCancel.Controls.Add(this.buttonCancel, 1, 0);
            this.tableLayoutPanelOKCancel.Location = new System.Drawing.Point(492, 3);
            this.tableLayoutPanelOKCancel.Name = "tableLayoutPanelOKCancel";
            this.tableLayoutPanelOKCancel.RowCount = 1;
            this.tableLayoutPanelOKCancel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelOKCancel.Size = new System.Drawing.Size(172, 29);
            this.tableLayoutPanelOKCancel.TabIndex = 3;
            // 
            // buttonCancel
            // 
            this.buttonCancel.AutoSize = true;
            this.buttonCancel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonCancel.Location = new System.Drawing.Point(89, 3);
            this.buttonCancel.MinimumSize = new System.Drawing.Size(80, 0);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(80, 23);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.btCancel_Click);
            // 
            // buttonOK
            // 
            this.buttonOK.AutoSize = true;
            this.buttonOK.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonOK.Location = new System.Drawing.Point(3, 3);
            this.buttonOK.MinimumSize = new System.Drawing.Size(80, 0);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(80, 23);
            this.buttonOK.TabIndex = 0;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.btOk_Click);
            // 
            // buttonSelectParameters
            // 
            this.buttonSelectParameters.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonSelectParameters.AutoSize = true;
            this.buttonSelectParameters.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonSelectParameters.Location = new System.Drawing.Point(183, 6);
            this.buttonSelectParameters.MinimumSize = new System.Drawing.Size(80, 0);
            this.buttonSelectParameters.Name = "buttonSelectParameters";
            this.buttonSelectParameters.Size = new System.Drawing.Size(103, 23);
            this.buttonSelectParameters.TabIndex = 1;
            this.buttonSelectParameters.Text = "Select Parameters";
            this.buttonSelectParameters.UseVisualStyleBackColor = true;
            this.buttonSelectParameters.Click += new System.EventHandler(this.btSelectParameters_Click);
            // 
            // tableLayoutPanelExportDrawSelect
            // 
            this.tableLayoutPanelExportDrawSelect.AutoSize = true;
            this.tableLayoutPanelExportDrawSelect.ColumnCount = 4;
            this.tableLayoutPanelExportDrawSelect.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelExportDrawSelect.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelExportDrawSelect.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelExportDrawSelect.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelExportDrawSelect.Controls.Add(this.buttonSelectParameters, 2, 0);
            this.tableLayoutPanelExportDrawSelect.Controls.Add(this.tableLayoutPanelOKCancel, 3, 0);
            this.tableLayoutPanelExportDrawSelect.Controls.Add(this.buttonExcel, 0, 0);
            this.tableLayoutPanelExportDrawSelect.Controls.Add(this.buttonDrawTable, 1, 0);
            this.tableLayoutPanelExportDrawSelect.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelExportDrawSelect.Location = new System.Drawing.Point(3, 419);
            this.tableLayoutPanelExportDrawSelect.Name = "tableLayoutPanelExportDrawSelect";
            this.tableLayoutPanelExportDrawSelect.RowCount = 1;
            this.tableLayoutPanelExportDrawSelect.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelExportDrawSelect.Size = new System.Drawing.Size(667, 35);
            this.tableLayoutPanelExportDrawSelect.TabIndex = 4;
            // 
            // SystemElementsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(883, 469);
            this.Controls.Add(this.tableLayoutPanelMain);
            this.MinimumSize = new System.Drawing.Size(726, 125);
            this.Name = "SystemElementsForm";
            this.ShowIcon = false;
            this.Text = "Balance ";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.BalancingForm_FormClosing);
            this.Load += new System.EventHandler(this.BalancingFormForm_Load);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.OpenHelp);
            this.tableLayoutPanelGrid.ResumeLayout(false);
            this.tableLayoutPanelGrid.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.cmGrid.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.tableLayoutPanel5.ResumeLayout(false);
            this.tableLayoutPanelMain.ResumeLayout(false);
            this.tableLayoutPanelOKCancel.ResumeLayout(false);
            this.tableLayoutPanelOKCancel.PerformLayout();
            this.tableLayoutPanelExportDrawSelect.ResumeLayout(false);
            this.tableLayoutPanelExportDrawSelect.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// The readOnly flag decides the editing model: when true the whole grid is read-only and
        /// none of the edit handlers are attached; otherwise editing is decided cell by cell and
        /// each committed change is written to the element's parameter.
        /// </summary>
        public SystemElementsForm(ExternalCommandData commandData, bool readOnly, string text)
        {
            InitializeComponent();


            //Localization of all texts in meny's of datagridview

            Localization.SetControlsText(this);

            // Menu items are ToolStripItems rather than Controls, so each text is set here from
            // its own resource key.
            menuItemChangeValue.Text = Localization.GetString("menuItemChangeValue");
            menuItemDeleteRows.Text = Localization.GetString("menuItemDeleteRows");
            menuItemSelectColumn.Text = Localization.GetString("menuItemSelectColumn");
            menuItemfilterBySelectedData.Text = Localization.GetString("menuItemfilterBySelectedData");
            menuItemdistinctValuesInColumn.Text = Localization.GetString("menuItemdistinctValuesInColumn");
            menuItemRemoveAllFilters.Text = Localization.GetString("menuItemRemoveAllFilters");
            menuItemCopyToClipboard.Text = Localization.GetString("menuItemCopyToClipboard");


            // A null or empty caption keeps the designer title.
            if (!string.IsNullOrEmpty(text))
            {
                this.Text = text;
            }
            this.commandData = commandData;
            allDocuments = new List<Document>();
            // The document list holds only the active document of the Revit session.
            allDocuments.Add(commandData.Application.ActiveUIDocument.Document);
            if (readOnly)
            {
                dataGridView.ReadOnly = true;
            }
            else
            {
                // CellFormatting locks cells per row and CellBeginEdit blocks edits on them, so
                // only parameters listed in the row's own set can be changed; CellValueChanged
                // then pushes each accepted change to the model.
                dataGridView.CellValueChanged += DataGridView_CellValueChanged;
                dataGridView.CellFormatting += DataGridView_CellFormatting;
                dataGridView.CellBeginEdit += DataGridView_CellBeginEdit;
            }
        }

        /// <summary>
        /// Writes an edited cell back to the Revit parameter whose name equals the column name,
        /// converting by the parameter's storage type.
        /// </summary>
        private void DataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            DataGridViewRow row = dataGridView.Rows[e.RowIndex];
            ElementInfoCS ei = (ElementInfoCS)row.Cells[SystemGlobalParameters.AGAElementHid_ParameterName].Value;
            // A read-only ElementInfoCS stops the write even when the cell itself was editable.
            if (ei.ReadOnly)
                return;
            Element element = ei.Element;
            string parameterName = dataGridView.Columns[e.ColumnIndex].Name;
            // Lookup is by name, so the column name must match the parameter name; when no
            // parameter is found the change stays only in the grid.
            Parameter p = element.get_Parameter(parameterName);

            if (p != null)
            {
                StorageType storageType = p.StorageType;
                // Only Integer, Double and String storage are written; any other storage type
                // falls through the switch and the model is not changed.
                switch (storageType)
                {
                    case StorageType.Integer:

                        // Yes/No parameters are stored as integers but bound as bool, so true
                        // becomes 1 and false becomes 0.
                        if (p.Definition.ParameterType == ParameterType.YesNo)
                        {
                            p.Set((bool)row.Cells[e.ColumnIndex].Value ? 1 : 0);
                        }
                        else
                        {
                            p.Set((int)row.Cells[e.ColumnIndex].Value);
                        }
                        break;
                    case StorageType.Double:
                        // The cell holds the value in the units the grid shows, and it is
                        // converted with the parameter's DisplayUnitType before Set, so both sides
                        // must agree on that display unit.
                        double value = MyUnit.CovertToAPI((double)row.Cells[e.ColumnIndex].Value, p.DisplayUnitType);
                        p.Set(value);
                        break;
                    case StorageType.String:
                        p.Set((string)row.Cells[e.ColumnIndex].Value);
                        break;
                }
            }
        }


        /// <summary>
        /// Cancels the edit unless the column name is in the set held by the row's
        /// AGAElementHIDParameters cell and the element is writable; DataGridView_CellFormatting
        /// uses the same test for its grey-out, so the two must stay in step.
        /// </summary>
        private void DataGridView_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            DataGridView grid = (DataGridView)sender;
            HashSet<string> hiddenParameters = (HashSet<string>)grid.Rows[e.RowIndex].Cells[SystemGlobalParameters.AGAElementHIDParameters_ParameterName].Value;
            ElementInfoCS ei = (ElementInfoCS)grid.Rows[e.RowIndex].Cells[SystemGlobalParameters.AGAElementHid_ParameterName].Value;

            if (!hiddenParameters.Contains(grid.Columns[e.ColumnIndex].Name) || ei.ReadOnly)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Runs whenever a cell is formatted for display, turning cells that fail the edit test
        /// grey and read-only. Columns that are already read-only are skipped and keep the default
        /// colour. Because the flag is set during formatting, a cell becomes read-only only once it
        /// has been painted.
        /// </summary>
        private void DataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            DataGridView grid = (DataGridView)sender;
            HashSet<string> hiddenParameters = (HashSet<string>)grid.Rows[e.RowIndex].Cells[SystemGlobalParameters.AGAElementHIDParameters_ParameterName].Value;
            ElementInfoCS ei = (ElementInfoCS)grid.Rows[e.RowIndex].Cells[SystemGlobalParameters.AGAElementHid_ParameterName].Value;
            if (!hiddenParameters.Contains(grid.Columns[e.ColumnIndex].Name) || ei.ReadOnly)
            {
                if (!grid.Columns[e.ColumnIndex].ReadOnly)
                {
                    e.CellStyle.BackColor = System.Drawing.Color.LightGray;
                    grid.Rows[e.RowIndex].Cells[e.ColumnIndex].ReadOnly = true;
                }
            }
        }

        /// <summary>
        /// Fills the tree without a data table: each label is built from localized captions
        /// (category or invisible-point caption, sprinkler count, pipe role, fitting role) and each
        /// Tag holds the SystemTreeElement. Leaving _dataTable null makes later node selections
        /// select model elements instead of filling the grid.
        /// </summary>
        public void InitOnlyTree(SystemTreeElement te)
        {
            // BeginUpdate and EndUpdate suppress repainting while the whole hierarchy is added.
            treeViewIn.BeginUpdate();
            // This must run before BuildTreeOnly, which reads the flag for every descendant;
            // nothing in this class sets it back to false.
            if (te.Element != null && te.Element is MEPCurve && SystemManager.IsRangePipe(te.Element))
            {
                _doNotShowRangeNumber = true;
            }
            string s = string.Empty;


            // An invisible point takes its caption over the element's category; with neither, the
            // label starts empty.
            if (te.InvisiblePoint)
            {
                s = Localization.GetString("globalCaptionInvisiblePoint");
            }
            else if (te.Element != null)
            {
                s = te.Element.Category.Name;
            }

            if (te.PipeFixtureInformation != null)
            {
                // The root always puts ': ' before the sprinkler count, unlike children, which may
                // already carry a design-point caption.
                s = s + ": " + string.Format(Localization.GetString("globalCaptionNumberofSprinklers"), te.PipeFixtureInformation.SK.ToString());
            }

            if (te.SystemTreeElementAdditionalInfo != null && te.SystemTreeElementAdditionalInfo.PipeAssignedType == PipeAssignedType.Range)
            {
                s = s + "; " + Localization.GetString("globalCaptionRangePipe");
            }

            if (te.SystemTreeElementAdditionalInfo != null && te.SystemTreeElementAdditionalInfo.PipeAssignedType == PipeAssignedType.Distribution)
            {
                s = s + "; " + Localization.GetString("globalCaptionDistibutionPipe");
            }

            Boolean rangeWarning = false;
            // && binds tighter than ||, so this reads as (info present and element is a
            // FamilyInstance) or (info present and it is an invisible point). Unlike
            // BuildTreeOnly, the root does not test for FittingType.Range here.
            if (te.SystemTreeElementAdditionalInfo != null && te.Element != null && te.Element is FamilyInstance || //OutLetFittings
                te.SystemTreeElementAdditionalInfo != null && te.InvisiblePoint)//Invisible points located on disconnected ends.
            {
                // Unknown is the fallback caption when RangeConnectionType is neither Centerd nor
                // Sided.
                string rType = Localization.GetString("globalCaptionUnknown");

                if (te.SystemTreeElementAdditionalInfo.RangeConnectionType == RangeConnectionType.Centerd)
                {
                    rType = Localization.GetString("globalCaptionCenter");
                }
                else if (te.SystemTreeElementAdditionalInfo.RangeConnectionType == RangeConnectionType.Sided)
                {
                    rType = Localization.GetString("globalCaptionSide");
                }

                // The root never shows a range number, only the connection type.
                s = s + "; " + string.Format(Localization.GetString("globalCaptionDistributionFittingDescriptionWithoutNumber"), rType);

                // An Unknown range connection colours the node red as a warning.
                if (te.SystemTreeElementAdditionalInfo.RangeConnectionType == RangeConnectionType.Unknown)
                    rangeWarning = true;
            } 
            else if (te.SystemTreeElementAdditionalInfo != null)
            {
                if (te.Element != null && te.Element is FamilyInstance || te.InvisiblePoint)
                {
                    if (te.SystemTreeElementAdditionalInfo.FittingType == FittingType.Sprinkler)
                    {
                        s = s + "; " + Localization.GetString("globalCaptionSprinklerFitting");
                    }
                    else if (te.SystemTreeElementAdditionalInfo.FittingType == FittingType.Distribution)
                    {
                        s = s + "; " + Localization.GetString("globalCaptionDistributionFitting");
                    }
                    else if (te.SystemTreeElementAdditionalInfo.FittingType == FittingType.OnRange)
                    {
                        s = s + "; " + Localization.GetString("globalCaptionRangeFitting");
                    }
                }
            }
            TreeNode rootNode = treeViewIn.Nodes.Add(s);
            
            if(rangeWarning)
                rootNode.ForeColor = System.Drawing.Color.Red;
            
            // The Tag gives treeViewIn_AfterSelect the SystemTreeElement to select in the model.
            rootNode.Tag = te;
            BuildTreeOnly(rootNode, te);
            treeViewIn.EndUpdate();
            // Expands every level so the full hierarchy is visible at once.
            if(treeViewIn.Nodes!= null && treeViewIn.Nodes.Count > 0)
            { 
            treeViewIn.ExpandAll();
            }
        }

        /// <summary>
        /// Recursively adds one node per child, using the same caption pieces as the root plus a
        /// design-point caption and range-number handling; every child gets a node, since no table
        /// row is involved.
        /// </summary>
        private void BuildTreeOnly(TreeNode rootNode, SystemTreeElement e)
        {
            foreach (SystemTreeElement t in e.Childs)
            {
                TreeNode currentNode = null;
                string s = string.Empty;
                if (t.InvisiblePoint)
                {
                    s = Localization.GetString("globalCaptionInvisiblePoint");
                }
                else if (t.Element != null)
                {
                    s = t.Element.Category.Name;
                }


                // The divider before the sprinkler count switches to '; ' once the design-point
                // caption has taken the ': ' slot, giving category, ': ', design point, '; ',
                // sprinkler count.
                string additionalInfoDivider = ": ";



                bool designPoint = false;
                if (t.DesignPoint)
                {
                    additionalInfoDivider = "; ";
                    s = s + ": " + Localization.GetString("globalCaptionDesignPoint");
                    designPoint = true;
                }

                if (t.PipeFixtureInformation != null)
                {
                    s = s + additionalInfoDivider + string.Format(Localization.GetString("globalCaptionNumberofSprinklers"), t.PipeFixtureInformation.SK.ToString());
                }

                if (t.SystemTreeElementAdditionalInfo != null && t.SystemTreeElementAdditionalInfo.PipeAssignedType == PipeAssignedType.Range)
                {
                    s = s + "; " + Localization.GetString("globalCaptionRangePipe");
                }

                if (t.SystemTreeElementAdditionalInfo != null && t.SystemTreeElementAdditionalInfo.PipeAssignedType == PipeAssignedType.Distribution)
                {
                    s = s + "; " + Localization.GetString("globalCaptionDistibutionPipe");
                }

                bool rangeWarning = false;
                // Range fittings get the connection description; the range number is included
                // unless the root was a range pipe, in which case the numberless format is used.
                if (t.SystemTreeElementAdditionalInfo != null && t.SystemTreeElementAdditionalInfo.FittingType == FittingType.Range)
                {
                    string rType = Localization.GetString("globalCaptionUnknown");

                    if (t.SystemTreeElementAdditionalInfo.RangeConnectionType == RangeConnectionType.Centerd)
                    {
                        rType = Localization.GetString("globalCaptionCenter");
                    }
                    else if (t.SystemTreeElementAdditionalInfo.RangeConnectionType == RangeConnectionType.Sided)
                    {
                        rType = Localization.GetString("globalCaptionSide");
                    }

                    if (!_doNotShowRangeNumber)
                        s = s + "; " + string.Format(Localization.GetString("globalCaptionDistributionFittingDescription"), rType, t.SystemTreeElementAdditionalInfo.RangeNumber.ToString());
                    else
                        s = s + "; " + string.Format(Localization.GetString("globalCaptionDistributionFittingDescriptionWithoutNumber"), rType);

                    if (t.SystemTreeElementAdditionalInfo.RangeConnectionType == RangeConnectionType.Unknown)
                    {
                        rangeWarning = true;
                    }
                }
                else if (t.SystemTreeElementAdditionalInfo != null)
                {
                    // For non-range fittings, a role caption is added only to family instances or
                    // invisible points; Sprinkler, Distribution and OnRange each have one, and
                    // other fitting types add nothing.
                    if (t.Element != null && t.Element is FamilyInstance || t.InvisiblePoint)
                    {
                        if (t.SystemTreeElementAdditionalInfo.FittingType == FittingType.Sprinkler)
                        {
                            s = s + "; " + Localization.GetString("globalCaptionSprinklerFitting");
                        }
                        else if (t.SystemTreeElementAdditionalInfo.FittingType == FittingType.Distribution)
                        {
                            s = s + "; " + Localization.GetString("globalCaptionDistributionFitting");
                        }
                        else if (t.SystemTreeElementAdditionalInfo.FittingType == FittingType.OnRange)
                        {
                            s = s + "; " + Localization.GetString("globalCaptionRangeFitting");
                        }
                    }
                }






                currentNode = rootNode.Nodes.Add(s);

                // Red for an unknown range connection takes precedence over blue for a design
                // point when both apply.
                if (rangeWarning)
                    currentNode.ForeColor = System.Drawing.Color.Red;
                else if (designPoint)
                    currentNode.ForeColor = System.Drawing.Color.Blue;

                currentNode.Tag = t;
                BuildTreeOnly(currentNode, t);
            }
        }

        /// <summary>
        /// Loads the saved column choice, builds the master DataTable from every element in the
        /// tree and works out the pressure display unit. It then builds the tree with per-node
        /// pressure and fixture data and selects the root, which fills the grid. A null te leaves
        /// the form empty.
        /// </summary>
        public void Init(SystemTreeElement te)
        {
            if (te != null)
            {
                // A null list means no readable saved choice; the defaults, the Mark parameter
                // only, are saved so the next form finds them.
                List<ParameterInfo> list = LoadSelectedParameters();
                if (list == null)
                {
                    list = DefaultColumnsInitialization(list);
                    SaveSelectedParameters(list);
                    selectedParameters = new List<string>(list.Select(x => x.Name));
                }
                else
                {
                    selectedParameters = new List<string>(list.Select(x => x.Name));
                }
                // Must run before any GetTmpTable call, so that every bound copy contains the
                // element columns.
                AddSpecialColumns();
                // Pascals is the fallback when no element along the walk below has either pressure
                // parameter.
                DisplayUnitType pressureDUT = DisplayUnitType.DUT_PASCALS;
                ElementsToDataTable ed = new ElementsToDataTable(false);
                allParameters = new Dictionary<string, ParameterInfo>();
                hiddenColumns = new HashSet<string>();
                // Copied from the still-empty allParameters, so both dictionaries start empty and
                // BuildTable fills them through ref.
                commonParameters = new Dictionary<string, ParameterInfo>(allParameters);
                List<ElementInfoCS> elements = new List<ElementInfoCS>();
                // Collects every non-null element of the tree depth-first, starting with the root.
                CollectElements(elements, te);
                _dataTable = ed.BuildTable(elements, hiddenColumns, ref allParameters, ref commonParameters, allDocuments);

                // Walks down the first-child chain only and stops at the first element that has
                // one of two built-in parameters given by numeric id; that parameter's
                // DisplayUnitType then formats every pressure value in the tree. Exceptions from
                // get_Parameter count as the parameter being absent.
                SystemTreeElement pm = te;
                while (pm != null)
                {
                    if (pm.Element != null)
                    {
                        Parameter loss = null;
                        try
                        {
                            loss = pm.Element.get_Parameter((BuiltInParameter)(-1140205));
                            if (loss == null)
                            {
                                loss = pm.Element.get_Parameter((BuiltInParameter)(-1114108));
                            }
                        }
                        catch
                        {
                            loss = null;
                        }
                        if (loss != null)
                        {
                            pressureDUT = loss.DisplayUnitType;
                            break;
                        }
                    }
                    // Reaching a leaf ends the walk and leaves the fallback unit.
                    if (pm.Childs.Count <= 0)
                    {
                        break;
                    }
                    pm = pm.Childs[0];
                }


                // Pressure values are converted from internal units and rounded to three decimals,
                // e.g. 1234.56789 becomes 1234.568.
                double pd = Math.Round(MyUnit.CovertFromAPI(pressureDUT, te.PressureDrop), 3);
                double tpd = Math.Round(MyUnit.CovertFromAPI(pressureDUT, te.TotalLineDrop), 3);

                TreeNode currentNode = null;
                // Both maps are replaced on each Init, so node-to-row and pipe entries from an
                // earlier call are dropped.
                pipeFixtureInformationDictionary = new Dictionary<int, PipeFixtureInformation>();
                _treeRows = new Dictionary<TreeNode, List<DataRow>>();
                if (te.Element != null)
                {
                    // A root with no table row falls through to the placeholder node below.
                    DataRow r = GetDataRowByElementId(te.Element.Id.IntegerValue);
                    if (r != null)
                    {
                        // Fixture info is computed only when it is missing, so values stored
                        // earlier by CalculateFixtureElements are reused.
                        if (te.PipeFixtureInformation == null)
                        {
                            PipeFixtureInformation pfi = new PipeFixtureInformation();
                            pfi = CalculateTreeFixtures(te, pfi);
                            te.PipeFixtureInformation = pfi;
                        }

                        // Only a pipe-curve root is recorded here;
                        // FillPipeFixtureInformationDictionary adds the pipe curves below it.
                        if (!pipeFixtureInformationDictionary.ContainsKey(te.Element.Id.IntegerValue) && te.Element.Category != null && te.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeCurves)
                        {
                            pipeFixtureInformationDictionary.Add(te.Element.Id.IntegerValue, te.PipeFixtureInformation);
                        }

                        // displayFormatForTreeItem receives the category name, pressure drop,
                        // total line drop and fixture count as arguments 0 to 3.
                        string s = string.Format(Localization.GetString("displayFormatForTreeItem"),
                            te.Element.Category.Name, pd, tpd, te.PipeFixtureInformation.SK);

                        if (te.DesignPoint) s = Localization.GetString("globalCaptionDesingPoint") + " - " + s;

                        if (te.SystemTreeElementAdditionalInfo != null && te.SystemTreeElementAdditionalInfo.PipeAssignedType != PipeAssignedType.Unknown)
                        {
                            s = s + " PT : " + te.SystemTreeElementAdditionalInfo.PipeAssignedType.ToString() + ";";
                        }

                        currentNode = treeViewIn.Nodes.Add(s);

                        // Design points are drawn red and their design parameter is set to 1, so
                        // building the tree also writes to the model.
                        if (te.DesignPoint)
                        {
                            currentNode.ForeColor = System.Drawing.Color.Red;
                            SystemGlobalParameters.SetDesignParameterForElement(te.Element, 1);
                        }

                        if (!_treeRows.ContainsKey(currentNode))
                        {
                            _treeRows.Add(currentNode, new List<DataRow>());
                        }
                        _treeRows[currentNode].Add(r);
                    }
                }
                // The placeholder keeps a single root node so that the rest of the tree still has
                // a parent.
                if (currentNode == null)
                {
                    currentNode = treeViewIn.Nodes.Add(SystemGlobalParameters.treeParentNodeName);
                }
                // The Tag is set after the branch, so both an element root and the placeholder
                // carry the SystemTreeElement.
                currentNode.Tag = te;
                BuildTree(currentNode, te, pressureDUT);

                _mainPlumbingTreeElement = te;

                FillPipeFixtureInformationDictionary(te);
                // Setting SelectedNode raises AfterSelect, which binds the grid; the selection and
                // width handlers are attached only afterwards, so that first bind neither changes
                // the Revit selection nor records column widths.
                treeViewIn.SelectedNode = currentNode;
                dataGridView.SelectionChanged += dataGridView_SelectionChanged;
                dataGridView.ColumnWidthChanged += dataGridView_ColumnWidthChanged;
            }
        }

        /// <summary>
        /// Adds one node per child that has a row in the master table; its label shows PD from
        /// PressureDrop, LPD from TotalLineDrop and NPF from the fixture count, plus pipe and range
        /// details when known. A child without a row is dropped together with its whole subtree,
        /// because recursion happens only inside the row check. Every child triggers a full scan of
        /// the table, so the cost grows with nodes times rows.
        /// </summary>
        private void BuildTree(TreeNode rootNode, SystemTreeElement e, DisplayUnitType pressureDUT)
        {
            foreach (SystemTreeElement t in e.Childs)
            {
                DataRow r = GetDataRowByElementId(t.Element.Id.IntegerValue);
                if (r != null)
                {
                    double pd = Math.Round(MyUnit.CovertFromAPI(pressureDUT, t.PressureDrop), 3);
                    double tpd = Math.Round(MyUnit.CovertFromAPI(pressureDUT, t.TotalLineDrop), 3);

                    if (t.PipeFixtureInformation == null)
                    {
                        PipeFixtureInformation pfi = new PipeFixtureInformation();
                        pfi = CalculateTreeFixtures(t, pfi);
                        t.PipeFixtureInformation = pfi;
                    }

                    TreeNode currentNode = null;
                    string s = t.Element.Category.Name + ": PD=" + pd + ";  LPD=" + tpd + "; NPF=" + t.PipeFixtureInformation.SK.ToString() + ";";

                    if (t.DesignPoint) s = Localization.GetString("globalCaptionDesingPoint") + " - " + s;

                    // A known PipeAssignedType takes precedence over the DF marker, so a range
                    // fitting with a pipe type gets ' PT : ...' instead of ' DF;'.
                    if (t.SystemTreeElementAdditionalInfo != null &&
                        t.SystemTreeElementAdditionalInfo.PipeAssignedType != PipeAssignedType.Unknown)
                    {
                        s = s + " PT : " + t.SystemTreeElementAdditionalInfo.PipeAssignedType.ToString() + ";";
                    }
                    else if (t.SystemTreeElementAdditionalInfo != null && t.SystemTreeElementAdditionalInfo.FittingType == FittingType.Range)
                    {
                        s = s + " DF;";
                    }

                    // RCT, RN and RSC appear only on range fittings, each only when its value is
                    // known: a non-Unknown connection, RNCounted set, or a sprinkler count above
                    // zero.
                    if (t.SystemTreeElementAdditionalInfo != null && t.SystemTreeElementAdditionalInfo.FittingType == FittingType.Range &&
                        t.SystemTreeElementAdditionalInfo.RangeConnectionType != RangeConnectionType.Unknown)
                    {
                        s = s + " RCT : " + t.SystemTreeElementAdditionalInfo.RangeConnectionType.ToString() + ";";
                    }

                    if (t.SystemTreeElementAdditionalInfo != null && t.SystemTreeElementAdditionalInfo.FittingType == FittingType.Range &&
                        t.SystemTreeElementAdditionalInfo.RNCounted)
                    {
                        s = s + " RN : " + t.SystemTreeElementAdditionalInfo.RangeNumber.ToString() + ";";
                    }

                    if (t.SystemTreeElementAdditionalInfo != null && t.SystemTreeElementAdditionalInfo.FittingType == FittingType.Range &&
                        t.SystemTreeElementAdditionalInfo.RangeSprinklerCount > 0)
                    {
                        s = s + " RSC : " + t.SystemTreeElementAdditionalInfo.RangeSprinklerCount.ToString() + ";";
                    }

                    currentNode = rootNode.Nodes.Add(s);

                    if (t.DesignPoint)
                    {
                        currentNode.ForeColor = System.Drawing.Color.Red;
                        SystemGlobalParameters.SetDesignParameterForElement(t.Element, 1);
                    }




                    currentNode.Tag = t;
                    // The node was just created, so the key check finds nothing and its list ends
                    // up with exactly this one row.
                    if (!_treeRows.ContainsKey(currentNode))
                    {
                        _treeRows.Add(currentNode, new List<DataRow>());
                    }
                    _treeRows[currentNode].Add(r);
                    BuildTree(currentNode, t, pressureDUT);
                }
            }
        }

        /// <summary>
        /// Resets the design parameter to 0 on the start element and on every pipe fitting below
        /// it, and recomputes fixture info from scratch for each descendant. The result is stored
        /// on the node and in the given dictionary, keyed by t.Id. Each descendant is recounted
        /// over its own subtree, so the work grows with node count times depth. SetDesignPoints
        /// reads the SK values stored here.
        /// </summary>
        public void CalculateFixtureElements(SystemTreeElement e, ref Dictionary<int, PipeFixtureInformation> dictionaryOfElementsAndPipeFixtureInformation)
        {



            // Failures while reading the root's category or writing its parameter are ignored, so
            // the walk over the children still runs.
            try
            {
                if (e.Element != null && e.Element.Category != null && e.Element.Category.Id != null && e.Element.Category.Id != ElementId.InvalidElementId)
                {
                    if (e.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeFitting)
                    {
                        SystemGlobalParameters.SetDesignParameterForElement(e.Element, 0);
                    }
                }
            }
            catch
            {
            }


            foreach (SystemTreeElement t in e.Childs)
            {
                // Each node gets a fresh object, because CalculateTreeFixtures adds into whatever
                // it is given and a shared one would sum the sibling counts.
                PipeFixtureInformation pfi = new PipeFixtureInformation();
                pfi = CalculateTreeFixtures(t, pfi);
                t.PipeFixtureInformation = pfi;
                // An existing key is kept, so for a duplicate id the first info stays in the
                // dictionary.
                if (!dictionaryOfElementsAndPipeFixtureInformation.ContainsKey(t.Id.IntegerValue))
                {
                    dictionaryOfElementsAndPipeFixtureInformation.Add(t.Id.IntegerValue, pfi);
                }


                if (t.Element != null && t.Element.Category != null && t.Element.Category.Id != null && t.Element.Category.Id != ElementId.InvalidElementId)
                {
                    if (t.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeFitting)
                    {
                        SystemGlobalParameters.SetDesignParameterForElement(t.Element, 0);
                    }
                }

                CalculateFixtureElements(t, ref dictionaryOfElementsAndPipeFixtureInformation);
            }
        }

        /// <summary>
        /// Walks the whole tree and, at each pipe fitting whose SK exceeds
        /// AdditionalDataManager.FireRatingMaxValue, hands its children to CheckLeaves to find
        /// where the count comes down to the limit. Elements found are appended to setElements,
        /// which is created if null, and to setPointElements. Every node it visits must already
        /// carry PipeFixtureInformation, as CalculateFixtureElements provides.
        /// </summary>
        public void SetDesignPoints(SystemTreeElement e, ref List<Element> setElements)
        {
            // Re-armed on each call, so a missing design parameter is reported once per run.
            showDesignPointParameterMissing = true;

            if (setElements == null)
            {
                setElements = new List<Element>();
            }
            foreach (SystemTreeElement t in e.Childs)
            {
                if (t.Element != null && t.Element.Category != null && t.Element.Category.Id != null && t.Element.Category.Id != ElementId.InvalidElementId)
                {
                    if (t.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeFitting && t.PipeFixtureInformation.SK > AdditionalDataManager.FireRatingMaxValue)
                    {
                        // CheckLeaves runs for every qualifying fitting, and the recursion below
                        // still descends into that fitting, so nested fittings over the limit are
                        // examined again from their own level; setPointElements keeps them from
                        // being added twice.
                        CheckLeaves(t, ref setElements);
                    }
                }

                SetDesignPoints(t, ref setElements);
            }
        }

        /// <summary>
        /// Among the children whose SK is at or above the limit and that are pipe fittings, a child
        /// becomes a design point when its SK equals the limit or none of its own children reach
        /// the limit. With limit 4, a child with SK 6 whose children have SK 3 and 2 is marked; if
        /// one of them had SK 5 it is not, and the search continues below it. Children under the
        /// limit, or that are not pipe fittings, are not searched any further here.
        /// </summary>
        private void CheckLeaves(SystemTreeElement e, ref List<Element> setElements)
        {
            foreach (SystemTreeElement t in e.Childs)
            {
                if (t.PipeFixtureInformation.SK >= AdditionalDataManager.FireRatingMaxValue)
                {
                    if (t.Element != null && t.Element.Category != null && t.Element.Category.Id != null && t.Element.Category.Id != ElementId.InvalidElementId)
                    {
                        if (t.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeFitting)
                        {
                            bool ok = true;

                            foreach (SystemTreeElement chld in t.Childs)
                            {
                                if (chld.PipeFixtureInformation.SK >= AdditionalDataManager.FireRatingMaxValue)
                                {
                                    ok = false;
                                }
                            }

                            // Given the outer test that SK is at least the limit, SK <= limit
                            // holds only when SK equals the limit.
                            if (t.PipeFixtureInformation.SK <= AdditionalDataManager.FireRatingMaxValue || ok)
                            {
                                // The flag is set on the node even when its element was already
                                // recorded earlier.
                                t.DesignPoint = true;

                                if (t.Element == null)
                                {
                                    continue;
                                }

                                // Only the first design point checks for the parameter; once it is
                                // found or reported, later design points skip the check.
                                if (showDesignPointParameterMissing)
                                {
                                    try
                                    {
                                        Parameter dp = t.Element.get_Parameter(SystemGlobalParameters.DesignPoint_ParameterName);
                                        if (dp != null)
                                        {
                                            showDesignPointParameterMissing = false;
                                        }
                                        else
                                        {
                                            // The progress window is hidden while the modal
                                            // message is up and shown again afterwards.
                                            if (Tallenex.Gui.Forms.Progress.IsShown)
                                            {
                                                Tallenex.Gui.Forms.Progress.Hide();
                                            }
                                            try
                                            {
                                                MessageBox.Show(string.Format(Localization.GetString("messageNoDesignPoint"), SystemGlobalParameters.DesignPoint_ParameterName, commandData.Application.ActiveUIDocument.Document.Settings.Categories.get_Item(BuiltInCategory.OST_PipeFitting).Name), ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                            }
                                            catch
                                            {
                                                // If looking up the localized category name throws,
                                                // the fixed caption "Pipe Fittings" is used instead.
                                                MessageBox.Show(string.Format(Localization.GetString("messageNoDesignPoint"), SystemGlobalParameters.DesignPoint_ParameterName, "Pipe Fittings"), ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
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


                                SystemGlobalParameters.SetDesignParameterForElement(t.Element, 1);


                                // Both exits below leave the loop, so once a child with an element
                                // is marked, the remaining siblings at this level are not
                                // examined.
                                if (setPointElements.Contains(t.Element.Id))
                                {

                                    break;
                                }

                                setPointElements.Add(t.Element.Id);
                                setElements.Add(t.Element);
                                break;
                            }
                        }
                        // Reached only for children that were not marked, so the search goes one
                        // level deeper below them.
                        CheckLeaves(t, ref setElements);
                    }
                }
            }
        }

        /// <summary>
        /// With a master table, rebuilds the grid from the rows of the selected node and all its
        /// descendants; without one, as in tree-only mode, it selects the node's element in Revit.
        /// Remove All Filters and Select Parameters also call it directly to rebuild the view.
        /// </summary>
        private void treeViewIn_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // show the same rows in table
            if (_dataTable != null)
            {
                // A full-schema copy keeps every master column, so ViewGridRows can copy whole
                // rows; GetTmpTable then trims it to the chosen columns, and the master table
                // itself is never bound.
                DataTable t = new DataTable();
                foreach (DataColumn c in _dataTable.Columns)
                {
                    if (!t.Columns.Contains(c.ColumnName))
                    {
                        t.Columns.Add(c.ColumnName, _dataTable.Columns[c.ColumnName].DataType);
                        t.Columns[c.ColumnName].ReadOnly = _dataTable.Columns[c.ColumnName].ReadOnly;
                    }
                }
                ViewGridRows(t, e.Node);
                ShowTmpTable(GetTmpTable(t, true));
            }
            else
            {
                if (e != null)
                {
                    if (e.Node != null)
                    {
                        if (e.Node.Tag != null)
                        {

                            try
                            {
                                SystemTreeElement selectTreeElement = (SystemTreeElement)e.Node.Tag;
                                if (selectTreeElement != null)
                                {
                                    // Design-point nodes are handled even without an element,
                                    // since an invisible point selects its fitting children
                                    // instead.
                                    if (selectTreeElement.Element != null || selectTreeElement.DesignPoint)
                                    {
                                        UIDocument uiDoc = commandData.Application.ActiveUIDocument;
                                        // The Revit selection is cleared first, so a node whose
                                        // selection fails leaves nothing selected.
                                        uiDoc.Selection.Elements.Clear();

                                        if (!selectTreeElement.DesignPoint)
                                        {
                                            try
                                            {
                                                ElementId selectId = selectTreeElement.Element.Id;
                                                SelectionUtils.SelectElementsInDocument(uiDoc, new List<Element>() { selectTreeElement.Element }, false);
                                            }
                                            catch
                                            {
                                            }

                                        }
                                        else
                                        {
                                            List<ElementId> elementIds = new List<ElementId>();
                                            List<Element> elements = new List<Element>();
                                            // An invisible point selects and zooms to its
                                            // pipe-fitting children; any other design point uses
                                            // its own element.
                                            if (selectTreeElement.InvisiblePoint)
                                            {
                                                if (selectTreeElement.Childs != null && selectTreeElement.Childs.Count > 0)
                                                {
                                                    foreach (SystemTreeElement childTE in selectTreeElement.Childs)
                                                    {
                                                        if (childTE.Element != null && childTE.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeFitting)
                                                        {
                                                            try
                                                            {
                                                                ElementId selectId = childTE.Element.Id;
                                                                elements.Add(childTE.Element);
                                                                elementIds.Add(selectId);
                                                            }
                                                            catch
                                                            {
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                try
                                                {

                                                    ElementId selectId = selectTreeElement.Element.Id;
                                                    elements.Add(selectTreeElement.Element);
                                                    elementIds.Add(selectId);
                                                }
                                                catch
                                                {
                                                }
                                            }
                                            if (elements != null && elements.Count > 0)
                                            {
                                                try
                                                {
                                                    SelectionUtils.SelectElementsInDocument(uiDoc, elements, false);
                                                }
                                                catch
                                                {
                                                }

                                            }

                                            // ShowElements, which brings the elements into view,
                                            // is called only for design points; ordinary nodes are
                                            // just selected.
                                            if (elementIds != null && elementIds.Count > 0)
                                            {
                                                try
                                                {
                                                    uiDoc.ShowElements(elementIds);
                                                }
                                                catch
                                                {
                                                }
                                            }
                                        }
                                        try
                                        {
                                            uiDoc.RefreshActiveView();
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
                }
            }
        }

        /// <summary>
        /// Copies every live row mapped to the node and then recurses into the child nodes, so the
        /// result covers the node's whole subtree in pre-order. Rows in the Deleted or Detached
        /// state are skipped. A node without a _treeRows entry adds nothing, but its children are
        /// still visited.
        /// </summary>
        private void ViewGridRows(DataTable t, TreeNode node)
        {
            if (_treeRows.ContainsKey(node))
            {
                foreach (DataRow r in _treeRows[node])
                {
                    if (r.RowState != DataRowState.Deleted && r.RowState != DataRowState.Detached)
                    {
                        DataRow dr = t.NewRow();

                        foreach (DataColumn c in _dataTable.Columns)
                        {
                            dr[c.ColumnName] = r[c.ColumnName];
                        }
                        t.Rows.Add(dr);
                    }
                }
            }
            foreach (TreeNode n in node.Nodes)
            {
                ViewGridRows(t, n);
            }
        }

        /// <summary>
        /// Scans the master table's default view in order, comparing each row's ElementInfoCS.Id
        /// with the integer id, and returns the first match or null when nothing matches. Rows
        /// whose element column cannot be read are skipped.
        /// </summary>
        public DataRow GetDataRowByElementId(int elementId)
        {
            DataRow dr = null;
            foreach (DataRowView rv in _dataTable.DefaultView)
            {
                DataRow r = rv.Row;
                try
                {
                    ElementInfoCS ei = r["AGAElementHid"] as ElementInfoCS;

                    if (ei != null && ei.Id == elementId)
                    {
                        return r;
                    }
                }
                catch
                {
                }
            }
            return dr;
        }

        /// <summary>
        /// Records widths the user sets; ShowTmpTable detaches it while rebinding, so the widths of
        /// freshly generated columns are not stored.
        /// </summary>
        private void dataGridView_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            columnsWidths[e.Column.Name] = e.Column.Width;
        }

        /// <summary>
        /// Ignores the incoming list and returns a new one holding only the Mark parameter.
        /// </summary>
        private List<ParameterInfo> DefaultColumnsInitialization(List<ParameterInfo> list)
        {
            list = new List<ParameterInfo>();

            list.Add(GlobalValuesBID.GetMarkParameterInfo());

            return list;
        }

        /// <summary>
        /// Mirrors the grid into Revit: each row with at least one selected cell contributes its
        /// element once. The Revit selection is cleared even when no element is found, so an empty
        /// grid selection also clears the model selection.
        /// </summary>
        private void dataGridView_SelectionChanged(object sender, EventArgs e)
        {
            // select all the elements that are displayed
            IEnumerable<DataGridViewRow> rows = dataGridView.SelectedCells.Cast<DataGridViewCell>().Select(cell => cell.OwningRow).Distinct();
            UIDocument uiDoc = commandData.Application.ActiveUIDocument;
            uiDoc.Selection.Elements.Clear();
            try
            {
                List<Element> elements = new List<Element>();
                foreach (DataGridViewRow row in rows)
                {
                    ElementInfoCS ei = (ElementInfoCS)row.Cells[SystemGlobalParameters.AGAElementHid_ParameterName].Value;
                    if (ei != null && ei.Element != null)
                    {
                        elements.Add(ei.Element);
                    }
                }
                if (elements != null && elements.Count > 0)
                {
                    SelectionUtils.SelectElementsInDocument(uiDoc, elements, false);
                }
            }
            catch
            {
            }
            uiDoc.RefreshActiveView();
        }

        /// <summary>
        /// Counts plumbing fixtures and sprinklers anywhere below e, adding into the object passed
        /// in and returning it. SK goes up by one per fixture node found, while FixturIdList keeps
        /// each id once; a pipe with two sprinklers below it ends with SK 2 and two ids. e itself
        /// is not counted, only its descendants.
        /// </summary>
        public PipeFixtureInformation CalculateTreeFixtures(SystemTreeElement e, PipeFixtureInformation pipeFixtureInformation)
        {
            foreach (SystemTreeElement t in e.Childs)
            {
                if (t.Element.Category != null)
                {
                    if (t.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PlumbingFixtures || t.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Sprinklers)
                    {
                        pipeFixtureInformation.SK = pipeFixtureInformation.SK + 1;
                        if (!pipeFixtureInformation.FixturIdList.Contains(t.Element.Id.IntegerValue))
                        {
                            pipeFixtureInformation.FixturIdList.Add(t.Element.Id.IntegerValue);
                        }
                    }
                }
                // Recursion covers every child, fixture or not, so fixtures nested under fittings
                // and further pipes are included.
                pipeFixtureInformation = CalculateTreeFixtures(t, pipeFixtureInformation);
            }
            return pipeFixtureInformation;
        }


        /// <summary>
        /// Adds each pipe curve below e with the info already stored on its node and computes
        /// nothing itself; a node that BuildTree skipped may be stored with null info, which
        /// menuItemCalculateQvz_Click passes over.
        /// </summary>
        private void FillPipeFixtureInformationDictionary(SystemTreeElement e)
        {
            foreach (SystemTreeElement t in e.Childs)
            {
                if (!pipeFixtureInformationDictionary.ContainsKey(t.Element.Id.IntegerValue) && t.Element.Category != null && t.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeCurves)
                {
                    pipeFixtureInformationDictionary.Add(t.Element.Id.IntegerValue, t.PipeFixtureInformation);
                }

                FillPipeFixtureInformationDictionary(t);
            }
        }

        /// <summary>
        /// For each selected pipe-curve row, takes the highest FirePoint value among the fixtures
        /// counted below that pipe, read from each family type. It combines that value with the
        /// system's FireFlowSystem and Line parameters and with the fixture counts, then writes the
        /// resulting flow to the pipe's FireFlowMainFixture parameter.
        /// </summary>
        private void menuItemCalculateQvz_Click(object sender, EventArgs e)
        {
            MEPSystem MS = null;

            IEnumerable<DataGridViewRow> rows = dataGridView.SelectedCells.Cast<DataGridViewCell>().Select(cell => cell.OwningRow).Distinct();

            UIDocument uiDoc = commandData.Application.ActiveUIDocument;

            foreach (DataGridViewRow row in rows)
            {
                ElementInfoCS elementInfo = (ElementInfoCS)row.Cells[SystemGlobalParameters.AGAElementHid_ParameterName].Value;
                if (elementInfo != null && elementInfo.Element != null && elementInfo.Element.Category != null && elementInfo.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeCurves)
                {
                    try
                    {
                        MEPCurve P1 = elementInfo.Element as MEPCurve;
                        if (P1 != null)
                        {
                            PipeFixtureInformation t = null;

                            // The MEP system is looked up again only when a selected row belongs
                            // to a different system than the last one.
                            if (MS == null || (MS != null && MS.Id.IntegerValue != P1.MEPSystem.Id.IntegerValue))
                            {
                                MS = P1.MEPSystem;
                            }

                            // A missing key yields the default pair, whose Value is null, so that
                            // pipe is skipped.
                            var x = pipeFixtureInformationDictionary.Where(kvp => kvp.Key == elementInfo.Element.Id.IntegerValue).SingleOrDefault();
                            if (x.Value != null)
                            {
                                t = x.Value;

                                if (t.FixturIdList != null)
                                {
                                    if (t.FixturIdList.Count > 0)
                                    {
                                        // Starting from double.MinValue lets the first fixture
                                        // that has the parameter set the maximum, even when its
                                        // value is zero or negative.
                                        double qvz = double.MinValue;
                                        FamilyInstance fi = null;
                                        Parameter qvzP = null;
                                        for (int i = 0; i < t.FixturIdList.Count; i++)
                                        {
                                            Element ellement = ElementInfoCS.GetElement(uiDoc.Document, t.FixturIdList[i]);
                                            FamilyInstance fi2 = ellement as FamilyInstance;
                                            if (fi2 != null && fi2.Symbol != null)
                                            {
                                                Parameter Qpt = fi2.Symbol.get_Parameter(SystemGlobalParameters.FirePoint_ParameterName);
                                                if (Qpt != null)
                                                {
                                                    double Qpt_value = Qpt.AsDouble();
                                                    if (Qpt_value > qvz)
                                                    {
                                                        fi = fi2;
                                                        qvzP = Qpt;
                                                        qvz = Qpt_value;
                                                    }
                                                }
                                            }
                                        }
                                        if (fi != null && qvzP != null)
                                        {
                                            Parameter qhmaxP = MS.get_Parameter(SystemGlobalParameters.FireFlowSystem_ParameterName);
                                            Parameter Up = MS.get_Parameter(SystemGlobalParameters.Line_ParameterName);
                                            if (Up != null && qhmaxP != null)
                                            {
                                                int U = Up.AsInteger();
                                                int Uv = t.SK;
                                                // When the pipe's system lists its elements, Uv is
                                                // recounted as all plumbing fixtures in that system
                                                // instead of the fixtures below this pipe;
                                                // sprinklers are not counted in that case.
                                                if (P1.MEPSystem != null && P1.MEPSystem.Elements != null)
                                                {
                                                    Uv = 0;
                                                    ElementSet systemElements = P1.MEPSystem.Elements;
                                                    foreach (Element el in systemElements)
                                                    {
                                                        if (el.Category != null)
                                                        {
                                                            if (el.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PlumbingFixtures)
                                                            {
                                                                Uv++;
                                                            }
                                                        }
                                                    }
                                                }
                                                int Uz = t.SK;
                                                double Q = qhmaxP.AsDouble();
                                                // VVV scales the system value Q by U and divides it
                                                // by qvz times Uv; vz then multiplies VVV by Uz, the
                                                // fixture count below this pipe.
                                                double VVV = (Q * U) / (qvz * Uv);
                                                double kz = 0.0;

                                                double vz = Uz * VVV;

                                                // Between 0.015 and 10, kz is 0.2 + 0.777 × (vz −
                                                // 0.015)^0.686, and below 0.015 it is 0.2; e.g. vz
                                                // 1.015 gives xz 1 and so kz 0.977.
                                                if (0.015 <= vz && vz <= 10.0)
                                                {
                                                    double xz = vz - 0.015;
                                                    kz = 0.2 + 0.777 * Math.Pow(xz, 0.686);
                                                }
                                                else if (vz < 0.015)
                                                {
                                                    kz = 0.2;
                                                }



                                                // With qvz 0.1 and kz 0.977 this gives 5 × 0.1 ×
                                                // 0.977 = 0.4885; AsDouble and Set both work in
                                                // internal units, so no conversion is applied.
                                                double Qvz = 5.0 * qvz * kz;
                                                Parameter qvz1 = elementInfo.Element.get_Parameter(SystemGlobalParameters.FireFlowMainFixture_ParameterName);
                                                try
                                                {

                                                    qvz1.Set(Qvz);
                                                }
                                                catch (Exception exception)
                                                {
                                                    string mes = exception.Message;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any other failure for a row is shown in a message box, and the loop
                        // moves on to the next row.
                        MessageBox.Show(ex.Message, ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                }
            }

        }

        /// <summary>
        /// Clearing DataSource before assigning forces a fresh DataSourceChanged and new generated
        /// columns even for an equal table. dataGridView_DataSourceChanged then sets visibility,
        /// and the saved widths are reapplied by column name.
        /// </summary>
        private void ShowTmpTable(DataTable dt)
        {
            // show filtered data
            dataGridView.ColumnWidthChanged -= dataGridView_ColumnWidthChanged;
            dataGridView.DataSource = null;
            dataGridView.DataSource = dt;
            foreach (string col in columnsWidths.Keys)
            {
                if (dataGridView.Columns.Contains(col))
                {
                    dataGridView.Columns[col].Width = columnsWidths[col];
                }
            }
            dataGridView.ColumnWidthChanged += dataGridView_ColumnWidthChanged;
        }

        /// <summary>
        /// Projects a table onto the selected columns in selectedParameters order, skipping names
        /// the source lacks. With withData false it returns only the schema, which the filter
        /// methods then fill; true copies every row. Column ReadOnly flags are not carried over, so
        /// cell-level locking comes from DataGridView_CellFormatting.
        /// </summary>
        private DataTable GetTmpTable(DataTable table, bool withData)
        {
            DataTable t = new DataTable();
            foreach (string col in selectedParameters)
            {
                if (table.Columns.Contains(col))
                {
                    t.Columns.Add(col, table.Columns[col].DataType);
                }
            }

            if (withData)
            {
                foreach (DataRow row in table.Rows)
                {
                    DataRow r = t.NewRow();
                    foreach (DataColumn col in t.Columns)
                    {
                        r[col] = row[col.ColumnName];
                    }
                    t.Rows.Add(r);
                }
            }
            return t;
        }

        /// <summary>
        /// Appends the two element columns when they are missing, after the user's own choices; it
        /// is called after every change to selectedParameters because the row handlers read these
        /// cells by name.
        /// </summary>
        private void AddSpecialColumns()
        {
            if (!selectedParameters.Contains(SystemGlobalParameters.AGAElementHid_ParameterName))
            {
                selectedParameters.Add(SystemGlobalParameters.AGAElementHid_ParameterName);
            }

            if (!selectedParameters.Contains(SystemGlobalParameters.AGAElementHIDParameters_ParameterName))
            {
                selectedParameters.Add(SystemGlobalParameters.AGAElementHIDParameters_ParameterName);
            }
        }

        /// <summary>
        /// Pre-order collection: an element comes before its children, and nodes without an element
        /// add nothing but are still descended into.
        /// </summary>
        private void CollectElements(List<ElementInfoCS> elements, SystemTreeElement e)
        {
            if (e.Element != null)
            {
                elements.Add(new ElementInfoCS(e.Element, true));
            }
            foreach (SystemTreeElement t in e.Childs)
            {
                CollectElements(elements, t);
            }
        }

        /// <summary>
        /// A column is visible only when it is selected and not listed in hiddenColumns; the
        /// element columns are always selected, so their visibility depends on hiddenColumns alone.
        /// </summary>
        private void dataGridView_DataSourceChanged(object sender, EventArgs e)
        {
            DataGridView grid = (DataGridView)sender;
            foreach (DataGridViewColumn col in grid.Columns)
            {
                col.Visible = !hiddenColumns.Contains(col.Name) && selectedParameters.Contains(col.Name);
            }
        }

        /// <summary>
        /// Any exception while reading or deserializing yields null, which Init treats as a request
        /// for the default columns.
        /// </summary>
        private List<ParameterInfo> LoadSelectedParameters()
        {
            List<ParameterInfo> list;
            try
            {
                list = (List<ParameterInfo>)ApplicationData.DeserializeXml(typeof(List<ParameterInfo>), SystemGlobalParameters.SelectedParametersRadiatorsDataFile);
            }
            catch
            {
                list = null;
            }
            return list;
        }

        /// <summary>
        /// A save failure is reported in a message box and otherwise ignored; the in-memory choice
        /// still applies.
        /// </summary>
        private void SaveSelectedParameters(List<ParameterInfo> selectedParameters)
        {
            try
            {
                ApplicationData.SerializeXml(selectedParameters, SystemGlobalParameters.SelectedParametersRadiatorsDataFile);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// After a confirmed choice, saves it, rebuilds the view for the selected node with the new
        /// columns, and reapplies the set of elements that were on screen, so an active filter
        /// survives the column change. With no node selected, only the saved choice changes.
        /// </summary>
        private void btSelectParameters_Click(object sender, EventArgs e)
        {
            SelectElementsForm f = new SelectElementsForm(allParameters, commonParameters, LoadSelectedParameters());
            f.ShowDialog();
            if (f.DialogResult == DialogResult.OK)
            {
                SaveSelectedParameters(f.SelectedParameters);
                selectedParameters = new List<string>(f.SelectedParameters.Select(x => x.Name));
                AddSpecialColumns();
                if (treeViewIn.SelectedNode != null)
                {
                    HashSet<ElementInfoCS> selectedElementsFromCurrentGridView = new HashSet<ElementInfoCS>();
                    foreach (DataGridViewRow row in dataGridView.Rows)
                    {
                        if (dataGridView.Columns.Contains(SystemGlobalParameters.AGAElementHid_ParameterName))
                        {
                            ElementInfoCS ei = (ElementInfoCS)row.Cells[SystemGlobalParameters.AGAElementHid_ParameterName].Value;
                            selectedElementsFromCurrentGridView.Add(ei);
                        }
                    }

                    treeViewIn_AfterSelect(treeViewIn, new TreeViewEventArgs(treeViewIn.SelectedNode));



                    // The predicate receives the DataRow behind each grid row and keeps it when
                    // its ElementInfoCS was on screen before the rebuild, matched by HashSet
                    // equality.
                    FilterRows(x => selectedElementsFromCurrentGridView.Contains((ElementInfoCS)((DataRow)x)[SystemGlobalParameters.AGAElementHid_ParameterName]));
                }
            }
        }

        /// <summary>
        /// Predicate over a bound row; FilterRows passes the DataRow in as object.
        /// </summary>
        delegate bool ShowRow<T>(T x);

        /// <summary>
        /// Builds an empty copy of the bound schema and copies in only the rows the predicate
        /// accepts; a null predicate leaves the grid empty.
        /// </summary>
        private void FilterRows(ShowRow<object> showRow)
        {
            DataTable t = GetTmpTable((DataTable)dataGridView.DataSource, false);
            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                DataRow r = ((DataRowView)row.DataBoundItem).Row;

                if (showRow != null && showRow(r))
                {
                    DataRow dr = t.NewRow();

                    foreach (DataColumn c in t.Columns)
                    {
                        dr[c.ColumnName] = r[c.ColumnName];
                    }
                    t.Rows.Add(dr);
                }
            }
            ShowTmpTable(t);
        }

        /// <summary>
        /// Close is called explicitly after setting DialogResult, so the form closes whether or not
        /// it was shown with ShowDialog.
        /// </summary>
        private void btOk_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Hands over the grid itself, whose bound copy already reflects the current node, filter
        /// and column choice.
        /// </summary>
        private void btExcel_Click(object sender, EventArgs e)
        {
            Export.Excel.ExportToExcel(dataGridView);
        }

        /// <summary>
        /// The new-row placeholder is turned off before the grid is passed to the table-drawing
        /// dialog.
        /// </summary>
        private void btDrawTable_Click(object sender, EventArgs e)
        {
            this.FindForm();
            dataGridView.AllowUserToAddRows = false;
            DrawDataTable.TableDataFormatForm dtf = new DrawDataTable.TableDataFormatForm(dataGridView, commandData);
            dtf.ShowDialog();
        }

        /// <summary>
        /// Clears first, so with nothing selected the clipboard ends up empty; otherwise the
        /// selected cells are copied in the grid's clipboard formats.
        /// </summary>
        private void copyToClipboardToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Clipboard.Clear();
            if (dataGridView.SelectedCells.Count > 0)
            {
                Clipboard.SetDataObject(dataGridView.GetClipboardContent());
            }
        }

        /// <summary>
        /// Uses the first visible column among the selected cells and selects every cell in it.
        /// SelectionChanged is detached during the loop so the Revit selection is not rebuilt once
        /// per cell; reattaching it does not raise the event, so Revit keeps its previous
        /// selection.
        /// </summary>
        private void selectColumnToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DataGridViewColumn column = dataGridView.SelectedCells.Cast<DataGridViewCell>().Where(cell => cell.OwningColumn.Visible).Select(cell => cell.OwningColumn).Distinct().FirstOrDefault();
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
        /// Prompts once, seeded with the first selected cell, then writes the answer to every
        /// writable selected cell; in editable mode each assignment raises CellValueChanged and so
        /// updates the model element.
        /// </summary>
        private void changeValueToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (dataGridView.SelectedCells.Count > 0)
            {
                FormGetValue f = new FormGetValue(Localization.GetString("globalCaptionChangeValue"), dataGridView.SelectedCells[0]);
                f.ShowDialog();
                if (f.DialogResult == DialogResult.OK)
                {
                    foreach (DataGridViewCell cell in dataGridView.SelectedCells)
                    {
                        if (!cell.ReadOnly)
                        {
                            cell.Value = f.ReturnValue;
                        }
                    }
                    buttonExcel.Focus();
                }
            }
        }

        /// <summary>
        /// The selected cells become the criteria for FilterByCells.
        /// </summary>
        private void filterBySelectedDataToolStripMenuItem_Click(object sender, EventArgs e)
        {
            List<DataGridViewCell> cells = new List<DataGridViewCell>();

            foreach (DataGridViewCell cell in dataGridView.SelectedCells)
            {
                cells.Add(cell);
            }

            FilterByCells(cells);
        }

        /// <summary>
        /// Keeps a row when, for every column that has a criterion cell, its value equals at least
        /// one criterion in that column: OR within a column, AND across columns. For example,
        /// criteria Size 20, Size 25 and Material Steel keep the rows sized 20 or 25 that are made
        /// of steel.
        /// </summary>
        private void FilterByCells(List<DataGridViewCell> cells)
        {
            DataTable t = GetTmpTable((DataTable)dataGridView.DataSource, false);

            // One flag per criterion column, keyed by column index, cleared and refilled for every
            // row.
            Dictionary<int, bool> dictionary = new Dictionary<int, bool>(cells.Count); //number of conditions

            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                dictionary.Clear();
                foreach (DataGridViewCell cell in cells)
                {
                    if (!dictionary.ContainsKey(cell.ColumnIndex))
                    {
                        dictionary.Add(cell.ColumnIndex, false);
                    }
                    if (row.Cells[cell.ColumnIndex].Value.Equals(cell.Value))
                    {
                        dictionary[cell.ColumnIndex] = true;
                    }
                }
                bool isAllValuesTrue = true;
                foreach (bool conditionIsSatisfied in dictionary.Values)
                {
                    if (!conditionIsSatisfied)
                    {
                        isAllValuesTrue = false;
                        break;
                    }
                }

                // The bound DataRow supplies the values, and only the columns in the new schema
                // are copied.
                DataRow r = ((DataRowView)row.DataBoundItem).Row;
                if (isAllValuesTrue)
                {
                    DataRow dr = t.NewRow();

                    foreach (DataColumn c in t.Columns)
                    {
                        dr[c.ColumnName] = r[c.ColumnName];
                    }
                    t.Rows.Add(dr);
                }
            }
            ShowTmpTable(t);
        }

        private void removeAllFiltersToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TreeViewEventArgs te = new TreeViewEventArgs(treeViewIn.SelectedNode);
            treeViewIn_AfterSelect(sender, te);
        }

        /// <summary>
        /// Builds one column per selected visible column and fills each from row 0 with that
        /// column's sorted distinct non-DBNull values taken from visible grid rows. Columns
        /// therefore have independent lengths: with 3 values in A and 5 in B the table has 5 rows,
        /// and A's last two cells stay empty. The values the user picks then become criteria for
        /// FilterByCells.
        /// </summary>
        private void distinctValuesInColumnToolStripMenuItem_Click(object sender, EventArgs e)
        {
            IEnumerable<DataGridViewColumn> columns = dataGridView.SelectedCells.Cast<DataGridViewCell>().Where(cell => cell.OwningColumn.Visible).Select(cell => cell.OwningColumn).Distinct();
            DataTable t = new DataTable();
            foreach (DataGridViewColumn column in dataGridView.Columns)
            {
                // Iterating the grid's columns keeps the grid's column order rather than the order
                // of selection.
                if (columns.Contains(column))
                {
                    t.Columns.Add(column.Name, column.ValueType);
                }
            }
            foreach (DataGridViewColumn column in columns)
            {
                IEnumerable<object> values = dataGridView.Rows.Cast<DataGridViewRow>().Where(row => row.Visible && row.Cells[column.Index].Value != DBNull.Value).OrderBy(row => row.Cells[column.Index].Value).Select(row => row.Cells[column.Index].Value).Distinct();
                int i = 0;
                foreach (object value in values)
                {

                    DataRow row;
                    if (i < t.Rows.Count)
                    {
                        row = t.Rows[i];
                    }
                    else
                    {
                        row = t.NewRow();
                        t.Rows.Add(row);
                    }
                    row[column.Name] = value;
                    i++;
                }
            }

            DistinctValuesForm f = new DistinctValuesForm(t);
            f.ShowDialog();
            if (f.DialogResult == DialogResult.OK)
            {
                List<DataGridViewCell> cells = new List<DataGridViewCell>();
                // Each picked value is matched to the first grid cell in the same column that
                // holds an equal value, so each criterion is a real grid cell; a value that is not
                // found adds no criterion.
                foreach (DataGridViewCell selectedCell in f.SelectedCells)
                {
                    foreach (DataGridViewRow row in dataGridView.Rows)
                    {
                        if (selectedCell.Value.Equals(row.Cells[selectedCell.OwningColumn.Name].Value))
                        {
                            cells.Add(row.Cells[selectedCell.OwningColumn.Name]);
                            break;
                        }
                    }
                }

                FilterByCells(cells);
            }
        }

        /// <summary>
        /// Select Column needs the selection to span exactly one column; Change Value also needs
        /// that column to be writable and no selected cell to be read-only. The other items keep
        /// their state.
        /// </summary>
        private void cmGrid_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            List<DataGridViewColumn> columns = GetSelectedColumns();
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

        /// <summary>
        /// Distinct owning columns of the selected cells, hidden ones included.
        /// </summary>
        private List<DataGridViewColumn> GetSelectedColumns()
        {
            IEnumerable<DataGridViewColumn> columns = dataGridView.SelectedCells.Cast<DataGridViewCell>().Select(c => c.OwningColumn).Distinct();
            return columns.ToList();
        }

        /// <summary>
        /// Setting DialogResult on a form shown with ShowDialog closes it, and FormClosing still
        /// captures its bounds.
        /// </summary>
        private void btCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Saves the bounds on every close path, so the next instance reopens at the same place and
        /// size.
        /// </summary>
        private void BalancingForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            locationX = Location.X;
            locationY = Location.Y;
            height = this.Height;
            width = this.Width;
        }

        // See, where to display Balancing Form
        private void SetPosition()
        {
            // An X of zero counts as no form having closed yet, so a form closed exactly at X 0
            // reopens at (100, 100) with its designer size.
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

        private void BalancingFormForm_Load(object sender, EventArgs e)
        {
            // Positioning on Load, after the designer size is applied, lets the saved bounds
            // override it.
            SetPosition();
        }

        /// <summary>
        /// Ignores the event data and shows the general component help.
        /// </summary>
        public void OpenHelp(object sender, HelpEventArgs hlpevent)
        {
            ConfigAppDomain.ShowHelp();
        }

    }
}
