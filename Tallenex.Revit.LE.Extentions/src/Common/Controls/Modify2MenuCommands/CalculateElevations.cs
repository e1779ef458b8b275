using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.Modify2MenuCommands
{
    /// <summary>
    /// Writes the elevation of the elements' top or bottom into a length parameter.
    /// </summary>
    public static class CalculateElevations
    {
        /// <summary>
        /// code: "T"/"B" the top/bottom in the shared coordinates, "PT"/"PB" in the project's.
        /// </summary>
        public static void CalculateElevationss(string code, List<Element> elements, string parameterName, ExternalCommandData commandData)
        {
            bool top = code == "T" || code == "PT";
            bool project = code == "PT" || code == "PB";
            foreach (Element element in elements)
            {
                BoundingBoxXYZ box = element.get_BoundingBox(null);
                Parameter parameter = element.LookupParameter(parameterName);
                if (box == null || parameter == null || parameter.StorageType != StorageType.Double)
                    continue;
                XYZ point = top ? box.Max : box.Min;
                if (!project)
                    point = element.Document.ActiveProjectLocation.GetTotalTransform().Inverse.OfPoint(point);
                parameter.Set(point.Z);
            }
        }
    }
}
