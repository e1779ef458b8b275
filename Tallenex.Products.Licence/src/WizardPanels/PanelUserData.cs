/*
 * Collects five text fields into the controller, then calls RequestActivationCode with firesError
 * set and returns its result from ButtonNextClicked. The next panel is chosen once, in the
 * constructor, from ITSNF on the serial number held at that moment.
 */
using System.Windows.Forms;
using Tallenex.Gui.Forms.Utils;
using Tallenex.Gui.Wizard;
using Tallenex.Mui;

namespace Tallenex.Products.Licence.WizardPanels
  {
  /// <summary>
  /// Takes the user's and company's data and requests the activation online. A full licence is
  /// then activated; for a trial the activation code is not taken from the answer, so the next
  /// step is to enter it.
  /// </summary>
  internal class PanelUserData : WizardPanel
    {
    private TextBox TextBoxFirstName;
    private TextBox TextBoxLastName;
    private TextBox TextBoxEmail;
    private TextBox TextBoxCompanyName;
    private TextBox TextBoxCompanyAddress;

    private RegistrationController _controller = null;

    public PanelUserData(RegistrationController controller)
      : base(controller)
      {
      InitializeComponent();

      Localization.SetControlsText(this);
      TextRendering.Set(this);

      _controller = controller;
      NextPanelClass = Activation.ITSNF(_controller.SerialNumber) ? typeof(PanelEnterActivationCode) : typeof(PanelManualActivationFinished);
      }

    public override bool ButtonNextClicked()
      {
      // The text is passed on without checks; a server ResultCode of 100 is what reports errors in
      // the form.
      _controller.SetUserData(TextBoxFirstName.Text, TextBoxLastName.Text, TextBoxEmail.Text, TextBoxCompanyName.Text, TextBoxCompanyAddress.Text);
      return _controller.RequestActivationCode(true);
      }

    private TextBox AddField(TableLayoutPanel table, string name, string text)
      {
      // Each field adds a label and a text box, so the control count halved is the next row: the
      // third call sees 4 controls and uses row 2.
      int row = table.Controls.Count / 2;
      TextBox textBox = new TextBox { Name = "TextBox" + name, Width = 250 };
      table.Controls.Add(new Label { Name = "Label" + name, Text = text, AutoSize = true }, 0, row);
      table.Controls.Add(textBox, 1, row);
      return textBox;
      }

    private void InitializeComponent()
      {
      GroupBox groupBoxUserData = new GroupBox { Name = "groupBoxUserData", Text = "User data", Dock = DockStyle.Fill };
      TableLayoutPanel table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2 };
      TextBoxFirstName = AddField(table, "FirstName", "First name");
      TextBoxLastName = AddField(table, "LastName", "Last name");
      TextBoxEmail = AddField(table, "Email", "E-mail");
      TextBoxCompanyName = AddField(table, "CompanyName", "Company name");
      TextBoxCompanyAddress = AddField(table, "CompanyAddress", "Company address");
      groupBoxUserData.Controls.Add(table);
      Controls.Add(groupBoxUserData);
      Name = "PanelUserData";
      Size = new System.Drawing.Size(400, 220);
      }
    }
}
