/*
 * Builds Revit dimensions for one frame element in assembly section and elevation views. Each
 * entry method collects the element's planar faces whose normals run along a chosen direction,
 * orders them and keeps those made of the element's own materials. It then dimensions the
 * outermost pair, selected inner faces and any cast-in structural framing, all on one shared line.
 * Face normals are in the geometry's own space, so view directions are mapped with the inverse of
 * the transform from MyGeometry.GetFacesAll before comparison, and points are mapped back with it
 * when placed. Edges are used when no face survives, created dimensions are stacked by
 * ShiftDimensionsInPlace in the order they were added, and most methods swallow exceptions,
 * leaving dimensions already created in place.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using Tallenex.Revit.LorroZo.Migrate2013.SheetDimensionManager.WorkShop;
using Tallenex.Revit.LorroZo.Migrate2013.SheetDimensionManager.Assembly;
using Tallenex.Revit.LorroZo.Common;
using Autodesk.Revit.UI;

namespace Tallenex.Revit.LorroZo.Migrate2013.SheetDimensionManager.Dimensions
{
    /// <summary>
    /// Holds no fields; its methods pass the element, view, transform and reference arrays to each
    /// other as arguments. The five entry methods without an access modifier differ in which
    /// direction faces are searched along, where the dimension line sits, and how inner faces and
    /// cast-in elements are grouped into dimensions.
    /// </summary>
    public class AssemblyDimensionManager
    {
        /// <summary>
        /// Dimensions the element's height in a section view along view.UpDirection. startPoint and
        /// endPoint pick which end of the location curve serves as the near end. Inner faces and
        /// cast-ins nearer the far end are dropped, so only the near half gets intermediate
        /// dimensions. castInByEdges is passed on to CastInDimensionHeight to choose cylindrical
        /// edges over planar faces for cast-in elements.
        /// </summary>
        void CreateDetailSectionDimension(ViewSection view, List<Element> elements, Element element, FrameDimensionConfigItem dci, int startPoint, int endPoint, bool castInByEdges = false)
        {
            // Collects every dimension this call makes, in creation order; ShiftDimensionsInPlace
            // stacks them in that order.
            List<Dimension> createdDimensions = new List<Dimension>();
            // Set by GetFacesAll; when not null, face geometry is in another coordinate space and
            // directions must be mapped before use. CastInDimensionHeight later overwrites it
            // through ref.
            Transform t = null;

            // Any exception ends the method silently; dimensions created before it stay in the
            // document.
            try
            {
                List<Face> allFaces = MyGeometry.GetFacesAll(element, out t);

                // Up is the measured direction: faces whose normals point up or down bound the
                // height.
                XYZ searchDirection = view.UpDirection;
                XYZ searchDirectionNegate = searchDirection.Negate();

                if (t != null)
                {
                    // Face normals are in the transformed geometry's space, so the view direction
                    // is mapped into it with the inverse; comparing raw view directions would miss
                    // the faces of a transformed element.
                    searchDirection = t.Inverse.OfVector(searchDirection);
                    searchDirectionNegate = t.Inverse.OfVector(searchDirectionNegate);
                }

                // Keeps only planar faces facing up or down within IsAlmostEqualTo tolerance;
                // sloped, curved and side faces drop out. The anonymous pair only serves as a
                // cast.
                List<PlanarFace> allFacesByDirection = allFaces.Where(face => face is PlanarFace)
                                                               .Select(face => new { face = face, plannarFace = face as PlanarFace })
                                                               .Where(x => x.plannarFace.Normal.IsAlmostEqualTo(searchDirection) ||
                                                                           x.plannarFace.Normal.IsAlmostEqualTo(searchDirectionNegate))
                                                               .Select(a => a.plannarFace)
                                                               .ToList();
                // After ordering, the first face is the one furthest along searchDirection and the
                // last is the furthest opposite, so First and Last are the outer extremes.
                allFacesByDirection = OrderFacesByDirection(element.Document, allFacesByDirection, searchDirection);

                // Drops faces whose material is not one of the element's own and keeps the order;
                // an empty result sends the method to the edge-based branch.
                allFacesByDirection = FilterOutByMaterial(element, allFacesByDirection);

                // May be null; each NewDimension call below then uses the overload without a type.
                DimensionType dt = dci.GetDimensionType(view.Document);

                // The location curve's ends give the near and far points; startPoint and endPoint
                // go straight to get_EndPoint, so they are expected to be 0 or 1.
                Curve xy = MyGeometry.GetLocationCurveCurve(element);
                MyGeometry.GetMiddlePointOfCurve(xy);
                XYZ startP = xy.get_EndPoint(startPoint);
                XYZ endP = xy.get_EndPoint(endPoint);
                // Vector between the two curve ends; it offsets the dimension line from the near
                // end and is later the push direction for ShiftDimensionsInPlace.
                XYZ vec = MyGeometry.GetVector(endP, startP);


                // Provisional line at the configured DistanceFromFrame, running along
                // searchDirection; it exists only so GetDimensionDistanceFromFrame can measure
                // against it before the real line is built.
                Line line = MyGeometry.CreateLineUnbound(element.Document, startP + (vec * dci.DistanceFromFrame), searchDirection);
                //Create bottom dimension
                if (allFacesByDirection.Count > 0)
                {
                    // Overall dimension between the two extreme faces; ra also supplies the first
                    // two references of every later dimension, so each of those spans the full
                    // height.
                    ReferenceArray ra = new ReferenceArray();
                    ra.Append(allFacesByDirection.First().Reference);
                    ra.Append(allFacesByDirection.Last().Reference);

                    //Shift dimension line
                    var distToPush = dci.GetDimensionDistanceFromFrame(view.Document, dt, view, line, ra);
                    // Rebuilt at the offset returned by the config item; every dimension from here
                    // on, including the cast-in ones, shares this line.
                    line = MyGeometry.CreateLineUnbound(element.Document, startP + (vec * distToPush), searchDirection);

                    Dimension newDimBottom = null;

                    // NewDimension may return null; only non-null results are collected for
                    // shifting.
                    if (dt == null)
                        newDimBottom = element.Document.Create.NewDimension(view, line, ra);
                    else
                        newDimBottom = element.Document.Create.NewDimension(view, line, ra, dt);

                    if (newDimBottom != null)
                        createdDimensions.Add(newDimBottom);


                    // [0] - is the first and last element
                    var remainingOuterFaces = allFacesByDirection.GetRange(1, allFacesByDirection.Count - 2);

                    // Inner faces are sorted by their origin's distance to the near end, so their
                    // dimensions are made from the near end outwards. With exactly two faces the
                    // range is empty and only the overall dimension exists.
                    remainingOuterFaces = remainingOuterFaces.OrderBy(x => x.Origin.DistanceTo(startP)).ToList();

                    List<PlanarFace> outerFaces = new List<PlanarFace>();
                    List<PlanarFace> notOuterFaces = new List<PlanarFace>();

                    // Splits the inner faces by IsAllNeighbourFacesOutter; both groups are
                    // dimensioned the same way, but outer ones are created first, which fixes
                    // their place in the stacking order.
                    GetElementsShapeFacesXX(element, remainingOuterFaces, t, out outerFaces, out notOuterFaces);

                    // Cuts the outer group to the near half, mapping origins with t before
                    // comparing their distances to the curve ends.
                    RemoveFacesCloserToPoint(startP, endP, outerFaces, t);

                    // One three-reference dimension per face: the two extremes from ra plus the
                    // face, so each shows the face's position within the full height.
                    foreach (var who in outerFaces)
                    {
                        ReferenceArray ra2 = new ReferenceArray();
                        ra2.Append(ra[0]);
                        ra2.Append(ra[1]);
                        ra2.Append(who.Reference);

                        Dimension newDim = null;

                        if (dt == null)
                            newDim = element.Document.Create.NewDimension(view, line, ra2);
                        else
                            newDim = element.Document.Create.NewDimension(view, line, ra2, dt);

                        if (newDim != null)
                            createdDimensions.Add(newDim);
                    }

                    // Same near-half rule for the faces that failed the neighbour test; they are
                    // dimensioned after the outer ones.
                    RemoveFacesCloserToPoint(startP, endP, notOuterFaces, t);

                    foreach (var who in notOuterFaces)
                    {
                        ReferenceArray ra2 = new ReferenceArray();
                        ra2.Append(ra[0]);
                        ra2.Append(ra[1]);
                        ra2.Append(who.Reference);

                        Dimension newDim = null;

                        if (dt == null)
                            newDim = element.Document.Create.NewDimension(view, line, ra2);
                        else
                            newDim = element.Document.Create.NewDimension(view, line, ra2, dt);

                        if (newDim != null)
                            createdDimensions.Add(newDim);
                    }

                    // Cast-in candidates are the other structural framing elements in the given
                    // list; elements without a category are skipped and the element itself is
                    // excluded.
                    var castInElements = elements.FindAll(x => x.Category != null          && 
                                                               x.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFraming && 
                                                               x.Id       != element.Id);

                    // t and castInElements are passed by ref: on return castInElements is sorted
                    // and cut to the near half, and t may hold a cast-in element's transform.
                    // Neither is read again in this method.
                    List<Dimension> castInDimensions = CastInDimensionHeight(view, element, ref t,
                                                                             searchDirection, allFacesByDirection, line, dt,
                                                                             startP, endP, ref castInElements, ra, castInByEdges: castInByEdges);

                    if (castInDimensions != null)
                        createdDimensions.AddRange(castInDimensions);


                }//<- created bottom dimension - end if (allFacesByDirection.Count > 0)
                else
                {
                    // With no faces left, dimensions come from edges instead; the returned list is
                    // not kept, so those dimensions are not shifted below, and line is replaced
                    // through ref.
                    CreateDimensionsByEdges(view, dci, t, allFaces, dt, startP, view.UpDirection, ref line);
                }

                
                // Skipped when nothing was collected here; ShiftDimensionsInPlace makes no change
                // for a single dimension either.
                if (createdDimensions.Count > 0)
                {
                    ShiftDimensionsInPlace(createdDimensions, dci, vec, view);
                }

            }
            catch
            { 
            }
        } 

        /// <summary>
        /// Search in Element for Faces with materials provided in ElementShape and eliminates the rest
        /// so Dimensions of Assemblies could be created by Faces made of element materials, not by Rebar or fitting access
        /// </summary>
        private static List<PlanarFace> FilterOutByMaterial(Element element, List<PlanarFace> allFacesByDirection)
        {
            // Builds a new list instead of removing in place, so the caller's list is untouched
            // and order is kept. A face stays only when GetFaceMaterial returns a material
            // contained in element.Materials; faces with no material are dropped. Example: faces
            // of materials A, B, A on an element whose materials hold only A leave the first and
            // third. There is no try/catch, so an exception here reaches the caller.
            List<PlanarFace> retVal = new List<PlanarFace>();

            Dictionary<int, Material> foundMaterials = new Dictionary<int, Material>();

            foreach (var faceTmp in allFacesByDirection)
            {
                // The material is looked up through the document for each face separately.
                var fm = ElementInfoCS.GetFaceMaterial(element.Document, faceTmp);

                if (fm != null)
                {
                    if (!foundMaterials.ContainsKey(fm.Id.IntegerValue))
                    { foundMaterials.Add(fm.Id.IntegerValue, fm); }

                    if (element.Materials.Contains(fm))
                    { retVal.Add(faceTmp); }

                }

            }

            allFacesByDirection = retVal;

            return allFacesByDirection;
        }

        /// <summary>
        /// Filters the list in place, so callers see the result in the list they passed. Example
        /// with no transform, startP at x=0 and endP at x=10: origins at x=3 and x=5 stay (5 is
        /// equidistant, not strictly closer to endP), while x=7 is removed.
        /// </summary>
        private static void RemoveFacesCloserToPoint(XYZ startP, XYZ endP, List<PlanarFace> remainingOuterFaces, Transform t)
        {
            try
            {
                // Faces whose origin is closer to endP than to startP are removed, so only the
                // start half is dimensioned. When t is set the origin is first taken into model
                // space through t before the distances are compared. Any exception leaves the list
                // partly filtered or unchanged.
                if (t == null)
                //          I  S____|______E  I
                //remove_1  I_________________I Not remove
                //remove_2       I_____I
                //If PlanarFace Origin is closer to end point than to start 
                remainingOuterFaces.RemoveAll(x => x.Origin.DistanceTo(startP) > x.Origin.DistanceTo(endP));
                else
                    remainingOuterFaces.RemoveAll(x => t.OfPoint(x.Origin).DistanceTo(startP) > t.OfPoint(x.Origin).DistanceTo(endP));
            }
            catch
            {
                 
            }
        }

        /// <summary>
        /// Height variant for a section view that places the dimension line beside the element's
        /// outermost edge instead of at the curve end. The side comes from view.RightDirection,
        /// reversed when startPoint is 1. Inner faces end up in one chained dimension instead of
        /// one each, and no cast-in elements are handled.
        /// </summary>
        void CreateDetailSectionDimensionB(ViewSection view, List<Element> elements, Element element, FrameDimensionConfigItem dci, int startPoint, int endPoint, bool castInByEdges = false)
        {

            try
            {


                Transform t = null;

                List<Face> allFaces = MyGeometry.GetFacesAll(element, out t);

                XYZ searchDirection = view.UpDirection;
                XYZ searchDirectionNegate = searchDirection.Negate();

                if (t != null)
                {
                    // This pass maps the view direction with t.Inverse, so it matches face
                    // normals in the same direction of mapping as
                    // CreateDetailSectionDimension.
                    searchDirection = t.Inverse.OfVector(searchDirection);
                    searchDirectionNegate = t.Inverse.OfVector(searchDirectionNegate);
                }

                List<PlanarFace> allFacesByDirection = allFaces.Where(face => face is PlanarFace)
                                                               .Select(face => new { face = face, plannarFace = face as PlanarFace })
                                                               .Where(x => x.plannarFace.Normal.IsAlmostEqualTo(searchDirection) ||
                                                                           x.plannarFace.Normal.IsAlmostEqualTo(searchDirectionNegate))
                                                               .Select(a => a.plannarFace)
                                                               .ToList();

                // After ordering, the first and last faces are the extremes along searchDirection.
                allFacesByDirection = OrderFacesByDirection(element.Document, allFacesByDirection, searchDirection);
                //neiskiriame paviršių ARBA fiksuoto modelio pagal Materialą
                //pabandysime išskirti pagal butent fiksuoto modelio Materialą



                allFacesByDirection = FilterOutByMaterial(element, allFacesByDirection);


                // Nothing is created when no face survives the filters; unlike the first variant
                // there is no edge-based branch.
                if (allFacesByDirection.Count > 0)
                {
                    List<Dimension> createdDimensions = new List<Dimension>();

                    DimensionType dt = dci.GetDimensionType(view.Document);

                    ReferenceArray ra = new ReferenceArray();
                    ra.Append(allFacesByDirection.First().Reference);
                    ra.Append(allFacesByDirection.Last().Reference);

                    Curve xy = MyGeometry.GetLocationCurveCurve(element);
                    MyGeometry.GetMiddlePointOfCurve(xy);
                    XYZ startP = xy.get_EndPoint(startPoint);
                    XYZ endP = xy.get_EndPoint(endPoint);

                    // Side on which the dimension line is placed: startPoint 1 puts it on the
                    // view's left, any other value on its right.
                    XYZ vec = view.RightDirection;

                    if (startPoint == 1)
                    { vec = view.RightDirection.Negate(); }


                    // Midpoint of the edge furthest along vec, so the line clears the whole
                    // element; startP is used when no edge is found.
                    XYZ pointToPushFrom = GetPointToPushDimensionLineFrom(view, t, allFaces, vec, startP);

                    // Provisional line used only for the offset query; it runs along
                    // view.UpDirection in model space, not along the mapped searchDirection as in
                    // the first variant.
                    var line = MyGeometry.CreateLineUnbound(element.Document, (pointToPushFrom + (vec * dci.DistanceFromFrame)), view.UpDirection);

                    //Shift dimension line
                    var distToPush = dci.GetDimensionDistanceFromFrame(view.Document, dt, view, line, ra);

                    // The final line sits 0.5 internal units further out than the configured
                    // offset; the chained dimension below uses the same line.
                    line = MyGeometry.CreateLineUnbound(element.Document, (pointToPushFrom + (vec * (distToPush + 0.5))), view.UpDirection);

                    Dimension newDim = null;

                    if (dt == null)
                        newDim = element.Document.Create.NewDimension(view, line, ra);
                    else
                        newDim = element.Document.Create.NewDimension(view, line, ra, dt);

                    if (newDim != null)
                        createdDimensions.Add(newDim);



                    // With two faces the range is empty and only the overall dimension is created.
                    var remainingOuterFaces = allFacesByDirection.GetRange(1, allFacesByDirection.Count - 2); // [0] - is the first and last element

                    // Sorting by distance to startP fixes the order in which references are
                    // appended to the chained dimension.
                    remainingOuterFaces = remainingOuterFaces.OrderBy(x => x.Origin.DistanceTo(startP)).ToList();

                    //Remove faces closer to start point than to end point having a single edge loop
                    if (t == null)
                        remainingOuterFaces.RemoveAll(x => x.Origin.DistanceTo(startP) < x.Origin.DistanceTo(endP) &&
                                                           x.EdgeLoops.Size == 1);
                    else
                        remainingOuterFaces.RemoveAll(x => t.OfPoint(x.Origin).DistanceTo(startP) < t.OfPoint(x.Origin).DistanceTo(endP) &&
                                                           x.EdgeLoops.Size == 1);

                    // [0] - is the first and last element
                    if (remainingOuterFaces.Count > 0)
                    {

                        // One chained dimension: both extremes followed by every remaining face,
                        // giving a segment between each neighbouring pair of references along the
                        // line.
                        var ra2 = new ReferenceArray();
                        ra2.Append(ra[0]);
                        ra2.Append(ra[1]);
                        remainingOuterFaces.ForEach(x => ra2.Append(x.Reference));

                        Dimension newDim2 = null;

                        if (dt == null)
                            newDim2 = element.Document.Create.NewDimension(view, line, ra2);
                        else
                            newDim2 = element.Document.Create.NewDimension(view, line, ra2, dt);

                        if (newDim2 != null)
                            createdDimensions.Add(newDim2);
                    }

                    // Called even when only one dimension exists; ShiftDimensionsInPlace then
                    // makes no change.
                    ShiftDimensionsInPlace(createdDimensions, dci, vec, view);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Keeps faces that have at least one edge crossed by tstPlane, which is the section cut
        /// plane when called from CreateDetailSectionDimensionsWidthB. Edges are turned into lines
        /// through t by GetEdgesAsLines. Returns an empty list on null arguments, and on an
        /// exception whatever was collected before it.
        /// </summary>
        private List<PlanarFace> FilterOutFacesNotIntersectingPlane(Document doc, List<PlanarFace> remainingFaces,
                                                                        Plane tstPlane,
                                                                        Transform t)
        {
            var retVal = new List<PlanarFace>();

            try
            {
                if (remainingFaces != null && tstPlane != null && doc != null)
                {
                    foreach (var who in remainingFaces)
                    {
                        var edges = MyGeometry.GetEdges(who);
                        var lines = MyGeometry.GetEdgesAsLines(doc, edges, t);

                        if (lines != null)
                        {
                            foreach (var line in lines)
                            {
                                // Intersection of the plane with the edge's line; null means none
                                // was found.
                                var intersection = MyGeometry.LinePlaneIntersection(tstPlane, line);

                                if (intersection != null)
                                {
                                    var vec0 = MyGeometry.GetVector(line.get_EndPoint(0), intersection);
                                    var vec1 = MyGeometry.GetVector(line.get_EndPoint(1), intersection);

                                    // The vectors from the two endpoints to the intersection
                                    // differ when it lies between them; endpoints at x=0 and x=4
                                    // with the plane at x=2 give vectors of opposite sense. A face
                                    // is added once, at its first such edge.
                                    if (!vec0.IsAlmostEqualTo(vec1))
                                    {
                                        retVal.Add(who);
                                        break;
                                    }
                                }
                            }
                        }//<-end if (lines != null)

                    }
                }
            }
            catch
            { }

            return retVal;
        }

        /// <summary>
        /// Returns a point from which a dimension line can be pushed so it clears the element: the
        /// midpoint of the edge furthest along findEdgeDirrection, taken back into model space with
        /// t. With no edges, no selected edge or an exception, defaultValue is returned.
        /// </summary>
        private static XYZ GetPointToPushDimensionLineFrom(ViewSection view, Transform t, List<Face> allFaces, XYZ findEdgeDirrection, XYZ defaultValue)
        {
            try
            {
                var edges = MyGeometry.GetEdges(allFaces);

                if (edges != null)
                {
                     // The test line passes through the origin. With a transform it passes through
                     // t.Inverse applied to the origin along the direction mapped with t.Inverse,
                     // as are the three vectors.
                     Line line = MyGeometry.CreateLineUnbound(view.Document, XYZ.Zero, findEdgeDirrection);

                    // vecV and vecZ drive the orientation check in GetMostDistantEdge: an edge's
                    // direction crossed with vecZ is compared with vecV by IsVectorsEqualAnySide.
                    XYZ vec = findEdgeDirrection,
                        vecV = view.ViewDirection,
                        vecZ = XYZ.BasisZ;

                    if (t != null)
                    {
                        vec = t.Inverse.OfVector(vec);
                        vecV = t.Inverse.OfVector(vecV);
                        vecZ = t.Inverse.OfVector(vecZ);

                        line = MyGeometry.CreateLineUnbound(view.Document, t.Inverse.OfPoint(XYZ.Zero), t.Inverse.OfVector(findEdgeDirrection));
                    }

                    Edge theEdge = GetMostDistantEdge(view.Document, edges, vec, vecV, vecZ, line);

                    if (theEdge != (Edge)null)
                    {
                        // Edge geometry is in the transformed space, so the midpoint is mapped
                        // with t to get a model point.
                        XYZ p = MyGeometry.GetMiddlePointOfCurve(theEdge.AsCurve());

                        if (t != null)
                            p = t.OfPoint(p);


                        return p;
                    }
                }
            }
            catch
            {
                 
            }

            return defaultValue;
        }

        /// <summary>
        /// Dimensions the element's width in a section view across view.RightDirection, with the
        /// line pushed up along world Z above the element's highest edge. An inner face is kept
        /// only if it is not nearer the start than the end or has more than one edge loop, and only
        /// if it crosses the section plane; kept faces share one chained dimension. There is no
        /// try/catch, so exceptions reach the caller.
        /// </summary>
        void CreateDetailSectionDimensionsWidthB(ViewSection view, List<Element> elements, Element element, FrameDimensionConfigItem dci)
        {
            Dimension newDimS2 = null;

            List<Dimension> createdDimensions = new List<Dimension>();

            Transform t = null;

            List<Face> allFaces = MyGeometry.GetFacesAll(element, out t);

            // Faces facing left or right in the view bound the width.
            XYZ searchDirection = view.RightDirection;
            XYZ searchDirectionNegate = searchDirection.Negate();

            if (t != null)
            {
                searchDirection = t.Inverse.OfVector(searchDirection);
                searchDirectionNegate = t.Inverse.OfVector(searchDirectionNegate);
            }

            List<PlanarFace> allFacesByDirection = allFaces.Where(face => face is PlanarFace)
                                                           .Select(face => new { face = face, plannarFace = face as PlanarFace })
                                                           .Where(x => x.plannarFace.Normal.IsAlmostEqualTo(searchDirection) ||
                                                                       x.plannarFace.Normal.IsAlmostEqualTo(searchDirectionNegate))
                                                           .Select(a => a.plannarFace)
                                                           .ToList();
            allFacesByDirection = OrderFacesByDirection(element.Document, allFacesByDirection, searchDirection);

            //neiskiriame paviršių ARBA fiksuoto modelio pagal Materialą
            //pabandysime išskirti pagal butent fiksuoto modelio Materialą


            allFacesByDirection = FilterOutByMaterial(element, allFacesByDirection);

            DimensionType dt = dci.GetDimensionType(view.Document);

            Curve xy = MyGeometry.GetLocationCurveCurve(element);
            MyGeometry.GetMiddlePointOfCurve(xy);
            XYZ startP = xy.get_EndPoint(0);
            XYZ endP = xy.get_EndPoint(1);
            // World Z is the push direction: the dimension line sits above the element and
            // ShiftDimensionsInPlace stacks along it.
            XYZ vec = XYZ.BasisZ;

            // Provisional line running along view.RightDirection at DistanceFromFrame above
            // startP; it is only used for the offset query.
            Line line = MyGeometry.CreateLineUnbound(element.Document, startP + (vec * dci.DistanceFromFrame), view.RightDirection);
            //Create bottom dimension
            if (allFacesByDirection.Count > 0)
            {
                ReferenceArray ra = new ReferenceArray();
                ra.Append(allFacesByDirection.First().Reference);
                ra.Append(allFacesByDirection.Last().Reference);

                //Shift dimension line
                var distToPush = dci.GetDimensionDistanceFromFrame(view.Document, dt, view, line, ra);
                // The offset is measured against the provisional line first, then added to the
                // midpoint of the edge highest along Z, so the final line clears the top of the
                // element rather than the curve end.
                var pointToPushFrom = GetPointToPushDimensionLineFrom(view, t, allFaces, vec, startP);
                line = MyGeometry.CreateLineUnbound(element.Document, pointToPushFrom + (vec * (distToPush)), view.RightDirection);


                if (dt == null)
                    newDimS2 = element.Document.Create.NewDimension(view, line, ra);
                else
                    newDimS2 = element.Document.Create.NewDimension(view, line, ra, dt);

                if (newDimS2 != null)
                    createdDimensions.Add(newDimS2);


                // [0] - is the first and last element
                var remainingOuterFaces = allFacesByDirection.GetRange(1, Math.Max(0, allFacesByDirection.Count - 2));

                // Math.Max keeps GetRange from getting a negative count when only one face is
                // left.
                remainingOuterFaces = remainingOuterFaces.OrderBy(x => x.Origin.DistanceTo(startP)).ToList();


                // Built once as a predicate so the transform case is decided outside RemoveAll;
                // with t set, origins are mapped into model space before the distance test.
                Predicate<PlanarFace> tstFace = null;
                //          I  S____|______E  I
                //remove_1  I_________________I Not remove
                //remove_2       I_____I
                //1)If PlanarFace Origin is closer to start point than to end 
                //2)Does not have interior loops
                if (t == null)
                    tstFace = x => x.Origin.DistanceTo(startP) < x.Origin.DistanceTo(endP) &&
                                   x.EdgeLoops.Size == 1;
                else
                    tstFace = x => t.OfPoint(x.Origin).DistanceTo(startP) < t.OfPoint(x.Origin).DistanceTo(endP) &&
                                   x.EdgeLoops.Size == 1;

                // Removes in place; faces with more than one edge loop survive even on the start
                // side.
                remainingOuterFaces.RemoveAll(tstFace);

                // Plane through view.Origin normal to the view direction, which is the cut plane
                // of the section; faces with no edge crossing it are left out.
                List<PlanarFace> planarFaces = FilterOutFacesNotIntersectingPlane(view.Document,
                                            remainingOuterFaces, new Plane(view.ViewDirection, view.Origin), t);

                // [0] - is the first and last element
                if (planarFaces.Count > 0)
                {
                    var ra2 = new ReferenceArray();
                    ra2.Append(ra[0]);
                    ra2.Append(ra[1]);
                    planarFaces.ForEach(x => ra2.Append(x.Reference));

                    Dimension newDim2 = null;

                    if (dt == null)
                        newDim2 = element.Document.Create.NewDimension(view, line, ra2);
                    else
                        newDim2 = element.Document.Create.NewDimension(view, line, ra2, dt);

                    if (newDim2 != null)
                        createdDimensions.Add(newDim2);


                }

            }//<- end - if (allFacesByDirection.Count > 0)
            else
            {
                // Edge-based branch; its dimensions are not added to createdDimensions, and line
                // is replaced through ref.
                CreateDimensionsByEdges(view, dci, t, allFaces, dt, startP, vec, ref line);
            }

            if (createdDimensions.Count > 0)
            {
                ShiftDimensionsInPlace(createdDimensions, dci, vec, view);
            }
        }



        /// <summary>
        /// Runs when no planar face survived: picks two edges on opposite sides of the element and
        /// dimensions each between its own two endpoints, on lines offset by the same configured
        /// distance. For views whose assembly type maps to Y_Axis, edges are ranked along the view
        /// direction and the lines run along view.UpDirection; otherwise edges are ranked up and
        /// down and the lines run along view.RightDirection. The list is empty when either edge is
        /// missing.
        /// </summary>
        private static List<Dimension> CreateDimensionsByEdges(View view, FrameDimensionConfigItem dci, Transform t, List<Face> allFaces, DimensionType dt, XYZ startP, XYZ pushVec, ref Line line)
        {
            List<Dimension> dimensionsByEdges = new List<Dimension>();

            Document doc = view.Document;

            // Edges of all faces, not only planar ones; a null result skips everything and returns
            // an empty list.
            var edges = MyGeometry.GetEdges(allFaces);

            if (edges != null)
            {
                 // Test line through the world origin along view.UpDirection; edges are ranked by
                 // where their midpoints project onto it.
                 Line line2 = MyGeometry.CreateLineUnbound(view.Document, XYZ.Zero, view.UpDirection);

                XYZ vec = view.UpDirection,
                    vecV = view.ViewDirection;

                // View orientation read from the assembly view type; Y_Axis switches the
                // comparison vector here and, below, the ranking axis and line directions.
                ViewTypeAbstarct assemblyVertical = ViewTypeAbstarctUtilities.GetViewPosition(AssemblyViewTypeInfo.GetAssemblyViewType(view));

                if (assemblyVertical == ViewTypeAbstarct.Y_Axis)
                {
                    vecV = view.RightDirection;
                }

                XYZ vecZ = XYZ.BasisZ;

                if (t != null)
                {
                    vec = t.Inverse.OfVector(vec);
                    vecV = t.Inverse.OfVector(vecV);
                    vecZ = t.Inverse.OfVector(vecZ);
                    // In geometry space the test line passes through the mapped origin along the
                    // mapped up direction, matching the mapped vectors.
                    line2 = MyGeometry.CreateLineUnbound(view.Document, t.Inverse.OfPoint(XYZ.Zero), t.Inverse.OfVector(view.UpDirection));
                }

                Edge theEdge = null;
                Edge theEdge2 = null;

                if (assemblyVertical == ViewTypeAbstarct.Y_Axis)
                {
                    // For Y_Axis views ranking runs along the view direction instead; this
                    // replaces the line built above.
                    line2 = MyGeometry.CreateLineUnbound(view.Document, XYZ.Zero, view.ViewDirection);

                    if (t != null)
                    {
                        line2 = MyGeometry.CreateLineUnbound(view.Document, t.Inverse.OfPoint(XYZ.Zero), t.Inverse.OfVector(view.ViewDirection));
                    }

                    // Chain of edges that became the furthest one in turn along the view
                    // direction, starting with the first referenced edge.
                    List<Edge> filteredEdges = GetMostDistantEdges(view.Document, edges, vec, vecV, vecZ, line2);


                    // The test line is reversed from a point on the previous one so the second
                    // chain ranks edges in the opposite direction.
                    line2 = MyGeometry.CreateLineUnbound(view.Document, line2.Evaluate(1d, false), line2.Direction.Negate());

                    List<Edge> filteredEdges2 = GetMostDistantEdges(view.Document, edges, vec.Negate(), vecV, vecZ, line2);

                    // Restored to the forward view direction so the final pick from each chain is
                    // ranked on the same axis.
                    line2 = MyGeometry.CreateLineUnbound(view.Document, XYZ.Zero, view.ViewDirection);

                    if (t != null)
                    {
                        line2 = MyGeometry.CreateLineUnbound(view.Document, t.Inverse.OfPoint(XYZ.Zero), t.Inverse.OfVector(view.ViewDirection));
                    }

                    // theEdge2 is the furthest of the forward chain and theEdge the furthest of
                    // the reversed chain, both ranked along the forward test line.
                    theEdge2 = GetMostDistantEdge(view.Document, filteredEdges, vec, vecV, vecZ, line2);
                    theEdge = GetMostDistantEdge(view.Document, filteredEdges2, vec, vecV, vecZ, line2);

                    vec = view.RightDirection;

                    if (t != null)
                    {
                        vec = t.Inverse.OfVector(vec);
                    }
                }//<-end if (assemblyVertical == ViewTypeAbstarct.Y_Axis)
                else
                {
                    // Other views: theEdge is furthest along up and theEdge2 furthest along down,
                    // the second search starting from a point on the first test line.
                    theEdge = GetMostDistantEdge(view.Document, edges, vec, vecV, vecZ, line2);
                    line2 = MyGeometry.CreateLineUnbound(view.Document, line2.Evaluate(1d, false), vec.Negate());
                    theEdge2 = GetMostDistantEdge(view.Document, edges, vec.Negate(), vecV, vecZ, line2);

                }


                // pushVecFinal offsets each line from its edge midpoint; pushVecFinal2 is the
                // direction in which the dimension line runs.
                XYZ pushVecFinal = view.UpDirection,
                    pushVecFinal2 = view.RightDirection;

                if (assemblyVertical == ViewTypeAbstarct.Y_Axis)
                {
                    pushVecFinal = view.RightDirection;
                    pushVecFinal2 = view.UpDirection;
                }

                // Both edges are needed; with only one, no dimension is made.
                if (theEdge != (Edge)null && theEdge2 != (Edge)null)
                {
                    Autodesk.Revit.DB.XYZ p = MyGeometry.GetMiddlePointOfCurve(theEdge.AsCurve());
                    Autodesk.Revit.DB.XYZ p2 = MyGeometry.GetMiddlePointOfCurve(theEdge2.AsCurve());

                    // Midpoints are in geometry space; t maps them into the model so the lines are
                    // placed on the element.
                    if (t != null)
                    {
                        p = t.OfPoint(p);
                        p2 = t.OfPoint(p2);
                    }

                    // The two lines are pushed in opposite directions, so each dimension sits
                    // outside its own edge.
                    Autodesk.Revit.DB.XYZ dimVec = pushVecFinal;
                    Autodesk.Revit.DB.XYZ dimVec2 = pushVecFinal.Negate();

                    ReferenceArray ra = new ReferenceArray();
                    // The edge's two endpoint references, so the dimension measures that edge's
                    // length.
                    ra.Append(theEdge.get_EndPointReference(0));
                    ra.Append(theEdge.get_EndPointReference(1));

                    //Shift dimension line
                    double distToPush = dci.GetDimensionDistanceFromFrame(view.Document, dt, view, line, ra);
                    // The incoming line only serves the offset query; it is then replaced, and
                    // through ref the caller ends up with the last line built here.
                    line = MyGeometry.CreateLineUnbound(doc, p + (dimVec * distToPush), pushVecFinal2);

                    Dimension newDimEdge = null;

                    if (dt == null)
                        newDimEdge = doc.Create.NewDimension(view, line, ra);
                    else
                        newDimEdge = doc.Create.NewDimension(view, line, ra, dt);

                    if (newDimEdge != null)
                        dimensionsByEdges.Add(newDimEdge);

                    // The second dimension reuses the same offset instead of querying the config
                    // again.
                    ra = new ReferenceArray();
                    ra.Append(theEdge2.get_EndPointReference(0));
                    ra.Append(theEdge2.get_EndPointReference(1));

                    //Shift dimension line
                    line = MyGeometry.CreateLineUnbound(doc, p2 + (dimVec2 * distToPush), pushVecFinal2);

                    Dimension newDimEdg2 = null;

                    if (dt == null)
                        newDimEdg2 = doc.Create.NewDimension(view, line, ra);
                    else
                        newDimEdg2 = doc.Create.NewDimension(view, line, ra, dt);

                    if (newDimEdg2 != null)
                        dimensionsByEdges.Add(newDimEdg2);


                }//<-end if (theEdge != (Edge)null && theEdge2 != (Edge)null)
            }//<-end if(edges != null)

            return dimensionsByEdges;
        }

        /// <summary>
        /// Walks the edges and keeps the one whose midpoint projects furthest along tstLine. The
        /// first edge with a reference is taken unconditionally; a later one replaces it only if
        /// its direction crossed with crossWith matches crossWitZResult on either side, and the
        /// vector GetVector gives between the kept projection and its own matches tstLine's
        /// direction or has zero length. Returns null for null edges, an empty list or an
        /// exception.
        /// </summary>
        private static Edge GetMostDistantEdge(Document doc, List<Edge> edges, XYZ vec, XYZ crossWitZResult, XYZ crossWith, Line tstLine)
        {
            try
            {

                Edge theEdge = null;
                XYZ pP = null;

                if (edges != null)
                {
                    foreach (Edge item in edges)
                    {
                        // Edges without a reference cannot carry a dimension and are skipped.
                        if (item != null && item.Reference != null)
                        {
                            Curve tmpCurve = item.AsCurve();

                            XYZ vec1 = MyGeometry.GetVectorOfCurve(tmpCurve);
                            // Orientation test value: the edge direction crossed with crossWith,
                            // compared with crossWitZResult below.
                            var crossVec1 = vec1.CrossProduct(crossWith);


                            XYZ vecM = MyGeometry.GetMiddlePointOfCurve(tmpCurve);
                            // Projecting the midpoint onto tstLine gives the edge's position along
                            // the search axis.
                            XYZ vecMProjected = MyGeometry.GetPointProjected(tstLine, vecM);


                            if (theEdge == (Edge)null)
                            {
                                theEdge = item;
                                pP = vecMProjected;
                            }
                            else
                            {
                                XYZ dir = MyGeometry.GetVector(pP, vecMProjected);

                                if (MyGeometry.IsVectorsEqualAnySide(crossVec1, crossWitZResult))
                                {
                                    // A zero-length vector means the same projected position; the
                                    // later edge then wins.
                                    if (dir.IsAlmostEqualTo(tstLine.Direction)    ||
                                        dir.IsZeroLength())
                                    {
                                        theEdge = item;
                                        pP = vecMProjected;
                                    }
                                }
                            }
                        }
                    }

                    return theEdge;
                }
            }
            catch
            { }

            return null;
        }

        /// <summary>
        /// Same walk as GetMostDistantEdge, but records every edge that becomes the kept one,
        /// beginning with the first referenced edge. The result is that chain in visiting order, so
        /// its last item is the edge GetMostDistantEdge would return for the same inputs. On an
        /// exception the edges gathered so far are returned.
        /// </summary>
        private static List<Edge> GetMostDistantEdges(Document doc, List<Edge> edges, XYZ vec, XYZ crossWitZResult, XYZ crossWith, Line tstLine)
        {
            var retVal = new List<Edge>();

            try
            {

                Edge theEdge = null;
                XYZ pP = null;

                if (edges != null)
                {
                    foreach (Edge item in edges)
                    {
                        if (item != null && item.Reference != null)
                        {
                            Curve tmpCurve = item.AsCurve();

                            XYZ vec1 = MyGeometry.GetVectorOfCurve(tmpCurve);
                            var crossVec1 = vec1.CrossProduct(crossWith);


                            XYZ vecM = MyGeometry.GetMiddlePointOfCurve(tmpCurve);
                            XYZ vecMProjected = MyGeometry.GetPointProjected(tstLine, vecM);


                            if (theEdge == (Edge)null)
                            {
                                theEdge = item;
                                pP = vecMProjected;
                                // The first referenced edge opens the chain regardless of its
                                // orientation.
                                retVal.Add(theEdge);
                            }
                            else
                            {
                                XYZ dir = MyGeometry.GetVector(pP, vecMProjected);

                                if (MyGeometry.IsVectorsEqualAnySide(crossVec1, crossWitZResult))
                                {
                                    if (dir.IsAlmostEqualTo(tstLine.Direction) ||
                                        dir.IsZeroLength())
                                    {
                                        theEdge = item;
                                        pP = vecMProjected;

                                        retVal.Add(theEdge);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            { }

            return retVal;
        }

        /// <summary>
        /// Searches the "most distnat" edge by given "vector"
        /// </summary>
        private static Reference GetMostDistantEdge(Document doc, Face face, XYZ vec, Autodesk.Revit.DB.Transform t = null)
        {
            // Face-level variant with no orientation check: midpoints, mapped with t when given,
            // are projected onto a line through the world origin along vec, and an edge replaces
            // the kept one when the vector between their projections matches vec. If the face has
            // no edges, reading the kept edge's reference fails, and like any exception or a null
            // edge list this returns the face's own reference.
            try
            {
                var edges = MyGeometry.GetEdges(face);

                Edge theEdge = null;
                XYZ pP = null;


                if (edges != null)
                {
                     Line line = MyGeometry.CreateLineUnbound(doc, XYZ.Zero, vec);

                    foreach (Edge item in edges)
                    {
                        if (item != null && item.Reference != null)
                        {
                            Curve tmpCurve = item.AsCurve();

                            XYZ vecM = MyGeometry.GetMiddlePointOfCurve(tmpCurve);

                            if (t != null)
                                vecM = t.OfPoint(vecM);

                            XYZ vecMProjected = MyGeometry.GetPointProjected(line, vecM);


                            if (theEdge == (Edge)null)
                            {
                                theEdge = item;
                                pP = vecMProjected;
                            }
                            else
                            {
                                XYZ dir = MyGeometry.GetVector(pP, vecMProjected);

                                // There is no zero-length case here, so an edge at the same
                                // projected position as the kept one does not replace it.
                                if (dir.IsAlmostEqualTo(vec))
                                {
                                    theEdge = item;
                                    pP = vecMProjected;
                                }
                            }

                        }
                    }

                    return theEdge.Reference;
                }
            }
            catch
            { }

            return face.Reference;
        }

        /// <summary>
        /// Dimensions the element along its location line in a section view, with the line pushed
        /// up along world Z from the edge highest along view.UpDirection. Cast-in structural
        /// framing goes into one chained dimension with the extremes; each outer inner face gets
        /// its own dimension and the remaining inner faces share one chained dimension. There is no
        /// try/catch, so exceptions reach the caller.
        /// </summary>
        void CreateDetailSectionDimensionsWidth(ViewSection view, List<Element> elements, Element element, FrameDimensionConfigItem dci)
        {
            Dimension newDimS2 = null;

            List<Dimension> createdDimensions = new List<Dimension>();

            Transform t = null;

            List<Face> allFaces = MyGeometry.GetFacesAll(element, out t);

            // The measured direction is the element's own axis rather than a view direction, so
            // the faces found are those whose normals run along that axis.
            XYZ searchDirection = MyGeometry.GetVectorOfElementLocationLine(element);

            XYZ searchDirectionNegate = searchDirection.Negate();

            if (t != null)
            {
                searchDirection = t.Inverse.OfVector(searchDirection);
                searchDirectionNegate = t.Inverse.OfVector(searchDirectionNegate);
            }

            List<PlanarFace> allFacesByDirection = allFaces.Where(face => face is PlanarFace)
                                                           .Select(face => new { face = face, plannarFace = face as PlanarFace })
                                                           .Where(x => x.plannarFace.Normal.IsAlmostEqualTo(searchDirection) ||
                                                                       x.plannarFace.Normal.IsAlmostEqualTo(searchDirectionNegate))
                                                           .Select(a => a.plannarFace)
                                                           .ToList();
            allFacesByDirection = OrderFacesByDirection(element.Document, allFacesByDirection, searchDirection);


            //neiskiriame paviršių ARBA fiksuoto modelio pagal Materialą
            //pabandysime išskirti pagal butent fiksuoto modelio Materialą

            allFacesByDirection = FilterOutByMaterial(element, allFacesByDirection);


            DimensionType dt = dci.GetDimensionType(view.Document);

            Curve xy = MyGeometry.GetLocationCurveCurve(element);
            MyGeometry.GetMiddlePointOfCurve(xy);
            XYZ startP = xy.get_EndPoint(0);
            XYZ endP = xy.get_EndPoint(1);

            // World Z is the push direction for both the dimension line and
            // ShiftDimensionsInPlace.
            XYZ vec = XYZ.BasisZ;

            Line line = MyGeometry.CreateLineUnbound(element.Document, startP + (vec * dci.DistanceFromFrame), view.RightDirection);
            //Create bottom dimension
            if (allFacesByDirection.Count > 0)
            {
                ReferenceArray ra = new ReferenceArray();
                ra.Append(allFacesByDirection.First().Reference);
                ra.Append(allFacesByDirection.Last().Reference);


                //Shift dimension line
                var distToPush = dci.GetDimensionDistanceFromFrame(view.Document, dt, view, line, ra);
                // Starts from the edge furthest along view.UpDirection; startP is used if none is
                // found.
                var pointToPushFrom = GetPointToPushDimensionLineFrom(view, t, allFaces, view.UpDirection, startP);
                line = MyGeometry.CreateLineUnbound(element.Document, pointToPushFrom + (vec * (distToPush)), view.RightDirection);

                Dimension newDimS1 = null;
                if (dt == null)
                    newDimS1 = element.Document.Create.NewDimension(view, line, ra);
                else
                    newDimS1 = element.Document.Create.NewDimension(view, line, ra, dt);

                if (newDimS1 != null)
                    createdDimensions.Add(newDimS1);


                // [0] - is the first and last element
                var remainingOuterFaces = allFacesByDirection.GetRange(1, Math.Max(0, allFacesByDirection.Count - 2));

                remainingOuterFaces = remainingOuterFaces.OrderBy(x => x.Origin.DistanceTo(startP)).ToList();


                var castInElements = elements.FindAll(x => x.Category != null                                             &&
                                                           x.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFraming &&
                                                           x.Id       != element.Id);

                // The last two arguments ask for cylindrical-edge references when no perpendicular
                // line is found and for one chained dimension over all cast-ins. Cast-in
                // dimensions are added before the inner-face ones, which fixes their stacking
                // order.
                var castInDimensionsS0 = CastInDimensionWidth(view, element, ref t,
                                                              searchDirection, allFacesByDirection, line, dt,
                                                              startP, endP, ref castInElements, ra, true, true);

                if (castInDimensionsS0 != null)
                    createdDimensions.AddRange(castInDimensionsS0);


                //Create middle dimensions
                List<PlanarFace> outerFaces = new List<PlanarFace>();
                List<PlanarFace> notOuterFaces = new List<PlanarFace>();
                // Unlike the height variant, faces are split by IsFaceOutterFace directly and no
                // near-half filtering is applied.
                GetElementsOutterFaces(element, remainingOuterFaces, t, out outerFaces, out notOuterFaces);



                // Each outer face gets its own three-reference dimension against the extremes.
                foreach (var who in outerFaces)
                {
                    ReferenceArray ra2 = new ReferenceArray();
                    ra2.Append(ra[0]);
                    ra2.Append(ra[1]);
                    ra2.Append(who.Reference);

                    Dimension newDimS = null;

                    if (dt == null)
                        newDimS = element.Document.Create.NewDimension(view, line, ra2);
                    else
                        newDimS = element.Document.Create.NewDimension(view, line, ra2, dt);

                    if (newDimS != null)
                        createdDimensions.Add(newDimS);
                }




                // All remaining inner faces share one chained dimension, made only when at least
                // one exists.
                if (notOuterFaces.Count > 0)
                {
                    var ra2 = new ReferenceArray();
                    ra2.Append(ra[0]);
                    ra2.Append(ra[1]);

                    foreach (var who in notOuterFaces)
                    {
                        ra2.Append(who.Reference);
                    }

                    Dimension newDimOut2 = null;

                    if (dt == null)
                        newDimOut2 = element.Document.Create.NewDimension(view, line, ra2);
                    else
                        newDimOut2 = element.Document.Create.NewDimension(view, line, ra2, dt);

                    if (newDimOut2 != null)
                        createdDimensions.Add(newDimOut2);
                }
            }//<-end if (allFacesByDirection.Count > 0) //Has faces
            else
            {
                // Edge-based branch; its dimensions are not collected for shifting.
                CreateDimensionsByEdges(view, dci, t, allFaces, dt, startP, vec, ref line);
            }

            if (createdDimensions.Count > 0)
            {
                ShiftDimensionsInPlace(createdDimensions, dci, vec, view);
            }
        }

        /// <summary>
        /// Takes faces provided in "faces" param and put them into two separated collections by direction to element middle point.
        /// </summary>
        /// <returns>Returns oly outter faces for convenience and backward compatibility</returns>
        private List<PlanarFace> GetElementsOutterFaces(Element element, List<PlanarFace> faces, Transform t, out List<PlanarFace> outterFaces, out List<PlanarFace> notOuterFaces)
        {
            // Both out lists are new on every call; on an exception they hold the faces split so
            // far. The return value is the same list object as outterFaces.
            outterFaces = new List<PlanarFace>();
            notOuterFaces = new List<PlanarFace>();

            try
            {
                if (faces != null && faces.Count > 0)
                {
                    foreach (var who in faces)
                    {
                        if (IsFaceOutterFace(element, who, t))
                        { outterFaces.Add(who); }
                        else
                        { notOuterFaces.Add(who); }
                    }
                }
            }
            catch
            {
            }

            return outterFaces;
        }

        #region Element Shape info

        /// <summary>
        /// Methods attempts to solve an issue based on knowledge from ElementShape example available on developer.autodesk.com webpage
        /// that there is not a way to get face planar property outer or inner one, when the shape of some element is selected.
        /// Only usable when a user has not morphed the element by adding deviding lines into. This is a element without 
        /// any morphing tools attached into and just the basic width, lenght, height parameters are set. Good for columns, beams
        /// </summary>
        public static bool IsFaceOutterFace(Autodesk.Revit.DB.Element element, PlanarFace pf, Transform t = null)
        {
            // Casts a line through the face origin along its normal and counts where it meets the
            // element using MyGeometry.FindIntersectionsMethod. One hit or none counts as outer;
            // two or more count as inner, and an exception also yields false.
            try
            {
                var line = MyGeometry.CreateLineUnbound(element.Document, pf.Origin, pf.Normal);
                var xPoints = MyGeometry.FindIntersectionsMethod(line, element);

                if (xPoints.Count <= 1)
                { return true; }
            }
            catch
            {

            }

            return false;
        }

        /// <summary>
        /// Same split as GetElementsOutterFaces, but decided by IsAllNeighbourFacesOutter, which is
        /// called without a transform. Returns the outer list, the same object also given through
        /// the out parameter.
        /// </summary>
        private List<PlanarFace> GetElementsShapeFacesXX(Element element, List<PlanarFace> faces, Transform t, out List<PlanarFace> outterFaces, out List<PlanarFace> notOuterFaces)
        {
            outterFaces = new List<PlanarFace>();
            notOuterFaces = new List<PlanarFace>();

            try
            {
                if (faces != null && faces.Count > 0)
                {
                    foreach (var who in faces)
                    {
                        if (IsAllNeighbourFacesOutter(element, who))
                        {
                            outterFaces.Add(who);
                        }
                        else
                        { notOuterFaces.Add(who); }
                    }
                }
            }
            catch
            {
            }

            return outterFaces;
        }

        /// <summary>
        /// Introduced because assembly drawings dimensions were not generated by the correct faces of a section view
        /// </summary>
        public static bool IsAllNeighbourFacesOutter(Autodesk.Revit.DB.Element element, PlanarFace pf, Transform t = null)
        {
            // Takes pf's longest edge loop and runs one pass of the outer loop, returning at its
            // end. For every edge of the loop and each of its two sides, if a neighbouring face
            // exists and pf fails IsFaceOutterFace, the result is false; otherwise true. An empty
            // loop or an exception gives false.
            try
            {
                //Faces of the contour
                var pfEdgeArray = MyGeometry.GetLongestEdgeLoop(pf.EdgeLoops);

                foreach (Autodesk.Revit.DB.Edge edge in pfEdgeArray)
                {
                    // can check each edge of the face boundary.
                    foreach (Autodesk.Revit.DB.Edge ed in pfEdgeArray)
                    {
                        for (int inx = 0; inx < 2; inx++)
                        {
                            // get neighbour faces of the edges from hostCloneFace
                            Autodesk.Revit.DB.Face fa = ed.get_Face(inx) as Autodesk.Revit.DB.Face;

                            // fa only gates the test; IsFaceOutterFace is evaluated for pf with t.
                            if (fa != null && !IsFaceOutterFace(element, pf, t))
                            {
                                return false;
                            }
                        }
                    }

                    // Returning here ends the method after the first edge of the outer loop.
                    return true;
                }
            }
            catch
            {

            }

            return false;
        }

        #endregion

        /// <summary>
        /// Dimensions the element along its axis in an elevation, with the line above the element
        /// along view.UpDirection and running along the axis. Besides the overall dimension, each
        /// cast-in structural framing element gets its own three-reference dimension, using a
        /// cylindrical edge when no perpendicular line is found. Inner faces are not dimensioned
        /// here, and there is no try/catch.
        /// </summary>
        void CreateElevationTopDimensionsWidth(ViewSection view, List<Element> elements, Element element, FrameDimensionConfigItem dci)
        {
            Transform t = null;

            List<Face> allFaces = MyGeometry.GetFacesAll(element, out t);

            XYZ searchDirection = MyGeometry.GetVectorOfElementLocationLine(element);
            XYZ searchDirectionNegate = searchDirection.Negate();

            if (t != null)
            {
                searchDirection = t.Inverse.OfVector(searchDirection);
                searchDirectionNegate = t.Inverse.OfVector(searchDirectionNegate);
            }

            List<PlanarFace> allFacesByDirection = allFaces.Where(face => face is PlanarFace)
                                                           .Select(face => new { face = face, plannarFace = face as PlanarFace })
                                                           .Where(x => x.plannarFace.Normal.IsAlmostEqualTo(searchDirection) ||
                                                                       x.plannarFace.Normal.IsAlmostEqualTo(searchDirectionNegate))
                                                           .Select(a => a.plannarFace)
                                                           .ToList();
            allFacesByDirection = OrderFacesByDirection(element.Document, allFacesByDirection, searchDirection);


            allFacesByDirection = FilterOutByMaterial(element, allFacesByDirection);

            //Create bottom dimension
            if (allFacesByDirection.Count > 0)
            {
                List<Dimension> createdDimensions = new List<Dimension>();

                // Looked up only when there is something to dimension; null selects the
                // NewDimension overloads without a type.
                DimensionType dt = dci.GetDimensionType(view.Document);

                ReferenceArray ra = new ReferenceArray();
                ra.Append(allFacesByDirection.First().Reference);
                ra.Append(allFacesByDirection.Last().Reference);

                Curve xy = MyGeometry.GetLocationCurveCurve(element);

                MyGeometry.GetMiddlePointOfCurve(xy);

                XYZ startP = xy.get_EndPoint(0);
                XYZ endP = xy.get_EndPoint(1);
                XYZ vec = view.UpDirection;
                // The line runs along searchDirection, which is in geometry space when t is set;
                // this position only serves the offset query.
                Line line = MyGeometry.CreateLineUnbound(element.Document, startP + (vec * dci.DistanceFromFrame), searchDirection);

                //Shift dimension line
                var distToPush = dci.GetDimensionDistanceFromFrame(view.Document, dt, view, line, ra);
                // The final line is offset from startP straight along view.UpDirection by the
                // configured distance plus 0.5 internal units.
                line = MyGeometry.CreateLineUnbound(element.Document, startP + (view.UpDirection * (distToPush + 0.5)), searchDirection);


                Dimension newDimSs = null;

                if (dt == null)
                    newDimSs = element.Document.Create.NewDimension(view, line, ra);
                else
                    newDimSs = element.Document.Create.NewDimension(view, line, ra, dt);

                if (newDimSs != null)
                    createdDimensions.Add(newDimSs);


                // With a single face the remaining range is empty.
                var remainingOuterFaces = allFacesByDirection.GetRange(1, Math.Max(0, allFacesByDirection.Count - 2)); // [0] - is the first and last element


                var castInElements = elements.FindAll(x => x.Category != null && 
                                                           x.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFraming &&
                                                           x.Id       != element.Id);

                // Lets CastInDimensionWidth use cylindrical edges; createSingleDimension stays
                // false, so each cast-in is dimensioned separately.
                bool tryToTakeEdgeReference = true;

                List<Dimension> castInDimensions = CastInDimensionWidth(view, element, ref t, 
                                                                        searchDirection, allFacesByDirection, line, dt, 
                                                                        startP, endP, ref castInElements, 
                                                                        ra, tryToTakeEdgeReference);

                if (castInDimensions != null)
                    createdDimensions.AddRange(castInDimensions);


                // Stacks along view.UpDirection in creation order: the overall dimension first,
                // then the cast-ins.
                ShiftDimensionsInPlace(createdDimensions, dci, vec, view);
            }
        }

        /// <summary>
        /// Goes through the list from its end towards its start, passing each adjacent pair
        /// (previous, current) to ShiftDimensions.ChangeDimensionOffsetFromAnotherDimension with
        /// the push vector, a zero argument, the view scale and the view direction. With three
        /// dimensions the pairs are (1,2) then (0,1). Fewer than two dimensions means no call, and
        /// an exception stops the remaining pairs.
        /// </summary>
        private void ShiftDimensionsInPlace(List<Dimension> createdDimensions, FrameDimensionConfigItem dci, XYZ pushVec, View view)
        {
            try
            {
                if (createdDimensions.Count > 1)
                {
                    //this is for shifting dimensions located on the same plane next to each other
                    for (int i = createdDimensions.Count - 1; i >= 0; i--)
                    {
                        if (i != 0)
                        {
                            ShiftDimensions.ChangeDimensionOffsetFromAnotherDimension(createdDimensions[i - 1], createdDimensions[i], pushVec, 0, view.Scale, view.ViewDirection);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// location of elements which are casted to section location
        /// </summary>
        private List<Dimension> CastInDimensionHeight(ViewSection view, Element element, ref Transform t,
                                                XYZ searchDirection, List<PlanarFace> allFacesByDirection, Line line, DimensionType dt,
                                                XYZ startP, XYZ endP, ref List<Element> castInElements, ReferenceArray ra = null, bool castInByEdges = false)
        {
            // Returns only the dimensions it created; the caller adds them. castInElements is
            // replaced through ref by a copy sorted by location-point distance to startP with
            // those nearer endP removed, and t is overwritten by each cast-in element's transform.
            // Every dimension uses the caller's line, so all sit on the same line as the host's
            // dimensions.
            List<Dimension> createdDimensions = new List<Dimension>();

            try
            {
                if (castInElements != null && castInElements.Count > 0)
                {
                    castInElements = castInElements.OrderBy(x => MyGeometry.GetLocationPointPoint(x).DistanceTo(startP)).ToList();
                    // Same near-half rule as RemoveFacesCloserToPoint, applied to location points
                    // without any transform; equidistant elements stay.
                    castInElements.RemoveAll(x => MyGeometry.GetLocationPointPoint(x).DistanceTo(startP) > MyGeometry.GetLocationPointPoint(x).DistanceTo(endP));


                    if (castInElements.Count > 0)
                    {
                        XYZ searchDirectionOrg = searchDirection;

                        foreach (var castInElement in castInElements)
                        {
                            // Restored for each element because the edge branch maps it into the
                            // previous element's space.
                            searchDirection = searchDirectionOrg;

                            if (!castInByEdges)
                            {
                                // Face mode: planar faces of the cast-in element facing along the
                                // direction, with t set to that element's transform.
                                List<PlanarFace> allFacesByDirectionOriginsOfCasted = FindPlannarFacesByDirection(castInElement, searchDirection, out t);

                                if (allFacesByDirectionOriginsOfCasted.Count > 0)
                                {
                                    Autodesk.Revit.DB.XYZ lcP = MyGeometry.GetLocationPointPoint(castInElement);

                                    if (t != null)
                                        lcP = t.Inverse.OfPoint(lcP);

                                    // After an ascending sort by distance from the location point,
                                    // LastOrDefault picks the cast-in face furthest from that
                                    // point.
                                    PlanarFace orginFaceFound = allFacesByDirectionOriginsOfCasted.OrderBy(x => x.Project(lcP).Distance).ToList().LastOrDefault();

                                    // Line through the untransformed location point along
                                    // searchDirection; host faces it crosses are candidates for
                                    // the other end of the dimension.
                                    Line castInLine = MyGeometry.CreateLineUnbound(view.Document, MyGeometry.GetLocationPointPoint(castInElement), searchDirection);

                                    // Face.Intersect returning Overlap means the line meets that
                                    // host face.
                                    var elementsInTheNeighbourhood = allFacesByDirection.FindAll(x => x.Intersect(castInLine) == SetComparisonResult.Overlap);

                                    if (elementsInTheNeighbourhood != null && elementsInTheNeighbourhood.Count > 0)
                                    {
                                        // The crossed host face nearest to the location point
                                        // becomes the second reference.
                                        PlanarFace partUpLocationFoundOrg = elementsInTheNeighbourhood.OrderBy(x => x.Project(MyGeometry.GetLocationPointPoint(castInElement)).Distance).ToList().FirstOrDefault();

                                        if (partUpLocationFoundOrg != (PlanarFace)null)
                                        {
                                            // Two-reference dimension from the cast-in face to the
                                            // host face, without the host extremes.
                                            ReferenceArray ra2 = new ReferenceArray();
                                            ra2.Append(orginFaceFound.Reference);
                                            ra2.Append(partUpLocationFoundOrg.Reference);

                                            if (dt == null)
                                            {
                                                var newDim = element.Document.Create.NewDimension(view, line, ra2);
                                                createdDimensions.Add(newDim);
                                            }
                                            else
                                            {
                                                var newDimDt = element.Document.Create.NewDimension(view, line, ra2, dt);
                                                createdDimensions.Add(newDimDt);
                                            }
                                        }//<-end if (partUpLocationFoundOrg != (PlanarFace)null)
                                    }//<-end if (elementsInTheNeighbourhood != null)
                                }//<- if (allFacesByDirectionOriginsOfCasted.Count > 0)
                            }//<-end if (!castInByEdges)
                            else
                            {
                                // In edge mode the cast-in element's own transform replaces t, and
                                // searchDirection is mapped with t for this cast-in element only;
                                // it is set back to the caller's value at the top of each
                                // iteration.
                                List<Autodesk.Revit.DB.Face> allCastedFaces = MyGeometry.GetFacesAll(castInElement, out t);

                                if (t != null)
                                {
                                    searchDirection = t.OfVector(searchDirection);
                                }

                                // Edge mode: cylindrical faces of the cast-in element; only the
                                // first is used.
                                var cylFaces = allCastedFaces.Where(face => face is CylindricalFace)
                                                             .Select(face => new { face = face, cylindricalFace = face as CylindricalFace })
                                                             .Select(a => a.cylindricalFace)
                                                             .ToList();


                                if (cylFaces != null && cylFaces.Count > 0)
                                {
                                    var cylCasted = cylFaces.First();
                                    var cylCastedLocationPoint = MyGeometry.GetLocationPointPoint(castInElement);

                                    if (t != null)
                                    {
                                        cylCastedLocationPoint = t.Inverse.OfPoint(cylCastedLocationPoint);
                                    }


                                    // The location point is mapped into the cast-in geometry's
                                    // space before the edge search.
                                    var longestEdge = GetLongestEdge(cylCasted, cylCastedLocationPoint);


                                    if (longestEdge != (Edge)null)
                                    {
                                        // Three references: the host extremes from ra plus the
                                        // edge, so ra needs at least two references in this mode.
                                        ReferenceArray ra2 = new ReferenceArray();
                                        ra2.Append(ra[0]);
                                        ra2.Append(ra[1]);
                                        ra2.Append(longestEdge.Reference);

                                        if (dt == null)
                                        {
                                            var newDim = element.Document.Create.NewDimension(view, line, ra2);
                                            createdDimensions.Add(newDim);
                                        }
                                        else
                                        {
                                            var newDimDt = element.Document.Create.NewDimension(view, line, ra2, dt);
                                            createdDimensions.Add(newDimDt);
                                        }
                                    }
                                }
                            }
                        }//<-end foreach (var castInElement in castInElements)
                    }//<-end if (castInElements.Count > 0)
                }//<-end if (castInElements != null && castInElements.Count > 0)
            }
            catch
            {
            }

            return createdDimensions;
        }

        /// <summary>
        /// Collects cast-in references across the host axis. Each element uses the first referenced
        /// line of its geometry perpendicular to searchDirection, also checked after mapping with
        /// its inverse transform; failing that, and only with tryToTakeEdgeReference, an edge from
        /// GetLongestEdge. With createSingleDimension all references follow ra[0] and ra[1] in one
        /// chained dimension, otherwise each gets a three-reference dimension. castInElements is
        /// replaced through ref by a sorted copy, but none are removed.
        /// </summary>
        private List<Dimension> CastInDimensionWidth(ViewSection view, Element element, ref Transform t,
                                                     XYZ searchDirection, List<PlanarFace> allFacesByDirection, Line line, DimensionType dt,
                                                     XYZ startP, XYZ endP, ref List<Element> castInElements, ReferenceArray ra,
                                                     bool tryToTakeEdgeReference = false, bool createSingleDimension = false)
        {
            List<Dimension> createdDimensions = new List<Dimension>();

            try
            {
                if (castInElements != null && castInElements.Count > 0)
                {
                    castInElements = castInElements.OrderBy(x => MyGeometry.GetLocationPointPoint(x).DistanceTo(startP)).ToList();

                    if (castInElements.Count > 0)
                    {
                        ReferenceArray rnewArray = new ReferenceArray();

                        // The chained array starts with the host extremes so cast-in positions are
                        // measured from them.
                        if (createSingleDimension)
                        {
                            rnewArray.Append(ra[0]);
                            rnewArray.Append(ra[1]);
                        }


                        XYZ searchDirectionOrg = searchDirection;

                        foreach (var castInElement in castInElements)
                        {
                            searchDirection = searchDirectionOrg;

                            // Lines of the cast-in geometry; t is overwritten with this element's
                            // transform and the caller sees it through ref.
                            List<Line> loc = MyGeometry.GetLinesAll(castInElement, out t);


                            Line locL = null;

                            if (t == null)
                            {
                                locL = loc.Find(x => x.Reference != null &&
                                                   (MyGeometry.IsVectorsPerpendicular(searchDirection, x.Direction)  ||
                                                    MyGeometry.IsVectorsPerpendicular(searchDirection.Negate(), x.Direction)));
                            }
                            else
                            {
                                // Copied into a local because a lambda cannot capture a ref
                                // parameter in C#.
                                Transform tt = t;

                                locL = loc.Find(x => x.Reference != null &&
                                                   (MyGeometry.IsVectorsPerpendicular(searchDirection, x.Direction)          ||
                                                    MyGeometry.IsVectorsPerpendicular(searchDirection.Negate(), x.Direction) ||
                                                    MyGeometry.IsVectorsPerpendicular(searchDirection, tt.Inverse.OfVector(x.Direction)) ||
                                                    MyGeometry.IsVectorsPerpendicular(searchDirection.Negate(), tt.Inverse.OfVector(x.Direction))
                                                    ));

                            }

                            if (locL != (Line)null)
                            {
                                if (!createSingleDimension)
                                {
                                    ReferenceArray ra3 = new ReferenceArray();
                                    ra3.Append(ra[0]);
                                    ra3.Append(ra[1]);
                                    ra3.Append(locL.Reference);

                                    if (dt == null)
                                    {
                                        Dimension newDim = element.Document.Create.NewDimension(view, line, ra3);
                                        createdDimensions.Add(newDim);
                                    }
                                    else
                                    {
                                        Dimension newDimDt = element.Document.Create.NewDimension(view, line, ra3, dt);
                                        createdDimensions.Add(newDimDt);
                                    }
                                }
                                else
                                {
                                    rnewArray.Append(locL.Reference);
                                }
                            }

                            // Edges are tried only when no line matched; with the flag off, such
                            // an element adds nothing.
                            if (tryToTakeEdgeReference && locL == (Line)null)
                            {
                                // Reads the geometry again, this time as faces, replacing t once
                                // more.
                                List<Face> allCastedFaces = MyGeometry.GetFacesAll(castInElement, out t);

                                if (t != null)
                                {
                                    // searchDirection is mapped with t for this cast-in element
                                    // only; it is set back to the caller's value at the top of
                                    // each iteration.
                                    searchDirection = t.OfVector(searchDirection);
                                }

                                var cylFaces = allCastedFaces.Where(face => face is CylindricalFace)
                                                             .Select(face => new { face = face, cylindricalFace = face as CylindricalFace })
                                                             .Select(a => a.cylindricalFace)
                                                             .ToList();


                                if (cylFaces != null && cylFaces.Count > 0)
                                {
                                    // Only the first cylindrical face is searched.
                                    var cylCasted = cylFaces.First();
                                    var cylCastedLocationPoint = MyGeometry.GetLocationPointPoint(castInElement);


                                    if (t != null)
                                    {
                                        cylCastedLocationPoint = t.Inverse.OfPoint(cylCastedLocationPoint);
                                    }

                                    var longestEdge = GetLongestEdge(cylCasted, cylCastedLocationPoint);

                                    if (longestEdge != (Edge)null)
                                    {
                                        if (!createSingleDimension)
                                        {
                                            ReferenceArray ra2 = new ReferenceArray();
                                            ra2.Append(ra[0]);
                                            ra2.Append(ra[1]);
                                            ra2.Append(longestEdge.Reference);

                                            if (dt == null)
                                            {
                                                var newDim = element.Document.Create.NewDimension(view, line, ra2);
                                                createdDimensions.Add(newDim);
                                            }
                                            else
                                            {
                                                var newDimDt = element.Document.Create.NewDimension(view, line, ra2, dt);
                                                createdDimensions.Add(newDimDt);
                                            }
                                        }//<- end if (!createSingleDimension)
                                        else
                                        {
                                            rnewArray.Append(longestEdge.Reference);
                                        }
                                    }//<- end if (longestEdge != (Edge)null)
                                }
                            }
                        }//<-end foreach (var castInElement in castInElements)

                        // A size over 2 means at least one cast-in reference was added; with only
                        // the two extremes no dimension is made, since the overall one already
                        // exists.
                        if (createSingleDimension && rnewArray.Size > 2)
                        {
                            if (dt == null)
                            {
                                var newDim = element.Document.Create.NewDimension(view, line, rnewArray);
                                createdDimensions.Add(newDim);
                            }
                            else
                            {
                                var newDimDt = element.Document.Create.NewDimension(view, line, rnewArray, dt);
                                createdDimensions.Add(newDimDt);
                            }
                        }

                    }
                }
            }
            catch
            {
            }

            return createdDimensions;
        }

        /// <summary>
        /// Picks one referenced edge lying between two cylindrical faces. Edges are ordered by the
        /// distance from each edge's start point, followed along f, to lcP and then by length, and
        /// the last is taken, so the furthest start wins and the longer edge breaks ties. Example:
        /// starts at 0.2, 1.5 and 1.5 with lengths 3, 2 and 4 give the 1.5/4 edge. Returns null
        /// when none qualify or on an exception.
        /// </summary>
        public Edge GetLongestEdge(Autodesk.Revit.DB.Face f, XYZ lcP)
        {
            try
            {
                List<Edge> edges = new List<Edge>();
                foreach (Autodesk.Revit.DB.EdgeArray edgeArray in f.EdgeLoops)
                {
                    foreach (Edge edge in edgeArray)
                    {
                        edges.Add(edge);
                    }
                }

                edges = edges.FindAll(x => x.get_Face(0) is CylindricalFace && x.get_Face(1) is CylindricalFace); //get the ones going along the column head
                edges = edges.FindAll(x => x.Reference != null);                                                  //get the ones which are refarenced

                return edges
                          .OrderBy(x => x.AsCurveFollowingFace(f).get_EndPoint(0).DistanceTo(lcP))
                          .ThenBy(x => x.ApproximateLength)
                          .ToList()
                          .LastOrDefault();
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Face search for another element: its own transform is returned through out, and
        /// searchDirection is mapped with t.OfVector rather than the inverse used for host
        /// directions. Returns an empty list for a null element or on an exception, with t null or
        /// as GetFacesAll left it.
        /// </summary>
        private List<PlanarFace> FindPlannarFacesByDirection(Element element, XYZ searchDirection, out Transform t)
        {
            var retVal = new List<PlanarFace>();

            t = null;

            try
            {
                if (element != null)
                {
                    List<Face> allFaces = MyGeometry.GetFacesAll(element, out t);

                    if (t != null)
                    {
                        searchDirection = t.OfVector(searchDirection);
                    }

                    XYZ searchDirectionNegate = searchDirection.Negate();

                    retVal = allFaces .Where(face => face is PlanarFace)
                                      .Select(face => new { face = face, plannarFace = face as PlanarFace })
                                      .Where(x => x.plannarFace.Normal.IsAlmostEqualTo(searchDirection) ||
                                                  x.plannarFace.Normal.IsAlmostEqualTo(searchDirectionNegate))
                                      .Select(a => a.plannarFace)
                                      .ToList();

                    // Ordered by the mapped direction, so first and last are the extremes along
                    // it.
                    retVal = OrderFacesByDirection(element.Document, retVal, searchDirection);
                }
            }
            catch
            {
            }

            return retVal;
        }

        /// <summary>
        /// To verify the order every plannar face is tested by out of the middle Line test
        /// </summary>
        public List<PlanarFace> OrderFacesByDirection(Document doc, List<PlanarFace> faces, XYZ direction)
        {
            // Sorts by the distance from each origin's projection, on a line through the world
            // origin along direction, to the point at 10000 times direction. Example along +Z:
            // projections at z=2 and z=5 give 9998 and 9995, so the z=5 face comes first. Faces
            // further along the direction lead and those furthest opposite trail, as long as
            // projections stay below that point. On an exception the list keeps its input order.
            try
            {
                 Line tstLine = MyGeometry.CreateLineUnbound(doc, XYZ.Zero, direction);

                XYZ tstP = XYZ.Zero + (direction * 10000);


                faces = faces.OrderBy(x => MyGeometry.GetPointProjected(tstLine, x.Origin).DistanceTo(tstP)).ToList();
            }
            catch
            {
            }

            return faces;
        }
    }

}
