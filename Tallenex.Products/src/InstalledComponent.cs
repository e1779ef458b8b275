/*
 * Records one installed component, copied from a Component by InstalledPackageAnalizer, together
 * with the InstalledPackageBase it belongs to, and derives a per-user settings folder from them.
 */
using System;
using System.IO;
namespace Tallenex.Products
{
    public class InstalledComponent
    {
        public InstalledPackageBase Package;

        public string Id;
        public string Name;
        public string Title;
        public int VersionMajor;
        public int VersionMinor;
        public int VersionBuild;


        public string DisplayName;
        public string DisplayVersion;
        public string ProgramLocation;
        public string LibraryLocation;

        
        /// <summary>
        /// Joins the roaming application data folder, the package's Solution, the package's
        /// DisplayName and this DisplayName, for example "...\AppData\Roaming\S\P 2022\C". Package
        /// must be set and no part may be null, or Path.Combine throws.
        /// </summary>
        public string SettingsLocation {
            get
            {
                string locationPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                locationPath = Path.Combine(locationPath, this.Package.Solution);
                locationPath = Path.Combine(locationPath, this.Package.DisplayName);
                locationPath = Path.Combine(locationPath, this.DisplayName);
                return locationPath;
            }
        }

        [Obsolete("This contructor used for Xml deserialization only.")]
        public InstalledComponent()
        {
        }

        /// <summary>
        /// This is the only constructor that sets Package, which SettingsLocation needs.
        /// </summary>
        public InstalledComponent(InstalledPackageBase package)
        {
            this.Package = package;
        }
    }
}
