using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using OpenMcdf;

namespace Tallenex.SmartBrowser.Tests
{
    /// <summary>
    /// Runs the add-in in the host stand-in (RevitHost) from a copy of the build whose Package.dtx
    /// has the parameters given, and makes family files (structured storage with the build and a
    /// preview) for the catalogue.
    /// </summary>
    public static class Host
    {
        public static readonly string Bin = Path.GetDirectoryName(typeof(Host).Assembly.Location);

        public const string PaidPackage = "<Package VersionMinor=\"0\" VersionBuild=\"0\"><Definition Id=\"SB\" Owner=\"Tallenex\" Solution=\"Revit\" Name=\"Smart Browser\" VersionMajor=\"14\" ComponentIds=\"LC\" />"
            + "<Parameters><Parameter Key=\"InstallationType\" Value=\"Paid\" /><Parameter Key=\"LicenseType\" Value=\"CommercialOrdinary\" /></Parameters>"
            + "<Components><Component VersionMinor=\"0\" VersionBuild=\"0\"><Definition Id=\"LC\" Name=\"Smart Browser\" VersionMajor=\"14\" /><Parameters /></Component></Components></Package>";

        /// <summary>RevitHost's output for the package (PaidPackage with the replacements made), running the buttons.</summary>
        public static string Run(string package, string versionServiceUrl, params string[] buttons)
        {
            string folder = Path.Combine(Path.GetTempPath(), "sb-host-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            foreach (string file in Directory.GetFiles(Bin))
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            File.WriteAllText(Path.Combine(folder, "Package.dtx"), package);
            if (versionServiceUrl != null)
                File.WriteAllText(Path.Combine(folder, "RevitHost.exe.config"), "<configuration><appSettings><add key=\"VersionServiceUrl\" value=\"" + versionServiceUrl + "\" /></appSettings></configuration>");
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(folder, "RevitHost.exe") + "\" \"" + Path.Combine(folder, "Tallenex.Revit.SmartBrowser.addin") + "\" "
                + string.Join(" ", buttons.Select(b => "\"" + b + "\"")))
            { UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = folder };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process process = Process.Start(start))
            {
                // A host left waiting (on a window nobody closes) is ended after two minutes.
                System.Threading.Tasks.Task<string> output = process.StandardOutput.ReadToEndAsync();
                if (!process.WaitForExit(120000))
                    process.Kill();
                Directory.Delete(folder, true);
                return output.Result;
            }
        }

        /// <summary>Ends the viewers the browser started from this build (on Mono their process is
        /// mono's, known by its command line).</summary>
        public static void EndViewers()
        {
            string viewer = Path.Combine(Bin, "Tallenex.Revit.SmartBrowserDwfxViewer.exe");
            foreach (string folder in Directory.GetDirectories("/proc"))
                try
                {
                    if (int.TryParse(Path.GetFileName(folder), out int id) && File.ReadAllText(Path.Combine(folder, "cmdline")).Contains(viewer))
                        Process.GetProcessById(id).Kill();
                }
                catch (Exception) { } // a process gone meanwhile
        }

        /// <summary>A family file: structured storage with the build that saved it and a preview.</summary>
        public static void WriteFamily(string path, string build)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (MemoryStream png = new MemoryStream())
            {
                using (System.Drawing.Bitmap preview = new System.Drawing.Bitmap(64, 48))
                    preview.Save(png, System.Drawing.Imaging.ImageFormat.Png);
                using (RootStorage root = RootStorage.Create(path))
                {
                    using (CfbStream info = root.CreateStream("BasicFileInfo"))
                    {
                        byte[] text = System.Text.Encoding.Unicode.GetBytes("Worksharing: Not enabled\r\nBuild: " + build + "\r\n");
                        info.Write(text, 0, text.Length);
                    }
                    using (CfbStream stream = root.CreateStream("RevitPreview4.0"))
                    {
                        byte[] header = new byte[16];
                        stream.Write(header, 0, header.Length);
                        png.WriteTo(stream);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Answers the modal windows the code opens: records them ("caption: texts"), clicks the first
    /// button whose text is among the answers, else closes them.
    /// </summary>
    public sealed class Windows : IDisposable
    {
        private readonly Timer _timer = new Timer { Interval = 100 };
        public readonly List<string> Seen = new List<string>();

        public Windows(params string[] answers)
        {
            _timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible).ToList())
                {
                    string text = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(form) as string;
                    Seen.Add(form.Text + ": " + (text ?? string.Join(" | ", form.Controls.Cast<Control>().Select(c => c.Text))));
                    Button answer = All(form).OfType<Button>().FirstOrDefault(b => answers.Contains(b.Text));
                    if (answer != null)
                        answer.PerformClick();
                    else
                        form.Close();
                }
            };
            _timer.Start();
        }

        private static IEnumerable<Control> All(Control control) => control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

        public void Dispose() => _timer.Dispose();
    }
}
