/*
 * Creates subcategories of the family's category from a comma-separated table in the configured
 * folder. Each test writes the table, saves its folder in the configuration, runs the command and
 * clicks OK on its form, then checks the subcategories created and the messages shown. The first
 * test covers a line weight above the limit and a colour; the second covers one missing material
 * named by two rows.
 */
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.SmartBrowser.ExternalCommands;
using Tallenex.Revit.SmartBrowser.Forms;
using Tallenex.Revit.SmartBrowser.SubCategoryManager;
using Xunit;

namespace Tallenex.SmartBrowser.Handlers.Tests
{
    /// <summary>Subcategories of the family's category made from the table file of the configured folder.</summary>
    public class SubCategoryTests : Host
    {
        public SubCategoryTests() : base("Chair.rfa") { }

        [Fact]
        public void TheTicksRowsOfTheTableBecomeSubcategoriesWithTheirWeightAndColour()
        {
            // The header names each column with a suffix after ##; Legs is ticked with weight 20
            // and colour 10;20;30, while Seat has 0 in Selected and is left out.
            Write("tables/SubCategories.txt", "Category##c,SubCategoryName##s,LineWeight##w,LineWeightForCut##x,LineColor##l,Material##m,Selected##t",
                "OST_GenericModel,Legs,20,,10;20;30,,1", "OST_GenericModel,Seat,2,,,,0");
            ApplicationData.SerializeXml(new DataLoadConfigurationFields { Path = System.IO.Path.Combine(Root, "tables") }, "DataLoadConfiguration.xml", "Tallenex", "SmartBrowser");

            // OK answers the line-weight message shown during the command.
            Result result = Run<SubCategoryDataForm>(c => { string m = ""; return ExternalCommandCreateSubCategory.AGAExecute(c, ref m, null); },
                form => Control<Button>(form, "buttonOK").PerformClick(), "OK");

            Assert.Equal(Result.Succeeded, result);
            // Single: only the ticked row Legs becomes a subcategory.
            Category legs = Doc.OwnerFamily.FamilyCategory.SubCategories.Cast<Category>().Single();
            Assert.Equal("Legs", legs.Name);
            // The weight 20 is above the limit and is set to 16, as the message below says.
            Assert.Equal(16, legs.GetLineWeight(GraphicsStyleType.Projection));
            // Red is the first of the three colour values, 10.
            Assert.Equal(10, legs.LineColor.Red);
            Assert.Contains(Seen, s => s.Contains("The line weight cannot be greater than 16. It is set to 16."));
        }

        [Fact]
        public void AMissingMaterialNamedByTwoRowsIsCreatedOnceForBoth()
        {
            // Both rows are ticked and both name the material Oak, which the family does not have.
            Write("tables/SubCategories.txt", "Category##c,SubCategoryName##s,LineWeight##w,LineWeightForCut##x,LineColor##l,Material##m,Selected##t",
                "OST_GenericModel,Legs,2,,,Oak,1", "OST_GenericModel,Seat,2,,,Oak,1");
            ApplicationData.SerializeXml(new DataLoadConfigurationFields { Path = System.IO.Path.Combine(Root, "tables") }, "DataLoadConfiguration.xml", "Tallenex", "SmartBrowser");

            // Yes answers the question about the missing material.
            Result result = Run<SubCategoryDataForm>(c => { string m = ""; return ExternalCommandCreateSubCategory.AGAExecute(c, ref m, null); },
                form => Control<Button>(form, "buttonOK").PerformClick(), "Yes", "OK");

            Assert.Equal(Result.Succeeded, result);
            // Single: Oak is created once even though two rows name it.
            Material oak = new FilteredElementCollector(Doc).OfClass(typeof(Material)).Cast<Material>().Single(m => m.Name == "Oak");
            Category[] subcategories = Doc.OwnerFamily.FamilyCategory.SubCategories.Cast<Category>().ToArray();
            Assert.Equal(new[] { "Legs", "Seat" }, subcategories.Select(c => c.Name).OrderBy(n => n));
            // Assert.Same checks that each subcategory holds the very Oak found above.
            Assert.All(subcategories, c => Assert.Same(oak, c.Material));
            // The missing-material question is asked once, not once per row.
            Assert.Single(Seen, s => s.Contains("The material Oak does not exist."));
        }
    }
}
