/*
 * Collects elements that intersect a family instance, limited to the element ids listed for that
 * instance's space. Both checks map the instance id to a space id through elementSpaceDictionary,
 * then map that space id to candidate ids through spaceElementsDictionary. They exclude the
 * instance and its host, and keep the candidates that pass ElementIntersectsSolidFilter. The
 * sprinkler check tests one cylinder built around the insertion point, while the element check
 * tests each of the instance's own solids. Hits are appended to the ref list, which is created
 * when null; exceptions are swallowed, so a failure part-way leaves whatever had already been
 * added.
 */
using System;
using Tallenex.Revit.LE.Extentions.Utilities.InterferenceCheckInterferenceRun;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.MELVOTOR.Revit.UnitUtilities;

namespace Tallenex.Revit.LE.Extentions.Common.InterferenceCheck.WithTable
{
    public class SprinklerInterferenceRun : I_InterferenceRun
    {
        /// <summary>
        /// Default radius of 500 mm passed through MyUnit.CovertToAPI; the sprinkler check takes
        /// its radius as an argument and does not read this field.
        /// </summary>
        public double DefaultRadius = MyUnit.CovertToAPI(500, DisplayUnitType.DUT_MILLIMETERS);

        public SprinklerInterferenceRun()
        {
        }

        /// <summary>
        ///     Executes interference check for a sprinkler, using a cylinder around it.
        ///     Intersecting elements are added to <paramref name="intersectingElements"/> list.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="intersectingElements"></param>
        /// <param name="defaultRadius"></param>
        /// <param name="elementSpaceDictionary"></param>
        /// <param name="spaceElementsDictionary"></param>
        public void RunInterferenceCheckForSelectedSprinkler(Element element, ref List<Element> intersectingElements, double defaultRadius, Dictionary<int, int> elementSpaceDictionary, Dictionary<int, System.Collections.Generic.List<ElementId>> spaceElementsDictionary)
        {
            // Ids appended during this call; they stop duplicates within the call but are not
            // checked against items the list already held.
            HashSet<int> insertedIds = new HashSet<int>();
            try
            {
                // Only family instances placed at a point qualify; anything else returns without
                // changes.
                if ((element != null) && (element is FamilyInstance) && (element.Location != null) && (element.Location is LocationPoint))
                {
                    var box        = element.get_BoundingBox(null);
                    if (box != null)
                    {
                        var fi = element as FamilyInstance;

                        if (fi != null)
                        {
                            var transform = fi.GetTransform();

                            if ((transform != null) && (transform.BasisZ != null))
                            {
                                // Both dictionary lookups throw KeyNotFoundException when the
                                // instance or its space has no entry; the outer catch then ends
                                // the check with nothing added.
                                int spaceId = elementSpaceDictionary[fi.Id.IntegerValue];

                                List<ElementId> elementIds = spaceElementsDictionary[spaceId];

                                if ((elementIds != null) && (elementIds.Count > 0))
                                {
                                    var point = (((fi.Location) as LocationPoint).Point);
                                    var boxMinimum = box.Min;
                                    var boxMaximum = box.Max;

                                    // This corner shares the box's maximum X and Y with its
                                    // minimum Z, so its distance to the minimum is the horizontal
                                    // diagonal. Half of that, raised to defaultRadius if smaller,
                                    // becomes the cylinder radius. Example: a 0.6 by 0.8 footprint
                                    // gives diagonal 1.0 and half 0.5; with defaultRadius 1.5 the
                                    // radius is 1.5.
                                    var centerTop = new XYZ(boxMaximum.X, boxMaximum.Y, boxMinimum.Z);

                                    var extrusionInitialLength = centerTop.DistanceTo(boxMinimum);

                                    extrusionInitialLength = extrusionInitialLength / 2;

                                    if (extrusionInitialLength < defaultRadius)
                                    {
                                        extrusionInitialLength = defaultRadius;
                                    }

                                    // This corner differs from the minimum only in Z, so its
                                    // distance is the box height, used as the extrusion length.
                                    var centerBottom = new XYZ(boxMinimum.X, boxMinimum.Y, boxMaximum.Z);

                                    var extrusionLength = centerBottom.DistanceTo(boxMinimum);

                                    double baseRadius = extrusionInitialLength;

                                    var extrusionBaseProfile = new CurveLoop();
                                    // The profile is a circle about the insertion point in the
                                    // plane of the global X and Y axes. It is made of two half
                                    // arcs, 0 to π then π to 2π, appended in that order so the
                                    // loop closes.
                                    XYZ startIdle = point;
                                    Application application = fi.Document.Application;
                                    //top 
                                    var topArc = MyGeometry.NewArc(application.Create, startIdle, baseRadius, 0, Math.PI
                                                                   , XYZ.BasisX, XYZ.BasisY);
                                    //bottom 
                                    var bottomArc = MyGeometry.NewArc(application.Create, startIdle, baseRadius, Math.PI, 2 * Math.PI
                                                                      , XYZ.BasisX, XYZ.BasisY);

                                    extrusionBaseProfile.Append(topArc);
                                    extrusionBaseProfile.Append(bottomArc);

                                    var curveLoops = new List<CurveLoop>();

                                    curveLoops.Add(extrusionBaseProfile);

                                    // The circle is extruded along the instance's own Z axis by
                                    // the box height, so an instance whose Z axis points down
                                    // extrudes downward.
                                    var baseCylinderSolid = GeometryCreationUtilities.CreateExtrusionGeometry(
                                        curveLoops,
                                        transform.BasisZ,
                                        extrusionLength);

                                    var spaces = new FilteredElementCollector(fi.Document, elementIds);

                                    List<ElementId> excludedElementIds = new List<ElementId>();

                                    try
                                    {
                                        // Host lookup failures are swallowed; the instance itself
                                        // is still excluded below.
                                        ElementInfoCS hd = ElementInfoCS.GetHostData(fi);

                                        if (hd != null && hd.HostElement != null && hd.HostElement.Id != null)
                                        {
                                            excludedElementIds.Add(hd.HostElement.Id);
                                        }                                        
                                    }
                                    catch
                                    { }

                                    excludedElementIds.Add(fi.Id);

                                    spaces.Excluding(excludedElementIds);

                                    // Candidates are those among the space's ids whose geometry
                                    // intersects the cylinder solid.
                                    var spacesList = spaces.WherePasses(new ElementIntersectsSolidFilter(baseCylinderSolid)).ToElements();

                                    if ((spacesList != null) && (spacesList.Count > 0))
                                    {
                                        // The caller's list is created on the first hit only, so
                                        // it stays null when nothing intersects.
                                        if (intersectingElements == null)
                                        {
                                            intersectingElements = new List<Element>();
                                        }

                                        foreach (var space in spacesList)
                                        {
                                            try
                                            {
                                                // Besides dropping nulls and repeats, this skips the
                                                // element's own id.
                                                if ((space != null) && (space.Id != null) &&
                                                    (space.Id.IntegerValue != element.Id.IntegerValue) &&
                                                    (!insertedIds.Contains(space.Id.IntegerValue)))
                                                {
                                                    intersectingElements.Add(space);
                                                    insertedIds.Add(space.Id.IntegerValue);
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
        ///     Executes interference check on <paramref name="element"/>. 
        ///     Intersecting elements are added to <paramref name="intersectingElements"/> list.
        /// </summary>
        /// <param name="element">Autodesk.Revit.DB.Element</param>
        /// <param name="intersectingElements">List of Autodesk.Revit.DB.Element intersecting elements</param>
        /// <param name="elementSpaceDictionary"></param>
        /// <param name="spaceElementsDictionary"></param>
        public void RunInterferenceCheckForElement(Element element, ref List<Element> intersectingElements, Dictionary<int, int> elementSpaceDictionary, Dictionary<int, System.Collections.Generic.List<ElementId>> spaceElementsDictionary)
        {
            // Same per-call duplicate guard as in the sprinkler check; an element hit by several
            // solids is added once.
            HashSet<int> insertedIds = new HashSet<int>();
                
            try
            {
                if ((element != null) && (element is FamilyInstance))
                {
                    var fi = element as FamilyInstance;
                    if (fi != null)
                    {
                        // As in the sprinkler check, a missing dictionary entry throws and ends
                        // the check with nothing added.
                        int spaceId = elementSpaceDictionary[fi.Id.IntegerValue];

                        List<ElementId> elementIds = spaceElementsDictionary[spaceId];                       

                        if ((elementIds != null) && (elementIds.Count > 0))
                        {
                            var solids = MyGeometry.GetSolids(fi);

                            if ((solids != null) && (solids.Count > 0))
                            {
                                ElementInfoCS hd = null;

                                try
                                {
                                    // Host lookup errors leave hd null, so only the instance
                                    // itself is excluded.
                                    hd = ElementInfoCS.GetHostData(fi);
                                }
                                catch
                                { }

                                // Each solid is tested against a fresh collector over the same
                                // candidate ids and exclusions.
                                var spaces = new FilteredElementCollector(fi.Document, elementIds);

                                List<ElementId> excludedElementIds = new List<ElementId>();

                                if (hd != null && hd.HostElement != null && hd.HostElement.Id != null)
                                {
                                    excludedElementIds.Add(hd.HostElement.Id);
                                }

                                excludedElementIds.Add(fi.Id);

                                spaces.Excluding(excludedElementIds);
                                
                                foreach (Solid solid in solids)
                                {
                                    if (solid != null)
                                    {
                                        // Each solid gets its own filter, disposed once that
                                        // solid's results have been merged.
                                        ElementIntersectsSolidFilter intersectsSolidFilter = new ElementIntersectsSolidFilter(solid);

                                        IList<Element> spacesList = new FilteredElementCollector(fi.Document, elementIds).Excluding(excludedElementIds).WherePasses(intersectsSolidFilter).ToElements();

                                        if ((spacesList != null) && (spacesList.Count > 0))
                                        {
                                            if (intersectingElements == null)
                                            {
                                                intersectingElements = new List<Element>();
                                            }

                                            foreach (var space in spacesList)
                                            {
                                                try
                                                {
                                                    if ((space != null) && (space.Id != null) &&
                                                        (!insertedIds.Contains(space.Id.IntegerValue)))
                                                    {
                                                        intersectingElements.Add(space);
                                                        insertedIds.Add(space.Id.IntegerValue);
                                                    }
                                                }
                                                catch
                                                {

                                                }
                                            }
                                        }

                                        intersectsSolidFilter.Dispose();

                                        if (spacesList != null)
                                        {
                                            // Clearing the returned list does not affect
                                            // intersectingElements, which already holds the
                                            // elements.
                                            spacesList.Clear();
                                        }
                                    }
                                }                                

                                spaces.Dispose();
                            }
                        }
                    }
                }
            }                              
            catch
            {
            }
        }      
    }   
}
