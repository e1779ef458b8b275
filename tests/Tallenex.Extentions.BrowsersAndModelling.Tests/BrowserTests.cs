/*
 * Runs the element browser and its grid commands on walls, windows, doors and spaces in a document
 * supplied by the Host base class. Each test selects elements, through SelectedWall or
 * UiDoc.Selection, then passes Browse an action on the open browser and, where a command opens
 * dialogs, a predicate that recognises and answers them. The assertions afterwards read parameter
 * values back from the elements. Answer builds those predicates and posts its answer once per
 * form. Some facts call the data reader and the DataSetUtilities row helpers directly, switching
 * the thread culture to de-DE and restoring it in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Tallenex.Revit.LE.Extentions.Common.Controls;
using Tallenex.Revit.LE.Extentions.Common.Controls.DataReader;
using Tallenex.Revit.LE.Extentions.Common.Controls.SortMark;
using Tallenex.Revit.LE.Extentions.Common.Controls.SwingDirection.Forms;
using Tallenex.Revit.LE.Extentions.Common.Forms;
using Tallenex.Revit.LE.Extentions.DrawDataTable;
using Tallenex.Revit.LE.Extentions.Forms;
using Xunit;

namespace Tallenex.Extentions.BrowsersAndModelling.Tests
{
    /// <summary>
    /// The element browser on the elements selected in the model, and its grid commands.
    /// </summary>
    public class BrowserTests : Host
    {
        /// <summary>
        /// The level at elevation 0, which is the name the browser is expected to show as the
        /// grouping node.
        /// </summary>
        private readonly Level _level;
        /// <summary>
        /// A wall type with one 0.5 structural layer, named Brick. The data reader test relies on
        /// this name.
        /// </summary>
        private readonly WallType _brick;

        public BrowserTests()
        {
            _level = new Level(Doc, "Level 0", 0);
            _brick = NewWallType("Brick", (0.5, MaterialFunctionAssignment.Structure));
        }

        private Wall SelectedWall(double y, string mark, string comments)
        {
            // The wall runs 10 feet along X at the given y. It is added to the current selection,
            // so successive calls build up the set the browser opens on.
            Wall wall = NewWall(_brick, _level, new XYZ(0, y, 0), new XYZ(10, y, 0));
            new Parameter(wall, "Mark", mark, null, BuiltInParameter.ALL_MODEL_MARK, Guid.Empty, false);
            new Parameter(wall, "Comments", comments);
            UiDoc.Selection.SetElementIds(UiDoc.Selection.GetElementIds().Concat(new[] { wall.Id }).ToList());
            return wall;
        }

        /// <summary>
        /// Returns one named column's values row by row. Convert.ToString turns null cell values
        /// into empty strings.
        /// </summary>
        private static string[] Column(ElementBrowserModify2 browser, string column)
            => browser.bidBrowser.dataGridView.Rows.Cast<DataGridViewRow>().Select(r => Convert.ToString(r.Cells[column].Value)).ToArray();

        /// <summary>A dialog of the type is handled once, after it is shown.</summary>
        private static Func<Form, bool> Answer<T>(Action<T> answer) where T : Form
            => f =>
            {
                // Forms of other types are not claimed. A form that was already answered is still
                // claimed but is not answered again, which the Tag marker tracks.
                if (!(f is T) || f.Tag != null)
                    return f is T;
                f.Tag = "answered";
                // BeginInvoke posts the answer to the form's message loop, so it runs after the
                // form is shown rather than inside this check.
                f.BeginInvoke((Action)(() => answer((T)f)));
                return true;
            };

        [Fact]
        public void TheBrowserShowsTheSelectedElementsGroupedByLevelWithTheirParameters()
        {
            // Both walls are on Level 0, so the root node has exactly one level group beneath it.
            SelectedWall(0, "W1", "north");
            SelectedWall(5, "W2", "south");
            string[] marks = null, groups = null;

            Browse(browser =>
            {
                marks = Column(browser, "Mark");
                groups = browser.bidBrowser.treeView.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
            });

            Assert.Equal(new[] { "W1", "W2" }, marks);
            Assert.Equal(new[] { "Level 0" }, groups);
        }

        [Fact]
        public void AnEditedCellIsWrittenBackToItsElement()
        {
            Wall wall = SelectedWall(0, "W1", "north");

            // Setting the grid cell is expected to write W9 back into the wall's Mark.
            Browse(browser => browser.bidBrowser.dataGridView.Rows[0].Cells["Mark"].Value = "W9");

            Assert.Equal("W9", wall.LookupParameter("Mark").AsString());
        }

        [Fact]
        public void OnlyTheElementsWritableParametersCanBeEdited()
        {
            Wall wall = SelectedWall(0, "W1", "north");
            // Volume is created with the last flag set, unlike Mark. The test expects its cell to
            // refuse editing.
            new Parameter(wall, "Volume", "12", null, BuiltInParameter.INVALID, Guid.Empty, true);
            bool markEditable = false, volumeEditable = true;

            Browse(browser =>
            {
                // Volume is not shown by default, so it is added to the chosen parameters and its
                // column is refreshed before any edit is tried.
                browser.AddToSelectedParameters("Volume");
                browser.RefreshDataLIGHT("Volume");
                DataGridView grid = browser.bidBrowser.dataGridView;
                grid.CurrentCell = grid.Rows[0].Cells["Mark"];
                // BeginEdit returns false for a read-only cell. EndEdit commits the Mark edit
                // before the current cell moves.
                markEditable = grid.BeginEdit(false) && grid.EndEdit();
                grid.CurrentCell = grid.Rows[0].Cells["Volume"];
                volumeEditable = grid.BeginEdit(false);
            });

            Assert.True(markEditable);
            Assert.False(volumeEditable);
        }

        [Fact]
        public void TheParametersChosenAreSavedAndShownAgainNextTime()
        {
            SelectedWall(0, "W1", "north");
            string[] comments = null;

            // The generic button opens the parameter chooser, and the answer ticks Comments in
            // addition to whatever is already ticked. The second Browse starts a new browser, so
            // seeing Comments there proves the choice was saved.
            Browse(browser => browser.bidBrowser.GenericButton.PerformClick(), Answer<SelectElementsForm>(form =>
            {
                foreach (System.Data.DataRow row in ((System.Data.DataTable)form.dgAvailable.DataSource).Rows)
                    row["Selected"] = (bool)row["Selected"] || Equals(row["Description"], "Comments");
                form.buttonOK.PerformClick();
            }));
            Browse(browser => comments = Column(browser, "Comments"));

            Assert.Equal(new[] { "north" }, comments);
        }

        [Fact]
        public void TheGridIsSortedByAColumnAndFilteredByTheSelectedValue()
        {
            // Marks are inserted as W2 then W1, so the sort visibly reorders them.
            SelectedWall(0, "W2", "north");
            SelectedWall(5, "W1", "south");
            string[] sorted = null, filtered = null, unfiltered = null;

            Browse(browser =>
            {
                browser.bidBrowser.SortDataGridView(new List<string> { "Mark" });
                sorted = Column(browser, "Mark");
                // After sorting, row 1 holds W2, which the filter by selected data then keeps.
                SelectCells(browser, "Mark", 1);
                MenuItem(browser, "menuItemFilterBySelectedData").PerformClick();
                filtered = Column(browser, "Mark");
                MenuItem(browser, "menuItemRemoveFilter").PerformClick();
                unfiltered = Column(browser, "Mark");
            });

            Assert.Equal(new[] { "W1", "W2" }, sorted);
            Assert.Equal(new[] { "W2" }, filtered);
            // Removing the filter brings both rows back.
            Assert.Equal(2, unfiltered.Length);
        }

        [Fact]
        public void CopyValueWritesAHiddenColumnsValuesIntoTheSelectedParameterOfTheCategory()
        {
            Wall a = SelectedWall(0, "W1", "north"), b = SelectedWall(5, "W2", "south");

            Browse(browser =>
            {
                // Comments is added and then hidden. The copy command is expected to write the
                // hidden column's values into Mark, so each wall's Mark becomes its comment.
                browser.AddToSelectedParameters("Comments");
                browser.RefreshDataLIGHT("Comments");
                TreeView tree = browser.bidBrowser.treeView;
                tree.SelectedNode = tree.Nodes[0];
                tree.SelectedNode = tree.Nodes[0].Nodes[0];
                browser.bidBrowser.dataGridView.Columns["Comments"].Visible = false;
                SelectCells(browser, "Mark", 0);
                MenuItem(browser, "menuItemCopyValue").PerformClick();
            }, Answer<FormShowData>(form =>
            {
                // In the dialog, only the row naming Comments is selected.
                foreach (DataGridViewRow row in form.dataGrid.Rows)
                    row.Selected = Equals(row.Cells[0].Value, "Comments");
                form.buttonOK.PerformClick();
            }));

            Assert.Equal(("north", "south"), (a.LookupParameter("Mark").AsString(), b.LookupParameter("Mark").AsString()));
        }

        [Fact]
        public void CopyHostMarkWritesEachWindowTheMarkOfItsWall()
        {
            Wall a = SelectedWall(0, "W1", ""), b = SelectedWall(5, "W2", "");
            FamilySymbol type = NewSymbol("Window", "W", BuiltInCategory.OST_Windows);
            FamilyInstance[] windows = { Window(type, a), Window(type, b) };
            // The selection is replaced by the two windows, so the browser lists only them.
            UiDoc.Selection.SetElementIds(windows.Select(w => w.Id).ToList());

            Browse(browser =>
            {
                // Both rows are selected. Each window should receive the Mark of the wall that
                // hosts it.
                SelectCells(browser, "Mark", 0, 1);
                MenuItem(browser, "menuItemCopyHostElementMark").PerformClick();
            });

            Assert.Equal(("W1", "W2"), (windows[0].LookupParameter("Mark").AsString(), windows[1].LookupParameter("Mark").AsString()));
        }

        private FamilyInstance Window(FamilySymbol type, Wall host)
        {
            // The window sits at x=5 on its host wall's line, with y taken from the wall's start,
            // 3 feet up. Its built-in Mark is empty for the command to fill.
            FamilyInstance window = new FamilyInstance(Doc, "Window", BuiltInCategory.OST_Windows) { LevelId = _level.Id, Host = host, Location = new LocationPoint(new XYZ(5, ((LocationCurve)host.Location).Curve.GetEndPoint(0).Y, 3)) };
            window.ChangeTypeId(type.Id);
            new Parameter(window, "Mark", "", null, BuiltInParameter.ALL_MODEL_MARK, Guid.Empty, false);
            return window;
        }

        [Fact]
        public void SetZoneMovesTheSelectedSpacesIntoANewZoneAndDeletesTheZoneLeftEmpty()
        {
            Phase phase = new Phase(Doc, "New Construction");
            Zone old = new Zone(Doc, "Old");
            Space[] spaces = { NewSpace("1", phase), NewSpace("2", phase) };
            SpaceSet first = new SpaceSet();
            first.Insert(spaces[0]);
            // Space 1 starts in the Old zone, and space 2 is in no zone.
            old.AddSpaces(first);
            UiDoc.Selection.SetElementIds(spaces.Select(s => s.Id).ToList());

            Browse(browser =>
            {
                SelectCells(browser, "Mark", 0, 1);
                // The zone handler is called directly rather than through a menu item.
                browser.menuItemSetZone_Click(null, EventArgs.Empty);
            }, f => Answer<FormListSelector>(form =>
            {
                // The last list entry is chosen, and the name prompt that follows is answered with
                // East.
                form.listItems.SelectedIndex = form.listItems.Items.Count - 1;
                form.buttonOK.PerformClick();
            })(f) || Answer<FormGetValue>(form =>
            {
                form.tbValue.Text = "East";
                form.buttonOK.PerformClick();
            })(f));

            // Both spaces end up in the new zone East. Old, left with no spaces, is expected to be
            // deleted.
            Assert.Equal(new[] { "East", "East" }, spaces.Select(s => s.Zone?.Name));
            Assert.Null(Doc.GetElement(old.Id));
        }

        private Space NewSpace(string number, Phase phase)
        {
            // Phase and Mark are built-in parameters. Mark equals the space number, which is the
            // column the tests select on.
            Space space = new Space(Doc, "Office " + number) { LevelId = _level.Id, Number = number };
            new Parameter(space, "Phase", phase.Id, null, BuiltInParameter.ROOM_PHASE, Guid.Empty, false);
            new Parameter(space, "Mark", number, null, BuiltInParameter.ALL_MODEL_MARK, Guid.Empty, false);
            return space;
        }

        [Fact]
        public void TheGroupingChosenInTheFilterFormRegroupsTheTree()
        {
            SelectedWall(0, "W1", "");
            SelectedWall(5, "W2", "");
            string[] groups = null;

            Browse(browser =>
            {
                browser.bidBrowser.buttonConfigureGrouping.PerformClick();
                groups = browser.bidBrowser.treeView.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
            }, Answer<FormConfgirueFilterModify2>(form =>
            {
                ListView fields = form.elementFilter.listViewFields;
                // Grouping by Mark is ticked and Level is unticked, so the tree's first level of
                // nodes becomes the marks W1 and W2.
                fields.Items.Cast<ListViewItem>().Single(i => (string)i.Tag == "Mark").Checked = true;
                fields.Items.Cast<ListViewItem>().Single(i => (string)i.Tag == "Level").Checked = false;
                // The OK button is found by name among all nested controls.
                Windows.AllControls(form).OfType<Button>().Single(b => b.Name == "buttonOK").PerformClick();
            }));

            Assert.Equal(new[] { "W1", "W2" }, groups);
        }

        [Fact]
        public void DrawTableWritesTheGridsHeaderRowsAndTotalsAsTextsInTheActiveView()
        {
            // A standalone grid with no placeholder row for new entries. Its Length cells hold 10
            // and 5.
            DataGridView grid = new DataGridView { AllowUserToAddRows = false };
            grid.Columns.Add("Mark", "Mark");
            grid.Columns.Add("Length", "Length");
            grid.Rows.Add("W1", "10");
            grid.Rows.Add("W2", "5");

            using (new Windows(Answer<TableDataFormatForm>(form =>
            {
                // Item 1 of the totals list is ticked. The last text expected is the total 10 + 5
                // = 15.
                form.listTotals.SetItemChecked(1, true);
                form.buttonOK.PerformClick();
            })))
                Revit.LE.Extentions.BidInterface.BidInterface.DrawTable(grid, CommandData, "Walls");

            List<TextNote> texts = new FilteredElementCollector(Doc).OfClass(typeof(TextNote)).Cast<TextNote>().ToList();
            // The texts are expected in this order: header, each row, then the total.
            Assert.Equal(new[] { "Mark", "Length", "W1", "10", "W2", "5", "15" }, texts.Select(t => t.Text));
            Assert.All(texts, t => Assert.Equal(Doc.ActiveView.Id, t.OwnerViewId));
        }

        [Fact]
        public void CalculateAreasWritesTheOpeningsWidthTimesHeight()
        {
            FamilySymbol type = NewSymbol("Window", "3x2", BuiltInCategory.OST_Windows);
            // The type is 3 wide and 2 high, so the command should write 3 × 2 = 6 into the
            // instance's Opening Area.
            new Parameter(type, "Width", 3.0, null, BuiltInParameter.GENERIC_WIDTH, Guid.Empty, false);
            new Parameter(type, "Height", 2.0, null, BuiltInParameter.GENERIC_HEIGHT, Guid.Empty, false);
            FamilyInstance window = new FamilyInstance(Doc, "Window", BuiltInCategory.OST_Windows) { LevelId = _level.Id, Location = new LocationPoint(new XYZ(5, 0, 3)) };
            window.ChangeTypeId(type.Id);
            new Parameter(window, "Mark", "O1", null, BuiltInParameter.ALL_MODEL_MARK, Guid.Empty, false);
            // Opening Area is an area parameter that starts at 0 and is the target cell the
            // command fills.
            new Parameter(window, "Opening Area", 0.0, SpecTypeId.Area, BuiltInParameter.INVALID, Guid.Empty, false);
            UiDoc.Selection.SetElementIds(new[] { window.Id });

            Browse(browser =>
            {
                browser.AddToSelectedParameters("Opening Area");
                browser.RefreshDataLIGHT("Opening Area");
                TreeView tree = browser.bidBrowser.treeView;
                tree.SelectedNode = tree.Nodes[0];
                tree.SelectedNode = tree.Nodes[0].Nodes[0];
                SelectCells(browser, "Opening Area", 0);
                MenuItem(browser, "menuItemCalculateAreas").PerformClick();
            });

            Assert.Equal(6.0, window.LookupParameter("Opening Area").AsDouble(), 9);
        }

        [Fact]
        public void CalculateCoordinatesWritesEachWallsStartPointInMillimetres()
        {
            // The walls start at y = 0 and 5 feet. 5 × 304.8 = 1524 mm, written as x; y; z into
            // the selected Mark column.
            Wall a = SelectedWall(0, "W1", ""), b = SelectedWall(5, "W2", "");

            Browse(browser =>
            {
                SelectCells(browser, "Mark", 0);
                MenuItem(browser, "menuItemCalculateCoordinatesProjectByStartPoint").PerformClick();
            });

            Assert.Equal(("0; 0; 0", "0; 1524; 0"), (a.LookupParameter("Mark").AsString(), b.LookupParameter("Mark").AsString()));
        }

        [Fact]
        public void SortMarkNumbersTheCategoryByPositionWithANewConfiguration()
        {
            // Wall a is at y=5 and b at y=0. Numbering by position is expected to give b 1 and a
            // 2.
            Wall a = SelectedWall(5, "x", ""), b = SelectedWall(0, "y", "");

            Browse(browser =>
            {
                SelectCells(browser, "Mark", 0);
                MenuItem(browser, "menuItemSortMark").PerformClick();
            }, f => Answer<FormSortMark>(form =>
            {
                // The first configuration is picked and New is pressed. The test expects a name
                // prompt, which is answered with "By position".
                form.comboBoxConfigurations.SelectedIndex = 0;
                form.buttonNew.PerformClick();
                form.buttonOK.PerformClick();
            })(f) || Answer<FormGetValue>(form =>
            {
                form.tbValue.Text = "By position";
                form.buttonOK.PerformClick();
            })(f));

            Assert.Equal(("2", "1"), (a.LookupParameter("Mark").AsString(), b.LookupParameter("Mark").AsString()));
        }

        [Fact]
        public void SwingDirectionMarksEachDoorBySideItOpensTo()
        {
            FamilySymbol type = NewSymbol("Door", "D", BuiltInCategory.OST_Doors);
            FamilyInstance left = Door(type, 2), right = Door(type, 6);
            // Only the right-hand door is hand-flipped, so it opens to the other side and is
            // expected to get R while the left one gets L.
            right.flipHand();
            UiDoc.Selection.SetElementIds(new[] { left.Id, right.Id });

            Browse(browser =>
            {
                SelectCells(browser, "Mark", 0);
                MenuItem(browser, "menuItemSetSwingDirection").PerformClick();
            }, Answer<FormSDConfig>(form =>
            {
                form.textBoxMarkLeft.Text = "L";
                form.textBoxMarkRight.Text = "R";
                form.buttonOK.PerformClick();
            }));

            Assert.Equal(("L", "R"), (left.LookupParameter("Mark").AsString(), right.LookupParameter("Mark").AsString()));
        }

        private FamilyInstance Door(FamilySymbol type, double x)
        {
            // A door at (x,0,0) on Level 0, with an empty built-in Mark.
            FamilyInstance door = new FamilyInstance(Doc, "Door", BuiltInCategory.OST_Doors) { LevelId = _level.Id, Location = new LocationPoint(new XYZ(x, 0, 0)) };
            door.ChangeTypeId(type.Id);
            new Parameter(door, "Mark", "", null, BuiltInParameter.ALL_MODEL_MARK, Guid.Empty, false);
            return door;
        }

        [Fact]
        public void TheDataReaderCreatesTheTablesParametersAndWritesEachElementTheRowOfItsType()
        {
            Wall a = SelectedWall(0, "W1", ""), b = SelectedWall(5, "W2", "");
            string file = Path.Combine(Root, "walls.txt");
            // Header cells read name##kind, and rows are keyed by type name. Both walls are Brick,
            // so both get EI60, and the Concrete row matches nothing.
            File.WriteAllLines(file, new[] { "Type##other,FireRating##other", "Concrete,EI120", "Brick,EI60" });
            GeneralParameterCreatorForm form = new GeneralParameterCreatorForm(CommandData, "Data", new List<Element> { a, b });
            form.dataReader.InitialFilePath = file;

            // The form answers itself by clicking OK once it is shown, after which ShowDialog
            // returns OK.
            using (new Windows(Answer<GeneralParameterCreatorForm>(f => f.buttonOK.PerformClick())))
                Assert.Equal(DialogResult.OK, form.ShowDialog());

            Assert.Equal(("EI60", "EI60"), (a.LookupParameter("FireRating").AsString(), b.LookupParameter("FireRating").AsString()));
        }

        [Fact]
        public void TheDataReaderKeepsARowWhoseNumberCellIsEmpty()
        {
            string file = Path.Combine(Root, "counts.txt");
            // Row B has an empty Count. The Number column must keep that row with DBNull instead
            // of dropping it.
            File.WriteAllLines(file, new[] { "Type##other,Count##Number", "A,2.5", "B," });

            System.Data.DataTable table = new DataReaderData(file).ToDataTable(Doc);

            Assert.Equal(new object[] { 2.5, DBNull.Value }, table.Rows.Cast<System.Data.DataRow>().Select(r => r["Count"]).ToArray());
        }

        [Fact]
        public void TheDataReaderSavesNumbersWithAPointUnderACommaCulture()
        {
            string file = Path.Combine(Root, "counts.txt");
            File.WriteAllLines(file, new[] { "Type##other,Count##Number", "A,2.5" });
            System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // Under de-DE the decimal separator is a comma, yet the saved line must still read
            // 2.5. The culture is restored in finally so later tests on this thread are
            // unaffected.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                DataReaderData data = new DataReaderData(file);
                data.SaveToFile(data.ToDataTable(Doc), file);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }

            Assert.Equal("A,2.5", File.ReadAllLines(file).Last());
        }

        [Fact]
        public void TheDataReaderSavesAUnitColumnInTheUnitOfItsHeader()
        {
            string file = Path.Combine(Root, "widths.txt");
            // Width is a length in metres, as its header says. Loading and then saving must give
            // back 0.5 in those metres.
            File.WriteAllLines(file, new[] { "Type##other,Width##Length##Meters", "A,0.5" });

            DataReaderData data = new DataReaderData(file);
            data.SaveToFile(data.ToDataTable(Doc), file);

            Assert.Equal("A,0.5", File.ReadAllLines(file).Last());
        }

        [Fact]
        public void CreateAssemblyOnOneRowAssemblesOnlyThatRowsWindowWithItsWall()
        {
            Wall a = SelectedWall(0, "W1", ""), b = SelectedWall(5, "W2", "");
            FamilySymbol type = NewSymbol("Window", "W", BuiltInCategory.OST_Windows);
            FamilyInstance[] windows = { Window(type, a), Window(type, b) };
            // Each window gets a Host Id parameter holding its wall's id, with the last flag set.
            foreach (FamilyInstance window in windows)
                new Parameter(window, "Host Id", window.Host.Id, null, BuiltInParameter.HOST_ID_PARAM, Guid.Empty, true);
            UiDoc.Selection.SetElementIds(windows.Select(w => w.Id).ToList());

            Browse(browser =>
            {
                // Only the first row is selected, so only that row's window and its wall should be
                // assembled.
                SelectCells(browser, "Mark", 0);
                // The rows' host fields, as the filter's Host group loads them.
                foreach (DataGridViewRow row in browser.bidBrowser.dataGridView.Rows)
                    ((Tallenex.Revit.LE.Extentions.Common.ElementInfoCS)row.Cells["AGAElementHid"].Value).InitializeGroups(null, Tallenex.Revit.LE.Extentions.Common.ElementInfoCS.ElementFieldGroups.Host);
                browser.bidBrowser.menuItemCreateAssembly_Click(null, EventArgs.Empty);
            }, Answer<SelectParameterListForm2>(form =>
            {
                // Mark is chosen in the parameter list before OK.
                form.listParameters.SelectedItem = "Mark";
                form.buttonOK.PerformClick();
            }));

            AssemblyInstance assembly = new FilteredElementCollector(Doc).OfClass(typeof(AssemblyInstance)).Cast<AssemblyInstance>().Single();
            // Two members are expected: one window and its wall. Exactly one of the windows is
            // among them.
            Assert.Equal(2, assembly.GetMemberIds().Count);
            Assert.Single(windows, w => assembly.GetMemberIds().Contains(w.Id));
        }

        [Fact]
        public void ARowFilterOnANumberFindsItsRowUnderACommaCulture()
        {
            System.Data.DataTable table = new System.Data.DataTable();
            table.Columns.Add("Count", typeof(double));
            // The rows hold 2.5 and 3.0. Under de-DE, the filter string must still select exactly
            // the 2.5 row.
            table.Rows.Add(2.5);
            table.Rows.Add(3.0);
            System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                System.Data.DataRow[] found = table.Select(Tallenex.Revit.LE.Extentions.Utilities.DataSetUtilities.GetString4RowFilter("Count", 2.5));

                Assert.Equal(new object[] { 2.5 }, found.Select(r => r["Count"]).ToArray());
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void MovingARowThatTheTargetRefusesKeepsItInTheSource()
        {
            System.Data.DataTable from = new System.Data.DataTable("Normal");
            from.Columns.Add("Name", typeof(string));
            System.Data.DataRow row = from.Rows.Add("A");
            System.Data.DataTable to = from.Clone();
            to.TableName = "Selected";
            // Name is the target's primary key, and the target already holds A, so the moved row
            // cannot be added there and must stay in the source.
            to.PrimaryKey = new[] { to.Columns["Name"] };
            to.Rows.Add("A");

            Tallenex.Revit.LE.Extentions.Utilities.DataSetUtilities.MoveDataRow(ref row, ref to);

            Assert.Equal(new object[] { "A" }, from.Rows.Cast<System.Data.DataRow>().Select(r => r["Name"]).ToArray());
        }

        [Fact]
        public void TheGridsGravityPointIsInsertedForAnElementOfTheOpenDocument()
        {
            // A 2-foot cube from the origin has its centre at (1,1,1), where the marker instance
            // is expected.
            Solid block = ModellingTests.Block(XYZ.Zero, new XYZ(2, 2, 2));
            FamilyInstance column = new FamilyInstance(Doc, "Column", BuiltInCategory.OST_GenericModel) { LevelId = _level.Id };
            column.SetGeometry(block);
            new Parameter(column, "Mark", "C1", null, BuiltInParameter.ALL_MODEL_MARK, Guid.Empty, false);
            // The marker type is picked in the browser form by its name ending in std.
            FamilySymbol marker = NewSymbol("M_Gravity_Center", "std", BuiltInCategory.OST_GenericModel);
            UiDoc.Selection.SetElementIds(new[] { column.Id });

            Browse(browser =>
            {
                SelectCells(browser, "Mark", 0);
                MenuItem(browser, "menuItemInsertGravityPoint").PerformClick();
            }, Answer<CategoryBrowserForm>(f => { f.listViewTypes.Items.Cast<ListViewItem>().Single(i => i.Text.EndsWith("std")).Selected = true; f.buttonOk.PerformClick(); }));

            FamilyInstance point = new FilteredElementCollector(Doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Single(f => f.Symbol == marker);
            Assert.True(((LocationPoint)point.Location).Point.IsAlmostEqualTo(new XYZ(1, 1, 1)));
        }

        [Fact]
        public void SetZoneListsANewZoneNamedLikeAnotherZone()
        {
            Phase phase = new Phase(Doc, "New Construction");
            Zone east = new Zone(Doc, "East"), old = new Zone(Doc, "Old");
            Space[] spaces = { NewSpace("1", phase), NewSpace("2", phase) };
            SpaceSet first = new SpaceSet(), second = new SpaceSet();
            first.Insert(spaces[0]);
            second.Insert(spaces[1]);
            // East already holds space 1, and Old holds space 2.
            east.AddSpaces(first);
            old.AddSpaces(second);
            UiDoc.Selection.SetElementIds(spaces.Select(s => s.Id).ToList());
            string[] listed = null;

            Browse(browser =>
            {
                // Only space 2's row is selected, found by its Mark rather than by assuming the
                // row order.
                SelectCells(browser, "Mark", Array.IndexOf(Column(browser, "Mark"), "2"));
                browser.menuItemSetZone_Click(null, EventArgs.Empty);
                listed = browser.Zones.Select(z => z.Name).ToArray();
            }, f => Answer<FormListSelector>(form =>
            {
                form.listItems.SelectedIndex = form.listItems.Items.Count - 1;
                form.buttonOK.PerformClick();
            })(f) || Answer<FormGetValue>(form =>
            {
                form.tbValue.Text = "East";
                form.buttonOK.PerformClick();
            })(f));

            // Typing East again is expected to create a second zone with that name rather than
            // reuse the existing one. Old, now empty, is deleted, and the browser lists both zones
            // named East.
            Assert.NotSame(east, spaces[1].Zone);
            Assert.Equal("East", spaces[1].Zone?.Name);
            Assert.Null(Doc.GetElement(old.Id));
            Assert.Equal(new[] { "East", "East" }, listed);
        }

        [Fact]
        public void SortMarkTakesTheLevelNumberBeforeASpacedHyphen()
        {
            // The level name carries 3 before a spaced hyphen, so 3 is expected as the door's
            // level number.
            Level level = new Level(Doc, "Level 3 - Ground", 0);
            FamilyInstance door = new FamilyInstance(Doc, "Door", BuiltInCategory.OST_Doors) { LevelId = level.Id, Location = new LocationPoint(XYZ.Zero) };
            Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.Config.SMConfig config = new Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.Config.SMConfig();

            object number = new Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.Controllers.SMParameterReader(new List<Element> { door })
                .GetParameterValueAsDBValue(door, config.PredefinedParameters.ParameterLevelNumber, config, new List<Document>());

            Assert.Equal(3, number);
        }
    }
}
