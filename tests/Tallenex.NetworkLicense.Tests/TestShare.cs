using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Products;
using Tallenex.Revit.LE.NetworkLicense.Classes;
using Tallenex.Revit.LE.NetworkLicense.Classes.Util;
using Tallenex.Revit.LE.NetworkLicense.ExtentionFunctions;
using Tallenex.Revit.LE.NetworkLicense.SerializableObjects;

namespace Tallenex.NetworkLicense.Tests
{
    /// <summary>
    /// Each test gets its own application data folder (the user's licence record) and an empty
    /// temp folder standing for the share; a general licence file is only made there by a test.
    /// </summary>
    public abstract class TestShare : IDisposable
    {
        protected readonly string Root = Path.Combine(Path.GetTempPath(), "nlt-" + Guid.NewGuid().ToString("N"));
        protected readonly string Share;
        protected readonly string LicenceFile;
        protected static readonly Package ThisPackage = Package.Load(Path.Combine(Path.GetDirectoryName(typeof(NetworkLicenseManager).Assembly.Location), "Package.dtx"));
        protected static readonly Component ThisComponent = ThisPackage.Components[0];

        protected TestShare()
        {
            Share = Directory.CreateDirectory(Path.Combine(Root, "share")).FullName;
            LicenceFile = Path.Combine(Share, "NetworkLicense.lic");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "appdata"));
        }

        public void Dispose()
        {
            Directory.Delete(Root, true);
        }

        /// <summary>The user's licence record, pointing at the share.</summary>
        protected static void PointUserAt(string folder)
        {
            NetworkLicenseLocationManager.SetNetworkLicenceLocation(UserLicence.CreateDefaultUserLicense(), folder);
        }

        protected static GeneralLicense NewGeneralLicence(int seats, DateTime validUntil, Package package)
        {
            return new GeneralLicense
            {
                UserLicenses = Enumerable.Range(0, seats).Select(i => new UserLicence(false, "", "", "", DateTime.MinValue, Guid.NewGuid())).ToList(),
                Packages = new List<Package> { package },
                DATECREATED = DateTime.Now.AddDays(-1),
                LASTRUNDATE = DateTime.Now.AddDays(-1),
                DayValidUntil = validUntil
            };
        }

        /// <summary>The key of the share's licence file: the server's host name and the folder.</summary>
        private string Key()
        {
            string host;
            NewtorkUtilities.GetHostNameFromLanSharePath(LicenceFile, out host);
            return host + Share;
        }

        protected void Write(GeneralLicense licence) => ApplicationData.SerializeLicenseXmlWithPath(licence, LicenceFile, Key());

        protected GeneralLicense Read() => (GeneralLicense)ApplicationData.DeserializeLicenceFromPath(typeof(GeneralLicense), LicenceFile, Key());

        protected static Result Run(IExternalCommand command)
        {
            string message = "";
            return command.Execute(new ExternalCommandData(new UIApplication(new Autodesk.Revit.ApplicationServices.Application())), ref message, new ElementSet());
        }
    }

    /// <summary>
    /// Records every modal window (dialogs, message boxes) the code opens as "caption: texts" and
    /// closes it, unless handle says it dealt with the window.
    /// </summary>
    public sealed class Windows : IDisposable
    {
        private readonly Timer _timer = new Timer { Interval = 100 };
        public readonly List<string> Seen = new List<string>();

        public Windows(Func<Form, bool> handle = null)
        {
            _timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                {
                    Seen.Add(form.Text + ": " + (form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(form)
                        ?? string.Join(" | ", form.Controls.Cast<Control>().Select(c => c.Text))));
                    if (handle == null || !handle(form))
                        form.Close();
                }
            };
            _timer.Start();
        }

        public string Single => Seen.Single();

        public void Dispose()
        {
            _timer.Dispose();
        }
    }
}
