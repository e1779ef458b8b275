using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LoadFamily.XMLDataClases;
using Tallenex.Revit.SmartBrowser.ExternalCommands;
using Tallenex.Revit.SmartBrowser.Forms;
using Tallenex.Revit.SmartBrowser.OleStorageRead;
using Xunit;

namespace Tallenex.SmartBrowser.Tests
{
    /// <summary>The jobs behind the licence gate: the handlers and forms the commands open, on the host stand-in.</summary>
    public class JobTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own root.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "sb-jobs-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_root))
                Directory.Delete(_root, true);
        }

        /// <summary>
        /// Builds a host application with one active document at the given path. The fill callback
        /// adds elements to that document before it is wrapped in the command data.
        /// </summary>
        private static ExternalCommandData CommandData(string documentPath, Action<Document> fill = null)
        {
            Autodesk.Revit.ApplicationServices.Application application = new Autodesk.Revit.ApplicationServices.Application();
            Document document = new Document(application, documentPath);
            fill?.Invoke(document);
            return new ExternalCommandData(new UIApplication(application) { ActiveUIDocument = new UIDocument(document) });
        }

        [Fact]
        public void TheBrowserOptionsReadAFolderOfFamiliesIntoTheLibraryFile()
        {
            string families = Path.Combine(_root, "Library");
            Host.WriteFamily(Path.Combine(families, "Doors", "Single Door.rfa"), "20130308_2315(x64)");
            Host.WriteFamily(Path.Combine(families, "Furniture", "Desk.rfa"), "20140223_1515(x64)");
            // A backup-named file that is not structured storage. The library must still hold only
            // the two families.
            File.WriteAllText(Path.Combine(families, "Doors", "Single Door.0001.rfa"), "backup");

            FormBrowserOptions options = new FormBrowserOptions(CommandData(Path.Combine(_root, "Project.rvt")));
            options.InitializeBrowserOptions();
            options.textBoxLibraryFolder.Text = _root;
            options.textBoxFamiliesFolder.Text = families;
            options.Show();
            // Any modal window the creation opens is answered with its OK button, or else closed,
            // so the click can return.
            using (new Windows("OK"))
                options.buttonCreateLibrary.PerformClick();
            options.Close();

            string xml = Path.Combine(_root, "FamilyParameters.xml");
            Assert.Contains(xml, options.listBoxLibraries.Items.Cast<string>());
            Families library = Families.OpenFamiliesLibraryFromPath(xml);
            Assert.Equal(new[] { "Desk", "Single Door" }, library.OFamily.Select(f => f.oFamilyName).OrderBy(n => n));
            oFamily door = library.OFamily.Single(f => f.oFamilyName == "Single Door");
            Assert.Equal("20130308_2315(x64)", door.oVersion);
            // The parent folder is relative to the library folder and joined with a backslash, on
            // Mono too.
            Assert.Equal("Library\\Doors", door.oFolderParentName);
            Assert.True(File.Exists(door.oPathPng));
        }

        [Fact]
        public void TheStorageReaderGivesTheBuildAndPreviewAndRefusesOtherFiles()
        {
            string family = Path.Combine(_root, "Chair.rfa");
            Host.WriteFamily(family, "20150127_1515(x64)");
            OleStorage storage = new OleStorage(family);
            // The preview is the 64 by 48 bitmap that WriteFamily stores after a 16-byte header.
            // The build is checked only after this open has run.
            using (System.Drawing.Image preview = storage.OpenStructuredStorageFile())
                Assert.Equal(new System.Drawing.Size(64, 48), preview.Size);
            Assert.Equal("20150127_1515(x64)", storage.RevitBuild);

            File.WriteAllText(Path.Combine(_root, "Plain.rfa"), "not a family file");
            // Plain text is not structured storage, so opening it throws.
            Assert.ThrowsAny<Exception>(() => new OleStorage(Path.Combine(_root, "Plain.rfa")).OpenStructuredStorageFile());
        }

        [Fact]
        public void PurgingIsRefusedInAProjectDocumentAndInAFamilyDeletesTheMaterialsNoElementUses()
        {
            string message = "";
            using (Windows windows = new Windows())
            {
                // A .rvt document is a project, so purging is refused. The single window it opens
                // is recorded, then closed because no answers were given.
                Assert.Equal(Result.Failed, ExternalCommandPurgeFamily.AGAExecute(CommandData(Path.Combine(_root, "Project.rvt")), ref message, new ElementSet()));
                Assert.Single(windows.Seen);
            }

            // The Seat element's Material parameter uses Oak. Steel, created below, is used by
            // nothing.
            ExternalCommandData family = CommandData(Path.Combine(_root, "Chair.rfa"), d =>
                new Parameter(new Element(d, "Seat", BuiltInCategory.OST_GenericModel), "Material", new Material(d, "Oak").Id));
            new Material(family.Application.ActiveUIDocument.Document, "Steel");
            using (Timer settings = new Timer { Interval = 100 })
            {
                // Polls for the clean settings form that the purge opens, ticks materials and
                // confirms, so the modal call can return.
                settings.Tick += (s, e) =>
                {
                    foreach (CleanSettingsForm form in System.Windows.Forms.Application.OpenForms.OfType<CleanSettingsForm>().ToList())
                    {
                        ((CheckBox)form.Controls.Find("checkBoxMaterials", true).Single()).Checked = true;
                        ((Button)form.Controls.Find("buttonOk", true).Single()).PerformClick();
                    }
                };
                settings.Start();
                Assert.Equal(Result.Succeeded, ExternalCommandPurgeFamily.AGAExecute(family, ref message, new ElementSet()));
            }
            // Only the unused Steel was deleted.
            Assert.Equal(new[] { "Oak" }, new FilteredElementCollector(family.Application.ActiveUIDocument.Document).OfClass(typeof(Material)).Select(m => m.Name));
        }
    }
}
