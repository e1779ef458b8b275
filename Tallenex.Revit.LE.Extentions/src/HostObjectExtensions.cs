using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.MEP.Utilities;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.MELVOTOR.Revit.UnitUtilities;

namespace Tallenex.Revit.LE.Extentions
{
    /// <summary>
    /// More calls the part's files make on host objects as if they were their members: parameters
    /// of an element or of its type, its host and shape, the elements around it, regeneration.
    /// </summary>
    public static class HostObjectExtensions
    {
        public static Parameter GetParameter(this Element element, string parameterName)
        {
            return ElementInfoCS.GetParameter(element, parameterName);
        }

        public static Element GetObjectTypeAsElement(this Element element)
        {
            return ElementInfoCS.GetObjectTypeAsElement(element);
        }

        /// <summary>
        /// The instance's parameter of the name, else its type's; isFound tells whether either has
        /// it.
        /// </summary>
        public static Parameter GetParameter_InstanceOrType(this Element element, string parameterName, ref bool isFound)
        {
            Parameter parameter = element.LookupParameter(parameterName) ?? element.GetObjectTypeAsElement()?.LookupParameter(parameterName);
            isFound = parameter != null;
            return parameter;
        }

        /// <summary>
        /// The value of a number parameter of the name; defaultValue when there is none.
        /// </summary>
        public static double ReadDoubleParameter(this Element element, string parameterName, double defaultValue)
        {
            Parameter parameter = element.LookupParameter(parameterName);
            return parameter != null && parameter.StorageType == StorageType.Double ? parameter.AsDouble() : defaultValue;
        }

        /// <summary>
        /// The value of an integer parameter of the name (a number parameter's value as shown,
        /// rounded);
        /// defaultValue when there is none.
        /// </summary>
        public static int ReadIntParameter(this Element element, string parameterName, int defaultValue)
        {
            Parameter parameter = element.LookupParameter(parameterName);
            return parameter == null ? defaultValue : parameter.StorageType == StorageType.Integer ? parameter.AsInteger()
                : parameter.StorageType == StorageType.Double ? (int)System.Math.Round(MyUnit.CovertFromAPI(parameter.DisplayUnitType, parameter.AsDouble())) : defaultValue;
        }

        /// <summary>
        /// Whether the room or space is placed (has an area).
        /// </summary>
        public static bool IsNotUnplaced(this SpatialElement spatialElement)
        {
            return spatialElement.Location != null || spatialElement.Area > 0;
        }

        public static double GetParameterValueAsDoubleNotNullable(this Element element, string parameterName)
        {
            return ElementInfoCS.GetParameterValueAsDoubleNotNullable(element, parameterName);
        }

        public static Element GetHost(this FamilyInstance familyInstance)
        {
            return ElementInfoCS.GetHost(familyInstance);
        }

        public static ConnectorProfileType GetShape(this MEPCurve mepCurve)
        {
            return MEPSystemUtilities.GetShape(mepCurve);
        }

        public static FilteredElementCollector GetFilteredElementCollectorByBoundingBoxXYZ(this Element element, bool justNotElementTypes)
        {
            return FilteredElementCollectorUtilities.GetFilteredElementCollectorByBoundingBoxXYZ(element, justNotElementTypes);
        }

        public static string GetParameterValueString(this Element element, BuiltInParameter parameter)
        {
            return ElementInfoCS.GetParameterValueString(element, parameter);
        }

        /// <summary>
        /// The elements whose boxes meet the element's box (its instances only when asked).
        /// </summary>
        public static List<Element> GetElementsByBoundingBoxXYZ(this Element element, bool justNotElementTypes)
        {
            return FilteredElementCollectorUtilities.GetFilteredElementCollectorByBoundingBoxXYZ(element, justNotElementTypes)?.ToElements().ToList() ?? new List<Element>();
        }

        /// <summary>
        /// The elements whose boxes hold the point.
        /// </summary>
        public static FilteredElementCollector GetFilteredElementCollectorByPointContains(this Document document, XYZ point)
        {
            return new FilteredElementCollector(document).WherePasses(new BoundingBoxContainsPointFilter(point));
        }

        public static void RegenerateDocument(this Document document)
        {
            DocumentManager.RegenerateDocument(document);
        }

        public static void RegenerateWithRefreshActiveView(this Document document)
        {
            DocumentManager.RegenerateWithRefreshActiveView(document);
        }
    }
}
