/*
 * Runs one Revit add-in command. It first sets the UI language and number format, then checks the
 * license and sets up the application domain, and last sends the request to the external command
 * named by the action field. The caller fills commandData, message, elements and action before
 * calling Start, then reads Result and message afterwards. The two static methods register and
 * unregister modeless forms with the network license runner, but only when the package is on a
 * shared license.
 */
using System;

namespace Tallenex.Revit.SmartBrowser.Core
{
    class Core
    {
        #region (+)FIELDS

        /// <summary>
        /// The outcome handed back to Revit. It is set to Failed only after the license check
        /// passes, so an early license failure leaves it at whatever value it already held.
        /// </summary>
        public Autodesk.Revit.UI.Result Result;
        public Autodesk.Revit.UI.ExternalCommandData commandData;
        /// <summary>
        /// Passed by ref to the chosen command, so any text the command writes here is available to
        /// the caller after Start returns.
        /// </summary>
        public String message;
        public Autodesk.Revit.DB.ElementSet elements;

        /// <summary>
        /// The command key that Start matches exactly (case-sensitive) against the switch labels; a
        /// key with no matching label leaves Result at Failed.
        /// </summary>
        public String action;
        public String actionParam;
        #endregion

        #region (+)METHODS

        /// <summary>
        /// Each early return before the Result assignment skips the command entirely and leaves
        /// Result untouched; returns after it leave Result at Failed.
        /// </summary>
        public void Start()
        {
            // Reset language to original
            Tallenex.Mui.Utils.Culture.ResetCurrentCultureToOriginal();
            // The language is set before InitAppDomain further down, because that call takes
            // Localization.Language as an argument.
            Tallenex.Mui.Localization.Language = CurrentPackage.InstalledPackage.Language;
            // Ensure English decimal number format
            Tallenex.Mui.Utils.Culture.SetEnglishDecimalNumberFormat();

            // CommercialOrdinary is the fallback when the LicenseType parameter is missing or
            // cannot be parsed, because the catch below discards any exception from reading or
            // converting it.
            Tallenex.Revit.LE.NetworkLicense.Classes.LicenseTypeManager.LicenseType licType = Tallenex.Revit.LE.NetworkLicense.Classes.LicenseTypeManager.LicenseType.CommercialOrdinary;
            try
            {
                licType = Tallenex.Revit.LE.NetworkLicense.Classes.LicenseTypeManager.GetLicenseType(CurrentPackage.Package.Parameters.GetValue("LicenseType"));
            }
            catch { }
            // Ordinary and any unrecognised type both use the local licence check, while a shared
            // type asks the network license manager for a seat; a false answer from either stops
            // Start before any command runs.
            switch (licType)
            {
                case Tallenex.Revit.LE.NetworkLicense.Classes.LicenseTypeManager.LicenseType.CommercialOrdinary:
                    {
                        if (!CurrentPackage.CheckLicence()) return;
                        break;
                    }
                case Tallenex.Revit.LE.NetworkLicense.Classes.LicenseTypeManager.LicenseType.CommercialShared:
                    {
                        if (!Tallenex.Revit.LE.NetworkLicense.Classes.NetworkLicenseManager_Runner.NetworkLicenseManager.GetLicense(CurrentPackage.Package, CurrentComponent.Component)) return;
                        break;
                    }
                default:
                    {
                        if (!CurrentPackage.CheckLicence()) return;
                        break;
                    }
            }

            Tallenex.Revit.LE.Extentions.Common.ConfigAppDomain.InitAppDomain(Tallenex.Mui.Localization.Language, Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_Product, Tallenex.Revit.SmartBrowser.Properties.Resources.ApplicationData_SubProduct, SmartBrowser.Commands.EHelpWeb.GetHelpURL(), CurrentComponent.Component.DisplayName);
            Tallenex.Revit.LE.Extentions.Common.ConfigAppDomain.SetComponentName(CurrentComponent.Component.Definition.Name);

            // Failed is set before the global error check and the dispatch, so a pending global
            // error or an unknown action both report failure to Revit.
            Result = Autodesk.Revit.UI.Result.Failed;

            // Ensure that external application does not have errors
            if (Tallenex.Revit.LE.Extentions.Utilities.GlobalErrorHandler.HaveGlobalErrors()) return;

            Tallenex.Mui.Localization.DebugMode = false;
            // A shared license resets its timer on each command that gets this far, that is, after
            // the license and global error checks have passed.
            if (licType == Tallenex.Revit.LE.NetworkLicense.Classes.LicenseTypeManager.LicenseType.CommercialShared)
            {
                Tallenex.Revit.LE.NetworkLicense.Classes.NetworkLicenseManager_Runner.NetworkLicenseManager.ResetTimer();
            }

            switch (this.action)
            {
                case "CommandGeneralConfiguration":
                    // Some commands are called as static methods and others through a new
                    // instance; all take the same three Revit arguments and return the Result.
                    this.Result = Tallenex.Revit.SmartBrowser.ExternalCommands.ExternalCommandGeneralConfiguration.AGAExecute(this.commandData, ref this.message, this.elements);
                    break;
                case "FamilyBrowser":
                    {
                        Tallenex.Revit.SmartBrowser.ExternalCommands.ExternalCommandFamilyBrowser externalCommand = 
                            new Tallenex.Revit.SmartBrowser.ExternalCommands.ExternalCommandFamilyBrowser();
                        this.Result = externalCommand.AGAExecute(this.commandData, ref this.message, this.elements);
                    }
                    break;
                case "InternalFamilyBrowser":
                    {
                        Tallenex.Revit.SmartBrowser.ExternalCommands.ExternalCommandInternalFamilyBrowser externalCommand =
                            new Tallenex.Revit.SmartBrowser.ExternalCommands.ExternalCommandInternalFamilyBrowser();
                        this.Result = externalCommand.AGAExecute(this.commandData, ref this.message, this.elements);
                    }
                    break;
                case "ProjectFamilyBrowser":
                    this.Result = Tallenex.Revit.SmartBrowser.ExternalCommands.ExternalCommandProjectFamilyBrowser.AGAExecute(this.commandData, ref this.message, this.elements);
                    break;
                case "CommandModifyFamilies":
                    this.Result = Tallenex.Revit.SmartBrowser.ExternalCommands.ExternalCommandModifyFamilies.ModifyFamilies(this.commandData, ref this.message, this.elements);
                    break;
                case "CommandOpenAndModifyFamilies":
                    this.Result = Tallenex.Revit.SmartBrowser.ExternalCommands.ExternalCommandOpenAndModifyFamilies.AGAExecute(this.commandData, ref this.message, this.elements);
                    break;
                case "CommandUpdateFamiliesFromLibraryWithSmartFamilyBrowser":
                    {
                        Tallenex.Revit.SmartBrowser.ExternalCommands.ExternalCommandUpdateFamiliesFromLibrary externalCommand =
                            new SmartBrowser.ExternalCommands.ExternalCommandUpdateFamiliesFromLibrary();
                        this.Result = externalCommand.AGAExecute(this.commandData, ref this.message, this.elements);
                    }
                    break;
                case "CommandUpdateFamiliesFromModifyForm":
                    this.Result = Tallenex.Revit.SmartBrowser.ExternalCommands.ExternalCommandUpdateFamiliesFromModifyForm.AGAExecute(this.commandData, ref this.message, this.elements);
                    break;
                case "CommandUpgradeFamilies":
                    this.Result = Tallenex.Revit.SmartBrowser.ExternalCommands.ExternalCommandUpgradeFamilies.AGAExecute(this.commandData, ref this.message, this.elements);
                    break;
                case "UpdateFamily":
                    this.Result = Tallenex.Revit.SmartBrowser.ExternalCommands.ExternalCommandUpdateFamilyWithParameter.AGAExecute(this.commandData, ref this.message, this.elements);
                    break;
                case "XMLManager":
                    this.Result = Tallenex.Revit.SmartBrowser.ExternalCommands.ExternalCommandBrowserOptions.AGAExecute(this.commandData, ref this.message, this.elements);
                    break;
                case "ExportImageForSell":
                    this.Result = SmartBrowser.ExternalCommands.ExternalCommandExportImageForSell.AGAExecute(this.commandData, ref this.message, this.elements);
                    break;
                case "CommandSubCategoriesDataLoadConfiguration":
                    this.Result = SmartBrowser.ExternalCommands.ExternalCommandSubCategoriesDataLoadConfiguration.AGAExecute(this.commandData, ref this.message, this.elements);
                    break;
                case "CreateSubCategory":
                    this.Result = SmartBrowser.ExternalCommands.ExternalCommandCreateSubCategory.AGAExecute(this.commandData, ref this.message, this.elements);
                    break;
                case "CreateSharedParameters":
                    this.Result = SmartBrowser.ExternalCommands.ExternalCommandCreateSharedParameters.AGAExecute(this.commandData, ref this.message, this.elements);
                    break;
                case "PurgeFamily":
                    this.Result = SmartBrowser.ExternalCommands.ExternalCommandPurgeFamily.AGAExecute(this.commandData, ref this.message, this.elements);
                    break;
            }
        }

        /// <summary>
        /// For a shared license, adds the given form code to the network license runner; for any
        /// other license type it does nothing. Every exception, including any from the runner, is
        /// swallowed, so a caller gets no sign of failure.
        /// </summary>
        public static void OnModelessStart(String code)
        {
            try
            {
                Tallenex.Revit.LE.NetworkLicense.Classes.LicenseTypeManager.LicenseType licType = Tallenex.Revit.LE.NetworkLicense.Classes.LicenseTypeManager.LicenseType.CommercialOrdinary;
                try
                {
                    // An unreadable LicenseType falls back to CommercialOrdinary here as in Start,
                    // which means no form is registered.
                    licType = Tallenex.Revit.LE.NetworkLicense.Classes.LicenseTypeManager.GetLicenseType(CurrentPackage.Package.Parameters.GetValue("LicenseType"));
                }
                catch { }
                switch (licType)
                {
                    case Tallenex.Revit.LE.NetworkLicense.Classes.LicenseTypeManager.LicenseType.CommercialShared:
                        {
                            Tallenex.Revit.LE.NetworkLicense.Classes.NetworkLicenseManager_Runner.AddModlessForm(code);
                            break;
                        }
                }
            }
            catch { }
        }

        /// <summary>
        /// Counterpart of OnModelessStart: removes the given code from the runner under a shared
        /// license, and swallows all exceptions in the same way.
        /// </summary>
        public static void OnModelessEnd(String code)
        {
            try
            {
                Tallenex.Revit.LE.NetworkLicense.Classes.LicenseTypeManager.LicenseType licType = Tallenex.Revit.LE.NetworkLicense.Classes.LicenseTypeManager.LicenseType.CommercialOrdinary;
                try
                {
                    licType = Tallenex.Revit.LE.NetworkLicense.Classes.LicenseTypeManager.GetLicenseType(CurrentPackage.Package.Parameters.GetValue("LicenseType"));
                }
                catch { }
                switch (licType)
                {
                    case Tallenex.Revit.LE.NetworkLicense.Classes.LicenseTypeManager.LicenseType.CommercialShared:
                        {
                            Tallenex.Revit.LE.NetworkLicense.Classes.NetworkLicenseManager_Runner.RemoveModlessForm(code);
                            break;
                        }
                }
            }
            catch { }
        }

        #endregion
    }
}
