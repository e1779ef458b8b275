using System;
using System.Collections.Generic;
using System.Drawing;
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Calculate.Polygons
{
    // Contains code for finding a minimum area rectangle that is known to contain a polygon.
    // The polygon is defined by the Points array, listed in clockwise order. Call FindSmallestBoundingRectangle
    // to calculate the points for a bounding rectangle and save the result in m_BestRectangle.

    // for better control polygon is used xyz
    public class PolygonXYZ
    {
        private Autodesk.Revit.DB.XYZ[] m_CurrentRectangle;
        private Autodesk.Revit.DB.XYZ[] m_BestRectangle;
        /// <summary>
        /// Only a rectangle built on the polygon edge whose two endpoints match these points takes
        /// part in the area comparison. The endpoints may match in either order, within
        /// XYZ.IsAlmostEqualTo tolerance.
        /// </summary>
        public Autodesk.Revit.DB.XYZ neededPoint1 = null;
        public Autodesk.Revit.DB.XYZ neededPoint2 = null;
        private Autodesk.Revit.DB.XYZ m_lastGoodXYZ1 = null;
        private Autodesk.Revit.DB.XYZ m_lastGoodXYZ2 = null;
        private int m_lastGoodI1 = -1;
        private int m_lastGoodI2 = -1;
        /// <summary>
        /// Z given to every saved corner and edge point; the search itself uses only X and Y.
        /// </summary>
        public double ZCoord;
        /// <summary>
        /// Corners within 0.001 of this curve become the edge points, so it must be set before a
        /// rectangle on the needed edge is reached.
        /// </summary>
        public Curve edge = null;
        /// <summary>
        /// Side whose control point advanced last. While it is negative, CheckNextRectangle
        /// advances nothing.
        /// </summary>
        private int m_CurrentControlPoint = -1;
        private int m_NumPoints;
        private bool[] m_EdgeChecked;
        /// <summary>
        /// Vertex index supporting each of the four sides. Side k's direction is side 0's turned by
        /// k quarter turns in the same sense.
        /// </summary>
        private int[] m_ControlPoints = new int[4];
        private double m_CurrentArea = double.MaxValue;
        private double m_BestArea = double.MaxValue;
        public Document _document = null;

        // The polygon.
        public Autodesk.Revit.DB.XYZ[] Points;

        public PolygonXYZ()
        {

        }

        public PolygonXYZ(Autodesk.Revit.DB.XYZ[] points)
        {
            // The array is kept by reference, so OrientPolygonClockwise reverses the caller's
            // array too.
            Points = points;
        }


        /// <summary>
        /// aca THISSSSSS IS USE to test whether the polygon is oriented clockwise.
        /// </summary>
        /// <returns></returns>
        public bool PolygonIsOrientedClockwise() => SignedPolygonArea() < 0;


        /// <summary>
        /// aca INPORTANT to make rectangles from polygons is used only set CLOCKWISE
        /// </summary>
        private void OrientPolygonClockwise()
        {
            // If the polygon isn't oriented clockwise, reverse the points.
            if (!PolygonIsOrientedClockwise()) Array.Reverse(Points);
        }

        // Return the polygon's area.
        public double PolygonArea() => Math.Abs(SignedPolygonArea());

        // Note : minus sign -> at end value is < 0 !
        // Note : that if the polygon has self-intersections its area will be wrong
        // and orientation might seem to be wrong as well.
        private double SignedPolygonArea()
        {
            // An empty Points fails at Points[0]. The copy appends the first point so the loop
            // also covers the closing edge. Worked: (0,0),(1,0),(1,1),(0,1) sums to -1, which
            // PolygonIsOrientedClockwise reports as clockwise.
            int num_points = Points.Length;
            Autodesk.Revit.DB.XYZ[] pts = new Autodesk.Revit.DB.XYZ[num_points + 1];
            Points.CopyTo(pts, 0);
            pts[num_points] = Points[0];

            double area = 0;
            for (int i = 0; i < num_points; i++)
            {
                area += (pts[i + 1].X - pts[i].X) * (pts[i + 1].Y + pts[i].Y) / 2;
            }

            return area;
        }

        //--------------
        // cross product of (A-B) and (C-B). 
        public static float CrossProductLength(float Ax, float Ay,
            float Bx, float By, float Cx, float Cy)
        {
            // Get the vectors' coordinates.
            float BAx = Ax - Bx;
            // Worked: A=(1,0), B=(0,0), C=(0,1) gives 1; swapping A and C gives -1.
            float BAy = Ay - By;
            float BCx = Cx - Bx;
            float BCy = Cy - By;

            // Calculate the Z coordinate of the cross product.
            return (BAx * BCy - BAy * BCx);
        }

        /// <summary>
        /// Zero when BA and BC are perpendicular. GetAngle pairs it with the cross product, so the
        /// example above gives Atan2(1, 0) = PI/2.
        /// </summary>
        private static float DotProduct(float Ax, float Ay,
            float Bx, float By, float Cx, float Cy)
        {
            // Get the vectors' coordinates.
            float BAx = Ax - Bx;
            float BAy = Ay - By;
            float BCx = Cx - Bx;
            float BCy = Cy - By;

            // Calculate the dot product.
            return (BAx * BCx + BAy * BCy);
        }

        // Return the angle ABC.
        // Return a value between PI and -PI.
        // Note that the value is the opposite of what you might
        // expect because Y coordinates increase downward.
        public static float GetAngle(float Ax, float Ay,
            float Bx, float By, float Cx, float Cy)
        {
            // Get the dot product.
            float dot_product = DotProduct(Ax, Ay, Bx, By, Cx, Cy);

            // Get the cross product.
            float cross_product = CrossProductLength(Ax, Ay, Bx, By, Cx, Cy);

            // Calculate the angle.
            return (float)Math.Atan2(cross_product, dot_product);
        }
        //-------------
        /// <summary>
        /// aca return smallest rectangle with points 4
        /// </summary>
        /// <returns></returns>
        public Autodesk.Revit.DB.XYZ[] FindSmallestBoundingRectangle()
        {
            // ResetBoundingRect builds the first rectangle. Each of the Points.Length passes below
            // then advances a single control point by one vertex.
            ResetBoundingRect();

            // Check all containing rects.
            for (int i = 0; i < Points.Length; i++) CheckNextRectangle();

            // This is the array held in m_BestRectangle, not a copy. If no edge matched
            // neededPoint1 and neededPoint2, it is the first rectangle built.
            return m_BestRectangle;

        }

        /// <summary>
        /// points needs at least four entries; the fourth call closes the outline back to
        /// points[0].
        /// </summary>
        public void DrawRectangle(Document doc, XYZ[] points)
        {
           Tallenex.Revit.LE.Extentions.Common.MyGeometry.DrawLine(doc, points[0], points[1]);
           Tallenex.Revit.LE.Extentions.Common.MyGeometry.DrawLine(doc, points[1], points[2]);
           Tallenex.Revit.LE.Extentions.Common.MyGeometry.DrawLine(doc, points[2], points[3]);
           Tallenex.Revit.LE.Extentions.Common.MyGeometry.DrawLine(doc, points[3], points[0]);
        }

        //aca (int)m_ControlPoints[i], (int)m_ControlPoints[i+1] this can be neighbour points to get closest point and mest adusts 
        // to make it every time exclusive each loop you check m_counter to get to next the next 2 point to
        // to make b.c. you get exclusive points and change start points when it is no need
        private void CheckNextRectangle()
        {
            // Advance the side chosen on the last pass; the modulo wraps from the last vertex to
            // 0.
            if (m_CurrentControlPoint >= 0)
            {
                m_ControlPoints[m_CurrentControlPoint] =
                (m_ControlPoints[m_CurrentControlPoint] + 1) % m_NumPoints;
            }

            // Find the values to use to calculate the distance
            // from each control point to its line.
            double dx0, dy0;
            // Direction of the edge leaving each control point. The values below turn sides 1 to 3
            // back into side 0's frame (side 1 by (-dy,dx), side 2 negated, side 3 by (dy,-dx)) so
            // all four compare as one set.
            FindDxDy(out dx0, out dy0, m_ControlPoints[0]);
            double dx1, dy1;
            FindDxDy(out dx1, out dy1, m_ControlPoints[1]);
            double dx2, dy2;
            FindDxDy(out dx2, out dy2, m_ControlPoints[2]);
            double dx3, dy3;
            FindDxDy(out dx3, out dy3, m_ControlPoints[3]);

            // aca Dot product must be 0 if perpendicular
            // n.a.b = 0 because axis is perpendicular 
            // Calculate the distances for each line  perpendicular to the axis.
            double val00 = dx0;
            double val01 = dy0;
            double val10 = -dy1;
            double val11 = dx1;
            double val20 = -dx2;
            double val21 = -dy2;
            double val30 = dy3;
            double val31 = -dx3;

            // Find the smallest (signed) distance.
            double min_val = val00;
            double min_dy = val01;
            int best_index = 0;

            // Cross-multiplied form of comparing the ratios val/dy, so nothing is divided when a
            // dy is zero. The strict < keeps the lower index on a tie.
            if (val10 * min_dy < min_val * val11)
            {
                min_val = val10;
                min_dy = val11;
                best_index = 1;
            }
            if (val20 * min_dy < min_val * val21)
            {
                min_val = val20;
                min_dy = val21;
                best_index = 2;
            }
            if (val30 * min_dy < min_val * val31)
            {
                min_val = val30;
                min_dy = val31;
                best_index = 3;
            }

            // Move the control point with the
            // smallest distance to the next point.
            m_CurrentControlPoint = best_index;
            m_EdgeChecked[m_ControlPoints[m_CurrentControlPoint]] = true;

            // Find the area of the new rectangle.
            FindBoundingRectangle();
        }

        // Reset to look for a new enclosing rectangle.
        private void ResetBoundingRect()
        {
            // Get the number of points.
            m_NumPoints = Points.Length;

            // Initialize the control points.
            FindInitialControlPoints();

            // We have not checked any edges yet.
            m_EdgeChecked = new bool[m_NumPoints];

            // We have not checked the 0 control point yet.
            m_CurrentControlPoint = 1;

            // We have not found a bounding rectangle yet.
            m_BestArea = Double.MaxValue;

            // Find the area for the current rectangle.
            FindBoundingRectangle();

            // This edge has been checked.
            m_EdgeChecked[m_ControlPoints[m_CurrentControlPoint]] = true;
        }

        // Find the initial support points for the sides of the enclosing rectangle.
        private void FindInitialControlPoints()
        {
            // Make the first edge be clockwise.
            for (int i = 0; i < m_NumPoints; i++)
            {
                // If no vertex succeeds, the control points keep whatever the last attempt left.
                // With no points, nothing is set.
                if (CheckInitialControlPoints(i)) return;
            }
        }

        // Try this candidate initial point. Return true if the candidate succeeds.
        private bool CheckInitialControlPoints(int i)
        {
            // Use segment P_i P_i+1 as the first edge.

            // Find the direction of this edge.
            int i1 = (i + 1) % m_NumPoints;
            // Control point 1 keeps the value i. P_i P_i+1 is therefore the side the first
            // rectangle is built on, since ResetBoundingRect sets m_CurrentControlPoint to 1.
            double dx = Points[i1].X - Points[i].X;
            double dy = Points[i1].Y - Points[i].Y;

            // Intialize the control points all to i.
            for (int j = 0; j < 4; j++) m_ControlPoints[j] = i;

            // Find the vertex that is farthest clockwise from i.
            for (int j = 1; j < m_NumPoints; j++)
            {
                // Get the points on the edge P_j-1 P_j
                // in clockwise order.
                int k0 = (i - j + m_NumPoints) % m_NumPoints;
                // Adding m_NumPoints above keeps k0 non-negative, because C# % gives a negative
                // result for a negative left operand. k0 steps back from i-1.
                int k1 = (k0 + 1) % m_NumPoints;
                double ex = Points[k1].X - Points[k0].X;
                double ey = Points[k1].Y - Points[k0].Y;

                // See if segment P_k0 P_k1 is clockwise from P_i P_i+1.
                double val = dx * ex + dy * ey;
                // A negative dot product means the edge turns more than 90 degrees from P_i P_i+1;
                // e.g. (1,0) against (-1,0) gives -1. This test is < 0 while the later ones are <=
                // 0, so an exactly perpendicular edge stops only those.
                if (val < 0)
                {
                    // This edge is not clockwise.
                    // So the previous one was the farthest clockwise.
                    m_ControlPoints[0] = k1;
                    break;
                }
            }

            // If m_ControlPoints[0] = i then this
            // config has failed. Return false.
            if (m_ControlPoints[0] == i) return false;

            // Find the vertex that is farthest counter clockwise from i.
            for (int j = 1; j < m_NumPoints; j++)
            {
                // Forward walk from i+1; the start of the first non-positive edge becomes control
                // point 2.
                int k0 = (i + j) % m_NumPoints;
                int k1 = (k0 + 1) % m_NumPoints;
                double ex = Points[k1].X - Points[k0].X;
                double ey = Points[k1].Y - Points[k0].Y;

                // See if segment P_k0 P_k1 is clockwise from P_i P_i+1.
                double val = dx * ex + dy * ey;
                if (val <= 0)
                {
                    // This edge is not clockwise.
                    // So the previous one was the farthest clockwise.
                    m_ControlPoints[2] = k0;
                    break;
                }
            }
            // If m_ControlPoints[2] = i then this
            // config has failed. Return false.
            if (m_ControlPoints[2] == i) return false;

            // Find the vertex that is farthest in the counter clockwise ("up") direction from i.
            i = m_ControlPoints[2] - 1;
            // A quarter turn of the first edge's direction, e.g. (1,0) becomes (0,-1), so the next
            // walk measures against the perpendicular.
            double tmp = dx;
            dx = dy;
            dy = -tmp; // aca dot product must be 0
            // i is -1 when control point 2 is 0. Because j starts at 1, k0 is still never
            // negative.
            for (int j = 1; j < m_NumPoints; j++)
            {
                // Get the points on the edge P_j-1 P_j
                // in clockwise order.
                int k0 = (i + j) % m_NumPoints;
                int k1 = (k0 + 1) % m_NumPoints;
                double ex = Points[k1].X - Points[k0].X;
                double ey = Points[k1].Y - Points[k0].Y;

                // See if segment P_k0 P_k1 is clockwise from P_i P_i+1.
                double val = dx * ex + dy * ey;
                if (val <= 0)
                {
                    // This edge is not clockwise.
                    // So the previous one was the farthest clockwise.
                    m_ControlPoints[3] = k0;
                    break;
                }
            }

            // If m_ControlPoints[0] = i then this
            // config has failed. Return false.
            if (m_ControlPoints[0] == i) return false;
            // This configuration works.
            return true;
        }

        public void GetEdgeIndexes(out int i1, out int i2)
        {
            i1 = m_lastGoodI1;
            i2 = m_lastGoodI2;
        }

        /// <summary>
        /// Corners of the latest accepted rectangle that lay within 0.001 of edge; either may be
        /// null when fewer matched. Before any such rectangle, they are corners 0 and 1 of the
        /// first rectangle.
        /// </summary>
        public void GetEdgePoints(out Autodesk.Revit.DB.XYZ p1, out Autodesk.Revit.DB.XYZ p2)
        {
            p1 = m_lastGoodXYZ1;
            p2 = m_lastGoodXYZ2;
        }

        // Find the area of the bounding rectangle.
        // Save the result if it is better than our previous best.
        private void FindBoundingRectangle()
        {
            // We use control point m_CurrentControlPoint to find edge P_m_CurrentControlPoint P_m_CurrentControlPoint+1.

            #region DOT Product
            // DOT PRODUCT = 0 !!! IS PERPENDICULAR !!!
            // we change -90
            // P_m_CurrentControlPoint is control point m_CurrentControlPoint in the current polygon.
            // P_m_CurrentControlPoint+1 is its successor.
            // Edge dx, dy is P_m_CurrentControlPoint+1 - P_m_CurrentControlPoint; this is basically the direction of the edge.
            //        18
            //    22 /| 15
            //      / |
            //     / 04
            //    /
            //    0--17
            // (x0,y0) = 18
            // (dx,dy) = 04
            // (edge_x,edge_y) = 17
            //     n.a = 0 -> n * a = |n| * |a| * cos(angle) -> cos(90) = 0
            //     (dx,dy) * (x0,y0) = 0
            // dot product of (edge_x,edge_y) and (dx, dy)
            //  - (dy,-dx) =   02 -> by hand or in this way we suppose which cetertrain angle 
            //     n.a = 0 -> n * a = |n| * |a| * cos(angle) -> cos(90) = 0
            // (dy,-dx) * (edge_x,edge_y) = 0
            #endregion

            //(x0, y0)
            //(x1, y1) = (x0, y0) + (dx, dy)
            //(x2, y2) = (x0, y0) + (dx, dy) + (dy ,-dx)
            //(x3, y3) = (x0, y0)            + (dy ,-dx)
            int index = m_ControlPoints[m_CurrentControlPoint];
            // Direction of the current control edge. The switch turns it into side 0's frame so
            // the four support lines can always be built the same way.
            int next_index = (index + 1) % m_NumPoints;
            double dx = Points[next_index].X - Points[index].X;
            double dy = Points[next_index].Y - Points[index].Y;
            double edgeLength = Math.Sqrt(dx * dx + dy * dy);
            if (edgeLength > 0)
            {
                dx /= edgeLength;
                dy /= edgeLength;
            }

            //aca Find the control points for all rotations.

            // Find the points as though the edge points up.
            // 2 axis at right side (x)
            double edge_x = 0, edge_y = 0; ;
            // Worked: with control point 1 and edge (0,1), case 1 gives (dx,dy) = (-1,0), and side
            // 1's direction (dy,-dx) is (0,1) again.
            switch (m_CurrentControlPoint)
            {
                case 0:
                    break;

                case 1:
                    edge_x = dx; dx = -dy; dy = edge_x;
                    break;

                case 2:
                    dx = -dx; dy = -dy;
                    break;

                case 3:
                    edge_x = dx; dx = dy; dy = -edge_x;
                    break;
            }

            // One support line through each control point, along side 0's direction and its three
            // quarter turns.
            double x0 = Points[m_ControlPoints[0]].X;
            double y0 = Points[m_ControlPoints[0]].Y;
            double pt1_dx = dx;
            double pt1_dy = dy;

            double x1 = Points[m_ControlPoints[1]].X;
            double y1 = Points[m_ControlPoints[1]].Y;
            double pt2_dx = dy;
            double pt2_dy = -dx;

            double x2 = Points[m_ControlPoints[2]].X;
            double y2 = Points[m_ControlPoints[2]].Y;
            double pt3_dx = -dx;
            double pt3_dy = -dy;

            double x3 = Points[m_ControlPoints[3]].X;
            double y3 = Points[m_ControlPoints[3]].Y;
            double pt4_dx = -dy;
            double pt4_dy = dx;

            // Find the rectangle's corners.
            m_CurrentRectangle = new Autodesk.Revit.DB.XYZ[4];
            // Each corner joins two consecutive support lines. These are perpendicular and the
            // direction has unit length, so FindIntersection's denominator is -1 for any edge of
            // non-zero length.
            FindIntersection(x0, y0, x0 + pt1_dx, y0 + pt1_dy,
                x1, y1, x1 + pt2_dx, y1 + pt2_dy,
                ref m_CurrentRectangle[0]);
            FindIntersection(x1, y1, x1 + pt2_dx, y1 + pt2_dy,
                x2, y2, x2 + pt3_dx, y2 + pt3_dy,
                ref m_CurrentRectangle[1]);
            FindIntersection(x2, y2, x2 + pt3_dx, y2 + pt3_dy,
                x3, y3, x3 + pt4_dx, y3 + pt4_dy,
                ref m_CurrentRectangle[2]);
            FindIntersection(x3, y3, x3 + pt4_dx, y3 + pt4_dy,
                x0, y0, x0 + pt1_dx, y0 + pt1_dy,
                ref m_CurrentRectangle[3]);

            // Calculate the width and height of the
            // rectangle's bounding box.
            double dx0 = m_CurrentRectangle[0].X - m_CurrentRectangle[1].X;
            double dy0 = m_CurrentRectangle[0].Y - m_CurrentRectangle[1].Y;
            // Width and height pass through float, so the area keeps only float precision.
            float wid = (float)Math.Sqrt(dx0 * dx0 + dy0 * dy0);
            double dx1 = m_CurrentRectangle[1].X - m_CurrentRectangle[2].X;
            double dy1 = m_CurrentRectangle[1].Y - m_CurrentRectangle[2].Y;
            double hgt = (float)Math.Sqrt(dx1 * dx1 + dy1 * dy1);

            // See if we are saving this result.

            // If we have not checked anything yet,
            // save this result no matter what.
            if (m_BestRectangle == null)
            {
                // Runs only while m_BestRectangle is null, which ResetBoundingRect does not clear.
                // The first rectangle is kept whatever its area, with corners 0 and 1 as the edge
                // points.
                m_BestRectangle = new Autodesk.Revit.DB.XYZ[4];

                m_BestRectangle[0] = new Autodesk.Revit.DB.XYZ(m_CurrentRectangle[0].X, m_CurrentRectangle[0].Y, ZCoord);
                m_BestRectangle[1] = new Autodesk.Revit.DB.XYZ(m_CurrentRectangle[1].X, m_CurrentRectangle[1].Y, ZCoord);
                m_BestRectangle[2] = new Autodesk.Revit.DB.XYZ(m_CurrentRectangle[2].X, m_CurrentRectangle[2].Y, ZCoord);
                m_BestRectangle[3] = new Autodesk.Revit.DB.XYZ(m_CurrentRectangle[3].X, m_CurrentRectangle[3].Y, ZCoord);

                m_lastGoodXYZ1 = m_BestRectangle[0];
                m_lastGoodXYZ2 = m_BestRectangle[1];
            }


            // Only a rectangle with a side on the edge between neededPoint1 and neededPoint2, in
            // either order, is weighed by area.
            if(Points[next_index].IsAlmostEqualTo(neededPoint1) || Points[next_index].IsAlmostEqualTo(neededPoint2))
                if (Points[index].IsAlmostEqualTo(neededPoint1) || Points[index].IsAlmostEqualTo(neededPoint2))
                {
                    // Look at the rectangle's area.
                    m_CurrentArea = wid * hgt;
                    if (m_CurrentArea < m_BestArea)
                    {
                        m_lastGoodXYZ1 = null;
                        m_lastGoodXYZ2 = null;

                        // This is the new best rectangle.
                        m_BestArea = m_CurrentArea;
                        // m_BestRectangle now shares this array, so the ZCoord copies written
                        // below land in it too. The next pass allocates a new m_CurrentRectangle,
                        // so the saved one is not overwritten.
                        m_BestRectangle = m_CurrentRectangle;

                        for (int i = 0; i < m_CurrentRectangle.Length; i++)
                        {
                            XYZ resultPoint = new XYZ(m_CurrentRectangle[i].X, m_CurrentRectangle[i].Y, ZCoord);

                            // The first corner within 0.001 goes to m_lastGoodXYZ1; each later one
                            // overwrites m_lastGoodXYZ2.
                            if (edge.Distance(resultPoint) < 0.001)
                            {
                                if (m_lastGoodXYZ1 == null)
                                {
                                    m_lastGoodXYZ1 = resultPoint;
                                }
                                else
                                {
                                    m_lastGoodXYZ2 = resultPoint;
                                }
                            }

                            m_CurrentRectangle[i] = new XYZ(m_CurrentRectangle[i].X, m_CurrentRectangle[i].Y, ZCoord);
                        }
                    }
                }


        }


        /// <summary>
        /// Find the point of intersection between the lines (X1,Y1) --> (X2,Y2) and (A1,B1) --> (A2,B2).
        /// </summary>
        /// <returns>
        /// Return true if the lines intersect, otherwise false.
        /// True is returned also if the lines intersect but the
        /// segments do not intersect. In this case the result
        /// is the intersection point of the lines, not the
        /// segments.
        /// </returns>
        private bool FindIntersection(double X1, double Y1, double X2, double Y2, double A1, double B1, double A2, double B2, ref Autodesk.Revit.DB.XYZ intersect)
        {
            // Worked: (0,0)->(1,0) against (0.5,-1)->(0.5,1) gives denominator 2, t1 0.5 and the
            // point (0.5,0).
            double dx12 = X2 - X1;
            double dy12 = Y2 - Y1;
            double dx34 = A2 - A1;
            double dy34 = B2 - B1;

            // Solve for t1
            double denominator = (dx12 * dy34 - dy12 * dx34);

            // Below 0.001 the method returns false and leaves intersect unchanged. The threshold
            // is absolute, so it depends on the lengths of the direction vectors, not only their
            // angle.
            if (Math.Abs(denominator) < 0.001)
            {
                // The lines are parallel (or close enough to it).
                return false;
            }

            double t1 =
                ((Y1 - B1) * dx34 + (A1 - X1) * dy34) / denominator;

            // Find the point of intersection.
            if (intersect != null)
            {
                // Z is kept from the incoming point, else 0. FindBoundingRectangle passes empty
                // slots, so its corners have Z 0 until ZCoord is applied.
                intersect = new XYZ(X1 + t1 * dx12, Y1 + t1 * dy12, intersect.Z);
            }
            else
            {
                intersect = new XYZ(X1 + t1 * dx12, Y1 + t1 * dy12, 0);
            }
            return true;
        }

        private void FindDxDy(out double dx, out double dy, int i)
        {
            // Wraps so the last vertex pairs with vertex 0.
            int i1 = (i + 1) % m_NumPoints;
            dx = Points[i1].X - Points[i].X;
            dy = Points[i1].Y - Points[i].Y;
        }

        #region Points Convex
        // Add points to the list so all of them are inside or on the hull.
        public static List<XYZ> MakeConvexHull(List<XYZ> points)
        {
            // Get rid of extra points inside the minimum bounding rectangle.
            points = HullCull(points);


            // Initialize the hull to start at the leftmost, bottom-most point.
            XYZ hullPoint = points[0];

            // Start with the very top, then left corner
            foreach (XYZ p in points)
            {
                // HullCull returned a new list, so the Remove calls below leave the caller's list
                // untouched. The start is the lowest rounded Y, ties going to the lowest rounded
                // X; the strict < keeps the earliest of equal points.
                if (Tallenex.Revit.LE.Extentions.Utilities.DoubleUtilities.RoundTruncate(p.Y) < Tallenex.Revit.LE.Extentions.Utilities.DoubleUtilities.RoundTruncate(hullPoint.Y))
                {
                    hullPoint = p;
                }
                else
                {
                    if (Tallenex.Revit.LE.Extentions.Utilities.DoubleUtilities.RoundTruncate(p.Y) == Tallenex.Revit.LE.Extentions.Utilities.DoubleUtilities.RoundTruncate(hullPoint.Y))
                    {
                        if (Tallenex.Revit.LE.Extentions.Utilities.DoubleUtilities.RoundTruncate(p.X) < Tallenex.Revit.LE.Extentions.Utilities.DoubleUtilities.RoundTruncate(hullPoint.X))
                        {
                            hullPoint = p;
                        }
                    }
                }
            }

            List<XYZ> hull = new List<XYZ>();
            hull.Add(hullPoint);
            // The start leaves the candidates and is tested separately as the closing target.
            points.Remove(hullPoint);

            float previousAngle = 0;
            // Chain builder
            do
            {
                // (int) truncates toward zero, so points in the same unit cell compare as equal;
                // -0.5 and 0.5 both become 0.
                int tempx = (int)hull[hull.Count - 1].X;
                int tempy = (int)hull[hull.Count - 1].Y;

                hullPoint = points[0]; // It's just a start, not to be correct

                // A candidate in the same integer cell as the last hull point gets exactly 3600
                // from AngleValue, so the strict > never picks it.
                float bestAngle = 3600; // Initial sentinel value

                foreach (XYZ p in points)
                {
                    float angle = AngleValue(tempx, tempy, (int)p.X, (int)p.Y);
                    // Angles may not fall below the previous step's, so the chain turns one way
                    // only; the smallest such angle wins.
                    if (angle >= previousAngle && bestAngle > angle)
                    {
                        bestAngle = angle;
                        hullPoint = p;
                    }
                }

                // Add the hut the first point so polygon closed
                float test = AngleValue(tempx, tempy, (int)hull[0].X, (int)hull[0].Y);
                // Stop once the start is reachable at an angle no larger than the best candidate;
                // on a tie the chain closes.
                if (test >= previousAngle && bestAngle >= test)
                {
                    break;
                }

                hull.Add(hullPoint);
                points.Remove(hullPoint);
                previousAngle = bestAngle; // Will be used as previous angle on the next iteration
            } while (points.Count != 0);


            return hull;
        }

        // First cull the obviously interior points
        // 1) Find the smallest/largest X and Y
        // 2) 4 points are on the hull (extreme opposites)
        // 3) All other points are within those coordinates (kind of) so they are not on hull
        private static List<XYZ> HullCull(List<XYZ> points)
        {
            // Only points on or outside this box, compared at 3 decimals, are kept; points
            // strictly inside are dropped.
            RectangleF minMaxBox = GetMinMaxBox(points); ;

            List<XYZ> newPoints = new List<XYZ>();

            //4) Add points that are boundary to new list
            foreach (XYZ p in points)
            {
                // If the box has zero or negative width or height, every coordinate passes one of
                // the tests and all points are kept.
                if (System.Math.Round(p.X, 3) <= System.Math.Round(minMaxBox.Left, 3) ||
                    System.Math.Round(p.X, 3) >= System.Math.Round(minMaxBox.Right, 3) ||
                    System.Math.Round(p.Y, 3) <= System.Math.Round(minMaxBox.Top, 3) ||
                    System.Math.Round(p.Y, 3) >= System.Math.Round(minMaxBox.Bottom, 3))
                {
                    newPoints.Add(p);
                }

            }

            return newPoints;
        }


        // Return the smallest box that encloses the points.
        // If the points define a polygon, this box is a bounding rectangle.
        // Returns a RectangleF where left <= x <= right and
        // top <= y <= bottom.
        private static RectangleF GetMinMaxBox(List<XYZ> points)
        {
            // Start with no extreme points.
            XYZ ul = XYZ.Zero;
            XYZ ur = XYZ.Zero;
            XYZ ll = XYZ.Zero;
            XYZ lr = XYZ.Zero;
            GetMinMaxCorners(points, ref ul, ref ur, ref ll, ref lr);

            // Each side takes the inner of its two candidate values. Worked:
            // (0,0),(2,0),(2,2),(0,2) give a box from 0 to 2 both ways, so (1,1) is dropped.
            double left = ul.X;
            if (left < ll.X) left = ll.X;

            double right = lr.X;
            if (right > ur.X) right = ur.X;

            // Y
            double top = ul.Y;
            if (top < ur.Y) top = ur.Y;

            double bot = lr.Y;
            if (bot > ll.Y) bot = ll.Y;

            // float keeps about 7 significant digits, so large coordinates lose precision before
            // the 3-decimal comparison.
            return new RectangleF((float)left, (float)top,
                (float)(right - left), (float)(bot - top));
        }

        // Find the points with the smallest and largest X + Y and X - Y.
        // 4 hull points
        // On a simple closed polygon on all points these are the vertices of the convex hull
        private static void GetMinMaxCorners(List<XYZ> points, ref XYZ ul, ref XYZ ur, ref XYZ ll, ref XYZ lr)
        {
            // Start with no extreme points.
            ul = points[0];
            // Strict > keeps the earliest point on ties; an empty list fails at points[0].
            ur = ul;
            ll = ul;
            lr = ul;

            foreach (XYZ p in points)
            {
                // ul takes the smallest X+Y, ur the largest X-Y, ll the largest Y-X and lr the
                // largest X+Y.
                if (-p.X - p.Y > -ul.X - ul.Y) ul = p;
                if (p.X - p.Y > ur.X - ur.Y) ur = p;
                if (-p.X + p.Y > -ll.X + ll.Y) ll = p;
                if (p.X + p.Y > lr.X + lr.Y) lr = p;
            }
        }

        // Return the appropriate value an angle from 0 to 360 degree (But may actually be (360+90)) not 360. Normalised version on side.
        // You need to actuately draw that to fully understand it. Oh well
        private static float AngleValue(int x1, int y1, int x2, int y2)
        {
            // Pseudo-angle from deltaY/(|deltaX|+|deltaY|): 0 along +X, 90 along +Y, 180 along -X,
            // 270 along -Y, below 360 for distinct points. Worked: (0,0)->(1,1) gives 45,
            // (0,0)->(-1,1) gives 135.
            float tempRealAngle; // Must be float
            float theta;
            float deltaX = x2 - x1;
            float deltaY = y2 - y1;

            float dummyX = Math.Abs(deltaX); // Dummy variables hold unsigned absolute values
            float dummyY = Math.Abs(deltaY);

            // Coincident points get theta 40, i.e. 3600, equal to the sentinel in MakeConvexHull.
            if (dummyX + dummyY == 0)
                theta = 40;
            else
                theta = deltaY / (dummyX + dummyY);

            if (deltaX < 0)
                theta = 2 - theta;
            else if (deltaY < 0)
                theta = 4 + theta;

            tempRealAngle = theta * 90;
            return tempRealAngle;
        }
        #endregion
    }
}
