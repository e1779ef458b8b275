/*
 * Checks that the classification dialog view model, given two parameter names, reports the chosen
 * class and both parameter rows in ClassifierResult, and raises Close with true when
 * SetPropertyCommand runs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Prism.Events;
using Tallenex.PELVOLOR.DorroTra.ClassifierAPI.DTO;
using Tallenex.PELVOLOR.Pelvodor.UI.UserControls.BIMClassificationDialog;
using Xunit;

namespace Tallenex.InfiniClassifier.Tests
{
    public class ClassifierDialogTests
    {
        [Fact]
        public void DialogViewModel_ReturnsTheChosenClassAndTargets_AndClosesWithOk()
        {
            using (var host = new Host())
            {
                // The class is read straight from table 10 through a logged-in client and then
                // handed to the view model as SelectedClass.
                ClassDto floors = host.Login(Host.Key).ApiClasifier.GetClasses(new TableDto { Id = 10 }).Single(c => c.FullCode == "EL.20");
                // These two names are the only parameters the rows can choose from.
                var vm = new InfiniClassifierViewModel(new List<string> { "Mark", "Comments" }, new EventAggregator(), host.ApiUrl);
                bool? closed = null;
                vm.Close += result => closed = result;

                vm.SelectedClass = floors;
                vm.PropertyVm1.SelectedParameter = "Mark";
                vm.PropertyVm1.ValuePattern = "{0} {1}";
                vm.PropertyVm1.AutoNumberStart = 3;
                vm.PropertyVm2.SelectedParameter = "Comments";
                vm.SetPropertyCommand.Execute(null);

                Assert.True(closed);
                Assert.Equal(DialogResult.OK, vm.ClassifierResult.DialogResult);
                Assert.Equal(("EL.20", "Floors"), (vm.ClassifierResult.FullCode, vm.ClassifierResult.Title));
                Assert.Equal(("Mark", "{0} {1}", 3), (vm.ClassifierResult.ParamValues1.SelectedParameter, vm.ClassifierResult.ParamValues1.ValuePattern, vm.ClassifierResult.ParamValues1.AutoNumberStart));
                // The second row is given no pattern of its own, so the expected "{1}" is its
                // default.
                Assert.Equal(("Comments", "{1}"), (vm.ClassifierResult.ParamValues2.SelectedParameter, vm.ClassifierResult.ParamValues2.ValuePattern));
            }
        }
    }
}
