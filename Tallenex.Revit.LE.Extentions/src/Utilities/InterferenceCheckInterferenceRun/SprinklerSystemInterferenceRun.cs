/*
 * Finds the elements that touch or lie near a given element, limited to the elements recorded for
 * the same space, and appends them to a caller's list. Both public methods follow the same path.
 * They look up the element's space id in an element-to-space map, take that space's element ids
 * from a space-to-elements map, and build one or more solids. They then run Revit's
 * ElementIntersectsSolidFilter over a collector restricted to those ids, with the element and its
 * host excluded. For a sprinkler the solid is a cylinder grown from its connector; for other
 * elements it is the element's own solids, and private helpers build round proximity solids from
 * rule parameters and run the filter step for one solid. The list is passed by ref so a null list
 * can be created inside, and failures are swallowed, leaving whatever was added before the
 * failure.
 */
#region Namespaces
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Common.Serializations.RuleParameters;
using Tallenex.Revit.LE.Extentions.Utilities.InterferenceCheck;
using Tallenex.MELVOTOR.Revit.UnitUtilities;
#endregion

namespace Tallenex.Revit.LE.Extentions.Utilities.InterferenceCheckInterferenceRun
{
    /// <summary>
    /// Implements I_InterferenceRun; its only field is DefaultRadius, so one instance can serve
    /// repeated calls.
    /// </summary>
    public class SprinklerSystemInterferenceRun : I_InterferenceRun
    {


        /// <summary>
        /// 500 millimetres, converted with MyUnit.CovertToAPI into the units the Revit API geometry
        /// uses.
        /// </summary>
        public double DefaultRadius = MyUnit.CovertToAPI(500, DisplayUnitType.DUT_MILLIMETERS);

        #region Constructors
        public SprinklerSystemInterferenceRun()
        {

        }
        #endregion

        #region Methods

        #region RunInterferenceCheckForSelectedSprinkler


        /// <summary>
        /// Builds a cylinder at the sprinkler's first connector and collects the same-space
        /// elements it intersects. The radius is half the horizontal diagonal of the bounding box,
        /// raised to defaultRadius if smaller. The length is the distance from the connector origin
        /// to the first face lying straight along the connector's Z axis, or the bounding-box
        /// height when no face qualifies. The element must be a key in elementSpaceDictionary and
        /// its space a key in spaceElementsDictionary; otherwise the lookup throws and the outer
        /// catch returns with nothing added.
        /// </summary>
        public void RunInterferenceCheckForSelectedSprinkler(
            Element element,
            ref List<Element> intersectingElements,
            double defaultRadius,
            Dictionary<int, int> elementSpaceDictionary,
            Dictionary<int, List<ElementId>> spaceElementsDictionary)
        {

            // Holds only the ids added during this call; entries already in intersectingElements
            // are not checked, so repeated calls with the same list can add one element twice.
            HashSet<int> insertedElements = new HashSet<int>();

            try
            {

                // Only point-placed family instances go on, since the cylinder needs a
                // LocationPoint, a bounding box and a connector manager.
                if (element != null
                 && element is FamilyInstance
                 && element.Location != null
                 && element.Location is LocationPoint)
                {

                    var eBBox = element.get_BoundingBox(null);

                    if (eBBox != null)
                    {


                        FamilyInstance fti = element as FamilyInstance;

                        if (fti != null)
                        {



                            var conM = fti.MEPModel.ConnectorManager;

                            if (conM != null  && conM.Connectors != null &&  conM.Connectors.Size > 0)
                            {

                                // The first non-null connector supplies both the origin and the
                                // axis of the proximity cylinder; any later connectors are
                                // ignored.
                                Connector con = null;

                                foreach (Connector cons in conM.Connectors)
                                {

                                    if (cons != null)
                                    {
                                        con = cons;
                                        break;
                                    }
                                }





                                if (con != null)
                                {




                                    // Indexer lookups throw KeyNotFoundException when the
                                    // sprinkler or its space is not mapped; the outer catch turns
                                    // that into an empty result.
                                    int spaceId = elementSpaceDictionary[element.Id.IntegerValue];
                                    var elementIds = spaceElementsDictionary[spaceId];

                                    if (elementIds != null && elementIds.Count > 0)
                                    {

                                        XYZ sprinklerPoint = (element.Location as LocationPoint).Point;

                                        XYZ min = eBBox.Min;
                                        XYZ max = eBBox.Max;

                                        // This corner shares min's Z, so its distance to min is
                                        // the horizontal diagonal of the box, and half of it
                                        // reaches the box corners from its centre. Example: a box
                                        // 0.6 by 0.8 has diagonal 1.0 and radius 0.5; with
                                        // defaultRadius 1.64 the radius becomes 1.64.
                                        XYZ pt3 = new XYZ(max.X, max.Y, min.Z);

                                        double dist3 = pt3.DistanceTo(min);
                                        dist3 = dist3 / 2;

                                        if (dist3 < defaultRadius)
                                            dist3 = defaultRadius;



                                        // This corner shares min's X and Y, so the distance is the
                                        // box height, kept as the extrusion length unless a face
                                        // along the connector axis is found below.
                                        XYZ pt2 = new XYZ(min.X, min.Y, max.Z);
                                        double dist2 = pt2.DistanceTo(min);



                                        List<Face> faces = MyGeometry.GetFacesAll(fti);
                                        if (faces != null && faces.Count > 0)
                                        {

                                            // Faces are tried in list order and the first that
                                            // passes both tests below sets the length.
                                            foreach (Face face in faces)
                                            {



                                                XYZ prPt = MyGeometry.GetPointProjected(face, con.Origin);
                                                if (prPt != null)
                                                {

                                                    // A projection within 0.004 of the origin, such as
                                                    // one on a face passing through the connector, is
                                                    // skipped because it would give an almost zero
                                                    // extrusion length.
                                                    double distPbect = prPt.DistanceTo(con.Origin);
                                                    if (prPt != null && distPbect>  0.004)
                                                    {

                                                        // The test accepts the normalized offset in either
                                                        // direction of the connector's Z axis, so a face on
                                                        // either side can set the length. Example: a face
                                                        // 0.3 away along -BasisZ makes dist2 equal to 0.3.
                                                        if ((prPt- con.Origin).Normalize().IsAlmostEqualTo(con.CoordinateSystem.BasisZ)
                                                            || (prPt-con.Origin).Normalize().IsAlmostEqualTo(-con.CoordinateSystem.BasisZ))
                                                        {

                                                            dist2 = distPbect;

                                                            break;
                                                        }
                                                    }
                                                }

                                            }

                                        }

                                        // Two half arcs, 0 to π and π to 2π, join into one closed
                                        // circle, which the extrusion needs as its profile.
                                        CurveLoop curveLoop2 = new CurveLoop();

                                        
                                        // Plane through the connector origin with normal opposite
                                        // the connector's Z axis; the circle lies in it, centred
                                        // on that origin.
                                        Plane plane = fti.Document.Application.Create.NewPlane(-con.CoordinateSystem.BasisZ, con.Origin);
                                        Autodesk.Revit.ApplicationServices.Application application = fti.Document.Application;

                                        Arc arc2 = MyGeometry.NewArc(application.Create, plane, dist3, 0, Math.PI);
                                        Arc arc3 = MyGeometry.NewArc(application.Create, plane, dist3, Math.PI, Math.PI * 2);


                                        curveLoop2.Append(arc2);
                                        curveLoop2.Append(arc3);

                                        




                                        List<CurveLoop> curveLoops = new List<CurveLoop>();
                                        curveLoops.Add(curveLoop2);


                                        // Extruding along -BasisZ by dist2 gives a cylinder of
                                        // radius dist3 that starts at the connector and runs
                                        // opposite its Z axis.
                                        Solid proximitySolid = GeometryCreationUtilities.CreateExtrusionGeometry(curveLoops, -con.CoordinateSystem.BasisZ, dist2);


                                        // Limits the search to the space's element ids; the Count
                                        // check above matters because this constructor does not
                                        // accept an empty id collection.
                                        FilteredElementCollector collector = new FilteredElementCollector(element.Document, elementIds);

                                        List<ElementId> exclusionIds = new List<ElementId>();

                                        // The host lookup is optional: if it throws or finds no
                                        // valid host, only the sprinkler itself is excluded.
                                        try
                                        {
                                            ElementInfoCS el = ElementInfoCS.GetHostData(fti);
                                            if (el != null && el.HostElement != null && el.HostElement.Id != ElementId.InvalidElementId)
                                            {
                                                exclusionIds.Add(el.HostElement.Id);
                                            }
                                        }
                                        catch
                                        {

                                        }

                                        exclusionIds.Add(fti.Id);

                                        collector.Excluding(exclusionIds);


                                        IList<Element> intersectedElements = collector
                                       .WherePasses(new ElementIntersectsSolidFilter(proximitySolid))
                                       .ToElements();

                                        if (intersectedElements != null && intersectedElements.Count > 0)
                                        {

                                            if (intersectingElements == null)
                                                intersectingElements = new List<Element>();

                                            foreach (var p in intersectedElements)
                                            {

                                                try
                                                {

                                                    // Repeats the exclusion of the sprinkler by id and
                                                    // skips invalid ids; the inner try lets one bad
                                                    // element be skipped without losing the rest.
                                                    if (p != null
                                                     && p.Id != null
                                                     && p.Id != ElementId.InvalidElementId
                                                     && p.Id.IntegerValue != element.Id.IntegerValue
                                                     && !insertedElements.Contains(p.Id.IntegerValue))
                                                    {

                                                        intersectingElements.Add(p);
                                                        insertedElements.Add(p.Id.IntegerValue);
                                                    }


                                                }
                                                catch
                                                {

                                                }


                                            }

                                            // Clears only the local query result; the elements
                                            // stay referenced in intersectingElements.
                                            intersectedElements.Clear();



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





        #endregion

        #region RunInterferenceCheckForElement


        /// <summary>
        /// Collects the same-space elements that intersect the element's own solids, with no margin
        /// added. It checks that the element is a key in elementSpaceDictionary and goes on only if
        /// that space id resolves through ElementInfoCS.GetElement to a SpatialElement. Each solid
        /// is tested on its own and the hits are merged, with insertedElements keeping an element
        /// that touches several solids to one entry.
        /// </summary>
        public void RunInterferenceCheckForElement(
            Element element,
            ref List<Element> intersectingElements,
            Dictionary<int, int> elementSpaceDictionary,
            Dictionary<int, List<ElementId>> spaceElementsDictionary)
        {

            try
            {

                if (elementSpaceDictionary != null && elementSpaceDictionary.Count > 0 && elementSpaceDictionary.ContainsKey(element.Id.IntegerValue))
                {

                    HashSet<int> insertedElements = new HashSet<int>();

                    SpatialElement spaceEle = ElementInfoCS.GetElement(element.Document, elementSpaceDictionary[element.Id.IntegerValue]) as SpatialElement;

                    if (spaceEle != null)
                    {

                        int spaceId = elementSpaceDictionary[element.Id.IntegerValue];
                        // spaceElementsDictionary is not checked for the key; a missing space
                        // throws and the outer catch ends the call.
                        var elementIds = spaceElementsDictionary[spaceId];

                        if (elementIds != null && elementIds.Count > 0)
                        {


                            List<Solid> elementSolids = MyGeometry.GetSolids(element);


                            if (elementSolids != null && elementSolids.Count > 0)
                            {

                                ElementInfoCS info = null;

                                // A failed host lookup leaves info null, so only the element
                                // itself is excluded.
                                try
                                {
                                    info = ElementInfoCS.GetHostData(element);
                                }
                                catch
                                { 
                                
                                }

                                FilteredElementCollector collector = new FilteredElementCollector(element.Document, elementIds);

                                List<ElementId> exclusionIds = new List<ElementId>();

                                if (info != null && info.HostElement != null && info.HostElement.Id != null)
                                {
                                    exclusionIds.Add(info.HostElement.Id);
                                }

                                // The element's own id is always added, so the exclusion list is
                                // never empty.
                                exclusionIds.Add(element.Id);

                                // Each solid filter in the loop runs on a fresh collector with
                                // these exclusions.
                                collector.Excluding(exclusionIds);


                                foreach (Solid proximitySolid in elementSolids)
                                {

                                    if (proximitySolid != null)
                                    {

                                        // A new filter per solid, disposed at the end of each
                                        // pass.
                                        ElementIntersectsSolidFilter eleSolidFilter = new ElementIntersectsSolidFilter(proximitySolid);

                                        IList<Element> intersectedElements = new FilteredElementCollector(element.Document, elementIds).Excluding(exclusionIds)
                                            .WherePasses(eleSolidFilter)
                                            .ToElements();

                                        if (intersectedElements != null && intersectedElements.Count > 0)
                                        {

                                            if (intersectingElements == null)
                                                intersectingElements = new List<Element>();

                                            foreach (var p in intersectedElements)
                                            {

                                                try
                                                {

                                                    if (p != null
                                                     && p.Id != null
                                                     && !insertedElements.Contains(p.Id.IntegerValue))
                                                    {

                                                        intersectingElements.Add(p);
                                                        insertedElements.Add(p.Id.IntegerValue);
                                                    }


                                                }
                                                catch
                                                {

                                                }


                                            }

                                        }

                                        eleSolidFilter.Dispose();

                                        if (intersectedElements != null)
                                            intersectedElements.Clear();
                                    }


                                }

                                

                                // Disposes the collector built above; the queries in the loop used
                                // their own.
                                collector.Dispose();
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

        /// <summary>
        /// Builds a round tube around a straight location curve: a circle of the rule's Radius
        /// value at the line's start point, extruded along the vector from GetVectorOfCurve for the
        /// line's length. Location curves that are not a Line give null. The Radius value is read
        /// with 0 as the fallback argument.
        /// </summary>
        private Solid GetProximilitySolidRound(RuleParameterSet ruleParameterSet, Element element)
        {

            double radiusD = ruleParameterSet.GetValueDouble1(InterferenceCheckConstants.Radius_ParameterName, 0);
            Line line = element.GetLocationCurveCurve() as Line;


            if (line == null)
                return null;

            XYZ lineStartPoint = line.GetEndPoint(0);

            XYZ lineVector = line.GetVectorOfCurve();
            // Crossing the line vector with Z gives a horizontal vector across the line, and
            // crossing again gives a third vector in the vertical plane through the line; the two
            // span the circle's plane. Example: a line along X gives helpVector (0,-1,0) and
            // yVectorPlumb (0,0,-1).
            XYZ helpVector = lineVector.CrossProduct(XYZ.BasisZ);


            XYZ yVectorPlumb = lineVector.CrossProduct(helpVector);


            List<CurveLoop> curveLoops = MyGeometry.GetCircle(
                element.Document.Application,
                lineStartPoint, radiusD,
                helpVector, yVectorPlumb);

            Solid proximitySolid = GeometryCreationUtilities.CreateExtrusionGeometry(curveLoops, lineVector, line.Length);




            return proximitySolid;
        }

        /// <summary>
        /// Builds an upright cylinder around a point-placed instance in its own transform. Radius
        /// is half the horizontal bounding-box diagonal, raised to the rule's Radius; length is the
        /// box height, raised to the rule's Height. Example: a box 2 by 1.5 by 0.8 with Radius 3
        /// and Height 0.5 has diagonal 2.5, radius max(1.25, 3) = 3 and length max(0.8, 0.5) = 0.8.
        /// The circle is centred on the location point in the plane of BasisX and BasisY and
        /// extruded along BasisZ.
        /// </summary>
        private static Solid GetProximilitySolidRound(RuleParameterSet ruleParameterSet, BoundingBoxXYZ eBBox, Element familyInstance, Transform instanceTransform)
        {

            double radiusD = ruleParameterSet.GetValueDouble1(InterferenceCheckConstants.Radius_ParameterName, 0);
            double heightD = ruleParameterSet.GetValueDouble1(InterferenceCheckConstants.Height_ParameterName, 0);

            XYZ locationPoint = (familyInstance.Location as LocationPoint).Point;

            XYZ min = eBBox.Min;
            XYZ max = eBBox.Max;

            XYZ pt3 = new XYZ(max.X, max.Y, min.Z);
            double dist3 = pt3.DistanceTo(min);
            dist3 = dist3 / 2;
            if (dist3 < radiusD)
                dist3 = radiusD;

            XYZ pt2 = new XYZ(min.X, min.Y, max.Z);
            double dist2 = pt2.DistanceTo(min);

            if (dist2 < heightD)
                dist2 = heightD;

            List<CurveLoop> curveLoops =
                MyGeometry.GetCircle(familyInstance.Document.Application, locationPoint, dist3, instanceTransform.BasisX, instanceTransform.BasisY);

            Solid proximitySolid = GeometryCreationUtilities.CreateExtrusionGeometry(curveLoops, instanceTransform.BasisZ, dist2);



            return proximitySolid;
        }
        /// <summary>
        /// Runs one solid through the same space-limited, host-excluding filter step as the
        /// sprinkler method. insertedElements comes from the caller, so sharing one set across
        /// calls keeps an element found by several solids to one entry. Nothing catches errors
        /// around the collector, so its failures, including an empty elementIds, reach the caller.
        /// </summary>
        private void GetIntersectElements(Element element,
                                         ref List<Element> intersectingElements,
                                         HashSet<int> insertedElements,
                                         Solid proximitySolid,
                                         List<ElementId> elementIds)
        { 
        
            FilteredElementCollector collector = new FilteredElementCollector(element.Document, elementIds);

            List<ElementId> exclusionIds = new List<ElementId>();

            try
            {
                ElementInfoCS el = ElementInfoCS.GetHostData(element);
                if (el != null && el.HostElement != null && el.HostElement.Id != null)
                {
                    exclusionIds.Add(el.HostElement.Id);
                }
            }
            catch
            {
            
            }

            exclusionIds.Add(element.Id);

            // exclusionIds holds at least element.Id, so the list given to Excluding is never
            // empty.
            collector.Excluding(exclusionIds);


            IList<Element> intersectedElements = collector
                .WherePasses(new ElementIntersectsSolidFilter(proximitySolid))
                .ToElements();

            if (intersectedElements != null && intersectedElements.Count > 0)
            {

                if (intersectingElements == null)
                    intersectingElements = new List<Element>();

                foreach (var p in intersectedElements)
                {

                    try
                    {

                        // The id comparison repeats the exclusion of the element itself; the
                        // per-element try skips only the element that fails.
                        if (p != null
                         && p.Id != null
                         && p.Id.IntegerValue != element.Id.IntegerValue
                         && !insertedElements.Contains(p.Id.IntegerValue))
                        {

                            intersectingElements.Add(p);
                            insertedElements.Add(p.Id.IntegerValue);
                        }


                    }
                    catch
                    {

                    }


                }

                intersectedElements.Clear();




            }

            collector.Dispose();
        }

        #endregion

    }
}
