/*
 * Finds the elements that geometrically clash with a given element, searching only among the
 * elements listed for that element's space. Two lookups drive every search: elementSpaceDictionary
 * maps an element id to a space id, and spaceElementsDictionary maps that space id to candidate
 * element ids. A proximity solid, or the element's own solids, is tested with
 * ElementIntersectsSolidFilter, and the element itself and its host are excluded. Hits are
 * appended to a list passed by ref, which is created on first hit. Exceptions are swallowed, so a
 * failure leaves that list as far as it got.
 */
using Tallenex.Revit.LorroZo.Common;
using Tallenex.Revit.LorroZo.Common.Serializations.RuleParameters;
using Tallenex.Revit.LorroZo.Utilities.InterferenceCheck;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;

namespace Tallenex.Revit.LorroZo.Utilities.InterferenceCheckInterferenceRun
{
    public class SprinklerSystemInterferenceRun : I_InterferenceRun
    {
        /// <summary>
        /// Holds 500 millimetres converted by MyUnit.CovertToAPI. The sprinkler check uses its
        /// defaultRadius argument instead of this field.
        /// </summary>
        public double DefaultRadius = Tallenex.Revit.UnitUtilitiesLD.MyUnit.CovertToAPI(500, DisplayUnitType.DUT_MILLIMETERS);

        public SprinklerSystemInterferenceRun()
        {
        }

        /// <summary>
        /// Builds a cylinder around the sprinkler's first connector and collects the space's
        /// elements that intersect it. The cylinder's radius comes from the bounding-box footprint
        /// and is never smaller than defaultRadius. Its depth runs along the connector's negative Z
        /// axis, up to the nearest face crossed on that axis.
        /// </summary>
        public void RunInterferenceCheckForSelectedSprinkler(Element element, 
            ref List<Element> intersectingElements,
            double defaultRadius,
            Dictionary<int, int> elementSpaceDictionary,
            Dictionary<int, List<ElementId>> spaceElementsDictionary)
        {

            HashSet<int> insertedElements = new HashSet<int>();
            try
            {
                // Each failed precondition returns without touching intersectingElements.
                if (element == null) return;
                if (!(element is FamilyInstance)) return;
                if (element.Location == null) return;
                if (!(element.Location is LocationPoint)) return;

                BoundingBoxXYZ eBBox = element.get_BoundingBox(null);

                if (eBBox == null) return;

                FamilyInstance familyInstance = element as FamilyInstance;
                if (familyInstance == null) return;

                ConnectorManager connectorManager = familyInstance.MEPModel.ConnectorManager;
                if (connectorManager == null) return;

                if (connectorManager.Connectors == null) return;
                if (connectorManager.Connectors.Size < 1) return;

                // Only the first non-null connector is used; its origin and coordinate system
                // orient the whole proximity solid.
                Connector connector = null;
                foreach (Connector _connector in connectorManager.Connectors)
                {
                    if (_connector == null) continue;
                    connector = _connector;
                    break;
                }

                if (connector == null) return;

                // The dictionary indexers throw when the sprinkler or its space has no entry. The
                // outer catch turns that into a silent return with nothing added.
                int spaceId = elementSpaceDictionary[element.Id.IntegerValue];

                List<ElementId> inhaltIds = spaceElementsDictionary[spaceId];
                if (inhaltIds == null || inhaltIds.Count < 1) return;

                XYZ sprinklerLocationPoint = (familyInstance.Location as LocationPoint).Point;

                XYZ min = eBBox.Min;
                XYZ max = eBBox.Max;

                // The footprint diagonal runs from min to the corner (max.X, max.Y, min.Z), and
                // the radius is half of it. For example, a box 0.6 by 0.8 gives a diagonal of 1.0
                // and a radius of 0.5, which is then raised to defaultRadius if smaller.
                XYZ horizontalOffsetPoint = new XYZ(max.X, max.Y, min.Z);
                double horizontalRadius = horizontalOffsetPoint.DistanceTo(min);
                horizontalRadius = horizontalRadius / 2;
                if (horizontalRadius < defaultRadius) horizontalRadius = defaultRadius;

                // The vertical extent starts as the full bounding-box height and is replaced below
                // when a suitable face is found.
                XYZ verticalOffsetPoint = new XYZ(min.X, min.Y, max.Z);
                double verticalRadius = verticalOffsetPoint.DistanceTo(min);

                List<Face> faces = Tallenex.Revit.LorroZo.Common.MyGeometry.GetFacesAll(familyInstance);
                if (faces != null && faces.Count > 0)
                {
                    foreach (Face face in faces)
                    {
                        XYZ projectedPoint = Tallenex.Revit.LorroZo.Common.MyGeometry.GetPointProjected(face, connector.Origin);
                        if (projectedPoint == null) continue;

                        double distance = projectedPoint.DistanceTo(connector.Origin);

                        // Projections within 0.004 of the connector origin are skipped, which also
                        // avoids normalizing a near-zero vector. The first face whose projection
                        // lies straight along the connector's plus or minus Z axis sets the depth
                        // to that distance.
                        if (projectedPoint != null && distance > 0.004)
                        {
                            if ((projectedPoint - connector.Origin).Normalize().IsAlmostEqualTo(connector.CoordinateSystem.BasisZ) ||
                                (projectedPoint - connector.Origin).Normalize().IsAlmostEqualTo(-connector.CoordinateSystem.BasisZ))
                            {
                                verticalRadius = distance;
                                break;
                            }
                        }
                    }
                }

                // The circle is made of four quarter arcs covering 0 to 2π on a plane through the
                // connector origin with normal −BasisZ. Joined end to end, they form one closed
                // loop.
                CurveLoop circleCurveLoop = new CurveLoop();

                Plane minPlane = familyInstance.Document.Application.Create.NewPlane(-connector.CoordinateSystem.BasisZ, connector.Origin);
                Autodesk.Revit.ApplicationServices.Application app = familyInstance.Document.Application;

                Arc arc1 = Tallenex.Revit.LorroZo.Common.MyGeometry.NewArc(app.Create, minPlane, horizontalRadius, 0, Math.PI / 2);
                Arc arc2 = Tallenex.Revit.LorroZo.Common.MyGeometry.NewArc(app.Create, minPlane, horizontalRadius, Math.PI / 2, Math.PI);
                Arc arc3 = Tallenex.Revit.LorroZo.Common.MyGeometry.NewArc(app.Create, minPlane, horizontalRadius, Math.PI, Math.PI * 3 / 2);
                Arc arc4 = Tallenex.Revit.LorroZo.Common.MyGeometry.NewArc(app.Create, minPlane, horizontalRadius, Math.PI * 3 / 2, Math.PI * 2);

                circleCurveLoop.Append(arc1);
                circleCurveLoop.Append(arc2);
                circleCurveLoop.Append(arc3);
                circleCurveLoop.Append(arc4);

                List<CurveLoop> circleCurveLoopList = new List<CurveLoop>();
                circleCurveLoopList.Add(circleCurveLoop);

                // The extrusion starts at the connector origin and runs verticalRadius along
                // −BasisZ.
                Solid sprinklerSolid = GeometryCreationUtilities.CreateExtrusionGeometry(circleCurveLoopList, -connector.CoordinateSystem.BasisZ, verticalRadius);

                FilteredElementCollector fec = new FilteredElementCollector(familyInstance.Document, inhaltIds);
                List<ElementId> exceptedIds = new List<ElementId>();

                // The host, when one is found, is excluded so a sprinkler is not reported as
                // clashing with the element that carries it. A failure while reading host data
                // only drops that exclusion.
                try
                {
                    ElementInfoCS contentInfoCS = ElementInfoCS.GetHostData(familyInstance);
                    if (contentInfoCS != null && contentInfoCS.HostElement != null && contentInfoCS.HostElement.Id != ElementId.InvalidElementId)
                    {
                        exceptedIds.Add(contentInfoCS.HostElement.Id);
                    }
                }
                catch { }

                exceptedIds.Add(familyInstance.Id);
                fec.Excluding(exceptedIds);

                IList<Element> elements = fec.WherePasses(new Autodesk.Revit.DB.ElementIntersectsSolidFilter(sprinklerSolid)).ToElements();

                if (elements != null && elements.Count > 0)
                {
                    if (intersectingElements == null)
                        intersectingElements = new List<Element>();

                    foreach (Element element_ in elements)
                    {
                        try
                        {
                            if (element_ == null || element_.Id == ElementId.InvalidElementId) continue;
                            if (element_.Id.IntegerValue == element.Id.IntegerValue) continue;
                            // insertedElements is local to this call, so duplicates are removed
                            // only among this call's hits, not against entries already in
                            // intersectingElements.
                            if (insertedElements.Contains(element_.Id.IntegerValue)) continue;
                            
                            intersectingElements.Add(element_);
                            insertedElements.Add(element_.Id.IntegerValue);
                        }
                        catch { }
                    }

                    elements.Clear();
                }
                fec.Dispose();
            }
            catch { }
        }

        /// <summary>
        /// Intersects each solid of the element with the elements of its space and merges the hits
        /// without duplicates. The element itself and its host are excluded.
        /// </summary>
        public void RunInterferenceCheckForElement(Element element,
            ref List<Element> intersectingElements,
            Dictionary<int, int> elementSpaceDictionary, 
            Dictionary<int, List<ElementId>> spaceElementsDictionary)
        {
            try
            {
                if (elementSpaceDictionary == null || elementSpaceDictionary.Count < 1) return;
                // An element with no space entry returns immediately. A missing space key in
                // spaceElementsDictionary throws and is swallowed by the outer catch.
                if (!elementSpaceDictionary.ContainsKey(element.Id.IntegerValue)) return;

                HashSet<int> insertedElements = new HashSet<int>();

                // The mapped id must resolve to a SpatialElement, otherwise nothing is searched.
                SpatialElement se = Tallenex.Revit.LorroZo.Common.ElementInfoCS.GetElement(element.Document, elementSpaceDictionary[element.Id.IntegerValue]) as SpatialElement;
                if (se == null) return;

                int spaceId = elementSpaceDictionary[element.Id.IntegerValue];

                List<ElementId> contentIds = spaceElementsDictionary[spaceId];
                if (contentIds == null || contentIds.Count < 1) return;

                List<Solid> elementSolids = MyGeometry.GetSolids(element);
                if (elementSolids == null || elementSolids.Count < 1) return;

                ElementInfoCS contentInfoCS = null;
                try
                {
                    contentInfoCS = ElementInfoCS.GetHostData(element);
                }
                catch { }

                FilteredElementCollector fec = new FilteredElementCollector(element.Document, contentIds);
                List<ElementId> exceptedIds = new List<ElementId>();

                if (contentInfoCS != null && contentInfoCS.HostElement != null && contentInfoCS.HostElement.Id != null)
                {
                    exceptedIds.Add(contentInfoCS.HostElement.Id);
                }

                exceptedIds.Add(element.Id);
                fec.Excluding(exceptedIds);

                // Each solid gets its own filter and a new collector carrying the same exclusions.
                // A collector cannot be reused after WherePasses has been applied to it, so one
                // collector per solid is needed.
                foreach (Solid elementSolid in elementSolids)
                {
                    if (elementSolid == null) continue;

                    // One ElementIntersectsSolidFilter per solid. Each pass uses a fresh collector
                    // with the same exclusions.
                    Autodesk.Revit.DB.ElementIntersectsSolidFilter efilter = new Autodesk.Revit.DB.ElementIntersectsSolidFilter(elementSolid);
                    FilteredElementCollector solidFec = new FilteredElementCollector(element.Document, contentIds).Excluding(exceptedIds);
                    IList<Element> elements = solidFec.WherePasses(efilter).ToElements();

                    if (elements != null && elements.Count > 0)
                    {
                        if (intersectingElements == null)
                            intersectingElements = new List<Element>();

                        foreach (Element element_ in elements)
                        {
                            try
                            {
                                if (element_ == null || element_.Id == null) continue;
                                if (insertedElements.Contains(element_.Id.IntegerValue)) continue;
                                
                                intersectingElements.Add(element_);
                                insertedElements.Add(element_.Id.IntegerValue);
                            }
                            catch { }
                        }
                    }

                    efilter.Dispose();
                    solidFec.Dispose();
                    if (elements != null)
                    {
                        elements.Clear();
                    }
                }

                fec.Dispose();

            }
            catch { }
        }

        /// <summary>
        /// Builds a cylinder along a linear element: a circle of the rule's Radius value, default
        /// 0, at the line's start point, extruded along the line's direction for the line's full
        /// length. A location that is not a Line yields null.
        /// </summary>
        private Solid GetProximilitySolidRound(RuleParameterSet ruleParameterSet, Element element)
        {
            double radius = ruleParameterSet.GetValueDouble1(
                Tallenex.Revit.LorroZo.Utilities.InterferenceCheck.InterferenceCheckConstants.Radius_ParameterName, 0);

            Line location = Tallenex.Revit.LorroZo.Common.MyGeometry.GetLocationCurveCurve(element) as Line;
            if (location == null) return null;

            XYZ point = Tallenex.Revit.LorroZo.Common.MyGeometry.GetEndPoint(location, 0);
            XYZ direction1 = Tallenex.Revit.LorroZo.Common.MyGeometry.GetVectorOfCurve(location);

            // Two cross products give two axes perpendicular to the line, and the circle is drawn
            // in their plane.
            XYZ direction2 = direction1.CrossProduct(XYZ.BasisZ);
            XYZ direction3 = direction1.CrossProduct(direction2);

            List<CurveLoop> circleCurveLoopList = Tallenex.Revit.LorroZo.Common.MyGeometry.GetCircle(
                element.Document.Application, point, radius, direction2, direction3);

            Solid solid = GeometryCreationUtilities.CreateExtrusionGeometry(circleCurveLoopList, direction1, location.Length);
            return solid;
        }

        /// <summary>
        /// Builds a vertical cylinder at a point-based instance, oriented by instanceTransform. Its
        /// radius is the larger of half the footprint diagonal and the rule's Radius. Its height is
        /// the larger of the bounding-box height and the rule's Height. The element's location must
        /// be a LocationPoint.
        /// </summary>
        private static Solid GetProximilitySolidRound(RuleParameterSet ruleParameterSet, BoundingBoxXYZ eBBox, Element familyInstance, Transform instanceTransform)
        {
            double horizontalProximityRadius = ruleParameterSet.GetValueDouble1(
                Tallenex.Revit.LorroZo.Utilities.InterferenceCheck.InterferenceCheckConstants.Radius_ParameterName, 0);

            double verticalProximityRadius = ruleParameterSet.GetValueDouble1(
                Tallenex.Revit.LorroZo.Utilities.InterferenceCheck.InterferenceCheckConstants.Height_ParameterName, 0);

            XYZ point = (familyInstance.Location as LocationPoint).Point;

            XYZ min = eBBox.Min;
            XYZ max = eBBox.Max;

            XYZ horizontalOffsetPoint = new XYZ(max.X, max.Y, min.Z);
            double horizontalRadius = horizontalOffsetPoint.DistanceTo(min);
            horizontalRadius = horizontalRadius / 2;
            if (horizontalRadius < horizontalProximityRadius) horizontalRadius = horizontalProximityRadius;

            XYZ verticalOffsetPoint = new XYZ(min.X, min.Y, max.Z);
            double verticalRadius = verticalOffsetPoint.DistanceTo(min);

            // For example, a box 0.3 high with a Height parameter of 1.0 gives an extrusion of
            // 1.0.
            if (verticalRadius < verticalProximityRadius) verticalRadius = verticalProximityRadius;

            List<CurveLoop> circleCurveLoopList = Tallenex.Revit.LorroZo.Common.MyGeometry.GetCircle(
                familyInstance.Document.Application, point, horizontalRadius, instanceTransform.BasisX, instanceTransform.BasisY);

            Solid solid = GeometryCreationUtilities.CreateExtrusionGeometry(circleCurveLoopList, instanceTransform.BasisZ, verticalRadius);
            return solid;
        }

        /// <summary>
        /// Collects the elements among elementIds that intersect a ready-made proximity solid,
        /// excluding the element and its host. The caller's insertedElements set removes
        /// duplicates, so sharing one set across calls also removes repeats across them.
        /// </summary>
        private void GetIntersectElements(Element element, 
            ref List<Element> intersectingElements, 
            HashSet<int> insertedElements, 
            Solid proximitySolid, 
            List<ElementId> elementIds)
        {
            FilteredElementCollector fec = new FilteredElementCollector(element.Document, elementIds);
            List<ElementId> exceptedIds = new List<ElementId>();

            try
            {
                ElementInfoCS contentInfoCS = ElementInfoCS.GetHostData(element);
                if (contentInfoCS != null && contentInfoCS.HostElement != null && contentInfoCS.HostElement.Id != null)
                {
                    exceptedIds.Add(contentInfoCS.HostElement.Id);
                }
            }
            catch { }

            exceptedIds.Add(element.Id);
            fec.Excluding(exceptedIds);

            IList<Element> elements = fec.WherePasses(new Autodesk.Revit.DB.ElementIntersectsSolidFilter(proximitySolid)).ToElements();

            if (elements != null && elements.Count > 0)
            {
                if (intersectingElements == null)
                    intersectingElements = new List<Element>();

                foreach (Element element_ in elements)
                {
                    try
                    {
                        if (element_ == null || element_.Id == null) continue;
                        if (element_.Id.IntegerValue == element.Id.IntegerValue) continue;
                        if (insertedElements.Contains(element_.Id.IntegerValue)) continue;
                        
                        intersectingElements.Add(element_);
                        insertedElements.Add(element_.Id.IntegerValue);
                    }
                    catch { }
                }

                elements.Clear();
            }
            fec.Dispose();
        }
    }
}
