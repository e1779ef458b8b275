/*
 * Drives SystemElementsWalkerManager on a small hand-built pipe run and reads back the tree its
 * SystemElementsForm shows. ShownTree joins a pipe, an elbow and a second pipe with connectors,
 * and queues a pick of the first pipe on the static Selection.Picks. It then calls
 * ShowSelectedElementsSystem while a WinForms timer reads each tree level and clicks OK. The two
 * tests differ only in the MEPSystem attached to the elbow's connectors: none, or a Hydronic
 * system that supplies fluid density and gravity. Both check how the elbow's pressure drop follows
 * from that choice. Dispose clears the pick queue and deletes the per-test temp folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Tallenex.MELVOTOR.Revit.UnitUtilities;
using Tallenex.Revit.LE.Extentions.MEP.SystemElementsWalker;
using Xunit;

namespace Tallenex.Extentions.CalculationsAndMep.Tests
{
    /// <summary>The MEP walker: a picked pipe's system shown as a tree with its pressure drops.</summary>
    public class WalkerTests : IDisposable
    {
        private readonly string Root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ext4w-" + Guid.NewGuid().ToString("N"))).FullName;
        private readonly Document Doc;
        private readonly ExternalCommandData CommandData;

        public WalkerTests()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "appdata"));
            Doc = new Document(new Autodesk.Revit.ApplicationServices.Application(), Path.Combine(Root, "Model.rvt"));
            // CommandData goes both to the manager's constructor and to
            // ShowSelectedElementsSystem. Its active document is Doc, where the pipes are created
            // and the pick points.
            CommandData = new ExternalCommandData(new UIApplication(Doc.Application) { ActiveUIDocument = new UIDocument(Doc) });
        }

        public void Dispose()
        {
            // Selection.Picks is static, so a pick left unconsumed by a failing test would
            // otherwise be taken by the next test.
            Selection.Picks.Clear();
            Directory.Delete(Root, true);
        }

        /// <summary>
        /// Depth-first: each control is followed by all of its descendants, so controls nested
        /// inside panels are found too.
        /// </summary>
        private static IEnumerable<Control> AllControls(Control control)
            => control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(AllControls(c)));

        /// <summary>A piping system with the fluid density and gravity the host gives it.</summary>
        private sealed class Hydronic : Autodesk.Revit.DB.Plumbing.PipingSystem
        {
            /// <summary>
            /// Elements and ConnectorManager return null and Add/Remove do nothing, so the walker
            /// can reach this system only through the elbow's connectors and its parameters.
            /// </summary>
            public Hydronic(Document document, double density) : base(document, "Hydronic Supply 1")
            {
                // Density is converted from kg/m³ to API units. 32.174 is standard gravity in
                // ft/s², about 9.81 m/s².
                new Parameter(this, "Fluid Density", MyUnit.CovertToAPI(density, DisplayUnitType.DUT_KILOGRAMS_PER_CUBIC_METER), null, BuiltInParameter.RBS_PIPE_FLUID_DENSITY_PARAM, Guid.Empty, true);
                new Parameter(this, "Gravity", 32.174, null, BuiltInParameter.RBS_SYSTEM_GRAVITY_ACCELERATION, Guid.Empty, true);
            }
            public override ElementSet Elements => null;
            public override ConnectorManager ConnectorManager => null;
            public override void Add(ConnectorSet connectors) { }
            public override void Remove(ICollection<ElementId> elementIds) { }
        }

        [Fact]
        public void PipeSystemNamedAsTheHostNamesItIsShownAsATreeWithItsPressureDrops()
        {
            // The pipes' drops as the host gives them; the elbow's from its radius and diameter
            // (radius / diameter 2: coefficient 0.2), 0.2 v² / 2g metres of water column, 9807 Pa each.
            double elbowDrop = Math.Round(0.2 * 2 * 2 / (2 * 9.8) * 9807, 3);
            // Worked example: 0.2 · 2² / 19.6 · 9807 ≈ 400.286 Pa, so the first pipe's LPD is
            // 445.286. Each node's LPD is the sum of the PD of the nodes below it, so the last
            // pipe's LPD is 0.
            Assert.Equal(new[] { "PD=120;  LPD=" + Math.Round(elbowDrop + 45, 3), "PD=" + elbowDrop + ";  LPD=45", "PD=45;  LPD=0" }, ShownTree(null));
        }

        [Fact]
        public void AFittingInAPipingSystemLosesTheKineticPressureOfTheSystemsFluid()
        {
            // Coefficient 0.2 times 998 kg/m³ · (2 m/s)² / 2.
            double elbowDrop = Math.Round(0.2 * 998 * 2 * 2 / 2, 3);
            // Worked example: 0.2 · 998 · 4 / 2 = 399.2 Pa, so the first pipe's LPD is 444.2. The
            // elbow's drop now uses the system's density instead of the water-column route of the
            // first test.
            Assert.Equal(new[] { "PD=120;  LPD=" + Math.Round(elbowDrop + 45, 3), "PD=" + elbowDrop + ";  LPD=45", "PD=45;  LPD=0" }, ShownTree(new Hydronic(Doc, 998)));
        }

        /// <summary>
        /// Walks a pipe, an elbow in the system given (or none) and a pipe from the first pipe
        /// picked and returns the drops the tree shows, from the top.
        /// </summary>
        private string[] ShownTree(MEPSystem system)
        {
            Autodesk.Revit.DB.Plumbing.PipeType pipeType = new Autodesk.Revit.DB.Plumbing.PipeType(Doc, "Steel");
            // Each pipe gets a velocity of 2 m/s, a calculated size, and its own pressure drop
            // converted from pascals to API units.
            Element Pipe(XYZ start, XYZ end, double pascals)
            {
                Autodesk.Revit.DB.Plumbing.Pipe pipe = Autodesk.Revit.DB.Plumbing.Pipe.Create(Doc, ElementId.InvalidElementId, pipeType.Id, ElementId.InvalidElementId, start, end);
                new Parameter(pipe, "Velocity", MyUnit.CovertToAPI(2, DisplayUnitType.DUT_METERS_PER_SECOND), null, BuiltInParameter.RBS_PIPE_VELOCITY_PARAM, Guid.Empty, true);
                new Parameter(pipe, "Size", "50 mm", null, BuiltInParameter.RBS_CALCULATED_SIZE, Guid.Empty, true);
                new Parameter(pipe, "Pressure Drop", MyUnit.CovertToAPI(pascals, DisplayUnitType.DUT_PASCALS));
                return pipe;
            }
            // The first pipe ends at (10,0,0) and the second starts at (10,1,0); the elbow's
            // connectors sit at those two points and bridge the gap.
            Element first = Pipe(XYZ.Zero, new XYZ(10, 0, 0), 120), second = Pipe(new XYZ(10, 1, 0), new XYZ(10, 10, 0), 45);
            FamilyInstance elbow = new FamilyInstance(Doc, "Elbow", BuiltInCategory.OST_PipeFitting) { Location = new LocationPoint(new XYZ(10, 0.5, 0)), MEPModel = new MechanicalFitting { PartType = PartType.Elbow } };
            // A centre radius of 0.25 over a nominal diameter of 0.125 gives the radius/diameter
            // ratio 2, from which the tests take the coefficient 0.2.
            new Parameter(elbow, "Center Radius", 0.25);
            new Parameter(elbow, "Nominal Diameter", 0.125);
            foreach (Element element in new[] { first, second, elbow })
                new Parameter(element, "System Classification", "Hydronic Supply", null, BuiltInParameter.RBS_SYSTEM_CLASSIFICATION_PARAM, Guid.Empty, true);
            new Connector(first, XYZ.Zero, FlowDirectionType.In, Domain.DomainPiping);
            Connector firstOut = new Connector(first, new XYZ(10, 0, 0), FlowDirectionType.Out, Domain.DomainPiping);
            Connector elbowIn = new Connector(elbow, new XYZ(10, 0, 0), FlowDirectionType.In, Domain.DomainPiping), elbowOut = new Connector(elbow, new XYZ(10, 1, 0), FlowDirectionType.Out, Domain.DomainPiping);
            // Only the elbow's connectors carry the system, while the pipes' drops come from their
            // own Pressure Drop parameters.
            elbowIn.MEPSystem = elbowOut.MEPSystem = system;
            // The connections run first → elbow → second, each out connector joined to the next in
            // connector, which fixes the order of the tree from the top.
            firstOut.ConnectTo(elbowIn);
            elbowOut.ConnectTo(new Connector(second, new XYZ(10, 1, 0), FlowDirectionType.In, Domain.DomainPiping));
            new Connector(second, new XYZ(10, 10, 0), FlowDirectionType.Out, Domain.DomainPiping);
            // The queued pick takes the first pipe at its midpoint, and the manager's selection
            // prompt consumes it.
            Selection.Picks.Enqueue(new Reference(first, new XYZ(5, 0, 0)));

            List<string> shown = new List<string>();
            DialogResult result;
            using (Timer closer = new Timer { Interval = 100 })
            {
                closer.Tick += (s, e) =>
                {
                    foreach (Form form in Application.OpenForms.OfType<SystemElementsForm>().Where(f => f.Visible).ToList())
                    {
                        TreeView tree = AllControls(form).OfType<TreeView>().Single();
                        // Walks down from the single root, and SingleOrDefault fails if any level
                        // has more than one child, so the list holds the run from top to bottom.
                        for (TreeNode node = tree.Nodes.Cast<TreeNode>().Single(); node != null; node = node.Nodes.Cast<TreeNode>().SingleOrDefault())
                            shown.Add(node.Text);
                        // Clicking OK is what makes ShowSelectedElementsSystem return
                        // DialogResult.OK.
                        AllControls(form).OfType<Button>().Single(b => b.Name == "buttonOK").PerformClick();
                    }
                };
                closer.Start();
                result = new SystemElementsWalkerManager(false, CommandData).ShowSelectedElementsSystem(CommandData);
            }

            Assert.Equal(DialogResult.OK, result);
            // Node text starts with the element's category name followed by ": PD=". The returned
            // part runs from "PD=" up to "; NPF", for example "PD=45;  LPD=0".
            Assert.Equal(new[] { first.Category.Name, elbow.Category.Name, second.Category.Name }, shown.Select(t => t.Substring(0, t.IndexOf(": PD="))));
            return shown.Select(t => t.Substring(t.IndexOf("PD="), t.IndexOf("; NPF") - t.IndexOf("PD="))).ToArray();
        }
    }
}
