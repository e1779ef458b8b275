using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Tallenex.Revit.LE.NetworkLicense.Classes;

namespace Tallenex.Revit.LE.NetworkLicense.Applications
{
    /// <summary>
    /// The add-in's start: the language of the installed package, the ribbon, and the idling
    /// check that releases the licence after the set inactivity.
    /// </summary>
    [RegenerationAttribute(RegenerationOption.Manual)]
    [TransactionAttribute(TransactionMode.Manual)]
    public class StartUp : IExternalApplication
    {
        /// <summary>
        /// When true the general licence file's key also holds the MAC address of the share's
        /// server; otherwise the server's host name and the folder alone.
        /// </summary>
        public static bool useMacForEncryption = false;

        public Result OnStartup(UIControlledApplication application)
        {
            Tallenex.Mui.Localization.Language = CurrentPackage.InstalledPackage.Language;

            Menu.CreateMenu.Create(application);

            NetworkLicenseManager_Runner.Start(application);

            return Result.Succeeded;
        }

        /// <summary>
        /// The seat stays taken: the user's licence record is kept between sessions (see
        /// NetworkLicenseManager.UserLicenseExpireTimeSpan) until released by hand or by the idling check.
        /// </summary>
        public Result OnShutdown(UIControlledApplication application)
        {
            NetworkLicenseManager_Runner.Shutdown(application);

            return Result.Succeeded;
        }
    }
}
