/*
 * Finds elements that clash with a sprinkler family instance, looking only at the elements listed
 * for the instance's own space. Both methods map the instance id to a space id through
 * elementSpaceDictionary, take that space's element ids from spaceElementsDictionary as
 * candidates, exclude the instance and its host, and run an ElementIntersectsSolidFilter. One
 * method tests a cylinder built from the bounding box and the location point; the other tests each
 * solid of the instance's own geometry. Hits are appended to the caller's list, which is created
 * if it is null. Any exception ends the call without a result, keeping whatever was already added.
 */
using Tallenex.Revit.LorroZo.Common;
using Tallenex.Revit.LorroZo.Common.Serializations.RuleParameters;
using Tallenex.Revit.LorroZo.Utilities.InterferenceCheck;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;

namespace Tallenex.Revit.LorroZo.Utilities.InterferenceCheckInterferenceRun
{
    /// <summary>
    /// Sprinkler clash checks that use the instance transform instead of a connector.
    /// </summary>
    public class SprinklerInterferenceRun : I_InterferenceRun
    {
        /// <summary>
        /// 500 millimetres converted to Revit's internal length unit through the shared unit
        /// helper.
        /// </summary>
        public double DefaultRadius = Tallenex.Revit.UnitUtilitiesLD.MyUnit.CovertToAPI(500, DisplayUnitType.DUT_MILLIMETERS);

        public SprinklerInterferenceRun()
        {
        }

        /// <summary>
        /// Builds a cylinder around the sprinkler's location point and collects the candidates it
        /// touches. Each guard clause returns early, which leaves intersectingElements unchanged,
        /// so the caller cannot tell a skipped element from one with no clashes. The list is passed
        /// by ref so that a null list can be replaced with a new one.
        /// </summary>
        public void RunInterferenceCheckForSelectedSprinkler(Element element, 

            ref List<Element> intersectingElements,
            double defaultRadius,
            Dictionary<int, int> elementSpaceDictionary, 
            Dictionary<int, List<ElementId>> spaceElementsDictionary)
        {

            // Tracks only the ids added during this call. Elements that were already in
            // intersectingElements before the call are not checked against it.
            HashSet<int> insertedElements = new HashSet<int>();
            try
            {
                if (element == null) return;
                if (!(element is FamilyInstance)) return;
                if (element.Location == null) return;
                if (!(element.Location is LocationPoint)) return;

                BoundingBoxXYZ eBBox = element.get_BoundingBox(null);

                if (eBBox == null) return;

                FamilyInstance familyInstance = element as FamilyInstance;
                if (familyInstance == null) return;

                Transform familyTransform = familyInstance.GetTransform();
                if (familyTransform == null) return;
                if (familyTransform.BasisZ == null) return;

                // The dictionary indexers throw when the instance or its space has no entry. The
                // outer catch absorbs that, so unmapped sprinklers produce no hits.
                int spaceId = elementSpaceDictionary[familyInstance.Id.IntegerValue];

                List<ElementId> contentIds = spaceElementsDictionary[spaceId];
                if (contentIds == null || contentIds.Count < 1) return;

                XYZ point = (familyInstance.Location as LocationPoint).Point;

                XYZ min = eBBox.Min;
                XYZ max = eBBox.Max;

                // This point sits at the far plan corner at floor height, so its distance to min
                // is the plan diagonal. For a 0.4 by 0.3 ft box the diagonal is 0.5 and half of it
                // is 0.25. With the 500 mm default of about 1.64 ft, the radius becomes 1.64.
                XYZ horizontalOffsetPoint = new XYZ(max.X, max.Y, min.Z);
                double horizontalRadius = horizontalOffsetPoint.DistanceTo(min);
                horizontalRadius = horizontalRadius / 2;
                // Same sizing as the connector variant: half the plan diagonal, raised to
                // defaultRadius.
                if (horizontalRadius < defaultRadius) horizontalRadius = defaultRadius;

                // Only Z differs from min, so this distance is the box height, max.Z minus min.Z.
                // For example, Z values of 9.5 and 10 give 0.5.
                XYZ verticalOffsetPoint = new XYZ(min.X, min.Y, max.Z);
                double verticalRadius = verticalOffsetPoint.DistanceTo(min);

                CurveLoop circleCurveLoop = new CurveLoop();

                XYZ armLocation = point;
                Autodesk.Revit.ApplicationServices.Application app = familyInstance.Document.Application;
                // The circle is centred on the location point in the world XY plane, but it is
                // extruded along the instance's own Z axis. For a tilted instance the cylinder is
                // therefore skewed.
                Arc arc1 = Tallenex.Revit.LorroZo.Common.MyGeometry.NewArc(app.Create, armLocation, horizontalRadius, 0, Math.PI / 2, XYZ.BasisX, XYZ.BasisY);
                // The quarter arcs are appended in angular order, so each one starts where the
                // previous one ends and the loop closes back at angle zero.
                Arc arc2 = Tallenex.Revit.LorroZo.Common.MyGeometry.NewArc(app.Create, armLocation, horizontalRadius, Math.PI / 2, Math.PI, XYZ.BasisX, XYZ.BasisY);
                Arc arc3 = Tallenex.Revit.LorroZo.Common.MyGeometry.NewArc(app.Create, armLocation, horizontalRadius, Math.PI, Math.PI * 3 / 2, XYZ.BasisX, XYZ.BasisY);
                Arc arc4 = Tallenex.Revit.LorroZo.Common.MyGeometry.NewArc(app.Create, armLocation, horizontalRadius, Math.PI * 3 / 2, Math.PI * 2, XYZ.BasisX, XYZ.BasisY);

                circleCurveLoop.Append(arc1);
                circleCurveLoop.Append(arc2);
                circleCurveLoop.Append(arc3);
                circleCurveLoop.Append(arc4);

                List<CurveLoop> circleCurveLoopList = new List<CurveLoop>();
                circleCurveLoopList.Add(circleCurveLoop);

                // The extrusion height is the full bounding-box height. Unlike the connector
                // variant, no face-based adjustment is made.
                Solid sprinklerSolid = GeometryCreationUtilities.CreateExtrusionGeometry(circleCurveLoopList, familyTransform.BasisZ, verticalRadius);

                // Candidates are limited to the ids recorded for this space, which keeps the solid
                // test off the rest of the model.
                FilteredElementCollector fec = new FilteredElementCollector(familyInstance.Document, contentIds);
                List<ElementId> exceptedIds = new List<ElementId>();

                // If the host lookup fails, the check still runs and the host simply stays in the
                // candidate set.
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
                // The sprinkler would intersect its own cylinder, and its host may touch it as
                // well, so both are removed before filtering.
                fec.Excluding(exceptedIds);

                IList<Element> elements = fec.WherePasses(new Autodesk.Revit.DB.ElementIntersectsSolidFilter(sprinklerSolid)).ToElements();

                // ToElements returns a list that may be empty, and then nothing is added and a
                // null caller list stays null.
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
                            if (insertedElements.Contains(element_.Id.IntegerValue)) continue;
                            
                            intersectingElements.Add(element_);
                            insertedElements.Add(element_.Id.IntegerValue);
                        }
                        catch { }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Tests the instance's real solids instead of an approximating cylinder, with the same
        /// space-based candidate set and the same host and self exclusions.
        /// </summary>
        public void RunInterferenceCheckForElement(Element element, 
            ref List<Element> intersectingElements,
            Dictionary<int, int> elementSpaceDictionary, 
            Dictionary<int, List<ElementId>> spaceElementsDictionary)
        {
            HashSet<int> insertedElements = new HashSet<int>();
            try
            {
                if (element == null) return;
                if (!(element is FamilyInstance)) return;

                FamilyInstance familyInstance = element as FamilyInstance;
                if (familyInstance == null) return;

                // Throws for unmapped instances. The outer catch turns this into a silent skip.
                int spaceId = elementSpaceDictionary[familyInstance.Id.IntegerValue];

                List<ElementId> contentIds = spaceElementsDictionary[spaceId];
                if (contentIds == null || contentIds.Count < 1) return;

                // If the instance yields no solids, the method returns before anything is queried.
                List<Solid> elementSolids = MyGeometry.GetSolids(familyInstance);
                if (elementSolids == null || elementSolids.Count < 1) return;

                // The host lookup is kept apart so that a failure there does not abort the check.
                ElementInfoCS contentInfoCS = null;
                try
                {
                    contentInfoCS = ElementInfoCS.GetHostData(familyInstance);
                }
                catch { }

                FilteredElementCollector fec = new FilteredElementCollector(familyInstance.Document, contentIds);
                List<ElementId> exceptedIds = new List<ElementId>();

                if (contentInfoCS != null && contentInfoCS.HostElement != null && contentInfoCS.HostElement.Id != null)
                {
                    exceptedIds.Add(contentInfoCS.HostElement.Id);
                }

                exceptedIds.Add(familyInstance.Id);
                fec.Excluding(exceptedIds);

                foreach (Solid elementSolid in elementSolids)
                {
                    if (elementSolid == null) continue;

                    Autodesk.Revit.DB.ElementIntersectsSolidFilter efilter = new Autodesk.Revit.DB.ElementIntersectsSolidFilter(elementSolid);
                    // Filters added to a Revit collector accumulate. A fresh collector per solid
                    // keeps each solid's test independent, whereas reusing one would return only
                    // elements that touch every solid. Since there is one query per solid, an
                    // element touching several solids comes back several times, and
                    // insertedElements collapses those repeats.
                    FilteredElementCollector solidFec = new FilteredElementCollector(familyInstance.Document, contentIds).Excluding(exceptedIds);
                    IList<Element> elements = solidFec.WherePasses(efilter).ToElements();

                    if (elements != null && elements.Count > 0)
                    {
                        if (intersectingElements == null)
                            intersectingElements = new List<Element>();

                        foreach (Element element_ in elements)
                        {
                            try
                            {
                                // There is no self-id test here, because the instance is already
                                // removed through Excluding.
                                if (element_ == null || element_.Id == null) continue;
                                if (insertedElements.Contains(element_.Id.IntegerValue)) continue;
                                
                                intersectingElements.Add(element_);
                                insertedElements.Add(element_.Id.IntegerValue);
                            }
                            catch { }
                        }
                    }

                    // The collector and filter wrap native Revit objects, so they are disposed at
                    // the end of each iteration instead of being left to the garbage collector.
                    solidFec.Dispose();
                    efilter.Dispose();
                    if (elements != null)
                    {
                        // Clearing affects only the local result list. The Element references
                        // already copied into intersectingElements stay there.
                        elements.Clear();
                    }
                }

                fec.Dispose();
            }
            catch { }
        }
    }
}
