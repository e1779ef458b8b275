using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Revit.LE.Extentions.Common;
using Walker = Tallenex.Revit.LE.Extentions.MEP.SystemElementsWalker;

namespace Tallenex.Revit.LE.Extentions.MEP.CompleteSystemElementsWalker
{
    /// <summary>
    /// The walk's start: the tree of a system built from one of its pipes or ducts, with the
    /// pressure drops of its parts worked out, and the helpers the walk uses for pipes that have
    /// taps along their length.
    /// </summary>
    public partial class SystemManager
    {
        private ExternalCommandData _commandData;
        private Autodesk.Revit.ApplicationServices.Application _applicationServices;
        private SystemTypeEnumeration.SystemType _systemTypeEnum = SystemTypeEnumeration.SystemType.Other;

        /// <summary>
        /// The side each connector of an element walked without a direction was met on, by the
        /// element's id and the connector's origin.
        /// </summary>
        private Dictionary<int, Dictionary<XYZ, SystemTypeEnumeration.ConnectorFlowDirection>> elementConnectors = new Dictionary<int, Dictionary<XYZ, SystemTypeEnumeration.ConnectorFlowDirection>>();

        /// <summary>
        /// Elements the walk must not enter (none unless set).
        /// </summary>
        private ElementId firstPipeWithTapsId;
        private HashSet<int> elementsToOmmitForRangePipeLeave;

        public SystemManager()
        {
        }

        public SystemManager(ExternalCommandData commandData)
        {
            _commandData = commandData;
            _applicationServices = commandData.Application.Application;
        }

        /// <summary>
        /// The tree of the system from the element, walked along the flow of the direction (supply
        /// or return); pressure drops are worked out along it.
        /// </summary>
        public Walker.SystemTreeElement BuildLineTree(Element element, Walker.TreeWalkDirection.Direction direction, bool selectOnlyInModel, bool designPointMode)
        {
            TreeWalkDirection walkDirection = new TreeWalkDirection((TreeWalkDirection.Direction)(int)direction);
            Connector start = GetConnectors(element).FirstOrDefault(c => c.Direction == walkDirection.GetFlowOut()) ?? GetConnectors(element).FirstOrDefault();
            return BuildTree(element, start, walkDirection);
        }

        /// <summary>
        /// The tree of the system from the element, walked from its connector without a direction.
        /// </summary>
        public Walker.SystemTreeElement BuildLineTree(Element element, Connector connectorToStart, bool selectOnlyInModel, bool designPointMode)
        {
            return BuildTree(element, connectorToStart, null);
        }

        private Walker.SystemTreeElement BuildTree(Element element, Connector start, TreeWalkDirection direction)
        {
            _systemTypeEnum = element.Category?.Id.IntegerValue == (int)BuiltInCategory.OST_DuctCurves ? SystemTypeEnumeration.SystemType.Ducts
                : element.Category?.Id.IntegerValue == (int)BuiltInCategory.OST_PipeCurves ? SystemTypeEnumeration.SystemType.Pipes : SystemTypeEnumeration.SystemType.Other;
            elementConnectors.Clear();
            SystemTreeElement root = new SystemTreeElement(element);
            SystemTreeElement invisiblePoint = null;
            bool rangeFound = false;
            if (start == null || !BuildSystemTreeWithInvisiblePoints(false, ref rangeFound, start, root, new List<ElementId>(), new List<SystemTreeElement>(), true, ref invisiblePoint, direction != null, direction))
                return null;
            SetConnectors(root);
            CalculateReturnLine(root, false);
            return Convert(root);
        }

        /// <summary>
        /// Each part's connector towards its parent (in) and towards its first child (out).
        /// </summary>
        private static void SetConnectors(SystemTreeElement node)
        {
            foreach (SystemTreeElement child in node.Childs)
            {
                if (node.Element != null && child.Element != null)
                {
                    foreach (Connector connector in GetConnectors(child.Element))
                    {
                        Connector joined = connector.AllRefs.Cast<Connector>().FirstOrDefault(c => c.Owner != null && c.Owner.Id == node.Element.Id);
                        if (joined != null)
                        {
                            child.ConnectorIn = connector;
                            if (node.ConnectorOut == null)
                                node.ConnectorOut = joined;
                        }
                    }
                }
                SetConnectors(child);
            }
        }

        private static Walker.SystemTreeElement Convert(SystemTreeElement node)
        {
            Walker.SystemTreeElement result = node.Element != null ? new Walker.SystemTreeElement(node.Element) : new Walker.SystemTreeElement();
            result.ConnectorIn = node.ConnectorIn;
            result.ConnectorOut = node.ConnectorOut;
            result.PressureDrop = node.PressureDrop;
            result.PressureDropB = node.PressureDropB;
            result.TotalLineDrop = node.TotalLineDrop;
            result.Flow = node.Flow;
            result.Velocity = node.Velocity;
            result.directConnectionToPipe = node.directConnectionToPipe;
            result.orderNumber = node.orderNumber;
            foreach (SystemTreeElement child in node.Childs)
            {
                Walker.SystemTreeElement converted = Convert(child);
                if (converted.Element != null || converted.Childs.Count > 0)
                    result.AddChild(converted);
            }
            return result;
        }

        private static IEnumerable<Connector> GetConnectors(Element element)
        {
            ConnectorManager manager = (element as MEPCurve)?.ConnectorManager ?? (element as FamilyInstance)?.MEPModel?.ConnectorManager;
            return manager == null ? Enumerable.Empty<Connector>() : manager.Connectors.Cast<Connector>();
        }

        /// <summary>
        /// A range pipe: a pipe with taps along its length (more than its two end connectors).
        /// </summary>
        public static bool IsRangePipe(Element element)
        {
            return element is MEPCurve && GetConnectors(element).Count() > 2;
        }

        private static bool ContainsOrigin(Connector connector, Dictionary<XYZ, SystemTypeEnumeration.ConnectorFlowDirection> directions)
        {
            return directions.Keys.Any(origin => origin.DistanceTo(connector.Origin) < MyGeometry.TOLLERANCE);
        }

        private static SystemTypeEnumeration.ConnectorFlowDirection GetConnectorsDirection(Connector connector, Dictionary<XYZ, SystemTypeEnumeration.ConnectorFlowDirection> directions)
        {
            foreach (KeyValuePair<XYZ, SystemTypeEnumeration.ConnectorFlowDirection> item in directions)
            {
                if (item.Key.DistanceTo(connector.Origin) < MyGeometry.TOLLERANCE)
                    return item.Value;
            }
            return SystemTypeEnumeration.ConnectorFlowDirection.NONE;
        }

        /// <summary>
        /// A round connector's diameter, else its width.
        /// </summary>
        private static double GetDiameter(Connector connector)
        {
            return connector == null ? 0 : connector.Radius > 0 ? connector.Radius * 2 : connector.Width;
        }

        /// <summary>
        /// The pipe's connectors on the line, ahead of the point in the direction (at it too),
        /// grouped by their place along it, nearest first; each is also kept in results by its
        /// origin. Only connectors of the walk's flow are taken when it has a direction.
        /// </summary>
        private List<List<Connector>> CollectAndGroupConnectorDictionaryWhichLieOnLineWithDirection(XYZ start, ConnectorManager manager, Line line, Curve curve, XYZ direction, ref Dictionary<XYZ, Connector> results, TreeWalkDirection d)
        {
            List<KeyValuePair<double, Connector>> found = new List<KeyValuePair<double, Connector>>();
            foreach (Connector connector in manager.Connectors)
            {
                if (d != null && connector.Direction != d.GetFlowOut() && connector.Direction != FlowDirectionType.Bidirectional)
                    continue;
                XYZ onLine = MyGeometry.GetPointProjectedPerpendicular(curve as Line, connector.Origin) ?? connector.Origin;
                double along = (onLine - start).DotProduct(direction.IsZeroLength() ? XYZ.Zero : direction);
                if (line.Distance(onLine) < MyGeometry.TOLLERANCE && along > -MyGeometry.TOLLERANCE)
                {
                    found.Add(new KeyValuePair<double, Connector>(along, connector));
                    results[connector.Origin] = connector;
                }
            }
            List<List<Connector>> groups = new List<List<Connector>>();
            foreach (KeyValuePair<double, Connector> item in found.OrderBy(f => f.Key))
            {
                if (groups.Count > 0 && Math.Abs(found.First(f => f.Value == groups.Last()[0]).Key - item.Key) < MyGeometry.TOLLERANCE)
                    groups.Last().Add(item.Value);
                else
                    groups.Add(new List<Connector> { item.Value });
            }
            return groups;
        }

        private static List<List<Connector>> RemoveOrderItemIfItIsJustOneConnectorSameAsStartPoint(XYZ startPoint, List<List<Connector>> groups)
        {
            groups?.RemoveAll(group => group.Count == 1 && group[0].Origin.DistanceTo(startPoint) < MyGeometry.TOLLERANCE);
            return groups;
        }

        /// <summary>
        /// A chain of invisible points, one per group of taps in order, each holding the parts
        /// walked from its taps; the chain's first point is returned and its last one given as the
        /// branch.
        /// </summary>
        private SystemTreeElement BuildTreeWithInvisible(bool stopOnFirstRange, ref bool rangeFound, List<List<Connector>> groups, ConnectorManager manager, ref SystemTreeElement parent,
            List<ElementId> visited, List<SystemTreeElement> elements, List<XYZ> points, ref SystemTreeElement branchInvisiblePoint, bool checkSystemClasification, TreeWalkDirection d)
        {
            SystemTreeElement first = null, last = null;
            int order = 0;
            foreach (List<Connector> group in groups)
            {
                SystemTreeElement point = new SystemTreeElement { InvisiblePoint = true, invisiblePointId = Guid.NewGuid(), InvisiblePointLocation = group[0].Origin, directConnectionToPipe = true, orderNumber = order++ };
                foreach (Connector tap in group)
                {
                    foreach (Connector joined in tap.AllRefs)
                    {
                        if (joined.Owner == null || joined.Owner.Id == parent.Element?.Id || visited.Contains(joined.Owner.Id) || joined.ConnectorType == ConnectorType.Reference)
                            continue;
                        SystemTreeElement child = new SystemTreeElement(joined.Owner);
                        SystemTreeElement childInvisiblePoint = null;
                        if (BuildSystemTreeWithInvisiblePoints(stopOnFirstRange, ref rangeFound, joined, child, visited, elements, false, ref childInvisiblePoint, checkSystemClasification, d))
                            point.AddChild(childInvisiblePoint ?? child);
                    }
                }
                if (first == null)
                    first = point;
                else
                    last.AddChild(point);
                last = point;
            }
            branchInvisiblePoint = last;
            return first;
        }

        /// <summary>
        /// Puts the fittings among the children first, in their order, then the other parts.
        /// </summary>
        private static void ReorderChildForFittingsFirst(ref SystemTreeElement node)
        {
            node.Childs = node.Childs.OrderBy(c => c.Element?.Category?.Id.IntegerValue == (int)BuiltInCategory.OST_PipeFitting ? 0 : 1).ToList();
        }
    }
}
