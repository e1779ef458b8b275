/*
 * Passes the typed activation code to SetActivationCode with firesError set, so any failure is
 * shown in a message box and ButtonNextClicked returns false; the next panel is always
 * PanelManualActivationFinished.
 */
using System.Windows.Forms;
using Tallenex.Gui.Forms.Utils;
using Tallenex.Gui.Wizard;
using Tallenex.Mui;

namespace Tallenex.Products.Licence.WizardPanels
  {
  /// <summary>
  /// Takes the activation code received for the request code, and activates with it.
  /// </summary>
  internal class PanelEnterActivationCode : WizardPanel
    {
    private TextBox TextBoxActivationCode;

    private RegistrationController _controller = null;

    public PanelEnterActivationCode(RegistrationController controller)
      : base(controller)
      {
      InitializeComponent();

      Localization.SetControlsText(this);
      TextRendering.Set(this);

      _controller = controller;
      NextPanelClass = typeof(PanelManualActivationFinished);
      }

    public override bool ButtonNextClicked()
      {
      // Trim drops spaces and line breaks around a pasted code; spaces inside it are kept.
      return _controller.SetActivationCode(TextBoxActivationCode.Text.Trim(), true);
      }

    private void InitializeComponent()
      {
      GroupBox groupBoxActivationCode = new GroupBox { Name = "groupBoxActivationCode", Text = "Activation Code", Dock = DockStyle.Fill };
      TableLayoutPanel table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2 };
      TextBoxActivationCode = new TextBox { Name = "TextBoxActivationCode", Width = 250 };
      table.Controls.Add(new Label { Name = "LabelActivationCode", Text = "Activation Code", AutoSize = true }, 0, 0);
      table.Controls.Add(TextBoxActivationCode, 1, 0);
      groupBoxActivationCode.Controls.Add(table);
      Controls.Add(groupBoxActivationCode);
      Name = "PanelEnterActivationCode";
      Size = new System.Drawing.Size(400, 220);
      }
    }
}
