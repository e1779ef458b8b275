/*
 * Finds model elements that clash with a family instance, looking only at candidates in the same
 * space. Both methods follow the same path. They map the instance's id to a space id, and that
 * space id to a list of candidate element ids, using the two dictionaries the caller passes in.
 * They exclude the instance and its host, collect the candidates that intersect a test solid, and
 * append each distinct hit to the caller's list, creating the list if it is null. The sprinkler
 * method tests a cylinder built around the insertion point; the general method tests the
 * instance's own solids. Every exception is swallowed, including a dictionary key that is not
 * found, so a failed check adds nothing.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Common.Controls;
using Tallenex.MELVOTOR.Revit.UnitUtilities;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;

#endregion

namespace Tallenex.Revit.LE.Extentions.Utilities.InterferenceCheckInterferenceRun
{
    public class SprinklerInterferenceRun : I_InterferenceRun
    {
        /// <summary>
        /// 500 millimetres converted by MyUnit.CovertToAPI with the millimetre display unit. The
        /// check methods take their radius as an argument instead of reading this field.
        /// </summary>
        public double DefaultRadius = MyUnit.CovertToAPI(500, DisplayUnitType.DUT_MILLIMETERS);

        #region Public Methods

        /// <summary>
        /// Needs a family instance with a point location, a bounding box and a transform; otherwise
        /// it returns without touching the list. intersectingElements is passed by ref so the
        /// method can create it when the caller passes null. Existing entries are kept.
        /// </summary>
        public void RunInterferenceCheckForSelectedSprinkler(Element element, ref List<Element> intersectingElements,
            double defaultRadius, Dictionary<int, int> elementSpaceDictionary,
            Dictionary<int, List<ElementId>> spaceElementsDictionary)
        {
            // Holds the integer ids added during this call only. An element already in the list
            // from an earlier call can therefore be added again.
            var varHashSet = new HashSet<int>();
            try
            {
                if (element != null && element is FamilyInstance && element.Location != null &&
                    element.Location is LocationPoint)
                {
                    var bbxyz = element.get_BoundingBox(null);
                    if (bbxyz != null)
                    {
                        var fi = element as FamilyInstance;
                        if (fi != null)
                        {
                            var tran = fi.GetTransform();
                            if (tran != null && tran.BasisZ != null)
                            {
                                // Indexing throws KeyNotFoundException when the instance or its
                                // space has no entry. The outer catch turns that into an empty
                                // result.
                                var spaceElementId = elementSpaceDictionary[fi.Id.IntegerValue];
                                var collector = spaceElementsDictionary[spaceElementId];
                                if (collector != null && collector.Count > 0)
                                {
                                    var locP = (fi.Location as LocationPoint).Point;

                                    XYZ bbxyzMin = bbxyz.Min;
                                    XYZ bbxyzMax = bbxyz.Max;

                                    var maxXY = new XYZ(bbxyzMax.X, bbxyzMax.Y, bbxyzMin.Z);
                                    // distanceXY is half the bounding box's diagonal in plan,
                                    // raised to defaultRadius when smaller. Example: a box 0.4 by
                                    // 0.3 in plan has a diagonal of 0.5, so the half is 0.25. With
                                    // defaultRadius 1.64 the radius becomes 1.64.
                                    var distanceXY = maxXY.DistanceTo(bbxyzMin);
                                    distanceXY = distanceXY / 2;
                                    if (distanceXY < defaultRadius)
                                    {
                                        distanceXY = defaultRadius;
                                    }

                                    var maxZ = new XYZ(bbxyzMin.X, bbxyzMin.Y, bbxyzMax.Z);
                                    // distanceZ is the bounding box height, used as the extrusion
                                    // length. For example, Min.Z 9 and Max.Z 10 give 1.
                                    var distanceZ = maxZ.DistanceTo(bbxyzMin);

                                    // The two arcs span 0 to π and π to 2π around the insertion
                                    // point with radius distanceXY. Appended in this order they
                                    // meet end to end and form the closed loop that
                                    // CreateExtrusionGeometry requires.
                                    var profile = new CurveLoop();
                                    XYZ point = locP;
                                    Application appCreate = fi.Document.Application;
                                    Arc firstHalf = MyGeometry.NewArc(appCreate.Create, point, distanceXY, 0, Math.PI, XYZ.BasisX, XYZ.BasisY);
                                    Arc secondHalf = MyGeometry.NewArc(appCreate.Create, point, distanceXY, Math.PI, 2*Math.PI, XYZ.BasisX, XYZ.BasisY);
                                    profile.Append(firstHalf);
                                    profile.Append(secondHalf);

                                    var profiles = new List<CurveLoop> {profile};

                                    // The solid starts in the plane of the loop at the insertion
                                    // point and runs distanceZ along the instance's own Z axis,
                                    // not the bounding box's position.
                                    var solid = GeometryCreationUtilities.CreateExtrusionGeometry(profiles,
                                        tran.BasisZ, distanceZ);

                                    // Limits the search to the candidate ids listed for the space.
                                    var collectorPipes = new FilteredElementCollector(fi.Document, collector);
                                    var excludeElementIds = new List<ElementId>();
                                    // Host lookup has its own catch, so a failure there only means
                                    // the host is not excluded; the clash check still runs.
                                    try
                                    {
                                        var hostData = ElementInfoCS.GetHostData(fi);
                                        if (hostData != null && hostData.HostElement != null &&
                                            hostData.HostElement.Id != ElementId.InvalidElementId)
                                        {
                                            excludeElementIds.Add(hostData.HostElement.Id);
                                        }
                                    }
                                    catch
                                    {
                                    }
                                    excludeElementIds.Add(fi.Id);
                                    collectorPipes.Excluding(excludeElementIds);

                                    // ElementIntersectsSolidFilter passes elements whose geometry
                                    // intersects the solid.
                                    IList<Element> intersected = collectorPipes.WherePasses(
                                        new ElementIntersectsSolidFilter(solid)).ToElements();

                                    if (intersected != null && intersected.Count > 0)
                                    {
                                        if (intersectingElements == null)
                                        {
                                            intersectingElements = new List<Element>();
                                        }
                                        foreach (Element e in intersected)
                                        {
                                            try
                                            {
                                                // Skips invalid ids, the element itself, and any id
                                                // already added in this call.
                                                if (e != null && e.Id != ElementId.InvalidElementId &&
                                                    e.Id.IntegerValue != element.Id.IntegerValue &&
                                                    !varHashSet.Contains(e.Id.IntegerValue))
                                                {
                                                    intersectingElements.Add(e);
                                                    varHashSet.Add(e.Id.IntegerValue);
                                                }
                                            }
                                            catch
                                            {
                                            }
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
        }

        /// <summary>
        /// Same flow as the sprinkler method, but it tests each solid returned by
        /// MyGeometry.GetSolids instead of a built cylinder, so it needs no location, bounding box
        /// or radius. If GetSolids returns null or nothing, no check is made. When the host lookup
        /// fails, hd stays null and only the instance itself is excluded.
        /// </summary>
        public void RunInterferenceCheckForElement(Element element, ref List<Element> intersectingElements,
            Dictionary<int, int> elementSpaceDictionary, Dictionary<int, List<ElementId>> spaceElementsDictionary)
        {
            var varHashSet = new HashSet<int>();
            try
            {
                if (element != null && element is FamilyInstance)
                {
                    var fi = element as FamilyInstance;
                    if (fi != null)
                    {
                        var spaceElementId = elementSpaceDictionary[fi.Id.IntegerValue];
                        var collector = spaceElementsDictionary[spaceElementId];
                        if (collector != null && collector.Count > 0)
                        {
                            List<Solid> solids = MyGeometry.GetSolids(fi);

                            if (solids != null && solids.Count > 0)
                            {
                                ElementInfoCS hd = null;
                                try
                                {
                                    hd = ElementInfoCS.GetHostData(fi);
                                }
                                catch
                                {
                                }

                                var collectorPipes = new FilteredElementCollector(fi.Document, collector);
                                var excludeElementIds = new List<ElementId>();
                                if (hd != null && hd.HostElement != null &&
                                    hd.HostElement.Id != null)
                                {
                                    excludeElementIds.Add(hd.HostElement.Id);
                                }
                                excludeElementIds.Add(fi.Id);
                                collectorPipes.Excluding(excludeElementIds);
                                // Each solid gets a fresh collector with the same exclusions. Matches from
                                // several solids are merged, and varHashSet stops the same element
                                // being added twice in this call.
                                foreach (Solid s in solids)
                                {
                                    if (s != null)
                                    {
                                        var filter = new ElementIntersectsSolidFilter(s);
                                        IList<Element> intersected = new FilteredElementCollector(fi.Document, collector).Excluding(excludeElementIds).WherePasses(filter).ToElements();
                                        if (intersected != null && intersected.Count > 0)
                                        {
                                            if (intersectingElements == null)
                                            {
                                                intersectingElements = new List<Element>();
                                            }
                                            foreach (Element e in intersected)
                                            {
                                                try
                                                {
                                                    // Unlike the sprinkler method, there is no separate
                                                    // comparison with the element's own id here; its
                                                    // exclusion relies on the collector's Excluding
                                                    // call.
                                                    if (e != null && e.Id != null &&
                                                        !varHashSet.Contains(e.Id.IntegerValue))
                                                    {
                                                        intersectingElements.Add(e);
                                                        varHashSet.Add(e.Id.IntegerValue);
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                            }
                                        }

                                        // The filter is disposed after each solid to release its
                                        // native Revit object, and the result list is cleared
                                        // before the next solid is tested.
                                        filter.Dispose();
                                        if (intersected != null)
                                        {
                                            intersected.Clear();
                                        }
                                    }
                                }
                                collectorPipes.Dispose();
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        #endregion
    }
}
