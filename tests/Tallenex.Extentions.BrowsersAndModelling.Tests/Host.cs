using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Revit.LE.Extentions.Common.Controls;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers;
using Tallenex.Revit.LE.Extentions.InsertElements.ByCategory;
using Xunit;

namespace Tallenex.Extentions.BrowsersAndModelling.Tests
{
    /// <summary>
    /// A document on the host stand-in, open in front, with its own temp folder standing for the
    /// user's application data; picks still waiting are dropped afterwards.
    /// </summary>
    public abstract class Host : IDisposable
    {
        protected readonly string Root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ext2-" + Guid.NewGuid().ToString("N"))).FullName;
        protected readonly Document Doc;
        protected readonly ExternalCommandData CommandData;
        protected readonly UIDocument UiDoc;

        protected Host()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "appdata"));
            Doc = new Document(new Autodesk.Revit.ApplicationServices.Application(), Path.Combine(Root, "Model.rvt"));
            UiDoc = new UIDocument(Doc);
            CommandData = new ExternalCommandData(new UIApplication(Doc.Application) { ActiveUIDocument = UiDoc });
        }

        public void Dispose()
        {
            Autodesk.Revit.UI.Selection.Selection.Picks.Clear();
            Directory.Delete(Root, true);
        }

        protected static void Pick(params object[] picks)
        {
            foreach (object pick in picks)
                Autodesk.Revit.UI.Selection.Selection.Picks.Enqueue(pick);
        }

        protected static BoundingBoxXYZ Box(double x0, double y0, double z0, double x1, double y1, double z1)
            => new BoundingBoxXYZ { Min = new XYZ(x0, y0, z0), Max = new XYZ(x1, y1, z1) };

        /// <summary>A straight wall of the type on the level.</summary>
        protected Wall NewWall(WallType type, Level level, XYZ start, XYZ end)
        {
            Wall wall = new Wall(Doc, "Wall") { LevelId = level.Id, Location = new LocationCurve(Line.CreateBound(start, end)) };
            wall.ChangeTypeId(type.Id);
            return wall;
        }

        protected WallType NewWallType(string name, params (double width, MaterialFunctionAssignment function)[] layers)
        {
            WallType type = new WallType(Doc, name);
            type.SetCompoundStructure(new CompoundStructure(layers.Select(l => new CompoundStructureLayer { Width = l.width, Function = l.function })));
            return type;
        }

        /// <summary>
        /// Opens the element browser with the grid commands on the selection, shows the tree's
        /// first group in the grid, runs the action on it (dialogs it opens go to dialogs) and
        /// closes the browser.
        /// </summary>
        protected void Browse(Action<ElementBrowserModify2> act, Func<Form, bool> dialogs = null)
        {
            Exception error = null;
            bool started = false;
            using (new Windows(f =>
            {
                InsertElements browser = f as InsertElements;
                if (browser == null)
                    return dialogs != null && dialogs(f);
                if (!started)
                {
                    // Run outside the timer's tick, so the dialogs the action opens are seen.
                    started = true;
                    browser.BeginInvoke((Action)(() =>
                    {
                        try
                        {
                            TreeView tree = browser.elementBrowser.bidBrowser.treeView;
                            tree.SelectedNode = tree.Nodes[0].Nodes[0];
                            act(browser.elementBrowser);
                        }
                        catch (Exception e)
                        {
                            error = e;
                        }
                        browser.Close();
                    }));
                }
                return true;
            }))
            {
                new InsertElements { FormController = new Modify2CommonCommandsCntroller { LibraryLocation = Root } }.ShowDialog(CommandData);
            }
            if (error != null)
                throw new Exception("In the browser", error);
            Assert.True(started, "The browser was not shown.");
        }

        /// <summary>
        /// Selects the cells of the column in the grid's rows given (by index).
        /// </summary>
        protected static void SelectCells(ElementBrowserModify2 browser, string column, params int[] rows)
        {
            DataGridView grid = browser.bidBrowser.dataGridView;
            grid.ClearSelection();
            grid.CurrentCell = grid.Rows[rows[0]].Cells[column];
            foreach (int row in rows)
                grid.Rows[row].Cells[column].Selected = true;
        }

        protected static ToolStripItem MenuItem(ElementBrowserModify2 browser, string name)
            => browser.bidBrowser.GridContextMenu.Items.Cast<ToolStripItem>().Single(i => i.Name == name);

        protected FamilySymbol NewSymbol(string family, string name, BuiltInCategory category)
        {
            return new FamilySymbol(new Family(Doc, family, category), name);
        }

        /// <summary>An instance of the type at the point.</summary>
        protected FamilyInstance NewInstance(FamilySymbol type, XYZ point)
        {
            FamilyInstance instance = new FamilyInstance(Doc, type.Family.Name, (BuiltInCategory)type.Category.Id.IntegerValue) { Location = new LocationPoint(point) };
            instance.ChangeTypeId(type.Id);
            return instance;
        }

        /// <summary>A window of the type is handled once, after it is shown.</summary>
        protected static Func<Form, bool> Answer<T>(Action<T> answer) where T : Form
            => f =>
            {
                if (!(f is T) || f.Tag != null)
                    return f is T;
                f.Tag = "answered";
                f.BeginInvoke((Action)(() => answer((T)f)));
                return true;
            };
    }

    /// <summary>
    /// Records every modal window the code opens ("caption: text") and closes it; message boxes
    /// are answered with the first of the answers given that they offer (else closed), other
    /// windows are left to handle when it says it dealt with them.
    /// </summary>
    public sealed class Windows : IDisposable
    {
        private readonly Timer _timer = new Timer { Interval = 100 };
        public readonly List<string> Seen = new List<string>();

        public Windows(Func<Form, bool> handle = null, params string[] answers)
        {
            _timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible).ToList())
                {
                    string text = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(form) as string;
                    Seen.Add(form.Text + ": " + (text ?? string.Join(" | ", form.Controls.Cast<Control>().Select(c => c.Text))));
                    Button answer = text == null ? null : AllControls(form).OfType<Button>().FirstOrDefault(b => answers.Contains(b.Text));
                    if (answer != null)
                        answer.PerformClick();
                    else if (handle == null || !handle(form))
                        form.Close();
                }
            };
            _timer.Start();
        }

        public static IEnumerable<Control> AllControls(Control control)
            => control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(AllControls(c)));

        public void Dispose()
        {
            _timer.Dispose();
        }
    }
}
