/*
 * Tests for the services that turn the sample document into table data: parameter headers, rows
 * per element for chosen categories, the category list used for filtering, and ribbon buttons.
 * Headers are indexed by element unique id and give a value object. The row test passes extracted
 * headers to the row factory through the small ITableHeaders holder, so the rows use the same
 * columns.
 */
using System.Collections.Immutable;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RaldaLia.ModelExporter.HardCore.Interfaces;
using Tallenex.MELVOTOR.Revit.Core;
using Tallenex.MELVOTOR.Revit.Core.Services;
using Xunit;

namespace Tallenex.RevitCore.Tests
{
    /// <summary>
    /// The core services (014 + 025) on the host stand-in.
    /// </summary>
    public class CoreServicesTests
    {
        /// <summary>
        /// A minimal ITableHeaders with a settable array, so a test can hand extracted headers to
        /// RevitElementModelFactory.
        /// </summary>
        private class Headers : ITableHeaders
        {
            public ImmutableArray<IParamHeader> ParamHeaders { get; set; }
        }

        [Fact]
        public void ParameterExtraction_GivesInstanceTypeSharedCalculatedAndIdentityColumns()
        {
            Sample s = new Sample();

            // Headers are extracted from Wall1 alone, but they can still read any element's value,
            // as the Wall2 fire rating below shows.
            IParamHeader[] headers = new RevitQuickParameterExtractor(s.Doc, s.Exe).ParameterHeaders(new[] { s.Wall1.UniqueId });

            IParamHeader mark = headers.Single(h => h.Name == "Mark");
            // Mark is an instance column, while Type Comments is read from the wall type.
            Assert.Equal(ParamLocation.Instance, mark.Location);
            Assert.Equal("W1", mark[s.Wall1.UniqueId].Value);
            Assert.Equal("Concrete", headers.Single(h => h.Name == "Type Comments")[s.Wall1.UniqueId].Value);
            // The shared parameter's header is identified by its GUID text as UniqueId, not by its
            // name.
            Assert.Equal("EI60", headers.Single(h => h.IsShared && h.UniqueId == Sample.FireRating.ToString())[s.Wall2.UniqueId].Value);
            // The UniqueId identity column holds the element's own unique id.
            Assert.Equal(s.Wall1.UniqueId, headers.Single(h => h.Name == "UniqueId")[s.Wall1.UniqueId].Value);
            // Room Number is offered as a calculated column even though walls have no room value
            // of their own.
            Assert.Contains(headers, h => h.Name == "Room Number" && h.Location == ParamLocation.Calculated);
        }

        [Fact]
        public void ElementExtraction_GivesARowPerInstanceOfTheCategories()
        {
            Sample s = new Sample();
            Headers headers = new Headers { ParamHeaders = new RevitQuickParameterExtractor(s.Doc, s.Exe).ParameterHeaders(new[] { s.Wall1.UniqueId }).ToImmutableArray() };
            RevitFilteredElementProvider provider = new RevitFilteredElementProvider(s.Doc, s.Exe, new RevitElementModelFactory(s.Doc, s.Exe, headers), InfiniConstants.BimNavigatorHardCodedCategories);

            // Asking for Walls gives one row per wall, in creation order, and none for the door or
            // room.
            IElementModel[] rows = provider.GetElementsFromCategories(new[] { new CategoryModel("Walls", "OST_Walls", (long)BuiltInCategory.OST_Walls) });

            Assert.Equal(new[] { s.Wall1.UniqueId, s.Wall2.UniqueId }, rows.Select(r => r.Guid));
            // Row cells are keyed by the header's UniqueId, so the Mark header is looked up first
            // to get that key.
            string mark = headers.ParamHeaders.Single(h => h.Name == "Mark").UniqueId;
            Assert.Equal(new object[] { "W1", "W2" }, rows.Select(r => r[mark].Value));
        }

        [Fact]
        public void FilteredCategories_AreTheListedOnesWithInstances_InListOrder()
        {
            Sample s = new Sample();

            CategoryModel[] categories = new RevitFilteredCategoryProvider(s.Doc, s.Exe).GetFilterCategories();

            // Only listed categories that have instances appear, in the list's order.
            Assert.Equal(new[] { "OST_Walls", "OST_Doors", "OST_Rooms" }, categories.Select(c => c.BuiltInName));
            // The Walls entry holds the two wall instances but not the wall type, although the
            // type has the same category.
            Assert.Equal(new[] { s.Wall1.UniqueId, s.Wall2.UniqueId }, categories[0].ElementGuids);
        }

        [Fact]
        public void MenuBuilder_PutsButtonsOnOneTabAndPanel()
        {
            UIControlledApplication application = new UIControlledApplication(new UIApplication(new Application()));
            RevitMenuBuilder builder = new RevitMenuBuilder(application);

            // Both calls name the same tab and panel, so they end up in one panel, in the order
            // the buttons were added.
            builder.AddButton("Tallenex", "Classification", "First", typeof(CoreServicesTests));
            builder.AddButton("Tallenex", "Classification", "Second", typeof(CoreServicesTests));

            RibbonPanel panel = Assert.Single(application.GetRibbonPanels("Tallenex"));
            Assert.Equal(new[] { "First", "Second" }, panel.GetItems().Select(i => i.ItemText));
            // Each button points at the given type's full name and at the file of its assembly.
            PushButton button = (PushButton)panel.GetItems()[0];
            Assert.Equal(typeof(CoreServicesTests).FullName, button.ClassName);
            Assert.Equal(typeof(CoreServicesTests).Assembly.Location, button.AssemblyName);
        }
    }
}
