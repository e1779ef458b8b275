/*
 * Builds the first install page from docked controls: optional images, a welcome line, a language
 * list, the licence text, a footer and an accept box. Choosing a language updates the controller
 * and Localization, then reloads the licence. Ticking the box runs the same refresh. ShowLicence
 * picks the next panel: PanelLocations when there is no licence file or it is accepted, otherwise
 * none.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Tallenex.Gui.Wizard;
using Tallenex.Mui;

namespace Tallenex.Products.Installer.Forms
{
  /// <summary>
  /// Welcome, language and licence agreement. With an agreement, Next opens once it is accepted.
  /// </summary>
  class PanelWelcome : WizardPanel
  {
    private readonly SetupController _controller;
    private readonly ComboBox _language = new ComboBox { Name = "ComboBoxLanguage", DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Top };
    private readonly TextBox _licence = new TextBox { Name = "TextBoxLicence", Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill };
    private readonly CheckBox _accept = new CheckBox { Name = "CheckBoxAccept", Text = "I accept the licence agreement", Dock = DockStyle.Bottom };

    public PanelWelcome(IWizardData wizardData) : base(wizardData)
    {
      _controller = (SetupController)wizardData;
      Size = new Size(480, 320);
      // Docking goes from the last control added to the first, so the licence text fills what is left.
      Controls.Add(_licence);
      if (_controller.CustomInstallLeftImage != null)
        Controls.Add(new PictureBox { Image = _controller.CustomInstallLeftImage, Dock = DockStyle.Left, Width = _controller.CustomInstallLeftImage.Width });
      Controls.Add(_accept);
      Controls.Add(new Label { Text = _controller.FooterText, Dock = DockStyle.Bottom, ForeColor = Color.DimGray });
      Controls.Add(_language);
      Controls.Add(new Label { Text = "Welcome to the setup of " + _controller.Product.DisplayName + " " + _controller.Product.DisplayVersion + ".", Dock = DockStyle.Top, Height = 30 });
      if (_controller.CustomInstallTopImage != null)
        Controls.Add(new PictureBox { Image = _controller.CustomInstallTopImage, Dock = DockStyle.Top, Height = _controller.CustomInstallTopImage.Height });

      foreach (string language in _controller.Configuration.Languages)
        _language.Items.Add(new LanguageDefinition(language));
      // IndexOf gives -1 for a language not in the list, leaving nothing selected. The handler is
      // attached afterwards, so this first selection does not fire it.
      _language.SelectedIndex = _controller.Configuration.Languages.IndexOf(_controller.Language);
      _language.SelectedIndexChanged += (s, e) =>
      {
        _controller.Language = ((LanguageDefinition)_language.SelectedItem).TwoLetterISOLanguageName;
        Localization.Language = _controller.Language;
        ShowLicence();
      };
      _accept.CheckedChanged += (s, e) => ShowLicence();
      ShowLicence();
    }

    private void ShowLicence()
    {
      // The file is read again on every call, so a language change shows the path the controller
      // now reports. A null path empties the text and hides the accept box.
      string path = _controller.LicenceAgreementFilePath;
      _licence.Text = path != null ? File.ReadAllText(path) : "";
      _accept.Visible = path != null;
      NextPanelClass = path == null || _accept.Checked ? typeof(PanelLocations) : null;
    }
  }
}
