/*
 * Finds analytical hubs and reference-point nodes around a Revit truss and wraps the qualifying
 * ones in AgaHub objects. GetHubsFromBoundingBox and GetNodesFromBoundingBox collect candidates
 * that lie near the element's bounding box. GetElementIdsInHub follows each hub's connectors to
 * the analytical elements attached to it. GetHubs and GetReferencePointNodes keep only hubs whose
 * attached elements are all members of the truss. AddMissingBeamsToApropriateHubs then adds to
 * each hub any member whose location curve passes through the hub point. Each method catches its
 * own exceptions, so a failure shows up as an empty or partial result, never as a thrown
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Tallenex.FENNOTOR.ElementUtils.StorageClasses;
using Tallenex.FENNOTOR.Pelvodor.Utilities;
using Tallenex.MELVOTOR.Geometry;

namespace Tallenex.FENNOTOR.ElementUtils
{
    /// <summary>
    /// A class with static methods for working with Revit AnalyticalModel objects.
    /// </summary>
    public static class AnalyticalModelUtilities
    {

        /// <summary>
        /// Gets all Hubs based on element Bounding Box.
        /// </summary>
        /// <param name="element"> Reavit Element.</param>
        /// <returns>List Hub. </returns>
        public static List<Hub> GetHubsFromBoundingBox(Element element)
        {
            // The list is created before the try, so a failure while collecting returns an empty
            // list instead of null.
            List<Hub> list = new List<Hub>();
            try
            {
                FilteredElementCollector collector = FilteredElementCollectorUtils.GetFilteredElementCollectorByBoundingBoxXYZ(element, false);
                // OfClass narrows the collector in place and returns the same instance, which is
                // why the return value can be discarded.
                _ = collector.OfClass(typeof(Hub));
                list = collector.ToElements().Cast<Hub>().ToList();
            }
            catch
            {

            }
            return list;
        }

        /// <summary>
        /// Gets all ReferencePoints based on element Bounding Box.
        /// </summary>
        /// <param name="element"> Reavit Element.</param>
        /// <returns>List ReferencePoint. </returns>
        public static List<ReferencePoint> GetNodesFromBoundingBox(Element element)
        {
            List<ReferencePoint> list = new List<ReferencePoint>();
            try
            {
                // Passing null asks for the element's model bounding box rather than one tied to a
                // view.
                BoundingBoxXYZ boundingBoxXYZ = element.get_BoundingBox(null);
                boundingBoxXYZ.Expand3(1);

                Outline outline = boundingBoxXYZ.GetOutline();
                if (outline == null)
                {
                    // This path returns null, unlike the exception path, which returns an empty
                    // list. GetReferencePointNodes iterates the result directly, so a null here
                    // ends in its catch and an empty result.
                    return null;
                }

                BoundingBoxIntersectsFilter filter = new BoundingBoxIntersectsFilter(outline);

                FilteredElementCollector collector = new FilteredElementCollector(element.Document);
                // All three filters stack on the one collector, so a node must intersect the
                // outline, be in the analytical-nodes category and be a ReferencePoint.
                _ = collector.WherePasses(filter).OfCategory(BuiltInCategory.OST_AnalyticalNodes).OfClass(typeof(ReferencePoint));
                list = collector.ToElements().Cast<ReferencePoint>().ToList();
            }
            catch
            {

            }
            return list;
        }

        /// <summary>
        /// Gets all Elements Id from Hub.
        /// </summary>
        /// <param name="hub"> Reavit Element Hub.</param>
        /// <returns>List ElementId. </returns>
        public static List<ElementId> GetElementIdsInHub(Hub hub)
        {
            List<ElementId> elementIds = new List<ElementId>();
            try
            {
                if (hub != null)
                {
                    // The null-forgiving operator only silences the compiler; the explicit check
                    // below is what actually guards the loop.
                    ConnectorManager connectorManager = hub.GetHubConnectorManager()!;

                    if (connectorManager != null)
                    {
                        foreach (Connector item in connectorManager.Connectors)
                        {
                            // AllRefs holds the connectors linked to this hub connector, and their
                            // owners are the elements joined at the hub.
                            ConnectorSet allRefs = item.AllRefs;
                            foreach (Connector item2 in allRefs)
                            {
                                try
                                {
                                    // When the owner is not an AnalyticalElement the conditional
                                    // yields null and reading Id throws. The inner catch absorbs
                                    // that, so the connector is skipped and the loop continues.
                                    // The ids are not deduplicated, so an element reached through
                                    // two connectors appears twice.
                                    ElementId id = ((AnalyticalElement)((item2.Owner is Autodesk.Revit.DB.Structure.AnalyticalElement) ? item2.Owner : null))!.Id;
                                    if (id != null)
                                    {
                                        elementIds.Add(id);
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
            catch
            {

            }
            // Holds whatever was gathered before any outer failure; an empty list means no
            // analytical owners were found or the hub was null.
            return elementIds;
        }


        /// <summary>
        /// Gets all Hubs based on truss BoundingBox, elements count > 0 and all elements exist in trus.Members.
        /// </summary>
        /// <param name="truss"> Revit Truss object. </param>
        /// <returns>List AgaHub.</returns>
        public static List<AgaHub> GetHubs(Truss truss)
        {
            List<AgaHub> agaHubs = new List<AgaHub>();
            try
            {
                // The truss's own bounding box gives the candidate hubs, which can include hubs of
                // neighbouring elements.
                List<Hub> hubsFromBoundingBox = AnalyticalModelUtilities.GetHubsFromBoundingBox(truss);
                foreach (Hub hub in hubsFromBoundingBox)
                {
                    List<ElementId> elementIdsInHub = AnalyticalModelUtilities.GetElementIdsInHub(hub);
                    if (elementIdsInHub != null)
                    {
                        // Hubs with no attached elements are dropped. The All test below then
                        // rejects a whole hub if even one attached element is outside
                        // truss.Members; a hub with three elements, one foreign, yields nothing.
                        if (elementIdsInHub.Count > 0)
                        {
                            // 从Hub中获取的单元列表都尽在Truss.Members然后正确
                            if (elementIdsInHub.All((ElementId x) => truss.Members.Contains(x)))
                            {
                                List<Element> elementsInHub = new List<Element>();
                                elementIdsInHub.ForEach(delegate (ElementId x)
                                {
                                    elementsInHub.Add(CollectorUtils.GetElement(truss.Document, x));
                                });
                                // Zero-volume elements are removed only after the membership test.
                                // A hub can therefore be kept with fewer elements than ids, or
                                // with none at all.
                                elementsInHub.RemoveAll((Element x) => DoubleUtilities.IsDoublesEqual(0.0, VolumeUtils.GetElementVolume(x)));
                                AgaHub agaHub = new AgaHub(hub, elementsInHub);
                                agaHubs.Add(agaHub);
                            }
                        }
                    }
                }
            }
            catch
            {

            }
            // Hubs already added stay in the result even if a later hub throws.
            return agaHubs;
        }

        /// <summary>
        /// Gets all Hubs of the reference point nodes.
        /// </summary>
        /// <param name="truss"> Revit Truss object. </param>
        /// <returns>List AgaHub.</returns>
        public static List<AgaHub> GetReferencePointNodes(Truss truss)
        {
            List<AgaHub> agaHubs = new List<AgaHub>();
            try
            {

                // The search starts from analytical nodes instead of hubs. Unlike GetHubs,
                // zero-volume elements are kept, and the node is recorded on each AgaHub.
                List<ReferencePoint> arpNodesFromBoundingBox = AnalyticalModelUtilities.GetNodesFromBoundingBox(truss);
                foreach (ReferencePoint item in arpNodesFromBoundingBox)
                {
                    if (item != null)
                    {
                        // The type pattern skips nodes whose hub id does not resolve to a Hub
                        // element.
                        if (CollectorUtils.GetElement(truss.Document, item.GetHubId()) is Hub hub)
                        {
                            List<ElementId> elementIdsInHub = GetElementIdsInHub(hub);
                            if (elementIdsInHub != null)
                            {
                                if (elementIdsInHub.Count > 0)
                                {
                                    // 所有节点都尽在Truss.Members然后正确
                                    if (elementIdsInHub.All((ElementId x) => truss.Members.Contains(x)))
                                    {
                                        List<Element> elementsInHub = new List<Element>();
                                        elementIdsInHub.ForEach(delegate (ElementId x)
                                        {
                                            elementsInHub.Add(CollectorUtils.GetElement(truss.Document, x));
                                        });
                                        AgaHub agaHub = new AgaHub(hub, elementsInHub);
                                        // Keeps the node that led to this hub so callers can reach
                                        // it from the AgaHub.
                                        agaHub.NodeReferencePoint = item;
                                        agaHubs.Add(agaHub);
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
            return agaHubs;
        }

        /// <summary>
        /// Add Missing Beams to apropriate hubs.
        /// </summary>
        /// <param name="hubs"> list of hubs </param>
        /// <param name="allTrussMembers"> truss members to check, int frist hub </param>
        /// <param name="memebersLocationCurves"> member FamilyInstance and Curve dictionary </param>
        public static void AddMissingBeamsToApropriateHubs(ref List<AgaHub> hubs, List<FamilyInstance>? allTrussMembers, ref Dictionary<FamilyInstance, Curve>? memebersLocationCurves)
        {
            try
            {
                // 创建文件实例与Location/Curve/Line的字典
                // Create dectionat with FamilyInstace and Location/Curve/Line
                if (memebersLocationCurves == null)
                {
                    // Because the dictionary is passed by ref, a dictionary created here is
                    // visible to the caller afterwards.
                    memebersLocationCurves = new Dictionary<FamilyInstance, Curve>();
                }
                // A null member list throws here and lands in the outer catch, so no hub is
                // updated.
                foreach (FamilyInstance allTrussMember in allTrussMembers)
                {
                    if (allTrussMember != null)
                    {
                        Curve? locationCurveCurve = allTrussMember.GetLocationCurveCurve();
                        if (locationCurveCurve != null)
                        {
                            // Dictionary.Add throws on a duplicate key. A member that is already
                            // present, for example from a dictionary reused from an earlier call,
                            // ends the whole method in the outer catch before any hub is touched.
                            memebersLocationCurves.Add(allTrussMember, locationCurveCurve);
                        }
                    }
                }
                foreach (AgaHub hub in hubs)
                {
                    // Hubs without a point cannot be tested against curves and are skipped.
                    if (hub.Point != null)
                    {
                        foreach (KeyValuePair<FamilyInstance, Curve> memebersLocationCurve in memebersLocationCurves)
                        {
                            // The per-member try keeps one bad element or curve from stopping the
                            // checks for the remaining members and hubs.
                            try
                            {
                                // 确保体积/面积/长度参数不为0
                                if (!DoubleUtilities.IsDoublesEqual(0.0, VolumeUtils.GetElementVolume(memebersLocationCurve.Key)))
                                {
                                    // 检查节点是否在曲线上
                                    if (memebersLocationCurve.Value.IsOnCurveByDistance(hub.Point))
                                    {
                                        // Every non-zero-volume member whose curve passes the
                                        // distance test is offered to the hub, even one already
                                        // gathered from its connectors. Whether repeats are
                                        // filtered out is left to AddElement.
                                        hub.AddElement(memebersLocationCurve.Key);
                                    }
                                }
                            }
                            catch
                            {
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
