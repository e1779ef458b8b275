/*
 * Drives the registration wizard through its real form, from the serial-number panel onward. Each
 * test finds controls by name, sets them and clicks Next. It then checks the panel reached, the
 * controller's properties and the values read back through the inherited UserValue helper.
 * Wizard() is the shared entry point and always returns one step past the serial panel.
 * ModalCloser and LicenceServer surround the refused activations, so the message boxes they raise
 * are closed and counted instead of blocking the test.
 */
using System.Windows.Forms;
using Stubs;
using Tallenex.Gui.Wizard;
using Tallenex.Products;
using Tallenex.Products.Licence;
using Tallenex.Products.Licence.WizardPanels;
using Xunit;

namespace Tallenex.Licence.Tests
{
    public class RegistrationWizardTests : TestLicence
    {
        /// <summary>
        /// Every controller a test builds gets this same package from the inherited TestPackage.
        /// </summary>
        private readonly Package _package = TestPackage();

        /// <summary>
        /// Next is clicked before returning, so callers start on the following panel. With
        /// serialNumber null the options are left as the panel sets them, and the first test checks
        /// what that default route stores.
        /// </summary>
        private WizardForm Wizard(RegistrationController controller, string serialNumber = null)
        {
            WizardForm wizard = new WizardForm(new PanelEnterSerialNumber(controller));
            wizard.Show();
            if (serialNumber != null)
            {
                // The typed serial is used only on this route; on the default route the panel
                // stores its own default serial under SNT instead.
                Find<RadioButton>(wizard, "RadioButtonFullLicence").Checked = true;
                Find<TextBox>(wizard, "TextBoxSerialNumber").Text = serialNumber;
            }
            Next(wizard);
            return wizard;
        }

        private static void Next(WizardForm wizard)
        {
            Find<Button>(wizard, "ButtonNext").PerformClick();
        }

        /// <summary>
        /// Picks one option by control name and advances, which is how the tests choose an
        /// activation route.
        /// </summary>
        private static void Choose(WizardForm wizard, string radioButton)
        {
            Find<RadioButton>(wizard, radioButton).Checked = true;
            Next(wizard);
        }

        [Fact]
        public void TrialAndFullSerialEntryStoreTheSerialAndItsRequestCode()
        {
            using (WizardForm wizard = Wizard(new RegistrationController(_package, false)))
            {
                // Without a serial, the wizard goes straight to the choice of activation type.
                Assert.IsType<PanelActivationType>(wizard.CurrentPanel);
                Assert.Equal("000-00000000", UserValue("SNT"));
            }
            RegistrationController controller = new RegistrationController(_package, false);
            using (WizardForm wizard = Wizard(controller, "123-45678901"))
            {
                Assert.Equal("123-45678901", UserValue("SNT"));
                // With a full serial, the request code the controller computed is stored next to
                // the serial. Back is disabled on the panel that follows.
                Assert.Equal(controller.RequestCode, UserValue("RCT"));
                Assert.False(Find<Button>(wizard, "ButtonBack").Enabled);
            }
        }

        [Fact]
        public void FullSerialInWrongFormatKeepsNextDisabled()
        {
            // The form is built by hand rather than through Wizard(), because that helper clicks
            // Next and this test must stay on the serial panel.
            using (WizardForm wizard = new WizardForm(new PanelEnterSerialNumber(new RegistrationController(_package, false))))
            {
                wizard.Show();
                Find<RadioButton>(wizard, "RadioButtonFullLicence").Checked = true;
                // "123-4567" is shorter than the three-dash-eight form used in the other tests.
                // The default serial is refused on this route too, so Next stays disabled for both
                // values.
                Find<TextBox>(wizard, "TextBoxSerialNumber").Text = "123-4567";
                Assert.False(Find<Button>(wizard, "ButtonNext").Enabled);
                Find<TextBox>(wizard, "TextBoxSerialNumber").Text = "000-00000000";
                Assert.False(Find<Button>(wizard, "ButtonNext").Enabled);
            }
        }

        [Fact]
        public void RequestCodeIsShownWithTheAddressToSendItTo()
        {
            RegistrationController controller = new RegistrationController(_package, false);
            using (WizardForm wizard = Wizard(controller, "123-45678901"))
            {
                Assert.Equal(controller.RequestCode, Find<TextBox>(wizard, "TextBoxRequestCode").Text);
                // Activation.CRC accepts the pair, so the request code shown fits the serial that
                // was entered.
                Assert.True(Activation.CRC("123-45678901", controller.RequestCode, null));
                // The email route leads to the panel that shows where to send the code, and Cancel
                // there reads Close.
                Choose(wizard, "RadioButtonEmail");
                Assert.IsType<PanelRequestActivationCodeCode>(wizard.CurrentPanel);
                Assert.Equal("register@vendor.example", Find<Label>(wizard, "LabelRegisterUrl").Text);
                Assert.Equal("Close", Find<Button>(wizard, "ButtonCancel").Text);
            }
        }

        [Fact]
        public void PendingRequestResumesAtTheChoiceOfActivation()
        {
            // Leaves a request pending: the wizard is disposed after it has stored the serial and
            // the request code.
            Wizard(new RegistrationController(_package, false), "123-45678901").Dispose();
            string requestCode = UserValue("RCT");
            WizardPanel shown = null;
            // Register opens the wizard modally; the closer records the panel it was showing and
            // then closes it.
            using (new ModalCloser(form => shown = ((WizardForm)form).CurrentPanel))
                Assert.False(Manager.Register(_package, Installed(_package), false, false));
            Assert.IsType<PanelActivationType>(shown);
            // Resuming keeps the earlier request code rather than storing a new one.
            Assert.Equal(requestCode, UserValue("RCT"));
        }

        [Fact]
        public void ManualActivationWithAWrongCodeIsRefused()
        {
            RegistrationController controller = new RegistrationController(_package, false);
            using (WizardForm wizard = Wizard(controller, "123-45678901"))
            using (ModalCloser closer = new ModalCloser())
            {
                Choose(wizard, "RadioButtonActivationCode");
                // The code has a plausible shape but does not fit this serial. The wizard stays on
                // the same panel, shows one message box and stores nothing under AC.
                Find<TextBox>(wizard, "TextBoxActivationCode").Text = "ABCDEF-123456";
                Next(wizard);
                Assert.IsType<PanelEnterActivationCode>(wizard.CurrentPanel);
                Assert.Equal("The activation code is not valid.", controller.SetActivationCodeError);
                Assert.Single(closer.Seen);
                Assert.Null(UserValue("AC"));
            }
        }

        [Fact]
        public void OnlineActivationIsRefusedByTheServer()
        {
            RegistrationController controller = new RegistrationController(_package, false);
            // A local LicenceServer takes the controller's online request at this address and
            // answers with its refused result code.
            using (new LicenceServer("http://127.0.0.1:18642/"))
            using (WizardForm wizard = Wizard(controller, "123-45678901"))
            using (ModalCloser closer = new ModalCloser())
            {
                Choose(wizard, "RadioButtonOnline");
                Find<TextBox>(wizard, "TextBoxEmail").Text = "ann@example.org";
                Next(wizard);
                // After the refusal the wizard stays on the user-data panel, and the controller
                // keeps the email that was entered.
                Assert.IsType<PanelUserData>(wizard.CurrentPanel);
                Assert.Equal(LicenceServer.RefusedResultCode, controller.RequestActivationCodeResultCode);
                Assert.Equal("The product could not be activated via the Internet.", controller.RequestActivationCodeError);
                Assert.Equal("ann@example.org", controller.UserEmail);
                Assert.Single(closer.Seen);
                Assert.Null(UserValue("AC"));
            }
        }
    }
}
