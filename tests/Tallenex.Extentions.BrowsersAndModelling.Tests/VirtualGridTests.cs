/*
 * Tests hidden groups and virtual grids placed in one space, running the insertion commands
 * through dialogs answered by a helper. The helper picks a type from a list box, edits grid
 * settings and clicks OK. First a hidden group of a placement-grid type is inserted. A second
 * command then places family instances at its points, stored as a group or not. Running the group
 * manager again with new settings, or after the space is resized, must move the grid points and
 * the instances on them together. Positions are compared as sorted (X, Y) pairs in feet, rounded
 * to six places.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Tallenex.Revit.LE.Extentions.InsertElements.Grouping;
using Tallenex.Revit.LE.Extentions.InsertElements.HiddenGroup;
using Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid;
using Xunit;
using WF = System.Windows.Forms;

namespace Tallenex.Extentions.BrowsersAndModelling.Tests
{
    /// <summary>
    /// A space 12 by 8 feet and 9 high with a wall along its north side, in a project shown in
    /// imperial units; groups are placed in it 2 by 2 by default.
    /// </summary>
    public class VirtualGridTests : Host
    {
        private readonly Space _space;
        private readonly Wall _wall;

        public VirtualGridTests()
        {
            // Imperial display units are set here; the metric test switches to metric after
            // construction and before inserting.
            Doc.DisplayUnitSystem = DisplayUnit.IMPERIAL;
            Level level = new Level(Doc, "Level 0", 0);
            _space = new Space(Doc, "Office") { LevelId = level.Id, Number = "1" };
            _space.SetBoundingBox(Box(0, 0, 0, 12, 8, 9));
            _wall = NewWall(NewWallType("Block", (0.5, MaterialFunctionAssignment.Structure)), level, new XYZ(0, 8, 0), new XYZ(12, 8, 0));
        }

        /// <summary>Answers the dialogs: picks the listed type, sets the grid's settings given, OK.</summary>
        private static Windows Answer(string type, params (string name, string value)[] settings) => new Windows(form =>
        {
            // Forms without a list box skip the type choice. The first item whose text ends with
            // the given type is selected.
            WF.ListBox list = Windows.AllControls(form).OfType<WF.ListBox>().FirstOrDefault();
            if (list != null)
                list.SelectedIndex = list.Items.Cast<object>().ToList().FindIndex(item => item.ToString().EndsWith(type));
            // Only the grid-settings form has its rows edited: each row whose Name equals a given
            // setting gets that setting's value.
            if (form is Revit.LE.Extentions.Common.Forms.FormExtendedRuleParameters grid)
                foreach (DataRow row in ((DataTable)grid.dgData.DataSource).Rows)
                    foreach ((string name, string value) in settings.Where(s => s.name == (string)row["Name"]))
                        row["Value"] = value;
            // Every answered form is closed with the button whose text is OK.
            Windows.AllControls(form).OfType<WF.Button>().First(b => b.Text == "OK").PerformClick();
            return true;
        }, "OK");

        /// <summary>Places a hidden group of the type in the space along the wall.</summary>
        private List<FamilyInstance> InsertHiddenGroup(FamilySymbol symbol)
        {
            // The space and then the wall are passed to Pick before the command runs.
            Pick(new Reference(_space), new Reference(_wall));
            using (Answer(symbol.Name))
                Assert.Equal(Autodesk.Revit.UI.Result.Succeeded, InsertMehods.InsertHiddenGroup(CommandData, Root + "/"));
            // Returns every instance of the symbol in the document, not only those this call
            // created.
            return Of(symbol);
        }

        private List<FamilyInstance> Of(FamilySymbol symbol)
            => new FilteredElementCollector(Doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Where(f => f.Symbol == symbol).ToList();

        /// <summary>
        /// Tuples sort by X, then by Y, so the order in which instances were created does not
        /// matter.
        /// </summary>
        private static IEnumerable<(double, double)> Points(IEnumerable<FamilyInstance> instances)
            => instances.Select(f => ((LocationPoint)f.Location).Point).Select(p => (System.Math.Round(p.X, 6), System.Math.Round(p.Y, 6))).OrderBy(p => p);

        [Fact]
        public void FamilyInstancesArePlacedOnAVirtualGridBoundToItsGroupAndFollowTheGrid()
        {
            FamilySymbol grid = NewSymbol("Placement grid", "Diffuser grid", BuiltInCategory.OST_SpecialityEquipment);
            new Parameter(grid, "T4R_Placement_Object_Category", "Diffuser");
            FamilySymbol diffuser = NewSymbol("Diffuser", "600x600", BuiltInCategory.OST_DuctTerminal);
            List<FamilyInstance> points = InsertHiddenGroup(grid);

            UiDoc.Selection.SetElementIds(new[] { points[0].Id });
            using (Answer("600x600"))
                new VGFamilyInstanceInsertionManager(CommandData).InsertToVirtualGrid(Doc, true, "Diffusers");

            List<FamilyInstance> diffusers = Of(diffuser);
            // The 12 by 8 space in 2 by 2 cells gives cells of 6 by 4, centred at X 3 and 9 and at
            // Y 2 and 6.
            Assert.Equal(new[] { (3.0, 2.0), (3.0, 6.0), (9.0, 2.0), (9.0, 6.0) }, Points(diffusers));
            // Each is stored as a member of one group, whose ids the project keeps.
            string group = RvtGroup.GetGroup(diffusers[0]);
            Assert.All(diffusers, d => Assert.Equal(group, RvtGroup.GetGroup(d)));
            // The ids the project stores for the group are exactly the diffusers' ids.
            Assert.Equal(diffusers.Select(d => d.Id.IntegerValue).OrderBy(i => i), GroupProjectInfoPersistence.Init(Doc, true).GetGroupIds(group).OrderBy(i => i));

            UiDoc.Selection.SetElementIds(new[] { points[0].Id });
            // With Number_X at 3 the cells are 4 feet wide, centred at X 2, 6 and 10. The
            // diffusers must move onto the same points.
            using (Answer("", ("Number_X", "3")))
                InsertMehods.ManageHiddenGroup(CommandData);

            Assert.Equal(new[] { (2.0, 2.0), (2.0, 6.0), (6.0, 2.0), (6.0, 6.0), (10.0, 2.0), (10.0, 6.0) }, Points(Of(grid)));
            Assert.Equal(Points(Of(grid)), Points(Of(diffuser)));
        }

        [Fact]
        public void FamilyInstancesArePlacedOnAVirtualGridAlsoWhenTheyAreNotGrouped()
        {
            FamilySymbol grid = NewSymbol("Placement grid", "Diffuser grid", BuiltInCategory.OST_SpecialityEquipment);
            new Parameter(grid, "T4R_Placement_Object_Category", "Diffuser");
            FamilySymbol diffuser = NewSymbol("Diffuser", "600x600", BuiltInCategory.OST_DuctTerminal);
            List<FamilyInstance> points = InsertHiddenGroup(grid);

            UiDoc.Selection.SetElementIds(new[] { points[0].Id });
            using (Answer("600x600"))
                new VGFamilyInstanceInsertionManager(CommandData).InsertToVirtualGrid(Doc, false, "Diffusers");

            Assert.Equal(new[] { (3.0, 2.0), (3.0, 6.0), (9.0, 2.0), (9.0, 6.0) }, Points(Of(diffuser)));
        }

        [Fact]
        public void AHiddenGroupIsInsertedFollowsItsSpaceWhenManagedAndIsSelectedWhole()
        {
            FamilySymbol light = NewSymbol("Light", "Panel", BuiltInCategory.OST_GenericModel);
            List<FamilyInstance> lights = InsertHiddenGroup(light);
            Assert.Equal(new[] { (3.0, 2.0), (3.0, 6.0), (9.0, 2.0), (9.0, 6.0) }, Points(lights));

            // Widening the space to 16 gives cells 8 wide, so X moves from 3 and 9 to 4 and 12
            // after managing.
            _space.SetBoundingBox(Box(0, 0, 0, 16, 8, 9));
            UiDoc.Selection.SetElementIds(new[] { lights[0].Id });
            using (Answer(""))
                Assert.Equal(Autodesk.Revit.UI.Result.Succeeded, InsertMehods.ManageHiddenGroup(CommandData));
            Assert.Equal(new[] { (4.0, 2.0), (4.0, 6.0), (12.0, 2.0), (12.0, 6.0) }, Points(Of(light)));

            // Selecting a single member is enough for the helper to select all four lights of the
            // hidden group.
            UiDoc.Selection.SetElementIds(new[] { lights[2].Id });
            HidenGroupSelection.SelectElementsWithSameHiddenGroup(UiDoc);
            Assert.Equal(lights.Select(l => l.Id).OrderBy(id => id.IntegerValue), UiDoc.Selection.GetElementIds().OrderBy(id => id.IntegerValue));
        }

        [Fact]
        public void AGroupInAMetricProjectHasItsStepsRoundedTo50Millimetres()
        {
            Doc.DisplayUnitSystem = DisplayUnit.METRIC;
            // The sorted points run (x0,y0), (x0,y1), (x1,y0), (x1,y1), so index 2 minus index 0
            // gives the X step and index 1 minus index 0 the Y step. Multiplying by 0.3048 turns
            // feet into metres.
            List<(double x, double y)> lights = Points(InsertHiddenGroup(NewSymbol("Light", "Panel", BuiltInCategory.OST_GenericModel))).ToList();
            // Steps of 6 by 4 feet become 1.85 by 1.2 m.
            Assert.Equal(1.85, (lights[2].x - lights[0].x) * 0.3048, 6);
            Assert.Equal(1.2, (lights[1].y - lights[0].y) * 0.3048, 6);
        }
    }
}
