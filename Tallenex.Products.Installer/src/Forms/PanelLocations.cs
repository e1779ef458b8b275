/*
 * Shows the program and library folders prefilled from the controller. Next checks both with
 * CheckLocation and stores them only when both pass, so a refusal leaves the controller's values
 * unchanged. PanelProgress follows.
 */
using System.Drawing;
using System.Windows.Forms;
using Tallenex.Gui.Wizard;

namespace Tallenex.Products.Installer.Forms
{
  /// <summary>
  /// The program and library folders; Next takes them once the controller accepts both.
  /// </summary>
  class PanelLocations : WizardPanel
  {
    private readonly SetupController _controller;
    private readonly TextBox _program;
    private readonly TextBox _library;

    public PanelLocations(IWizardData wizardData) : base(wizardData)
    {
      _controller = (SetupController)wizardData;
      Size = new Size(480, 320);
      _program = AddLocation("Program folder:", "TextBoxProgramLocation", _controller.ProgramLocation, 10);
      _library = AddLocation("Library folder:", "TextBoxLibraryLocation", _controller.LibraryLocation, 70);
      NextPanelClass = typeof(PanelProgress);
    }

    /// <summary>
    /// Places the label at top and its box 20 pixels below; tops of 10 and 70 give each pair 60
    /// pixels.
    /// </summary>
    private TextBox AddLocation(string caption, string name, string path, int top)
    {
      Controls.Add(new Label { Text = caption, Location = new Point(10, top), AutoSize = true });
      TextBox box = new TextBox { Name = name, Text = path, Location = new Point(10, top + 20), Width = 460 };
      Controls.Add(box);
      return box;
    }

    public override bool ButtonNextClicked()
    {
      // The library folder is checked only when the program folder passes. On false, neither
      // location is stored.
      if (!_controller.CheckLocation(_program.Text) || !_controller.CheckLocation(_library.Text))
        return false;
      _controller.ProgramLocation = _program.Text;
      _controller.LibraryLocation = _library.Text;
      return true;
    }
  }
}
