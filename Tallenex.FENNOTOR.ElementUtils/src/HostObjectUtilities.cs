/*
 * Answers geometric and classification questions about Revit host elements (walls, floors,
 * ceilings and roofs) by testing the concrete element type and handing off to a type-specific
 * helper. Most methods catch every exception and return null, zero, false or an empty list instead
 * of throwing, so callers must check results. Several methods build on each other: the plane comes
 * from the normal plus the origin, floor and ceiling bottom-to-top vectors come from the normal
 * and the start-to-end direction, and opening analysis picks the biggest face along or against the
 * normal. Face lookups are layered: references, then faces, then planar faces. A public static
 * flag changes which face opening analysis uses.
 */
using Tallenex.MELVOTOR.CollectionExtensions;
using Tallenex.FENNOTOR.Pelvodor.Utilities;
using Tallenex.FENNOTOR.Pelvodor.Utilities.Extensions;
using Tallenex.FENNOTOR.ElementUtils.PartUtilities;
using Tallenex.FENNOTOR.ElementUtils.SystemOpeningUtils;
using Tallenex.MELVOTOR.Geometry;
using Autodesk.Revit.DB;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Tallenex.FENNOTOR.ElementUtils
{
    public class HostObjectUtilities
    {
        /// <summary>
        /// Static and mutable, so a value set here is shared by every caller in the process.
        /// </summary>
        public static bool Is_BottomFaceAllowedInVectorCalculations = false;
        /// <summary>
        /// When true, GetFaceForOpeningAnalysis takes the face against the host normal for every
        /// host kind, not just bottom-faced floors and shape-edited roofs.
        /// </summary>
        public static bool UseInnerFaceForOpeningAnalysis = false;

        /// <summary>
        /// Returns null when the location curve is not an Arc, since the "as" cast then passes
        /// null, or when reading the location throws.
        /// </summary>
        public static CylindricalFace GetCylindricalFaceOnLocationLine(HostObject hostObject)
        {
            CylindricalFace cylindricalFace = null;
            try {
                cylindricalFace = GetCylindricalFaceOnArc(LocationUtils.GetLocationCurveCurve(hostObject) as Arc);
            } catch { }
            return cylindricalFace;
        }


        /// <summary>
        /// Builds a thin temporary solid around the arc and returns the cylindrical face whose arc
        /// edge coincides with the arc. Null arcs and any geometry failure yield null.
        /// </summary>
        public static CylindricalFace GetCylindricalFaceOnArc(Arc arc)
        {
            CylindricalFace cylindricalFace = null;
            try {
                if (arc != null) {
                    // Band width of the thickened loop; offsetting by half of it and thickening by
                    // all of it places one boundary arc of the loop on the arc itself.
                    double distanceToArc = 0.03;
                    var direction = XYZ.BasisZ;
                    var arcClone = arc.Clone() as Arc;
                    // The copy is moved 100 units down so the 200-unit extrusion along +Z reaches
                    // 100 units above and below the arc's height; the bottom edges of the solid
                    // then lie exactly on this moved copy.
                    arcClone = arcClone.CreateTransformed(Transform.CreateTranslation(direction.Negate() * 100.0)) as Arc;

                    CurveLoop thickenedCurve = CurveLoop.CreateViaThicken(arcClone.CreateOffset(distanceToArc / 2.0, direction), distanceToArc, direction);
                    var list = new List<CurveLoop>() { thickenedCurve };
                    var solidArc = GeometryCreationUtilities.CreateExtrusionGeometry(list, XYZ.BasisZ, 200);

                    List<Face> solidFaces = SolidUtilities.GetSolidFaces(solidArc);
                    // The break below only leaves the edge loop; the outer loop keeps scanning, so
                    // if several faces matched, the last one is returned.
                    foreach (CylindricalFace face in solidFaces.Where(x => x is CylindricalFace)) {
                        foreach (Arc intersectingArc in FaceUtils.GetEdgesAsCurves(face).Where(edgeCurve => edgeCurve is Arc)) {
                            // Equal means the edge and the moved copy are the same curve, which
                            // identifies the face bounded by the arc.
                            if (arcClone.Intersect(intersectingArc) == SetComparisonResult.Equal) {
                                cylindricalFace = face;
                                break;
                            }
                        }
                    }
                }
            } catch { }
            return cylindricalFace;
        }



        /// <summary>
        /// Dispatches by host kind; null input, any other kind or an exception from a helper gives
        /// null.
        /// </summary>
        public static XYZ GetHostObjectNormal(HostObject hostObject)
        {
            try {
                if (hostObject != null) {
                    if (hostObject is Wall) {
                        return VectorUtils.GetWallNormal(hostObject as Wall);
                    }
                    else if (hostObject is Floor) {
                        return FloorUtils.GetFloorNormal(hostObject as Floor);
                    }
                    else if (hostObject is RoofBase) {
                        return RoofUtilities.GetRoofNormal(hostObject as RoofBase);
                    }
                    else if (hostObject is Ceiling) {
                        return CeilingUtils.GetNormal(hostObject as Ceiling);
                    }
                }
            }
            catch { }
            return null;
        }



        /// <summary>
        /// Gives the direction that runs up the host, lying in its plane for sloped or flat hosts;
        /// null for unknown kinds or any failure, such as a missing normal.
        /// </summary>
        public static XYZ GetHostObjectBottomToTopVector(HostObject hostObject)
        {
            try {
                if (hostObject != null) {
                    if (hostObject is Wall) {
                        return XYZ.BasisZ;
                    }
                    else if (hostObject is Floor) {
                        // Projecting the span direction onto the plane with the floor normal drops
                        // any part along the normal, so the result lies in the floor plane.
                        return ProjectionUtils.VectorProjectionOnPlane(FloorUtils.GetFloorSpanDirection(hostObject as Floor), GetHostObjectNormal(hostObject));
                    }
                    else if (hostObject is Ceiling) {
                        // A vector in the ceiling plane at right angles to start-to-end: with
                        // start-to-end +X and normal +Z, X × Z = −Y, negated to +Y.
                        return GetHostObjectStartToEndDirection(hostObject).CrossProduct(GetHostObjectNormal(hostObject)).Negate();
                    }
                    else if (hostObject is RoofBase) {
                        return RoofUtilities.GetBottomToTopVector(hostObject as RoofBase);
                    }
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Returns the type element of the host; ceilings are resolved through the collector and
        /// cast to CeilingType, so a type of another class yields null.
        /// </summary>
        public static HostObjAttributes GetHostObjectType(HostObject hostObject)
        {
            try {
                if (hostObject is Wall) {
                    return (hostObject as Wall).WallType;
                }
                else if (hostObject is Floor) {
                    return (hostObject as Floor).FloorType;
                }
                else if (hostObject is Ceiling) {
                    return CollectorUtils.GetObjectType(hostObject) as CeilingType;
                }
                else if (hostObject is RoofBase) {
                    return (hostObject as RoofBase).RoofType;
                }
                else if (hostObject is FootPrintRoof) {
                    return (hostObject as FootPrintRoof).RoofType;
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Any exception from either lookup or from building the plane leaves the result null.
        /// </summary>
        public static Plane GetHostObjectPlane(HostObject frameHost)
        {
            Plane plane = null;
            try {
                XYZ normal = GetHostObjectNormal(frameHost);
                XYZ hostObjectOrigin = GetHostObjectOrigin(frameHost);
                return PlaneUtils.NewPlane(normal, hostObjectOrigin);
            }
            catch { }
            return plane;
        }

        /// <summary>
        /// Walls use the start point (index 0) of their location curve; roofs are routed to the
        /// ceiling-aware variant, which asks RoofUtilities for the origin.
        /// </summary>
        public static XYZ GetHostObjectOrigin(HostObject frameHost)
        {
            try {
                if (frameHost is Wall) {
                    return CurveUtils.GetEndPoint(LocationUtils.GetLocationCurveCurve(frameHost as Wall), 0);
                }
                else if (frameHost is Floor) {
                    return FloorUtils.GetFloorOrigin(frameHost as Floor);
                }
                else if (frameHost is Ceiling) {
                    return CeilingUtils.GetOrigin(frameHost as Ceiling);
                }
                else if (frameHost is RoofBase) {
                    return GetHostObjectOriginIncludingCeiling(frameHost);
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Same as GetHostObjectOrigin except for ceilings, whose origin is taken from the first
        /// planar top face, or the first planar bottom face when there is no top face.
        /// </summary>
        public static XYZ GetHostObjectOriginIncludingCeiling(HostObject hostObject)
        {
            try {
                if (hostObject is Wall) {
                    return CurveUtils.GetEndPoint(LocationUtils.GetLocationCurveCurve(hostObject as Wall), 0);
                }
                else if (hostObject is Floor) {
                    return FloorUtils.GetFloorOrigin(hostObject as Floor);
                }
                else if (hostObject is RoofBase) {
                    return RoofUtilities.GetRoofOrigin(hostObject as RoofBase);
                }
                else if (hostObject is Ceiling) {
                    var pfs = GetPlanarFaces(hostObject, LayerType.Top);
                    // GetPlanarFaces returns null rather than an empty list when nothing is found,
                    // so both cases are checked.
                    if (pfs == null || pfs.Count == 0) {
                        pfs = GetPlanarFaces(hostObject, LayerType.Bottom);
                    }
                    if (pfs != null && pfs.Count > 0) {
                        return pfs[0].Origin;
                    }
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Returns the direction along the host's length; null on any exception.
        /// </summary>
        public static XYZ GetHostObjectStartToEndDirection(HostObject frameHost)
        {
            try {
                if (frameHost is Wall) {
                    return LocationUtils.GetVectorOfElementLocationLine(frameHost as Wall);
                }
                else if (frameHost is Ceiling) {
                    return CeilingUtils.GetStartToEndDirection(frameHost as Ceiling);
                }
                else if (frameHost is RoofBase) {
                    // Roofs go through the framing variant, which asks RoofUtilities directly.
                    return GetHostObjectStartToEndDirectionFraming(frameHost);
                }
                else {
                    //Floor
                    return FloorUtils.GetFloorStartToEndDirection(frameHost as Floor);
                }
            }
            catch { }
            return null;
        }




        /// <summary>
        /// Like GetHostObjectStartToEndDirection, but walls derive their direction from the normal
        /// instead of the location line.
        /// </summary>
        public static XYZ GetHostObjectStartToEndDirectionFraming(HostObject frameHost)
        {
            try {
                if (frameHost is Wall) {
                    // For a wall normal of +Y, Y × Z = +X, negated to −X, so the result is
                    // horizontal and at right angles to the normal.
                    return VectorUtils.GetWallNormal(frameHost as Wall).CrossProduct(XYZ.BasisZ).Negate();
                }
                else if (frameHost is RoofBase) {
                    return RoofUtilities.GetStartToEndDirection(frameHost as RoofBase);
                }
                else if (frameHost is Floor) {
                    return FloorUtils.GetFloorStartToEndDirection(frameHost as Floor);
                }
                else if (frameHost is Ceiling) {
                    return CeilingUtils.GetStartToEndDirection(frameHost as Ceiling);
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Bearing is read exactly as structural; false on failure.
        /// </summary>
        public static bool IsBearing(HostObject frameHost)
        {
            try {
                return IsStructural(frameHost);
            }
            catch { }
            return false;
        }


        /// <summary>
        /// Reads thickness in Revit internal units from the instance; ceilings and other kinds give
        /// 0.
        /// </summary>
        public static double GetThickness(HostObject frameHost)
        {
            double thickness = 0.0;
            try {
                if (frameHost is Wall) {
                    thickness = (frameHost as Wall).Width;
                }
                else if (frameHost is Floor) {
                    thickness = ParameterUtilsAc.GetParameterValueAsDoubleNotNullable(frameHost, BuiltInParameter.FLOOR_ATTR_THICKNESS_PARAM);
                }
                else if (frameHost is RoofBase) {
                    thickness = ParameterUtilsAc.GetParameterValueAsDoubleNotNullable(frameHost, BuiltInParameter.ROOF_ATTR_THICKNESS_PARAM);
                    // A roof whose instance parameter reads zero falls back to the thickness
                    // parameter of its roof type.
                    if (DoubleUtilities.IsDoublesEqual(thickness, 0.0)) {
                        thickness = ParameterUtilsAc.GetParameterValueAsDoubleNotNullable((frameHost as RoofBase).RoofType, BuiltInParameter.ROOF_THICKNESS_PARAM);
                    }
                }
            }
            catch { }
            return thickness;
        }

        /// <summary>
        /// Sums compound structure layer widths from the host's type; returns 0 for null, and for
        /// hosts whose type has no layers.
        /// </summary>
        public static double GetHostThickness(Element host)
        {
            double thickness = 0.0;
            if (host == null) {
                return 0.0;
            }
            else if (host is Wall) {
                // A wall type without a compound structure, such as a curtain wall, adds no
                // layer width.
                foreach (var item in (host as Wall).WallType?.GetCompoundStructure()?.GetLayers() ?? new List<CompoundStructureLayer>()) {
                    if (item != null) {
                        thickness += item.Width;
                    }
                }
            }
            else if (host.Category.Id.IntOrLong() == (long)BuiltInCategory.OST_Ceilings) {
                ElementId eltype = host.GetTypeId();
                if (eltype != null) {
                    var floorType = CollectorUtils.GetElement(host.Document, eltype) as HostObjAttributes;
                    if (floorType?.GetCompoundStructure() != null) {
                        if (floorType.GetCompoundStructure().GetLayers() != null)
                            foreach (var item in floorType.GetCompoundStructure().GetLayers()) {
                                if (item != null) {
                                    thickness += item.Width;
                                }
                            }
                    }
                }
            }



            // This is a second, separate chain of checks, so it runs after the wall and ceiling
            // branch has already finished.
            if (host.Category.Id.IntOrLong() == (long)BuiltInCategory.OST_Floors) {
                var floor = host as Floor;
                if (floor != null && floor.FloorType != null && floor.FloorType.GetCompoundStructure() != null && floor.FloorType.GetCompoundStructure().GetLayers() != null) {
                    foreach (var item in floor.FloorType.GetCompoundStructure().GetLayers()) {
                        thickness += item.Width;
                    }
                }
            }
            else if (host.Category.Id.IntOrLong() == (long)BuiltInCategory.OST_StructuralFoundation) {
                try {
                    // If this throws, the thickness keeps the value it had, which is 0 for a
                    // foundation.
                    thickness = FloorUtils.GetFloorThickness(host as Floor);
                }
                catch { }
            }
            else if (host is RoofBase) {
                // Only the instance roof thickness parameter is read here, with no type fallback.
                thickness = ParameterUtilsAc.GetParameterValueAsDoubleNotNullable(host, BuiltInParameter.ROOF_ATTR_THICKNESS_PARAM);
            }

            return thickness;
        }


        /// <summary>
        /// Picks the biggest face against the host normal for floors whose face setting is Bottom,
        /// for shape-edited roofs or when the flag is set, and the biggest face along the normal
        /// otherwise. Nothing is caught, so a host whose normal cannot be found throws when it is
        /// negated or passed on.
        /// </summary>
        public static GeometryObject GetFaceForOpeningAnalysis(HostObject hostObject)
        {
            if (hostObject is Floor && FloorUtils.GetFloorFace(hostObject as Floor) == FloorFace.Bottom
                || hostObject is RoofBase && RoofUtilities.IsRoofSlabShapeEdited(hostObject as RoofBase)
                || UseInnerFaceForOpeningAnalysis) {
                return FaceUtils.GetBiggestFaceByDirection(hostObject, GetHostObjectNormal(hostObject).Negate(), true);
            }
            else {
                return FaceUtils.GetBiggestFaceByDirection(hostObject, GetHostObjectNormal(hostObject), true);
            }
        }

        /// <summary>
        /// Gets the faces of a host element which the given layer type.
        /// </summary>
        /// <param name="ho"></param>
        /// <param name="layerType">The layer type.</param>
        /// <returns>The faces of the given layer type.</returns>
        public static List<Autodesk.Revit.DB.Face> GetFaces(HostObject ho, LayerType layerType)
        {
            // Returns null when the references are null or any step throws; otherwise a list,
            // possibly empty, holding only the planar faces.
            List<Autodesk.Revit.DB.Face> result = null;
            try {
                IList<Reference> faceReferences = GetFaceReferences(ho, layerType);
                if (faceReferences != null) {
                    result = new List<global::Autodesk.Revit.DB.Face>();
                    foreach (Reference reference in faceReferences) {
                        GeometryObject go = ho.GetGeometryObjectFromReference(reference);
                        if (go is PlanarFace) {
                            result.Add(go as Autodesk.Revit.DB.Face);
                        }
                    }
                }
            }
            catch {
                result = null;
            }
            return result;
        }


        /// <summary>
        /// Returns null, not an empty list, when GetFaces gives null or no faces.
        /// </summary>
        public static List<PlanarFace> GetPlanarFaces(HostObject ho, LayerType layerType)
        {
            List<PlanarFace> result = null;
            try {
                var faces = GetFaces(ho, layerType);
                if (!CollectionUtils.IsNullOrEmptyIList(faces)) {
                    result = faces.Where(f => f != null && f is PlanarFace).Select(f => f as PlanarFace).ToList();
                }
            }
            catch {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Maps the layer type to Revit's top, bottom or side face queries; unhandled types, empty
        /// results or exceptions give null.
        /// </summary>
        public static IList<Reference> GetFaceReferences(HostObject ho, LayerType layerType)
        {
            IList<Reference> result = null;
            try {
                switch (layerType) {
                    case LayerType.Top:
                        result = HostObjectUtils.GetTopFaces(ho);
                        break;
                    case LayerType.Bottom:
                        result = HostObjectUtils.GetBottomFaces(ho);
                        break;
                    case LayerType.Interior:
                        result = HostObjectUtils.GetSideFaces(ho, ShellLayerType.Interior);
                        break;
                    case LayerType.Exterior:
                        result = HostObjectUtils.GetSideFaces(ho, ShellLayerType.Exterior);
                        break;
                    case LayerType.Side:
                        // Side faces are every face of the element minus the top and bottom faces.
                        var allFaces = FaceUtils.GetFacesAll(ho);
                        if (!CollectionUtils.IsNullOrEmptyIList(allFaces)) {
                            IList<Reference> faceReferencesTop = HostObjectUtils.GetTopFaces(ho);
                            if (!CollectionUtils.IsEmptyIList(faceReferencesTop))
                                allFaces.RemoveAll(f => f.Reference != null && faceReferencesTop.Any(fRT => fRT.ConvertToStableRepresentation(ho.Document) == f.Reference.ConvertToStableRepresentation(ho.Document)));
                            IList<Reference> faceReferencesBottom = HostObjectUtils.GetBottomFaces(ho);
                            if (!CollectionUtils.IsEmptyIList(faceReferencesBottom))
                                allFaces.RemoveAll(f => f.Reference != null && faceReferencesBottom.Any(fRT => fRT.ConvertToStableRepresentation(ho.Document) == f.Reference.ConvertToStableRepresentation(ho.Document)));
                            // When nothing is left after removing top and bottom faces, the result
                            // stays null.
                            if (!CollectionUtils.IsNullOrEmptyIList(allFaces)) {
                                result = allFaces.Where(x => x.Reference != null).Select(x => x.Reference).ToList();
                            }
                        }
                        break;
                }
            }
            catch { }
            return result;
        }


        /// <summary>
        /// For an arc-based host, returns the arc's normal at the projection of the point, turned
        /// to face the same side as the host normal; otherwise, or on any failure, returns the
        /// ordinary host normal.
        /// </summary>
        public static XYZ GetHostObjectNormalAtPoint(HostObject hostObject, XYZ pointOnLocationCurve)
        {
            try {
                var arc = LocationUtils.GetLocationCurveCurve(hostObject) as Arc;
                if (arc != null) {
                    XYZ arcNormal = CurveUtils.GetArcNormalAtPoint(arc, ProjectionUtils.GetPointProjected(arc, pointOnLocationCurve));
                    XYZ hostObjectNormal = GetHostObjectNormal(hostObject);
                    // The arc normal can point toward or away from the centre, so it is flipped
                    // when it points to the other side from the host normal.
                    if (!VectorUtils.IsVectorPointingToSide(arcNormal, hostObjectNormal)) {
                        arcNormal = arcNormal.Negate();
                    }
                    return arcNormal;
                }
            }
            catch {

            }
            return GetHostObjectNormal(hostObject);
        }


        /// <summary>
        /// True only for a wall whose type kind is Curtain; null and non-wall hosts give false.
        /// </summary>
        public static bool IsCurtainWall(HostObject hostObject)
        {
            try {
                if (hostObject != null) {
                    var hostObjectType = hostObject as Wall;
                    return hostObjectType != null && hostObjectType.WallType != null && hostObjectType.WallType.Kind == WallKind.Curtain;
                }
            }
            catch { }
            return false;
        }


        /// <summary>
        /// Type-level check: true only for a WallType of kind Curtain.
        /// </summary>
        public static bool IsCurtainWall(HostObjAttributes hostObjectType)
        {
            if (hostObjectType is WallType && (hostObjectType as WallType).Kind == WallKind.Curtain) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True only for a WallType whose function is Exterior.
        /// </summary>
        public static bool IsExteriorWallType(HostObjAttributes hostObjectType)
        {
            if (hostObjectType is WallType && (hostObjectType as WallType).Function == WallFunction.Exterior) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True only for a WallType whose function is Interior.
        /// </summary>
        public static bool IsInteriorWallType(HostObjAttributes hostObjectType)
        {
            if (hostObjectType is WallType && (hostObjectType as WallType).Function == WallFunction.Interior) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Maps host classes to the categories to collect, without duplicates. Classes are compared
        /// exactly, so a subclass matches nothing. For [Wall, Floor, Wall] the result is
        /// [OST_WallPictureFrames, OST_Walls, OST_Floors], with picture frames added before walls.
        /// </summary>
        public static ICollection<BuiltInCategory> GetBuiltInCategoriesFromHostObjectType(List<Type> frameHostTypes)
        {
            List<BuiltInCategory> builtInCategories = new List<BuiltInCategory>();
            try {
                foreach (Type hostType in frameHostTypes) {
                    BuiltInCategory hostBic = BuiltInCategory.INVALID;
                    if (hostType == typeof(Wall)) {
                        hostBic = BuiltInCategory.OST_Walls;
                        if (!builtInCategories.Contains(BuiltInCategory.OST_WallPictureFrames)) {
                            builtInCategories.Add(BuiltInCategory.OST_WallPictureFrames);
                        }
                    }
                    else if (hostType == typeof(Floor)) {
                        hostBic = BuiltInCategory.OST_Floors;
                    }
                    else if (hostType == typeof(Ceiling)) {
                        hostBic = BuiltInCategory.OST_Ceilings;
                    }
                    else if (hostType == typeof(RoofBase)) {
                        hostBic = BuiltInCategory.OST_Roofs;
                    }
                    if (hostBic != BuiltInCategory.INVALID && !builtInCategories.Contains(hostBic)) {
                        builtInCategories.Add(hostBic);
                    }
                }
            }
            catch { }
            return builtInCategories;
        }

        #region Anlagenbau
        /// <summary>
        /// Floors and ceilings read the floor structural parameter; any other non-null host reads
        /// the wall structural parameter. Null or a failed read gives false.
        /// </summary>
        public static bool IsStructural(HostObject frameHost)
        {
            try {
                if (frameHost is CeilingAndFloor) {
                    return ParameterUtilsAc.GetParameterValueAsBooleanNotNullable(frameHost, BuiltInParameter.FLOOR_PARAM_IS_STRUCTURAL);
                }
                else if (frameHost != null) {
                    return ParameterUtilsAc.GetParameterValueAsBooleanNotNullable(frameHost, BuiltInParameter.WALL_STRUCTURAL_SIGNIFICANT);
                }
            }
            catch { }
            return false;
        }

        #endregion



        /// <summary>
        /// Collects inserts and elements hosted by the host, then keeps those in the opening, door,
        /// window and generic model categories. A null host gives an empty list.
        /// </summary>
        public static List<Element> GetHostOpenings(HostObject host)
        {
            List<Element> openings = new List<Element>();
            if (host != null) {
                List<Element> openingElements = HostUtils.GetInserts(host, false);
                if (openingElements == null) {
                    openingElements = new List<Element>();
                }
                // Hosted elements without a category are dropped, then both sources are merged and
                // deduplicated by UniqueId, keeping the first of each.
                var painthatingElements = HostUtils.FindElementsHostetByElement(host, host.Document);
                if (!CollectionUtils.IsNullOrEmptyIList(painthatingElements)) {
                    painthatingElements.RemoveAll(x => x?.Category == null);
                    openingElements.AddRange(painthatingElements);
                    // Deduplication only runs when hosted elements were found, which is the only
                    // time duplicates can come in from the second source.
                    openingElements = openingElements.GroupBy(x => x.UniqueId).Select(g => g.FirstOrDefault()).ToList();
                }



                if (openingElements != null && openingElements.Count > 0) {
                    foreach (Element opening in openingElements) {
                        if (opening != null && opening.Category != null) {
                            BuiltInCategory categoryType = (BuiltInCategory)opening.Category.Id.IntOrLong();
                            if (categoryType == BuiltInCategory.OST_GenericModel) {
                                double width = 0.0, height = 0.0;
                                SystemOpeningUtilities.GetWidthAndHeight(opening as FamilyInstance, ref width, ref height);
                                // A generic model counts as an opening only when both its width
                                // and height are non-zero; otherwise it is skipped before the
                                // category check.
                                if (DoubleUtilities.IsDoublesEqual(width, 0.0) || DoubleUtilities.IsDoublesEqual(height, 0.0)) {
                                    continue;
                                }
                            }


                            if (categoryType == BuiltInCategory.OST_ArcWallRectOpening
                                || categoryType == BuiltInCategory.OST_DormerOpeningIncomplete
                                || categoryType == BuiltInCategory.OST_SWallRectOpening
                                || categoryType == BuiltInCategory.OST_StructuralFramingOpening
                                || categoryType == BuiltInCategory.OST_StructuralColumnOpening
                                || categoryType == BuiltInCategory.OST_FloorOpening
                                || categoryType == BuiltInCategory.OST_GenericModel
                                || categoryType == BuiltInCategory.OST_Doors
                                || categoryType == BuiltInCategory.OST_Windows) {
                                openings.Add(opening);
                            }
                        }
                    }
                }
            }


            return openings;
        }


        /// <summary>
        /// A Part is replaced by its parent element; anything else is cast directly. Either way a
        /// non-host element gives null.
        /// </summary>
        public static HostObject GetParentHostObject(Element frameHost)
        {
            if (frameHost is Part) {
                return PartUtilities.PartUtilities.GetPartParent(frameHost as Part) as HostObject;
            }
            else {
                return frameHost as HostObject;
            }
        }

        /// <summary>
        /// Only floors and roofs can be shape-edited here; every other host gives false.
        /// </summary>
        public static bool IsSlabShapeEditedAndFrameHorizontally(HostObject host)
        {
            if (host is Floor) {
                return FloorUtils.IsFloorSlabShapeEdited(host as Floor);
            }
            else if (host is RoofBase) {
                return RoofUtilities.IsRoofSlabShapeEdited(host as RoofBase);
            }
            return false;
        }
    }
}
