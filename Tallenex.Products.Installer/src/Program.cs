using System;
using System.Linq;

namespace Tallenex.Products.Installer
{
  /// <summary>
  /// The setup program's start. "/u" uninstalls, anything else installs or repairs ("/m" from the
  /// modify command lands here too); "/l &lt;lang&gt;" picks the language; "/s" runs silently on the
  /// console, as another version's setup calls the uninstaller; Setup reads the "/e ..." options.
  /// </summary>
  static class Program
  {
    [STAThread]
    static int Main(string[] args)
    {
      bool silent = args.Contains("/s");
      int languageIndex = Array.IndexOf(args, "/l");
      string language = languageIndex > -1 && languageIndex + 1 < args.Length ? args[languageIndex + 1] : null;
      Setup setup = new Setup(args);
      bool done = args.Contains("/u")
        ? setup.UnInstall(silent, language, silent)
        : setup.InstallRepairOrUninstall(silent, language, silent, null, null);
      return done ? 0 : 1;
    }
  }
}
