/*
 * Static geometry helpers for Revit lines, location curves and planes. They collect straight lines
 * from edges and element geometry, move, copy, split and re-derive element location lines, pick
 * highest points, lengthen and reorient lines, and test intersections, coplanarity and which side
 * of a line lies inside a profile. Endpoints are read through GetEndPoint and new lines are built
 * through NewLineBound or NewLineUnbound. Most methods catch any exception, log it through
 * DebugUtilities.WriteLine and return null, false, an empty list or a partial result, so callers
 * must check the return value rather than expect an exception. The methods keep no state between
 * calls; the ones that edit elements need an open transaction from the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.ApplicationServices;
using Microsoft.VisualBasic;
using Tallenex.Revit.LE.Extentions.Utilities;

namespace Tallenex.Revit.LE.Extentions.Common
{
    public partial class MyGeometry
    {
        /// <summary>
        /// Returns only the straight edges as lines; curved edges are skipped. A null document or
        /// edge list gives an empty list, and any exception returns the lines gathered so far.
        /// </summary>
        public static List<Line> GetEdgesAsLines(Document doc, List<Edge> edges, Transform t)
        {
            List<Line> lines = new List<Line>();
            try
            {
                if (doc != null && edges != null)
                {
                    foreach (Edge e in edges)
                    {
                        if (e != null)
                        {
                            Curve c = e.AsCurve();
                            if (c != null)
                            {
                                if (c is Line)
                                {
                                    Line line = c as Line;
                                    if (t != null)
                                    {
                                        // When a transform is given, each line goes through
                                        // GetLineTransformed, and a null result from it is dropped
                                        // by the check below.
                                        line = GetLineTransformed(doc, t, line);
                                    }
                                    if (line != null)
                                    {
                                        lines.Add(line);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine("  GetEdgesAsLines(Document doc, List<Edge> faceEdges, Transform t)  ", ex);
            }
            return lines;
        }

        /// <summary>
        /// True when the vectors match in either direction within IsAlmostEqualTo's tolerance, so
        /// (0,0,1) and (0,0,-1) count as equal. Any exception, for example from a null vector, is
        /// logged and gives false.
        /// </summary>
        public static bool IsVectorsEqualAnySide(XYZ vector1, XYZ vector2)
        {
            try
            {
                if (vector1.IsAlmostEqualTo(vector2) || vector1.IsAlmostEqualTo(vector2.Negate()))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" IsVectorsEqual(XYZ vector1, XYZ vector2)  ", ex);
            }
            return false;
        }

        /// <summary>
        /// Collects lines at the top level of the element's geometry and one level down inside each
        /// GeometryInstance's symbol geometry. Symbol lines are added in symbol coordinates,
        /// untransformed, and t is left holding the transform of the last instance met, or null if
        /// there is none. There is no try block here, so a null element or document throws to the
        /// caller.
        /// </summary>
        public static List<Line> GetLinesAll(Element oElement,out Transform t)
        {
            t = null;
            List<Line> lines = new List<Line>();
            Options options = oElement.Document.Application.Create.NewGeometryOptions();
            // References are computed and Fine detail is requested so the returned lines carry
            // references and the most detailed geometry.
            options.ComputeReferences = true;
            options.DetailLevel = Autodesk.Revit.DB.ViewDetailLevel.Fine;
            GeometryElement ge = oElement.get_Geometry(options);
            if (ge != null)
            {
                foreach (GeometryObject o in ge)
                {
                    if (o is Line)
                    {
                        Line line = (Line)o;
                        if (line != null)
                        {
                            lines.Add(line);
                        }
                    }
                    if (o is GeometryInstance)
                    {
                        GeometryInstance gInstance = (GeometryInstance)o;
                        t = gInstance.Transform;
                        GeometryElement ge2 = gInstance.GetSymbolGeometry();
                        if (ge2 != null)
                        {
                            foreach (GeometryObject o2 in ge2)
                            {
                                if (o2 is Line)
                                {
                                    Line line = (Line)o2;
                                    if (line != null)
                                    {
                                        lines.Add(line);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return lines;
        }

        /// <summary>
        /// Resolves the family instance's HostFace reference against its host element. If any step
        /// throws, for example when there is no host, the error is logged and null is returned.
        /// </summary>
        public static GeometryObject GetGeometryObjectFromFamilyInstanceHostFace(FamilyInstance familyInstance)
        {

            try
            {
                return familyInstance.Host.GetGeometryObjectFromReference(familyInstance.HostFace);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }


        /// <summary>
        /// Copies the element so that the start of its location line lands on point1, then replaces
        /// the copy's location line with point1→point2. Example: a pipe starting at (0,0,0) and
        /// point1 (5,0,0) gives an offset of (5,0,0). Returns null if the copy fails or any step
        /// throws.
        /// </summary>
        public static Element CopyElementOfLocationLine(Element pipe, XYZ point1, XYZ point2)
        {
            try
            {
                Element targetPipe = null;
                Document doc = pipe.Document;
                Autodesk.Revit.DB.Line oLine = GetLocationCurveCurve(pipe) as Autodesk.Revit.DB.Line;
                XYZ p0 = GetEndPoint(oLine,0);
                XYZ offset = point1 - p0;
                targetPipe = Tallenex.Revit.LE.Extentions.Utilities.ElementTransformUtilities.CopyElement(pipe, offset);
                if (targetPipe != null)
                {
                    LocationCurve pLocationCurve = GetLocationCurve(targetPipe);
                    Line newLine = NewLineBound(doc.Application.Create, point1, point2);
                    pLocationCurve.Curve = newLine;
                }
                // The document is regenerated even when no copy was made.
                DocumentManager.RegenerateWithRefreshActiveView(doc);
                return targetPipe;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" CopyElementOfLocationLine(Element pipe, XYZ point1, XYZ point2)  ", ex);
            }
            return null;
        }


        /// <summary>
        /// Replaces the element's location line with point1→point2. If Location is not a
        /// LocationCurve the cast yields null, the assignment throws, and the error is only logged.
        /// </summary>
        public static void ChangeLocationLine(Element element, XYZ point1, XYZ point2)
        {
            try
            {
                LocationCurve lineLocationCurve = element.Location as LocationCurve;
                Line newLine = NewLineBound(element.Document.Application.Create, point1, point2);
                lineLocationCurve.Curve = newLine;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }


        /// <summary>
        /// Builds the beam's location line raised to its top face. It returns null if the beam has
        /// no location line, if that curve is not a straight line, or if any step throws.
        /// </summary>
        public static Line GetTopBoundLine(Autodesk.Revit.ApplicationServices.Application oApplication, FamilyInstance beam)
        {
            List<Autodesk.Revit.DB.Face> lFaces;
            try
            {
                if (beam.Location == null)
                {
                    return null;
                }
                Location oLocation = beam.Location;
                if (!(oLocation is LocationCurve))
                {
                    return null;
                }
                LocationCurve locationCurve = oLocation as LocationCurve;
                if (!(locationCurve.Curve is Autodesk.Revit.DB.Line))
                {
                    return null;
                }
                Autodesk.Revit.DB.Line oLine = locationCurve.Curve as Autodesk.Revit.DB.Line;
                XYZ p21 = GetEndPoint(oLine, 0);
                XYZ p22 = GetEndPoint(oLine, 1);
                double dz = 0;
                double BeamH = ElementInfoCS.GetBeamH(beam);
                // The Z_JUSTIFICATION value picks the vertical shift dz applied to both endpoints;
                // values other than 0 to 3 leave dz at 0.
                Autodesk.Revit.DB.Parameter pPlacementRefLevel = beam.get_Parameter(BuiltInParameter.Z_JUSTIFICATION);
                int placementRefLevel = pPlacementRefLevel.AsInteger();
                switch (placementRefLevel)
                {
                    case 0:
                        dz = 0;
                        break;
                    case 1:
                        // Example: BeamH 2.0 gives dz 1.0, so both endpoints rise by 1.0.
                        dz = BeamH / 2;
                        break;
                    case 2:
                        dz = BeamH;
                        break;
                    // This case takes the Y_JUSTIFICATION value and divides it by the cosine of
                    // the beam's angle to the horizontal. Example: value 0.5 at 30° (0.5236 rad)
                    // gives 0.5 / 0.866 ≈ 0.577. Below 0.001 rad the division is skipped.
                    case 3:
                        {
                            Autodesk.Revit.DB.Parameter pYZJustification = beam.get_Parameter(BuiltInParameter.Y_JUSTIFICATION);
                            if (pYZJustification != null)
                            {
                                double val = pYZJustification.AsDouble();
                                dz = val;
                                double beta = GetAngleWithHorizontalPlain(beam);
                                if (System.Math.Abs(beta) > 0.001)
                                {
                                    dz = dz / System.Math.Cos(beta);
                                }
                            }
                        }
                        break;
                }
                Autodesk.Revit.DB.Line newLine = NewLineBound(oApplication.Create, new XYZ(p21.X, p21.Y, p21.Z + dz), new XYZ(p22.X, p22.Y, p22.Z + dz));
                // A non-zero cut rotation moves the top off the raised line, so the line is
                // snapped to the nearest face of the beam found straight up or down from its
                // midpoint.
                double dAngle = ElementInfoCS.GetParameterValueAsDoubleNotNullable(beam, BuiltInParameter.STRUCTURAL_BEAM_CUT_ROTATION);
                if (System.Math.Abs(dAngle) > 0.001)
                {
                    Autodesk.Revit.DB.Line l;
                    var op = new
                    {
                        p = GetPointLineMiddle(newLine)
                    };
                    // An unbounded vertical line through the midpoint is intersected with the
                    // beam's faces by GetIntersections.
                    l = NewLineUnbound(oApplication.Create, op.p, new XYZ(0.0f, 0.0f, 1.0f));
                    lFaces = null;
                    List<XYZ> pts = MyGeometry.GetIntersections(l, beam, ref lFaces);
                    var results = from p in pts
                                  select new
                                  {
                                      point = p,
                                      dist = op.p.DistanceTo(p)                               
                                  } into xist
                                  orderby xist.dist
                                  select xist;
                    // First takes the hit closest to the midpoint. With no hits, First throws
                    // InvalidOperationException; the catch logs it and the method returns null.
                    var result = (from p in results
                                  select new
                                  {
                                      point=p.point,
                                      dist=p.dist
                                  }).First();
                    XYZ p21_new, p22_new;
                    p21_new = null;
                    p22_new = null;
                    // If the nearest hit is below the midpoint the line is lowered, otherwise
                    // raised, by that distance plus 0.001.
                    if ((op.p.Z - result.point.Z) > 0.0)
                    {
                        p21_new = new XYZ(GetEndPoint(newLine, 0).X, GetEndPoint(newLine, 0).Y, GetEndPoint(newLine, 0).Z - (result.dist + 0.001)); 
                        p22_new = new XYZ(GetEndPoint(newLine, 1).X, GetEndPoint(newLine, 1).Y, GetEndPoint(newLine, 1).Z - (result.dist + 0.001));
                    }
                    else
                    {
                        p21_new = new XYZ(GetEndPoint(newLine, 0).X, GetEndPoint(newLine, 0).Y, GetEndPoint(newLine, 0).Z + (result.dist + 0.001));
                        p22_new = new XYZ(GetEndPoint(newLine, 1).X, GetEndPoint(newLine, 1).Y, GetEndPoint(newLine, 1).Z + (result.dist + 0.001));
                    }
                    newLine = NewLineBound(oApplication.Create, p21_new, p22_new);
                }
                return newLine;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }


        /// <summary>
        /// Splits a line-based element at a point into two elements. The original is cut back to
        /// start→point and a copy is given point→end. The new element is returned, or null when
        /// nothing was split.
        /// </summary>
        public static Element SplitElement(Element element, XYZ point)
        {
            try
            {
                Element newElement = null;
                Document doc = element.Document;
                Curve pipeCurve = GetLocationCurveCurve(element);
                XYZ point0 = GetEndPoint(pipeCurve, 0);
                XYZ point1 = GetEndPoint(pipeCurve, 1);
                XYZ newPoint = GetPointProjected(pipeCurve, point);
                // A split happens only when the point lies on the curve within 0.001 and is more
                // than 0.001 from either end. Otherwise the element is left unchanged and null is
                // returned.
                if (newPoint.DistanceTo(point) < 0.001)
                {
                    if (newPoint.DistanceTo(point0) > 0.001 && newPoint.DistanceTo(point1) > 0.001)
                    {
                        Autodesk.Revit.DB.Line oLine = GetLocationCurveCurve(element) as Autodesk.Revit.DB.Line;
                        LocationCurve pLocationCurve = GetLocationCurve(element);
                        if (oLine != null)
                        {
                            // Example: a curve (0,0,0)→(10,0,0) split at (4,0,0) first becomes
                            // (0,0,0)→(4,0,0).
                            Line newline = NewLineBound(doc.Application.Create, point0, newPoint);
                            pLocationCurve.Curve = newline;

                            // The document is regenerated before copying so the copy is made from
                            // the shortened element.
                            DocumentManager.RegenerateDocument(doc);

                            // The offset equals the shortened line's start→end vector, newPoint −
                            // point0, which moves the copy's start onto the split point. In the
                            // example it is (4,0,0).
                            XYZ offset = GetEndPoint(newline, 1) - GetEndPoint(newline, 0);
                            newElement = Tallenex.Revit.LE.Extentions.Utilities.ElementTransformUtilities.CopyElement(element, offset);
                            if (newElement != null)
                            {
                                LocationCurve pLocationCurve2 = GetLocationCurve(newElement);
                                // In the example the copy ends up as (4,0,0)→(10,0,0).
                                Line newline2 = NewLineBound(doc.Application.Create, newPoint, point1);
                                pLocationCurve2.Curve = newline2;
                            }
                            else
                            {
                                // No copy was made, so the original gets its full length back.
                                pLocationCurve.Curve = oLine;
                            }
                            DocumentManager.RegenerateDocument(doc);
                        }
                    }
                }
                return newElement;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" SplitElement(Element element, XYZ point)  ", ex);
            }
            return null;
        }


        /// <summary>
        /// Returns the highest endpoint Z over all curves. An empty array returns DOUBLE_MIN_VALUE
        /// unchanged, and an exception returns the maximum found so far.
        /// </summary>
        public static double GetTopZ(CurveArray oCurveArray)
        {
            double topZ = DOUBLE_MIN_VALUE;
            try
            {
                foreach (Autodesk.Revit.DB.Curve oCurve in oCurveArray)
                {
                    if (topZ < GetEndPoint(oCurve, 0).Z)
                    {
                        topZ = GetEndPoint(oCurve, 0).Z;
                    }
                    if (topZ < GetEndPoint(oCurve, 1).Z)
                    {
                        topZ = GetEndPoint(oCurve, 1).Z;
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetTopZ(Autodesk.Revit.DB.CurveArray oCurveArray)  ", ex);
            }
            return topZ;
        }

        /// <summary>
        /// Returns the point with the greatest Z. On ties the earliest point is kept; an empty list
        /// gives null, and a null list throws inside the try and also gives null.
        /// </summary>
        public static XYZ GetTopPoint(List<XYZ> oPoints)
        {
            XYZ topPoint = null;
            try
            {
                foreach (XYZ oPoint in oPoints)
                {
                    if (topPoint != null)
                    {
                        if (topPoint.Z < oPoint.Z)
                        {
                            topPoint = oPoint;
                        }
                    }
                    else
                    {
                        topPoint = oPoint;
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetTopPoint(List<Autodesk.Revit.DB.XYZ> oPoints)  ", ex);
            }
            return topPoint;
        }


        /// <summary>
        /// Returns the higher endpoint. When both Z values are equal, the end point, not the start,
        /// is returned.
        /// </summary>
        public static XYZ GetTopPoint(Autodesk.Revit.DB.Curve oLine)
        {
            try
            {
                XYZ p1 = GetEndPoint(oLine, 0);
                XYZ p2 = GetEndPoint(oLine, 1);
                if (p1.Z > p2.Z)
                {
                    return p1;
                }
                else
                {
                    return p2;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetTopPoint(Autodesk.Revit.DB.Curve oLine)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Returns a new bound line with its start moved outward by lengthenStart and its end moved
        /// outward by lengthenEnd along the line's own direction.
        /// </summary>
        public static Autodesk.Revit.DB.Line LengthenLine(Autodesk.Revit.Creation.Application objCreationApplication, Autodesk.Revit.DB.Line sourceLine, double lengthenStart, double lengthenEnd)
        {
            XYZ pStart = GetEndPoint(sourceLine, 0), pEnd = GetEndPoint(sourceLine, 1);
            LengthenLine(objCreationApplication, ref pStart, ref pEnd, lengthenStart, lengthenEnd);
            return NewLineBound(objCreationApplication, pStart, pEnd);
        }

        /// <summary>
        /// Each end moves away from the other end, so positive values lengthen and negative values
        /// shorten. Example: (0,0,0)→(10,0,0) with 1 and 2 becomes (-1,0,0)→(12,0,0).
        /// </summary>
        public static void LengthenLine(Autodesk.Revit.Creation.Application objCreationApplication, ref XYZ pStart, ref XYZ pEnd, double lengthenStart, double lengthenEnd)
        {
            XYZ pStart2 = pStart + (pStart - pEnd).Normalize() * lengthenStart;
            XYZ pEnd2 = pEnd + (pEnd - pStart).Normalize() * lengthenEnd;
            // Both new points are computed before either ref argument is written, so the second
            // point is not computed from an already moved first point.
            pStart = pStart2;
            pEnd = pEnd2;
        }

        /// <summary>
        /// Returns the angle between the direction and its projection onto the XY plane, in radians
        /// from 0 to π/2. Upward and downward slopes of the same steepness give the same value.
        /// Example: (1,0,1) gives π/4.
        /// </summary>
        public static double SlopeAngle(XYZ direction)
        {
            XYZ fromVector = direction.Normalize();
            XYZ toVector = new XYZ(fromVector.X, fromVector.Y, 0f);
            // The unit vector's horizontal part is shorter than 0.01 only for near-vertical
            // directions. These return π/2 directly, because normalizing and measuring against an
            // almost zero vector would not give a usable angle.
            if (toVector.GetLength() < 0.01)
            {
                return System.Math.PI / 2;
            }
            toVector = toVector.Normalize();
            return fromVector.AngleTo(toVector);
        }


        /// <summary>
        /// Measures the slope of the chord from the curve's start to its end.
        /// </summary>
        public static double SlopeAngle(Curve line)
        {
            XYZ fromVector = GetEndPoint(line, 1) - GetEndPoint(line, 0);
            return SlopeAngle(fromVector);
        }


        /// <summary>
        /// Returns a new bound line that runs from the lower endpoint to the higher one. When both
        /// ends are at equal height, the endpoints are swapped.
        /// </summary>
        public static Autodesk.Revit.DB.Line MakeLineUpward(Autodesk.Revit.ApplicationServices.Application oApplication, Autodesk.Revit.DB.Line line)
        {
            XYZ p1 = GetEndPoint(line, 0);
            XYZ p2 = GetEndPoint(line, 1);
            Autodesk.Revit.DB.Line newLine = null;
            if (p1.Z < p2.Z)
            {
                newLine = NewLineBound(oApplication.Create, p1, p2);
            }
            else
            {
                newLine = NewLineBound(oApplication.Create, p2, p1);
            }
            return newLine;
        }



        /// <summary>
        /// Returns the shortest of the four endpoint-to-endpoint distances. Interior points are not
        /// considered, so two lines that cross mid-span can still report a positive distance.
        /// </summary>
        public static double Distance(Autodesk.Revit.DB.Line oLine1, Autodesk.Revit.DB.Line oLine2)
        {
            XYZ p11 = GetEndPoint(oLine1, 0);
            XYZ p12 = GetEndPoint(oLine1, 1);
            XYZ p21 = GetEndPoint(oLine2, 0);
            XYZ p22 = GetEndPoint(oLine2, 1);
            double dist = p11.DistanceTo(p21);
            dist = System.Math.Min(dist, p11.DistanceTo(p22)) ;
            dist = System.Math.Min(dist, p12.DistanceTo(p21));
            dist = System.Math.Min(dist, p12.DistanceTo(p22));
            return dist;
        }

        /// <summary>
        /// Chooses whether each curve is treated as bounded, then calls the point-based overload.
        /// UseDefault follows the curve's IsBound, True forces bounded, and False (the switch
        /// default) leaves it unbounded.
        /// </summary>
        public static XYZ LineLineIntersectionProjectedOnZ(Autodesk.Revit.DB.Curve l1, Autodesk.Revit.DB.Curve l2, double z, ref XYZ intersectionOnL1, ref XYZ intersectionOnL2, TriState l1IsBound = TriState.UseDefault, TriState l2IsBound = TriState.UseDefault, Autodesk.Revit.ApplicationServices.Application application = null)
        {
            bool useBound1 = false;
            bool useBound2 = false;
            switch (l1IsBound)
            {
                case TriState.UseDefault:
                    useBound1 = l1.IsBound;
                    break;
                case TriState.True:
                    useBound1 = true;
                    break;
            }
            switch (l2IsBound)
            {
                case TriState.UseDefault:
                    useBound2 = l2.IsBound;
                    break;
                case TriState.True:
                    useBound2 = true;
                    break;
            }
            return LineLineIntersectionProjectedOnZ(GetEndPoint(l1, 0), GetEndPoint(l1, 1), GetEndPoint(l2, 0), GetEndPoint(l2, 1), z, ref intersectionOnL1, ref intersectionOnL2, useBound1, useBound2, application);
        }

        /// <summary>
        /// Finds where the two lines cross in plan by flattening all four points to height z and
        /// intersecting them there. It then recovers the matching 3D point on each original line by
        /// intersecting that line with a vertical line through the plan intersection. Returns the
        /// flattened point, whose Z is z.
        /// </summary>
        public static XYZ LineLineIntersectionProjectedOnZ(XYZ x1, XYZ x2, XYZ x3, XYZ x4, double z, ref XYZ intersectionOnL1, ref XYZ intersectionOnL2, bool isBound1 = true, bool isBound2 = true, Autodesk.Revit.ApplicationServices.Application application = null)
        {
            intersectionOnL1 = null;
            intersectionOnL2 = null;
            XYZ xp1 = new XYZ(x1.X, x1.Y, z);
            XYZ xp2 = new XYZ(x2.X, x2.Y, z);
            XYZ xp3 = new XYZ(x3.X, x3.Y, z);
            XYZ xp4 = new XYZ(x4.X, x4.Y, z);
            XYZ intersection = LineLineIntersection(xp1, xp2, xp3, xp4, isBound1, isBound2);
            if (intersection == null)
            {
                return null;
            }
            // A second point one unit higher defines the vertical line. That line is passed as
            // unbounded so it can reach any height on the original lines.
            XYZ intersection2 = new XYZ(intersection.X, intersection.Y, intersection.Z + 1f);
            intersectionOnL1 = LineLineIntersection(x1, x2, intersection, intersection2, isBound1, false);
            intersectionOnL2 = LineLineIntersection(x3, x4, intersection, intersection2, isBound2, false);
            // If either original line does not reach the vertical line, both outputs are cleared
            // so callers never get only one of them.
            if (intersectionOnL1 == null || intersectionOnL2 == null)
            {
                intersectionOnL1 = null;
                intersectionOnL2 = null;
                return null;
            }
            return intersection;
        }


        /// <summary>
        /// line1=x1+(x2-x1)L1
        /// line2=x3+(x4-x3)L2
        /// x1+(x2-x1)L1=x3+(x4-x3)L2
        /// if line2 is bound, then 0<=L2<=1
        /// if line1 is bound, then 0<=L1<=1
        /// </summary>
        public static XYZ LineLineIntersection(XYZ x1, XYZ x2, XYZ x3, XYZ x4, bool isBound1, bool isBound2)
        {
            XYZ p1p2 = x2 - x1;
            XYZ p3p4 = x4 - x3;
            XYZ p1p3 = x3 - x1;

            // The scalar triple product is zero for coplanar lines. Its size grows with the vector
            // lengths, so the 0.03 tolerance, applied after rounding to two decimals, is looser or
            // tighter depending on how long the lines are.
            double d = p1p3.DotProduct(p1p2.CrossProduct(p3p4));
            if (System.Math.Round(System.Math.Abs(d), 2) > 0.03)
            {
                return null;
            }

            // L1 = ((p1p3 × p3p4) · (p1p2 × p3p4)) / |p1p2 × p3p4|². Example: x1 (0,0,0), x2
            // (2,0,0), x3 (1,-1,0), x4 (1,1,0) gives 8 / 16 = 0.5, so the intersection is (1,0,0).
            double L1 = p1p3.CrossProduct(p3p4).DotProduct(p1p2.CrossProduct(p3p4));
            double L12 = System.Math.Pow(p1p2.CrossProduct(p3p4).GetLength(), 2);
            // Parallel or zero-length lines have a cross product near zero. They are rejected
            // here, before the division.
            if (System.Math.Abs(L12) < 0.001)
            {
                return null;
            }
            L1 = L1 / L12;
            if (isBound1)
            {
                if (L1 < 0.0 || L1 > 1.0)
                {
                    return null;
                }
            }
            if (isBound2)
            {
                double L2 = ((-p1p3).CrossProduct(p1p2)).DotProduct(p3p4.CrossProduct(p1p2));
                double L22 = System.Math.Pow(p3p4.CrossProduct(p1p2).GetLength(), 2);
                if (System.Math.Abs(L22) < 0.001)
                {
                    return null;
                }
                L2 = L2 / L22;
                if (L2 < 0.0 || L2 > 1.0)
                {
                    return null;
                }
            }
            return x1 + p1p2 * L1;
        }


        /// <summary>
        /// True when point la lies on the plane through p with normal n and the direction la→lb is
        /// perpendicular to n, each within 0.001. The values are scaled by n's length, so the
        /// tolerance is in true distance only for a unit normal.
        /// </summary>
        public static bool LineLiesOnThePlane(XYZ n, XYZ p, XYZ la, XYZ lb)
        {
            double k = -p.DotProduct(n);
            double D = -k - la.DotProduct(n);
            double D2 = (lb - la).DotProduct(n);
            if (System.Math.Abs(D2) < 0.001 && System.Math.Abs(D) < 0.001)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Casts a ray from the line's midpoint towards its right side, defined as direction ×
        /// normal, and counts crossings with the profile's curves. An odd count means the right
        /// side is inside the profile.
        /// </summary>
        public static bool RightOfLineIsInsideOfCurveArray(Autodesk.Revit.ApplicationServices.Application application, Autodesk.Revit.DB.Line line, XYZ normal, CurveArray profile)
        {
            XYZ dirLine = (GetEndPoint(line, 1) - GetEndPoint(line, 0)).Normalize();
            XYZ p = (GetEndPoint(line, 0) + GetEndPoint(line, 1)) / 2.0;
            XYZ dirRight = dirLine.CrossProduct(normal).Normalize();
            // The ray starts 0.01 off the line so the line's own edge in the profile is not
            // counted. It reaches only 500 units, so crossings farther away are not seen.
            Autodesk.Revit.DB.Line line2 = NewLineBound(application.Create, p + dirRight * 0.01, p + dirRight * 500.0);
            int n = 0;
            foreach (Autodesk.Revit.DB.Curve curve in profile)
            {
                IntersectionResultArray res = null;
                if (curve.Intersect(line2, out res) == SetComparisonResult.Overlap)
                {
                    foreach (IntersectionResult ir in res)
                    {
                        // Hits within 0.001 of a curve's start are skipped. In a closed loop where
                        // each curve starts where the previous one ends, a ray through a shared
                        // corner is then counted once instead of twice.
                        if (ir.XYZPoint.DistanceTo(GetEndPoint(curve, 0)) >= 0.001)
                        {
                            n = n + 1;
                        }
                    }
                }
            }
            return n % 2 == 1;
        }

        /// <summary>
        /// True when the right-hand direction, line direction × normal, points below the
        /// horizontal.
        /// </summary>
        public static bool RightOfLineIsDownward(Autodesk.Revit.ApplicationServices.Application application, Autodesk.Revit.DB.Line line, XYZ normal)
        {
            XYZ dirLine = (GetEndPoint(line, 1) - GetEndPoint(line, 0)).Normalize();
            XYZ p = (GetEndPoint(line, 0) + GetEndPoint(line, 1)) / 2.0;
            XYZ dirRight = dirLine.CrossProduct(normal).Normalize();
            return dirRight.Z < 0.0;
        }

        /// <summary>
        /// Applies trans1, then trans2, then trans3 to each endpoint. Transforms do not in general
        /// commute, so changing the order changes the result.
        /// </summary>
        public static Autodesk.Revit.DB.Line TransformLine(Autodesk.Revit.ApplicationServices.Application oApplication, Autodesk.Revit.DB.Line line, Transform trans1, Transform trans2, Transform trans3)
        {
            XYZ newP1 = trans3.OfPoint(trans2.OfPoint(trans1.OfPoint(GetEndPoint(line, 0))));
            XYZ newP2 = trans3.OfPoint(trans2.OfPoint(trans1.OfPoint(GetEndPoint(line, 1))));
            return NewLineBound(oApplication.Create, newP1, newP2);
        }


        /// <summary>
        /// Normals are compared by point distance under 0.001, so opposite or unnormalized normals
        /// of the same plane count as different planes. The second check tests p2 against the first
        /// plane.
        /// </summary>
        public static bool IsTheSamePlane(XYZ n1, XYZ p1, XYZ n2, XYZ p2)
        {
            if (n1.DistanceTo(n2) < 0.001 && PointLiesOnThePlane(n1, p1, p2))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// D = (tp − p) · n is the signed offset of tp from the plane, scaled by n's length. The
        /// point counts as on the plane when |D| &lt; 0.001.
        /// </summary>
        public static bool PointLiesOnThePlane(XYZ n, XYZ p, XYZ tp)
        {
            double k = -p.DotProduct(n);
            double D = tp.DotProduct(n) + k;
            if (System.Math.Abs(D) < 0.001)
            {
                return true;
            }
            return false;
        }
    }
}
