/*
 * Static helpers for Revit MEP curves, mostly pipes. They let the user pick a pipe and find the
 * connector nearest the picked point, test connector flow directions, and check that a pipe and a
 * two-connector fitting can be joined in line. They also read the pipe type's routing preferences
 * to get a junction type and a transition part. GetBidirectionalPipe passes the selection
 * reference to GetNearestConnector2ReferenceGlobalPoint, which forwards its global point to
 * GetNearestConnector2Point. No state is shared, and most methods catch their own exceptions and
 * fall back to null, false or Tee.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Tallenex.Revit.LorroZo.Utilities;
using Tallenex.Revit.LorroZo.Common;

using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.Plumbing;
namespace Tallenex.Revit.LorroZo.MEP.Utilities
{
    public class MEPCurveUtilities
    {
        /// <summary>
        /// Returns null when the user cancels or on any exception. nearestConnector is assigned
        /// only after the pick succeeds, so on cancel the caller keeps whatever value it passed in.
        /// </summary>
        public static Pipe GetBidirectionalPipe(Document document, ref Connector nearestConnector)
        {
            try
            {
                Pipe pipe = null;
                Reference r = null;
                bool isCanceled = false;

                // Limits the pick to elements of the pipe-curve category.
                Tallenex.Revit.LorroZo.Common.SelectionFilter.ElementCategoryFilter catPipeFilter = new Tallenex.Revit.LorroZo.Common.SelectionFilter.ElementCategoryFilter(new BuiltInCategory[] { BuiltInCategory.OST_PipeCurves }, false);
                string message = Tallenex.Mui.Localization.GetString("message056");
                isCanceled = false;
                r = SelectionUtils.PromptUserToSelectInModelReference(document, ObjectType.Element, catPipeFilter, message, out isCanceled);
                if (isCanceled)
                    return null;
                // If the picked element is not a Pipe, the cast leaves pipe null, and
                // GetNearestConnector2Point then returns a null connector because null is not an
                // MEPCurve.
                if (r != null)
                    pipe = document.GetElement(r) as Pipe;

                nearestConnector = Tallenex.Revit.LorroZo.MEP.Utilities.MEPCurveUtilities.GetNearestConnector2ReferenceGlobalPoint(pipe, r);
                return pipe;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" aaaa  ", e);
            }
            return null;
        }
        /// <summary>
        /// Returns true only when every connector reports Bidirectional flow, and the first other
        /// direction stops the scan. A null ConnectorManager or an empty connector set leaves the
        /// result true, while an exception returns false.
        /// </summary>
        public static bool IsBidirectional(MEPCurve mepCurve)
        {
            bool isBidirectional = true;
            try
            {
                MEPCurve m = (MEPCurve)mepCurve;
                ConnectorManager cm = m.ConnectorManager;
                if (cm != null)
                    foreach (Connector micc in cm.Connectors)
                    {
                        if (micc.Direction != FlowDirectionType.Bidirectional)
                            {
                                isBidirectional = false;
                                break;
                            }
                    }
                   return isBidirectional;
            }
            catch
            {
            }
            return false;
        }
        /// <summary>
        /// Has no exception handling of its own. GetBidirectionalPipe calls it inside its try
        /// block.
        /// </summary>
        public static Connector GetNearestConnector2ReferenceGlobalPoint(Autodesk.Revit.DB.Element element, Reference r)
        {
            return GetNearestConnector2Point(element, r.GlobalPoint);
           
        }
        /// <summary>
        /// Scans linearly for the connector whose origin is closest to point. The strict &lt; keeps
        /// the first of several equally distant connectors, so origins at distances 3.0 and 1.0
        /// select the second. Returns null for a non-MEPCurve element, a null manager, no
        /// connectors or an exception.
        /// </summary>
        public static Connector GetNearestConnector2Point(Autodesk.Revit.DB.Element element, XYZ point)
        {
            Connector conn = null;
            if (element is MEPCurve)
            {
                try
                {
                    MEPCurve m = (MEPCurve)element;
                    ConnectorManager cm = m.ConnectorManager;
                    // Starting at MaxValue lets any finite distance win the first comparison.
                    Double minDist = Double.MaxValue;
                    if (cm != null)
                        foreach (Connector micc in cm.Connectors)
                        {
                            Double dist = micc.Origin.DistanceTo(point);
                            if (dist < minDist)
                            {
                                minDist = dist;
                                conn = micc;
                            }
                        }
                }
                catch
                {
                    return null;
                }
            }
            return conn;
        }


        /// <summary>
        /// Returns true when the pipe and the fitting each expose exactly two connectors, the
        /// fitting's connector Z axes pass the collinearity test with tolerance 0.001, and all four
        /// connector shapes equal the pipe's. connsFI is overwritten with the fitting's connectors
        /// before any check, so the caller receives them even when false is returned.
        /// </summary>
        public static bool CheckUnionConnectors(ref FamilyInstance familyInstance, MEPCurve mepCurve, ref List<Connector> connsFI)
        {
            try
            {

                List<Connector> connsPipe = MEPSystemUtilities.GetConnectors(mepCurve);
                connsFI = Tallenex.Revit.LorroZo.MEP.Utilities.MEPSystemUtilities.GetConnectorsCollinear2(familyInstance);

                // Checking the counts first keeps the [0] and [1] accesses below in range.
                if (connsPipe.Count != 2 || connsFI.Count != 2)
                    return false;
                //Общий случай: оси соединяемых элементов должны быть коллинеарны
                bool collinearAxis = Tallenex.Revit.LorroZo.Common.MyGeometry.IsCollinearVectors(connsFI[0].CoordinateSystem.BasisZ, connsFI[1].CoordinateSystem.BasisZ, 0.001);
                if (!collinearAxis)
                    return false;
                // The first pipe connector's shape is the reference. A pipe whose two ends differ
                // in shape is rejected before the fitting's connectors are compared.
                ConnectorProfileType cType = connsPipe[0].Shape;
                if (cType != connsPipe[1].Shape)
                    return false;
                foreach (Connector connFI in connsFI)

                    if (connFI.Shape != cType)
                        return false;
                 
                return true;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" aaaa  ", e);
            }
            return false;
        }
        /// <summary>
        /// Maps the type's preferred junction to JunctionType. Tap gives Tap, while Tee, any other
        /// value and any exception give Tee.
        /// </summary>
        public static Autodesk.Revit.DB.JunctionType GetPreferredJunctionType(MEPCurveType mepCurveType)
        {
            try
            {
              
               
                switch (mepCurveType.RoutingPreferenceManager.PreferredJunctionType)
                {

                    case PreferredJunctionType.Tee:
                        return Autodesk.Revit.DB.JunctionType.Tee;
                    case PreferredJunctionType.Tap:
                        return Autodesk.Revit.DB.JunctionType.Tap;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" aaaa  ", e);
            }
            return Autodesk.Revit.DB.JunctionType.Tee;
        }

        /// <summary>
        /// Asks the pipe type's routing preferences for the transition part that matches the pipe's
        /// diameter. A non-round connector sets isRound false and returns null. A pipe with no
        /// connectors counts as round because the loop never runs. isRound becomes true before the
        /// lookup, so an exception after that returns null with isRound still true.
        /// </summary>
        public static Autodesk.Revit.DB.Element GetTransition4RoundPipe(Autodesk.Revit.DB.Plumbing.Pipe pipe, ref bool isRound)
        {
            try
            {
                isRound = false;
                List<Connector> colC = MEPSystemUtilities.GetConnectors(pipe);
                foreach (Connector connector in colC)
                {

                    if (connector.Shape != ConnectorProfileType.Round)
                    {
                        isRound = false;
                        return null;
                    }
                }
                isRound = true;
                Autodesk.Revit.DB.Plumbing.PipeType pipeType = Tallenex.Revit.LorroZo.Common.ElementInfoCS.GetObjectTypeAsElementType(pipe) as Autodesk.Revit.DB.Plumbing.PipeType;
                RoutingPreferenceManager routingPreferenceManager = pipeType.RoutingPreferenceManager;
                // The single condition carries the pipe diameter parameter value as the size that
                // GetMEPPartId matches against the Transitions rule group.
                RoutingConditions routingConditions = new RoutingConditions(RoutingPreferenceErrorLevel.None);
                double nompSize = Tallenex.Revit.LorroZo.Common.ElementInfoCS.GetParameterValueAsDoubleNotNullable(pipe, BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);
                routingConditions.AppendCondition(new RoutingCondition(nompSize));
                ElementId partTypeId = routingPreferenceManager.GetMEPPartId(RoutingPreferenceRuleGroupType.Transitions, routingConditions);
                var result = Tallenex.Revit.LorroZo.Common.ElementInfoCS.GetElement(pipeType.Document, partTypeId);
                return result;

            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" aaaa  ", e);
            }
            return null;
        }

    }
}
