/*
 * Tests the network-licence add-in: its ribbon startup, the licence-location and release-time
 * forms, taking and releasing seats in a general licence file on a share, and the messages shown
 * on refusal. Most tests write a general licence with a seat count, an expiry date and a package,
 * point the user at the share, then call GetLicense or a command and read the seats back. Windows
 * wraps anything that may open a window. Its callback, when given, sees each form, and Seen and
 * Single give the texts it collected.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Tallenex.Products.Licence.Forms;
using Tallenex.Revit.LE.NetworkLicense.Applications;
using Tallenex.Revit.LE.NetworkLicense.Classes;
using Tallenex.Revit.LE.NetworkLicense.Commands;
using Tallenex.Revit.LE.NetworkLicense.Forms;
using Tallenex.Revit.LE.NetworkLicense.SerializableObjects;
using Xunit;

namespace Tallenex.NetworkLicense.Tests
{
    public class NetworkLicenseTests : TestShare
    {
        [Fact]
        public void StartMakesTheLicenceDropDown()
        {
            UIApplication host = new UIApplication(new Autodesk.Revit.ApplicationServices.Application());
            UIControlledApplication application = new UIControlledApplication(host);
            StartUp startUp = new StartUp();
            // Startup must succeed before the ribbon is inspected. Shutdown is checked last, after
            // the items are read.
            Assert.Equal(Result.Succeeded, startUp.OnStartup(application));

            PulldownButton dropDown = (PulldownButton)application.GetRibbonPanels().Single(p => p.Name == "Network License").GetItems().Single();
            Assert.Equal(new[] { "Assign license file path ..", "Set checkout time ..", "Request license (...)", "Release license", "Remove old locks / Check for free licenses", "About IrisShare .." },
                dropDown.GetItems().Select(b => b.ItemText));
            // The second item, "Set checkout time ..", runs CommandLicenseReleaseTime.
            Assert.Equal(typeof(CommandLicenseReleaseTime).FullName, dropDown.GetItems()[1].ClassName);
            Assert.Equal(Result.Succeeded, startUp.OnShutdown(application));
        }

        [Fact]
        public void LicenceLocationIsPromptedAndStoredAndAWrongPathIsRefused()
        {
            // The callback clicks OK and returns true. The prompt then returns the folder it was
            // given.
            using (Windows windows = new Windows(form => { form.Controls.OfType<Button>().Single(b => b.Text == "OK").PerformClick(); return true; }))
                Assert.Equal(Share, LicenseLocationForm.PromptForLicenceFolder(Share));

            File.WriteAllText(LicenceFile, "");
            using (Windows windows = new Windows())
            using (LicenseLocationForm form = new LicenseLocationForm())
            {
                form.Show();
                TextBox path = form.Controls.OfType<TextBox>().Single();
                Button set = form.Controls.OfType<Button>().Single(b => b.Text == "Set");
                // A path in a folder that does not exist is refused with a message. The form does
                // not close with OK, and no user licence is saved.
                path.Text = Path.Combine(Root, "missing", "License.lic");
                set.PerformClick();
                Assert.StartsWith("License File Location: It seems that there is no Licence file location.", windows.Single);
                Assert.NotEqual(DialogResult.OK, form.DialogResult);
                Assert.Null(NetworkLicenseManager.OpenUserLicense());

                // A path to the existing file on the share is accepted, and later OpenUserLicense
                // gives back LicenceFile as its path.
                path.Text = Path.Combine(Share, "License.lic");
                set.PerformClick();
                Assert.Equal(DialogResult.OK, form.DialogResult);
            }
            Assert.Equal(LicenceFile, NetworkLicenseManager.OpenUserLicense().LicensePath);
        }

        [Fact]
        public void ReleaseTimeIsStoredAndIdlingReleasesTheSeatAfterIt()
        {
            using (Windows windows = new Windows())
            using (FormTimeSpanSet form = new FormTimeSpanSet())
            {
                form.Show();
                DateTimePicker time = form.Controls.OfType<DateTimePicker>().Single();
                Button set = form.Controls.OfType<Button>().Single(b => b.Text == "Set");
                // The picker opens at 60 minutes, and a time of zero is refused with a message.
                Assert.Equal(TimeSpan.FromMinutes(60), time.Value.TimeOfDay);
                time.Value = DateTime.Today;
                set.PerformClick();
                Assert.StartsWith("Set license time span: Please 1) go to", windows.Single);
                time.Value = DateTime.Today.AddMinutes(30);
                set.PerformClick();
                Assert.Equal(DialogResult.OK, form.DialogResult);
            }
            Assert.Equal(TimeSpan.FromMinutes(30), LicenceReleaseSettingsManager.GetSettings().ReleaseAfterInactivity);

            Write(NewGeneralLicence(1, DateTime.Today.AddDays(30), ThisPackage));
            PointUserAt(Share);
            // The inactivity limit is set to 500 ms, so sleeping 600 ms below goes past it.
            LicenceReleaseSettingsManager.SaveSettings(new LicenceReleaseSettingsManager.LicenceReleaseSettings { ReleaseAfterInactivity = TimeSpan.FromMilliseconds(500) });
            UIApplication host = new UIApplication(new Autodesk.Revit.ApplicationServices.Application());
            UIControlledApplication application = new UIControlledApplication(host);
            using (new Windows())
            {
                Assert.True(NetworkLicenseManager_Runner.NetworkLicenseManager.GetLicense(ThisPackage, ThisComponent));
                NetworkLicenseManager_Runner.Start(application);
                // ResetTimer starts the inactivity count now. The first idling keeps the seat, and
                // the idling after the sleep releases it.
                NetworkLicenseManager_Runner.NetworkLicenseManager.ResetTimer();
                host.RaiseIdling();
                Assert.True(Read().UserLicenses[0].Taken);
                Thread.Sleep(600);
                host.RaiseIdling();
                NetworkLicenseManager_Runner.Shutdown(application);
            }
            // Both the seat in the shared file and the user's own licence record end up not taken.
            Assert.False(Read().UserLicenses[0].Taken);
            Assert.False(NetworkLicenseManager.OpenUserLicense().Taken);
        }

        [Fact]
        public void WithoutAGeneralLicenceFileEachLicenceCommandRefuses()
        {
            PointUserAt(Share);
            string missing = "Please make sure that valid license file exists, and that you have correct permissions to access it: <BR> " + LicenceFile;
            using (Windows windows = new Windows())
            {
                Assert.Equal(Result.Cancelled, Run(new CommandGetLicense()));
                Assert.Equal(Result.Cancelled, Run(new CommandReleaseLicense()));
                Assert.Equal(Result.Cancelled, Run(new CommandCheckForFreeLicense()));
                // Each command adds its own message, in the order the commands ran. Newlines are
                // normalized to "\r\n" so the comparison holds where Environment.NewLine is "\n".
                Assert.Equal(new[]
                {
                    "Network License: No more free licenses are available at the moment.\r\nPlease check back later.\r\n" + missing,
                    "Network License: You do not have any of licenses set to follow PC:",
                    "Network License: " + missing
                }, windows.Seen.Select(s => s.Replace(Environment.NewLine, "\r\n")));
            }
        }

        [Fact]
        public void AFreeSeatIsTakenCountedAndReTakenAfterThirtyDays()
        {
            Write(NewGeneralLicence(2, DateTime.Today.AddDays(30), ThisPackage));
            PointUserAt(Share);
            using (Windows windows = new Windows())
            {
                Assert.True(NetworkLicenseManager_Runner.NetworkLicenseManager.GetLicense(ThisPackage, ThisComponent));
                UserLicence seat = Read().UserLicenses[0];
                UserLicence user = NetworkLicenseManager.OpenUserLicense();
                // The first of the two seats is taken by this machine under the same GUID as the
                // user's record, and the second seat stays free.
                Assert.True(seat.Taken && user.Taken && seat.GUID == user.GUID && seat.PCNAME == Environment.MachineName);
                Assert.False(Read().UserLicenses[1].Taken);

                string message;
                Assert.True(NetworkLicenseManager_Runner.NetworkLicenseManager.CheckLicense(ThisPackage, ThisComponent, out message));
                Assert.EndsWith("Free licenses available: 1 / 2", message);

                // The taken date is moved back 31 days and saved. Taking the licence again renews
                // the date to now and reuses the same seat instead of taking a second one.
                user.DATETAKEN = DateTime.Now.AddDays(-31);
                NetworkLicenseManager.SaveUserLicense(user);
                Assert.True(NetworkLicenseManager_Runner.NetworkLicenseManager.GetLicense(ThisPackage, ThisComponent));
                Assert.True(NetworkLicenseManager.OpenUserLicense().DATETAKEN > DateTime.Now.AddMinutes(-1));
                Assert.Equal(1, Read().UserLicenses.Count(s => s.Taken));
            }
        }

        [Fact]
        public void AnExpiredOrOtherProductsLicenceIsRefused()
        {
            PointUserAt(Share);
            Tallenex.Products.Package other = new Tallenex.Products.Package(new Tallenex.Products.PackageDefinition("XX", "Tallenex", "Revit", "Other", 14), 0, 0);
            // Two licences are tried in turn: one for this product that expired yesterday, and one
            // still valid but for another package. Each is refused with its own message, and seat
            // 0 stays free.
            foreach (GeneralLicense licence in new[] { NewGeneralLicence(1, DateTime.Today.AddDays(-1), ThisPackage), NewGeneralLicence(1, DateTime.Today.AddDays(30), other) })
            {
                Write(licence);
                using (Windows windows = new Windows())
                {
                    Assert.False(NetworkLicenseManager_Runner.NetworkLicenseManager.GetLicense(ThisPackage, ThisComponent));
                    Assert.Contains(licence.Packages[0] == other ? "Licence file is not for this product! NetworkLicense.lic" : "Your license has expiured.", windows.Single);
                }
                Assert.False(Read().UserLicenses[0].Taken);
            }
            // IsExpired is also called directly with three dates, and for these arguments it
            // returns true.
            Assert.True(NetworkLicenseExpirationManager.IsExpired(DateTime.Today.AddDays(2), DateTime.Today, DateTime.Today.AddDays(30)));
        }

        [Fact]
        public void AboutShowsTheLicenceManagersAboutBox()
        {
            Form shown = null;
            // The callback records the form and returns false. About succeeds, and the form it
            // showed is the licence manager's about box.
            using (new Windows(form => { shown = form; return false; }))
                Assert.Equal(Result.Succeeded, Run(new About()));
            Assert.IsType<FormAbout>(shown);
            Assert.Equal("About Network License", shown.Text);
        }
    }
}
