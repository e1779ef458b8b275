/*
 * Turns the edges of a set of faces into candidate points, two per edge plus a midpoint for arcs;
 * each candidate remembers its edge, its curve and which end it is.
 * GetMostDistantPointsByDirection sorts these candidates along a vector and takes both extremes,
 * then stamps the vector on both as PlaneNormal. Where several candidates share an extreme point,
 * it prefers a suitable line edge. GetEndPointReference and GetPlane then turn a chosen candidate
 * into a Revit reference or plane.
 */
using Autodesk.Revit.DB;
using Geometry = Tallenex.MELVOTOR.Geometry;
using System.Collections.Generic;
using System.Linq;

namespace Tallenex.FENNOTOR.ElementUtils.StorageClasses
{
    /// <summary>
    /// Stores an edge and the point at one endpoint of the edge.
    /// </summary>
    public class PointAndItem
    {
        /// <summary>
        /// 0 and 1 select an end of the edge. 2 marks an arc midpoint or an edge switched by
        /// SetUseEdgeReferenceNotEndPoint, and makes GetEndPointReference return the reference of
        /// the whole edge.
        /// </summary>
        private int endPoint       =  0;
        private Edge item;
        private XYZ point;
        /// <summary>
        /// Set by GetMostDistantPointsByDirection; GetPlane needs it set before use.
        /// </summary>
        public XYZ PlaneNormal;        
        /// <summary>
        /// The edge's curve as taken in GetEdgesAndPoints, not transformed. The shared-point
        /// tie-break only considers candidates whose C is a Line.
        /// </summary>
        public Curve C;

        public PointAndItem(XYZ point, Edge item, int endPoint, Curve c = null)
        {
            C = c;
            this.point = point;
            this.item = item;
            this.endPoint = endPoint;
        }

        public Edge Item
        {
            get { return item; }
            set { item = value; }
        }

        public XYZ Point
        {
            get { return point; }
            set { point = value; }
        }

        /// <summary>
        /// Any failure from the edge, such as a null item, yields null.
        /// </summary>
        public Reference GetEndPointReference()
        {
            try
            {
                if (endPoint == 2)
                {
                    return item.Reference;
                }
                else
                {
                    return item.GetEndPointReference(endPoint);
                }
            }
            catch { }

            return null;
        }

        public Plane GetPlane()
        {
            return Geometry.PlaneUtils.NewPlane(PlaneNormal, point);
        }

        /// <summary>
        /// OfVector applies only the rotational part of the transform. A null transform returns the
        /// vector untransformed, and any exception returns null.
        /// </summary>
        public XYZ GetVector(Transform transform)
        {
            try
            {
                XYZ v = Geometry.VectorUtils.GetVectorOfCurve(item.AsCurve());
                if (transform != null)
                    return transform.OfVector(v);
                else
                    return v;
            }
            catch
            {

            }
            return null;
        }
        /// <summary>
        /// Gets the two edge points of the faces that lie furthest apart along a specified vector.
        /// </summary>
        /// <param name="allFaces"></param>
        /// <param name="vec"></param>
        /// <param name="t"></param>
        /// <param name="mdp0"></param>
        /// <param name="mdp1"></param>
        public static void GetMostDistantPointsByDirection(List<Face> allFaces, XYZ vec, Transform t, out PointAndItem mdp0, out PointAndItem mdp1)
        {
            // Both outputs stay null when there are no candidates, because First on an empty list
            // throws into the outer catch.
            mdp0 = null;
           mdp1 = null;

            try
            {
                List<PointAndItem> edgeAndPoints = GetEdgesAndPoints(Geometry.FaceUtils.GetEdges(allFaces), t);
               
                Comparers.PointAndEdgeDirectionComaparer c = new Comparers.PointAndEdgeDirectionComaparer(vec);

                edgeAndPoints.Sort(c);

                mdp0       = edgeAndPoints.First();
                mdp1       = edgeAndPoints.Last  ();                

                // Prøv at se om de seneste 2 er dobbelte og angiv line       
                try
                {
                    PointAndItem mdp00 =edgeAndPoints.First(); 
                    // Several candidates share the first point where edges meet at a corner. Among
                    // them, the first Line whose vector is altered by GetVectorOnPlane against a
                    // plane with normal vec replaces mdp0. If none qualifies, the sorted first
                    // entry is kept.
                    var pls = edgeAndPoints.FindAll(x => mdp00.Point.IsAlmostEqualTo(x.Point));
                    if (pls.Count > 1)
                    {   
                        Plane tstPlane = Geometry.PlaneUtils.NewPlane(vec, XYZ.Zero);
                        try { mdp00 = pls.Where(x => x.C is Line).FirstOrDefault(x => !Geometry.VectorUtils.GetVectorOnPlane(Geometry.VectorUtils.GetVectorOfCurve(x.C), tstPlane).IsAlmostEqualTo(Geometry.VectorUtils.GetVectorOfCurve(x.C))); }
                        catch { }

                        if (mdp00 != null)
                            mdp0 = mdp00;                      
                    }
                }
                catch { }

                // Prøv at se om de seneste 2 er dobbelte og angiv line       
                try
                {
                    // Applies the same tie-break to the far end, replacing mdp1.
                    PointAndItem mdp00 = edgeAndPoints.Last();
                    var pls = edgeAndPoints.FindAll(x => mdp00.Point.IsAlmostEqualTo(x.Point));

                    if (pls.Count > 1)
                    {
                        
                        Plane tstPlane = Geometry.PlaneUtils.NewPlane(vec, XYZ.Zero);
                        try {  mdp00 =  pls.Where(x => x.C is Line).FirstOrDefault(x => !Geometry.VectorUtils.GetVectorOnPlane(Geometry.VectorUtils.GetVectorOfCurve(x.C), tstPlane).IsAlmostEqualTo(Geometry.VectorUtils.GetVectorOfCurve(x.C)));}
                        catch { }

                        if (mdp00 != null)                       
                            mdp1 = mdp00;                   
                    }
                }
                catch { }

                // Both ends get vec as PlaneNormal, so GetPlane yields a plane with normal vec
                // through each extreme point.
                mdp0.PlaneNormal = vec;
                mdp1.PlaneNormal = vec;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Gets the points from all of the edges in the list.
        /// </summary>
        /// <param name="edges"></param>
        /// <param name="t"></param>
        /// <returns></returns>
        public static List<PointAndItem> GetEdgesAndPoints(List<Edge> edges, Transform t)
        {
            List<PointAndItem> edgesAndPoints = new List<PointAndItem>();

            try
            {
                if (edges != null)
                {
                    // A null transform means the points are kept in the faces' own coordinates.
                    if (t == null) t = Transform.Identity;

                    foreach (Edge edge in edges)
                    {
                        // Edges without a reference are skipped, so every candidate can produce a
                        // reference later.
                        if (edge != null && edge.Reference != null)
                        {
                            Curve curve = edge.AsCurve();
                            if (curve != null)
                            {
                                // Entries 0 and 1 are mapped by t, while C keeps the untransformed
                                // curve. For an Arc, a third entry at its midpoint carries index
                                // 2.
                                edgesAndPoints.Add(new PointAndItem(t.OfPoint(Geometry.CurveUtils.GetEndPoint(curve, 0)), edge, 0, curve));
                                edgesAndPoints.Add(new PointAndItem(t.OfPoint(Geometry.CurveUtils.GetEndPoint(curve, 1)), edge, 1, curve));
                                // If Arc, add mpt as well
                                if (curve is Arc)
                                    edgesAndPoints.Add(new PointAndItem(t.OfPoint(Geometry.CurveUtils.GetMiddlePointOfCurve(curve)), edge, 2, curve));
                            }
                        }
                    }
                }
            }
            catch { }

            // Entries added before an exception are still returned, because the list is created
            // outside the try.
            return edgesAndPoints;
        }

        /// <summary>
        /// Has no effect on an edge without a reference; the end index is kept, so
        /// GetEndPointReference still asks for an end.
        /// </summary>
        public void SetUseEdgeReferenceNotEndPoint()
        {            
            if (item?.Reference != null)
                endPoint = 2;
        }

    }
}
