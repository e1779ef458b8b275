/*
 * Decides whether a package may run by reading its LicenseType parameter and sending the check
 * either to the network license manager or to the local Manager check. Each public method reads
 * the type the same way. If reading or parsing the parameter throws, the type stays Undefined and
 * is handled like any non-network type. For a Network type, CheckLicence resets the network
 * manager's timer before asking it for a licence, just as ResetTimer does. Exceptions outside the
 * inner read are logged and end in false.
 */
using System;

using Tallenex.Products;
using Tallenex.Products.Licence;

using Tallenex.Revit.LE.Extentions.Utilities;
using DebugUtilities = Tallenex.Revit.LE.Extentions.Utilities.DebugUtilities;

using Tallenex.Revit.LE.NetworkLicense.Classes;

namespace Tallenex.Revit.LE.Extentions.Nlm {
    public class Nl
    {
        /// <summary>
        /// Undefined and every other non-network type fall through to the local check with the id.
        /// Only Network uses the component instead, and the id is then not used.
        /// </summary>
        public static bool CheckLicence(Package package, InstalledPackageBase installedPackage, Component component, string id)
        {
            try
            {
                LicenseTypeManager.LicenseType licenseType = LicenseTypeManager.LicenseType.Undefined;
                try
                {
                    licenseType = LicenseTypeManager.GetLicenseType(package.Parameters.GetValue("LicenseType"));

                }
                catch { }


                // Done before the switch so the timer is reset even when GetLicense then returns
                // false.
                if (licenseType == LicenseTypeManager.LicenseType.Network)
                {
                    NetworkLicenseManager_Runner.NetworkLicenseManager.ResetTimer();
                }

                switch (licenseType)
                {
                    case LicenseTypeManager.LicenseType.Undefined:
                        if (!CheckLicence(package, installedPackage, id))
                            return false;
                        return true;


                    case LicenseTypeManager.LicenseType.Network:
                        if (!NetworkLicenseManager_Runner.NetworkLicenseManager.GetLicense(package, component))
                            return false;
                        return true;


                    default:
                        if (!CheckLicence(package, installedPackage, id))
                            return false;
                        return true;

                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }

            return false;
        }

        public static void ResetTimer(Package Package)
        {
            try
            {
                LicenseTypeManager.LicenseType licenseType = LicenseTypeManager.LicenseType.Undefined;
                try
                {
                    licenseType = LicenseTypeManager.GetLicenseType(Package.Parameters.GetValue("LicenseType"));
                }
                catch { }


                if (licenseType == LicenseTypeManager.LicenseType.Network)
                {
                    NetworkLicenseManager_Runner.NetworkLicenseManager.ResetTimer();
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }

      
        /// <summary>
        /// Returns true for every type other than Network, including Undefined when the parameter
        /// cannot be read. False means Network, or an exception thrown outside the inner read.
        /// </summary>
        public static bool IsSingle(Package Package)
        {
            try
            {
                LicenseTypeManager.LicenseType licenseType = LicenseTypeManager.LicenseType.Undefined;
                try
                {
                    licenseType = LicenseTypeManager.GetLicenseType(Package.Parameters.GetValue("LicenseType"));
                }
                catch { }

                if (licenseType != LicenseTypeManager.LicenseType.Network)
                    return true;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }

            return false;
        }

        private static bool CheckLicence(Package package, InstalledPackageBase installedPackage, string id)
        {
            return Manager.CheckLicence(package, installedPackage, id);
        }
    }
}
