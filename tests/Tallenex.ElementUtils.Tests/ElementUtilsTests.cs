/*
 * Exercises the element utility helpers against an in-memory model. Each fact builds a few
 * elements in the model held by m, calls one helper and asserts on what it returns or on the
 * elements it changed. Values in the assertions are in internal feet, except where a helper writes
 * display units, such as the type catalogue's millimetres. L and Near keep the geometry short:
 * bound lines from six coordinates, and point comparison within a tolerance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Structure;
using Tallenex.FENNOTOR.ElementUtils;
using Tallenex.FENNOTOR.ElementUtils.ExtensibleStorageUtils;
using Tallenex.FENNOTOR.ElementUtils.GeometryUtils;
using Tallenex.FENNOTOR.ElementUtils.GridUtils;
using Tallenex.FENNOTOR.ElementUtils.SystemOpeningUtils;
using Tallenex.FENNOTOR.ElementUtils.TypeCatalogUtilities;
using Tallenex.FENNOTOR.ElementUtils.WallUtils;
using Xunit;
using MaterialUtilities = Tallenex.FENNOTOR.ElementUtils.MaterialUtils.MaterialUtils;

namespace Tallenex.ElementUtils.Tests
{
    public class ElementUtilsTests
    {
        /// <summary>
        /// xUnit creates a new class instance for each fact, so every test gets its own model and
        /// never sees another test's elements in a collector. The model's own level is expected at
        /// elevation 0, as the sorting test shows.
        /// </summary>
        private readonly Model m = new Model();

        /// <summary>
        /// Bound line from (x0,y0,z0) to (x1,y1,z1), used for wall, grid and beam location curves.
        /// </summary>
        private static Line L(double x0, double y0, double z0, double x1, double y1, double z1) => Line.CreateBound(new XYZ(x0, y0, z0), new XYZ(x1, y1, z1));

        /// <summary>
        /// Compares points within 1e-6 rather than exactly, because computed endpoints carry
        /// rounding. The failure message prints both points.
        /// </summary>
        private static void Near(XYZ expected, XYZ actual) => Assert.True(expected.IsAlmostEqualTo(actual, 1e-6), $"{expected} != {actual}");

        // ---- tags

        [Fact]
        public void CreateTag_TagsTheElementInTheView()
        {
            View plan = new View(m.Doc, "Plan");
            FamilyInstance door = m.Instance("Door", BuiltInCategory.OST_Doors);
            // The tag is placed at (1,2,0). The asserts check that it points at the door and is
            // owned by the plan view.
            IndependentTag tag = IndependentTagUtils.CreateTag(m.Doc, plan, door, true, TagMode.TM_ADDBY_CATEGORY, TagOrientation.Horizontal, new XYZ(1, 2, 0));
            Assert.Equal(door.Id, tag.TaggedLocalElementId);
            Assert.Equal(plan.Id, tag.OwnerViewId);
        }

        [Fact]
        public void CreateTag_GivesNullWhenTheHostRefuses()
        {
            // This view belongs to a different model's document. Tagging this document's level in
            // it is expected to give null rather than throw.
            View otherPlan = new View(new Model().Doc, "Plan");
            Assert.Null(IndependentTagUtils.CreateTag(m.Doc, otherPlan, m.Level, false, TagMode.TM_ADDBY_CATEGORY, TagOrientation.Horizontal, XYZ.Zero));
        }

        // ---- levels

        [Fact]
        public void LevelListSorter_OrdersLevelsUpwards()
        {
            // Deliberately unsorted elevations 10, 0 and -3. The middle one is the model's own
            // level.
            List<Level> levels = new List<Level> { new Level(m.Doc, "Roof", 10), m.Level, new Level(m.Doc, "Basement", -3) };
            // The sorter is an IComparer<Level>, and List.Sort uses it to order the levels by
            // ascending elevation.
            levels.Sort(new LevelListSorter());
            Assert.Equal(new double[] { -3, 0, 10 }, levels.Select(l => l.Elevation));
        }

        [Fact]
        public void FindLevelByLc_TakesTheHighestLevelNotAboveTheCurve()
        {
            // Levels at 20 and 10 are added to the model's level at 0. A curve from z=15 to z=12
            // lies between 10 and 20, so Level 1 is expected. The curve from z=-2 to z=4 starts
            // below 0, yet the level at 0 is still expected.
            Level second = new Level(m.Doc, "Level 2", 20);
            Level first = new Level(m.Doc, "Level 1", 10);
            Assert.Same(first, BeamUtils.FindLevelByLc(m.Doc, L(0, 0, 15, 5, 0, 12)));
            Assert.Same(m.Level, BeamUtils.FindLevelByLc(m.Doc, L(0, 0, -2, 5, 0, 4)));
        }

        // ---- beams and trusses

        [Fact]
        public void GetAllNonEmptyTrussMembers_KeepsBeamsWithVolume()
        {
            Truss truss = new Truss(m.Doc, "Truss");
            FamilyInstance Member(double volume, bool withLocation)
            {
                // Every member is framing set to the Beam structural type. When withLocation is
                // false, the member has no location line.
                FamilyInstance beam = m.Instance("Chord", BuiltInCategory.OST_StructuralFraming, withLocation ? L(0, 0, 3, 6, 0, 3) : null);
                beam.StructuralType = StructuralType.Beam;
                // The computed volume is set here, and 0.0 marks an empty member.
                Model.BuiltIn(beam, BuiltInParameter.HOST_VOLUME_COMPUTED, volume);
                truss.AddMember(beam, TrussMemberType.TopChord);
                return beam;
            }
            FamilyInstance full = Member(0.5, true);
            Member(0.0, true);
            Member(0.5, false);
            // Of the three members, only the one with both volume 0.5 and a location line is
            // expected back.
            Assert.Equal(new[] { full }, TrussUtils.GetAllNonEmptyTrussMembers(truss));
        }

        [Fact]
        public void GetBeamH_ReadsTheInstanceBeforeItsType()
        {
            FamilySymbol type = new FamilySymbol(new Family(m.Doc, "Beam", BuiltInCategory.OST_StructuralFraming), "200x400");
            // The type carries h = 0.8, and the instance has no such parameter yet, so 0.8 is read
            // from the type.
            new Parameter(type, "h", 0.8);
            FamilyInstance beam = m.Instance("Beam", BuiltInCategory.OST_StructuralFraming);
            beam.ChangeTypeId(type.Id);
            Assert.Equal(0.8, BeamUtils.GetBeamH(beam));
            // Once the instance has its own D = 1.2, that value is returned instead, so the
            // instance is read before the type.
            new Parameter(beam, "D", 1.2);
            Assert.Equal(1.2, BeamUtils.GetBeamH(beam));
        }

        // ---- walls and roofs

        private Wall Wall() => new Wall(m.Doc, "Wall") { Location = new LocationCurve(L(0, 0, 0, 10, 0, 0)) };

        [Fact]
        public void MakeWallShorter_MovesTheChosenEnd()
        {
            Wall wall = Wall();
            // The wall runs 0 to 10 along X. End 1 is pulled back by 3, giving (7,0,0), which is
            // also the point returned. End 0 stays at the origin.
            Near(new XYZ(7, 0, 0), WallUtilities.MakeWallShorter(wall, 1, 3));
            Near(XYZ.Zero, ((LocationCurve)wall.Location).Curve.GetEndPoint(0));
            Near(new XYZ(7, 0, 0), ((LocationCurve)wall.Location).Curve.GetEndPoint(1));
        }

        [Fact]
        public void SplitElement_KeepsTheWholeElementWhenNoCopyIsMade()
        {
            Wall wall = Wall();
            // The split runs inside a started transaction. No copy is made, so the helper returns
            // null and the wall keeps its full 0 to 10 curve.
            using (Transaction t = new Transaction(m.Doc, "Split"))
            {
                t.Start();
                Assert.Null(LocationExtensionUtils.SplitElement(wall, new XYZ(4, 0, 0)));
                t.Commit();
            }
            Near(XYZ.Zero, ((LocationCurve)wall.Location).Curve.GetEndPoint(0));
            Near(new XYZ(10, 0, 0), ((LocationCurve)wall.Location).Curve.GetEndPoint(1));
        }

        [Fact]
        public void LengthenCurve_MovesBothEndsOutwards()
        {
            // Each end moves 1000 feet outward along the line's direction: 0 becomes -1000 and 10
            // becomes 1010.
            Curve longer = WallUtilities.LengthenCurve(L(0, 0, 0, 10, 0, 0), m.Doc);
            Near(new XYZ(-1000, 0, 0), longer.GetEndPoint(0));
            Near(new XYZ(1010, 0, 0), longer.GetEndPoint(1));
        }

        [Fact]
        public void AllowWallJoinAtEnd_ChangesNoJoinForTheStart()
        {
            Wall wall = Wall();
            // Passing Start with false leaves end 0 allowed, as the next assert expects. Only the
            // End call clears end 1.
            WallUtilities.AllowWallJoinAtEnd(wall, WallEndType.Start, false);
            Assert.True(Autodesk.Revit.DB.WallUtils.IsWallJoinAllowedAtEnd(wall, 0));
            WallUtilities.AllowWallJoinAtEnd(wall, WallEndType.End, false);
            Assert.False(Autodesk.Revit.DB.WallUtils.IsWallJoinAllowedAtEnd(wall, 1));
        }

        [Fact]
        public void GetRoofNormal_IsTheNormalOfTheLargestTopFace()
        {
            // The profile rises 3 in z over 3 in y, a 45° plane. Its upward normal is (0,-1,1)/√2,
            // which is the normal the helper must return.
            XYZ slope = new XYZ(0, -1, 1).Normalize();
            RoofBase roof = Model.Solid(new RoofBase(m.Doc, "Roof"), new[] { XYZ.Zero, new XYZ(4, 0, 0), new XYZ(4, 3, 3), new XYZ(0, 3, 3) }, slope, 0.5);
            Near(slope, RoofUtilities.GetRoofNormal(roof));
        }

        // ---- openings

        [Fact]
        public void GetHostOpenings_KeepsDoorsWindowsAndSizedGenericModels()
        {
            Wall wall = Wall();
            FamilyInstance Hosted(BuiltInCategory category)
            {
                // Each insert is named after its category and hosted by the same wall.
                FamilyInstance insert = m.Instance(category.ToString(), category);
                insert.Host = wall;
                return insert;
            }
            FamilyInstance door = Hosted(BuiltInCategory.OST_Doors), window = Hosted(BuiltInCategory.OST_Windows), niche = Hosted(BuiltInCategory.OST_GenericModel);
            // Only this generic model gets a width of 2 and a height of 3. The second generic
            // model, which has no sizes, is expected to be left out, and so is the furniture.
            Model.BuiltIn(niche, BuiltInParameter.FAMILY_WIDTH_PARAM, 2.0);
            Model.BuiltIn(niche, BuiltInParameter.FAMILY_HEIGHT_PARAM, 3.0);
            Hosted(BuiltInCategory.OST_GenericModel);
            Hosted(BuiltInCategory.OST_Furniture);
            Assert.Equal(new Element[] { door, window, niche }, HostObjectUtilities.GetHostOpenings(wall));
        }

        [Fact]
        public void GetWidthAndHeight_MeasuresAnOutlineAlongTheSlope()
        {
            CurveArray outline = new CurveArray();
            // These are the corners of a 2 × 1 rectangle in a sloped plane. The short side rises
            // 0.6 in y and 0.8 in z, so its length is √(0.36 + 0.64) = 1.
            XYZ[] p = { XYZ.Zero, new XYZ(2, 0, 0), new XYZ(2, 0.6, 0.8), new XYZ(0, 0.6, 0.8) };
            for (int i = 0; i < 4; i++)
                outline.Append(Line.CreateBound(p[i], p[(i + 1) % 4]));
            Opening opening = new Opening(new RoofBase(m.Doc, "Roof"), outline);
            double width = 0, height = 0;
            // The two directions passed are the slope of the short side and the X axis. The
            // results come back through the ref arguments as the side lengths along them: 2 and 1.
            SystemOpeningUtilities.GetWidthAndHeight(opening, new RoofBase(m.Doc, "Roof"), ref width, ref height, new XYZ(0, 0.6, 0.8), XYZ.BasisX);
            Assert.Equal(2, width, 6);
            Assert.Equal(1, height, 6);
        }

        [Fact]
        public void GetWidthAndHeight_FallsBackToTheDiameterPlusCutOffsets()
        {
            FamilyInstance pipe = m.Instance("Sleeve", BuiltInCategory.OST_GenericModel);
            // A round sleeve of diameter 0.5 with a 0.1 cut offset, which is expected to count on
            // both sides: 0.5 + 2 × 0.1 = 0.7 for both width and height.
            new Parameter(pipe, "d", 0.5);
            new Parameter(pipe, "Cut Offset", 0.1);
            double width = 0, height = 0;
            SystemOpeningUtilities.GetWidthAndHeight(pipe, ref width, ref height);
            Assert.Equal(0.7, width, 9);
            Assert.Equal(0.7, height, 9);
        }

        // ---- families and type catalogues

        private static Document Chair(string folder)
        {
            // The family's path decides where the catalogue is exported: the same folder, with the
            // same base name and a .txt extension.
            Document family = new Document(null, Path.Combine(folder, "Chair.rfa"));
            FamilyManager manager = family.FamilyManager;
            // Width is a length, Finish and Note have no spec, and Seat is an area.
            FamilyParameter width = manager.AddParameter("Width", new ForgeTypeId(), SpecTypeId.Length, false);
            FamilyParameter finish = manager.AddParameter("Finish", new ForgeTypeId(), new ForgeTypeId(), false);
            FamilyParameter seat = manager.AddParameter("Seat", new ForgeTypeId(), SpecTypeId.Area, false);
            manager.AddParameter("Note", new ForgeTypeId(), new ForgeTypeId(), false);
            // Seat gets a formula, which is what keeps it out of the catalogue even though its
            // values are set below.
            manager.SetFormula(seat, "Width * Width");
            // Two types, 1 and 2 feet wide. The comma in the first finish tests quoting. Note is
            // never set, so it stays blank for both types.
            foreach (var (name, feet, wood) in new[] { ("Small", 1.0, "Oak, oiled"), ("Large", 2.0, "Ash") })
            {
                manager.NewType(name);
                manager.Set(width, feet);
                manager.Set(finish, wood);
                manager.Set(seat, feet * feet);
            }
            return family;
        }

        [Fact]
        public void GenerateTypeCatalog_ExportsATypeCatalogBesideTheFamily()
        {
            // A fresh folder with a GUID name, so a catalogue from another run can never be read
            // by mistake.
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            Assert.True(TypeCatalogInfo.GenerateTypeCatalog(Chair(folder)).Export());
            string catalog = Path.Combine(folder, "Chair.txt");
            // The header starts with an empty type-name cell, then lists each exported parameter
            // as name##spec##unit. Seat (formula) and Note (blank) are absent.
            Assert.Equal(",Width##length##millimeters,Finish##other##", File.ReadAllLines(catalog)[0]);
            // Reading the file back yields the type names in the order the types were made.
            Assert.Equal(new[] { "Small", "Large" }, TypeCatalogInfo.ExtractParameterNamesAndTypeNamesFromTypeCatalogFile(catalog).Types);
        }

        [Fact]
        public void GenerateTypeCatalog_LeavesOutFormulasAndBlanksAndQuotesCommas()
        {
            TypeCatalogInfo info = TypeCatalogInfo.GenerateTypeCatalog(Chair(Path.GetTempPath()));
            // Widths are written in millimetres: 1 ft = 304.8 and 2 ft = 609.6. The finish that
            // contains a comma is wrapped in quotes.
            Assert.Equal(new[] { "Small,304.8,\"Oak, oiled\"", "Large,609.6,Ash" }, info.TypeDescriptionLines);
        }

        // ---- grids

        private List<GridPlane> Grids()
        {
            // B at x=10 and A at x=3 run along Y and are created out of name order. Grid 1 runs
            // along X at y=2.
            new Grid(m.Doc, "B", L(10, -5, 0, 10, 5, 0));
            new Grid(m.Doc, "A", L(3, -5, 0, 3, 5, 0));
            new Grid(m.Doc, "1", L(0, 2, 0, 20, 2, 0));
            return GridUtilities.CollectGridPlanesNearElement(m.Level);
        }

        [Fact]
        public void SortGridsByVector_OrdersTheGridsTheLineCrosses()
        {
            // The line at y=0 crosses A at x=3 and then B at x=10, so A comes first even though B
            // was created first. Grid 1 runs parallel to the line and is not crossed.
            List<GridPlane> sorted = GridUtilities.SortGridsByVector(Grids(), L(0, 0, 0, 20, 0, 0));
            Assert.Equal(new[] { "A", "B" }, sorted.Select(g => g.Grid.Name));
        }

        [Fact]
        public void GetIntersectingGridPlanes_FindsTheGridsThroughTheElementsPlan()
        {
            // The box's plan spans x 0 to 4 and y -1 to 1. Grid A at x=3 cuts it, B at x=10 misses
            // it, and grid 1 at y=2 misses it.
            FamilyInstance block = Model.Box(m.Instance("Block", BuiltInCategory.OST_GenericModel), new XYZ(0, -1, 0), new XYZ(4, 1, 3));
            // Distinct collapses several planes that belong to the same grid.
            Assert.Equal(new[] { "A" }, GridUtilities.GetIntersectingGridPlanes(block, Grids()).Select(g => g.Grid.Name).Distinct());
        }

        // ---- materials

        [Fact]
        public void CreateMaterial_MakesARedMaterial()
        {
            Material steel = MaterialUtilities.CreateMaterial(m.Doc, "Steel");
            Assert.Equal("Steel", steel.Name);
            // The material's colour and its cut and surface foreground pattern colours must all be
            // pure red (255,0,0).
            foreach (Color color in new[] { steel.Color, steel.CutForegroundPatternColor, steel.SurfaceForegroundPatternColor })
                Assert.Equal((255, 0, 0), (color.Red, color.Green, color.Blue));
        }

        // ---- parameters and filters

        [Fact]
        public void CreateEqualsFilter_PassesElementsWhoseYesNoParameterIsSet()
        {
            Floor slab = new Floor(m.Doc, "Slab"), screed = new Floor(m.Doc, "Screed");
            // The slab's structural flag is 1 and the screed's is 0.
            Model.BuiltIn(slab, BuiltInParameter.FLOOR_PARAM_IS_STRUCTURAL, 1);
            Model.BuiltIn(screed, BuiltInParameter.FLOOR_PARAM_IS_STRUCTURAL, 0);
            // The built-in parameter is passed as its long enum value. True is expected to match
            // the yes/no value 1.
            ElementParameterFilter filter = ParameterFilterUtils.CreateEqualsFilter((long)BuiltInParameter.FLOOR_PARAM_IS_STRUCTURAL, true);
            // Running the whole document through the filter leaves only the slab.
            Assert.Equal(new Element[] { slab }, new FilteredElementCollector(m.Doc).WherePasses(filter).ToList());
        }

        [Fact]
        public void IsStructural_ReadsTheFloorFlagForFloorsAndTheWallFlagOtherwise()
        {
            Floor floor = new Floor(m.Doc, "Slab");
            Wall wall = Wall();
            // Both elements get the wall flag set to 1. The floor is still expected not to be
            // structural, because for floors the floor flag is read, and it is unset here.
            Model.BuiltIn(floor, BuiltInParameter.WALL_STRUCTURAL_SIGNIFICANT, 1);
            Model.BuiltIn(wall, BuiltInParameter.WALL_STRUCTURAL_SIGNIFICANT, 1);
            Assert.False(HostObjectUtilities.IsStructural(floor));
            Assert.True(HostObjectUtilities.IsStructural(wall));
        }

        // ---- extensible storage

        [Fact]
        public void SetEntities_CopiesEntitiesButTheExcludedSchemas()
        {
            Schema Schema(string name)
            {
                // Every schema gets a new GUID and a single string field named Value.
                SchemaBuilder builder = new SchemaBuilder(Guid.NewGuid()).SetSchemaName(name);
                builder.AddSimpleField("Value", typeof(string));
                return builder.Finish();
            }
            Schema kept = Schema("Kept"), excluded = Schema("Excluded");
            Element source = m.Instance("Source", BuiltInCategory.OST_GenericModel), target = m.Instance("Target", BuiltInCategory.OST_GenericModel);
            foreach (Schema schema in new[] { kept, excluded })
            {
                Entity entity = new Entity(schema);
                // Each entity stores its own schema's name, so the entities copied to the target
                // can be told apart.
                entity.Set("Value", schema.SchemaName);
                source.SetEntity(entity);
            }
            // The excluded GUID is given in upper case, unlike Guid.ToString's lower case, so the
            // match must ignore case.
            EntityUtils.SetEntities(target, EntityUtils.GetAllEntities(source), new List<string> { excluded.GUID.ToString().ToUpper() });
            Assert.Equal(new[] { "Kept" }, EntityUtils.GetAllEntities(target).Select(e => e.Get<string>("Value")));
        }

        // ---- geometry

        [Fact]
        public void GetElementDimensionFromGeometry_MeasuresTheSolidAlongTheDirection()
        {
            FamilyInstance block = Model.Box(m.Instance("Block", BuiltInCategory.OST_GenericModel), new XYZ(1, 1, 0), new XYZ(5, 3, 3));
            // The box spans x 1 to 5 and z 0 to 3, giving extents of 4 and 3 along those axes.
            Assert.Equal(4, ElementGeometryBoundaryUtils.GetElementDimensionFromGeometry(block, XYZ.BasisX), 9);
            Assert.Equal(3, ElementGeometryBoundaryUtils.GetElementDimensionFromGeometry(block, XYZ.BasisZ), 9);
        }

        [Fact]
        public void GetFaceReferences_SideFacesAreAllButTopAndBottom()
        {
            Floor slab = Model.Box(new Floor(m.Doc, "Slab"), XYZ.Zero, new XYZ(6, 4, 0.3));
            // A 6 × 4 × 0.3 slab has four side faces. The top face is the only one facing +Z, and
            // its area is 6 × 4 = 24.
            Assert.Equal(4, HostObjectUtilities.GetFaceReferences(slab, LayerType.Side).Count);
            PlanarFace top = HostObjectUtilities.GetPlanarFaces(slab, LayerType.Top).Single();
            Assert.Equal(24, top.Area, 9);
            Near(XYZ.BasisZ, top.FaceNormal);
        }

        [Fact]
        public void MoveElement2BoundigBoxMiddlePoint_CentresTheFirstBoxOnTheSecond()
        {
            FamilyInstance a = Model.Box(m.Instance("A", BuiltInCategory.OST_GenericModel), XYZ.Zero, new XYZ(2, 2, 2));
            FamilyInstance b = Model.Box(m.Instance("B", BuiltInCategory.OST_GenericModel), new XYZ(10, 4, 0), new XYZ(14, 8, 2));
            // b's centre is (12,6,1) and a is 2 feet wide, so centring a there moves its minimum
            // from the origin to (11,5,0).
            TransformationUtils.MoveElement2BoundigBoxMiddlePoint(a, b, true);
            Near(new XYZ(11, 5, 0), a.get_BoundingBox(null).Min);
        }

        // ---- selection filters

        [Fact]
        public void ElementCategoryFilter_AllowsInstancesOfTheCategoriesAndInverseTurnsItRound()
        {
            FamilyInstance door = m.Instance("Door", BuiltInCategory.OST_Doors);
            ElementType doorType = new ElementType(m.Doc, "Door Type", BuiltInCategory.OST_Doors);
            // The category filter is built for doors. The door type shares the category but is
            // expected to be rejected, like the wall, so only the instance passes.
            var filter = new SelectionFilter.ElementCategoryFilter(new[] { BuiltInCategory.OST_Doors }, true);
            Assert.Equal(new[] { true, false, false }, new Element[] { door, doorType, Wall() }.Select(filter.AllowElement));
            // The inverse wrapper turns the door's true into false.
            Assert.False(new SelectionFilter.InverseSelectionFilter(filter).AllowElement(door));
        }

        [Fact]
        public void DistinctElementFiler_RejectsExcludedIdsInAnyCase()
        {
            FamilyInstance door = m.Instance("Door", BuiltInCategory.OST_Doors), other = m.Instance("Door", BuiltInCategory.OST_Doors);
            // Only the first door's UniqueId is excluded, and it is given in upper case, so the
            // comparison must ignore case. The second door passes.
            var filter = new SelectionFilter.DistinctElementFiler(new List<string> { door.UniqueId.ToUpper() }, null);
            Assert.False(filter.AllowElement(door));
            Assert.True(filter.AllowElement(other));
        }
    }
}
