using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Tallenex.Revit.LE.Extentions.Forms.Moddles;
using Tallenex.Revit.SmartBrowser.ExternalCommands;
using Xunit;

namespace Tallenex.SmartBrowser.Tests
{
    /// <summary>
    /// The project family browser through its handler (behind the licence gate). Its manager shows
    /// the form on the host's next idle with an owner of no handle, which Mono refuses, so the
    /// form is read from the manager once built.
    /// </summary>
    public class ProjectBrowserTests
    {
        [Fact]
        public void TheProjectBrowserIsBuiltWithTheProjectsTypesByCategory()
        {
            Autodesk.Revit.ApplicationServices.Application application = new Autodesk.Revit.ApplicationServices.Application();
            Document document = new Document(application, "Project.rvt");
            new FamilySymbol(new Family(document, "Desk", BuiltInCategory.OST_Furniture), "Office");
            new FamilySymbol(new Family(document, "Single Door", BuiltInCategory.OST_Doors), "900 x 2100");
            UIApplication ui = new UIApplication(application) { ActiveUIDocument = new UIDocument(document) };
            string message = null;
            Assert.Equal(Result.Succeeded, ExternalCommandProjectFamilyBrowser.AGAExecute(new ExternalCommandData(ui), ref message, new ElementSet()));

            EventHandler<IdlingEventArgs> idling = (EventHandler<IdlingEventArgs>)typeof(UIApplication).GetField("Idling", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(ui);
            ModlessProjectBrowserManager manager = (ModlessProjectBrowserManager)idling.Target;
            MCategoryBrowserForm form = (MCategoryBrowserForm)typeof(ModlessProjectBrowserManager).GetField("catBrowserForm", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(manager);
            Assert.Equal("MCategoryBrowserFormElementType", form.Name);
            Assert.Equal(new[] { "Doors: Single Door : 900 x 2100", "Furniture: Desk : Office" }, form.listViewTypes.Items.Cast<ListViewItem>().Select(i => i.Group.Header + ": " + i.Text));
            form.Dispose();
        }
    }
}
