/*
 * Starts the add-in by restoring the culture, checking the installed package, setting the
 * interface language and building the ribbon menu. On shutdown it removes the template copy and
 * kills the browser processes.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;

using Tallenex.Revit.SmartBrowser.Menu;
using Tallenex.Mui.Utils;
using Tallenex.Revit.SmartBrowser.CheckoutUserCommands;
using Tallenex.Revit.SmartBrowser.Checkout;
using Tallenex.Revit.SmartBrowser.Checkout.Package;

namespace Tallenex.Revit.SmartBrowser.Applications
{
    [Regeneration(RegenerationOption.Manual), Transaction(TransactionMode.Manual)]
    public class StartUp : IExternalApplication
    {
        public Result OnStartup(UIControlledApplication application)
        {
            Culture.ResetCurrentCultureToOriginal();
            // A failed check returns Failed before any menu is built, so no commands appear.
            if (!CheckCurrentPackageAndSoftware.Check())
                return Result.Failed;
            
            // Must run before the menu is created, because every menu label comes from
            // Localization.GetString.
            Tallenex.Mui.Localization.Language = CurrentPackage.InstalledPackage.Language;

            CreateMenu.Create(application);

            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            // Removes the template copy used while refreshing family parameters, if one is still
            // on disk.
            if (System.IO.File.Exists(LoadFamily.ReadParameters.fullPathTemplateToCopy))
            {
                System.IO.File.Delete(LoadFamily.ReadParameters.fullPathTemplateToCopy);
            }

            // Kills every process named Tallenex.Revit.FamilyBrowserXML and ignores any error.
            Utilities.FamilyBrowserFormShutDown();

            return Result.Succeeded;
        }  
    }

}
