/*
 * Static geometry helpers for Revit elements. They map points from a local basis into world space,
 * find the face a line hits nearest a room point, collect edges as lines, project points onto
 * curves, and pick the lowest or nearest of several points. Some methods draw arcs, triangulated
 * faces and meshes as model curves in the document. Most methods catch exceptions, log them
 * through DebugUtilities.WriteLine, and return null or false instead of throwing, so callers must
 * check results. The drawing methods create elements, so, as Revit requires for any model change,
 * they need an open transaction.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media.Media3D;
using System.Windows;
using System.Windows.Media;
using System.Data.SqlClient;
using System.Windows.Interop;
using System.Xml.Serialization;
using System.Xml.Schema;

using Tallenex.Revit.LorroZo.Common.Exchange;
using Tallenex.Revit.LorroZo.Common.StorageClasses;
using Tallenex.Revit.LorroZo.Parameters;
using Tallenex.Revit.LorroZo.Project;
using Tallenex.Revit.LorroZo.Utilities;


namespace Tallenex.Revit.LorroZo.Common
{
    /// <summary>
    /// Holds no state; every member is static. Some members call each other, for example
    /// DrawSolidTriangulated, then DrawFaceEadgesTriangulated, then DrawMesh, then DrawLine.
    /// </summary>
    public class MyGeometry
    {
        /// <summary>
        /// This method will convert a xyz point in model space (local space),
        /// and tranform it to the world space (global space).
        /// </summary>
        /// <param name="point">xyz point in model space.</param>
        /// <param name="transform">Transform Object.</param>
        /// <returns>Transformed xyz point.</returns>
        public static XYZ GetBasis(XYZ point, Autodesk.Revit.DB.Transform transform)
        {
            double X = point.X;
            double Y = point.Y;
            double Z = point.Z;
            double resX = 0;
            double resY = 0;
            double resZ = 0;
            XYZ basisX = transform.get_Basis(0);
            XYZ basisY = transform.get_Basis(1);
            XYZ basisZ = transform.get_Basis(2);
            XYZ origin = transform.Origin;

            // Computes origin + X*basisX + Y*basisY + Z*basisZ, the affine mapping that
            // Transform.OfPoint applies. Example: basisX (0,1,0), basisY (-1,0,0), basisZ (0,0,1),
            // origin (10,0,0) and point (1,2,3) give resX = 0 - 2 + 0 + 10 = 8, resY = 1, resZ =
            // 3.
            resX = X * basisX.X + Y * basisY.X + Z * basisZ.X + origin.X;
            resY = X * basisX.Y + Y * basisY.Y + Z * basisZ.Y + origin.Y;
            resZ = X * basisX.Z + Y * basisY.Z + Z * basisZ.Z + origin.Z;
            XYZ res = new XYZ(resX, resY, resZ);
            return res;
        }
        /// <summary>
        /// Returns the Face of an Element nearest to a point
        /// </summary>
        /// <param name="Wall"></param>
        /// <param name="oInsertionPoint"></param>
        /// <param name="roomPoint"></param>
        /// <param name="vector"></param>
        /// <returns>Face</returns>
        
        public static Face GetFaceNearest2Point(Element Wall, 
            ref XYZ oInsertionPoint,  
            XYZ roomPoint, 
            XYZ vector)
        {
            // Any exception is swallowed and the method returns null.
            try
            {
                Face temp = null;
                // The line is unbounded and runs through a copy of the insertion point, so faces
                // on both sides of the point along vector can be hit.
                Line l = MyGeometry.NewLineUnbound(Wall.Document.Application.Create,
                       new XYZ(oInsertionPoint.X, oInsertionPoint.Y, oInsertionPoint.Z), 
                                              vector);
                List<Face> fcs = new List<Face>();
                List<XYZ> tePts = new List<XYZ>();
                Autodesk.Revit.DB.Options opt = Wall.Document.Application.Create.NewGeometryOptions();
                opt.ComputeReferences = true;
                Autodesk.Revit.DB.GeometryElement geomElem = Wall.get_Geometry(opt);
                if (geomElem != null && geomElem.Objects != null)
                {
                    GeometryObjectArrayIterator arrayIterator = geomElem.Objects.ForwardIterator();
                    while (arrayIterator.MoveNext())
                    {
                        Solid solid = arrayIterator.Current as Solid;
                        // Only solids at the top level of the geometry are searched; geometry
                        // instances are skipped here, unlike in GetEadgesLinesAll.
                        if (solid == null || solid.Faces == null)
                        {
                            continue;
                        }
                        foreach (Face face in solid.Faces)
                        {
                            IntersectionResultArray results;
                            // Only Overlap results count. Each hit point is stored at the same
                            // index as its face in the two parallel lists, which the selection
                            // loop below relies on.
                            if (face.Intersect(l, out results) == SetComparisonResult.Overlap && results != null)
                            {
                                foreach (IntersectionResult ir in results)
                                {
                                    tePts.Add(ir.XYZPoint);
                                    fcs.Add(face);
                                }
                            }
                        }
                    }
                }
                // Picks the hit closest to roomPoint, and the strict < keeps the first of equal
                // distances. Example: hits at 0.8 and 0.3 from roomPoint select the second. The
                // ref point is overwritten with that hit. With no hits, it stays unchanged and
                // null is returned.
                double minDesi = double.MaxValue;
                for (int i = 0; i <= tePts.Count -1; i++)
                {
                    double desi = roomPoint.DistanceTo(tePts[i]);
                    if (desi < minDesi)
                    {
                        minDesi = desi;
                        oInsertionPoint = tePts[i];
                        temp = fcs[i];
                    }
                }
                return temp;
            }
            catch (Exception)
            {

            }
            return null;
        }
        /// <summary>
        /// Returns all Eadges of an Element
        /// </summary>
        /// <param name="commandData"></param>
        /// <param name="element"></param>
        /// <returns>List<Line></returns>
        public static List<Line> GetEadgesLinesAll(ExternalCommandData commandData, Element element)
        {

            // get element geometry
            List<Line> lines = new List<Line>();

            // Fine detail gives the most complete geometry. This method has no try/catch, so Revit
            // exceptions reach the caller.
            Autodesk.Revit.DB.Options opt =  commandData.Application.Application.Create.NewGeometryOptions();
            opt.ComputeReferences = true;
            opt.DetailLevel = Autodesk.Revit.DB.ViewDetailLevel.Fine;

            

            Autodesk.Revit.DB.GeometryElement geomElem =
              element.get_Geometry(opt);

            if (geomElem != null && geomElem.Objects != null)
            {
                GeometryObjectArrayIterator arrayIterator = geomElem.Objects.ForwardIterator();

                while (arrayIterator.MoveNext())
                {

                    // get solids
                    if (arrayIterator.Current is Solid)
                    {
                        Autodesk.Revit.DB.Solid solid =
                          arrayIterator.Current as Solid;
                        if (solid.Edges != null)
                        {
                            EdgeArrayIterator eaIterator = solid.Edges.ForwardIterator();
                            while (eaIterator.MoveNext())
                            {
                                if (eaIterator.Current is Edge)
                                {
                                    Autodesk.Revit.DB.Edge edge = eaIterator.Current as Autodesk.Revit.DB.Edge;

                                    // plain line segment
                                    IList<XYZ> _xYZs = edge.Tessellate();
                                    Line line = MyGeometry.NewLine(commandData.Application.Application.Create,
                                        _xYZs.ElementAt(0), _xYZs.ElementAt(1), true);
                                    lines.Add(line);
                                }
                            }
                        }
                    }

                    // get another instance
                    if (arrayIterator.Current is GeometryInstance)
                    {
                        Autodesk.Revit.DB.GeometryInstance geomInstance =
                          arrayIterator.Current as Autodesk.Revit.DB.GeometryInstance;
                        Autodesk.Revit.DB.GeometryElement geomElemSi =
                          geomInstance.GetInstanceGeometry();
                        if (geomElemSi != null)
                        {
                            Autodesk.Revit.DB.GeometryObjectArray gObjects = geomElemSi.Objects;

                            GeometryObjectArrayIterator geomObsIterator = gObjects.ForwardIterator();
                            while (geomObsIterator.MoveNext())
                            {
                                if (geomObsIterator.Current is Solid)
                                {
                                    Autodesk.Revit.DB.Solid solid = geomObsIterator.Current as Solid;
                                    if (solid.Edges != null)
                                    {
                                        EdgeArrayIterator eaIterator = solid.Edges.ForwardIterator();
                                        while (eaIterator.MoveNext())
                                        {
                                            if (eaIterator.Current is Edge)
                                            {
                                                Edge edge = eaIterator.Current as Autodesk.Revit.DB.Edge;

                                                // plain line segment
                                                IList<XYZ> _xYZs = edge.Tessellate();
                                                Line line = MyGeometry.NewLine(commandData.Application.Application.Create,
                                                    _xYZs.ElementAt(0), _xYZs.ElementAt(1), true);
                                                lines.Add(line);
                                            }
                                        }
                                    }
                                }
                            }

                        }

                    }
                }

            }

            // Empty when the element has no geometry or no solids.
            return lines;
        }

        /// <summary>
        /// Returns the nearest point on the line, or null when Project gives no result. Unlike
        /// GetPointProjected, exceptions are not caught.
        /// </summary>
        public static XYZ GetPointOnLine(Line line, XYZ point)
        {
            XYZ _xYZ = null;
            IntersectionResult intersectionResult = line.Project(point);
            if (intersectionResult != null && intersectionResult.XYZPoint != null)
            {
                _xYZ = intersectionResult.XYZPoint;
            }

            return _xYZ;
        }
        /// <summary>
        /// Example: p (1,2,3) with z 5 gives (1,2,5). If p is null, the exception is caught and
        /// null is returned.
        /// </summary>
        public static XYZ GetXYZWithZ(XYZ p, double z)
        {
            try
            {
                return new XYZ(p.X, p.Y, z);
            }
            catch
            {
            }
            return p;
        }
        /// <summary>
        /// Probes one vector length on each side of point, not a unit distance, since vector is not
        /// normalized. It returns the direction whose probe falls in the same spatial element
        /// (matched by UniqueId). The forward direction wins if both match. Returns null when
        /// neither matches or an exception occurs.
        /// </summary>
        public static XYZ GetVector2SpaceElement(SpatialElement spatialElement, XYZ point, XYZ vector)
        {
            try
            {
                XYZ xYZ = point + vector * 1.0;
                SpatialElement spatialElementAtPoint = FilteredElementCollectorUtilities.GetSpatialElementAtPoint(spatialElement.Document, xYZ, false);
                if ((spatialElementAtPoint != null) && (spatialElementAtPoint.UniqueId == spatialElement.UniqueId))
                {

                    return vector;
                }
                // Example: point (0,0,0) and vector (0,2,0) give a forward probe at (0,2,0) and
                // this backward probe at (0,-2,0).
                XYZ xYZ2 = point + vector * -1.0;
                spatialElementAtPoint = FilteredElementCollectorUtilities.GetSpatialElementAtPoint(spatialElement.Document, xYZ2, false);
                if ((spatialElementAtPoint != null) && (spatialElementAtPoint.UniqueId == spatialElement.UniqueId))
                {

                    return vector * -1.0;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetVector2SpaceElement(SpatialElement spatialElement, XYZ point, XYZ vector)  ", ex);
            }

            return null;
        }
        /// <summary>
        /// Only elements whose Location is a LocationCurve are changed. Assigning the curve moves
        /// the element. Returns false for null input, other location kinds, or when Revit rejects
        /// the curve.
        /// </summary>
        public static bool SetLocationCurveCurve(Element element, Curve curve)
        {
            try
            {
                if (element != null && curve != null && element.Location != null && element.Location is LocationCurve)
                {
                    LocationCurve locationCurve = element.Location as LocationCurve;
                    locationCurve.Curve = curve;

                    return true;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" SetLocationCurveCurve(Element element, Curve curve)  ", ex);
            }

            return false;
        }
        /// <summary>
        /// Builds a circle as two half arcs, with parameters 0 to π and π to 2π, appended one after
        /// the other so the loop closes at angle 0. The result is a one-element list, the shape
        /// expected by APIs that take a list of curve loops. Returns null on failure.
        /// </summary>
        public static List<CurveLoop> GetCircle(Autodesk.Revit.ApplicationServices.Application application, XYZ point, double radius, XYZ BasisX, XYZ BasisY)
        {
            try
            {
                var curveLoop = new CurveLoop();
                var dCenter = point;
                var arc1 = NewArc(application.Create, dCenter, radius, 0, Math.PI, BasisX, BasisY);
                var arc2 = NewArc(application.Create, dCenter, radius, Math.PI, 2 * Math.PI, BasisX, BasisY);
                curveLoop.Append(arc1);
                curveLoop.Append(arc2);
                var array = new List<CurveLoop> { curveLoop };

                return array;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetCircle(Application application, XYZ point, double radius, XYZ BasisX, XYZ BasisY)  ", ex);
            }

            return null;
        }
        /// <summary>
        /// Each call creates a new sketch plane. The plane is built from the arc's normal through
        /// its start point, so the arc lies in it, as NewModelCurve requires.
        /// </summary>
        public static ModelCurve DrawArc(Document oDocument, Arc arc, double normalLength = 0.0)
        {
            try
            {
                Autodesk.Revit.Creation.Document document = oDocument.Create;
                Autodesk.Revit.Creation.Application application = oDocument.Application.Create;
                Plane plane = application.NewPlane(arc.Normal, GetEndPoint(arc, 0));
                SketchPlane sketchPlane = document.NewSketchPlane(plane);

                // With the default of 0.0 or any value up to 0.1, no normal marker is drawn. Above
                // that, a line of that length is drawn from the center along the normal.
                if (normalLength > 0.1)
                {
                    MyGeometry.DrawLine(oDocument, arc.Center, arc.Center + arc.Normal * normalLength);
                }

                ModelCurve modelCurve = document.NewModelCurve(arc, sketchPlane);
                return modelCurve;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" DrawArc(Document oDocument, Arc arc, double normalLength = 0.0)  ", e);
            }
            return null;
        }
        /// <summary>
        /// Draws every face of the solid as triangulated model lines. If an exception escapes
        /// DrawFaceEadgesTriangulated, the whole list is discarded and null is returned. Lines
        /// already created are not removed by this method.
        /// </summary>
        public static List<ModelLine> DrawSolidTriangulated(Document oDocument, Solid solid)
        {
            try
            {
                var ModelLines = new List<ModelLine>();
                foreach (Face face in solid.Faces)
                {
                    var md = DrawFaceEadgesTriangulated(oDocument, face);
                    foreach (var m in md)
                    {
                        ModelLines.Add(m);
                    }

                }
                return ModelLines;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" DrawSolid(Document oDocument, Solid solid)  ", e);
            }
            return null;
        }
        public static List<ModelLine> DrawFaceEadgesTriangulated(Document oDocument, Face face)
        {
            // Triangulate gives a mesh approximating the face; DrawMesh turns its vertex list into
            // lines.
            var m = face.Triangulate();
            var mL = DrawMesh(oDocument, m);
            return mL;
        }
        /// <summary>
        /// Connects consecutive entries of the mesh's vertex list rather than the edges of its
        /// triangles. A segment that fails is skipped silently, so the result can hold fewer lines
        /// than segments attempted.
        /// </summary>
        private static List<ModelLine> DrawMesh(Document oDocument, Mesh m)
        {

            List<ModelLine> ModelLines = new List<ModelLine>();
            IList<XYZ> vertices = m.Vertices;
            // The bound Count - 2 makes the last segment run from Count-3 to Count-2. Example: 5
            // vertices give segments 0-1, 1-2 and 2-3, then the closing step adds 4-0. With fewer
            // than 3 vertices this loop does nothing.
            for (int index = 0; index < vertices.Count - 2; index = index + 1)
            {
                try
                {
                    ModelLine modelLine = MyGeometry.DrawLine(oDocument, vertices[index], vertices[index + 1]);
                    ModelLines.Add(modelLine);
                }
                catch
                {

                }
            }
            // Closing segment from the last vertex back to the first. An empty vertex list makes
            // the index throw, which is caught here.
            try
            {
                ModelLine modelLine = MyGeometry.DrawLine(oDocument, vertices[vertices.Count - 1], vertices[0]);
                ModelLines.Add(modelLine);
            }
            catch
            {

            }
            return ModelLines;

        }
        /// <summary>
        /// Works for any curve type. Null comes back both when Project has no result and when it
        /// throws.
        /// </summary>
        public static XYZ GetPointProjected(Curve curve, XYZ point)
        {
            try
            {
                IntersectionResult intersectionResult = curve.Project(point);
                if (intersectionResult != null && intersectionResult.XYZPoint != null)
                {
                    return intersectionResult.XYZPoint;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetPointProjected(Curve curve, XYZ point)  ", ex);
            }

            return null;
        }
        /// <summary>
        /// get_BoundingBox(null) asks for the element's model box. The Min and Max corners are
        /// projected onto the curve, so the list always has two entries, and either may be null. An
        /// element with no bounding box throws inside, and the method returns null.
        /// </summary>
        public static List<XYZ> GetBoundingBoxPointsOnCurve(Element element, Curve curve)
        {
            try
            {
                List<XYZ> list = new List<XYZ>();
                BoundingBoxXYZ boundingBoxXYZ = element.get_BoundingBox(null);
                list.Add(MyGeometry.GetPointProjected(curve, boundingBoxXYZ.Min));
                list.Add(MyGeometry.GetPointProjected(curve, boundingBoxXYZ.Max));

                return list;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetBoundingBoxPointsOnCurve(Element element, Curve curve)  ", ex);
            }

            return null;
        }
        /// <summary>
        /// Combines two helpers in this class. Exceptions from either are logged and null is
        /// returned.
        /// </summary>
        public static XYZ GetMiddlePointOfElementLocationCurve(Element el)
        {
            try
            {
                Curve locationCurveCurve = GetLocationCurveCurve(el);
                XYZ middlePointOfCurve = GetMiddlePointOfCurve(locationCurveCurve);
                return middlePointOfCurve;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetMiddlePointOfElementLocationCurve(Element el)  ", ex);
            }

            return null;
        }

        /// <summary>
        /// These overloads pass the plane's normal and origin to the overloads that take vectors.
        /// The Line variant uses endpoints 0 and 1.
        /// </summary>
        public static XYZ LinePlaneIntersection(Plane p, XYZ la, XYZ lb)
        {
            return LinePlaneIntersection(p.Normal, p.Origin, la, lb);
        }
        public static XYZ LinePlaneIntersection(Plane p, Line line)
        {
            return LinePlaneIntersection(p.Normal, p.Origin, GetEndPoint(line, 0), GetEndPoint(line, 1));
        }
        public static XYZ PointProjectionOnPlane(Plane p, XYZ tp)
        {
            return PointProjectionOnPlane(p.Normal, p.Origin, tp);
        }
        /// <summary>
        /// Returns null on failure, so callers must tell that apart from a list of points.
        /// </summary>
        public static List<XYZ> GetPointsTessellated(Curve curve)
        {
            try
            {
                return curve.Tessellate().ToList<XYZ>();
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetPointsTessellated(Curve curve)  ", ex);
            }

            return null;
        }
        /// <summary>
        /// Null both when the element has no location curve and when tessellation throws.
        /// </summary>
        public static List<XYZ> GetPointsTessellatedOfLocationLine(Element element)
        {
            try
            {
                Curve locationCurve = GetLocationCurveCurve(element);
                if (locationCurve == null)
                {
                    return null;
                }

                return locationCurve.Tessellate().ToList<XYZ>();
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetPointsTessellatedOfLocationLine(Element element)  ", ex);
            }

            return null;
        }

        /// <summary>
        /// Returns a new XYZ instance with the same coordinates as the input.
        /// </summary>
        public static XYZ XYZDuplicate(XYZ xyz)
        {
            return new XYZ(xyz.X, xyz.Y, xyz.Z);
        }

      

        /// <summary>
        /// OrderBy is stable, so the first of points with equal Z wins. Example: Z values 3, 1, 1
        /// return the first point with Z 1. An empty list gives null from FirstOrDefault. A null
        /// list throws, is logged, and also gives null.
        /// </summary>
        public static XYZ GetLowestPoint(List<XYZ> points)
        {
            try
            {
                var result = from p in points
                             select new { Point = p, Z = p.Z } into x
                             orderby x.Z ascending
                             select x.Point;
               return result.FirstOrDefault();
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetLowestPoint(List<XYZ> points)  ", ex);
            }

            return null;
        }

        /// <summary>
        /// Sorts by distance to point and takes the first; ties keep list order. An empty list
        /// returns null.
        /// </summary>
        public static XYZ GetNearestPoint(XYZ point, List<XYZ> points)
        {
            try
            {
                var result = from p in points
                             select new { Point = p, Distance = p.DistanceTo(point) } into x
                             orderby x.Distance ascending
                             select x.Point;
                return result.FirstOrDefault();
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetNearestPoint(XYZ point, List<XYZ> points)  ", ex);
            }

            return null;
        }
        /// <summary>
        /// Same ranking by each item's Point. A null item or a null Point throws, which is logged,
        /// and the whole result becomes null.
        /// </summary>
        public static PointAndElement GetNearestPoint(XYZ point, List<PointAndElement> pointAndElements)
        {
            try
            {
                var result = from pe in pointAndElements
                             select new { PointAndElement = pe, Distance = pe.Point.DistanceTo(point) } into x
                             orderby x.Distance ascending
                             select x.PointAndElement;

                return result.FirstOrDefault();
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine("  GetNearestPoint(XYZ point, List<PointAndElement> pointAndElements)  ", ex);
            }

            return null;
        }
        /// <summary>
        /// Forwards to XYZ.CrossProduct and turns an exception into a logged null.
        /// </summary>
        public static XYZ GetCrossProduct(XYZ vector0, XYZ vector1)
        {
            try
            {
                return vector0.CrossProduct(vector1);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetCrossProduct(XYZ vector0, XYZ vector1)  ", ex);
            }

            return null;
        }

        /// <summary>
        /// Uses the first edge point and the edge point farthest from it, then passes that pair to
        /// GetMiddlePoint. Example: rectangle corners (0,0,0), (4,0,0), (4,2,0) and (0,2,0) give
        /// the pair (0,0,0) and (4,2,0). An empty point list makes the index throw, so null is
        /// returned.
        /// </summary>
        public static XYZ GetMiddlePointOfFace(Face face)
        {
            try
            {
                List<XYZ> faceEadgesPoints = GetPointsOfFaceEadges(face);
                XYZ onePoint = faceEadgesPoints[0];
                var result = (from p in faceEadgesPoints
                              select new { Point = p, Distance = p.DistanceTo(onePoint) } into x
                              orderby x.Distance descending
                              select x.Point);
                XYZ p2 = result.FirstOrDefault();
                var mp = MyGeometry.GetMiddlePoint(onePoint, p2);
                return mp;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetMiddlePointOfFace(Face face)  ", ex);
            }

            return null;
        }
        /// <summary>
        /// Sums ApproximateLength over each loop and keeps the largest. Starting at -1 means even a
        /// loop of zero length replaces the initial value. The strict &gt; keeps the first of equal
        /// totals. Example: loops of 40 and 12 return the 40 loop. An empty array throws at index
        /// 0, and nothing here catches it.
        /// </summary>
        public static EdgeArray GetLongestEdgeLoop(EdgeArrayArray edgeArrayArray)
        {
            double length = -1.0;
            EdgeArray longestLoop = edgeArrayArray[0];
            foreach (EdgeArray edgeArray in edgeArrayArray)
            {
                double lenForABoundary = 0.0;
                foreach (Edge edge in edgeArray)
                {
                    lenForABoundary += edge.ApproximateLength;
                }
                if (lenForABoundary > length)
                {
                    length = lenForABoundary;
                    longestLoop = edgeArray;
                }
            }
            return longestLoop;
        }

    }
}
