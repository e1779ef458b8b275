using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LoadFamily;
using LoadFamily.XMLDataClases;
using Tallenex.Revit.SmartBrowser.CommonFunctions;
using Tallenex.Revit.SmartBrowser.Forms;
using Xunit;

namespace Tallenex.SmartBrowser.Tests
{
    /// <summary>
    /// The family browser's jobs through its own controls and handlers. Its Load asks for the
    /// external viewer's window handle, which Mono never gives, and waits some seconds for it, so
    /// the form is created but not shown: the steps Load takes but the wait are taken here, then
    /// its Shown handler runs.
    /// </summary>
    public class BrowserTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "sb-browser-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            Host.EndViewers();
            if (Directory.Exists(_root))
                Directory.Delete(_root, true);
        }

        private static object Field(object form, string name) => form.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);

        private static void Handle(object form, string handler, object sender, EventArgs e) =>
            form.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new[] { sender, e });

        private static ExternalCommandData CommandData(string documentPath)
        {
            Autodesk.Revit.ApplicationServices.Application application = new Autodesk.Revit.ApplicationServices.Application();
            return new ExternalCommandData(new UIApplication(application) { ActiveUIDocument = new UIDocument(new Document(application, documentPath)) });
        }

        /// <summary>A library file read by the browser options from a folder of two families, with the types the host would read.</summary>
        private string Library(ExternalCommandData data)
        {
            string families = Path.Combine(_root, "Library");
            Host.WriteFamily(Path.Combine(families, "Doors", "Single Door.rfa"), "20130308_2315(x64)");
            Host.WriteFamily(Path.Combine(families, "Furniture", "Desk.rfa"), "20140223_1515(x64)");
            FormBrowserOptions options = new FormBrowserOptions(data);
            options.InitializeBrowserOptions();
            options.textBoxLibraryFolder.Text = _root;
            options.textBoxFamiliesFolder.Text = families;
            options.Show();
            using (new Windows("OK"))
                options.buttonCreateLibrary.PerformClick();
            options.Close();

            string xml = Path.Combine(_root, "FamilyParameters.xml");
            Families library = Families.OpenFamiliesLibraryFromPath(xml);
            library.OFamily.Single(f => f.oFamilyName == "Single Door").Types = new[] { "900 x 2100", "1000 x 2100" }
                .Select(t => new oType { TypeName = t, Parameters = new System.Collections.Generic.List<ParameterData> { new ParameterData("Width", t.Substring(0, t.IndexOf(' ')), false, true) } }).ToList();
            using (StreamWriter writer = new StreamWriter(xml))
                new XmlSerializer(typeof(Families)).Serialize(writer, library);
            return xml;
        }

        /// <summary>The browser over the library, as its Load leaves it but the viewer wait, and shown.</summary>
        private InternalFamilyLoadAndSearchForm Browser(ExternalCommandData data)
        {
            string xml = Library(data);
            InternalFamilyLoadAndSearchForm browser = new InternalFamilyLoadAndSearchForm(data, false);
            CommonFunctions.PopulateSearchFields((ComboBox)Field(browser, "comboBoxFilterTerm"), (ComboBox)Field(browser, "comboBoxSearchType"), (ComboBox)Field(browser, "comboBoxFilterTermAnd"), (ComboBox)Field(browser, "comboBoxSearchTypeAnd"));
            DataTable parameters = null;
            CommonFunctions.InitializeParametersDT(ref parameters);
            browser.GetType().GetField("parametersDT", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(browser, parameters);
            browser.GetType().GetField("XMLFilePath", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(browser, xml);
            Handle(browser, "InternalFamilyLoadAndSearchForm_Shown", browser, EventArgs.Empty);
            return browser;
        }

        [Fact]
        public void TheBrowserListsTheLibrarySearchesItAndLoadsAType()
        {
            ExternalCommandData data = CommandData(Path.Combine(_root, "Project.rvt"));
            InternalFamilyLoadAndSearchForm browser = Browser(data);
            TreeView tree = (TreeView)Field(browser, "treeViewFamilies");
            Assert.Equal("Families/GenericModel", tree.Nodes[0].Text + "/" + tree.Nodes[0].Nodes[0].Text);
            Handle(browser, "treeViewFamilies_AfterSelect", tree, new TreeViewEventArgs(tree.Nodes[0]));
            Tallenex.Revit.AcListView.AcListView list = (Tallenex.Revit.AcListView.AcListView)Field(browser, "acListView1");
            Assert.Equal(new[] { "Desk", "Single Door" }, list.Items.Select(i => i.Text).OrderBy(t => t));

            // An empty search is refused with a message; a search by type lists the family with the type.
            ((ComboBox)Field(browser, "comboBoxSearchType")).SelectedItem = "Family Type";
            ((ComboBox)Field(browser, "comboBoxFilterTerm")).SelectedItem = "begins with";
            using (Windows windows = new Windows())
            {
                Handle(browser, "buttonSearch_Click", null, EventArgs.Empty);
                Assert.Single(windows.Seen);
            }
            ((TextBox)Field(browser, "textBoxSearch")).Text = "1000";
            Handle(browser, "buttonSearch_Click", null, EventArgs.Empty);
            Assert.Equal(new[] { "Single Door" }, list.Items.Select(i => i.Text));

            // The found type is loaded into the document.
            IntPtr handle = list.Controls[0].Handle; // a list never shown keeps no selection
            list.Select(list.Items[0]);
            Handle(browser, "acListView1_SelectionChanged", list, EventArgs.Empty);
            // Open folder starts the system's file browser on the family's file (there is none here).
            Assert.Equal(Path.Combine(_root, "Library", "Doors", "Single Door.rfa"), ((TextBox)Field(browser, "textBoxFileLocation")).Text);
            Assert.IsType<System.ComponentModel.Win32Exception>(Assert.Throws<TargetInvocationException>(() => Handle(browser, "buttonGoToLocation_Click", null, EventArgs.Empty)).InnerException);
            ComboBox types = (ComboBox)Field(browser, "comboBoxType");
            types.SelectedItem = "1000 x 2100";
            Handle(browser, "buttonLoadType_Click", null, EventArgs.Empty);
            Document document = data.Application.ActiveUIDocument.Document;
            Assert.Equal(new[] { "1000 x 2100" }, new FilteredElementCollector(document).OfClass(typeof(FamilySymbol)).Select(s => s.Name));
        }

        /// <summary>After a search by type has listed one type, the library still holds both.</summary>
        [Fact]
        public void LoadFamilyLoadsTheFamilyWithAllItsTypes()
        {
            ExternalCommandData data = CommandData(Path.Combine(_root, "Project.rvt"));
            InternalFamilyLoadAndSearchForm browser = Browser(data);
            TreeView tree = (TreeView)Field(browser, "treeViewFamilies");
            ((ComboBox)Field(browser, "comboBoxSearchType")).SelectedItem = "Family Type";
            ((ComboBox)Field(browser, "comboBoxFilterTerm")).SelectedItem = "begins with";
            ((TextBox)Field(browser, "textBoxSearch")).Text = "1000";
            Handle(browser, "treeViewFamilies_AfterSelect", tree, new TreeViewEventArgs(tree.Nodes[0]));
            Handle(browser, "buttonSearch_Click", null, EventArgs.Empty);
            Handle(browser, "treeViewFamilies_AfterSelect", tree, new TreeViewEventArgs(tree.Nodes[0]));
            Tallenex.Revit.AcListView.AcListView list = (Tallenex.Revit.AcListView.AcListView)Field(browser, "acListView1");
            IntPtr handle = list.Controls[0].Handle;
            list.Select(list.Items.Single(i => i.Text == "Single Door"));
            Handle(browser, "acListView1_SelectionChanged", list, EventArgs.Empty);
            Handle(browser, "buttonLoadFamily_Click", null, EventArgs.Empty);
            Document document = data.Application.ActiveUIDocument.Document;
            Assert.Equal(new[] { "Single Door: 1000 x 2100", "Single Door: 900 x 2100" },
                new FilteredElementCollector(document).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>().Select(s => s.Family.Name + ": " + s.Name).OrderBy(n => n));
        }

        /// <summary>A web family's icon is kept under its web id; back in the large icons it shows that icon again.</summary>
        [Fact]
        public void BackInTheLargeIconsAWebFamilyShowsItsIconAgain()
        {
            ListView list = new ListView { View = System.Windows.Forms.View.List };
            list.Items.Add(new ListViewItem("Desk", "Desk"));
            list.Items.Add(new ListViewItem("Web Chair", "4711"));
            Revit.SmartBrowser.ImageManager.ChangeListViewType(ref list);
            list.View = System.Windows.Forms.View.LargeIcon;
            Revit.SmartBrowser.ImageManager.ChangeListViewType(ref list);
            Assert.Equal(new[] { "Desk", "4711" }, list.Items.Cast<ListViewItem>().Select(i => i.ImageKey));
        }
    }
}
