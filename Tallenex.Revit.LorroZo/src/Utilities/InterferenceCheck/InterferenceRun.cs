/*
 * Finds the elements that physically overlap a given Revit element inside the same room or space.
 * It builds a test solid (a cylinder, a sphere, a half sphere, or the element's own geometry) and
 * runs an ElementIntersectsSolidFilter over the element ids listed for that space. Callers pass
 * two dictionaries: one maps an element id to its space id, the other maps a space id to the ids
 * of the elements in that space, and together they narrow every collector. Hits are appended to a
 * ref list that is created only when needed, and a per-call HashSet of integer ids stops the same
 * element being added twice in one call. The controller overload picks the shape and its rule
 * parameters by category key, and falls back to RunInterferenceCheckForElement whenever no test
 * solid results.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Tallenex.Revit.LorroZo.Utilities.InterferenceCheckInterferenceRun;
using Tallenex.Revit.LorroZo.Utilities.InterferenceCheck.Controllers;
using Tallenex.Revit.LorroZo.Common.Serializations.RuleParameters;
using Tallenex.Revit.LorroZo.Utilities.InterferenceCheck.Enums;
using Tallenex.Revit.LorroZo.Common;
using Tallenex.Revit.UnitUtilitiesLD;
using Tallenex.Revit.LorroZo.Common.Extensions;
using Tallenex.Revit.LorroZo.Common.Revit;
using Tallenex.Revit.LorroZo.Common.Revit.ParameterSet;
using Tallenex.Revit.LorroZo.Utilities.InterferenceCheck.Structures.DictionaryData;
using Tallenex.Revit.LorroZo.MEP.Utilities;


namespace Tallenex.Revit.LorroZo.Utilities.InterferenceCheck
{
    /// <summary>
    /// Tình tan va cham
    /// </summary>
    public class InterferenceRun : I_InterferenceRun
    {
        /// <summary>
        /// Banan kinh tính từ tâm cho boundingbox :-)
        /// </summary>
        public double DefaultRadius = MyUnit.CovertToAPI(500, DisplayUnitType.DUT_MILLIMETERS);

        /// <summary>
        /// HAm khoi tao
        /// </summary>
        public InterferenceRun()
        {
        }

        /// <summary>
        /// Phương pháp Boundingbox
        /// </summary>
        /// <param name="element">Thiết bị tiêu lửa</param>
        /// <param name="intersectingElements"></param>
        /// <param name="defaultRadius"></param>
        /// <param name="elementSpaceDictionary"></param>
        /// <param name="spaceElementsDictionary"></param>
        public void RunInterferenceCheckForSelectedSprinkler(
            Element element,
            ref List<Element> intersectingElements,
            double defaultRadius,
            Dictionary<int, int> elementSpaceDictionary,
            Dictionary<int, List<ElementId>> spaceElementsDictionary)
        {
            // Holds the integer ids added during this call only, so an element already in
            // intersectingElements from an earlier call can still be added again.
            HashSet<int> insertedElements = new HashSet<int>();
            try
            {
                // Only point-based family instances are tested; any other element leaves
                // intersectingElements unchanged.
                if (element != null && element is FamilyInstance && element.Location != null
                    && element.Location is LocationPoint)
                {
                    // Passing a null view asks Revit for the model extents rather than the extents
                    // in a particular view.
                    var boundingbox = element.get_BoundingBox(null as View);
                    if (boundingbox != null)
                    {
                        FamilyInstance instance = element as FamilyInstance;
                        if (instance != null)
                        {

                            // The instance transform supplies BasisZ, the direction along which
                            // the cylinder is extruded further down.
                            Transform trans = instance.GetTransform();

                            if (trans != null && trans.BasisZ != null)
                            {

                                // Both dictionary indexers throw KeyNotFoundException when the
                                // element or its space is missing; the outer catch absorbs it and
                                // nothing is added.
                                int elementSpaceId = elementSpaceDictionary[element.Id.IntegerValue];
                                List<ElementId> elementIds = spaceElementsDictionary[elementSpaceId];
                                          
                                if (elementIds != null && elementIds.Count > 0)
                                {
                                    XYZ point = (instance.Location as LocationPoint).Point;
                                    XYZ boxMin = boundingbox.Min;
                                    XYZ boxMax = boundingbox.Max;
                                    // boxMid shares the maximum X and Y with the minimum Z, so its
                                    // distance to boxMin is the diagonal of the box's footprint on
                                    // the horizontal plane.
                                    XYZ boxMid = new XYZ(boxMax.X, boxMax.Y, boxMin.Z);
                                    double height = boxMid.DistanceTo(boxMin);
                                    // Half the footprint diagonal is used as the radius. For
                                    // example, a 0.6 by 0.8 footprint has a diagonal of 1.0, which
                                    // gives a radius of 0.5, and defaultRadius replaces it if
                                    // larger.
                                    height = height / 2;
                                    if (height < defaultRadius)
                                    {
                                        height = defaultRadius;
                                    }
                                    // boxHeight differs from boxMin only in Z, so heightM is the
                                    // vertical size of the box.
                                    XYZ boxHeight = new XYZ(boxMin.X, boxMin.Y, boxMax.Z);
                                    double heightM = boxHeight.DistanceTo(boxMin);
                                    //tạo solid
                                    CurveLoop curveloop = new CurveLoop();
                                    XYZ center = point;
                                    Autodesk.Revit.ApplicationServices.Application app = instance.Document.Application;
                                    // The circle lies in the global XY plane around the location
                                    // point, even though the extrusion follows the instance's own
                                    // BasisZ.
                                    Arc arc1 = MyGeometry.NewArc(app.Create, center, height, 0, Math.PI, XYZ.BasisX, XYZ.BasisY);
                                    Arc arc2 = MyGeometry.NewArc(app.Create, center, height, Math.PI, 2 * Math.PI, XYZ.BasisX, XYZ.BasisY);
                                    // The two half arcs, 0 to π and π to 2π, join end to end so
                                    // the loop closes into a full circle.
                                    curveloop.Append(arc1);
                                    curveloop.Append(arc2);
                                    List<CurveLoop> curveLoops = new List<CurveLoop>();
                                    curveLoops.Add(curveloop);
                                    // The extrusion starts in the plane of the circle at the
                                    // location point and runs heightM along BasisZ, so the
                                    // cylinder covers the region from the location point in that
                                    // direction.
                                    Solid solid = GeometryCreationUtilities.CreateExtrusionGeometry(curveLoops, trans.BasisZ, heightM);

                                    // The candidate set holds only the elements recorded for the
                                    // instance's space, so elements in other spaces never count,
                                    // however close they are.
                                    FilteredElementCollector collector = new FilteredElementCollector(instance.Document, elementIds);
                                 
                                    List<ElementId> eles = new List<ElementId>();
                                    try
                                    {
                                        // A host lookup can throw; the empty catch lets the check
                                        // continue with only the instance itself excluded.
                                        ElementInfoCS cs = ElementInfoCS.GetHostData(instance);
                                        if (cs != null && cs.HostElement != null && cs.HostElement.Id != ElementId.InvalidElementId)
                                        {
                                            eles.Add(cs.HostElement.Id);
                                        }
                                    }
                                    catch
                                    { }
                                    eles.Add(instance.Id);
                                    // The host and the instance are excluded because they touch or
                                    // contain the cylinder and would always report a hit.
                                    collector.Excluding(eles);
                                    // The solid test runs only on the ids already in the
                                    // collector, which keeps the geometric check to that space.
                                    IList<Element> elements = collector.WherePasses(new ElementIntersectsSolidFilter(solid)).ToElements();
                                    if (elements != null && elements.Count > 0)
                                    {
                                        if (intersectingElements == null)
                                        {
                                            intersectingElements = new List<Element>();

                                        }
                                        foreach (var ele in elements)
                                        {
                                            try
                                            {
                                                // Skips null entries, invalid ids, the checked
                                                // element itself and ids already added in this call.
                                                if (ele != null && ele.Id != ElementId.InvalidElementId && ele.Id.IntegerValue != element.Id.IntegerValue && !insertedElements.Contains(ele.Id.IntegerValue))
                                                {
                                                    intersectingElements.Add(ele);
                                                    insertedElements.Add(ele.Id.IntegerValue);

                                                }
                                            }
                                            catch
                                            { }

                                        }
                                        // Clears the returned list and disposes the collector
                                        // right after use; neither is referenced afterwards.
                                        elements.Clear();
                                    }
                                    collector.Dispose();
                                }

                            }
                        }
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Dung toàn bộ phòng để check
        /// </summary>
        /// <param name="element"></param>
        /// <param name="intersectingElements"></param>
        /// <param name="elementSpaceDictionary"></param>
        /// <param name="spaceElementsDictionary"></param>
        public void RunInterferenceCheckForElement(
            Element element,
            ref List<Element> intersectingElements,
            Dictionary<int, int> elementSpaceDictionary,
            Dictionary<int, List<ElementId>> spaceElementsDictionary)
        {
            try
            {
                // Nothing happens unless the element has an entry in the space map. A null element
                // throws here and the outer catch absorbs it.
                if (elementSpaceDictionary != null && elementSpaceDictionary.Count > 0 && elementSpaceDictionary.ContainsKey(element.Id.IntegerValue))
                {
                    HashSet<int> insertedElements = new HashSet<int>();
                    //Phòng dicision
                    SpatialElement spatialElement = ElementInfoCS.GetElement(element.Document, elementSpaceDictionary[element.Id.IntegerValue]) as SpatialElement;
                    if (spatialElement != null)
                    {
                        //Element phong
                        int elementSpaceId = elementSpaceDictionary[element.Id.IntegerValue];
                        // Throws when the space id has no list in spaceElementsDictionary; the
                        // outer catch then ends the method with no change.
                        List<ElementId> elementIds = spaceElementsDictionary[elementSpaceId];
                        if (elementIds != null && elementIds.Count > 0)
                        {
                            // The element's own solids serve as test volumes, so only real overlap
                            // counts, with no added clearance.
                            List<Solid> solids = MyGeometry.GetSolids(element);
                            if (solids != null && solids.Count > 0)
                            {
                                // A failed host lookup leaves hostDatatmp null, and then only the
                                // element itself is excluded.
                                ElementInfoCS hostDatatmp = null;
                                try
                                {
                                    hostDatatmp = ElementInfoCS.GetHostData(element);
                                }
                                catch
                                { }
                                List<ElementId> eles = new List<ElementId>();
                                if (hostDatatmp != null && hostDatatmp.HostElement != null && hostDatatmp.HostElement.Id != null)
                                {
                                    eles.Add(hostDatatmp.HostElement.Id);
                                }

                                eles.Add(element.Id);
                                // Each solid gets its own collector. Excluding and WherePasses
                                // narrow the collector they are called on, so reusing one
                                // collector would stack the filters from earlier solids.
                                foreach (Solid s in solids)
                                {
                                    if (s != null && solids != null)
                                    {
                                        //Lọc các element có trong phòng
                                        FilteredElementCollector collector = new FilteredElementCollector(element.Document, elementIds);
                                        collector.Excluding(eles);
                                        ElementIntersectsSolidFilter sfilter = new ElementIntersectsSolidFilter(s);
                                        IList<Element> elements = collector.WherePasses(sfilter).ToElements();
                                        if (elements != null && elements.Count > 0)
                                        {
                                            if (intersectingElements == null)
                                            {
                                                intersectingElements = new List<Element>();

                                            }
                                            foreach (var ele in elements)
                                            {
                                                try
                                                {
                                                    // The element itself needs no check here because the
                                                    // collector already excludes it. An element hit by
                                                    // several solids is added only once through
                                                    // insertedElements.
                                                    if (ele != null && ele.Id != null && !insertedElements.Contains(ele.Id.IntegerValue))
                                                    {
                                                        intersectingElements.Add(ele);
                                                        insertedElements.Add(ele.Id.IntegerValue);

                                                    }
                                                }
                                                catch
                                                { }

                                            }


                                        }

                                        // Filter, result list and collector are released for each
                                        // solid before the next one is processed.
                                        sfilter.Dispose();
                                        if (elements != null)
                                        {
                                            elements.Clear();
                                        }
                                        collector.Dispose();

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
           
        }

        /// <summary>
        /// Dùng hình trục cho ĐIỀU HÒA
        /// </summary>
        /// <param name="element"></param>
        /// <param name="intersectingElements"></param>
        /// <param name="shape"></param>
        /// <param name="ruleParameterSet"></param>
        /// <param name="elementSpaceDictionary"></param>
        /// <param name="spaceElementsDictionary"></param>
        public void RunInterferenceCheckForSelectedSprinkler1(
            Element element,
            ref List<Element> intersectingElements,
            SolidProfileShape shape,
            RuleParameterSet ruleParameterSet,
            Dictionary<int, int> elementSpaceDictionary,
            Dictionary<int, List<ElementId>> spaceElementsDictionary)
        {
            // Fresh for each call, like the dedup set in the bounding-box method.
            HashSet<int> insertedElements = new HashSet<int>();
            try
            {
                // Accepts only point-based family instances, as in the bounding-box method above.
                if (element != null && element is FamilyInstance && element.Location != null
                    && element.Location is LocationPoint)
                {
                    var boundingbox = element.get_BoundingBox(null as View);
                    if (boundingbox != null)
                    {
                        FamilyInstance instance = element as FamilyInstance;
                        if (instance != null)
                        {
                            Transform trans = instance.GetTransform();

                            if (trans != null && trans.BasisZ != null)
                            {
                                Solid solid = null;
                                // Missing dictionary entries throw here and are absorbed by the
                                // outer catch.
                                int elementSpaceId = elementSpaceDictionary[element.Id.IntegerValue];
                                List<ElementId> elementIds = spaceElementsDictionary[elementSpaceId];
                                if (elementIds != null && elementIds.Count > 0)
                                {
                                    // Only the Cilinder shape builds a solid here; other shape
                                    // values leave solid null.
                                    if (shape == SolidProfileShape.Cilinder)
                                    {
                                        // The rule radius and height act as minimums: the values
                                        // taken from the bounding box are raised to them when
                                        // smaller.
                                        double radius = ruleParameterSet.GetValueDouble1(InterferenceCheckConstants.Radius_ParameterName);
                                        double height = ruleParameterSet.GetValueDouble1(InterferenceCheckConstants.Height_ParameterName);

                                        //giá trị tâm
                                        XYZ point = (instance.Location as LocationPoint).Point;
                                        XYZ boxMin = boundingbox.Min;
                                        XYZ boxMax = boundingbox.Max;
                                        XYZ boxMid = new XYZ(boxMax.X, boxMax.Y, boxMin.Z);
                                        // Half the footprint diagonal again. For example, a 0.5
                                        // box radius with a rule radius of 1.0 gives r = 1.0, and
                                        // a box height of 2.0 with a rule height of 1.5 keeps
                                        // heightM = 2.0.
                                        double r = boxMid.DistanceTo(boxMin);
                                        r = r / 2;
                                        if (r < radius)
                                        {
                                            r = radius;
                                        }
                                        XYZ boxHeight = new XYZ(boxMin.X, boxMin.Y, boxMax.Z);
                                        double heightM = boxHeight.DistanceTo(boxMin);
                                        if (heightM < height)
                                        {
                                            heightM = height;
                                        }
                                        //tạo vùng chiếu
                                        List<CurveLoop> curveLoops = MyGeometry.GetCircle(instance.Document.Application, point, r, trans.BasisX, trans.BasisY);
                                        solid = GeometryCreationUtilities.CreateExtrusionGeometry(curveLoops, trans.BasisZ, heightM);
                                    }
                                    //Lọc các element có trong phòng
                                    FilteredElementCollector collector = new FilteredElementCollector(instance.Document, elementIds);
                                    // The host, when found, and the instance itself are excluded
                                    // so they don't register as their own collisions.
                                    List<ElementId> eles = new List<ElementId>();
                                    try
                                    {
                                        ElementInfoCS cs = ElementInfoCS.GetHostData(instance);
                                        if (cs != null && cs.HostElement != null && cs.HostElement.Id != ElementId.InvalidElementId)
                                        {
                                            eles.Add(cs.HostElement.Id);
                                        }
                                    }
                                    catch
                                    { }
                                    eles.Add(instance.Id);
                                    collector.Excluding(eles);
                                    IList<Element> elements = collector.WherePasses(new ElementIntersectsSolidFilter(solid)).ToElements();

                                    if (elements != null && elements.Count > 0)
                                    {
                                        if (intersectingElements == null)
                                        {
                                            intersectingElements = new List<Element>();

                                        }
                                        foreach (var ele in elements)
                                        {
                                            try
                                            {
                                                // The same rules as the other methods: skip nulls,
                                                // invalid ids, the element itself and repeats in
                                                // this call.
                                                if (ele != null && ele.Id != ElementId.InvalidElementId && ele.Id.IntegerValue != element.Id.IntegerValue && !insertedElements.Contains(ele.Id.IntegerValue))
                                                {
                                                    intersectingElements.Add(ele);
                                                    insertedElements.Add(ele.Id.IntegerValue);

                                                }
                                            }
                                            catch
                                            { }

                                        }

                                        elements.Clear();
                                    }


                                    collector.Dispose();

                                }


                            }


                        }

                    }

                }

            }
            catch
            {

            }
        }

        /// <summary>
        /// Dùng hình trục cho DÒNG CHẢY
        /// </summary>
        /// <param name="element"></param>
        /// <param name="intersectingElements"></param>
        /// <param name="interferenceController"></param>
        /// <param name="elementSpaceDictionary"></param>
        /// <param name="spaceElementsDictionary"></param>
        public void RunInterferenceCheckForSelectedSprinkler1(
            Element element,
            ref List<Element> intersectingElements,
            InterferenceCheckController interferenceController,
            Dictionary<int, int> elementSpaceDictionary,
            Dictionary<int, List<ElementId>> spaceElementsDictionary)
        {
            // This set is passed on to GetIntersectElements, so dedup covers only this call.
            HashSet<int> insertedElements = new HashSet<int>();
            try
            {
                // A null Category throws here and the surrounding catch absorbs it. A null key
                // means no rule covers this category, so the element's own geometry is used
                // instead.
                string key = interferenceController.GetKeyByRelatedCategory4AllCategories(element.Category.Id.IntegerValue);
                if (key == null)
                {
                    RunInterferenceCheckForElement(element, ref intersectingElements,
                                                 elementSpaceDictionary,
                                                 spaceElementsDictionary);
                    return;
                }

                // When the rule's location check fails for this element, the plain geometry check
                // is used instead of a shaped volume.
                if (!interferenceController.CheckLocation(key, element))
                {
                    RunInterferenceCheckForElement(element, ref intersectingElements,
                                                 elementSpaceDictionary,
                                                 spaceElementsDictionary);
                    return;
                }
                // The shape and the parameter set come from the same key, so the radius and height
                // read later belong to this category's rule.
                SolidProfileShape shape = interferenceController.GetShape(key);
                RuleParameterSet ruleParameterSet = interferenceController.GetRuleParameterSet(key);

                Solid proximitySolid = null;

                // Both lookups run before the location test. A missing entry throws and ends the
                // method through the catch, even where the fallback would otherwise run.
                int elementSpaceId = elementSpaceDictionary[element.Id.IntegerValue];
                List<ElementId> elementIds = spaceElementsDictionary[elementSpaceId];

                // Point-based family instances can use a cylinder, a full sphere or a half sphere.
                // Each builder centers its solid on the first connector, not on the location
                // point.
                if (element != null && element is FamilyInstance && element.Location != null
                    && element.Location is LocationPoint)
                {

                    FamilyInstance instance = element as FamilyInstance;
                    // With no candidate ids, no solid is built, so the code falls through to the
                    // fallback at the null check.
                    if (instance != null && elementIds != null && elementIds.Count > 0)
                    {
                        switch (shape)
                        {
                            case SolidProfileShape.Cilinder:
                                proximitySolid = GetProximilitySolidCilinder(ruleParameterSet, instance);
                                break;
                            case SolidProfileShape.SolidSphere:
                                proximitySolid = GetProximilitySolidSphere(ruleParameterSet, instance, false);
                                break;
                            case SolidProfileShape.HalfSolidSphere:
                                proximitySolid = GetProximilitySolidSphere(ruleParameterSet, instance, true);
                                break;
                        }
                    }

                }
                else if (element != null && element.Location != null && element.Location is LocationCurve)
                {
                    if (shape == SolidProfileShape.Cilinder)
                    {
                        proximitySolid = GetProximilitySolidRound(ruleParameterSet, element);
                    }
                }
                // No solid is built for an unknown shape, for an unsupported location type, or
                // when a builder fails and returns null; each of these falls back to the element's
                // own solids.
                if (proximitySolid == null)
                {
                    RunInterferenceCheckForElement(element, ref intersectingElements,
                                                 elementSpaceDictionary,
                                                 spaceElementsDictionary);
                    return;
                }

                // Collects every candidate in the space that touches the proximity solid,
                // excluding the element and its host.
                GetIntersectElements(element, ref intersectingElements, insertedElements, proximitySolid, elementIds);

            }
            catch { }
        }

        /// <summary>
        /// Dung hình trụ điều hòa - tròn.
        /// </summary>
        /// <param name="ruleParameterSet"></param>
        /// <param name="element"></param>
        /// <returns></returns>
        private Solid GetProximilitySolidRound(RuleParameterSet ruleParameterSet, Element element)
        {
            try
            {
                // The rule radius is the clearance around the curve; the curve's diameter is added
                // to it further down.
                double radius = ruleParameterSet.GetValueDouble1(InterferenceCheckConstants.Radius_ParameterName);
                
                // Only straight lines are handled; an arc or any other curve makes the `as` cast
                // yield null, and the caller falls back.
                Line curve = MyGeometry.GetLocationCurveCurve(element) as Line;

                if(curve == null)
                {
                    return null;
                }
                // The tube starts at end 0 and runs curve.Length along the line direction, so it
                // covers the whole segment.
                XYZ startpoint = MyGeometry.GetEndPoint(curve, 0);

                XYZ vectorX = MyGeometry.GetVectorOfCurve(curve);
                // vectorY is perpendicular to both the pipe and global Z, and vectorZ completes a
                // frame at right angles to the pipe. For a vertical pipe the first cross product
                // has zero length, so global X is used instead.
                XYZ vectorY = vectorX.CrossProduct(XYZ.BasisZ);
                if (vectorY.IsZeroLength())
                {
                    vectorY = vectorX.CrossProduct(XYZ.BasisX);
                }

                // vectorZ is perpendicular to both the line and vectorY, so vectorY and vectorZ
                // span the cross-section plane in which the circle is drawn.
                XYZ vectorZ = vectorX.CrossProduct(vectorY);
                // Adding half the diameter measures the clearance from the curve's outer surface.
                // For example, a rule radius of 0.5 and a diameter of 0.2 give 0.6.
                double diameter = Tallenex.Revit.LorroZo.Common.ElementInfoCS.GetParameterValueAsDoubleNotNullable(element, Autodesk.Revit.DB.BuiltInParameter.RBS_CURVE_DIAMETER_PARAM);

                    radius = radius + diameter/2;

             
                    List<CurveLoop> curveLoops = MyGeometry.GetCircle(element.Document.Application, startpoint, radius, vectorY, vectorZ);

               
                    Solid solid = GeometryCreationUtilities.CreateExtrusionGeometry(curveLoops, vectorX, curve.Length);

                

                    return solid;

            }
            catch (Exception ex)
            {

                // Any failure while building the geometry is logged and the method returns null,
                // which sends the caller to the fallback.
                DebugUtilities.WriteLine(" aaaa  ", ex);

            }
            return null;

        }

        /// <summary>
        /// Dùng hình trụ điều hòa - trụ tròn
        /// </summary>
        /// <param name="ruleParameterSet"></param>
        /// <param name="familyInstance"></param>
        /// <returns></returns>
        private static Solid GetProximilitySolidCilinder(RuleParameterSet ruleParameterSet, FamilyInstance familyInstance)
        {
            try
            {
                // Facing and hand orientations are required because they set the plane of the
                // circle profile.
                if (familyInstance == null || familyInstance.FacingOrientation == null || familyInstance.HandOrientation == null)
                {
                    return null;
                }
                Document document = familyInstance.Document;
                XYZ origin = MyGeometry.GetLocationPointPoint(familyInstance);
                if (origin == null)
                {
                    return null;
                }
                BoundingBoxXYZ boundingbox = familyInstance.get_BoundingBox(null);
                if (boundingbox == null)
                {
                    return null;
                }
                // Only the first connector is read: its origin becomes the center of the circle
                // and its Z axis sets the extrusion direction.
                List<Connector> connectors = MEPSystemUtilities.GetConnectors(familyInstance);
                if (connectors == null && connectors.Count != 1)
                {
                    return null;
                }
                XYZ origin1 = connectors[0].Origin;
                XYZ direct = connectors[0].CoordinateSystem.BasisZ;

                Line line = MyGeometry.NewLineUnbound(document.Application.Create, origin, direct);
                List<XYZ> points = new List<XYZ>();
                points.Add(MyGeometry.GetPointProjected(line, boundingbox.Min));
                points.Add(MyGeometry.GetPointProjected(line, boundingbox.Max));

                IEnumerable<XYZ> mixmax = points.Select(item => new { item, dist = origin1.DistanceTo(item) }).OrderByDescending(a => a.dist).Select(a => a.item);
                XYZ last = mixmax.FirstOrDefault();

                // Unlike the bounding-box methods, the radius and height come straight from the
                // rule, with no minimum taken from the box.
                double radius = ruleParameterSet.GetValueDouble1(InterferenceCheckConstants.Radius_ParameterName);
                double height = ruleParameterSet.GetValueDouble1(InterferenceCheckConstants.Height_ParameterName);

                double _radius = radius;

                double _height = height;

                // The circle lies in the plane spanned by the instance's facing and hand
                // orientations, centered at the connector origin.
                List<CurveLoop> curveLoops = MyGeometry.GetCircle(familyInstance.Document.Application, origin1, _radius, familyInstance.FacingOrientation, familyInstance.HandOrientation);
                // Extruding along the negated connector Z axis by the rule height builds the
                // cylinder on the side opposite to the direction the connector's Z axis points.
                Solid solid = GeometryCreationUtilities.CreateExtrusionGeometry(curveLoops, direct * -1.0, _height);
                return solid;

            }
            catch (Exception ex)
            {

                // On an exception the error is logged and null is returned, which makes the caller
                // fall back.
                DebugUtilities.WriteLine(" aaaa  ", ex);

            }
            return null;

        }

        /// <summary>
        /// Dùng hình cầu điều hòa - cả hoặc nửa hình cầu
        /// </summary>
        /// <param name="ruleParameterSet"></param>
        /// <param name="familyInstance"></param>
        /// <param name="half"></param>
        /// <returns></returns>
        private static Solid GetProximilitySolidSphere(RuleParameterSet ruleParameterSet, FamilyInstance familyInstance, bool half)
        {
            try
            {
                // Facing and hand orientations set the plane of the half-disk profile that is
                // revolved below.
                if (familyInstance == null || familyInstance.FacingOrientation == null || familyInstance.HandOrientation == null)
                {
                    return null;
                }
                Document document = familyInstance.Document;
                XYZ origin = MyGeometry.GetLocationPointPoint(familyInstance);
                if (origin == null)
                {
                    return null;
                }
                BoundingBoxXYZ boundingbox = familyInstance.get_BoundingBox(null);
                if (boundingbox == null)
                {
                    return null;
                }
                // As in the cylinder builder, the first connector supplies the center.
                List<Connector> connectors = MEPSystemUtilities.GetConnectors(familyInstance);
                if (connectors == null && connectors.Count != 1)
                {
                    return null;
                }
                XYZ origin1 = connectors[0].Origin;
                XYZ direct = connectors[0].CoordinateSystem.BasisZ;

                Line line = MyGeometry.NewLineUnbound(document.Application.Create, origin, direct);
                List<XYZ> points = new List<XYZ>();
                points.Add(MyGeometry.GetPointProjected(line, boundingbox.Min));
                points.Add(MyGeometry.GetPointProjected(line, boundingbox.Max));

                IEnumerable<XYZ> mixmax = points.Select(item => new { item, dist = origin1.DistanceTo(item) }).OrderByDescending(a => a.dist).Select(a => a.item);
                XYZ last = mixmax.FirstOrDefault();
                // The rule radius is used directly as the sphere radius.
                double radius = ruleParameterSet.GetValueDouble1(InterferenceCheckConstants.Radius_ParameterName);

                double _radius = radius;

                CurveLoop curveloop = new CurveLoop();
                // The arc runs from 0 to π around the connector origin, a semicircle in the plane
                // of the facing and hand orientations.
                Arc arc = MyGeometry.NewArc(familyInstance.Document.Application.Create, origin1, _radius, 0, Math.PI, familyInstance.FacingOrientation, familyInstance.HandOrientation);
                curveloop.Append(arc);
                // The chord runs from the arc's end back to its start and closes the semicircle
                // into a half-disk whose straight edge is a diameter.
                Line line1 = MyGeometry.NewLineBound(familyInstance.Document.Application.Create, MyGeometry.GetEndPoint(arc, 1), MyGeometry.GetEndPoint(arc, 0));
                curveloop.Append(line1);

                //tính vector

                XYZ vector = (MyGeometry.GetVectorOfCurve(line1).Negate());
                // The normalized midpoint, 0.5, is the top of the semicircle, so the vector from
                // the center to it lies in the profile plane at right angles to the diameter.
                XYZ midpoint = arc.Evaluate(0.5, true);
                XYZ vectorZ = MyGeometry.GetVector(arc.Center, midpoint);
                // Crossing the diameter direction with vectorZ gives the third axis, normal to the
                // profile plane.
                XYZ vectorX = vector.CrossProduct(vectorZ);


                List<CurveLoop> curveloops = new List<CurveLoop>();
                curveloops.Add(curveloop);

                // The frame is centered at the connector origin, with the diameter as its Z axis,
                // so the half-disk turns about its own straight edge.
                Frame frame = new Frame(origin1, vectorZ, vectorX, vector);
                // A full turn of 2π sweeps the half-disk into a whole sphere. With half set, the
                // turn is π, which gives a hemisphere; for example, radius 1 gives a sphere or
                // hemisphere 2 across.
                double angle = Math.PI * 2;
                
                if (half == true)
                {
                    angle = Math.PI;
                }
                Solid solid = GeometryCreationUtilities.CreateRevolvedGeometry(frame, curveloops, 0, angle);
                return solid;

            }
            catch (Exception ex)
            {

                // A failed profile or revolve is logged and null is returned, and the caller falls
                // back to the element's solids.
                DebugUtilities.WriteLine(" aaaa  ", ex);

            }
            return null;

        }

        /// <summary>
        /// Lấy các phần tử giao với vật thể cần kiểm tra
        /// </summary>
        /// <param name="element">phần tử cần kiểm tra</param>
        /// <param name="intersectingElements">phần tử bị va chạm</param>
        /// <param name="insertedElements"></param>
        /// <param name="proximitySolid">vựng cho nó ảnh hưởng</param>
        /// <param name="elementIds">id của các phần tử trong phòng</param>
        private void GetIntersectElements(
            Element element,
            ref List<Element> intersectingElements,
            HashSet<int> insertedElements,
            Solid proximitySolid,
            List<ElementId> elementIds)
        {
            // The candidate ids are those recorded for the element's space, so the proximity solid
            // only finds elements in that space.
            FilteredElementCollector collector = new FilteredElementCollector(element.Document, elementIds);
            List<ElementId> eles = new List<ElementId>();
            try
            {
                // When the host lookup fails or finds no host, only the element itself is
                // excluded.
                ElementInfoCS cs = ElementInfoCS.GetHostData(element);
                if (cs != null && cs.HostElement != null && cs.HostElement.Id != null)
                {
                    eles.Add(cs.HostElement.Id);
                }
            }
            catch
            { }
            eles.Add(element.Id);
            collector.Excluding(eles);
            // The solid test runs only on the remaining candidates from the space.
            IList<Element> elements = collector.WherePasses(new ElementIntersectsSolidFilter(proximitySolid)).ToElements();

            if (elements != null && elements.Count > 0)
            {
                if (intersectingElements == null)
                {
                    intersectingElements = new List<Element>();
                }
                foreach (var ele in elements)
                {
                    try
                    {
                        // The id check against the element repeats the exclusion above.
                        // insertedElements comes from the caller, so dedup covers everything added
                        // through that set.
                        if (ele != null && ele.Id != null && ele.Id.IntegerValue != element.Id.IntegerValue
                            && !insertedElements.Contains(ele.Id.IntegerValue))
                        {
                            intersectingElements.Add(ele);
                            insertedElements.Add(ele.Id.IntegerValue);

                        }
                    }
                    catch
                    { }


                }

                // Clears the result list and disposes the collector; neither is used after this
                // method returns.
                elements.Clear();
            }


            collector.Dispose();
        }
    }
}
