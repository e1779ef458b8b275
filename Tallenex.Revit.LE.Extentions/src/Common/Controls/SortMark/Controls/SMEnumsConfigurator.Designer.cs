using Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.Config;
using Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.HellperClasses;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.Controls
{
	[global::Microsoft.VisualBasic.CompilerServices.DesignerGenerated()]
	partial class SMEnumsConfigurator : System.Windows.Forms.UserControl
	{
		//UserControl reemplaza a Dispose para limpiar la lista de componentes.
		[System.Diagnostics.DebuggerNonUserCode()]
		protected override void Dispose(bool disposing)
		{
			try {
				if (disposing && components != null) {
					components.Dispose();
				}
			} finally {
				base.Dispose(disposing);
			}
		}
		public SMEnumsConfigurator()
		{
			_lastSelectedEnumIndex = -1;
			InitializeComponent();
			this.Load += new System.EventHandler(this.SMEnumsConfigurator_Load);
		}

		private System.ComponentModel.IContainer components;
		
		//NOTA: el Diseñador de componentes requiere el siguiente procedimiento
		//Puede modificarse utilizando el Diseñador de componentes.
		//No lo modifique con el editor de código.
		[System.Diagnostics.DebuggerStepThrough()]
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.TableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.LabelEnums = new System.Windows.Forms.Label();
            this.DataGridViewEnumMarks = new System.Windows.Forms.DataGridView();
            this.DataGridViewTextBoxColumnEnumValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DataGridViewTextBoxColumnEnumName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DataGridViewTextBoxColumnEnumMark = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.LabelEnumMarks = new System.Windows.Forms.Label();
            this.ListBoxEnums = new System.Windows.Forms.ListBox();
            this.TableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.DataGridViewEnumMarks)).BeginInit();
            this.SuspendLayout();
            // 
            // TableLayoutPanel2
            // 
            this.TableLayoutPanel2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.TableLayoutPanel2.ColumnCount = 2;
            this.TableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.TableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.TableLayoutPanel2.Controls.Add(this.LabelEnums, 0, 0);
            this.TableLayoutPanel2.Controls.Add(this.DataGridViewEnumMarks, 1, 1);
            this.TableLayoutPanel2.Controls.Add(this.LabelEnumMarks, 1, 0);
            this.TableLayoutPanel2.Controls.Add(this.ListBoxEnums, 0, 1);
            this.TableLayoutPanel2.Location = new System.Drawing.Point(3, 3);
            this.TableLayoutPanel2.Name = "TableLayoutPanel2";
            this.TableLayoutPanel2.RowCount = 2;
            this.TableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.TableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.TableLayoutPanel2.Size = new System.Drawing.Size(394, 194);
            this.TableLayoutPanel2.TabIndex = 6;
            // 
            // LabelEnums
            // 
            this.LabelEnums.AutoSize = true;
            this.LabelEnums.Location = new System.Drawing.Point(3, 0);
            this.LabelEnums.Name = "LabelEnums";
            this.LabelEnums.Size = new System.Drawing.Size(63, 13);
            this.LabelEnums.TabIndex = 3;
            this.LabelEnums.Text = "Parameters:";
            // 
            // DataGridViewEnumMarks
            // 
            this.DataGridViewEnumMarks.AllowUserToAddRows = false;
            this.DataGridViewEnumMarks.AllowUserToDeleteRows = false;
            this.DataGridViewEnumMarks.AllowUserToResizeRows = false;
            this.DataGridViewEnumMarks.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.DataGridViewEnumMarks.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.DataGridViewEnumMarks.BackgroundColor = System.Drawing.SystemColors.Window;
            this.DataGridViewEnumMarks.ColumnHeadersHeight = 18;
            this.DataGridViewEnumMarks.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.DataGridViewEnumMarks.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.DataGridViewTextBoxColumnEnumValue,
            this.DataGridViewTextBoxColumnEnumName,
            this.DataGridViewTextBoxColumnEnumMark});
            this.DataGridViewEnumMarks.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.DataGridViewEnumMarks.Location = new System.Drawing.Point(200, 16);
            this.DataGridViewEnumMarks.MultiSelect = false;
            this.DataGridViewEnumMarks.Name = "DataGridViewEnumMarks";
            this.DataGridViewEnumMarks.RowHeadersVisible = false;
            this.DataGridViewEnumMarks.RowTemplate.Height = 18;
            this.DataGridViewEnumMarks.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.DataGridViewEnumMarks.ShowCellToolTips = false;
            this.DataGridViewEnumMarks.Size = new System.Drawing.Size(191, 175);
            this.DataGridViewEnumMarks.TabIndex = 2;
            this.DataGridViewEnumMarks.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridViewEnumMarks_CellEndEdit);
            // 
            // DataGridViewTextBoxColumnEnumValue
            // 
            this.DataGridViewTextBoxColumnEnumValue.DataPropertyName = "EnumValue";
            this.DataGridViewTextBoxColumnEnumValue.HeaderText = "ColumnEnumValue";
            this.DataGridViewTextBoxColumnEnumValue.Name = "DataGridViewTextBoxColumnEnumValue";
            this.DataGridViewTextBoxColumnEnumValue.Visible = false;
            // 
            // DataGridViewTextBoxColumnEnumName
            // 
            this.DataGridViewTextBoxColumnEnumName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.DataGridViewTextBoxColumnEnumName.DataPropertyName = "EnumName";
            this.DataGridViewTextBoxColumnEnumName.HeaderText = "Value";
            this.DataGridViewTextBoxColumnEnumName.Name = "DataGridViewTextBoxColumnEnumName";
            this.DataGridViewTextBoxColumnEnumName.ReadOnly = true;
            this.DataGridViewTextBoxColumnEnumName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.DataGridViewTextBoxColumnEnumName.Width = 40;
            // 
            // DataGridViewTextBoxColumnEnumMark
            // 
            this.DataGridViewTextBoxColumnEnumMark.DataPropertyName = "EnumMark";
            this.DataGridViewTextBoxColumnEnumMark.HeaderText = "Mark";
            this.DataGridViewTextBoxColumnEnumMark.Name = "DataGridViewTextBoxColumnEnumMark";
            this.DataGridViewTextBoxColumnEnumMark.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // LabelEnumMarks
            // 
            this.LabelEnumMarks.AutoSize = true;
            this.LabelEnumMarks.Location = new System.Drawing.Point(200, 0);
            this.LabelEnumMarks.Name = "LabelEnumMarks";
            this.LabelEnumMarks.Size = new System.Drawing.Size(39, 13);
            this.LabelEnumMarks.TabIndex = 4;
            this.LabelEnumMarks.Text = "Marks:";
            // 
            // ListBoxEnums
            // 
            this.ListBoxEnums.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ListBoxEnums.FormattingEnabled = true;
            this.ListBoxEnums.IntegralHeight = false;
            this.ListBoxEnums.Location = new System.Drawing.Point(3, 16);
            this.ListBoxEnums.Name = "ListBoxEnums";
            this.ListBoxEnums.Size = new System.Drawing.Size(191, 175);
            this.ListBoxEnums.TabIndex = 1;
            this.ListBoxEnums.SelectedIndexChanged += new System.EventHandler(this.ListBoxEnums_SelectedIndexChanged);
            // 
            // SMEnumsConfigurator
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.TableLayoutPanel2);
            this.Name = "SMEnumsConfigurator";
            this.Size = new System.Drawing.Size(400, 200);
            this.TableLayoutPanel2.ResumeLayout(false);
            this.TableLayoutPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.DataGridViewEnumMarks)).EndInit();
            this.ResumeLayout(false);

		}

        internal System.Windows.Forms.TableLayoutPanel TableLayoutPanel2;
        internal System.Windows.Forms.Label LabelEnums;
        internal System.Windows.Forms.DataGridView DataGridViewEnumMarks;
        internal System.Windows.Forms.Label LabelEnumMarks;
        internal System.Windows.Forms.ListBox ListBoxEnums;
        internal System.Windows.Forms.DataGridViewTextBoxColumn DataGridViewTextBoxColumnEnumValue;
        internal System.Windows.Forms.DataGridViewTextBoxColumn DataGridViewTextBoxColumnEnumName;
        internal System.Windows.Forms.DataGridViewTextBoxColumn DataGridViewTextBoxColumnEnumMark;
	}
}
