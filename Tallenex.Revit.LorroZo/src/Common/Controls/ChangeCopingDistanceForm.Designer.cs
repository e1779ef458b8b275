using System;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Tallenex.Mui;
using Tallenex.Gui;
using Tallenex.Revit.LorroZo.Utilities;
using Tallenex.Revit.UnitUtilitiesLD;

namespace Tallenex.Revit.LorroZo.Common.Controls 
{
    public partial class ChangeCopingDistanceForm : System.Windows.Forms.Form, Tallenex.Revit.LorroZo.Utilities.F1Help 
    {
			
        //Form overrides dispose to clean up the component list.
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void Dispose(bool disposing) 
        {
            if (disposing && components != null) 
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
			
        //Required by the Windows Form Designer
        private System.ComponentModel.IContainer components;
			
        //NOTE: The following procedure is required by the Windows Form Designer
        //It can be modified using the Windows Form Designer.  
        //Do not modify it using the code editor.
        [System.Diagnostics.DebuggerStepThrough()]
 
        private void InitializeComponent() 
        {
				this.TableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
				this.buttonOK = new System.Windows.Forms.Button();
				this.buttonCancel = new System.Windows.Forms.Button();
				this.TextBoxCopingDistanceTo = new System.Windows.Forms.TextBox();
				this.labelCopingDistanceTo = new System.Windows.Forms.Label();
				this.labelCopingDistance = new System.Windows.Forms.Label();
				this.TextBoxCopingDistanceFrom = new System.Windows.Forms.TextBox();
				this.checkBoxAll = new System.Windows.Forms.CheckBox();
				this.groupBoxChangeScope = new System.Windows.Forms.GroupBox();
				this.radioButtonInAllProject = new System.Windows.Forms.RadioButton();
				this.radioButtonInSelectedElements = new System.Windows.Forms.RadioButton();
				this.groupBoxChangeCopingDistance = new System.Windows.Forms.GroupBox();
				this.TableLayoutPanel1.SuspendLayout();
				this.groupBoxChangeScope.SuspendLayout();
				this.groupBoxChangeCopingDistance.SuspendLayout();
				this.SuspendLayout();
				//
				//TableLayoutPanel1
				//
				this.TableLayoutPanel1.Anchor = System.Windows.Forms.AnchorStyles.Bottom | 
				System.Windows.Forms.AnchorStyles.Right;
				this.TableLayoutPanel1.ColumnCount = 2;
				this.TableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50.0F));
				this.TableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50.0F));
				this.TableLayoutPanel1.Controls.Add(this.buttonOK, 0, 0);
				this.TableLayoutPanel1.Controls.Add(this.buttonCancel, 1, 0);
				this.TableLayoutPanel1.Location = new System.Drawing.Point(140, 229);
				this.TableLayoutPanel1.Name = "TableLayoutPanel1";
				this.TableLayoutPanel1.RowCount = 1;
				this.TableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50.0F));
				this.TableLayoutPanel1.Size = new System.Drawing.Size(146, 29);
				this.TableLayoutPanel1.TabIndex = 0;
				//
				//buttonOK
				//
				this.buttonOK.Anchor = System.Windows.Forms.AnchorStyles.None;
				this.buttonOK.Location = new System.Drawing.Point(3, 3);
				this.buttonOK.Name = "buttonOK";
				this.buttonOK.Size = new System.Drawing.Size(67, 23);
				this.buttonOK.TabIndex = 0;
				this.buttonOK.Text = "OK";
				this.buttonOK.Click += new System.EventHandler(OK_Button_Click);
				//
				//buttonCancel
				//
				this.buttonCancel.Anchor = System.Windows.Forms.AnchorStyles.None;
				this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
				this.buttonCancel.Location = new System.Drawing.Point(76, 3);
				this.buttonCancel.Name = "buttonCancel";
				this.buttonCancel.Size = new System.Drawing.Size(67, 23);
				this.buttonCancel.TabIndex = 1;
				this.buttonCancel.Text = "Cancel";
				this.buttonCancel.Click += new System.EventHandler(Cancel_Button_Click);
				//
				//TextBoxCopingDistanceTo
				//
				this.TextBoxCopingDistanceTo.Location = new System.Drawing.Point(118, 54);
				this.TextBoxCopingDistanceTo.Name = "TextBoxCopingDistanceTo";
				this.TextBoxCopingDistanceTo.Size = new System.Drawing.Size(45, 20);
				this.TextBoxCopingDistanceTo.TabIndex = 43;
				this.TextBoxCopingDistanceTo.Text = "000.00";
				this.TextBoxCopingDistanceTo.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
				this.TextBoxCopingDistanceTo.Leave += new System.EventHandler(TextBoxCopingDistanceTo_Leave);
				//
				//labelCopingDistanceTo
				//
				this.labelCopingDistanceTo.AutoSize = true;
				this.labelCopingDistanceTo.Location = new System.Drawing.Point(6, 57);
				this.labelCopingDistanceTo.Margin = new System.Windows.Forms.Padding(3, 0, 10, 0);
				this.labelCopingDistanceTo.Name = "labelCopingDistanceTo";
				this.labelCopingDistanceTo.Size = new System.Drawing.Size(16, 13);
				this.labelCopingDistanceTo.TabIndex = 44;
				this.labelCopingDistanceTo.Text = "to";
				//
				//labelCopingDistance
				//
				this.labelCopingDistance.AutoSize = true;
				this.labelCopingDistance.Location = new System.Drawing.Point(6, 29);
				this.labelCopingDistance.Margin = new System.Windows.Forms.Padding(3, 0, 10, 0);
				this.labelCopingDistance.Name = "labelCopingDistance";
				this.labelCopingDistance.Size = new System.Drawing.Size(27, 13);
				this.labelCopingDistance.TabIndex = 44;
				this.labelCopingDistance.Text = "from";
				//
				//TextBoxCopingDistanceFrom
				//
				this.TextBoxCopingDistanceFrom.Location = new System.Drawing.Point(118, 26);
				this.TextBoxCopingDistanceFrom.Name = "TextBoxCopingDistanceFrom";
				this.TextBoxCopingDistanceFrom.Size = new System.Drawing.Size(45, 20);
				this.TextBoxCopingDistanceFrom.TabIndex = 43;
				this.TextBoxCopingDistanceFrom.Text = "000.00";
				this.TextBoxCopingDistanceFrom.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
				this.TextBoxCopingDistanceFrom.Leave += new System.EventHandler(TextBoxCopingDistanceFrom_Leave);
				//
				//checkBoxAll
				//
				this.checkBoxAll.AutoSize = true;
				this.checkBoxAll.Location = new System.Drawing.Point(178, 28);
				this.checkBoxAll.Name = "checkBoxAll";
				this.checkBoxAll.Size = new System.Drawing.Size(85, 17);
				this.checkBoxAll.TabIndex = 46;
				this.checkBoxAll.Text = "All distances";
				this.checkBoxAll.UseVisualStyleBackColor = true;
				this.checkBoxAll.CheckedChanged += new System.EventHandler(CheckBoxAll_CheckedChanged);
				//
				//groupBoxChangeScope
				//
				this.groupBoxChangeScope.Controls.Add(this.radioButtonInAllProject);
				this.groupBoxChangeScope.Controls.Add(this.radioButtonInSelectedElements);
				this.groupBoxChangeScope.Location = new System.Drawing.Point(12, 12);
				this.groupBoxChangeScope.Name = "groupBoxChangeScope";
				this.groupBoxChangeScope.Size = new System.Drawing.Size(274, 82);
				this.groupBoxChangeScope.TabIndex = 47;
				this.groupBoxChangeScope.TabStop = false;
				this.groupBoxChangeScope.Text = "Defined ";
				//
				//radioButtonInAllProject
				//
				this.radioButtonInAllProject.AutoSize = true;
				this.radioButtonInAllProject.Location = new System.Drawing.Point(6, 47);
				this.radioButtonInAllProject.Name = "radioButtonInAllProject";
				this.radioButtonInAllProject.Size = new System.Drawing.Size(81, 17);
				this.radioButtonInAllProject.TabIndex = 0;
				this.radioButtonInAllProject.TabStop = true;
				this.radioButtonInAllProject.Text = "in all project";
				this.radioButtonInAllProject.UseVisualStyleBackColor = true;
				//
				//radioButtonInSelectedElements
				//
				this.radioButtonInSelectedElements.AutoSize = true;
				this.radioButtonInSelectedElements.Location = new System.Drawing.Point(7, 24);
				this.radioButtonInSelectedElements.Name = "radioButtonInSelectedElements";
				this.radioButtonInSelectedElements.Size = new System.Drawing.Size(121, 17);
				this.radioButtonInSelectedElements.TabIndex = 0;
				this.radioButtonInSelectedElements.TabStop = true;
				this.radioButtonInSelectedElements.Text = "in selected elements";
				this.radioButtonInSelectedElements.UseVisualStyleBackColor = true;
				//
				//groupBoxChangeCopingDistance
				//
				this.groupBoxChangeCopingDistance.Controls.Add(this.labelCopingDistance);
				this.groupBoxChangeCopingDistance.Controls.Add(this.labelCopingDistanceTo);
				this.groupBoxChangeCopingDistance.Controls.Add(this.checkBoxAll);
				this.groupBoxChangeCopingDistance.Controls.Add(this.TextBoxCopingDistanceTo);
				this.groupBoxChangeCopingDistance.Controls.Add(this.TextBoxCopingDistanceFrom);
				this.groupBoxChangeCopingDistance.Location = new System.Drawing.Point(12, 100);
				this.groupBoxChangeCopingDistance.Name = "groupBoxChangeCopingDistance";
				this.groupBoxChangeCopingDistance.Size = new System.Drawing.Size(274, 100);
				this.groupBoxChangeCopingDistance.TabIndex = 48;
				this.groupBoxChangeCopingDistance.TabStop = false;
				this.groupBoxChangeCopingDistance.Text = "Change coping distance";
				//
				//ChangeCopingDistanceForm
				//
				this.AcceptButton = this.buttonOK;
				this.AutoScaleDimensions = new System.Drawing.SizeF(6.0F, 13.0F);
				this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
				this.CancelButton = this.buttonCancel;
				this.ClientSize = new System.Drawing.Size(298, 270);
				this.Controls.Add(this.groupBoxChangeCopingDistance);
				this.Controls.Add(this.groupBoxChangeScope);
				this.Controls.Add(this.TableLayoutPanel1);
				this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
				this.MaximizeBox = false;
				this.MinimizeBox = false;
				this.Name = "ChangeCopingDistanceForm";
				this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
				this.Text = "Change Coping Distance";
				this.Load += new System.EventHandler(ChangeCopingDistance_Load);
				this.TableLayoutPanel1.ResumeLayout(false);
				this.groupBoxChangeScope.ResumeLayout(false);
				this.groupBoxChangeScope.PerformLayout();
				this.groupBoxChangeCopingDistance.ResumeLayout(false);
				this.groupBoxChangeCopingDistance.PerformLayout();
				this.ResumeLayout(false);
			
				
		}

		internal System.Windows.Forms.TableLayoutPanel TableLayoutPanel1;
		internal System.Windows.Forms.Button buttonOK;
		internal System.Windows.Forms.Button buttonCancel;
		internal System.Windows.Forms.TextBox TextBoxCopingDistanceTo;
		internal System.Windows.Forms.Label labelCopingDistanceTo;
		internal System.Windows.Forms.Label labelCopingDistance;
		internal System.Windows.Forms.TextBox TextBoxCopingDistanceFrom;
		internal System.Windows.Forms.CheckBox checkBoxAll;
		private System.Windows.Forms.GroupBox groupBoxChangeScope;
		private System.Windows.Forms.RadioButton radioButtonInAllProject;
		private System.Windows.Forms.RadioButton radioButtonInSelectedElements;
		private System.Windows.Forms.GroupBox groupBoxChangeCopingDistance;
	}
}
