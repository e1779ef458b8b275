using Tallenex.Gui.Wizard;

namespace Tallenex.Products.Installer.Forms
{
  /// <summary>
  /// The setup window: an install goes through welcome/licence, locations and progress; a repair
  /// or an uninstall (already confirmed) goes straight to progress.
  /// </summary>
  class FormSetup : WizardForm
  {
    public FormSetup(SetupController controller)
      : base(controller.InstallType == InstallType.Install ? (WizardPanel)new PanelWelcome(controller) : new PanelProgress(controller))
    {
      Text = controller.Product.DisplayName + " " + controller.Product.DisplayVersion;
      if (controller.InstallIcon != null)
        Icon = controller.InstallIcon;
    }
  }
}
