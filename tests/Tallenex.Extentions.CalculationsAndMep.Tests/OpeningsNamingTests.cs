/*
 * Checks the opening-type naming dialog by showing it through OpeningsTypeNamingController and
 * answering it from a WinForms timer, because that call blocks until the dialog closes. Each test
 * first writes a naming for one category with ApplicationData.SerializeXml. It then checks either
 * what the dialog offered or the type name the confirmed naming gives an inserted opening. The
 * constructor builds a fresh Document over a per-instance temp folder and points XDG_CONFIG_HOME
 * into it, and Dispose deletes that folder. OpeningType builds the type the dialog is asked about.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Common.Forms;
using Tallenex.Revit.LE.Extentions.Common.Openings;
using Tallenex.Revit.LE.Extentions.Forms;
using Tallenex.Revit.LE.Extentions.Utilities;
using Xunit;

namespace Tallenex.Extentions.CalculationsAndMep.Tests
{
    /// <summary>
    /// The openings' type naming asked through OpeningsTypeNamingController, on the host stand-in
    /// with its own temp folder for the user's application data.
    /// </summary>
    public class OpeningsNamingTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new class instance for every test, so each test gets its own folder;
        /// Dispose removes it recursively.
        /// </summary>
        private readonly string Root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ext4o-" + Guid.NewGuid().ToString("N"))).FullName;
        private readonly Document Doc;

        public OpeningsNamingTests()
        {
            // Set before any naming file is written, so the XML a test serializes lands under its
            // own appdata folder.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "appdata"));
            Doc = new Document(new Autodesk.Revit.ApplicationServices.Application(), Path.Combine(Root, "Model.rvt"));
        }

        public void Dispose()
        {
            Directory.Delete(Root, true);
        }

        /// <summary>Shows the naming dialog for the type and answers it with OK or Cancel.</summary>
        private static NewTypeNaming Ask(FamilySymbol type, bool ok, List<string> seen = null)
        {
            // Started before the blocking ShowForm call. WinForms timer ticks run on the message
            // loop the open dialog pumps, so every 100 ms the handler finds the dialog and answers
            // it. Disposing the timer stops further ticks.
            using (Timer closer = new Timer { Interval = 100 })
            {
                closer.Tick += (s, e) =>
                {
                    // ToList takes a snapshot of OpenForms first, because clicking OK or Cancel
                    // closes the form and would change the collection mid-enumeration. Only
                    // visible forms are answered, so a form not yet shown is left for a later
                    // tick.
                    foreach (NamingConfigurationForm form in Application.OpenForms.OfType<NamingConfigurationForm>().Where(f => f.Visible).ToList())
                    {
                        // Records the name, separator and suffix boxes before the click, in that
                        // order, which is the order the second test compares against.
                        seen?.AddRange(new[] { form.textBoxName.Text, form.textBoxSeparator.Text, form.textBoxSuffix.Text });
                        (ok ? form.buttonOK : form.buttonCancel).PerformClick();
                    }
                };
                closer.Start();
                // Returns the naming the dialog was closed with; the second test shows that Cancel
                // yields null.
                return new OpeningsTypeNamingController().ShowForm(type);
            }
        }

        private FamilySymbol OpeningType(BuiltInCategory category)
        {
            // The family's category decides which stored naming file the dialog reads, since doors
            // and windows each offer their own.
            FamilySymbol type = new FamilySymbol(new Family(Doc, "Wall Opening", category), "Opening");
            new Parameter(type, "Width", 1.0, null, BuiltInParameter.FAMILY_WIDTH_PARAM, Guid.Empty, false);
            new Parameter(type, "Height", 1.0, null, BuiltInParameter.FAMILY_HEIGHT_PARAM, Guid.Empty, false);
            return type;
        }

        [Fact]
        public void OpeningForALinkedWindowGetsATypeNamedAsTheUserConfirmsInTheNamingDialog()
        {
            // Stored naming for windows is name WO, separator _ and suffix 1. After OK the
            // inserted type is named WO_1, that is name + separator + suffix.
            ApplicationData.SerializeXml(new NewTypeNaming("WO", "_", "1"), TypeNamingXML.WindowsTypeNamingFile);
            Document linked = new Document(Doc.Application, Path.Combine(Root, "Architecture.rvt"));
            // The window lives in a second document that is reached only through the
            // RevitLinkInstance below. Its box spans x 4 to 6, y ±0.2 and z 2 to 4.
            FamilyInstance window = new FamilyInstance(linked, "Window", BuiltInCategory.OST_Windows) { Location = new LocationPoint(new XYZ(5, 0, 3)) };
            window.SetBoundingBox(new BoundingBoxXYZ { Min = new XYZ(4, -0.2, 2), Max = new XYZ(6, 0.2, 4) });
            new Parameter(window, "Width", 2.0, null, BuiltInParameter.FAMILY_WIDTH_PARAM, Guid.Empty, false);
            new Parameter(window, "Height", 1.5, null, BuiltInParameter.FAMILY_HEIGHT_PARAM, Guid.Empty, false);
            new RevitLinkInstance(Doc, linked);
            WallType wallType = new WallType(Doc, "Generic 300");
            wallType.SetCompoundStructure(new CompoundStructure(new[] { new CompoundStructureLayer { Width = 1, Function = MaterialFunctionAssignment.Structure } }));
            Wall wall = new Wall(Doc, "Wall") { LevelId = new Level(Doc, "Level 1", 0).Id, Location = new LocationCurve(Line.CreateBound(new XYZ(0, 0, 0), new XYZ(20, 0, 0))) };
            wall.ChangeTypeId(wallType.Id);
            // The wall's box (x 0 to 20, y ±0.5, z 0 to 10) encloses the window's box, and the
            // test expects this wall to host the opening.
            wall.SetBoundingBox(new BoundingBoxXYZ { Min = new XYZ(0, -0.5, 0), Max = new XYZ(20, 0.5, 10) });
            FamilySymbol openingType = OpeningType(BuiltInCategory.OST_Windows);

            NewTypeNaming naming = Ask(openingType, true);

            string lastSymbol = null;
            OpeningInfo info = new OpeningInfo();
            // lastSymbol and info are ref arguments that the call may update. The document
            // information includes the linked model that holds the window.
            FamilyInstance opening = OpeningWinodwsSharedFile.InsertOpening(Doc, DocumentManager.GetAllDocumentsInformation(Doc), openingType, naming, ref lastSymbol,
                OpeningsProjectInfoPersistence.Init(Doc, true), window, ref info);
            Assert.Equal("WO_1", opening.Symbol.Name);
            Assert.Same(wall, opening.Host);
        }

        [Fact]
        public void NamingDialogOffersTheStoredNamingOfTheTypesCategoryAndCancelGivesNoNaming()
        {
            ApplicationData.SerializeXml(new NewTypeNaming("DO", "-", "A"), TypeNamingXML.DoorsTypeNamingFile);
            List<string> seen = new List<string>();

            // Cancel returns null for either category, and the doors dialog showed the stored DO,
            // - and A.
            Assert.Null(Ask(OpeningType(BuiltInCategory.OST_Doors), false, seen));
            Assert.Null(Ask(OpeningType(BuiltInCategory.OST_Windows), false, seen));
            // No windows file was written in this test's folder, so that dialog falls back to
            // TypeNamingXML.DefaultString in all three boxes.
            Assert.Equal(new[] { "DO", "-", "A", TypeNamingXML.DefaultString, TypeNamingXML.DefaultString, TypeNamingXML.DefaultString }, seen);
        }
    }
}
