/*
 * Finds the elements whose geometry intersects a test solid built around a given element, limited
 * to the element ids recorded for that element's space, and appends them to a list owned by the
 * caller. Two dictionaries drive the lookup: elementSpaceDictionary maps an element's integer id
 * to a space key, and spaceElementsDictionary maps that key to the candidate ids. The solid is
 * either a proximity shape (cylinder, sphere, hemisphere, or a tube along a straight location
 * line) built from the bounding box, a connector and rule parameters, or the element's own solids
 * when no shape applies. Every path excludes the element and its host from the query, creates the
 * result list if it is null, and skips ids already added in the same call. Failures are swallowed,
 * so a failed check leaves the list holding whatever was already added.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;


namespace Tallenex.Revit.LE.Extentions.Utilities.InterferenceCheck
{
    /// <summary>
    /// Implements I_InterferenceRun. The only state kept between calls is DefaultRadius; each check
    /// method builds its own collectors and its own dedup set.
    /// </summary>
    public class InterferenceRun : InterferenceCheckInterferenceRun.I_InterferenceRun
    {

        /// <summary>
        /// 500 in millimetres, converted by MyUnit.CovertToAPI when the instance is created.
        /// RunInterferenceCheckForSelectedSprinkler takes its own defaultRadius argument rather
        /// than reading this field.
        /// </summary>
        public double DefaultRadius = Tallenex.MELVOTOR.Revit.UnitUtilities.MyUnit.CovertToAPI(500, Autodesk.Revit.DB.DisplayUnitType.DUT_MILLIMETERS);
        public InterferenceRun()
        {

        }

        /// <summary>
        /// Tests a point-based family instance against a cylinder. The circle is centred on the
        /// location point in the global X/Y plane, and its radius is the larger of half the
        /// bounding box's plan diagonal and defaultRadius. It is extruded along the instance's Z
        /// axis by the box height, and hits among the space's candidates are appended to
        /// intersectingElements.
        /// </summary>
        public void RunInterferenceCheckForSelectedSprinkler(Autodesk.Revit.DB.Element element, ref List<Autodesk.Revit.DB.Element> intersectingElements, double defaultRadius, Dictionary<int, int> elementSpaceDictionary, Dictionary<int, List<ElementId>> spaceElementsDictionary)
        {
            // This dedup set lives only for this call and never looks at elements already in
            // intersectingElements from earlier calls, so the same element can be appended again
            // by a later call.
            HashSet<int> insertedElements = new HashSet<int>();

            try
            {
                // Only family instances placed by a point qualify; elements located by a curve
                // fall through and add nothing.
                if (element != null && element is Autodesk.Revit.DB.FamilyInstance && element.Location != null && element.Location is Autodesk.Revit.DB.LocationPoint)
                {
                    // Passing null asks for the model box rather than a view-specific one, so min
                    // and max are in model coordinates.
                    BoundingBoxXYZ bbox = element.get_BoundingBox(null);

                    if (bbox != null)
                    {
                        Autodesk.Revit.DB.FamilyInstance familyInstance = element as Autodesk.Revit.DB.FamilyInstance;
                        if (familyInstance != null)
                        {
                            // The transform's BasisZ gives the extrusion direction below; for an
                            // instance that is not tilted this is the global Z.
                            Autodesk.Revit.DB.Transform trans = familyInstance.GetTransform();


                            if (trans != null && trans.BasisZ != null)
                            {

                                // Both lookups use the indexer, so an element missing from
                                // elementSpaceDictionary, or a space key missing from
                                // spaceElementsDictionary, throws KeyNotFoundException. The outer
                                // catch absorbs it and the method adds nothing.
                                int lastRevisionId = elementSpaceDictionary[element.Id.IntegerValue];
                                List<ElementId> elementIds = spaceElementsDictionary[lastRevisionId];




                                // A null or empty candidate list means nothing in the space can be
                                // hit, so no solid is built.
                                if (elementIds != null && elementIds.Count > 0)
                                {


                                    Autodesk.Revit.DB.XYZ point = ((element.Location as Autodesk.Revit.DB.LocationPoint).Point);

                                    Autodesk.Revit.DB.XYZ min = bbox.Min;
                                    Autodesk.Revit.DB.XYZ max = bbox.Max;

                                    // a shares min's Z, so its distance from min is the diagonal
                                    // of the box's bottom face, and half of that is the radius of
                                    // a circle enclosing the footprint. Example: a 2 by 2
                                    // footprint gives sqrt(8) ≈ 2.83, halved to about 1.41.
                                    XYZ a = new XYZ(max.X, max.Y, min.Z);

                                    double diameter = a.DistanceTo(min);
                                    diameter = diameter / 2;


                                    // Small elements are widened to defaultRadius. Example: 1.41
                                    // with a defaultRadius of 2.0 becomes 2.0, while a footprint
                                    // radius of 3.0 is kept. The variable named diameter holds
                                    // this radius throughout.
                                    if (diameter < defaultRadius)
                                    {
                                        diameter = defaultRadius;

                                    }

                                    // b differs from min only in Z, so height is max.Z minus
                                    // min.Z, the box's full height.
                                    XYZ b = new XYZ(min.X, min.Y, max.Z);

                                    double height = b.DistanceTo(min);


                                    Autodesk.Revit.DB.CurveLoop baseLoop = new Autodesk.Revit.DB.CurveLoop();

                                    Autodesk.Revit.DB.XYZ localprintPoint = point;
                                    Autodesk.Revit.ApplicationServices.Application application = familyInstance.Document.Application;

                                    // The circle is built from two half arcs, 0 to π and π to 2π,
                                    // around the location point in the global X/Y plane. Each ends
                                    // where the next starts, so appended in order they form one
                                    // closed loop for the extrusion.
                                    Autodesk.Revit.DB.Arc arc1 = Tallenex.Revit.LE.Extentions.Common.MyGeometry.NewArc(application.Create, localprintPoint,
                                       diameter, 0, Math.PI, XYZ.BasisX, XYZ.BasisY);



                                    Autodesk.Revit.DB.Arc arc2 = Tallenex.Revit.LE.Extentions.Common.MyGeometry.NewArc(application.Create, localprintPoint,
                                            diameter, Math.PI, Math.PI * 2, XYZ.BasisX, XYZ.BasisY);


                                    baseLoop.Append(arc1);
                                    baseLoop.Append(arc2);







                                    List<Autodesk.Revit.DB.CurveLoop> loops = new List<Autodesk.Revit.DB.CurveLoop>();

                                    loops.Add(baseLoop);



                                    // Extrudes the circle along the instance's Z direction by the
                                    // box height. The profile stays in the global X/Y plane even
                                    // when that direction is tilted.
                                    Autodesk.Revit.DB.Solid proximitySolid = Autodesk.Revit.DB.GeometryCreationUtilities.CreateExtrusionGeometry(loops, trans.BasisZ, height);


                                    // The collector is limited to the candidate ids of the
                                    // element's space, so only those elements are tested against
                                    // the solid.
                                    FilteredElementCollector collector = new FilteredElementCollector(element.Document, elementIds);
                                    List<ElementId> toExcludeElementIds = new List<ElementId>();


                                    try
                                    {
                                        // The host is excluded so that the element hosting the
                                        // instance is not reported as a hit. If the host lookup
                                        // throws, the catch swallows it and only the instance
                                        // itself is excluded.
                                        Tallenex.Revit.LE.Extentions.Common.ElementInfoCS hostData = Tallenex.Revit.LE.Extentions.Common.ElementInfoCS.GetHostData(familyInstance);
                                        if (hostData != null)
                                        {
                                            if (hostData.HostElement != null)
                                            {
                                                if (hostData.HostElement.Id != null && hostData.HostElement.Id != ElementId.InvalidElementId)
                                                {
                                                    toExcludeElementIds.Add(hostData.HostElement.Id);

                                                }
                                            }

                                        }
                                    }
                                    catch
                                    {


                                    }

                                    // The instance is excluded too, because its own geometry would
                                    // otherwise intersect a solid built around it.
                                    toExcludeElementIds.Add(familyInstance.Id);


                                    collector.Excluding(toExcludeElementIds);
                                    // ElementIntersectsSolidFilter keeps the candidates whose
                                    // geometry intersects proximitySolid; ToElements runs the
                                    // query once and returns the matches.
                                    IList<Autodesk.Revit.DB.Element> els = collector.WherePasses(new ElementIntersectsSolidFilter(proximitySolid)).ToElements();


                                    if (els != null && els.Count > 0)
                                    {

                                        // Because the list is passed by ref, a null list is
                                        // replaced by a new one that the caller receives, while a
                                        // non-null list is appended to.
                                        if (intersectingElements == null)
                                        {
                                            intersectingElements = new List<Autodesk.Revit.DB.Element>();

                                        }


                                        foreach (Autodesk.Revit.DB.Element e in els)
                                        {
                                            try
                                            {
                                                // Skips invalid ids, the element itself and ids
                                                // already added in this call. An exception on one
                                                // element is swallowed, so the remaining elements
                                                // are still processed.
                                                if (e != null && e.Id != ElementId.InvalidElementId && e.Id.IntegerValue != element.Id.IntegerValue && !insertedElements.Contains(e.Id.IntegerValue))
                                                {
                                                    intersectingElements.Add(e);
                                                    insertedElements.Add(e.Id.IntegerValue);
                                                }
                                            }
                                            catch { }


                                        }



                                        // Clearing the query result does not touch
                                        // intersectingElements, which received the elements one by
                                        // one.
                                        els.Clear();




                                    }


                                    // Releases the collector once the query is done.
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
        /// Tests the element's own solids instead of a proximity shape. Each solid from
        /// MyGeometry.GetSolids runs its own query over the space's candidate ids, with the element
        /// and its host excluded. The controller-driven overload falls back to this method whenever
        /// it has no key, the location check fails, or no proximity solid is built.
        /// </summary>
        public void RunInterferenceCheckForElement(Autodesk.Revit.DB.Element element, ref List<Autodesk.Revit.DB.Element> intersectingElements, Dictionary<int, int> elementSpaceDictionary, Dictionary<int, List<ElementId>> spaceElementsDictionary)
        {


            try
            {
                // A missing space entry is checked before any lookup, so an element without a
                // space returns quietly instead of throwing. A null element still throws here, and
                // the outer catch absorbs it.
                if (elementSpaceDictionary != null && elementSpaceDictionary.Count > 0 && elementSpaceDictionary.ContainsKey(element.Id.IntegerValue))
                {
                    HashSet<int> insertedElements = new HashSet<int>();

                    // The space is fetched only to confirm that the dictionary value resolves to a
                    // SpatialElement; if it does not, nothing is added. The same dictionary value
                    // is then used as the key into spaceElementsDictionary.
                    Autodesk.Revit.DB.SpatialElement space = Tallenex.Revit.LE.Extentions.Common.ElementInfoCS.GetElement(element.Document, elementSpaceDictionary[element.Id.IntegerValue]) as Autodesk.Revit.DB.SpatialElement;

                    if (space != null)
                    {
                        int spaceId = elementSpaceDictionary[element.Id.IntegerValue];
                        // The indexer throws if the space key has no entry; the outer catch
                        // absorbs it.
                        List<ElementId> elementIds = spaceElementsDictionary[spaceId];

                        if (elementIds != null && elementIds.Count > 0)
                        {

                            // An element with no solids has nothing to test, so nothing is added.
                            List<Autodesk.Revit.DB.Solid> solids = Tallenex.Revit.LE.Extentions.Common.MyGeometry.GetSolids(element);
                            if (solids != null && solids.Count > 0)
                            {

                                Tallenex.Revit.LE.Extentions.Common.ElementInfoCS hostData = null;
                                // A failed host lookup leaves hostData null, so only the element
                                // itself is excluded.
                                try
                                {
                                    hostData = Tallenex.Revit.LE.Extentions.Common.ElementInfoCS.GetHostData(element);
                                }
                                catch
                                {


                                }


                                List<ElementId> toExcludeElementIds = new List<ElementId>();



                                if (hostData != null)
                                {
                                    if (hostData.HostElement != null)
                                    {
                                        if (hostData.HostElement.Id != null)
                                        {
                                            toExcludeElementIds.Add(hostData.HostElement.Id);

                                        }
                                    }

                                }


                                toExcludeElementIds.Add(element.Id);



                                // Each solid gets a new collector because WherePasses narrows a
                                // collector in place. Reusing one would combine the filters of
                                // successive solids, keeping only elements that intersect all of
                                // them.
                                foreach (Autodesk.Revit.DB.Solid solid in solids)
                                {
                                    if (solid != null)
                                    {
                                        FilteredElementCollector collector = new FilteredElementCollector(element.Document, elementIds);
                                        collector.Excluding(toExcludeElementIds);

                                        ElementIntersectsSolidFilter eisf = new ElementIntersectsSolidFilter(solid);



                                        IList<Autodesk.Revit.DB.Element> els = collector.WherePasses(eisf).ToElements();


                                        if (els != null && els.Count > 0)
                                        {

                                            if (intersectingElements == null)
                                            {
                                                intersectingElements = new List<Autodesk.Revit.DB.Element>();

                                            }


                                            // insertedElements is shared across all solids, so an
                                            // element that touches several of them is added only
                                            // once. The element itself is already excluded by the
                                            // collector, so no self check is needed here.
                                            foreach (Autodesk.Revit.DB.Element e in els)
                                            {
                                                try
                                                {
                                                    if (e != null && e.Id != null && !insertedElements.Contains(e.Id.IntegerValue))
                                                    {
                                                        intersectingElements.Add(e);
                                                        insertedElements.Add(e.Id.IntegerValue);
                                                    }
                                                }
                                                catch { }

                                            }



                                        }

                                        // The filter, the result list and the collector are
                                        // released for each solid before the next one is tested.
                                        eisf.Dispose();

                                        if (els != null)
                                        {

                                            els.Clear();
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
        /// Variant of RunInterferenceCheckForSelectedSprinkler where the radius and height from
        /// ruleParameterSet act as minimums. The radius is the larger of half the box's plan
        /// diagonal and the rule radius, and the height is the larger of the box height and the
        /// rule height. Only SolidProfileShape.Cilinder builds a solid.
        /// </summary>
        public void RunInterferenceCheckForSelectedSprinkler1(Autodesk.Revit.DB.Element element, ref List<Autodesk.Revit.DB.Element> intersectingElements, Tallenex.Revit.LE.Extentions.Utilities.InterferenceCheck.Enums.SolidProfileShape shape, Tallenex.Revit.LE.Extentions.Common.Serializations.RuleParameters.RuleParameterSet ruleParameterSet, Dictionary<int, int> elementSpaceDictionary, Dictionary<int, List<ElementId>> spaceElementsDictionary)
        {
            HashSet<int> insertedElements = new HashSet<int>();
            try
            {
                if (element != null && element is Autodesk.Revit.DB.FamilyInstance && element.Location != null && element.Location is Autodesk.Revit.DB.LocationPoint)
                {
                    BoundingBoxXYZ bbox = element.get_BoundingBox(null);

                    if (bbox != null)
                    {
                        Autodesk.Revit.DB.FamilyInstance familyInstance = element as Autodesk.Revit.DB.FamilyInstance;
                        if (familyInstance != null)
                        {
                            Autodesk.Revit.DB.Transform trans = familyInstance.GetTransform();


                            if (trans != null && trans.BasisZ != null)
                            {

                                #region identify Solid





                                Solid proximitySolid = null;

                                // As in the first overload, a missing dictionary key throws, and
                                // the outer catch ends the method with nothing added.
                                int lastRevisionId = elementSpaceDictionary[element.Id.IntegerValue];
                                List<ElementId> elementIds = spaceElementsDictionary[lastRevisionId];




                                if (elementIds != null && elementIds.Count > 0)
                                {


                                    #region  Shape






                                    // For any shape other than Cilinder, proximitySolid stays null
                                    // and is passed to the ElementIntersectsSolidFilter
                                    // constructor below. Any exception from that is absorbed by
                                    // the outer catch, so nothing is added.
                                    if (shape == Tallenex.Revit.LE.Extentions.Utilities.InterferenceCheck.Enums.SolidProfileShape.Cilinder)
                                    {


                                        // Both values are read with default(double), which is 0,
                                        // as the second argument. If the reads yield 0, the
                                        // comparisons below keep the sizes taken from the bounding
                                        // box.
                                        double radius = ruleParameterSet.GetValueDouble1(InterferenceCheckConstants.Radius_ParameterName, default(double));
                                        double height = ruleParameterSet.GetValueDouble1(InterferenceCheckConstants.Height_ParameterName, default(double));




                                        Autodesk.Revit.DB.XYZ point = ((element.Location as Autodesk.Revit.DB.LocationPoint).Point);



                                        Autodesk.Revit.DB.XYZ min = bbox.Min;
                                        Autodesk.Revit.DB.XYZ max = bbox.Max;

                                        XYZ a = new XYZ(max.X, max.Y, min.Z);

                                        double diameter = a.DistanceTo(min);
                                        diameter = diameter / 2;


                                        // Example: half a plan diagonal of 0.7 with a rule radius
                                        // of 1.5 gives 1.5; with a rule radius of 0.5 the 0.7 is
                                        // kept.
                                        if (diameter < radius)
                                        {
                                            diameter = radius;

                                        }



                                        XYZ b = new XYZ(min.X, min.Y, max.Z);

                                        double height1 = b.DistanceTo(min);


                                        // Height follows the same rule: a box 0.3 high with a rule
                                        // height of 1.0 is extruded 1.0.
                                        if (height1 < height)
                                        {
                                            height1 = height;

                                        }


                                        // Here the circle is built in the plane of the instance's
                                        // BasisX and BasisY, so it stays perpendicular to the
                                        // BasisZ extrusion when the instance is rotated or tilted.
                                        List<Autodesk.Revit.DB.CurveLoop> loops = Tallenex.Revit.LE.Extentions.Common.MyGeometry.GetCircle(element.Document.Application, point, diameter, trans.BasisX, trans.BasisY);
                                        proximitySolid = Autodesk.Revit.DB.GeometryCreationUtilities.CreateExtrusionGeometry(loops, trans.BasisZ, height1);





                                    }





                                    #endregion  Shape

                                    #endregion identify Solid



                                    // The query, exclusions and dedup below match
                                    // RunInterferenceCheckForSelectedSprinkler.
                                    FilteredElementCollector collector = new FilteredElementCollector(element.Document, elementIds);
                                    List<ElementId> toExcludeElementIds = new List<ElementId>();


                                    try
                                    {
                                        Tallenex.Revit.LE.Extentions.Common.ElementInfoCS hostData = Tallenex.Revit.LE.Extentions.Common.ElementInfoCS.GetHostData(familyInstance);
                                        if (hostData != null)
                                        {
                                            if (hostData.HostElement != null)
                                            {
                                                if (hostData.HostElement.Id != null && hostData.HostElement.Id != ElementId.InvalidElementId)
                                                {
                                                    toExcludeElementIds.Add(hostData.HostElement.Id);

                                                }
                                            }

                                        }
                                    }
                                    catch
                                    {


                                    }

                                    toExcludeElementIds.Add(familyInstance.Id);


                                    collector.Excluding(toExcludeElementIds);
                                    IList<Autodesk.Revit.DB.Element> els = collector.WherePasses(new ElementIntersectsSolidFilter(proximitySolid)).ToElements();


                                    if (els != null && els.Count > 0)
                                    {

                                        if (intersectingElements == null)
                                        {
                                            intersectingElements = new List<Autodesk.Revit.DB.Element>();

                                        }


                                        foreach (Autodesk.Revit.DB.Element e in els)
                                        {
                                            try
                                            {
                                                if (e != null && e.Id != ElementId.InvalidElementId && e.Id.IntegerValue != element.Id.IntegerValue && !insertedElements.Contains(e.Id.IntegerValue))
                                                {
                                                    intersectingElements.Add(e);
                                                    insertedElements.Add(e.Id.IntegerValue);
                                                }
                                            }
                                            catch { }


                                        }



                                        els.Clear();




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
        /// Chooses the test solid from the rules configured for the element's category. The
        /// controller maps the category id to a key, CheckLocation decides whether that rule
        /// applies to this element, and the key supplies the shape and rule parameters. When no key
        /// matches, the location check fails, or no proximity solid is built, it falls back to
        /// RunInterferenceCheckForElement with the element's own solids.
        /// </summary>
        public void RunInterferenceCheckForSelectedSprinkler1(Autodesk.Revit.DB.Element element, ref List<Autodesk.Revit.DB.Element> intersectingElements, Tallenex.Revit.LE.Extentions.Utilities.InterferenceCheck.Controllers.InterferenceCheckController interferenceController, Dictionary<int, int> elementSpaceDictionary, Dictionary<int, List<ElementId>> spaceElementsDictionary)
        {

            HashSet<int> insertedElements = new HashSet<int>();

            try
            {


                // Reads element.Category.Id, so an element without a category throws. The catch
                // then ends the method with nothing added, and the fallback is not tried.
                string key = interferenceController.GetKeyByRelatedCategory4AllCategories(element.Category.Id.IntegerValue);

                if (key == null)
                {
                    this.RunInterferenceCheckForElement(element, ref intersectingElements, elementSpaceDictionary, spaceElementsDictionary);
                }
                else if (!interferenceController.CheckLocation(key, element))
                {
                    this.RunInterferenceCheckForElement(element, ref intersectingElements, elementSpaceDictionary, spaceElementsDictionary);
                }
                else
                {

                    Tallenex.Revit.LE.Extentions.Utilities.InterferenceCheck.Enums.SolidProfileShape shape = interferenceController.GetShape(key);
                    Tallenex.Revit.LE.Extentions.Common.Serializations.RuleParameters.RuleParameterSet ruleParameterSet = interferenceController.GetRuleParameterSet(key);

                    Solid proximitySolid = null;

                    // These indexers throw for an element or space key missing from the
                    // dictionaries. That happens before any fallback, so such an element adds
                    // nothing.
                    int lastRevisionId = elementSpaceDictionary[element.Id.IntegerValue];
                    List<ElementId> elementIds = spaceElementsDictionary[lastRevisionId];



                    // Family instances placed by a point use the rule's shape; None and any shape
                    // not listed leave proximitySolid null.
                    if (element != null && element is Autodesk.Revit.DB.FamilyInstance && element.Location != null && element.Location is Autodesk.Revit.DB.LocationPoint)
                    {
                        Autodesk.Revit.DB.FamilyInstance familyInstance = element as Autodesk.Revit.DB.FamilyInstance;

                        // An empty candidate list skips solid creation, which leads to the
                        // fallback below.
                        if (familyInstance != null && elementIds != null && elementIds.Count > 0)
                        {
                            #region shapes




                            switch (shape)
                            {
                                case Tallenex.Revit.LE.Extentions.Utilities.InterferenceCheck.Enums.SolidProfileShape.None:


                                    break;
                                case Tallenex.Revit.LE.Extentions.Utilities.InterferenceCheck.Enums.SolidProfileShape.Cilinder:

                                    // Cilinder builds a cylinder at the first connector, extruded
                                    // away from it. Round and Half build a full sphere or a
                                    // hemisphere around the same connector.
                                    proximitySolid = GetProximilitySolidCilinder(ruleParameterSet, familyInstance);

                                    break;
                                case Tallenex.Revit.LE.Extentions.Utilities.InterferenceCheck.Enums.SolidProfileShape.Round:
                                    proximitySolid = GetProximilitySolidSphere(ruleParameterSet, familyInstance, false);


                                    break;
                                case Tallenex.Revit.LE.Extentions.Utilities.InterferenceCheck.Enums.SolidProfileShape.Half:
                                    proximitySolid = GetProximilitySolidSphere(ruleParameterSet, familyInstance, true);


                                    break;




                            }

                            #endregion shapes
                        }
                    }
                    else if (element != null && element.Location != null && element.Location is Autodesk.Revit.DB.LocationCurve)
                    {
                        // Elements located by a curve support only Cilinder, which builds a tube
                        // along the straight location line; any other shape falls back.
                        switch (shape)
                        {
                            case Tallenex.Revit.LE.Extentions.Utilities.InterferenceCheck.Enums.SolidProfileShape.None:


                                break;
                            case Tallenex.Revit.LE.Extentions.Utilities.InterferenceCheck.Enums.SolidProfileShape.Cilinder:
                                proximitySolid = GetProximilitySolidRound(ruleParameterSet, element);

                                break;


                        }

                    }

                    #region Intersect Test

                    // A null solid covers None, unlisted shapes, helpers that returned null, and
                    // elements located neither by a point nor by a curve. All of these are checked
                    // with the element's own geometry instead.
                    if (proximitySolid == null)
                    {
                        this.RunInterferenceCheckForElement(element, ref intersectingElements, elementSpaceDictionary, spaceElementsDictionary);
                    }
                    else
                    {
                        // insertedElements was created at the start of this call and is passed in
                        // so GetIntersectElements dedups against it.
                        GetIntersectElements(element, ref intersectingElements, insertedElements, proximitySolid, elementIds);
                    }


                    #endregion Intersect Test


                }
            }
            catch
            {


            }

        }
        /// <summary>
        /// Builds a tube around a straight location curve: a circle at the start point,
        /// perpendicular to the line, extruded along the line's direction for its full length. The
        /// radius is the rule radius plus half of the element's RBS_CONDUIT_DIAMETER_PARAM value,
        /// so the clearance is measured from the element's surface rather than its centreline.
        /// </summary>
        private Solid GetProximilitySolidRound(Tallenex.Revit.LE.Extentions.Common.Serializations.RuleParameters.RuleParameterSet ruleParameterSet, Autodesk.Revit.DB.Element element)
        {
            try
            {
                double radius = ruleParameterSet.GetValueDouble1(InterferenceCheckConstants.Radius_ParameterName, default(double));
               
                // A location curve that is not a Line gives null from the as cast, so no solid is
                // built and the caller uses its fallback.
                Autodesk.Revit.DB.Line curve = Tallenex.Revit.LE.Extentions.Common.MyGeometry.GetLocationCurveCurve(element) as Autodesk.Revit.DB.Line;

                if (curve == null)
                {
                    return null;
                }
                Autodesk.Revit.DB.XYZ p0=  Tallenex.Revit.LE.Extentions.Common.MyGeometry.GetEndPoint(curve, 0);
                Autodesk.Revit.DB.XYZ vec=  Tallenex.Revit.LE.Extentions.Common.MyGeometry.GetVectorOfCurve(curve);

                // The circle's plane needs two vectors perpendicular to the line. vec × Z is zero
                // when the line is vertical, so X is used instead; HandleOrientation, the cross
                // product of vec with faceOrientation, is then perpendicular to both.
                Autodesk.Revit.DB.XYZ faceOrientation = vec.CrossProduct(XYZ.BasisZ);
                if (faceOrientation.IsZeroLength())
                {
                    faceOrientation = vec.CrossProduct(XYZ.BasisX);
                }
                Autodesk.Revit.DB.XYZ HandleOrientation = vec.CrossProduct(faceOrientation);


                double size=Tallenex.Revit.LE.Extentions.Common.ElementInfoCS.GetParameterValueAsDoubleNotNullable(element, Autodesk.Revit.DB.BuiltInParameter.RBS_CONDUIT_DIAMETER_PARAM);
                   
                    

                // Example: a rule radius of 0.5 and a diameter parameter of 0.1 give 0.5 + 0.05 =
                // 0.55.
                radius=radius + size/2;


                List<Autodesk.Revit.DB.CurveLoop> loops = Tallenex.Revit.LE.Extentions.Common.MyGeometry.GetCircle(element.Document.Application, p0, radius, faceOrientation, HandleOrientation);
                // The extrusion starts at p0 and runs curve.Length along vec, so the tube spans
                // the whole line.
                Autodesk.Revit.DB.Solid solid = Autodesk.Revit.DB.GeometryCreationUtilities.CreateExtrusionGeometry(loops, vec,curve.Length);
             
                return solid;

            }
            catch ( Exception e )
            {
                // Any exception is written through DebugUtilities and null is returned, which the
                // caller treats as no solid.
                DebugUtilities.WriteLine(" aaaa  ", e);
            }
            return null;
        }
        /// <summary>
        /// Builds a cylinder at the instance's first connector: a circle of the rule radius centred
        /// on the connector origin, in the plane of the facing and hand orientations, extruded
        /// opposite the connector's Z axis. Its length is the vertical gap between the location
        /// point and the connector plus the rule height.
        /// </summary>
        private static Solid GetProximilitySolidCilinder(Tallenex.Revit.LE.Extentions.Common.Serializations.RuleParameters.RuleParameterSet ruleParameterSet, Autodesk.Revit.DB.FamilyInstance familyInstance)
        {
            try
            {


                Autodesk.Revit.DB.Document doc = familyInstance.Document;

               

                // The facing and hand orientations define the circle's plane, so the method
                // returns null without them.
                if (familyInstance == null || familyInstance.FacingOrientation == null || familyInstance.HandOrientation == null)
                {
                    return null;
                }
              

                Autodesk.Revit.DB.XYZ point = Tallenex.Revit.LE.Extentions.Common.MyGeometry.GetLocationPointPoint(familyInstance);
                if (point == null)
                {
                    return null;
                }

            


                BoundingBoxXYZ bbox = familyInstance.get_BoundingBox(null);

                if (bbox == null)
                {
                    return null;
                }





                // Only the first connector is used: its origin centres the circle, and its
                // coordinate system's BasisZ is the axis.
                List<Connector> cons = Tallenex.Revit.LE.Extentions.MEP.Utilities.MEPSystemUtilities.GetConnectors(familyInstance);
                if (cons == null && cons.Count != 1)
                {
                    return null;
                }
                Autodesk.Revit.DB.XYZ origin = cons[0].Origin;
                Autodesk.Revit.DB.XYZ axis = cons[0].CoordinateSystem.BasisZ;





               
              
                // Projects the two bounding-box corners onto the unbounded line through the
                // location point along the connector axis, then orders them by distance from the
                // connector origin, farthest first.
                Autodesk.Revit.DB.Line lineVert = Tallenex.Revit.LE.Extentions.Common.MyGeometry.NewLineUnbound(doc.Application.Create, point, axis);
                List<XYZ> pointsProj = new List<XYZ>();
                pointsProj.Add(Tallenex.Revit.LE.Extentions.Common.MyGeometry.GetPointProjected(lineVert, bbox.Min));
                pointsProj.Add(Tallenex.Revit.LE.Extentions.Common.MyGeometry.GetPointProjected(lineVert, bbox.Max));

                var distances =pointsProj.Select(item => new { item, dist = origin.DistanceTo(item) });

           

                IEnumerable<Autodesk.Revit.DB.XYZ> itemProjected = distances.OrderByDescending(a => a.dist).Select(a => a.item);

                 Autodesk.Revit.DB.XYZ origin1 = itemProjected.FirstOrDefault();

                 double radius = ruleParameterSet.GetValueDouble1(InterferenceCheckConstants.Radius_ParameterName, default(double));
                 double height = ruleParameterSet.GetValueDouble1(InterferenceCheckConstants.Height_ParameterName, default(double));


                 // The rule radius is used as it stands here, with no bounding-box minimum.
                 double diameter = radius;

                // b has the location point's X and Y with the connector's Z, so its distance to
                // point is |point.Z − origin.Z|. Example: a point at Z 10, a connector at Z 9.8
                // and a rule height of 2 give a length of 2.2.
                XYZ b = new XYZ(point.X, point.Y, origin.Z);

                double cilinderHeight = b.DistanceTo(point)+height;







                List<Autodesk.Revit.DB.CurveLoop> loops = Tallenex.Revit.LE.Extentions.Common.MyGeometry.GetCircle(familyInstance.Document.Application, origin, diameter, familyInstance.FacingOrientation, familyInstance.HandOrientation);
                // Extruding along axis*-1 runs the cylinder from the connector against the
                // connector's Z direction.
                Autodesk.Revit.DB.Solid solid = Autodesk.Revit.DB.GeometryCreationUtilities.CreateExtrusionGeometry(loops, axis*-1, cilinderHeight);



                return solid;


            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" aaaa  ", e);

            }
            return null;

        }


        /// <summary>
        /// Builds a sphere, or a hemisphere when half is true, of the rule radius centred on the
        /// first connector's origin, by revolving a half-disc profile about its straight edge. The
        /// steps up to the connector origin match GetProximilitySolidCilinder.
        /// </summary>
        private static Solid GetProximilitySolidSphere(Tallenex.Revit.LE.Extentions.Common.Serializations.RuleParameters.RuleParameterSet ruleParameterSet,Autodesk.Revit.DB.FamilyInstance familyInstance, bool half)
        {


            try
            {

                



                Autodesk.Revit.DB.Document doc = familyInstance.Document;

                if (familyInstance == null ||  familyInstance.FacingOrientation == null || familyInstance.HandOrientation == null)
                {
                    return null;
                }




                Autodesk.Revit.DB.XYZ point = Tallenex.Revit.LE.Extentions.Common.MyGeometry.GetLocationPointPoint(familyInstance);
                if (point == null)
                {
                    return null;
                }




                BoundingBoxXYZ bbox = familyInstance.get_BoundingBox(null);

                if (bbox == null)
                {
                    return null;
                }




                List<Connector> cons = Tallenex.Revit.LE.Extentions.MEP.Utilities.MEPSystemUtilities.GetConnectors(familyInstance);
                if (cons == null && cons.Count != 1)
                {
                    return null;
                }
                Autodesk.Revit.DB.XYZ origin = cons[0].Origin;
                Autodesk.Revit.DB.XYZ axis = cons[0].CoordinateSystem.BasisZ;


                Autodesk.Revit.DB.Line lineVert = Tallenex.Revit.LE.Extentions.Common.MyGeometry.NewLineUnbound(doc.Application.Create, point, axis);
                List<XYZ> pointsProj = new List<XYZ>();
                pointsProj.Add(Tallenex.Revit.LE.Extentions.Common.MyGeometry.GetPointProjected(lineVert, bbox.Min));
                pointsProj.Add(Tallenex.Revit.LE.Extentions.Common.MyGeometry.GetPointProjected(lineVert, bbox.Max));

                var distances = pointsProj.Select(item => new { item, dist = origin.DistanceTo(item) });



                IEnumerable<Autodesk.Revit.DB.XYZ> itemProjected = distances.OrderByDescending(a => a.dist).Select(a => a.item);

                Autodesk.Revit.DB.XYZ origin1 = itemProjected.FirstOrDefault();

                // The rule radius is the sphere's radius; no bounding-box minimum is applied.
                double radius1 = ruleParameterSet.GetValueDouble1(InterferenceCheckConstants.Radius_ParameterName, default(double));
          


                double diameter = radius1;






                Autodesk.Revit.DB.CurveLoop baseLoop = new Autodesk.Revit.DB.CurveLoop();

                // The profile starts as an arc from 0 to π around the connector origin, in the
                // plane of the facing and hand orientations.
                Autodesk.Revit.DB.Arc arc = Tallenex.Revit.LE.Extentions.Common.MyGeometry.NewArc(familyInstance.Document.Application.Create, origin,
                   diameter, 0, Math.PI, familyInstance.FacingOrientation, familyInstance.HandOrientation);

                baseLoop.Append(arc);



                // The chord runs from the arc's end back to its start, closing the half-disc
                // through the centre.
                Autodesk.Revit.DB.Line line = Tallenex.Revit.LE.Extentions.Common.MyGeometry.NewLineBound(familyInstance.Document.Application.Create, Tallenex.Revit.LE.Extentions.Common.MyGeometry.GetEndPoint(arc, 1),
                                                                                                    Tallenex.Revit.LE.Extentions.Common.MyGeometry.GetEndPoint(arc, 0));
                baseLoop.Append(line);



                // The revolve axis runs along the chord, which passes through the centre. pt5 is
                // the arc's midpoint at normalized parameter 0.5, so the vector from the centre to
                // it lies in the profile plane, perpendicular to the chord; their cross product
                // completes the frame.
                Autodesk.Revit.DB.XYZ vectoraxis = Tallenex.Revit.LE.Extentions.Common.MyGeometry.GetVectorOfCurve(line).Negate();
                Autodesk.Revit.DB.XYZ pt5 = arc.Evaluate(0.5, true);
                Autodesk.Revit.DB.XYZ vector90Degres = Tallenex.Revit.LE.Extentions.Common.MyGeometry.GetVector(arc.Center, pt5);
                Autodesk.Revit.DB.XYZ yAxis = vectoraxis.CrossProduct(vector90Degres);



                List<Autodesk.Revit.DB.CurveLoop> loops = new List<Autodesk.Revit.DB.CurveLoop>();

                loops.Add(baseLoop);

                // The Frame takes origin, X, Y and Z axes. CreateRevolvedGeometry turns the
                // profile about the frame's Z axis, here the chord, and the profile lies in the
                // frame's X-Z plane.
                Autodesk.Revit.DB.Frame frame = new Autodesk.Revit.DB.Frame(origin, vector90Degres, yAxis, vectoraxis);


                double endAngle = Math.PI * 2;

                // Revolving a half-disc about its diameter by 2π sweeps a full sphere, while π
                // sweeps a hemisphere. Example: a radius of 1 with half true gives the half of a
                // unit-radius ball lying on one side of the profile plane.
                if (half)
                {
                    endAngle = Math.PI;
                }



                Autodesk.Revit.DB.Solid solid = Autodesk.Revit.DB.GeometryCreationUtilities.CreateRevolvedGeometry(frame, loops, 0, endAngle);



                return solid;


            }
            catch ( Exception e )
            {
                DebugUtilities.WriteLine(" aaaa  ", e);

            }
            return null;

        }


        /// <summary>
        /// Runs the query for the controller overload. It collects the space's candidate ids that
        /// intersect proximitySolid, excluding the element and its host, appends new ones to
        /// intersectingElements and records each id in insertedElements. Only the host lookup is
        /// guarded; other exceptions reach the caller's catch.
        /// </summary>
        private void GetIntersectElements(Autodesk.Revit.DB.Element element, ref List<Autodesk.Revit.DB.Element> intersectingElements, HashSet<int> insertedElements, Solid proximitySolid, List<ElementId> elementIds)
        {
            FilteredElementCollector collector = new FilteredElementCollector(element.Document, elementIds);
            List<ElementId> toExcludeElementIds = new List<ElementId>();


            try
            {
                Tallenex.Revit.LE.Extentions.Common.ElementInfoCS hostData = Tallenex.Revit.LE.Extentions.Common.ElementInfoCS.GetHostData(element);
                if (hostData != null)
                {
                    if (hostData.HostElement != null)
                    {
                        if (hostData.HostElement.Id != null)
                        {
                            toExcludeElementIds.Add(hostData.HostElement.Id);

                        }
                    }

                }
            }
            catch
            {


            }

            toExcludeElementIds.Add(element.Id);


            collector.Excluding(toExcludeElementIds);
            IList<Autodesk.Revit.DB.Element> els = collector.WherePasses(new ElementIntersectsSolidFilter(proximitySolid)).ToElements();


            if (els != null && els.Count > 0)
            {

                if (intersectingElements == null)
                {
                    intersectingElements = new List<Autodesk.Revit.DB.Element>();

                }


                foreach (Autodesk.Revit.DB.Element e in els)
                {
                    try
                    {
                        // Ids already in insertedElements are skipped and each added id is
                        // recorded, so the caller's set grows together with the list.
                        if (e != null && e.Id != null && e.Id.IntegerValue != element.Id.IntegerValue && !insertedElements.Contains(e.Id.IntegerValue))
                        {
                            intersectingElements.Add(e);
                            insertedElements.Add(e.Id.IntegerValue);
                        }
                    }
                    catch { }


                }



                // Clearing the query result leaves the elements already appended to
                // intersectingElements in place.
                els.Clear();




            }


            collector.Dispose();
        }

    }
}
