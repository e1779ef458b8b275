/*
 * Static helpers for Revit MEP connectors. They read the connectors of family instances and pipe
 * or duct curves, find connectors that meet a point within small tolerances in internal units,
 * connect and disconnect them, create tee, cross, transition, union, elbow and takeoff fittings,
 * place a fitting family at an element's connectors, and move elements between MEP systems. The
 * lookup methods, GetConnectors and the GetConnectorsAtPoint overloads, feed the connect,
 * disconnect and fitting methods, and several of those act only when exactly two connectors meet
 * at one point. The disconnect methods record ConnectorsPair lists that ConnectTo and
 * SetDimentions can replay later. Fitting insertion runs in a fixed order: place the instance at
 * the connector origin, rotate it, move it onto the connector, then connect. Methods that change
 * the model need an open Revit transaction, and most of them log their exceptions and return null
 * or do nothing instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI.Selection;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Common.StorageClasses;
using Tallenex.Revit.LE.Extentions.Utilities;

namespace Tallenex.Revit.LE.Extentions.MEP.Utilities
{
    /// <summary>
    /// Holds no state; every member is static. Results from one helper are passed straight into the
    /// next, usually as Connector lists or ConnectorsPair lists. A null return generally means
    /// either nothing matched or an exception was logged through DebugUtilities.WriteLine, so
    /// callers test for null before reading Count.
    /// </summary>
    public class MEPSystemUtilities
    {
        #pragma warning disable
        /// <summary>
        /// Moves a family instance into the system of mainElement in two phases. First the instance
        /// is removed from every system its connectors report. Then all of its connectors are added
        /// to the target system, so every port joins, not only one. A null element, an element that
        /// is not a family instance, or a missing connector manager makes it return quietly.
        /// Exceptions are logged and swallowed, so the caller cannot tell from the call whether the
        /// move took place.
        /// </summary>
        public static void MoveElement2MEPSystem(MEPCurve mainElement, Element element2Move)
        {
            try
            {
                if (element2Move == null)
                    return;
                FamilyInstance fam = element2Move as FamilyInstance;
                if (fam == null)
                    return;
                if (fam.MEPModel.ConnectorManager == null)
                    return;
                if (fam.MEPModel.ConnectorManager.Connectors == null)
                    return;
                // The list gets one entry per connector. A system reached through two ports
                // therefore appears twice, and unassigned ports add null entries. Nulls are
                // skipped below. A repeated system finds nothing on its second visit, because the
                // element was already removed on the first.
                List<MEPSystem> currentSystems = new List<MEPSystem>();
                foreach (Connector conn in fam.MEPModel.ConnectorManager.Connectors)
                {
                    currentSystems.Add(conn.MEPSystem);
                }
                foreach (MEPSystem sys in currentSystems)
                {
                    if (sys != null)
                    {
                        ElementSet currentElements = new ElementSet();
                        foreach (Element element in sys.Elements)
                        {
                            // Membership is decided by UniqueId, which compares model identity
                            // instead of object references. Only the first match is collected
                            // before the loop breaks.
                            if ((element != null) && element.UniqueId == element2Move.UniqueId)
                            {
                                currentElements.Insert(element);
                                break;
                            }
                        }
                        if (currentElements.Size > 0)
                        {
                            sys.Remove(currentElements.GetElementIds());
                        }
                    }
                }
                // The target checks come after the removal pass. With a null mainElement or a null
                // system, the element has therefore already left its old systems and is left in
                // none.
                if (mainElement == null)
                    return;
                if (mainElement.MEPSystem == null)
                    return;
                ElementSet willBeRemoved = new ElementSet();
                // The target system itself is checked as well, so the Add below starts from a
                // state where element2Move is not a listed member of that system.
                foreach (Element element in mainElement.MEPSystem.Elements)
                {
                    if ((element != null) && element.UniqueId == element2Move.UniqueId)
                    {
                        willBeRemoved.Insert(element);
                        break;
                    }
                }
                if (willBeRemoved.Size > 0)
                {
                    mainElement.MEPSystem.Remove(willBeRemoved.GetElementIds());
                }
                // Adds the whole ConnectorSet of the instance, so all of its ports are attached to
                // the target system together.
                mainElement.MEPSystem.Add(fam.MEPModel.ConnectorManager.Connectors);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" MoveElement2MEPSystem(MEPCurve mainElement, Element element2Move)  ", ex);
            }
        }
        /// <summary>
        /// пренести елемент в систему
        /// </summary>
        /// <param name="mepSystem"> MEPSystem </param>
        /// <param name="element2Move">елемент</param>
        public static void MoveElement2MEPSystem(MEPSystem mepSystem, Element element2Move)
        {
            // Same remove-then-add sequence as the MEPCurve overload, except that the target
            // system is passed in directly. The document is also regenerated around the work.
            try
            {
                if (element2Move == null)
                    return;
                FamilyInstance fam = element2Move as FamilyInstance;
                if (fam == null)
                    return;
                if (fam.MEPModel.ConnectorManager == null)
                    return;
                if (fam.MEPModel.ConnectorManager.Connectors == null)
                    return;
                // Regenerates before reading each connector's MEPSystem, so the values reflect
                // earlier edits made in the same transaction.
                Tallenex.Revit.LE.Extentions.Utilities.Utilities.RegenerateDocument(mepSystem.Document);
                List<MEPSystem> currentSystems = new List<MEPSystem>();
                foreach (Connector conn in fam.MEPModel.ConnectorManager.Connectors)
                {
                    currentSystems.Add(conn.MEPSystem);
                }
                foreach (MEPSystem sys in currentSystems)
                {
                    if (sys != null)
                    {
                        ElementSet currentElements = new ElementSet();
                        foreach (Element element in sys.Elements)
                        {
                            if ((element != null) && element.UniqueId == element2Move.UniqueId)
                            {
                                currentElements.Insert(element);
                                break;
                            }
                        }
                        if (currentElements.Size > 0)
                        {
                            sys.Remove(currentElements.GetElementIds());
                        }
                    }
                }
                if (mepSystem == null)
                    return;
                ElementSet willBeRemoved = new ElementSet();
                foreach (Element element in mepSystem.Elements)
                {
                    if ((element != null) && element.UniqueId == element2Move.UniqueId)
                    {
                        willBeRemoved.Insert(element);
                        break;
                    }
                }
                if (willBeRemoved.Size > 0)
                {
                    mepSystem.Remove(willBeRemoved.GetElementIds());
                }
                mepSystem.Add(fam.MEPModel.ConnectorManager.Connectors);
                // Regenerates again after the Add, so callers that read system membership next see
                // the new assignment.
                Tallenex.Revit.LE.Extentions.Utilities.Utilities.RegenerateDocument(mepSystem.Document);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" MoveElement2MEPSystem(MEPSystem mepSystem, Element element2Move)  ", ex);
            }
        }
        /// <summary>
        /// пренести елемент в систему
        /// </summary>
        /// <param name="mepSystem"> old mepSystem id stay in transitions, tees, etc, where created first </param>
        /// <param name="element2Move">елемент</param>
        public static void MoveElement2MEPSystemMEPCurve(MEPSystem mepSystem, MEPCurve element2Move)
        {
            // Variant for a pipe or duct segment. Its connectors come from the curve's own
            // ConnectorManager rather than from an MEPModel, and no regeneration is done. After
            // the loop, every connector of the segment is added to mepSystem.
            try
            {
                if (element2Move == null)
                    return;
                List<MEPSystem> currentSystems = new List<MEPSystem>();
                // Each end connector reports its own system. A segment joined to two different
                // systems therefore has both collected and is removed from each before the Add.
                foreach (Connector conn in element2Move.ConnectorManager.Connectors)
                {
                    currentSystems.Add(conn.MEPSystem);
                }
                foreach (MEPSystem sys in currentSystems)
                {
                    if (sys != null)
                    {
                        ElementSet currentElements = new ElementSet();
                        foreach (Element element in sys.Elements)
                        {
                            if ((element != null) && element.UniqueId == element2Move.UniqueId)
                            {
                                currentElements.Insert(element);
                                break;
                            }
                        }
                        if (currentElements.Size > 0)
                        {
                            sys.Remove(currentElements.GetElementIds());
                        }
                    }
                }
                if (mepSystem == null)
                    return;
                ElementSet willBeRemoved = new ElementSet();
                foreach (Element element in mepSystem.Elements)
                {
                    if ((element != null) && element.UniqueId == element2Move.UniqueId)
                    {
                        willBeRemoved.Insert(element);
                        break;
                    }
                }
                if (willBeRemoved.Size > 0)
                {
                    mepSystem.Remove(willBeRemoved.GetElementIds());
                }
                mepSystem.Add(element2Move.ConnectorManager.Connectors);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" MoveElement2MEPSystem(MEPSystem mepSystem, Element element2Move)  ", ex);
            }
        }
        /// <summary>
        /// Get MEP Connectors from element (if it is not family instance, or not MEP element returns null)
        /// </summary>
        /// <param name="element">Revit element</param>
        /// <returns>mep connectors</returns>
        public static List<Connector> GetElementsMepConnectors(Element element)
        {
            // Only family instances are read. Pipes, ducts and other element kinds return null
            // here. So does an instance whose MEPModel, manager or connector set is missing or
            // empty, which callers treat as "no connectors".
            if (element != null && element is FamilyInstance)
            {
                try
                {
                    FamilyInstance fi = element as FamilyInstance;
                    if (fi != null && fi.MEPModel != null && fi.MEPModel.ConnectorManager != null && fi.MEPModel.ConnectorManager.Connectors != null && fi.MEPModel.ConnectorManager.Connectors.Size > 0)
                    {
                        MEPModel mepModel = fi.MEPModel;
                        ConnectorManager cm = mepModel.ConnectorManager;
                        List<Connector> lst = new List<Connector>();
                        foreach (Connector connector in cm.Connectors)
                        {
                            if (connector != null)
                            {
                                lst.Add(connector);
                            }
                        }
                        return lst;
                    }
                }
                catch
                {
                    // Any exception while reading the MEP model also yields null, the same result
                    // as a non-MEP element.
                    return null;
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the connectors of the system the curve belongs to, read from
        /// element.MEPSystem.ConnectorManager, not the curve's own end connectors, which
        /// GetConnectors returns. The result is null when the curve has no system or the system has
        /// no connectors. Errors are logged and also yield null.
        /// </summary>
        public static List<Connector> GetMEPCurveConnectors(MEPCurve element)
        {
            try
            {
                if (element != null && element.MEPSystem != null && element.MEPSystem.ConnectorManager != null && element.MEPSystem.ConnectorManager.Connectors != null && element.MEPSystem.ConnectorManager.Connectors.Size > 0)
                {
                    ConnectorManager cm = element.MEPSystem.ConnectorManager;
                    List<Connector> lst = new List<Connector>();
                    foreach (Connector connector in cm.Connectors)
                    {
                        if (connector != null)
                        {
                            lst.Add(connector);
                        }
                    }
                    return lst;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetMEPCurveConnectors(MEPCurve element)  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Insert MEP fitting in elements's MEP connectors in given direction
        /// </summary>
        /// <param name="elements">List of Revit MEP elements with connectors</param>
        /// <param name="connectorSymbol">Connector as family instance (like Air Terminal)</param>
        /// <param name="document">Revit document</param>
        /// <param name="direction">Direction like Sypply, Return, Bidirectional</param>
        /// <param name="connectionType">Connection type - Male, Female</param>
        /// <param name="onlyHorizontalConnectors">Check only connectors with Z = 0 coordinate</param>
        public static void InsertFittingConnectorsWithDirectionVectorOfConnector(List<Element> elements, FamilySymbol connectorSymbol, Document document, FlowDirectionType direction, FormExitCodes connectionType, bool onlyHorizontalConnectors)
        {
            // Convenience overload. The inserted instance and host connector outputs are thrown
            // away, and check2SpaceElement keeps its default of false.
            FamilyInstance fittingInstance = null;
            Connector connected2 = null;
            InsertFittingConnectorsWithDirectionVectorOfConnector(elements, connectorSymbol, document, direction, connectionType, onlyHorizontalConnectors, ref fittingInstance, ref connected2);
        }
        /// <summary>
        /// Insert MEP fitting in elements's MEP connectors in given direction
        /// </summary>
        /// <param name="elements">List of Revit MEP elements with connectors</param>
        /// <param name="connectorSymbol">Connector as family instance (like Air Terminal)</param>
        /// <param name="document">Revit document</param>
        /// <param name="direction">Direction like Sypply, Return, Bidirectional</param>
        /// <param name="connectionType">Connection type - Male, Female</param>
        /// <param name="onlyHorizontalConnectors">Check only connectors with Z = 0 coordinate</param>
        /// <param name="fittingInstance">Inserted fitting instance</param>
        /// <param name="connected2">Connected connector with inserted fitting</param>
        public static void InsertFittingConnectorsWithDirectionVectorOfConnector(List<Element> elements, FamilySymbol connectorSymbol, Document document, FlowDirectionType direction, FormExitCodes connectionType, bool onlyHorizontalConnectors, ref FamilyInstance fittingInstance, ref Connector connected2, bool check2SpaceElement = false)
        {
            // One fitting is inserted per qualifying connector. Each element with a level
            // contributes every connector whose Direction equals direction and, when
            // onlyHorizontalConnectors is set, whose BasisZ has |Z| ≤ 0.0001. fittingInstance and
            // connected2 are overwritten on each insertion, so after several they hold only the
            // last fitting and its host connector. With no insertion they keep the caller's
            // values.
            if ((elements != null) && (elements.Count > 0) && (connectorSymbol != null))
            {
                try
                {
                    foreach (Element e in elements)
                    {
                        if (e != null)
                        {
                            // Elements for which GetLevel returns null are skipped entirely and
                            // get no fittings.
                            Level level = e.GetLevel();
                            if (level != null)
                            {
                                // GetElementsMepConnectors returns null for anything other than a
                                // family instance, so pipes and ducts in the list are passed over
                                // here.
                                List<Connector> connectors = GetElementsMepConnectors(e);
                                if ((connectors != null) && (connectors.Count > 0))
                                {
                                    foreach (Connector connector in connectors)
                                    {
                                        // Direction is compared exactly, so a connector with
                                        // another flow direction is ignored even when it has the
                                        // right position and orientation.
                                        if ((connector != null) && connector.Direction == direction)
                                        {
                                            XYZ origin = GetConnectorOrigin(connector);
                                            if (origin != null)
                                            {
                                                try
                                                {
                                                    XYZ basicZ = connector.CoordinateSystem.BasisZ;
                                                    // Example: a connector pointing straight up has
                                                    // BasisZ (0,0,1), and |Z| = 1 > 0.0001, so it is
                                                    // skipped when only horizontal connectors are
                                                    // wanted. A connector with BasisZ (0.7071,0.7071,0)
                                                    // passes.
                                                    if (onlyHorizontalConnectors && Math.Abs(basicZ.Z) > 0.0001)
                                                        continue;
                                                    if (connectionType == FormExitCodes.FemaleConnection)
                                                    {
                                                        basicZ = basicZ.Negate();
                                                    }
                                                    // The instance is first placed with its location
                                                    // point on the connector origin. The three steps
                                                    // below each run in their own try, so a failed
                                                    // rotation still lets the move and the connection be
                                                    // attempted. Their order matters: the connection
                                                    // step looks for a fitting connector at the origin,
                                                    // and one is only there after the move.
                                                    fittingInstance = document.Create.NewFamilyInstance(origin, connectorSymbol, StructuralType.NonStructural);
                                                    connected2 = connector;
                                                    List<Connector> fittingConnectors = GetElementsMepConnectors(fittingInstance);
                                                    try
                                                    {
                                                        // Rotate inserted fitting
                                                        RotateInsertedFitting(document, e, connector.CoordinateSystem.BasisZ, origin, fittingInstance, fittingConnectors, connectionType, check2SpaceElement);
                                                    }
                                                    catch { }
                                                    try
                                                    {
                                                        // Move inserted fitting
                                                        MoveInsertedFittingByOriginDistanceToConnector(document, connector, origin, fittingInstance, fittingConnectors);
                                                    }
                                                    catch { }
                                                    try
                                                    {
                                                        // Connect inserted fitting with main connector
                                                        ConnectConnectorToNearestFittingConnector(connector, origin, fittingConnectors);
                                                    }
                                                    catch { }
                                                }
                                                catch { }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    DebugUtilities.WriteLine(" Connector insertion error", ex);
                }
            }
        }
        /// <summary>
        /// Create Reference Plane
        /// </summary>
        /// <param name="doc">Revit document</param>
        /// <param name="view">Revit view - should be plan view</param>
        /// <param name="bubbleEnd">Reference plane bubble end</param>
        /// <param name="freeEnd">Reference plane free end</param>
        /// <param name="cutVec">Reference plane cut vector</param>
        /// <param name="name">Reference plane name</param>
        /// <returns></returns>
        public static ReferencePlane CreateReferencePlane(Document doc, View view, XYZ bubbleEnd, XYZ freeEnd, XYZ cutVec, string name)
        {
            // Creates a reference plane from bubbleEnd to freeEnd, with cutVec, in the given view,
            // then sets its name. A failure either in creation or in naming yields null, and a
            // plane already created before a failed rename stays in the document.
            try
            {
                ReferencePlane refrencePlane = doc.Create.NewReferencePlane(bubbleEnd, freeEnd, cutVec, view);
                refrencePlane.Name = name;
                return refrencePlane;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Get Inside and Outside connectors
        /// </summary>
        /// <param name="fittingInstance">fitting instance</param>
        /// <param name="fittingConnectors">fitting connectors</param>
        /// <returns>Dictionary of connectors, Key - 0 - inside, 1 - outside</returns>
        public static Dictionary<int, Connector> GetInOutConnector(FamilyInstance fittingInstance, List<Connector> fittingConnectors)
        {
            // Examines only the first two fitting connectors and needs the fitting to have a
            // LocationPoint. A connector whose BasisZ equals the unit vector from it to the
            // location point faces inward and becomes key 0; the other becomes key 1. Example:
            // location (0,0,0) and connector 0 at (1,0,0) with BasisZ (-1,0,0) give vec0 =
            // (-1,0,0), which matches, so connector 0 is the inside one.
            Dictionary<int, Connector> dct = new Dictionary<int, Connector>();
            try
            {
                if (fittingInstance.Location is LocationPoint)
                {
                    XYZ origin = ((LocationPoint)fittingInstance.Location).Point;
                    double dist0 = fittingConnectors[0].Origin.DistanceTo(origin);
                    double dist1 = fittingConnectors[1].Origin.DistanceTo(origin);
                    XYZ vec0 = null;
                    XYZ vec1 = null;
                    // A connector within 0.0001 of the location point has no usable direction, so
                    // the test falls back to connector 1. If both connectors are that close, or
                    // the location is not a point, the result is null. Fewer than two connectors
                    // throw on indexing, which also ends in null.
                    if (dist0 > 0.0001)
                    {
                        vec0 = (origin - fittingConnectors[0].Origin).Normalize();
                    }
                    if (dist1 > 0.0001)
                    {
                        vec1 = (origin - fittingConnectors[1].Origin).Normalize();
                    }
                    if (vec0 != null)
                    {
                        if (vec0.IsAlmostEqualTo(fittingConnectors[0].CoordinateSystem.BasisZ))
                        {
                            dct.Add(0, fittingConnectors[0]);
                            dct.Add(1, fittingConnectors[1]);
                        }
                        else
                        {
                            dct.Add(0, fittingConnectors[1]);
                            dct.Add(1, fittingConnectors[0]);
                        }
                        return dct;
                    }
                    else if (vec1 != null)
                    {
                        // Here a match of vec1 with connector 1's BasisZ makes connector 1 inside.
                        // Otherwise connector 0 is taken as inside without a separate test.
                        if (vec1.IsAlmostEqualTo(fittingConnectors[1].CoordinateSystem.BasisZ))
                        {
                            dct.Add(0, fittingConnectors[1]);
                            dct.Add(1, fittingConnectors[0]);
                        }
                        else
                        {
                            dct.Add(0, fittingConnectors[0]);
                            dct.Add(1, fittingConnectors[1]);
                        }
                        return dct;
                    }
                }
            }
            catch
            {
                return null;
            }
            return null;
        }
        /// <summary>
        /// Orients a freshly placed fitting around the insertion point. The reference heading is
        /// the host's FacingOrientation or, with check2SpaceElement, the vector from
        /// MyGeometry.GetVector2SpaceElement when that is not null. angleOnPlaneTo is measured from
        /// that heading to the fitting's HandOrientation about global Z. A non-horizontal insertion
        /// direction is handled with two rotations; a horizontal one gets a single spin about the
        /// vertical.
        /// </summary>
        private static void RotateInsertedFitting(Document document, Element e,
                                                  XYZ insertionDirectionVector, XYZ origin,
                                                  FamilyInstance fittingInstance, List<Connector> fittingConnectors,
                                                  FormExitCodes connectionType, bool check2SpaceElement = false)
        {
            if ((fittingConnectors != null) && (fittingConnectors.Count > 0) && (e != null))
            {
                // The in/out map is read only when HandOrientation is null. In that case the angle
                // is measured against the outside connector's direction instead.
                Dictionary<int, Connector> dct = GetInOutConnector(fittingInstance, fittingConnectors);
                XYZ facingOrientation = (e as FamilyInstance).FacingOrientation.Normalize();
                if (check2SpaceElement)
                {
                    FamilyInstance fil = e as FamilyInstance;
                    XYZ vec = MyGeometry.GetVector2SpaceElement(fil, false);
                    if (vec != null)
                    {
                        facingOrientation = vec;
                    }
                }
                double angleOnPlaneTo = 0;
                if (fittingInstance.HandOrientation != null)
                {
                    angleOnPlaneTo = facingOrientation.AngleOnPlaneTo(fittingInstance.HandOrientation, XYZ.BasisZ);
                }
                else
                {
                    angleOnPlaneTo = facingOrientation.AngleOnPlaneTo(dct[1].CoordinateSystem.BasisZ, XYZ.BasisZ);
                }
                // Example for a vertical connector: insertionDirectionVector (0,0,1) has
                // AngleTo(X) = π/2. The fitting first turns π/2 about a horizontal axis parallel
                // to global Y through origin, or 3π/2 for a female connection. It then turns about
                // the insertion direction by angleOnPlaneTo, plus π for female, to set its heading
                // around that direction.
                if (Math.Abs(insertionDirectionVector.Z) > 0.001)
                {
                    double angle = insertionDirectionVector.AngleTo(XYZ.BasisX);
                    if (connectionType == FormExitCodes.FemaleConnection)
                    {
                        angle += Math.PI;
                    }
                    // Each rotation axis is a bound line of length 2 that starts at origin.
                    // RotateElement uses the line's position and direction as the axis, so the
                    // length itself does not affect the result.
                    XYZ dir = new XYZ(0, 1, 0).Normalize();
                    XYZ newEnd = origin + 2 * dir;
                    Line lineAxis = MyGeometry.NewLineBound(document.Application.Create, origin, newEnd);
                    ElementTransformUtils.RotateElement(document, fittingInstance.Id, lineAxis, angle);
                    if (connectionType == FormExitCodes.FemaleConnection)
                    {
                        angleOnPlaneTo += Math.PI;
                    }
                    XYZ vectorZ = insertionDirectionVector;
                    newEnd = origin + 2 * vectorZ;
                    lineAxis = MyGeometry.NewLineBound(document.Application.Create, origin, newEnd);
                    ElementTransformUtils.RotateElement(document, fittingInstance.Id, lineAxis, angleOnPlaneTo);
                }
                else
                {
                    // Horizontal case. The signed angle from HandOrientation to the connector
                    // direction about +Z is applied as one rotation about the vertical through
                    // origin. Example: HandOrientation (1,0,0) and connector direction (0,1,0)
                    // give π/2, a quarter turn counterclockwise seen from above. A female
                    // connection adds π, giving 3π/2, so the hand ends up pointing against the
                    // connector.
                    double angle = fittingInstance.HandOrientation.AngleOnPlaneTo(insertionDirectionVector, XYZ.BasisZ);
                    XYZ dir = new XYZ(0, 0, 1).Normalize();
                    XYZ newEnd = origin + 2 * dir;
                    Line lineAxis = MyGeometry.NewLineBound(document.Application.Create, origin, newEnd);
                    if (connectionType == FormExitCodes.FemaleConnection)
                    {
                        angle += Math.PI;
                    }
                    ElementTransformUtils.RotateElement(document, fittingInstance.Id, lineAxis, angle);
                }
            }
        }
        /// <summary>
        /// Finds the first fitting connector that faces the host connector, meaning its BasisZ is
        /// the reverse of the host's. The whole fitting is then shifted along the host's BasisZ by
        /// that connector's distance from the insertion origin. Example: a facing connector lying
        /// 0.25 from origin on the side opposite the host direction is carried exactly onto the
        /// host connector by a move of 0.25·BasisZ. A distance of 0.001 or less, or no facing
        /// connector, means no move.
        /// </summary>
        private static void MoveInsertedFittingByOriginDistanceToConnector(Document document, Connector c, XYZ origin, FamilyInstance fittingInstance, List<Connector> fittingConnectors)
        {
            if (fittingConnectors != null && fittingConnectors.Count > 0)
            {
                double dist = 0;
                foreach (Connector connFit in fittingConnectors)
                {
                    if (connFit != null && connFit.CoordinateSystem.BasisZ.IsAlmostEqualTo(c.CoordinateSystem.BasisZ.Negate()))
                    {
                        dist = connFit.Origin.DistanceTo(origin);
                        break;
                    }
                }
                if (dist > 0.001)
                {
                    XYZ movVec = c.CoordinateSystem.BasisZ * dist;
                    ElementTransformUtils.MoveElement(document, fittingInstance.Id, movVec);
                }
            }
        }
        /// <summary>
        /// Joins the host connector to the first fitting connector lying within 0.005 of origin.
        /// This relies on the preceding move having brought one there. If none is that close, the
        /// fitting stays unconnected and no error is raised.
        /// </summary>
        private static void ConnectConnectorToNearestFittingConnector(Connector c, XYZ origin, List<Connector> fittingConnectors)
        {
            if (fittingConnectors != null && fittingConnectors.Count > 0)
            {
                Connector connNear = null;
                foreach (Connector connFit in fittingConnectors)
                {
                    if (connFit != null && connFit.Origin.DistanceTo(origin) <= 0.005)
                    {
                        connNear = connFit;
                        break;
                    }
                }
                if (connNear != null)
                {
                    connNear.ConnectTo(c);
                }
            }
        }
        /// <summary>
        /// When reading Origin throws, this wrapper logs the exception and returns null. The
        /// insertion loops use that null to skip the connector.
        /// </summary>
        public static XYZ GetConnectorOrigin(Connector connector)
        {
            try
            {
                return connector.Origin;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetConnectorOrigin(Connector connector)  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Connects every pipe end to every instance connector whose origin lies within 0.001 of
        /// it. Each pair is tried in its own try, so one refused connection does not stop the
        /// others. No size, shape or domain check is made before ConnectTo.
        /// </summary>
        public static void ConnectPipe(Pipe pipe, FamilyInstance familyInstance)
        {
            try
            {
                foreach (Connector cSpr in familyInstance.MEPModel.ConnectorManager.Connectors)
                {
                    if (cSpr != null)
                    {
                        foreach (Connector cPipe in pipe.ConnectorManager.Connectors)
                        {
                            if (cPipe != null)
                            {
                                try
                                {
                                    double dist = cPipe.Origin.DistanceTo(cSpr.Origin);
                                    if (dist < 0.001)
                                    {
                                        cPipe.ConnectTo(cSpr);
                                    }
                                }
                                catch { }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" ConnectPipe(Autodesk.Revit.DB.Plumbing.Pipe pipe, FamilyInstance sprinkler)  ", ex);
            }
        }
        /// <summary>
        /// Like ConnectPipe, but compares radii for each coincident pair. Within 0.001 the two
        /// connectors are joined directly, with pipeFirst choosing which side calls ConnectTo.
        /// Otherwise Revit is asked for a transition fitting between them. Example: radii 0.0833
        /// and 0.0625 differ by 0.0208, so a transition is created. A connector whose Radius cannot
        /// be read counts as 0 through GetRadius.
        /// </summary>
        public static void ConnectPipeWithTransition(Pipe pipe, FamilyInstance familyInstance, bool pipeFirst = true)
        {
            try
            {
                foreach (Connector cSpr in familyInstance.MEPModel.ConnectorManager.Connectors)
                {
                    if (cSpr != null)
                    {
                        foreach (Connector cPipe in pipe.ConnectorManager.Connectors)
                        {
                            if (cPipe != null)
                            {
                                try
                                {
                                    double dist = cPipe.Origin.DistanceTo(cSpr.Origin);
                                    if (dist < 0.001)
                                    {
                                        double radius1 = GetRadius(cPipe);
                                        double radius2 = GetRadius(cSpr);
                                        if (Math.Abs(radius1 - radius2) < 0.001)
                                        {
                                            if (pipeFirst)
                                            {
                                                cPipe.ConnectTo(cSpr);
                                            }
                                            else
                                            {
                                                cSpr.ConnectTo(cPipe);
                                            }
                                        }
                                        else
                                        {
                                            pipe.Document.Create.NewTransitionFitting(cPipe, cSpr);
                                        }
                                    }
                                }
                                catch { }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" ConnectPipe(Autodesk.Revit.DB.Plumbing.Pipe pipe, FamilyInstance sprinkler)  ", ex);
            }
        }
        /// <summary>
        /// For each pipe connector lying more than 0.001 from c1, asks Revit for a union fitting
        /// between that connector and c2; a pipe end at c1 is passed over. Null arguments make the
        /// call do nothing, and every failure inside is ignored without logging.
        /// </summary>
        public static void ConnectUnionTest(Pipe pipe, Connector c1, Connector c2, Document doc)
        {
            if (pipe != null && c1 != null && c2 != null && doc != null)
            {
                try
                {
                    foreach (Connector cPipe in pipe.ConnectorManager.Connectors)
                    {
                        if (cPipe != null)
                        {
                            double dist = cPipe.Origin.DistanceTo(c1.Origin);
                            if (dist > 0.001)
                            {
                                doc.Create.NewUnionFitting(cPipe, c2);
                            }
                        }
                    }
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// Each pipe end that coincides within 0.001 with one of the instance's connectors gets a
        /// union fitting through NewUnionFitting. Failures for single pairs are ignored, and an
        /// outer failure is logged.
        /// </summary>
        public static void ConnectPipeWithTransitionTest(Pipe pipe, FamilyInstance familyInstance, Document doc)
        {
            if (pipe != null && familyInstance != null && doc != null)
            {
                try
                {
                    foreach (Connector cSpr in familyInstance.MEPModel.ConnectorManager.Connectors)
                    {
                        foreach (Connector cPipe in pipe.ConnectorManager.Connectors)
                        {
                            if (cPipe != null)
                            {
                                try
                                {
                                    double dist = cPipe.Origin.DistanceTo(cSpr.Origin);
                                    if (dist < 0.001)
                                    {
                                        doc.Create.NewUnionFitting(cPipe, cSpr);
                                    }
                                }
                                catch { }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    DebugUtilities.WriteLine(" ConnectPipe(Autodesk.Revit.DB.Plumbing.Pipe pipe, FamilyInstance sprinkler)  ", ex);
                }
            }
        }
        /// <summary>
        /// Returns 0 when reading Radius throws, for example on a connector that has no radius. In
        /// ConnectPipeWithTransition a round pipe end against such a connector therefore counts as
        /// a size mismatch and leads to a transition.
        /// </summary>
        private static double GetRadius(Connector connector)
        {
            try
            {
                return connector.Radius;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return 0;
        }
        /// <summary>
        /// Works only for instances with exactly one connector. Any other count returns null, so a
        /// two-port fitting yields no origin even though it has connectors.
        /// </summary>
        public static XYZ GetConnectorOrigin(FamilyInstance familyInstance)
        {
            try
            {
                if (familyInstance != null && familyInstance.MEPModel != null && familyInstance.MEPModel.ConnectorManager != null && familyInstance.MEPModel.ConnectorManager.Connectors != null && familyInstance.MEPModel.ConnectorManager.Connectors.Size == 1)
                {
                    foreach (Connector c in familyInstance.MEPModel.ConnectorManager.Connectors)
                    {
                        if (c != null)
                        {
                            return c.Origin;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetConnectorOrigin(FamilyInstance familyInstance)  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Same single-connector rule as GetConnectorOrigin(FamilyInstance), but returns the
        /// connector's whole coordinate system, whose BasisZ gives its facing direction.
        /// </summary>
        public static Transform GetConnectorCoordinateSystem(FamilyInstance familyInstance)
        {
            try
            {
                if (familyInstance != null && familyInstance.MEPModel != null && familyInstance.MEPModel.ConnectorManager != null && familyInstance.MEPModel.ConnectorManager.Connectors != null && familyInstance.MEPModel.ConnectorManager.Connectors.Size == 1)
                {
                    foreach (Connector c in familyInstance.MEPModel.ConnectorManager.Connectors)
                    {
                        if (c != null)
                        {
                            return c.CoordinateSystem;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetConnectorOrigin(FamilyInstance familyInstance)  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Returns the curve's connectors lying within 0.001 of point. An empty list means none
        /// matched. Null means an exception was logged, for instance from a null curve.
        /// </summary>
        public static List<Connector> GetConnectorsAtPoint(MEPCurve mepCurve, XYZ point)
        {
            try
            {
                List<Connector> result = new List<Connector>();
                List<Connector> categoryConns = GetConnectors(mepCurve.ConnectorManager.Connectors);
                if (categoryConns != null && categoryConns.Count > 0)
                {
                    foreach (Connector con in categoryConns)
                    {
                        if (con != null)
                        {
                            double dist = con.Origin.DistanceTo(point);
                            if (dist < 0.001)
                            {
                                result.Add(con);
                            }
                        }
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetConnectorsAtPoint(MEPCurve mepCurve, XYZ point)  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Null unless the element has exactly one connector. Both zero and two or more connectors
        /// give null, the same result as an error.
        /// </summary>
        public static Connector GetConnectorSingle(Element element)
        {
            try
            {
                List<Connector> conns = GetConnectors(element);
                if (conns != null && conns.Count == 1)
                {
                    return conns[0];
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }
        /// <summary>
        /// MEPCurve is tested before FamilyInstance, and these are the only element kinds whose
        /// connectors are read; anything else returns null. Unlike GetElementsMepConnectors, an
        /// instance without an MEPModel throws here, and the logged exception also ends in null.
        /// </summary>
        public static List<Connector> GetConnectors(Element element)
        {
            try
            {
                MEPCurve me = element as MEPCurve;
                if (me != null)
                {
                    return GetConnectors(me.ConnectorManager.Connectors);
                }
                FamilyInstance fi = element as FamilyInstance;
                if (fi != null)
                {
                    return GetConnectors(fi.MEPModel.ConnectorManager.Connectors);
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetConnectors(Element element)  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Copies a ConnectorSet into a List, dropping null entries. A null or empty set returns
        /// null rather than an empty list, which is why callers test for null before reading Count.
        /// </summary>
        public static List<Connector> GetConnectors(ConnectorSet connectorSet)
        {
            if (connectorSet != null && connectorSet.Size > 0)
            {
                try
                {
                    List<Connector> result = new List<Connector>();
                    foreach (Connector item in connectorSet)
                    {
                        if (item != null)
                        {
                            result.Add(item);
                        }
                    }
                    return result;
                }
                catch (Exception ex)
                {
                    DebugUtilities.WriteLine(" aaaa  ", ex);
                }
            }
            return null;
        }
        /// <summary>
        /// Facing direction of a single-connector instance, taken from
        /// GetConnectorCoordinateSystem. It is null for instances without exactly one connector.
        /// </summary>
        public static XYZ GetConnectorCoordinateSystemBasisZ(FamilyInstance familyInstance)
        {
            try
            {
                Transform con = GetConnectorCoordinateSystem(familyInstance);
                if (con != null)
                {
                    return con.BasisZ;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Gathers matching connectors from several curves into one list. A null curve in the list
        /// throws, which discards everything collected so far and returns null.
        /// </summary>
        public static List<Connector> GetConnectorsAtPoint(List<MEPCurve> mepCurves, XYZ point)
        {
            try
            {
                List<Connector> result = new List<Connector>();
                foreach (MEPCurve mepCurve in mepCurves)
                {
                    List<Connector> categoryConns = GetConnectors(mepCurve.ConnectorManager.Connectors);
                    if (categoryConns != null && categoryConns.Count > 0)
                    {
                        foreach (Connector con in categoryConns)
                        {
                            if (con != null)
                            {
                                double dist = con.Origin.DistanceTo(point);
                                if (dist < 0.001)
                                {
                                    result.Add(con);
                                }
                            }
                        }
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine("    ", ex);
            }
            return null;
        }
        /// <summary>
        /// Searches in two stages. FilteredElementCollectorUtilities gathers non-type elements near
        /// point with a 0.01 tolerance, then the element-list overload keeps only connectors within
        /// 0.001. The result can hold connectors from several elements. The connect and disconnect
        /// helpers below act on it only when exactly two are found.
        /// </summary>
        public static List<Connector> GetConnectorsAtPoint(Document _document, XYZ point)
        {
            try
            {
                FilteredElementCollector snapPtCol = FilteredElementCollectorUtilities.GetFilteredElementCollectorByPointCubic(_document, point, 0.01);
                List<Element> els = snapPtCol.WhereElementIsNotElementType().ToList();
                return GetConnectorsAtPoint(els, point);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Failures for single elements are swallowed, so one unreadable element does not drop the
        /// rest. A curve with no connectors moves on to the next element. A curve with connectors
        /// adds its matches and skips the FamilyInstance branch.
        /// </summary>
        public static List<Connector> GetConnectorsAtPoint(List<Element> elements, XYZ point)
        {
            try
            {
                List<Connector> result = new List<Connector>();
                foreach (Element element in elements)
                {
                    try
                    {
                        MEPCurve mepCurve = element as MEPCurve;
                        if (mepCurve != null && mepCurve.ConnectorManager != null && mepCurve.ConnectorManager.Connectors != null)
                        {
                            List<Connector> categoryConns = GetConnectors(mepCurve.ConnectorManager.Connectors);
                            if (categoryConns == null || categoryConns.Count <= 0)
                            {
                                continue;
                            }
                            {
                                foreach (Connector con in categoryConns)
                                {
                                    if (con != null)
                                    {
                                        double dist = con.Origin.DistanceTo(point);
                                        if (dist < 0.001)
                                        {
                                            result.Add(con);
                                        }
                                    }
                                }
                                continue;
                            }
                        }
                        FamilyInstance fam = element as FamilyInstance;
                        if (fam != null && fam.MEPModel != null && fam.MEPModel.ConnectorManager != null && fam.MEPModel.ConnectorManager.Connectors != null)
                        {
                            List<Connector> categoryConns = GetConnectors(fam.MEPModel.ConnectorManager.Connectors);
                            if (categoryConns != null && categoryConns.Count > 0)
                            {
                                foreach (Connector con in categoryConns)
                                {
                                    if (con != null)
                                    {
                                        double dist = con.Origin.DistanceTo(point);
                                        if (dist < 0.001)
                                        {
                                            result.Add(con);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch { }
                }
                return result;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine("    ", ex);
            }
            return null;
        }
        /// <summary>
        /// Revit's NewTeeFitting takes the first two connectors as the straight run and the third
        /// as the branch. The arguments are therefore reordered until the owners of the first two
        /// have collinear location curves according to MyGeometry.IsCollinearLocationCurveCurves.
        /// Example: if connector1 and connector3 are collinear, the call becomes (connector1,
        /// connector3, connector2). With no collinear pair the given order is kept.
        /// </summary>
        public static FamilyInstance NewTeeFitting(Document document, Connector connector1, Connector connector2, Connector connector3)
        {
            try
            {
                Connector c1 = connector1;
                Connector c2 = connector2;
                Connector c3 = connector3;

                if (MyGeometry.IsCollinearLocationCurveCurves(connector1.Owner, connector2.Owner))
                {
                    c1 = connector1;
                    c2 = connector2;
                    c3 = connector3;
                }
                else if (MyGeometry.IsCollinearLocationCurveCurves(connector1.Owner, connector3.Owner))
                {
                    c1 = connector1;
                    c2 = connector3;
                    c3 = connector2;
                }
                else if (MyGeometry.IsCollinearLocationCurveCurves(connector2.Owner, connector3.Owner))
                {
                    c1 = connector2;
                    c2 = connector3;
                    c3 = connector1;
                }

                return document.Create.NewTeeFitting(c1, c2, c3);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" NewTeeFitting(Document document, Connector connector1, Connector connector2, Connector connector3)  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Puts a pipe connector first. When connector1 is not owned by a Pipe the two are swapped,
        /// whatever the owner of connector2 is.
        /// </summary>
        public static FamilyInstance NewTransitionFitting(Document document, Connector connector1, Connector connector2)
        {

            try
            {
                Connector c1 = connector1;
                Connector c2 = connector2;

                if (!(connector1.Owner is Pipe))
                {
                    c1 = connector2;
                    c2 = connector1;
                }
                return document.Create.NewTransitionFitting(c1, c2);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Puts a connector owned by an MEPCurve first: if connector1's owner is something else,
        /// the two are swapped before Revit creates the union.
        /// </summary>
        public static FamilyInstance NewUnionFitting(Document document, Connector connector1, Connector connector2, XYZ vector)
        {
            try
            {
                Connector c1 = connector1;
                Connector c2 = connector2;

                if (!(connector1.Owner is MEPCurve))
                {
                    c1 = connector2;
                    c2 = connector1;
                }
                return document.Create.NewUnionFitting(c1, c2);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Plain wrapper: Revit's failure to build an elbow is logged and turned into a null return
        /// instead of an exception.
        /// </summary>
        public static FamilyInstance NewElbowFitting(Document document, Connector connector1, Connector connector2)
        {
            try
            {
                return document.Create.NewElbowFitting(connector1, connector2);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Ordering only considers pairs that involve connector1. The connector whose owner is
        /// collinear with connector1's owner becomes second, and the remaining two keep their
        /// relative order as third and fourth. Example: connector1 collinear with connector4 gives
        /// (c1, c4, c2, c3).
        /// </summary>
        public static FamilyInstance NewCrossFitting(Document document, Connector connector1, Connector connector2, Connector connector3, Connector connector4)
        {
            try
            {
                Connector connFirst = null;
                Connector connSecond = null;
                Connector connThird = null;
                Connector connFourth = null;
                if (MyGeometry.IsCollinearLocationCurveCurves(connector1.Owner, connector2.Owner))
                {
                    connFirst = connector1;
                    connSecond = connector2;
                    connThird = connector3;
                    connFourth = connector4;

                }
                else if (MyGeometry.IsCollinearLocationCurveCurves(connector1.Owner, connector3.Owner))
                {
                    connFirst = connector1;
                    connSecond = connector3;
                    connThird = connector2;
                    connFourth = connector4;
                }
                else if (MyGeometry.IsCollinearLocationCurveCurves(connector1.Owner, connector4.Owner))
                {
                    connFirst = connector1;
                    connSecond = connector4;
                    connThird = connector2;
                    connFourth = connector3;
                }

                return document.Create.NewCrossFitting(connFirst, connSecond, connThird, connFourth);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Keeps the family instances among the elements joined at conn. A null from
        /// GetConnectedElements makes the loop throw; that is logged and gives null.
        /// </summary>
        public static List<FamilyInstance> GetConnectedFamilyInstances(Connector conn)
        {
            try
            {
                List<FamilyInstance> result = new List<FamilyInstance>();
                List<Element> elements = GetConnectedElements(conn);
                foreach (Element element in elements)
                {
                    FamilyInstance fi = element as FamilyInstance;
                    if (fi != null)
                    {
                        result.Add(fi);
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Получить коннекторы всех подключенных элементов
        /// </summary>
        /// <param name="conn">коннектор</param>
        /// <param name="checkCategory">провека на фантом аксессуары - NTF_FANT_</param>
        /// <returns>подключенные коннекторы</returns>
        public static List<Element> GetConnectedElements(Connector conn, BuiltInCategory? checkCategory = null)
        {
            // When checkCategory is given and the connector has no references at all, a fallback
            // looks for exactly one non-type element of that category within a 0.001 tolerance of
            // the connector origin. That element is reported as connected although no link exists.
            // Otherwise the owners of all referenced connectors are added, excluding the
            // connector's own owner. Duplicates are kept.
            try
            {
                List<Element> result = new List<Element>();
                Element owner = conn.Owner;
                if (checkCategory != null && conn.AllRefs.Size == 0)
                {
                    FilteredElementCollector snapPtCol = FilteredElementCollectorUtilities.GetFilteredElementCollectorByPointCubic(owner.Document, conn.Origin, 0.001);
                    List<Element> els = snapPtCol.OfCategory(checkCategory.Value).WhereElementIsNotElementType().ToList();
                    if (els.Count == 1)
                    {
                        result.Add(els[0]);
                    }
                }
                foreach (Connector item in conn.AllRefs)
                {
                    Element connected = item.Owner;
                    if (owner.UniqueId != connected.UniqueId)
                    {
                        result.Add(connected);
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Connects only when exactly two connectors lie at point; zero, one, three or more leave
        /// the model untouched. A null from GetConnectorsAtPoint throws on Count and is logged.
        /// </summary>
        public static void ConnectAtPoint(Document _document, XYZ point)
        {
            try
            {
                List<Connector> conns = GetConnectorsAtPoint(_document, point);
                if (conns.Count == 2)
                {
                    conns[0].ConnectTo(conns[1]);
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }
        /// <summary>
        /// Applies the same filter as the fitting-insertion loop: the element has a level, is a
        /// family instance with connectors, and the connector has a matching Direction and, if
        /// required, is horizontal. The connectors are only collected. A list is always returned,
        /// empty on bad input or on error.
        /// </summary>
        public static List<Connector> GetConnectors(List<Element> elements, FlowDirectionType direction, bool onlyHorizontalConnectors)
        {
            List<Connector> retConns = new List<Connector>();
            if ((elements != null) && (elements.Count > 0))
            {
                try
                {
                    foreach (Element e in elements)
                    {
                        if (e != null)
                        {
                            Level level = e.GetLevel();
                            if (level != null)
                            {
                                List<Connector> connectors = GetElementsMepConnectors(e);
                                if ((connectors != null) && (connectors.Count > 0))
                                {
                                    foreach (Connector connector in connectors)
                                    {
                                        if ((connector != null) && connector.Direction == direction)
                                        {
                                            XYZ origin = GetConnectorOrigin(connector);
                                            if (origin != null)
                                            {
                                                try
                                                {
                                                    XYZ basicZ = connector.CoordinateSystem.BasisZ;
                                                    if (onlyHorizontalConnectors && Math.Abs(basicZ.Z) > 0.0001)
                                                        continue;
                                                    retConns.Add(connector);
                                                }
                                                catch { }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch { }
            }
            return retConns;
        }
        /// <summary>
        /// Single-connector form of the insertion sequence; the owner of mainConnector is the host
        /// whose orientation drives the rotation. A non-horizontal connector with
        /// onlyHorizontalConnectors set returns before anything is created, leaving fittingInstance
        /// and connected2 unchanged. Otherwise the same create, rotate, move and connect order is
        /// followed.
        /// </summary>
        public static void InsertFittingConnectors(Connector mainConnector, FamilySymbol connectorSymbol, Document document, FlowDirectionType direction, FormExitCodes connectionType, bool onlyHorizontalConnectors, ref FamilyInstance fittingInstance, ref Connector connected2, bool check2SpaceElement = false)
        {
            try
            {
                Element e = mainConnector.Owner;
                if (e != null)
                {
                    Connector connector = mainConnector;
                    {
                        {
                            if (connector != null)
                            {
                                XYZ origin = GetConnectorOrigin(connector);
                                if (origin != null)
                                {
                                    try
                                    {
                                        XYZ basicZ = connector.CoordinateSystem.BasisZ;
                                        if (onlyHorizontalConnectors && Math.Abs(basicZ.Z) > 0.0001)
                                            return;
                                        if (connectionType == FormExitCodes.FemaleConnection)
                                        {
                                            basicZ = basicZ.Negate();
                                        }
                                        fittingInstance = document.Create.NewFamilyInstance(origin, connectorSymbol, StructuralType.NonStructural);
                                        connected2 = connector;
                                        List<Connector> fittingConnectors = GetElementsMepConnectors(fittingInstance);
                                        try
                                        {
                                            // Rotate inserted fitting
                                            RotateInsertedFitting(document, e, connector.CoordinateSystem.BasisZ, origin, fittingInstance, fittingConnectors, connectionType, check2SpaceElement);
                                        }
                                        catch { }
                                        try
                                        {
                                            // Move inserted fitting
                                            MoveInsertedFittingByOriginDistanceToConnector(document, connector, origin, fittingInstance, fittingConnectors);
                                        }
                                        catch { }
                                        try
                                        {
                                            // Connect inserted fitting with main connector
                                            ConnectConnectorToNearestFittingConnector(connector, origin, fittingConnectors);
                                        }
                                        catch { }
                                    }
                                    catch { }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" Connector insertion error", ex);
            }
        }
        /// <summary>
        /// Groups an instance's connectors by collinear BasisZ, using MyGeometry.IsCollinearVectors
        /// with tolerance 0.001. Each connector after the first is compared with the members of the
        /// existing groups in order. It joins the first group that has a collinear member;
        /// otherwise it starts a new group. Groups and members keep the connector enumeration
        /// order. The result is null when the instance has no connectors.
        /// </summary>
        public static List<List<Connector>> GetConnectorsCollinear(FamilyInstance familyInstance)
        {
            try
            {
                // group collinears
                List<List<Connector>> Sub2 = new List<List<Connector>>();
                List<Connector> conns = GetConnectors(familyInstance);
                if (conns == null || conns.Count == 0)
                {
                    return null;
                }
                List<Connector> firstCon = new List<Connector>();
                firstCon.Add(conns[0]);
                Sub2.Add(firstCon);

                for (int i = 1; i < conns.Count; i++)
                {
                    bool isCollinear = false;
                    Connector item = conns[i];
                    for (int j = 0; j < Sub2.Count; j++)
                    {
                        List<Connector> sub = Sub2[j];
                        foreach (Connector conn in sub)
                        {
                            // Once a collinear member is found, both loops break, so each
                            // connector joins exactly one group.
                            if (MyGeometry.IsCollinearVectors(conn.CoordinateSystem.BasisZ, item.CoordinateSystem.BasisZ, 0.001))
                            {
                                sub.Add(item);
                                isCollinear = true;
                            }
                            if (isCollinear)
                            {
                                break;
                            }
                        }
                        if (isCollinear)
                        {
                            break;
                        }
                    }
                    if (!isCollinear)
                    {
                        List<Connector> nconn = new List<Connector>();
                        nconn.Add(item);
                        Sub2.Add(nconn);
                    }
                }
                return Sub2;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Replays recorded pairs, such as those from the DisconnectElement overloads, by joining
        /// Connector1 to Connector2. Each pair is independent, so a failing pair is skipped without
        /// logging.
        /// </summary>
        public static void ConnectTo(List<ConnectorsPair> insertedConnectors)
        {
            try
            {
                foreach (ConnectorsPair pair in insertedConnectors)
                {
                    try
                    {
                        pair.Connector1.ConnectTo(pair.Connector2);
                    }
                    catch { }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }
        /// <summary>
        /// Copies the size of Connector1 to Connector2 when Connector1 belongs to an MEPCurve and
        /// both have the same profile. Round profiles copy the radius; rectangular and oval
        /// profiles copy height and width. Example: a round pipe end of radius 0.1 sets the paired
        /// connector's radius to 0.1. Other shapes and other owner kinds are left alone.
        /// </summary>
        public static void SetDimentions(List<ConnectorsPair> insertedConnectors)
        {
            try
            {
                foreach (ConnectorsPair pair in insertedConnectors)
                {
                    try
                    {
                        if (pair.Connector1.Owner is MEPCurve && pair.Connector1.Shape == pair.Connector2.Shape)
                        {
                            ConnectorProfileType shape = pair.Connector1.Shape;
                            switch (shape)
                            {
                                case ConnectorProfileType.Round:
                                    pair.Connector2.Radius = pair.Connector1.Radius;
                                    break;
                                case ConnectorProfileType.Rectangular:
                                    pair.Connector2.Height = pair.Connector1.Height;
                                    pair.Connector2.Width = pair.Connector1.Width;
                                    break;
                                case ConnectorProfileType.Oval:
                                    pair.Connector2.Height = pair.Connector1.Height;
                                    pair.Connector2.Width = pair.Connector1.Width;
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                    catch { }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }
        /// <summary>
        /// Finds the first pair of connectors at distinct positions (more than 0.00001 apart) whose
        /// BasisZ vectors are collinear and returns them as a two-item list; the outer loop stops
        /// at that pair. A connector is never paired with itself, because its distance to itself is
        /// 0. With no such pair the list is empty.
        /// </summary>
        public static List<Connector> GetConnectorsCollinear2(Element element)
        {
            try
            {
                List<Connector> workConn = new List<Connector>();
                List<Connector> Sub2 = GetConnectors(element);
                foreach (Connector item in Sub2)
                {
                    bool isCollinear = false;
                    foreach (Connector item1 in Sub2)
                    {
                        if (item.Origin.DistanceTo(item1.Origin) > 0.00001)
                        {
                            if (MyGeometry.IsCollinearVectors(item.CoordinateSystem.BasisZ, item1.CoordinateSystem.BasisZ, 0.001))
                            {
                                workConn.Add(item);
                                workConn.Add(item1);
                                isCollinear = true;
                                break;
                            }
                        }
                    }
                    if (isCollinear)
                    {
                        break;
                    }
                }
                return workConn;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Returns the profile shared by all of the curve's connectors. The first connector's shape
        /// is remembered, and any different shape gives Invalid. No connectors, or an error, also
        /// give Invalid.
        /// </summary>
        public static ConnectorProfileType GetShape(MEPCurve mepCurve)
        {
            try
            {
                List<Connector> result = GetConnectors(mepCurve);
                ConnectorProfileType? res = null;
                foreach (Connector con in result)
                {
                    if (res == null)
                    {
                        res = con.Shape;
                    }
                    if (con.Shape != res)
                    {
                        return ConnectorProfileType.Invalid;
                    }
                }
                if (res != null)
                {
                    return (ConnectorProfileType)res;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return ConnectorProfileType.Invalid;
        }
        /// <summary>
        /// Creates a takeoff on the trunk curve pipe for connector. When connector belongs to a
        /// pipe whose type's preferred junction type, from
        /// MEPCurveUtilities.GetPreferredJunctionType, compares unequal to 0, that pipe temporarily
        /// takes the trunk's PipeType. Its original type is put back after creation. If the trunk's
        /// diameter is smaller than the branch pipe's, the trunk is enlarged to match, and that
        /// change is not undone.
        /// </summary>
        public static FamilyInstance NewTakeoffFitting(Connector connector, Pipe pipe)
        {
            PipeType pipeType = null;
            Pipe pipeConn = null;
            try
            {

                pipeConn = connector.Owner as Pipe;
                if (pipeConn != null)
                {
                    JunctionType junctionType = MEPCurveUtilities.GetPreferredJunctionType(pipeConn.PipeType);

                    if (junctionType != 0)
                    {
                        pipeType = pipeConn.PipeType;
                        pipeConn.PipeType = pipe.PipeType;
                        ElementTransformUtilities.MoveElement(pipeConn, XYZ.Zero, false);
                    }
                    // Example: a trunk diameter of 0.0833 against a branch of 0.125 sets the trunk
                    // diameter parameter to 0.125 before the takeoff is made.
                    if (pipe.Diameter < pipeConn.Diameter)
                    {
                        pipe.SetParameterValue(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM, pipeConn.Diameter);
                        ElementTransformUtilities.MoveElement(pipe, XYZ.Zero, false);
                    }

                }

                FamilyInstance teeFitting = pipe.Document.Create.NewTakeoffFitting(connector, pipe);
                if (pipeType != null)
                {
                    pipeConn.PipeType = pipeType;
                    ElementTransformUtilities.MoveElement(pipeConn, XYZ.Zero, false);
                }
                return teeFitting;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
                // Puts the branch pipe's type back on the error path too, so the temporary type
                // does not remain. A failure while restoring is logged separately.
                if (pipeType != null && pipeConn != null)
                {
                    try
                    {
                        pipeConn.PipeType = pipeType;
                        ElementTransformUtilities.MoveElement(pipeConn, XYZ.Zero, false);
                    }
                    catch (Exception ex1)
                    {
                        DebugUtilities.WriteLine(" aaaa  ", ex1);
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Получить вылючения на одной позиции
        /// </summary>
        /// <param name="connector">коннектор</param>
        /// <returns></returns>
        public static List<Connector> GetConnectorsAtOriginPoint(Connector connector)
        {
            // Returns the connectors found at this connector's origin by the document search,
            // minus every connector of the same owner. Other ports of the same element that sit at
            // that point are excluded as well.
            try
            {
                List<Connector> result = new List<Connector>();
                List<Connector> conns = GetConnectorsAtPoint(connector.Owner.Document, connector.Origin);
                foreach (Connector conn in conns)
                {
                    if (!(conn.Owner.UniqueId == connector.Owner.UniqueId))
                    {
                        result.Add(conn);
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Disconnect element
        /// </summary>
        /// <param name="element">клемент</param>
        /// <param name="points">was disconnected</param>
        public static void DisconnectElement(Element element, ref List<XYZ> points)
        {
            // The recorded pairs are thrown away, so only points reports what was disconnected;
            // points must already be a list, since entries are appended to it.
            List<ConnectorsPair> lstPairs = new List<ConnectorsPair>();
            DisconnectElement(element, ref points, ref lstPairs);
        }
        /// <summary>
        /// For each connector of element, disconnects the connectors found at its origin, but only
        /// when exactly two are there. A copy of the origin is appended to points and the pair is
        /// recorded. A point where three or more connectors meet is left connected.
        /// conectedConnectors is created when null and otherwise appended to, keeping its earlier
        /// entries.
        /// </summary>
        public static void DisconnectElement(Element element, ref List<XYZ> points, ref List<ConnectorsPair> conectedConnectors)
        {
            try
            {
                if (conectedConnectors == null)
                {
                    conectedConnectors = new List<ConnectorsPair>();
                }
                Document doc = element.Document;
                List<Connector> connsAll = GetConnectors(element);
                foreach (Connector c in connsAll)
                {
                    List<Connector> conns = GetConnectorsAtPoint(doc, c.Origin);
                    if (conns != null && conns.Count == 2)
                    {
                        try
                        {
                            conns[0].DisconnectFrom(conns[1]);
                            XYZ pt = c.Origin;
                            points.Add(new XYZ(pt.X, pt.Y, pt.Z));
                            conectedConnectors.Add(new ConnectorsPair(conns[0], conns[1]));
                        }
                        catch (Exception ex)
                        {
                            DebugUtilities.WriteLine(" DisconnectElement(Element element) Loop  ", ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" DisconnectElement(Element element)  ", ex);
            }
        }
        /// <summary>
        /// Unlike the overload above, every connector of another owner at each origin is
        /// disconnected, not only an exact pair. disconnectedConnectors is always replaced by a
        /// fresh list. The returned flat list holds each disconnected pair as two consecutive
        /// entries, own connector first. Failed disconnections are skipped without being recorded.
        /// </summary>
        public static List<Connector> DisconnectElement(ref Element element, ref List<ConnectorsPair> disconnectedConnectors)
        {
            try
            {
                disconnectedConnectors = new List<ConnectorsPair>();
                List<Connector> points = new List<Connector>();
                List<Connector> connsAll = GetConnectors(element);
                foreach (Connector c in connsAll)
                {
                    List<Connector> conns = GetConnectorsAtOriginPoint(c);
                    foreach (Connector c1 in conns)
                    {
                        try
                        {
                            c.DisconnectFrom(c1);
                            XYZ pt = c.Origin;
                            points.Add(c);
                            points.Add(c1);
                            disconnectedConnectors.Add(new ConnectorsPair(c, c1));
                        }
                        catch { }
                    }
                }
                return points;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" DisconnectElement(Element element)  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Pairs conn with each connector in its AllRefs whose owner differs from conn's owner.
        /// conn is always Connector1, so the result can be passed to ConnectTo(List) to restore
        /// these links.
        /// </summary>
        public static List<ConnectorsPair> GetConnectedElementsConnectorsPairs(Connector conn)
        {
            try
            {
                List<ConnectorsPair> result = new List<ConnectorsPair>();
                Element owner = conn.Owner;
                foreach (Connector conn1 in conn.AllRefs)
                {
                    Element connected = conn1.Owner;
                    if (owner.UniqueId != connected.UniqueId)
                    {
                        result.Add(new ConnectorsPair(conn, conn1));
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Failures are logged instead of thrown, so the loops in ConnectElement and
        /// ConnectIfNotConnected carry on past a refused connection.
        /// </summary>
        public static void ConnectTo(Connector connector1, Connector connector2)
        {
            try
            {
                connector1.ConnectTo(connector2);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }
        /// <summary>
        /// Counterpart of the disconnect methods. At each connector origin where exactly two
        /// connectors are found, those two are connected and both are added to the result, in the
        /// order the document search returned them. A failed ConnectTo is logged inside the
        /// wrapper, and the pair is still reported.
        /// </summary>
        public static List<Connector> ConnectElement(ref Element el)
        {
            try
            {
                List<Connector> result = new List<Connector>();
                Document doc = el.Document;
                List<Connector> connsAll = GetConnectors(el);
                foreach (Connector c in connsAll)
                {
                    List<Connector> conns = GetConnectorsAtPoint(doc, c.Origin);
                    if (conns.Count == 2)
                    {
                        ConnectTo(conns[0], conns[1]);
                        result.Add(conns[0]);
                        result.Add(conns[1]);
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Смена диаметра для коннекторов
        /// </summary>
        /// <param name="diameter">диаметр</param>
        /// <param name="connectors">коннекторы</param>
        public static void ChangeConnectorsRadiuses(double diameter, List<Connector> connectors)
        {
            // The argument is a diameter, halved into a radius, and a connector is written only
            // when its radius differs by more than 0.001. Example: diameter 0.5 gives 0.25, so a
            // connector at 0.2496 is left alone and one at 0.2 is set to 0.25. Connectors that
            // refuse the change are skipped.
            try
            {
                if (connectors != null && connectors.Count > 0)
                {
                    double rad = diameter / 2;
                    foreach (Connector connectorIn in connectors)
                    {
                        try
                        {
                            if (Math.Abs(rad - connectorIn.Radius) > 0.001)
                            {
                                connectorIn.Radius = rad;
                            }
                        }
                        catch { }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" ChangeConnectorsRadiuses(double diameter, List<Connector> connectors)  ", ex);
            }
        }
        public static Connector GetConnectorNearest(Element element, XYZ point)
        {
            try
            {
                // Orders the element's connectors by distance from point and takes the smallest.
                // The ordering is stable, so on equal distances the earlier connector in the set
                // wins. A null from GetConnectors makes the query throw, which is logged and gives
                // null.
                List<Connector> conns = GetConnectors(element);
                //create a new anonymous type containing our conn and calculated distance
                var sortedConns =
                  from conn in conns
                  select new { dif = point.DistanceTo(conn.Origin), conn };
                //order by the anonymous type’s new distance property
                var cSort = (from con in sortedConns
                             orderby con.dif
                             select con.conn);
                return cSort.FirstOrDefault();
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetConnectorNearest(Element element, XYZ point)  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Получение подключенный элементов
        /// </summary>
        /// <param name="element">Element</param>
        /// <param name="checkCategory">check category with type NTF_FANT_</param>
        /// <returns>conected elements</returns>
        public static List<Element> GetConnectedElements(Element element, BuiltInCategory? checkCategory = null)
        {
            // Collects the elements joined at each of the element's connectors through the
            // connector overload, passing checkCategory on. The result is not deduplicated, so an
            // element joined at two connectors appears twice.
            try
            {
                List<Element> result = new List<Element>();
                List<Connector> conns = GetConnectors(element);
                foreach (Connector c in conns)
                {
                    List<Element> elems = GetConnectedElements(c, checkCategory);
                    if (elems != null && elems.Count > 0)
                    {
                        foreach (Element item in elems)
                        {
                            if (item != null)
                            {
                                result.Add(item);
                            }
                        }
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetConnectedElements(Element element, Nullable<BuiltInCategory> checkCategory = null)  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Получение ближайшего коннектора
        /// </summary>
        /// <param name="elements">список елементов</param>
        /// <param name="point">точка</param>
        /// <returns>коннектор</returns>
        public static Connector GetConnectorNearest(List<Element> elements, XYZ point)
        {
            // Keeps the overall closest among each element's nearest connector. The strict
            // less-than keeps the earlier element on a tie. A null elements list throws and gives
            // null.
            try
            {
                Connector resultConn = null;
                foreach (Element element in elements)
                {
                    Connector conn = GetConnectorNearest(element, point);
                    if (conn != null)
                    {
                        if (resultConn == null)
                        {
                            resultConn = conn;
                        }
                        else if (point.DistanceTo(conn.Origin) < point.DistanceTo(resultConn.Origin))
                        {
                            resultConn = conn;
                        }
                    }
                }
                return resultConn;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetConnectorNearest(List<Element> elements, XYZ point)  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Turns a null into an empty list, so the queries in GetConnectorSingle can iterate every
        /// element's connectors without a null source.
        /// </summary>
        public static List<Connector> GetConnectors(Element element, bool notNullColection)
        {
            List<Connector> conns = GetConnectors(element);
            if (notNullColection && conns == null)
            {
                return new List<Connector>();
            }
            return conns;
        }
        /// <summary>
        /// Получение одного коннектора по точке
        /// </summary>
        /// <param name="elements">список елементов</param>
        /// <param name="point">точка</param>
        /// <param name="mostDistant">использовать удаленный от рабочей точки</param>
        /// <returns>коннектор</returns>
        public static Connector GetConnectorSingle(List<Element> elements, XYZ point, bool mostDistant)
        {
            // Flattens the connectors of all elements and returns the one farthest from point when
            // mostDistant is set, otherwise the closest. Example: connectors at distances 1, 3 and
            // 2 give the one at 3, or the one at 1. An empty input gives null through
            // FirstOrDefault.
            try
            {
                if (mostDistant)
                {
                    // collect all the connectors with the distances of their origins from our point,
                    // ordered by distance descending
                    var cSort =
                      from element in elements
                      select new { element, conns = GetConnectors(element, true) } into j
                      from connector in j.conns
                      let dist = point.DistanceTo(connector.Origin)
                      orderby dist descending
                      select connector;
                    return cSort.FirstOrDefault();
                }
                else
                {
                    // collect all the connectors with the distances of their origins from our point,
                    // ordered by distance
                    var cSort =
                             from element in elements
                             select new { element, conns = GetConnectors(element, true) } into j
                             from connector in j.conns
                             let dist = point.DistanceTo(connector.Origin)
                             orderby dist
                             select connector;
                    return cSort.FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetConnectorSingle(List<Element> elements, XYZ point, bool mostDistant)  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Examines each connector of element whose origin MyGeometry.IsOnCurve places on the bound
        /// line from startPoint to endPoint. Among all connectors of the elements joined there, the
        /// one nearest that origin is found and disconnected from it, and that neighbour's owner is
        /// added to the result.
        /// </summary>
        public static List<Element> DisconnectElements(Element element, XYZ startPoint, XYZ endPoint)
        {
            try
            {
                List<Element> lstEl = new List<Element>();
                Document doc = element.Document;
                Line line = MyGeometry.NewLineBound(doc.Application.Create, startPoint, endPoint);
                List<Connector> conns = GetConnectors(element);
                foreach (Connector conMain in conns)
                {
                    if (MyGeometry.IsOnCurve(line, conMain.Origin))
                    {
                        List<Element> connectedelements = GetConnectedElements(conMain);
                        Connector conn1 = GetConnectorNearest(connectedelements, conMain.Origin);
                        DisconnectFrom(conMain, conn1);
                        lstEl.Add(conn1.Owner);
                    }
                }
                return lstEl;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" DisconnectElements(Element element, XYZ startPoint, XYZ endPoint)  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Chooses the end point for the overload above from element's location line. The line must
        /// tessellate to exactly two points. Each point is scored with
        /// MyGeometry.GetDistanceByVector(startPoint, point, vector, -1), and the higher-scoring
        /// one is used when its score exceeds 0.001. Otherwise nothing is disconnected and null is
        /// returned.
        /// </summary>
        public static List<Element> DisconnectElements(XYZ startPoint, XYZ vector, Element element)
        {
            try
            {
                Document doc = element.Document;
                XYZ endPoint = null;
                // поиск лдного ближайшего
                List<XYZ> vertexes = MyGeometry.GetPointsTessellatedOfLocationLine(element);
                if (vertexes == null || vertexes.Count != 2)
                {
                    return null;
                }
                var resCons =
                              from conns in vertexes
                              select new { dif = MyGeometry.GetDistanceByVector(startPoint, conns, vector, -1), item = conns };
                //order by the anonymous type’s new distance property
                var cSort = (from resultCon in resCons
                             orderby resultCon.dif descending
                             select new { dist = resultCon.dif, item = resultCon.item });

                var result = cSort.FirstOrDefault();
                if (result != null && result.dist > 0.001)
                {
                    endPoint = result.item;
                    return DisconnectElements(element, startPoint, endPoint);
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" DisconnectElements(XYZ startPoint, XYZ vector, Element element)  ", ex);
            }
            return null;
        }
        private static void DisconnectFrom(Connector c, Connector c1)
        {
            try
            {
                c.DisconnectFrom(c1);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" DisconnectFrom(Connector c, Connector c1)  ", ex);
            }
        }
        /// <summary>
        /// Returns the connectors joined to connector, excluding those of its own owner and those
        /// whose owner's exact runtime type equals excludeType. Subclasses are not excluded,
        /// because GetType is compared with ==. With excludeType null, nothing is excluded by type.
        /// </summary>
        public static List<Connector> GetConnectedConnector(Connector connector, Type excludeType = null)
        {
            try
            {
                List<Connector> result = new List<Connector>();
                string uid = connector.Owner.UniqueId;
                foreach (Connector conn in connector.AllRefs)
                {
                    if (!(uid == conn.Owner.UniqueId))
                    {
                        if (!(conn.Owner.GetType() == excludeType))
                        {
                            result.Add(conn);
                        }
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetConnectedConnector(Connector connector, Type excludeType = null)  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Concatenates the connectors of each element, skipping elements that yield none.
        /// Duplicates are kept, and a null list throws and gives null.
        /// </summary>
        public static List<Connector> GetConnectors(List<Element> elements)
        {
            try
            {
                List<Connector> result = new List<Connector>();
                foreach (Element item in elements)
                {
                    List<Connector> conns = GetConnectors(item);
                    if (conns != null && conns.Count > 0)
                    {
                        foreach (Connector item1 in conns)
                        {
                            result.Add(item1);
                        }
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetConnectors(Element element)  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Получить ближайшую трубу к точке клика.
        /// </summary>
        /// <param name="document">документ</param>
        /// <param name="nearestConnector">ближайший коннектор</param>
        /// <returns>труба или null</returns>
        public static Pipe GetPipe(Document document, ref Connector nearestConnector)
        {
            // Prompts the user to pick a pipe, with a filter on OST_PipeCurves and a localized
            // prompt. Cancelling returns null and leaves nearestConnector unchanged. Otherwise
            // nearestConnector is set to the pipe connector closest to the picked GlobalPoint,
            // which chooses the end nearer the click.
            try
            {
                Pipe pipe = null;
                Reference referSel = null;
                bool pipeCanceled = false;
                Tallenex.Revit.LE.Extentions.Common.SelectionFilter.ElementCategoryFilter pipeFilter = new Tallenex.Revit.LE.Extentions.Common.SelectionFilter.ElementCategoryFilter(new BuiltInCategory[] { BuiltInCategory.OST_PipeCurves }, false);
                string prompt = Mui.Localization.GetString("message056");
                pipeCanceled = false;
                referSel = SelectionUtils.PromptUserToSelectInModelReference(document, ObjectType.Element, pipeFilter, prompt, ref pipeCanceled);
                if (pipeCanceled)
                    return null;
                if (referSel != null)
                {
                    pipe = document.GetElement(referSel) as Pipe;
                }
                nearestConnector = GetConnectorNearest(pipe, referSel.GlobalPoint);
                return pipe;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetPipe(Document document, ref Connector nearestConnector)  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Same exactly-two rule as ConnectAtPoint, but the search is centred on this connector's
        /// origin. The two connectors found are the ones connected.
        /// </summary>
        public static void ConnectAtConnectorOrigin(Connector connector)
        {
            try
            {
                List<Connector> conns = GetConnectorsAtPoint(connector.Owner.Document, connector.Origin);
                if (conns.Count == 2)
                {
                    conns[0].ConnectTo(conns[1]);
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" ConnectAtConnectorOrigin(Connector connector)  ", ex);
            }
        }
        /// <summary>
        /// Needs exactly two connectors at the origin, one owned by a Pipe and one by a
        /// FamilyInstance. The instance connector's radius is first set to the pipe's when they
        /// differ by more than 0.001, then the pipe connector is connected to it. Example: pipe
        /// radius 0.0417 against accessory radius 0.0521 resizes the accessory connector to 0.0417
        /// before joining. Two pipes or two instances give no connection.
        /// </summary>
        public static void ConnectAtConnectorOriginWithPipeRadius(Connector connector)
        {
            try
            {
                List<Connector> conns = GetConnectorsAtPoint(connector.Owner.Document, connector.Origin);
                if (conns.Count == 2)
                {
                    Connector conPipe = null;
                    Connector conAcc = null;
                    foreach (Connector conn in conns)
                    {
                        if (conn.Owner is Pipe)
                        {
                            conPipe = conn;
                        }
                        if (conn.Owner is FamilyInstance)
                        {
                            conAcc = conn;
                        }
                    }
                    if (conPipe != null && conAcc != null)
                    {
                        if (Math.Abs(conPipe.Radius - conAcc.Radius) > 0.001)
                        {
                            conAcc.Radius = conPipe.Radius;
                        }
                        conPipe.ConnectTo(conAcc);
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" ConnectAtConnectorOriginWithPipeRadius(Connector connector)  ", ex);
            }
        }
        /// <summary>
        /// Creates a transition between exactly two connectors at point. When vector is given and
        /// conns[0] faces within 0.1 radian of it, conns[1] is passed first. The
        /// NewTransitionFitting wrapper then still moves a Pipe-owned connector to the front, so
        /// this choice only affects the order when both or neither connector belongs to a pipe.
        /// </summary>
        public static FamilyInstance ConnectAtPointWithTransition(Document _document, XYZ point, XYZ vector = null)
        {
            try
            {
                List<Connector> conns = GetConnectorsAtPoint(_document, point);
                if (conns.Count == 2)
                {
                    if (vector != null && Math.Abs(conns[0].CoordinateSystem.BasisZ.AngleTo(vector)) < 0.1)
                    {
                        return NewTransitionFitting(_document, conns[1], conns[0]);
                    }
                    else
                    {
                        return NewTransitionFitting(_document, conns[0], conns[1]);
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" ConnectAtPointWithTransition(Document _document, XYZ point, XYZ vector = null)  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Applies the same collinear ordering as the other four-connector overload, then compares
        /// the preferred junction type of the first owner's type with preferedJunctionType. On a
        /// match the order stands; otherwise the two pairs trade places so the former third and
        /// fourth lead. Example: collinear pair (c1, c3) with the other pair (c2, c4) becomes (c2,
        /// c4, c1, c3) when the types differ.
        /// </summary>
        public static FamilyInstance NewCrossFitting(Document document, Connector connector1, Connector connector2, Connector connector3, Connector connector4, JunctionType preferedJunctionType)
        {
            try
            {
                Connector connFirst = null;
                Connector connSecond = null;
                Connector connThird = null;
                Connector connFourth = null;
                if (MyGeometry.IsCollinearLocationCurveCurves(connector1.Owner, connector2.Owner))
                {
                    connFirst = connector1;
                    connSecond = connector2;
                    connThird = connector3;
                    connFourth = connector4;

                }
                else if (MyGeometry.IsCollinearLocationCurveCurves(connector1.Owner, connector3.Owner))
                {
                    connFirst = connector1;
                    connSecond = connector3;
                    connThird = connector2;
                    connFourth = connector4;
                }
                else if (MyGeometry.IsCollinearLocationCurveCurves(connector1.Owner, connector4.Owner))
                {
                    connFirst = connector1;
                    connSecond = connector4;
                    connThird = connector2;
                    connFourth = connector3;
                }

                Connector cn1 = null;
                Connector cn2 = null;
                Connector cn3 = null;
                Connector cn4 = null;
                MEPCurveType MepType = connFirst.Owner.GetObjectTypeAsElementType() as MEPCurveType;
                JunctionType emptyCrossType = MEPCurveUtilities.GetPreferredJunctionType(MepType);
                if (emptyCrossType == preferedJunctionType)
                {
                    cn1 = connFirst;
                    cn2 = connSecond;
                    cn3 = connThird;
                    cn4 = connFourth;
                }
                else
                {
                    cn1 = connThird;
                    cn2 = connFourth;
                    cn3 = connFirst;
                    cn4 = connSecond;
                }

                return document.Create.NewCrossFitting(cn1, cn2, cn3, cn4);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" NewCrossFitting(Document document, Connector connector1, Connector connector2, Connector connector3,  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Connects the two connectors at point only when the first of them has no link to another
        /// element apart from piping-system objects, which GetConnectedConnector excludes by type.
        /// Only conns[0] is examined; the state of conns[1] does not matter.
        /// </summary>
        public static void ConnectIfNotConnected(Document document, XYZ point)
        {
            try
            {
                List<Connector> conns = GetConnectorsAtPoint(document, point);
                if (conns != null && conns.Count == 2)
                {
                    List<Connector> conns1 = GetConnectedConnector(conns[0], typeof(PipingSystem));
                    if (conns1 != null && conns1.Count == 0)
                    {
                        ConnectTo(conns[0], conns[1]);
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" ConnectIfNotConnected(Document document, XYZ point)  ", ex);
            }
        }
        /// <summary>
        /// Runs the point check at every connector origin of element. Each end where exactly two
        /// connectors meet and the first one found is free of links gets connected.
        /// </summary>
        public static void ConnectIfNotConnected(Element element)
        {
            try
            {
                Document doc = element.Document;
                List<Connector> conns = GetConnectors(element);
                foreach (Connector c in conns)
                {
                    XYZ origin = GetConnectorOrigin(c);
                    ConnectIfNotConnected(doc, origin);
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" ConnectIfNotConnected(Element element)  ", ex);
            }
        }
    }
}
