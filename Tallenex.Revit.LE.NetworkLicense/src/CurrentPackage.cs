using System;
using System.Reflection;
using Tallenex.Products.Licence;
using Tallenex.Products;

namespace Tallenex.Revit.LE.NetworkLicense
{
    /// <summary>
    /// Loads the package definition and installed package once; the static constructor throws if
    /// either is missing.
    /// </summary>
    class CurrentPackage
    {
        public static Tallenex.Products.Package Package;

        public static Tallenex.Products.InstalledPackageBase InstalledPackage;


        /// <summary>
        /// constructor
        /// </summary>
        static CurrentPackage()
        {
            // Loads the package information for this project
            Package = Tallenex.Products.Package.Load();

            if (Package == null)
            {
                throw new Exception("Failed to load product information for software '" + CurrentComponentId.Id + "')");
            }

            // installed package class loads the file that contains installed component information
            // in this case package definitioni file that sits in the data folder next to the assembly
            InstalledPackage = Tallenex.Products.InstalledPackageAnalizer.GetInstalledPackage(CurrentPackage.Package, Assembly.GetExecutingAssembly().Location);

            if (InstalledPackage == null)
            {
                throw new Exception("Failed to load installed product information for software '" + CurrentComponentId.Id + "')");
            }

        }

        /// <summary>
        /// Check licence 
        /// </summary>
        /// <returns></returns>
        public static bool CheckLicence()
        {
            return Tallenex.Products.Licence.Manager.CheckLicence(Package, InstalledPackage, CurrentComponentId.Id);
        }

    }
}
