/*
 * Stores a parameter name and its display caption for grouping. The parameterless constructor lets
 * serializers such as XmlSerializer create the type.
 */
using Autodesk.Revit.DB;

using System.Xml.Serialization;

namespace Tallenex.Revit.LE.Extentions.ElementsFilter
{
    public class agaChoosedCategoryGroupingField
    {
        /// <summary>
        /// имя параметра
        /// </summary>
        public string FieldName;
        /// <summary>
        /// отображаемое имя параметра
        /// </summary>
        public string Caption;
        public agaChoosedCategoryGroupingField()
        {

        }
        /// <summary>
        /// Caption stays null when only the field name is given.
        /// </summary>
        public agaChoosedCategoryGroupingField(string FieldName)
        {
            this.FieldName = FieldName;
        }
    }
}
