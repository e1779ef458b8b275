/*
 * Static helpers for Revit edges. They turn edges into lines, curves and sample points, test
 * whether edges close into loops, group edges by shared endpoints, and filter edges by plane or
 * direction. Several methods pick extreme edges or points along a direction: they project each
 * edge midpoint onto a test line and keep a running best. Most methods catch every exception and
 * return what they had gathered so far, or null. Callers therefore get a partial or empty result
 * instead of an error.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Structure;
using ElmeVik.Geometry.DataClasses;
using Tallenex.FENNOTOR.ElementUtils.Comparers;
using Tallenex.FENNOTOR.ElementUtils.StorageClasses;
using Tallenex.MELVOTOR.CollectionExtensions;
using Tallenex.MELVOTOR.Geometry;
using System.Collections;
using Tallenex.FENNOTOR.Pelvodor.Utilities;

namespace ElmeVik.Geometry
{
    /// <summary>
    /// The class holds no fields and keeps no state between calls, so its methods can be called in
    /// any order.
    /// </summary>
    public class EdgeUtils
    {



        /// <summary>
        /// returns a list of lines based on the edges given, note that not only edges are allowed, can be arcs, circles etc
        /// if they are not of type line they are gently skipped
        /// an transform can be applied
        /// </summary>
        /// <param name="edges"></param>
        /// <returns></returns>
        public static List<Line> GetEdgesAsLines(Document doc, List<Edge> edges, Autodesk.Revit.DB.Transform t)
        {
            // The list is filled in edge order, so the lines keep the order of their edges.
            List<Line> edgesAsLines = new List<Line>();
            try
            {
                // A null doc returns an empty list just like null edges, even though doc is not
                // otherwise read here.
                if (doc != null && edges != null)
                {
                    foreach (Edge f in edges)
                    {
                        if (f != null)
                        {
                            Curve c = f.AsCurve();
                            // Arcs, splines and other non-line curves fail this check and are
                            // dropped without notice, so the result can be shorter than the input.
                            if (c != null && c is Line)
                            {
                                Line line = c as Line;
                                // The transform is applied per line; a null transform leaves the
                                // curve in the coordinates AsCurve returned.
                                if (t!=null)
                                { line = TransformUtils.GetLineTransformed(t, line); }
                                // The null test guards the value TransformUtils returns; an edge
                                // whose transformed line is null is omitted.
                                if (line != null)
                                {
                                    edgesAsLines.Add(line);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return edgesAsLines;
        }


        /// <summary>
        /// Unlike GetEdgesAsLines, every curve type is kept; only null edges and null curves are
        /// skipped.
        /// </summary>
        public static List<Curve> GetEdgesAsCurves(EdgeArray edges)
        {
            List<Curve> edgesAsCurves = new List<Curve>();
            try
            {
                if (edges != null)
                {
                    foreach (Edge f in edges)
                    {
                        if (f != null)
                        {
                            Curve c = f.AsCurve();
                            if (c != null)
                            {
                                edgesAsCurves.Add(c);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return edgesAsCurves;
        }
        /// <summary>
        /// Does the same work as the EdgeArray overload, but for a List of edges.
        /// </summary>
        public static List<Curve> GetEdgesAsCurves(List<Edge> edges)
        {
            List<Curve> edgesAsCurves = new List<Curve>();
            try
            {
                if (edges != null)
                {
                    foreach (Edge f in edges)
                    {
                        if (f != null)
                        {
                            Curve c = f.AsCurve();
                            if (c != null)
                            {
                                edgesAsCurves.Add(c);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return edgesAsCurves;
        }
        /// <summary>
        /// Alias that forwards to GetEgdesFromEdgeArray.
        /// </summary>
        public static List<Edge> ConvertToList(EdgeArray edgeArray)
        {
            return GetEgdesFromEdgeArray(edgeArray);
        }

        /// <summary>
        /// A null EdgeArray makes the foreach throw; the exception is caught and an empty list is
        /// returned.
        /// </summary>
        public static List<Edge> GetEgdesFromEdgeArray(EdgeArray ea)
        {
            List<Edge> edges = new List<Edge>();
            try
            {
                // Null entries are copied as they are; callers that need non-null edges must
                // filter them.
                foreach (Edge f in ea)
                {
                    edges.Add(f);
                }
            }
            catch (Exception)
            {
            }
            return edges;
        }

        /// <summary>
        /// Returns the first edge whose endpoint at index endPoint (0 or 1 as
        /// CurveUtils.GetEndPoint reads it) lies at zero distance from point, as IsDoublesEqual
        /// judges it, or null if none does. There is no try block, so a null list or a null edge
        /// throws to the caller.
        /// </summary>
        public static Edge FindEdgeWithEndPointInPoint(List<Edge> edges, int endPoint, XYZ point)
        {
            return edges.Where(x =>
                    CurveUtils.GetEndPoint(x.AsCurve(), endPoint)
                    .DistanceTo(point)
                    .IsDoublesEqual(0))
                    .FirstOrDefault();
        }

        /// <summary>
        /// Reports true when every non-null edge has both its start and its end within 0.0001 of
        /// some endpoint of another edge. For a triangle of three lines this gives true; an open
        /// chain A-B-C gives false because A and C each have a free end. Only endpoint contact is
        /// tested, so two separate closed triangles in one list also give true. An empty list gives
        /// true.
        /// </summary>
        public static bool CheckIfLoopIsClosed(
            List<Edge> edges)
        {
            bool isClosed = true;

            // Keying edges by list index lets the inner loop skip the edge itself by key, even
            // when the same Edge object occurs twice.
            Dictionary<int, Edge> allEdgesMap
                = new Dictionary<int, Edge>();

            for (int i = 0; i < edges.Count; i++)
            {
                allEdgesMap.Add(i, edges[i]);
            }

            Dictionary<int, Edge> connectedEdges 
                = new Dictionary<int, Edge>();
            Dictionary<int, Edge> notConnectedEdges
                = new Dictionary<int, Edge>();
            // Holds the free endpoint of each edge that touches others at one end only; edges
            // touching at neither end get no entry.
            Dictionary<int, XYZ> markedNotConnectedctedEdges
                = new Dictionary<int, XYZ>();



            foreach (KeyValuePair<int,Edge> kvp in allEdgesMap)
            {
                try
                {
                    if (kvp.Value != null)
                    {

                        bool isStart = false;
                        bool isEnd = false;

                        // Both endpoints are read once per outer edge and then compared against
                        // every other edge, which makes the work quadratic in the edge count.
                        XYZ mps
                            = CurveUtils.GetEndPoint(kvp.Value.AsCurve(), 0);
                        XYZ mpe
                           = CurveUtils.GetEndPoint(kvp.Value.AsCurve(), 1);
                        foreach (KeyValuePair<int, Edge> kvp_2
                            in allEdgesMap)
                        {
                            // An exception for one partner edge is swallowed, so that partner
                            // counts as not touching rather than aborting the check.
                            try
                            {
                                if (kvp_2.Key != kvp.Key
                                    && kvp_2.Value != null)
                                {
                                    XYZ mps2
                                        = CurveUtils.GetEndPoint(kvp_2.Value.AsCurve(), 0);
                                    XYZ mpe2= CurveUtils.GetEndPoint(kvp_2.Value.AsCurve(), 1);

                                    // Either end of the partner may match, so edge direction does
                                    // not matter: a reversed neighbour still connects.
                                    if (mps.DistanceTo(mps2) < 0.0001
                                        || mps.DistanceTo(mpe2) < 0.0001)
                                    {
                                        isStart = true;
                                    }
                                    if (mpe.DistanceTo(mps2) < 0.0001
                                        || mpe.DistanceTo(mpe2) < 0.0001)
                                    {
                                        isEnd = true;
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }


                        // An edge must be touched at both ends to count as connected; one-sided
                        // contact puts it in notConnectedEdges.
                        if (isStart && isEnd)
                        {
                            connectedEdges.Add(kvp.Key, kvp.Value);
                        }
                        else
                        {
                            notConnectedEdges.Add(kvp.Key, kvp.Value);
                            if (!isStart && isEnd)
                            {
                                markedNotConnectedctedEdges.Add(kvp.Key, mps);
                            }
                            else if (!isEnd && isStart)
                            {
                                markedNotConnectedctedEdges.Add(kvp.Key, mpe);
                            }
                        }
                    }
                }
                catch
                {
                }
            }


            // The result depends only on whether any edge was found with a free end.
            if (notConnectedEdges != null && notConnectedEdges.Count > 0)
            {
                isClosed = false;
            }

            return isClosed;
        }


        /// <summary>
        /// Builds one group per edge not yet grouped. Each group is seeded with that edge and then
        /// grows in a single pass over the list, adding edges that AreConnected to any edge already
        /// in it. Because the pass runs only once, grouping depends on list order. For chain A-B-C
        /// given as A, C, B, the groups are {A,B} and {C,B}: C is visited before B joins the first
        /// group, and B then appears in both groups.
        /// </summary>
        public static List<List<Edge>> GroupConnectedEdges(
                List<Edge> edges)
        {
            List<List<Edge>> edgesAsConnectedLoop
                = new List<List<Edge>>();

            try
            {
                // Copying into a new List throws for a null input; the catch turns that into an
                // empty result.
                if (!new List<Edge>(edges).IsNullOrEmptyIList())
                {
                    foreach (Edge e in edges)
                    {
                        // IsEqual compares curve geometry with a 0.0001 tolerance in either
                        // direction, so a duplicate edge with the same shape is treated as already
                        // grouped.
                        if (!edgesAsConnectedLoop
                            .Any(x => x.Any(i => IsEqual(i, e))))
                        {
                            List<Edge> edgesConnectedGroup
                                = new List<Edge>()
                            {
                            e
                            };
                            foreach (Edge e1 in edges)
                            {
                                // Skips edges already in this group, then adds the edge if it
                                // shares an endpoint with any member, including members added
                                // earlier in this same pass.
                                if (!edgesConnectedGroup
                                    .Any(x => IsEqual(x, e1))
                                    && edgesConnectedGroup
                                    .Any(x => AreConnected(x, e1)))
                                {
                                    edgesConnectedGroup.Add(e1);
                                }
                            }
                            edgesAsConnectedLoop.Add(edgesConnectedGroup);
                        }
                    }
                }
            }
            catch
            {
            }

            return edgesAsConnectedLoop;
        }


        /// <summary>
        /// Keeps the edges whose two endpoints each coincide, by IsAlmostEqualTo, with their own
        /// projection onto p, meaning the endpoints lie on the plane. Only endpoints are tested, so
        /// an arc with both ends on p but bulging off it is still kept. A null or empty list, or a
        /// null plane, returns an empty list.
        /// </summary>
        public static List<Edge> FindEdgesOnPlane(List<Edge> edges, Plane p)
        {
            List<Edge> edgesOnPlane = new List<Edge>();
            if (!edges.IsNullOrEmptyIList()
                && p != null)
            {
                foreach (Edge e in edges)
                {
                    if (p.PointProjectionOnPlane(CurveUtils.GetEndPoint(e.AsCurve(), 0))
                        .IsAlmostEqualTo(
                        CurveUtils.GetEndPoint(e.AsCurve(), 0))
                        && p.PointProjectionOnPlane(CurveUtils.GetEndPoint(e
                        .AsCurve(), 1))
                        .IsAlmostEqualTo(CurveUtils.GetEndPoint(e.AsCurve(), 1)))
                    {
                        edgesOnPlane.Add(e);
                    }
                }
            }
            return edgesOnPlane;
        }

        /// <summary>
        ///  This method implicitly assumes that edges form a convex polygon, and defines the tesselated points at the 
        ///  corners of the polygon. Therefore, when providing the set of edges of this convex polygon as input, this method will return 
        ///  the vertexes of the polygon.
        /// </summary>
        /// <param name="edges"></param>
        /// <returns></returns>
        public static List<XYZ> GetPoints(
            IEnumerable<Edge> edges)
        {
            // Points are only de-duplicated inside each edge. A corner shared by two edges appears
            // once per edge: a square of four lines, whose tessellation gives two points each,
            // yields eight points.
            List<XYZ> points = new List<XYZ>();
            try
            {
                foreach (Edge e in edges)
                {
                    // Each edge is processed by the single-edge overload, which removes
                    // near-duplicate points within that edge.
                    List<XYZ> edgepoints = GetPoints(e);
                    if (!edgepoints.IsNullOrEmptyIList())
                    {
                        points.AddRange(edgepoints);
                    }
                }
            }
            catch
            {
            }
            return points;
        }
        /// <summary>
        /// This method will *NOT* return the edges points necessarilly in order.
        /// This method will return all the sample points generated by the tessellation program, regardless of how many are generated.
        /// In this way, this method would be useful for manually generating a bounding box or similar.
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public static List<XYZ> GetPoints(Edge e)
        {
            // Tessellation points are kept in the order Tessellate returns them, minus
            // near-duplicates.
            List<XYZ> points = new List<XYZ>();
            try
            {
                foreach (XYZ p in e.Tessellate())
                {
                    // A point is added only if no already kept point lies within 0.001 of it. Each
                    // new point is compared with all kept points, so the cost grows quadratically
                    // with the point count.
                    if (points
                    .Select(
                    item => new { item, distace = Math.Abs(p.DistanceTo(item)) })
                    .Where(a => a.distace < 0.001)
                    .Select(a => new { a.distace, a.item })
                    .Count() == 0)
                    {
                        points.Add(p);
                    }
                }
            }
            catch
            {
            }
            return points;
        }

        /// <summary>
        /// Unlike GetEdgesAsCurves, nulls are not filtered: a null AsCurve result is added to the
        /// list as it is.
        /// </summary>
        internal static List<Curve> ConvertToCurveList(EdgeArray ea)
        {
            List<Curve> edgesAsCurves = new List<Curve>();
            try
            {
                foreach (Edge f in ea)
                {
                    edgesAsCurves.Add(f.AsCurve());
                }
            }
            catch (Exception)
            {
            }
            return edgesAsCurves;
        }
        /// <summary>
        /// Does the same work as the EdgeArray overload, for any sequence of edges; a null sequence
        /// gives an empty list through the catch.
        /// </summary>
        internal static List<Curve> ConvertToCurveList(IEnumerable<Edge> ea)
        {
            List<Curve> edgesAsCurves = new List<Curve>();
            try
            {
                foreach (Edge f in ea)
                {
                    edgesAsCurves.Add(f.AsCurve());
                }
            }
            catch (Exception)
            {
            }
            return edgesAsCurves;
        }

        /// <summary>
        /// Keeps a running pick over the edges. Each edge's midpoint is projected onto tstLine. The
        /// first usable edge is taken without conditions. A later edge replaces the pick when its
        /// curve vector crossed with crossWith matches crossWitZResult on either side, and when the
        /// vector from the pick's projection to its own projection is almost equal to
        /// tstLine.Direction. Edges without a Reference, or whose GetVectorOfCurve is null, are
        /// ignored. Returns null for a null list or on any exception.
        /// </summary>
        public static Edge GetMostDistantEdge(
            Document doc,
            List<Edge> edges,
            XYZ vec,
            XYZ crossWitZResult,
            XYZ crossWith,
            Line tstLine)
        {
            try
            {
                Edge eodNext = null;
                XYZ pointOnNext = null;
                List<Edge> eds = edges;
                if (eds != null)
                {
                    foreach (Edge ed in eds)
                    {
                        if (ed != null && ed.Reference != null)
                        {



                            Curve c = ed.AsCurve();

                            XYZ vecC = c.GetVectorOfCurve();

                            if (vecC != null)
                            {
                                // The cross product is computed for every edge but only used when
                                // deciding whether to replace an existing pick, not for the first
                                // one.
                                XYZ cVecCrossCrossWith = vecC.CrossProduct(crossWith);

                                XYZ xyzMiddleOfC = c.GetMiddlePointOfCurve();

                                XYZ pointProjectedOnTstLine
                                    = tstLine.GetPointProjected(xyzMiddleOfC);






                                // The first qualifying edge seeds the pick, so with a single
                                // qualifying edge that edge is returned whatever its orientation.
                                if (eodNext == null)
                                {
                                    eodNext = ed;
                                    pointOnNext = pointProjectedOnTstLine;
                                }
                                else
                                {
                                    XYZ vc = VectorUtils.GetVector(pointOnNext, pointProjectedOnTstLine);
                                    // An edge whose projection equals the pick's gives a zero
                                    // vector, which fails the direction test, so of tied edges the
                                    // earlier one stays.
                                    if (cVecCrossCrossWith.IsVectorsEqualAnySide(crossWitZResult)
                                        && vc.IsAlmostEqualTo(tstLine.Direction))
                                    {
                                        eodNext = ed;
                                        pointOnNext = pointProjectedOnTstLine;
                                    }
                                }
                            }
                        }
                    }
                    return eodNext;
                }
            }
            catch
            {
            }
            return null;
        }
        /// <summary>
        /// Same running pick as GetMostDistantEdge, but replacement depends only on the projected
        /// midpoint moving along tstLine.Direction. crossWith and crossWitZResult are not
        /// consulted.
        /// </summary>
        public static Edge GetMostDistantEdgeDontCheckNoDirectionOfEdges(
        Document doc,
        List<Edge> edges,
        XYZ vec,
        XYZ crossWitZResult,
        XYZ crossWith,
        Line tstLine)
        {
            try
            {
                Edge eodNext = null;
                XYZ pointOnNext = null;
                List<Edge> eds = edges;
                if (eds != null)
                {
                    foreach (Edge ed in eds)
                    {
                        if (ed != null && ed.Reference != null)
                        {



                            Curve c = ed.AsCurve();

                            XYZ vecC = c.GetVectorOfCurve();

                            if (vecC != null)
                            {
                                XYZ xyzMiddleOfC = c.GetMiddlePointOfCurve();

                                XYZ pointProjectedOnTstLine
                                    = tstLine.GetPointProjected(xyzMiddleOfC);






                                if (eodNext == null)
                                {
                                    eodNext = ed;
                                    pointOnNext = pointProjectedOnTstLine;
                                }
                                else
                                {
                                    XYZ vc = VectorUtils.GetVector(pointOnNext, pointProjectedOnTstLine);

                                    // Because each candidate is compared only with the current
                                    // pick, the result is the edge whose projection lies furthest
                                    // along tstLine.Direction, with the earliest one winning ties.
                                    if (vc.IsAlmostEqualTo(tstLine.Direction))
                                    {
                                        eodNext = ed;
                                        pointOnNext = pointProjectedOnTstLine;
                                    }
                                }
                            }
                        }
                    }
                    return eodNext;
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Uses the same running pick as GetMostDistantEdge, but appends each edge that becomes the
        /// pick to the result. The list therefore holds every former pick in the order they were
        /// taken, the furthest last. Replacement also accepts a zero-length step, so edges whose
        /// projection coincides with the current pick are all added. Errors return the edges
        /// gathered so far.
        /// </summary>
        public static List<Edge> GetMostDistantEdges(
            Document doc,
            List<Edge> edges,
            XYZ vec,
            XYZ crossWitZResult,
            XYZ crossWith,
            Line tstLine)
        {
            List<Edge> mostDistantEdges = new List<Edge>();

            try
            {
                Edge eodNext = null;
                XYZ pointOnNext = null;
                List<Edge> eds = edges;
                if (eds != null)
                {
                    foreach (Edge ed in eds)
                    {
                        if (ed != null && ed.Reference != null)
                        {
                            Curve c = ed.AsCurve();

                            XYZ vecOfC = c.GetVectorOfCurve();
                            // Edges whose curve yields no vector are skipped here, before any
                            // projection is made.
                            if (vecOfC == null)
                            {
                                continue;
                            }
                            XYZ vecC = vecOfC
                                    .CrossProduct(crossWith);

                            XYZ xyzMiddleOfC = c.GetMiddlePointOfCurve();

                            XYZ pointProjectedOnTstLine
                                = tstLine.GetPointProjected(xyzMiddleOfC);






                            // The first usable edge is added without the crossWitZResult check
                            // that later edges must pass.
                            if (eodNext == null)
                            {
                                eodNext = ed;
                                pointOnNext = pointProjectedOnTstLine;
                                mostDistantEdges.Add(eodNext);
                            }
                            else
                            {
                                XYZ vectorP
                                    = VectorUtils.GetVector(
                                    pointOnNext,
                                    pointProjectedOnTstLine);
                                if (vecC.IsVectorsEqualAnySide(
                                    crossWitZResult))
                                {
                                    // The zero-length case admits edges tied with the current
                                    // pick; with parallel edges projecting to one point, each of
                                    // them is appended.
                                    if (
                                        vectorP.IsAlmostEqualTo(
                                        tstLine.Direction)
                                    || vectorP.IsZeroLength())
                                    {
                                        eodNext = ed;
                                        pointOnNext = pointProjectedOnTstLine;
                                        mostDistantEdges.Add(eodNext);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            return mostDistantEdges;
        }

        /// <summary>
        /// Projects each edge midpoint, mapped through t when one is given, onto an unbound line
        /// through the origin along vec. Returns the Reference of the edge whose projection lies
        /// furthest along vec, judged by the same running-pick rule as above. When the face has no
        /// edges, none of them carries a Reference, or any error occurs, the face's own Reference
        /// is returned instead.
        /// </summary>
        public static Reference GetMostDistantEdge(Document doc, 
                Face face, XYZ vec, Transform t = null)
        {
            try
            {
                List<Edge> eds = face.GetEdges();
                Edge eodNext = null;
                XYZ pointOnNext = null;
                if (eds != null)
                {
                    // The line passes through the global origin, so only the component of each
                    // midpoint along vec decides the order.
                    Line bl = LineUtils.NewLineUnbound(XYZ.Zero, vec);

                    foreach (Edge edge in eds)
                    {
                        if (edge != null && edge.Reference != null)
                        {
                            {
                                Curve c = edge.AsCurve();
                                XYZ xyz = c.GetMiddlePointOfCurve();
                                if (t != null)
                                {
                                    // t maps the midpoint before projection, so vec must be
                                    // expressed in the coordinates after t is applied.
                                    xyz = t.OfPoint(xyz);
                                }
                                XYZ pointProjected = bl.GetPointProjected(xyz);
                                if (eodNext == null)
                                {
                                    eodNext = edge;
                                    pointOnNext = pointProjected;
                                }
                                else
                                {
                                    if (
                                   VectorUtils.GetVector(pointOnNext, pointProjected)
                                    .IsAlmostEqualTo(vec))
                                    {
                                        eodNext = edge;
                                        pointOnNext = pointProjected;
                                    }
                                }
                            }
                        }
                    }
                    // If no edge qualified, eodNext is null and this line throws; the catch then
                    // falls through to face.Reference.
                    return eodNext.Reference;
                }
            }
            catch
            {
            }
            return face.Reference;
        }
        /// <summary>
        /// Takes the edges of every loop of f that lie between two cylindrical faces and have a
        /// Reference. These are sorted by the distance from their start point, read along face f,
        /// to lcP, then by ApproximateLength. The last one is returned: the edge whose start is
        /// furthest from lcP, with the longest such edge winning ties. Returns null when none
        /// qualify or on error.
        /// </summary>
        public static Edge GetLongestEdge(
            Face f, XYZ lcP)
        {
            try
            {
                List<Edge> toMid =
                    new List<Edge>();
                foreach (EdgeArray a in f.EdgeLoops)
                {
                    foreach (Edge e in a)
                    {
                        toMid.Add(e);
                    }
                }
                // Both adjacent faces must be CylindricalFace; an edge with any other face type on
                // either side is dropped.
                toMid = toMid.FindAll(x => x != null
                && x.GetFace(0) is CylindricalFace
                && x.GetFace(1) is CylindricalFace);

                // Ordering is ascending, so LastOrDefault picks the largest distance, and among
                // equal distances the greatest length.
                return toMid.FindAll(x => x.Reference != null)
                        .OrderBy(x =>
                        CurveUtils.GetEndPoint(x.AsCurveFollowingFace(f), 0)
                        .DistanceTo(lcP))
                        .ThenBy(x => x.ApproximateLength).ToList()
                        .LastOrDefault();
            }

            catch
            {
            }

            return null;
        }
        /// <summary>
        /// Collects the edges, with a Reference, of all faces FaceUtils.GetFacesAll returns for the
        /// element. An edge is kept when its curve vector matches searchVec on either side, so
        /// opposite directions count as equal. t is handed back to the caller, and
        /// onlyMaxVolumeSolid is not read here.
        /// </summary>
        public static List<Edge> GetAllEdgesByDirection(
            Element element,
            XYZ searchVec,
            out Transform t,
            bool onlyMaxVolumeSolid = false)
        {
            t = null;
            List<Edge> els
                        = new List<Edge>();


            try
            {
                List<Edge> eds
                    = FaceUtils.GetFacesAll(element, out t).GetEdges();
                if (t != null)
                {
                    // searchVec is mapped by the inverse of t so that it is compared in the same
                    // coordinates as the edges that GetFacesAll returned alongside t.
                    searchVec = t.Inverse.OfVector(searchVec);
                }
                foreach (Edge edge in eds)
                {
                    if (edge != null && edge.Reference != null)
                    {
                        XYZ vec
                            = edge.AsCurve().GetVectorOfCurve();
                        // The == test keeps the same Edge object from being added twice when
                        // several faces return it.
                        if (searchVec.IsVectorsEqualAnySide(vec)
                            && !els
                            .Any(x => x == edge))
                        {
                            els.Add(edge);
                        }
                    }
                }
            }
            catch
            {
            }
            return els;
        }
        /// <summary>
        /// Does the same direction filter as the Element overload, over faces the caller supplies.
        /// A non-null t is taken to map those faces' coordinates outward, so searchVec is brought
        /// back through its inverse.
        /// </summary>
        public static List<Edge> GetAllEdgesByDirection(
            List<Face> allFaces,
            XYZ searchVec,
            Transform t)
        {
            List<Edge> els
                        = new List<Edge>();

            try
            {
                List<Edge> eds
                    = FaceUtils.GetEdges(allFaces);
                if (t != null)
                {
                    searchVec = t.Inverse.OfVector(searchVec);
                }
                foreach (Edge edge in eds)
                {
                    if (edge != null && edge.Reference != null)
                    {
                        XYZ vec
                            = edge.AsCurve().GetVectorOfCurve();
                        if (searchVec.IsVectorsEqualAnySide(vec)
                            && !els
                            .Any(x => x == edge))
                        {
                            els.Add(edge);
                        }
                    }
                }
            }
            catch
            {
            }
            return els;
        }
        /// <summary>
        /// Takes each entry's Face and passes them with a single transform t to the
        /// List&lt;Face&gt; overload. The per-entry transforms stored with the faces are not used
        /// here. Both outputs stay null on error.
        /// </summary>
        public static void GetMostDistantPointsByDirection(Document doc,
                      List<FaceAndReference> allFaces,
             XYZ vec, Transform t,
            out PointAndItem mdp0, out PointAndItem mdp1)
        {
            mdp0 = null;
            mdp1 = null;
            try
            {
                GetMostDistantPointsByDirection(doc,
                    allFaces.Select(x => x.Face).Cast<Face>().ToList(),
                    vec, t, out mdp0, out mdp1);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Unlike the overload that takes t, each face's edges are converted with that face's own
        /// T, so faces from different transforms can be mixed. The endpoints are sorted with
        /// PointAndEdgeDirectionComaparer, and the first and last records become mdp0 and mdp1. An
        /// empty set makes First throw before any assignment, leaving both outputs null.
        /// </summary>
        public static void GetMostDistantPointsByDirection(Document doc,
                              List<FaceAndReference> allFaces,
            XYZ vec,
            out PointAndItem mdp0,out PointAndItem mdp1)
        {
            mdp0 = null;
            mdp1 = null;
            try
            {
                List<PointAndItem> edgesP = new List<PointAndItem>();
                foreach (FaceAndReference face1st in allFaces)
                {
                    List<Edge> edges = face1st.Face.GetEdges();
                    if (edges != null && edges.Count > 0)
                    {
                        // GetEdgesAndPoints gives two records per edge, three for arcs, already
                        // mapped through the face's T.
                        List<PointAndItem> edgesPO = GetEdgesAndPoints(doc, edges, face1st.T);
                        if (edgesPO != null && edgesPO.Count > 0)
                        {
                            edgesP.AddRange(edgesPO);
                        }
                    }
                }

                PointAndEdgeDirectionComaparer comp
                  = new PointAndEdgeDirectionComaparer(vec, doc);

                edgesP.Sort(comp);

                // mdp0 and mdp1 are the two ends of the comparer's order; how vec and doc rank the
                // points is decided inside the comparer.
                mdp0 = edgesP.First();
                mdp1 = edgesP.Last();
                try
                {
                    // Several records often share the extreme point, such as the corner where
                    // edges meet. Among those, the first Line is preferred whose curve vector
                    // changes under GetVectorOnPlane for the plane built from vec and the origin.
                    // If there is no such line, the sorted first record stays.
                    PointAndItem mdp00 = edgesP.First();
                    List<PointAndItem> eq
                        = edgesP
                        .FindAll(x => mdp00.Point.IsAlmostEqualTo(x.Point));
                    if (eq.Count > 1)
                    {
                         Plane tstPlane = PlaneUtils.NewPlane(vec, XYZ.Zero);
                        mdp00 = eq
                            .Where(x => x.C is Line).Where(x => !VectorUtils.GetVectorOnPlane(
                            VectorUtils.GetVectorOfCurve(x.C),
                            tstPlane).IsAlmostEqualTo(
                            VectorUtils.GetVectorOfCurve(x.C)))
                            .FirstOrDefault();
                        if (mdp00 != null)
                        {
                            mdp0 = mdp00;
                        }
                    }
                }
                catch { }
                try
                {
                    // Applies the same tie-break as above to the far end of the sorted order,
                    // choosing among the records that share the last point.
                    PointAndItem mdp00 = edgesP.Last();
                    List<PointAndItem> eq
                       = edgesP
                       .FindAll(x => mdp00.Point.IsAlmostEqualTo(x.Point));
                    if (eq.Count > 1)
                    {

                         Plane tstPlane = PlaneUtils.NewPlane(vec, XYZ.Zero);
                        mdp00 = eq
                            .Where(x => x.C is Line).Where(x => !VectorUtils.GetVectorOnPlane(
                            VectorUtils.GetVectorOfCurve(x.C),
                            tstPlane).IsAlmostEqualTo(
                            VectorUtils.GetVectorOfCurve(x.C)))
                            .FirstOrDefault();
                        if (mdp00 != null)
                        {
                            mdp1 = mdp00;
                        }
                    }
                }
                catch { }
                // PlaneNormal is stamped on both results only after both tie-breaks. If either
                // output is still null here, the exception is caught and nothing is set.
                mdp0.PlaneNormal = vec;
                mdp1.PlaneNormal = vec;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Gathers all edges of the faces, turns them into endpoint records through the single
        /// transform t, sorts them with PointAndEdgeDirectionComaparer, and takes the first and
        /// last as mdp0 and mdp1. Ties at either end are settled in favour of a Line not parallel
        /// to the plane from vec. An empty record list leaves both outputs null.
        /// </summary>
        public static void GetMostDistantPointsByDirection(Document doc,
                    List<Face> allFaces,
            XYZ vec,Transform t,
            out PointAndItem mdp0, out PointAndItem mdp1)
        {
            mdp0 = null;
            mdp1 = null;
            try
            {
                List<Edge> edges
                    = allFaces.GetEdges();
                List<PointAndItem> edgesP
                    = GetEdgesAndPoints(doc, edges, t);
                // Unlike the FaceAndReference overload, an empty record list is detected here
                // instead of relying on First throwing.
                if (!edgesP.IsNullOrEmptyIList())
                {
                    PointAndEdgeDirectionComaparer comp
                        = new PointAndEdgeDirectionComaparer(vec, doc);

                    edgesP.Sort(comp);

                    mdp0 = edgesP.First();
                    mdp1 = edgesP.Last();
                    try
                    {
                        PointAndItem mdp00 = edgesP.First();
                        List<PointAndItem> eq
                            = edgesP
                            .FindAll(x => mdp00.Point.IsAlmostEqualTo(x.Point));
                        if (eq.Count > 1)
                        {
                            Plane tstPlane = PlaneUtils.NewPlane(vec, XYZ.Zero);
                            // This inner catch keeps a failure in the line filter from discarding
                            // the tie; mdp00 then keeps the first sorted record.
                            try
                            {
                                mdp00 = eq
                                .Where(x => x.C is Line).Where(x => !VectorUtils.GetVectorOnPlane(
                                VectorUtils.GetVectorOfCurve(x.C),
                                tstPlane).IsAlmostEqualTo(
                                VectorUtils.GetVectorOfCurve(x.C)))
                                .FirstOrDefault();
                            }
                            catch
                            {
                            }
                            if (mdp00 != null)
                            {
                                mdp0 = mdp00;
                            }
                        }
                    }
                    catch { }
                    try
                    {
                        PointAndItem mdp00 = edgesP.Last();
                        List<PointAndItem> eq
                           = edgesP
                           .FindAll(x => mdp00.Point.IsAlmostEqualTo(x.Point));
                        if (eq.Count > 1)
                        {
                            Plane tstPlane = PlaneUtils.NewPlane(vec, XYZ.Zero);
                            try
                            {
                                mdp00 = eq
                                .Where(x => x.C is Line).Where(x => !VectorUtils.GetVectorOnPlane(
                                VectorUtils.GetVectorOfCurve(x.C),
                                tstPlane).IsAlmostEqualTo(
                                VectorUtils.GetVectorOfCurve(x.C)))
                                .FirstOrDefault();
                            }
                            catch
                            {
                            }
                            if (mdp00 != null)
                            {
                                mdp1 = mdp00;
                            }
                        }
                    }
                    catch { }
                    // Both outputs are non-null at this point because the list was checked to be
                    // non-empty.
                    mdp0.PlaneNormal = vec;
                    mdp1.PlaneNormal = vec;
                }
            }
            catch
            {
            }
        }








        /// <summary>
        /// Builds one record per endpoint of each edge with a Reference: index 0 for the start and
        /// 1 for the end, plus index 2 at the midpoint for arcs. Each record carries the point
        /// mapped through t, the edge and its curve. A line edge yields two records and an arc
        /// three; a null list gives an empty result.
        /// </summary>
        public static List<PointAndItem> GetEdgesAndPoints(
            Document doc, List<Edge> edges, Transform t)
        {
            List<PointAndItem> pis
                = new List<PointAndItem>();
            try
            {
                if (edges != null)
                {
                    // A null transform becomes the identity, so every point can be mapped through
                    // t without a separate branch.
                    if(t==null)
                    {
                        t = Transform.Identity;
                    }
                    foreach (Edge edge in edges)
                    {
                        if (edge != null && edge.Reference != null)
                        {
                            Curve curve = edge.AsCurve();
                            if (curve != null)
                            {
                                pis.Add(new PointAndItem(t.OfPoint(CurveUtils.GetEndPoint(curve, 0)), edge, 0, curve));
                                pis.Add(new PointAndItem(t.OfPoint(CurveUtils.GetEndPoint(curve, 1)), edge, 1, curve));
                                // Only Arc gets a midpoint record; other curved types contribute
                                // just their two endpoints.
                                if (curve is Arc)
                                {
                                    pis.Add(new PointAndItem(t.OfPoint(curve.GetMiddlePointOfCurve()), edge, 2, curve));
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            return pis;
        }

        /// <summary>
        /// Averages the point at normalized parameter 0 of each edge. For a square loop with edge
        /// starts (0,0), (1,0), (1,1) and (0,1), this gives (0.5,0.5). Any error returns null.
        /// </summary>
        internal static XYZ GetEdgeArrayCenter(EdgeArray ea)
        {
            try
            {
                XYZ startPointSum = XYZ.Zero;
                foreach (Edge f in ea)
                {
                    startPointSum += f.Evaluate(0);
                }
                return startPointSum / ea.Size;
            }
            catch { }
            return null;
        }
        /// <summary>
        /// Averages the edge start points as the other overload does. If that average is not on
        /// face within 0.0001, as can happen for an L-shaped or holed face, the midpoint (parameter
        /// 0.5) of the edge whose midpoint is nearest the average is returned instead.
        /// pointIsInMidleOfFace is true only when the average itself lies on the face.
        /// </summary>
        internal static XYZ GetEdgeArrayCenter(EdgeArray ea, Face face, out bool pointIsInMidleOfFace)
        {
            pointIsInMidleOfFace = false;
            try
            {
                XYZ firstResult = XYZ.Zero;
                foreach (Edge f in ea)
                {
                    firstResult += f.Evaluate(0);
                }
                firstResult = firstResult / ea.Size;
                if (!PointUtils.IsPointOnFace(face, firstResult, 0.0001))
                {
                    List<Tuple<double, Edge>> tuples = new List<Tuple<double, Edge>>();
                    foreach (Edge e in ea)
                    {
                        tuples.Add(new Tuple<double, Edge>(e.Evaluate(0.5).DistanceTo(firstResult), e));
                    }
                    // The sort is ascending by distance, so First is the edge midpoint closest to
                    // the off-face average.
                    tuples = tuples.OrderBy(x => x.Item1).ToList();
                    if (tuples.Count > 0)
                    {
                        firstResult = tuples.First().Item2.Evaluate(0.5);
                    }
                }
                else
                {
                    pointIsInMidleOfFace = true;
                }
                return firstResult;
            }
            catch { }
            return null;
        }
        /// <summary>
        /// Treats two edges as equal when their curves match in either direction within 0.0001; it
        /// throws if either edge is null.
        /// </summary>
        public static bool IsEqual(Autodesk.Revit.DB.Edge e1, Autodesk.Revit.DB.Edge e2)
        {
            return CurveUtils.IsCurvesEqualAnyDirection(e1.AsCurve(), e2.AsCurve(), 0.0001);
        }
        /// <summary>
        /// True when any endpoint of one curve coincides with any endpoint of the other, in any of
        /// the four pairings, by IsAlmostEqualTo. Null edges or an exception give false.
        /// </summary>
        public static bool AreConnected(Autodesk.Revit.DB.Edge e1, Autodesk.Revit.DB.Edge e2)
        {
            try
            {
                if (e1 != null && e2 != null)
                {
                    Autodesk.Revit.DB.Curve curve1
                        = e1.AsCurve();
                    Autodesk.Revit.DB.Curve curve2
                        = e2.AsCurve();
                    if (CurveUtils.GetEndPoint(
                        curve1, 1).IsAlmostEqualTo(
                        CurveUtils.GetEndPoint(
                        curve2, 0))
                        || CurveUtils.GetEndPoint(
                        curve1, 0).IsAlmostEqualTo(
                        CurveUtils.GetEndPoint(curve2, 1))
                        || CurveUtils.GetEndPoint(curve1, 0).IsAlmostEqualTo(
                        CurveUtils.GetEndPoint(curve2, 0))
                        || CurveUtils.GetEndPoint(curve1, 1).IsAlmostEqualTo(
                        CurveUtils.GetEndPoint(curve2, 1)))
                    {
                        return true;
                    }
                }
            }
            catch { }
            return false;
        }
    }
}
