namespace Tallenex.Revit.LE.Extentions.Common.Forms
{
	partial class RuleParameterSetControl1
	{
		private System.ComponentModel.IContainer components;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.tableLayoutPanelParameterSet = new System.Windows.Forms.TableLayoutPanel();
			this.pictureBoxGroupImage = new System.Windows.Forms.PictureBox();
			this.dataGrid = new System.Windows.Forms.DataGridView();
			this.pictureBoxVisualization = new System.Windows.Forms.PictureBox();
			this.tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
			this.groupBoxData = new System.Windows.Forms.GroupBox();
			this.tableLayoutPanelParameterSet.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxGroupImage)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dataGrid)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxVisualization)).BeginInit();
			this.tableLayoutPanelMain.SuspendLayout();
			this.groupBoxData.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanelParameterSet
			// 
			this.tableLayoutPanelParameterSet.ColumnCount = 3;
			this.tableLayoutPanelParameterSet.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanelParameterSet.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanelParameterSet.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanelParameterSet.Controls.Add(this.pictureBoxGroupImage, 0, 0);
			this.tableLayoutPanelParameterSet.Controls.Add(this.dataGrid, 1, 0);
			this.tableLayoutPanelParameterSet.Controls.Add(this.pictureBoxVisualization, 2, 0);
			this.tableLayoutPanelParameterSet.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanelParameterSet.Location = new System.Drawing.Point(3, 3);
			this.tableLayoutPanelParameterSet.Name = "tableLayoutPanelParameterSet";
			this.tableLayoutPanelParameterSet.RowCount = 1;
			this.tableLayoutPanelParameterSet.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanelParameterSet.Size = new System.Drawing.Size(525, 183);
			this.tableLayoutPanelParameterSet.TabIndex = 0;
			// 
			// pictureBoxGroupImage
			// 
			this.pictureBoxGroupImage.BackColor = System.Drawing.Color.White;
			this.pictureBoxGroupImage.Image = global::Tallenex.Revit.LE.Extentions.Properties.Resources._Blank128;
			this.pictureBoxGroupImage.Location = new System.Drawing.Point(0, 0);
			this.pictureBoxGroupImage.Margin = new System.Windows.Forms.Padding(0);
			this.pictureBoxGroupImage.Name = "pictureBoxGroupImage";
			this.pictureBoxGroupImage.Size = new System.Drawing.Size(85, 123);
			this.pictureBoxGroupImage.TabIndex = 3;
			this.pictureBoxGroupImage.TabStop = false;
			this.pictureBoxGroupImage.Click += new System.EventHandler(this.pictureBoxGroupImage_Click);
			this.pictureBoxGroupImage.DoubleClick += new System.EventHandler(this.PictureBoxGroupImage_DoubleClick);
			// 
			// dataGrid
			// 
			this.dataGrid.AllowUserToAddRows = false;
			this.dataGrid.AllowUserToDeleteRows = false;
			this.dataGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
			this.dataGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dataGrid.Location = new System.Drawing.Point(88, 3);
			this.dataGrid.Name = "dataGrid";
			this.dataGrid.Size = new System.Drawing.Size(349, 177);
			this.dataGrid.TabIndex = 4;
			this.dataGrid.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGrid_CellClick);
			this.dataGrid.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.dataGrid_CellValidating);
			this.dataGrid.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGrid_CellValueChanged);
			this.dataGrid.CurrentCellDirtyStateChanged += new System.EventHandler(this.dataGrid_CurrentCellDirtyStateChanged);
			this.dataGrid.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dataGrid_DataError);
			this.dataGrid.SelectionChanged += new System.EventHandler(this.dataGrid_SelectionChanged);
			// 
			// pictureBoxVisualization
			// 
			this.pictureBoxVisualization.BackColor = System.Drawing.Color.White;
			this.pictureBoxVisualization.Image = global::Tallenex.Revit.LE.Extentions.Properties.Resources._Blank128;
			this.pictureBoxVisualization.Location = new System.Drawing.Point(440, 0);
			this.pictureBoxVisualization.Margin = new System.Windows.Forms.Padding(0);
			this.pictureBoxVisualization.Name = "pictureBoxVisualization";
			this.pictureBoxVisualization.Size = new System.Drawing.Size(85, 123);
			this.pictureBoxVisualization.TabIndex = 5;
			this.pictureBoxVisualization.TabStop = false;
			this.pictureBoxVisualization.Visible = false;
			this.pictureBoxVisualization.DoubleClick += new System.EventHandler(this.pictureBoxVisualization_DoubleClick);
			// 
			// tableLayoutPanelMain
			// 
			this.tableLayoutPanelMain.ColumnCount = 1;
			this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanelMain.Controls.Add(this.tableLayoutPanelParameterSet, 0, 0);
			this.tableLayoutPanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanelMain.Location = new System.Drawing.Point(3, 16);
			this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
			this.tableLayoutPanelMain.RowCount = 1;
			this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 176F));
			this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 176F));
			this.tableLayoutPanelMain.Size = new System.Drawing.Size(531, 189);
			this.tableLayoutPanelMain.TabIndex = 0;
			// 
			// groupBoxData
			// 
			this.groupBoxData.Controls.Add(this.tableLayoutPanelMain);
			this.groupBoxData.Dock = System.Windows.Forms.DockStyle.Fill;
			this.groupBoxData.Location = new System.Drawing.Point(0, 0);
			this.groupBoxData.Name = "groupBoxData";
			this.groupBoxData.Size = new System.Drawing.Size(537, 208);
			this.groupBoxData.TabIndex = 1;
			this.groupBoxData.TabStop = false;
			this.groupBoxData.Text = "groupBoxData";
			// 
			// RuleParameterSetControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.Controls.Add(this.groupBoxData);
			this.Name = "RuleParameterSetControl";
			this.Size = new System.Drawing.Size(537, 208);
			this.tableLayoutPanelParameterSet.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxGroupImage)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dataGrid)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxVisualization)).EndInit();
			this.tableLayoutPanelMain.ResumeLayout(false);
			this.groupBoxData.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.TableLayoutPanel tableLayoutPanelParameterSet;
		internal System.Windows.Forms.PictureBox pictureBoxGroupImage;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanelMain;
		public System.Windows.Forms.DataGridView dataGrid;
		private System.Windows.Forms.GroupBox groupBoxData;
		internal System.Windows.Forms.PictureBox pictureBoxVisualization;
	}
}
