using System;
using System.Xml.Serialization;
using Tallenex.Revit.LE.NetworkLicense.ExtentionFunctions;

namespace Tallenex.Revit.LE.NetworkLicense.Classes
{
    /// <summary>
    /// The user's time of inactivity after which the licence is released, kept in the
    /// application data folder.
    /// </summary>
    public class LicenceReleaseSettingsManager
    {
        public static string FileName_Settings = "LicenceReleaseSettings.xml";

        public class LicenceReleaseSettings
        {
            /// <summary>
            /// Stored in minutes, since a TimeSpan is not written by the XML serializer.
            /// </summary>
            public double ReleaseAfterMinutes = 60;

            [XmlIgnore]
            public TimeSpan ReleaseAfterInactivity
            {
                get { return TimeSpan.FromMinutes(ReleaseAfterMinutes); }
                set { ReleaseAfterMinutes = value.TotalMinutes; }
            }
        }

        /// <summary>
        /// The stored settings, or the default (60 minutes) when none are stored.
        /// </summary>
        public static LicenceReleaseSettings GetSettings()
        {
            return (LicenceReleaseSettings)ApplicationData.DeserializeXml(typeof(LicenceReleaseSettings), FileName_Settings) ?? new LicenceReleaseSettings();
        }

        public static void SaveSettings(LicenceReleaseSettings settings)
        {
            ApplicationData.SerializeXml(settings, FileName_Settings);
        }

        /// <summary>
        /// True when the package parameter "UnlimitedVersion" is true: the seats are then not counted.
        /// </summary>
        public static bool IsUnlimitedVersion()
        {
            bool unlimited;
            bool.TryParse(CurrentPackage.Package.Parameters.GetValue("UnlimitedVersion"), out unlimited);
            return unlimited;
        }
    }
}
