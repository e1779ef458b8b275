using System.Globalization;
using Autodesk.Revit.DB;

namespace Tallenex.Revit.SmartBrowser.ParameterUtils
{
    /// <summary>The value of a family parameter in one of the family's types, as text.</summary>
    public static class GetFamilyParameters
    {
        /// <summary>
        /// Text values as they are, element ids as the element's name, numbers as the host shows
        /// them (falling back to the stored number); empty when the type has no value.
        /// </summary>
        public static string GetParameterValueAsString(Document document, FamilyType familyType, FamilyParameter familyParameter)
        {
            if (!familyType.HasValue(familyParameter))
                return string.Empty;
            switch (familyParameter.StorageType)
            {
                case StorageType.String:
                    return familyType.AsString(familyParameter) ?? string.Empty;
                case StorageType.ElementId:
                    ElementId id = familyType.AsElementId(familyParameter);
                    Element element = id == null ? null : document.GetElement(id);
                    return element != null ? element.Name : string.Empty;
                case StorageType.Integer:
                    return familyType.AsValueString(familyParameter) ?? familyType.AsInteger(familyParameter)?.ToString(CultureInfo.InvariantCulture) ?? string.Empty;
                default:
                    return familyType.AsValueString(familyParameter) ?? familyType.AsDouble(familyParameter)?.ToString(CultureInfo.InvariantCulture) ?? string.Empty;
            }
        }
    }
}
