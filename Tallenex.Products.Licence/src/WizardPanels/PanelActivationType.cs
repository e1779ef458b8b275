/*
 * Shows the controller's serial number and request code read-only and lets the user choose the
 * next wizard panel with four radio buttons. Every CheckedChanged recomputes NextPanelClass; the
 * final else, which the new-serial-number button reaches, leads to PanelEnterSerialNumber.
 */
using System;
using System.Windows.Forms;
using Tallenex.Gui.Forms.Utils;
using Tallenex.Gui.Wizard;
using Tallenex.Mui;

namespace Tallenex.Products.Licence.WizardPanels
  {
  /// <summary>
  /// Shows the serial number and request code, and chooses how to activate: online, by an
  /// e-mailed request, by entering the activation code received, or with another serial number.
  /// </summary>
  internal class PanelActivationType : WizardPanel
    {
    private TextBox TextBoxSerialNumber;
    private TextBox TextBoxRequestCode;
    private RadioButton RadioButtonOnline;
    private RadioButton RadioButtonEmail;
    private RadioButton RadioButtonActivationCode;
    private RadioButton RadioButtonNewSerialNumber;

    private RegistrationController _controller = null;

    public PanelActivationType(RegistrationController controller)
      : base(controller)
      {
      InitializeComponent();

      Localization.SetControlsText(this);
      TextRendering.Set(this);

      _controller = controller;
      TextBoxSerialNumber.Text = _controller.SerialNumber;
      TextBoxRequestCode.Text = _controller.RequestCode;
      // Needed because RadioButtonOnline is checked in InitializeComponent before the handler is
      // attached, so no event sets the first NextPanelClass.
      RefreshNextPanelClass(this, EventArgs.Empty);
      }

    private void RefreshNextPanelClass(object sender, EventArgs e)
      {
      if (RadioButtonOnline.Checked)
        NextPanelClass = typeof(PanelUserData);
      else if (RadioButtonEmail.Checked)
        NextPanelClass = typeof(PanelRequestActivationCodeCode);
      else if (RadioButtonActivationCode.Checked)
        NextPanelClass = typeof(PanelEnterActivationCode);
      else
        NextPanelClass = typeof(PanelEnterSerialNumber);
      }

    public override bool ButtonNextClicked()
      {
      // Another serial number drops the pending request, so the serial number step shows again.
      if (RadioButtonNewSerialNumber.Checked)
        _controller.AbortActivation();
      // Next is never refused here, whatever the choice.
      return true;
      }

    private void InitializeComponent()
      {
      GroupBox groupBoxActivationType = new GroupBox { Name = "groupBoxActivationType", Text = "Activation", Dock = DockStyle.Fill };
      TableLayoutPanel table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoSize = true };
      TextBoxSerialNumber = new TextBox { Name = "TextBoxSerialNumber", ReadOnly = true, Width = 100 };
      TextBoxRequestCode = new TextBox { Name = "TextBoxRequestCode", ReadOnly = true, Width = 250 };
      RadioButtonOnline = new RadioButton { Name = "RadioButtonOnline", Text = "Activate online", AutoSize = true, Checked = true };
      RadioButtonEmail = new RadioButton { Name = "RadioButtonEmail", Text = "Request Activation Code by e-mail", AutoSize = true };
      RadioButtonActivationCode = new RadioButton { Name = "RadioButtonActivationCode", Text = "Enter Activation Code", AutoSize = true };
      RadioButtonNewSerialNumber = new RadioButton { Name = "RadioButtonNewSerialNumber", Text = "Enter another Serial Number", AutoSize = true };
      table.Controls.Add(new Label { Name = "LabelSerialNumber", Text = "Serial Number", AutoSize = true }, 0, 0);
      table.Controls.Add(TextBoxSerialNumber, 1, 0);
      table.Controls.Add(new Label { Name = "LabelRequestCode", Text = "Request Code", AutoSize = true }, 0, 1);
      table.Controls.Add(TextBoxRequestCode, 1, 1);
      int row = 2;
      foreach (RadioButton radioButton in new[] { RadioButtonOnline, RadioButtonEmail, RadioButtonActivationCode, RadioButtonNewSerialNumber })
        {
        radioButton.CheckedChanged += RefreshNextPanelClass;
        table.Controls.Add(radioButton, 0, row);
        table.SetColumnSpan(radioButton, 2);
        row++;
        }
      groupBoxActivationType.Controls.Add(table);
      Controls.Add(groupBoxActivationType);
      Name = "PanelActivationType";
      Size = new System.Drawing.Size(400, 220);
      }
    }
}
