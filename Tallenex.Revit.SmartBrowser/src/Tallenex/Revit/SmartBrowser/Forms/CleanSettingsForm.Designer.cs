namespace Tallenex.Revit.SmartBrowser.Forms
{
    partial class CleanSettingsForm
    {
        private System.ComponentModel.IContainer components = null;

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
            this.checkBoxFillPatterns = new System.Windows.Forms.CheckBox();
            this.checkBoxLinePatterns = new System.Windows.Forms.CheckBox();
            this.buttonOk = new System.Windows.Forms.Button();
            this.checkBoxMaterials = new System.Windows.Forms.CheckBox();
            this.checkBoxSubCategories = new System.Windows.Forms.CheckBox();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.labelSelectPurgeCategories = new System.Windows.Forms.Label();
            this.groupBoxPurgeCategories = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.groupBoxNote = new System.Windows.Forms.GroupBox();
            this.textBoxRemarks = new System.Windows.Forms.TextBox();
            this.groupBoxPurgeCategories.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.groupBoxNote.SuspendLayout();
            this.SuspendLayout();
            // 
            // checkBoxFillPatterns
            // 
            this.checkBoxFillPatterns.AutoSize = true;
            this.checkBoxFillPatterns.Location = new System.Drawing.Point(6, 19);
            this.checkBoxFillPatterns.Name = "checkBoxFillPatterns";
            this.checkBoxFillPatterns.Size = new System.Drawing.Size(80, 17);
            this.checkBoxFillPatterns.TabIndex = 0;
            this.checkBoxFillPatterns.Text = "Fill Patterns";
            this.checkBoxFillPatterns.UseVisualStyleBackColor = true;
            // 
            // checkBoxLinePatterns
            // 
            this.checkBoxLinePatterns.AutoSize = true;
            this.checkBoxLinePatterns.Location = new System.Drawing.Point(6, 43);
            this.checkBoxLinePatterns.Name = "checkBoxLinePatterns";
            this.checkBoxLinePatterns.Size = new System.Drawing.Size(88, 17);
            this.checkBoxLinePatterns.TabIndex = 1;
            this.checkBoxLinePatterns.Text = "Line Patterns";
            this.checkBoxLinePatterns.UseVisualStyleBackColor = true;
            // 
            // buttonOk
            // 
            this.buttonOk.AutoSize = true;
            this.buttonOk.Location = new System.Drawing.Point(3, 3);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(75, 23);
            this.buttonOk.TabIndex = 2;
            this.buttonOk.Text = "OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // checkBoxMaterials
            // 
            this.checkBoxMaterials.AutoSize = true;
            this.checkBoxMaterials.Location = new System.Drawing.Point(6, 67);
            this.checkBoxMaterials.Name = "checkBoxMaterials";
            this.checkBoxMaterials.Size = new System.Drawing.Size(68, 17);
            this.checkBoxMaterials.TabIndex = 3;
            this.checkBoxMaterials.Text = "Materials";
            this.checkBoxMaterials.UseVisualStyleBackColor = true;
            // 
            // checkBoxSubCategories
            // 
            this.checkBoxSubCategories.AutoSize = true;
            this.checkBoxSubCategories.Location = new System.Drawing.Point(6, 90);
            this.checkBoxSubCategories.Name = "checkBoxSubCategories";
            this.checkBoxSubCategories.Size = new System.Drawing.Size(127, 17);
            this.checkBoxSubCategories.TabIndex = 4;
            this.checkBoxSubCategories.Text = "Model SubCategories";
            this.checkBoxSubCategories.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            this.buttonCancel.AutoSize = true;
            this.buttonCancel.Location = new System.Drawing.Point(84, 3);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 5;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // labelSelectPurgeCategories
            // 
            this.labelSelectPurgeCategories.AutoSize = true;
            this.labelSelectPurgeCategories.Location = new System.Drawing.Point(12, 13);
            this.labelSelectPurgeCategories.Name = "labelSelectPurgeCategories";
            this.labelSelectPurgeCategories.Size = new System.Drawing.Size(137, 13);
            this.labelSelectPurgeCategories.TabIndex = 6;
            this.labelSelectPurgeCategories.Text = "Select the objects to purge:";
            // 
            // groupBoxPurgeCategories
            // 
            this.groupBoxPurgeCategories.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxPurgeCategories.AutoSize = true;
            this.groupBoxPurgeCategories.Controls.Add(this.checkBoxFillPatterns);
            this.groupBoxPurgeCategories.Controls.Add(this.checkBoxLinePatterns);
            this.groupBoxPurgeCategories.Controls.Add(this.checkBoxMaterials);
            this.groupBoxPurgeCategories.Controls.Add(this.checkBoxSubCategories);
            this.groupBoxPurgeCategories.Location = new System.Drawing.Point(15, 29);
            this.groupBoxPurgeCategories.Name = "groupBoxPurgeCategories";
            this.groupBoxPurgeCategories.Size = new System.Drawing.Size(267, 126);
            this.groupBoxPurgeCategories.TabIndex = 7;
            this.groupBoxPurgeCategories.TabStop = false;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.buttonOk, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.buttonCancel, 1, 0);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(120, 237);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(162, 29);
            this.tableLayoutPanel1.TabIndex = 8;
            // 
            // groupBoxNote
            // 
            this.groupBoxNote.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxNote.Controls.Add(this.textBoxRemarks);
            this.groupBoxNote.Location = new System.Drawing.Point(15, 162);
            this.groupBoxNote.Name = "groupBoxNote";
            this.groupBoxNote.Size = new System.Drawing.Size(267, 68);
            this.groupBoxNote.TabIndex = 9;
            this.groupBoxNote.TabStop = false;
            this.groupBoxNote.Text = "Remarks";
            // 
            // textBoxRemarks
            // 
            this.textBoxRemarks.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxRemarks.Location = new System.Drawing.Point(3, 16);
            this.textBoxRemarks.Multiline = true;
            this.textBoxRemarks.Name = "textBoxRemarks";
            this.textBoxRemarks.ReadOnly = true;
            this.textBoxRemarks.Size = new System.Drawing.Size(261, 49);
            this.textBoxRemarks.TabIndex = 0;
            // 
            // CleanSettingsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(294, 274);
            this.Controls.Add(this.groupBoxNote);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.groupBoxPurgeCategories);
            this.Controls.Add(this.labelSelectPurgeCategories);
            this.MinimumSize = new System.Drawing.Size(242, 227);
            this.Name = "CleanSettingsForm";
            this.ShowIcon = false;
            this.Text = "Family Purge Settings";
            this.Load += new System.EventHandler(this.CleanSettings_Load);
            this.groupBoxPurgeCategories.ResumeLayout(false);
            this.groupBoxPurgeCategories.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.groupBoxNote.ResumeLayout(false);
            this.groupBoxNote.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.CheckBox checkBoxFillPatterns;
        private System.Windows.Forms.CheckBox checkBoxLinePatterns;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.CheckBox checkBoxMaterials;
        private System.Windows.Forms.CheckBox checkBoxSubCategories;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Label labelSelectPurgeCategories;
        private System.Windows.Forms.GroupBox groupBoxPurgeCategories;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.GroupBox groupBoxNote;
        private System.Windows.Forms.TextBox textBoxRemarks;
    }
}
