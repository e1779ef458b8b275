/*
 * Places Revit dimensions on the created assembly views (front elevation, detail sections A and B,
 * top elevation) for the first element of the supplied list, which is treated as the main member.
 * CreateDimensions sends each created section view to a per-view routine. Each routine reads the
 * frame dimension configuration, dimensions the member from both location-curve ends and across
 * its width, then applies the configuration's view graphics. Each dimensioning pass gathers planar
 * faces whose normals run along or against a chosen direction, orders them with
 * OrderFacesByDirection, and dimensions the first face to the last. It then adds intermediate
 * faces and the list's other structural framing elements, falls back to edge dimensions when no
 * such faces exist, and spaces the results with ShiftDimensionsInPlace.
 * Document.Create.NewDimension changes the document, so callers need an open transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.MELVOTOR.Revit.UnitUtilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.Dimensions
{
    /// <summary>
    /// Has no fields; every method works only from its arguments and the Revit document reachable
    /// through them.
    /// </summary>
    public class AssemblyDimensionManager
    {
        /// <summary>
        /// Entry point: dimensions up to four assembly views in a fixed order: front elevation,
        /// detail section A, top elevation, then detail section B. A null config does nothing. Any
        /// exception that escapes a per-view routine lands in the empty catch here, so the
        /// remaining views are skipped and the caller gets no signal.
        /// </summary>
        public void CreateDimensions(WorkShop.AssemblyViewConfig assemblyConfig, System.Collections.Generic.List<Autodesk.Revit.DB.Element> elements)
        {
            try
            {
                if (assemblyConfig != null)
                {
                    // The "as ViewSection" casts give null for a view that was not created or is
                    // not a section, and the null checks below then skip that view.
                    var dsA = assemblyConfig.GetViewParameters(WorkShop.AssemblyViewType.DetailSectionA).CreatedView as ViewSection;
                    var dsB = assemblyConfig.GetViewParameters(WorkShop.AssemblyViewType.DetailSectionB).CreatedView as ViewSection;
                    var elevationFront = assemblyConfig.GetViewParameters(WorkShop.AssemblyViewType.ElevationFront).CreatedView as ViewSection;
                    var elevationTop = assemblyConfig.GetViewParameters(WorkShop.AssemblyViewType.ElevationTop).CreatedView as ViewSection;

                    // Front elevation and detail section A go through the same routine, so both
                    // get the same height and width dimensioning.
                    if (elevationFront != null)
                        CreateDetailSectionDimension(elevationFront, assemblyConfig.GetViewParameters(WorkShop.AssemblyViewType.ElevationFront), elements);
                    if (dsA != null)
                        CreateDetailSectionDimension(dsA, assemblyConfig.GetViewParameters(WorkShop.AssemblyViewType.DetailSectionA), elements);
                    if (elevationTop != null)
                        CreateElevationTopDimensions(elevationTop, assemblyConfig.GetViewParameters(WorkShop.AssemblyViewType.ElevationTop), elements);
                    if (dsB != null)
                        CreateDetailSectionDimensionsB(dsB, assemblyConfig.GetViewParameters(WorkShop.AssemblyViewType.DetailSectionB), elements);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs three dimensioning passes on one view, all drawn from the first element of the
        /// list; an empty list leaves that element null, and the inner catches absorb the resulting
        /// errors. The first two calls swap the start and end indices of the location curve, so
        /// each end of the member gets its own set of height dimensions. The width pass follows,
        /// and the view graphics settings are applied last.
        /// </summary>
        public void CreateDetailSectionDimension(ViewSection view, WorkShop.AssemblyViewConfigItem viewConfig,
                                                 System.Collections.Generic.List<Element> elements)
        {
            Element element = elements.FirstOrDefault();

            // Reads the ElevationFront configuration and its Vertical item whatever view is being
            // dimensioned, so every view here shares one dimension type and one offset setting.
            WorkShop.FrameDimensionConfig dimConfig = WorkShop.FrameDimensionConfig.GetConfig(view.Document,
                                                                                              WorkShop.AssemblyViewType
                                                                                                      .ElevationFront);
            WorkShop.FrameDimensionConfigItem dci = dimConfig.GetDimensionParameters(WorkShop.FrameDimensionType.Vertical);
            CreateDetailSectionDimension(view, elements, element, dci, 0, 1);
            CreateDetailSectionDimension(view, elements, element, dci, 1, 0);
            CreateDetailSectionDimensionsWidth(view, elements, element, dci);
            dimConfig.ViewGraphicsConfig.SetView(view);
        }


        /// <summary>
        /// Same sequence as the detail section routine, but uses the B-variant passes: height
        /// dimensions are pushed sideways from the member's outermost edge, and intermediate faces
        /// are grouped into single chain dimensions. The width pass for this view has no catch of
        /// its own, so a failure there ends the whole CreateDimensions pass and skips SetView for
        /// this view.
        /// </summary>
        public void CreateDetailSectionDimensionsB(ViewSection view, WorkShop.AssemblyViewConfigItem viewConfig, System.Collections.Generic.List<Element> elements)
        {
            Element element = elements.FirstOrDefault();

            WorkShop.FrameDimensionConfig dimConfig = WorkShop.FrameDimensionConfig.GetConfig(view.Document,
                                                                                              WorkShop.AssemblyViewType
                                                                                                      .ElevationFront);
            WorkShop.FrameDimensionConfigItem dci = dimConfig.GetDimensionParameters(WorkShop.FrameDimensionType.Vertical);
            CreateDetailSectionDimensionB(view, elements, element, dci, 0, 1);
            CreateDetailSectionDimensionB(view, elements, element, dci, 1, 0);
            CreateDetailSectionDimensionsWidthB(view, elements, element, dci);
            dimConfig.ViewGraphicsConfig.SetView(view);
        }

        /// <summary>
        /// Top elevation: the two height passes run with castInByEdges set. The other framing
        /// members are therefore dimensioned from an edge of one of their cylindrical faces rather
        /// than from parallel planar faces. The width pass is the top-view variant, and it has no
        /// catch of its own.
        /// </summary>
        public void CreateElevationTopDimensions(ViewSection view, WorkShop.AssemblyViewConfigItem viewConfig, System.Collections.Generic.List<Element> elements)
        {
            Element element = elements.FirstOrDefault();

            WorkShop.FrameDimensionConfig dimConfig = WorkShop.FrameDimensionConfig.GetConfig(view.Document,
                                                                                              WorkShop.AssemblyViewType
                                                                                                      .ElevationFront);
            WorkShop.FrameDimensionConfigItem dci = dimConfig.GetDimensionParameters(WorkShop.FrameDimensionType.Vertical);
            CreateDetailSectionDimension(view, elements, element, dci, 0, 1, true);
            CreateDetailSectionDimension(view, elements, element, dci, 1, 0, true);
            CreateElevationTopDimensionsWidth(view, elements, element, dci);
            dimConfig.ViewGraphicsConfig.SetView(view);
        }

        /// <summary>
        /// Builds the height dimensions measured along the view's up direction at one end of the
        /// main member. startPoint and endPoint pick which end of the location curve is the near
        /// end. The routine creates an overall dimension between the extreme faces, a
        /// three-reference dimension for each intermediate face in the near half, and dimensions to
        /// the other framing members. Everything is then spaced by ShiftDimensionsInPlace along the
        /// direction between the curve ends. Any exception abandons the rest of this pass silently.
        /// </summary>
        private void CreateDetailSectionDimension(ViewSection view, System.Collections.Generic.List<Element> elements, Element element,
                                                  WorkShop.FrameDimensionConfigItem dci, int startPoint,
                                                  int endPoint, bool castInByEdges = false)
        {
            try
            {
                System.Collections.Generic.List<Dimension> createdDimensions = new System.Collections.Generic.List<Dimension>();

                Transform t = null;
                // GetFacesAll also reports a transform; when it is non-null, view directions are
                // mapped through its inverse below before they are compared with face normals.
                System.Collections.Generic.List<Face> allFaces = MyGeometry.GetFacesAll(element, out t);

                XYZ searchDirection = view.UpDirection;
                XYZ searchDirectionNegate = searchDirection.Negate();
                if (t != null)
                {
                    searchDirection = t.Inverse.OfVector(searchDirection);
                    searchDirectionNegate = t.Inverse.OfVector(searchDirectionNegate);
                }
                // Keeps only planar faces whose normal is almost equal to the search direction or
                // to its negation. Faces on both sides of the member, pointing up or down,
                // therefore qualify.
                System.Collections.Generic.List<PlanarFace> allFacesByDirection =
                    allFaces.Where(face => face is PlanarFace).Select(face => new {face, plannarFace = face as PlanarFace}).Where(
                        x => x.plannarFace.Normal.IsAlmostEqualTo(searchDirection) ||
                             x.plannarFace.Normal.IsAlmostEqualTo(searchDirectionNegate)
                        ).Select(x => x.plannarFace).ToList();
                // After ordering, the first and last faces are the two extremes along the search
                // direction, and they anchor every dimension built below.
                allFacesByDirection = OrderFacesByDirection(element.Document, allFacesByDirection, searchDirection);
                // When the configuration yields no dimension type, the NewDimension overload
                // without a type is used, which leaves the choice of type to Revit.
                DimensionType dt = dci.GetDimensionType(view.Document);

                Curve locationLine = MyGeometry.GetLocationCurveCurve(element);
                XYZ floorCentr = MyGeometry.GetMiddlePointOfCurve(locationLine);
                // The two indices choose the near end; with 0 and 1 the curve's start is
                // floorStart, and with 1 and 0 the roles swap, so the same code serves both ends.
                XYZ floorStart = locationLine.get_EndPoint(startPoint);
                XYZ floorEnd = locationLine.get_EndPoint(endPoint);
                XYZ vec = MyGeometry.GetVector(floorEnd, floorStart);
                // A trial line through a point offset from floorStart by the configured distance.
                // It exists only so GetDimensionDistanceFromFrame can compute the real offset,
                // after which the line is rebuilt at that offset.
                Line tstDimLine = MyGeometry.CreateLineUnbound(element.Document,
                                                               floorStart + vec * dci.DistanceFromFrame,
                                                               searchDirection);
                if (allFacesByDirection.Count > 0)
                {

                    // The overall dimension uses only the first and last ordered faces. ra is
                    // reused as the base pair for every later dimension and for
                    // CastInDimensionHeight.
                    ReferenceArray ra = new ReferenceArray();
                    ra.Append(allFacesByDirection.First().Reference);
                    ra.Append(allFacesByDirection.Last().Reference);
                    double distanceFromFrame = dci.GetDimensionDistanceFromFrame(view.Document, dt, view, tstDimLine, ra);
                    tstDimLine = MyGeometry.CreateLineUnbound(element.Document,
                                                              floorStart + vec * distanceFromFrame,
                                                              searchDirection);

                    Dimension dimHeight = null;
                    if (dt == null)
                        dimHeight = element.Document.Create.NewDimension(view, tstDimLine, ra);
                    else
                        dimHeight = element.Document.Create.NewDimension(view, tstDimLine, ra, dt);
                    if (dimHeight != null)
                        createdDimensions.Add(dimHeight);

                    // Intermediate faces exclude both extremes, which are already in ra. GetRange
                    // needs at least two faces in the list, and an exception here lands in this
                    // method's catch. The remaining faces are sorted by how far their origin lies
                    // from floorStart.
                    System.Collections.Generic.List<PlanarFace> faces2Cast = allFacesByDirection.GetRange(1, allFacesByDirection.Count-2).
                        OrderBy(x=> x.Origin.DistanceTo(floorStart)).ToList();
                    System.Collections.Generic.List<PlanarFace> outterFaces = new System.Collections.Generic.List<PlanarFace>();
                    System.Collections.Generic.List<PlanarFace> notOuterFaces = new System.Collections.Generic.List<PlanarFace>();
                    // Splits the intermediate faces by whether every face bordering their longest
                    // edge loop counts as outer (see IsAllNeighbourFacesOutter). Both groups are
                    // dimensioned the same way below, outer faces first, and that order carries
                    // through to ShiftDimensionsInPlace.
                    GetElementsShapeFacesXX(element, faces2Cast, t, out outterFaces, out notOuterFaces);
                    // Keeps only faces whose origin is no farther from the near end than from the
                    // far end. For a curve from x=0 to x=10 with start index 0, a face at x=3
                    // stays and one at x=8 goes; the swapped call keeps x=8. A face at exactly x=5
                    // is kept in both calls.
                    outterFaces.RemoveAll(x =>x.Origin.DistanceTo(floorStart)>x.Origin.DistanceTo(floorEnd));

                    // Each intermediate face gets its own dimension, made of the two extreme faces
                    // plus that face, so every feature is measured against the full height rather
                    // than chained.
                    foreach (PlanarFace outterFace in outterFaces)
                    {
                        ReferenceArray ra2 = new ReferenceArray();

                        ra2.Append(ra[0]);
                        ra2.Append(ra[1]);
                        ra2.Append( outterFace.Reference);

                        Dimension dimHeight2 = null;
                        if (dt == null)
                            dimHeight2 = element.Document.Create.NewDimension(view, tstDimLine, ra2);
                        else
                            dimHeight2 = element.Document.Create.NewDimension(view, tstDimLine, ra2, dt);
                        if (dimHeight2 != null)
                            createdDimensions.Add(dimHeight2);
                    }

                    notOuterFaces.RemoveAll(x => x.Origin.DistanceTo(floorStart) > x.Origin.DistanceTo(floorEnd));
                    foreach (PlanarFace outterFace in notOuterFaces)
                    {
                        ReferenceArray ra2 = new ReferenceArray();

                        ra2.Append(ra[0]);
                        ra2.Append(ra[1]);
                        ra2.Append(outterFace.Reference);

                        Dimension dimHeight2 = null;
                        if (dt == null)
                            dimHeight2 = element.Document.Create.NewDimension(view, tstDimLine, ra2);
                        else
                            dimHeight2 = element.Document.Create.NewDimension(view, tstDimLine, ra2, dt);
                        if (dimHeight2 != null)
                            createdDimensions.Add(dimHeight2);
                    }

                    // The list's other members are the elements in structural framing with an id
                    // different from the main element's.
                    List<Element> els = elements.FindAll(x => x.Category != null && x.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFraming && x.Id != element.Id);
                    // t is passed by reference and may be replaced with a member's transform
                    // inside CastInDimensionHeight; nothing after this call reads it.
                    createdDimensions.AddRange(CastInDimensionHeight(view, element, ref t, searchDirection, allFacesByDirection, tstDimLine, dt, floorStart, floorEnd, ref els, ra, castInByEdges));
                }
                else
                {
                    // Used when no planar face is parallel to the up direction; dimensions come
                    // from edge endpoints instead. The returned list is not added to
                    // createdDimensions, so those dimensions are not shifted.
                    CreateDimensionsByEdges(view, dci, t, allFaces, dt, floorStart, view.UpDirection, ref tstDimLine);
                }
                // Spacing is skipped when nothing was created; ShiftDimensionsInPlace itself also
                // does nothing with fewer than two dimensions.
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
        /// B-variant height pass. The dimension line runs along the view's up direction, pushed
        /// sideways, right or left depending on which end is near, from the member's outermost edge
        /// in that direction. All kept intermediate faces go into one chained dimension instead of
        /// one dimension each. Nothing is created when no planar face faces up or down.
        /// </summary>
        private void CreateDetailSectionDimensionB(ViewSection view, System.Collections.Generic.List<Autodesk.Revit.DB.Element> elements, Element element, WorkShop.FrameDimensionConfigItem dci, int startPoint, int endPoint, bool castInByEdges = false)
        {
            try
            {
                Transform t = null;
                System.Collections.Generic.List<Face> allFaces = MyGeometry.GetFacesAll(element, out t);

                XYZ searchDirection = view.UpDirection;
                XYZ searchDirectionNegate = searchDirection.Negate();
                if (t != null)
                {
                    // Here the direction is mapped with the inverse, as in the other routines.
                    searchDirection = t.Inverse.OfVector(searchDirection);
                    searchDirectionNegate = t.Inverse.OfVector(searchDirectionNegate);
                }
                System.Collections.Generic.List<PlanarFace> allFacesByDirection =
                    allFaces.Where(face => face is PlanarFace).Select(face => new { face, plannarFace = face as PlanarFace }).Where(
                        x => x.plannarFace.Normal.IsAlmostEqualTo(searchDirection) ||
                             x.plannarFace.Normal.IsAlmostEqualTo(searchDirectionNegate)
                        ).Select(x => x.plannarFace).ToList();
                allFacesByDirection = OrderFacesByDirection(element.Document, allFacesByDirection, searchDirection);              
                if (allFacesByDirection.Count > 0)
                {
                    System.Collections.Generic.List<Dimension> createdDimensions = new System.Collections.Generic.List<Dimension>();
                    DimensionType dt = dci.GetDimensionType(view.Document);

                    ReferenceArray ra = new ReferenceArray();
                    ra.Append(allFacesByDirection.First().Reference);
                    ra.Append(allFacesByDirection.Last().Reference);

                    Curve locationLine = MyGeometry.GetLocationCurveCurve(element);
                    XYZ floorCentr = MyGeometry.GetMiddlePointOfCurve(locationLine);
                    XYZ floorStart = locationLine.get_EndPoint(startPoint);
                    XYZ floorEnd = locationLine.get_EndPoint(endPoint);

                    // With startPoint 1, meaning the curve's end is the near end, the dimension is
                    // pushed to the left instead of the right, so the two calls from the public
                    // routine place dimensions on opposite sides of the view.
                    XYZ dim_vec = view.RightDirection;
                    if (startPoint == 1)
                    {
                        dim_vec = view.RightDirection.Negate();

                    }

                    // Finds the midpoint of the edge lying farthest along dim_vec and uses it as
                    // the base point for the dimension line. floorStart is used when no edge
                    // qualifies or the search throws.
                    var dim_p = GetPointToPushDimensionLineFrom(view,
                        t, allFaces, dim_vec, floorStart);

                    Line tstDimLine = MyGeometry.CreateLineUnbound(element.Document,
                                                                   dim_p + dim_vec * dci.DistanceFromFrame,
                                                                   view.UpDirection);
                   

                    double distanceFromFrame = dci.GetDimensionDistanceFromFrame(view.Document, dt, view, tstDimLine, ra);
                    // The computed offset is extended by a further 0.5 along dim_vec, so the line
                    // sits beyond the configured distance from the outermost edge.
                    tstDimLine = MyGeometry.CreateLineUnbound(element.Document,
                                                              dim_p + dim_vec * (distanceFromFrame + 0.5),
                                                              view.UpDirection);

                    Dimension dimHeight = null;
                    if (dt == null)
                        dimHeight = element.Document.Create.NewDimension(view, tstDimLine, ra);
                    else
                        dimHeight = element.Document.Create.NewDimension(view, tstDimLine, ra, dt);
                    if (dimHeight != null)
                        createdDimensions.Add(dimHeight);


                    // As in the other passes, the extreme faces are excluded because ra already
                    // holds them; GetRange needs at least two ordered faces.
                    System.Collections.Generic.List<PlanarFace> faces2Cast = allFacesByDirection.GetRange(1,allFacesByDirection.Count-2).ToList();
                       
                    faces2Cast = faces2Cast.OrderBy(
                        x => x.Origin.DistanceTo(floorStart)).ToList();
                    // A face is removed only when it is nearer the curve start than the curve end
                    // and also has exactly one edge loop. Faces in the far half are kept, and so
                    // are near-half faces whose boundary has more than one loop, such as faces
                    // with openings.
                    faces2Cast.RemoveAll(x =>
                       x.Origin.DistanceTo(floorStart) < x.Origin.DistanceTo(floorEnd) && x.EdgeLoops.Size == 1);
                    if (faces2Cast.Count > 0)
                    {
                        Plane viewPlane = new Plane(view.ViewDirection, view.Origin);

                        if (faces2Cast.Count > 0)
                        {

                            // One chained dimension holds both extremes followed by every kept
                            // intermediate face, in order of distance from floorStart. With three
                            // such faces it has five references and therefore four segments.
                            ReferenceArray ral = new ReferenceArray();
                            ral.Append(ra[0]);
                            ral.Append(ra[1]);
                            faces2Cast.ForEach(x=> ral.Append(x.Reference));
                            Dimension dimHeight2 = null;
                            if (dt == null)
                                dimHeight2 = element.Document.Create.NewDimension(view, tstDimLine, ral);
                            else
                                dimHeight2 = element.Document.Create.NewDimension(view, tstDimLine, ral, dt);
                            if (dimHeight2 != null)
                                createdDimensions.Add(dimHeight2);
                        }
                    }

                    // Called even when only the overall dimension exists, in which case
                    // ShiftDimensionsInPlace does nothing.
                    ShiftDimensionsInPlace(createdDimensions, dci, dim_vec, view);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Keeps the faces that the given plane actually cuts. Each face's edges are turned into
        /// lines using transform t, and each line is tested against the plane. The result is empty
        /// when any argument is null or when an exception occurs; faces are kept in their input
        /// order.
        /// </summary>
        private System.Collections.Generic.List<PlanarFace> FilterOutFacesNotIntersectingPlane(
            Document doc, System.Collections.Generic.List<PlanarFace> remainingFaces, Plane tstPlane, Transform t)
        {
            System.Collections.Generic.List<PlanarFace> result = new System.Collections.Generic.List<PlanarFace>();
            try
            {
                if (remainingFaces != null && tstPlane != null && doc != null)
                {
                    foreach (PlanarFace pf in remainingFaces)
                    {
                        System.Collections.Generic.List<Edge> edges = MyGeometry.GetEdges(pf);
                        System.Collections.Generic.List<Line> lines = MyGeometry.GetEdgesAsLines(doc, edges, t);
                        XYZ intersection;
                        if (lines != null)
                        {
                            foreach (Line line in lines)
                            {
                                // LinePlaneIntersection returning null means the line does not
                                // meet the plane, and the next edge is tried.
                                intersection = MyGeometry.LinePlaneIntersection(tstPlane, line);
                                if (intersection != null)
                                {
                                    // The face is kept at the first edge where the vectors from
                                    // the two endpoints to the intersection, as
                                    // MyGeometry.GetVector builds them, are not almost equal. When
                                    // those vectors are directions, they oppose for a crossing
                                    // between the endpoints and agree for one beyond an end.
                                    if (!MyGeometry.GetVector(line.get_EndPoint(0), intersection).IsAlmostEqualTo(
                                        MyGeometry.GetVector(line.get_EndPoint(1), intersection)))
                                    {
                                        result.Add(pf);
                                        break;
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
            return result;
        }

        /// <summary>
        /// Returns the midpoint, in model coordinates, of the edge lying farthest along
        /// findEdgeDirrection among the edges that pass GetMostDistantEdge's direction test.
        /// defaultValue is returned when there are no edges, no edge qualifies, or an exception
        /// occurs.
        /// </summary>
        private static XYZ GetPointToPushDimensionLineFrom(ViewSection view,
                                                           Transform t,
                                                           System.Collections.Generic.List<Face> allFaces,
                                                           XYZ findEdgeDirrection, XYZ defaultValue)
        {
            try
            {
                // All edges of all faces are searched, so the chosen edge can come from any face,
                // not only from the faces used for the dimension references.
                System.Collections.Generic.List<Edge> edges = MyGeometry.GetEdges(allFaces);
                if (edges != null)
                {
                    Line tstDimLine = MyGeometry.CreateLineUnbound(view.Document, XYZ.Zero, findEdgeDirrection);
                    // GetMostDistantEdge lets an edge replace the current candidate only when its
                    // direction crossed with crsWithCrsBase (the Z axis) is parallel, with either
                    // sign, to crsWithCrs (the view direction). Edges failing that test never
                    // displace the first edge found.
                    XYZ crsWith = findEdgeDirrection;
                    XYZ crsWithCrs = view.ViewDirection;
                    XYZ crsWithCrsBase = XYZ.BasisZ;

                    if (t != null)
                    {
                        // The comparison directions and the probe line are all mapped into
                        // geometry space, the space that GetMostDistantEdge projects into.
                        crsWith = t.Inverse.OfVector(crsWith);
                        crsWithCrs = t.Inverse.OfVector(crsWithCrs);
                        crsWithCrsBase = t.Inverse.OfVector(crsWithCrsBase);
                        tstDimLine = MyGeometry.CreateLineUnbound(view.Document, t.Inverse.OfPoint(XYZ.Zero),
                                                                  t.Inverse.OfVector(findEdgeDirrection));
                    }
                    // The probe line passes through the origin. Only the order of projected points
                    // along it matters, not their absolute position.
                    Edge mostDistantEdge = GetMostDistantEdge(view.Document, edges, crsWith, crsWithCrs, crsWithCrsBase,
                                                              tstDimLine);

                    if (mostDistantEdge != null)
                    {
                        XYZ midPoint = MyGeometry.GetMiddlePointOfCurve(mostDistantEdge.AsCurve());
                        if (t != null)
                        {
                            // The edge geometry is in the transformed space, so its midpoint is
                            // mapped back with t before it is used as a model-space point for the
                            // dimension line.
                            midPoint = t.OfPoint(midPoint);
                        }
                        return midPoint;
                    }
                }
            }
            catch
            {
            }
            return defaultValue;
        }

        /// <summary>
        /// Width pass for detail section B. It measures along the view's right direction, between
        /// faces whose normals run along or against it, with the line pushed upward along Z from
        /// the member's highest qualifying edge. Kept intermediate faces that the view plane cuts
        /// are chained into one dimension. There is no catch here, so exceptions propagate to
        /// CreateDimensions.
        /// </summary>
        private void CreateDetailSectionDimensionsWidthB(
            ViewSection view, System.Collections.Generic.List<Autodesk.Revit.DB.Element> elements, Element element, WorkShop.FrameDimensionConfigItem dci)
        {
            Dimension dimWidth = null;
            System.Collections.Generic.List<Dimension> createdDimensions = new System.Collections.Generic.List<Dimension>();

            Transform t = null;
            System.Collections.Generic.List<Face> allFaces = MyGeometry.GetFacesAll(element, out t);

            // The search direction is the view's right direction mapped into geometry space, while
            // the dimension line itself keeps the unmapped view direction.
            XYZ searchDirection = view.RightDirection;
            XYZ searchDirectionNegate = searchDirection.Negate();
            if (t != null)
            {
                searchDirection = t.Inverse.OfVector(searchDirection);
                searchDirectionNegate = t.Inverse.OfVector(searchDirectionNegate);
            }
            System.Collections.Generic.List<PlanarFace> allFacesByDirection =
                   allFaces.Where(face => face is PlanarFace).Select(face => new { face, plannarFace = face as PlanarFace }).Where(
                       x => x.plannarFace.Normal.IsAlmostEqualTo(searchDirection) ||
                            x.plannarFace.Normal.IsAlmostEqualTo(searchDirectionNegate)
                       ).Select(x => x.plannarFace).ToList();
            allFacesByDirection = OrderFacesByDirection(element.Document, allFacesByDirection, searchDirection);

            DimensionType dt = dci.GetDimensionType(view.Document);

            Curve locationLine = MyGeometry.GetLocationCurveCurve(element);
            XYZ floorCentr = MyGeometry.GetMiddlePointOfCurve(locationLine);
            XYZ floorStart = locationLine.get_EndPoint(0);
            XYZ floorEnd = locationLine.get_EndPoint(1);
            // The push direction is the global Z axis, not the view's up direction, so the width
            // line moves vertically in the model.
            XYZ tstPointFromEdge = XYZ.BasisZ;
            Line tstDimLine = MyGeometry.CreateLineUnbound(element.Document,
                                                           floorStart + tstPointFromEdge * dci.DistanceFromFrame,
                                                           view.RightDirection);

            if (allFacesByDirection.Count > 0)
            {
                ReferenceArray ra = new ReferenceArray();
                ra.Append(allFacesByDirection.First().Reference);
                ra.Append(allFacesByDirection.Last().Reference);
                double distanceFromFrame = dci.GetDimensionDistanceFromFrame(view.Document, dt, view, tstDimLine, ra);
                // The base point is the midpoint of the edge lying farthest along Z, which puts
                // the width dimension above the member; floorStart is used if none is found.
                XYZ dim_p = GetPointToPushDimensionLineFrom(view,
                    t, allFaces, tstPointFromEdge, floorStart);
                tstDimLine = MyGeometry.CreateLineUnbound(element.Document,
                                                          dim_p + tstPointFromEdge * distanceFromFrame,
                                                          view.RightDirection);

                if (dt == null)
                    dimWidth = element.Document.Create.NewDimension(view, tstDimLine, ra);
                else
                    dimWidth = element.Document.Create.NewDimension(view, tstDimLine, ra, dt);
                if (dimWidth != null)
                    createdDimensions.Add(dimWidth);

                System.Collections.Generic.List<PlanarFace> faces2Cast = allFacesByDirection.GetRange(1, Math.Max(0, allFacesByDirection.Count - 2)).
                    OrderBy(x => x.Origin.DistanceTo(floorStart)).ToList();
                // Same removal rule as the B height pass. A face is dropped only when it is nearer
                // the curve start and has a single edge loop.
                faces2Cast.RemoveAll(x =>
                   x.Origin.DistanceTo(floorStart) < x.Origin.DistanceTo(floorEnd) && x.EdgeLoops.Size == 1);
                if (faces2Cast.Count > 0)
                {
                    // The plane has the view direction as its normal and passes through the view
                    // origin, so only intermediate faces that the section plane actually cuts
                    // survive into the chain dimension.
                    Plane viewPlane = new Plane(view.ViewDirection, view.Origin);
                    faces2Cast = FilterOutFacesNotIntersectingPlane(view.Document, faces2Cast, viewPlane, t);

                    if (faces2Cast.Count > 0)
                    {
                        // One chained dimension holds both extremes and every surviving
                        // intermediate face, in order of distance from floorStart.
                        ReferenceArray ral = new ReferenceArray();
                        ral.Append(ra[0]);
                        ral.Append(ra[1]);
                        faces2Cast.ForEach(x => ral.Append(x.Reference));
                        Dimension dimWidth2 = null;
                        if (dt == null)
                            dimWidth2 = element.Document.Create.NewDimension(view, tstDimLine, ral);
                        else
                            dimWidth2 = element.Document.Create.NewDimension(view, tstDimLine, ral, dt);
                        if (dimWidth2 != null)
                            createdDimensions.Add(dimWidth2);
                    }
                }
            }
            else
            {
                // Used when no planar face is parallel to the right direction. The edge-based
                // dimensions are created but not shifted with the others.
                CreateDimensionsByEdges(view, dci, t, allFaces, dt, floorStart, tstPointFromEdge, ref tstDimLine);
            }
            if (createdDimensions.Count > 0)
            {
                // All width dimensions are spaced along Z, the same direction the line was pushed.
                ShiftDimensionsInPlace(createdDimensions, dci, tstPointFromEdge, view);
            }
        }

        /// <summary>
        /// Fallback that creates two dimensions, each between the two endpoints of a single edge:
        /// one at the start side and one at the end side of the member. The view's position decides
        /// the geometry. In the default position the edges are found by probing along the view
        /// direction, and the dimension lines are pushed sideways. Otherwise they are found along
        /// the up direction and pushed up or down. line is updated to the last line created.
        /// </summary>
        private static System.Collections.Generic.List<Dimension> CreateDimensionsByEdges(View view, WorkShop.FrameDimensionConfigItem dci, Transform t,
                                                                                         System.Collections.Generic.List<Face> allFaces, DimensionType dt,
                                                                                         XYZ startP, XYZ pushVec, ref Line line)
        {
            System.Collections.Generic.List<Dimension> result = new System.Collections.Generic.List<Dimension>();
            Document doc = view.Document;
            System.Collections.Generic.List<Edge> edges = MyGeometry.GetEdges(allFaces);
            if (edges != null)
            {
                Line tstLine = MyGeometry.CreateLineUnbound(view.Document, XYZ.Zero, view.UpDirection);
                XYZ searchDirection = view.UpDirection;
                XYZ crossResult = view.ViewDirection;
                // isFirstPosition is true when the assembly view type maps to the default value of
                // ViewTypeAbstarct. That switches both the edge search and the orientation of the
                // dimension lines.
                ViewTypeAbstarct viewPosition = ViewTypeAbstarctUtilities.GetViewPosition(Assembly.AssemblyViewTypeInfo.GetAssemblyViewType(view));
                bool isFirstPosition = viewPosition == default(ViewTypeAbstarct);
                if (isFirstPosition)
                {
                    crossResult = view.RightDirection;
                }
                // Edges qualify for a search when their direction crossed with Z is parallel to
                // crossResult: the right direction in the default position, the view direction
                // otherwise.
                XYZ crossWith = XYZ.BasisZ;
                if (t != null)
                {
                    searchDirection = t.Inverse.OfVector(searchDirection);
                    crossResult = t.Inverse.OfVector(crossResult);
                    crossWith = t.Inverse.OfVector(crossWith);
                    tstLine = MyGeometry.CreateLineUnbound(view.Document, t.Inverse.OfPoint(XYZ.Zero), t.Inverse.OfVector(view.UpDirection));
                }

                Edge startEdge = null;
                Edge endEdge = null;
                // In the default position the search runs along the view direction in two chains.
                // forwardEdges records every edge that became the candidate going forward, and
                // backwardEdges does the same going backward from the point at raw parameter 1 on
                // the probe line.
                if (isFirstPosition)
                {
                    tstLine = MyGeometry.CreateLineUnbound(view.Document, XYZ.Zero, view.ViewDirection);
                    if (t != null)
                    {
                        tstLine = MyGeometry.CreateLineUnbound(view.Document, t.Inverse.OfPoint(XYZ.Zero), t.Inverse.OfVector(view.ViewDirection));
                    }
                    System.Collections.Generic.List<Edge> forwardEdges = GetMostDistantEdges(view.Document, edges, searchDirection, crossResult, crossWith, tstLine);
                    // The backward probe starts at the point at raw parameter 1 on the forward
                    // probe and points the other way. The farthest edge in that direction is
                    // therefore the one nearest the forward start.
                    tstLine = MyGeometry.CreateLineUnbound(view.Document, tstLine.Evaluate(1, false), tstLine.Direction.Negate());
                    System.Collections.Generic.List<Edge> backwardEdges = GetMostDistantEdges(view.Document, edges, searchDirection.Negate(), crossResult, crossWith, tstLine);

                    tstLine = MyGeometry.CreateLineUnbound(view.Document, XYZ.Zero, view.ViewDirection);
                    if (t != null)
                    {
                        tstLine = MyGeometry.CreateLineUnbound(view.Document, t.Inverse.OfPoint(XYZ.Zero), t.Inverse.OfVector(view.ViewDirection));
                    }
                    // The final choice reruns the single-edge search over each chain along the
                    // forward probe. The end edge is the farthest of the forward chain, and the
                    // start edge is the farthest of the backward chain.
                    endEdge = GetMostDistantEdge(view.Document, forwardEdges, searchDirection, crossResult, crossWith, tstLine);
                    startEdge = GetMostDistantEdge(view.Document, backwardEdges, searchDirection, crossResult, crossWith, tstLine);
                }
                else
                {
                    // Outside the default position, the start edge is the one farthest along the
                    // up direction and the end edge the one farthest along the reversed probe,
                    // giving the two extremes vertically.
                    startEdge = GetMostDistantEdge(view.Document, edges, searchDirection, crossResult, crossWith, tstLine);
                    tstLine = MyGeometry.CreateLineUnbound(view.Document, tstLine.Evaluate(1, false), searchDirection.Negate());
                    endEdge = GetMostDistantEdge(view.Document, edges, searchDirection.Negate(), crossResult, crossWith, tstLine);
                }

                // Lines run perpendicular to the push. In the default position they are vertical
                // and pushed right or left; otherwise they are horizontal and pushed up or down.
                XYZ pushDirection = view.UpDirection;
                XYZ lineDirection = view.RightDirection;
                if (isFirstPosition)
                {
                    pushDirection = view.RightDirection;
                    lineDirection = view.UpDirection;
                }

                if (startEdge != null && endEdge != null)
                {
                    XYZ startMidPoint = MyGeometry.GetMiddlePointOfCurve(startEdge.AsCurve());
                    XYZ endMidPoint = MyGeometry.GetMiddlePointOfCurve(endEdge.AsCurve());
                    if (t != null)
                    {
                        startMidPoint = t.OfPoint(startMidPoint);
                        endMidPoint = t.OfPoint(endMidPoint);
                    }
                    XYZ pushForward = pushDirection;
                    XYZ pushBackward = pushDirection.Negate();

                    // A dimension to both endpoint references of one edge measures that edge's
                    // length.
                    ReferenceArray ra = new ReferenceArray();
                    ra.Append(startEdge.get_EndPointReference(0));
                    ra.Append(startEdge.get_EndPointReference(1));
                    // The offset is computed once, from the start edge and the caller's line, and
                    // reused for the end dimension.
                    double distanceFromFrame = dci.GetDimensionDistanceFromFrame(view.Document, dt, view, line, ra);
                    // The start dimension is pushed forward and the end dimension backward by the
                    // same distance, so each sits outside its own edge.
                    line = MyGeometry.CreateLineUnbound(doc, startMidPoint + pushForward * distanceFromFrame, lineDirection);

                    Dimension startDimension = null;
                    if (dt == null)
                        startDimension = doc.Create.NewDimension(view, line, ra);
                    else
                        startDimension = doc.Create.NewDimension(view, line, ra, dt);
                    if (startDimension != null)
                        result.Add(startDimension);

                    ra = new ReferenceArray();
                    ra.Append(endEdge.get_EndPointReference(0));
                    ra.Append(endEdge.get_EndPointReference(1));
                    line = MyGeometry.CreateLineUnbound(doc, endMidPoint + pushBackward * distanceFromFrame, lineDirection);

                    Dimension endDimension = null;
                    if (dt == null)
                        endDimension = doc.Create.NewDimension(view, line, ra);
                    else
                        endDimension = doc.Create.NewDimension(view, line, ra, dt);
                    if (endDimension != null)
                        result.Add(endDimension);
                }
            }
            return result;
        }

        /// <summary>
        /// Walks the edges that have a reference and keeps a running candidate. The first such edge
        /// always becomes the candidate. A later edge replaces it only if its direction crossed
        /// with crossWith is parallel (either sign) to crossWitZResult, and its midpoint projects
        /// onto tstLine at or beyond the current candidate's point along tstLine.Direction. The
        /// result is null when edges is null, empty, or the walk throws.
        /// </summary>
        private static Edge GetMostDistantEdge(Document doc, System.Collections.Generic.List<Edge> edges, XYZ vec,
                                               XYZ crossWitZResult, XYZ crossWith, Line tstLine)
        {
            try
            {
                Edge mostDistantEdge = null;
                XYZ mostDistantPoint = null;
                if (edges != null)
                {
                    foreach (Edge edge in edges)
                    {
                        if (edge != null && edge.Reference != null)
                        {
                            Curve curve = edge.AsCurve();
                            XYZ curveVector = MyGeometry.GetVectorOfCurve(curve);
                            // The cross-product test filters edges by orientation. With crossWith
                            // set to Z, an edge along the view's right direction crosses to a
                            // vector along the view direction.
                            XYZ crossProduct = curveVector.CrossProduct(crossWith);
                            XYZ midPoint = MyGeometry.GetMiddlePointOfCurve(curve);
                            XYZ projectedPoint = MyGeometry.GetPointProjected(tstLine, midPoint);
                            // The first edge is accepted without the orientation test, so it stays
                            // as the result when no later edge passes.
                            if (mostDistantEdge == null)
                            {
                                mostDistantEdge = edge;
                                mostDistantPoint = projectedPoint;
                            }
                            else
                            {
                                XYZ shift = MyGeometry.GetVector(mostDistantPoint, projectedPoint);
                                // A later edge replaces the candidate only when the step from the
                                // current projected point to its own, as MyGeometry.GetVector
                                // builds it, matches the probe direction or has zero length. Ties
                                // therefore go to the later edge.
                                if (MyGeometry.IsVectorsEqualAnySide(crossProduct, crossWitZResult))
                                {
                                    if (shift.IsAlmostEqualTo(tstLine.Direction) || shift.IsZeroLength())
                                    {
                                        mostDistantEdge = edge;
                                        mostDistantPoint = projectedPoint;
                                    }
                                }
                            }
                        }
                    }
                    return mostDistantEdge;
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Uses the same replacement rule as the edge-list overload of GetMostDistantEdge, but
        /// returns every edge that became the candidate, in the order it was accepted. The last
        /// item equals the single-edge result. The list is empty on null input and keeps its
        /// partial contents on exception.
        /// </summary>
        private static System.Collections.Generic.List<Edge> GetMostDistantEdges(Document doc, System.Collections.Generic.List<Edge> edges, XYZ vec,
                                                                                XYZ crossWitZResult, XYZ crossWith, Line tstLine)
        {
            System.Collections.Generic.List<Edge> result = new System.Collections.Generic.List<Edge>();
            try
            {
                Edge mostDistantEdge = null;
                XYZ mostDistantPoint = null;
                if (edges != null)
                {
                    foreach (Edge edge in edges)
                    {
                        if (edge != null && edge.Reference != null)
                        {
                            Curve curve = edge.AsCurve();
                            XYZ curveVector = MyGeometry.GetVectorOfCurve(curve);
                            XYZ crossProduct = curveVector.CrossProduct(crossWith);
                            XYZ midPoint = MyGeometry.GetMiddlePointOfCurve(curve);
                            XYZ projectedPoint = MyGeometry.GetPointProjected(tstLine, midPoint);
                            if (mostDistantEdge == null)
                            {
                                mostDistantEdge = edge;
                                mostDistantPoint = projectedPoint;
                                result.Add(mostDistantEdge);
                            }
                            else
                            {
                                XYZ shift = MyGeometry.GetVector(mostDistantPoint, projectedPoint);
                                if (MyGeometry.IsVectorsEqualAnySide(crossProduct, crossWitZResult))
                                {
                                    if (shift.IsAlmostEqualTo(tstLine.Direction) || shift.IsZeroLength())
                                    {
                                        mostDistantEdge = edge;
                                        mostDistantPoint = projectedPoint;
                                        result.Add(mostDistantEdge);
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
            return result;
        }

        /// <summary>
        /// Face variant: returns the reference of the face edge whose midpoint, mapped by t when
        /// given, projects farthest along vec on a line through the origin. Replacement needs
        /// GetVector between the projected points to be almost equal to vec, so ties keep the
        /// earlier edge. When the walk throws, including when no edge has a reference, the face's
        /// own reference is returned.
        /// </summary>
        private static Reference GetMostDistantEdge(Document doc, Face face, XYZ vec, Transform t = null)
        {
            try
            {
                System.Collections.Generic.List<Edge> edges = MyGeometry.GetEdges(face);
                Edge mostDistantEdge = null;
                XYZ mostDistantPoint = null;
                if (edges != null)
                {
                    Line tstLine = MyGeometry.CreateLineUnbound(doc, XYZ.Zero, vec);
                    foreach (Edge edge in edges)
                    {
                        if (edge != null && edge.Reference != null)
                        {
                            XYZ midPoint = MyGeometry.GetMiddlePointOfCurve(edge.AsCurve());
                            if (t != null)
                            {
                                midPoint = t.OfPoint(midPoint);
                            }
                            XYZ projectedPoint = MyGeometry.GetPointProjected(tstLine, midPoint);
                            if (mostDistantEdge == null)
                            {
                                mostDistantEdge = edge;
                                mostDistantPoint = projectedPoint;
                            }
                            else if (MyGeometry.GetVector(mostDistantPoint, projectedPoint).IsAlmostEqualTo(vec))
                            {
                                mostDistantEdge = edge;
                                mostDistantPoint = projectedPoint;
                            }
                        }
                    }
                    // mostDistantEdge is still null here when every edge lacks a reference; the
                    // resulting exception is caught and the face reference is returned instead.
                    return mostDistantEdge.Reference;
                }
            }
            catch
            {
            }
            return face.Reference;
        }

        /// <summary>
        /// Width pass for detail sections and the front elevation. It measures along the member's
        /// location line, between faces whose normals run along it, with the line pushed along Z
        /// from the edge highest along the view's up direction. It adds one chained dimension for
        /// the other framing members, one dimension per outer intermediate face, and one chain for
        /// the remaining intermediate faces.
        /// </summary>
        private void CreateDetailSectionDimensionsWidth(
            ViewSection view, System.Collections.Generic.List<Autodesk.Revit.DB.Element> elements, Element element, WorkShop.FrameDimensionConfigItem dci)
        {
            try
            {
            System.Collections.Generic.List<Dimension> createdDimensions = new System.Collections.Generic.List<Dimension>();

            Transform t = null;
            System.Collections.Generic.List<Face> allFaces = MyGeometry.GetFacesAll(element, out t);

            // The search direction comes from the element's location line, not the view, so for an
            // inclined member the faces found are its end faces along its own axis.
            XYZ searchDirection = MyGeometry.GetVectorOfElementLocationLine(element);
            XYZ searchDirectionNegate = searchDirection.Negate();
            if (t != null)
            {
                searchDirection = t.Inverse.OfVector(searchDirection);
                searchDirectionNegate = t.Inverse.OfVector(searchDirectionNegate);
            }
            System.Collections.Generic.List<PlanarFace> allFacesByDirection =
                   allFaces.Where(face => face is PlanarFace).Select(face => new { face, plannarFace = face as PlanarFace }).Where(
                       x => x.plannarFace.Normal.IsAlmostEqualTo(searchDirection) ||
                            x.plannarFace.Normal.IsAlmostEqualTo(searchDirectionNegate)
                       ).Select(x => x.plannarFace).ToList();
            allFacesByDirection = OrderFacesByDirection(element.Document, allFacesByDirection, searchDirection);

            DimensionType dt = dci.GetDimensionType(view.Document);

            Curve locationLine = MyGeometry.GetLocationCurveCurve(element);
            XYZ floorCentr = MyGeometry.GetMiddlePointOfCurve(locationLine);
            XYZ floorStart = locationLine.get_EndPoint(0);
            XYZ floorEnd = locationLine.get_EndPoint(1);
            // Z is the push direction, while the dimension line runs along the view's right
            // direction.
            XYZ tstPointFromEdge = XYZ.BasisZ;
            Line tstDimLine = MyGeometry.CreateLineUnbound(element.Document,
                                                           floorStart + tstPointFromEdge * dci.DistanceFromFrame,
                                                           view.RightDirection);




            if (allFacesByDirection.Count > 0)
            {
                ReferenceArray ra = new ReferenceArray();ra.Append(allFacesByDirection.First().Reference);
                ra.Append(allFacesByDirection.Last().Reference);
                // The base point is found along the view's up direction, but the line is then
                // offset from it along Z; the two agree only when the view's up direction is
                // vertical.
                XYZ dim_p = GetPointToPushDimensionLineFrom(view,
                    t, allFaces, view.UpDirection, floorStart);
                double distanceFromFrame = dci.GetDimensionDistanceFromFrame(view.Document, dt, view, tstDimLine, ra);
                tstDimLine = MyGeometry.CreateLineUnbound(element.Document,
                                                          dim_p + tstPointFromEdge * distanceFromFrame,
                                                          view.RightDirection);

                Dimension dimWidth = null;
                if (dt == null)
                    dimWidth = element.Document.Create.NewDimension(view, tstDimLine, ra);
                else
                    dimWidth = element.Document.Create.NewDimension(view, tstDimLine, ra, dt);
                if (dimWidth != null)
                    createdDimensions.Add(dimWidth);


                // Intermediate faces exclude both extremes. Math.Max keeps the count at zero for a
                // single face, so GetRange returns an empty list there instead of throwing.
                System.Collections.Generic.List<PlanarFace> faces2Cast = allFacesByDirection.GetRange(1, Math.Max(0, allFacesByDirection.Count - 2)).
                    OrderBy(x => x.Origin.DistanceTo(floorStart)).ToList();

                List<Element> els = elements.FindAll(x => x.Category != null &&
                                                          x.Category.Id.IntegerValue ==
                                                          (int)BuiltInCategory.OST_StructuralFraming &&
                                                          x.Id != element.Id);
                // Both flags are set, so all other framing members go into one chained dimension
                // with the extremes, and a member with no suitable line is measured from a
                // cylindrical face edge.
                createdDimensions.AddRange(CastInDimensionWidth(view, element, ref t, searchDirection, allFacesByDirection, tstDimLine, dt, floorStart, floorEnd, ref els, ra, true, true));
                System.Collections.Generic.List<PlanarFace> outterFaces = new System.Collections.Generic.List<PlanarFace>();
                System.Collections.Generic.List<PlanarFace> notOuterFaces = new System.Collections.Generic.List<PlanarFace>();
                // IsFaceOutterFace decides the split. Unlike the height pass, the test is on the
                // face itself rather than on its neighbours.
                GetElementsOutterFaces(element, faces2Cast, t, out outterFaces, out notOuterFaces);
                foreach (PlanarFace outterFace in outterFaces)
                {
                    ReferenceArray ra2 = new ReferenceArray();
                    ra2.Append(ra[0]);
                    ra2.Append(ra[1]);

                    ra2.Append(outterFace.Reference);

                    Dimension dimHeight2 = null;
                    if (dt == null)
                        dimHeight2 = element.Document.Create.NewDimension(view, tstDimLine, ra2);
                    else
                        dimHeight2 = element.Document.Create.NewDimension(view, tstDimLine, ra2, dt);
                    if (dimHeight2 != null)
                        createdDimensions.Add(dimHeight2);
                }
                // All non-outer intermediate faces share one chained dimension after the two
                // extremes; it is created only when at least one such face exists.
                if (notOuterFaces.Count > 0)
                {
                    ReferenceArray ra2 = new ReferenceArray();
                    ra2.Append(ra[0]);
                    ra2.Append(ra[1]);

                    foreach (PlanarFace outterFace in notOuterFaces)
                    {

                        ra2.Append(outterFace.Reference);
                    }

                    Dimension dimHeight2 = null;
                    if (dt == null)
                        dimHeight2 = element.Document.Create.NewDimension(view, tstDimLine, ra2);
                    else
                        dimHeight2 = element.Document.Create.NewDimension(view, tstDimLine, ra2, dt);
                    if (dimHeight2 != null)
                        createdDimensions.Add(dimHeight2);
                }
            }
            else
            {
                CreateDimensionsByEdges(view, dci, t, allFaces, dt, floorStart, tstPointFromEdge, ref tstDimLine);
            }
            if (createdDimensions.Count > 0)
            {
                ShiftDimensionsInPlace(createdDimensions, dci, tstPointFromEdge, view);
            }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Splits faces by IsFaceOutterFace, keeping the input order within each list. The return
        /// value is the same list as outterFaces. Both lists start empty and stay empty for null or
        /// empty input; if a test throws, the faces already sorted stay sorted and the rest are
        /// dropped.
        /// </summary>
        private System.Collections.Generic.List<PlanarFace> GetElementsOutterFaces(Element element, System.Collections.Generic.List<PlanarFace> faces, Transform t, out System.Collections.Generic.List<PlanarFace> outterFaces, out System.Collections.Generic.List<PlanarFace> notOuterFaces)
        {
            outterFaces = new System.Collections.Generic.List<PlanarFace>();
            notOuterFaces = new System.Collections.Generic.List<PlanarFace>();
            try
            {
                if (faces != null && faces.Count > 0)
                {
                    foreach (PlanarFace face in faces)
                    {
                        if (IsFaceOutterFace(element, face, t))
                        {
                            outterFaces.Add(face);
                        }
                        else
                        {
                            notOuterFaces.Add(face);
                        }
                    }
                }
            }
            catch
            {

            }
            return outterFaces;
        }

        /// <summary>
        /// A face counts as outer when an unbounded line through its origin along its normal meets
        /// the element at most once, as MyGeometry.FindIntersectionsMethod counts intersections.
        /// Any exception makes the answer false.
        /// </summary>
        public static bool IsFaceOutterFace(Element element, PlanarFace pf, Transform t = null)
        {
            try
            {
                Line line = MyGeometry.CreateLineUnbound(element.Document, pf.Origin, pf.Normal);
                var intersections = MyGeometry.FindIntersectionsMethod(line, element);
                if (intersections.Count <= 1)
                {
                    return true;
                }
            }
            catch 
            {

            }
            return false;
        }

        /// <summary>
        /// Same partition as GetElementsOutterFaces, but the test is IsAllNeighbourFacesOutter, so
        /// a face is outer only when the faces around its longest edge loop are all outer. The
        /// returned list is outterFaces.
        /// </summary>
        private System.Collections.Generic.List<PlanarFace> GetElementsShapeFacesXX(Element element, System.Collections.Generic.List<PlanarFace> faces, Transform t, out System.Collections.Generic.List<PlanarFace> outterFaces, out System.Collections.Generic.List<PlanarFace> notOuterFaces)
        {
            outterFaces = new System.Collections.Generic.List<PlanarFace>();
            notOuterFaces = new System.Collections.Generic.List<PlanarFace>();
            try
            {
                if (faces != null && faces.Count > 0)
                {
                    foreach (PlanarFace face in faces)
                    {
                        // The transform passed to the neighbour test is always null here, whatever
                        // t the caller supplied.
                        if (IsAllNeighbourFacesOutter(element, face, null))
                        {
                            outterFaces.Add(face);
                        }
                        else
                        {
                            notOuterFaces.Add(face);
                        }
                    }
                }
            }
            catch
            {

            }
            return outterFaces;
        }

        /// <summary>
        /// Tests the faces on both sides of every edge in the face's longest edge loop, including
        /// the face itself, and returns false at the first one that IsFaceOutterFace rejects. It
        /// returns false when the loop has no edges or anything throws. A neighbouring face that is
        /// not planar makes the cast throw, which also gives false.
        /// </summary>
        public static bool IsAllNeighbourFacesOutter(Element element, PlanarFace pf, Transform t = null)
        {
            try
            {
                EdgeArray ee = MyGeometry.GetLongestEdgeLoop(pf.EdgeLoops);
                foreach (var edgeItem in ee)
                {
                    Edge edge = edgeItem as Edge;
                    foreach (var e in ee)
                    {
                        Edge e2 = e as Edge;
                        // An edge has two adjacent faces, indices 0 and 1, and both are checked.
                        for (int t2 = 0; t2 < 2; t2++)
                        {

                            PlanarFace neighborFace = (PlanarFace)e2.get_Face(t2);
                            if (neighborFace != null)
                            {
                                if (!IsFaceOutterFace(element, neighborFace, t))
                                {
                                    return false;
                                }
                            }

                        }
                    }

                    // Reached after the inner loop has checked every edge of the loop, so the
                    // outer loop's first pass already decides the answer.
                    return true;
                }
            }
            catch
            {

            }
            return false;
        }

        /// <summary>
        /// Width pass for the top elevation. It measures along the member's location line, with the
        /// dimension line offset from the curve start along the view's up direction. It adds a
        /// separate three-reference dimension for each other framing member, using a perpendicular
        /// line or else a cylindrical face edge. There is no catch here, so exceptions propagate to
        /// CreateDimensions.
        /// </summary>
        private void CreateElevationTopDimensionsWidth(
            ViewSection view, System.Collections.Generic.List<Autodesk.Revit.DB.Element> elements, Element element, WorkShop.FrameDimensionConfigItem dci)
        {
            Transform t = null;
            System.Collections.Generic.List<Face> allFaces = MyGeometry.GetFacesAll(element, out t);

            XYZ searchDirection = MyGeometry.GetVectorOfElementLocationLine(element);
            XYZ searchDirectionNegate = searchDirection.Negate();
            if (t != null)
            {
                searchDirection = t.Inverse.OfVector(searchDirection);
                searchDirectionNegate = t.Inverse.OfVector(searchDirectionNegate);
            }

            System.Collections.Generic.List<PlanarFace> allFacesByDirection =
                   allFaces.Where(face => face is PlanarFace).Select(face => new { face, plannarFace = face as PlanarFace }).Where(
                       x => x.plannarFace.Normal.IsAlmostEqualTo(searchDirection) ||
                            x.plannarFace.Normal.IsAlmostEqualTo(searchDirectionNegate)
                       ).Select(x => x.plannarFace).ToList();
            allFacesByDirection = OrderFacesByDirection(element.Document, allFacesByDirection, searchDirection);
            if (allFacesByDirection.Count > 0)
            {
                System.Collections.Generic.List<Dimension> createdDimensions = new System.Collections.Generic.List<Dimension>();
                DimensionType dt = dci.GetDimensionType(view.Document);

                ReferenceArray ra = new ReferenceArray();
                ra.Append(allFacesByDirection.First().Reference);
                ra.Append(allFacesByDirection.Last().Reference);

                Curve locationLine = MyGeometry.GetLocationCurveCurve(element);
                XYZ floorCentr = MyGeometry.GetMiddlePointOfCurve(locationLine);
                XYZ floorStart = locationLine.get_EndPoint(0);
                XYZ floorEnd = locationLine.get_EndPoint(1);
                // The up direction only feeds the trial line; the final line is built from
                // view.UpDirection directly.
                XYZ tstPointFromEdge = view.UpDirection;
                Line tstDimLine = MyGeometry.CreateLineUnbound(element.Document,
                                                               floorStart + tstPointFromEdge * dci.DistanceFromFrame,
                                                               searchDirection);
                double distanceFromFrame = dci.GetDimensionDistanceFromFrame(view.Document, dt, view, tstDimLine, ra);
                // As in the B height pass, the computed offset is extended by 0.5 so the line
                // clears the configured distance.
                tstDimLine = MyGeometry.CreateLineUnbound(element.Document,
                                                          floorStart + view.UpDirection * (distanceFromFrame + 0.5),
                                                          searchDirection);

                Dimension dimWidth = null;
                if (dt == null)
                    dimWidth = element.Document.Create.NewDimension(view, tstDimLine, ra);
                else
                    dimWidth = element.Document.Create.NewDimension(view, tstDimLine, ra, dt);
                if (dimWidth != null)
                    createdDimensions.Add(dimWidth);

                // Math.Max keeps GetRange valid when only one face was found.
                List<PlanarFace> faces2Cast = allFacesByDirection.GetRange(1, Math.Max(0, allFacesByDirection.Count - 2));
                List<Element> els = elements.FindAll(x => x.Category != null &&
                                                          x.Category.Id.IntegerValue ==
                                                          (int) BuiltInCategory.OST_StructuralFraming &&
                                                          x.Id != element.Id);
                bool tryToTakeEdgeReference = true;
                // createSingleDimension stays false, so each member yields its own dimension of
                // both extremes plus that member's reference.
                createdDimensions.AddRange(CastInDimensionWidth(view, element, ref t, searchDirection, faces2Cast, tstDimLine, dt, floorStart, floorEnd, ref els, ra, tryToTakeEdgeReference));
                ShiftDimensionsInPlace(createdDimensions, dci, view.UpDirection, view);
            }
        }

        /// <summary>
        /// Spaces a group of dimensions that share a base by handing adjacent pairs to
        /// ShiftDimensions.ChangeDimensionOffsetFromAnotherDimension, together with the push
        /// direction, a zero value, the view scale and the view direction. The list order therefore
        /// determines the stacking order. Errors are swallowed.
        /// </summary>
        private void ShiftDimensionsInPlace(System.Collections.Generic.List<Dimension> createdDimensions, WorkShop.FrameDimensionConfigItem dci, XYZ pushVec, View view)
        {
            try
            {
                // A single dimension has no neighbour to be placed against, so lists with fewer
                // than two items are left alone.
                if (createdDimensions.Count > 1)
                {
                    // Runs from the end backward and pairs each dimension with the one before it.
                    // For three dimensions the calls are (1, 2) and then (0, 1); index 0 is never
                    // moved as the second argument.
                    for (int i = createdDimensions.Count - 1; i >= 0; i--)
                    {
                        if (i != 0)
                        {
                            ShiftDimensions.ChangeDimensionOffsetFromAnotherDimension(createdDimensions[i - 1],
                                                                                      createdDimensions[i], pushVec, 0,
                                                                                      view.Scale, view.ViewDirection);
                        }
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Creates height dimensions to the other framing members that lie in the near half of the
        /// main member. By default each member's farthest planar face along the search direction is
        /// dimensioned to the main member's face nearest its location point. With castInByEdges,
        /// the two extremes in ra are dimensioned to an edge of the member's first cylindrical
        /// face, and ra must then be non-null. castInElements is replaced with the filtered, sorted
        /// list.
        /// </summary>
        private System.Collections.Generic.List<Dimension> CastInDimensionHeight(
            ViewSection view, Element element, ref Transform t, XYZ searchDirection, System.Collections.Generic.List<PlanarFace> allFacesByDirection, Line line,
            DimensionType dt, XYZ startP, XYZ endP, ref System.Collections.Generic.List<Element> castInElements, ReferenceArray ra = null, bool castInByEdges = false)
        {
            System.Collections.Generic.List<Dimension> result = new System.Collections.Generic.List<Dimension>();

            try
            {
                if (castInElements != null && castInElements.Count > 0)
                {
                    // Members are sorted by the distance of their location point from startP. The
                    // next line drops those nearer endP, so for start x=0 and end x=10 a member at
                    // x=4 stays and one at x=6 goes.
                    castInElements = castInElements.OrderBy(x => MyGeometry.GetLocationPointPoint(x).DistanceTo(startP)).ToList();
                    castInElements.RemoveAll(x=> MyGeometry.GetLocationPointPoint(x).DistanceTo(startP) > MyGeometry.GetLocationPointPoint(x).DistanceTo(endP));
                    if (castInElements.Count > 0)
                    {
                        XYZ searchDirectionOrg = searchDirection;
                        foreach (Element castInElement in castInElements)
                        {
                            // searchDirection is reset for each member because the edge branch may
                            // overwrite it with that member's transform.
                            searchDirection = searchDirectionOrg;
                            if (!castInByEdges)
                            {
                                // t is overwritten with the member's transform, and the caller
                                // sees that value through the ref parameter.
                                var faces = FindPlannarFacesByDirection(castInElement, searchDirection, out t);
                                if (faces.Count > 0)
                                {
                                    XYZ lcP = MyGeometry.GetLocationPointPoint(castInElement);
                                    if (t != null)
                                    {
                                        lcP = t.Inverse.OfPoint(lcP);
                                    }
                                    // Faces are sorted by their distance from the member's
                                    // location point in ascending order and the last one is taken,
                                    // so this is the face farthest from that point.
                                    PlanarFace nearestFace =
                                        faces.OrderBy(x => x.Project(lcP).Distance).ToList().LastOrDefault();

                                    // The line runs through the member's location point along the
                                    // search direction. The main member's faces that it overlaps
                                    // are the candidates for the other end of the dimension.
                                    Curve castInLine = MyGeometry.CreateLineUnbound(view.Document,
                                                                                    MyGeometry.GetLocationPointPoint(
                                                                                        castInElement), searchDirection);
                                    List<PlanarFace> planarFaces =
                                        allFacesByDirection.FindAll(x => x.Intersect(castInLine) == SetComparisonResult.Overlap);
                                    if (planarFaces != null && planarFaces.Count > 0)
                                    {
                                        // Among the overlapping faces, the one closest to the
                                        // member's location point is used.
                                        PlanarFace face_2 =
                                            planarFaces.OrderBy(x => x.Project(MyGeometry.GetLocationPointPoint(castInElement)).Distance).ToList().FirstOrDefault();
                                        if (face_2 != null)
                                        {
                                            ReferenceArray ra2 = new ReferenceArray();

                                            ra2.Append(nearestFace.Reference);
                                            ra2.Append(face_2.Reference);

                                            if (dt == null)
                                            {
                                                Dimension dimHeight =
                                                    element.Document.Create.NewDimension(view, line, ra2);
                                                result.Add(dimHeight);
                                            }
                                            else
                                            {
                                                Dimension dimHeight =
                                                    element.Document.Create.NewDimension(view, line, ra2, dt);
                                                result.Add(dimHeight);
                                            }
                                        }
                                    }

                                }
                            }
                            else
                            {
                                // A member whose faces include no cylindrical face adds nothing in
                                // this branch.
                                List<Face> faces = MyGeometry.GetFacesAll(castInElement, out t);
                                if (t != null)
                                {
                                    // searchDirection is mapped here for this member only; it is
                                    // set back to the caller's value at the top of the loop.
                                    searchDirection = t.OfVector(searchDirection);
                                }
                                XYZ searchDirectionNegate = searchDirection.Negate();

                                var cylindricalFaces = faces.Where(face => face is CylindricalFace).Select(face =>new { face, cylindricalFace = face as CylindricalFace }).Select(
                                        x => x.cylindricalFace).ToList();

                                if (cylindricalFaces != null && cylindricalFaces.Count > 0)
                                {
                                    // Only the first cylindrical face in GetFacesAll order is
                                    // used, and the edge picked from it is measured against both
                                    // extremes.
                                    CylindricalFace bottomCircle = cylindricalFaces.First();
                                    XYZ lcP = MyGeometry.GetLocationPointPoint(castInElement);
                                    if (t != null)
                                    {
                                        lcP = t.Inverse.OfPoint(lcP);
                                    }

                                    // The location point was mapped into the member's geometry
                                    // space above, so the distances GetLongestEdge compares are
                                    // taken in the same space as the edge curves.
                                    Edge longest = GetLongestEdge(bottomCircle, lcP);
                                    if (longest != null)
                                    {
                                        var ra2 = new ReferenceArray();
                                        ra2.Append(ra[0]);
                                        ra2.Append(ra[1]);

                                        ra2.Append(longest.Reference);
                                        if (dt == null)
                                        {
                                            Dimension dimHeight =
                                                element.Document.Create.NewDimension(view, line, ra2);
                                            result.Add(dimHeight);
                                        }
                                        else
                                        {
                                            Dimension dimHeight =
                                                element.Document.Create.NewDimension(view, line, ra2, dt);
                                            result.Add(dimHeight);
                                        }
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
            return result;
        }

        /// <summary>
        /// Creates width dimensions to every other framing member, ordered by the distance of its
        /// location point from startP, with no half-length filter. Each member contributes the
        /// first line with a reference that is perpendicular to the search direction; failing that,
        /// with tryToTakeEdgeReference, it contributes a cylindrical face edge. Members go into
        /// separate three-reference dimensions or, with createSingleDimension, into one chain. ra
        /// must be non-null.
        /// </summary>
        private System.Collections.Generic.List<Dimension> CastInDimensionWidth(
            ViewSection view, Element element, ref Transform t, XYZ searchDirection, System.Collections.Generic.List<PlanarFace> allFacesByDirection, Line line,
                DimensionType dt, XYZ startP, XYZ endP, ref System.Collections.Generic.List<Element> castInElements, ReferenceArray ra, bool tryToTakeEdgeReference = false, bool createSingleDimension = false)
        {
            System.Collections.Generic.List<Dimension> result = new System.Collections.Generic.List<Dimension>();

            try
            {
                if (castInElements != null && castInElements.Count > 0)
                {
                    // Unlike the height variant, no member is dropped for being nearer endP.
                    castInElements = castInElements.OrderBy(x => MyGeometry.GetLocationPointPoint(x).DistanceTo(startP)).ToList();
                    if (castInElements.Count > 0)
                    {
                        ReferenceArray ral = new ReferenceArray();
                        // In single-dimension mode the chain starts with both extremes and every
                        // found member reference is appended to it in distance order.
                        if (createSingleDimension)
                        {
                            ral.Append(ra[0]);
                            ral.Append(ra[1]);
                        }

                        XYZ searchDirectionOrg = searchDirection;
                        foreach (Element castInElement in castInElements)
                        {
                            searchDirection = searchDirectionOrg;
                            // t is overwritten with this member's transform and is visible to the
                            // caller through ref.
                            List<Line> lines = MyGeometry.GetLinesAll(castInElement, out t);

                            Line line_2 = null;
                            // Without a transform, the line direction is tested as it is. With
                            // one, the direction mapped by the inverse transform is also accepted,
                            // so a line qualifies in either space.
                            if (t == null)
                            {
                                line_2 = lines.Find(
                                    x =>
                                    x.Reference != null &&
                                    (MyGeometry.IsVectorsPerpendicular(searchDirection, x.Direction) ||
                                     MyGeometry.IsVectorsPerpendicular(searchDirection.Negate(), x.Direction)));
                            }
                            else
                            {
                                Transform tt = t;
                                line_2 = lines.Find(
                                    x =>
                                    x.Reference != null &&
                                    (MyGeometry.IsVectorsPerpendicular(searchDirection, x.Direction) ||
                                     MyGeometry.IsVectorsPerpendicular(searchDirection.Negate(), x.Direction) ||
                                     MyGeometry.IsVectorsPerpendicular(searchDirection, tt.Inverse.OfVector(x.Direction))
                                     || MyGeometry.IsVectorsPerpendicular(searchDirection.Negate(), tt.Inverse.OfVector(x.Direction))
                                     )
                                    );
                            }
                            if (line_2 != null)
                            {
                                // In separate mode each member gets its own dimension of both
                                // extremes plus its line, and the created dimension is added to
                                // the result even if it is null.
                                if (!createSingleDimension)
                                {
                                    ReferenceArray ra2 =new ReferenceArray();

                                    ra2.Append(ra[0]);
                                    ra2.Append(ra[1]);

                                    ra2.Append(line_2.Reference);
                                    if (dt == null)
                                    {
                                        Dimension dimHeight = element.Document.Create.NewDimension(view, line, ra2);
                                        result.Add(dimHeight);
                                    }
                                    else
                                    {
                                        Dimension dimHeight = element.Document.Create.NewDimension(view, line, ra2, dt);
                                        result.Add(dimHeight);
                                    }
                                }
                                else
                                {
                                    ral.Append(line_2.Reference);
                                }
                            }
                            // The edge fallback runs only when no perpendicular line was found, so
                            // a member never contributes both a line and an edge.
                            if (tryToTakeEdgeReference && line_2 == null)
                            {
                                List<Face> faces = MyGeometry.GetFacesAll(castInElement, out t);
                                if (t != null)
                                {
                                    searchDirection = t.OfVector(searchDirection);
                                }
                                XYZ searchDirectionNegate = searchDirection.Negate();

                                var cylindricalFaces = faces.Where(face => face is CylindricalFace).Select(face => new { face, cylindricalFace = face as CylindricalFace }).Select(
                                        x => x.cylindricalFace).ToList();

                                if (cylindricalFaces != null && cylindricalFaces.Count > 0)
                                {
                                    CylindricalFace bottomCircle = cylindricalFaces.First();
                                    XYZ lcP = MyGeometry.GetLocationPointPoint(castInElement);
                                    if (t != null)
                                    {
                                        lcP = t.Inverse.OfPoint(lcP);
                                    }

                                    Edge longest = GetLongestEdge(bottomCircle, lcP);
                                    if (longest != null)
                                    {
                                        if (!createSingleDimension)
                                        {
                                            ReferenceArray ra2 =new ReferenceArray();

                                            ra2.Append(ra[0]);
                                            ra2.Append(ra[1]);

                                            ra2.Append(longest.Reference);
                                            if (dt == null)
                                            {
                                                Dimension dimHeight = element.Document.Create.NewDimension(view, line, ra2);
                                                result.Add(dimHeight);
                                            }
                                            else
                                            {
                                                Dimension dimHeight = element.Document.Create.NewDimension(view, line, ra2, dt);
                                                result.Add(dimHeight);
                                            }
                                        }
                                        else
                                        {
                                            ral.Append(longest.Reference);
                                        }
                                    }
                                }
                            }
                        }
                        if (createSingleDimension)
                        {
                            // The chain is created only when at least one member reference was
                            // appended to the two extremes. With three members found, ral holds
                            // five references and yields one dimension with four segments.
                            if (ral.Size>2)
                            {
                                if (dt == null)
                                {
                                    Dimension dimHeight = element.Document.Create.NewDimension(view, line, ral);
                                    result.Add(dimHeight);
                                }
                                else
                                {
                                    Dimension dimHeight = element.Document.Create.NewDimension(view, line, ral, dt);
                                    result.Add(dimHeight);
                                }
                            }
                        }
                    }
                }
            }
            catch
            {

            }
            return result;
        }

        /// <summary>
        /// Gathers every edge with a reference from all edge loops of the face and sorts them by
        /// the distance from lcP to the start of the edge curve (as it follows the face), then by
        /// length. The last edge is returned: the one whose start lies farthest from lcP, with the
        /// longer edge winning among equal distances. The result is null for no edges or on
        /// exception.
        /// </summary>
        public Edge GetLongestEdge(Face f, XYZ lcP)
        {
            try
            {
                var edges = new System.Collections.Generic.List<Edge>();

                foreach (EdgeArray loop in f.EdgeLoops)
                {
                    foreach (Edge item in loop)
                    {
                        edges.Add(item);
                    }
                }
                // Both sorts are ascending and LastOrDefault takes the end, so the largest
                // distance wins, and the length only decides between equal distances.
                return edges.FindAll(x => x.Reference != null).OrderBy(x=> { return x.AsCurveFollowingFace(f).get_EndPoint(0).DistanceTo(lcP); }).ThenBy(
                    x => x.ApproximateLength).ToList().LastOrDefault();

            }
            catch
            {

            }
            return null;
        }

        /// <summary>
        /// Returns the element's planar faces whose normal is almost equal to the search direction
        /// or its negation, ordered with OrderFacesByDirection. t receives the element's transform,
        /// or null. The result is empty for a null element or on exception.
        /// </summary>
        private System.Collections.Generic.List<PlanarFace> FindPlannarFacesByDirection(Element element, XYZ searchDirection, out Transform t)
        {
            System.Collections.Generic.List<PlanarFace> result = new System.Collections.Generic.List<PlanarFace>();
            t = null;
            try
            {
                if (element != null)
                {
                    List<Face> faces = MyGeometry.GetFacesAll(element, out t);
                    
                    // Here the direction is mapped with the transform itself rather than its
                    // inverse; the ordering below uses the mapped direction.
                    if (t != null)
                    {
                        searchDirection = t.OfVector(searchDirection);
                    }
                    XYZ searchDirectionNegate = searchDirection.Negate();

                    result = faces.Where(face => face is PlanarFace).Select(face => new { face, plannarFace = face as PlanarFace }).Where(
                       x => x.plannarFace.Normal.IsAlmostEqualTo(searchDirection) ||
                            x.plannarFace.Normal.IsAlmostEqualTo(searchDirectionNegate)
                       ).Select(x => x.plannarFace).ToList();
                    result = OrderFacesByDirection(element.Document, result, searchDirection);

                }
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// Sorts faces by how close their origin, projected onto a line through the origin along
        /// direction, lies to a point far out along that direction. Faces lying farther along the
        /// direction come first. On exception the input list is returned unsorted.
        /// </summary>
        public System.Collections.Generic.List<PlanarFace> OrderFacesByDirection(Document doc, System.Collections.Generic.List<PlanarFace> faces, XYZ direction)
        {
            try
            {
                Line tstLine =
                        MyGeometry.CreateLineUnbound(doc, XYZ.Zero, direction);

                // With direction (0,0,1) and faces at z=0 and z=3, the distances to (0,0,10000)
                // are 10000 and 9997, so the face at z=3 comes first. The order holds as long as
                // the projections stay short of that point.
                XYZ tstP = XYZ.Zero + direction*10000;
                return faces.OrderBy(
                    x =>
                    {
                        return MyGeometry.GetPointProjected(tstLine, x.Origin).DistanceTo(tstP);
                    }).ToList();
            }
            catch
            {

            }
            return faces;
        }
    }
}
