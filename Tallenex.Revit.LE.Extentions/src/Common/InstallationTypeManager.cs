/*
 * Maps a license type string to an InstallationType by comparing it in lower case with the
 * lower-cased enum names, falling back to Simple.
 */
using System;
using System.Linq;

namespace Tallenex.Revit.LE.Extentions.Common
{
    public class InstallationTypeManager
    {
        // Type of addin instalation
        // Simple -you can't select spaces from revit model
        // Power- usual type of our addin
        // Free (simple similar)
        // Paid (022: the bought package)
        public enum InstallationType { Simple, Power, Free, Paid}

        /// <summary>
        /// Example: "POWER" gives Power and "paid" gives Paid; "simple", any unknown text, or null
        /// (whose ToLower throws and is caught) give Simple.
        /// </summary>
        public static InstallationTypeManager.InstallationType GetInstallationType(string licenseTypeString)
        {
            InstallationType retInstallationType = InstallationType.Simple;

            try
            {
                licenseTypeString = licenseTypeString.ToLower();
                if (licenseTypeString == Enum.GetName(typeof(InstallationType), InstallationType.Power).ToLower())
                {
                    retInstallationType = InstallationType.Power;
                }
                else if(licenseTypeString == Enum.GetName(typeof(InstallationType), InstallationType.Free).ToLower())
                {
                    retInstallationType = InstallationType.Free;
                }
                else if (licenseTypeString == Enum.GetName(typeof(InstallationType), InstallationType.Paid).ToLower())
                {
                    retInstallationType = InstallationType.Paid;
                }
            }
            catch
            {
            }

            return retInstallationType;
        }
    }
}
