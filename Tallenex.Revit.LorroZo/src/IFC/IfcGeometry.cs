/*
 * Derives a size and two axis points for a straight duct- or pipe-like family instance from its
 * solid faces, and packs them into InsertElementData. GetInsertElementData counts the faces and
 * hands them to one of three shape readers. Each reader breaks edges into point pairs and picks
 * the longest edge, or a neighbour-guided edge, as the axis. It then builds one plane at each axis
 * end and sorts end-edge points into PlaneData slots 0 and 1, whose GetMidlePoints result becomes
 * the location. Sizes may then be cut by insulation thickness and rounded to display units, and
 * ContainsMepCurve reuses the same data to look for a matching curve at the axis midpoint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tallenex.Revit.LorroZo.Common;
using Tallenex.Revit.LorroZo.Utilities;
using Autodesk.Revit.DB;
using Tallenex.Revit.LorroZo.Common.StorageClasses;
using Tallenex.Revit.UnitUtilitiesLD;
using Microsoft.VisualBasic;

namespace Tallenex.Revit.LorroZo.IFC
{
    /// <summary>
    /// Holds only static helpers and keeps no instance state; the one shared state it touches is
    /// ConstantsIfc.ParameterSet, which CorrectThickness fills on first use.
    /// </summary>
    public class IfcGeometry
    {
        /// <summary>
        /// Returns null when the element is not a FamilyInstance, when its category differs from
        /// category, or when anything throws. When recalculateThickness is set, the shape found is
        /// passed through CorrectThickness before it is returned.
        /// </summary>
        public static InsertElementData GetInsertElementData(Element element, BuiltInCategory category, bool recalculateThickness = false)
        {
            try
            {
                FamilyInstance ffi = element as FamilyInstance;
                if (ffi != null)
                {
                    if (ffi.Category.Id.IntegerValue == (int)category)
                    {
                        InsertElementData result = null;

                        // The face count selects the reader. Four faces may be a cylinder (two
                        // curved sides plus two caps) or a four-sided planar body, six faces a
                        // box, and any other count goes to the edge-based round reader.
                        List<Face> fac = MyGeometry.GetFacesAll(ffi);

                        if (fac.Count == 4)
                        {
                            var cylindricalFaces = fac.Select(item => new { item, faceType = item as CylindricalFace }).Where(a => a.faceType != null).Select(a => a.item);
                            // Both tests run on the same four faces; a set that is neither two
                            // cylinders nor four planes leaves result null.
                            if (cylindricalFaces.Count() == 2)
                            {
                                result = GetShape_Round_Revit(ffi, fac);
                            }
                            var planarFace = fac.Select(item => new { item, faceType = item as PlanarFace }).Where(a => a.faceType != null).Select(a => a.item);
                            if (planarFace.Count() == 4)
                            {
                                result = GetShape_Rectangular(ffi, fac);
                            }

                        }
                        else if (fac.Count == 6)
                        {
                            result = GetShape_Rectangular(ffi, fac);
                        }
                        else
                        {
                            result = GetShape_Round(ffi, fac);
                        }

                        // This runs on the finished result, so the same insulation cut and
                        // rounding apply whichever reader produced it.
                        if (recalculateThickness)
                        {
                            CorrectThickness(ref result, element.Document);
                        }

                        return result;
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }

            return null;
        }

        /// <summary>
        /// Shrinks both sizes by twice the configured insulation thickness, one layer on each side,
        /// and then rounds them. The parameter name is chosen by category and, for ducts, by shape.
        /// Other categories keep ii at 0, so only the rounding applies. The -1 fallback becomes -2
        /// after doubling and fails the ii &gt;= 0 test, which skips the cut.
        /// </summary>
        private static void CorrectThickness(ref InsertElementData result, Document doc)
        {
            double ii = 0;
            
            // ParameterSet is shared static state; it is filled from the current document only
            // when empty and is reused on later calls.
            if (ConstantsIfc.ParameterSet == null)
            {
                ConstantsIfc.InitDefault(doc);
            }

            if (result.Category == BuiltInCategory.OST_PipeCurves)
            {
                ii = ConstantsIfc.ParameterSet.GetValueDouble1(ConstantsIfc.PipeInsulationThickness_ParameterName, -1) * 2;
            }
            else if (result.Category == BuiltInCategory.OST_DuctCurves)
            {
                switch (result.Shape)
                {
                    case Shape.Rectangular:
                        ii = ConstantsIfc.ParameterSet.GetValueDouble1(ConstantsIfc.DuctInsulationThicknessRectangular_ParameterName, -1) * 2;
                        break;
                    case Shape.Round:
                        ii = ConstantsIfc.ParameterSet.GetValueDouble1(ConstantsIfc.DuctInsulationThicknessRound_ParameterName, -1) * 2;
                        break;
                    case Shape.Oval:
                        ii = ConstantsIfc.ParameterSet.GetValueDouble1(ConstantsIfc.DuctInsulationThicknessOval_ParameterName, -1) * 2;
                        break;
                    default:
                        break;
                }
            }

            // A cut is kept only if the size stays above 0.001. For example, a 0.5 size with ii
            // 0.1 becomes 0.4, while ii 0.6 would give -0.1 and the size stays 0.5.
            if (ii >= 0)
            {
                double ki = result.Dimention0 - ii;
                if (ki > 0.001)
                {
                    result.Dimention0 = ki;
                }
                double kk = result.Dimention1 - ii;
                if (kk > 0.001)
                {
                    result.Dimention1 = kk;
                }
            }

            // Rounding runs even when no cut was made, so every result passed here is snapped to
            // display-unit steps.
            result.Dimention0 = RoundDimention(doc, result.Category, result.Dimention0);
            result.Dimention1 = RoundDimention(doc, result.Category, result.Dimention1);
        }



        /// <summary>
        /// Reads a round section from straight edges only. The body must have exactly two distinct
        /// straight-edge lengths: the longer marks the axis and the shorter marks the cross edges.
        /// The ends are planes through the axis edge's end points, normal to it, and the diameter
        /// is the widest spread of points lying on the first end plane.
        /// </summary>
        private static InsertElementData GetShape_Round(Element element, List<Face> faces)
        {
            try
            {
                InsertElementData result = new InsertElementData();

                PlaneData planes = new PlaneData();
                List<PointsPair> mm = new List<PointsPair>();
                foreach (Face face in faces)
                {
                    foreach (EdgeArray eAs in face.EdgeLoops)
                    {
                        foreach (Edge edge in eAs)
                        {
                            // Curved edges tessellate into more than two points and are dropped,
                            // so only straight segments feed the length and plane tests.
                            List<XYZ> points = edge.Tessellate().ToList();
                            if (points.Count == 2)
                            {
                                mm.Add(new PointsPair(points[0], points[1]));
                            }
                        }
                    }
                }

                // Distinct lengths are listed longest first. A third length means the edges do not
                // fit this reader's model, and a single length gives no axis, so both cases return
                // null.
                var dfg = mm.Select(item => new { item, dist = item.GetDistance(3) }).OrderByDescending(a => a.dist).Select(a => a.dist).Distinct().ToList();
                if (dfg.Count() != 2)
                {
                    return null;
                }
                
                
                PointsPair centerTube = null;

                // Edges whose length exactly equals the longest are candidates, and the first of
                // them is taken as the axis.
                var distinc = mm.Select(item => new { item, dist = item.GetDistance(3) }).Where(a => a.dist == dfg[0]).Select(a => a.item).ToList();
                centerTube = distinc[0];
                XYZ vector = (centerTube.Point1 - centerTube.Point0).Normalize();
                
                // When the longest length is less than twice the shorter, length alone is not
                // decisive and the direction shared by the most edges wins instead. With lengths 3
                // and 2, 3 − 2 = 1 < 2 triggers this; with 10 and 2, 8 ≥ 2 keeps the longest edge
                // as the axis.
                if ((dfg[0] - dfg[1]) < dfg[1])
                {
                    // For each edge this counts the edges collinear with it within 0.001; the edge
                    // with the top count becomes the axis only if its length is not already the
                    // longest.
                    var firstMaxNormal1 = mm.Select(item => new { item, vec = item.GetVector() }).Select(a => new { a, c = mm.Count(o => MyGeometry.IsCollinearVectors(a.vec, o.GetVector(), 0.001)) })
                            .OrderByDescending(a => a.c)
                            .Select(a => new { dd = a.a.item.GetDistance(3), first = a.a.item }).FirstOrDefault();

                    if ((firstMaxNormal1 != null) && (firstMaxNormal1.dd != dfg[0]))
                    {
                        centerTube = firstMaxNormal1.first;
                        vector = (centerTube.Point1 - centerTube.Point0).Normalize();
                    }

                }

                // planeTwo faces the opposite way through the other end point, so each end of the
                // axis has its own plane.
                Plane planeOne = new Plane(vector, centerTube.Point0);
                Plane planeTwo = new Plane(vector.Negate(), centerTube.Point1);

                foreach (PointsPair line in mm)
                {
                    XYZ projectedPointOne0 = MyGeometry.PointProjectionOnPlane(planeOne, line.Point0);
                    XYZ projectedPointOne1 = MyGeometry.PointProjectionOnPlane(planeOne, line.Point1);

                    XYZ projectedPointTwo0 = MyGeometry.PointProjectionOnPlane(planeTwo, line.Point0);
                    XYZ projectedPointTwo1 = MyGeometry.PointProjectionOnPlane(planeTwo, line.Point1);

                    // An edge counts for an end only if both of its points lie within 0.001 of
                    // that end plane; edges running along the axis match neither plane and are
                    // skipped.
                    if ((line.Point0.DistanceTo(projectedPointOne0) < 0.001) && (line.Point1.DistanceTo(projectedPointOne1) < 0.001))
                    {
                        planes.AddItem(0, planeOne, line.Point0);
                        planes.AddItem(0, planeOne, line.Point1);
                    }
                    else if ((line.Point0.DistanceTo(projectedPointTwo0) < 0.001) && (line.Point1.DistanceTo(projectedPointTwo1) < 0.001))
                    {
                        planes.AddItem(1, planeTwo, line.Point0);
                        planes.AddItem(1, planeTwo, line.Point1);
                    }
                }

                List<XYZ> middlePoints = planes.GetMidlePoints();

                // Indexing needs at least one edge on the first end plane; otherwise this throws
                // and the catch returns null.
                XYZ start = planes.Items[0].Points[0];

                // The diameter is the distance from the first stored point to the farthest point
                // stored for the same end.
                var distances = planes.Items[0].Points.Select(item => new { item, dist = start.DistanceTo(item) }).OrderByDescending(a => a.dist).Select(a => a.item).First();

                result.LocationPoints = new PointsPair(middlePoints[0], middlePoints[1]);
                result.Dimention0 = start.DistanceTo(distances);
                result.Shape = Shape.Round;
                result.Category = (BuiltInCategory)element.Category.Id.IntegerValue;

                return result;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }

            return null;
        }


        /// <summary>
        /// Reads a round section from a body with two cylindrical sides and two planar caps. The
        /// axis is the longest straight edge of the cylinder faces. Cap edges, whose tessellation
        /// has more than two points, are reduced to first-and-last point pairs before they are
        /// sorted onto the end planes. If there are not exactly two planar faces, a blank
        /// InsertElementData is returned rather than null.
        /// </summary>
        private static InsertElementData GetShape_Round_Revit(FamilyInstance element, List<Face> faces)
        {
            try
            {
                InsertElementData result = new InsertElementData();

                PlaneData planes = new PlaneData();
                PointsPair centerTube = null;
                var cylindricalFaces = faces.Select(item => new { item, faceType = item as CylindricalFace }).Where(a => a.faceType != null).Select(a => a.item);
                if (cylindricalFaces.Count() == 2)
                {

                    var mm1 = new List<PointsPair>();
                    foreach (Face face in cylindricalFaces)
                    {
                        foreach (EdgeArray eAs in face.EdgeLoops)
                        {
                            foreach (Edge edge in eAs)
                            {
                                List<XYZ> points = edge.Tessellate().ToList();
                                if (points.Count == 2)
                                {
                                    mm1.Add(new PointsPair(points[0], points[1]));
                                }
                            }
                        }
                    }
                    // The longest straight edge on the curved faces becomes the axis; if there is
                    // no such edge, a1[0] throws and the catch returns null.
                    var a1 = mm1.Select(item => new { item, dist = item.GetDistance(3) }).OrderByDescending(a => a.dist).Select(a => a.dist).Distinct().ToList();
                    var b1 = mm1.Select(item => new { item, dist = item.GetDistance(3) }).Where(a => a.dist == a1[0]).Select(a => a.item).ToList();
                    centerTube = b1[0];
                }

                var planarFaces = faces.Select(item => new { item, faceType = item as PlanarFace }).Where(a => a.faceType != null).Select(a => a.item);
                if (planarFaces.Count() == 2)
                {

                    var mm = new List<PointsPair>();
                    foreach (Face face in planarFaces)
                    {
                        foreach (EdgeArray eAs in face.EdgeLoops)
                        {
                            foreach (Edge edge in eAs)
                            {
                                List<XYZ> points = edge.Tessellate().ToList();
                                // Only tessellated curves are kept here, the opposite filter from
                                // the cylinder loop, and each arc is represented by its first and
                                // last points.
                                if (points.Count > 2)
                                {
                                    mm.Add(new PointsPair(points[0], points[points.Count - 1]));
                                }
                            }
                        }
                    }

                    // centerTube comes from the cylinder branch above; the only caller reaches
                    // this method with exactly two cylindrical faces, so that branch has run.
                    XYZ vector = (centerTube.Point1 - centerTube.Point0).Normalize();

                    Plane planeOne = new Plane(vector, centerTube.Point0);
                    Plane planeTwo = new Plane(vector.Negate(), centerTube.Point1);

                    foreach (PointsPair line in mm)
                    {
                        XYZ projectedPointOne0 = MyGeometry.PointProjectionOnPlane(planeOne, line.Point0);
                        XYZ projectedPointOne1 = MyGeometry.PointProjectionOnPlane(planeOne, line.Point1);

                        XYZ projectedPointTwo0 = MyGeometry.PointProjectionOnPlane(planeTwo, line.Point0);
                        XYZ projectedPointTwo1 = MyGeometry.PointProjectionOnPlane(planeTwo, line.Point1);

                        if ((line.Point0.DistanceTo(projectedPointOne0) < 0.001) && (line.Point1.DistanceTo(projectedPointOne1) < 0.001))
                        {
                            planes.AddItem(0, planeOne, line.Point0);
                            planes.AddItem(0, planeOne, line.Point1);
                        }
                        else if ((line.Point0.DistanceTo(projectedPointTwo0) < 0.001) && (line.Point1.DistanceTo(projectedPointTwo1) < 0.001))
                        {
                            planes.AddItem(1, planeTwo, line.Point0);
                            planes.AddItem(1, planeTwo, line.Point1);
                        }
                    }

                    List<XYZ> middlePoints = planes.GetMidlePoints();

                    XYZ start = planes.Items[0].Points[0];

                    // The diameter is the largest distance from the first point on end 0 to any
                    // other point stored for that end.
                    var distances = planes.Items[0].Points.Select(item => new { item, dist = start.DistanceTo(item) }).OrderByDescending(a => a.dist).Select(a => a.item).First();

                    result.LocationPoints = new PointsPair(middlePoints[0], middlePoints[1]);
                    result.Dimention0 = start.DistanceTo(distances);
                    result.Shape = Shape.Round;
                    result.Category = (BuiltInCategory)element.Category.Id.IntegerValue;
                }
                return result;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }

            return null;
        }

        /// <summary>
        /// Reads a rectangular section, and needs two or three distinct straight-edge lengths,
        /// otherwise it returns null. One length is taken as the axis and removed: the guide
        /// direction from GetEadgeVector if one is found, else the longest. The largest remaining
        /// length then gives dist0. For a 10 × 2 × 1 box with no guide, [10, 2, 1] becomes [2, 1],
        /// so dist0 is 2 and dist1 is 1.
        /// </summary>
        private static InsertElementData GetShape_Rectangular(Element element, List<Face> faces)
        {
            try
            {
                double dist0 = 0;
                double dist1 = 0;

                XYZ nVector = GetEadgeVector(element, faces);

                InsertElementData result = new InsertElementData();

                PlaneData planes = new PlaneData();

                List<PointsPair> mm = new List<PointsPair>();
                foreach (Face face in faces)
                {
                    foreach (EdgeArray eAs in face.EdgeLoops)
                    {
                        foreach (Edge edge in eAs)
                        {
                            List<XYZ> points = edge.Tessellate().ToList();
                            if (points.Count == 2)
                            {
                                mm.Add(new PointsPair(points[0], points[1]));
                            }
                        }
                    }
                }



                var dfg = mm.Select(item => new { item, dist = item.GetDistance(3) }).OrderByDescending(a => a.dist).Select(a => a.dist).Distinct().ToList();

                PointsPair centerTube = null;
                if ((dfg.Count == 3) || (dfg.Count == 2))
                {
                    var distinc = mm.Select(item => new { item, dist = item.GetDistance(3) }).Where(a => a.dist == dfg[0]).Select(a => a.item).ToList();

                    centerTube = distinc[0];

                    XYZ vector = (centerTube.Point1 - centerTube.Point0).Normalize();
                    // A guide vector overrides length: the first edge collinear with it becomes
                    // the axis. The first listed length within 0.001 of that edge's length is then
                    // dropped, so an axis shorter than the section still leaves both section
                    // lengths. If no edge is collinear with the guide, the indexing throws and
                    // null is returned.
                    if (nVector != null)
                    {
                        vector = nVector;
                        var firstMaxNormal = mm.Select(item => new { item, vec = item.GetVector() }).Select(a => new { a, dist = a.item.GetDistance(3) })
                            .Where(a => MyGeometry.IsCollinearVectors(vector, a.a.vec, 0.001)).Select(a => new { a.dist, a.a.item }).ToList();

                        centerTube = firstMaxNormal[0].item;
                        vector = (centerTube.Point1 - centerTube.Point0).Normalize();

                        var d = firstMaxNormal[0].dist;
                        foreach (double di in dfg)
                        {
                            if (Math.Abs(di - d) < 0.001)
                            {
                                // The removal is followed by break, so the list is not enumerated
                                // again after it changes.
                                dfg.Remove(di);
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Without a guide, the longest length is the axis and is dropped.
                        dfg.RemoveAt(0);
                    }

                    Plane planeOne = new Plane(vector, centerTube.Point0);
                    Plane planeTwo = new Plane(vector.Negate(), centerTube.Point1);


                    // Edges at the largest remaining length give dist0 and, when they lie on an
                    // end plane, the points used for the location.
                    var secondMaxNormal = mm.Select(item => new { item, dist = item.GetDistance(3) }).Where(a => a.dist == dfg[0]).Select(a => a.item).ToList();

                    // GetDistance(3) values drive the grouping and the equality tests, while the
                    // reported size comes from GetDistance(-1).
                    dist0 = secondMaxNormal[0].GetDistance(-1);

                    foreach (PointsPair line in secondMaxNormal)
                    {
                        XYZ projectedPointOne0 = MyGeometry.PointProjectionOnPlane(planeOne, line.Point0);
                        XYZ projectedPointOne1 = MyGeometry.PointProjectionOnPlane(planeOne, line.Point1);

                        XYZ projectedPointTwo0 = MyGeometry.PointProjectionOnPlane(planeTwo, line.Point0);
                        XYZ projectedPointTwo1 = MyGeometry.PointProjectionOnPlane(planeTwo, line.Point1);

                        if ((line.Point0.DistanceTo(projectedPointOne0) < 0.001)
                            && (line.Point1.DistanceTo(projectedPointOne1) < 0.001))
                        {
                            planes.AddItem(0, planeOne, line.Point0);
                            planes.AddItem(0, planeOne, line.Point1);
                        }
                        else if ((line.Point0.DistanceTo(projectedPointTwo0) < 0.001)
                                 && (line.Point1.DistanceTo(projectedPointTwo1) < 0.001))
                        {
                            planes.AddItem(1, planeTwo, line.Point0);
                            planes.AddItem(1, planeTwo, line.Point1);
                        }
                    }

                    List<XYZ> middlePoints = planes.GetMidlePoints();

                    // A second section length means a distinct height; a side equal to the axis
                    // length is taken from an edge across the axis; otherwise the section is
                    // square and both sizes equal dist0.
                    if (dfg.Count == 2)
                    {
                        var firstMaxNormal1 = mm.Select(item => new { item, dist = item.GetDistance(3) }).Where(a => a.dist == dfg[1]).Select(a => a.item).ToList();
                        dist1 = firstMaxNormal1[0].GetDistance(-1);
                    }
                    else if (mm.Any(a => !MyGeometry.IsCollinearVectors(vector, a.GetVector(), 0.001) && a.GetDistance(3) != dfg[0]))
                    {
                        dist1 = mm.First(a => !MyGeometry.IsCollinearVectors(vector, a.GetVector(), 0.001) && a.GetDistance(3) != dfg[0]).GetDistance(-1);
                    }
                    else if (dist0 > 0.001)
                    {
                        dist1 = dist0;
                    }
                    else if (dist1 > 0.001)
                    {
                        dist0 = dist1;
                    }

                    result.LocationPoints = new PointsPair(middlePoints[0], middlePoints[1]);
                    result.Dimention0 = dist0;
                    result.Dimention1 = dist1;
                    result.Shape = Shape.Rectangular;
                    result.Category = (BuiltInCategory)element.Category.Id.IntegerValue;

                    return result;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }

            return null;
        }

        /// <summary>
        /// Finds an axis direction for a box from its neighbours or, for four faces, from two
        /// perpendicular faces; null means no guide, and the caller then falls back to edge length.
        /// With six faces, a unit-length line is run from each planar face's middle point along its
        /// normal and intersected with each nearby element. A hit within 0.001 of the middle point
        /// marks that face as touching a neighbour. All touching faces must share one direction, in
        /// either sense, which is then returned; mixed directions or no touching face give null.
        /// </summary>
        private static XYZ GetEadgeVector(Element element, List<Face> faces)
        {
            try
            {
                if (faces.Count == 6)
                {
                    // Candidate neighbours come from a bounding-box query on this element.
                    List<Element> sameNormElements = FilteredElementCollectorUtilities.GetElementsByBoundingBoxXYZ(element, true);
                    var myerPlanes = new List<PlanarFace>(0);
                    foreach (Face face in faces)
                    {
                        if (face is PlanarFace pFace)
                        {
                            XYZ vec1 = pFace.Normal;

                            XYZ mp = MyGeometry.GetMiddlePointOfFace(face);

                            Line ln = MyGeometry.NewLineBound(element.Document.Application.Create, mp, mp + vec1 * 1);

                            foreach (Element e in sameNormElements)
                            {
                                var results = MyGeometry.FindIntersectionsMethod(ln, e);

                                var twoe = results.Select(item => new { item, dist = mp.DistanceTo(item) }).Where(a => a.dist < 0.001).Select(a => a.item);
                                if (twoe.Count() > 0)
                                {
                                    // A face is added once per neighbour it touches, so duplicates
                                    // can occur; they do not change the collinearity check below.
                                    myerPlanes.Add(pFace);
                                }
                            }
                        }
                    }

                    if (myerPlanes.Count > 0)
                    {
                        XYZ vectorFirst = myerPlanes[0].Normal;
                        foreach (PlanarFace facee in myerPlanes)
                        {
                            if (!MyGeometry.IsCollinearVectors(vectorFirst, facee.Normal, 0.001))
                            {
                                return null;
                            }
                        }

                        return vectorFirst;
                    }
                }
                else if (faces.Count == 4)
                {
                    // Only a planar first face is used. The first other planar face at a right
                    // angle to it (within 0.001 radians) is paired with it, and the cross product
                    // of their normals runs along the edge the two faces share. The first face has
                    // angle 0 and is filtered out, and First throws when no right-angle face
                    // exists, which the catch turns into null.
                    if (faces[0] is PlanarFace faceF)
                    {
                        XYZ vec1 = faceF.Normal;

                        var qwe = faces.Select(item => new { item, faceType = item as PlanarFace })
                            .Select(a => new { a, vt = (a.faceType != null) ? a.faceType.Normal : null })
                            .Select(a => new { a, angl = (a.a.faceType != null) ? vec1.AngleTo(a.a.faceType.Normal) : 0 })
                            .Where(a => (a.a.vt != null) && (Math.Abs(Math.PI / 2 - a.angl) < 0.001));
                        var tyu = qwe.Select(a => new { normal = a.a.vt, face = a.a.a.item }).First();

                        return tyu.normal.CrossProduct(vec1);
                    }
                }
                
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }

            return null;
        }

        /// <summary>
        /// Converts a length to millimetres or decimal inches by the document's display system,
        /// rounds it, and converts it back to internal units. Metric values round to whole
        /// millimetres, except ducts, which go through DoubleUtilities.RoundOff with step 10;
        /// imperial values round to whole inches. For example, 0.5 internal units is 152.4 mm,
        /// stored back as 152 mm for a pipe, or as 6 in on an imperial document.
        /// </summary>
        private static double RoundDimention(Document document, BuiltInCategory category, double value)
        {
            double kalDim = 0;
            switch (document.DisplayUnitSystem)
            {
                case DisplayUnit.METRIC:
                    {
                        double koor = MyUnit.CovertFromAPI(DisplayUnitType.DUT_MILLIMETERS, value);
                        // Math.Round rounds halves to even, so 152.5 mm becomes 152 and 153.5 mm
                        // becomes 154.
                        double val = Math.Round(koor, 0);

                        if (category == BuiltInCategory.OST_DuctCurves)
                        {
                            val = DoubleUtilities.RoundOff(koor, 10);
                        }

                        kalDim = MyUnit.CovertToAPI(val, DisplayUnitType.DUT_MILLIMETERS);
                    }
                    break;
                case DisplayUnit.IMPERIAL:
                    {
                        double koor = MyUnit.CovertFromAPI(DisplayUnitType.DUT_DECIMAL_INCHES, value);
                        double val = Math.Round(koor, 0);
                        kalDim = MyUnit.CovertToAPI(val, DisplayUnitType.DUT_DECIMAL_INCHES);
                    }
                    break;
            }

            return kalDim;
        }

        /// <summary>
        /// Sets heigt from the point pair's length when its line is vertical and width when it is
        /// horizontal. A sloped line leaves both values untouched, and the ref value that does not
        /// match is never written.
        /// </summary>
        private static void GetWidthHeigt(Document document, ref double width, ref double heigt, PointsPair lbp)
        {
            Line lin = lbp.ToLine(document);
            if (MyGeometry.IsLineVertical(lin) == TriState.True)
            {
                heigt = lbp.GetDistance(-1);
            }
            else if (MyGeometry.IsHorizontal(lin))
            {
                width = lbp.GetDistance(-1);
            }
        }

        /// <summary>
        /// Tests whether an MEP curve of the given category passes through the axis midpoint
        /// computed for this instance. It collects the elements containing that midpoint and
        /// returns true at the first MEP curve whose location-curve midpoint lies within 0.001. A
        /// null element, no match or an exception returns false.
        /// </summary>
        public static bool ContainsMepCurve(FamilyInstance element, BuiltInCategory bic)
        {
            try
            {
                if (element == null)
                {
                    return false;
                }

                // The thickness is not recalculated here, because only LocationPoints is used.
                InsertElementData dataAr1 = GetInsertElementData(element, bic);

                if (dataAr1 != null)
                {
                    XYZ mpOne = MyGeometry.GetMiddlePoint(dataAr1.LocationPoints.Point0, dataAr1.LocationPoints.Point1);
                    FilteredElementCollector collector = FilteredElementCollectorUtilities.GetFilteredElementCollectorByPointContains(element.Document, mpOne);
                    foreach (Element e in collector)
                    {
                        // Other categories at the same point are ignored, for example a duct when
                        // bic is pipe curves.
                        if ((e is MEPCurve) && (e.Category.Id.IntegerValue == (int)bic))
                        {
                            Curve cr = MyGeometry.GetLocationCurveCurve(e);

                            XYZ mpTwo = MyGeometry.GetMiddlePointOfCurve(cr);

                            double dist = mpOne.DistanceTo(mpTwo);

                            if (dist < 0.001)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return false;
        }
    }
}
