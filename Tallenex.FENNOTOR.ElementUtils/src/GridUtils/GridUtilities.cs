/*
 * Turns grids and grid curves into planes, and orders or filters GridPlane lists against a
 * reference line, a point or a host element. GetGridPlane derives a plane from the grid curve's
 * direction, the world Z axis and the curve's first endpoint, and the GridPlane constructors call
 * it. The sorting methods measure each plane's distance from a common point and return the nearest
 * planes first. GetIntersectingGridPlanes keeps the planes whose curves cross the host's extent
 * lines in plan. Every method catches exceptions and returns null, an empty list or a partly
 * filled list instead of throwing.
 */
using Tallenex.MELVOTOR.Geometry;
using Autodesk.Revit.DB;
using Geometry = Tallenex.MELVOTOR.Geometry;
using System.Collections.Generic;
using System.Linq;

namespace Tallenex.FENNOTOR.ElementUtils.GridUtils
{
    public static class GridUtilities
    {
        /// <summary>
        /// Creates plane for the given grid.
        /// </summary>
        /// <param name="grid">Grid</param>
        /// <returns>Plane</returns>
        public static Plane GetGridPlane(Grid grid)
        {
            Plane plane = null;
            try
            {
                XYZ normal = XYZ.BasisZ;
                XYZ gridDir = GetGridCurveDirection(grid);
                // A null direction, or any exception from the curve helpers, leaves the result
                // null, and GridPlane then stores null as GridsPlane.
                if (gridDir != null)
                {
                    plane = PlaneUtils.NewPlane(gridDir, normal,
                        Geometry.CurveUtils.GetEndPoint(Geometry.CurveUtils.GetGridCurve(grid), 0));
                }
            }
            catch { }
            return plane;
        }

        /// <summary>
        /// Creates plane for the given grid curve.
        /// </summary>
        /// <param name="gridCurve">gridCurve</param>
        /// <returns>Plane</returns>
        public static Plane GetGridPlane(Curve gridCurve)
        {
            Plane plane = null;
            try
            {
                XYZ normal = XYZ.BasisZ;
                // Same construction as the Grid overload, but it starts from a curve the caller
                // already has.
                XYZ gridDir = VectorUtils.GetVectorOfCurve(gridCurve);
                if (gridDir != null)
                {
                    plane = PlaneUtils.NewPlane(gridDir, normal, Geometry.CurveUtils.GetEndPoint(gridCurve, 0));
                }
            }
            catch { }
            return plane;
        }

        /// <summary>
        /// Returns the direction of the given grid.
        /// </summary>
        /// <param name="grid">Grid</param>
        /// <returns>XYZ-vector</returns>
        public static XYZ GetGridCurveDirection(Grid grid)
        {
            XYZ direction = null;
            try
            {
                // Any exception yields null, which GetGridPlane treats as no plane.
                return VectorUtils.GetVectorOfCurve(Geometry.CurveUtils.GetGridCurve(grid));
            }
            catch { }
            return direction;
        }

        /// <summary>
        /// Sorts grid planes by the distance to the line intersection.
        /// </summary>
        /// <param name="gridPlanes">List of grid planes to be sorted.</param>
        /// <param name="sortLine">Line for sorting (first point must be same as host)</param>
        /// <returns>Sorted list of grid planes.</returns>
        public static List<GridPlane> SortGridsByVector(List<GridPlane> gridPlanes, Line sortLine)
        {
            List<GridPlane> gridPlanesSorted = new List<GridPlane>();
            try
            {
                // The point at raw parameter 0 of sortLine is where all distances are measured
                // from.
                XYZ commonPoint = sortLine.Evaluate(0, false);
                // Planes the line does not cross are dropped. The rest are ordered by ascending
                // distance from commonPoint; for example, crossings 5 and 2 units away put the
                // 2-unit plane first. OrderBy is stable, so equal distances keep their input
                // order. The list is assigned only after ToList, so any exception, including a
                // null gridPlanes, returns an empty list rather than a partial one.
                gridPlanesSorted = gridPlanes
                    .Select(gridPlane => new { gridPlane, intersection = Geometry.IntersectionUtils.LinePlaneIntersection(gridPlane.GridsPlane, sortLine) })
                    .Where(b => b.intersection != null)
                    .Select(b => new { b.gridPlane, distance = commonPoint.DistanceTo(b.intersection) })
                    .OrderBy(b => b.distance)
                    .Select(b => b.gridPlane)
                    .ToList();
            }
            catch { }
            return gridPlanesSorted;
        }

        public static List<GridPlane> SortGridsByVector(List<GridPlane> gridPlanes, XYZ commonPoint)
        {
            List<GridPlane> gridPlanesSorted = new List<GridPlane>();
            try
            {
                // Distance here runs from commonPoint to its projection on each plane, so no line
                // is needed. Planes whose projection comes back null are dropped.
                gridPlanesSorted = gridPlanes
                    .Select(gridPlane => new { gridPlane, intersection = ProjectionUtils.PointProjectionOnPlane(gridPlane.GridsPlane, commonPoint) })
                    .Where(b => b.intersection != null)
                    .Select(b => new { b.gridPlane, distance = commonPoint.DistanceTo(b.intersection) })
                    .OrderBy(b => b.distance)
                    .Select(b => b.gridPlane)
                    .ToList();
            }
            catch { }
            return gridPlanesSorted;
        }

        /// <summary>
        /// Returns list of grid-planes, that intersect given element.
        /// </summary>
        /// <param name="directFrameHost">Element of direct-frame host</param>
        /// <param name="gridPlanes">List of grid-planes for searching</param>
        /// <returns>List of grid-planes</returns>
        public static List<GridPlane> GetIntersectingGridPlanes(Element directFrameHost, List<GridPlane> gridPlanes)
        {
            List<GridPlane> intersectingGridPlanes = new List<GridPlane>();
            try
            {
                // Gathers every point of the host's geometry and picks the extreme ones along X
                // and Y, giving the left, right, bottom and top points.
                var mostDistantPoints = ElementUtils.GeometryUtils.ElementGeometryBoundaryUtils
                    .GetMostDistantPoints(ElementUtils.GeometryUtils.ElementGeometryBoundaryUtils
                        .GetAllPointsInGeometry(directFrameHost), XYZ.BasisX, XYZ.BasisY);
                // Curves are tested on the XY plane through the origin, so only the plan layout
                // matters.
                Plane xYPlane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, XYZ.Zero);
                // An exception while testing one plane stops the loop and returns the planes found
                // so far.
                foreach (GridPlane gridPlane in gridPlanes)
                {
                    if (mostDistantPoints.Left != null && mostDistantPoints.Right != null && IntersectionUtils.IsCurvesIntersectingInAnyWayOnPlane(LineUtils.NewLineBound(mostDistantPoints.Left, mostDistantPoints.Right), gridPlane.GridCurve, xYPlane))
                    {
                        intersectingGridPlanes.Add(gridPlane);
                    }
                    // This test is independent of the left-to-right one, so a plane whose curve
                    // crosses both lines is added twice.
                    if (mostDistantPoints.Top != null && mostDistantPoints.Bottom != null && IntersectionUtils.IsCurvesIntersectingInAnyWayOnPlane(LineUtils.NewLineBound(mostDistantPoints.Bottom, mostDistantPoints.Top), gridPlane.GridCurve, xYPlane))
                    {
                        intersectingGridPlanes.Add(gridPlane);
                    }
                }
            }
            catch { }
            return intersectingGridPlanes;
        }

        /// <summary>
        /// Collects grid planes near to element.
        /// </summary>
        /// <param name="element">Element</param>
        /// <returns>List of grid planes</returns>
        public static List<GridPlane> CollectGridPlanesNearElement(Element element)
        {
            List<GridPlane> gridPlanes = new List<GridPlane>();
            try
            {
                // A null element gives an empty list.
                if (element != null)
                {
                    // Takes every Grid in the element's document; no distance check is applied.
                    List<Grid> grids = CollectorUtils.GetElements<Grid>(element.Document);
                    foreach (Grid grid in grids)
                    {
                        if (grid != null)
                        {
                            gridPlanes.Add(new GridPlane(grid));
                        }
                    }
                }
            }
            catch { }
            return gridPlanes;
        }
    }
}
