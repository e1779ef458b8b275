/*
 * Maps a license type string to a fixed set of installation types, matching the text
 * case-insensitively against the enum member names and falling back to Simple when nothing
 * matches.
 */
using System;
using Autodesk.Revit.DB;
using System.Windows.Forms;

namespace Tallenex.Revit.LorroZo.Common
{
    /// <summary>
    /// Manage the type of the license
    /// </summary>
    public class InstallationTypeManager
    {
        public InstallationTypeManager() { }

        public enum InstallationType
        {
            Simple = 0,
            Power = 1,
            Free = 2
        }

        public static InstallationTypeManager.InstallationType GetInstallationType(string licenseTypeString)
        {
            // Simple is the fallback result, so any string that names neither Power nor Free, such
            // as "simple" or "pro", yields Simple.
            InstallationTypeManager.InstallationType installationType = InstallationTypeManager.InstallationType.Simple;

            try
            {
                // A null string throws here; the empty catch swallows it and the method returns
                // Simple.
                licenseTypeString = licenseTypeString.ToLower();

                // The enum name is lowercased too, so "POWER" and "Power" both become "power" and
                // map to Power.
                if (licenseTypeString == Enum.GetName(typeof(InstallationTypeManager.InstallationType), InstallationTypeManager.InstallationType.Power).ToLower())
                {
                    installationType = InstallationTypeManager.InstallationType.Power;
                }
                else if (licenseTypeString == Enum.GetName(typeof(InstallationTypeManager.InstallationType), InstallationTypeManager.InstallationType.Free).ToLower())
                {
                    installationType = InstallationTypeManager.InstallationType.Free;
                }
            }
            catch
            { }

            return installationType;
        }

    }
}
