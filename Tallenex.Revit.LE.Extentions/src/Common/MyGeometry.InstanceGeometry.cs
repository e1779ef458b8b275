/*
 * Geometry helpers on the partial MyGeometry class for Revit elements and points. Most read an
 * element's geometry at fine detail with references computed, then walk its solids, faces and
 * edges, either directly or inside the symbol or instance geometry of each GeometryInstance.
 * Others project points onto curves and planes, map local points through a Transform, and create
 * model curves and location curves in a document. Several methods work together:
 * GetFaceNearest2Point builds an unbound line and keeps the candidate intersection nearest a room
 * point, and the drawing methods chain from a solid to its faces, to a mesh, to single lines. Most
 * methods catch exceptions and return null or false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.ApplicationServices;
using Tallenex.Revit.LE.Extentions.Utilities;
using System.Windows;
using System.Collections;

namespace Tallenex.Revit.LE.Extentions.Common
{
    public partial class MyGeometry
    {
        /// <summary>
        ///   Get the origin of the transform of a geometry instance of an element
        /// </summary>
        public static XYZ GetInstanceTransformOrigin(Element oElement)
        {
            // Fine detail with references computed is the same geometry request used throughout
            // this file, so faces and edges found here can be compared with those found by the
            // other methods.
            Options opt = oElement.Document.Application.Create.NewGeometryOptions();
            opt.ComputeReferences = true;
            opt.DetailLevel = ViewDetailLevel.Fine;
            var geometryElem = oElement.get_Geometry(opt);

            
            if (geometryElem != null || geometryElem != null)
            {
                // Only top-level objects are checked, and the first GeometryInstance with a
                // transform wins. If there are several instances, the origin comes from whichever
                // the geometry element yields first.
                foreach (GeometryObject geometryObj in geometryElem)
                {
                    if (geometryObj != null)
                    {    if (geometryObj is GeometryInstance)
                        {
                            var instgeo = geometryObj as GeometryInstance;
                            if (instgeo != null && instgeo.Transform != null)
                            {
                                // The origin is where the symbol's local origin sits in model
                                // coordinates. The result is null when the element has no geometry
                                // or no instance at the top level.
                                return instgeo.Transform.Origin;
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        ///   Get the intersections between a curve and the element geometry instance geometry 
        /// </summary>
        public static List<XYZ> GetIntersectionsGeometryInstanceLocal(Curve oCurve, Element oElement, ref List<Face> oFaces)
        {
            // Each point added to this list is added together with its face in oFaces, so index i
            // of the result matches the face at the same position among the entries this call
            // appends.
            List<XYZ> list = new List<XYZ>();
            int solid_count = -1;
            int faces_count = -1;
            // oFaces is appended to and never cleared. Faces already in a list the caller passes
            // stay in front of the new ones, so the indexes line up with the returned points only
            // when the caller passes null or an empty list.
            if (oFaces == null) { oFaces = new List<Face>(); }
          
            Options opt = oElement.Document.Application.Create.NewGeometryOptions();
            opt.ComputeReferences = true;
            opt.DetailLevel = ViewDetailLevel.Fine;
            var geometryElem = oElement.get_Geometry(opt);
            
            if (geometryElem != null || geometryElem != null)
            {
                foreach (GeometryObject geometryObj in geometryElem)
                {
                    if (geometryObj != null)
                    {
                        if (geometryObj is GeometryInstance)
                        {
                            var instgeo = geometryObj as GeometryInstance;
                            // SymbolGeometry is in the symbol's own coordinate system, not in
                            // model coordinates. The curve is tested against these local faces as
                            // it is, so a curve given in model coordinates hits them only where
                            // the two systems agree. GetBasis can map a local point out to model
                            // space.
                            var symbolgeo = instgeo.SymbolGeometry;
                            if (symbolgeo != null)
                            {
                                foreach (GeometryObject geo in symbolgeo)
                                {
                                    if (geo != null)
                                    {
                                        
                                        // Only solids inside instances are searched. Solids at the
                                        // top level of the element and other object kinds such as
                                        // curves are skipped.
                                        if (geo is Solid)
                                        {
                                            var solid = geo as Solid;
                                            
                                            solid_count += 1;
                                            faces_count = -1;
                                            if (solid != null && solid.Faces != null)
                                            {
                                                var faces = solid.Faces.ForwardIterator();
                                                while (faces.MoveNext())
                                                {
                                                    if (faces.Current is Face)
                                                    {
                                                        var face = faces.Current as Face;
                                                        faces_count += 1;
                                                        IntersectionResultArray results = null;
                                                        // Every face of every solid is tested against the
                                                        // whole curve, so a curve that passes through a
                                                        // solid usually gives one point on each face it
                                                        // crosses.
                                                        var inter = face.Intersect(oCurve, out results);
                                                        // Only Overlap means that the results array holds
                                                        // intersection points. Any other comparison result
                                                        // leaves this face out.
                                                        if (inter == SetComparisonResult.Overlap)
                                                        {
                                                            
                                                            var results_ = results.GetEnumerator();
                                                            while (results_.MoveNext())
                                                            {
                                                                if (results_.Current is IntersectionResult)
                                                                {
                                                                    var inter2 = results_.Current as IntersectionResult;
                                                                    if (inter2.XYZPoint != null)
                                                                    {
                                                                        XYZ point = inter2.XYZPoint;
                                                                        list.Add(point);
                                                                        // The same face is added once for each point it
                                                                        // produced, which keeps the two lists the same
                                                                        // length.
                                                                        oFaces.Add(face);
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
                            }
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        ///   Get all faces of the element, all instance of the element   
        /// </summary>
        public static List<Face> GetFacesInstanceAll(Element oElement)
        {
            List<Face> list = new List<Face>();
            
            Options opt = oElement.Document.Application.Create.NewGeometryOptions();
            opt.ComputeReferences = true;
            opt.DetailLevel = ViewDetailLevel.Fine;
            var geometryElem = oElement.get_Geometry(opt);

            if (geometryElem != null || geometryElem != null)
            {
                foreach (GeometryObject geometryObj in geometryElem)
                {
                    if (geometryObj != null)
                    {
                        // Like GetIntersectionsGeometryInstanceLocal, this reads SymbolGeometry,
                        // so the faces are in symbol coordinates. Solids at the top level are not
                        // collected, so an element without a GeometryInstance gives an empty list.
                        if (geometryObj is GeometryInstance)
                        {
                            var instgeo = geometryObj as GeometryInstance;
                            var symbolgeo = instgeo.SymbolGeometry;
                            if (symbolgeo != null)
                            {
                                foreach (GeometryObject geo in symbolgeo)
                                {
                                    if (geo != null)
                                    {
                                        if (geo is Solid)
                                        {
                                            var solid = geo as Solid;
                                            if (solid != null && solid.Faces != null)
                                            {
                                                var faces = solid.Faces.ForwardIterator();
                                                while (faces.MoveNext())
                                                {
                                                    if (faces.Current is Face)
                                                    {
                                                        var face = (Face) faces.Current;
                                                        list.Add(face);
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
            }


           

            return list;
        }

        /// <summary>
        /// Apply basis transformation of a XYZ point to the global coordinates given the transform matrix
        /// </summary>
        public static XYZ GetBasis(XYZ point, Transform transform)
        {
            // Each output axis is x times the first basis vector, plus y times the second, plus z
            // times the third, plus the origin, which is the transform applied to a point.
            // Example: with basis vectors (0,1,0), (-1,0,0), (0,0,1) and origin (10,0,0), the
            // point (1,0,0) gives x_ = 0 + 10 = 10, y_ = 1, z_ = 0, so the result is (10,1,0).
            var x = point.X;
            var y = point.Y;
            var z = point.Z;
            double x_ = 0;
            double y_ = 0;
            double z_ = 0;
            XYZ basisX = transform.get_Basis(0);
            XYZ basisY = transform.get_Basis(1);
            XYZ basisZ = transform.get_Basis(2);
            XYZ origin = transform.Origin;
            // http://docs.autodesk.com/RVT/2014/ENU/API/Revit_API_Developers_Guide/Revit_Elements/Revit_Elements_Geometry/Revit_Geometry_Conversion/Transformations_in_Autodesk_Revit.htm
            x_ = (x * basisX.X) + (y * basisY.X) + (z * basisZ.X) + origin.X;
            y_ = (x * basisX.Y) + (y * basisY.Y) + (z * basisZ.Y) + origin.Y;
            z_ = (x * basisX.Z) + (y * basisY.Z) + (z * basisZ.Z) + origin.Z;
            return new XYZ(x_, y_, z_);
        }

        /// <summary>
        /// Get the nearest face from the element to a roomPoint end assign the nearest point on the wall and on the center line to the oInsertionPoint
        /// </summary>
        public static Face GetFaceNearest2Point(Element Wall, ref XYZ oInsertionPoint, XYZ roomPoint, XYZ vector)
        {
            try
            {
                Face result = null;
                // The line runs along vector through a copy of the insertion point, so replacing
                // oInsertionPoint later does not change the line. Being unbound, it can hit faces
                // on both sides of the starting point.
                var Line = NewLineUnbound(Wall.Document.Application.Create,
                    new XYZ(oInsertionPoint.X, oInsertionPoint.Y, oInsertionPoint.Z), vector);
                List<Face> faces = new List<Face>();
                // The loop below reads faces[i] together with intersections[i], so it relies on
                // the two lists lining up one to one.
                List<XYZ> intersections = GetIntersections(Line, Wall, ref faces);
                // Starting at double.MaxValue, the first candidate distance always becomes the
                // current minimum.
                double minDistance = double.MaxValue;
                for (int i = 0; i <= intersections.Count - 1; i++)
                {
                    double distance = roomPoint.DistanceTo(intersections[i]);
                    // The strict comparison keeps the earlier candidate when two distances are
                    // equal. If there are no intersections, oInsertionPoint keeps its value and
                    // null is returned.
                    if (distance < minDistance)
                    {
                        minDistance = distance;
                        oInsertionPoint = intersections[i];
                        result = faces[i];
                    }
                }
                
                return result;
            }
            catch (Exception)
            {
            }
            // Any exception, including one from a mismatch between the two lists, gives null. In
            // that case oInsertionPoint may already have been replaced.
            return null;
        }


        /// <summary>
        ///   Get all eadges of all geometry instance and parts of elements as lines
        /// </summary>
        public static List<Line> GetEadgesLinesAll(ExternalCommandData commandData, Element element)
        {
            List<Line> LinesList = new List<Line>();
            
            
            Options opt = commandData.Application.Application.Create.NewGeometryOptions();
            opt.ComputeReferences = true;
            opt.DetailLevel = ViewDetailLevel.Fine;
            GeometryElement geometryElem = element.get_Geometry(opt);
            if (geometryElem != null)
            {
              
               foreach (GeometryObject geometryObj in geometryElem)
                {
                    if (geometryObj != null)
                    {
                        // Solids at the top level of the element are read directly, which covers
                        // elements whose geometry is not wrapped in an instance.
                        if (geometryObj is Solid)
                        {
                            var solid = geometryObj as Solid;
                            if (solid != null && solid.Edges != null)
                            {
                                EdgeArrayIterator edges = solid.Edges.ForwardIterator();
                                while (edges.MoveNext())
                                {
                                    if (edges.Current is Edge)
                                    {
                                        Edge Edge = edges.Current as Edge;
                                        var PointsList3 = Edge.Tessellate();
                                        // Each edge becomes a single segment between its first two
                                        // tessellated points. A straight edge gives its two
                                        // endpoints, but a curved edge gives only its first chord.
                                        // An edge that tessellates to fewer than two points
                                        // throws, and nothing in this method catches it.
                                        Line Line2 = NewLine(commandData.Application.Application.Create, PointsList3.ElementAt(0), PointsList3.ElementAt(1), true);
                                        LinesList.Add(Line2);
                                    }
                                }
                            }
                        }

                        if (geometryObj is GeometryInstance)
                        {
                            var instgeo = geometryObj as GeometryInstance;
                            // GetInstanceGeometry, unlike the SymbolGeometry used above, returns
                            // the instance's geometry already placed in model coordinates. Lines
                            // from both branches therefore share one coordinate system.
                            var symbolgeo = instgeo.GetInstanceGeometry();
                            if (symbolgeo != null)
                            {
                                foreach (GeometryObject geo in symbolgeo)
                                {
                                    if (geo != null)
                                    {
                                        if (geo is Solid)
                                        {
                                            var solid = geo as Solid;
                                            if (solid.Edges != null)
                                            {
                                                EdgeArrayIterator edges = solid.Edges.ForwardIterator();
                                                while (edges.MoveNext())
                                                {
                                                    if (edges.Current is Edge)
                                                    {
                                                        Edge Edge = edges.Current as Edge;
                                                        var PointsList3 = Edge.Tessellate();
                                                        Line Line2 = NewLine(commandData.Application.Application.Create, PointsList3.ElementAt(0), PointsList3.ElementAt(1), true);
                                                        LinesList.Add(Line2);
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

               

               
            }
           
           
               
            
           
                
            

            return LinesList;
        }

        /// <summary>
        ///   Get the nearest point to a line from another point by projection
        /// </summary>
        public static XYZ GetPointOnLine(Line line, XYZ point)
        {
            // The result is null when the projection gives no result or no point.
            XYZ pointOnLine = null;
            var iResult = line.Project(point);
            if (iResult != null && iResult.XYZPoint != null)
            {
                pointOnLine = iResult.XYZPoint;
            }
            return pointOnLine;
        }

        /// <summary>
        ///  Get a new point with the 'z' specific value and same 'x' and 'y'
        /// </summary>
        public static XYZ GetXYZWithZ(XYZ p, double z)
        {
            // Example: p = (1,2,3) with z = 7 gives (1,2,7). If p is null, reading p.X throws, and
            // the catch returns p, which is null.
            try
            {
                var rp = new XYZ(p.X, p.Y, z);
                return rp;
            }
            catch
            {
            }
            return p;

        }

        /// <summary>
        /// Decides which way along vector leads into the given room or space. It tests the point
        /// one step of vector's own length ahead, then one step behind. Example: point (0,0,0) and
        /// vector (0,2,0) test (0,2,0), then (0,-2,0). It returns vector, its negation, or null if
        /// neither test point lies in the same element, compared by UniqueId.
        /// </summary>
        public static XYZ GetVector2SpaceElement(SpatialElement spatialElement, XYZ point, XYZ vector)
        {
            try
            {
                var testp = point + vector * 1;
                var space = FilteredElementCollectorUtilities.GetSpatialElementAtPoint(spatialElement.Document, testp, false);
                // The forward side is checked first, so when both test points lie in the same
                // space the original vector is returned.
                if (space != null && space.UniqueId == spatialElement.UniqueId)
                {
                    return vector;
                }
                testp = point + vector * -1;
                space = FilteredElementCollectorUtilities.GetSpatialElementAtPoint(spatialElement.Document, testp, false);
                if (space != null && space.UniqueId == spatialElement.UniqueId)
                {
                    return vector * -1;
                }
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" GetVector2SpaceElement(SpatialElement spatialElement, XYZ point, XYZ vector)  ", e);
            }
            return null;
        }


        /// <summary>
        ///   Set the location curve of an element
        /// </summary>
        public static bool SetLocationCurveCurve(Element element, Curve curve)
        {
            try
            {
                // Only elements placed by a curve are changed. Point-based elements, elements
                // without a location, and null arguments return false without any change.
                if (element != null && curve != null && element.Location != null && element.Location is LocationCurve )
                {
                    ((LocationCurve)element.Location).Curve = curve;
                    // Assigning Curve changes the document, so this needs an open transaction. A
                    // failure there is caught and logged, and false is returned.
                    return true;
                }
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" SetLocationCurveCurve(Element element, Curve curve)  ", e);
            }
            return false;
        }

        /// <summary>
        ///   Get a circle as a closed curve loop made of two arcs
        /// </summary>
        public static List<CurveLoop> GetCircle(Autodesk.Revit.ApplicationServices.Application application, XYZ point, double radius, XYZ BasisX, XYZ BasisY)
        {
            try
            {
                CurveLoop curves = new CurveLoop();
                var Location2 = point;
                // The two arcs cover 0 to π and π to 2π around the same centre in the plane of
                // BasisX and BasisY, so they meet end to end and close the loop.
                var Arc1 = NewArc(application.Create, Location2, radius, 0, Math.PI, BasisX, BasisY);
                var Arc2 = NewArc(application.Create, Location2, radius, Math.PI, 2 * Math.PI, BasisX, BasisY); // part2
                curves.Append(Arc1);
                curves.Append(Arc2);
                // The profile is returned as a list holding that single loop.
                List<CurveLoop> curveloops = new List<CurveLoop>();
                curveloops.Add(curves);
                var profile = curveloops; 
                return profile;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" GetCircle(Application application, XYZ point, double radius, XYZ BasisX, XYZ BasisY)  ", e);
            }
            return null;
        }

        /// <summary>
        ///  Draw an arc in the model
        /// </summary>
        public static ModelCurve DrawArc(Document oDocument, Arc arc, double normalLength = 0.0)
        {
            try
            {
                var Doc = oDocument.Create;
                var appp = oDocument.Application.Create;
                // The sketch plane goes through the arc's start point and is normal to the arc, so
                // the arc lies in it and NewModelCurve accepts it.
                var geomPlane = appp.NewPlane(arc.Normal, GetEndPoint(arc, 0));
                var sketchPlane = Doc.NewSketchPlane(geomPlane);
                // The default of 0.0 draws no normal marker. For example, a normalLength of 2.0
                // adds a line from the arc centre 2 units along its normal.
                if (normalLength > 0.1)
                {
                    // The marker line is drawn before the arc, so if creating the arc then fails,
                    // the marker stays and null is returned.
                    DrawLine(oDocument, arc.Center, arc.Center + (arc.Normal)*normalLength);
                }
                ModelCurve modelCurve = Doc.NewModelCurve(arc, sketchPlane);
                return modelCurve;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" DrawArc(Document oDocument, Arc arc, double normalLength = 0.0)  ", e);
            }
            return null;
        }

      
        /// <summary>
        ///   Draw a line on each triangle of all eadges (roof, floor, wall) (Not always good work)
        /// </summary>
        public static List<ModelLine> DrawSolidTriangulated(Document oDocument, Solid solid)
        {
            try
            {
                var list = new List<ModelLine>();
                // Each face is triangulated and drawn separately, and the lines are gathered into
                // one list. An exception on any face ends the loop and gives null instead of the
                // lines collected so far.
                foreach (Face face in solid.Faces)
                {
                    var list2 = DrawFaceEadgesTriangulated(oDocument, face);
                    foreach (var modelLine in list2)
                    {
                        list.Add(modelLine);
                    }
                }
                return list;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" DrawSolid(Document oDocument, Solid solid)  ", e);
            }
            return null;
        }

        /// <summary>
        ///   Draw a line on each triangle of eadges of a face (roof, floor, wall) (Not always good work)
        /// </summary>
        public static List<ModelLine> DrawFaceEadgesTriangulated(Document oDocument, Face face)
        {
            // Triangulate turns the face into a mesh, and DrawMesh draws lines through that mesh's
            // vertex list.
            var m = face.Triangulate();
            return DrawMesh(oDocument, m);
        }
        
        
        /// <summary>
        ///   Draw a line on each triangle of eadges of a mesh (Not always good work)
        /// </summary>
        static List<ModelLine> DrawMesh(Document oDocument, Mesh m)
        {
            // Lines join consecutive vertices in vertex-list order, not along the edges of each
            // triangle. Example: with five vertices the loop draws 0–1, 1–2 and 2–3, and the step
            // after it adds 4–0.
            var list = new List<ModelLine>();
            IList<XYZ> verts = m.Vertices;
            for (int i = 0; i < verts.Count - 2; i++)
            {
                // Each segment has its own try, so one line that cannot be created is skipped and
                // the rest are still drawn.
                try
                {
                    var a = verts[i];
                    var b = verts[i + 1];

                    ModelLine line = DrawLine(oDocument,a,b);
                    list.Add(line);
                }
                catch
                {
                }
            }
            // This segment closes the chain from the last vertex back to the first. With an empty
            // vertex list the index is -1, it throws, and the catch leaves the list empty.
            try
            {
                var a = verts[verts.Count - 1];
                var b = verts[0];
                ModelLine line = DrawLine(oDocument, a, b);
                list.Add(line);
            }
            catch
            {
            }
            return list;
        }
        
        /// <summary>
        ///   Get point projection on curve
        /// </summary>
        public static XYZ GetPointProjected(Curve curve, XYZ point)
        {
            try
            {
                // Project returns the point on the curve nearest to point. Null comes back when
                // there is no result or the call throws.
                var results = curve.Project(point);
                if (results != null && results.XYZPoint != null)
                {
                    var pp = results.XYZPoint;
                    return pp;
                }
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" GetPointProjected(Curve curve, XYZ point)  ", e);
            }
            return null;
        }

        /// <summary>
        ///  Get points projected on a curve from the boundingbox points of an element
        /// </summary>
        public static List<XYZ> GetBoundingBoxPointsOnCurve(Element element, Curve curve)
        {
            try
            {
                List<XYZ> list = new List<XYZ>();



                // A null view asks for the element's model bounding box rather than a box for a
                // particular view. An element without one makes bb null, and the throw that
                // follows returns null.
                var bb = element.get_BoundingBox(null);



                // The first entry comes from Min and the second from Max. Either can be null when
                // its projection fails, so the list always has two entries but they may not both
                // be points.
                list.Add(GetPointProjected(curve, bb.Min));
                list.Add(GetPointProjected(curve, bb.Max));
                return list;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" GetBoundingBoxPointsOnCurve(Element element, Curve curve)  ", e);
            }
            
            return null;
        }

        /// <summary>
        ///   Get the middle point on a curve from an element
        /// </summary>
        public static XYZ GetMiddlePointOfElementLocationCurve(Element el)
        {
            try
            {
                // Combines two helpers: the element's location curve, then that curve's midpoint.
                // Any exception on the way is logged and gives null.
                var curve = GetLocationCurveCurve(el);
                var roomPoint = GetMiddlePointOfCurve(curve);
                return roomPoint;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" GetMiddlePointOfElementLocationCurve(Element el)  ", e);
            }
            return null;
        }

        /// <summary>
        /// Get the point at intersection of the plane from the line a to b
        /// </summary>
        public static XYZ LinePlaneIntersection(Plane p, XYZ la, XYZ lb) 
        {
            // Both plane overloads pass the plane's normal and origin to the form that takes a
            // normal, an origin and two points.
            return LinePlaneIntersection(p.Normal, p.Origin, la, lb);
        }

        /// <summary>
        /// Get the point at intersection of the plane from the line a to b
        /// </summary>
        public static XYZ LinePlaneIntersection(Plane p, Line line)
        {
            // The line's two endpoints, taken by index 0 and 1, define the line that is
            // intersected with the plane.
            return LinePlaneIntersection(p.Normal, p.Origin, GetEndPoint(line, 0), GetEndPoint(line, 1));
        }
        /// <summary>
        /// Get the projected point from a point to a plane
        /// </summary>
        public static XYZ PointProjectionOnPlane(Plane p, XYZ tp)  {
            // The plane is split into its normal and origin for the three-argument form.
            return PointProjectionOnPlane(p.Normal, p.Origin, tp);
        }

        /// <summary>
        /// Returns list of XYZ from tessellated curve
        /// </summary>
        public static List<XYZ> GetPointsTessellated(Curve curve)
        {
            try
            {
                // For a straight line, tessellation gives just its two endpoints. Curved curves
                // give more points, spaced by Revit.
                var list = curve.Tessellate().ToList();
                return list;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" GetPointsTessellated(Curve curve)  ", e);
            }
            return null;
        }

        /// <summary>
        /// Returns list of XYZ from tessellated location curve
        /// </summary>
        public static List<XYZ> GetPointsTessellatedOfLocationLine(Element element) 
        {
             try
        {
            var curve = GetLocationCurveCurve(element);
            // Elements without a location curve return null here rather than through the exception
            // path.
            if (curve == null)
            {
                return null;
            }
            var list = curve.Tessellate().ToList();
            return list;
        }
        catch (Exception e)
        {
            DebugUtilities.WriteLine(" GetPointsTessellatedOfLocationLine(Element element)  ", e);
        }
        return null;
        }

        /// <summary>
        /// Duplicate a XYZ
        /// </summary>
        public static XYZ XYZDuplicate(XYZ xyz)
        {
            // Returns a new XYZ with the same coordinates, so the caller gets a separate instance.
            return new XYZ(xyz.X, xyz.Y, xyz.Z);
        }

        /// <summary>
        /// Get a lowest point from a list of points
        /// </summary>
        public static XYZ GetLowestPoint(List<XYZ> points)
        {
            try
            {
                // The rating is the Z value alone, so X and Y play no part.
                var list2 = (from p in points select new {xyz = p, rating = p.Z}).OrderBy(a => a.rating).Select(b => b.xyz);
                // OrderBy is stable, so of two points with the same lowest Z the one that comes
                // first in the list is returned. Example: (0,0,5), (3,1,-2), (9,9,-2) gives
                // (3,1,-2). An empty list gives null through FirstOrDefault. A null list throws,
                // is logged, and gives null.
                var p2 = list2.FirstOrDefault();
                return p2;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" GetLowestPoint(List<XYZ> points)  ", e);
            }
            return null;
        }


     
    }
}   
