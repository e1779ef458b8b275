/*
 * Wizard step giving instructions for requesting an activation code by e-mail; it shows the
 * controller's registration address as a clickable label that opens a mail link.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Tallenex.Gui.Controls;
using Tallenex.Gui.Wizard;
using Tallenex.Mui;
using Tallenex.Gui.Forms.Utils;

namespace Tallenex.Products.Licence.WizardPanels
  {
  internal class PanelRequestActivationCodeCode : WizardPanel
    {
    internal System.Windows.Forms.Label LabelRegisterUrl;
    private System.Windows.Forms.Label LabelSendActivationInstruction;
    private System.Windows.Forms.Label LabelReceiveActivationCode;
    private System.Windows.Forms.Label LabelCloseActivationWindow;
    private System.Windows.Forms.GroupBox groupBoxRequestActivationCode;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;

    private RegistrationController _controller = null;

    private System.ComponentModel.IContainer components = null;

    public PanelRequestActivationCodeCode()
      {
      InitializeComponent();

      if (!DesignMode)
        Localization.SetControlsText(this);

      TextRendering.Set(this);
      }

    public PanelRequestActivationCodeCode(RegistrationController controller)
      : base(controller)
      {
      InitializeComponent();

      Localization.SetControlsText(this);
      TextRendering.Set(this);

      _controller = controller;
      // Replaces the cancel button's caption with the localized ButtonClose string.
      ButtonCancelCustomText = Localization.GetString("ButtonClose");

      // Set after SetControlsText, so the controller's address replaces whatever text the label
      // had from the designer or localization.
      LabelRegisterUrl.Text = _controller.RegistrationEmail;
      }

    private void LabelRegisterUrl_Click(object sender, EventArgs e)
      {
      // Builds the link from the label's current text, so it follows the address set in the
      // constructor; with the parameterless constructor it uses the designer text.
      HttpLinkLauncher.OpenLink("mailto:" + LabelRegisterUrl.Text);
      }

    protected override void Dispose(bool disposing)
      {
      if (disposing && (components != null))
        components.Dispose();

      base.Dispose(disposing);
      }

    private void InitializeComponent()
      {
      this.LabelRegisterUrl = new System.Windows.Forms.Label();
      this.LabelSendActivationInstruction = new System.Windows.Forms.Label();
      this.LabelReceiveActivationCode = new System.Windows.Forms.Label();
      this.LabelCloseActivationWindow = new System.Windows.Forms.Label();
      this.groupBoxRequestActivationCode = new System.Windows.Forms.GroupBox();
      this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
      this.groupBoxRequestActivationCode.SuspendLayout();
      this.tableLayoutPanel1.SuspendLayout();
      this.SuspendLayout();
      // 
      // LabelRegisterUrl
      // 
      this.LabelRegisterUrl.AutoSize = true;
      this.LabelRegisterUrl.Cursor = System.Windows.Forms.Cursors.Hand;
      this.LabelRegisterUrl.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.LabelRegisterUrl.ForeColor = System.Drawing.Color.MediumBlue;
      this.LabelRegisterUrl.Location = new System.Drawing.Point(3, 98);
      this.LabelRegisterUrl.Name = "LabelRegisterUrl";
      this.LabelRegisterUrl.Size = new System.Drawing.Size(147, 13);
      this.LabelRegisterUrl.TabIndex = 47;
      this.LabelRegisterUrl.Text = "register@vendor.example";
      this.LabelRegisterUrl.Click += new System.EventHandler(this.LabelRegisterUrl_Click);
      // 
      // LabelSendActivationInstruction
      // 
      this.LabelSendActivationInstruction.AutoSize = true;
      this.LabelSendActivationInstruction.Location = new System.Drawing.Point(3, 20);
      this.LabelSendActivationInstruction.Name = "LabelSendActivationInstruction";
      this.LabelSendActivationInstruction.Size = new System.Drawing.Size(156, 78);
      this.LabelSendActivationInstruction.TabIndex = 48;
      this.LabelSendActivationInstruction.Text = "Send:\r\n1) Serial Number,\r\n2) Request Code,\r\n3) Company name and address,\r\n4) User name and e-mail\r\nto:";
      // 
      // LabelReceiveActivationCode
      // 
      this.LabelReceiveActivationCode.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      this.LabelReceiveActivationCode.AutoSize = true;
      this.LabelReceiveActivationCode.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.LabelReceiveActivationCode.Location = new System.Drawing.Point(3, 121);
      this.LabelReceiveActivationCode.Name = "LabelReceiveActivationCode";
      this.LabelReceiveActivationCode.Size = new System.Drawing.Size(384, 13);
      this.LabelReceiveActivationCode.TabIndex = 49;
      this.LabelReceiveActivationCode.Text = "Activation Code will be sent to you in 24 hours.";
      // 
      // LabelCloseActivationWindow
      // 
      this.LabelCloseActivationWindow.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      this.LabelCloseActivationWindow.AutoSize = true;
      this.LabelCloseActivationWindow.Location = new System.Drawing.Point(3, 144);
      this.LabelCloseActivationWindow.Name = "LabelCloseActivationWindow";
      this.LabelCloseActivationWindow.Size = new System.Drawing.Size(384, 13);
      this.LabelCloseActivationWindow.TabIndex = 50;
      this.LabelCloseActivationWindow.Text = "You can close this window till you will receive Activation Code.";
      // 
      // groupBoxRequestActivationCode
      // 
      this.groupBoxRequestActivationCode.Controls.Add(this.tableLayoutPanel1);
      this.groupBoxRequestActivationCode.Dock = System.Windows.Forms.DockStyle.Fill;
      this.groupBoxRequestActivationCode.Location = new System.Drawing.Point(0, 0);
      this.groupBoxRequestActivationCode.Name = "groupBoxRequestActivationCode";
      this.groupBoxRequestActivationCode.Padding = new System.Windows.Forms.Padding(5, 3, 5, 5);
      this.groupBoxRequestActivationCode.Size = new System.Drawing.Size(400, 220);
      this.groupBoxRequestActivationCode.TabIndex = 51;
      this.groupBoxRequestActivationCode.TabStop = false;
      this.groupBoxRequestActivationCode.Text = "Request Activation Code";
      // 
      // tableLayoutPanel1
      // 
      this.tableLayoutPanel1.ColumnCount = 1;
      this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tableLayoutPanel1.Controls.Add(this.LabelSendActivationInstruction, 0, 1);
      this.tableLayoutPanel1.Controls.Add(this.LabelRegisterUrl, 0, 2);
      this.tableLayoutPanel1.Controls.Add(this.LabelReceiveActivationCode, 0, 4);
      this.tableLayoutPanel1.Controls.Add(this.LabelCloseActivationWindow, 0, 6);
      this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tableLayoutPanel1.Location = new System.Drawing.Point(5, 16);
      this.tableLayoutPanel1.Name = "tableLayoutPanel1";
      this.tableLayoutPanel1.RowCount = 8;
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tableLayoutPanel1.Size = new System.Drawing.Size(390, 199);
      this.tableLayoutPanel1.TabIndex = 51;
      // 
      // PanelRequestActivationCodeCode
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.groupBoxRequestActivationCode);
      this.Margin = new System.Windows.Forms.Padding(5, 3, 5, 5);
      this.Name = "PanelRequestActivationCodeCode";
      this.Size = new System.Drawing.Size(400, 220);
      this.groupBoxRequestActivationCode.ResumeLayout(false);
      this.tableLayoutPanel1.ResumeLayout(false);
      this.tableLayoutPanel1.PerformLayout();
      this.ResumeLayout(false);
      }
    }
}
