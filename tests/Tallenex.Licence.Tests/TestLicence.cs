/*
 * Gives licence tests a package with its own id and removes that id's licence key from both the
 * current-user and local-machine hives in the constructor and in Dispose. xUnit constructs and
 * disposes the class around every test, so each test starts and ends with no stored licence data.
 * Helpers build the package, an installed record for the same id, read string values back from the
 * current-user key, and find WinForms controls by name. ModalCloser closes modal forms on a timer
 * so that code opening dialogs can run to completion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Tallenex.Products;

namespace Tallenex.Licence.Tests
{
    /// <summary>
    /// A test-only package (id "T9A1", component "C1") whose licence data under
    /// SOFTWARE\Tallenex\Packages\Licence\T9A1 is removed before and after each test.
    /// </summary>
    public abstract class TestLicence : IDisposable
    {
        protected const string Pid = "T9A1";
        protected const string Cid = "C1";
        protected static readonly string KeyPath = RegistryInformation.LicenceKeyPath + "\\" + Pid;

        protected TestLicence()
        {
            Clean();
        }

        public void Dispose()
        {
            Clean();
        }

        private static void Clean()
        {
            // Passing false makes DeleteSubKeyTree skip a key that does not exist instead of
            // throwing, so cleaning works on a first run.
            Registry.CurrentUser.DeleteSubKeyTree(KeyPath, false);
            Registry.LocalMachine.DeleteSubKeyTree(KeyPath, false);
        }

        protected static Package TestPackage(params string[] parameters)
        {
            Package package = new Package(new PackageDefinition(Pid, "Vendor", "Suite", "Tools", 22), 1, 5);
            package.Components.Add(new Component(new ComponentDefinition(Cid, "Browser", 22), "Browser", 1, 5));
            // Parameters are read in pairs, name then value: ("a", "1", "b", "2") adds two
            // parameters. With an odd count, the last name reads past the end of the array and
            // throws.
            for (int i = 0; i < parameters.Length; i += 2)
                package.Parameters.Add(new Parameter(parameters[i], parameters[i + 1]));
            return package;
        }

        protected static InstalledPackageBase Installed(Package package)
        {
            return new InstalledPackageWithoutRegistryInfo { Id = Pid, DisplayName = package.DisplayName, ProgramLocation = "/nowhere" };
        }

        protected static string UserValue(string name)
        {
            // This returns null when the key is missing, or when the value is absent or not a
            // string.
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyPath))
                return key?.GetValue(name) as string;
        }

        protected static T Find<T>(Control parent, string name) where T : Control
        {
            // Single throws when no control, or more than one, has the name, so a renamed or
            // duplicated control fails the test at once.
            return (T)parent.Controls.Find(name, true).Single();
        }
    }

    /// <summary>
    /// Closes every modal window (message boxes, dialogs) the code under test opens, after
    /// letting a test look at it, so that none blocks a test.
    /// </summary>
    public sealed class ModalCloser : IDisposable
    {
        /// <summary>
        /// A WinForms timer ticks every 100 ms on the UI thread. It also ticks inside the message
        /// loops that modal dialogs run, which is how it reaches them.
        /// </summary>
        private readonly Timer _timer = new Timer { Interval = 100 };
        public readonly List<Form> Seen = new List<Form>();

        public ModalCloser(Action<Form> look = null)
        {
            _timer.Tick += (s, e) =>
            {
                // The open modal forms are copied to a list first, because closing a form changes
                // Application.OpenForms while it is being enumerated.
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                {
                    Seen.Add(form);
                    // The callback runs before Close, so it sees the form while it is still open.
                    look?.Invoke(form);
                    form.Close();
                }
            };
            _timer.Start();
        }

        public void Dispose()
        {
            _timer.Dispose();
        }
    }
}
