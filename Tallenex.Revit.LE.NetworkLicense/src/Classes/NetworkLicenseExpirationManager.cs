using System;

namespace Tallenex.Revit.LE.NetworkLicense.Classes
{
    /// <summary>
    /// Validity of licence files and of seats taken from them.
    /// </summary>
    public class NetworkLicenseExpirationManager
    {
        /// <summary>
        /// Expired after the day it is valid until, or when the clock reads a day before the
        /// licence was made or last run (a clock set back).
        /// </summary>
        public static bool IsExpired(DateTime created, DateTime lastRun, DateTime validUntil)
        {
            DateTime today = DateTime.Now.Date;
            return today > validUntil.Date || today < created.Date || today < lastRun.Date;
        }

        /// <summary>
        /// True once the seat has been held longer than the given time.
        /// </summary>
        public static bool IsMaxLicenseCheckoutTimePassed(DateTime taken, TimeSpan maxCheckoutTime)
        {
            return DateTime.Now - taken > maxCheckoutTime;
        }
    }
}
