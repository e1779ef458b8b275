/*
 * Static Revit geometry helpers. They classify an element's geometry as top-level solid or
 * family-instance geometry, and collect faces from both kinds. They draw model lines, curves and
 * arrow markers into a document, and they do vector math on lines and planes. Every drawing
 * overload ends in DrawLine(Document, XYZ, XYZ) or DrawCurve, which build a sketch plane holding
 * the segment and then create a model curve. Revit only accepts such creation calls inside an open
 * transaction. Endpoints are always read through GetEndPoint, and new lines are built through the
 * NewLine/NewLineBound/NewLineUnbound helpers of this partial class.
 */
namespace Tallenex.Revit.LE.Extentions.Common
{
    using System;
    using System.Collections.Generic;
    using Tallenex.Revit.LE.Extentions.Common.StorageClasses;
    using Tallenex.Revit.LE.Extentions.Utilities;
    using Autodesk.Revit.Creation;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Structure;
    using Autodesk.Revit.UI;

    using Document = Autodesk.Revit.DB.Document;

    using Grid = Autodesk.Revit.DB.Grid;

    public partial class MyGeometry
    {
        public const double DOUBLE_MIN_VALUE = -1E+18;

        public const double DOUBLE_MAX_VALUE = 1E+18;

        /// <summary>
        /// Scans the element's geometry and sets two flags. bIsSolid is set by any face on a
        /// top-level Solid. bIsInstance is set by any face on a Solid inside a GeometryInstance.
        /// The result is Instance only when just the instance flag is set, Solid only when just the
        /// solid flag is set, and Undefined when both or neither are set. For example, a family
        /// instance whose geometry all lives inside its GeometryInstance returns Instance, while
        /// one that also has a top-level solid returns Undefined.
        /// </summary>
        public static ElementGeometryType GetElementGeometryType(Element oElement)
        {
            ElementGeometryType rValue = ElementGeometryType.Undefined;

            var bIsSolid = false;
            var bIsInstance = false;

            // Fine detail asks for the fullest geometry. ComputeReferences makes the returned
            // faces carry references that other Revit API calls can use.
            var oOptions = oElement.Document.Application.Create.NewGeometryOptions();
            oOptions.ComputeReferences = true;
            oOptions.DetailLevel = ViewDetailLevel.Fine;

            var oGeometryElement = oElement.get_Geometry(oOptions);
            if (oGeometryElement != null)
            {
                foreach (var geomObj in oGeometryElement)
                {
                    if (geomObj is Solid)
                    {
                        var geomSolid = geomObj as Solid;
                        if (geomSolid.Faces != null)
                        {
                            var itFaces = geomSolid.Faces.ForwardIterator();
                            while (itFaces.MoveNext())
                            {
                                // A solid with no faces, such as an empty placeholder solid, never
                                // sets the flag.
                                if (itFaces.Current is Face)
                                {
                                    bIsSolid = true;
                                }
                            }
                        }
                    }

                    if (geomObj is GeometryInstance)
                    {
                        var geomInstance = geomObj as GeometryInstance;

                        var oInstanceGeometryElement = geomInstance.GetInstanceGeometry();
                        if (oInstanceGeometryElement != null)
                        {
                            foreach (var geomObj1 in oInstanceGeometryElement)
                            {
                                if (geomObj1 is Solid)
                                {
                                    var geomSolid = geomObj1 as Solid;
                                    if (geomSolid.Faces != null)
                                    {
                                        var itFaces = geomSolid.Faces.ForwardIterator();
                                        while (itFaces.MoveNext())
                                        {
                                            if (itFaces.Current is Face)
                                            {
                                                bIsInstance = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // If both flags are set, neither branch runs and the result stays Undefined.
            if (bIsInstance && (!bIsSolid))
            {
                rValue = ElementGeometryType.Instance;
            }

            if ((!bIsInstance) && bIsSolid)
            {
                rValue = ElementGeometryType.Solid;
            }

            return rValue;
        }

        /// <summary>
        /// Returns the unit chord direction of a line or arc, turned to a fixed orientation. If the
        /// ends differ in Z it points upward. If the ends share X it points toward +Y. Otherwise it
        /// points toward +X. Example: start (5,0,0), end (0,0,0) gives linevector (-1,0,0); X is
        /// negative, so the result comes from GetVector(end, start). Other curve types, or an
        /// exception (which is logged), give null.
        /// </summary>
        public static XYZ GetVectorOfCurveByToPositiveDirection(Curve curve)
        {
            try
            {
                if (curve is Line || curve is Arc)
                {
                    var ptStart1 = GetEndPoint(curve, 0);
                    var ptEnd1 = GetEndPoint(curve, 1);
                    var linevector = (ptEnd1 - ptStart1).Normalize();
                    // Z is tested first, so any sloped line is turned upward whatever its
                    // direction in plan.
                    if (!DoubleUtilities.IsDoublesEqual(ptStart1.Z, ptEnd1.Z))
                    {
                        if (ptStart1.Z > ptEnd1.Z)
                        {
                            return GetVector(ptEnd1, ptStart1);
                        }

                        return linevector;
                    }

                    // A line running along Y has X of about zero, so the X sign test below cannot
                    // orient it; this case is decided by Y instead.
                    if (DoubleUtilities.IsDoublesEqual(ptStart1.X, ptEnd1.X) && (ptStart1.Y > ptEnd1.Y))
                    {
                        return GetVector(ptEnd1, ptStart1);
                    }

                    if (linevector.X < 0)
                    {
                        return GetVector(ptEnd1, ptStart1);
                    }

                    return linevector;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetVectorOfCurve(Autodesk.Revit.DB.Curve curve)  ", ex);
            }

            return null;
        }

        /// <summary>
        /// Returns the angle in radians, from 0 to π, between the start-to-end chords of the two
        /// curves. The result depends on curve direction: lines along +X and -X give π, and
        /// reversing one of them gives 0.
        /// </summary>
        public static double CurveAngle(Curve oCurve1, Curve oCurve2)
        {
            var vers1 = GetEndPoint(oCurve1, 1) - GetEndPoint(oCurve1, 0);
            var vers2 = GetEndPoint(oCurve2, 1) - GetEndPoint(oCurve2, 0);
            return vers1.AngleTo(vers2);
        }

        /// <summary>
        /// Draws a segment centred on point that runs from point + vector*linearOffset to point -
        /// vector*linearOffset. Example: point (0,0,0), vector (1,0,0), offset 2 draws from (2,0,0)
        /// to (-2,0,0). The total length is 2·linearOffset·|vector|.
        /// </summary>
        public static ModelLine DrawLine(Document oDocument, XYZ point, XYZ vector, double linearOffset)
        {
            var ptStart = point + (vector * linearOffset);
            var ptEnd = point - (vector * linearOffset);

            return DrawLine(oDocument, ptStart, ptEnd);
        }

        public static ModelLine DrawLine(Document document, Curve line)
        {
            return DrawLine(document, line, 0);
        }

        /// <summary>
        /// Raises both endpoints by offset in Z, so the copy is drawn above the original curve and
        /// does not overlap it.
        /// </summary>
        public static ModelLine DrawLine(Document oDocument, Curve line, double offset)
        {
            return DrawLine(
                oDocument,
                GetEndPoint(line, 0) + new XYZ(0, 0, offset),
                GetEndPoint(line, 1) + new XYZ(0, 0, offset));
        }

        /// <summary>
        /// The sketch plane must contain the segment, so its normal is the direction crossed with a
        /// reference axis. Z is used unless the direction is nearly vertical (|Z| ≥ 0.9), where
        /// crossing with Z would give an almost zero vector. Example: direction (0,0,1) crossed
        /// with (1,0,0) gives normal (0,1,0), a plane through XYZ1 that contains the vertical line.
        /// The "as" cast returns null if the created curve is not a ModelLine.
        /// </summary>
        public static ModelLine DrawLine(Document oDocument, XYZ XYZ1, XYZ XYZ2)
        {
            var objCreationDocument = oDocument.Create;
            var objCreationApplication = oDocument.Application.Create;

            var vStart = (XYZ2 - XYZ1).Normalize();
            XYZ vUnChanged = null;
            if (Math.Abs(vStart.Z) < 0.9)
            {
                vUnChanged = new XYZ(0, 0, 1);
            }
            else
            {
                vUnChanged = new XYZ(1, 0, 0);
            }

            var vUp = vStart.CrossProduct(vUnChanged).Normalize();
            var oPlane = objCreationApplication.NewPlane(vUp, XYZ1);
            var oSketchPlane = objCreationDocument.NewSketchPlane(oPlane);
            var oLine = NewLine(objCreationApplication, XYZ1, XYZ2, true);

            return objCreationDocument.NewModelCurve(oLine, oSketchPlane) as ModelLine;
        }

        /// <summary>
        /// Same plane choice as DrawLine, except that an arc uses its own Normal so that the sketch
        /// plane contains the whole arc and not just its chord. The curve passed in is used as it
        /// is, so arcs keep their shape.
        /// </summary>
        public static ModelCurve DrawCurve(Document oDocument, Curve curve)
        {
            var objCreationDocument = oDocument.Create;
            var objCreationApplication = oDocument.Application.Create;

            var vStart = (GetEndPoint(curve, 1) - GetEndPoint(curve, 0)).Normalize();
            XYZ vUnChanged = null;
            if (Math.Abs(vStart.Z) < 0.9)
            {
                vUnChanged = new XYZ(0, 0, 1);
            }
            else
            {
                vUnChanged = new XYZ(1, 0, 0);
            }

            var vUp = curve is Arc ? ((Arc)curve).Normal : vStart.CrossProduct(vUnChanged).Normalize();
            var oPlane = objCreationApplication.NewPlane(vUp, GetEndPoint(curve, 0));
            var oSketchPlane = objCreationDocument.NewSketchPlane(oPlane);
            NewLine(
                objCreationApplication,
                GetEndPoint(curve, 0),
                GetEndPoint(curve, 1),
                true);

            return objCreationDocument.NewModelCurve(curve, oSketchPlane);
        }

        public static void DrawVector(Document oDocument, XYZ start, XYZ vector)
        {
            DrawVector(oDocument, start, vector, 0);
        }

        /// <summary>
        /// Draws the shaft from start, raised by offset, to end1, then four short strokes from the
        /// tip. Each stroke runs back 0.2 along the unit vector and out ±0.1 in X and Y. Example:
        /// vector (1,0,0) puts one stroke end at end1 + (0.1,0.1,0) − (0.2,0,0) = end1 +
        /// (−0.1,0.1,0).
        /// </summary>
        public static void DrawVector(Document oDocument, XYZ start, XYZ vector, double offset)
        {
            var newstart = start + new XYZ(0, 0, offset);
            var end1 = newstart + vector;

            var vf = XYZ.Zero;

            // When the vector is 0.001 long or less, vf stays zero and no shaft is drawn. The four
            // strokes then form a small X-shaped cross at the point, marking it.
            if (vector.GetLength() > 0.001)
            {
                vf = vector.Normalize();
                DrawLine(oDocument, newstart, end1);
            }

            DrawLine(oDocument, end1, end1 + new XYZ(+0.1, +0.1, 0) - (vf * 0.2));
            DrawLine(oDocument, end1, end1 + new XYZ(-0.1, -0.1, 0) - (vf * 0.2));
            DrawLine(oDocument, end1, end1 + new XYZ(+0.1, -0.1, 0) - (vf * 0.2));
            DrawLine(oDocument, end1, end1 + new XYZ(-0.1, +0.1, 0) - (vf * 0.2));
        }

        /// <summary>
        /// Each curve is drawn as a straight line between its endpoints, so arcs appear as chords;
        /// DrawCurveArrayAsCurves keeps their true shape.
        /// </summary>
        public static void DrawCurveArray(Document oDocument, CurveArray profile)
        {
            foreach (Curve line in profile)
            {
                DrawLine(oDocument, line, 0);
            }
        }

        public static void DrawCurveArrayAsCurves(Document oDocument, CurveArray profile)
        {
            foreach (Curve line in profile)
            {
                DrawCurve(oDocument, line);
            }
        }

        public static void DrawLineAsVector(Document oDocument, Curve line, double offset)
        {
            DrawLineAsVector(oDocument, GetEndPoint(line, 0), GetEndPoint(line, 1), offset);
        }

        /// <summary>
        /// The offset is added to the start here, and DrawVector is called with zero offset.
        /// Because the vector is XYZ2 − XYZ1, the arrow tip lands at XYZ2 raised by the same
        /// offset.
        /// </summary>
        public static void DrawLineAsVector(Document oDocument, XYZ XYZ1, XYZ XYZ2, double offset)
        {
            DrawVector(oDocument, XYZ1 + new XYZ(0, 0, offset), XYZ2 - XYZ1, 0);
        }

        /// <summary>
        /// Midpoint of the two endpoints. A null line gives the origin and not null, so callers
        /// cannot tell a missing line from one centred at (0,0,0).
        /// </summary>
        public static XYZ _GetLineMiddle(Line line)
        {
            var rValue = new XYZ(0, 0, 0);
            if (line != null)
            {
                rValue = (GetEndPoint(line, 0) + GetEndPoint(line, 1)) / 2;
            }

            return rValue;
        }

        /// <summary>
        /// If either point is null, returns the origin just as the line overload does.
        /// </summary>
        public static XYZ _GetLineMiddle(XYZ startPoint, XYZ endPoint)
        {
            var rValue = new XYZ(0, 0, 0);
            if (startPoint != null && endPoint != null)
            {
                rValue = (startPoint + endPoint) / 2;
            }

            return rValue;
        }

        /// <summary>
        /// Keeps X and Y of both ends and replaces Z with the elevation, flattening the line onto
        /// one level. A line that only rises in Z would have both ends collapse onto the same
        /// point.
        /// </summary>
        public static Line MoveLineToSameLevel(Line line, double elevetion, Autodesk.Revit.Creation.Application appCreation)
        {
            var ptStart = new XYZ(GetEndPoint(line, 0).X, GetEndPoint(line, 0).Y, elevetion);
            var ptEnd = new XYZ(GetEndPoint(line, 1).X, GetEndPoint(line, 1).Y, elevetion);

            line = NewLineBound(appCreation, ptStart, ptEnd);

            return line;
        }

        /// <summary>
        /// Projects tp onto the plane through p with normal n by intersecting the plane with the
        /// line from tp to tp + n. Example: n (0,0,1), p (0,0,5), tp (1,2,0) gives the line from
        /// (1,2,0) to (1,2,1) and the result (1,2,5). A normal whose squared length is below 0.001
        /// makes the intersection return null.
        /// </summary>
        public static XYZ PointProjectionOnPlane(XYZ n, XYZ p, XYZ tp)
        {
            var assistPoint = new XYZ(tp.X + n.X, tp.Y + n.Y, tp.Z + n.Z);

            return LinePlaneIntersection(n, p, tp, assistPoint);
        }

        /// <summary>
        /// The plane is n·x + planeD = 0, with planeD = −p·n. The parameter is coeff = (p·n − la·n)
        /// / ((lb − la)·n), and the result is la + coeff·(lb − la). The line through la and lb is
        /// treated as infinite, so coeff may fall outside 0..1.
        /// </summary>
        public static XYZ LinePlaneIntersection(XYZ n, XYZ p, XYZ la, XYZ lb)
        {
            var planeD = -(p.DotProduct(n));
            var fromD = -planeD - (la.DotProduct(n));

            var diff = new XYZ(lb.X - la.X, lb.Y - la.Y, lb.Z - la.Z).DotProduct(n);
            // The line is treated as parallel to the plane when the unnormalised dot product is
            // below 0.001. The real threshold therefore scales with the lengths of n and lb − la.
            if (Math.Abs(diff) < 0.001)
            {
                return null;
            }

            double coeff = fromD / diff;
            var interPt = new XYZ(
                la.X + ((lb.X - la.X) * coeff),
                la.Y + ((lb.Y - la.Y) * coeff),
                la.Z + ((lb.Z - la.Z) * coeff));

            return interPt;
        }

        /// <summary>
        /// Moves each end outward along the line by its own amount; a negative amount shortens that
        /// end. Example: (0,0,0)–(10,0,0) with amounts 1 and 2 becomes (−1,0,0)–(12,0,0).
        /// </summary>
        public static void LengthenLine(
            UIApplication oApplication,
            ref XYZ pStart,
            ref XYZ pEnd,
            double lengthenStart,
            double lengthenEnd)
        {
            var oStart = pStart + ((pStart - pEnd).Normalize() * lengthenStart);
            var oEnd = pEnd + ((pEnd - pStart).Normalize() * lengthenEnd);

            // Both new ends are computed before either ref parameter is written. If pStart were
            // updated first, the direction for pEnd would be computed from the moved start.
            pStart = oStart;
            pEnd = oEnd;

            return;
        }

        /// <summary>
        /// Same arithmetic as the overload above. Coincident points give a zero direction, so the
        /// results depend on what Normalize returns for it.
        /// </summary>
        public static void LengthenLine(ref XYZ pStart, ref XYZ pEnd, double lengthenStart, double lengthenEnd)
        {
            var oStart = pStart + ((pStart - pEnd).Normalize() * lengthenStart);
            var oEnd = pEnd + ((pEnd - pStart).Normalize() * lengthenEnd);

            pStart = oStart;
            pEnd = oEnd;

            return;
        }

        /// <summary>
        /// Moves both endpoints by dv and builds a new bound line. The source line is left as it
        /// was.
        /// </summary>
        public static Line MoveLine(Autodesk.Revit.Creation.Application objCreationApplication, Line sourceline, XYZ dv)
        {
            var pp1 = GetEndPoint(sourceline, 0) + dv;
            var pp2 = GetEndPoint(sourceline, 1) + dv;
            return NewLineBound(objCreationApplication, pp1, pp2);
        }

        public static Line MoveLine(
            Autodesk.Revit.Creation.Application objCreationApplication,
            Line sourceline,
            double dx,
            double dy,
            double dz)
        {
            var dv = new XYZ(dx, dy, dz);

            return MoveLine(objCreationApplication, sourceline, dv);
        }

        /// <summary>
        /// Builds an unbound line through the start point along the unit start-to-end direction, so
        /// the result keeps the original position and direction.
        /// </summary>
        public static Line MakeLineUnbound(ref Autodesk.Revit.ApplicationServices.Application oApplication, Line line)
        {
            var start1 = GetEndPoint(line, 0);
            var p2 = GetEndPoint(line, 1);
            var vr = (p2 - start1).Normalize();

            var rValue = NewLineUnbound(oApplication.Create, start1, vr);

            return rValue;
        }

        /// <summary>
        /// Returns the projection only when it is a true perpendicular foot inside the segment. It
        /// compares the distance to the projection on the bound line with the distance to the
        /// projection on an unbounded clone. Example: segment (0,0,0)–(10,0,0) and point (15,3,0).
        /// The unbounded foot (15,0,0) is 3 away; if the bound projection stops at (10,0,0) it is
        /// about 5.83 away, so null is returned. An unbound input line returns its projection at
        /// once.
        /// </summary>
        public static XYZ GetPointProjectedPerpendicular(Line line, XYZ point)
        {
            try
            {
                var projectPoint = GetPointProjected(line, point);

                if (!line.IsBound)
                {
                    return projectPoint;
                }

                // The line is cloned because MakeUnbound changes the line in place, and the
                // caller's line must stay bound.
                var unboundedLine = line.Clone() as Line;
                unboundedLine.MakeUnbound();

                var projectPointUnbounded = GetPointProjected(unboundedLine, point);
                var dist1 = point.DistanceTo(projectPoint);
                var dist2 = point.DistanceTo(projectPointUnbounded);
                if (Math.Abs(dist1 - dist2) < 0.001)
                {
                    return projectPoint;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }

            return null;
        }

        /// <summary>
        /// Returns the point that Revit's Face.Project gives, or null when Revit reports no
        /// projection onto the face.
        /// </summary>
        public static XYZ GetPointProjected(Face face, XYZ point)
        {
            var result = face.Project(point);
            if (result != null && result.XYZPoint != null)
            {
                return result.XYZPoint;
            }

            return null;
        }

        /// <summary>
        /// Returns the point that Revit's Line.Project gives for the line as it is, bound or
        /// unbound, or null if there is none.
        /// </summary>
        public static XYZ GetPointProjectedWith90Deg(Line line, XYZ point)
        {
            var result = line.Project(point);
            if (result != null && result.XYZPoint != null)
            {
                return result.XYZPoint;
            }

            return null;
        }

        /// <summary>
        /// Collects every face of every top-level solid, together with the faces of solids from
        /// GetInstanceGeometry. In Revit, instance geometry is already placed in model coordinates,
        /// so all faces returned share one coordinate system.
        /// </summary>
        public static List<Face> GetFacesAll(Element oElement)
        {
            var rValue = new List<Face>();

            var oOptions = oElement.Document.Application.Create.NewGeometryOptions();
            oOptions.ComputeReferences = true;
            oOptions.DetailLevel = ViewDetailLevel.Fine;

            var oGeometryElement = oElement.get_Geometry(oOptions);
            if (oGeometryElement != null)
            {
                foreach (var geomObj in oGeometryElement)
                {
                    if (geomObj != null && geomObj is Solid)
                    {
                        var geomSolid = geomObj as Solid;
                        if (geomSolid != null && geomSolid.Faces != null)
                        {
                            var itFaces = geomSolid.Faces.ForwardIterator();
                            while (itFaces.MoveNext())
                            {
                                if (itFaces.Current is Face)
                                {
                                    var geomFace = itFaces.Current as Face;
                                    if (geomFace != null)
                                    {
                                        rValue.Add(geomFace);
                                    }
                                }
                            }
                        }
                    }

                    if (geomObj != null && geomObj is GeometryInstance)
                    {
                        var geomInstance = geomObj as GeometryInstance;

                        var oInstanceGeometryElement = geomInstance.GetInstanceGeometry();
                        if (oInstanceGeometryElement != null)
                        {
                            foreach (var geomObj1 in oInstanceGeometryElement)
                            {
                                if (geomObj1 != null && geomObj1 is Solid)
                                {
                                    var geomSolid = geomObj1 as Solid;
                                    if (geomSolid != null && geomSolid.Faces != null)
                                    {
                                        var itFaces = geomSolid.Faces.ForwardIterator();
                                        while (itFaces.MoveNext())
                                        {
                                            if (itFaces.Current is Face)
                                            {
                                                var geomFace = itFaces.Current as Face;
                                                if (geomFace != null)
                                                {
                                                    rValue.Add(geomFace);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return rValue;
        }

        /// <summary>
        /// Collects faces in the same way, but uses GetSymbolGeometry, whose faces are in the
        /// family's own coordinates. t returns the instance Transform that maps them into the
        /// model. Top-level solid faces are already in model coordinates and are mixed into the
        /// same list.
        /// </summary>
        public static List<Face> GetFacesAll(Element oElement, out Transform t)
        {
            t = null;
            var rValue = new List<Face>();

            var oOptions = oElement.Document.Application.Create.NewGeometryOptions();
            oOptions.ComputeReferences = true;
            oOptions.DetailLevel = ViewDetailLevel.Fine;

            var oGeometryElement = oElement.get_Geometry(oOptions);
            if (oGeometryElement != null)
            {
                foreach (var geomObj in oGeometryElement)
                {
                    if (geomObj is Solid)
                    {
                        var geomSolid = (Solid)geomObj;
                        if (geomSolid.Faces != null)
                        {
                            var itFaces = geomSolid.Faces.ForwardIterator();
                            while (itFaces.MoveNext())
                            {
                                if (itFaces.Current is Face)
                                {
                                    var geomFace = (Face)itFaces.Current;
                                    rValue.Add(geomFace);
                                }
                            }
                        }
                    }

                    if (geomObj is GeometryInstance)
                    {
                        var geomInstance = (GeometryInstance)geomObj;

                        var oInstanceGeometryElement = geomInstance.GetSymbolGeometry();
                        if (oInstanceGeometryElement != null)
                        {
                            foreach (var geomObj1 in oInstanceGeometryElement)
                            {
                                if (geomObj1 is Solid)
                                {
                                    var geomSolid = (Solid)geomObj1;
                                    if (geomSolid.Faces != null)
                                    {
                                        var itFaces = geomSolid.Faces.ForwardIterator();
                                        while (itFaces.MoveNext())
                                        {
                                            if (itFaces.Current is Face)
                                            {
                                                var geomFace = (Face)itFaces.Current;
                                                rValue.Add(geomFace);

                                                // t is overwritten for every instance face. When
                                                // several instances contribute faces, only the last
                                                // instance's transform remains, and t stays null
                                                // when no instance face is found.
                                                t = geomInstance.Transform;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return rValue;
        }
    }
}
