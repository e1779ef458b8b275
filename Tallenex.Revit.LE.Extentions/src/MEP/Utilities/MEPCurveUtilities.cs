/*
 * Helpers for pipes and other MEP curves that work through their connectors. They let the user
 * pick a pipe and find the connector nearest the click, and test flow direction and connector
 * compatibility with a fitting. They also read the junction type and the round-pipe transition
 * fitting from the curve type's routing preferences. GetBidirectionalPipe calls
 * GetNearestConnector2ReferenceGlobalPoint, which passes the picked point to
 * GetNearestConnector2Point. Most methods catch failures and return null, false or a default
 * instead.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Tallenex.Mui;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Common.SelectionFilter;
using Tallenex.Revit.LE.Extentions.Utilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Plumbing;

using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

using Tallenex.Revit.LE.Extentions.Common.Controls;

namespace Tallenex.Revit.LE.Extentions.MEP.Utilities
{
    public class MEPCurveUtilities
    {

        /// <summary>
        /// Prompts the user to pick an element of the pipe category and returns it, with
        /// nearestConnector set to the pipe connector closest to the picked point. On cancel it
        /// returns null without touching nearestConnector. If anything throws, the error is logged,
        /// null is returned, and nearestConnector keeps its passed-in value.
        /// </summary>
        public static Pipe GetBidirectionalPipe(Document document, ref Connector nearestConnector)
        {
            try
            {
                Pipe element = null;

                Reference r = null;
                bool cancel = false;


                Tallenex.Revit.LE.Extentions.Common.SelectionFilter.ElementCategoryFilter eCategoryFilter =
                    new Tallenex.Revit.LE.Extentions.Common.SelectionFilter.ElementCategoryFilter(new BuiltInCategory[] { BuiltInCategory.OST_PipeCurves }, false);
                string title = Localization.GetString("message056");
                cancel = false;

                r = SelectionUtils.PromptUserToSelectInModelReference(document, ObjectType.Element, eCategoryFilter, title, ref cancel);
                if (cancel)
                {
                    return null;
                }

                if (r != null)
                {
                    element = document.GetElement(r) as Pipe;
                }
                nearestConnector = GetNearestConnector2ReferenceGlobalPoint(element, r);

                return element;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }


        /// <summary>
        /// True only when no connector has a direction other than Bidirectional, which includes
        /// curves whose connector manager is null or empty; an exception gives false.
        /// </summary>
        public static bool IsBidirectional(MEPCurve mepCurve)
        {
            try
            {

                bool bidirectional = true;
                MEPCurve mEPCurve = mepCurve;
                ConnectorManager cManager = mEPCurve.ConnectorManager;
                if (cManager != null)
                {

                    foreach (Connector c in cManager.Connectors)
                    {
                        if (c.Direction != FlowDirectionType.Bidirectional)
                        {
                            bidirectional = false;
                            break;
                        }
                    }
                }



                return bidirectional;
            }
            catch { }
            return false;
        }


        /// <summary>
        /// r must not be null; its GlobalPoint is the picked point in model coordinates.
        /// </summary>
        public static Connector GetNearestConnector2ReferenceGlobalPoint(Element element, Reference r)
        {
            return GetNearestConnector2Point(element, r.GlobalPoint);
        }

        /// <summary>
        /// Linear search for the connector with the smallest origin distance; on a tie the first
        /// connector found wins. Non-MEPCurve elements, curves without a connector manager and any
        /// exception give null.
        /// </summary>
        public static Connector GetNearestConnector2Point(Element element, XYZ point)
        {
            Connector connectorLN = null;
            if (element is MEPCurve)
            {
                try
                {

                    MEPCurve mEPCurve = (MEPCurve)element;
                    ConnectorManager cManager = mEPCurve.ConnectorManager;
                    double minDistance = double.MaxValue;
                    if (cManager != null)
                    {

                        foreach (Connector c in cManager.Connectors)
                        {
                            double d = c.Origin.DistanceTo(point);
                            if (d < minDistance)
                            {
                                minDistance = d;
                                connectorLN = c;
                            }
                        }
                    }
                }
                catch { return null; }

            }
            return connectorLN;

        }

        /// <summary>
        /// True only when the curve has exactly two connectors and GetConnectorsCollinear2 returns
        /// exactly two for the instance. Those two instance connectors' Z axes must also be
        /// collinear within 0.001, and all four connectors must share one profile shape. connsFI is
        /// filled before any check, so callers see it even on false. Example: a round pipe and a
        /// coupling with two round ends on one axis give true; a fitting with one rectangular end
        /// gives false.
        /// </summary>
        public static bool CheckUnionConnectors(ref FamilyInstance familyInstance, MEPCurve mepCurve, ref List<Connector> connsFI)
        {
            try
            {
                List<Connector> connsMepCurve = MEPSystemUtilities.GetConnectors(mepCurve);
                connsFI = MEPSystemUtilities.GetConnectorsCollinear2(familyInstance);
                if (connsMepCurve.Count != 2 || connsFI.Count != 2)
                {
                    return false;
                }

                bool isCollinear = MyGeometry.IsCollinearVectors(connsFI[0].CoordinateSystem.BasisZ, connsFI[1].CoordinateSystem.BasisZ, 0.001);
                if (!isCollinear)
                {
                    return false;
                }

                ConnectorProfileType type = connsMepCurve[0].Shape;
                if (type != connsMepCurve[1].Shape)
                {
                    return false;
                }
                foreach (Connector conn in connsFI)
                {

                    if (conn.Shape != type)
                    {
                        return false;
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return false;
        }


        /// <summary>
        /// Maps the curve type's preferred junction to JunctionType; any other value, or an
        /// exception, gives Tee.
        /// </summary>
        public static JunctionType GetPreferredJunctionType(MEPCurveType mepCurveType)
        {
            try
            {
                PreferredJunctionType preferredJunctionType = mepCurveType.RoutingPreferenceManager.PreferredJunctionType;
                switch (preferredJunctionType)
                {
                    case Autodesk.Revit.DB.PreferredJunctionType.Tee:
                        return JunctionType.Tee;
                    case Autodesk.Revit.DB.PreferredJunctionType.Tap:
                        return JunctionType.Tap;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return JunctionType.Tee;
        }


        /// <summary>
        /// For a pipe whose connectors are all round, sets isRound to true and returns the
        /// transition fitting that the pipe type's routing preferences give for the pipe's
        /// diameter. Otherwise it sets isRound to false and returns null. A pipe with no connectors
        /// counts as round. If the lookup throws, null is returned while isRound may already be
        /// true.
        /// </summary>
        public static Element GetTransition4RoundPipe(Pipe pipe,ref bool isRound)
        {
            try
            {
                isRound = false;
                List<Connector> connectors = MEPSystemUtilities.GetConnectors(pipe);
                foreach (Connector connector in connectors)
                {
                    if (connector.Shape != ConnectorProfileType.Round)
                    {
                        isRound = false;
                        return null;
                    }
                }
                isRound = true;
                Autodesk.Revit.DB.Plumbing.PipeType pipeType = ElementInfoCS.GetObjectTypeAsElementType(pipe) as Autodesk.Revit.DB.Plumbing.PipeType;
                RoutingPreferenceManager preferenceManager = pipeType.RoutingPreferenceManager;
                RoutingConditions conditions = new RoutingConditions(RoutingPreferenceErrorLevel.None);
                double size = ElementInfoCS.GetParameterValueAsDoubleNotNullable(pipe, BuiltInParameter.RBS_CURVE_DIAMETER_PARAM);
                conditions.AppendCondition(new RoutingCondition(size));
                // The Transitions group is queried with the diameter as the only condition, and
                // the returned id is resolved in the pipe type's document.
                ElementId elementTypeIdTransition = preferenceManager.GetMEPPartId(RoutingPreferenceRuleGroupType.Transitions, conditions);
                Element transition= ElementInfoCS.GetElement(pipeType.Document, elementTypeIdTransition);
                return transition;


            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

    }
}
