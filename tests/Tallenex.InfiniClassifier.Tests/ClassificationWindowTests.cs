/*
 * Tests the classification add-in's ribbon startup and its window view model, each inside a Host
 * that is disposed at the end of the test. A window view model is connected either by handing it
 * the client from an accepted Host login or, at ViewLoaded, from remembered credentials plus a
 * written IcsConfiguration. The classes it loads are then filtered, selected and written into two
 * property rows, and the value assignment is checked only after the host's idle event has been
 * raised. The last test reads compiled BAML out of assembly resources to check that a resource
 * address in the window's markup points at an entry that exists.
 */
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Text.RegularExpressions;
using Autodesk.Revit.UI;
using Tallenex.MELVOTOR.Revit.InfiniClassifier.Applications;
using Tallenex.MELVOTOR.Revit.InfiniClassifier.UI;
using Tallenex.PELVOLOR.Pelvodor.Models.DTO;
using Tallenex.PELVOLOR.Pelvodor.UI.UserControls.LoginViews.ViewModels;
using Xunit;

namespace Tallenex.InfiniClassifier.Tests
{
    public class ClassificationWindowTests
    {
        [Fact]
        public void StartUp_AddsTheTabPanelAndButtonOfTheWindowCommand()
        {
            using (var host = new Host())
            {
                var application = new UIControlledApplication(host.UiApp);
                // OnStartup has to succeed before the ribbon is queried, and each Single expects
                // exactly one "Pelvodor" panel on the "Pelvodor" tab holding exactly one item.
                Assert.Equal(Result.Succeeded, new StartUp().OnStartup(application));

                PushButton button = (PushButton)application.GetRibbonPanels("Pelvodor").Single(p => p.Name == "Pelvodor").GetItems().Single();
                Assert.Equal("Classification System", button.ItemText);
                // ClassName must be the full name of the command type, since that string is how
                // Revit finds the external command to run on click.
                Assert.Equal(typeof(cShowIcs).FullName, button.ClassName);
            }
        }

        [Fact]
        public void Window_LogsIn_LoadsAndSearchesClasses_AndClassifiesTheSelection()
        {
            using (var host = new Host())
            {
                // A refused login leaves ApiClasifier null, so there is no client to connect a
                // window with.
                Assert.Null(host.Login("wrong key").ApiClasifier);

                UpsertPropertiesViewModel vm = host.NewWindowViewModel();
                // Connected fills the segments and already selects a classifier and table and
                // filters their classes, with no choice made by the test.
                vm.Connected(host.Login(Host.Key).ApiClasifier);
                Assert.Equal(new[] { "Buildings", "Infrastructure" }, vm.AvailableSegments.Select(s => s.Title));
                Assert.Equal("Building Elements", vm.SelectedClassifier.Title);
                Assert.Equal("Construction Elements", vm.SelectedTable.Title);
                // Nested codes come back as one flat list, with each child code right after its
                // parent.
                Assert.Equal(new[] { "EL.10", "EL.10.20", "EL.10.30", "EL.20" }, vm.FilteredClasses.Select(c => c.FullCode));

                // The filter must leave exactly one class, or Single throws before the rows are
                // set.
                vm.FilterString = "FACADE";
                vm.SelectedClass = vm.FilteredClasses.Single();
                vm.PropertyVm1.SelectedHeader = Host.Target(vm, "Classification Code");
                // Traced with class EL.10.20 and start 7, "{0}-{2}" gives "EL.10.20-7" for the
                // first element and "EL.10.20-8" for the second: {0} takes the full code and {2} a
                // number that rises by one per element.
                vm.PropertyVm1.ValuePattern = "{0}-{2}";
                vm.PropertyVm1.AutoNumberStart = 7;
                vm.PropertyVm2.SelectedHeader = Host.Target(vm, "Classification Title");
                vm.SetPropertyCommand.Execute(null);
                // Values are read only after RaiseIdling fires the host's idle event, where the
                // queued write to the elements is expected to run.
                host.UiApp.RaiseIdling();

                Assert.Equal(new[] { "EL.10.20-7", "EL.10.20-8" }, host.Values("Classification Code"));
                // The second row sets no pattern, and every element gets the class title
                // unchanged.
                Assert.Equal(new[] { "External walls", "External walls" }, host.Values("Classification Title"));
            }
        }

        [Fact]
        public void SameTargetInBothRows_IsAnError_ThatBlocksTheAssignmentUntilChanged()
        {
            using (var host = new Host())
            {
                UpsertPropertiesViewModel vm = host.NewWindowViewModel();
                vm.PropertyVm1.SelectedHeader = Host.Target(vm, "Comments");
                vm.PropertyVm2.SelectedHeader = Host.Target(vm, "Comments");
                // The same target in both rows raises AnyError, and the command stays disabled for
                // as long as the error holds.
                Assert.True(vm.AnyError);
                Assert.False(vm.SetPropertyCommand.CanExecute(null));

                vm.PropertyVm2.SelectedHeader = Host.Target(vm, "Mark Copy");
                Assert.False(vm.AnyError);
                Assert.True(vm.SetPropertyCommand.CanExecute(null));
            }
        }

        [Fact]
        public void RefusedLogin_StaysOpen_RememberedLogin_ConnectsTheNextWindowAtTheLastChoice()
        {
            using (var host = new Host())
            {
                LoginMainViewViewModel refused = host.Login("wrong key");
                Assert.NotNull(refused.LoginError);
                // A refused login stores no credentials, so nothing is remembered for the next
                // window.
                Assert.Null(Creds.GetCreds());

                // The password comes from the view model of an accepted Host login, and RememberMe
                // asks for the credentials to be stored.
                var login = new LoginMainViewViewModel(host.ApiUrl) { Email = Host.Email, Password = host.Login(Host.Key).Password, RememberMe = true };
                bool closed = false;
                // Close passes true once the login is accepted, and only then is the window
                // expected to close.
                login.Close += result => closed = result;
                login.Login();
                Assert.True(closed);
                // The configuration is written after the remembered login, so the next ViewLoaded
                // can find both the credentials to connect with and the IDs to select again.
                new IcsConfiguration { SelectedSegmentUUID = "6A1F0C3E-BUILDINGS", SelectedClassifierID = 2, SelectedTableID = 20 }.WriteConfig();

                UpsertPropertiesViewModel vm = host.NewWindowViewModel();
                vm.ViewLoaded();
                Assert.True(vm.IsConnected);
                // Classifier 2 and table 20 from the saved configuration select "Building Spaces"
                // and "Rooms", not the defaults seen after Connected.
                Assert.Equal(("Building Spaces", "Rooms"), (vm.SelectedClassifier.Title, vm.SelectedTable.Title));
                Assert.Equal("SP.10", vm.FilteredClasses.Single().FullCode);
            }
        }

        [Fact]
        public void WindowView_MergesTheUserControlsTabTemplates_AtAnAddressThatNamesThem()
        {
            // The address is read at run time only: no compiler checks it, and the tabs stay empty if it names nothing.
            Match source = Regex.Match(Encoding.UTF8.GetString(Baml("Tallenex.PELVOLOR.Revit.InfiniClassifier.UI", "src/dialog/infiniclassifierview.baml")), @"/([\w.]+);component/([\w/]+)\.xaml");
            // The regex takes the assembly name and path from an address of the form
            // /Assembly;component/path.xaml. The path is lowercased and given a .baml ending
            // because compiled XAML is stored under lowercase .baml keys.
            Assert.NotNull(Baml(source.Groups[1].Value, source.Groups[2].Value.ToLowerInvariant() + ".baml"));
        }

        /// <summary>
        /// Loads the assembly by name, opens its "&lt;name&gt;.g.resources" manifest stream and
        /// returns the bytes of the entry whose key equals path, or null when no key matches.
        /// </summary>
        private static byte[] Baml(string assemblyName, string path)
        {
            using (var reader = new ResourceReader(Assembly.Load(assemblyName).GetManifestResourceStream(assemblyName + ".g.resources")))
            {
                Stream stream = reader.Cast<DictionaryEntry>().Where(e => (string)e.Key == path).Select(e => (Stream)e.Value).SingleOrDefault();
                if (stream == null)
                {
                    return null;
                }

                // The entry is copied into memory so the returned bytes do not depend on the
                // reader that the using block disposes.
                var bytes = new MemoryStream();
                stream.CopyTo(bytes);
                return bytes.ToArray();
            }
        }
    }
}
