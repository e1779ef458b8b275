using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Revit.LE.Extentions.Common;

namespace Tallenex.Revit.LE.Extentions.BID.ModifyElementsMenuItems
{
    /// <summary>
    /// Writes the opening area of windows, doors and generic models (width by height, of the
    /// instance or else of its type) into an area parameter.
    /// </summary>
    public class CalculateAreas
    {
        public CalculateAreas(ExternalCommandData commandData)
        {
        }

        /// <summary>
        /// Sets the parameter of each element that has a width and a height.
        /// </summary>
        public void Calculate(List<Element> elements, string parameterName)
        {
            foreach (Element element in elements)
            {
                double width = GetSize(element, BuiltInParameter.GENERIC_WIDTH);
                double height = GetSize(element, BuiltInParameter.GENERIC_HEIGHT);
                if (width > 0 && height > 0)
                    ElementInfoCS.SetParameterValue(element, parameterName, width * height);
            }
        }

        private static double GetSize(Element element, BuiltInParameter parameter)
        {
            Parameter size = element.get_Parameter(parameter);
            if (size == null || size.AsDouble() <= 0)
                size = ElementInfoCS.GetObjectTypeAsElement(element)?.get_Parameter(parameter);
            return size == null ? 0 : size.AsDouble();
        }
    }
}
