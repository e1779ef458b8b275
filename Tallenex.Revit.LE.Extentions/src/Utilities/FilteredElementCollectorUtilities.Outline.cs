using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    public partial class FilteredElementCollectorUtilities
    {
        /// <summary>
        /// The box as an outline; null for no box.
        /// </summary>
        public static Outline GetOutline(BoundingBoxXYZ box)
        {
            return box == null ? null : new Outline(box.Min, box.Max);
        }

        /// <summary>
        /// The instances of the class in the document.
        /// </summary>
        public static List<Element> GetElementsOfClass(Document document, Type type)
        {
            return new List<Element>(new FilteredElementCollector(document).OfClass(type).WhereElementIsNotElementType());
        }
    }
}
