/*
 * Builds small models in the Document that the Host base gives each test (levels, compound walls,
 * windows, lintel types, dense materials and box solids), then calls the extension code and checks
 * the elements or values it leaves behind. The features covered are level-section rows,
 * wall-hosted to face-hosted conversion, lintel beam insertion by length or by width, gravity
 * point placement and mass, and wall explosion into layers with trimming. Elements built with Doc
 * are expected to be found later by FilteredElementCollector, which is how most results are read
 * back. Lintel and Block build the beam types and box solids that several tests share.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Tallenex.Revit.LE.Extentions.GravityPoint;
using Xunit;
using Rows = Tallenex.Revit.LE.Extentions.LevelSectionRowAddition.LevelSectionRowAddition;

namespace Tallenex.Extentions.BrowsersAndModelling.Tests
{
    /// <summary>
    /// Beams, gravity points, face-based families and level rows on the host stand-in.
    /// </summary>
    public class ModellingTests : Host
    {
        [Fact]
        public void ALevelSectionRowIsAddedForEachLevelAnElementReaches()
        {
            // Levels sit at elevations 0, 10 and 20.
            Level ground = new Level(Doc, "Ground", 0), first = new Level(Doc, "First", 10), second = new Level(Doc, "Second", 20);
            new View3D(Doc, "3D");
            Wall wall = NewWall(NewWallType("Generic", (0.5, MaterialFunctionAssignment.Structure)), ground, XYZ.Zero, new XYZ(10, 0, 0));
            // The box runs from z 5 to z 25. That is inside Ground's band, crosses First at 10 and
            // reaches Second at 20, so the single input row is expected to come out as three rows,
            // one per level, in elevation order.
            wall.SetBoundingBox(Box(0, 0, 5, 10, 0.5, 25));
            // The table carries the element in a column typed Element, and LevelSection starts
            // empty; these are the column names the row addition works with.
            DataTable data = new DataTable();
            data.Columns.Add("ElementObject", typeof(Element));
            data.Columns.Add("LevelSection");
            data.Rows.Add(wall, "");

            // The table is passed by ref, so the call may replace it; the assertion reads data
            // only after the call.
            Rows.AddLevelSelectionRows(ref data, CommandData);

            Assert.Equal(new[] { "Ground", "First", "Second" }, data.Rows.Cast<DataRow>().Select(r => (string)r["LevelSection"]));
        }

        [Fact]
        public void AWallHostedFamilyBecomesFaceHostedAndAnUnhostedOneStaysAsItIs()
        {
            Family hosted = new Family(Doc, "Window", BuiltInCategory.OST_Windows), free = new Family(Doc, "Chair", BuiltInCategory.OST_Furniture);
            // The hosting behaviour is held as an integer built-in parameter on each family, and
            // the assertions read it back the same way.
            new Parameter(hosted, "Host", (int)FamilyHostingBehavior.Wall, null, BuiltInParameter.FAMILY_HOSTING_BEHAVIOR, System.Guid.Empty, false);
            new Parameter(free, "Host", (int)FamilyHostingBehavior.None, null, BuiltInParameter.FAMILY_HOSTING_BEHAVIOR, System.Guid.Empty, false);

            Revit.LE.Extentions.WallBasedToFaceBased.WallBasedToFaceBased.ConvertToFaceBased(Doc, hosted);
            // The unhosted family goes through the same call and must come out unchanged, still
            // None.
            Revit.LE.Extentions.WallBasedToFaceBased.WallBasedToFaceBased.ConvertToFaceBased(Doc, free);

            Assert.Equal((int)FamilyHostingBehavior.Face, hosted.get_Parameter(BuiltInParameter.FAMILY_HOSTING_BEHAVIOR).AsInteger());
            Assert.Equal((int)FamilyHostingBehavior.None, free.get_Parameter(BuiltInParameter.FAMILY_HOSTING_BEHAVIOR).AsInteger());
        }

        [Fact]
        public void ABeamOfTheShortestFittingTypeIsPlacedOverAWindowOnItsWallsCore()
        {
            Level level = new Level(Doc, "Level 0", 0);
            // The wall has a 0.6 structural core between two 0.1 finishes; the beam is expected to
            // sit on that core.
            Wall wall = NewWall(NewWallType("Brick", (0.1, MaterialFunctionAssignment.Finish1), (0.6, MaterialFunctionAssignment.Structure), (0.1, MaterialFunctionAssignment.Finish2)), level, XYZ.Zero, new XYZ(20, 0, 0));
            FamilySymbol windowType = NewSymbol("Window", "3x2", BuiltInCategory.OST_Windows);
            new Parameter(windowType, "Width", 3.0, null, BuiltInParameter.STRUCTURAL_SECTION_COMMON_WIDTH, System.Guid.Empty, false);
            new Parameter(windowType, "Height", 2.0, null, BuiltInParameter.STRUCTURAL_SECTION_COMMON_HEIGHT, System.Guid.Empty, false);
            // The window is 3 wide and 2 high, hosted by the wall, with its point at height 3.
            FamilyInstance window = new FamilyInstance(Doc, "Window", BuiltInCategory.OST_Windows) { Host = wall, LevelId = level.Id, Location = new LocationPoint(new XYZ(5, 0, 3)) };
            window.ChangeTypeId(windowType.Id);
            Family lintels = new Family(Doc, "Lintel", BuiltInCategory.OST_StructuralFraming);
            FamilySymbol shortBeam = Lintel(lintels, "L4", 4), longBeam = Lintel(lintels, "L6", 6);
            // L3 is no longer than the window width of 3, which leaves no room for a MinSupport of
            // 0.5. The expected pick is therefore L4, not the shortest type of the family.
            Lintel(lintels, "L3", 3);

            // Only L6 is passed, yet L4 is expected, so the choice spans the other types of that
            // family. This test passes "L"; the width-sorted test below passes "W".
            new Revit.LE.Extentions.InsertBeam.InsertBeam().Insert(CommandData, new HashSet<Element> { window }, new HashSet<FamilySymbol> { longBeam }, "1", "L", false);

            // The beam is taken as the last FamilyInstance collected. This relies on the collector
            // listing elements in creation order, with the window earlier.
            FamilyInstance beam = Doc.GetElement(new FilteredElementCollector(Doc).OfClass(typeof(FamilyInstance)).ToElementIds().Last()) as FamilyInstance;
            Assert.Equal((shortBeam.Id, StructuralType.Beam), (beam.Symbol.Id, beam.StructuralType));
            // Worked example: sill 3 + window height 2 + beam depth d 0.7 = 5.7, with x and y kept
            // from the window's point.
            Assert.True(((LocationPoint)beam.Location).Point.IsAlmostEqualTo(new XYZ(5, 0, 3 + 2 + 0.7)));
        }

        [Fact]
        public void NoBeamIsPlacedOverAWindowWhenNoTypeIsLongEnough()
        {
            Level level = new Level(Doc, "Level 0", 0);
            Wall wall = NewWall(NewWallType("Brick", (0.6, MaterialFunctionAssignment.Structure)), level, XYZ.Zero, new XYZ(20, 0, 0));
            FamilySymbol windowType = NewSymbol("Window", "3x2", BuiltInCategory.OST_Windows);
            new Parameter(windowType, "Width", 3.0, null, BuiltInParameter.STRUCTURAL_SECTION_COMMON_WIDTH, System.Guid.Empty, false);
            new Parameter(windowType, "Height", 2.0, null, BuiltInParameter.STRUCTURAL_SECTION_COMMON_HEIGHT, System.Guid.Empty, false);
            FamilyInstance window = new FamilyInstance(Doc, "Window", BuiltInCategory.OST_Windows) { Host = wall, LevelId = level.Id, Location = new LocationPoint(new XYZ(5, 0, 3)) };
            window.ChangeTypeId(windowType.Id);
            // The family's only type, L3, is 3 long and so no longer than the 3-wide opening.
            FamilySymbol shortBeam = Lintel(new Family(Doc, "Lintel", BuiltInCategory.OST_StructuralFraming), "L3", 3);

            new Revit.LE.Extentions.InsertBeam.InsertBeam().Insert(CommandData, new HashSet<Element> { window }, new HashSet<FamilySymbol> { shortBeam }, "1", "L", false);

            // Nothing of structural type Beam may exist, so the insert adds no beam at all rather
            // than a too-short one.
            Assert.DoesNotContain(new FilteredElementCollector(Doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>(), f => f.StructuralType == StructuralType.Beam);
        }

        /// <summary>
        /// Every lintel type here is 0.6 wide (b) and 0.7 deep (d), with a MinSupport of 0.5. These
        /// are plain named parameters, not built-in ones; only Length differs between calls.
        /// </summary>
        private static FamilySymbol Lintel(Family family, string name, double length)
        {
            FamilySymbol symbol = new FamilySymbol(family, name);
            new Parameter(symbol, "Length", length);
            new Parameter(symbol, "MinSupport", 0.5);
            new Parameter(symbol, "b", 0.6);
            new Parameter(symbol, "d", 0.7);
            return symbol;
        }

        [Fact]
        public void AGravityPointIsPlacedAtTheMassCentreOfTheSelectedElement()
        {
            Material concrete = new Material(Doc, "Concrete");
            PropertySetElement asset = new PropertySetElement(Doc, "Concrete");
            // 2400 per cubic metre is divided by 35.31466672 cubic feet per cubic metre to give a
            // density per cubic foot.
            new Parameter(asset, "Density", 2400 / 35.31466672, null, BuiltInParameter.STRUCTURAL_ASSET_PARAM_DENSITY, System.Guid.Empty, false);
            concrete.StructuralAssetId = asset.Id;
            // Both blocks use one material. Big is 2 ft³ centred at (1, 0.5, 0.5) and small is 1
            // ft³ centred at (2.5, 0.5, 0.5).
            Solid big = Block(XYZ.Zero, new XYZ(2, 1, 1)), small = Block(new XYZ(2, 0, 0), new XYZ(3, 1, 1));
            big.SetMaterial(concrete.Id);
            small.SetMaterial(concrete.Id);
            FamilyInstance column = new FamilyInstance(Doc, "Column", BuiltInCategory.OST_GenericModel);
            column.SetGeometry(big, small);
            // The marker type lives in the generic model category, which the availability check at
            // the next step looks for.
            FamilySymbol marker = NewSymbol("M_Gravity_Center", "std", BuiltInCategory.OST_GenericModel);
            // The column is selected beforehand, so retrieving the selection needs no pick prompt.
            UiDoc.Selection.SetElementIds(new[] { column.Id });

            GravityPointManager manager = new GravityPointManager(CommandData, "Gravity", false, Root);
            Assert.True(manager.CheckIfAnyGenericFamilyIsAvailableForInsertionAsGravityPoint());
            Assert.True(manager.RetrieveOrPromptToGetSelectedElements());
            // Any message box the insertion raises is answered with OK, and other modal windows
            // are closed.
            using (Windows windows = new Windows(null, "OK"))
                Assert.Equal(Autodesk.Revit.UI.Result.Succeeded, manager.InsertGravityPointsByMass());

            FamilyInstance point = new FilteredElementCollector(Doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Single(f => f.Symbol == marker);
            // Mass-weighted centre: (2 × 1 + 1 × 2.5) / 3 = 1.5 in x; y and z stay at 0.5.
            Assert.True(((LocationPoint)point.Location).Point.IsAlmostEqualTo(new XYZ(1.5, 0.5, 0.5)));
            // After insertion, the selection holds only the new gravity point.
            Assert.Equal(new[] { point.Id }, UiDoc.Selection.GetElementIds());
        }

        [Fact]
        public void ACompoundWallIsExplodedIntoAWallOfEachLayerNamedByMaterialAndWidth()
        {
            Level level = new Level(Doc, "Level 0", 0);
            NewWallType("Block", (1.0, MaterialFunctionAssignment.Structure));
            WallType brick = new WallType(Doc, "Brick");
            ElementId plaster = new Material(Doc, "Plaster").Id, stone = new Material(Doc, "Stone").Id;
            brick.SetCompoundStructure(new CompoundStructure(new[] { new CompoundStructureLayer(0.1, MaterialFunctionAssignment.Finish1, plaster), new CompoundStructureLayer(0.6, MaterialFunctionAssignment.Structure, stone), new CompoundStructureLayer(0.1, MaterialFunctionAssignment.Finish2, plaster) }));
            new Parameter(brick, "Type Name", "Brick", null, BuiltInParameter.SYMBOL_NAME_PARAM, System.Guid.Empty, false);
            Wall wall = NewWall(brick, level, XYZ.Zero, new XYZ(10, 0, 0));
            // The height is an unconnected 9, with no top constraint.
            new Parameter(wall, "Unconnected Height", 9.0, null, BuiltInParameter.WALL_USER_HEIGHT_PARAM, System.Guid.Empty, false);
            new Parameter(wall, "Top Constraint", ElementId.InvalidElementId, null, BuiltInParameter.WALL_HEIGHT_TYPE, System.Guid.Empty, false);

            // The test opens and commits the transaction around Explode itself. The 0.8 width
            // splits as 0.1 + 0.6 + 0.1, so the layer centre lines land at 0.4 − 0.05 = 0.35, at 0
            // and at −0.35. Names carry the width in millimetres: 0.1 × 304.8 = 30.48 and 0.6 ×
            // 304.8 = 182.88.
            using (Transaction t = new Transaction(Doc, "Explode"))
            {
                t.Start();
                // The assertion expects exactly three walls afterwards, so the exploded wall
                // itself must no longer be collected.
                new Revit.LE.Extentions.ExplodeWall.CommandRunner(CommandData).Explode(new List<Element> { wall });
                t.Commit();
            }

            // Layers from the exterior side (+Y) inwards, each on its own centre line.
            Assert.Equal(new[] { ("Plaster 30.48 mm", 0.1, 0.35), ("Stone 182.88 mm", 0.6, 0.0), ("Plaster 30.48 mm", 0.1, -0.35) },
                new FilteredElementCollector(Doc).OfClass(typeof(Wall)).Cast<Wall>().Select(w => (w.WallType.Name, w.Width, System.Math.Round(((LocationCurve)w.Location).Curve.GetEndPoint(0).Y, 6))));
        }

        /// <summary>
        /// Builds an axis-aligned box from a rectangle at min.Z, extruded up by max.Z − min.Z. For
        /// a valid solid, max must exceed min on every axis.
        /// </summary>
        internal static Solid Block(XYZ min, XYZ max)
        {
            CurveLoop loop = new CurveLoop();
            XYZ[] corners = { min, new XYZ(max.X, min.Y, min.Z), new XYZ(max.X, max.Y, min.Z), new XYZ(min.X, max.Y, min.Z) };
            // The modulo joins the fourth corner back to the first and closes the loop.
            for (int i = 0; i < 4; i++)
                loop.Append(Line.CreateBound(corners[i], corners[(i + 1) % 4]));
            return GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { loop }, XYZ.BasisZ, max.Z - min.Z);
        }

        [Fact]
        public void AWidthSortedBeamIsStillPlacedWhenTheBestWidthTypeIsTooShort()
        {
            Level level = new Level(Doc, "Level 0", 0);
            Wall wall = NewWall(NewWallType("Brick", (0.6, MaterialFunctionAssignment.Structure)), level, XYZ.Zero, new XYZ(20, 0, 0));
            FamilySymbol windowType = NewSymbol("Window", "3x2", BuiltInCategory.OST_Windows);
            new Parameter(windowType, "Width", 3.0, null, BuiltInParameter.STRUCTURAL_SECTION_COMMON_WIDTH, System.Guid.Empty, false);
            new Parameter(windowType, "Height", 2.0, null, BuiltInParameter.STRUCTURAL_SECTION_COMMON_HEIGHT, System.Guid.Empty, false);
            FamilyInstance window = new FamilyInstance(Doc, "Window", BuiltInCategory.OST_Windows) { Host = wall, LevelId = level.Id, Location = new LocationPoint(new XYZ(5, 0, 3)) };
            window.ChangeTypeId(windowType.Id);
            Family lintels = new Family(Doc, "Lintel", BuiltInCategory.OST_StructuralFraming);
            // L3's b of 0.6 matches the 0.6 core exactly, but at length 3 it cannot span the
            // 3-wide window.
            FamilySymbol exactButShort = Lintel(lintels, "L3", 3);
            // The narrow type is 0.4 wide, a poorer width match, but 6 long.
            FamilySymbol narrow = new FamilySymbol(lintels, "L6 narrow");
            new Parameter(narrow, "Length", 6.0);
            new Parameter(narrow, "MinSupport", 0.5);
            new Parameter(narrow, "b", 0.4);
            new Parameter(narrow, "d", 0.7);

            // Only L3 is passed, with "W", yet the narrow type is expected. When the best-width
            // type is too short, another type of the family is used.
            new Revit.LE.Extentions.InsertBeam.InsertBeam().Insert(CommandData, new HashSet<Element> { window }, new HashSet<FamilySymbol> { exactButShort }, "1", "W", false);

            // Exactly one beam is expected, and it is of the narrow type.
            Assert.Equal(new[] { narrow.Id }, new FilteredElementCollector(Doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Where(f => f.StructuralType == StructuralType.Beam).Select(f => f.Symbol.Id));
        }

        [Fact]
        public void TheMassOfAnElementIsItsVolumeInCubicMetresTimesTheDensity()
        {
            Material concrete = new Material(Doc, "Concrete");
            PropertySetElement asset = new PropertySetElement(Doc, "Concrete");
            new Parameter(asset, "Density", 2400 / 35.31466672, null, BuiltInParameter.STRUCTURAL_ASSET_PARAM_DENSITY, System.Guid.Empty, false);
            concrete.StructuralAssetId = asset.Id;
            Solid block = Block(XYZ.Zero, new XYZ(2, 1, 1));
            block.SetMaterial(concrete.Id);
            FamilyInstance column = new FamilyInstance(Doc, "Column", BuiltInCategory.OST_GenericModel);
            column.SetGeometry(block);

            double mass = new GravityPointManager(CommandData, "Gravity", false, Root).CalculateMassForElement(column, false);

            // 2 cubic feet are 0.0566337 cubic metres.
            Assert.Equal(2400 * 0.0566337, mass, 1);
        }

        [Fact]
        public void TheLayersOfAWallEndingAtTheSideOfAnotherAreTrimmedWhenBothAreExploded()
        {
            Level level = new Level(Doc, "Level 0", 0);
            NewWallType("Block", (1.0, MaterialFunctionAssignment.Structure));
            WallType brick = new WallType(Doc, "Brick");
            ElementId plaster = new Material(Doc, "Plaster").Id, stone = new Material(Doc, "Stone").Id;
            brick.SetCompoundStructure(new CompoundStructure(new[] { new CompoundStructureLayer(0.1, MaterialFunctionAssignment.Finish1, plaster), new CompoundStructureLayer(0.6, MaterialFunctionAssignment.Structure, stone), new CompoundStructureLayer(0.1, MaterialFunctionAssignment.Finish2, plaster) }));
            new Parameter(brick, "Type Name", "Brick", null, BuiltInParameter.SYMBOL_NAME_PARAM, System.Guid.Empty, false);
            Wall through = NewWall(brick, level, XYZ.Zero, new XYZ(10, 0, 0));
            // The connector starts at x 5 on the through wall's centre line and runs along +Y.
            Wall connector = NewWall(brick, level, new XYZ(5, 0, 0), new XYZ(5, 10, 0));
            foreach (Wall wall in new[] { through, connector })
            {
                new Parameter(wall, "Unconnected Height", 9.0, null, BuiltInParameter.WALL_USER_HEIGHT_PARAM, System.Guid.Empty, false);
                new Parameter(wall, "Top Constraint", ElementId.InvalidElementId, null, BuiltInParameter.WALL_HEIGHT_TYPE, System.Guid.Empty, false);
            }

            using (Transaction t = new Transaction(Doc, "Explode"))
            {
                t.Start();
                new Revit.LE.Extentions.ExplodeWall.CommandRunner(CommandData).Explode(new List<Element> { through, connector });
                t.Commit();
            }

            // The connector's layers stop on the through wall's layer on their side, not on its centre line.
            IEnumerable<Curve> connectorLayers = new FilteredElementCollector(Doc).OfClass(typeof(Wall)).Cast<Wall>()
                .Select(w => ((LocationCurve)w.Location).Curve).Where(c => System.Math.Abs(c.GetEndPoint(0).X - c.GetEndPoint(1).X) < 1e-9);
            // Only the connector's layers run along Y, which is what the X-equality filter keeps.
            // They sit at x 5 − 0.35, 5 and 5 + 0.35. Each lower end is expected at y 0.35, the
            // centre of the through wall's 0.1 layer at y 0.3 to 0.4, instead of y 0. Results are
            // sorted by x and rounded to 6 places so that collector order and float noise do not
            // matter.
            Assert.Equal(new[] { (4.65, 0.35), (5.0, 0.35), (5.35, 0.35) },
                connectorLayers.Select(c => (System.Math.Round(c.GetEndPoint(0).X, 6), System.Math.Round(System.Math.Min(c.GetEndPoint(0).Y, c.GetEndPoint(1).Y), 6))).OrderBy(p => p.Item1));
        }
    }
}
