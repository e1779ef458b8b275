/*
 * Runs the hanger tool on one vertical round duct that has a hanger on its side. The wall pick
 * comes from a Reference queued in Selection.Picks before ProceedPick; Dispose empties that queue.
 * The tool runs inside a transaction that the test opens and commits. The test checks where the
 * hanger ends up and the wall distance written to its parameter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Tallenex.Revit.LE.Extentions.MEP.Common;
using Xunit;

namespace Tallenex.Extentions.CalculationsAndMep.Tests
{
    /// <summary>The hanger tool: the hangers of a duct are turned round it toward a picked wall.</summary>
    public class HangersTests : IDisposable
    {
        private readonly string Root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ext4h-" + Guid.NewGuid().ToString("N"))).FullName;
        private readonly Document Doc;
        private readonly ExternalCommandData CommandData;

        public HangersTests()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "appdata"));
            Doc = new Document(new Autodesk.Revit.ApplicationServices.Application(), Path.Combine(Root, "Model.rvt"));
            CommandData = new ExternalCommandData(new UIApplication(Doc.Application) { ActiveUIDocument = new UIDocument(Doc) });
        }

        public void Dispose()
        {
            // Picks is static, so a pick left unused here would be handed to the next test.
            Selection.Picks.Clear();
            Directory.Delete(Root, true);
        }

        [Fact]
        public void HangerOfASelectedVerticalRoundDuctIsMovedRoundItToFaceThePickedWall()
        {
            // The duct's axis runs along Z at x = y = 0, from height 0 to 10.
            Duct duct = Duct.Create(Doc, ElementId.InvalidElementId, new DuctType(Doc, "Round").Id, ElementId.InvalidElementId, XYZ.Zero, new XYZ(0, 0, 10));
            foreach (XYZ end in new[] { XYZ.Zero, new XYZ(0, 0, 10) })
                new Connector(duct, end, FlowDirectionType.Bidirectional, Domain.DomainHvac) { Shape = ConnectorProfileType.Round, Radius = 0.5 };
            // On the duct's +Y side, facing +Y.
            FamilyInstance hanger = new FamilyInstance(Doc, "Hanger", BuiltInCategory.OST_StructConnections) { Host = duct, Location = new LocationPoint(new XYZ(0, 0.5, 5)) };
            // The parameter starts at 0, so the asserted 4.75 can only have been written by the
            // tool.
            new Parameter(hanger, HangersManager.DistanceToWall_ParameterName, 0.0, SpecTypeId.Length, BuiltInParameter.INVALID, Guid.Empty, false);
            WallType wallType = new WallType(Doc, "Generic 6\"");
            // The wall has one layer 0.5 wide; with its line at x 5, its faces lie at x 4.75 and x
            // 5.25.
            wallType.SetCompoundStructure(new CompoundStructure(new[] { new CompoundStructureLayer { Width = 0.5, Function = MaterialFunctionAssignment.Structure } }));
            Wall wall = new Wall(Doc, "Wall") { Location = new LocationCurve(Line.CreateBound(new XYZ(5, -10, 0), new XYZ(5, 10, 0))) };
            wall.ChangeTypeId(wallType.Id);
            // Only the hanger is selected; the duct is reached through its Host.
            CommandData.Application.ActiveUIDocument.Selection.SetElementIds(new List<ElementId> { hanger.Id });
            // The pick point lies on the face nearer the duct, at x 4.75.
            Selection.Picks.Enqueue(new Reference(wall, new XYZ(4.75, 0, 5)));

            using (Transaction transaction = new Transaction(Doc, "Hangers"))
            {
                transaction.Start();
                Assert.Equal(Result.Succeeded, new HangersManager(CommandData, "Hangers").ProceedPick());
                transaction.Commit();
            }

            // Turned a quarter round the axis to the side facing the wall, 4.75 from its face.
            Assert.True(((LocationPoint)hanger.Location).Point.IsAlmostEqualTo(new XYZ(0.5, 0, 5)), ((LocationPoint)hanger.Location).Point.ToString());
            // 4.75 is the face's x minus the axis's x of 0; measured from the moved hanger point
            // it would be 4.25.
            Assert.Equal(4.75, hanger.LookupParameter(HangersManager.DistanceToWall_ParameterName).AsDouble(), 9);
        }
    }
}
