using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Common;

namespace Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid
{
    /// <summary>
    /// Points of a virtual grid and the elements placed on them.
    /// </summary>
    public static class PlacementGridUtilities
    {
        /// <summary>
        /// The instances' points in columns along the grid's x axis (square to yVec in plan),
        /// each column's points in order along yVec, the columns in order along x.
        /// </summary>
        public static List<List<XYZ>> GroupByCoords(List<FamilyInstance> instances, XYZ origin, XYZ yVec)
        {
            XYZ xVec = yVec.CrossProduct(XYZ.BasisZ).Normalize();
            List<List<XYZ>> columns = new List<List<XYZ>>();
            foreach (var column in instances.Select(fi => MyGeometry.GetLocationPointPoint(fi)).Where(p => p != null)
                .GroupBy(p => Math.Round((p - origin).DotProduct(xVec), 4)).OrderBy(g => g.Key))
            {
                columns.Add(column.OrderBy(p => (p - origin).DotProduct(yVec)).ToList());
            }
            return columns;
        }

        /// <summary>
        /// Moves each element to the point of its indexes (1-based); elements whose point is
        /// missing stay where they are.
        /// </summary>
        public static void MoveXYElementsToPoints(List<InsertedElement> insertedElements, XYZ[,] coords)
        {
            foreach (InsertedElement item in insertedElements.Where(e => e?.Fi != null))
            {
                int x = item.XIndex - 1, y = item.YIndex - 1;
                if (x < 0 || y < 0 || x >= coords.GetLength(0) || y >= coords.GetLength(1) || coords[x, y] == null)
                    continue;
                XYZ current = MyGeometry.GetLocationPointPoint(item.Fi);
                if (current != null && !current.IsAlmostEqualTo(coords[x, y]))
                    ElementTransformUtils.MoveElement(item.Fi.Document, item.Fi.Id, coords[x, y] - current);
                item.Point = coords[x, y];
            }
        }

        /// <summary>
        /// How many of the grid's points there are (not null).
        /// </summary>
        public static int GetValidCoordinatesCount(XYZ[,] coords)
        {
            return coords.Cast<XYZ>().Count(p => p != null);
        }
    }
}
