// The stand-in for the CAD host, as a console program: it starts an add-in from its manifest,
// prints the ribbon the add-in made, runs the buttons named on the command line and shuts down.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using Forms = System.Windows.Forms;

namespace RevitHost
{
    static class Program
    {
        /// <summary>The folders of the loaded add-ins, where their own references are looked for.</summary>
        static readonly List<string> addInFolders = new List<string>();

        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("usage: RevitHost <add-in manifest .addin> [<button text> ...]");
                return 2;
            }
            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) => addInFolders
                .Select(folder => Path.Combine(folder, new AssemblyName(e.Name).Name + ".dll"))
                .Where(File.Exists).Select(Assembly.LoadFrom).FirstOrDefault();

            Application application = new Application();
            UIApplication uiApplication = new UIApplication(application) { ActiveUIDocument = new UIDocument(SampleDocument(application)) };
            UIControlledApplication controlledApplication = new UIControlledApplication(uiApplication);
            string manifestFolder = Path.GetDirectoryName(Path.GetFullPath(args[0]));
            Dictionary<string, IExternalApplication> started = new Dictionary<string, IExternalApplication>();
            List<XElement> commandAddIns = new List<XElement>();

            foreach (XElement addIn in XDocument.Load(args[0]).Root.Elements("AddIn"))
            {
                if ((string)addIn.Attribute("Type") != "Application")
                {
                    commandAddIns.Add(addIn);
                    continue;
                }
                string name = (string)addIn.Element("Name");
                try
                {
                    IExternalApplication externalApplication = (IExternalApplication)Create(Path.Combine(manifestFolder, (string)addIn.Element("Assembly")), (string)addIn.Element("FullClassName"));
                    // A window the start opens (a failed check's message) is shown and closed too.
                    Result startResult;
                    using (Forms.Timer closer = new Forms.Timer { Interval = 200 })
                    {
                        closer.Tick += (sender, e) => CloseModalWindows();
                        closer.Start();
                        startResult = externalApplication.OnStartup(controlledApplication);
                    }
                    Console.WriteLine("add-in " + name + ": OnStartup " + startResult);
                    started[name] = externalApplication;
                }
                catch (Exception ex)
                {
                    Console.WriteLine("add-in " + name + ": OnStartup failed: " + Describe(ex));
                }
            }

            List<PushButton> buttons = PrintRibbon(controlledApplication);

            // Revit lists manifest add-ins of type Command as External Tools on the Add-Ins tab
            // and runs one only when the user picks it; here every one of them runs once, in
            // manifest order, right after the ribbon is printed, labelled by its Text or else its
            // Name.
            foreach (XElement addIn in commandAddIns)
                Run((string)addIn.Element("Text") ?? (string)addIn.Element("Name"), Path.Combine(manifestFolder, (string)addIn.Element("Assembly")), (string)addIn.Element("FullClassName"), uiApplication);
            foreach (string text in args.Skip(1))
            {
                PushButton button = buttons.FirstOrDefault(b => b.ItemText == text);
                if (button == null)
                    Console.WriteLine("command " + text + ": no such button");
                else
                    Run(text, button.AssemblyName, button.ClassName, uiApplication);
            }

            foreach (KeyValuePair<string, IExternalApplication> addIn in started)
                Console.WriteLine("add-in " + addIn.Key + ": OnShutdown " + addIn.Value.OnShutdown(controlledApplication));
            return 0;
        }

        /// <summary>A document with two levels, two walls, a room, a door and a desk, with parameters.</summary>
        static Document SampleDocument(Application application)
        {
            Document document = new Document(application, Path.Combine(Path.GetTempPath(), "Sample.rvt"));
            Level level1 = new Level(document, "Level 1", 0);
            Level level2 = new Level(document, "Level 2", 10);
            foreach (string name in new[] { "Wall 1", "Wall 2" })
            {
                Wall wall = new Wall(document, name);
                new Parameter(wall, "Base Constraint", level1.Id);
                new Parameter(wall, "Unconnected Height", 10.0);
                new Parameter(wall, "Length", 20.0);
            }
            Room room = new Room(document, "Office");
            new Parameter(room, "Number", "101");
            new Parameter(room, "Level", level1.Id);
            new Parameter(room, "Area", 400.0);
            FamilyInstance door = new FamilyInstance(document, "Single Door", BuiltInCategory.OST_Doors);
            new Parameter(door, "Mark", "D1");
            new Parameter(door, "Level", level1.Id);
            new Parameter(door, "Width", 3.0);
            FamilyInstance desk = new FamilyInstance(document, "Desk", BuiltInCategory.OST_Furniture);
            new Parameter(desk, "Mark", "F1");
            new Parameter(desk, "Level", level2.Id);
            Console.WriteLine("document " + document.Title + ": " + new FilteredElementCollector(document).Count() + " elements");
            return document;
        }

        /// <summary>Prints the tabs, panels, buttons and drop-down items; returns every button.</summary>
        static List<PushButton> PrintRibbon(UIControlledApplication application)
        {
            List<PushButton> buttons = new List<PushButton>();
            foreach (string tab in application.RibbonTabNames.Where(t => application.GetRibbonPanels(t).Count > 0))
            {
                Console.WriteLine("tab " + tab);
                foreach (RibbonPanel panel in application.GetRibbonPanels(tab))
                {
                    Console.WriteLine("  panel " + panel.Name);
                    foreach (RibbonItem item in panel.GetItems())
                    {
                        if (item is PulldownButton pulldown)
                        {
                            Console.WriteLine("    drop-down " + pulldown.ItemText);
                            foreach (PushButton button in pulldown.GetItems())
                            {
                                Console.WriteLine("      button " + button.ItemText + " -> " + button.ClassName);
                                buttons.Add(button);
                            }
                        }
                        else if (item is PushButton button)
                        {
                            Console.WriteLine("    button " + button.ItemText + " -> " + button.ClassName);
                            buttons.Add(button);
                        }
                    }
                }
            }
            return buttons;
        }

        /// <summary>Runs a command as the host does when its button is pressed, then idles.</summary>
        static void Run(string text, string assemblyPath, string className, UIApplication application)
        {
            try
            {
                object command = Create(assemblyPath, className);
                // Revit passes the categories of the current selection to IsCommandAvailable,
                // while this host always passes an empty set, whatever the document's Selection
                // holds.
                if (command is IExternalCommandAvailability availability && !availability.IsCommandAvailable(application, new CategorySet()))
                {
                    Console.WriteLine("command " + text + ": not available");
                    return;
                }
                string message = "";
                Result result;
                using (Forms.Timer closer = new Forms.Timer { Interval = 200 })
                {
                    closer.Tick += (sender, e) => CloseModalWindows();
                    closer.Start();
                    result = ((IExternalCommand)command).Execute(new ExternalCommandData(application), ref message, new ElementSet());
                }
                Console.WriteLine("command " + text + ": " + result + (string.IsNullOrEmpty(message) ? "" : ": " + message));
            }
            catch (Exception ex)
            {
                Console.WriteLine("command " + text + ": failed: " + Describe(ex));
            }
            Console.WriteLine("idling");
            // Revit raises Idling again and again while it waits for the user; here it is raised
            // exactly once after each command that was run, and not after start-up or after a
            // command that reported itself not available, since that path returns early.
            application.RaiseIdling();
        }

        /// <summary>
        /// The stand-in host "shows" a modal window (dialog or message box) by printing its caption
        /// and texts on one line, then closes it with Cancel.
        /// </summary>
        static void CloseModalWindows()
        {
            foreach (Forms.Form form in Forms.Application.OpenForms.Cast<Forms.Form>().Where(f => f.Modal).ToList())
            {
                Console.WriteLine("  window \"" + form.Text + "\": " + string.Join(" | ", Texts(form).Where(t => !string.IsNullOrWhiteSpace(t)).Select(t => t.Replace("\r", "").Replace("\n", " "))));
                form.DialogResult = Forms.DialogResult.Cancel;
            }
        }

        /// <summary>The texts of a window's controls other than buttons; Mono's message box draws its text itself.</summary>
        static IEnumerable<string> Texts(Forms.Control control)
        {
            yield return control.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(control) as string;
            foreach (Forms.Control child in control.Controls)
            {
                if (!(child is Forms.ButtonBase))
                    yield return child.Text;
                foreach (string text in Texts(child))
                    yield return text;
            }
        }

        static object Create(string assemblyPath, string className)
        {
            addInFolders.Add(Path.GetDirectoryName(Path.GetFullPath(assemblyPath)));
            return Assembly.LoadFrom(assemblyPath).CreateInstance(className, false) ?? throw new TypeLoadException("no class " + className);
        }

        static string Describe(Exception ex)
        {
            Exception inner = ex.GetBaseException();
            return inner.GetType().FullName + ": " + inner.Message;
        }
    }
}
