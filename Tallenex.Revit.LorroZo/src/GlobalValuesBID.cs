/*
 * Builds ParameterInfo descriptors for three schedule columns: the built-in Mark parameter, a
 * non-built-in integer quantity, and the element type name. Each call returns a new object, so a
 * caller can change it without affecting later calls.
 */
using System;
using Autodesk.Revit.DB;
using Tallenex.Revit.LorroZo.Common.Controls;
using Tallenex.Revit.LorroZo.Utilities;

namespace Tallenex.Revit.LorroZo
{
    public static class GlobalValuesBID
    {
        public static ParameterInfo GetMarkParameterInfo()
        {
            ParameterInfo parInfo = new ParameterInfo(
                "Mark",
                StorageType.String,
                "globalCaptionMark");
            // Mark is flagged as built-in so that it can be resolved through ALL_MODEL_MARK rather
            // than by name, and it is grouped under the localized Identity Data label.
            parInfo.IsBuiltinParameter = true;
            parInfo.Group = LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_IDENTITY_DATA);
            parInfo.BuiltinParam = BuiltInParameter.ALL_MODEL_MARK;
            return parInfo;
        }

        public static ParameterInfo GetQuantityParameterInfo()
        {
            ParameterInfo parInfo = new ParameterInfo(
                "res_Quantity",
                StorageType.Integer,
                "globalCaptionQuantity");
            // The quantity has no built-in parameter, so it carries only a fixed ParameterId.
            parInfo.IsBuiltinParameter = false;
            parInfo.ParameterId = -181818;
            return parInfo;
        }

        public static ParameterInfo GetTypeParameterInfo()
        {
            ParameterInfo parInfo = new ParameterInfo(
                "Type",
                StorageType.String,
                "globalCaptionType");
            parInfo.IsBuiltinParameter = true;
            parInfo.BuiltinParam = BuiltInParameter.SYMBOL_NAME_PARAM;
            parInfo.Group = LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_IDENTITY_DATA);
            // Instance is cleared because the type name belongs to the element type. Mark leaves
            // Instance unset.
            parInfo.Instance = false;
            return parInfo;
        }
    }
}
