/*
 * Three tests of the localization layer: GetString switching with the static Language and filling
 * format arguments, the fallbacks for a key without text, and SetControlsText walking a form's
 * controls by name. Language is process-wide, so each test that changes it sets it back to "en"
 * for the tests that follow.
 */
using System.Windows.Forms;
using Tallenex.Mui;
using Xunit;

namespace Tallenex.Infra.Tests
{
    public class LocalizationTests
    {
        [Fact]
        public void GetStringFollowsTheLanguageAndFormatsArguments()
        {
            Localization.Language = "en";
            // The same key gives different text once Language changes, so the lookup reads
            // Language at each call rather than once.
            Assert.Equal("Hello, Ann", Localization.GetString("Greeting", new object[] { "Ann" }));
            Localization.Language = "de";
            Assert.Equal("Hallo, Ann", Localization.GetString("Greeting", new object[] { "Ann" }));
            // Resets the shared static so later tests in the process are not left reading German
            // texts.
            Localization.Language = "en";
        }

        [Fact]
        public void MissingKeyGivesPlaceholderUnlessDefaultOrEmptyAllowed()
        {
            // With no default, a key without text comes back as the key wrapped in "$(...)", which
            // is how such messages show up in installer output.
            Assert.Equal("$(NoSuchKey)", Localization.GetString("NoSuchKey"));
            Assert.Equal("fallback", Localization.GetString("NoSuchKey", "fallback"));
            // With this assembly and these arguments a missing key gives null instead of the
            // placeholder.
            Assert.Null(Localization.GetString(typeof(LocalizationTests).Assembly, "NoSuchKey", null, null, false, true));
        }

        [Fact]
        public void SetControlsTextUsesFormAndBareKeysAndSkipsUserControls()
        {
            Localization.Language = "en";
            // The form keeps its own Text, although it has a name.
            Form form = new Form { Name = "FormTest", Text = "keep" };
            Button button = new Button { Name = "buttonOk", Text = "OK" };
            Label label = new Label { Name = "labelInfo" };
            UserControl inner = new UserControl();
            Label innerLabel = new Label { Name = "labelInfo", Text = "inner" };
            inner.Controls.Add(innerLabel);
            // The label inside the user control has the same name as the outer one, so only the
            // skipping of user controls keeps it at "inner".
            form.Controls.AddRange(new Control[] { button, label, inner });

            Localization.SetControlsText(form);

            Assert.Equal("keep", form.Text);
            Assert.Equal("Accept", button.Text);
            Assert.Equal("Info", label.Text);
            Assert.Equal("inner", innerLabel.Text);
        }
    }
}
