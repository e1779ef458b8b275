/*
 * Walks a Revit MEP network depth-first from one element. Each reached element is recorded in a
 * flat list, and SystemTreeElement nodes are linked into a tree. The recursive method follows
 * connectors to the elements joined to them. It can filter connectors by a flow-direction object
 * and elements by their system classification. The visited list, the output list and a range-found
 * flag are shared by ref across every recursive call. A pipe or duct carrying more than two
 * connectors and entered between its ends is split at the entry point into an invisible marker
 * node with one branch toward each end, built through helper methods that handle the taps along
 * each half.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.MEP.CompleteSystemElementsWalker;

namespace Tallenex.Revit.LE.Extentions.MEP.CompleteSystemElementsWalker
{
    public partial class SystemManager
    {
        /// <summary>
        /// Adds e to the walk and recurses through its connectors. It returns true when e was
        /// accepted, so the caller attaches e's node, or invisiblePointT when that is set, as a
        /// child. It returns false without linking anything when the range flag is already raised,
        /// when e is already visited, when e lacks a classification parameter or fails the
        /// classification check, when reading the parameter throws, or when e has no connector
        /// manager. firstConnector marks the starting call. Callers passing
        /// checkSystemClasification as true must also pass d, because d.GetDirection() is called.
        /// </summary>
        private bool BuildSystemTreeWithInvisiblePoints(
         bool stopOnFirstRange,
         ref Boolean rangeFound,
          Autodesk.Revit.DB.Connector connectorToGoFrom,
          SystemTreeElement e,
          List<Autodesk.Revit.DB.ElementId> visited,
          List<SystemTreeElement> elements,
          bool firstConnector,
          ref SystemTreeElement invisiblePointT, 
          bool checkSystemClasification,
          TreeWalkDirection d = null)
        {
            // Cleared on every call so a caller never picks up a marker from an earlier recursion;
            // it is set again only when e is a tapped run entered between its ends.
            invisiblePointT = null;
            //we want only elements from one range pipe.
            if (stopOnFirstRange && e.Element != null && e.Element is Autodesk.Revit.DB.MEPCurve && IsRangePipe(e.Element))
            {
                // The range pipe is rejected straight after the flag is raised, so it never enters
                // visited or elements. Because rangeFound travels by ref through all recursion,
                // every call made after this point returns false at once and the whole walk
                // unwinds.
                rangeFound = true;
            }
            if (rangeFound)
            {
                return false;
            }
            if (e.Element != null)
            {
                // visited is shared by the whole walk, so an element reached a second time ends
                // that branch. This happens through a loop, or through the ref leading back to the
                // element just left, and it keeps the tree free of cycles.
                if (visited.Contains(e.Id))
                {
                    return false;
                }
                else // must exist because of new clasification for direction  in system type
                {
                    Autodesk.Revit.DB.Parameter p = null;
                    try
                    {
                        // Every accepted element must carry the built-in system classification
                        // parameter; an element where get_Parameter yields null is rejected even
                        // when classification checking is off.
                        p =  e.Element.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.RBS_SYSTEM_CLASSIFICATION_PARAM);
                        if (p == null)
                        {
                            return false;
                        }
                        else if(checkSystemClasification)
                        {
                            var classification = p.AsString();
                            
                            // With checking on, the classification text must contain the string
                            // returned by d.GetDirection(), and a null or empty classification
                            // fails outright. For example, if GetDirection returned "Supply", a
                            // classification of "Supply Air" would pass and "Return Air" would
                            // fail.
                            if (String.IsNullOrEmpty(classification) || (!String.IsNullOrEmpty(classification) && classification.IndexOf(d.GetDirection())<0)) 
                            {
                                return false;
                            }
                        }
                    }
                    catch
                    {
                        // Any exception while reading or testing the parameter rejects the element
                        // as well, so the walk continues with the caller's other connectors.
                        return false;
                    }
                }
            }

            Autodesk.Revit.DB.ConnectorManager cm = null;
            if (e!=null && e.Element != null)
            {
                // The element is marked visited before its connector manager is known. An element
                // without one is still recorded as visited and never retried, and later calls
                // reaching it through its own connectors stop at the visited check.
                visited.Add(e.Id);
                // Only MEP curves and family instances supply a connector manager here. Any other
                // kind of element leaves cm null and is rejected just below.
                if (e.Element is Autodesk.Revit.DB.MEPCurve)
                {
                    Autodesk.Revit.DB.MEPCurve mep = (Autodesk.Revit.DB.MEPCurve)e.Element;
                    cm = mep.ConnectorManager;
                }
                if (e.Element is Autodesk.Revit.DB.FamilyInstance)
                {
                    Autodesk.Revit.DB.FamilyInstance fi = (Autodesk.Revit.DB.FamilyInstance)e.Element;
                    cm = fi.MEPModel.ConnectorManager;
                }
            }
            // Returning false here means the caller attaches no node, although e already sits in
            // visited.
            if(cm==null) return false;
                 
            //we fill element connnector direction dictionary
            if (d == null && !elementConnectors.ContainsKey(connectorToGoFrom.Owner.Id.IntegerValue) && cm != null)
            {
                elementConnectors.Add(connectorToGoFrom.Owner.Id.IntegerValue,
                    new Dictionary<Autodesk.Revit.DB.XYZ, SystemTypeEnumeration.ConnectorFlowDirection>());

                elementConnectors[connectorToGoFrom.Owner.Id.IntegerValue]
                    .Add(connectorToGoFrom.Origin,
                    SystemTypeEnumeration.ConnectorFlowDirection.OUT);

                foreach (Autodesk.Revit.DB.Connector cTmp in cm.Connectors)
                {
                    // Connectors within 0.001 of the arrival point are treated as the same
                    // position and not added a second time.
                    if (cTmp.Origin.DistanceTo(connectorToGoFrom.Origin) > 0.001)
                    {
                        if (elementConnectors.ContainsKey(connectorToGoFrom.Owner.Id.IntegerValue)
                            && !elementConnectors[connectorToGoFrom.Owner.Id.IntegerValue].ContainsKey(cTmp.Origin))
                        {
                            elementConnectors[connectorToGoFrom.Owner.Id.IntegerValue]
                                .Add(cTmp.Origin,
                                SystemTypeEnumeration.ConnectorFlowDirection.IN);
                        }
                    }
                }
            }

            if (e.Element!=null)
            {
                try
                {
                    // Pressure drop is read from a parameter looked up by name. A missing
                    // parameter leaves e.PressureDrop unchanged, and any exception is ignored, so
                    // a failed read never stops the walk.
                    Autodesk.Revit.DB.Parameter pParam = e.Element.get_Parameter(SystemGlobalParameters.PressureDrop_ParameterName);
                    if (pParam!=null)
                    {
                        e.PressureDrop = pParam.AsDouble();
                    }
                }
                catch
                { }
            }            
            // e is appended before any neighbour is walked, so elements ends up in pre-order,
            // parent before descendants. This includes a run that is later represented in the tree
            // only through marker and segment nodes.
            elements.Add(e);

            // Stays true for every element except a run that takes one of the two split paths
            // below. While it is true, the generic connector loop at the end of the method walks
            // the neighbours.
            Boolean hasToGoTroughConnectors=true;
            // Splitting applies only to MEP curves reached during recursion that carry more than
            // two connectors, that is, a run with taps on it. The starting element and plain
            // two-ended segments go to the generic loop.
            if (!firstConnector
                && e.Element!=null 
                && e.Element is Autodesk.Revit.DB.MEPCurve
                && cm.Connectors.Size>2)
            {
                Autodesk.Revit.DB.MEPCurve mep = (Autodesk.Revit.DB.MEPCurve)e.Element;
                Autodesk.Revit.DB.Curve curve = null;
                // A curve with no LocationCurve leaves curve null. Then no split happens and
                // hasToGoTroughConnectors stays true.
                if (mep.Location != null && mep.Location is Autodesk.Revit.DB.LocationCurve)
                {
                    curve = (mep.Location
                        as Autodesk.Revit.DB.LocationCurve).Curve;
                }

                if (curve != null)
                {
                    
                    // The arrival connector's origin is projected perpendicularly onto the run to
                    // find where the walk enters it. The curve is cast with as, so a curve that is
                    // not a Line is passed as null. When the projection gives null, the raw
                    // connector origin is used instead.
                    Autodesk.Revit.DB.XYZ pOnMepCurve = MyGeometry.GetPointProjectedPerpendicular(
                        curve as Autodesk.Revit.DB.Line, connectorToGoFrom.Origin);
                    if (pOnMepCurve == null)
                    {
                            pOnMepCurve = connectorToGoFrom.Origin;
                    }
                    // An entry point farther than TOLLERANCE from both ends means the walk came in
                    // through a tap in the middle of the run. The run is then split into two
                    // halves leading away from that point. An entry at either end takes the
                    // classic path instead.
                    if (pOnMepCurve.DistanceTo(MyGeometry.GetEndPoint(curve, 0)) > MyGeometry.TOLLERANCE &&
                        pOnMepCurve.DistanceTo(MyGeometry.GetEndPoint(curve,  1)) > MyGeometry.TOLLERANCE)
                    {
                        hasToGoTroughConnectors = false;
                        // The caller attaches invisiblePointT in place of e (it uses
                        // invisiblePointT1 ?? ste). In the tree the run therefore appears as this
                        // marker, with one child per half, each half headed by a fresh node for
                        // e.Element. The marker is built without an element, so a new Guid
                        // identifies it.
                        invisiblePointT = new SystemTreeElement();
                        invisiblePointT.invisiblePointId = Guid.NewGuid();
                        invisiblePointT.directConnectionToPipe = true;
                        invisiblePointT.InvisiblePoint = true;
                        Autodesk.Revit.DB.Connector connectorToFollow = null;
                        // Looks for another connector on the run at the same point along it as the
                        // entry, with projections within TOLLERANCE, such as a second tap opposite
                        // the one the walk came in through. A connector is passed over when any of
                        // its qualifying refs has a visited owner, which covers a connector
                        // leading back to the element just left when that ref passes the direction
                        // filter. Connectors with a null projection or no refs are ignored.
                        foreach(Autodesk.Revit.DB.Connector conn in cm.Connectors)
                        {
                            if (d == null || 
                                (  
                                    conn
                                    .ConnectorType!=Autodesk.Revit.DB.ConnectorType.Reference &&
                                    (conn.Domain == Autodesk.Revit.DB.Domain.DomainHvac ||
                                    conn.Domain == Autodesk.Revit.DB.Domain.DomainPiping) &&
                                    conn.Direction == d.GetFlowOut()
                                ))
                            {
                                var pOnMepCurve1 = MyGeometry.GetPointProjectedPerpendicular(
                                curve as Autodesk.Revit.DB.Line, conn.Origin);
                                if (pOnMepCurve1 != null &&
                                   pOnMepCurve.DistanceTo(pOnMepCurve1)<MyGeometry.TOLLERANCE)
                                    //verify that none of is refs belong to system already
                                {
                                    try
                                    {
                                        if (conn.AllRefs != null && conn.AllRefs.Size>0)
                                        {
                                            Boolean refAlreadyPartOfSystem = false;

                                            foreach (Autodesk.Revit.DB.Connector connTmp1 in conn.AllRefs)
                                            {
                                                if (d == null || 
                                                    (
                                                    connTmp1.ConnectorType != Autodesk.Revit.DB.ConnectorType.Reference 
                                                    &&
                                                    connTmp1.Direction == d.GetFlowIn()
                                                    )
                                                    )
                                                {
                                                    // One visited owner among the qualifying refs is
                                                    // enough to mark the connector as leading back into
                                                    // the part already walked.
                                                    if(connTmp1.Owner!=null && connTmp1.Owner.Id!=null
                                                        && visited.Contains(connTmp1.Owner.Id))
                                                    {
                                                        refAlreadyPartOfSystem = true;
                                                    }
                                                }
                                            }
                                            if (!refAlreadyPartOfSystem)
                                            {
                                                // The first acceptable connector wins; later
                                                // candidates at the same point are not followed from
                                                // the marker.
                                                connectorToFollow = conn;
                                                break;
                                            }
                                        }
                                    }
                                    catch(Exception ex)
                                    {
                                    }
                                }
                            }
                        }
                        if (connectorToFollow != null)
                        {
                            try
                            {
                                // Each qualifying, non-Reference ref of the matched connector is
                                // walked, and the result hangs directly under the marker, beside
                                // the two halves of the run.
                                foreach (Autodesk.Revit.DB.Connector connTmp in connectorToFollow.AllRefs)
                                {
                                    if (d == null ||
                                        (
                                        connTmp.ConnectorType != Autodesk.Revit.DB.ConnectorType.Reference &&
                                        connTmp.Direction == d.GetFlowIn()
                                        ))
                                    {
                                        if (
                                            connTmp.ConnectorType != Autodesk.Revit.DB.ConnectorType.Reference
                                            )
                                        {
                                            // A fresh node is created for each ref's owner before
                                            // recursing; the recursive call links children to it
                                            // only if it accepts that owner.
                                            SystemTreeElement ste =
                                           new SystemTreeElement(connTmp.Owner);
                                            SystemTreeElement invisiblePointT1 = null;
                                            if (BuildSystemTreeWithInvisiblePoints(
                                                    stopOnFirstRange,
                                                    ref rangeFound,
                                                    connTmp, ste, visited, elements, false,
                                                    ref invisiblePointT1, checkSystemClasification,d))
                                            {
                                                // A child that was itself split is attached through
                                                // its own marker, otherwise through its plain node.
                                                // A false result (visited, range stop, failed
                                                // classification) adds nothing.
                                                invisiblePointT.AddChild(invisiblePointT1 ?? ste);
                                            }
                                        }
                                    }
                                }
                            }
                            catch(Exception ex)
                            {
                            }
                        }


                        // Half toward end 0. A bounded line from the entry point to the first end
                        // is built with the active document's creation application. The helper
                        // gets cm, this line and the unit direction from the entry point toward
                        // end 0. It returns orderedMap and fills results1, whose keys go on to
                        // BuildTreeWithInvisible.
                        var line = MyGeometry.NewLineBound(_commandData.Application.ActiveUIDocument.Document.Application.Create, pOnMepCurve, MyGeometry.GetEndPoint(curve, 0));
                        Dictionary<Autodesk.Revit.DB.XYZ, Autodesk.Revit.DB.Connector> results1 = new Dictionary<Autodesk.Revit.DB.XYZ, Autodesk.Revit.DB.Connector>();
                        var orderedMap = CollectAndGroupConnectorDictionaryWhichLieOnLineWithDirection(pOnMepCurve, cm, line, curve, (MyGeometry.GetEndPoint(curve, 0) - pOnMepCurve).Normalize(), ref results1,d);

                        // The map is passed to
                        // RemoveOrderItemIfItIsJustOneConnectorSameAsStartPoint together with the
                        // arrival connector's origin, and its result replaces the map. A null or
                        // empty result selects the no-taps branch further down.
                        orderedMap = RemoveOrderItemIfItIsJustOneConnectorSameAsStartPoint(connectorToGoFrom.Origin, orderedMap);


                        if (orderedMap != null && orderedMap.Count > 0)
                        {
                            // A fresh node for e.Element heads this half under the marker. It is
                            // handed to BuildTreeWithInvisible by ref, so that method can replace
                            // it. The returned lastNode is attached to whatever invisiblePoint
                            // holds after the call.
                            var invisiblePoint = new SystemTreeElement(e.Element);
                            invisiblePointT.AddChild(invisiblePoint);
                            
                            SystemTreeElement branchInvisiblePoint = null;
                            // rangeFound, visited and elements are shared with
                            // BuildTreeWithInvisible, so taps walked there count toward the same
                            // stop flag and visited set. branchInvisiblePoint comes back set when
                            // that method wants the continuation attached elsewhere.
                            var lastNode = BuildTreeWithInvisible(
                                stopOnFirstRange,
                                ref rangeFound,
                                orderedMap, cm, ref invisiblePoint, visited, elements, results1.Keys.ToList(), ref branchInvisiblePoint,checkSystemClasification,d);

                            invisiblePoint.AddChild(lastNode);
                            Autodesk.Revit.DB.Connector connectorToFollowInstance = null;
                            // The continuation past this half is the connector lying within
                            // TOLLERANCE of end 0, filtered for outflow when d is set; the first
                            // match is used.
                            foreach (Autodesk.Revit.DB.Connector conn in cm.Connectors)
                            {
                                if (d == null || 
                                    (
                                    conn.ConnectorType != Autodesk.Revit.DB.ConnectorType.Reference &&
                                    (conn.Domain == Autodesk.Revit.DB.Domain.DomainHvac ||
                                    conn.Domain == Autodesk.Revit.DB.Domain.DomainPiping) &&
                                    conn.Direction == d.GetFlowOut()
                                    ))
                                {
                                    if (conn.Origin.DistanceTo(MyGeometry.GetEndPoint(curve, 0)) < MyGeometry.TOLLERANCE)
                                    {
                                        connectorToFollowInstance = conn;
                                        break;
                                    }
                                }
                            }
                            // The continuation is followed only from a non-Reference HVAC or
                            // piping connector. This check is repeated because, with d null, the
                            // search above accepts any connector.
                            if (connectorToFollowInstance != null && 
                                connectorToFollowInstance.ConnectorType != Autodesk.Revit.DB.ConnectorType.Reference &&
                                (connectorToFollowInstance.Domain == Autodesk.Revit.DB.Domain.DomainHvac ||
                                    connectorToFollowInstance.Domain == Autodesk.Revit.DB.Domain.DomainPiping))
                            {
                                try
                                {
                                    foreach (Autodesk.Revit.DB.Connector connTmp in connectorToFollowInstance.AllRefs)
                                    {
                                        if (d == null ||
                                        (
                                        connTmp.ConnectorType != Autodesk.Revit.DB.ConnectorType.Reference &&
                                        connTmp.Direction == d.GetFlowIn()
                                        ))
                                        {
                                            if (
                                            connTmp.ConnectorType != Autodesk.Revit.DB.ConnectorType.Reference
                                            )
                                            {
                                                SystemTreeElement ste =
                                               new SystemTreeElement(connTmp.Owner);
                                                SystemTreeElement invisiblePointT1 = null;
                                                if (BuildSystemTreeWithInvisiblePoints(
                                                            stopOnFirstRange,
                                                            ref rangeFound,
                                                            connTmp,
                                                            ste, visited, elements, false,
                                                            ref invisiblePointT1, checkSystemClasification,d))
                                                {
                                                    // Each neighbour beyond end 0 hangs under yet
                                                    // another node for e.Element, called pipeTap, which
                                                    // stands for the final segment of the half. pipeTap
                                                    // goes under branchInvisiblePoint when
                                                    // BuildTreeWithInvisible set one, and under lastNode
                                                    // otherwise.
                                                    if (branchInvisiblePoint == null)
                                                    {
                                                        var pipeTap = new SystemTreeElement(e.Element);
                                                        lastNode.AddChild(pipeTap);
                                                        pipeTap.AddChild(invisiblePointT1 ?? ste);
                                                    }
                                                    else
                                                    {
                                                        //add instance as branching elem
                                                        var pipeTap = new SystemTreeElement(e.Element);
                                                        branchInvisiblePoint.AddChild(pipeTap);
                                                        pipeTap.AddChild(invisiblePointT1 ?? ste);
                                                    }

                                                }
                                            }
                                        }
                                    }
                                }
                                catch(Exception ex)
                                {
                                }
                            }
                        }
                        else
                        {
                            // No taps toward end 0. The half is then a single node for e.Element
                            // under the marker, and neighbours past end 0 attach straight to it
                            // with no pipeTap in between.
                            var invisiblePoint = new SystemTreeElement(e.Element);
                            invisiblePointT.AddChild(invisiblePoint);
                            Autodesk.Revit.DB.Connector connectorToFollowInstance = null;
                            foreach (Autodesk.Revit.DB.Connector conn in cm.Connectors)
                            {
                                if (d == null || 
                                    (
                                    conn.ConnectorType != Autodesk.Revit.DB.ConnectorType.Reference &&
                                    (conn.Domain == Autodesk.Revit.DB.Domain.DomainHvac ||
                                    conn.Domain == Autodesk.Revit.DB.Domain.DomainPiping) &&
                                    conn.Direction == d.GetFlowOut()
                                    ))
                                {
                                    // Same end-0 continuation search as in the tapped branch, so
                                    // both branches leave the run through the same connector.
                                    if (conn.Origin.DistanceTo(MyGeometry.GetEndPoint(curve, 0)) < MyGeometry.TOLLERANCE)
                                    {
                                        connectorToFollowInstance = conn;
                                        break;
                                    }
                                }
                            }
                            if (connectorToFollowInstance != null &&
                                connectorToFollowInstance.ConnectorType != Autodesk.Revit.DB.ConnectorType.Reference &&
                                (connectorToFollowInstance.Domain == Autodesk.Revit.DB.Domain.DomainHvac ||
                                    connectorToFollowInstance.Domain == Autodesk.Revit.DB.Domain.DomainPiping))
                            {
                                try
                                {
                                    foreach (Autodesk.Revit.DB.Connector connTmp in connectorToFollowInstance.AllRefs)
                                    {
                                        if (d == null ||
                                        (
                                        connTmp.ConnectorType != Autodesk.Revit.DB.ConnectorType.Reference &&
                                        connTmp.Direction == d.GetFlowIn()
                                        ))
                                        {
                                            if (
                                            connTmp.ConnectorType != Autodesk.Revit.DB.ConnectorType.Reference
                                            )
                                            {
                                                SystemTreeElement ste =
                                               new SystemTreeElement(connTmp.Owner);
                                                SystemTreeElement invisiblePointT1 = null;
                                                if (BuildSystemTreeWithInvisiblePoints(
                                                            stopOnFirstRange,
                                                            ref rangeFound,
                                                            connTmp,
                                                            ste, visited, elements, false,
                                                            ref invisiblePointT1, checkSystemClasification,d))
                                                {
                                                    invisiblePoint.AddChild(invisiblePointT1 ?? ste);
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

                        //same for the part of the pipe towards its second end
                        var lineToSecondEnd = MyGeometry.NewLineBound(_commandData.Application.ActiveUIDocument.Document.Application.Create, pOnMepCurve, MyGeometry.GetEndPoint(curve, 1));
                        // The end-1 half mirrors the end-0 half, with results2 and
                        // orderedMapToSecondEnd in place of results1 and orderedMap. Both halves
                        // share visited and rangeFound. An element already reached from the end-0
                        // half is not walked again here, and a range pipe found there stops this
                        // half at once.
                        Dictionary<Autodesk.Revit.DB.XYZ, Autodesk.Revit.DB.Connector> results2 = new Dictionary<Autodesk.Revit.DB.XYZ, Autodesk.Revit.DB.Connector>();
                        var orderedMapToSecondEnd = CollectAndGroupConnectorDictionaryWhichLieOnLineWithDirection(pOnMepCurve, cm, lineToSecondEnd, curve, (MyGeometry.GetEndPoint(curve, 1) - pOnMepCurve).Normalize(), ref results2, d);

                        // The same pruning is applied with the arrival origin, so the two halves
                        // are filtered by the same rule.
                        orderedMapToSecondEnd = RemoveOrderItemIfItIsJustOneConnectorSameAsStartPoint(connectorToGoFrom.Origin, orderedMapToSecondEnd);

                        if (orderedMapToSecondEnd != null && orderedMapToSecondEnd.Count > 0)
                        {
                            // Heads the end-1 half under the same marker, next to the end-0 half
                            // and any children from an opposite tap.
                            var invisiblePoint = new SystemTreeElement(e.Element);
                            invisiblePointT.AddChild(invisiblePoint);

                            SystemTreeElement branchInvisiblePoint = null;
                            // A new branchInvisiblePoint is declared for this half, so a branch
                            // point set while building the end-0 half never receives end-1
                            // continuations.
                            var lastNode = BuildTreeWithInvisible(
                                stopOnFirstRange,
                                ref rangeFound,
                                orderedMapToSecondEnd, cm, ref invisiblePoint, visited, elements, results2.Keys.ToList(), ref branchInvisiblePoint, checkSystemClasification, d);

                            invisiblePoint.AddChild(lastNode);
                            Autodesk.Revit.DB.Connector connectorToFollowInstance = null;
                            // The continuation for this half is the outflow connector within
                            // TOLLERANCE of end 1.
                            foreach (Autodesk.Revit.DB.Connector conn in cm.Connectors)
                            {
                                if (d == null ||
                                    (
                                    conn.ConnectorType != Autodesk.Revit.DB.ConnectorType.Reference &&
                                    (conn.Domain == Autodesk.Revit.DB.Domain.DomainHvac ||
                                    conn.Domain == Autodesk.Revit.DB.Domain.DomainPiping) &&
                                    conn.Direction == d.GetFlowOut()
                                    ))
                                {
                                    if (conn.Origin.DistanceTo(MyGeometry.GetEndPoint(curve, 1)) < MyGeometry.TOLLERANCE)
                                    {
                                        connectorToFollowInstance = conn;
                                        break;
                                    }
                                }
                            }
                            if (connectorToFollowInstance != null &&
                                connectorToFollowInstance.ConnectorType != Autodesk.Revit.DB.ConnectorType.Reference &&
                                (connectorToFollowInstance.Domain == Autodesk.Revit.DB.Domain.DomainHvac ||
                                    connectorToFollowInstance.Domain == Autodesk.Revit.DB.Domain.DomainPiping))
                            {
                                try
                                {
                                    foreach (Autodesk.Revit.DB.Connector connTmp in connectorToFollowInstance.AllRefs)
                                    {
                                        if (d == null ||
                                        (
                                        connTmp.ConnectorType != Autodesk.Revit.DB.ConnectorType.Reference &&
                                        connTmp.Direction == d.GetFlowIn()
                                        ))
                                        {
                                            if (
                                            connTmp.ConnectorType != Autodesk.Revit.DB.ConnectorType.Reference
                                            )
                                            {
                                                SystemTreeElement ste =
                                               new SystemTreeElement(connTmp.Owner);
                                                SystemTreeElement invisiblePointT1 = null;
                                                if (BuildSystemTreeWithInvisiblePoints(
                                                            stopOnFirstRange,
                                                            ref rangeFound,
                                                            connTmp,
                                                            ste, visited, elements, false,
                                                            ref invisiblePointT1, checkSystemClasification, d))
                                                {
                                                    // Same attachment rule as for end 0: pipeTap goes
                                                    // under branchInvisiblePoint when set, otherwise
                                                    // under lastNode.
                                                    if (branchInvisiblePoint == null)
                                                    {
                                                        var pipeTap = new SystemTreeElement(e.Element);
                                                        lastNode.AddChild(pipeTap);
                                                        pipeTap.AddChild(invisiblePointT1 ?? ste);
                                                    }
                                                    else
                                                    {
                                                        //add instance as branching elem
                                                        var pipeTap = new SystemTreeElement(e.Element);
                                                        branchInvisiblePoint.AddChild(pipeTap);
                                                        pipeTap.AddChild(invisiblePointT1 ?? ste);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                }
                            }
                        }
                        else
                        {
                            // No taps toward end 1, so neighbours past end 1 attach straight to
                            // this single node.
                            var invisiblePoint = new SystemTreeElement(e.Element);
                            invisiblePointT.AddChild(invisiblePoint);
                            Autodesk.Revit.DB.Connector connectorToFollowInstance = null;
                            foreach (Autodesk.Revit.DB.Connector conn in cm.Connectors)
                            {
                                if (d == null ||
                                    (
                                    conn.ConnectorType != Autodesk.Revit.DB.ConnectorType.Reference &&
                                    (conn.Domain == Autodesk.Revit.DB.Domain.DomainHvac ||
                                    conn.Domain == Autodesk.Revit.DB.Domain.DomainPiping) &&
                                    conn.Direction == d.GetFlowOut()
                                    ))
                                {
                                    if (conn.Origin.DistanceTo(MyGeometry.GetEndPoint(curve, 1)) < MyGeometry.TOLLERANCE)
                                    {
                                        connectorToFollowInstance = conn;
                                        break;
                                    }
                                }
                            }
                            if (connectorToFollowInstance != null &&
                                connectorToFollowInstance.ConnectorType != Autodesk.Revit.DB.ConnectorType.Reference &&
                                (connectorToFollowInstance.Domain == Autodesk.Revit.DB.Domain.DomainHvac ||
                                    connectorToFollowInstance.Domain == Autodesk.Revit.DB.Domain.DomainPiping))
                            {
                                try
                                {
                                    foreach (Autodesk.Revit.DB.Connector connTmp in connectorToFollowInstance.AllRefs)
                                    {
                                        if (d == null ||
                                        (
                                        connTmp.ConnectorType != Autodesk.Revit.DB.ConnectorType.Reference &&
                                        connTmp.Direction == d.GetFlowIn()
                                        ))
                                        {
                                            if (
                                            connTmp.ConnectorType != Autodesk.Revit.DB.ConnectorType.Reference
                                            )
                                            {
                                                SystemTreeElement ste =
                                               new SystemTreeElement(connTmp.Owner);
                                                SystemTreeElement invisiblePointT1 = null;
                                                if (BuildSystemTreeWithInvisiblePoints(
                                                            stopOnFirstRange,
                                                            ref rangeFound,
                                                            connTmp,
                                                            ste, visited, elements, false,
                                                            ref invisiblePointT1, checkSystemClasification, d))
                                                {
                                                    invisiblePoint.AddChild(invisiblePointT1 ?? ste);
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
                    else //classic method
                    {
                        // Classic method, used when the walk entered at an end of the run. The
                        // line spans the whole curve, while the direction handed to the helper is
                        // still computed from the entry point toward end 0.
                        hasToGoTroughConnectors = false;
                        var line = MyGeometry.NewLineBound(_commandData.Application.ActiveUIDocument.Document.Application.Create, MyGeometry.GetEndPoint(curve, 0), MyGeometry.GetEndPoint(curve, 1));
                        Dictionary<Autodesk.Revit.DB.XYZ, Autodesk.Revit.DB.Connector> results1 = new Dictionary<Autodesk.Revit.DB.XYZ, Autodesk.Revit.DB.Connector>();
                        var orderedMap = CollectAndGroupConnectorDictionaryWhichLieOnLineWithDirection(pOnMepCurve, cm, line, curve, (MyGeometry.GetEndPoint(curve, 0) - pOnMepCurve).Normalize(), ref results1, d);
                        // When the helper returns null or an empty map, nothing past the far end
                        // is walked from this call, because hasToGoTroughConnectors is already
                        // false.
                        if (orderedMap != null && orderedMap.Count > 0)
                        {
                            SystemTreeElement branchInvisiblePoint = null;
                            // Here e itself is passed by ref as the start of the chain, so the
                            // taps chain below the run's own node, which the caller attaches.
                            // Every later use of e in this method, including e.AddChild, e.Id and
                            // e.Element, refers to whatever e holds after the call.
                            var lastNode = BuildTreeWithInvisible(
                                stopOnFirstRange,
                                ref rangeFound,
                                orderedMap, cm, ref e, visited, elements, results1.Keys.ToList(), ref branchInvisiblePoint, checkSystemClasification,d);
                            // A null lastNode likewise ends this branch without following the far
                            // end.
                            if (lastNode != null)
                            {
                                e.AddChild(lastNode);
                                //we go for second connector if it exist
                                Autodesk.Revit.DB.Connector connectorToFollow = null;
                                // The far end is the outflow connector at either curve end whose
                                // origin is more than 0.001 from the arrival connector. For
                                // example, entering at end 1 selects the connector at end 0.
                                foreach (Autodesk.Revit.DB.Connector conn in cm.Connectors)
                                {
                                    if (d == null || 
                                        (
                                        conn.ConnectorType != Autodesk.Revit.DB.ConnectorType.Reference &&
                                        (conn.Domain == Autodesk.Revit.DB.Domain.DomainHvac ||
                                        conn.Domain == Autodesk.Revit.DB.Domain.DomainPiping) &&
                                        conn.Direction == d.GetFlowOut()
                                        ))
                                    {
                                        if (conn.Origin.DistanceTo(MyGeometry.GetEndPoint(curve,0)) < MyGeometry.TOLLERANCE ||
                                        conn.Origin.DistanceTo(MyGeometry.GetEndPoint(curve, 1)) < MyGeometry.TOLLERANCE)
                                        {
                                            if (conn.Origin.DistanceTo(connectorToGoFrom.Origin) > 0.001) 
                                            {
                                                connectorToFollow = conn;
                                                break;
                                            }
                                        }
                                    }
                                }
                                if (connectorToFollow != null &&
                                    connectorToFollow.ConnectorType != Autodesk.Revit.DB.ConnectorType.Reference &&
                                    (connectorToFollow.Domain == Autodesk.Revit.DB.Domain.DomainHvac ||
                                    connectorToFollow.Domain == Autodesk.Revit.DB.Domain.DomainPiping))
                                {
                                        try
                                        {
                                            Boolean atLeastOneConnectionToOtherConnector = false;
                                            foreach (Autodesk.Revit.DB.Connector connTmp in connectorToFollow.AllRefs)
                                            {
                                                if (d == null ||
                                                    (
                                                    connTmp.ConnectorType != Autodesk.Revit.DB.ConnectorType.Reference &&
                                                    connTmp.Direction == d.GetFlowIn()
                                                    ))
                                                {
                                                    // Refs owned by the run itself are skipped. Any
                                                    // other non-Reference ref counts as a real
                                                    // connection, even if the recursive walk into it
                                                    // then returns false.
                                                    if (
                                                        connTmp.ConnectorType != Autodesk.Revit.DB.ConnectorType.Reference
                                                        && connTmp.Owner.Id.IntegerValue != e.Id.IntegerValue
                                                        )
                                                    {
                                                        atLeastOneConnectionToOtherConnector = true;
                                                        SystemTreeElement ste =
                                                       new SystemTreeElement(connTmp.Owner);
                                                        SystemTreeElement invisiblePointT1 = null;
                                                        if (BuildSystemTreeWithInvisiblePoints(
                                                                     stopOnFirstRange,
                                                                     ref rangeFound,
                                                                     connTmp,
                                                                     ste, visited, elements, false,
                                                                            ref invisiblePointT1,
                                                                     checkSystemClasification, d))
                                                        {
                                                            // The neighbour beyond the far end hangs under a
                                                            // pipeTap for the last segment, placed under
                                                            // branchInvisiblePoint when set and under lastNode
                                                            // otherwise.
                                                            if (branchInvisiblePoint == null)
                                                            {
                                                                SystemTreeElement pipeTap = new SystemTreeElement(e.Element);
                                                                lastNode.AddChild(pipeTap);
                                                                pipeTap.AddChild(invisiblePointT1 ?? ste);
                                                            }
                                                            else
                                                            {
                                                                //add instance as branching elem
                                                                var pipeTap = new SystemTreeElement(e.Element);
                                                                branchInvisiblePoint.AddChild(pipeTap);
                                                                pipeTap.AddChild(invisiblePointT1 ?? ste);
                                                            }

                                                        }
                                                    }
                                                }
                                            }
                                            if (!atLeastOneConnectionToOtherConnector)// pipe can be split
                                            {
                                                // Even with nothing connected beyond the far end, a
                                                // bare node for e.Element closes the chain under
                                                // lastNode, so the segment after the last tap still
                                                // appears in the tree.
                                                SystemTreeElement pipeTap = new SystemTreeElement(e.Element);
                                                lastNode.AddChild(pipeTap);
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

            // Generic walk, used for fittings, equipment, the starting element, two-ended segments
            // and runs without a location curve. The refs of every connector passing the outflow
            // filter are recursed into and attached under e.
            if (hasToGoTroughConnectors)//not a normal pipe
            {
                foreach (Autodesk.Revit.DB.Connector cTmp in cm.Connectors)
                {
                    if (d == null ||
                        (
                            cTmp.ConnectorType != Autodesk.Revit.DB.ConnectorType.Reference &&
                            (cTmp.Domain == Autodesk.Revit.DB.Domain.DomainHvac ||
                            cTmp.Domain == Autodesk.Revit.DB.Domain.DomainPiping) &&
                            cTmp.Direction == d.GetFlowOut()
                        ))
                    {
                        // On the starting call only the connector at connectorToGoFrom (within
                        // 0.001) is used. On later calls every connector is tried, including the
                        // arrival one, and its ref back to the previous element is stopped by the
                        // visited check.
                        if (!firstConnector ||
                                !(cTmp.Origin.DistanceTo(connectorToGoFrom.Origin) > 0.001)
                            )
                        {
                            if (cTmp.ConnectorType != Autodesk.Revit.DB.ConnectorType.Reference)
                            {
                                if (cTmp.Domain == Autodesk.Revit.DB.Domain.DomainHvac ||
                                    cTmp.Domain == Autodesk.Revit.DB.Domain.DomainPiping)
                                {
                                    try
                                    {
                                        foreach (Autodesk.Revit.DB.Connector connTmp in cTmp.AllRefs)
                                        {
                                            if (d == null ||
                                                (
                                                connTmp.ConnectorType != Autodesk.Revit.DB.ConnectorType.Reference &&
                                                connTmp.Direction == d.GetFlowIn()
                                                ))
                                            {
                                                if (connTmp.ConnectorType != Autodesk.Revit.DB.ConnectorType.Reference)
                                                {
                                                    // Refs owned by the element in firstPipeWithTapsId,
                                                    // or whose owner id is in
                                                    // elementsToOmmitForRangePipeLeave, are not walked.
                                                    // Both are class fields, and a null id or a null or
                                                    // empty list turns off that exclusion.
                                                    if (!(firstPipeWithTapsId != null &&
                                                        connTmp.Owner != null &&
                                                        connTmp.Owner.Id != null &&
                                                        connTmp.Owner.Id.IntegerValue == firstPipeWithTapsId.IntegerValue))
                                                    {
                                                        if (!(elementsToOmmitForRangePipeLeave != null && elementsToOmmitForRangePipeLeave.Count > 0
                                                            && connTmp.Owner != null
                                                            && connTmp.Owner.Id != null && elementsToOmmitForRangePipeLeave.Contains(connTmp.Owner.Id.IntegerValue)
                                                            ))
                                                        {
                                                            SystemTreeElement ste =
                                                               new SystemTreeElement(connTmp.Owner);
                                                            SystemTreeElement invisiblePointT1 = null;
                                                            if (BuildSystemTreeWithInvisiblePoints(
                                                                stopOnFirstRange,
                                                                ref rangeFound,
                                                                connTmp,
                                                                ste, visited, elements, false,
                                                                ref invisiblePointT1, checkSystemClasification ,d))
                                                            {
                                                                // A split run below is attached through its marker,
                                                                // anything else through its own node.
                                                                if (invisiblePointT1 != null)
                                                                {
                                                                    e.AddChild(invisiblePointT1);
                                                                }
                                                                else
                                                                {
                                                                    e.AddChild(ste);
                                                                }
                                                            }
                                                            if (
                                                                ste.Element!=null &&
                                                                ste.Element.Category.Id.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_PipeFitting
                                                                && ste.Childs != null && ste.Childs.Count > 0)
                                                            {
                                                                // Applied to a pipe-fitting node that gained
                                                                // children, whether or not the recursive call
                                                                // returned true.
                                                                ReorderChildForFittingsFirst(ref ste);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                    }
                                    // On the starting call the loop stops after the first HVAC or
                                    // piping connector it handles, so the walk leaves the start
                                    // element through that one connector only.
                                    if (firstConnector) break;
                                }

                            }

                        }
                    }
                }
            }
            // True tells the caller to attach e's node, or invisiblePointT when set; all children
            // were already linked during this call.
            return true;
        }
    }
}
