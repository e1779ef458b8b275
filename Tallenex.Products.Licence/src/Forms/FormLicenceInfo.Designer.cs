namespace Tallenex.Products.Licence.Forms
{
	partial class FormLicenceInfo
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

		private void InitializeComponent()
		{
			this.GroupBoxLicenceInformation = new System.Windows.Forms.GroupBox();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.TextBoxSolution = new System.Windows.Forms.TextBox();
			this.LabelSolution = new System.Windows.Forms.Label();
			this.TextBoxComponents = new System.Windows.Forms.TextBox();
			this.LabelComponents = new System.Windows.Forms.Label();
			this.TextBoxVersion = new System.Windows.Forms.TextBox();
			this.TextBoxSerialNumber = new System.Windows.Forms.TextBox();
			this.LabelSerialNumber = new System.Windows.Forms.Label();
			this.LabelVersion = new System.Windows.Forms.Label();
			this.TextBoxExpires = new System.Windows.Forms.TextBox();
			this.LabelExpires = new System.Windows.Forms.Label();
			this.TextBoxStatus = new System.Windows.Forms.TextBox();
			this.TextBoxLicenceType = new System.Windows.Forms.TextBox();
			this.TextBoxPackage = new System.Windows.Forms.TextBox();
			this.TextBoxActivationCode = new System.Windows.Forms.TextBox();
			this.LabelActivationCode = new System.Windows.Forms.Label();
			this.LabelRequestCode = new System.Windows.Forms.Label();
			this.TextBoxRequestCode = new System.Windows.Forms.TextBox();
			this.LabelStatus = new System.Windows.Forms.Label();
			this.LabelLicenceType = new System.Windows.Forms.Label();
			this.LabelPackage = new System.Windows.Forms.Label();
			this.ButtonUpdateLicence = new System.Windows.Forms.Button();
			this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
			this.ButtonClose = new System.Windows.Forms.Button();
			this.GroupBoxLicenceInformation.SuspendLayout();
			this.tableLayoutPanel1.SuspendLayout();
			this.tableLayoutPanel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// GroupBoxLicenceInformation
			// 
			this.GroupBoxLicenceInformation.AutoSize = true;
			this.GroupBoxLicenceInformation.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel2.SetColumnSpan(this.GroupBoxLicenceInformation, 2);
			this.GroupBoxLicenceInformation.Controls.Add(this.tableLayoutPanel1);
			this.GroupBoxLicenceInformation.Dock = System.Windows.Forms.DockStyle.Fill;
			this.GroupBoxLicenceInformation.Location = new System.Drawing.Point(3, 3);
			this.GroupBoxLicenceInformation.Name = "GroupBoxLicenceInformation";
			this.GroupBoxLicenceInformation.Padding = new System.Windows.Forms.Padding(5, 3, 5, 5);
			this.GroupBoxLicenceInformation.Size = new System.Drawing.Size(357, 231);
			this.GroupBoxLicenceInformation.TabIndex = 6;
			this.GroupBoxLicenceInformation.TabStop = false;
			this.GroupBoxLicenceInformation.Text = "Licence information";
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.AutoSize = true;
			this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel1.ColumnCount = 2;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.Controls.Add(this.TextBoxSolution, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this.LabelSolution, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.TextBoxComponents, 1, 2);
			this.tableLayoutPanel1.Controls.Add(this.LabelComponents, 0, 2);
			this.tableLayoutPanel1.Controls.Add(this.TextBoxVersion, 1, 3);
			this.tableLayoutPanel1.Controls.Add(this.TextBoxSerialNumber, 1, 9);
			this.tableLayoutPanel1.Controls.Add(this.LabelSerialNumber, 0, 9);
			this.tableLayoutPanel1.Controls.Add(this.LabelVersion, 0, 3);
			this.tableLayoutPanel1.Controls.Add(this.TextBoxExpires, 1, 7);
			this.tableLayoutPanel1.Controls.Add(this.LabelExpires, 0, 7);
			this.tableLayoutPanel1.Controls.Add(this.TextBoxStatus, 1, 6);
			this.tableLayoutPanel1.Controls.Add(this.TextBoxLicenceType, 1, 5);
			this.tableLayoutPanel1.Controls.Add(this.TextBoxPackage, 1, 1);
			this.tableLayoutPanel1.Controls.Add(this.TextBoxActivationCode, 1, 11);
			this.tableLayoutPanel1.Controls.Add(this.LabelActivationCode, 0, 11);
			this.tableLayoutPanel1.Controls.Add(this.LabelRequestCode, 0, 10);
			this.tableLayoutPanel1.Controls.Add(this.TextBoxRequestCode, 1, 10);
			this.tableLayoutPanel1.Controls.Add(this.LabelStatus, 0, 6);
			this.tableLayoutPanel1.Controls.Add(this.LabelLicenceType, 0, 5);
			this.tableLayoutPanel1.Controls.Add(this.LabelPackage, 0, 1);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(5, 16);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 13;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.Size = new System.Drawing.Size(347, 210);
			this.tableLayoutPanel1.TabIndex = 2;
			// 
			// TextBoxSolution
			// 
			this.TextBoxSolution.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.TextBoxSolution.Location = new System.Drawing.Point(94, 3);
			this.TextBoxSolution.Name = "TextBoxSolution";
			this.TextBoxSolution.ReadOnly = true;
			this.TextBoxSolution.Size = new System.Drawing.Size(250, 13);
			this.TextBoxSolution.TabIndex = 9;
			this.TextBoxSolution.TabStop = false;
			// 
			// LabelSolution
			// 
			this.LabelSolution.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.LabelSolution.AutoSize = true;
			this.LabelSolution.Location = new System.Drawing.Point(40, 3);
			this.LabelSolution.Name = "LabelSolution";
			this.LabelSolution.Size = new System.Drawing.Size(48, 13);
			this.LabelSolution.TabIndex = 11;
			this.LabelSolution.Text = "Solution:";
			// 
			// TextBoxComponents
			// 
			this.TextBoxComponents.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.TextBoxComponents.Location = new System.Drawing.Point(94, 41);
			this.TextBoxComponents.Name = "TextBoxComponents";
			this.TextBoxComponents.ReadOnly = true;
			this.TextBoxComponents.Size = new System.Drawing.Size(250, 13);
			this.TextBoxComponents.TabIndex = 2;
			this.TextBoxComponents.TabStop = false;
			// 
			// LabelComponents
			// 
			this.LabelComponents.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.LabelComponents.AutoSize = true;
			this.LabelComponents.Location = new System.Drawing.Point(19, 41);
			this.LabelComponents.Name = "LabelComponents";
			this.LabelComponents.Size = new System.Drawing.Size(69, 13);
			this.LabelComponents.TabIndex = 11;
			this.LabelComponents.Text = "Components:";
			// 
			// TextBoxVersion
			// 
			this.TextBoxVersion.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.TextBoxVersion.Location = new System.Drawing.Point(94, 60);
			this.TextBoxVersion.Name = "TextBoxVersion";
			this.TextBoxVersion.ReadOnly = true;
			this.TextBoxVersion.Size = new System.Drawing.Size(250, 13);
			this.TextBoxVersion.TabIndex = 3;
			this.TextBoxVersion.TabStop = false;
			// 
			// TextBoxSerialNumber
			// 
			this.TextBoxSerialNumber.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.TextBoxSerialNumber.Location = new System.Drawing.Point(94, 156);
			this.TextBoxSerialNumber.Name = "TextBoxSerialNumber";
			this.TextBoxSerialNumber.ReadOnly = true;
			this.TextBoxSerialNumber.Size = new System.Drawing.Size(250, 13);
			this.TextBoxSerialNumber.TabIndex = 7;
			this.TextBoxSerialNumber.TabStop = false;
			// 
			// LabelSerialNumber
			// 
			this.LabelSerialNumber.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.LabelSerialNumber.AutoSize = true;
			this.LabelSerialNumber.Location = new System.Drawing.Point(12, 156);
			this.LabelSerialNumber.Name = "LabelSerialNumber";
			this.LabelSerialNumber.Size = new System.Drawing.Size(76, 13);
			this.LabelSerialNumber.TabIndex = 0;
			this.LabelSerialNumber.Text = "Serial Number:";
			// 
			// LabelVersion
			// 
			this.LabelVersion.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.LabelVersion.AutoSize = true;
			this.LabelVersion.Location = new System.Drawing.Point(43, 60);
			this.LabelVersion.Name = "LabelVersion";
			this.LabelVersion.Size = new System.Drawing.Size(45, 13);
			this.LabelVersion.TabIndex = 11;
			this.LabelVersion.Text = "Version:";
			// 
			// TextBoxExpires
			// 
			this.TextBoxExpires.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.TextBoxExpires.Location = new System.Drawing.Point(94, 127);
			this.TextBoxExpires.Name = "TextBoxExpires";
			this.TextBoxExpires.ReadOnly = true;
			this.TextBoxExpires.Size = new System.Drawing.Size(250, 13);
			this.TextBoxExpires.TabIndex = 6;
			this.TextBoxExpires.TabStop = false;
			// 
			// LabelExpires
			// 
			this.LabelExpires.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.LabelExpires.AutoSize = true;
			this.LabelExpires.Location = new System.Drawing.Point(44, 127);
			this.LabelExpires.Name = "LabelExpires";
			this.LabelExpires.Size = new System.Drawing.Size(44, 13);
			this.LabelExpires.TabIndex = 9;
			this.LabelExpires.Text = "Expires:";
			// 
			// TextBoxStatus
			// 
			this.TextBoxStatus.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.TextBoxStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.TextBoxStatus.Location = new System.Drawing.Point(94, 108);
			this.TextBoxStatus.Name = "TextBoxStatus";
			this.TextBoxStatus.ReadOnly = true;
			this.TextBoxStatus.Size = new System.Drawing.Size(250, 13);
			this.TextBoxStatus.TabIndex = 5;
			this.TextBoxStatus.TabStop = false;
			// 
			// TextBoxLicenceType
			// 
			this.TextBoxLicenceType.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.TextBoxLicenceType.Location = new System.Drawing.Point(94, 89);
			this.TextBoxLicenceType.Name = "TextBoxLicenceType";
			this.TextBoxLicenceType.ReadOnly = true;
			this.TextBoxLicenceType.Size = new System.Drawing.Size(250, 13);
			this.TextBoxLicenceType.TabIndex = 4;
			this.TextBoxLicenceType.TabStop = false;
			// 
			// TextBoxPackage
			// 
			this.TextBoxPackage.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.TextBoxPackage.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.TextBoxPackage.Location = new System.Drawing.Point(94, 22);
			this.TextBoxPackage.Name = "TextBoxPackage";
			this.TextBoxPackage.ReadOnly = true;
			this.TextBoxPackage.Size = new System.Drawing.Size(250, 13);
			this.TextBoxPackage.TabIndex = 1;
			this.TextBoxPackage.TabStop = false;
			// 
			// TextBoxActivationCode
			// 
			this.TextBoxActivationCode.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.TextBoxActivationCode.Location = new System.Drawing.Point(94, 194);
			this.TextBoxActivationCode.Name = "TextBoxActivationCode";
			this.TextBoxActivationCode.ReadOnly = true;
			this.TextBoxActivationCode.Size = new System.Drawing.Size(250, 13);
			this.TextBoxActivationCode.TabIndex = 9;
			this.TextBoxActivationCode.TabStop = false;
			// 
			// LabelActivationCode
			// 
			this.LabelActivationCode.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.LabelActivationCode.AutoSize = true;
			this.LabelActivationCode.Location = new System.Drawing.Point(3, 194);
			this.LabelActivationCode.Name = "LabelActivationCode";
			this.LabelActivationCode.Size = new System.Drawing.Size(85, 13);
			this.LabelActivationCode.TabIndex = 4;
			this.LabelActivationCode.Text = "Activation Code:";
			// 
			// LabelRequestCode
			// 
			this.LabelRequestCode.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.LabelRequestCode.AutoSize = true;
			this.LabelRequestCode.Location = new System.Drawing.Point(10, 175);
			this.LabelRequestCode.Name = "LabelRequestCode";
			this.LabelRequestCode.Size = new System.Drawing.Size(78, 13);
			this.LabelRequestCode.TabIndex = 1;
			this.LabelRequestCode.Text = "Request Code:";
			// 
			// TextBoxRequestCode
			// 
			this.TextBoxRequestCode.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.TextBoxRequestCode.Location = new System.Drawing.Point(94, 175);
			this.TextBoxRequestCode.Name = "TextBoxRequestCode";
			this.TextBoxRequestCode.ReadOnly = true;
			this.TextBoxRequestCode.Size = new System.Drawing.Size(250, 13);
			this.TextBoxRequestCode.TabIndex = 8;
			this.TextBoxRequestCode.TabStop = false;
			// 
			// LabelStatus
			// 
			this.LabelStatus.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.LabelStatus.AutoSize = true;
			this.LabelStatus.Location = new System.Drawing.Point(48, 108);
			this.LabelStatus.Name = "LabelStatus";
			this.LabelStatus.Size = new System.Drawing.Size(40, 13);
			this.LabelStatus.TabIndex = 6;
			this.LabelStatus.Text = "Status:";
			// 
			// LabelLicenceType
			// 
			this.LabelLicenceType.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.LabelLicenceType.AutoSize = true;
			this.LabelLicenceType.Location = new System.Drawing.Point(17, 89);
			this.LabelLicenceType.Name = "LabelLicenceType";
			this.LabelLicenceType.Size = new System.Drawing.Size(71, 13);
			this.LabelLicenceType.TabIndex = 8;
			this.LabelLicenceType.Text = "Licence type:";
			// 
			// LabelPackage
			// 
			this.LabelPackage.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.LabelPackage.AutoSize = true;
			this.LabelPackage.Location = new System.Drawing.Point(35, 22);
			this.LabelPackage.Name = "LabelPackage";
			this.LabelPackage.Size = new System.Drawing.Size(53, 13);
			this.LabelPackage.TabIndex = 10;
			this.LabelPackage.Text = "Package:";
			// 
			// ButtonUpdateLicence
			// 
			this.ButtonUpdateLicence.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.ButtonUpdateLicence.AutoSize = true;
			this.ButtonUpdateLicence.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.ButtonUpdateLicence.Location = new System.Drawing.Point(3, 250);
			this.ButtonUpdateLicence.Name = "ButtonUpdateLicence";
			this.ButtonUpdateLicence.Size = new System.Drawing.Size(98, 23);
			this.ButtonUpdateLicence.TabIndex = 10;
			this.ButtonUpdateLicence.Text = "Update licence...";
			this.ButtonUpdateLicence.UseVisualStyleBackColor = true;
			this.ButtonUpdateLicence.Click += new System.EventHandler(this.ButtonUpdateLicence_Click);
			// 
			// tableLayoutPanel2
			// 
			this.tableLayoutPanel2.AutoSize = true;
			this.tableLayoutPanel2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel2.ColumnCount = 2;
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel2.Controls.Add(this.ButtonClose, 1, 2);
			this.tableLayoutPanel2.Controls.Add(this.GroupBoxLicenceInformation, 0, 0);
			this.tableLayoutPanel2.Controls.Add(this.ButtonUpdateLicence, 0, 2);
			this.tableLayoutPanel2.Location = new System.Drawing.Point(8, 8);
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			this.tableLayoutPanel2.RowCount = 3;
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel2.Size = new System.Drawing.Size(363, 276);
			this.tableLayoutPanel2.TabIndex = 8;
			// 
			// ButtonClose
			// 
			this.ButtonClose.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.ButtonClose.AutoSize = true;
			this.ButtonClose.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.ButtonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.ButtonClose.Location = new System.Drawing.Point(290, 250);
			this.ButtonClose.MinimumSize = new System.Drawing.Size(70, 0);
			this.ButtonClose.Name = "ButtonClose";
			this.ButtonClose.Size = new System.Drawing.Size(70, 23);
			this.ButtonClose.TabIndex = 0;
			this.ButtonClose.Text = "Close";
			this.ButtonClose.UseVisualStyleBackColor = true;
			// 
			// FormLicenceInfo
			// 
			this.AcceptButton = this.ButtonClose;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.CancelButton = this.ButtonClose;
			this.ClientSize = new System.Drawing.Size(505, 328);
			this.Controls.Add(this.tableLayoutPanel2);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormLicenceInfo";
			this.Padding = new System.Windows.Forms.Padding(5);
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Licence";
			this.Load += new System.EventHandler(this.FormLicenceInfo_Load);
			this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.FormLicenceInfo_KeyUp);
			this.GroupBoxLicenceInformation.ResumeLayout(false);
			this.GroupBoxLicenceInformation.PerformLayout();
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.tableLayoutPanel2.ResumeLayout(false);
			this.tableLayoutPanel2.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.GroupBox GroupBoxLicenceInformation;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.TextBox TextBoxActivationCode;
		private System.Windows.Forms.Label LabelActivationCode;
		private System.Windows.Forms.Label LabelSerialNumber;
		private System.Windows.Forms.Label LabelRequestCode;
		private System.Windows.Forms.TextBox TextBoxSerialNumber;
		private System.Windows.Forms.TextBox TextBoxRequestCode;
		private System.Windows.Forms.Label LabelStatus;
		private System.Windows.Forms.Label LabelLicenceType;
		private System.Windows.Forms.Button ButtonUpdateLicence;
		private System.Windows.Forms.Label LabelPackage;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
		private System.Windows.Forms.Button ButtonClose;
		private System.Windows.Forms.TextBox TextBoxStatus;
		private System.Windows.Forms.TextBox TextBoxLicenceType;
		private System.Windows.Forms.TextBox TextBoxPackage;
		private System.Windows.Forms.TextBox TextBoxExpires;
		private System.Windows.Forms.Label LabelExpires;
		private System.Windows.Forms.TextBox TextBoxVersion;
		private System.Windows.Forms.Label LabelVersion;
		private System.Windows.Forms.TextBox TextBoxComponents;
		private System.Windows.Forms.Label LabelComponents;
		private System.Windows.Forms.TextBox TextBoxSolution;
		private System.Windows.Forms.Label LabelSolution;
	}
}
