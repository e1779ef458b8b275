/*
 * Loads the package's product information once, in the static constructor, then finds how that
 * package is installed using the file location of the executing assembly. Both results are kept in
 * public static fields that other code reads directly, and CheckLicence hands them with the
 * component id to the licence manager. If either lookup returns null, the static constructor
 * throws, so the first use of the class fails with a TypeInitializationException.
 */
using System;
using Tallenex.Products;
using Tallenex.Products.Licence;
using Autodesk.Revit;

namespace Tallenex.Revit.SmartBrowser
{
    class CurrentPackage
    {

        #region Properties

        public static Tallenex.Products.Package Package;

        public static Tallenex.Products.InstalledPackageBase InstalledPackage;
        #endregion

        #region Constructors

        /// <summary>
        /// Static constructor
        /// </summary>
        static CurrentPackage()
        {
            // Technical information about the package
            Package = Package.Load();
            if (Package == null)
            {
                throw new Exception("Failed to load product information for software '" + CurrentComponentId.Id + "')");
            }

            // Get properties about the package installation
            InstalledPackage = InstalledPackageAnalizer.GetInstalledPackage(Package, System.Reflection.Assembly.GetExecutingAssembly().Location);
            // The installation lookup depends on where this assembly was loaded from, so copying
            // the DLL elsewhere can change or break the result.
            if (InstalledPackage == null)
            {
                throw new Exception("Failed to load installed product information for software '" + CurrentComponentId.Id + "')");
            }

        }

        #endregion

        #region Public methods

        /// <summary>
        /// Check the licence
        /// </summary>
        /// <returns>true if the license is validated</returns>
        public static bool CheckLicence()
        {
            // Nothing is cached here; each call asks the licence manager again using the fields
            // set by the static constructor.
            return Tallenex.Products.Licence.Manager.CheckLicence(
                     Package,
                     InstalledPackage,
                     CurrentComponentId.Id);
        }
        #endregion

    }
}
