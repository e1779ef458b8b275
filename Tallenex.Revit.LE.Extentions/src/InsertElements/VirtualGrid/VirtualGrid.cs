using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.BID.WallJoins.Enums;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid.Binding;
using Tallenex.Revit.LE.Extentions.MEP.Utilities;

namespace Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid
{
    /// <summary>
    /// A grid of placement points over a room or space (or along a wall of it). The grid runs
    /// from origin along xVec for Length and along yVec for Width; its settings come from a
    /// VirtualGridInfo (SetInfo), and CalculateCoordinates gives the points.
    /// </summary>
    public class VirtualGrid
    {
        public SpatialElement _spatialElement;

        public XYZ origin = XYZ.Zero;
        public XYZ xVec = XYZ.BasisX;
        public XYZ yVec = XYZ.BasisY;
        public WallEndType wallEnd = WallEndType.Invalid;
        public VirtualGridType gridType = VirtualGridType.Return;

        public Wall Wall { get; set; }
        public bool WallBased { get; set; }
        public VirtualGridInfo GridInfo { get; set; }
        public GroupToGroupBinding Binding { get; set; }
        public string GroupID { get; set; }

        public double Length, Width, Distance_X, Distance_Y, Distances_Round_To, Min_Distance_From_Wall;
        public double Diffuser_Elevation, Calculation_Elevation, Throw, Spacing, Air_Speed_in_Space, Default_X, Default_Y;
        public int Number_X, Number_Y, X_Number_True, Y_Number_True, MaximumCountX, MaximumCountY;
        public bool Reverse_X, Reverse_Y, Use_Predefined_Number, Calculate_Array_Distance;

        /// <summary>
        /// The grid of the room or space, along the wall, for elements of the type.
        /// </summary>
        public VirtualGrid(Document doc, SpatialElement spatialElement, Wall wall, FamilySymbol fs)
        {
            _spatialElement = spatialElement;
            Wall = wall;
        }

        /// <summary>
        /// Takes the settings of the info, which the grid then keeps up to date (its true counts
        /// and distances).
        /// </summary>
        public void SetInfo(VirtualGridInfo info)
        {
            GridInfo = info;
            if (info.origin != null)
                origin = info.Origin;
            if (info.xVec != null)
                xVec = info.XVec;
            if (info.yVec != null)
                yVec = info.YVec;
            WallBased = info.WallBased;
            wallEnd = info.WallEnd;
            gridType = info.GridType;
            Length = info.Length;
            Width = info.Width;
            Distance_X = info.Distance_X;
            Distance_Y = info.Distance_Y;
            Distances_Round_To = info.Distances_Round_To;
            Min_Distance_From_Wall = info.Min_Distance_From_Wall;
            Diffuser_Elevation = info.Diffuser_Elevation;
            Calculation_Elevation = info.Calculation_Elevation;
            Throw = info.Throw;
            Spacing = info.Spacing;
            Air_Speed_in_Space = info.Air_Speed_in_Space;
            Default_X = info.Default_X;
            Default_Y = info.Default_Y;
            Number_X = info.Number_X;
            Number_Y = info.Number_Y;
            X_Number_True = info.X_Number_True;
            Y_Number_True = info.Y_Number_True;
            MaximumCountX = info.MaximumCountX;
            MaximumCountY = info.MaximumCountY;
            Reverse_X = info.Reverse_X;
            Reverse_Y = info.Reverse_Y;
            Use_Predefined_Number = info.Use_Predefined_Number;
            Calculate_Array_Distance = info.Calculate_Array_Distance;
        }

        /// <summary>
        /// Measures the room or space again (its rectangle along the wall), before the grid is
        /// updated.
        /// </summary>
        public void PreTrigger(Document doc)
        {
            if (WallBased)
                MeasureAlongWall();
            else
                MeasureSpace();
        }

        /// <summary>
        /// The rectangle round the room or space, with its x axis along the wall (the model's x
        /// axis without one), at the placement elevation above the space's level; kept in the grid
        /// and the info.
        /// </summary>
        public void CalculateBoundingRectangle(Document doc, VirtualGridInfo info)
        {
            Diffuser_Elevation = info.Diffuser_Elevation;
            MeasureSpace();
            WriteRectangle(info);
        }

        /// <summary>
        /// The rectangle on the wall's face towards the room or space: along the wall from the
        /// wall end given in the info, up the space's height.
        /// </summary>
        public void CalculateBoundingRectangleWall(Document doc, VirtualGridInfo info)
        {
            wallEnd = info.WallEnd;
            WallBased = true;
            MeasureAlongWall();
            WriteRectangle(info);
        }

        private void WriteRectangle(VirtualGridInfo info)
        {
            info.Origin = origin;
            info.XVec = xVec;
            info.YVec = yVec;
            info.Length = Length;
            info.Width = Width;
            info.WallBased = WallBased;
        }

        private void MeasureSpace()
        {
            Line wallLine = Wall == null ? null : MyGeometry.GetLocationCurveCurve(Wall) as Line;
            xVec = wallLine == null ? XYZ.BasisX : new XYZ(wallLine.Direction.X, wallLine.Direction.Y, 0).Normalize();
            yVec = XYZ.BasisZ.CrossProduct(xVec);
            List<XYZ> points = SpacePoints();
            if (points.Count == 0)
                return;
            double minX = points.Min(p => p.DotProduct(xVec)), maxX = points.Max(p => p.DotProduct(xVec));
            double minY = points.Min(p => p.DotProduct(yVec)), maxY = points.Max(p => p.DotProduct(yVec));
            origin = xVec * minX + yVec * minY + XYZ.BasisZ * (LevelElevation() + Diffuser_Elevation);
            Length = maxX - minX;
            Width = maxY - minY;
        }

        private void MeasureAlongWall()
        {
            Line wallLine = Wall == null ? null : MyGeometry.GetLocationCurveCurve(Wall) as Line;
            List<XYZ> points = SpacePoints();
            if (wallLine == null || points.Count == 0)
                return;
            XYZ start = wallLine.GetEndPoint(wallEnd == WallEndType.End ? 1 : 0);
            XYZ end = wallLine.GetEndPoint(wallEnd == WallEndType.End ? 0 : 1);
            xVec = new XYZ(end.X - start.X, end.Y - start.Y, 0).Normalize();
            yVec = XYZ.BasisZ;
            double from = Math.Max(0, points.Min(p => (p - start).DotProduct(xVec)));
            double to = Math.Min(start.DistanceTo(end), points.Max(p => (p - start).DotProduct(xVec)));
            XYZ toSpace = GetVectorFromWallToSpatialElement() ?? XYZ.Zero;
            double bottom = points.Min(p => p.Z);
            origin = new XYZ(start.X, start.Y, bottom) + xVec * from + toSpace * (Wall.Width / 2);
            Length = Math.Max(0, to - from);
            BoundingBoxXYZ box = _spatialElement.get_BoundingBox(null);
            Width = box == null ? 0 : box.Max.Z - box.Min.Z;
        }

        private List<XYZ> SpacePoints()
        {
            List<XYZ> points = new List<XYZ>();
            foreach (IList<BoundarySegment> loop in _spatialElement.GetBoundarySegments(new SpatialElementBoundaryOptions()))
                foreach (BoundarySegment segment in loop)
                    points.AddRange(segment.GetCurve().Tessellate());
            return points;
        }

        private double LevelElevation()
        {
            return GetLevelFromSpace(origin)?.Elevation ?? 0;
        }

        /// <summary>
        /// The level of the room or space.
        /// </summary>
        public Level GetLevelFromSpace(XYZ point)
        {
            return ElementInfoCS.GetLevel(_spatialElement);
        }

        /// <summary>
        /// The horizontal unit vector square to the wall, pointing to the room or space's middle;
        /// null without a wall.
        /// </summary>
        public XYZ GetVectorFromWallToSpatialElement()
        {
            Line wallLine = Wall == null ? null : MyGeometry.GetLocationCurveCurve(Wall) as Line;
            BoundingBoxXYZ box = _spatialElement?.get_BoundingBox(null);
            if (wallLine == null || box == null)
                return null;
            XYZ normal = XYZ.BasisZ.CrossProduct(new XYZ(wallLine.Direction.X, wallLine.Direction.Y, 0)).Normalize();
            XYZ toMiddle = (box.Min + box.Max) / 2 - wallLine.Origin;
            return normal.DotProduct(toMiddle) < 0 ? normal.Negate() : normal;
        }

        /// <summary>
        /// Takes the placement elevation from a point: its height above the space's level, or for
        /// a wall grid its distance out from the wall's face.
        /// </summary>
        public void RecalculateDiffuserElevation(XYZ point)
        {
            if (WallBased && Wall != null)
            {
                Curve wallCurve = MyGeometry.GetLocationCurveCurve(Wall);
                XYZ flat = new XYZ(point.X, point.Y, wallCurve.GetEndPoint(0).Z);
                Diffuser_Elevation = Math.Max(0, wallCurve.Distance(flat) - Wall.Width / 2);
            }
            else
            {
                Diffuser_Elevation = point.Z - LevelElevation();
            }
        }

        /// <summary>
        /// Whether, moved by the offset along the vector, the grid's start, middle or end point
        /// lies in the room or space.
        /// </summary>
        public bool IsPointInSpaceInStartMidlleOrEnd(XYZ vectorToSpace, double offset)
        {
            if (vectorToSpace == null)
                return false;
            foreach (double t in new[] { 0, 0.5, 1 })
            {
                XYZ p = origin + xVec * (Length * t) + yVec * (Width / 2) + vectorToSpace * offset;
                if (SpatialElementUtilities.IsPointInSpatialElement(_spatialElement, p, false))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The grid's points, [x, y]: the set numbers of them (or as many as the distances fit,
        /// up to the maxima), spread evenly over the rectangle with half a step at its sides, the
        /// steps rounded to the rounding distance. Points outside the room or space are left null
        /// when asked. The true numbers and distances are kept in the grid and its info.
        /// </summary>
        public XYZ[,] CalculateCoordinates(bool onlyInSpace)
        {
            int nx, ny;
            double dx = Step(Length, Number_X, Distance_X, MaximumCountX, out nx);
            double dy = Step(Width, Number_Y, Distance_Y, MaximumCountY, out ny);
            double x0 = (Length - (nx - 1) * dx) / 2;
            double y0 = (Width - (ny - 1) * dy) / 2;
            XYZ[,] coords = new XYZ[nx, ny];
            for (int i = 0; i < nx; i++)
            {
                double x = Reverse_X ? Length - (x0 + i * dx) : x0 + i * dx;
                for (int j = 0; j < ny; j++)
                {
                    double y = Reverse_Y ? Width - (y0 + j * dy) : y0 + j * dy;
                    XYZ p = origin + xVec * x + yVec * y;
                    if (WallBased && Wall != null)
                        p += (GetVectorFromWallToSpatialElement() ?? XYZ.Zero) * Diffuser_Elevation;
                    if (!onlyInSpace || SpatialElementUtilities.IsPointInSpatialElement(_spatialElement, p, true))
                        coords[i, j] = p;
                }
            }
            X_Number_True = nx;
            Y_Number_True = ny;
            Distance_X = dx;
            Distance_Y = dy;
            if (GridInfo != null)
            {
                GridInfo.X_Number_True = nx;
                GridInfo.Y_Number_True = ny;
                GridInfo.Distance_X = dx;
                GridInfo.Distance_Y = dy;
            }
            return coords;
        }

        private double Step(double extent, int number, double distance, int maximum, out int count)
        {
            count = Use_Predefined_Number || distance <= 0 ? number : (int)Math.Ceiling(extent / distance);
            count = Math.Max(1, maximum > 0 ? Math.Min(count, maximum) : count);
            double step = Use_Predefined_Number || Calculate_Array_Distance || distance <= 0 ? extent / count : distance;
            if (Distances_Round_To > 0 && Math.Round(step / Distances_Round_To) > 0)
                step = Math.Round(step / Distances_Round_To) * Distances_Round_To;
            return step;
        }

        /// <summary>
        /// Writes the grid's values on its elements where they have the parameters: the air
        /// speed, the elevations, and the throw (the spacing for sprinklers) in the parameter the
        /// type names.
        /// </summary>
        public void SetParametersForUpdatedElements(List<InsertedElement> insertedElements)
        {
            foreach (InsertedElement item in insertedElements.Where(e => e?.Fi != null))
            {
                SetDouble(item.Fi, "Air_Speed_in_Space", Air_Speed_in_Space);
                SetDouble(item.Fi, "Diffuser_Elevation", Diffuser_Elevation);
                SetDouble(item.Fi, "Calculation_Elevation", Calculation_Elevation);
                string throwName = item.Fi.Symbol?.get_Parameter(GlobalParametersVG.VirtualGridThrowParameter)?.AsString();
                if (!string.IsNullOrEmpty(throwName))
                    SetDouble(item.Fi, throwName, gridType == VirtualGridType.Sprinkler ? Spacing : Throw);
            }
        }

        private static void SetDouble(Element element, string name, double value)
        {
            Parameter p = element.get_Parameter(name);
            if (p != null && !p.IsReadOnly && p.StorageType == StorageType.Double)
                p.Set(value);
        }
    }
}
