/*
 * Shows the package's about box from a read-only Revit command. Execute sets the interface
 * language from the installed package and prepares the app domain with that language, the product
 * folders, the help URL and the display name. It then resets the culture, reads the localized
 * about text and passes it to the licence manager together with the package and component id.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Products.Licence;
using Tallenex.Revit.LE.Extentions.Common;

namespace Tallenex.Revit.SmartBrowser.Commands
{
    /// <summary>The package's about box (as the network licence add-in's About), outside the licence gate.</summary>
    [Transaction(TransactionMode.ReadOnly)]
    [Journaling(JournalingMode.UsingCommandData)]
    public class About : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // The language is set first because InitAppDomain receives it as its first argument.
            Tallenex.Mui.Localization.Language = CurrentPackage.InstalledPackage.Language;
            ConfigAppDomain.InitAppDomain(Tallenex.Mui.Localization.Language, Properties.Resources.ApplicationData_Product,
                Properties.Resources.ApplicationData_SubProduct, EHelpWeb.GetHelpURL(), CurrentComponent.Component.DisplayName);
            Tallenex.Mui.Utils.Culture.ResetCurrentCultureToOriginal();
            string aboutText = Tallenex.Mui.Localization.GetString("labelAboutText");
            Manager.ShowAboutInfo(CurrentPackage.InstalledPackage, CurrentPackage.Package, CurrentComponentId.Id, aboutText, false);
            return Result.Succeeded;
        }
    }
}
