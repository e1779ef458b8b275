/*
 * Finds the elements that physically intersect a family instance, searching only the elements that
 * share its space. elementSpaceDictionary maps an element's integer id to a space id, and
 * spaceElementsDictionary maps that space id to the candidate ids. RunInterferenceCheckForElement
 * tests the instance's own solids. RunInterferenceCheckForSelectedSprinkler instead builds a
 * cylinder at the instance's first connector and extrudes it along the connector axis. Both
 * methods leave out the instance and its host, append hits to the ref list (creating the list only
 * when a hit is found), skip ids already added during the same call, and swallow every exception,
 * including a missing dictionary key.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.MELVOTOR.Revit.UnitUtilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Tallenex.Revit.LE.Extentions.Utilities.InterferenceCheckInterferenceRun
{
    public class FamilyInstnaceInterferenceRun: I_InterferenceRun
    {

        /// <summary>
        /// The value is 500 millimetres passed through MyUnit.CovertToAPI. Neither method in this
        /// class reads this field; the sprinkler check takes its minimum radius as a parameter
        /// instead.
        /// </summary>
        public double DefaultRadius = MyUnit.CovertToAPI(500, DisplayUnitType.DUT_MILLIMETERS);
       

        /// <summary>
        /// For each solid of the instance, the candidate ids of its space are filtered with
        /// ElementIntersectsSolidFilter, after the instance and its host are removed. Hits from all
        /// solids are merged. Duplicate checks use a set created inside this call, so an element
        /// that an earlier call already put in the list can be added again.
        /// </summary>
        public  void RunInterferenceCheckForElement(Element element, ref List<Autodesk.Revit.DB.Element> intersectingElements, Dictionary<int, int> elementSpaceDictionary, Dictionary<int, List<ElementId>> spaceElementsDictionary)
        {
            // This set keeps an element that intersects several solids from being added more than
            // once in this call.
            HashSet<int> intersectingElementIds = new HashSet<int>();
            try
            {
                

                if (element != null && element is FamilyInstance)
                {
                    FamilyInstance familyInstance = element as FamilyInstance;

                    if (familyInstance != null)
                    {
                        // If either dictionary has no entry for this id, the lookup throws and the
                        // outer catch ends the call with nothing added.
                        int spaceId = elementSpaceDictionary[familyInstance.Id.IntegerValue];
                        List<ElementId> elementIdsInFilter =  spaceElementsDictionary[spaceId];
                        if (elementIdsInFilter != null && elementIdsInFilter.Count > 0)
                        {
                            List<Solid> solids = MyGeometry.GetSolids(element);
                            if (solids != null && solids.Count > 0)
                            {
                                ElementInfoCS familyInstanceInfoHosted = null;
                                // If the host lookup fails, it is ignored and only the instance
                                // itself is excluded.
                                try
                                {
                                    //从 doc 和 elementId中获得元素的主体信息
                                    familyInstanceInfoHosted = ElementInfoCS.GetHostData(familyInstance);
                                }
                                catch
                                { }
                              

                                foreach (Solid solid in solids)
                                {
                                    if (solid != (GeometryObject)null)
                                    {
                                        // A new collector is built for each solid, because
                                        // Excluding and WherePasses narrow a collector in place,
                                        // and a reused collector would apply the earlier solid's
                                        // filter as well.
                                        FilteredElementCollector collector = new FilteredElementCollector(familyInstance.Document, elementIdsInFilter);
                                        List<ElementId> elementIdsExclude = new List<ElementId>();
                                        if (familyInstanceInfoHosted != null && familyInstanceInfoHosted.HostElement != null && familyInstanceInfoHosted.HostElement.Id != (ElementId)null)
                                        {
                                            elementIdsExclude.Add(familyInstanceInfoHosted.HostElement.Id);
                                        }
                                        // The instance is always excluded, since its own solid
                                        // would otherwise always be found as an intersection.
                                        elementIdsExclude.Add(familyInstance.Id);

                                        collector.Excluding(elementIdsExclude);


                                        //避免命名冲突                                   
                                        Autodesk.Revit.DB.ElementIntersectsSolidFilter solidFilter = new Autodesk.Revit.DB.ElementIntersectsSolidFilter(solid);

                                        IList<Element> fittings = collector.WherePasses(solidFilter).ToElements();
                                        if (fittings != null && fittings.Count > 0)
                                        {

                                            // The list is created only when there is a hit, so a
                                            // null list passed in stays null if nothing
                                            // intersects.
                                            if (intersectingElements == null)
                                            {
                                                intersectingElements = new List<Element>();
                                            }

                                            foreach (var item in fittings)
                                            {

                                                try
                                                {
                                                    if (item != null && item.Id != (ElementId)null && !intersectingElementIds.Contains(item.Id.IntegerValue))
                                                    {
                                                        intersectingElements.Add(item);
                                                        intersectingElementIds.Add(item.Id.IntegerValue);
                                                    }
                                                }
                                                catch 
                                                { }
                                            }

                                        }

                                        // The collector and the filter are disposed after each
                                        // solid, and the element list is cleared.
                                        collector.Dispose();
                                        solidFilter.Dispose();
                                        if (fittings != null)
                                        {
                                            fittings.Clear();
                                        }
                                    }

                                }
                            }
                        }
                    }
                }
            }
            catch
            { }
        }

        /// <summary>
        /// The element needs a LocationPoint, a bounding box and at least one connector. The probe
        /// is a circle on a plane through the first connector's origin, with normal -BasisZ,
        /// extruded along -BasisZ by a length. The radius is half the bounding box's plan diagonal,
        /// raised to defaultRadius if it is smaller. For a box 0.6 by 0.8 the diagonal is 1.0, so
        /// the radius is 0.5, and with defaultRadius 1.64 it becomes 1.64. Any failure, including a
        /// null MEPModel or a missing dictionary key, is swallowed with nothing added.
        /// </summary>
        public  void RunInterferenceCheckForSelectedSprinkler(Element element, ref List<Autodesk.Revit.DB.Element> intersectingElements, double defaultRadius, Dictionary<int, int> elementSpaceDictionary, Dictionary<int, List<ElementId>> spaceElementsDictionary)
        {
            HashSet<int> intersectingElementIds = new HashSet<int>();

            try
            {


                if (element != null && element is FamilyInstance && element.Location != null && element.Location is LocationPoint)
                {

                    BoundingBoxXYZ boundingBoxXYZ = element.get_BoundingBox(null);

                    if (boundingBoxXYZ != null)
                    {

                        FamilyInstance familyInstance = element as FamilyInstance;
                        ConnectorManager cManager = familyInstance.MEPModel.ConnectorManager;
                        if (cManager != null && cManager.Connectors != null && cManager.Connectors.Size > 0)
                        {
                            // Only the first non-null connector is used, so on an element with
                            // several connectors the others are ignored.
                            Connector connector = null;
                              foreach (Connector item in cManager.Connectors)
                            {
                                if (item != null)
                                {
                                    connector = item;                                    
                                    break;
                                }
                            }


                            if (connector != null)
                            {                                                                  
                                  int spaceId = elementSpaceDictionary[familyInstance.Id.IntegerValue];
                                  List<ElementId> elementIdsInFilter = spaceElementsDictionary[spaceId];
                                if (elementIdsInFilter != null && elementIdsInFilter.Count > 0)
                                {
                                 

                                    XYZ point = (element.Location as LocationPoint).Point;
                                    XYZ pointMin = boundingBoxXYZ.Min;
                                    XYZ pointMax = boundingBoxXYZ.Max;

                                    // This corner takes max X and Y with min Z, so its distance to
                                    // Min is the diagonal of the box in plan and leaves height
                                    // out.
                                    XYZ pointMinZEqual = new XYZ(pointMax.X, pointMax.Y, pointMin.Z);

                                    double radius = pointMinZEqual.DistanceTo(pointMin);
                                    radius = radius / 2;
                                    if (radius < defaultRadius)
                                    {
                                        radius = defaultRadius;
                                    }
                                    
                                    // This corner takes min X and Y with max Z, so its distance to
                                    // Min is the box height, which is the extrusion length unless
                                    // a face gives a better one.
                                    XYZ pointMinXEqual = new XYZ(pointMin.X, pointMin.Y, pointMax.Z);

                                    double length = pointMinXEqual.DistanceTo(pointMin);
                                    List<Face> faces = MyGeometry.GetFacesAll(element);
                                    if (faces != null && faces.Count > 0)
                                    {
                                        foreach (Face face in faces)
                                        {

                                     // The connector origin is projected onto each face. The first
                                     // face whose projection lies along the connector axis, in
                                     // either direction, sets the length to its distance.
                                     XYZ projectedPoint = MyGeometry.GetPointProjected(face, connector.Origin); 
                                     if (projectedPoint != null)
                                     {
                                         double difeerce = projectedPoint.DistanceTo(connector.Origin);
                                         // Projections within 0.004 of the origin are skipped, so
                                         // a face passing through the connector itself is not
                                         // taken as the end of the probe.
                                         if (projectedPoint != null && difeerce > 0.004)
                                         {
                                             if (( (projectedPoint - connector.Origin).Normalize().IsAlmostEqualTo( connector.CoordinateSystem.BasisZ)) || ((projectedPoint - connector.Origin).Normalize().IsAlmostEqualTo(-connector.CoordinateSystem.BasisZ)))
                                             {                                             
                                                 length = difeerce;
                                                 break;
                                             }

                                         }
                                     }

                                        }
                                    }

                                    CurveLoop profile = new CurveLoop();

                                    Autodesk.Revit.ApplicationServices.Application app = element.Document.Application;
                                    
                                     // The plane normal is -BasisZ, the same direction as the
                                     // extrusion below, so the cylinder starts at the connector
                                     // and grows along the negative connector axis.
                                     Plane plane =element.Document  .Application  .Create.NewPlane(  -connector.CoordinateSystem.BasisZ , connector.Origin);
                                  

                                    // Two half arcs, with angles 0 to π and π to 2π, are appended
                                    // end to end to form one closed circular loop for the
                                    // extrusion profile.
                                    Arc arc1 = MyGeometry.NewArc(app.Create, plane, radius, 0, Math.PI);
                                    Arc arc2 = MyGeometry.NewArc(app.Create, plane, radius, Math.PI, 2 * Math.PI);
                                    profile.Append(arc1);
                                    profile.Append(arc2);

                                    List<CurveLoop> curveLoopsList = new List<CurveLoop>();
                                    curveLoopsList.Add(profile);
                                    Solid solid = GeometryCreationUtilities.CreateExtrusionGeometry(curveLoopsList, -connector.CoordinateSystem.BasisZ, length);

                                    if (solid != null)
                                    {
                                        FilteredElementCollector collector = new FilteredElementCollector(element.Document, elementIdsInFilter);
                                        List<ElementId> elementIdsExclude = new List<ElementId>();
                                        // As in the other method, a failed host lookup is ignored
                                        // and only the element itself is excluded.
                                        try
                                        {
                                            ElementInfoCS familyInstanceInfoHosted = ElementInfoCS.GetHostData(familyInstance);
                                            if (familyInstanceInfoHosted != null && familyInstanceInfoHosted.HostElement != null && familyInstanceInfoHosted.HostElement.Id != (ElementId)null)
                                            {
                                                elementIdsExclude.Add(familyInstanceInfoHosted.HostElement.Id);
                                            }
                                        }
                                        catch 
                                        { 
                                        }
                                        elementIdsExclude.Add(familyInstance.Id);

                                        collector.Excluding(elementIdsExclude);


                                        //避免命名冲突                                   
                                        Autodesk.Revit.DB.ElementIntersectsSolidFilter solidFilter = new Autodesk.Revit.DB.ElementIntersectsSolidFilter(solid);

                                        IList<Element> fittings = collector.WherePasses(solidFilter).ToElements();
                                        if (fittings != null && fittings.Count > 0)
                                        {

                                            if (intersectingElements == null)
                                            {
                                                intersectingElements = new List<Element>();
                                            }

                                            foreach (var item in fittings)
                                            {

                                                try
                                                {
                                                    // The element's own id is also checked here, besides
                                                    // being in the exclusion list, before the duplicate
                                                    // test against this call's set.
                                                    if (item != null && item.Id != (ElementId)null && item.Id.IntegerValue !=element.Id.IntegerValue && !intersectingElementIds.Contains(item.Id.IntegerValue))
                                                    {
                                                        intersectingElements.Add(item);
                                                        intersectingElementIds.Add(item.Id.IntegerValue);
                                                    }
                                                }
                                                catch
                                                { }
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
            { }
        }
    }
}
