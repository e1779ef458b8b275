/*
 * Exercises the extension library's calculations, MEP system walk and data exchange against a
 * fresh model document per test. Each test builds the elements and parameters it needs, calls one
 * library entry point, and checks the parameter values, returned trees or written files. Values go
 * in and out through the Api and Shown unit conversions, so expected numbers are stated in display
 * units such as watts, pascals and metres. Tests that open dialogs drive them with a WinForms
 * timer that polls the open forms on the test thread. The constructor gives each test its own temp
 * folder, which Dispose deletes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using Tallenex.MELVOTOR.Revit.UnitUtilities;
using Tallenex.Revit.LE.Extentions.Calculate.Heating;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Common.Forms;
using Tallenex.Revit.LE.Extentions.Common.Openings;
using Tallenex.Revit.LE.Extentions.IFC;
using Tallenex.Revit.LE.Extentions.Utilities.InterferenceCheckInterferenceRun;
using Tallenex.Revit.LE.Extentions.Calculate.KValue;
using Tallenex.Revit.LE.Extentions.Export;
using Tallenex.Revit.LE.Extentions.KeyNotes;
using Tallenex.Revit.LE.Extentions.MEP.CompleteSystemElementsWalker;
using Tallenex.Revit.LE.Extentions.MSProject;
using Xunit;
using Walker = Tallenex.Revit.LE.Extentions.MEP.SystemElementsWalker;

namespace Tallenex.Extentions.CalculationsAndMep.Tests
{
    /// <summary>
    /// The calculations, MEP walk and data exchange of the extensions library on the host
    /// stand-in; each test has its own temp folder.
    /// </summary>
    public class CalculationsAndMepTests : IDisposable
    {
        /// <summary>
        /// A new folder for each test instance, since xUnit creates one instance per test; Dispose
        /// deletes it recursively.
        /// </summary>
        private readonly string Root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ext4-" + Guid.NewGuid().ToString("N"))).FullName;
        private readonly Document Doc;
        private readonly ExternalCommandData CommandData;

        public CalculationsAndMepTests()
        {
            // Points the per-user configuration location at the test folder, so configuration
            // found through it is kept apart per test.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "appdata"));
            Doc = new Document(new Autodesk.Revit.ApplicationServices.Application(), Path.Combine(Root, "Model.rvt"));
            UIApplication application = new UIApplication(Doc.Application) { ActiveUIDocument = new UIDocument(Doc) };
            CommandData = new ExternalCommandData(application);
        }

        public void Dispose()
        {
            Directory.Delete(Root, true);
        }

        /// <summary>
        /// Converts a value in the named display unit to the internal unit that parameters store;
        /// Shown converts back, so expected results can be stated in the unit named.
        /// </summary>
        private static double Api(double value, DisplayUnitType unit) => MyUnit.CovertToAPI(value, unit);
        private static double Shown(double value, DisplayUnitType unit) => MyUnit.CovertFromAPI(unit, value);

        [Fact]
        public void RadiatorPowerFlowAndPressureDropsAreRecalculatedFromTheFamilyParameters()
        {
            Space space = new Space(Doc, "Office");
            space.SetBoundingBox(new BoundingBoxXYZ { Min = XYZ.Zero, Max = new XYZ(20, 20, 10) });
            space.Zone = new Zone(Doc, "Heated");
            // The expected values below use this 22 °C set point as the room temperature, not the
            // 20 in the type's temperature string.
            new Parameter(space.Zone, "Heating Set Point", Api(22, DisplayUnitType.DUT_CELSIUS), null, BuiltInParameter.ZONE_HEATING_SET_POINT, Guid.Empty, false);

            FamilySymbol type = new FamilySymbol(new Family(Doc, "Panel Radiator", BuiltInCategory.OST_MechanicalEquipment), "22 600x1000");
            // Type values include a nominal power of 1000 W, supply, return and room temperatures
            // of 75, 65 and 20, 49.83 and 1.3 (used below as divisor and exponent), and kv 0.5.
            foreach (var value in new Dictionary<string, object> { { "Power", Api(1000, DisplayUnitType.DUT_WATTS) }, { "Factor", 1.0 }, { "Temperature-Values", "75;65;20" },
                { "Factor FSL", 49.83 }, { "n", 1.3 }, { "kv", 0.5 }, { "K Coefficient", 0.0 }, { "Factor a", 2.0 }, { "Factor b", -3.0 }, { "Nominal Diameter", 0.05 },
                { "helpFlow", 0.0 }, { "helpLength", 0.0 }, { "helpPressure", 0.0 } })
                new Parameter(type, value.Key, value.Value);
            FamilyInstance radiator = new FamilyInstance(Doc, "Panel Radiator", BuiltInCategory.OST_MechanicalEquipment) { Location = new LocationPoint(new XYZ(5, 5, 1)) };
            radiator.ChangeTypeId(type.Id);
            // Outputs start at 0, so each checked value is known to have been written by
            // UpdateParameters.
            foreach (string name in new[] { "Factor TC", "Flow", "Power Calculated", "Pressure Drop R", "Pressure Drop V" })
                new Parameter(radiator, name, 0.0);
            new Parameter(radiator, "Size Lock", 0);

            RadiatorParameters radiators = new RadiatorParameters(Doc);
            radiators.UpdateParameters();

            // Logarithmic temperature difference against the set point: 10 / ln(53/43) ≈ 47.83;
            // divided by 49.83 this is ≈ 0.9598, and raised to 1.3 it is ≈ 0.948.
            double factor = Math.Pow(10 / Math.Log(53.0 / 43) / 49.83, 1.3);
            // Power × factor over 1.163 × the 10 K drop gives litres per hour, ≈ 948 / 11.63 ≈
            // 81.5, which is ≈ 0.0226 per second.
            double litresPerSecond = 1000 * factor / (1.163 * 10) / 3600;
            Assert.Equal(1, radiators.RadiatorsCount);
            Assert.Equal(factor, radiator.LookupParameter("Factor TC").AsDouble(), 9);
            Assert.Equal(litresPerSecond, Shown(radiator.LookupParameter("Flow").AsDouble(), DisplayUnitType.DUT_LITERS_PER_SECOND), 9);
            // Valve drop: 81.5 l/h is 0.0815 m³/h; over kv 0.5 and squared this is ≈ 0.0266, and
            // times 100000 it is ≈ 2658 Pa.
            Assert.Equal(Math.Pow(litresPerSecond * 3600 / 0.5 / 1000, 2) * 100000, Shown(radiator.LookupParameter("Pressure Drop V").AsDouble(), DisplayUnitType.DUT_PASCALS), 6);
            // Radiator drop: 81.5² / 1000 ≈ 6.64 Pa.
            Assert.Equal(Math.Pow(litresPerSecond * 3600, 2) / 1000, Shown(radiator.LookupParameter("Pressure Drop R").AsDouble(), DisplayUnitType.DUT_PASCALS), 6);
        }

        [Fact]
        public void TheWindowARadiatorWasInsertedAtIsStoredOnTheRadiator()
        {
            FamilyInstance window = new FamilyInstance(Doc, "Window", BuiltInCategory.OST_Windows);
            FamilyInstance radiator = new FamilyInstance(Doc, "Panel Radiator", BuiltInCategory.OST_MechanicalEquipment);
            RadiatorParameters radiators = new RadiatorParameters(Doc);

            radiators.SerializeInsertedRadiatorData(radiator, window, new List<LinkedDocumentInformation>());

            // The record is read back as a string from the radiator's entity of the library
            // schema, then deserialized as XML to get the window's unique id.
            string stored = MySchema.GetEntityValueString(radiators.GetSchema(false), radiator, RadiatorParameters.InsertedRadiatorData1_FieldName);
            Assert.NotNull(stored);
            Assert.Equal(window.UniqueId, ((RadiatorParameters.InsertedRadiatorData)Revit.LE.Extentions.Utilities.Serializer.DeserializeXml(stored, typeof(RadiatorParameters.InsertedRadiatorData))).WindowUID);
        }

        [Fact]
        public void WallTypeHeatStorageIsSummedFromTheLayersUpToTheFirstInsulation()
        {
            // Local helpers: a material with Csph and a density given in kg/m³, and a layer whose
            // width is given in metres.
            ElementId Material(string name, double csph, double density)
            {
                Material material = new Material(Doc, name);
                new Parameter(material, "Csph", csph);
                new Parameter(material, "Density", Api(density, DisplayUnitType.DUT_KILOGRAMS_PER_CUBIC_METER), null, BuiltInParameter.PHY_MATERIAL_PARAM_MATERIAL_DENSITY, Guid.Empty, false);
                return material.Id;
            }
            CompoundStructureLayer Layer(double metres, MaterialFunctionAssignment function, ElementId material) =>
                new CompoundStructureLayer { Width = Api(metres, DisplayUnitType.DUT_METERS), Function = function, MaterialId = material };

            WallType wallType = new WallType(Doc, "Brick 380");
            new Parameter(wallType, "Type Comments", "");
            // Listed from the exterior finish to the structure, with the insulation second; the
            // expected values take the outside from the brick and the inside from the concrete.
            wallType.SetCompoundStructure(new CompoundStructure(new[]
            {
                Layer(0.12, MaterialFunctionAssignment.Finish1, Material("Facing brick", 0.88, 1800)),
                Layer(0.10, MaterialFunctionAssignment.Insulation, Material("Wool", 1.03, 35)),
                Layer(0.02, MaterialFunctionAssignment.Finish2, Material("Plaster", 0.84, 1600)),
                Layer(0.14, MaterialFunctionAssignment.Structure, Material("Concrete", 0.88, 2400)),
            }));

            Assert.True(Calculator.CalculateType(wallType, out double external, out double internalSide, Doc));

            // Outside: 0.1 m of the 0.12 m brick layer; inside: the 0.14 m concrete is cut to 0.1 m.
            Assert.Equal(0.88 * 1800 / 0.01 * 0.1, external, 6);
            // Worked through: outside 0.88 × 1800 / 0.01 × 0.1 = 15840, inside 0.88 × 2400 / 0.01
            // × 0.1 = 21120.
            Assert.Equal(0.88 * 2400 / 0.01 * 0.1, internalSide, 6);
            // The calculation also writes its result text into the type comments, starting with
            // "ke = (".
            Assert.Contains("ke = (", wallType.LookupParameter("Type Comments").AsString());
        }

        [Fact]
        public void ThinWallsAreSearchedToHalfTheirWidthAndJobsMeasureInTheirUnits()
        {
            Material concrete = new Material(Doc, "Concrete");
            new Parameter(concrete, "Csph", 0.88);
            new Parameter(concrete, "Density", Api(2400, DisplayUnitType.DUT_KILOGRAMS_PER_CUBIC_METER), null, BuiltInParameter.PHY_MATERIAL_PARAM_MATERIAL_DENSITY, Guid.Empty, false);
            WallType thin = new WallType(Doc, "Concrete 160");
            // A single 0.16 m layer with no insulation, so each side is searched to half the
            // width, 0.08 m.
            thin.SetCompoundStructure(new CompoundStructure(new[] { new CompoundStructureLayer { Width = Api(0.16, DisplayUnitType.DUT_METERS), Function = MaterialFunctionAssignment.Structure, MaterialId = concrete.Id } }));
            Assert.True(Calculator.CalculateType(thin, out double external, out double internalSide, Doc));
            // Both sides: 0.88 × 2400 / 0.01 × 0.08 = 16896.
            Assert.Equal((0.88 * 2400 / 0.01 * 0.08, 0.88 * 2400 / 0.01 * 0.08), (Math.Round(external, 6), Math.Round(internalSide, 6)));
            // A furniture type, given no layers, makes CalculateType return false.
            Assert.False(Calculator.CalculateType(new FamilySymbol(new Family(Doc, "Chair", BuiltInCategory.OST_Furniture), "A"), out external, out internalSide, Doc));

            Job job = new Job { Unit = "100 m2" };
            // The same arguments give 2.5 for a job measured per 100 m2 and 0 for one measured in
            // kg.
            Assert.Equal((2.5, 0.0), (job.GetAmount(5, 250, 40, 1, 1), new Job { Unit = "kg" }.GetAmount(5, 250, 40, 1, 1)));
        }

        /// <summary>
        /// A piping connector on owner at origin; when joinTo is given the two are connected, so
        /// the walker can step from one element to the next.
        /// </summary>
        private static Connector Connect(Element owner, XYZ origin, FlowDirectionType direction, Connector joinTo = null)
        {
            Connector connector = new Connector(owner, origin, direction, Domain.DomainPiping);
            joinTo?.ConnectTo(connector);
            return connector;
        }

        [Fact]
        public void SystemTreeIsWalkedAlongTheSupplyWithTheElbowsPressureDrop()
        {
            Autodesk.Revit.DB.Plumbing.PipeType pipeType = new Autodesk.Revit.DB.Plumbing.PipeType(Doc, "Steel");
            Element Pipe(XYZ start, XYZ end)
            {
                Autodesk.Revit.DB.Plumbing.Pipe pipe = Autodesk.Revit.DB.Plumbing.Pipe.Create(Doc, ElementId.InvalidElementId, pipeType.Id, ElementId.InvalidElementId, start, end);
                new Parameter(pipe, "Velocity", Api(2, DisplayUnitType.DUT_METERS_PER_SECOND), null, BuiltInParameter.RBS_PIPE_VELOCITY_PARAM, Guid.Empty, true);
                return pipe;
            }
            // The pipes end at (10, 0, 0) and start at (10, 1, 0), the points of the elbow's two
            // connectors.
            Element first = Pipe(XYZ.Zero, new XYZ(10, 0, 0)), second = Pipe(new XYZ(10, 1, 0), new XYZ(10, 10, 0));
            FamilyInstance elbow = new FamilyInstance(Doc, "Elbow", BuiltInCategory.OST_PipeFitting) { Location = new LocationPoint(new XYZ(10, 0.5, 0)), MEPModel = new MechanicalFitting { PartType = PartType.Elbow } };
            // Classed as hydronic return, unlike the others, and connected at the second pipe's
            // outlet, so a supply walk must stop before it.
            Element stray = Pipe(new XYZ(0, 5, 0), new XYZ(5, 5, 0));
            foreach (Element element in new[] { first, second, elbow, stray })
                new Parameter(element, "System Classification", element == stray ? "Hydronic Return" : "Hydronic Supply", null, BuiltInParameter.RBS_SYSTEM_CLASSIFICATION_PARAM, Guid.Empty, true);
            Connect(first, XYZ.Zero, FlowDirectionType.In);
            Connector firstOut = Connect(first, new XYZ(10, 0, 0), FlowDirectionType.Out);
            Connector elbowOut = Connect(elbow, new XYZ(10, 1, 0), FlowDirectionType.Out);
            Connect(elbow, new XYZ(10, 0, 0), FlowDirectionType.In, firstOut);
            Connect(second, new XYZ(10, 1, 0), FlowDirectionType.In, elbowOut);
            Connector secondOut = Connect(second, new XYZ(10, 10, 0), FlowDirectionType.Out);
            Connect(stray, new XYZ(0, 5, 0), FlowDirectionType.In, secondOut);

            Walker.SystemTreeElement tree = new SystemManager(CommandData).BuildLineTree(first, Walker.TreeWalkDirection.Direction.Supply, true, false);

            // Each node has exactly one child: first pipe, then the elbow, then the second pipe.
            Assert.Equal(new[] { first.Id, elbow.Id, second.Id }, new[] { tree, tree.Childs.Single(), tree.Childs[0].Childs.Single() }.Select(t => t.Element.Id));
            Assert.Empty(tree.Childs[0].Childs[0].Childs);
            // An elbow without radius and diameter parameters has the coefficient 0.7: k v² / 2g in
            // metres of water column, 9807 Pa each.
            double elbowDrop = 0.7 * 2 * 2 / (2 * 9.8) * 9807;
            // With the pipes' 2 m/s: 0.7 × 4 / 19.6 × 9807 ≈ 1401 Pa, held on the elbow's node.
            Assert.Equal(elbowDrop, Shown(tree.Childs[0].PressureDrop, DisplayUnitType.DUT_PASCALS), 6);
            // The root's line total equals the elbow's drop alone; the pipes add nothing here.
            Assert.Equal(tree.Childs[0].PressureDrop, tree.TotalLineDrop, 9);
            // The root records the outlet connector through which the walk left the first pipe.
            Assert.Same(firstOut, tree.ConnectorOut);
        }

        [Fact]
        public void KeynoteOfTheMatchingConfigurationEntryIsChosenAndWrittenToTheElements()
        {
            // Keynote file lines hold key, text and parent key, tab separated; B20 and B30 are
            // children of B.
            File.WriteAllLines(KeyNoteMain.GetKeyNotesPath(Root), new[] { "B\tShell\t", "B20\tExterior walls\tB", "B30\tInterior walls\tB" });
            KeyDataFile config = new KeyDataFile();
            // One configuration entry proposes B20 for elements matching the search text with
            // Function = Exterior; both walls below have that value.
            config.Elements.Add(new KeyData { Key = "B20", SearcString = "walls", Properties = { new PropertyData("Function", "Exterior") } });
            using (FileStream stream = File.Create(new KeyNoteMain().GetKeyNotesConfigPath(Root)))
                new XmlSerializer(typeof(KeyDataFile)).Serialize(stream, config);
            List<Element> walls = Enumerable.Range(0, 2).Select(i => (Element)new Wall(Doc, "Wall")).ToList();
            foreach (Element wall in walls)
            {
                new Parameter(wall, "Function", "Exterior");
                new Parameter(wall, "Keynote", "");
            }

            List<string> shown = new List<string>();
            // The keynote dialog is modal, so a forms timer records the texts of its tree (each
            // top node followed by its direct children) and closes it with OK.
            using (Timer closer = new Timer { Interval = 100 })
            {
                closer.Tick += (s, e) =>
                {
                    foreach (frmMain dialog in Application.OpenForms.OfType<frmMain>().ToList())
                    {
                        TreeView tree = dialog.Controls.OfType<TreeView>().Single();
                        shown.AddRange(tree.Nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(n.Nodes.Cast<TreeNode>())).Select(n => n.Text));
                        dialog.DialogResult = DialogResult.OK;
                    }
                };
                closer.Start();
                // Blocks while the timer handles the dialog; the chosen key is then written to
                // each element's "Keynote" parameter.
                new KeyNoteMain().ApplyKeyNote(walls, "Keynote", Root);
            }

            // Node texts are key and text joined by " - ", parents before children.
            Assert.Equal(new[] { "B - Shell", "B20 - Exterior walls", "B30 - Interior walls" }, shown);
            Assert.All(walls, wall => Assert.Equal("B20", wall.LookupParameter("Keynote").AsString()));
        }

        [Fact]
        public void CostReportPricesTheElementsByKeynoteAndTheProjectPlanIsWrittenForTheProjectProgram()
        {
            Directory.CreateDirectory(Path.Combine(Root, "Kodai"));
            // One job, B20 per m2, with two resources: norm 0.5 at price 20 and norm 1.1 at price
            // 30, so a square metre costs 0.5 × 20 + 1.1 × 30 = 43.
            File.WriteAllText(Path.Combine(Root, "Kodai", "jobs.xml"),
                "<jobs><job code=\"B20\" unit=\"m2\" name=\"Brick wall\">"
                + "<r type=\"1\" norm=\"0.5\" price=\"20\" name=\"Mason\" code=\"M\" unit=\"h\"/>"
                + "<r type=\"20\" norm=\"1.1\" price=\"30\" name=\"Brick\" code=\"B\" unit=\"m2\"/></job></jobs>");
            // A unique project name, because the report is written to the shared temp folder under
            // that name.
            Doc.ProjectInformation.Name = "Cost " + Guid.NewGuid().ToString("N");
            List<Element> walls = new List<Element>();
            foreach (double squareMetres in new[] { 10.0, 30.0 })
            {
                Wall wall = new Wall(Doc, "Wall");
                new Parameter(wall, "BID_Keynote", "B20");
                // Areas of 10 and 30 m² give costs of 430 and 1290 and durations of 10 × 0.5 = 5
                // and 30 × 0.5 = 15.
                new Parameter(wall, "Area", Api(squareMetres, DisplayUnitType.DUT_SQUARE_METERS), null, BuiltInParameter.HOST_AREA_COMPUTED, Guid.Empty, true);
                foreach (string name in new[] { "BID_Cost", "BID_Duration", "BID_Job", "BID_Machinery", "BID_Materials" })
                    new Parameter(wall, name, 0.0);
                walls.Add(wall);
            }

            new CostReport().Export(CommandData, walls, Root);

            Assert.Equal(new[] { 10 * (0.5 * 20 + 1.1 * 30), 30 * (0.5 * 20 + 1.1 * 30) }, walls.Select(w => w.LookupParameter("BID_Cost").AsDouble()));
            Assert.Equal(new[] { 5.0, 15.0 }, walls.Select(w => w.LookupParameter("BID_Duration").AsDouble()));
            // Materials of the second wall come from the second resource alone: 30 × 1.1 × 30 =
            // 990.
            Assert.Equal(30 * 1.1 * 30, walls[1].LookupParameter("BID_Materials").AsDouble(), 9);
            string report = File.ReadAllText(Path.Combine(Path.GetTempPath(), Doc.ProjectInformation.Name + ".html"));
            // The report row sums the quantity of both walls, 10 + 30 = 40.
            Assert.Contains("<td>B20</td><td>Brick wall</td><td>m2</td><td>40</td><td>20</td>", report);

            DataTable plan = new DataTable("Plan");
            foreach (string column in new[] { "Level", "Category", "Family", "Mark", "Type", "Duration", "Cost", "BID_Phase" })
                plan.Columns.Add(column);
            // Level 2 is added first, yet the written plan starts with Level 1.
            plan.Rows.Add("Level 2", "Walls", "Basic Wall", "W2", "Brick", "15", "1290", "2");
            plan.Rows.Add("Level 1", "Walls", "Basic Wall", "W1", "Brick", "5", "430", "1");
            // Set one second back, so a file whose time stamp is rounded down is still found.
            DateTime before = DateTime.Now.AddSeconds(-1);
            // The project program is not installed here: its start (and the file browser's) fails.
            Assert.Throws<Win32Exception>(() => new ExportMain().ExportToMSProject(plan));
            XNamespace ns = "http://schemas.microsoft.com/project";
            // The newest XML file in temp written since then that contains "Plan" is taken as the
            // export.
            XDocument written = XDocument.Load(new DirectoryInfo(Path.GetTempPath()).GetFiles("*.xml").Where(f => f.LastWriteTime >= before)
                .OrderByDescending(f => f.LastWriteTime).First(f => File.ReadAllText(f.FullName).Contains("Plan")).FullName);
            // Tasks nest by outline level: level, then category, then family, then mark with type,
            // each with its duration in hours; PT5H0M0S is W1's 5.
            Assert.Equal(new[] { "1 Level 1 PT5H0M0S", "2 Walls PT5H0M0S", "3 Basic Wall PT5H0M0S", "4 W1 Brick PT5H0M0S", "1 Level 2 PT15H0M0S" },
                written.Descendants(ns + "Task").Take(5).Select(t => t.Element(ns + "OutlineLevel").Value + " " + t.Element(ns + "Name").Value + " " + t.Element(ns + "Duration").Value));
        }

        /// <summary>A box of the size (feet) from the corner, as the element's only solid.</summary>
        private static Solid Box(Element element, XYZ min, XYZ size)
        {
            // Corners of the base rectangle in order, joined into a closed loop and extruded
            // upward by size.Z.
            XYZ[] corners = { min, min + new XYZ(size.X, 0, 0), min + new XYZ(size.X, size.Y, 0), min + new XYZ(0, size.Y, 0) };
            Solid solid = GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { CurveLoop.Create(Enumerable.Range(0, 4).Select(i => (Curve)Line.CreateBound(corners[i], corners[(i + 1) % 4])).ToList()) }, XYZ.BasisZ, size.Z);
            element.SetGeometry(solid);
            // The bounding box is set to the same extent as the solid.
            element.SetBoundingBox(new BoundingBoxXYZ { Min = min, Max = min + size });
            return solid;
        }

        [Fact]
        public void ClashesOfEachCheckedElementAreFoundAmongTheCandidatesOfItsSpaceLeavingOutItsHost()
        {
            Wall host = new Wall(Doc, "Wall");
            // The host wall is 10 × 1 × 10; the damper hosted in it overlaps it, and that overlap
            // must not count.
            Box(host, new XYZ(0, 0, 0), new XYZ(10, 1, 10));
            FamilyInstance damper = new FamilyInstance(Doc, "Damper", BuiltInCategory.OST_DuctTerminal) { Host = host }, valve = new FamilyInstance(Doc, "Valve", BuiltInCategory.OST_PipeAccessory);
            Box(damper, new XYZ(1, 0.5, 1), new XYZ(1, 1, 1));
            Box(valve, new XYZ(6, 5, 1), new XYZ(1, 1, 1));
            Element crossing = new Wall(Doc, "Wall"), touching = new Wall(Doc, "Wall"), apart = new Wall(Doc, "Wall");
            // Crossing runs through the damper's box, which spans x 1–2, y 0.5–1.5 and z 1–2.
            Box(crossing, new XYZ(1.5, 1.2, 0), new XYZ(0.2, 0.2, 5));
            // Touching shares only the face x = 7 with the valve, so it is no clash; apart lies
            // inside the valve but far from the damper.
            Box(touching, new XYZ(7, 5, 1), new XYZ(1, 1, 1));
            Box(apart, new XYZ(6.2, 5.2, 1.2), new XYZ(0.5, 0.5, 0.5));
            // Maps each checked element's id to its space number; inSpace lists each space's
            // candidates, including the checked element itself and its host.
            Dictionary<int, int> spaceOf = new Dictionary<int, int> { { damper.Id.IntegerValue, 1 }, { valve.Id.IntegerValue, 2 } };
            Dictionary<int, List<ElementId>> inSpace = new Dictionary<int, List<ElementId>>
            {
                { 1, new List<ElementId> { host.Id, damper.Id, crossing.Id, apart.Id } },
                { 2, new List<ElementId> { valve.Id, touching.Id, apart.Id } },
            };

            FamilyInstnaceInterferenceRun run = new FamilyInstnaceInterferenceRun();
            List<Element> damperClashes = null, valveClashes = null;
            // The result lists start null and are filled through ref.
            run.RunInterferenceCheckForElement(damper, ref damperClashes, spaceOf, inSpace);
            run.RunInterferenceCheckForElement(valve, ref valveClashes, spaceOf, inSpace);

            // The damper clashes only with crossing: the host is left out, and apart is in its
            // space but does not touch it.
            Assert.Equal(new[] { crossing.Id }, damperClashes.Select(e => e.Id));
            // The valve clashes only with apart; touching is not counted.
            Assert.Equal(new[] { apart.Id }, valveClashes.Select(e => e.Id));
        }

        [Fact]
        public void ImportedDuctOfTheStepFileIsReplacedByANativeDuctAlongItsAxis()
        {
            string step = Path.Combine(Root, "Ducts.ifc");
            // A minimal step file: header and data sections holding one duct segment entity and
            // one point.
            File.WriteAllLines(step, new[] { "ISO-10303-21;", "HEADER;", "ENDSEC;", "DATA;", "#12=IFCDUCTSEGMENT('2hQ',#5,'Duct 400x200',$,$,#30,#40,$);", "#13= IFCCARTESIANPOINT((0.,0.,3000.));", "ENDSEC;" });
            IfcStepData data = IfcStepData.Init(step);
            // Numbers come after "#", and the command name keeps the space the file has after "=",
            // hence the two spaces in the second line.
            Assert.Equal(new[] { "12 IFCDUCTSEGMENT", "13  IFCCARTESIANPOINT" }, data.Lines.Select(l => l.Number + " " + l.CommandName));

            new Level(Doc, "Level 1", 0);
            Autodesk.Revit.DB.Mechanical.DuctType round = new Autodesk.Revit.DB.Mechanical.DuctType(Doc, "Round"), rectangular = new Autodesk.Revit.DB.Mechanical.DuctType(Doc, "Rectangular");
            // The two duct types are told apart by their Model parameter, set to the library's
            // shape names.
            new Parameter(round, "Model", IfcShapeNames.RoundDuct, null, BuiltInParameter.ALL_MODEL_MODEL, Guid.Empty, false);
            new Parameter(rectangular, "Model", IfcShapeNames.RectangularDuct, null, BuiltInParameter.ALL_MODEL_MODEL, Guid.Empty, false);
            FamilyInstance imported = new FamilyInstance(Doc, "Duct 400x200", BuiltInCategory.OST_DuctCurves);
            // The imported box is 12 long in X, 1.25 wide and 0.75 high from z 9, so its centre
            // line runs at y 0.625 and z 9.375.
            Box(imported, new XYZ(0, 0, 9), new XYZ(12, 1.25, 0.75));
            // The selected element is what InsertMepCurves converts.
            CommandData.Application.ActiveUIDocument.Selection.SetElementIds(new List<ElementId> { imported.Id });

            List<string> asked = new List<string>();
            // Every modal form is answered Yes and its text recorded: the delete question comes
            // first and the summary last.
            using (Timer closer = new Timer { Interval = 100 })
            {
                closer.Tick += (s, e) =>
                {
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                    {
                        asked.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(box));
                        box.DialogResult = DialogResult.Yes;
                    }
                };
                closer.Start();
                Assert.Equal(Result.Succeeded, new IfcInsertElements(CommandData).InsertMepCurves(BuiltInCategory.OST_DuctCurves, "IFC"));
            }

            Autodesk.Revit.DB.Mechanical.Duct duct = new FilteredElementCollector(Doc).OfClass(typeof(Autodesk.Revit.DB.Mechanical.Duct)).Cast<Autodesk.Revit.DB.Mechanical.Duct>().Single();
            Assert.Equal(rectangular.Id, duct.GetTypeId());
            Curve axis = ((LocationCurve)duct.Location).Curve;
            // Endpoints are ordered by X, so the check holds whichever way the duct runs.
            Assert.True(new[] { axis.GetEndPoint(0), axis.GetEndPoint(1) }.OrderBy(p => p.X).Zip(new[] { new XYZ(0, 0.625, 9.375), new XYZ(12, 0.625, 9.375) }, (a, b) => a.IsAlmostEqualTo(b)).All(x => x));
            Assert.Equal("Delete element", asked[0]);
            // The closing message: the part's text for it with the count and the category filled in.
            Assert.Equal(Tallenex.Mui.Localization.GetString(typeof(IfcInsertElements).Assembly, "messageElementsOfCategoryProceeded", new object[] { 1, Tallenex.Revit.LE.Extentions.Utilities.Utilities.GetLabelFor(Doc, BuiltInCategory.OST_DuctCurves) }, null, null, false, false), asked.Last());
            // The imported element is deleted once it has been replaced.
            Assert.False(imported.IsValidObject);
        }

        [Fact]
        public void OpeningIsInsertedInTheHostWallOfALinkedWindowAndNotAgainOnceItIsThere()
        {
            // A linked model whose window sits at (5, 0, 3); the link moves it by (100, 50, 0) to
            // (105, 50, 3) in the host.
            Document linked = new Document(Doc.Application, Path.Combine(Root, "Architecture.rvt"));
            FamilyInstance window = new FamilyInstance(linked, "Window", BuiltInCategory.OST_Windows) { Location = new LocationPoint(new XYZ(5, 0, 3)) };
            window.SetBoundingBox(new BoundingBoxXYZ { Min = new XYZ(4, -0.2, 2), Max = new XYZ(6, 0.2, 4) });
            new Parameter(window, "Width", 2.0, null, BuiltInParameter.FAMILY_WIDTH_PARAM, Guid.Empty, false);
            new Parameter(window, "Height", 1.5, null, BuiltInParameter.FAMILY_HEIGHT_PARAM, Guid.Empty, false);
            RevitLinkInstance link = new RevitLinkInstance(Doc, linked);
            link.SetTransform(Transform.CreateTranslation(new XYZ(100, 50, 0)));

            Level level = new Level(Doc, "Level 1", 0);
            WallType wallType = new WallType(Doc, "Generic 300");
            wallType.SetCompoundStructure(new CompoundStructure(new[] { new CompoundStructureLayer { Width = 1, Function = MaterialFunctionAssignment.Structure } }));
            // The host wall runs along y = 50 from x 100 to 120, and its box (1 thick, 10 high)
            // contains the moved window point.
            Wall wall = new Wall(Doc, "Wall") { LevelId = level.Id, Location = new LocationCurve(Line.CreateBound(new XYZ(100, 50, 0), new XYZ(120, 50, 0))) };
            wall.ChangeTypeId(wallType.Id);
            wall.SetBoundingBox(new BoundingBoxXYZ { Min = new XYZ(100, 49.5, 0), Max = new XYZ(120, 50.5, 10) });
            // The opening family is in the windows category, so openings are counted below
            // together with host windows.
            FamilySymbol openingType = new FamilySymbol(new Family(Doc, "Wall Opening", BuiltInCategory.OST_Windows), "Opening");
            new Parameter(openingType, "Width", 1.0, null, BuiltInParameter.FAMILY_WIDTH_PARAM, Guid.Empty, false);
            new Parameter(openingType, "Height", 1.0, null, BuiltInParameter.FAMILY_HEIGHT_PARAM, Guid.Empty, false);

            // Opening records are kept in the host model; Init is called again later to read them
            // fresh.
            OpeningsProjectInfoPersistence persistence = OpeningsProjectInfoPersistence.Init(Doc, true);
            List<LinkedDocumentInformation> documents = DocumentManager.GetAllDocumentsInformation(Doc);
            string lastSymbol = null;
            OpeningInfo info = new OpeningInfo();
            // lastSymbol and info are passed by ref and filled by the call.
            FamilyInstance opening = OpeningWinodwsSharedFile.InsertOpening(Doc, documents, openingType, new NewTypeNaming("Opening", "-", "1"), ref lastSymbol, persistence, window, ref info);

            // A type of the window's size is made for the opening, named by the naming.
            Assert.Equal(("Opening-1", 2.0, 1.5), (opening.Symbol.Name, opening.Symbol.get_Parameter(BuiltInParameter.FAMILY_WIDTH_PARAM).AsDouble(), opening.Symbol.get_Parameter(BuiltInParameter.FAMILY_HEIGHT_PARAM).AsDouble()));
            Assert.Same(wall, opening.Host);
            Assert.True(((LocationPoint)opening.Location).Point.IsAlmostEqualTo(new XYZ(105, 50, 3)));
            // The record links the window, the link instance and the cut wall by unique id.
            Assert.Equal((window.UniqueId, link.UniqueId, wall.UniqueId), (info.formOpeningFromUID, info.linkedInstancesUID, info.openingCutsUID));
            Assert.Equal(opening.UniqueId, OpeningsProjectInfoPersistence.Init(Doc, true).GetAllOpeningInfo().Single().openingUID);

            // The host gives the opening its box; the window's place is then found taken.
            opening.SetBoundingBox(new BoundingBoxXYZ { Min = new XYZ(104, 49.5, 2.25), Max = new XYZ(106, 50.5, 3.75) });
            // The same window again: null is returned, and the host still holds a single
            // window-category instance.
            Assert.Null(OpeningWinodwsSharedFile.InsertOpening(Doc, documents, openingType, new NewTypeNaming("Opening", "-", "1"), ref lastSymbol, persistence, window, ref info));
            Assert.Single(new FilteredElementCollector(Doc).OfCategory(BuiltInCategory.OST_Windows).WhereElementIsNotElementType());
        }

        [Fact]
        public void AWindowWithAnOpeningInOneWallStillNeedsOneInASecondWallItCrosses()
        {
            Document linked = new Document(Doc.Application, Path.Combine(Root, "Architecture.rvt"));
            FamilyInstance window = new FamilyInstance(linked, "Window", BuiltInCategory.OST_Windows) { Location = new LocationPoint(new XYZ(5, 0, 3)) };
            window.SetBoundingBox(new BoundingBoxXYZ { Min = new XYZ(4, -0.2, 2), Max = new XYZ(6, 0.2, 4) });
            new Parameter(window, "Width", 2.0, null, BuiltInParameter.FAMILY_WIDTH_PARAM, Guid.Empty, false);
            new Parameter(window, "Height", 1.5, null, BuiltInParameter.FAMILY_HEIGHT_PARAM, Guid.Empty, false);
            RevitLinkInstance link = new RevitLinkInstance(Doc, linked);
            link.SetTransform(Transform.CreateTranslation(new XYZ(100, 50, 0)));

            Level level = new Level(Doc, "Level 1", 0);
            WallType wallType = new WallType(Doc, "Generic 300");
            wallType.SetCompoundStructure(new CompoundStructure(new[] { new CompoundStructureLayer { Width = 1, Function = MaterialFunctionAssignment.Structure } }));
            // Makes identical walls in the same place, each containing the window point.
            Wall Wall()
            {
                Wall wall = new Wall(Doc, "Wall") { LevelId = level.Id, Location = new LocationCurve(Line.CreateBound(new XYZ(100, 50, 0), new XYZ(120, 50, 0))) };
                wall.ChangeTypeId(wallType.Id);
                wall.SetBoundingBox(new BoundingBoxXYZ { Min = new XYZ(100, 49.5, 0), Max = new XYZ(120, 50.5, 10) });
                return wall;
            }
            Wall first = Wall();
            FamilySymbol openingType = new FamilySymbol(new Family(Doc, "Wall Opening", BuiltInCategory.OST_Windows), "Opening");
            new Parameter(openingType, "Width", 1.0, null, BuiltInParameter.FAMILY_WIDTH_PARAM, Guid.Empty, false);
            new Parameter(openingType, "Height", 1.0, null, BuiltInParameter.FAMILY_HEIGHT_PARAM, Guid.Empty, false);
            List<LinkedDocumentInformation> documents = DocumentManager.GetAllDocumentsInformation(Doc);
            string lastSymbol = null;
            OpeningInfo info = new OpeningInfo();
            FamilyInstance opening = OpeningWinodwsSharedFile.InsertOpening(Doc, documents, openingType, new NewTypeNaming("Opening", "-", "1"), ref lastSymbol, OpeningsProjectInfoPersistence.Init(Doc, true), window, ref info);
            opening.SetBoundingBox(new BoundingBoxXYZ { Min = new XYZ(104, 49.5, 2.25), Max = new XYZ(106, 50.5, 3.75) });
            // The second wall is added after the first opening exists.
            Wall second = Wall();

            // Compares the stored opening records with the walls the window now crosses.
            List<OpeningInfo> needed = OpeningWinodwsSharedFile.FindNewNeededOpeningsInCurrentDoc(OpeningsProjectInfoPersistence.Init(Doc, true).GetAllOpeningInfo(documents), Doc, documents, new List<Element> { window });

            // Only the second wall still needs an opening.
            Assert.Equal(new[] { second.UniqueId }, needed.Select(o => o.openingCutsUID));
        }

        [Fact]
        public void TappedPipeReachedAtTheSplitPointOfAnotherTappedPipeKeepsItsHalvesInTheTree()
        {
            Autodesk.Revit.DB.Plumbing.PipeType pipeType = new Autodesk.Revit.DB.Plumbing.PipeType(Doc, "Steel");
            Element Pipe(XYZ start, XYZ end)
            {
                Autodesk.Revit.DB.Plumbing.Pipe pipe = Autodesk.Revit.DB.Plumbing.Pipe.Create(Doc, ElementId.InvalidElementId, pipeType.Id, ElementId.InvalidElementId, start, end);
                new Parameter(pipe, "System Classification", "Hydronic Supply", null, BuiltInParameter.RBS_SYSTEM_CLASSIFICATION_PARAM, Guid.Empty, true);
                return pipe;
            }
            // The first pipe runs into a tap in the middle of the second; the tap opposite it leads
            // into the middle of the third, which runs on to both its ends.
            Element first = Pipe(XYZ.Zero, new XYZ(10, 0, 0)), second = Pipe(new XYZ(10, -5, 0), new XYZ(10, 5, 0)), third = Pipe(new XYZ(10, 0, -5), new XYZ(10, 0, 5));
            Connect(first, XYZ.Zero, FlowDirectionType.In);
            Connector firstOut = Connect(first, new XYZ(10, 0, 0), FlowDirectionType.Out);
            // The second pipe's inlet and its tap outlet share (10, 0, 0), its middle.
            Connect(second, new XYZ(10, 0, 0), FlowDirectionType.In, firstOut);
            Connector secondTap = Connect(second, new XYZ(10, 0, 0), FlowDirectionType.Out);
            Connect(second, new XYZ(10, 5, 0), FlowDirectionType.Out);
            // The third pipe's inlet is also at its middle, joined to the second pipe's tap.
            Connect(third, new XYZ(10, 0, 0), FlowDirectionType.In, secondTap);
            Connect(third, new XYZ(10, 0, -5), FlowDirectionType.Out);
            Connect(third, new XYZ(10, 0, 5), FlowDirectionType.Out);

            Walker.SystemTreeElement tree = new SystemManager(CommandData).BuildLineTree(first, Walker.TreeWalkDirection.Direction.Supply, true, false);

            // The third pipe hangs under the second's split point as its own split point, with its
            // halves, not as a bare pipe without them.
            Walker.SystemTreeElement split = tree.Childs.Single();
            // The node under the root is a split point with no element of its own.
            Assert.Null(split.Element);
            Assert.DoesNotContain(split.Childs, n => n.Element != null && n.Element.Id == third.Id);
            Walker.SystemTreeElement thirdSplit = split.Childs.Single(n => n.Element == null);
            Assert.Contains(thirdSplit.Childs, n => n.Element != null && n.Element.Id == third.Id);
        }

        [Fact]
        public void TheCoreLineOfACurvedWallIsAnArcAboutTheWallsCentre()
        {
            WallType wallType = new WallType(Doc, "Plastered brick");
            // Layers of 0.2 finish then 0.2 structure, 0.4 in all.
            wallType.SetCompoundStructure(new CompoundStructure(new[]
            {
                new CompoundStructureLayer { Width = 0.2, Function = MaterialFunctionAssignment.Finish1 },
                new CompoundStructureLayer { Width = 0.2, Function = MaterialFunctionAssignment.Structure },
            }));
            // An arc from (10, 0, 0) to (−10, 0, 0) through (0, 10, 0): centre at the origin,
            // radius 10.
            Wall wall = new Wall(Doc, "Wall") { Location = new LocationCurve(Arc.Create(new XYZ(10, 0, 0), new XYZ(-10, 0, 0), new XYZ(0, 10, 0))) };
            wall.ChangeTypeId(wallType.Id);

            Curve core = Tallenex.Revit.LE.Extentions.Calculate.Profile.WallProfile.GetCoreLayerCurve(wall);

            // The core's middle lies 0.1 outside the location line, on the same centre.
            Assert.True(core.Evaluate(0.5, true).IsAlmostEqualTo(new XYZ(0, 10.1, 0), 1e-9));
            // The start point lies at radius 10.1 on the X axis, the location arc's start pushed
            // out by 0.1.
            Assert.True(core.GetEndPoint(0).IsAlmostEqualTo(new XYZ(10.1, 0, 0), 1e-9));
        }
        [Fact]
        public void AWindowInTwoWallsGetsAnOpeningInEachAndBothAreRecorded()
        {
            Document linked = new Document(Doc.Application, Path.Combine(Root, "Architecture.rvt"));
            FamilyInstance window = new FamilyInstance(linked, "Window", BuiltInCategory.OST_Windows) { Location = new LocationPoint(new XYZ(5, 0, 3)) };
            window.SetBoundingBox(new BoundingBoxXYZ { Min = new XYZ(4, -0.2, 2), Max = new XYZ(6, 0.2, 4) });
            new Parameter(window, "Width", 2.0, null, BuiltInParameter.FAMILY_WIDTH_PARAM, Guid.Empty, false);
            new Parameter(window, "Height", 1.5, null, BuiltInParameter.FAMILY_HEIGHT_PARAM, Guid.Empty, false);
            RevitLinkInstance link = new RevitLinkInstance(Doc, linked);
            link.SetTransform(Transform.CreateTranslation(new XYZ(100, 50, 0)));

            Level level = new Level(Doc, "Level 1", 0);
            WallType wallType = new WallType(Doc, "Generic 300");
            wallType.SetCompoundStructure(new CompoundStructure(new[] { new CompoundStructureLayer { Width = 1, Function = MaterialFunctionAssignment.Structure } }));
            List<Wall> walls = new List<Wall>();
            // Two identical walls in the same place, both containing the window's host point.
            for (int i = 0; i < 2; i++)
            {
                Wall wall = new Wall(Doc, "Wall") { LevelId = level.Id, Location = new LocationCurve(Line.CreateBound(new XYZ(100, 50, 0), new XYZ(120, 50, 0))) };
                wall.ChangeTypeId(wallType.Id);
                wall.SetBoundingBox(new BoundingBoxXYZ { Min = new XYZ(100, 49.5, 0), Max = new XYZ(120, 50.5, 10) });
                walls.Add(wall);
            }
            FamilySymbol openingType = new FamilySymbol(new Family(Doc, "Wall Opening", BuiltInCategory.OST_Windows), "Opening");
            new Parameter(openingType, "Width", 1.0, null, BuiltInParameter.FAMILY_WIDTH_PARAM, Guid.Empty, false);
            new Parameter(openingType, "Height", 1.0, null, BuiltInParameter.FAMILY_HEIGHT_PARAM, Guid.Empty, false);

            string lastSymbol = null;
            OpeningInfo info = new OpeningInfo();
            // A single call for the one window.
            OpeningWinodwsSharedFile.InsertOpening(Doc, DocumentManager.GetAllDocumentsInformation(Doc), openingType, new NewTypeNaming("Opening", "-", "1"), ref lastSymbol,
                OpeningsProjectInfoPersistence.Init(Doc, true), window, ref info);

            // Each wall has its opening, and the record of the first is not removed by the second.
            List<FamilyInstance> openings = new FilteredElementCollector(Doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Where(f => f.Symbol.Family.Name == "Wall Opening").ToList();
            // The openings' hosts, sorted, are the two walls.
            Assert.Equal(walls.Select(w => w.Id.IntegerValue), openings.Select(o => o.Host.Id.IntegerValue).OrderBy(id => id));
            // Every opening made has a stored record.
            Assert.Equal(openings.Select(o => o.UniqueId).OrderBy(u => u), OpeningsProjectInfoPersistence.Init(Doc, true).GetAllOpeningInfo().Select(o => o.openingUID).OrderBy(u => u));
        }
    }
}
