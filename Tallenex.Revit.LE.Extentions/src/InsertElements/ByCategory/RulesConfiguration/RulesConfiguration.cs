using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Utilities;

namespace Tallenex.Revit.LE.Extentions.InsertElements.ByCategory.RulesConfiguration
{
    /// <summary>
    /// The insertion rules set up for the categories (kept in the tool's folder).
    /// </summary>
    public class RulesConfiguration
    {
        public const string FileName = "InsertElementsRulesConfiguration.xml";

        public List<RulesConfigurationItem> Items = new List<RulesConfigurationItem>();

        /// <summary>
        /// The saved rules; none when nothing is saved yet.
        /// </summary>
        public static RulesConfiguration Deserialize()
        {
            return ApplicationData.DeserializeXml(typeof(RulesConfiguration), FileName, true) as RulesConfiguration ?? new RulesConfiguration();
        }

        /// <summary>
        /// The built-in categories as an Id/Name table (Id the category's integer id), by name.
        /// </summary>
        public static System.Data.DataTable GetRelatedCategories()
        {
            System.Data.DataTable dt = new System.Data.DataTable();
            dt.Columns.Add("Id", typeof(int));
            dt.Columns.Add("Name");
            foreach (BuiltInCategory category in System.Enum.GetValues(typeof(BuiltInCategory)).Cast<BuiltInCategory>().Where(c => c != BuiltInCategory.INVALID).Distinct().OrderBy(c => c.ToString()))
            {
                dt.Rows.Add((int)category, category.ToString().Replace("OST_", ""));
            }
            return dt;
        }

        public void Serialize()
        {
            ApplicationData.SerializeXml(this, FileName);
        }

        /// <summary>
        /// The rules of the category for families of the hosting kind.
        /// </summary>
        public List<RulesConfigurationItem> GetRules(Category category, FamilyHostingBehavior hostingBehavior)
        {
            return Items.Where(item => category != null && (int)item.RelatedCategory == category.Id.IntegerValue && item.HostingBehavior == hostingBehavior).ToList();
        }
    }
}
