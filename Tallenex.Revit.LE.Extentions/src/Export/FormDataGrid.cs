/*
 * Shows a DataTable in a read-only, fixed-size grid. "To Excel" passes the same table to the Excel
 * export, and "OK" closes the form.
 */
using Tallenex.Revit.LE.Extentions.Common.Controls;
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace Tallenex.Revit.LE.Extentions.Export
{
	public class FormDataGrid : Form
	{
		private IContainer components;
		private DataGridView dataGridView;
		private Button btExcel;
		private Button btOK;
		private DataTable dt;

		public FormDataGrid(DataTable dt)
		{
			this.InitializeComponent();
			// Kept so the Excel button exports the table object itself rather than reading cells
			// back from the grid.
			this.dt = dt;
			this.dataGridView.DataSource = dt;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.dataGridView = new DataGridView();
			this.btExcel = new Button();
			this.btOK = new Button();
			((ISupportInitialize)this.dataGridView).BeginInit();
			this.SuspendLayout();
			this.dataGridView.AllowUserToAddRows = false;
			this.dataGridView.AllowUserToDeleteRows = false;
			this.dataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridView.Location = new Point(12, 16);
			this.dataGridView.Name = "dataGridView";
			this.dataGridView.ReadOnly = true;
			this.dataGridView.Size = new Size(962, 402);
			this.dataGridView.TabIndex = 0;
			this.btExcel.Location = new Point(818, 424);
			this.btExcel.Name = "btExcel";
			this.btExcel.Size = new Size(75, 23);
			this.btExcel.TabIndex = 1;
			this.btExcel.Text = "To Excel";
			this.btExcel.UseVisualStyleBackColor = true;
			this.btExcel.Click += new EventHandler(this.btExcel_Click);
			this.btOK.Location = new Point(899, 424);
			this.btOK.Name = "btOK";
			this.btOK.Size = new Size(75, 23);
			this.btOK.TabIndex = 2;
			this.btOK.Text = "OK";
			this.btOK.UseVisualStyleBackColor = true;
			this.btOK.Click += new EventHandler(this.btOK_Click);
			this.AutoScaleDimensions = new SizeF(6f, 13f);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(986, 459);
			this.Controls.Add(this.btOK);
			this.Controls.Add(this.btExcel);
			this.Controls.Add(this.dataGridView);
			this.FormBorderStyle = FormBorderStyle.Fixed3D;
			this.MaximizeBox = false;
			this.Name = "FormDataGrid";
			this.Text = "FormDataGrid";
			((ISupportInitialize)this.dataGridView).EndInit();
			this.ResumeLayout(false);
		}

		private void btExcel_Click(object sender, EventArgs e)
		{
			Excel.ExportToExcel(this.dt);
		}

		private void btOK_Click(object sender, EventArgs e)
		{
			this.Close();
		}
	}
}
