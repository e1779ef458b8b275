/*
 * Tests assembly creation, the tag-template setting and schedule creation on a document that comes
 * from the Host base class. The constructor builds two framing members of one type, each with a
 * box solid and a Mark of S0 or S1, and keeps them in _frame. The assembly test first builds a
 * sheet template whose views are tagged with assembly view types and saves its id to
 * SheetTemplate.xml. It then checks that the new sheet places each matching view at the template's
 * top-left corner. The schedule test answers the naming prompt through Windows and Click.
 */
using System.Collections.Generic;
using System.Linq;
using Form = System.Windows.Forms.Form;
using Button = System.Windows.Forms.Button;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Migrate2013.Schedules;
using Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.Assembly;
using Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.WorkShop;
using Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.WorkShop.VM;
using Tallenex.Revit.LE.Extentions.Utilities;
using Xunit;
using AvType = Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.WorkShop.AssemblyViewType;

namespace Tallenex.Extentions.BrowsersAndModelling.Tests
{
    /// <summary>
    /// Two framing members, 4 feet long along X, one above the other.
    /// </summary>
    public class AssemblyTests : Host
    {
        /// <summary>
        /// Holds the members in creation order. The members become the assembly, and _frame[1] is
        /// the schedule's sample element.
        /// </summary>
        private readonly List<FamilyInstance> _frame = new List<FamilyInstance>();

        /// <summary>
        /// Runs before each fact, so every test starts with fresh members.
        /// </summary>
        public AssemblyTests()
        {
            Level level = new Level(Doc, "Level 0", 0);
            FamilySymbol stud = NewSymbol("Stud", "2x4", BuiltInCategory.OST_StructuralFraming);
            for (int i = 0; i < 2; i++)
            {
                // The members run from x 0 to 4 along y 0.15, two feet apart in height (z 0.1 and
                // 2.1). Each line runs through the centre of its 4 × 0.3 × 0.2 block.
                FamilyInstance member = new FamilyInstance(Doc, "Stud", BuiltInCategory.OST_StructuralFraming) { LevelId = level.Id, Location = new LocationCurve(Line.CreateBound(new XYZ(0, 0.15, i * 2 + 0.1), new XYZ(4, 0.15, i * 2 + 0.1))) };
                member.ChangeTypeId(stud.Id);
                member.SetGeometry(ModellingTests.Block(new XYZ(0, 0, i * 2), new XYZ(4, 0.3, i * 2 + 0.2)));
                // The built-in Mark gives S0 and S1. The schedule filter is expected to use S1.
                new Parameter(member, "Mark", "S" + i, null, BuiltInParameter.ALL_MODEL_MARK, System.Guid.Empty, false);
                _frame.Add(member);
            }
        }

        [Fact]
        public void AnAssemblyIsMadeWithItsConfiguredViewsDimensionedAndASheetLaidOutAsTheTemplate()
        {
            // The template sheet is tagged as the Sheet type and gets front and top elevations at
            // scale 10, placed at x = 1 and 2. The view types are what later pair each template
            // viewport with its counterpart.
            ViewSheet template = new ViewSheet(Doc, "Frame template");
            using (Transaction t = new Transaction(Doc, "Template"))
            {
                t.Start();
                AssemblyViewTypeInfo.SetAssemblyViewType(template, AvType.Sheet);
                foreach ((AvType type, double x) in new[] { (AvType.ElevationFront, 1.0), (AvType.ElevationTop, 2.0) })
                {
                    ViewSection view = new ViewSection(Doc, type.ToString()) { Scale = 10 };
                    AssemblyViewTypeInfo.SetAssemblyViewType(view, type);
                    Viewport.Create(Doc, template.Id, view.Id, new XYZ(x, 1, 0));
                }
                t.Commit();
            }
            // The template's id is saved to SheetTemplate.xml, where the creator is expected to
            // look it up.
            ApplicationData.SerializeXml(new SheetTemplateConfigItem { SheetTemplateID = template.Id.IntegerValue }, "SheetTemplate.xml");

            AssemblyViewConfig config = AssemblyViewConfig.GetConfig(Doc);
            // Every configured view gets scale 10, matching the template's views.
            config.AssemblyViewConfigItems.ForEach(item => item.ViewScale = 10);

            // The call's return value is asserted false. The assembly itself comes back through
            // the out argument.
            Assert.False(AssemblyCreator.CreateAssemblyFromElementsXXX_2013(Doc, _frame, "Frame 1", new ElementId((int)BuiltInCategory.OST_StructuralFraming), "Assembly", () => true, null, null, config, XYZ.BasisX, out AssemblyInstance assembly));

            Assert.Equal("Frame 1", assembly.AssemblyTypeName);
            Assert.Equal(_frame.Select(f => f.Id), assembly.GetMemberIds());
            List<View> views = ViewUtilities.GetAllAssemblyViews(assembly);
            // Five views are expected in this order: two detail sections, the sheet, then the two
            // elevations.
            Assert.Equal(new List<AvType> { AvType.DetailSectionA, AvType.DetailSectionB, AvType.Sheet, AvType.ElevationFront, AvType.ElevationTop }, views.Select(AssemblyViewConfigItem.GetViewType));
            // Dimensions must be owned by every section view and by no other view, so their
            // distinct owner ids must equal the section ids.
            Assert.Equal(views.OfType<ViewSection>().Select(v => v.Id), new FilteredElementCollector(Doc).OfClass(typeof(Dimension)).Select(d => d.OwnerViewId).Distinct().OrderBy(id => id.IntegerValue));
            // Each template view's counterpart is placed with its top-left corner where the template has it.
            ViewSheet sheet = views.OfType<ViewSheet>().Single();
            List<Viewport> onSheet = new FilteredElementCollector(Doc).OfClass(typeof(Viewport)).Cast<Viewport>().Where(p => p.SheetId == sheet.Id).ToList();
            Assert.Equal(2, onSheet.Count);
            foreach (Viewport placed in onSheet)
            {
                View view = (View)Doc.GetElement(placed.ViewId);
                // This finds the template viewport whose view has the same assembly view type as
                // the placed one.
                Viewport model = new FilteredElementCollector(Doc).OfClass(typeof(Viewport)).Cast<Viewport>().Single(p => p.SheetId == template.Id && AssemblyViewConfigItem.GetViewType((View)Doc.GetElement(p.ViewId)) == AssemblyViewConfigItem.GetViewType(view));
                Assert.True(TopLeft(placed).IsAlmostEqualTo(TopLeft(model)));
            }
        }

        [Fact]
        public void ChoosingNoTagTemplateAfterATagTypeKeepsNoTemplateWhenTheListIsMatchedAgain()
        {
            FamilySymbol tag = NewSymbol("Tag", "Round", BuiltInCategory.OST_MultiCategoryTags);
            TagTemplateConfigItem config = TagTemplateConfigItem.GetConfig(Doc);
            config.TagTemplateId = tag.Id;
            config.TagTemplateId = ElementId.InvalidElementId;

            // A tag is chosen and then cleared to the invalid id. Matching against a list that
            // starts with the no-template entry must keep the invalid id rather than fall back to
            // the tag.
            config.SetAllTemplates(new List<ElementIdAndName> { new ElementIdAndName(ElementId.InvalidElementId, "-- No Template --"), new ElementIdAndName(tag) });
            Assert.Equal(ElementId.InvalidElementId, config.TagTemplateId);
        }

        /// <summary>
        /// The top-left corner of the viewport's box outline on the sheet: minimum X with maximum
        /// Y, and Z set to 0.
        /// </summary>
        private static XYZ TopLeft(Viewport viewport)
        {
            Outline box = viewport.GetBoxOutline();
            return new XYZ(box.MinimumPoint.X, box.MaximumPoint.Y, 0);
        }

        [Fact]
        public void AScheduleIsMadeUnderTheNameGivenFilteredAndSortedByTheSampleValue()
        {
            ViewSchedule schedule;
            // While the schedule is being created, any FormGetValue that opens is answered by
            // clicking its OK button.
            using (new Windows(form => form is Revit.LE.Extentions.Common.Controls.FormGetValue named && Click(named, named.buttonOK.Text), "OK"))
                schedule = new ScheduleManager().CreateShedule(Doc, new ElementId((int)BuiltInCategory.OST_StructuralFraming), new List<ElementId> { new ElementId((int)BuiltInParameter.ALL_MODEL_MARK) },
                    new List<ElementAndParameter> { new ElementAndParameter(_frame[1], new ElementId((int)BuiltInParameter.ALL_MODEL_MARK)) }, "Frames", true);

            ScheduleDefinition definition = schedule.Definition;
            // Expects the name, exactly one field and exactly one sort/group field.
            Assert.Equal(("Frames", 1, 1), (schedule.Name, definition.GetFieldCount(), definition.GetSortGroupFieldCount()));
            Assert.Equal(new ElementId((int)BuiltInParameter.ALL_MODEL_MARK), definition.GetField(0).ParameterId);
            // The filter's value is the Mark of the sample element _frame[1].
            Assert.Equal("S1", definition.GetFilter(0).Value);
        }

        /// <summary>
        /// Clicks the first button with the given text anywhere among the form's nested controls.
        /// It always returns true, so the predicate that calls it succeeds.
        /// </summary>
        private static bool Click(Form form, string button)
        {
            Windows.AllControls(form).OfType<Button>().First(b => b.Text == button).PerformClick();
            return true;
        }
    }
}
