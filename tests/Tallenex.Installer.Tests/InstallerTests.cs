/*
 * Installer tests that inherit from SetupFolder, which supplies the test roots, the host's add-in
 * folder and ini file, the product and its IDs, captured Output and the helpers Init, Run,
 * WriteSetupFile and WritePackage. Each test drives a SetupController, the Setup entry point or
 * the FormSetup window through an install, repair or uninstall. It then checks what reached the
 * disk and the registry: copied files, the patched add-in manifest, the library entry in the host
 * ini, uninstall data and the InstallInfo record. ModalCloser is used wherever a dialog may
 * appear, and its Seen list gives the ones that did.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Stubs;
using Tallenex.Products;
using Tallenex.Products.Installer;
using Tallenex.Products.Installer.Forms;
using Tallenex.Products.Licence;
using Xunit;

namespace Tallenex.Installer.Tests
{
    public class InstallerTests : SetupFolder
    {
        [Fact]
        public void InstallCopiesPatchesAddsLibraryAndRegisters()
        {
            SetupController controller = Init(InstallType.Install);
            Assert.Equal(InstallResult.Completed, Run(controller));

            // The library is installed in a Browser folder under LibraryLocation, which matches
            // the name added to the ini.
            string program = controller.ProgramLocation, library = Path.Combine(controller.LibraryLocation, "Browser");
            Assert.Equal(Path.Combine(ProgramRoot, "Tallenex Tests", "Installer Test 2022"), program);
            Assert.Equal("tool", File.ReadAllText(Path.Combine(program, "Browser", "Tool.dll")));
            Assert.Equal("family", File.ReadAllText(Path.Combine(library, "Family.rfa")));
            // The manifest's Assembly is rewritten to the installed Tool.dll path.
            Assert.Contains("<Name>Browser</Name><Assembly>" + program + @"\Browser\Tool.dll</Assembly>", File.ReadAllText(Path.Combine(AddinFolder, "Tool.addin")));
            // The new library is appended after the existing Std entry, and the line keeps its
            // CRLF ending.
            Assert.Contains("DataLibraryLocations=Std=/std, Browser=" + library + "\r\n", File.ReadAllText(HostIni));
            InstalledPackageWithRegistryInfo installed = InstalledPackagesAnalizer.GetAllInstalledPackages().Single(p => p.Id == Pid);
            Assert.Equal(program, installed.ProgramLocation);
            // The uninstall command runs the setup exe copied into _Setup with /u and the language
            // switch.
            string uninstall = Path.Combine(program, "_Setup", "Tallenex.Products.Installer.exe /u /l en");
            Assert.Equal(uninstall, UninstallRegistryInfo.Load(Product.DisplayName).UninstallString);
            // The record in _Setup lists what the install added: copied files, library names and
            // registry keys.
            InstallInfo record = InstallInfo.Load(Path.Combine(program, "_Setup"));
            Assert.Contains(Path.Combine(AddinFolder, "Tool.addin"), record.CopiedFiles);
            Assert.Equal(new[] { "Browser" }, record.AddedLibraryNames);
            Assert.Contains(Product.RegistryKeyPath, record.AddedRegistryKeys);
        }

        [Fact]
        public void FailedInstallIsRolledBack()
        {
            // An add-in manifest with a stray format item fails the step after the copy.
            WriteSetupFile(Config.FolderSourceAddins, "Tool.addin", "<Assembly>{1}</Assembly>");
            // The install reports false. The program and library roots are left empty, the add-in
            // folder is removed and the ini gets back its original text.
            Assert.False(new Setup(new string[0]).InstallRepairOrUninstall(true, "en", true, ProgramRoot, LibraryRoot));

            Assert.Contains("Install failed!", Output);
            Assert.Contains("Error: The add-in file '" + Path.Combine(AddinFolder, "Tool.addin") + "' could not be updated: ", Output);
            Assert.Empty(Directory.GetFileSystemEntries(ProgramRoot));
            Assert.Empty(Directory.GetFileSystemEntries(LibraryRoot));
            Assert.False(Directory.Exists(AddinFolder));
            Assert.Equal(IniText, File.ReadAllText(HostIni));
        }

        [Fact]
        public void SetupWindowInstallsThroughItsPanels()
        {
            SetupController controller = Init(InstallType.Install);
            using (new ModalCloser())
            using (FormSetup form = new FormSetup(controller))
            {
                form.Show();
                Assert.IsType<PanelWelcome>(form.CurrentPanel);
                Next(form);
                Assert.Equal(controller.ProgramLocation, form.Controls.Find("TextBoxProgramLocation", true).Single().Text);
                Next(form);
                Stopwatch watch = Stopwatch.StartNew();
                // The install runs while the form is open, so messages are pumped until the final
                // panel appears, for at most 30 seconds.
                while (!form.CurrentPanel.IsFinalStep && watch.Elapsed.TotalSeconds < 30)
                    Application.DoEvents();
                Assert.Equal("Install: Completed", form.Controls.Find("LabelStatus", true).Single().Text);
            }
            Assert.True(File.Exists(Path.Combine(controller.ProgramLocation, "Browser", "Tool.dll")));
        }

        private static void Next(Form form)
        {
            ((Button)form.Controls.Find("ButtonNext", true).Single()).PerformClick();
        }

        [Fact]
        public void WithoutAnInstalledHostSetupStops()
        {
            // The host's key stays but its folder is gone, as after the host's uninstall.
            Directory.Delete(Path.Combine(Root, "Host"));
            // Init returns false after naming the required host versions, and no program folder is
            // made.
            SetupController controller = new SetupController(InstallType.Install, true, true, new string[0]);
            Assert.False(controller.Init("en", ProgramRoot, LibraryRoot));
            Assert.Equal("Error: Installer Test 2022 2022.1 (Build: 20100005) cannot be installed, because none of the following Revit versions is installed:"
                + System.Environment.NewLine + System.Environment.NewLine + "Test Host 2091", Output.Trim());
            Assert.False(Directory.Exists(ProgramRoot));
        }

        [Fact]
        public void SameVersionIsRepairedAnotherBuildAsksFirst()
        {
            SetupController install = Init(InstallType.Install);
            Run(install);
            File.Delete(Path.Combine(install.ProgramLocation, "Browser", "Tool.dll"));

            SetupController repair = new SetupController(InstallType.Install, true, true, new string[0]);
            // When the same version is already installed, Init ignores the folders it is given and
            // becomes a Repair at the installed location. So the deleted Tool.dll comes back, and
            // "Elsewhere" is never created.
            Assert.True(repair.Init("en", Path.Combine(Root, "Elsewhere"), Path.Combine(Root, "Elsewhere")));
            Assert.Equal(InstallType.Repair, repair.InstallType);
            Assert.Equal(install.ProgramLocation, repair.ProgramLocation);
            Assert.Equal(InstallResult.Completed, Run(repair));
            Assert.True(File.Exists(Path.Combine(install.ProgramLocation, "Browser", "Tool.dll")));
            Assert.False(Directory.Exists(Path.Combine(Root, "Elsewhere")));

            // With a different package written, Init shows "Another version installed" and returns
            // false, and the installed entry keeps its name.
            WritePackage(TestPackage(6));
            using (ModalCloser closer = new ModalCloser())
            {
                Assert.False(new SetupController(InstallType.Install, true, true, new string[0]).Init("en", ProgramRoot, LibraryRoot));
                Assert.Equal("Another version installed", closer.Seen.Single().Text);
            }
            Assert.Equal("Installer Test 2022", InstalledPackagesAnalizer.GetAllInstalledPackages().Single(p => p.Id == Pid).DisplayName);
        }

        [Fact]
        public void ModifyFromTheRegisteredCommandRepairsTheInstall()
        {
            // Program Files is the current folder here: the default program folder is made under it.
            Directory.CreateDirectory(Root);
            string current = Environment.CurrentDirectory;
            Environment.CurrentDirectory = Root;
            try
            {
                // A null program location makes setup build its default under the current
                // directory, which is set to Root above.
                Assert.True(new Setup(new string[0]).InstallRepairOrUninstall(true, "en", true, null, LibraryRoot));
                // Mono writes a changed key to disk a moment later or at exit; the other process reads it now.
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(Product.RegistryKeyPath))
                    key.Flush();
                string modify = UninstallRegistryInfo.Load(Product.DisplayName).ModifyPath;
                // The index points just past ".exe". The exe path, which may hold spaces, is
                // quoted, its registered arguments follow unchanged, and /s is appended.
                int exe = modify.IndexOf(".exe ") + 4;
                ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + modify.Substring(0, exe) + "\"" + modify.Substring(exe) + " /s") { UseShellExecute = false, RedirectStandardOutput = true };
                // MONO_IOMAP=all lets mono resolve the backslashed Windows-style paths in the
                // command.
                start.EnvironmentVariables["MONO_IOMAP"] = "all";
                using (Process process = Process.Start(start))
                {
                    // Output is read to the end before WaitForExit, so a full redirected pipe
                    // cannot block the child process.
                    string output = process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                    Assert.Contains("Repair completed.", output);
                }
                string program = Path.Combine(Root, "Tallenex Tests", "Installer Test 2022");
                Assert.Contains("<Name>Browser</Name><Assembly>" + program + @"\Browser\Tool.dll</Assembly>", File.ReadAllText(Path.Combine(AddinFolder, "Tool.addin")));
            }
            finally
            {
                // The current directory is restored even when an assertion fails, so later tests
                // are not affected.
                Environment.CurrentDirectory = current;
            }
        }

        [Fact]
        public void UninstallRemovesFilesLibraryEntryAndKeys()
        {
            SetupController install = Init(InstallType.Install);
            Run(install);

            SetupController uninstall = Init(InstallType.UnInstall);
            // Uninstall finds the installed program location on its own.
            Assert.Equal(install.ProgramLocation, uninstall.ProgramLocation);
            Assert.Equal(InstallResult.Completed, Run(uninstall));

            Assert.False(Directory.Exists(install.ProgramLocation));
            Assert.False(Directory.Exists(install.LibraryLocation));
            Assert.False(Directory.Exists(AddinFolder));
            // Uninstall puts the ini back to its original text and removes the product's registry
            // key and uninstall entry.
            Assert.Equal(IniText, File.ReadAllText(HostIni));
            Assert.Null(Registry.LocalMachine.OpenSubKey(Product.RegistryKeyPath));
            Assert.Null(UninstallRegistryInfo.Load(Product.DisplayName));
        }

        [Fact]
        public void EducationalRegistrationGoesThroughTheLicenceAndIsRefused()
        {
            string[] args = { "/e", "/esn", "123-45678901", "/efn", "Ann", "/eln", "Lee", "/ecn", "School", "/eca", "Street 1", "/eem", "ann@example.org" };
            using (new LicenceServer("http://127.0.0.1:18643/"))
            using (ModalCloser closer = new ModalCloser())
            {
                // LicenceServer answers while it is open. The activation ends with an error, yet
                // the install still returns true and shows no dialog.
                Assert.True(new Setup(args).InstallRepairOrUninstall(true, "en", true, ProgramRoot, LibraryRoot));
                Assert.Empty(closer.Seen);
            }
            Assert.Contains("Educational activation ended with error.", Output);
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(RegistryInformation.LicenceKeyPath + @"\" + Pid))
            {
                // The serial is stored under the product's licence key but no activation code is,
                // so the product is not educational and the licence check fails.
                Assert.Equal("123-45678901", key.GetValue("SNT"));
                Assert.Null(key.GetValue("AC"));
            }
            Assert.False(Manager.IsEDU(Product));
            using (new ModalCloser())
                Assert.False(Manager.CheckLicence(Product, Cid));
        }
    }
}
