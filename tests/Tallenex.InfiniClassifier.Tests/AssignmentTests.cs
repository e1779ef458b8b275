/*
 * Drives the classifier's property-assignment view model against a host holding two walls, and
 * checks the parameter values written to them. One test writes a fixed value, a bounding-box
 * centre and a copied parameter through autofill entries. The other picks metafield target
 * properties for a connected class, writes them, then reopens a view model to check that the
 * configuration is restored. In both tests SetPropertyCommand runs first and RaiseIdling follows
 * before any value is read.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Tallenex.MELVOTOR.Revit.InfiniClassifier.UI;
using Tallenex.PELVOLOR.Pelvodor.Models.DTO;
using Tallenex.PELVOLOR.Pelvodor.Models.Enums;
using Tallenex.PELVOLOR.Pelvodor.UI.ViewModels.MetafieldsViewModels;
using Xunit;

namespace Tallenex.InfiniClassifier.Tests
{
    public class AssignmentTests
    {
        [Fact]
        public void Autofill_WritesCustomValue_BoundingBoxCentre_AndCopiedParameter()
        {
            using (var host = new Host())
            {
                // Wall 0 spans X 0 to 10 and wall 1 spans 10 to 20 in internal feet, so their
                // centres are at 5 and 15.
                host.Walls[0].SetBoundingBox(new BoundingBoxXYZ { Min = new XYZ(0, 0, 0), Max = new XYZ(10, 4, 6) });
                host.Walls[1].SetBoundingBox(new BoundingBoxXYZ { Min = new XYZ(10, 0, 0), Max = new XYZ(20, 4, 6) });
                UpsertPropertiesViewModel vm = host.NewWindowViewModel();
                // A CustomValue entry writes CopyFromPropertyValue as given, here "checked", to
                // both walls.
                vm.AutofillAndCopyVm.Items.Add(new AutofillAndCopyEntry { AssignmentType = PropertyAssignmentType.CustomValue, PropertyId = Host.Target(vm, "Comments").GUID, CopyFromPropertyId = "91EA9034-CA8E-4C54-98B8-46C3037D5D93", CopyFromPropertyValue = "checked" });
                // This CustomValue entry has no value; its fixed source id yields the bounding-box
                // centre X in millimetres: 5 ft is 1524 mm and 15 ft is 4572 mm.
                vm.AutofillAndCopyVm.Items.Add(new AutofillAndCopyEntry { AssignmentType = PropertyAssignmentType.CustomValue, PropertyId = Host.Target(vm, "Centre X").GUID, CopyFromPropertyId = "0CD1D854-FFD5-43DB-96D5-F3BD42ADF2B7" });
                // CopyFrom copies each wall's own Mark into Mark Copy, so W1 and W2 stay with
                // their elements.
                vm.AutofillAndCopyVm.Items.Add(new AutofillAndCopyEntry { AssignmentType = PropertyAssignmentType.CopyFrom, PropertyId = Host.Target(vm, "Mark Copy").GUID, CopyFromPropertyId = vm.CopyFromParameters.Single(h => h.Name == "Mark").GUID });

                vm.SetPropertyCommand.Execute(null);
                // Values are asserted only after Idling has been raised.
                host.UiApp.RaiseIdling();

                Assert.Equal(new[] { "checked", "checked" }, host.Values("Comments"));
                Assert.Equal(new[] { "1524", "4572" }, host.Values("Centre X"));
                Assert.Equal(new[] { "W1", "W2" }, host.Values("Mark Copy"));
            }
        }

        [Fact]
        public void Metafields_WriteValueLinkCodeAndTitle_AndTheirConfigurationComesBack()
        {
            using (var host = new Host())
            {
                // Connecting with class EL.10.20 gives three metafield entries, each offering
                // instance properties to write into.
                UpsertPropertiesViewModel vm = host.ConnectedWindowViewModel("EL.10.20");
                MetafieldEntryViewModel[] entries = vm.MetafieldsVM.MetafieldItems.ToArray();
                entries[0].SelectedProperty = entries[0].Properties.Single(p => p.Name == "Fire Rating [Instance]");
                entries[1].SelectedProperty = entries[1].Properties.Single(p => p.Name == "Guideline [Instance]");
                entries[2].SelectedProperty = entries[2].Properties.Single(p => p.Name == "Cost Code [Instance]");
                // The third entry writes a code and, through its additional property, a title as
                // well.
                entries[2].SelectedPropertyAdditional = entries[2].Properties.Single(p => p.Name == "Cost Title [Instance]");
                vm.MetafieldsVM.WriteMetafields = true;
                vm.SetPropertyCommand.Execute(null);
                host.UiApp.RaiseIdling();

                Assert.Equal(new[] { "EI 60", "EI 60" }, host.Values("Fire Rating"));
                // Only the second wall's Guideline value is checked.
                Assert.Equal("http://server.example/guides/external-walls", host.Values("Guideline")[1]);
                Assert.Equal(new[] { "CG.330", "CG.330" }, host.Values("Cost Code"));
                Assert.Equal(new[] { "External walls cost group", "External walls cost group" }, host.Values("Cost Title"));

                // A fresh view model, loaded, connected and set to the same class in that order,
                // must show the saved choices.
                UpsertPropertiesViewModel reopened = host.NewWindowViewModel();
                reopened.ViewLoaded();
                reopened.Connected(host.Login(Host.Key).ApiClasifier);
                reopened.SelectedClass = reopened.FilteredClasses.Single(c => c.FullCode == "EL.10.20");
                Assert.True(reopened.MetafieldsVM.WriteMetafields);
                Assert.Equal(new[] { "Fire Rating [Instance]", "Guideline [Instance]", "Cost Code [Instance]" }, reopened.MetafieldsVM.MetafieldItems.Select(e => e.SelectedProperty?.Name));
                Assert.Equal("Cost Title [Instance]", reopened.MetafieldsVM.MetafieldItems[2].SelectedPropertyAdditional?.Name);
            }
        }
    }
}
