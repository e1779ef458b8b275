/*
 * Writes one value from the sort-mark table back into a Revit parameter. It uses the element or
 * its type according to the parameter's source, and finds the parameter by built-in enum name or
 * by name lookup. It returns false when the parameter is missing or read-only, or its storage type
 * is not string, integer or double; otherwise it returns what Parameter.Set returns.
 */
using System;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.Config;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.Controllers
{
    /// <summary>
    /// Writes a table value into the element's parameter (of the element or of its type, as the
    /// parameter's source says).
    /// </summary>
    public static class SMParameterWriter
    {
        public static bool SetParameterValueFromDBValue(Element element, SMParameter param, object value)
        {
            Element target = param.Source == SMParameter.ParameterSource.Type ? ElementInfoCS.GetObjectTypeAsElement(element) : element;
            // For built-in parameters, InternalName must be a BuiltInParameter member name,
            // because Enum.Parse throws on any other text.
            Parameter parameter = param.Type == SMParameter.ParameterType.BuildInParameter
                ? target?.get_Parameter((BuiltInParameter)Enum.Parse(typeof(BuiltInParameter), param.InternalName))
                : target?.LookupParameter(param.InternalName);
            if (parameter == null || parameter.IsReadOnly)
                return false;
            // A null or DBNull cell is still written, as an empty string or zero.
            bool isNull = value == null || value is DBNull;
            switch (parameter.StorageType)
            {
                case StorageType.String:
                    return parameter.Set(isNull ? "" : Convert.ToString(value));
                case StorageType.Integer:
                    // Convert.ToInt32 rounds a double to even (for example, 2.5 becomes 2) and
                    // throws on text that is not numeric.
                    return parameter.Set(isNull ? 0 : Convert.ToInt32(value));
                case StorageType.Double:
                    return parameter.Set(isNull ? 0 : Convert.ToDouble(value));
            }
            return false;
        }
    }
}
