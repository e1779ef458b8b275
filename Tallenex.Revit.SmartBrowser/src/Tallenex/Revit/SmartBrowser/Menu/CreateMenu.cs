/*
 * Builds the add-in's ribbon entry at startup: one panel holding a single drop-down button, whose
 * items are commands from the executing assembly with localized captions and separators between
 * groups. Which items appear depends on StartUp flags (Pro, IncludeFamilyReload, ITXMenu,
 * IncludeCreateSharedParameters, HidePurge), on the license type read from the package parameters,
 * and on whether the version check reports a newer build. The finished panel is handed to
 * MenuCreator together with the package-level and component-level ribbon tab names.
 */
using System;
using System.Text;

#region Autodesk.Revit DB namespaces
using Tallenex.Revit.Menu;

using Autodesk.Revit.UI;
using Tallenex.Revit.LE.Extentions.VersionCheck;
using Tallenex.Revit.SmartBrowser.Applications;
using Tallenex.Revit.LE.NetworkLicense.Classes;
using Tallenex.Revit.SmartBrowser.Commands;

#endregion

namespace Tallenex.Revit.SmartBrowser.Menu
{
    class CreateMenu
    {
        public static void Create(UIControlledApplication application)
        {
            //Get current assembly
            string ass = System.Reflection.Assembly.GetExecutingAssembly().Location;

            Utilities.DWFViewerFormShutDown();

            // The license type defaults to NotDefined. If reading or parsing the LicenseType
            // parameter throws, that default stands, and the About item below is still added.
            LicenseTypeManager.LicenseType licensePanelType = LicenseTypeManager.LicenseType.NotDefined;

            try
            {
                 licensePanelType = LicenseTypeManager.GetLicenseType(CurrentPackage.Package.Parameters.GetValue("LicenseType"));
            }
            catch
            { }

            Panel panelSmartBrowser = new Panel(CurrentComponent.Component.Definition.Id, CurrentComponent.Component.DisplayName);

            DropDownButton ppulSmartBrowser = new DropDownButton(CurrentComponent.Component.Definition.Id, CurrentComponent.Component.DisplayName);

            // The update check result is used twice: it picks the main button's bitmap, and
            // outside the ITX menu it decides whether an update command closes the list.
            bool isUpdateAvailable = VersionCheck.IsUpdateRequiredForCurrentBuild(CurrentPackage.Package.Definition.Id, CurrentPackage.Package.VersionMinor, CurrentPackage.Package.Definition.VersionMajor, CurrentPackage.Package.VersionBuild);

            CurrentComponent.SetBitmapForMainButton(ppulSmartBrowser, isUpdateAvailable);

            panelSmartBrowser.Items.Add(ppulSmartBrowser);

            // Each Command uses the command type's full name both as its id and as its class name,
            // together with the assembly path read above. The last argument is an image, and null
            // here means the item has no icon.
            ppulSmartBrowser.Items.Add(new Command(typeof(CommandCreateXMLDataFileForFamily).FullName, Tallenex.Mui.Localization.GetString("commandCreateXmlDataFile"), ass, typeof(CommandCreateXMLDataFileForFamily).FullName, null));
            ppulSmartBrowser.Items.Add(new Separator());
            ppulSmartBrowser.Items.Add(new Command(typeof(CommandInternalSmartBrowser).FullName, Tallenex.Mui.Localization.GetString("commandInternalFamilyBrowser"), ass, typeof(CommandInternalSmartBrowser).FullName, null));
            ppulSmartBrowser.Items.Add(new Separator());

            //show Smart Browser
            ppulSmartBrowser.Items.Add(new Command(typeof(CommandProjectFamilyBrowser).FullName, Tallenex.Mui.Localization.GetString("commandProjectFamilyBrowser"), ass, typeof(CommandProjectFamilyBrowser).FullName, null));
            ppulSmartBrowser.Items.Add(new Separator());

            // Pro-only items are added in two places: modify and open-and-modify here, and upgrade
            // further down. Each group ends with its own separator.
            if (StartUp.Pro == true)
            {
                ppulSmartBrowser.Items.Add(new Command(typeof(CommandModifyFamilies).FullName, Tallenex.Mui.Localization.GetString("CommandModifyFamilies"), ass, typeof(CommandModifyFamilies).FullName, null));
                ppulSmartBrowser.Items.Add(new Command(typeof(CommandOpenAndModifyFamilies).FullName, Tallenex.Mui.Localization.GetString("CommandOpenAndModifyFamilies"), ass, typeof(CommandOpenAndModifyFamilies).FullName, null));
                ppulSmartBrowser.Items.Add(new Separator());
            }

            // The reload item is captioned with the CommandUpdateFamiliesFromLibrary string but
            // runs CommandUpdateFamiliesFromModifyForm.
            if (StartUp.IncludeFamilyReload == true)
            {
                ppulSmartBrowser.Items.Add(new Command(typeof(CommandUpdateFamiliesFromModifyForm).FullName, Tallenex.Mui.Localization.GetString("CommandUpdateFamiliesFromLibrary"), ass, typeof(CommandUpdateFamiliesFromModifyForm).FullName, null));
                ppulSmartBrowser.Items.Add(new Separator());
            }

            if (StartUp.Pro == true)
            {
                ppulSmartBrowser.Items.Add(new Command(typeof(CommandUpgradeFamilies).FullName, Tallenex.Mui.Localization.GetString("CommandUpgradeFamilies"), ass, typeof(CommandUpgradeFamilies).FullName, null));
                ppulSmartBrowser.Items.Add(new Separator());
            }
            // The outer test admits either flag. Inside it, the configuration and subcategory
            // items need ITXMenu, while the shared parameters item is added whenever this block
            // runs. A separator follows in either case.
            if (StartUp.ITXMenu == true || StartUp.IncludeCreateSharedParameters == true)
            {
                if (StartUp.ITXMenu == true)
                {
                    ppulSmartBrowser.Items.Add(new Command(typeof(CommandGeneralConfiguration).FullName, Tallenex.Mui.Localization.GetString("commandGeneralConfiguration"), ass, typeof(CommandGeneralConfiguration).FullName, null));
                    ppulSmartBrowser.Items.Add(new Separator());
                    ppulSmartBrowser.Items.Add(new Command(typeof(CommandCreateSubCategory).FullName, Tallenex.Mui.Localization.GetString("commandCreateSubCategory"), ass, typeof(CommandCreateSubCategory).FullName, null));
                }
                if (StartUp.ITXMenu == true || StartUp.IncludeCreateSharedParameters == true)
                {
                    ppulSmartBrowser.Items.Add(new Command(typeof(CommandCreateSharedParameters).FullName, Tallenex.Mui.Localization.GetString("commandCreateSharedParameters"), ass, typeof(CommandCreateSharedParameters).FullName, null));
                }
                ppulSmartBrowser.Items.Add(new Separator());
                // Purge is offered only in the ITX menu, and only when HidePurge is not true.
                if (StartUp.ITXMenu == true && StartUp.HidePurge != true)
                {
                    ppulSmartBrowser.Items.Add(new Command(typeof(CommandPurgeFamily).FullName, Tallenex.Mui.Localization.GetString("commandPurgeFamily"), ass, typeof(CommandPurgeFamily).FullName, null));
                    ppulSmartBrowser.Items.Add(new Separator());
                }
            }
            ppulSmartBrowser.Items.Add(new Command(typeof(EHelpWeb).FullName, Tallenex.Mui.Localization.GetString("commandHelp"), ass, typeof(EHelpWeb).FullName, Tallenex.Revit.SmartBrowser.Properties.Resources.icon_16x16_help));
            // About is hidden only for the AddSeats license type, so a NotDefined type from a
            // failed lookup still shows it.
            if (licensePanelType != LicenseTypeManager.LicenseType.AddSeats)
            {
                ppulSmartBrowser.Items.Add(new Command(typeof(About).FullName, Tallenex.Mui.Localization.GetString("commandAbout"), ass, typeof(About).FullName, Tallenex.Revit.SmartBrowser.Properties.Resources.icon_16x16_about));
            }

            // The update item appears only outside the ITX menu and only when an update was
            // reported. Its caption comes from VersionCheck, built from the package's component
            // count and display name.
            if (StartUp.ITXMenu != true)
            {
                if (isUpdateAvailable == true)
                {
                    ppulSmartBrowser.Items.Add(new Command(typeof(commandUpdate).FullName, VersionCheck.GetUpdateFunctionName(CurrentPackage.Package.Components.Count, CurrentPackage.Package.DisplayName), ass, typeof(commandUpdate).FullName, Tallenex.Revit.SmartBrowser.Properties.Resources.RecommendedUpdate));
                }
            }
            // The panel is registered last, after every item has been added, with both
            // RibbonTabName parameters passed through.
            MenuCreator.Create(application, panelSmartBrowser, CurrentPackage.Package.Parameters.GetValue("RibbonTabName"), CurrentComponent.Component.Parameters.GetValue("RibbonTabName"));
        }
    }
}
