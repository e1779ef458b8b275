/*
 * Runs the table clash check against a small in-memory model, and also checks the rule editor
 * control on its own. Each test gets a fresh document and command data from the constructor and
 * builds boxes with Piece. It then drives one unit: the whole check through
 * MEPSystemElementsInterferenceCheck, the space-by-space filling through
 * SprinklerSystemInterferenceElementFillManager, or RuleParameterSetControl inside a throwaway
 * form. The check does not return its clash list. The test reads it back by reflection from the
 * handler the check leaves on the application's Idling event.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using Tallenex.Revit.LE.Extentions.Common.Controls;
using Tallenex.Revit.LE.Extentions.Common.Forms;
using Tallenex.Revit.LE.Extentions.Common.InterferenceCheck.WithTable;
using Tallenex.Revit.LE.Extentions.Common.Serializations.RuleParameters;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.Utilities.InterferenceCheck;
using Tallenex.Revit.LE.Extentions.Utilities.InterferenceCheck.Controllers;
using Tallenex.Revit.LE.Extentions.Utilities.InterferenceCheck.Enums;
using Xunit;
using C = Tallenex.Revit.LE.Extentions.Utilities.InterferenceCheck.InterferenceCheckConstants;

namespace Tallenex.Extentions.CalculationsAndMep.Tests
{
    /// <summary>The table clash check of a sprinkler system in its space, by the rules' shapes.</summary>
    public class ClashCheckTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets a random folder name, so tests that run side by side never share
        /// a folder.
        /// </summary>
        private readonly string Root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ext4c-" + Guid.NewGuid().ToString("N"))).FullName;
        private readonly Document Doc;
        private readonly ExternalCommandData CommandData;

        public ClashCheckTests()
        {
            // Any settings written under the config home during a test land inside Root and are
            // deleted with it.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "appdata"));
            Doc = new Document(new Autodesk.Revit.ApplicationServices.Application(), Path.Combine(Root, "Model.rvt"));
            CommandData = new ExternalCommandData(new UIApplication(Doc.Application) { ActiveUIDocument = new UIDocument(Doc) });
        }

        public void Dispose()
        {
            Directory.Delete(Root, true);
        }

        /// <summary>
        /// Makes an axis-aligned box element whose solid, bounding box and location all cover the
        /// same extent. It tags the box with a system classification so rules that go by system can
        /// match it.
        /// </summary>
        private Element Piece(string name, BuiltInCategory category, string system, XYZ min, XYZ size)
        {
            // The location is the box centre: a min of (4.9, 4.9, 8.8) with a size of 0.2 on each
            // axis gives (5, 5, 8.9).
            Element element = new FamilyInstance(Doc, name, category) { Location = new LocationPoint(min + size / 2) };
            XYZ[] corners = { min, min + new XYZ(size.X, 0, 0), min + new XYZ(size.X, size.Y, 0), min + new XYZ(0, size.Y, 0) };
            // The loop closes by joining corner 3 back to corner 0 through (i + 1) % 4, and it is
            // extruded up by size.Z.
            element.SetGeometry(GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { CurveLoop.Create(Enumerable.Range(0, 4).Select(i => (Curve)Line.CreateBound(corners[i], corners[(i + 1) % 4])).ToList()) }, XYZ.BasisZ, size.Z));
            element.SetBoundingBox(new BoundingBoxXYZ { Min = min, Max = min + size });
            new Parameter(element, "System Classification", system, null, BuiltInParameter.RBS_SYSTEM_CLASSIFICATION_PARAM, Guid.Empty, true);
            return element;
        }

        [Fact]
        public void SprinklersSphereRuleFindsThePipesOfItsSystemAroundItInTheClashTable()
        {
            Space space = new Space(Doc, "Store");
            space.SetBoundingBox(new BoundingBoxXYZ { Min = XYZ.Zero, Max = new XYZ(20, 20, 10) });
            new Parameter(space, "Name", "Store", null, BuiltInParameter.ROOM_NAME, Guid.Empty, false);
            Element sprinkler = Piece("Pendent", BuiltInCategory.OST_Sprinklers, "Wet", new XYZ(4.9, 4.9, 8.8), new XYZ(0.2, 0.2, 0.2));
            ((FamilyInstance)sprinkler).MEPModel = new MechanicalFitting(); // the stand-in's one kind of MEP model, to hold the connector
            // The connector at (5, 5, 9) is the centre that the sphere rule measures from.
            new Connector(sprinkler, new XYZ(5, 5, 9), FlowDirectionType.In, Domain.DomainPiping);
            // The branch spans y 6.4 to 6.6 and z 8.9 to 9.1. Its nearest point to the connector
            // is (5, 6.4, 9), which is 1.4 away and so inside the 2 ft sphere.
            Element near = Piece("Branch", BuiltInCategory.OST_PipeAccessory, "Wet", new XYZ(0, 6.4, 8.9), new XYZ(20, 0.2, 0.2));
            // This pipe is in the same system but sits 10 from the connector, so the rule must
            // leave it out.
            Piece("Main", BuiltInCategory.OST_PipeAccessory, "Wet", new XYZ(0, 15, 8.9), new XYZ(20, 0.2, 0.2));
            CommandData.Application.ActiveUIDocument.Selection.Elements.Add(sprinkler);

            // The rule the rule grid keeps: a sphere of 2 ft about each sprinkler's connector.
            InterferenceCheckController controller = new InterferenceCheckController();
            // The default configuration is loaded first, and its rule data is then replaced below
            // so that only this one rule row exists.
            controller.RulesConfiguration = controller.SetDefaultConfiguration();
            RuleParameterSet shape = new RuleParameterSet { RuleParameters = new List<RuleParameter>() };
            shape.AddRuleParameter(Doc, C.Radius_ParameterName, "Radius", UnitType.UT_Length, 2.0, true, false, C.Shape_FieldName);
            // The parameter set is stored as serialized XML under the field name with the "_S"
            // suffix.
            var rule = new Dictionary<string, object> { { C.Guid_FieldName, "r1" }, { C.RuleName_FieldName, "Sprinklers" }, { C.RelatedCategory_FieldName, (int)BuiltInCategory.OST_Sprinklers },
                { C.InsertFamilyType_FieldName, (int)InsertFamilyType.Point }, { C.RelatedCategory1_FieldName, 0 }, { C.Shape_FieldName, (int)SolidProfileShape.Sphere },
                { C.Active_FieldName, true }, { C.RuleParameterSet_FieldName + "_S", Serializer.SerializeXml(shape) } };
            DataTable data = new DataTable("Data");
            // Each column's type is taken from its value, so the ints, the bool and the strings
            // each keep their own type.
            foreach (var field in rule)
                data.Columns.Add(field.Key, field.Value.GetType());
            // A Dictionary enumerates Keys and Values in the same order, so each value lands in
            // its own column.
            data.Rows.Add(rule.Values.ToArray());
            controller.RulesConfiguration.Data = new DataSet("Data");
            controller.RulesConfiguration.Data.Tables.Add(data);

            Assert.Equal(Result.Succeeded, new MEPSystemElementsInterferenceCheck(CommandData) { InterferenceController = controller }.RunInterferenceCheck1());
            // The clash table is filled and waits for the host's next idle to open modeless (on Mono
            // a form can't be shown over the host window's handle): its check is read from there.
            InterferenceCheckUtilities check = ((Delegate)typeof(UIApplication).GetField("Idling", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(CommandData.Application))
                .GetInvocationList().Select(d => d.Target).OfType<InterferenceCheckUtilities>().Single();
            Dictionary<Element, List<Element>> shown = check.GetElementIntersectionDictionary;
            ((Form)typeof(InterferenceCheckUtilities).GetField("modifyForm", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(check)).Dispose();

            // Only the selected sprinkler becomes a key.
            Assert.Equal(new[] { sprinkler.Id }, shown.Keys.Select(k => k.Id));
            // Only the branch at 1.4 clashes; Main, at 10, is beyond the radius of 2.
            Assert.Equal(new[] { near.Id }, shown[sprinkler].Select(e => e.Id));
        }

        [Fact]
        public void APipeCrossingTwoSpacesIsChosenOnceUnderTheFirstSpace()
        {
            Space left = new Space(Doc, "Left"), right = new Space(Doc, "Right");
            left.SetBoundingBox(new BoundingBoxXYZ { Min = XYZ.Zero, Max = new XYZ(10, 10, 10) });
            right.SetBoundingBox(new BoundingBoxXYZ { Min = new XYZ(10, 0, 0), Max = new XYZ(20, 10, 10) });
            Piece("Pendent", BuiltInCategory.OST_Sprinklers, "Wet", new XYZ(4.9, 4.9, 8.8), new XYZ(0.2, 0.2, 0.2));
            Piece("Pendent", BuiltInCategory.OST_Sprinklers, "Wet", new XYZ(14.9, 4.9, 8.8), new XYZ(0.2, 0.2, 0.2));
            // The branch runs from x 2 to 18, so it lies partly in the left space (0 to 10) and
            // partly in the right one (10 to 20).
            Element branch = Piece("Branch", BuiltInCategory.OST_PipeAccessory, "Wet", new XYZ(2, 6, 8.9), new XYZ(16, 0.2, 0.2));
            var spaces = new Dictionary<int, SpatialElement> { { left.Id.IntegerValue, left }, { right.Id.IntegerValue, right } };
            List<Element> chosen = new List<Element>();
            // spaceOf starts null and is passed by ref, and the assertions below read it as a map
            // from element id to space id.
            Dictionary<int, int> spaceOf = null;

            new SprinklerSystemInterferenceElementFillManager().FillSpatialElementCategoriesList(
                spaces.Keys.ToDictionary(k => k, k => new Dictionary<int, List<Element>>()), spaces, ref chosen, ref spaceOf, Doc);

            // The branch appears exactly once, even though it overlaps both spaces.
            Assert.Single(chosen, e => e.Id == branch.Id);
            // Left comes first in the dictionary's order, and it is the space recorded for the
            // branch.
            Assert.Equal(left.Id.IntegerValue, spaceOf[branch.Id.IntegerValue]);
        }

        [Fact]
        public void TheRuleEditorReadsBackTheRowsAfterAnEmptyLength()
        {
            RuleParameterSet shape = new RuleParameterSet { RuleParameters = new List<RuleParameter>() };
            shape.AddRuleParameter(Doc, C.Width_ParameterName, "Width", UnitType.UT_Length, 1.0);
            shape.AddRuleParameter(Doc, C.Height_ParameterName, "Height", UnitType.UT_Length, 1.0);
            using (Form form = new Form())
            {
                RuleParameterSetControl editor = new RuleParameterSetControl();
                form.Controls.Add(editor);
                // Creating the form's handle also creates handles for the editor and its grid
                // before the rows are filled.
                form.CreateControl();
                editor.Init(shape);
                editor.SetData();
                // An empty value in the first row must not stop the rows after it from being read.
                editor.dataGrid.Rows[0].Cells["Value"].Value = "";
                editor.dataGrid.Rows[1].Cells["Value"].Value = "609.6";
                // The 609.6 typed into the second row is expected to come back as 2.0, to six
                // decimals, so the editor converts the text rather than keeping it as typed.
                Assert.Equal(2.0, editor.GetRuleParameterSet(Doc).RuleParameters[1].ValueDouble, 6);
            }
        }

        [Fact]
        public void TheRuleEditorHidesAHiddenFirstRow()
        {
            RuleParameterSet shape = new RuleParameterSet { RuleParameters = new List<RuleParameter>() };
            // AddRuleParameter returns the parameter it added, so Hidden is set on the Width row
            // before the editor sees the set.
            shape.AddRuleParameter(Doc, C.Width_ParameterName, "Width", UnitType.UT_Length, 1.0).Hidden = true;
            shape.AddRuleParameter(Doc, C.Height_ParameterName, "Height", UnitType.UT_Length, 1.0);
            using (Form form = new Form())
            {
                RuleParameterSetControl editor = new RuleParameterSetControl();
                form.Controls.Add(editor);
                form.CreateControl();
                editor.Init(shape);
                editor.SetData();
                // There is one grid row per parameter, in set order.
                Assert.Equal(new[] { false, true }, editor.dataGrid.Rows.Cast<DataGridViewRow>().Select(r => r.Visible));
            }
        }
    }
}
