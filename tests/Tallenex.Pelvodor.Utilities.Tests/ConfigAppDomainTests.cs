/*
 * Tests for the app-domain configuration store: initialisation, getters with defaults, language
 * normalisation, and the help address lookup for a component. Values live in the current app
 * domain's data, so every test in the process shares them. The collection attribute keeps these
 * tests in sequence with other classes that touch the same keys.
 */
using Tallenex.FENNOTOR.Pelvodor.Utilities.AppDomainUtils;
using Tallenex.Products;
using Xunit;

namespace Tallenex.Pelvodor.Utilities.Tests
{
    [Collection("AppDomain")]
    public class ConfigAppDomainTests
    {
        [Fact]
        public void InitAppDomainSetsSharedValuesAndClearsActiveFunction()
        {
            ConfigAppDomain.SetActiveFunction("Export");
            // InitAppDomain also stores the product and sub-product names, which is why the
            // finally block clears both for later tests.
            ConfigAppDomain.InitAppDomain("es", "P", "S", "http://127.0.0.1/help", "Shown");
            try
            {
                // Initialising resets the active function set just before, so it reads as an empty
                // string.
                Assert.Equal("", ConfigAppDomain.GetActiveFunction());
                Assert.Equal("http://127.0.0.1/help", ConfigAppDomain.GetHelpUrl());
                Assert.Equal("Shown", ConfigAppDomain.GetComponentDisplayName());
                Assert.Equal("S", ConfigAppDomain.GetValue("ApplicationData_SubProductFENNOTOR", ""));
            }
            finally
            {
                ConfigAppDomain.SetValue("ApplicationData_ProductFENNOTOR", null);
                ConfigAppDomain.SetValue("ApplicationData_SubProductFENNOTOR", null);
            }
        }

        [Fact]
        public void GettersFallBackToDefaultsAndBlankLanguageIsStoredAsEnglish()
        {
            Assert.Equal("evbevik", ConfigAppDomain.GetComponentName());
            Assert.Equal("dflt", ConfigAppDomain.GetValue("Pelvodor.Tests.Unset", "dflt"));
            System.AppDomain.CurrentDomain.SetData("Pelvodor.Tests.Number", 7);
            // A non-string value stored directly in the app domain comes back in its text form, so
            // 7 reads as "7".
            Assert.Equal("7", ConfigAppDomain.GetValue("Pelvodor.Tests.Number", "dflt"));

            // A blank language is stored as English, so the getter returns en and not its default
            // of de.
            ConfigAppDomain.SetDesiredLanguage(" ");
            Assert.Equal("en", ConfigAppDomain.GetDesiredLanguage("de"));
        }

        [Fact]
        public void HelpAddressIsLookedUpByTheComponentAppGuid()
        {
            Component component = new Component(null, 0, 0);
            // A component with no AppGuid parameter has no help address, which gives an empty
            // string.
            Assert.Equal("", ConfigAppDomain.GetHelpAdress(component));

            component.Parameters.Add(new Parameter("AppGuid", "{G1}"));
            // The lookup key is the AppGuid value followed by HelpUrl, here {G1}HelpUrl.
            ConfigAppDomain.SetValue("{G1}HelpUrl", "http://127.0.0.1/g1");
            Assert.Equal("http://127.0.0.1/g1", ConfigAppDomain.GetHelpAdress(component));
        }
    }
}
