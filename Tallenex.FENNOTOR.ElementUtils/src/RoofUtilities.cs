/*
 * Resolves roofs, including roofs in linked models, from the selection or from picked references,
 * collects their top or bottom faces, and works out the roof's orientation vectors.
 * GetBottomToTopVector leads the orientation chain. It first takes the slope-arrow line found by
 * FindSlopeArrowCurveV2, projected onto the roof plane. If there is no arrow it uses the YVector
 * of the largest planar top face. It can then replace or rotate that vector, as set by the two
 * public static flags. GetRoofNormal, GetRoofOrigin and GetStartToEndDirection build on these
 * results, and IsRoofSlabShapeEdited switches them to bottom faces. Most methods catch every
 * exception and return a default (null, false, an empty collection, the unsorted input or the
 * identity transform), so callers must check what comes back.
 */
using Tallenex.MELVOTOR.CollectionExtensions;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Tallenex.Mui;
using Tallenex.FENNOTOR.Pelvodor.Utilities;
using Tallenex.FENNOTOR.Pelvodor.Utilities.Extensions;
using Tallenex.FENNOTOR.ElementUtils.StorageClasses;
using Tallenex.MELVOTOR.Geometry;
using Tallenex.MELVOTOR.Revit.UnitUtilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Tallenex.FENNOTOR.ElementUtils
{
    public static class RoofUtilities
    {
        /// <summary>
        /// Process-wide switch read by GetBottomToTopVector. When true, the location line of a
        /// hosted instance of the family "Roof Span Direction" overrides the slope-based direction.
        /// Being static and mutable, it affects every later caller.
        /// </summary>
        public static bool SearchForHostedLineBasedSpanDirectionElement = false;
        /// <summary>
        /// When true, GetBottomToTopVector turns its result a quarter turn about the roof normal.
        /// The turn is clockwise as seen looking down onto the roof along the normal.
        /// </summary>
        public static bool RotateRoofSpanDirection90DegreeClockwise = false;


        /// <summary>
        /// Turns a picked reference into a roof and its planar face on the requested layer. The
        /// reference's own element is tried first. If that is not a roof and the reference has a
        /// linked element id, the element is taken as a RevitLinkInstance and the linked roof is
        /// looked up. In that case t receives the link transform, and it stays null for host roofs.
        /// The face is null on any failure, but roof and t may already have been set by then.
        /// </summary>
        public static PlanarFace GetFaceAndRoofByReference(List<Document> allDocs, Reference r, LayerType layerType, out HostObject roof, out Transform t, System.Func<Document, string, LayerType, LayerType> extractPersistedLayerType = null)
        {
            PlanarFace face = null;
            roof = null;
            t = null;

            try
            {
                bool isLinkedElement = false;
                RevitLinkInstance link = null;
                Element e = CollectorUtils.GetElement(allDocs, r);
                if (e == null || e.Category == null || e.Category.Id.IntOrLong() != (long)BuiltInCategory.OST_Roofs)
                {
                    // A pick in a linked model first resolves to the link instance itself, so the
                    // linked element id is looked up again among allDocs to reach the roof.
                    if (r.LinkedElementId != ElementId.InvalidElementId)
                    {
                        link = e as RevitLinkInstance;
                        e = CollectorUtils.GetElement(allDocs, r.LinkedElementId);
                        if (e != null)
                        {
                            isLinkedElement = true;
                        }
                    }
                }
                if (e != null && e.Category != null && e.Category.Id.IntOrLong() == (long)BuiltInCategory.OST_Roofs)
                {
                    roof = e as RoofBase;
                    if (link != null)
                    {
                        t = link.GetTransform();
                    }
                    // The callback can override the requested layer, keyed by the roof's UniqueId
                    // in the last document of allDocs. A result of LayerType.No skips the face
                    // search, so face stays null while roof is still returned.
                    LayerType l = layerType;
                    if (extractPersistedLayerType != null)
                    {
                        l = extractPersistedLayerType(allDocs.Last(), roof.UniqueId, layerType);
                    }

                    if (l != LayerType.No)
                    {
                        if (isLinkedElement)
                        {
                            try
                            {
                                // Linked geometry is in link coordinates, so the global pick point
                                // is mapped back through the inverse link transform. It is then
                                // matched against the layer's faces with a 0.0001 tolerance.
                                // Exceptions here are swallowed and leave face null.
                                var viewPT = t.Inverse.OfPoint(r.GlobalPoint);
                                var faces = HostObjectUtilities.GetPlanarFaces(e as HostObject, l);
                                if (!faces.IsNullOrEmptyIList())
                                {
                                    face = faces.Find(x => x.IsPointOnFace(viewPT, 0.0001));
                                }
                            }
                            catch
                            {
                            }
                        }
                        else
                        {
                            // For host roofs the exact face comes from the reference. It is
                            // accepted only if it equals one of the requested layer's planar
                            // faces, so a pick on any other face gives null.
                            var faces = HostObjectUtilities.GetPlanarFaces(e as HostObject, l);
                            var geometryObject = e.GetGeometryObjectFromReference(r);
                            if (geometryObject != null)
                            {
                                if (geometryObject is PlanarFace)
                                {
                                    if (faces.Any(tf => FaceUtils.IsFacesEqual(tf, geometryObject as PlanarFace)))
                                        face = geometryObject as PlanarFace;
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            return face;
        }



        /// <summary>
        /// Gets the top or bottom face references through HostObjectUtils and keeps only Face
        /// objects with positive area. It returns them largest area first. An exception gives an
        /// empty or partly filled array instead of throwing.
        /// </summary>
        public static FaceArray GetTopOrBottomFaces(HostObject objRoof, bool top)
        {
            FaceArray faces = new FaceArray();
            try
            {
                IList<Reference> r = null;
                if (!top)
                {
                    r = HostObjectUtils.GetBottomFaces(objRoof);
                }
                else
                {
                    r = HostObjectUtils.GetTopFaces(objRoof);
                }
                var temfaces = new List<Face>();
                foreach (Reference re in r)
                {
                    GeometryObject o = objRoof.GetGeometryObjectFromReference(re);

                    if (o is Face)
                    {
                        Face face = o as Face;
                        if (face != null)
                        {
                            if (face.Area > 0)
                            {
                                temfaces.Add(face);
                            }
                        }
                    }
                }

                // Descending area puts the largest face at index 0. For example, areas 2, 10 and 5
                // come out as 10, 5, 2.
                foreach (Face f in temfaces.OrderByDescending(x => x.Area))
                {
                    faces.Append(f);
                }
            }
            catch
            {
            }
            return faces;
        }

        /// <summary>
        /// List form of GetTopOrBottomFaces, with the same filtering and largest-first order.
        /// </summary>
        public static List<Face> GetTopOrBottomFacesList(HostObject objRoof, bool top)
        {
            var list = new List<Face>();
            var faceArray = GetTopOrBottomFaces(objRoof, top);
            foreach (Face f in faceArray)
            {
                list.Add(f);
            }
            return list;
        }

        /// <summary>
        /// Uses the roofs in the current selection. If none are selected, it prompts for one
        /// element in the host model. It returns null, not an empty list, when nothing is obtained.
        /// </summary>
        public static List<RoofBase> GetSelectedOrPrompt(UIDocument uiDoc)
        {
            var elements = SelectionUtils.GetElementsFromSelection(uiDoc, new List<long> { (long)BuiltInCategory.OST_Roofs });
            if (elements.Count == 0)
            {
                Element floor = SelectionUtils.PromptUserToSelectInModel(uiDoc, ObjectType.Element, new SelectionFilter.ElementCategoryFilter(new[] { BuiltInCategory.OST_Roofs }), "Please select roof");

                if (floor != null)
                {
                    if (floor != null)
                    {
                        // The prompted element is added only when it is a RoofBase, so a prompt
                        // that returns anything else leads to the null result.
                        if (floor is RoofBase)
                        {
                            elements.Add(floor as RoofBase);
                        }
                    }
                }
            }
            if (!elements.IsNullOrEmptyIList())
            {
                return elements.Select(x => x as RoofBase).ToList();
            }
            return null;
        }

        /// <summary>
        /// Unlike GetSelectedOrPrompt, the prompt here picks a point on a roof face, which may lie
        /// in a linked model. Each roof is paired with its link transform. Preselected roofs get no
        /// transform. The result is an empty list, never null, when nothing is found.
        /// </summary>
        public static List<HostAndTransform> GetSelectedOrPromptIncludingLinked(UIDocument uiDoc)
        {
            var roofs = new List<HostAndTransform>();
            var elements = SelectionUtils.GetElementsFromSelection(uiDoc, new List<long> { (long)BuiltInCategory.OST_Roofs });
            if (elements.Count == 0)
            {
                var allDocs = DocumentUtils.GetAllDocuments(uiDoc.Document);
                var rooffilter = new RoofFaceSelectionFilter(allDocs, LayerType.Undifiend);
                var r = SelectionUtils.PromptUserToSelectAndGetReference(uiDoc.Application, ObjectType.PointOnElement, rooffilter, Localization.GetString("messageSelectRoof", "Please select roof")); 

                if (r != null)
                {
                    Transform t = null;
                    HostObject roof = null;
                    // Only roof and t are used here and the returned face is discarded.
                    // LayerType.Top is passed without a persisted-layer callback.
                    GetFaceAndRoofByReference(allDocs, r, LayerType.Top, out roof, out t);
                    if (roof != null && roof.Category != null && roof.Category.Id.IntOrLong() == (long)BuiltInCategory.OST_Roofs)
                    {
                        roofs.Add(new HostAndTransform(roof, t));
                    }
                }
            }
            else
            {
                elements.ForEach(r => roofs.Add(new HostAndTransform(r as HostObject)));
            }
            return roofs;
        }

        /// <summary>
        /// Orders roofs by the elevation of their level, then by element id. Any exception returns
        /// the list in its incoming order.
        /// </summary>
        public static List<RoofBase> SortByLevelAndId(List<RoofBase> selectedFloors)
        {
            try
            {
                // Ids break ties between roofs at the same elevation. For example, two roofs at
                // elevation 10 with ids 500 and 300 come out as 300, then 500.
                selectedFloors = selectedFloors.OrderBy(x => LevelUtils.GetLevel(x, false).Elevation).ThenBy(y => y.Id.IntOrLong()).ToList();
            }
            catch
            {
            }
            return selectedFloors;
        }

        /// <summary>
        /// Builds a rotation from two steps. The inverse of t1 maps leftToRightDir onto its
        /// horizontal projection. The inverse of t2 then maps the rotated bottom-to-top direction
        /// onto Z. The product of the two is returned. Any exception returns Transform.Identity.
        /// </summary>
        public static Transform GetTransformToWallPossiton(XYZ bottomToTopDir, XYZ leftToRightDir)
        {
            try
            {
                // Shared tolerance for both sign checks below.
                double tolerance = 0.008;//angle
                var leftToRightDirOnXY = leftToRightDir.GetXYZWithZ(0);
                // AngleTo is unsigned (0 to PI), so the turn direction is not known. The positive
                // angle is tried first, and the negative one is used if the inverse does not land
                // on the horizontal projection.
                var angle1 = leftToRightDir.AngleTo(leftToRightDirOnXY);
                var t1 = Transform.CreateRotationAtPoint(bottomToTopDir, angle1, XYZ.Zero);
                if (!t1.Inverse.OfVector(leftToRightDir).Normalize().IsVectorsEqual(leftToRightDirOnXY, tolerance))
                {
                    t1 = Transform.CreateRotationAtPoint(bottomToTopDir, -angle1, XYZ.Zero);
                }
                var t1bottomToTopDir = t1.Inverse.OfVector(bottomToTopDir).Normalize();
                // Same sign test for the second step. For example, a bottomToTopDir tilted 30
                // degrees from Z gives angle2 = PI/6, tried as +PI/6 and then as -PI/6.
                var angle2 = bottomToTopDir.AngleTo(XYZ.BasisZ);
                var t2 = Transform.CreateRotationAtPoint(t1.Inverse.OfVector(leftToRightDir).Normalize(), angle2, XYZ.Zero);
                if (!t2.Inverse.OfVector(t1bottomToTopDir).Normalize().IsVectorsEqual(XYZ.BasisZ, tolerance))
                {
                    t2 = Transform.CreateRotationAtPoint(t1.Inverse.OfVector(leftToRightDir).Normalize(), -angle2, XYZ.Zero);
                }
                // Since t1.Multiply(t2) applies t2 first to a point, the inverse of the product
                // applies t1's inverse first and then t2's inverse. That matches the order used in
                // the checks.
                t2 = t1.Multiply(t2);
                return t2;
            }
            catch
            {
            }
            return Transform.Identity;
        }

        /// <summary>
        /// https://help.autodesk.com/view/RVT/2018/ENU/?guid=Revit_API_Revit_API_Developers_Guide_RevitAPI_DB_Elements_Roofs_html
        /// </summary>
        public static FootPrintRoof NewFootPrintRoof(Document doc, CurveArray footPrint, Level level, RoofType roofType, out ModelCurveArray footPrintToModelCurvesMapping)
        {
            // The out parameter must be assigned on every path. If roof creation throws, this
            // empty array stays and null is returned.
            footPrintToModelCurvesMapping = new ModelCurveArray();
            try
            {
                return doc.Create.NewFootPrintRoof(footPrint, level, roofType, out footPrintToModelCurvesMapping);
            }
            catch
            {
            }
            return null;
        }


        /// <summary>
        /// Looks among the ModelLine elements that depend on the roof. A single line is returned as
        /// it is. With several lines, the first is returned only when the flag is set and every
        /// other line has the same direction by GetVectorOfCurve and IsVectorsEqual. In every other
        /// case the result is null. GetSlopeArrowDirection relies on this method.
        /// </summary>
        public static ModelCurve FindSlopeArrowCurveV2(FootPrintRoof host, bool takeSlopeArrowCurveIfManySameDirectionCurvesAreFound = true)
        {
            try
            {
                var slopeArrows = host.GetDependentElements(new ElementClassFilter(typeof(ModelLine))).Select(id => host.Document.GetElement(id) as ModelCurve).ToList();
                if (slopeArrows.Count == 1)
                {
                    return slopeArrows[0];
                }
                else if (slopeArrows.Count > 1)
                {
                    if (takeSlopeArrowCurveIfManySameDirectionCurvesAreFound && slopeArrows.Count > 1)
                    {
                        var direction = slopeArrows.First().GeometryCurve.GetVectorOfCurve();
                        if (slopeArrows.Skip(1).All(slopeArrow => direction.IsVectorsEqual(slopeArrow.GeometryCurve.GetVectorOfCurve())))
                        {
                            return slopeArrows.First();
                        }
                    }
                }


            }
            catch
            {
            }
            return null;
        }


        /// <summary>
        /// Scans every model curve named "Slope Arrow" in the roof's whole document, not just
        /// elements that depend on it. It keeps the arrows that touch this roof's footprint
        /// profile, then applies the same rule as FindSlopeArrowCurveV2: one match, or several in
        /// the same direction.
        /// </summary>
        public static ModelCurve FindSlopeArrowCurve(FootPrintRoof host, bool takeSlopeArrowCurveIfManySameDirectionCurvesAreFound = true)
        {
            try
            {
                if (host != null)
                {
                    FilteredElementCollector collector = new FilteredElementCollector(host.Document);
                    CurveElementFilter filter = new CurveElementFilter(CurveElementType.ModelCurve);
                    var slopeArrows = new List<ModelCurve>();
                    var sArrows = collector.OfClass(typeof(CurveElement)).WherePasses(filter).Where(x => x.Name == "Slope Arrow");
                    if (sArrows != null && sArrows.Count() > 0)
                    {
                        var profileCurves = host.GetProfiles().ToList();
                        foreach (ModelCurve arrow in sArrows)
                        {
                            var sP = CurveUtils.GetEndPoint(arrow.GeometryCurve, 0);
                            var eP = CurveUtils.GetEndPoint(arrow.GeometryCurve, 1);
                            // An arrow counts for this roof when either of its endpoints lies on
                            // any profile curve.
                            if (profileCurves.Any(x => x.GeometryCurve.IsPointOnCurve(sP) || x.GeometryCurve.IsPointOnCurve(eP)))
                            {
                                slopeArrows.Add(arrow);
                            }
                        }
                    }

                    if (slopeArrows.Count == 1)
                    {
                        return slopeArrows[0];
                    }
                    else if (takeSlopeArrowCurveIfManySameDirectionCurvesAreFound && slopeArrows.Count > 1)
                    {
                        var direction = slopeArrows.First().GeometryCurve.GetVectorOfCurve();
                        if (slopeArrows.Skip(1).All(slopeArrow => direction.IsVectorsEqual(slopeArrow.GeometryCurve.GetVectorOfCurve())))
                        {
                            return slopeArrows.First();
                        }
                    }
                }

            }
            catch
            {
            }
            return null;
        }


        /// <summary>
        /// Takes the normal of the largest planar face. That face is a top face, or a bottom face
        /// when IsRoofSlabShapeEdited is true. A bottom face's normal is negated so that it points
        /// to the top side like a top-face normal. The result is null when no planar face is found
        /// or on an exception.
        /// </summary>
        public static XYZ GetRoofNormal(RoofBase roof)
        {
            try
            {
                IList<Reference> references = HostObjectUtils.GetTopFaces(roof);
                if (IsRoofSlabShapeEdited(roof))
                {
                    references = HostObjectUtils.GetBottomFaces(roof);
                }

                PlanarFace planarFace = null;
                if (references != null && references.Count > 0)
                {
                    // Starting at MinValue lets the first planar face always win the first
                    // comparison. For example, areas 4 and 9 select the face of area 9.
                    double area = double.MinValue;
                    foreach (Reference reference in references)
                    {
                        var element = roof.GetGeometryObjectFromReference(reference);
                        if (element != null)
                        {
                            if (element is PlanarFace)
                            {
                                if ((element as PlanarFace).Area > area)
                                {
                                    planarFace = (element as PlanarFace);
                                    area = planarFace.Area;
                                }
                            }
                        }
                    }
                    if (planarFace != null)
                    {
                        if (IsRoofSlabShapeEdited(roof))  //je sito reikia!
                        {
                            return planarFace.FaceNormal.Negate();
                        }
                        else
                            return planarFace.FaceNormal;
                    }
                }
            }
            catch
            {
            }
            return null;
        }


        /// <summary>
        /// Returns the origin of the first planar face on the chosen layer. A roof that is not
        /// shape-edited tries Top first, then Bottom. There is no try/catch here, so exceptions
        /// from the helpers reach the caller. The result is null when no face is found.
        /// </summary>
        public static XYZ GetRoofOrigin(RoofBase roof)
        {
            if (IsRoofSlabShapeEdited(roof))
            {
                var faces = HostObjectUtilities.GetPlanarFaces(roof, LayerType.Bottom);
                if (faces != null && faces.Count > 0)
                {
                    // Moves from the bottom face to the top side along the normal by the roof
                    // thickness. For example, a bottom origin at z=10 with thickness 1 and normal
                    // (0,0,1) gives z=11.
                    return faces[0].Origin + GetRoofNormal(roof) * HostObjectUtilities.GetThickness(roof);  //reikia Thikness, nes is Top Bottom gaunasi pagal profilr save Top ir Bottom je yra!
                }
            }
            else
            {
                var faces = HostObjectUtilities.GetPlanarFaces(roof, LayerType.Top);
                if (faces == null || faces.Count == 0)
                {
                    faces = HostObjectUtilities.GetPlanarFaces(roof, LayerType.Bottom);
                }
                if (faces != null && faces.Count > 0)
                {
                    return faces[0].Origin;
                }
            }
            return null;
        }


        /// <summary>
        /// The cross product gives the in-plane direction across the slope. For example,
        /// bottom-to-top (0,1,0) and normal (0,0,1) give (1,0,0). An exception, such as a null
        /// bottom-to-top vector, returns null.
        /// </summary>
        public static XYZ GetStartToEndDirection(RoofBase roof)
        {
            try
            {
                return GetBottomToTopVector(roof).CrossProduct(GetRoofNormal(roof));
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Has no try/catch, so exceptions from the span-line lookup or the rotation reach the
        /// caller. The result can be null when the roof has no slope arrow and no planar top face.
        /// </summary>
        public static XYZ GetBottomToTopVector(RoofBase roof)
        {
            var vector = GetSlopeArrowDirection(roof);

            if(vector == null)
            {
                PlanarFace pf = GetBiggestFace(roof);
                if (pf != null)
                {
                    vector = pf.YVector;
                }
            }

            if (SearchForHostedLineBasedSpanDirectionElement)
            {
                // Uses the direction of the location curve of the first hosted instance whose
                // family name matches.
                var spanLine = roof.GetHostedFamilyInstanceElementsSimple().FirstOrDefault(x => x.Symbol.FamilyName == "Roof Span Direction").GetVectorOfElementLocationCurve();
                if (spanLine != null)
                {
                    // The span line is projected onto the roof plane. It is negated when
                    // IsVectorPointingToSide says it does not point toward vector's side, so the
                    // override keeps the sense of the slope-based direction.
                    spanLine = ProjectionUtils.VectorProjectionOnPlane(spanLine, GetRoofNormal(roof));
                    if (spanLine != null)
                    {
                        if (!spanLine.IsVectorPointingToSide(vector))
                        {
                            spanLine = spanLine.Negate();
                        }
                        vector = spanLine;
                    }
                }
            }

            if(RotateRoofSpanDirection90DegreeClockwise)
            {
                // A rotation of -PI/2 about the normal. With normal (0,0,1), the vector (0,1,0)
                // becomes (1,0,0).
                vector = Transform.CreateRotation(GetRoofNormal(roof), -Math.PI/2).OfVector(vector);
            }

            return vector;
        }

        /// <summary>
        /// True only when the roof has an enabled slab shape editor and the global
        /// HostObjectUtilities.Is_BottomFaceAllowedInVectorCalculations flag is set. Any exception
        /// counts as false. GetRoofNormal and GetRoofOrigin use this result to choose between top
        /// and bottom faces.
        /// </summary>
        public static bool IsRoofSlabShapeEdited(RoofBase roof)
        {
            try
            {
                if (roof.GetSlabShapeEditorExtension() != null && roof.GetSlabShapeEditorExtension().IsEnabled && HostObjectUtilities.Is_BottomFaceAllowedInVectorCalculations)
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
        /// Extension wrapper around GetSlabShapeEditor. IsRoofSlabShapeEdited calls it twice in one
        /// condition.
        /// </summary>
        public static SlabShapeEditor GetSlabShapeEditorExtension(this RoofBase roof) => roof.GetSlabShapeEditor();

        /// <summary>
        /// Same largest-planar-face search as in GetRoofNormal, but it always reads top faces and
        /// returns the face itself. It returns null when no top face is planar or on an exception.
        /// </summary>
        public static PlanarFace GetBiggestFace(HostObject roof)
        {
            try
            {
                IList<Reference> references = HostObjectUtils.GetTopFaces(roof);
                if (references != null && references.Count > 0)
                {
                    PlanarFace planarFace = null;
                    double area = double.MinValue;
                    foreach (Reference reference in references)
                    {
                        var element = roof.GetGeometryObjectFromReference(reference);
                        if (element != null)
                        {
                            if (element is PlanarFace)
                            {
                                if ((element as PlanarFace).Area > area)
                                {
                                    planarFace = (element as PlanarFace);
                                    area = planarFace.Area;
                                }
                            }
                        }
                    }
                    return planarFace;
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Other RoofBase kinds return null here, and so does a footprint roof without a matching
        /// arrow. The arrow curve is projected onto a plane through the origin with the roof
        /// normal, which is parallel to the roof, so the direction lies in the roof plane. If the
        /// projection returns null, the raw curve direction is used.
        /// </summary>
        public static XYZ GetSlopeArrowDirection(RoofBase roof)
        {
            try
            {
                if (roof is FootPrintRoof)   //cant use GetFootPrint() in Roof
                {
                    var slopeArrowCurve = RoofUtilities.FindSlopeArrowCurveV2(roof as FootPrintRoof);
                    if (slopeArrowCurve != null)
                    {
                        var projectedCurve = slopeArrowCurve.GeometryCurve.CurveProjectionOnPlane(PlaneUtils.NewPlane(GetRoofNormal(roof), XYZ.Zero));
                        if(projectedCurve != null)
                        {
                            return projectedCurve.GetVectorOfCurve();
                        }
                        else
                            return slopeArrowCurve.GeometryCurve.GetVectorOfCurve();
                    }
                }
            }
            catch
            {
            }
            return null;
        }

    }
}
