/*
 * Runs setup from command-line arguments: it builds a SetupController, initialises it, then runs
 * the job either headless with console progress and completion handlers or through the FormSetup
 * dialog, and finally reads the controller's AsyncInstallResult. The constructor detects an
 * educational install from "/e" and its value switches, and after a completed install those
 * details go to the licence manager for activation. After a completed uninstall,
 * DeleteUnDeletedFilesAndFolders removes leftovers. In headless mode a failed or cancelled install
 * starts a rollback from the completion handler.
 */
using System;
using System.Linq;
using System.Text;
using Tallenex.Mui;
using System.Windows.Forms;
using Tallenex.RevitProducts;
using Tallenex.Logging;
using Tallenex.Products.Installer.Forms;
using Tallenex.Gui;
using Tallenex.Products.Licence;

namespace Tallenex.Products.Installer
{
  class Setup
  {
    private string[] _installerArgs = null;
    private string serialNumber = null;
    private string firstName = null;
    private string lastName = null;
    private string email = null;
    private string companyName = null;
    private string companyAddress = null;
    private SetupController _controller;
    private bool isEducational = false;

    internal Setup(string[] installerArgs)
    {
      _installerArgs = installerArgs;
      // Educational mode needs "/e" plus all six value switches; it is cleared below if any value
      // is missing, so a partial set installs without activation.
      isEducational = installerArgs.Contains("/e");
      if (isEducational)
      {
        serialNumber = GetArgumentValue(installerArgs, "/esn");
        firstName = GetArgumentValue(installerArgs, "/efn");
        lastName = GetArgumentValue(installerArgs, "/eln");
        companyName = GetArgumentValue(installerArgs, "/ecn");
        companyAddress = GetArgumentValue(installerArgs, "/eca");
        email = GetArgumentValue(installerArgs, "/eem");
        isEducational = serialNumber != null && firstName != null && lastName != null && companyName != null && companyAddress != null && email != null;
      }
    }
    /// <summary>
    /// Returns the argument after the first occurrence of code, or null when code is absent or
    /// last; e.g. for {"/e","/esn","123"} and "/esn": index 1, count 3 &gt;= 3, so "123".
    /// </summary>
    private string GetArgumentValue(string[] args, string code)
    {
      var index = args.ToList().IndexOf(code);
      return (index > -1 && args.Count() >= index + 2) ? args[index + 1] : null;
    }

    // I/O functions

    /// <summary>
    /// Install/Repair or Uninstall the programe from the interface.
    /// </summary>
    /// <returns>true when succesful</returns>
    public bool InstallRepairOrUninstall(bool silent, string language, bool noInterface, string programLocation, string libraryLocation)
    {
      _controller = new SetupController(InstallType.Install, silent, noInterface, _installerArgs);
      // If Init fails nothing is started; non-silent console runs wait for a key before returning
      // false.
      if (!_controller.Init(language, programLocation, libraryLocation))
      {
        if (noInterface && !silent)
        {
          Console.WriteLine("Press any key to finish...");
          Console.ReadKey();
        }
        return false;
      }
      if (noInterface)
      { 
        // no ui
        _controller.InstallProgress += new SetupController.InstallProgressDelegate(Controller_InstallProgress);
        // Handlers are attached before the start call, so progress and completion are reported to
        // the console.
        _controller.InstallCompleted += new SetupController.InstallCompletedDelegate(Controller_InstallCompleted);
        _controller.StartAsyncInstall(null, true);
      }
      else
      {
        // ui
        FormSetup formSetup = new FormSetup(_controller);
        // ShowDialog blocks until the form closes; the result is then read from the same
        // controller.
        formSetup.ShowDialog();
      }
      if (noInterface && !silent)
      {
        Console.WriteLine("Press any key to finish...");
        Console.ReadKey();
      }
      // Any result other than Completed, including Canceled, returns false.
      if (_controller.AsyncInstallResult != InstallResult.Completed)
      {
        return false;
      }
      else
      {
        // Reads InstallType from the controller at this point rather than assuming Install; after
        // an uninstall, leftover files and folders are removed.
        if (_controller.InstallType == InstallType.UnInstall)
        {
          _controller.DeleteUnDeletedFilesAndFolders();
        }
        if (_controller.InstallType == InstallType.Install && isEducational) {
          Console.WriteLine("Educational activation started ...");
          Package product = _controller.Product;
  
          // A failed activation does not change the return value: the install still counts as
          // successful, and a message box appears only when the UI is used.
          if (Tallenex.Products.Licence.Manager.SetEducationalRegistration( product, serialNumber, firstName, lastName, email, companyName, companyAddress, true))
          {
            Console.WriteLine("Educational activation ended succesfuly.");
          }
          else
          {
            // chyba aktivace
            Console.WriteLine("Educational activation ended with error.");
            if (!noInterface)
            {
              MessageBox.Show(Localization.GetString("Error_CannotActivate"), Localization.GetString("Error_Caption"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
          }
          Console.WriteLine("Educational activation ended");
        }
        return true;
      }
    }

    /// <summary>
    /// Handler for the end of Install async operation.
    /// </summary>
    private void Controller_InstallCompleted()
    {
      // Only a failed or cancelled Install starts a rollback; Repair and UnInstall outcomes are
      // only reported, and RollBack results are ignored.
      switch (_controller.AsyncInstallType)
      {
        case InstallType.Install:
          switch (_controller.AsyncInstallResult)
          {
            case InstallResult.Completed:
              Console.WriteLine("Install completed.");
              break;
            case InstallResult.Failed:
              Console.WriteLine("Install failed!");
              _controller.ShowError(_controller.AsyncInstallErrorMessage);
              // do rollback
              _controller.StartAsyncRollBack(true);
              break;
            case InstallResult.Canceled:
              Console.WriteLine("Install canceled!");
              // do rollback
              _controller.StartAsyncRollBack(true);
              break;
          }
          break;
        case InstallType.Repair:
          switch (_controller.AsyncInstallResult)
          {
            case InstallResult.Completed:
              Console.WriteLine("Repair completed.");
              break;
            case InstallResult.Failed:
              Console.WriteLine("Repair failed!");
              _controller.ShowError(_controller.AsyncInstallErrorMessage);
              break;
            case InstallResult.Canceled:
              Console.WriteLine("Repair canceled!");
              break;
          }
          break;
        case InstallType.UnInstall:
          switch (_controller.AsyncInstallResult)
          {
            case InstallResult.Completed:
              Console.WriteLine("Uninstall completed.");
              break;
            case InstallResult.Failed:
              Console.WriteLine("Uninstall failed!");
              _controller.ShowError(_controller.AsyncInstallErrorMessage);
              break;
            case InstallResult.Canceled:
              Console.WriteLine("Uninstall canceled!");
              break;
          }
          break;
        case InstallType.RollBack:
          switch (_controller.AsyncInstallResult)
          {
            case InstallResult.Completed:
              break;
            case InstallResult.Failed:
              break;
            case InstallResult.Canceled:
              break;
          }
          break;
      }
    }

    /// <summary>
    /// Handler for the status change of the Instll
    /// </summary>
    /// <param name="status"></param>
    /// <param name="proc"></param>
    private void Controller_InstallProgress(string status, int proc)
    {
      // status serves as a format string with proc as {0}, e.g. "Copying {0}%" with 40 prints
      // "Copying 40%"; a status without placeholders prints unchanged.
      Console.WriteLine(status, proc);
    }

    /// <summary>
    /// UnInstall the programe from the interface.
    /// </summary>
    /// <returns>true when succesful</returns>
    public bool UnInstall(bool silent, string language, bool noInterface)
    {
      // Same flow as InstallRepairOrUninstall, but without program or library locations, and with
      // a UI the user must confirm first; declining returns false before any form opens.
      _controller = new SetupController(InstallType.UnInstall, silent, noInterface, _installerArgs);
      if (!_controller.Init(language, null, null))
      {
        if (noInterface && !silent)
        {
          Console.WriteLine("Press any key to finish...");
          Console.ReadKey();
        }
        return false;
      }
      if(!noInterface)
      {
        if (!_controller.ConfirmUninstall())
        {
          return false;
        }
      }
      if (noInterface)
      {
        // no ui
        _controller.InstallProgress += new SetupController.InstallProgressDelegate(Controller_InstallProgress);
        _controller.InstallCompleted += new SetupController.InstallCompletedDelegate(Controller_InstallCompleted);
        _controller.StartAsyncInstall(null, true);
      }
      else
      {
        // ui
        FormSetup formSetup = new FormSetup(_controller);
        formSetup.ShowDialog();
      }
      if (noInterface && !silent)
      {
        Console.WriteLine("Press any key to finish...");
        Console.ReadKey();
      }
      if (_controller.AsyncInstallResult != InstallResult.Completed)
      {
        return false;
      }
      else
      {
        // Leftover cleanup runs only after a Completed result.
        _controller.DeleteUnDeletedFilesAndFolders();
        return true;
      }
    }
  }
}
