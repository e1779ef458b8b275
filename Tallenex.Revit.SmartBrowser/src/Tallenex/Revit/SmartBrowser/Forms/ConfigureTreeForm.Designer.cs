namespace Tallenex.Revit.SmartBrowser.Forms
{
    partial class ConfigureTreeForm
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
            this.btOK = new System.Windows.Forms.Button();
            this.btMoveDown = new System.Windows.Forms.Button();
            this.bottomnPanel = new System.Windows.Forms.Panel();
            this.btMoveUp = new System.Windows.Forms.Button();
            this.listViewFields = new System.Windows.Forms.ListView();
            this.bottomnPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // btOK
            // 
            this.btOK.Location = new System.Drawing.Point(3, 32);
            this.btOK.Name = "btOK";
            this.btOK.Size = new System.Drawing.Size(153, 23);
            this.btOK.TabIndex = 0;
            this.btOK.Text = "OK";
            this.btOK.UseVisualStyleBackColor = true;
            this.btOK.Click += new System.EventHandler(this.btOK_Click);
            // 
            // btMoveDown
            // 
            this.btMoveDown.Location = new System.Drawing.Point(81, 3);
            this.btMoveDown.Name = "btMoveDown";
            this.btMoveDown.Size = new System.Drawing.Size(75, 23);
            this.btMoveDown.TabIndex = 0;
            this.btMoveDown.Text = "Move Down";
            this.btMoveDown.UseVisualStyleBackColor = true;
            this.btMoveDown.Click += new System.EventHandler(this.btMoveDown_Click);
            // 
            // bottomnPanel
            // 
            this.bottomnPanel.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.bottomnPanel.Controls.Add(this.btOK);
            this.bottomnPanel.Controls.Add(this.btMoveDown);
            this.bottomnPanel.Controls.Add(this.btMoveUp);
            this.bottomnPanel.Location = new System.Drawing.Point(23, 181);
            this.bottomnPanel.Name = "bottomnPanel";
            this.bottomnPanel.Size = new System.Drawing.Size(160, 60);
            this.bottomnPanel.TabIndex = 7;
            // 
            // btMoveUp
            // 
            this.btMoveUp.Location = new System.Drawing.Point(0, 3);
            this.btMoveUp.Name = "btMoveUp";
            this.btMoveUp.Size = new System.Drawing.Size(75, 23);
            this.btMoveUp.TabIndex = 0;
            this.btMoveUp.Text = "Move Up";
            this.btMoveUp.UseVisualStyleBackColor = true;
            this.btMoveUp.Click += new System.EventHandler(this.btMoveUp_Click);
            // 
            // listViewFields
            // 
            this.listViewFields.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.listViewFields.CheckBoxes = true;
            this.listViewFields.FullRowSelect = true;
            this.listViewFields.HideSelection = false;
            this.listViewFields.Location = new System.Drawing.Point(7, 6);
            this.listViewFields.Name = "listViewFields";
            this.listViewFields.Size = new System.Drawing.Size(194, 169);
            this.listViewFields.TabIndex = 6;
            this.listViewFields.UseCompatibleStateImageBehavior = false;
            this.listViewFields.View = System.Windows.Forms.View.List;
            this.listViewFields.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.listViewFields_ItemCheck);
            this.listViewFields.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.listViewFields_ItemSelectionChanged);
            // 
            // ConfigureTreeForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(208, 247);
            this.Controls.Add(this.bottomnPanel);
            this.Controls.Add(this.listViewFields);
            this.MaximumSize = new System.Drawing.Size(216, 274);
            this.MinimumSize = new System.Drawing.Size(216, 274);
            this.Name = "ConfigureTreeForm";
            this.ShowIcon = false;
            this.Text = "Configure Tree";
            this.Load += new System.EventHandler(this.ConfigureTreeForm_Load);
            this.bottomnPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Button btOK;
        private System.Windows.Forms.Button btMoveDown;
        internal System.Windows.Forms.Panel bottomnPanel;
        private System.Windows.Forms.Button btMoveUp;
        internal System.Windows.Forms.ListView listViewFields;
    }
}
