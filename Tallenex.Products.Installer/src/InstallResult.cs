namespace Tallenex.Products.Installer
{
  /// <summary>
  /// Outcome of an install, repair, uninstall or rollback run; Undefined until one has ended.
  /// </summary>
  public enum InstallResult
  {
    Undefined,
    Completed,
    Failed,
    Canceled
  }
}
