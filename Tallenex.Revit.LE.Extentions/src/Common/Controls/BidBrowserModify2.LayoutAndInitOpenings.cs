/*
 * Lays out and initializes a data browser control: a tree panel on the left of a split container,
 * and a grid with a context menu and a button row on the right. InitOpenings and InitCutOpening
 * each append the hidden columns their mode needs to the visible-column list. Each then stores the
 * command data, table, controller, active document and the grouping fields taken from the filter
 * in shared fields, and re-enables the grouping, export, draw and menu controls. Only InitOpenings
 * also sets up persistence and the tree and display controllers, and then rebuilds the tree.
 * InitJoinTable fills ElementRelations with element-to-element pairs, which the three related-row
 * lookups read, so it must run before any of them.
 */
#region Using directives

using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

using I = Autodesk.Revit.DB.IFC;

#endregion // Using directives

namespace Tallenex.Revit.LE.Extentions.Common.Controls
{
    public partial class BidBrowserModify2 : UserControl
    {
        /// <summary>
        /// The tree panel is fixed, so only the grid side grows when the control is resized.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BidBrowserModify2));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanelGrouping = new System.Windows.Forms.TableLayoutPanel();
            this.buttonConfigureGrouping = new System.Windows.Forms.Button();
            this.treeView = new System.Windows.Forms.TreeView();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.dataGridView = new System.Windows.Forms.DataGridView();
            this.cmGrid = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuItemChangeValue = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemDeleteRows = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItemSelectColumn = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemFilterBySelectedData = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemDistinctValues = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemRemoveFilter = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemSort = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItemCopyToClipboard = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItemCreateAssembly = new System.Windows.Forms.ToolStripMenuItem();
            this.tableLayoutPanelButtons = new System.Windows.Forms.TableLayoutPanel();
            this.buttonExport2Excel = new System.Windows.Forms.Button();
            this.buttonDrawTable = new System.Windows.Forms.Button();
            this.btGeneric = new System.Windows.Forms.Button();
            this.btGeneric1 = new System.Windows.Forms.Button();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanelGrouping.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.cmGrid.SuspendLayout();
            this.tableLayoutPanelButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.tableLayoutPanel1);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.tableLayoutPanel3);
            this.splitContainer1.Size = new System.Drawing.Size(774, 371);
            this.splitContainer1.SplitterDistance = 177;
            this.splitContainer1.TabIndex = 0;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanelGrouping, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.treeView, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(177, 371);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // tableLayoutPanelGrouping
            // 
            this.tableLayoutPanelGrouping.AutoSize = true;
            this.tableLayoutPanelGrouping.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanelGrouping.ColumnCount = 1;
            this.tableLayoutPanelGrouping.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelGrouping.Controls.Add(this.buttonConfigureGrouping, 0, 0);
            this.tableLayoutPanelGrouping.Location = new System.Drawing.Point(3, 339);
            this.tableLayoutPanelGrouping.Name = "tableLayoutPanelGrouping";
            this.tableLayoutPanelGrouping.RowCount = 1;
            this.tableLayoutPanelGrouping.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelGrouping.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 29F));
            this.tableLayoutPanelGrouping.Size = new System.Drawing.Size(114, 29);
            this.tableLayoutPanelGrouping.TabIndex = 0;
            // 
            // buttonConfigureGrouping
            // 
            this.buttonConfigureGrouping.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.buttonConfigureGrouping.AutoSize = true;
            this.buttonConfigureGrouping.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonConfigureGrouping.Location = new System.Drawing.Point(3, 3);
            this.buttonConfigureGrouping.Name = "buttonConfigureGrouping";
            this.buttonConfigureGrouping.Size = new System.Drawing.Size(108, 23);
            this.buttonConfigureGrouping.TabIndex = 0;
            this.buttonConfigureGrouping.Text = "Configure Grouping";
            this.buttonConfigureGrouping.UseVisualStyleBackColor = true;
            this.buttonConfigureGrouping.Click += new System.EventHandler(this.buttonConfigureGrouping_Click);
            // 
            // treeView
            // 
            this.treeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView.HideSelection = false;
            this.treeView.Location = new System.Drawing.Point(3, 3);
            this.treeView.Name = "treeView";
            this.treeView.Size = new System.Drawing.Size(171, 330);
            this.treeView.TabIndex = 1;
            this.treeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterSelect);
            this.treeView.MouseClick += new System.Windows.Forms.MouseEventHandler(this.treeView_MouseClick);
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.ColumnCount = 1;
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel3.Controls.Add(this.dataGridView, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.tableLayoutPanelButtons, 0, 1);
            this.tableLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel3.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 2;
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel3.Size = new System.Drawing.Size(593, 371);
            this.tableLayoutPanel3.TabIndex = 0;
            // 
            // dataGridView
            // 
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView.ContextMenuStrip = this.cmGrid;
            this.dataGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView.Location = new System.Drawing.Point(3, 3);
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.Size = new System.Drawing.Size(587, 330);
            this.dataGridView.TabIndex = 1;
            this.dataGridView.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_CellValueChanged);
            this.dataGridView.ColumnHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_ColumnHeaderMouseClick);
            this.dataGridView.ColumnWidthChanged += new System.Windows.Forms.DataGridViewColumnEventHandler(this.dataGridView_ColumnWidthChanged);
            this.dataGridView.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dataGridView_DataError);
            this.dataGridView.Sorted += new System.EventHandler(this.dataGridView_Sorted);
            this.dataGridView.UserDeletingRow += new System.Windows.Forms.DataGridViewRowCancelEventHandler(this.dataGridView_UserDeletingRow);
            // 
            // cmGrid
            // 
            this.cmGrid.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemChangeValue,
            this.menuItemDeleteRows,
            this.toolStripSeparator1,
            this.menuItemSelectColumn,
            this.menuItemFilterBySelectedData,
            this.menuItemDistinctValues,
            this.menuItemRemoveFilter,
            this.menuItemSort,
            this.toolStripSeparator2,
            this.menuItemCopyToClipboard,
            this.toolStripSeparator3,
            this.menuItemCreateAssembly});
            this.cmGrid.Name = "cmGrid";
            this.cmGrid.Size = new System.Drawing.Size(196, 220);
            this.cmGrid.Opening += new System.ComponentModel.CancelEventHandler(this.cmGrid_Opening);
            // 
            // menuItemChangeValue
            // 
            this.menuItemChangeValue.Name = "menuItemChangeValue";
            this.menuItemChangeValue.Size = new System.Drawing.Size(195, 22);
            this.menuItemChangeValue.Text = "Change Value";
            this.menuItemChangeValue.Click += new System.EventHandler(this.miChangeValue_Click);
            // 
            // menuItemDeleteRows
            // 
            this.menuItemDeleteRows.Name = "menuItemDeleteRows";
            this.menuItemDeleteRows.Size = new System.Drawing.Size(195, 22);
            this.menuItemDeleteRows.Text = "Delete Selected Elements";
            this.menuItemDeleteRows.Click += new System.EventHandler(this.miDeleteRows_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(192, 6);
            // 
            // menuItemSelectColumn
            // 
            this.menuItemSelectColumn.Name = "menuItemSelectColumn";
            this.menuItemSelectColumn.Size = new System.Drawing.Size(195, 22);
            this.menuItemSelectColumn.Text = "Select Column";
            this.menuItemSelectColumn.Click += new System.EventHandler(this.miSelectColumn_Click);
            // 
            // menuItemFilterBySelectedData
            // 
            this.menuItemFilterBySelectedData.Name = "menuItemFilterBySelectedData";
            this.menuItemFilterBySelectedData.Size = new System.Drawing.Size(195, 22);
            this.menuItemFilterBySelectedData.Text = "Filter by Selected Data";
            this.menuItemFilterBySelectedData.Click += new System.EventHandler(this.miFilterBySelectedData_Click);
            // 
            // menuItemDistinctValues
            // 
            this.menuItemDistinctValues.Name = "menuItemDistinctValues";
            this.menuItemDistinctValues.Size = new System.Drawing.Size(195, 22);
            this.menuItemDistinctValues.Text = "Distinct Values in Column";
            this.menuItemDistinctValues.Click += new System.EventHandler(this.miDistinctValues_Click);
            // 
            // menuItemRemoveFilter
            // 
            this.menuItemRemoveFilter.Name = "menuItemRemoveFilter";
            this.menuItemRemoveFilter.Size = new System.Drawing.Size(195, 22);
            this.menuItemRemoveFilter.Text = "Remove All Filters";
            this.menuItemRemoveFilter.Click += new System.EventHandler(this.miRemoveFilter_Click);
            // 
            // menuItemSort
            // 
            this.menuItemSort.Name = "menuItemSort";
            this.menuItemSort.Size = new System.Drawing.Size(195, 22);
            this.menuItemSort.Text = "Sort";
            this.menuItemSort.Click += new System.EventHandler(this.miSort_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(192, 6);
            // 
            // menuItemCopyToClipboard
            // 
            this.menuItemCopyToClipboard.Name = "menuItemCopyToClipboard";
            this.menuItemCopyToClipboard.Size = new System.Drawing.Size(195, 22);
            this.menuItemCopyToClipboard.Text = "Copy to Clipboard";
            this.menuItemCopyToClipboard.Click += new System.EventHandler(this.miCopyToClipboard_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(192, 6);
            // 
            // menuItemCreateAssembly
            // 
            this.menuItemCreateAssembly.Name = "menuItemCreateAssembly";
            this.menuItemCreateAssembly.Size = new System.Drawing.Size(195, 22);
            this.menuItemCreateAssembly.Text = "Create Assembly";
            this.menuItemCreateAssembly.Visible = false;
            this.menuItemCreateAssembly.Click += new System.EventHandler(this.menuItemCreateAssembly_Click);
            // 
            // tableLayoutPanelButtons
            // 
            this.tableLayoutPanelButtons.AutoSize = true;
            this.tableLayoutPanelButtons.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanelButtons.ColumnCount = 5;
            this.tableLayoutPanelButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelButtons.Controls.Add(this.buttonExport2Excel, 0, 0);
            this.tableLayoutPanelButtons.Controls.Add(this.buttonDrawTable, 1, 0);
            this.tableLayoutPanelButtons.Controls.Add(this.btGeneric, 2, 0);
            this.tableLayoutPanelButtons.Controls.Add(this.btGeneric1, 3, 0);
            this.tableLayoutPanelButtons.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelButtons.Location = new System.Drawing.Point(3, 339);
            this.tableLayoutPanelButtons.Name = "tableLayoutPanelButtons";
            this.tableLayoutPanelButtons.RowCount = 1;
            this.tableLayoutPanelButtons.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelButtons.Size = new System.Drawing.Size(587, 29);
            this.tableLayoutPanelButtons.TabIndex = 0;
            // 
            // buttonExport2Excel
            // 
            this.buttonExport2Excel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.buttonExport2Excel.AutoSize = true;
            this.buttonExport2Excel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonExport2Excel.Location = new System.Drawing.Point(3, 3);
            this.buttonExport2Excel.Name = "buttonExport2Excel";
            this.buttonExport2Excel.Size = new System.Drawing.Size(88, 23);
            this.buttonExport2Excel.TabIndex = 0;
            this.buttonExport2Excel.Text = "Export to Excel";
            this.buttonExport2Excel.UseVisualStyleBackColor = true;
            this.buttonExport2Excel.Click += new System.EventHandler(this.buttonExport2Excel_Click);
            // 
            // buttonDrawTable
            // 
            this.buttonDrawTable.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.buttonDrawTable.AutoSize = true;
            this.buttonDrawTable.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonDrawTable.Location = new System.Drawing.Point(97, 3);
            this.buttonDrawTable.Name = "buttonDrawTable";
            this.buttonDrawTable.Size = new System.Drawing.Size(72, 23);
            this.buttonDrawTable.TabIndex = 0;
            this.buttonDrawTable.Text = "Draw Table";
            this.buttonDrawTable.UseVisualStyleBackColor = true;
            this.buttonDrawTable.Click += new System.EventHandler(this.buttonDrawTable_Click);
            // 
            // btGeneric
            // 
            this.btGeneric.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.btGeneric.AutoSize = true;
            this.btGeneric.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btGeneric.Location = new System.Drawing.Point(175, 3);
            this.btGeneric.Name = "btGeneric";
            this.btGeneric.Size = new System.Drawing.Size(54, 23);
            this.btGeneric.TabIndex = 1;
            this.btGeneric.Text = "Generic";
            this.btGeneric.UseVisualStyleBackColor = true;
            this.btGeneric.Visible = false;
            // 
            // btGeneric1
            // 
            this.btGeneric1.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.btGeneric1.AutoSize = true;
            this.btGeneric1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btGeneric1.Location = new System.Drawing.Point(235, 3);
            this.btGeneric1.Name = "btGeneric1";
            this.btGeneric1.Size = new System.Drawing.Size(60, 23);
            this.btGeneric1.TabIndex = 1;
            this.btGeneric1.Text = "Generic1";
            this.btGeneric1.UseVisualStyleBackColor = true;
            this.btGeneric1.Visible = false;
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "1x1-pixel.png");
            this.imageList.Images.SetKeyName(1, "opening.PNG");
            this.imageList.Images.SetKeyName(2, "window.PNG");
            // 
            // BidBrowserModify2
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Name = "BidBrowserModify2";
            this.Size = new System.Drawing.Size(774, 371);
            this.Load += new System.EventHandler(this.BidBrowser_Load);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanelGrouping.ResumeLayout(false);
            this.tableLayoutPanelGrouping.PerformLayout();
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.cmGrid.ResumeLayout(false);
            this.tableLayoutPanelButtons.ResumeLayout(false);
            this.tableLayoutPanelButtons.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Appends six required columns to the visible list, then sets up shared state in the order
        /// the tree rebuild at the end depends on.
        /// </summary>
        public void InitOpenings(ExternalCommandData commandData, DataTable dataTable, List<string> visibleColumns, BidBrowserControler controler, Document currentDocument, List<LinkedDocumentInformation> SelectedLinkedDocumentInformationData )
        {
            // The this. prefix is needed because the parameter has the same name as the member it
            // is stored in.
            this.SelectedLinkedDocumentInformationData = SelectedLinkedDocumentInformationData;

            // A null list is replaced rather than rejected. A non-null list is the caller's own
            // and gets the required columns appended to it.
            if (visibleColumns == null)
            {
                visibleColumns = new List<string>();
            }

            // Each required column is added only when missing, so calling this again does not
            // create duplicates.
            if (!visibleColumns.Contains(UNIQUEID))
            {
                visibleColumns.Add(UNIQUEID);
            }

            if( !visibleColumns.Contains( "OpeningInfo" ) )
            { visibleColumns.Add( "OpeningInfo" ); }

            if( !visibleColumns.Contains( GlobalConstantsBid.AGARowVisible_ParameterName ) )
            { visibleColumns.Add( GlobalConstantsBid.AGARowVisible_ParameterName ); }

            if( !visibleColumns.Contains( "PelreLiaHasWHParam" ) )
            { visibleColumns.Add( "PelreLiaHasWHParam" ); }

            if( !visibleColumns.Contains( GlobalConstantsBid.VIRTUAL_ROW ) )
            { visibleColumns.Add( GlobalConstantsBid.VIRTUAL_ROW ); }

            if (!visibleColumns.Contains(Tallenex.Revit.LE.Extentions.Common.Openings.GlobalParametersOpenings.ChangeTypeOpeningFiledName))
            {
                visibleColumns.Add(Tallenex.Revit.LE.Extentions.Common.Openings.GlobalParametersOpenings.ChangeTypeOpeningFiledName);
            }

            // The caller's list object itself is kept, not a copy, so later changes the caller
            // makes to that list show up here too.
            this._visibleColumns = visibleColumns;
            this._dataTable = dataTable;
            this._commandData = commandData;
            this._controler = controler;
            // The working document always comes from the active UI document; currentDocument is
            // passed only to the persistence init below.
            this._document = _commandData.Application.ActiveUIDocument.Document;
            // A new UIDocument wrapper is built from the document rather than reusing the
            // ActiveUIDocument instance.
            this._uidoc = new UIDocument(_document);
            // GetFilter must run first because _filter is read on the next line.
            _controler.GetFilter(out _filter, out _filterSelected);
            // The grouping fields come from the filter's serialized selection and replace any
            // fields set by an earlier call.
            this._groupFields = _filter.DeserializeSelected().Fields;

            buttonConfigureGrouping.Enabled = true;
            buttonExport2Excel.Enabled = true;
            buttonDrawTable.Enabled = true;
            cmGrid.Enabled = true;

            // Persistence is built from currentDocument, while _document above comes from the
            // active UI document, so the two can refer to different documents if the caller passes
            // another one.
            _openingsPersistance = Common.Openings.OpeningsProjectInfoPersistence.Init( currentDocument, true );

            // An existing controller keeps its kind, normal or reverse, and is only pointed back
            // at this control. Any other controller type is left as it is.
            if( treeViewController == null )
            {
                // With no controller yet, a normal openings tree controller is created.
                Modify2.Controllers.OpeningsTreeView lController;
                lController = new Modify2.Controllers.OpeningsTreeView( );
                lController.bidBrowser = this;
                this.treeViewController = lController;
            }
            else if( treeViewController is Modify2.Controllers.OpeningsTreeView )
            {
                // The cast cannot fail here because the is check above has already matched this
                // type.
                Modify2.Controllers.OpeningsTreeView lController;
                lController = treeViewController as Modify2.Controllers.OpeningsTreeView;
                lController.bidBrowser = this;
                this.treeViewController = lController;
            }
            else if( treeViewController is Modify2.Controllers.OpeningsTreeViewReverse )
            {
                Modify2.Controllers.OpeningsTreeViewReverse lController;
                lController = treeViewController as Modify2.Controllers.OpeningsTreeViewReverse;
                lController.bidBrowser = this;
                this.treeViewController = lController;
            }

            // Unlike the tree controller, the display controller is created anew on each call, so
            // any earlier one and its settings are dropped.
            _displayDTController = new Modify2.Controllers.ShowDataTableOpenings( );
            ( _displayDTController as Modify2.Controllers.ShowDataTableOpenings ).showHostRows = true;

            // Runs last because the tree build needs the table, filter, groups and controllers set
            // above.
            UpdateTree();
        }

        /// <summary>
        /// Sets up the same shared state as InitOpenings, with nine required columns instead of
        /// six, but leaves the linked document list, persistence and both controllers as they are.
        /// </summary>
        public void InitCutOpening(ExternalCommandData commandData, DataTable dataTable, List<string> visibleColumns, BidBrowserControler controler, Document currentDocument )
        {
            // Unlike InitOpenings, there is no null check here, so visibleColumns must not be
            // null. This method also does not rebuild the tree.
            this._visibleColumns = visibleColumns;

            // VIRTUAL_ROW here is the unqualified member in scope, not the GlobalConstantsBid
            // constant used in InitOpenings.
            if( !_visibleColumns.Contains( VIRTUAL_ROW ) )
            { _visibleColumns.Add( VIRTUAL_ROW ); }

            if( !_visibleColumns.Contains( GlobalConstantsBid.AGARowVisible_ParameterName ) )
            { _visibleColumns.Add( GlobalConstantsBid.AGARowVisible_ParameterName ); }

            if( !_visibleColumns.Contains( UNIQUEID ) )
            { _visibleColumns.Add( UNIQUEID ); }
            
            if( !_visibleColumns.Contains( "COPseudoUID" ) )
            { _visibleColumns.Add( "COPseudoUID" ); }

            if( !_visibleColumns.Contains( "PelreLiaElementPair" ) )
            { _visibleColumns.Add( "PelreLiaElementPair" ); }

            if( !_visibleColumns.Contains( "PelreLiaCutOut" ) )
            { _visibleColumns.Add( "PelreLiaCutOut" ); }

            if( !_visibleColumns.Contains( GlobalConstantsBid.AGAElementHIDParameters_ParameterName ) )
            { _visibleColumns.Add( GlobalConstantsBid.AGAElementHIDParameters_ParameterName ); }

            if( !_visibleColumns.Contains( GlobalConstantsBid.AGAElementHid_ParameterName ) )
            { _visibleColumns.Add( GlobalConstantsBid.AGAElementHid_ParameterName ); }

            if( !_visibleColumns.Contains( GlobalConstantsBid.AGAElementHID_All_Parameters_ParameterName ) )
            { _visibleColumns.Add( GlobalConstantsBid.AGAElementHID_All_Parameters_ParameterName ); }

            this._dataTable = dataTable;
            this._commandData = commandData;
            this._controler = controler;
            // As in InitOpenings, the document comes from the active UI document; the
            // currentDocument parameter is not read anywhere in this method.
            this._document = _commandData.Application.ActiveUIDocument.Document;
            this._uidoc = new UIDocument(_document);
            _controler.GetFilter(out _filter, out _filterSelected);
            this._groupFields = _filter.DeserializeSelected().Fields;

            buttonConfigureGrouping.Enabled = true;
            buttonExport2Excel.Enabled = true;
            buttonDrawTable.Enabled = true;
            cmGrid.Enabled = true;
        }

        /// <summary>
        /// Rebuilds the relation table from scratch on each call. Duplicate pairs are kept as
        /// separate rows.
        /// </summary>
        public void InitJoinTable( List< Tuple< ElementInfoCS, DataRow > > dTuples )
        {
            // Assigning a new table drops every pair from an earlier call.
            ElementRelations = new DataTable();
            // Columns added with only a name default to the string type, which the lookups below
            // rely on when they compare values.
            ElementRelations.Columns.Add("ElementID");
            ElementRelations.Columns.Add("JoinsToElementID");

            // A null dTuples throws here, because the foreach sits outside the try.
            foreach (Tuple<ElementInfoCS, DataRow> tuple in dTuples)
            {
                try
                {
                    // Throws when the element cannot be reached or the row has no OpeningCutsUID
                    // column; the catch below then skips that pair.
                    ElementRelations.Rows.Add(tuple.Item1.Element.UniqueId, tuple.Item2["OpeningCutsUID"]);

                    // Each row is marked unchanged as soon as it is added, so the table never
                    // carries pending changes.
                    ElementRelations.AcceptChanges();
                }
                catch
                {
                    // The element does not exits in this file.
                }
            }
        }

        /// <summary>
        /// Only the first relation whose ElementID matches is used, so an element with several join
        /// rows yields just the grid rows for its first partner. Returns an empty list when nothing
        /// matches.
        /// </summary>
        public List<DataRow> GetRelatedRows(string UniqueId, DataTable dt)
        {
            // ElementRelations is read without a null check, so InitJoinTable must have run first.
            foreach (DataRow drRel in ElementRelations.Rows)
            {
                if (UniqueId == drRel["ElementID"].ToString())
                {
                    // ToList runs the query before the early return, so the caller gets a finished
                    // list. A DBNull partner becomes an empty string and so never matches a row
                    // whose UNIQUEID is null.
                    return (from row in dt.AsEnumerable()
                            where drRel["JoinsToElementID"].ToString() == row.Field<string>(UNIQUEID)
                            select row).ToList<DataRow>();
                }
            }
            return new List<DataRow>();
        }

        /// <summary>
        /// Performs the same first-match lookup as GetRelatedRows and gives the same result for the
        /// same inputs.
        /// </summary>
        public List<DataRow> GetRelatedRowsREFACTORED( string UniqueId, DataTable dt )
        {
            foreach( DataRow drRel in ElementRelations.Rows )
            {
                if( UniqueId == drRel[ "ElementID" ].ToString( ) )
                {
                    return ( from row in dt.AsEnumerable( )
                             where drRel[ "JoinsToElementID" ].ToString( ) == row.Field <string>( UNIQUEID )
                             select row ).ToList<DataRow>( );
                }
            }
            return new List<DataRow>( );
        }

        /// <summary>
        /// Collects grid rows for every relation of the element, in the order the relations were
        /// added. For example, if element A has rows (A, B) and (A, C), this returns the grid rows
        /// whose UNIQUEID is B, then those for C.
        /// </summary>
        public List<DataRow> GetRelatedRowsFormJoinsTo( string UniqueId, DataTable dt )
        {
            // The rows variable is reassigned for each relation, and its deferred query is run by
            // ToList before the loop moves on.
            IEnumerable<DataRow> rows;
            List<DataRow> returnVal = new List<DataRow>( );
            // The columns were added without a type, so they hold strings and Field<string> reads
            // them without a cast error.
            IEnumerable<DataRow> relations = ElementRelations.AsEnumerable( )
                .Where( row => row.Field<string>( "ElementID" ) == UniqueId );
            // Because InitJoinTable keeps duplicate pairs, a repeated (A, B) pair adds the grid
            // rows for B twice.
            foreach( DataRow drRel in relations )
            {
                rows = dt.AsEnumerable()
                            .Where(row => drRel["JoinsToElementID"].ToString() == row.Field<string>(UNIQUEID));

                returnVal.AddRange( rows.ToList( ) );
            }

            // The list is empty when the element has no relations or when no partner matches a
            // grid row.
            return returnVal;
        }
    }
}
