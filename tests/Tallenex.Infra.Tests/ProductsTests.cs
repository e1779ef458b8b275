/*
 * Loads a package description from XML and checks the texts and lookups built from it, then checks
 * how an installed package is found: from the folder layout around an assembly while no registry
 * entry exists, and from the registry once the package is saved there. The registry key is deleted
 * before and after, so a run does not depend on earlier ones.
 */
using System.IO;
using Microsoft.Win32;
using Tallenex.Products;
using Xunit;

namespace Tallenex.Infra.Tests
{
    public class ProductsTests
    {
        /// <summary>
        /// One package with a single component TST-C1, which the package definition's ComponentIds
        /// names; each level has its own Parameters.
        /// </summary>
        const string Dtx = @"<?xml version=""1.0""?>
<Package Title=""Tools"" VersionMinor=""1"" VersionBuild=""123"">
  <Definition Id=""TST-PKG-9"" Owner=""Vendor"" Solution=""Suite"" Name=""ToolsPkg"" VersionMajor=""22"" ComponentIds=""TST-C1"" />
  <Parameters><Parameter Key=""ProductID"" Value=""78600"" /></Parameters>
  <Components>
    <Component Title=""Browser"" VersionMinor=""2"" VersionBuild=""7"">
      <Definition Id=""TST-C1"" Name=""Browser"" VersionMajor=""22"" />
      <Parameters><Parameter Key=""AboutText"" Value=""About it"" /></Parameters>
    </Component>
  </Components>
</Package>";

        /// <summary>
        /// Writes the XML under the name Package.FileName into a new temp folder and loads it by
        /// folder.
        /// </summary>
        static Package LoadSample()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, Package.FileName), Dtx);
            return Package.LoadFromFolder(folder);
        }

        [Fact]
        public void LoadReadsParametersComponentsAndDisplayTexts()
        {
            Package package = LoadSample();

            // The expected display name and version are built from Title and the major, minor and
            // build numbers in the XML.
            Assert.Equal("Tools 2022", package.DisplayName);
            Assert.Equal("2022.1 (Build: 20100123)", package.DisplayVersion);
            Assert.Equal("78600", package.Parameters.GetValue("ProductID"));
            // A parameter that the XML does not define gives null.
            Assert.Null(package.Parameters.GetValue("GracePeriodEnabled"));
            Component component = package.Components.GetComponent("TST-C1");
            Assert.Equal("About it", component.Parameters.GetValue("AboutText"));
            // Loading from a path that does not exist gives null instead of throwing.
            Assert.Null(Package.Load(Path.Combine(Path.GetTempPath(), "missing", Package.FileName)));
        }

        [Fact]
        public void InstalledPackageComesFromRegistryOnceSavedElseFromFolderLayout()
        {
            Package package = LoadSample();
            // The second argument false makes the delete quiet when the key is missing.
            Registry.LocalMachine.DeleteSubKeyTree(package.RegistryKeyPath, false);
            // The expected paths are derived from this layout: the folder above Bin is the product
            // folder, its parent gets a Libraries folder, and each component's program folder is
            // named after the component inside the product folder.
            string assembly = Path.Combine("/opt", "Vendor", "Tools", "Bin", "Tools.dll");

            InstalledPackageBase fromFolder = InstalledPackageAnalizer.GetInstalledPackage(package, assembly);
            Assert.IsType<InstalledPackageWithoutRegistryInfo>(fromFolder);
            Assert.Equal(Path.Combine("/opt", "Vendor", "Libraries"), fromFolder.LibraryLocation);
            Assert.Equal(Path.Combine("/opt", "Vendor", "Tools", ComponentFolder(package)), fromFolder.InstalledComponents[0].ProgramLocation);

            try
            {
                package.SaveToRegistry("de", "/p", "/l", "uninstall", "modify");
                InstalledPackageWithRegistryInfo saved = InstalledPackagesAnalizer.GetAllInstalledPackages().GetInstalledPackage("TST-PKG-9");
                Assert.Equal("de", saved.Language);
                Assert.Equal(22, saved.VersionMajor);
                Assert.Equal(Path.Combine("/p", ComponentFolder(package)), saved.InstalledComponents[0].ProgramLocation);
                // Once the registry entry exists it wins over the folder layout for the same
                // assembly.
                Assert.IsType<InstalledPackageWithRegistryInfo>(InstalledPackageAnalizer.GetInstalledPackage(package, assembly));
            }
            finally
            {
                // Removes the saved entry even when an assertion above failed.
                Registry.LocalMachine.DeleteSubKeyTree(package.RegistryKeyPath, false);
            }
        }

        /// <summary>
        /// The first component's display name, "Browser" in the sample, is the folder each
        /// component is installed to.
        /// </summary>
        static string ComponentFolder(Package package)
        {
            return package.Components[0].DisplayName;
        }
    }
}
