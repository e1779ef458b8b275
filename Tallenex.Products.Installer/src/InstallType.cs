namespace Tallenex.Products.Installer
{
  /// <summary>
  /// What a setup run does. Install becomes Repair when the same version is already installed.
  /// </summary>
  public enum InstallType
  {
    Undefined,
    Install,
    Repair,
    UnInstall,
    RollBack
  }
}
