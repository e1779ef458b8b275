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
