using Tallenex.Gui.Forms;
using Tallenex.Mui;
using Tallenex.Revit.LE.Extentions.Common.Controls;
using System.Windows.Forms;

namespace Tallenex.Revit.LE.Extentions.InsertElements.ByCategory
{
	partial class InsertElements_00
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		public System.Windows.Forms.Button buttonAdjustView;
		public System.Windows.Forms.Button buttonCancel;
		public System.Windows.Forms.Button buttonOK;
		public System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		public ElementBrowserModify2 elementBrowser;
		private SplitContainer splitContainerMain;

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
			this.buttonOK = new System.Windows.Forms.Button();
			this.elementBrowser = new ElementBrowserModify2();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonAdjustView = new System.Windows.Forms.Button();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.tableLayoutPanel1.SuspendLayout();
			this.splitContainerMain = new System.Windows.Forms.SplitContainer();
			((System.ComponentModel.ISupportInitialize)(this.splitContainerMain)).BeginInit();
			this.splitContainerMain.Panel1.SuspendLayout();
			this.splitContainerMain.Panel2.SuspendLayout();
			this.splitContainerMain.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonOK
			// 
			this.buttonOK.AutoSize = true;
			this.buttonOK.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.buttonOK.Location = new System.Drawing.Point(3, 3);
			this.buttonOK.MinimumSize = new System.Drawing.Size(75, 23);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 1;
			this.buttonOK.Text = "OK";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// elementBrowser
			// 
			this.elementBrowser.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.elementBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
			this.elementBrowser.Location = new System.Drawing.Point(0, 0);
			this.elementBrowser.Margin = new Padding(0);
			this.elementBrowser.Name = "elementBrowser";
			this.elementBrowser.Size = new System.Drawing.Size(855, 304);
			this.elementBrowser.TabIndex = 0;
			// 
			// buttonCancel
			// 
			this.buttonCancel.AutoSize = true;
			this.buttonCancel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.buttonCancel.Location = new System.Drawing.Point(84, 3);
			this.buttonCancel.MinimumSize = new System.Drawing.Size(75, 23);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 0;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// buttonAdjustView
			// 
			this.buttonAdjustView.AutoSize = true;
			this.buttonAdjustView.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.buttonAdjustView.Location = new System.Drawing.Point(84, 3);
			this.buttonAdjustView.MinimumSize = new System.Drawing.Size(75, 23);
			this.buttonAdjustView.Name = "buttonAdjustView";
			this.buttonAdjustView.Size = new System.Drawing.Size(75, 23);
			this.buttonAdjustView.TabIndex = 0;
			this.buttonAdjustView.Text = "Adjust View";
			this.buttonAdjustView.UseVisualStyleBackColor = true;
			this.buttonAdjustView.Click += new System.EventHandler(this.buttonAdjustView_Click);
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.tableLayoutPanel1.AutoSize = true;
			this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel1.ColumnCount = 3;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanel1.Controls.Add(this.buttonCancel, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.buttonOK, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this.buttonAdjustView, 2, 0);
			this.tableLayoutPanel1.Location = new System.Drawing.Point(745, 326);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.tableLayoutPanel1.RowCount = 1;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanel1.Size = new System.Drawing.Size(162, 29);
			this.tableLayoutPanel1.TabIndex = 2;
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
			this.splitContainerMain.Size = new System.Drawing.Size(855, 466);
			this.splitContainerMain.SplitterDistance = 304;
			this.splitContainerMain.TabIndex = 2;
			// 
			// MODIFY2_TEST
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(855, 466);
			this.Controls.Add(this.tableLayoutPanel1);
			this.Controls.Add(this.splitContainerMain);
			this.splitContainerMain.Panel1.Controls.Add(this.elementBrowser);
			this.Name = "MODIFY2_TEST";
			this.ShowIcon = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "MODIFY2_TEST";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MODIFY2_TEST_FormClosing);
			this.Load += new System.EventHandler(this.MODIFY2_TEST_Load);
			this.Shown += new System.EventHandler(this.MODIFY2_TEST_Shown);
			this.HelpRequested += this.OpenHelp;
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.splitContainerMain.Panel1.ResumeLayout(false);
			this.splitContainerMain.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainerMain)).EndInit();
			this.splitContainerMain.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
