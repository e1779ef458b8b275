/*
 * The static constructor loads the product Package once and then finds its matching
 * InstalledPackage, keeping both in static fields. If either lookup returns null, the constructor
 * throws. The first touch of this class then fails with a TypeInitializationException.
 * CheckLicence passes the loaded Package and the component id to Manager.
 */
using System;
using Tallenex.Products;
using Tallenex.Products.Licence;

namespace Tallenex.Revit.SmartBrowser {
    /// <summary>
    /// RevitSmartBrowser - Current Package
    /// </summary>
    class CurrentPackage {

        public static Package Package;
        public static InstalledPackage InstalledPackage;

        static CurrentPackage() {
            Package = Package.Load();
            if (Package == null)
                throw new Exception("Failed to load product information for software '" + CurrentComponentId.Id + "')");
            InstalledPackages installedProducts = InstalledPackagesAnalizer.GetAllInstalledPackages();
            // Looks up the installed entry by the loaded package's definition id, so the Package
            // load must succeed first.
            InstalledPackage = installedProducts.GetInstalledPackage(Package.Definition.Id);
            if (InstalledPackage == null)
                throw new Exception("Failed to load installed product information for software '" + CurrentComponentId.Id + "')");
        }

        public static bool CheckLicence() {
            return Manager.CheckLicence(Package, CurrentComponentId.Id);
        }
    }
}
