/*
 * Drives the areas calculator end to end. Each test builds rooms, a door and sometimes a layered
 * floor in a fresh model, then fills the calculator's settings dialog through a WinForms timer
 * that finds and operates the modal forms. It then runs the area and floor-elevation commands and
 * reads the room parameters back. Configure must run before the commands so they see the chosen
 * rule parameters, but the calculator object can be created before it. Any other dialog raised
 * during a run is closed and its text stored in Messages, which each test expects to stay empty.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using Tallenex.Revit.LE.Extentions.Calculate.Areas;
using Tallenex.Revit.LE.Extentions.Common.Forms;
using Tallenex.Revit.LE.Extentions.Common.Serializations.RuleParameters;
using Xunit;

namespace Tallenex.Extentions.CalculationsAndMep.Tests
{
    /// <summary>
    /// The areas calculator: its rule-parameter set is chosen in its settings form, then the
    /// rooms' opening areas and floor levels are written.
    /// </summary>
    public class AreasTests : IDisposable
    {
        /// <summary>
        /// A new folder for each test instance, since xUnit creates one instance per test; Dispose
        /// deletes it with everything in it.
        /// </summary>
        private readonly string Root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ext4a-" + Guid.NewGuid().ToString("N"))).FullName;
        private readonly Document Doc;
        private readonly ExternalCommandData CommandData;
        private readonly Room Office;
        private readonly List<string> Messages = new List<string>();

        public AreasTests()
        {
            // Points the per-user configuration location at the test folder, so configuration
            // found through it is kept apart per test and removed with the folder.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "appdata"));
            Doc = new Document(new Autodesk.Revit.ApplicationServices.Application(), Path.Combine(Root, "Model.rvt"));
            CommandData = new ExternalCommandData(new UIApplication(Doc.Application) { ActiveUIDocument = new UIDocument(Doc) });
            // Office spans x 0 to 10 and z 10 to 13; the three parameters added below are the
            // targets the configuration picks by index.
            Office = NewRoom("Office", 0);
            foreach (string name in new[] { "Floor Finish", "Floor Rough" })
                new Parameter(Office, name, 0.0, SpecTypeId.Length, BuiltInParameter.INVALID, Guid.Empty, false);
            new Parameter(Office, "Openings Area", 0.0, SpecTypeId.Area, BuiltInParameter.INVALID, Guid.Empty, false);
        }

        public void Dispose()
        {
            Directory.Delete(Root, true);
        }

        /// <summary>
        /// x shifts the room along X, so a room made at x = 10 sits beside Office and shares its
        /// side at x = 10; its Area is read-only at 100.
        /// </summary>
        private Room NewRoom(string name, double x)
        {
            Room room = new Room(Doc, name) { Location = new LocationPoint(new XYZ(x + 5, 5, 10)) };
            room.SetBoundingBox(new BoundingBoxXYZ { Min = new XYZ(x, 0, 10), Max = new XYZ(x + 10, 10, 13) });
            new Parameter(room, "Area", 100.0, SpecTypeId.Area, BuiltInParameter.ROOM_AREA, Guid.Empty, true);
            new Parameter(room, "Name", name, null, BuiltInParameter.ROOM_NAME, Guid.Empty, false);
            return room;
        }

        private FamilyInstance NewDoor(Room from, Room to, double width, double height)
        {
            FamilyInstance door = new FamilyInstance(Doc, "Door", BuiltInCategory.OST_Doors) { FromRoom = from, ToRoom = to };
            // The box straddles x = 10, the line between Office and a room made at x = 10; width ×
            // height is what the calculator adds, 3 × 7 = 21.
            door.SetBoundingBox(new BoundingBoxXYZ { Min = new XYZ(9.5, 4, 10), Max = new XYZ(10.5, 6, 12) });
            new Parameter(door, "Width", width, null, BuiltInParameter.FAMILY_WIDTH_PARAM, Guid.Empty, false);
            new Parameter(door, "Height", height, null, BuiltInParameter.FAMILY_HEIGHT_PARAM, Guid.Empty, false);
            return door;
        }

        /// <summary>
        /// Runs the settings form: the rows named get their values, the lists named get the rows of
        /// those names chosen in their selection form; then OK.
        /// </summary>
        private Result Configure(Dictionary<string, string> values, Dictionary<string, string[]> lists)
        {
            // Set once the settings form has been filled, because that form stays open, and so
            // visible to later ticks, while its selection forms are handled.
            bool started = false;
            // A forms timer ticks on this thread through the message loop of whichever modal form
            // is open, so it can drive the forms that Configuration shows and blocks on.
            using (Timer closer = new Timer { Interval = 100 })
            {
                closer.Tick += (s, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible).ToList())
                    {
                        if (form is FormExtendedRuleParameters settings)
                        {
                            if (!started)
                                settings.BeginInvoke((Action)(() => Fill(settings, values, lists)));
                            started = true;
                        }
                        else if (form is SelectForm select)
                        {
                            // The selection form has two grids; the one not bound to the
                            // selected-items table lists what can be picked, and Single throws
                            // unless there is exactly one such grid.
                            DataGridView available = AllControls(select).OfType<DataGridView>().Single(g => ((DataTable)g.DataSource).TableName != RuleParameterSet.Selected_TableName);
                            foreach (DataGridViewRow row in available.Rows)
                                row.Selected = lists.Values.Any(names => names.Contains(row.Cells["FamilyTypeName"].Value));
                            AllControls(select).OfType<Button>().Single(b => b.Text == ">").PerformClick();
                            AllControls(select).OfType<Button>().Single(b => b.Text == "OK").PerformClick();
                        }
                        else
                        {
                            // Any other modal form is taken as a message box: its private text
                            // field is recorded, or null if it has none, and the form is closed.
                            Messages.Add((string)form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(form));
                            form.Close();
                        }
                    }
                };
                closer.Start();
                // Returns only after the settings form closes; the using block then disposes the
                // timer.
                return new AreasCalculator(CommandData, "Areas").Configuration();
            }
        }

        private static void Fill(FormExtendedRuleParameters settings, Dictionary<string, string> values, Dictionary<string, string[]> lists)
        {
            DataGridView grid = settings.dgData;
            foreach (DataGridViewRow row in grid.Rows)
            {
                // The Name column says which rule parameter a row holds; rows named in values get
                // that text written into their Value cell.
                string name = (string)row.Cells["Name"].Value;
                if (values.ContainsKey(name))
                    row.Cells["Value"].Value = values[name];
                if (lists.ContainsKey(name))
                {
                    grid.CurrentCell = row.Cells["Value"];
                    // Calls the grid's protected click handler by reflection, as a user's click
                    // would, raising CellClick so the form opens the selection form for this list.
                    typeof(DataGridView).GetMethod("OnCellClick", BindingFlags.Instance | BindingFlags.NonPublic)
                        .Invoke(grid, new object[] { new DataGridViewCellEventArgs(row.Cells["Value"].ColumnIndex, row.Index) });
                }
            }
            // OK is pressed last, after every row has been set.
            AllControls(settings).OfType<Button>().Single(b => b.Text == "OK").PerformClick();
        }

        /// <summary>
        /// Depth-first, each control before its children, so buttons nested inside panels are found
        /// too.
        /// </summary>
        private static IEnumerable<Control> AllControls(Control control)
            => control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(AllControls(c)));

        /// <summary>The chosen room parameters (each list's index: its name's place among the
        /// room parameters of that kind).</summary>
        private static readonly Dictionary<string, string> RoomParameters = new Dictionary<string, string>
        {
            { AreasCalculator.RoomParameter_RuleParameterName, "1" },
            { AreasCalculator.RoomParameter4FloorAltitudeTop_RuleParameterName, "1" },
            { AreasCalculator.RoomParameter4FloorAltitudeRough_RuleParameterName, "2" },
        };

        [Fact]
        public void OpeningsAreaAndFloorLevelsOfTheRoomsAreWrittenToTheParametersChosen()
        {
            // A 3 by 7 door with no room on the other side, so its 21 counts for Office.
            NewDoor(Office, null, 3, 7);
            FloorType slab = new FloorType(Doc, "Slab");
            // Layers from the top: 0.05 tiles, 0.1 screed, 0.5 concrete, 0.65 in all.
            slab.SetCompoundStructure(new CompoundStructure(new[]
            {
                new CompoundStructureLayer(0.05, MaterialFunctionAssignment.Finish1, new Material(Doc, "Tiles").Id),
                new CompoundStructureLayer(0.1, MaterialFunctionAssignment.Substrate, new Material(Doc, "Screed").Id),
                new CompoundStructureLayer(0.5, MaterialFunctionAssignment.Structure, new Material(Doc, "Concrete").Id),
            }));
            Floor floor = new Floor(Doc, "Floor");
            floor.ChangeTypeId(slab.Id);
            CurveLoop outline = CurveLoop.Create(new List<Curve> { Line.CreateBound(new XYZ(0, 0, 9.35), new XYZ(10, 0, 9.35)), Line.CreateBound(new XYZ(10, 0, 9.35), new XYZ(10, 10, 9.35)),
                Line.CreateBound(new XYZ(10, 10, 9.35), new XYZ(0, 10, 9.35)), Line.CreateBound(new XYZ(0, 10, 9.35), new XYZ(0, 0, 9.35)) });
            // Extruded 0.65 up from 9.35, so the floor's top face is at 10, Office's base level.
            floor.SetGeometry(GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { outline }, XYZ.BasisZ, 0.65));

            // Screed is picked as the floors material, which makes its top the rough level: 10 −
            // 0.05 = 9.95.
            Assert.Equal(Result.Succeeded, Configure(RoomParameters, new Dictionary<string, string[]> { { AreasCalculator.FloorsMaterial_RuleParameterName, new[] { "Screed" } } }));
            AreasCalculator calculator = new AreasCalculator(CommandData, "Areas");
            Assert.Equal(Result.Succeeded, calculator.CommandUpdateArea());
            Assert.Equal(Result.Succeeded, calculator.CommandUpdateFloorElevations());

            Assert.Empty(Messages);
            Assert.Equal(21, Office.LookupParameter("Openings Area").AsDouble(), 9);
            // The top face of the floor, and the top of its screed layer under 0.05 of tiles.
            Assert.Equal((10, 9.95), (Office.LookupParameter("Floor Finish").AsDouble(), Math.Round(Office.LookupParameter("Floor Rough").AsDouble(), 9)));
        }

        [Fact]
        public void ADoorBetweenTwoCountedRoomsAddsNothingUntilTheOtherRoomIsExcluded()
        {
            // Corridor at x = 10, so the door joins two rooms.
            NewDoor(Office, NewRoom("Corridor", 10), 3, 7);
            AreasCalculator calculator = new AreasCalculator(CommandData, "Areas");
            // A non-zero start value shows that the command writes 0 rather than leaving the
            // parameter alone.
            Office.LookupParameter("Openings Area").Set(5.0);

            Assert.Equal(Result.Succeeded, Configure(RoomParameters, new Dictionary<string, string[]>()));
            Assert.Equal(Result.Succeeded, calculator.CommandUpdateArea());
            // Both rooms are counted, so the door adds nothing to Office.
            Assert.Equal(0, Office.LookupParameter("Openings Area").AsDouble());

            // Excluding Corridor by name makes the door an opening of Office alone; the same
            // calculator object, made before either configuration, runs with the new settings.
            Assert.Equal(Result.Succeeded, Configure(RoomParameters, new Dictionary<string, string[]> { { AreasCalculator.RoomsNameExcluded_RuleParameterName, new[] { "Corridor" } } }));
            Assert.Equal(Result.Succeeded, calculator.CommandUpdateArea());
            Assert.Equal(21, Office.LookupParameter("Openings Area").AsDouble(), 9);
            Assert.Empty(Messages);
        }
    }
}
