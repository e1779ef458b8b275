/*
 * Tests for the analyser that finds installed Revit versions from registry keys in the local
 * machine hive, builds their definitions and idents, and gives the add-in folder for a scope. Each
 * registry test runs inside WithTestVersions. It writes two version keys, one whose install folder
 * exists and one whose folder does not, runs the test, and then removes the keys and the folder.
 * These tests need write access to the local machine hive.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Win32;
using Tallenex.RevitProducts;
using Xunit;

namespace Tallenex.RevitProducts.Tests
{
    public class InstalledRevitProductsAnalizerTests
    {
        /// <summary>
        /// These version strings serve both as registry subkey names and as product idents.
        /// </summary>
        const string Installed = "2099", Removed = "2098";

        // 2099 is registered with an existing install folder, 2098 only left its key behind.
        static void WithTestVersions(Action test)
        {
            string installFolder = Path.Combine(Path.GetTempPath(), "host2099-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(installFolder);
            string root = InstalledRevitProductsAnalizer.RegistryKeyPath;
            // Whether the vendor key existed before the test decides whether cleanup removes it.
            bool vendorKeyExisted = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Autodesk") != null;
            try
            {
                // CreateSubKey also creates any missing parent keys on the path, which is why the
                // vendor key may need removing later.
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(root + "\\" + Installed))
                {
                    key.SetValue("Name", "Host 2099");
                    key.SetValue("InstallLocation", installFolder);
                }
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(root + "\\" + Removed))
                {
                    key.SetValue("Name", "Host 2098");
                    // This folder is never created, so this version has a key but no install.
                    key.SetValue("InstallLocation", installFolder + "-gone");
                }
                test();
            }
            finally
            {
                // With false, a key that is already gone does not throw, so the rest of the
                // cleanup still runs.
                Registry.LocalMachine.DeleteSubKeyTree(root + "\\" + Installed, false);
                Registry.LocalMachine.DeleteSubKeyTree(root + "\\" + Removed, false);
                if (!vendorKeyExisted)
                {
                    Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Autodesk", false);
                }
                Directory.Delete(installFolder);
            }
        }

        [Fact]
        public void InstalledVersionsComeFromRegistryWhileTheirFolderExists()
        {
            WithTestVersions(() =>
            {
                // Only versions whose install folder exists count as installed.
                RevitProducts products = InstalledRevitProductsAnalizer.GetAllInstalledRevitProducts();
                RevitProduct product = products.Single(p => p.Definition.Ident.Version == Installed);
                Assert.Equal("Host 2099", product.Definition.Name);
                // The ini path is built from the product's Name under Autodesk/Revit, so it ends
                // in Host 2099/Revit.ini.
                Assert.EndsWith(Path.Combine("Autodesk", "Revit", "Host 2099", "Revit.ini"), product.RevitIniLocation);
                Assert.DoesNotContain(new RevitProductIdent(Removed), products.GetProductIdents());
            });
        }

        [Fact]
        public void DefinitionsIncludeLeftOverKeysAndFilterByIdent()
        {
            WithTestVersions(() =>
            {
                // Definitions are built from every key, even without an install folder, so the
                // removed version is found by its ident; an ident with no key matches nothing.
                RevitProductDefinitions definitions = InstalledRevitProductsAnalizer.GetRevitProductDefinitions();
                RevitProductDefinitions found = definitions.FilterByIdent(new RevitProductIdent(Removed));
                Assert.Equal("Host 2098", Assert.Single(found).Name);
                Assert.Empty(definitions.FilterByIdent(new RevitProductIdent("2097")));
            });
        }

        // The installer keeps the idents in its configuration and install record (XML) and matches
        // them with Contains against the products found later.
        [Fact]
        public void IdentsReadBackFromXmlStillMatchInstalledProducts()
        {
            WithTestVersions(() =>
            {
                // Idents are written to XML and read back the way the installer keeps them, and
                // Contains must still match newly built idents by value.
                RevitProductIdents saved = InstalledRevitProductsAnalizer.GetAllInstalledRevitProducts().GetProductIdents();
                XmlSerializer serializer = new XmlSerializer(typeof(RevitProductIdents));
                StringWriter writer = new StringWriter();
                serializer.Serialize(writer, saved);
                RevitProductIdents read = (RevitProductIdents)serializer.Deserialize(new StringReader(writer.ToString()));

                Assert.Contains(new RevitProductIdent(Installed), read);
                Assert.DoesNotContain(new RevitProductIdent(Removed), read);
            });
        }

        [Fact]
        public void AddInFolderDependsOnScope()
        {
            // This runs without test keys because the folder depends only on the scope and the
            // version, not on the registry.
            string common = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            string user = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            // AllUsers resolves under the common application data folder and CurrentUser under the
            // user's application data folder, each followed by Autodesk/Revit/Addins and the
            // version.
            Assert.Equal(Path.Combine(common, "Autodesk", "Revit", "Addins", "2099"), InstalledRevitProductsAnalizer.GetRevitAddInFolder(UserScope.AllUsers, "2099"));
            Assert.Equal(Path.Combine(user, "Autodesk", "Revit", "Addins", "2099"), InstalledRevitProductsAnalizer.GetRevitAddInFolder(UserScope.CurrentUser, "2099"));
        }
    }
}
