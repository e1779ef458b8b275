using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Microsoft.Win32;
using Tallenex.Gui.Wizard;
using Tallenex.Logging;
using Tallenex.Mui;
using Tallenex.Products.Licence.Forms;
using Tallenex.Products.Licence.WizardPanels;

namespace Tallenex.Products.Licence
{
    /// <summary>
    /// The licence's public face. A check asks Activation whether the component is activated on
    /// this machine (or within its grace period), warns during the grace period, and on a refusal
    /// offers to buy (app store products whose licence expired) or to register.
    /// </summary>
    public static class Manager
    {
        /// <summary>
        /// The older form, without the installed package: no grace-period warning is shown.
        /// </summary>
        public static bool CheckLicence(Package package, string cid)
        {
            return CheckLicence(package, null, cid);
        }

        public static bool CheckLicence(Package package, InstalledPackageBase installedPackage, string cid)
        {
            Activation.RAI rai;
            bool gracePeriod, expired;
            bool activated = IsActivated(package, cid, out rai, out gracePeriod, out expired);
            CommonMemLog.WriteLine(typeof(Manager).ToString() + ".CheckLicence('" + package.Definition.Id + "', '" + cid + "') a = '" + activated + "', g = '" + gracePeriod + "', ex = '" + expired + "'.");
            if (activated)
            {
                if (gracePeriod)
                {
                    if (installedPackage != null)
                        using (FormGracePeriodWarning warning = new FormGracePeriodWarning(package, installedPackage, false))
                            warning.ShowDialog();
                }
                else
                    new ComponentFirstUsage(rai, package.Definition.Id, cid).LogFirstUsage();
                return true;
            }
            if (expired && IsAppStore(package))
            {
                ShowBuyLicence(package);
                return false;
            }
            Register(package, installedPackage, false, false);
            return IsActivated(package, cid, out rai, out gracePeriod, out expired);
        }

        /// <summary>
        /// Kept apart so that the WPF assemblies load only when this window is shown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ShowBuyLicence(Package package)
        {
            BuyLicense.ShowBuyLicence(package);
        }

        /// <summary>
        /// Opens the registration wizard and tells whether the package is activated afterwards. A
        /// pending request (serial number and request code saved earlier) resumes at the choice of
        /// activation, so that an activation code sent for it still fits. With checkRights, a
        /// registration for all users stops at once when the machine's registry can't be written.
        /// </summary>
        public static bool Register(Package package, InstalledPackageBase installedPackage, bool allUsers, bool checkRights)
        {
            if (checkRights && allUsers && !Activation.TRAR(package.Definition.Id))
            {
                MessageBox.Show(Localization.GetString("messageNotEnoughRights"), Localization.GetString("messageBoxErrorCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            RegistrationController controller = new RegistrationController(package, allUsers);
            WizardPanel firstPanel;
            if (Activation.CSNF(controller.SerialNumber) && !string.IsNullOrEmpty(controller.RequestCode))
                firstPanel = new PanelActivationType(controller);
            else
                firstPanel = new PanelEnterSerialNumber(controller);
            using (WizardForm wizard = new WizardForm(firstPanel))
            {
                wizard.Text = installedPackage != null ? installedPackage.DisplayName : package.DisplayName;
                wizard.Icon = Properties.Resources.IconLicence;
                wizard.ShowDialog();
            }
            Activation.RAI rai;
            bool gracePeriod, expired;
            return IsActivated(package, null, out rai, out gracePeriod, out expired);
        }

        public static void ShowAboutInfo(InstalledPackageBase installedPackage, Package package, string cid, string aboutText, bool showLicenceButton)
        {
            FormAbout.FormResultOperation result;
            using (FormAbout about = new FormAbout(installedPackage, package, cid, aboutText, showLicenceButton))
            {
                about.ShowDialog();
                result = about.ResultOperation;
            }
            if (result == FormAbout.FormResultOperation.ShowLicenceInformation)
                using (FormLicenceInfo info = new FormLicenceInfo(package, installedPackage, false))
                    info.ShowDialog();
        }

        /// <summary>
        /// A product sold through the app store has a buy link.
        /// </summary>
        public static bool IsAppStore(Package package)
        {
            return !string.IsNullOrEmpty(package.Parameters.GetValue("AppStoreBuyLink"));
        }

        /// <summary>
        /// True once SetEducationalRegistration has activated the package on this machine.
        /// </summary>
        public static bool IsEDU(Package package)
        {
            foreach (bool allUsers in new[] { true, false })
                using (RegistryKey key = RegistryInformation.GetMachineOrUserKey(allUsers).OpenSubKey(EduKeyPath(package)))
                    if (key != null && (key.GetValue("EDU") as string) == true.ToString())
                        return true;
            return false;
        }

        /// <summary>
        /// Registers and activates an educational licence online, without the wizard (the
        /// installer's /e arguments).
        /// </summary>
        public static bool SetEducationalRegistration(Package package, string serialNumber, string firstName, string lastName, string email, string companyName, string companyAddress, bool allUsers)
        {
            RegistrationController controller = new RegistrationController(package, allUsers);
            if (!controller.SetSerialNumber(serialNumber))
                return false;
            controller.SetUserData(firstName, lastName, email, companyName, companyAddress);
            if (!controller.RequestActivationCode(false))
                return false;
            using (RegistryKey key = RegistryInformation.GetMachineOrUserKey(allUsers).CreateSubKey(EduKeyPath(package)))
                key.SetValue("EDU", true.ToString());
            return true;
        }

        private static string EduKeyPath(Package package)
        {
            return RegistryInformation.LicenceKeyPath + "\\" + package.Definition.Id;
        }

        /// <summary>
        /// Activation.PIA for the component cid, or for all the package's components when cid is null.
        /// </summary>
        private static bool IsActivated(Package package, string cid, out Activation.RAI rai, out bool gracePeriod, out bool expired)
        {
            Activation.PCIDS pcids = new Activation.PCIDS();
            pcids.Add(new Activation.PCID(package.Definition.Id));
            if (cid != null)
                pcids[0].Cids.Add(cid);
            else
                foreach (Component component in package.Components)
                    pcids[0].Cids.Add(component.Definition.Id);
            bool gracePeriodEnabled;
            bool.TryParse(package.Parameters.GetValue("GracePeriodEnabled"), out gracePeriodEnabled);
            return Activation.PIA(pcids, gracePeriodEnabled, out rai, out gracePeriod, out expired, Activation.GET_GPVD(package), Activation.GET_GPPT(package));
        }
    }
}
