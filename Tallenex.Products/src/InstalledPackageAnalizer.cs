/*
 * Produces an installed-package description for a Package. It returns the matching entry from
 * InstalledPackagesAnalizer.GetAllInstalledPackages when there is one. Otherwise it builds an
 * InstalledPackageWithoutRegistryInfo from the package's own data and a folder layout derived from
 * an assembly path. The fallback fills the same fields and per-component folders that
 * Package.SaveToRegistry writes, so callers see one shape either way.
 */
using System.IO;
namespace Tallenex.Products
{
    public class InstalledPackageAnalizer
    {
        public static InstalledPackageBase GetInstalledPackage(Package package, string assemblyLocation)
        {
            // Entries are matched by package.Definition.Id, and the first match wins.
            InstalledPackageWithRegistryInfoCollection allPackages = InstalledPackagesAnalizer.GetAllInstalledPackages();
            InstalledPackageWithRegistryInfo installedPackage = allPackages.GetInstalledPackage(package.Definition.Id);
            if (installedPackage != null)
            {
                return installedPackage;
            }

            InstalledPackageWithoutRegistryInfo packageWithoutRegInfo = new InstalledPackageWithoutRegistryInfo();
            packageWithoutRegInfo.DisplayName = package.DisplayName;
            packageWithoutRegInfo.DisplayVersion = package.DisplayVersion;
            packageWithoutRegInfo.Id = package.Definition.Id;
            packageWithoutRegInfo.Owner = package.Definition.Owner;
            packageWithoutRegInfo.Solution = package.Definition.Solution;
            packageWithoutRegInfo.Name = package.Definition.Name;
            packageWithoutRegInfo.Title = package.Title;
            packageWithoutRegInfo.VersionMajor = package.Definition.VersionMajor;
            packageWithoutRegInfo.VersionMinor = package.VersionMinor;
            packageWithoutRegInfo.VersionBuild = package.VersionBuild;
            // The fallback always sets the language to "en", whatever the package holds.
            packageWithoutRegInfo.Language = "en";
            // Example: C:\Co\Prog\Bin\App.dll gives assemblyFolder C:\Co\Prog\Bin, programFolder
            // C:\Co\Prog, companyFolder C:\Co and libraryFolder C:\Co\Libraries. The path must lie
            // at least three folders deep; at a drive root GetDirectoryName returns null and
            // Path.Combine throws.
            string assemblyFolder = Path.GetDirectoryName(assemblyLocation);
            string programFolder = Path.GetDirectoryName(assemblyFolder);
            string companyFolder = Path.GetDirectoryName(programFolder);
            string libraryFolder = Path.Combine(companyFolder, "Libraries");
            packageWithoutRegInfo.ProgramLocation = programFolder;
            packageWithoutRegInfo.LibraryLocation = libraryFolder;


            // Each component gets a subfolder named by its DisplayName under both the program and
            // library folders, e.g. C:\Co\Prog\Editor and C:\Co\Libraries\Editor, and is added to
            // the new package's InstalledComponents.
            foreach (Component component in package.Components)
            {
                InstalledComponent installedComponent = new InstalledComponent(packageWithoutRegInfo);
                installedComponent.DisplayName = component.DisplayName;
                installedComponent.DisplayVersion = component.DisplayVersion;
                installedComponent.Id = component.Definition.Id;
                installedComponent.Name = component.Definition.Name;
                installedComponent.Title = component.Title;
                installedComponent.VersionMajor = component.Definition.VersionMajor;
                installedComponent.VersionMinor = component.VersionMinor;
                installedComponent.VersionBuild = component.VersionBuild;
                installedComponent.ProgramLocation = Path.Combine(programFolder, component.DisplayName);
                installedComponent.LibraryLocation = Path.Combine(libraryFolder, component.DisplayName);

                packageWithoutRegInfo.InstalledComponents.Add(installedComponent);

            }
            return packageWithoutRegInfo;
        }
    }
}
