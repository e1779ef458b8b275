/*
 * Runs the command that updates the project's families from the current library. Update adds a
 * family Chair with the type Small to the project, writes and configures a library listing Chair
 * with the given type, and runs the command while the Yes and OK answers are given to its dialogs.
 * The only test passes Large, so the two type lists differ.
 */
using System.Collections.Generic;
using System.IO;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LoadFamily.XMLDataClases;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.SmartBrowser.ExternalCommands;
using Tallenex.Revit.SmartBrowser.Forms;
using Xunit;

namespace Tallenex.SmartBrowser.Handlers.Tests
{
    /// <summary>The project's families reloaded from the current library where the library's differ.</summary>
    public class ReloadTests : Host
    {
        public ReloadTests() : base("Model.rvt") { }

        private Result Update(string libraryType)
        {
            // The library entry takes its category name from this family, so both describe the
            // same category.
            Family chair = new Family(Doc, "Chair", BuiltInCategory.OST_GenericModel);
            new FamilySymbol(chair, "Small");
            string library = Path.Combine(Root, "Library.xml");
            ApplicationData.SerializeXmlWithPath(new Families { OFamily = new List<oFamily> { new oFamily { oFamilyName = "Chair", oCategory = chair.FamilyCategory.Name,
                oPath = Write("lib/Chair.rfa", "family"), Types = new List<oType> { new oType { TypeName = libraryType } } } } }, library);
            ApplicationData.SerializeXml(new DataLoadConfigurationFields { Path = library }, "XMLDataLoadConfiguration.xml", "Tallenex", "SmartBrowser");
            string message = "";
            // No callback: dialogs get only the Yes and OK answers.
            using (Windows windows = new Windows(null, "Yes", "OK"))
            {
                Result result = ExternalCommandUpdateFamiliesFromModifyForm.AGAExecute(CommandData, ref message, null);
                // Copied before disposal so the test can search the messages shown.
                Seen = windows.Seen;
                return result;
            }
        }

        [Fact]
        public void AFamilyWhoseLibraryTypesDifferIsReloaded()
        {
            // Large in the library against Small in the project makes the type lists differ.
            Assert.Equal(Result.Succeeded, Update("Large"));
            // The reload itself (the host's LoadFamily) is asked after the overwrite question.
            Assert.Contains(Seen, s => s.Contains("Do you want to overwrite the parameter values of the families already in the project?"));
        }
    }
}
