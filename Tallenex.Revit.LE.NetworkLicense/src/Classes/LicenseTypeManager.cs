using System;

namespace Tallenex.Revit.LE.NetworkLicense.Classes
{
    /// <summary>
    /// The package parameter "LicenseType": a licence of one machine, or seats shared over the network.
    /// </summary>
    public class LicenseTypeManager
    {
        public enum LicenseType
        {
            Undefined,
            Single,
            Network,
            // 022's names: a licence of one machine, seats shared over the network, added seats,
            // and none given.
            CommercialOrdinary,
            CommercialShared,
            AddSeats,
            NotDefined
        }

        /// <summary>
        /// The type named by the value, in any case; a missing or unknown value throws.
        /// </summary>
        public static LicenseType GetLicenseType(string value)
        {
            return (LicenseType)Enum.Parse(typeof(LicenseType), value, true);
        }
    }
}
