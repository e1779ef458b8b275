namespace Tallenex.Revit.LorroZo.UniformatClasificationReader.Forms
{
    partial class FormCCSSpaceFunctionClassification
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        ///  Clean up any resources being used.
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
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanelSuper = new System.Windows.Forms.TableLayoutPanel();
            this.bidBrowser = new Tallenex.Revit.LorroZo.UniformatClasificationReader.BidBrowserController.Bidbrowser2CCSS();
            this.treeSearch = new Tallenex.Revit.LorroZo.UniformatClasificationReader.Controls.TreeSearchText();
            this.tableLayoutPanelOKCancel = new System.Windows.Forms.TableLayoutPanel();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.tableLayoutPanelSuper.SuspendLayout();
            this.tableLayoutPanelOKCancel.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanelSuper
            // 
            this.tableLayoutPanelSuper.AutoSize = true;
            this.tableLayoutPanelSuper.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanelSuper.ColumnCount = 1;
            this.tableLayoutPanelSuper.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelSuper.Controls.Add(this.treeSearch, 0, 0);
            this.tableLayoutPanelSuper.Controls.Add(this.bidBrowser, 0, 1);
            this.tableLayoutPanelSuper.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelSuper.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelSuper.Name = "tableLayoutPanelSuper";
            this.tableLayoutPanelSuper.RowCount = 2;
            this.tableLayoutPanelSuper.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelSuper.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelSuper.Size = new System.Drawing.Size(764, 405);
            this.tableLayoutPanelSuper.TabIndex = 0;
            // 
            // treeSearch
            // 
            this.treeSearch.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.treeSearch.Location = new System.Drawing.Point(6, 3);
            this.treeSearch.Margin = new System.Windows.Forms.Padding(6, 3, 3, 3);
            this.treeSearch.Name = "treeSearch";
            this.treeSearch.Size = new System.Drawing.Size(200, 21);
            this.treeSearch.TabIndex = 2;
            // 
            // bidBrowser
            // 
            this.bidBrowser.DataTable = null;
            this.bidBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.bidBrowser.Location = new System.Drawing.Point(3, 3);
            this.bidBrowser.Name = "bidBrowser";
            this.bidBrowser.Size = new System.Drawing.Size(758, 399);
            this.bidBrowser.TabIndex = 0;
            this.bidBrowser.tableLayoutPanelButtons.Controls.Add(this.tableLayoutPanelOKCancel, 5, 0);
            // 
            // tableLayoutPanelOKCancel
            // 
            this.tableLayoutPanelOKCancel.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.tableLayoutPanelOKCancel.AutoSize = true;
            this.tableLayoutPanelOKCancel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanelOKCancel.ColumnCount = 2;
            this.tableLayoutPanelOKCancel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelOKCancel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelOKCancel.Controls.Add(this.buttonOK, 0, 0);
            this.tableLayoutPanelOKCancel.Controls.Add(this.buttonCancel, 1, 0);
            this.tableLayoutPanelOKCancel.Location = new System.Drawing.Point(585, 371);
            this.tableLayoutPanelOKCancel.Name = "tableLayoutPanelOKCancel";
            this.tableLayoutPanelOKCancel.Padding = new System.Windows.Forms.Padding(0, 0, 6, 0);
            this.tableLayoutPanelOKCancel.RowCount = 1;
            this.tableLayoutPanelOKCancel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelOKCancel.Size = new System.Drawing.Size(172, 29);
            this.tableLayoutPanelOKCancel.TabIndex = 1;
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.buttonOK.AutoSize = true;
            this.buttonOK.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonOK.Location = new System.Drawing.Point(3, 3);
            this.buttonOK.MinimumSize = new System.Drawing.Size(80, 23);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(80, 23);
            this.buttonOK.TabIndex = 0;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.buttonCancel.AutoSize = true;
            this.buttonCancel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonCancel.Location = new System.Drawing.Point(89, 3);
            this.buttonCancel.MinimumSize = new System.Drawing.Size(80, 23);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(80, 23);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // FormCCSSpaceFunctionClassification
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 405);
            this.Controls.Add(this.tableLayoutPanelSuper);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormCCSSpaceFunctionClassification_FormClosing);
            this.Name = "FormCCSSpaceFunctionClassification";
            this.ShowIcon = false;
            this.Text = "CCS Space Function Classification";
            this.Load += new System.EventHandler(this.FormCCSSpaceFunctionClassification_Load);
            this.Shown += new System.EventHandler(this.FormCCSSpaceFunctionClassification_Shown);
            this.tableLayoutPanelSuper.ResumeLayout(false);
            this.tableLayoutPanelOKCancel.ResumeLayout(false);
            this.tableLayoutPanelOKCancel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelSuper;
        private UniformatClasificationReader.BidBrowserController.Bidbrowser2CCSS bidBrowser;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelOKCancel;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private UniformatClasificationReader.Controls.TreeSearchText treeSearch;
    }
}
