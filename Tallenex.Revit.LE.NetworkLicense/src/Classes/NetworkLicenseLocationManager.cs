using System;
using System.IO;
using Tallenex.Mui;
using Tallenex.Revit.LE.NetworkLicense.SerializableObjects;

namespace Tallenex.Revit.LE.NetworkLicense.Classes
{
    /// <summary>
    /// Where the general licence file is: kept in the user's licence record, and checked before use.
    /// </summary>
    public class NetworkLicenseLocationManager
    {
        public static bool CheckLicensePath(UserLicence userLicense, out string message)
        {
            return CheckLicensePath(userLicense.LicensePath, out message);
        }

        /// <summary>
        /// True when the licence file is there and free to open; else false with the reason.
        /// </summary>
        public static bool CheckLicensePath(string path, out string message)
        {
            message = "";
            try
            {
                if (string.IsNullOrEmpty(path))
                    message = Localization.GetString("messageCantFindLocation");
                else if (!Directory.Exists(Path.GetDirectoryName(path)))
                    message = Localization.GetString("messageCantFindLicenceFile") + " " + path;
                else if (!File.Exists(path))
                    message = Localization.GetString("messageMakeSureValidLicenseFileExist") + " " + path;
                else if (NetworkLicenseManager.IsFileLocked(path))
                    message = Localization.GetString("messageLicenceFileIsBeingUsed");
            }
            catch (Exception ex)
            {
                message = Localization.GetString("messageCantFindLicenceFile") + " " + path + " " + ex.Message;
            }
            return message == "";
        }

        /// <summary>
        /// Stores the folder in the user's licence record; the file in it is named after the
        /// package (see UserLicence.LicensePath).
        /// </summary>
        public static void SetNetworkLicenceLocation(UserLicence userLicense, string folder)
        {
            userLicense.LicensePath = Path.Combine(folder, NetworkLicenseManager.FileName_Licence);
            NetworkLicenseManager.SaveUserLicense(userLicense);
        }
    }
}
