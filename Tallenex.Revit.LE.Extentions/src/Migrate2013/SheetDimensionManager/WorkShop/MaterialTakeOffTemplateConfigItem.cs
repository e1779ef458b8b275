/*
 * Variant of the schedule template configuration that keeps its settings in
 * MaterialTakeOffTemplate.xml instead of the base file. Loading, defaults and lookups otherwise
 * follow the base class.
 */
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.Common;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.WorkShop.VM;
using System.Xml.Serialization;

namespace Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.WorkShop
{
	public class MaterialTakeOffTemplateConfigItem : ScheduleTemplateConfigItem
    {
        #region Init

        /// <summary>
        /// Hides the base Persist rather than overriding it. A call made through a
        /// ScheduleTemplateConfigItem reference therefore still writes the base file.
        /// </summary>
        public new void Persist()
        {
            try
            {
                ApplicationData.SerializeXml(this, "MaterialTakeOffTemplate.xml");
            }
            catch { }
        }
        /// <summary>
        /// Gets the configuration info.
        /// </summary>
        /// <param name="doc">The doc.</param>
        public static new MaterialTakeOffTemplateConfigItem GetConfig(Document doc)
        {
            try
            {
                var value = ApplicationData.DeserializeXml(
                    typeof(MaterialTakeOffTemplateConfigItem), "MaterialTakeOffTemplate.xml") as MaterialTakeOffTemplateConfigItem;
                if (value != null) { value.Init(doc); return value; }
            }
            catch { }

            // Missing, unreadable or wrong-typed file: start from the inherited default name, then
            // bind the document and build the choice list.
            var newSet = new MaterialTakeOffTemplateConfigItem();
            newSet.InitDefault();
            newSet.Init(doc);
            return newSet;
        }
		#endregion
    }
}
