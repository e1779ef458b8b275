/*
 * Derives the cross-section shape, size and axis end points of a family instance from its faces,
 * and checks whether an MEP curve runs through it. GetInsertElementData picks a reader by face
 * count and face type. Round inserts go to GetShape_Round_Revit or GetShape_Round, and box-shaped
 * ones go to GetShape_Rectangular, which asks GetEadgeVector for an axis direction. Each reader
 * collects edge end points, sets two planes at the ends of an axis edge, sorts edges onto those
 * planes, and reads the size and location from them. CorrectThickness can then take off insulation
 * thickness read from ConstantsIfc and round the sizes to display units. Exceptions are written to
 * the debug output and yield null, or false in ContainsMepCurve.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Common.StorageClasses;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.MELVOTOR.Revit.UnitUtilities;
using Microsoft.VisualBasic;

namespace Tallenex.Revit.LE.Extentions.IFC
{
    /// <summary>
    /// Static helpers only. The class keeps no state of its own, but CorrectThickness reads the
    /// shared ConstantsIfc.ParameterSet and may initialise it.
    /// </summary>
    public class IfcGeometry
    {
        /// <summary>
        /// Returns null when the element is not a FamilyInstance of the given category, when the
        /// chosen reader finds no match, or on any exception. With four faces both checks run, but
        /// two cylindrical faces leave only two others, so at most one of them can match; if
        /// neither matches, the result stays null. Six faces are always read as a box, and any
        /// other count goes to the edge-based round reader.
        /// </summary>
        public static InsertElementData GetInsertElementData(Element element, BuiltInCategory category, bool recalculateThickness = false)
        {
            try
            {
                var fi = element as FamilyInstance;
                // The category is compared by its integer id against the enum value.
                if (fi != null && fi.Category.Id.IntegerValue == (int)category)
                {
                    InsertElementData result = null;
                    var faces = fi.GetFacesAll();
                    if (faces.Count == 4)
                    {
                        var item =
                            faces.Select(x => new { item = x, cilindricalFace = x as CylindricalFace }).Where(
                                a => a.cilindricalFace != null).Select(a => a.item);
                        if (item.Count() == 2)
                        {
                            result = GetShape_Round_Revit(fi, faces);
                        }

                        var item1 =
                            faces.Select(x => new { item = x, planarFace = x as PlanarFace }).Where(
                                a => a.planarFace != null).Select(a => a.item);
                        if (item1.Count() == 4)
                        {
                            result = GetShape_Rectangular(fi, faces);
                        }
                    }
                    else if (faces.Count == 6)
                    {
                        result = GetShape_Rectangular(fi, faces);
                    }
                    else
                    {
                        result = GetShape_Round(fi, faces);
                    }
                    if (recalculateThickness)
                    {
                        // This runs after the shape is known because, for ducts, the insulation
                        // parameter chosen depends on result.Shape.
                        CorrectThickness(ref result, element.Document);
                    }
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
        /// Shrinks both dimensions by twice the insulation thickness, one layer on each side, then
        /// rounds them. The parameter reads default to -1, which doubles to -2 and skips the
        /// subtraction. Categories other than pipes and ducts keep value 0, so only the rounding
        /// takes effect. A dimension is reduced only if more than 0.001 remains: with Dimention0
        /// 0.5 and thickness 0.05, value is 0.1 and Dimention0 becomes 0.4, while a Dimention1 of 0
        /// is left unchanged.
        /// </summary>
        private static void CorrectThickness(ref InsertElementData result, Document doc)
        {
            var value = 0.0;

            // ParameterSet is shared static state; it is filled from this document on first use so
            // the reads below have something to query.
            if (ConstantsIfc.ParameterSet == null)
            {
                ConstantsIfc.InitDefault(doc);
            }
            if (result.Category == BuiltInCategory.OST_PipeCurves)
            {
                value = ConstantsIfc.ParameterSet.GetValueDouble1(ConstantsIfc.PipeInsulationThickness_ParameterName, -1) * 2;

            }
            else if (result.Category == BuiltInCategory.OST_DuctCurves)
            {
                switch (result.Shape)
                {
                    case Shape.Rectangular:
                        value = ConstantsIfc.ParameterSet.GetValueDouble1(ConstantsIfc.DuctInsulationThicknessRectangular_ParameterName, -1) * 2;
                        break;
                    case Shape.Round:
                        value = ConstantsIfc.ParameterSet.GetValueDouble1(ConstantsIfc.DuctInsulationThicknessRound_ParameterName, -1) * 2;
                        break;
                    case Shape.Oval:
                        value = ConstantsIfc.ParameterSet.GetValueDouble1(ConstantsIfc.DuctInsulationThicknessOval_ParameterName, -1) * 2;
                        break;
                }
            }
            if (value >= 0)
            {
                var d = result.Dimention0 - value;
                if (d > 0.001)
                {
                    result.Dimention0 = d;
                }
                var d1 = result.Dimention1 - value;
                if (d1 > 0.001)
                {
                    result.Dimention1 = d1;
                }
            }
            // Rounding runs even when nothing was subtracted. See RoundDimention for the unit
            // rules and for the 0 it returns under other display unit systems.
            result.Dimention0 = RoundDimention(doc, result.Category, result.Dimention0);
            result.Dimention1 = RoundDimention(doc, result.Category, result.Dimention1);
        }
        /// <summary>
        /// Reads a round insert from its straight edges only: each edge whose tessellation has
        /// exactly two points becomes a PointsPair. It needs exactly two distinct lengths, the axis
        /// length and one other, and otherwise returns null. The axis edge gets a plane at each
        /// end, edges lying wholly on either plane are stored per plane, and the plane data then
        /// gives the location and size.
        /// </summary>
        private static InsertElementData GetShape_Round(Element element, List<Face> faces)
        {
            try
            {
                var result = new InsertElementData();
                var planeData = new PlaneData();
                var points = new List<PointsPair>();
                foreach (var face in faces)
                {
                    foreach (EdgeArray item in face.EdgeLoops)
                    {
                        foreach (Edge edge in item)
                        {
                            var po = edge.Tessellate().ToList();
                            if (po.Count == 2)
                            {
                                points.Add(new PointsPair(po[0], po[1]));
                            }
                        }
                    }
                }
                // Edge lengths from GetDistance(3), largest first, with duplicates removed. For
                // example, edges of 1.0, 1.0 and 0.6 give [1.0, 0.6].
                var ifcCyl = new
                {
                    distances = points.Select(x => new { item = x, dist = x.GetDistance(3) }).OrderByDescending(a => a.dist).Select(a => a.dist).Distinct().ToList()
                };
                if (ifcCyl.distances.Count == 2)
                {
                    PointsPair cylPair = null;

                    // The first edge whose length equals the longest one becomes the axis guess.
                    cylPair = points.Select(x => new { item = x, dist = x.GetDistance(3) }).Where(
                        a => a.dist == ifcCyl.distances[0]).Select(a => a.item).ToList()[0];
                    var vector = (cylPair.Point1 - cylPair.Point0).Normalize();
                    // When the longest length is less than twice the shorter one, the longest edge
                    // may not be the axis. For example, lengths 1.0 and 0.6 give 0.4 < 0.6. The
                    // direction shared by the most collinear edges then decides.
                    if (ifcCyl.distances[0] - ifcCyl.distances[1] < ifcCyl.distances[1])
                    {
                        // Each edge is scored by how many edges, itself included, are collinear
                        // with it within 0.001. OrderByDescending is stable, so ties keep list
                        // order.
                        var newcylPair = points.Select(x => new { item = x, vect = x.GetVector() }).Select(
                            x => new { x.item, count = points.Count(o => x.vect.IsCollinearVectors(o.GetVector(), 0.001)) }).OrderByDescending(x => x.count)
                            .Select(
                                x =>
                                new
                                {
                                    firstDist = x.item.GetDistance(3),
                                    first = x.item
                                }).FirstOrDefault();
                        // The axis is only switched when an edge of that direction has a
                        // different length from the current guess.
                        if (newcylPair != null && newcylPair.firstDist != ifcCyl.distances[0])
                        {
                            cylPair = newcylPair.first;
                            vector = (cylPair.Point1 - cylPair.Point0).Normalize();
                        }
                    }

                    // The planes sit at the two ends of the axis edge with opposite normals, so
                    // each end of the insert lies in one of them.
                    var pla00 = new Plane(vector, cylPair.Point0); //face0
                    var pla11 = new Plane(vector.Negate(), cylPair.Point1);// face1

                    foreach (var item in points)
                    {
                        var proj00 = MyGeometry.PointProjectionOnPlane(pla00, item.Point0);
                        var proj01 = MyGeometry.PointProjectionOnPlane(pla00, item.Point1);

                        var proj10 = MyGeometry.PointProjectionOnPlane(pla11, item.Point0);
                        var proj11 = MyGeometry.PointProjectionOnPlane(pla11, item.Point1);

                        // An edge is assigned to a plane only if both its ends lie within 0.001 of
                        // that plane. Edges along the axis touch each plane with one end only, so
                        // they are skipped.
                        if (item.Point0.DistanceTo(proj00) < 0.001 && item.Point1.DistanceTo(proj01) < 0.001)
                        {
                            planeData.AddItem(0, pla00, item.Point0);
                            planeData.AddItem(0, pla00, item.Point1);
                        }
                        else if (item.Point0.DistanceTo(proj10) < 0.001 && item.Point1.DistanceTo(proj11) < 0.001)
                        {
                            planeData.AddItem(1, pla11, item.Point0);
                            planeData.AddItem(1, pla11, item.Point1);
                        }
                    }
                    // The first two points returned become the start and end of the location.
                    List<XYZ> midlePoints = planeData.GetMidlePoints();
                    // Dimention0 is the largest distance from the first point stored on plane 0 to
                    // any other point on that plane, which is the widest span of that end measured
                    // from that point.
                    var start = planeData.Items[0].Points[0];
                    var po1 =
                        planeData.Items[0].Points.Select(x => new { item = x, dist = start.DistanceTo(x) })
                            .OrderByDescending(a => a.dist)
                            .Select(a => a.item)
                            .First();

                    result.LocationPoints = new PointsPair(midlePoints[0], midlePoints[1]);
                    result.Dimention0 = start.DistanceTo(po1);
                    result.Shape = Shape.Round;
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
        /// Reads a round insert made of two cylindrical faces and two planar faces. The longest
        /// straight edge on the cylindrical faces is taken as the axis, and end planes are built at
        /// its ends as in GetShape_Round. Here, though, the points sorted onto the planes come from
        /// the curved edges of the planar faces, each reduced to the first and last points of its
        /// tessellation. If there are not exactly two planar faces, a new InsertElementData with no
        /// values set is returned instead of null.
        /// </summary>
        private static InsertElementData GetShape_Round_Revit(FamilyInstance element, List<Face> faces)
        {
            try
            {
                var result = new InsertElementData();
                var planeData = new PlaneData();
                PointsPair cylPair = null;

                var cylindricalFaces =
                    faces.Select(x => new { item = x, cilindricalFace = x as CylindricalFace }).Where(
                        a => a.cilindricalFace != null).Select(a => a.item);
                // GetInsertElementData only calls this with two cylindrical faces. Without them
                // cylPair stays null, the axis step below throws, and the catch turns that into
                // null.
                if (cylindricalFaces.Count() == 2)
                {
                    var points = new List<PointsPair>();
                    foreach (var face in cylindricalFaces)
                    {
                        foreach (EdgeArray item in face.EdgeLoops)
                        {
                            foreach (Edge edge in item)
                            {
                                var po = edge.Tessellate().ToList();
                                if (po.Count == 2)
                                {
                                    points.Add(new PointsPair(po[0], po[1]));
                                }
                            }
                        }
                    }
                    // Distinct lengths, largest first; only the largest is used, to pick the axis
                    // edge.
                    var distances = points
                        .Select(x => new { item = x, dist = x.GetDistance(3) })
                        .OrderByDescending(a => a.dist).Select(a => a.dist).Distinct().ToList();

                    var newcylPair = points.Select(x => new { item = x, dist = x.GetDistance(3) }).Where(
                        a => a.dist == distances[0]).Select(a => a.item).ToList();
                    cylPair = newcylPair[0];

                }
                var planarFaces =
                    faces.Select(x => new { item = x, planarFace = x as PlanarFace }).Where(
                        a => a.planarFace != null).Select(a => a.item);
                if (planarFaces.Count() == 2)
                {
                    var vector = (cylPair.Point1 - cylPair.Point0).Normalize();

                    var pla00 = new Plane(vector, cylPair.Point0); //face0
                    var pla11 = new Plane(vector.Negate(), cylPair.Point1);// face1

                    var planLinePointsPair = new List<PointsPair>();
                    foreach (var face in planarFaces)
                    {
                        foreach (EdgeArray item in face.EdgeLoops)
                        {
                            foreach (Edge edge in item)
                            {
                                var po = edge.Tessellate().ToList();
                                // Only curved edges, with more than two tessellated points, are
                                // kept here; straight edges were the axis candidates above.
                                if (po.Count > 2)
                                {
                                    planLinePointsPair.Add(new PointsPair(po[0], po[po.Count - 1]));
                                }
                            }
                        }
                    }
                    foreach (var item in planLinePointsPair)
                    {
                        var proj00 = MyGeometry.PointProjectionOnPlane(pla00, item.Point0);
                        var proj01 = MyGeometry.PointProjectionOnPlane(pla00, item.Point1);

                        var proj10 = MyGeometry.PointProjectionOnPlane(pla11, item.Point0);
                        var proj11 = MyGeometry.PointProjectionOnPlane(pla11, item.Point1);

                        if (item.Point0.DistanceTo(proj00) < 0.001 && item.Point1.DistanceTo(proj01) < 0.001)
                        {
                            planeData.AddItem(0, pla00, item.Point0);
                            planeData.AddItem(0, pla00, item.Point1);
                        }
                        else if (item.Point0.DistanceTo(proj10) < 0.001 && item.Point1.DistanceTo(proj11) < 0.001)
                        {
                            planeData.AddItem(1, pla11, item.Point0);
                            planeData.AddItem(1, pla11, item.Point1);
                        }
                    }
                    List<XYZ> midlePoints = planeData.GetMidlePoints();

                    var ifcGeo = new
                    {
                        start = planeData.Items[0].Points[0]
                    };
                    var po1 =
                        planeData.Items[0].Points.Select(x => new { item = x, dist = ifcGeo.start.DistanceTo(x) })
                            .OrderByDescending(a => a.dist)
                            .Select(a => a.item)
                            .First();

                    result.LocationPoints = new PointsPair(midlePoints[0], midlePoints[1]);
                    // As in GetShape_Round, the size is the farthest distance from the first point
                    // on plane 0.
                    result.Dimention0 = ifcGeo.start.DistanceTo(po1);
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
        /// Reads a box-shaped insert from its straight edges. The axis is GetEadgeVector's
        /// direction when it finds one, and otherwise the longest edge. The axis length is dropped
        /// from the distinct lengths, and the largest remaining length becomes Dimention0. Edges of
        /// that length lying on either end plane fix the location points. Returns null unless there
        /// are two or three distinct lengths.
        /// </summary>
        private static InsertElementData GetShape_Rectangular(Element element, List<Face> faces)
        {
            try
            {
                PointsPair sizePair = null;
                var ifcAll = new
                {
                    vector = GetEadgeVector(element, faces),
                    planeData = new PlaneData(),
                    result = new InsertElementData(),
                    points = new List<PointsPair>()
                };
                foreach (var face in faces)
                {
                    foreach (EdgeArray item in face.EdgeLoops)
                    {
                        foreach (Edge edge in item)
                        {
                            var po = edge.Tessellate().ToList();
                            if (po.Count == 2)
                            {
                                ifcAll.points.Add(new PointsPair(po[0], po[1]));
                            }
                        }
                    }
                }
                // For example, a 10 x 2 x 1 box gives [10, 2, 1] and a 10 x 2 x 2 box gives [10,
                // 2]. A cube gives a single length and is rejected by the check below.
                var distances = ifcAll.points
                    .Select(x => new { item = x, dist = x.GetDistance(3) })
                    .OrderByDescending(a => a.dist).Select(a => a.dist).Distinct().ToList();
                var lp0 = 0.0;
                var lp1 = 0.0;
                if (distances.Count == 3 || distances.Count == 2)
                {
                    var newlbp = ifcAll.points.Select(x => new { item = x, dist = x.GetDistance(3) }).Where(a => a.dist == distances[0]).Select(a => a.item).ToList();
                    sizePair = newlbp[0];

                    var vector = (sizePair.Point1 - sizePair.Point0).Normalize();

                    // With a known direction, the axis edge is the first edge collinear with it,
                    // which need not be the longest. Its length is then removed from distances,
                    // matched within 0.001. If no edge is collinear, dd[0] throws and null is
                    // returned.
                    if (ifcAll.vector != null)
                    {
                        vector = ifcAll.vector;

                        var dd =
                            ifcAll.points.Select(
                                    p =>
                                    new
                                    {
                                        item = p,
                                        vect =
                                            p.GetVector()
                                    })
                                .Select(
                                    a =>
                                    new { a.item, a.vect, dist = a.item.GetDistance(3) })
                                .Where(a => vector.IsCollinearVectors(a.vect, 0.001)).Select(
                                    a => new { a.dist, a.item })
                                .ToList();
                        sizePair = dd[0].item;

                        vector = (sizePair.Point1 - sizePair.Point0).Normalize();
                        var firstDist = dd[0].dist;
                        foreach (var item in distances)
                        {
                            if (Math.Abs(item - firstDist) < 0.001)
                            {
                                // The loop breaks right after Remove, so the list is not
                                // enumerated again after it changes.
                                distances.Remove(item);
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Without a direction, the longest length is assumed to be the axis, so
                        // [10, 2, 1] becomes [2, 1].
                        distances.RemoveAt(0);
                    }
                    // Planes at both ends of the axis edge with opposite normals, as in the round
                    // readers.
                    var pla00 = new Plane(vector, sizePair.Point0); //face0
                    var pla11 = new Plane(vector.Negate(), sizePair.Point1); // face1

                    // All edges of the largest remaining length; for the 10 x 2 x 1 box these are
                    // the four edges of length 2, two at each end.
                    var po =
                        ifcAll.points.Select(x => new { item = x, dist = x.GetDistance(3) })
                            .Where(a => a.dist == distances[0]).Select(a => a.item)
                            .ToList();
                    // lp0 is measured with GetDistance(-1), not the GetDistance(3) value used to
                    // match lengths.
                    lp0 = po[0].GetDistance(-1);
                    foreach (var item in po)
                    {
                        var proj00 = MyGeometry.PointProjectionOnPlane(pla00, item.Point0);
                        var proj01 = MyGeometry.PointProjectionOnPlane(pla00, item.Point1);

                        var proj10 = MyGeometry.PointProjectionOnPlane(pla11, item.Point0);
                        var proj11 = MyGeometry.PointProjectionOnPlane(pla11, item.Point1);

                        if (item.Point0.DistanceTo(proj00) < 0.001 && item.Point1.DistanceTo(proj01) < 0.001)
                        {
                            ifcAll.planeData.AddItem(0, pla00, item.Point0);
                            ifcAll.planeData.AddItem(0, pla00, item.Point1);
                        }
                        else if (item.Point0.DistanceTo(proj10) < 0.001 && item.Point1.DistanceTo(proj11) < 0.001)
                        {
                            ifcAll.planeData.AddItem(1, pla11, item.Point0);
                            ifcAll.planeData.AddItem(1, pla11, item.Point1);
                        }
                    }
                    List<XYZ> midlePoints = ifcAll.planeData.GetMidlePoints();
                    // Two remaining lengths means width and height differ. With one remaining
                    // length, a side equal to the axis length is taken from an edge across the
                    // axis; otherwise it means a square, so the single size is copied into both.
                    if (distances.Count == 2)
                    {
                        // For the 10 x 2 x 1 box, distances[1] is 1, so lp1 = 1.
                        po =
                            ifcAll.points.Select(x => new { item = x, dist = x.GetDistance(3) })
                                .Where(a => a.dist == distances[1]).Select(a => a.item)
                                .ToList();
                        lp1 = po[0].GetDistance(-1);
                    }
                    else if (ifcAll.points.Any(a => !vector.IsCollinearVectors(a.GetVector(), 0.001) && a.GetDistance(3) != distances[0]))
                    {
                        // Example: a 2 x 2 x 1 part whose axis is 2 long leaves [1], and an edge
                        // of length 2 across the axis gives lp1 = 2.
                        lp1 = ifcAll.points.First(a => !vector.IsCollinearVectors(a.GetVector(), 0.001) && a.GetDistance(3) != distances[0]).GetDistance(-1);
                    }
                    else
                    {
                        // Square section: for a 10 x 2 x 2 box, distances becomes [2] and every
                        // cross edge is 2 long, so lp1 copies lp0 = 2.
                        if (lp0 > 0.001)
                        {
                            lp1 = lp0;
                        }
                        else if (lp1 > 0.001)
                        {
                            lp0 = lp1;
                        }
                    }
                    ifcAll.result.LocationPoints = new PointsPair(midlePoints[0], midlePoints[1]);
                    ifcAll.result.Dimention0 = lp0;
                    ifcAll.result.Dimention1 = lp1;
                    ifcAll.result.Shape = Shape.Rectangular;
                    ifcAll.result.Category = (BuiltInCategory)element.Category.Id.IntegerValue;
                    return ifcAll.result;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Finds the axis direction of a box insert, or returns null. With six faces, it keeps each
        /// planar face for which some element from the bounding box search meets a line along the
        /// face normal within 0.001 of the face middle point. The kept normals must all be
        /// collinear, and the first is returned. With four faces, it crosses the normal of a planar
        /// face perpendicular to the first face with the first face's normal. Any other face count
        /// yields null.
        /// </summary>
        private static XYZ GetEadgeVector(Element element, List<Face> faces)
        {
            try
            {
                if (faces.Count == 6)
                {
                    var lst = element.GetElementsByBoundingBoxXYZ(true);
                    var faceVectors = new List<PlanarFace>(0);
                    foreach (var face in faces)
                    {
                        var f = face as PlanarFace;
                        if (f != null)
                        {
                            var ifcAll = new
                            {
                                normal = f.Normal,
                                mp = face.GetMiddlePointOfFace()
                            };
                            // The line runs from the face middle point one internal unit along the
                            // face normal.
                            var ln = MyGeometry.NewLineBound(element.Document.Application.Create, ifcAll.mp, ifcAll.mp + ifcAll.normal);

                            foreach (var e in lst)
                            {
                                var pos = MyGeometry.FindIntersectionsMethod(ln, e);
                                var dist = pos.Select(item => new { item, dist = ifcAll.mp.DistanceTo(item) })
                                    .Where(a => a.dist < 0.001)
                                    .Select(a => a.item)
                                    .ToList();
                                // An intersection counts only at the face middle point itself,
                                // within 0.001.
                                if (dist.Count > 0)
                                {
                                    // A face can be added once for each element it meets, which
                                    // does not change the collinearity test below.
                                    faceVectors.Add(f);
                                }
                            }
                        }

                    }
                    if (faceVectors.Count > 0)
                    {
                        var firstVector = faceVectors[0].Normal;
                        foreach (var item in faceVectors)
                        {
                            // Matching faces in different directions make the axis ambiguous, so
                            // null is returned and GetShape_Rectangular falls back to the longest
                            // edge.
                            if (!firstVector.IsCollinearVectors(item.Normal, 0.001))
                            {
                                return null;
                            }
                        }
                        return firstVector;
                    }
                }
                else if (faces.Count == 4)
                {
                    // Only the first face's normal is used; if that face is not planar the method
                    // returns null.
                    var face0 = faces[0] as PlanarFace;
                    if (face0 != null)
                    {
                        var ifcAll = new
                        {
                            faceVector = face0.Normal,
                            faceNeightbours =
                                faces.Select(x => new { item = x, pff = x as PlanarFace })
                                    .Select(
                                        a =>
                                        new { a.item, a.pff, norm = (a.pff == null) ? null : a.pff.Normal })
                                    .Select(a => new { a.item, a.norm, angle = (a.pff == null) ? 0 : face0.Normal.AngleTo(a.pff.Normal) })
                                    .Where(
                                        a =>
                                        a.norm != null &&
                                        Math.Abs((Math.PI / 2) - a.angle) < 0.001)
                                    .Select(a => new { normal = a.norm, a.item })
                        };
                        // For perpendicular unit normals the cross product is a unit vector lying
                        // in both faces; normals X and Y give Y × X = -Z. First throws when no
                        // face is perpendicular, and the catch turns that into null.
                        return ifcAll.faceNeightbours.First().normal.CrossProduct(ifcAll.faceVector);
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
        /// Rounds a length in internal units to whole millimetres in a metric document, or to whole
        /// inches in an imperial one, then converts it back. Ducts in metric use RoundOff(10) on
        /// the millimetre value instead. Math.Round rounds halves to even, so 152.5 mm becomes 152
        /// mm. Any other display unit system leaves result at 0.
        /// </summary>
        private static double RoundDimention(Document document, BuiltInCategory category, double value)
        {
            var result = 0.0;
            var displayUnit = document.DisplayUnitSystem;
            switch (displayUnit)
            {
                case DisplayUnit.METRIC:
                    {
                        var value1 = MyUnit.CovertFromAPI(DisplayUnitType.DUT_MILLIMETERS, value);
                        var value2 = Math.Round(value1, 0);
                        if (category == BuiltInCategory.OST_DuctCurves)
                        {
                            value2 = value1.RoundOff(10);
                        }
                        result = MyUnit.CovertToAPI(value2, DisplayUnitType.DUT_MILLIMETERS);
                        break;
                    }
                case DisplayUnit.IMPERIAL:
                    {
                        var inch = MyUnit.CovertFromAPI(DisplayUnitType.DUT_DECIMAL_INCHES, value);
                        var value1 = Math.Round(inch, 0);
                        result = MyUnit.CovertToAPI(value1, DisplayUnitType.DUT_DECIMAL_INCHES);
                        break;
                    }
            }
            return result;
        }

        /// <summary>
        /// Sets heigt from a vertical pair and width from a horizontal one, using GetDistance(-1).
        /// For a sloped pair neither ref value changes. The vertical test runs first and returns,
        /// so one pair never sets both.
        /// </summary>
        private static void GetWidthHeigt(Document document, ref double width, ref double heigt, PointsPair lbp)
        {
            var line = lbp.ToLine(document);
            if (line.IsLineVertical() == TriState.True)
            {
                heigt = lbp.GetDistance(-1);
                return;
            }
            if (line.IsHorizontal())
            {
                width = lbp.GetDistance(-1);
            }
        }

        /// <summary>
        /// Reports whether an MEP curve of the given category has the middle point of its location
        /// curve within 0.001 of the middle of the insert's location points. Candidates are the
        /// document elements that contain that point. Thickness is not recalculated because only
        /// the location is used. A null element, missing insert data, no match or any exception
        /// gives false.
        /// </summary>
        public static bool ContainsMepCurve(FamilyInstance element, BuiltInCategory bic)
        {
            try
            {
                if (element == null)
                {
                    return false;
                }
                var faminst = GetInsertElementData(element, bic);
                if (faminst != null)
                {
                    // This is the midpoint of the location start and end, the centre of the insert
                    // along its axis.
                    XYZ middlPoint = faminst.LocationPoints.Point0.GetMiddlePoint(faminst.LocationPoints.Point1);
                    var collector = element.Document.GetFilteredElementCollectorByPointContains(middlPoint);
                    foreach (var item in collector)
                    {
                        // Only MEP curves of the requested category are compared, even though the
                        // collector may return other elements at that point.
                        if (item is MEPCurve && item.Category.Id.IntegerValue == (int)bic)
                        {
                            var locationCurve = item.GetLocationCurveCurve();
                            XYZ middlePointIem = locationCurve.GetMiddlePointOfCurve();
                            var distance = middlPoint.DistanceTo(middlePointIem);
                            if (distance < 0.001)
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
