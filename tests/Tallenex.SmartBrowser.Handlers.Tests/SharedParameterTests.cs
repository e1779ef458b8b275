/*
 * Creates shared parameters in a family document from a shared-parameter file. A file with two
 * parameters is written into a folder, the folder is saved as the configured location, and the
 * command's form is filled in by ticking only Seat Height as an instance parameter. The test then
 * checks that Seat Height exists as an instance parameter and that Maker was not created.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.SmartBrowser.ExternalCommands;
using Tallenex.Revit.SmartBrowser.Forms;
using Tallenex.Revit.SmartBrowser.SharedParameterCreationManager;
using Xunit;

namespace Tallenex.SmartBrowser.Handlers.Tests
{
    /// <summary>Shared parameters created in a family from the rows of the shared-parameter files.</summary>
    public class SharedParameterTests : Host
    {
        /// <summary>
        /// A family document, so FamilyManager holds the parameters created.
        /// </summary>
        public SharedParameterTests() : base("Chair.rfa") { }

        [Fact]
        public void TheRowsPickedFromTheSavedFoldersFilesBecomeFamilyParameters()
        {
            // Tab-separated shared-parameter file: one group Dims with id 1, and two parameters, a
            // length and a text, both in group 1.
            Write("shared/Company.txt", "*META\tVERSION\tMINVERSION", "META\t2\t1", "*GROUP\tID\tNAME", "GROUP\t1\tDims",
                "*PARAM\tGUID\tNAME\tDATATYPE\tDATACATEGORY\tGROUP\tVISIBLE",
                "PARAM\t0c6e0f0e-2d4c-4a35-9d1d-3b3f2b0a0001\tSeat Height\tLENGTH\t\t1\t1",
                "PARAM\t0c6e0f0e-2d4c-4a35-9d1d-3b3f2b0a0002\tMaker\tTEXT\t\t1\t1");
            // The configuration lists the folder, not the file.
            ApplicationData.SerializeXml(new DataLoadConfigurationFields { Locations = new List<string> { Path.Combine(Root, "shared") } },
                "SharedParametersLocationsConfigurationFile.xml", "Tallenex", "SmartBrowser");

            Result result = Run<SharedParameterCreationManagerForm>(c => { string m = ""; return ExternalCommandCreateSharedParameters.AGAExecute(c, ref m, null); }, form =>
            {
                // The first DataGridView found among the form's nested controls.
                DataGridView grid = Windows.AllControls(form).OfType<DataGridView>().First();
                // The row is found through its bound DataRow; Single throws if Seat Height is
                // missing or listed twice.
                DataRow seat = grid.Rows.Cast<DataGridViewRow>().Select(r => ((DataRowView)r.DataBoundItem).Row)
                    .Single(r => (string)r[SharedCreationManagerConstants.column_ParameterName] == "Seat Height");
                // Ticking and the instance flag are set on the DataRow itself, where the form
                // reads them.
                seat[SharedCreationManagerConstants.column_Selected] = true;
                seat[SharedCreationManagerConstants.column_IsInstance] = true;
                Control<Button>(form, "buttonOK").PerformClick();
            }, "OK");

            Assert.Equal(Result.Succeeded, result);
            FamilyParameter parameter = Doc.FamilyManager.Parameters.Cast<FamilyParameter>().Single(p => p.Definition.Name == "Seat Height");
            Assert.True(parameter.IsInstance);
            // Maker stays unticked, so it is not created.
            Assert.DoesNotContain(Doc.FamilyManager.Parameters.Cast<FamilyParameter>(), p => p.Definition.Name == "Maker");
        }
    }
}
