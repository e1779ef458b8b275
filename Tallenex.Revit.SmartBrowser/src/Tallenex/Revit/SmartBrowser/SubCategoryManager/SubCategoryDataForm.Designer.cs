namespace Tallenex.Revit.SmartBrowser.SubCategoryManager
{
    partial class SubCategoryDataForm
    {
        /// <summary> Required designer variable. </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> Clean up any resources being used. </summary>
        /// <param name="disposing"> true if managed resources should be disposed; otherwise, false. </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.menuItemFile = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemOpenTemplateDirectory = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemOpen = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemSave = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemSaveView = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemAdd = new System.Windows.Forms.ToolStripMenuItem();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.labelNumberOfElements = new System.Windows.Forms.Label();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.buttonCreateSubcategories = new System.Windows.Forms.Button();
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
            this.menuItemFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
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
            this.menuItemOpenTemplateDirectory.Name = "menuItemOpenTemplateDirectory";
            this.menuItemOpenTemplateDirectory.Size = new System.Drawing.Size(203, 22);
            this.menuItemOpenTemplateDirectory.Text = "Open template directory...";
            this.menuItemOpenTemplateDirectory.Click += new System.EventHandler(this.miOpenTemplateDirectory_Click);
            // 
            // menuItemOpen
            // 
            this.menuItemOpen.Name = "menuItemOpen";
            this.menuItemOpen.Size = new System.Drawing.Size(203, 22);
            this.menuItemOpen.Text = "Open...";
            this.menuItemOpen.Click += new System.EventHandler(this.miOpen_Click);
            // 
            // menuItemSave
            // 
            this.menuItemSave.Enabled = false;
            this.menuItemSave.Name = "menuItemSave";
            this.menuItemSave.Size = new System.Drawing.Size(203, 22);
            this.menuItemSave.Text = "Save As...";
            this.menuItemSave.Click += new System.EventHandler(this.miSave_Click);
            // 
            // menuItemSaveView
            // 
            this.menuItemSaveView.Enabled = false;
            this.menuItemSaveView.Name = "menuItemSaveView";
            this.menuItemSaveView.Size = new System.Drawing.Size(203, 22);
            this.menuItemSaveView.Text = "Save Current View As...";
            this.menuItemSaveView.Click += new System.EventHandler(this.miSaveView_Click);
            // 
            // menuItemAdd
            // 
            this.menuItemAdd.Enabled = false;
            this.menuItemAdd.Name = "menuItemAdd";
            this.menuItemAdd.Size = new System.Drawing.Size(203, 22);
            this.menuItemAdd.Text = "Add File...";
            this.menuItemAdd.Click += new System.EventHandler(this.miAdd_Click);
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
            this.buttonOK.Click += new System.EventHandler(this.btOK_Click);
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
            this.buttonCancel.Click += new System.EventHandler(this.btCancel_Click);
            // 
            // labelNumberOfElements
            // 
            this.labelNumberOfElements.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelNumberOfElements.AutoSize = true;
            this.labelNumberOfElements.Location = new System.Drawing.Point(3, 5);
            this.labelNumberOfElements.Margin = new System.Windows.Forms.Padding(3);
            this.labelNumberOfElements.Name = "labelNumberOfElements";
            this.labelNumberOfElements.Padding = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.labelNumberOfElements.Size = new System.Drawing.Size(101, 16);
            this.labelNumberOfElements.TabIndex = 2;
            this.labelNumberOfElements.Text = "Number of elements";
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.tableLayoutPanel2.AutoSize = true;
            this.tableLayoutPanel2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel2.ColumnCount = 3;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.Controls.Add(this.buttonCancel, 2, 0);
            this.tableLayoutPanel2.Controls.Add(this.buttonOK, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.buttonCreateSubcategories, 0, 0);
            this.tableLayoutPanel2.Location = new System.Drawing.Point(291, 3);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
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
            this.bidBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.bidBrowser.Location = new System.Drawing.Point(8, 59);
            this.bidBrowser.tableLayoutPanel4.Controls.Add(this.tableLayoutPanel2, 4, 0);
            this.bidBrowser.Margin = new System.Windows.Forms.Padding(8, 3, 8, 3);
            this.bidBrowser.Name = "bidBrowser";
            this.bidBrowser.Size = new System.Drawing.Size(779, 343);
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
            this.splitContainer1.Size = new System.Drawing.Size(779, 26);
            this.splitContainer1.SplitterDistance = 176;
            this.splitContainer1.TabIndex = 6;
            // 
            // checkBoxShowAllCategories
            // 
            this.checkBoxShowAllCategories.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.checkBoxShowAllCategories.AutoSize = true;
            this.checkBoxShowAllCategories.Checked = true;
            this.checkBoxShowAllCategories.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxShowAllCategories.Location = new System.Drawing.Point(3, 6);
            this.checkBoxShowAllCategories.Name = "checkBoxShowAllCategories";
            this.checkBoxShowAllCategories.Size = new System.Drawing.Size(120, 17);
            this.checkBoxShowAllCategories.TabIndex = 0;
            this.checkBoxShowAllCategories.Text = "Show All Categories";
            this.checkBoxShowAllCategories.UseVisualStyleBackColor = true;
            this.checkBoxShowAllCategories.Click += new System.EventHandler(this.checkBoxShowAllCategories_Click);
            // 
            // tableLayoutPanelMain
            // 
            this.tableLayoutPanelMain.ColumnCount = 1;
            this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelMain.Controls.Add(this.bidBrowser, 0, 2);
            this.tableLayoutPanelMain.Controls.Add(this.splitContainer1, 0, 1);
            this.tableLayoutPanelMain.Controls.Add(this.menuStrip, 0, 0);
            this.tableLayoutPanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelMain.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
            this.tableLayoutPanelMain.RowCount = 3;
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelMain.Size = new System.Drawing.Size(795, 405);
            this.tableLayoutPanelMain.TabIndex = 7;
            // 
            // menuStrip
            // 
            this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemFile});
            this.menuStrip.Location = new System.Drawing.Point(0, 0);
            this.menuStrip.Name = "menuStrip";
            this.menuStrip.Size = new System.Drawing.Size(795, 24);
            this.menuStrip.TabIndex = 7;
            this.menuStrip.Text = "menuStrip";
            // 
            // SubCategoryDataForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(795, 405);
            this.Controls.Add(this.tableLayoutPanelMain);
            this.MinimumSize = new System.Drawing.Size(215, 125);
            this.Name = "SubCategoryDataForm";
            this.ShowIcon = false;
            this.Text = "Create SubCategory";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SubCategoryDataForm_FormClosing);
            this.Load += new System.EventHandler(this.SubCategoryDataForm_Load);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.OpenHelp);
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

        #endregion

        private Tallenex.Revit.LE.Extentions.Common.Controls.BidBrowser bidBrowser;
        private System.Windows.Forms.ToolStripMenuItem menuItemFile;
        private System.Windows.Forms.ToolStripMenuItem menuItemOpen;
        private System.Windows.Forms.ToolStripMenuItem menuItemSave;
        private System.Windows.Forms.ToolStripMenuItem menuItemAdd;
        private System.Windows.Forms.ToolStripMenuItem menuItemSaveView;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.ToolStripMenuItem menuItemOpenTemplateDirectory;
        private System.Windows.Forms.Label labelNumberOfElements;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Button buttonCreateSubcategories;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.CheckBox checkBoxShowAllCategories;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelMain;
        private System.Windows.Forms.MenuStrip menuStrip;
    }
}
