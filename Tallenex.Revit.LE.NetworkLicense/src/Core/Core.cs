/*
 * Shared runner for the license commands. A command sets the public fields, chiefly action and
 * commandData, then calls Start. Start prepares culture, localization and application-domain
 * settings, and stops early if global errors exist. Otherwise it reads the license type, restarts
 * the network license timer for network licenses and dispatches on the action string. Results and
 * messages are read back from the public fields afterwards.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;


using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using Tallenex.Revit.LE.NetworkLicense.ExtentionFunctions;
using Tallenex.Revit.LE.NetworkLicense.Classes;
using Tallenex.Products;
using Tallenex.Products.Licence;
using Tallenex.Revit.LE.NetworkLicense.Forms;
using Tallenex.Revit.LE.NetworkLicense.Commands;
using Tallenex.Revit.LE.Extentions.Common;

namespace Tallenex.Revit.LE.NetworkLicense.Core
{
    class Core
    {
        /// <summary>
        /// Read by the calling command after Start; Start itself sets it to Failed or Cancelled.
        /// </summary>
        public Result Result;
        public ExternalCommandData commandData;
        private Document _doc;
        private UIDocument _uidoc;
        public string message;
        public ElementSet elements;
        /// <summary>
        /// Selects the case in Start's switch and must equal one of its labels exactly.
        /// </summary>
        public string action;
        public string actionParam;

        ///жорстко пороблено для всіх команд. Але налаштовано якщо потрібно буде тут 
        ///відокремити команди
        public void Start()
        {

            // The original culture is restored before the English decimal number format is
            // applied, so the format change starts from a known state.
            Tallenex.Mui.Utils.Culture.ResetCurrentCultureToOriginal();
            Tallenex.Mui.Localization.Language = CurrentPackage.InstalledPackage.Language;
            Tallenex.Mui.Utils.Culture.SetEnglishDecimalNumberFormat();
            ConfigAppDomain.InitAppDomain(Tallenex.Mui.Localization.Language, Tallenex.Revit.LE.NetworkLicense.Properties.Resources.ApplicationData_Product,
                Tallenex.Revit.LE.NetworkLicense.Properties.Resources.ApplicationData_SubProduct,
                Tallenex.Revit.LE.NetworkLicense.Commands.EHelpWeb.GetHelpURL(),
                CurrentComponent.Component.DisplayName);

            ConfigAppDomain.SetComponentName(CurrentComponent.Component.DisplayName);

            // Failed is set before the early exit, so a global error, an action with no case or an
            // exception thrown before a case finishes all return Failed.
            Result = Result.Failed;

            if (GlobalErrorHandler.HaveGlobalErrors())
                return;

            Tallenex.Mui.Localization.DebugMode = false;

            // Single is the fallback: if the package has no readable LicenseType parameter, the
            // swallowed exception leaves this value.
            LicenseTypeManager.LicenseType licenseType = LicenseTypeManager.LicenseType.Single;

            try
            {
                licenseType = LicenseTypeManager.GetLicenseType(CurrentPackage.Package.Parameters.GetValue("LicenseType"));
            }
            catch
            {
            }

            // For network licenses the timer is restarted on every command, before the chosen
            // action runs.
            if (licenseType == LicenseTypeManager.LicenseType.Network)
            {
                Classes.NetworkLicenseManager_Runner.NetworkLicenseManager.ResetTimer();
            }
                 
            try
            {
                // Each handled action finishes by setting Cancelled, so the results are only
                // Cancelled, or Failed from the early exit, an unmatched action or an exception.
                switch (action)
                {    
                    case "CommandLicenseFileLocation":
                        ///команда визову форми  
                        Forms.LicenseLocationForm form = new Forms.LicenseLocationForm();
                        form.ShowDialog();

                        #region Command to show license location
                        Result = Result.Cancelled;
                        #endregion
                        break;

                    case "CommandLicenseReleaseTime":
                        #region Command to set up time for autorls from form
                        Forms.FormTimeSpanSet frm_tmSet= new Tallenex.Revit.LE.NetworkLicense.Forms.FormTimeSpanSet();
                        // The timer is restarted again only when the user confirms the dialog with
                        // OK and the license is a network one.
                        if (frm_tmSet.ShowDialog() == DialogResult.OK &&  licenseType == Classes.LicenseTypeManager.LicenseType.Network)
                        {
                            Classes.NetworkLicenseManager_Runner.NetworkLicenseManager.ResetTimer();
                        }

                        Result = Result.Cancelled;
                        #endregion
                        break;
                    case "CommandGetLicense":
                        #region Command to get the license
                        Classes.NetworkLicenseManager_Runner.NetworkLicenseManager.GetLicense(CurrentPackage.Package, CurrentComponent.Component);
                        Result = Result.Cancelled;
                        #endregion
                        break;

                    case "CommandReleaseLicense":
                        #region Command to release the license
                        Classes.NetworkLicenseManager_Runner.NetworkLicenseManager.ReleaseLicense(false, CurrentPackage.Package, CurrentComponent.Component, true, true);
                        Result = Result.Cancelled;
                        #endregion
                        break;

                    case "CommandCheckForFreeLicense":
                        string checkLicenceResult = string.Empty;
                        // CheckLicense reports through the out string; an empty result shows no
                        // message box.
                        Classes.NetworkLicenseManager_Runner.NetworkLicenseManager.CheckLicense(CurrentPackage.Package, CurrentComponent.Component, out checkLicenceResult);
                        if (!string.IsNullOrEmpty(checkLicenceResult))
                        {
                            MessageBox.Show(checkLicenceResult, CurrentComponent.Component.DisplayName,
                               MessageBoxButtons.OK, MessageBoxIcon.Information);    
                        }

                        Result = Result.Cancelled;
                        break;

                }
            }
            catch (Exception ex)
            {
                // Any exception from a dialog or license call is shown in full, after the
                // localized prefix, instead of reaching Revit.
                MessageBox.Show(Tallenex.Mui.Localization.GetString("messageUnexpectedError") + ex.ToString(), CurrentComponent.Component.DisplayName,
                                  MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }
    }
}
