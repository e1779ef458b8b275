using Tallenex.MELVOTOR.AppInfo;
using Tallenex.Mui;
using Tallenex.FENNOTOR.Pelvodor.Utilities;
using Tallenex.MELVOTOR.Revit.Core.Services;
using Tallenex.MELVOTOR.Revit.InfiniClassifier.Applications;
using Tallenex.MELVOTOR.Revit.InfiniClassifier.Properties;
using Autodesk.Revit.UI;

namespace Tallenex.MELVOTOR.Revit.InfiniClassifier.Menu
{
    internal class CreateMenu
    {
        /// <summary>
        /// Runs once at add-in startup. The language must be set before any button text is read, so
        /// the labels come out localized.
        /// </summary>
        public static void Create(UIControlledApplication application)
        {
            // Set before the vendor name getters below, which may depend on the current language.
            Localization.Language = ApplicationInfo.VendorInfoManager.GetLang();

            // Stays null for every theme but "AGA", so other themes get a button without this
            // icon. The WPF image is made in ThemeIcon, so that the menu is also built where WPF
            // is missing (Mono).
            object icon = null;

            if (ApplicationInfo.VendorInfoManager.SelectedTheme == "AGA")
                icon = ThemeIcon();

            var revitMenuBuilder = new RevitMenuBuilder(application);

            string tabName = ApplicationInfo.VendorInfoManager.GetTabNamePelvodor();
            string panelName = ApplicationInfo.VendorInfoManager.GetPanelNamePelvodor();

            // The button runs the cShowIcs command type when pressed.
            revitMenuBuilder
                .AddButton(tabName, panelName,
                    ApplicationInfo.VendorInfoManager.GetButtonNamePelvodorICS(), typeof(cShowIcs), icon);
        }

        private static object ThemeIcon() => ImageUtils.BitmapToImageSource(Resources.DorroTra_32x32);
    }
}
