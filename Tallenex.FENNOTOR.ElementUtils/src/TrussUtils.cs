/*
 * Gathers and classifies the members of Revit trusses and answers questions about them and about
 * related elements. Member lists come from Truss.Members, with each id resolved to an element
 * through CollectorUtils. GetTrussMembers sorts beam members into sets by nonzero volume and by
 * chord or web usage, and GetAllNonEmptyTrussMembers returns only the nonzero-volume set.
 * CollectAllTrussJunctions first builds plane-bound location curves for the given members, then
 * groups the members meeting at each distinct point into AgaHub records. Many helpers catch every
 * exception and fall back to an empty or partial list, null, false, zero or the enum default.
 */
using Tallenex.MELVOTOR.CollectionExtensions;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using System.Linq;
using Tallenex.Mui;
using Tallenex.FENNOTOR.Pelvodor.Utilities;
using Tallenex.FENNOTOR.Pelvodor.Utilities.Extensions;
using Tallenex.MELVOTOR.Geometry;
using Tallenex.FENNOTOR.ElementUtils.StorageClasses;
namespace Tallenex.FENNOTOR.ElementUtils
{
    /// <summary>
    /// Holds only static helpers, so it is used without creating an instance.
    /// </summary>
    public class TrussUtils
    {
        /// <summary>
        /// The ref list is always replaced with a new one, so whatever the caller passed in is
        /// discarded; a null truss yields an empty list. A member that has subcomponents
        /// contributes its lowest-level subcomponents instead of itself, and any other member is
        /// added directly. An exception stops the loop and leaves the list as far as it got.
        /// </summary>
        public static void GetAllTrussMembers(Truss superComponent, ref List<Element> subComponents)
        {
            subComponents = new List<Element>();
            try
            {
                if (superComponent != null)
                {
                    foreach (ElementId id in superComponent.Members)
                    {
                        Element el = CollectorUtils.GetElement(superComponent.Document, id);
                        if (el != null)
                        {
                            FamilyInstance fi = el as FamilyInstance;
                            List<Element> subComps = SubComponentsUtils.GetSubComponents(fi);
                            // The fi null check sends elements that are not family instances down
                            // the else branch, where they are added directly.
                            if (fi != null && subComps != null && subComps.Count > 0)
                            {
                                SubComponentsUtils.GetAllLowestLevelSubcomonents(fi, ref subComponents, false);
                            }
                            else
                            {
                                // This duplicate check by element id covers only elements added
                                // directly, not those appended by GetAllLowestLevelSubcomonents.
                                if (!subComponents.Any(x => x.Id == el.Id))
                                {
                                    subComponents.Add(el);
                                }
                            }
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// The other four lists are filled but not used.
        /// </summary>
        public static List<FamilyInstance> GetAllNonEmptyTrussMembers(Truss truss)
        {
            List<FamilyInstance> allMembers = new List<FamilyInstance>();
            List<FamilyInstance> nonZeroVolumeAllMembers = new List<FamilyInstance>();
            List<FamilyInstance> nonZeroVolumeChords = new List<FamilyInstance>();
            List<long> nonZeroVolumeChordsIds = new List<long>();
            List<FamilyInstance> nonZeroVolumeWebs = new List<FamilyInstance>();
            TrussUtils.GetTrussMembers(
                truss
                , ref allMembers
                , ref nonZeroVolumeAllMembers
                , ref nonZeroVolumeChords
                , ref nonZeroVolumeChordsIds
                , ref nonZeroVolumeWebs);
            return nonZeroVolumeAllMembers;
        }
        /// <summary>
        /// All five output lists are recreated, so their incoming contents are ignored, and a null
        /// truss throws here. Only family instances that pass BeamUtils.isBeam are counted. A
        /// volume equal to zero within DoubleUtilities tolerance keeps a member in allMembers but
        /// out of every nonzero list. A nonzero member whose usage is neither chord nor web stays
        /// in nonZeroVolumeAllMembers and appears in neither subset.
        /// </summary>
        public static void GetTrussMembers(Truss truss, ref List<FamilyInstance> allMembers, ref List<FamilyInstance> nonZeroVolumeAllMembers, ref List<FamilyInstance> nonZeroVolumeChords, ref List<long> nonZeroVolumeChordsIds, ref List<FamilyInstance> nonZeroVolumeWebs)
        {
            allMembers = new List<FamilyInstance>();
            nonZeroVolumeAllMembers = new List<FamilyInstance>();
            nonZeroVolumeChords = new List<FamilyInstance>();
            nonZeroVolumeChordsIds = new List<long>();
            nonZeroVolumeWebs = new List<FamilyInstance>();

            foreach (ElementId id in truss.Members)
            {
                FamilyInstance wholepieceElement = CollectorUtils.GetElement(truss.Document, id) as FamilyInstance;
                if (wholepieceElement != null && BeamUtils.isBeam(wholepieceElement))
                {
                    allMembers.Add(wholepieceElement);
                    double volume = VolumeUtils.GetElementVolume(wholepieceElement);
                    if (!DoubleUtilities.IsDoublesEqual(0.0, volume))
                    {
                        nonZeroVolumeAllMembers.Add(wholepieceElement);
                        if (wholepieceElement.StructuralUsage == Autodesk.Revit.DB.Structure.StructuralInstanceUsage.TrussChord)
                        {
                            nonZeroVolumeChords.Add(wholepieceElement);
                            // The id list is filled in step with nonZeroVolumeChords, so both
                            // lists share the same order and count.
                            nonZeroVolumeChordsIds.Add(wholepieceElement.Id.IntOrLong());
                        }
                        else if (wholepieceElement.StructuralUsage == Autodesk.Revit.DB.Structure.StructuralInstanceUsage.TrussWeb)
                        {
                            nonZeroVolumeWebs.Add(wholepieceElement);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The ref list is reassigned with the extracted curves, so the caller gets them back along
        /// with the hubs. Each hub lists the members whose curve lies within IsOnCurveByDistance
        /// tolerance of its point. A failure on one point skips only that hub, and a failure
        /// outside the loop returns the hubs built so far.
        /// </summary>
        public static List<AgaHub> CollectAllTrussJunctions(List<FamilyInstance> members, ref List<FamilyInstanceCurve> memebersLocationCurves, Plane trussLocationLinePlane)
        {
            List<AgaHub> points = new List<AgaHub>();
            try
            {
                memebersLocationCurves = ExtractLocationCurvesForTrussMembers(members, trussLocationLinePlane);
                if (memebersLocationCurves != null && memebersLocationCurves.Count > 0)
                {
                    // Curves whose CurveOfInstance is null are left out of point gathering.
                    List<XYZ> allPoints = CurveArrayUtils.GetAllPoints(memebersLocationCurves.Where(c => c.CurveOfInstance != null).Select(c => c.CurveOfInstance).ToList(), false, false);
                    if (allPoints != null && allPoints.Count > 0)
                    {
                        // Merging coincident points means a point reached by several curves gives
                        // one hub listing all those members, not one hub per curve.
                        List<XYZ> distinctPoints = PointUtils.GetDistinctPoints(allPoints);
                        if (distinctPoints != null && distinctPoints.Count > 0)
                        {
                            List<FamilyInstanceCurve> locationCurves = memebersLocationCurves;
                            foreach (XYZ junction in distinctPoints)
                            {
                                try
                                {
                                    AgaHub agaHub = new AgaHub();
                                    agaHub.Point = junction;
                                    agaHub.ElementsInHub.AddRange(locationCurves.Where(x => CurveUtils.IsOnCurveByDistance(x.CurveOfInstance, junction)).Select(x => x.InstanceElement).ToList());
                                    points.Add(agaHub);
                                }
                                catch { }
                            }
                        }
                    }
                }
            }
            catch { }
            return points;
        }
        /// <summary>
        /// Members that are null or have no location curve are skipped. Each kept curve is paired
        /// with its instance and the shared plane. An exception returns the curves collected up to
        /// that point.
        /// </summary>
        public static List<FamilyInstanceCurve> ExtractLocationCurvesForTrussMembers(List<FamilyInstance> members, Plane trussLocationLinePlane)
        {
            List<FamilyInstanceCurve> memebersLocationCurves = new List<FamilyInstanceCurve>();
            try
            {
                foreach (FamilyInstance fam in members)
                {
                    if (fam != null)
                    {
                        Curve c = LocationUtils.GetLocationCurveCurve(fam);
                        if (c != null)
                        {
                            memebersLocationCurves.Add(new FamilyInstanceCurve(fam, c, trussLocationLinePlane));
                        }
                    }
                }
            }
            catch
            {

            }
            return memebersLocationCurves;
        }
        /// <summary>
        /// The type and sketch plane are reduced to ids, so a null argument throws here before any
        /// creation is attempted.
        /// </summary>
        public static Truss NewTruss(Document document, TrussType trussType, SketchPlane trussSkechPlane, Curve trussCurve)
        {
            return NewTruss(document, trussType.Id, trussSkechPlane.Id, trussCurve);
        }
        public static Truss NewTruss(Document document, ElementId trussTypeId, ElementId trussSkechPlaneId, Curve trussCurve)
        {
            // Truss.Create adds an element to the document, so it needs an open transaction.
            return Truss.Create(document, trussTypeId, trussSkechPlaneId, trussCurve);
        }
        /// <summary>
        /// Returns null, not an empty list, when nothing matches or anything fails. Candidates are
        /// non-type, non-structural elements whose bounding box intersects this element's box,
        /// minus the excluded ids. Only those with both Host and HostFace set are kept. The host is
        /// not compared with the given element, so instances hosted on other nearby elements are
        /// returned as well.
        /// </summary>
        public static List<FamilyInstance> GetFaceBasedHostedElements(Document document, Element element, List<ElementId> toExclude)
        {
            List<FamilyInstance> hostedElements = null;
            try
            {
                // Passing null to get_BoundingBox asks for the model box rather than a view's box;
                // a missing outline gives null.
                Outline o = BoundingBoxUtils.GetOutline(element.get_BoundingBox(null));
                if (o != null)
                {
                    try
                    {
                        ElementStructuralTypeFilter structuralFlter = new ElementStructuralTypeFilter(StructuralType.NonStructural);

                        BoundingBoxIntersectsFilter boundingBoxIntersectsFilter = new BoundingBoxIntersectsFilter(o);

                        FilteredElementCollector collector = new FilteredElementCollector(document).WhereElementIsNotElementType();
                        // The exclusion is applied only for a non-empty list; a null or empty list
                        // excludes nothing.
                        if(toExclude != null && toExclude.Count > 0)
                        {
                            collector.Excluding(toExclude);
                        }
                        LogicalAndFilter hostStructureFilter = new LogicalAndFilter(boundingBoxIntersectsFilter, structuralFlter);

                        List<Element> elements = collector.WherePasses(hostStructureFilter).ToList();
                        if (elements != null && elements.Count > 0)
                        {
                            List<FamilyInstance> hostedFamilies = GeneralUtils.ConvertToList(elements)
                                .Where(h => h.Host != null && h.HostFace != null).ToList();
                            if (hostedFamilies != null && hostedFamilies.Count() > 0)
                            {
                                hostedElements = hostedFamilies.ToList();
                            }
                            else
                            {
                                hostedElements = null;
                            }
                        }
                    }
                    catch
                    {
                        hostedElements = null;
                    }
                }
            }
            catch
            {
                hostedElements = null;
            }
            return hostedElements;
        }

        /// <summary>
        /// An empty list gives false, and a null list throws inside the try and also gives false.
        /// </summary>
        public static bool AnyTrussIsMetal(List<Truss> trussed)
        {
            try
            {
                return trussed.Any(x => TrussUtils.IsMetalTrussByMetalTrussParam(x.TrussType));

            }
            catch
            {

            }
            return false;
        }
        /// <summary>
        /// The boolean "Metal Truss" parameter is read from the type; any exception during the read
        /// leaves the result false.
        /// </summary>
        public static bool IsMetalTrussByMetalTrussParam(TrussType trussType)
        {
            bool isMetal = false;
            try
            {
                isMetal = ParameterUtilsAc.GetParameterValueAsBooleanNotNullable(trussType, "Metal Truss");
            }
            catch { }
            return isMetal;
        }
        /// <summary>
        /// Reads the member's type key from the truss itself. A chord that is not a member of this
        /// truss, or a null argument, ends in the catch and returns false.
        /// </summary>
        public static bool IsTopChord(Truss truss, FamilyInstance chord)
        {
            try
            {
                TrussMemberInfo tmi = truss.GetTrussMemberInfo(chord.Id);
                TrussMemberType mt = tmi.memberTypeKey;
                if (mt == TrussMemberType.TopChord)
                {
                    return true;
                }
            }
            catch { }
            return false;
        }
        /// <summary>
        /// Same lookup as IsTopChord, matched against the bottom chord type instead.
        /// </summary>
        public static bool IsBottomChord(Truss truss, FamilyInstance chord)
        {
            try
            {
                TrussMemberInfo tmi = truss.GetTrussMemberInfo(chord.Id);
                TrussMemberType mt = tmi.memberTypeKey;
                if (mt == TrussMemberType.BottomChord)
                {
                    return true;
                }
            }
            catch { }
            return false;
        }
        /// <summary>
        /// If "Face Offset" is present and not zero, returns its value * 2.
        /// Otherwise returns the beam "b" dimension.
        /// </summary>
        public static double GetFlangeValue(Element trussChordOrWeb)
        {
            double val = 0;
            try
            {
                double b = ParameterUtilsAc.GetParameterValueInstaceOrTypeDoubleNotNulable(trussChordOrWeb, "Face Offset");
                // For example, a Face Offset of 0.25 gives 0.5, while a Face Offset of 0 falls
                // through to the beam b dimension; an exception returns 0.
                if (!DoubleUtilities.IsDoublesEqual(b, 0))
                {
                    val = b * 2;
                }
                else
                {
                    val = BeamUtils.GetBeamB(trussChordOrWeb);
                }
            }
            catch { }
            return val;
        }
        /// <summary>
        /// Two members of the same truss with equal member type keys give true; a failed lookup for
        /// either one gives false.
        /// </summary>
        public static bool IsSameTrussMemberType(Truss truss, FamilyInstance chord1, FamilyInstance chord2)
        {
            try
            {
                TrussMemberInfo tmi1 = truss.GetTrussMemberInfo(chord1.Id);
                TrussMemberInfo tmi2 = truss.GetTrussMemberInfo(chord2.Id);
                if (tmi1.memberTypeKey == tmi2.memberTypeKey)
                {
                    return true;
                }
            }
            catch { }
            return false;
        }
        /// <summary>
        /// On null input or a failed lookup the enum's default value is returned, which callers
        /// cannot tell apart from a member that really has that type.
        /// </summary>
        public static TrussMemberType GetTrussMemberType(Truss truss, FamilyInstance trussElement)
        {
            try
            {
                if (truss != null && trussElement != null)
                {
                    TrussMemberInfo tmi = truss.GetTrussMemberInfo(trussElement.Id);
                    if(tmi != null)
                    {
                        return tmi.memberTypeKey;
                    }
                }
            }
            catch { }
            return default(TrussMemberType);
        }

        /// <summary>
        /// Starts from the current selection limited to the given category id list and drops
        /// trusses whose type is metal. Only when nothing is left does it prompt the user once,
        /// using WoodTrussSelectionFilter and a localized message. A null prompt result adds
        /// nothing, so the list can come back empty.
        /// </summary>
        public static List<Element> GetOrPromptToSelectWoodTruss(UIDocument uiDoc)
        {
            List<Element> selectedTrusses = SelectionUtils.GetElementsFromSelection(uiDoc, new List<long>() { -2009600L });
            if (!CollectionUtils.IsNullOrEmptyIList(selectedTrusses))
            {
                selectedTrusses.RemoveAll(x => IsMetalTrussByMetalTrussParam((x as Truss).TrussType));
            }
            if (selectedTrusses.Count == 0)
            {
                ISelectionFilter sf = new WoodTrussSelectionFilter();
                Element e = SelectionUtils.PromptUserToSelectInModel(uiDoc, ObjectType.Element, sf, Localization.GetString("messagePleaseSelectTruss"), true);
                if (e != null)
                {
                    selectedTrusses.Add(e);
                }
            }
            return selectedTrusses;
        }
        /// <summary>
        /// Builds a plane from the vector returned by GetPerpendicularVectorToCurveUp for the truss
        /// location line, together with the line's start point. The truss location must be readable
        /// as a line, and there is no catch here.
        /// </summary>
        public static Plane GetTrussLocationLinePlane(Truss truss)
        {
            Line lineTruss = LocationUtils.GetLocationCurveLine(truss);
            return PlaneUtils.NewPlane(VectorUtils.GetPerpendicularVectorToCurveUp(lineTruss), lineTruss.GetEndPoint(0));
        }

    }
    /// <summary>
    /// Reads and writes view names without ever throwing to the caller.
    /// </summary>
    public static class ViewExtensions
    {
        public static string GetViewName(this View v)
        {
            try
            {
                if (v != null)
                {
                    return v.Name;
                }
            }
            catch (Exception)
            {
            }
            // A null view or a failed read both give an empty string.
            return string.Empty;
        }
        /// <summary>
        /// A null view is ignored, and a name that Revit rejects leaves the view unchanged with no
        /// error reported.
        /// </summary>
        public static void SetViewName(this View v, string name)
        {
            try
            {
                if (v != null)
                {
                    v.Name = name;
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
