/*
 * Runs the add-in through Host.Run and checks the text it returns for ribbon items, windows and
 * startup results. Host.Run takes a package XML, a version-service address or null, and the names
 * of commands to run. Package variants are made by string replacement on Host.PaidPackage, so each
 * replaced substring must stay in that package. The version tests start a local service on a fixed
 * loopback port and dispose it before the next run uses that address.
 */
using System.Collections.Generic;
using Xunit;

namespace Tallenex.SmartBrowser.Tests
{
    /// <summary>The add-in in the host stand-in: its start, its ribbon and the licence gate of its commands.</summary>
    public class HostTests
    {
        private const string UpdateItem = "Commands.CommandUpdateFamiliesFromModifyForm";

        [Fact]
        public void TheRibbonFollowsThePackageAndAFailedPackageCheckGivesNone()
        {
            // With no version-service address, the paid package still gets both the create-XML
            // item and the update-families item.
            string paid = Host.Run(Host.PaidPackage, null);
            Assert.Contains("OnStartup Succeeded", paid);
            Assert.Contains("Commands.CommandCreateXMLDataFileForFamily", paid);
            Assert.Contains(UpdateItem, paid);

            // Changing the package type to Free keeps the internal browser item but drops the
            // update-families item.
            string free = Host.Run(Host.PaidPackage.Replace("\"Paid\"", "\"Free\""), null);
            Assert.Contains("Commands.CommandInternalSmartBrowser", free);
            Assert.DoesNotContain(UpdateItem, free);

            // A component Id other than LC fails the package check, so startup reports Failed and
            // no panel appears in the output.
            string wrongComponent = Host.Run(Host.PaidPackage.Replace("Id=\"LC\"", "Id=\"XX\""), null);
            Assert.Contains("OnStartup Failed", wrongComponent);
            Assert.DoesNotContain("panel", wrongComponent);
        }

        [Fact]
        public void AnUnlicensedCommandIsRefusedWithTheManagersAnswerAndASharedLicenceGoesToTheNetworkLicence()
        {
            // Under the paid package's ordinary commercial licence, the command is refused with
            // the serial-number answer in a window titled with the product name. The command's own
            // form never opens.
            string ordinary = Host.Run(Host.PaidPackage, null, "Internal Family Load and Search");
            Assert.Contains("window \"Smart Browser 2014\": Serial number", ordinary);
            Assert.DoesNotContain("InternalFamilyLoadAndSearchForm", ordinary);

            // The network licence add-in's component is part of a shared package.
            string sharedPackage = Host.PaidPackage.Replace("CommercialOrdinary", "CommercialShared").Replace("</Components>",
                "<Component VersionMinor=\"0\" VersionBuild=\"0\"><Definition Id=\"14LE\" Name=\"Network License\" VersionMajor=\"14\" /><Parameters /></Component></Components>");
            // With CommercialShared and an added 14LE component, the refusal comes from the
            // Network License window instead of the serial-number window.
            string shared = Host.Run(sharedPackage, null, "Internal Family Load and Search");
            Assert.Contains("window \"Network License\": Licence was NOT retrieved.", shared);
            Assert.DoesNotContain("Serial number", shared);
        }

        [Fact]
        public void TheAboutBoxAndTheHelpLinkAreOutsideTheGate()
        {
            // Both commands run without a licence check, so no serial-number window appears even
            // though the same package refuses licensed commands.
            string output = Host.Run(Host.PaidPackage, null, "About", "Help");
            Assert.Contains("window \"About Smart Browser\"", output);
            // The help page goes to the system's web browser, which this machine has not.
            Assert.Contains("command Help: failed: System.ComponentModel.Win32Exception", output);
            Assert.DoesNotContain("Serial number", output);
        }

        [Fact]
        public void ANewerReleaseOnTheVersionServiceAddsTheUpdateItem()
        {
            // The service answers SB with a release other than the installed 1400 value, so the
            // update item is added.
            using (new Stubs.VersionService("http://127.0.0.1:18652/", new Dictionary<string, string> { { "SB", "1401_20100000" } }))
                Assert.Contains("Commands.commandUpdate", Host.Run(Host.PaidPackage, "http://127.0.0.1:18652/"));
            // Once the service is disposed, the address no longer answers and no update item is
            // added.
            Assert.DoesNotContain("Commands.commandUpdate", Host.Run(Host.PaidPackage, "http://127.0.0.1:18652/"));
        }

        [Fact]
        public void TheInstalledVersionOnTheVersionServiceAddsNoUpdateItem()
        {
            // The package's major 14, minor 0 and build 0, as the service writes them.
            using (new Stubs.VersionService("http://127.0.0.1:18652/", new Dictionary<string, string> { { "SB", "1400_20100000" } }))
                Assert.DoesNotContain("Commands.commandUpdate", Host.Run(Host.PaidPackage, "http://127.0.0.1:18652/"));
        }
    }
}
