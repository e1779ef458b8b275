/*
 * Wizard step for choosing trial or full licence and entering a serial number; every radio or text
 * change recomputes whether the box is editable and which panel comes next, and Next passes the
 * number to RegistrationController.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Tallenex.Gui.Forms.Utils;
using Tallenex.Gui.Wizard;
using Tallenex.Mui;

namespace Tallenex.Products.Licence.WizardPanels
  {
  internal class PanelEnterSerialNumber : WizardPanel
    {
    private System.Windows.Forms.RadioButton RadioButtonFullLicence;
    private System.Windows.Forms.RadioButton RadioButtonTrialLicence;
    private System.Windows.Forms.Label LabelSerialNumber;
    private System.Windows.Forms.TextBox TextBoxSerialNumber;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    private System.Windows.Forms.Label LabelSelectLicenceType;
    private System.Windows.Forms.GroupBox groupBoxSerialNumber;

    private RegistrationController _controller = null;

    private System.ComponentModel.IContainer components = null;

    public PanelEnterSerialNumber()
      {
      InitializeComponent();

      if (!DesignMode)
        Localization.SetControlsText(this);

      TextRendering.Set(this);
      }

    public PanelEnterSerialNumber(RegistrationController controller)
      : base(controller)
      {
      InitializeComponent();

      Localization.SetControlsText(this);
      TextRendering.Set(this);

      _controller = controller;

      AllowToReturnToThisStep = false;

      // _controller must be set first because InitializePanel reads it; the refresh calls cover
      // the case where the trial button, already checked by the designer, is checked again and
      // raises no CheckedChanged.
      InitializePanel();
      RefreshSerialNumberField();
      RefreshNextPanelClass();
      }

    /// <summary>
    /// Preselects a licence type from the controller's serial number: full with the number copied
    /// into the box when it passes CSNF but not ITSNF, trial otherwise.
    /// </summary>
    private void InitializePanel()
      {
      if (Activation.CSNF(_controller.SerialNumber))
        {
        if (Activation.ITSNF(_controller.SerialNumber))
          RadioButtonTrialLicence.Checked = true;
        else
          {
          RadioButtonFullLicence.Checked = true;
          TextBoxSerialNumber.Text = _controller.SerialNumber;
          }
        }
      else
        RadioButtonTrialLicence.Checked = true;
      }

    private void RadioButtonTrialLicence_CheckedChanged(object sender, EventArgs e)
      {
      RefreshSerialNumberField();
      RefreshNextPanelClass();
      }

    private void RadioButtonFullLicence_CheckedChanged(object sender, EventArgs e)
      {
      RefreshSerialNumberField();
      RefreshNextPanelClass();
      }

    private void TextBoxSerialNumber_TextChanged(object sender, EventArgs e)
      {
      RefreshNextPanelClass();
      }

    private void RefreshSerialNumberField()
      {
      // Editable only for a full licence; trial fills in fixed text, which stays in the box if the
      // user then switches to full.
      TextBoxSerialNumber.ReadOnly = !RadioButtonFullLicence.Checked;
      if (RadioButtonTrialLicence.Checked)
        TextBoxSerialNumber.Text = "000-00000000";
      }

    private void RefreshNextPanelClass()
      {
      // Trial always leads to PanelActivationType; full does only when the typed text passes CSNF
      // and fails ITSNF, otherwise NextPanelClass is cleared.
      if(RadioButtonTrialLicence.Checked
          || (RadioButtonFullLicence.Checked
                && !Activation.ITSNF(TextBoxSerialNumber.Text)
                && Activation.CSNF(TextBoxSerialNumber.Text)
              ))
        NextPanelClass = typeof(PanelActivationType);
      else
        NextPanelClass = null;
      }

    public override bool ButtonNextClicked()
      {
      // Only the CSNF check is repeated here; the controller's result is returned, and false is
      // returned without calling it when the check fails.
      if (Activation.CSNF(TextBoxSerialNumber.Text))
        return _controller.SetSerialNumber(TextBoxSerialNumber.Text);

      return false;
      }

    protected override void Dispose(bool disposing)
      {
      if (disposing && (components != null))
        components.Dispose();

      base.Dispose(disposing);
      }

    private void InitializeComponent()
      {
      this.RadioButtonFullLicence = new System.Windows.Forms.RadioButton();
      this.RadioButtonTrialLicence = new System.Windows.Forms.RadioButton();
      this.LabelSerialNumber = new System.Windows.Forms.Label();
      this.TextBoxSerialNumber = new System.Windows.Forms.TextBox();
      this.LabelSelectLicenceType = new System.Windows.Forms.Label();
      this.groupBoxSerialNumber = new System.Windows.Forms.GroupBox();
      this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
      this.groupBoxSerialNumber.SuspendLayout();
      this.tableLayoutPanel1.SuspendLayout();
      this.SuspendLayout();
      // 
      // RadioButtonFullLicence
      // 
      this.RadioButtonFullLicence.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.RadioButtonFullLicence.AutoSize = true;
      this.tableLayoutPanel1.SetColumnSpan(this.RadioButtonFullLicence, 2);
      this.RadioButtonFullLicence.Location = new System.Drawing.Point(42, 69);
      this.RadioButtonFullLicence.Name = "RadioButtonFullLicence";
      this.RadioButtonFullLicence.Size = new System.Drawing.Size(78, 17);
      this.RadioButtonFullLicence.TabIndex = 12;
      this.RadioButtonFullLicence.TabStop = true;
      this.RadioButtonFullLicence.Text = "Full licence";
      this.RadioButtonFullLicence.UseVisualStyleBackColor = true;
      this.RadioButtonFullLicence.CheckedChanged += new System.EventHandler(this.RadioButtonFullLicence_CheckedChanged);
      // 
      // RadioButtonTrialLicence
      // 
      this.RadioButtonTrialLicence.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.RadioButtonTrialLicence.AutoSize = true;
      this.RadioButtonTrialLicence.Checked = true;
      this.tableLayoutPanel1.SetColumnSpan(this.RadioButtonTrialLicence, 2);
      this.RadioButtonTrialLicence.Location = new System.Drawing.Point(42, 46);
      this.RadioButtonTrialLicence.Name = "RadioButtonTrialLicence";
      this.RadioButtonTrialLicence.Size = new System.Drawing.Size(82, 17);
      this.RadioButtonTrialLicence.TabIndex = 11;
      this.RadioButtonTrialLicence.TabStop = true;
      this.RadioButtonTrialLicence.Text = "Trial licence";
      this.RadioButtonTrialLicence.UseVisualStyleBackColor = true;
      this.RadioButtonTrialLicence.CheckedChanged += new System.EventHandler(this.RadioButtonTrialLicence_CheckedChanged);
      // 
      // LabelSerialNumber
      // 
      this.LabelSerialNumber.Anchor = System.Windows.Forms.AnchorStyles.Right;
      this.LabelSerialNumber.AutoSize = true;
      this.tableLayoutPanel1.SetColumnSpan(this.LabelSerialNumber, 2);
      this.LabelSerialNumber.Location = new System.Drawing.Point(3, 115);
      this.LabelSerialNumber.Name = "LabelSerialNumber";
      this.LabelSerialNumber.Size = new System.Drawing.Size(73, 13);
      this.LabelSerialNumber.TabIndex = 6;
      this.LabelSerialNumber.Text = "Serial Number";
      // 
      // TextBoxSerialNumber
      // 
      this.TextBoxSerialNumber.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.TextBoxSerialNumber.Location = new System.Drawing.Point(82, 112);
      this.TextBoxSerialNumber.MaxLength = 12;
      this.TextBoxSerialNumber.Name = "TextBoxSerialNumber";
      this.TextBoxSerialNumber.Size = new System.Drawing.Size(100, 20);
      this.TextBoxSerialNumber.TabIndex = 13;
      this.TextBoxSerialNumber.TextChanged += new System.EventHandler(this.TextBoxSerialNumber_TextChanged);
      // 
      // LabelSelectLicenceType
      // 
      this.LabelSelectLicenceType.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      this.LabelSelectLicenceType.AutoSize = true;
      this.tableLayoutPanel1.SetColumnSpan(this.LabelSelectLicenceType, 3);
      this.LabelSelectLicenceType.Location = new System.Drawing.Point(3, 20);
      this.LabelSelectLicenceType.Name = "LabelSelectLicenceType";
      this.LabelSelectLicenceType.Size = new System.Drawing.Size(384, 13);
      this.LabelSelectLicenceType.TabIndex = 9;
      this.LabelSelectLicenceType.Text = "Select licence type and enter Serial Number.";
      // 
      // groupBoxSerialNumber
      // 
      this.groupBoxSerialNumber.Controls.Add(this.tableLayoutPanel1);
      this.groupBoxSerialNumber.Dock = System.Windows.Forms.DockStyle.Fill;
      this.groupBoxSerialNumber.Location = new System.Drawing.Point(0, 0);
      this.groupBoxSerialNumber.Name = "groupBoxSerialNumber";
      this.groupBoxSerialNumber.Padding = new System.Windows.Forms.Padding(5, 3, 5, 5);
      this.groupBoxSerialNumber.Size = new System.Drawing.Size(400, 220);
      this.groupBoxSerialNumber.TabIndex = 10;
      this.groupBoxSerialNumber.TabStop = false;
      this.groupBoxSerialNumber.Text = "Serial number";
      // 
      // tableLayoutPanel1
      // 
      this.tableLayoutPanel1.AutoSize = true;
      this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.tableLayoutPanel1.ColumnCount = 3;
      this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tableLayoutPanel1.Controls.Add(this.LabelSelectLicenceType, 0, 1);
      this.tableLayoutPanel1.Controls.Add(this.LabelSerialNumber, 0, 6);
      this.tableLayoutPanel1.Controls.Add(this.TextBoxSerialNumber, 2, 6);
      this.tableLayoutPanel1.Controls.Add(this.RadioButtonFullLicence, 1, 4);
      this.tableLayoutPanel1.Controls.Add(this.RadioButtonTrialLicence, 1, 3);
      this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tableLayoutPanel1.Location = new System.Drawing.Point(5, 16);
      this.tableLayoutPanel1.Name = "tableLayoutPanel1";
      this.tableLayoutPanel1.RowCount = 8;
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tableLayoutPanel1.Size = new System.Drawing.Size(390, 199);
      this.tableLayoutPanel1.TabIndex = 10;
      // 
      // PanelEnterSerialNumber
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.groupBoxSerialNumber);
      this.Name = "PanelEnterSerialNumber";
      this.Size = new System.Drawing.Size(400, 220);
      this.groupBoxSerialNumber.ResumeLayout(false);
      this.groupBoxSerialNumber.PerformLayout();
      this.tableLayoutPanel1.ResumeLayout(false);
      this.tableLayoutPanel1.PerformLayout();
      this.ResumeLayout(false);
      }
    }
}
