/*
 * Revit command that shows the product's about window. It sets the UI language from the installed
 * package and configures the application domain with the product names and help URL. It then
 * restores the original culture and hands the localized about text, the package and the component
 * id to Manager.ShowAboutInfo.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using Tallenex.Revit.LE.NetworkLicense.ExtentionFunctions;
using Tallenex.Revit.LE.NetworkLicense.Properties;
using Tallenex.Revit.LE.NetworkLicense.Commands;

using Tallenex.Products.Licence;
using Tallenex.Gui;
using Tallenex.Revit.LE.Extentions.Common;

namespace Tallenex.Revit.LE.NetworkLicense.Commands
{
    [Transaction(TransactionMode.ReadOnly)]
    [Journaling(JournalingMode.UsingCommandData)]
    public class About : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // The language is set first so that InitAppDomain and GetString both use the installed
            // package's language.
            Tallenex.Mui.Localization.Language = CurrentPackage.InstalledPackage.Language;
            ConfigAppDomain.InitAppDomain(Tallenex.Mui.Localization.Language, Tallenex.Revit.LE.NetworkLicense.Properties.Resources.ApplicationData_Product,
                Tallenex.Revit.LE.NetworkLicense.Properties.Resources.ApplicationData_SubProduct, EHelpWeb.GetHelpURL());           
            Tallenex.Mui.Utils.Culture.ResetCurrentCultureToOriginal();
            string aboutStirngProduct = Tallenex.Mui.Localization.GetString("labelAboutText");
            Manager.ShowAboutInfo(CurrentPackage.InstalledPackage, CurrentPackage.Package, CurrentComponentId.Id, aboutStirngProduct, false);            
            // Succeeded is returned whatever the about window does; the ReadOnly transaction
            // attribute keeps this command from opening model transactions.
            return Result.Succeeded;

        }
    }
}
