using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Tallenex.SmartBrowser.Handlers.Tests
{
    /// <summary>
    /// A document on the host stand-in (a family document when its name ends in .rfa), open in
    /// front, with its own temp folder standing for the user's application data.
    /// </summary>
    public abstract class Host : IDisposable
    {
        protected readonly string Root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "sb2-" + Guid.NewGuid().ToString("N"))).FullName;
        protected Document Doc;
        protected ExternalCommandData CommandData;

        /// <summary>The add-in's package, read beside its assembly (the build folder also gets 046's).</summary>
        public const string Package = "<Package VersionMinor=\"0\" VersionBuild=\"0\"><Definition Id=\"SB\" Owner=\"Tallenex\" Solution=\"Revit\" Name=\"Smart Browser\" VersionMajor=\"14\" ComponentIds=\"LC\" />"
            + "<Parameters><Parameter Key=\"InstallationType\" Value=\"Paid\" /><Parameter Key=\"LicenseType\" Value=\"CommercialOrdinary\" /></Parameters>"
            + "<Components><Component VersionMinor=\"0\" VersionBuild=\"0\"><Definition Id=\"LC\" Name=\"Smart Browser\" VersionMajor=\"14\" /><Parameters /></Component></Components></Package>";

        protected Host(string documentName)
        {
            File.WriteAllText(Path.Combine(Path.GetDirectoryName(typeof(Host).Assembly.Location), "Package.dtx"), Package);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "appdata"));
            Doc = new Document(new Autodesk.Revit.ApplicationServices.Application(), Path.Combine(Root, documentName));
            CommandData = new ExternalCommandData(new UIApplication(Doc.Application) { ActiveUIDocument = new UIDocument(Doc) });
        }

        public void Dispose() => Directory.Delete(Root, true);

        /// <summary>A file in the test's folder with the lines given.</summary>
        protected string Write(string name, params string[] lines)
        {
            string path = Path.Combine(Root, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, lines);
            return path;
        }

        /// <summary>
        /// Runs the handler; the first time a window of type T is shown, the action runs on it
        /// (outside the timer's tick, so the message boxes it opens are answered with answers).
        /// </summary>
        protected Result Run<T>(Func<ExternalCommandData, Result> handler, Action<T> act, params string[] answers) where T : Form
        {
            Exception error = null;
            bool started = false;
            Result result;
            using (Windows windows = new Windows(f =>
            {
                if (!(f is T form))
                    return false;
                if (!started)
                {
                    started = true;
                    form.BeginInvoke((Action)(() =>
                    {
                        try { act(form); }
                        catch (Exception e) { error = e; form.Close(); }
                    }));
                }
                return true;
            }, answers))
            {
                result = handler(CommandData);
                Seen = windows.Seen;
            }
            if (error != null)
                throw new Exception("In " + typeof(T).Name, error);
            return result;
        }

        protected List<string> Seen;

        /// <summary>The text of a message box (null for other windows).</summary>
        protected static string MessageText(Form form)
            => form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(form) as string;

        /// <summary>Clicks the window's button of the text.</summary>
        protected static void Click(Form form, string button) => Windows.AllControls(form).OfType<Button>().First(b => b.Text == button).PerformClick();

        /// <summary>Answers a folder browser (true) with the folder.</summary>
        protected static bool ChooseFolder(Form form, string folder)
        {
            // Mono's dialog window: its owner keeps the path chosen.
            FolderBrowserDialog dialog = form.GetType().GetField("owner", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(form) as FolderBrowserDialog;
            if (dialog == null)
                return false;
            typeof(FolderBrowserDialog).GetField("selectedPath", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(dialog, folder);
            Click(form, "OK");
            return true;
        }

        protected static T Control<T>(Form form, string name) where T : System.Windows.Forms.Control
            => Windows.AllControls(form).OfType<T>().First(c => c.Name == name);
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

        public void Dispose() => _timer.Dispose();
    }
}
