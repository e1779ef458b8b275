/*
 * Builds ParameterInfo descriptors for three parameters: the built-in Mark, an integer quantity
 * that is not built in and is keyed by a fixed negative id, and the built-in type name. Every call
 * creates a new ParameterInfo, so a caller can change the one it gets without affecting later
 * calls.
 */
using Tallenex.Revit.LE.Extentions;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Common.Controls;

namespace Tallenex.Revit.LE.Extentions
{
    public static class GlobalValuesBID
    {
        public static ParameterInfo GetMarkParameterInfo()
        {
            ParameterInfo mark = new ParameterInfo("Mark", StorageType.String, "globalCaptionMark");
            mark.IsBuiltinParameter = true;
            mark.Group = LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_IDENTITY_DATA);
            mark.BuiltinParam = BuiltInParameter.ALL_MODEL_MARK;
 
            return mark;
        }

        public static ParameterInfo GetQuantityParameterInfo()
        {
            ParameterInfo quantity = new ParameterInfo("res_Quantity", StorageType.Integer, "globalCaptionQuantity");
            quantity.IsBuiltinParameter = false;
            // With IsBuiltinParameter false, this descriptor carries no BuiltinParam or Group; the
            // negative ParameterId is its only identifier apart from the name.
            quantity.ParameterId = -181818;
            return quantity;
        }

        public static ParameterInfo GetTypeParameterInfo()
        {
            ParameterInfo type = new ParameterInfo("Type", StorageType.String, "globalCaptionType");
            type.IsBuiltinParameter = true;

            type.BuiltinParam = BuiltInParameter.ALL_MODEL_TYPE_NAME;
            type.Group = LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_IDENTITY_DATA);
            // Only this descriptor sets Instance to false, because the type name is read from the
            // element type. The Mark descriptor keeps whatever Instance default ParameterInfo has.
            type.Instance = false;

            return type;
        }
    }
}
