/*
 * Licence checks around the grace period: the first check starts it and stores its dates under the
 * user's licence key, an expired period is refused and opens the registration wizard, and a
 * package without a grace period is refused without storing anything. The file also checks how the
 * grace period length is chosen and that a badly formed serial number is refused. ModalCloser
 * closes the warnings and the wizard so that the checks can return.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using Tallenex.Gui.Wizard;
using Tallenex.Products;
using Tallenex.Products.Licence;
using Tallenex.Products.Licence.Forms;
using Xunit;

namespace Tallenex.Licence.Tests
{
    public class LicenceCheckTests : TestLicence
    {
        [Fact]
        public void FirstRunStartsTheGracePeriodAndIsAllowedWhileItLasts()
        {
            Package package = TestPackage("GracePeriodEnabled", "true");
            using (ModalCloser closer = new ModalCloser())
            {
                // The first check writes GPEDT under the user's licence key, which starts the
                // grace period.
                Assert.True(Manager.CheckLicence(package, Installed(package), Cid));
                Assert.NotNull(UserValue("GPEDT"));
                Assert.True(Manager.CheckLicence(package, Installed(package), Cid));
                Assert.All(closer.Seen, form => Assert.IsType<FormGracePeriodWarning>(form));
                // Each check allowed during the grace period shows one warning, which gives two
                // windows for two checks.
                Assert.Equal(2, closer.Seen.Count);
            }
        }

        [Fact]
        public void ExpiredGracePeriodIsRefusedAndOffersRegistration()
        {
            Package package = TestPackage("GracePeriodEnabled", "true");
            using (ModalCloser closer = new ModalCloser())
            {
                Assert.True(Manager.CheckLicence(package, Installed(package), Cid));
                // Both stored tick values are moved back 10 days, which puts the end of the grace
                // period in the past.
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyPath, true))
                    foreach (string name in new[] { "GPSDT", "GPEDT" })
                        key.SetValue(name, (long.Parse((string)key.GetValue(name)) - TimeSpan.FromDays(10).Ticks).ToString());

                Assert.False(Manager.CheckLicence(package, Installed(package), Cid));
                // The registration wizard is the last window the refused check shows.
                Assert.IsType<WizardForm>(closer.Seen.Last());
            }
        }

        [Fact]
        public void WithoutGracePeriodNothingIsAllowedOrStarted()
        {
            Package package = TestPackage();
            using (ModalCloser closer = new ModalCloser())
            {
                Assert.False(Manager.CheckLicence(package, Cid));
                // Without GracePeriodEnabled, nothing is written to the user key.
                Assert.Null(UserValue("GPEDT"));
                Assert.IsType<WizardForm>(closer.Seen.Single());
            }
        }

        [Fact]
        public void GracePeriodLengthComesFromProductIdElseAppStoreElseThreeDays()
        {
            // The expected length rises with the ProductID above 78539; an AppStoreBuyLink gives
            // 14 days, and otherwise the length is 3 days.
            Assert.Equal(30, Activation.GET_GPVD(TestPackage("ProductID", (78539 + 30).ToString())));
            Assert.Equal(14, Activation.GET_GPVD(TestPackage("AppStoreBuyLink", "http://shop.example/")));
            Assert.Equal(3, Activation.GET_GPVD(TestPackage()));
        }

        [Fact]
        public void WrongSerialFormatIsRefused()
        {
            RegistrationController controller = new RegistrationController(TestPackage(), false);
            using (ModalCloser closer = new ModalCloser())
            {
                // The prefix has two digits where the accepted serial 123-45678901 has three, so
                // the serial is refused with one message.
                Assert.False(controller.SetSerialNumber("12-34567890"));
                Assert.Single(closer.Seen);
            }
            Assert.Equal("", controller.RequestCode);
            // A refused serial leaves no request code and stores no SNT value.
            Assert.Null(UserValue("SNT"));
        }
    }
}
