using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.Modify2MenuCommands
{
    /// <summary>
    /// Writes where a framing member lies on the grid: at its start, middle or end, the names of
    /// the nearest grid and of the nearest one crossing it, letters first ("B-3"); the nearest
    /// grid's name alone when no grid crosses it.
    /// </summary>
    public class StructuralFramingGrids
    {
        public enum LocationMarkType
        {
            StartLocationMark,
            LocationMark,
            EndLocationMark
        }

        private readonly Document _document;

        public StructuralFramingGrids(ExternalCommandData commandData)
        {
            _document = commandData.Application.ActiveUIDocument.Document;
        }

        /// <summary>
        /// Sets the text parameter of each member placed along a curve.
        /// </summary>
        public void SetLocationMarks(List<Element> elements, string parameterName, LocationMarkType locationMarkType)
        {
            Dictionary<Line, string> names = new FilteredElementCollector(_document).OfClass(typeof(Grid)).Cast<Grid>().Where(g => g.Curve is Line).ToDictionary(g => (Line)g.Curve, g => g.Name);
            List<Line> grids = names.Keys.ToList();
            foreach (Element element in elements)
            {
                Curve curve = (element.Location as LocationCurve)?.Curve;
                if (curve == null)
                    continue;
                XYZ point = locationMarkType == LocationMarkType.StartLocationMark ? curve.GetEndPoint(0)
                    : locationMarkType == LocationMarkType.EndLocationMark ? curve.GetEndPoint(1) : curve.Evaluate(0.5, true);
                string mark = GetLocationMark(grids, names, point);
                if (mark != null)
                    ElementInfoCS.SetParameterValue(element, parameterName, mark);
            }
        }

        private static string GetLocationMark(List<Line> grids, Dictionary<Line, string> names, XYZ point)
        {
            Line first = grids.OrderBy(g => PlanDistance(g, point)).FirstOrDefault();
            if (first == null)
                return null;
            Line second = grids.Where(g => Math.Abs(Flat(g.Direction).CrossProduct(Flat(first.Direction)).GetLength()) > 1e-6).OrderBy(g => PlanDistance(g, point)).FirstOrDefault();
            if (second == null)
                return names[first];
            int ignored;
            return new[] { names[first], names[second] }.OrderBy(n => int.TryParse(n, out ignored)).Aggregate((a, b) => a + "-" + b);
        }

        private static double PlanDistance(Line grid, XYZ point)
        {
            XYZ toPoint = Flat(point - grid.Origin);
            return Flat(grid.Direction).Normalize().CrossProduct(toPoint).GetLength();
        }

        private static XYZ Flat(XYZ vector)
        {
            return new XYZ(vector.X, vector.Y, 0);
        }
    }
}
