namespace Tallenex.Revit.LE.Extentions.InsertElements.ByCategory
{
    partial class InsertElements_Layout
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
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
            this.splitContainerMain = new System.Windows.Forms.SplitContainer();
            this.tableLayoutPanelFormControls = new System.Windows.Forms.TableLayoutPanel();
            this.buttonAdjustView = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.elementBrowser = new Tallenex.Revit.LE.Extentions.Common.Controls.BidBrowser();
            this.elementBrowserSymbols = new Tallenex.Revit.LE.Extentions.Common.Controls.BidBrowser();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerMain)).BeginInit();
            this.splitContainerMain.Panel1.SuspendLayout();
            this.splitContainerMain.Panel2.SuspendLayout();
            this.splitContainerMain.SuspendLayout();
            this.tableLayoutPanelFormControls.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainerMain
            // 
            this.splitContainerMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerMain.Location = new System.Drawing.Point(0, 0);
            this.splitContainerMain.Name = "splitContainerMain";
            this.splitContainerMain.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainerMain.Panel1
            // 
            this.splitContainerMain.Panel1.Controls.Add(this.elementBrowser);
            // 
            // splitContainerMain.Panel2
            // 
            this.splitContainerMain.Panel2.Controls.Add(this.tableLayoutPanelFormControls);
            this.splitContainerMain.Panel2.Controls.Add(this.elementBrowserSymbols);
            this.splitContainerMain.Size = new System.Drawing.Size(894, 483);
            this.splitContainerMain.SplitterDistance = 290;
            this.splitContainerMain.TabIndex = 2;
            // 
            // tableLayoutPanelFormControls
            // 
            this.tableLayoutPanelFormControls.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanelFormControls.AutoSize = true;
            this.tableLayoutPanelFormControls.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanelFormControls.ColumnCount = 3;
            this.tableLayoutPanelFormControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelFormControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelFormControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelFormControls.Controls.Add(this.buttonAdjustView, 0, 0);
            this.tableLayoutPanelFormControls.Controls.Add(this.buttonOK, 1, 0);
            this.tableLayoutPanelFormControls.Controls.Add(this.buttonCancel, 2, 0);
            this.tableLayoutPanelFormControls.Location = new System.Drawing.Point(636, 157);
            this.tableLayoutPanelFormControls.Name = "tableLayoutPanelFormControls";
            this.tableLayoutPanelFormControls.RowCount = 1;
            this.tableLayoutPanelFormControls.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelFormControls.Size = new System.Drawing.Size(258, 29);
            this.tableLayoutPanelFormControls.TabIndex = 38;
            // 
            // buttonAdjustView
            // 
            this.buttonAdjustView.AutoSize = true;
            this.buttonAdjustView.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonAdjustView.Location = new System.Drawing.Point(3, 3);
            this.buttonAdjustView.MinimumSize = new System.Drawing.Size(80, 0);
            this.buttonAdjustView.Name = "buttonAdjustView";
            this.buttonAdjustView.Size = new System.Drawing.Size(80, 23);
            this.buttonAdjustView.TabIndex = 0;
            this.buttonAdjustView.Text = "Adjust View";
            this.buttonAdjustView.UseVisualStyleBackColor = true;
            // 
            // buttonOK
            // 
            this.buttonOK.AutoSize = true;
            this.buttonOK.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonOK.Location = new System.Drawing.Point(89, 3);
            this.buttonOK.MinimumSize = new System.Drawing.Size(80, 0);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(80, 23);
            this.buttonOK.TabIndex = 0;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            this.buttonCancel.AutoSize = true;
            this.buttonCancel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonCancel.Location = new System.Drawing.Point(175, 3);
            this.buttonCancel.MinimumSize = new System.Drawing.Size(80, 0);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(80, 23);
            this.buttonCancel.TabIndex = 0;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // elementBrowser
            // 
            this.elementBrowser.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.elementBrowser.DataTable = null;
            this.elementBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elementBrowser.Location = new System.Drawing.Point(0, 0);
            this.elementBrowser.Name = "elementBrowser";
            this.elementBrowser.Size = new System.Drawing.Size(894, 290);
            this.elementBrowser.TabIndex = 0;
            // 
            // elementBrowserSymbols
            // 
            this.elementBrowserSymbols.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.elementBrowserSymbols.DataTable = null;
            this.elementBrowserSymbols.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elementBrowserSymbols.Location = new System.Drawing.Point(0, 0);
            this.elementBrowserSymbols.Name = "elementBrowserSymbols";
            this.elementBrowserSymbols.Size = new System.Drawing.Size(894, 189);
            this.elementBrowserSymbols.TabIndex = 1;
            // 
            // InsertElements_Layout
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(894, 483);
            this.Controls.Add(this.splitContainerMain);
            this.Name = "InsertElements_Layout";
            this.ShowIcon = false;
            this.Text = "Insert Elements";
            this.splitContainerMain.Panel1.ResumeLayout(false);
            this.splitContainerMain.Panel2.ResumeLayout(false);
            this.splitContainerMain.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerMain)).EndInit();
            this.splitContainerMain.ResumeLayout(false);
            this.tableLayoutPanelFormControls.ResumeLayout(false);
            this.tableLayoutPanelFormControls.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private Common.Controls.BidBrowser elementBrowser;
        private System.Windows.Forms.SplitContainer splitContainerMain;
        public Common.Controls.BidBrowser elementBrowserSymbols;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelFormControls;
        private System.Windows.Forms.Button buttonAdjustView;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
    }
}
