/*
 * Drives the modeless openings screen against a host model holding one wall and a linked model
 * holding one window. The constructor puts the window at (5, 0, 3) in the link and moves the link
 * by (100, 50, 0). That places the window at (105, 50, 3), inside the wall that runs from x 100 to
 * 120 along y 50. Open builds the screen for the selected link, Click answers the modal dialogs
 * that a menu item raises, and Changes reads each listed row's change type. One test creates a
 * missing opening and the other undoes a hand move; both then expect the list to show no change.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Common.Controls;
using Tallenex.Revit.LE.Extentions.Common.Forms;
using Tallenex.Revit.LE.Extentions.Common.Openings;
using Tallenex.Revit.LE.Extentions.Common.Openings.Controllers;
using Tallenex.Revit.LE.Extentions.Forms;
using Xunit;

namespace Tallenex.Extentions.CalculationsAndMep.Tests
{
    /// <summary>
    /// The modeless openings screen of ModlessInsertUpdate on a linked model's window, built as the
    /// screen builds it up to its Show (which needs the host's window), then shown plainly and
    /// driven through its grid and menu.
    /// </summary>
    public class OpeningsModlessTests : IDisposable
    {
        private readonly string Root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ext4m-" + Guid.NewGuid().ToString("N"))).FullName;
        private readonly Document Doc;
        private readonly UIDocument UiDoc;
        private readonly ExternalCommandData CommandData;
        private readonly FamilyInstance Window;
        private readonly RevitLinkInstance Link;
        private readonly Wall Wall;
        private readonly FamilySymbol OpeningType;

        public OpeningsModlessTests()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "appdata"));
            Doc = new Document(new Autodesk.Revit.ApplicationServices.Application(), Path.Combine(Root, "Model.rvt"));
            UiDoc = new UIDocument(Doc);
            CommandData = new ExternalCommandData(new UIApplication(Doc.Application) { ActiveUIDocument = UiDoc });

            // The linked document shares the host's Application.
            Document linked = new Document(Doc.Application, Path.Combine(Root, "Architecture.rvt"));
            Window = new FamilyInstance(linked, "Window", BuiltInCategory.OST_Windows) { Location = new LocationPoint(new XYZ(5, 0, 3)) };
            Window.SetBoundingBox(new BoundingBoxXYZ { Min = new XYZ(4, -0.2, 2), Max = new XYZ(6, 0.2, 4) });
            new Parameter(Window, "Width", 2.0, null, BuiltInParameter.FAMILY_WIDTH_PARAM, Guid.Empty, false);
            new Parameter(Window, "Height", 1.5, null, BuiltInParameter.FAMILY_HEIGHT_PARAM, Guid.Empty, false);
            Link = new RevitLinkInstance(Doc, linked);
            // This translation moves the window's (5, 0, 3) to (105, 50, 3) in host coordinates.
            Link.SetTransform(Transform.CreateTranslation(new XYZ(100, 50, 0)));

            WallType wallType = new WallType(Doc, "Generic 300");
            wallType.SetCompoundStructure(new CompoundStructure(new[] { new CompoundStructureLayer { Width = 1, Function = MaterialFunctionAssignment.Structure } }));
            Wall = new Wall(Doc, "Wall") { LevelId = new Level(Doc, "Level 1", 0).Id, Location = new LocationCurve(Line.CreateBound(new XYZ(100, 50, 0), new XYZ(120, 50, 0))) };
            Wall.ChangeTypeId(wallType.Id);
            // The box matches the wall's line at y 50 and its single layer 1 wide, giving y 49.5
            // to 50.5.
            Wall.SetBoundingBox(new BoundingBoxXYZ { Min = new XYZ(100, 49.5, 0), Max = new XYZ(120, 50.5, 10) });
            // Only the second test uses this type, when it inserts through InsertOpening directly.
            OpeningType = new FamilySymbol(new Family(Doc, "Wall Opening", BuiltInCategory.OST_Windows), "Opening");
            new Parameter(OpeningType, "Width", 1.0, null, BuiltInParameter.FAMILY_WIDTH_PARAM, Guid.Empty, false);
            new Parameter(OpeningType, "Height", 1.0, null, BuiltInParameter.FAMILY_HEIGHT_PARAM, Guid.Empty, false);
        }

        public void Dispose()
        {
            Directory.Delete(Root, true);
        }

        /// <summary>
        /// Builds the screen for the selected link as ModlessInsertUpdate does, shows it, selects the
        /// tree's first change group and returns the screen.
        /// </summary>
        private MODIFY2_TEST Open(ModlessInsertUpdate modless)
        {
            // Selecting the link is what brings the linked window into the inspection.
            UiDoc.Selection.SetElementIds(new List<ElementId> { Link.Id });
            modless.InspectStructuralOpeningsChanges();
            MODIFY2_TEST screen = modless.modifyFormModless;
            screen.Show();
            // Lets the shown form process its pending messages before its tree is touched.
            Application.DoEvents();
            TreeView tree = screen.elementBrowser.bidBrowser.treeView;
            // Selects the first change group under the first root node, which fills the grid and
            // the AdditionalInfo table that Changes reads.
            tree.SelectedNode = tree.Nodes[0].Nodes[0];
            Application.DoEvents();
            return screen;
        }

        /// <summary>Clicks the grid menu's item on all the grid's rows; the type list and the naming dialog are answered with OK.</summary>
        private static void Click(MODIFY2_TEST screen, string item)
        {
            DataGridView grid = screen.elementBrowser.bidBrowser.dataGridView;
            // Every row is selected so the menu item acts on all the listed changes.
            grid.SelectAll();
            // The menu click blocks inside the dialogs' own modal loop. The timer's Tick still
            // runs on that loop every 100 ms and clicks OK on whichever modal form is visible.
            using (Timer answer = new Timer { Interval = 100 })
            {
                answer.Tick += (s, e) =>
                {
                    // ToList copies the forms first, because clicking OK closes a form and so
                    // changes OpenForms.
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible).ToList())
                    {
                        if (form is NamingConfigurationForm naming)
                        {
                            // The name, separator and suffix join into the type name "Opening-1"
                            // that the first test asserts.
                            naming.textBoxName.Text = "Opening";
                            naming.textBoxSeparator.Text = "-";
                            naming.textBoxSuffix.Text = "1";
                            naming.buttonOK.PerformClick();
                        }
                        else
                            ((Button)form.AcceptButton).PerformClick();
                    }
                };
                answer.Start();
                // Single makes the test fail if the menu holds no item of that name, or more than
                // one.
                screen.elementBrowser.bidBrowser.GridContextMenu.Items.Cast<ToolStripItem>().Single(i => i.Name == item).PerformClick();
            }
        }

        /// <summary>
        /// Returns one string per listed row, taken from the change-type column of AdditionalInfo.
        /// </summary>
        private static List<string> Changes(MODIFY2_TEST screen)
            => screen.elementBrowser.bidBrowser.AdditionalInfo.Rows.Cast<DataRow>().Select(r => r[GlobalParametersOpenings.ChangeTypeOpeningFiledName].ToString()).ToList();

        [Fact]
        public void LinkedWindowWithoutOpeningIsListedAsNewAndTheMenusCreateMakesTheOpeningInItsWall()
        {
            ModlessInsertUpdate modless = new ModlessInsertUpdate(CommandData);
            MODIFY2_TEST screen = Open(modless);
            try
            {
                // The window has no opening yet, so its only row is a new one.
                Assert.Equal(new[] { "CreateNew" }, Changes(screen));

                Click(screen, "menuItemProccessTree");

                FamilyInstance opening = new FilteredElementCollector(Doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Single();
                Assert.Same(Wall, opening.Host);
                Assert.Equal("Opening-1", opening.Symbol.Name);
                // (5, 0, 3) plus the link's (100, 50, 0).
                Assert.True(((LocationPoint)opening.Location).Point.IsAlmostEqualTo(new XYZ(105, 50, 3)));
                OpeningInfo recorded = OpeningsProjectInfoPersistence.Init(Doc, true).GetAllOpeningInfo().Single();
                // The record links the opening, the window and the link through their UniqueIds.
                Assert.Equal((opening.UniqueId, Window.UniqueId, Link.UniqueId), (recorded.openingUID, recorded.formOpeningFromUID, recorded.linkedInstancesUID));
                Assert.Equal(new[] { "None" }, Changes(screen));
            }
            finally
            {
                // Closing in finally keeps a failed assertion from leaving the modeless form open.
                screen.Close();
            }
        }

        [Fact]
        public void OpeningMovedByHandIsListedAsChangedAndTheMenusUndoPutsItBackAsRecorded()
        {
            string lastSymbol = null;
            OpeningInfo info = new OpeningInfo();
            // Inserting with the project's persistence records the opening at 105 before the test
            // moves it to 108.
            FamilyInstance opening = OpeningWinodwsSharedFile.InsertOpening(Doc, DocumentManager.GetAllDocumentsInformation(Doc), OpeningType, new NewTypeNaming("Opening", "-", "1"),
                ref lastSymbol, OpeningsProjectInfoPersistence.Init(Doc, true), Window, ref info);
            ((LocationPoint)opening.Location).Point = new XYZ(108, 50, 3);
            MODIFY2_TEST screen = Open(new ModlessInsertUpdate(CommandData));
            try
            {
                // The record says 105 while the instance sits at 108, so the row is listed as a
                // position change.
                Assert.Equal(new[] { "ChangePosition" }, Changes(screen));
                ((MenuCommandsController)screen.FormController).comparingNeededWithReal = false;

                Click(screen, "menuItemUndoChanges4DataTable");

                // Undo restores the recorded 105 rather than keeping the hand-moved 108.
                Assert.True(((LocationPoint)opening.Location).Point.IsAlmostEqualTo(new XYZ(105, 50, 3)));
                Assert.Equal(new[] { "None" }, Changes(screen));
            }
            finally
            {
                screen.Close();
            }
        }
    }
}
