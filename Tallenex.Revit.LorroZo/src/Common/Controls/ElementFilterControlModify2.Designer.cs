using Tallenex.Revit.LorroZo.Common.Controls.DataSerializations;

namespace Tallenex.Revit.LorroZo.Common.Controls
{
    public partial class ElementFilterControlModify2
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

       

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            splitContainer1 = new System.Windows.Forms.SplitContainer();
            tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            listViewFields = new System.Windows.Forms.ListView();
            columnHeader1 = new System.Windows.Forms.ColumnHeader();
            tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            listViewGroups = new System.Windows.Forms.ListView();
            bottomnPanel = new System.Windows.Forms.Panel();
            tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            buttonMoveUp = new System.Windows.Forms.Button();
            buttonCancel = new System.Windows.Forms.Button();
            buttonMoveDown = new System.Windows.Forms.Button();
            buttonOK = new System.Windows.Forms.Button();
            tlpMain = new System.Windows.Forms.TableLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)(splitContainer1)).BeginInit();
            splitContainer1.Panel1.SuspendLayout();
            splitContainer1.Panel2.SuspendLayout();
            splitContainer1.SuspendLayout();
            tableLayoutPanel3.SuspendLayout();
            tableLayoutPanel1.SuspendLayout();
            bottomnPanel.SuspendLayout();
            tableLayoutPanel2.SuspendLayout();
            tlpMain.SuspendLayout();
            SuspendLayout();
            // 
            // splitContainer1
            // 
            splitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            splitContainer1.Location = new System.Drawing.Point(3, 3);
            splitContainer1.Name = "splitContainer1";
            splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            splitContainer1.Panel1.Controls.Add(tableLayoutPanel3);
            splitContainer1.Panel1.RightToLeft = System.Windows.Forms.RightToLeft.No;
            // 
            // splitContainer1.Panel2
            // 
            splitContainer1.Panel2.Controls.Add(tableLayoutPanel1);
            splitContainer1.Panel2.RightToLeft = System.Windows.Forms.RightToLeft.No;
            splitContainer1.Size = new System.Drawing.Size(162, 453);
            splitContainer1.SplitterDistance = 241;
            splitContainer1.TabIndex = 6;
            // 
            // tableLayoutPanel3
            // 
            tableLayoutPanel3.AutoSize = true;
            tableLayoutPanel3.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            tableLayoutPanel3.ColumnCount = 1;
            tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            tableLayoutPanel3.Controls.Add(listViewFields, 0, 0);
            tableLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Fill;
            tableLayoutPanel3.Location = new System.Drawing.Point(0, 0);
            tableLayoutPanel3.Name = "tableLayoutPanel3";
            tableLayoutPanel3.RowCount = 1;
            tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            tableLayoutPanel3.Size = new System.Drawing.Size(162, 241);
            tableLayoutPanel3.TabIndex = 6;
            // 
            // listViewFields
            // 
            listViewFields.CheckBoxes = true;
            listViewFields.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { columnHeader1 });
            listViewFields.Dock = System.Windows.Forms.DockStyle.Fill;
            listViewFields.FullRowSelect = true;
            listViewFields.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            listViewFields.HideSelection = false;
            listViewFields.Location = new System.Drawing.Point(3, 3);
            listViewFields.Name = "listViewFields";
            listViewFields.Size = new System.Drawing.Size(156, 235);
            listViewFields.TabIndex = 4;
            listViewFields.UseCompatibleStateImageBehavior = false;
            listViewFields.View = System.Windows.Forms.View.Details;
            listViewFields.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(listViewFields_ItemCheck);
            listViewFields.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(listViewFields_ItemSelectionChanged);
            // 
            // columnHeader1
            // 
            columnHeader1.Width = 150;
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.AutoSize = true;
            tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            tableLayoutPanel1.ColumnCount = 1;
            tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanel1.Controls.Add(listViewGroups, 0, 0);
            tableLayoutPanel1.Controls.Add(bottomnPanel, 0, 1);
            tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 2;
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            tableLayoutPanel1.Size = new System.Drawing.Size(162, 208);
            tableLayoutPanel1.TabIndex = 1;
            // 
            // listViewGroups
            // 
            listViewGroups.CheckBoxes = true;
            listViewGroups.Dock = System.Windows.Forms.DockStyle.Fill;
            listViewGroups.FullRowSelect = true;
            listViewGroups.HideSelection = false;
            listViewGroups.Location = new System.Drawing.Point(3, 3);
            listViewGroups.Name = "listViewGroups";
            listViewGroups.Size = new System.Drawing.Size(156, 144);
            listViewGroups.TabIndex = 4;
            listViewGroups.UseCompatibleStateImageBehavior = false;
            listViewGroups.View = System.Windows.Forms.View.List;
            listViewGroups.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(listViewGroups_ItemChecked);
            listViewGroups.SelectedIndexChanged += new System.EventHandler(listViewGroups_SelectedIndexChanged);
            listViewGroups.Click += new System.EventHandler(listViewGroups_SelectedIndexChanged);
            // 
            // bottomnPanel
            // 
            bottomnPanel.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            bottomnPanel.AutoSize = true;
            bottomnPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            bottomnPanel.Controls.Add(tableLayoutPanel2);
            bottomnPanel.Location = new System.Drawing.Point(0, 150);
            bottomnPanel.Margin = new System.Windows.Forms.Padding(0);
            bottomnPanel.Name = "bottomnPanel";
            bottomnPanel.Size = new System.Drawing.Size(162, 58);
            bottomnPanel.TabIndex = 5;
            // 
            // tableLayoutPanel2
            // 
            tableLayoutPanel2.AutoSize = true;
            tableLayoutPanel2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            tableLayoutPanel2.ColumnCount = 2;
            tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            tableLayoutPanel2.Controls.Add(buttonMoveUp, 0, 0);
            tableLayoutPanel2.Controls.Add(buttonCancel, 1, 1);
            tableLayoutPanel2.Controls.Add(buttonMoveDown, 1, 0);
            tableLayoutPanel2.Controls.Add(buttonOK, 0, 1);
            tableLayoutPanel2.Location = new System.Drawing.Point(0, 0);
            tableLayoutPanel2.Margin = new System.Windows.Forms.Padding(0);
            tableLayoutPanel2.Name = "tableLayoutPanel2";
            tableLayoutPanel2.RowCount = 2;
            tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tableLayoutPanel2.Size = new System.Drawing.Size(162, 58);
            tableLayoutPanel2.TabIndex = 2;
            // 
            // buttonMoveUp
            // 
            buttonMoveUp.AutoSize = true;
            buttonMoveUp.Location = new System.Drawing.Point(3, 3);
            buttonMoveUp.MinimumSize = new System.Drawing.Size(75, 23);
            buttonMoveUp.Name = "buttonMoveUp";
            buttonMoveUp.Size = new System.Drawing.Size(75, 23);
            buttonMoveUp.TabIndex = 0;
            buttonMoveUp.Text = "btMoveUp";
            buttonMoveUp.UseVisualStyleBackColor = true;
            buttonMoveUp.Click += new System.EventHandler(btMoveUp_Click);
            // 
            // buttonCancel
            // 
            buttonCancel.AutoSize = true;
            buttonCancel.Location = new System.Drawing.Point(84, 32);
            buttonCancel.MinimumSize = new System.Drawing.Size(75, 23);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new System.Drawing.Size(75, 23);
            buttonCancel.TabIndex = 1;
            buttonCancel.Text = "Cancel";
            buttonCancel.UseVisualStyleBackColor = true;
            buttonCancel.Click += new System.EventHandler(btCancel_Click);
            // 
            // buttonMoveDown
            // 
            buttonMoveDown.AutoSize = true;
            buttonMoveDown.Location = new System.Drawing.Point(84, 3);
            buttonMoveDown.MinimumSize = new System.Drawing.Size(75, 23);
            buttonMoveDown.Name = "buttonMoveDown";
            buttonMoveDown.Size = new System.Drawing.Size(75, 23);
            buttonMoveDown.TabIndex = 0;
            buttonMoveDown.Text = "btMoveDo";
            buttonMoveDown.UseVisualStyleBackColor = true;
            buttonMoveDown.Click += new System.EventHandler(btMoveDown_Click);
            // 
            // buttonOK
            // 
            buttonOK.AutoSize = true;
            buttonOK.Location = new System.Drawing.Point(3, 32);
            buttonOK.MinimumSize = new System.Drawing.Size(75, 23);
            buttonOK.Name = "buttonOK";
            buttonOK.Size = new System.Drawing.Size(75, 23);
            buttonOK.TabIndex = 0;
            buttonOK.Text = "OK";
            buttonOK.UseVisualStyleBackColor = true;
            buttonOK.Click += new System.EventHandler(btOK_Click);
            // 
            // tlpMain
            // 
            tlpMain.ColumnCount = 1;
            tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            tlpMain.Controls.Add(splitContainer1, 0, 0);
            tlpMain.Dock = System.Windows.Forms.DockStyle.Fill;
            tlpMain.Location = new System.Drawing.Point(0, 0);
            tlpMain.Name = "tlpMain";
            tlpMain.RowCount = 1;
            tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 394F));
            tlpMain.Size = new System.Drawing.Size(168, 459);
            tlpMain.TabIndex = 7;
            // 
            // ElementFilterControlModify2
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(tlpMain);
            Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            Name = "ElementFilterControlModify2";
            Size = new System.Drawing.Size(168, 459);
            Load += new System.EventHandler(ElementFilterControl_Load);
            splitContainer1.Panel1.ResumeLayout(false);
            splitContainer1.Panel1.PerformLayout();
            splitContainer1.Panel2.ResumeLayout(false);
            splitContainer1.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(splitContainer1)).EndInit();
            splitContainer1.ResumeLayout(false);
            tableLayoutPanel3.ResumeLayout(false);
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            bottomnPanel.ResumeLayout(false);
            bottomnPanel.PerformLayout();
            tableLayoutPanel2.ResumeLayout(false);
            tableLayoutPanel2.PerformLayout();
            tlpMain.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        internal System.Windows.Forms.ListView listViewGroups;
        internal System.Windows.Forms.Panel bottomnPanel;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Button buttonMoveUp;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonMoveDown;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        public System.Windows.Forms.ListView listViewFields;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.TableLayoutPanel tlpMain;
        public System.Windows.Forms.SplitContainer splitContainer1;
    }
}
