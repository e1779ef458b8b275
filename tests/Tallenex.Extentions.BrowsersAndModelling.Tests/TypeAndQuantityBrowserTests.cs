/*
 * Tests three commands on a document holding two chair types, a desk type in the same furniture
 * category and a door type in another category: replacing the type of selected instances, the
 * project family browser, and quantity analysis. Tests that open a dialog wrap the command call in
 * a Windows scope. The lambda given to Answer reads what the form offers, picks an answer and
 * clicks a button. The test then asserts both the captured values and the document state
 * afterwards. The window and curtain-wall tests skip the dialog and drive
 * CategoryBrowserController directly, after initializing it against a Form that is disposed right
 * after the call.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Revit.LE.Extentions.BID.AnalyzeQuantities;
using Tallenex.Revit.LE.Extentions.BID.FamilyBrowser;
using Tallenex.Revit.LE.Extentions.BID.ReplaceType;
using Tallenex.Revit.LE.Extentions.Forms;
using Xunit;

namespace Tallenex.Extentions.BrowsersAndModelling.Tests
{
    /// <summary>
    /// Replacing the type of the selected instances, the project's family browser and the
    /// quantities of the selection's categories.
    /// </summary>
    public class TypeAndQuantityBrowserTests : Host
    {
        /// <summary>
        /// A and B share the Chair family, and C is a second furniture family. D is the only type
        /// outside furniture, so any list or count that includes it shows that the category of the
        /// selection was not used as a filter.
        /// </summary>
        private readonly FamilySymbol _chairA, _chairB, _desk, _door;

        public TypeAndQuantityBrowserTests()
        {
            Family chair = new Family(Doc, "Chair", BuiltInCategory.OST_Furniture);
            _chairA = new FamilySymbol(chair, "A");
            _chairB = new FamilySymbol(chair, "B");
            _desk = new FamilySymbol(new Family(Doc, "Desk", BuiltInCategory.OST_Furniture), "C");
            _door = new FamilySymbol(new Family(Doc, "Door", BuiltInCategory.OST_Doors), "D");
        }

        /// <summary>
        /// Reads the type rows in the order the form shows them, as the "Family : Type" texts that
        /// the assertions compare against.
        /// </summary>
        private static string[] Types(CategoryBrowserForm form)
            => form.listViewTypes.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();

        /// <summary>
        /// Single throws if the type is listed zero times or more than once, so a missing or
        /// duplicated entry fails the test here rather than at a later assertion.
        /// </summary>
        private static void Choose(CategoryBrowserForm form, string type)
            => form.listViewTypes.Items.Cast<ListViewItem>().Single(i => i.Text == type).Selected = true;

        [Fact]
        public void ReplaceTypeGivesTheSelectedInstancesTheTypeChosenAmongTheirCategorysTypes()
        {
            // Two instances of the same type, so the replacement has to reach every selected
            // element and not only the first.
            FamilyInstance one = NewInstance(_chairA, XYZ.Zero), two = NewInstance(_chairA, new XYZ(2, 0, 0));
            UiDoc.Selection.SetElementIds(new[] { one.Id, two.Id });
            string[] offered = null;
            Result result;

            // The offered list is captured before the choice and the OK click, so it can still be
            // checked after the form has closed.
            using (new Windows(Answer<CategoryBrowserForm>(f => { offered = Types(f); Choose(f, "Chair : B"); f.buttonOk.PerformClick(); })))
                result = ReplaceType.ReplaceTypeForSelection(CommandData);

            Assert.Equal(Result.Succeeded, result);
            // Both furniture families are offered but the door type is not, so only the categories
            // of the selection are listed.
            Assert.Equal(new[] { "Chair : A", "Chair : B", "Desk : C" }, offered);
            Assert.Equal(new[] { _chairB.Id, _chairB.Id }, new[] { one.GetTypeId(), two.GetTypeId() });
        }

        [Fact]
        public void ReplaceTypeRefusesASelectionHoldingOtherElementsThanFamilyInstances()
        {
            FamilyInstance chair = NewInstance(_chairA, XYZ.Zero);
            Level level = new Level(Doc, "Level 0", 0);
            // The level puts an element that is not a FamilyInstance into the selection.
            UiDoc.Selection.SetElementIds(new[] { chair.Id, level.Id });
            Windows windows;
            Result result;

            // No answer is registered, so the scope only records what appears: one window, a
            // Cancelled result, and a chair that still has type A.
            using (windows = new Windows())
                result = ReplaceType.ReplaceTypeForSelection(CommandData);

            Assert.Equal(Result.Cancelled, result);
            Assert.Single(windows.Seen);
            Assert.Equal(_chairA.Id, chair.GetTypeId());
        }

        [Fact]
        public void AWindowReplacedByAnUnhostedTypeIsPlacedFreeWhereItStoodAndTheOldOneIsRemoved()
        {
            Level level = new Level(Doc, "Level 0", 0);
            Wall wall = NewWall(NewWallType("Generic", (0.5, MaterialFunctionAssignment.Structure)), level, XYZ.Zero, new XYZ(10, 0, 0));
            FamilySymbol hosted = NewSymbol("Window", "W", BuiltInCategory.OST_Windows), free = NewSymbol("Free window", "F", BuiltInCategory.OST_Windows);
            // The hosted type gets wall hosting behaviour and the free type gets none, so the
            // replacement has to move the window from a wall-hosted family to an unhosted one.
            new Parameter(hosted.Family, "Host", (int)FamilyHostingBehavior.Wall, null, BuiltInParameter.FAMILY_HOSTING_BEHAVIOR, Guid.Empty, false);
            new Parameter(free.Family, "Host", (int)FamilyHostingBehavior.None, null, BuiltInParameter.FAMILY_HOSTING_BEHAVIOR, Guid.Empty, false);
            FamilyInstance window = NewInstance(hosted, new XYZ(5, 0, 3));
            window.Host = wall;
            CategoryBrowserController controller = new CategoryBrowserController();

            using (Form form = new Form())
            {
                // The controller receives the window's integer id as its element list.
                controller.Initialize(CommandData, null, new System.Collections.Generic.List<int> { window.Id.IntegerValue }, form);
                controller.replaceWithWindowNewDimension(free.Id);
            }

            // Single fails if more than one instance remains, so this also proves the old hosted
            // window was deleted and not kept beside the new one.
            FamilyInstance placed = new FilteredElementCollector(Doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Single();
            Assert.Equal(free.Id, placed.GetTypeId());
            // The new free window keeps the point (5,0,3) where the hosted one stood.
            Assert.True(((LocationPoint)placed.Location).Point.IsAlmostEqualTo(new XYZ(5, 0, 3)));
        }

        [Fact]
        public void ACurtainWallReplacedByAWindowOfTheExternalLayerIsHostedInTheFarthestParallelWall()
        {
            Level level = new Level(Doc, "Level 0", 0);
            WallType curtainType = NewWallType("Curtain"), layerType = NewWallType("Layer", (0.5, MaterialFunctionAssignment.Structure));
            curtainType.Kind = WallKind.Curtain;
            new Parameter(layerType, "Width", 0.5, null, BuiltInParameter.WALL_ATTR_WIDTH_PARAM, Guid.Empty, true);
            Wall curtain = NewWall(curtainType, level, XYZ.Zero, new XYZ(10, 0, 0));
            // The curtain wall's box spans Y from -4 to 4, so both layer walls at Y 1 and Y 3 lie
            // inside it. Its length 10, height 8 and base offset 0 are set as parameters below.
            curtain.SetBoundingBox(Box(0, -4, 0, 10, 4, 8));
            new Parameter(curtain, "Length", 10.0, null, BuiltInParameter.CURVE_ELEM_LENGTH, Guid.Empty, true);
            new Parameter(curtain, "Unconnected Height", 8.0, null, BuiltInParameter.WALL_USER_HEIGHT_PARAM, Guid.Empty, false);
            new Parameter(curtain, "Base Offset", 0.0, null, BuiltInParameter.WALL_BASE_OFFSET, Guid.Empty, false);
            // Two parallel layer walls run along the curtain wall, at distances 1 and 3. The
            // window is expected in the one at 3.
            NewWall(layerType, level, new XYZ(0, 1, 0), new XYZ(10, 1, 0));
            Wall far = NewWall(layerType, level, new XYZ(0, 3, 0), new XYZ(10, 3, 0));
            FamilySymbol window = NewSymbol("Window", "W", BuiltInCategory.OST_Windows);
            new Parameter(window.Family, "Host", (int)FamilyHostingBehavior.Wall, null, BuiltInParameter.FAMILY_HOSTING_BEHAVIOR, Guid.Empty, false);
            // The window type carries external_layer = 0, and the replacement call passes true.
            new Parameter(window, "external_layer", 0);
            CategoryBrowserController controller = new CategoryBrowserController();

            using (Form form = new Form())
            {
                controller.Initialize(CommandData, null, new System.Collections.Generic.List<int> { curtain.Id.IntegerValue }, form);
                controller.replaceCurtainWallWithWindowsNewDimension(window.Id, true);
            }

            // Exactly one window replaces the curtain wall, and its host must be the farther wall.
            FamilyInstance placed = new FilteredElementCollector(Doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Single();
            Assert.Equal(far.Id, placed.Host.Id);
        }

        [Fact]
        public void AnAssemblyTypeIsNamedAfterAWindowWhoseSizesShowNoDecimals()
        {
            // The window type measures 3 by 2; the frame type is named 2x1 and measures 2 by 1.
            FamilySymbol window = NewSymbol("Window", "W", BuiltInCategory.OST_Windows), frame = NewSymbol("Frame", "2x1", BuiltInCategory.OST_Windows);
            foreach (FamilySymbol type in new[] { window, frame })
            {
                new Parameter(type, "Width", type == window ? 3.0 : 2.0, null, BuiltInParameter.GENERIC_WIDTH, Guid.Empty, false);
                new Parameter(type, "Height", type == window ? 2.0 : 1.0, null, BuiltInParameter.GENERIC_HEIGHT, Guid.Empty, false);
            }

            // CreateNewAssembly runs inside a transaction that the test opens and commits itself.
            using (Transaction t = new Transaction(Doc, "Assembly"))
            {
                t.Start();
                CategoryBrowserController.CreateNewAssembly(window, frame, Doc);
                t.Commit();
            }

            // A type named after the window's sizes is expected in the Frame family: 3.0 and 2.0
            // give "3x2", with no decimals.
            Assert.Contains("3x2", new FilteredElementCollector(Doc).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>().Where(f => f.Family.Id == frame.Family.Id).Select(f => f.Name));
        }

        [Fact]
        public void TheFamilyBrowserOffersTheTypesOfTheSelectedElementsCategories()
        {
            UiDoc.Selection.SetElementIds(new[] { NewInstance(_chairA, XYZ.Zero).Id });
            // The transaction is started before the call and must still be Started afterwards, so
            // the browser neither commits nor rolls back the caller's transaction.
            Transaction transaction = new Transaction(Doc, "Browser");
            transaction.Start();
            string[] offered = null;

            // Close is clicked instead of OK, so nothing is chosen and only the offered list is
            // checked.
            using (new Windows(Answer<CategoryBrowserForm>(f => { offered = Types(f); f.buttonClose.PerformClick(); })))
                ProjectFamilyBrowser.ShowProjectFamilyBrowser(CommandData, transaction);

            Assert.Equal(new[] { "Chair : A", "Chair : B", "Desk : C" }, offered);
            Assert.Equal(TransactionStatus.Started, transaction.GetStatus());
        }

        [Fact]
        public void QuantitiesCountTheInstancesOfTheSelectionsCategoriesByLevel()
        {
            Level ground = new Level(Doc, "Ground", 0), first = new Level(Doc, "First", 3);
            NewInstance(_chairA, XYZ.Zero).LevelId = ground.Id;
            NewInstance(_chairA, new XYZ(2, 0, 0)).LevelId = ground.Id;
            NewInstance(_desk, new XYZ(4, 0, 0)).LevelId = first.Id;
            NewInstance(_door, new XYZ(6, 0, 0)).LevelId = first.Id;
            // Only this chair B on First is selected; its furniture category decides which
            // instances are counted.
            FamilyInstance selected = NewInstance(_chairB, new XYZ(8, 0, 0));
            selected.LevelId = first.Id;
            UiDoc.Selection.SetElementIds(new[] { selected.Id });
            string[] groups = null;

            using (new Windows(Answer<FormAnalyseQuantities1>(f =>
            {
                groups = f.elementBrowser._dataTable.Rows.Cast<System.Data.DataRow>().Select(r => r["Level"] + " " + r["res_Quantity"]).ToArray();
                Windows.AllControls(f).OfType<Button>().Single(b => b.Name == "buttonCancel").PerformClick();
            })))
                new AnalyseQuantities1().Proceed(CommandData);

            // Ground holds the two A chairs. First holds the desk and chair B, while the door on
            // First is not counted. Rows come out with First before Ground.
            Assert.Equal(new[] { "First 2", "Ground 2" }, groups);
        }

        [Fact]
        public void QuantitiesMakeOneGroupWhenNoSavedGroupingFieldIsAColumn()
        {
            NewInstance(_chairA, XYZ.Zero);
            NewInstance(_desk, new XYZ(4, 0, 0));
            FamilyInstance selected = NewInstance(_chairB, new XYZ(8, 0, 0));
            UiDoc.Selection.SetElementIds(new[] { selected.Id });
            // The saved default grouping names the field "Gone" and the group "Common". The
            // expected single row shows that neither splits the quantities.
            Revit.LE.Extentions.Utilities.ApplicationData.SerializeXml(new Revit.LE.Extentions.Common.Controls.DataSerializations.ElementFilterSelected { Fields = new System.Collections.Generic.List<string> { "Gone" }, Groups = new System.Collections.Generic.List<string> { "Common" } }, "grouping_Default.xml");
            object[] quantities = null;

            using (new Windows(Answer<FormAnalyseQuantities1>(f =>
            {
                quantities = f.elementBrowser._dataTable.Rows.Cast<System.Data.DataRow>().Select(r => r["res_Quantity"]).ToArray();
                Windows.AllControls(f).OfType<Button>().Single(b => b.Name == "buttonCancel").PerformClick();
            })))
                new AnalyseQuantities1().Proceed(CommandData);

            // 3 = chair A, the desk and the selected chair B, all in one row.
            Assert.Equal(new object[] { 3 }, quantities);
        }
    }
}
