/*
 * Opens the about box and the licence information window for a test package and checks the texts
 * and controls they show. The helpers for packages, installed data and control lookup come from
 * the TestLicence base class.
 */
using System.Windows.Forms;
using Tallenex.Products;
using Tallenex.Products.Licence.Forms;
using Xunit;

namespace Tallenex.Licence.Tests
{
    public class FormsTests : TestLicence
    {
        [Fact]
        public void AboutBoxShowsThePackageData()
        {
            // An empty ContactEmail parameter hides the email link below.
            Package package = TestPackage("ContactEmail", "");
            using (FormAbout about = new FormAbout(Installed(package), package, Cid, "About text", true))
            {
                about.Show();
                Assert.Equal("About Browser", about.Text);
                Assert.Equal("Tools 2022", Find<Label>(about, "LabelPackageName").Text);
                Assert.Equal("About text", Find<Label>(about, "LabelDescription").Text);
                Assert.False(Find<Label>(about, "LabelEmailUrl").Visible);
                Assert.True(Find<Button>(about, "ButtonLicenceInformation").Visible);
                // Clicking the licence button records the choice in ResultOperation instead of
                // opening another window.
                Find<Button>(about, "ButtonLicenceInformation").PerformClick();
                Assert.Equal(FormAbout.FormResultOperation.ShowLicenceInformation, about.ResultOperation);
            }
        }

        [Fact]
        public void LicenceInfoShowsThePackageAndItsLicenceState()
        {
            // With GracePeriodEnabled set, the licence shows as an active grace period with an
            // expiry date.
            Package package = TestPackage("GracePeriodEnabled", "true");
            using (FormLicenceInfo info = new FormLicenceInfo(package, Installed(package), false))
            {
                info.Show();
                Assert.Equal("Tools 2022", Find<TextBox>(info, "TextBoxPackage").Text);
                Assert.Equal("Browser", Find<TextBox>(info, "TextBoxComponents").Text);
                Assert.Equal("Grace period", Find<TextBox>(info, "TextBoxLicenceType").Text);
                Assert.Equal("Active", Find<TextBox>(info, "TextBoxStatus").Text);
                // The expiry text depends on the current date, so only its presence is checked.
                Assert.NotEqual("", Find<TextBox>(info, "TextBoxExpires").Text);
            }
        }
    }
}
