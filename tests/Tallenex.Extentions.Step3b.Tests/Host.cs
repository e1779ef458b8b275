using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Tallenex.Extentions.Step3b.Tests
{
    /// <summary>
    /// A document on the host stand-in, open in front, with its own temp folder standing for the
    /// user's application data; picks still waiting are dropped afterwards.
    /// </summary>
    public abstract class Host : IDisposable
    {
        protected readonly string Root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ext3b-" + Guid.NewGuid().ToString("N"))).FullName;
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
