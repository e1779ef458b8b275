/*
 * Wraps a grid, a reference plane, a bare curve or a single point as a plane-and-curve pair that
 * other geometry code can sort, offset and test for intersections. Each constructor fills only the
 * members its source provides, so GridCurve, GridsPlane, Grid or RefPlane may be null depending on
 * how the instance was made. OffsetPlane and ChangePlaneNormal never modify the instance. Each
 * returns a new GridPlane built on the point constructor, copying Grid, GridElement and both flags
 * but not RefPlane.
 */
using Autodesk.Revit.DB;
using Geometry = Tallenex.MELVOTOR.Geometry;
using Tallenex.MELVOTOR.Geometry.Extensions;
using System.Collections.Generic;

namespace Tallenex.FENNOTOR.ElementUtils.GridUtils
{
    public class GridPlane
    {
        public bool IsWallEndPlane { get; set; }
        public Curve GridCurve { get; set; }
        public Grid Grid { get; set; }
        public ReferencePlane RefPlane { get; set; }
        /// <summary>
        /// Null when GridUtilities cannot derive a direction from the grid or curve, and null for
        /// the point constructor until an initializer sets it.
        /// </summary>
        public Plane GridsPlane { get; set; }
        /// <summary>
        /// Base point for OffsetPlane; when null, OffsetPlane measures from GridsPlane.Origin
        /// instead.
        /// </summary>
        public XYZ GridPoint { get; set; }

        public bool IsInOpeningBounds { get; set; }

        // -----------Constructors--------------

        public GridPlane(Grid grid)
        {
            Grid = grid;
            GridsPlane = GridUtilities.GetGridPlane(grid);
            GridCurve = Geometry.CurveUtils.GetGridCurve(grid);
        }

        /// <summary>
        /// Leaves GridCurve null, so curve-based operations get no curve from this instance.
        /// </summary>
        public GridPlane(ReferencePlane refPlane)
        {
            RefPlane = refPlane;
            GridsPlane = refPlane.GetPlane();
        }

        /// <summary>
        /// IsWallEndPlane defaults to true here, and Grid stays null.
        /// </summary>
        public GridPlane(Curve gridCurve, bool isWallEndPlane = true)
        {
            IsWallEndPlane = isWallEndPlane;
            GridsPlane = GridUtilities.GetGridPlane(gridCurve);
            GridCurve = gridCurve;
        }

        public GridPlane(XYZ gridPoint)
        {
            GridPoint = gridPoint;
        }

        // --------------Methods--------------------

        /// <summary>
        /// Returns a list of grid-planes
        /// </summary>
        /// <param name="grids">A list of grids</param>
        /// <returns>A list of grid-planes</returns>
        public static List<GridPlane> GetGridPlanes(List<Grid> grids)
        {
            List<GridPlane> gridPlanes = new List<GridPlane>();
            // A null list gives an empty result; an exception partway through the loop returns the
            // planes built so far.
            try
            {
                if (grids != null)
                {
                    foreach (Grid grid in grids)
                    {
                        gridPlanes.Add(new GridPlane(grid));
                    }
                }
            }
            catch { }
            return gridPlanes;
        }

        /// <summary>
        /// Returns outline of grid.
        /// </summary>
        public Outline GetOutline()
        {
            XYZ endPoint1 = Geometry.CurveUtils.GetEndPoint(GridCurve, 0);
            XYZ endPoint2 = Geometry.CurveUtils.GetEndPoint(GridCurve, 1);
            // The endpoints are moved 10000 down and 10000 up along Z so the box reaches far above
            // and below the curve; for example, endpoints at z=0 end at z=-10000 and z=10000.
            endPoint1 = endPoint1 + (XYZ.BasisZ.Negate() * 10000);
            endPoint2 = endPoint2 + (XYZ.BasisZ * 10000);
            return new Outline(Geometry.PointUtils.GetXYZMin(endPoint1, endPoint2), Geometry.PointUtils.GetXYZMax(endPoint1, endPoint2));
        }

        public object GridElement { get; set; }

        /// <summary>
        /// Offsets the grid-plane by the specified distance in the given direction.
        /// </summary>
        /// <param name="dir">The direction in which to offset the grid-plane.</param>
        /// <param name="normal">The normal used for offsetting the grid curve.</param>
        /// <param name="dist">The distance by which to offset the grid-plane.</param>
        /// <returns>The offset grid-plane.</returns>
        public GridPlane OffsetPlane(XYZ dir, XYZ normal, double dist)
        {
            GridPlane offset = null;
            try
            {
                // Throws when GridsPlane is null, which the catch turns into a null
                // result.
                XYZ newGridPoint = (GridPoint ?? GridsPlane.Origin) + dir * dist;
                // Keeping the normal makes the new plane parallel to GridsPlane; for example,
                // origin (0,0,0), dir (1,0,0) and dist 2 give a plane through (2,0,0).
                Plane offsetPlane = newGridPoint.NewPlane(GridsPlane.Normal);
                Curve offsetCurve = GridCurve?.CreateOffset(dist, normal);
                // The moved point becomes GridPoint, so offsetting the result again measures from
                // it.
                offset = new GridPlane(newGridPoint)
                {
                    GridsPlane = offsetPlane,
                    GridCurve = offsetCurve,
                    GridElement = GridElement,
                    IsInOpeningBounds = IsInOpeningBounds,
                    IsWallEndPlane = IsWallEndPlane,
                    Grid = Grid
                };
            }
            catch { }
            return offset;
        }

        public GridPlane ChangePlaneNormal(XYZ normal)
        {
            // There is no try block, so a null GridsPlane throws to the caller. Only the normal
            // changes; the origin stays, and the same Curve object is shared with the new
            // instance.
            Plane plane = GridsPlane.Origin.NewPlane(normal);
            Curve curve = GridCurve;
            return new GridPlane(GridPoint)
            {
                GridsPlane = plane,
                GridCurve = curve,
                GridElement = GridElement,
                IsInOpeningBounds = IsInOpeningBounds,
                IsWallEndPlane = IsWallEndPlane,
                Grid = Grid
            };
        }
    }
}
