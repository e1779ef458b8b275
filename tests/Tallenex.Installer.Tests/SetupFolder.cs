/*
 * Base fixture for the installer tests. xUnit builds a new instance for each test and disposes it
 * afterwards, so every test starts with a fresh setup folder, host registration and captured
 * console. Setup files are written beside the installer assembly and keys go under HKLM and HKCU,
 * so these paths are shared by every instance and tests using them must not overlap. Init and Run
 * drive a console install through SetupController, and ModalCloser keeps message boxes and dialogs
 * from blocking a test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using Microsoft.Win32;
using Tallenex.Products;
using Tallenex.Products.Installer;
using Tallenex.RevitProducts;
using Xunit;

namespace Tallenex.Installer.Tests
{
    /// <summary>
    /// Makes the setup folder beside the installer assembly (its .cfg and Files\Program, Files\Library,
    /// Files\Addins under the names the configuration gives), registers a test-only host version
    /// 2091 with its Revit.ini, and removes all that the tests and the installer leave behind.
    /// </summary>
    public abstract class SetupFolder : IDisposable
    {
        /// <summary>
        /// Package id, component id and the host version, which InstalledRevitProductsAnalizer
        /// finds through HostKey.
        /// </summary>
        protected const string Pid = "T9I1", Cid = "T9C1", HostVersion = "2091", HostName = "Test Host 2091";
        protected const string HostKey = InstalledRevitProductsAnalizer.RegistryKeyPath + @"\" + HostVersion;
        /// <summary>
        /// The ini text that install and uninstall tests compare byte for byte after their runs,
        /// CRLF included.
        /// </summary>
        protected const string IniText = "[Directories]\r\nDataLibraryLocations=Std=/std\r\n";
        protected static readonly string SetupDir = Path.GetDirectoryName(typeof(Setup).Assembly.Location);
        /// <summary>
        /// A default configuration used only for its folder names; the .cfg written below sets only
        /// hosts and languages, so the installer sees the same defaults.
        /// </summary>
        internal static readonly SetupConfiguration Config = new SetupConfiguration();
        /// <summary>
        /// A new GUID makes each instance's root unique, so leftovers from another run cannot
        /// collide with it.
        /// </summary>
        protected readonly string Root = Path.Combine(Path.GetTempPath(), "Tallenex.Installer.Tests." + Guid.NewGuid().ToString("N"));
        protected readonly Package Product = TestPackage(5);
        protected readonly string HostIni = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Autodesk", "Revit", HostName, "Revit.ini");
        protected readonly string AddinFolder = InstalledRevitProductsAnalizer.GetRevitAddInFolder(UserScope.AllUsers, HostVersion);
        private readonly StringWriter _output = new StringWriter();
        private readonly TextWriter _console = Console.Out;

        protected SetupFolder()
        {
            // Clears leftovers from a run that ended before Dispose.
            Clean();
            SetupConfiguration config = new SetupConfiguration { RevitProducts = new RevitProductIdents { new RevitProductIdent(HostVersion) }, Languages = new List<string> { "en" } };
            using (StreamWriter writer = new StreamWriter(Path.Combine(SetupDir, SetupConfiguration.ConfigFileName)))
                new XmlSerializer(typeof(SetupConfiguration)).Serialize(writer, config);
            WritePackage(Product);
            WriteSetupFile(Config.FolderSourceProgram, Path.Combine("Component_" + Cid, "Tool.dll"), "tool");
            WriteSetupFile(Config.FolderSourceLibrary, Path.Combine("Component_" + Cid, "Family.rfa"), "family");
            // The manifest's {0} placeholder is where the installer writes the program folder.
            WriteSetupFile(Config.FolderSourceAddins, "Tool.addin", "<RevitAddIns><AddIn Type=\"Application\"><Name>Component_" + Cid + "</Name><Assembly>{0}\\Component_" + Cid + "\\Tool.dll</Assembly></AddIn></RevitAddIns>");

            // The host counts as installed only while this folder exists, which
            // WithoutAnInstalledHostSetupStops relies on.
            Directory.CreateDirectory(Path.Combine(Root, "Host"));
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(HostKey))
            {
                key.SetValue("Name", HostName);
                key.SetValue("InstallLocation", Path.Combine(Root, "Host"));
            }
            Directory.CreateDirectory(Path.GetDirectoryName(HostIni));
            File.WriteAllText(HostIni, IniText);
            // Console output is redirected last, so only the test's own calls write into Output.
            Console.SetOut(_output);
        }

        public void Dispose()
        {
            // The real console comes back before cleaning, so a failure in Clean is not written
            // into the captured output.
            Console.SetOut(_console);
            Clean();
        }

        private void Clean()
        {
            // With false, keys that are already gone are skipped without an error; licence keys
            // are removed from both hives.
            foreach (string key in new[] { HostKey, Product.RegistryKeyPath, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + Product.DisplayName, RegistryInformation.LicenceKeyPath + @"\" + Pid })
                Registry.LocalMachine.DeleteSubKeyTree(key, false);
            Registry.CurrentUser.DeleteSubKeyTree(RegistryInformation.LicenceKeyPath + @"\" + Pid, false);
            foreach (string folder in new[] { Root, AddinFolder, Path.GetDirectoryName(HostIni) })
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
        }

        protected string Output
        {
            get { return _output.ToString(); }
        }

        protected string ProgramRoot
        {
            get { return Path.Combine(Root, "Program"); }
        }

        protected string LibraryRoot
        {
            get { return Path.Combine(Root, "Library"); }
        }

        protected static Package TestPackage(int build)
        {
            // Major version 22 and minor version 1 stay fixed; only the build changes, with 5 for
            // Product and 6 for another build.
            Package package = new Package(new PackageDefinition(Pid, "Vendor", "Tallenex Tests", "Installer Test", 22), 1, build);
            package.Components.Add(new Component(new ComponentDefinition(Cid, "Browser", 22), "Browser", 1, build));
            return package;
        }

        /// <summary>
        /// Overwrites the package file the installer reads from the program source folder.
        /// </summary>
        protected static void WritePackage(Package package)
        {
            Directory.CreateDirectory(Path.Combine(SetupDir, Config.FolderSourceProgram));
            using (StreamWriter writer = new StreamWriter(Path.Combine(SetupDir, Config.FolderSourceProgram, Package.FileName)))
                new XmlSerializer(typeof(Package)).Serialize(writer, package);
        }

        protected static void WriteSetupFile(string folder, string file, string text)
        {
            string path = Path.Combine(SetupDir, folder, file);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        /// <summary>A console run (silent, no interface) of the given type, initialised on the test folders.</summary>
        internal SetupController Init(InstallType type, string[] args = null)
        {
            SetupController controller = new SetupController(type, true, true, args ?? new string[0]);
            // Uninstall passes null locations so the installed ones are used; Output is the
            // assertion message, so a failed Init shows what the installer printed.
            Assert.True(controller.Init("en", type == InstallType.UnInstall ? null : ProgramRoot, type == InstallType.UnInstall ? null : LibraryRoot), Output);
            return controller;
        }

        internal static InstallResult Run(SetupController controller)
        {
            // The result is read right after the call, so this helper depends on the run being
            // finished when StartAsyncInstall returns with these arguments.
            controller.StartAsyncInstall(null, true);
            return controller.AsyncInstallResult;
        }
    }

    /// <summary>
    /// Closes every modal window (message boxes, dialogs) the code under test opens, so that none
    /// blocks a test, and keeps them for a look.
    /// </summary>
    public sealed class ModalCloser : IDisposable
    {
        /// <summary>
        /// A Windows Forms timer ticks on the UI thread whenever messages are pumped, including
        /// inside the message loop of a modal window, so it can close the window that is blocking
        /// the caller.
        /// </summary>
        private readonly Timer _timer = new Timer { Interval = 100 };
        public readonly List<Form> Seen = new List<Form>();

        public ModalCloser()
        {
            _timer.Tick += (s, e) =>
            {
                // The list is copied first because closing forms changes Application.OpenForms
                // during the loop.
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                {
                    Seen.Add(form);
                    form.Close();
                }
            };
            _timer.Start();
        }

        public void Dispose()
        {
            // Stops further closing once the test's block ends.
            _timer.Dispose();
        }
    }
}
