/*
 * Computes local pressure drops of pipe and duct fittings along a chain of SystemTreeElement
 * nodes, and sums them into per-node totals. CalculateReturnLine walks the first-child chain. It
 * fills missing velocities, chooses the pipe or duct calculator from _systemTypeEnum, and then
 * calls UpdateTotalLineDrop on the way back out of the recursion, so every child already has its
 * drop. Each calculator derives a coefficient k from the fitting's part type, geometry, connector
 * angles or neighbouring velocities, and writes k·v²/(2g)·9807 (or k·v²/2·density for piping
 * systems) to te.PressureDrop through MyUnit. The duct path also reads _commandData and
 * _applicationServices for geometry, and the velocity search may consult the elementConnectors
 * map.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.MELVOTOR.Revit.UnitUtilities;

namespace Tallenex.Revit.LE.Extentions.MEP.CompleteSystemElementsWalker
{
    public partial class SystemManager
    {
        /// <summary>
        /// The explicit numbers keep each status's integer value fixed even if members are
        /// reordered.
        /// </summary>
        public enum ConnectionStatus
        {
            // No connected elements at all
            Empty = 0,

            // Connected to a fitting that is distributing i.e. one inflow segment with one or more outflow segments
            ConnectedToFittingWithDistribution = 1,

            // Connected to a fitting that it is a merging
            ConnectedToFittingWithRange = 2,

            // Connected to a fitting that just closing without going anywhere
            ConnectedToClosingFitting = 3,

            // This is the ending fitting
            EndingFitting = 4
        }

        #region LineReturnCalculations

        public void CalculateReturnLine(SystemTreeElement te, bool stop)
        {
            // if velocity has no value (not set from GUI)
            // find the nearest real element from the chain and set that velocity
            if ( te.Velocity == 0 )
            {
                // go along the chain, looking for the nearest real element child
                SystemTreeElement actualChild = te;
                // Only the first child is followed at each step. If no element down the chain has
                // a velocity, the leaf's value, possibly 0, is taken.
                while ( actualChild.Velocity == 0 )
                {
                    if ( actualChild.Childs.Count > 0 )
                    {
                        actualChild = actualChild.Childs[0];
                    }
                    else
                    {
                        break;
                    }
                }
                te.Velocity = actualChild.Velocity;
            }

            // A non-zero drop is left as it is, so a value set beforehand is kept. For system
            // types other than Pipes or Ducts the drop is not computed.
            if(te.PressureDrop == 0)
            {
                if ( _systemTypeEnum == SystemTypeEnumeration.SystemType.Pipes )
                {
                    UpdatePressureDrop( te );
                }
                else if ( _systemTypeEnum == SystemTypeEnumeration.SystemType.Ducts )
                {
                    UpdatePressureDropForDuctFitting( te );
                }
            }

            

            if ( te.Childs.Count > 0 )
            {
                // The recursion descends before this node's total is summed, because
                // UpdateTotalLineDrop reads the children's PressureDrop values.
                CalculateReturnLine( te.Childs[0], stop );
            }
            UpdateTotalLineDrop( te, stop );
        }


        /// <summary>
        /// Function UpdateTotalLineDrop for calculate routine
        /// </summary>
        /// <param name="te"></param>
        /// <param name="stop"></param>
        public void UpdateTotalLineDrop( SystemTreeElement te, bool stop )
        {
            SystemTreeElement c;
            // Sums the drops of the descendants along the first-child chain, excluding te itself.
            // For a chain te→A(10)→B(20, has PressureDropB)→C(5), the total is 10 with stop and 35
            // without. A leaf gets 0.
            double sumpd = 0;
    

            // begin from te
            c = te;

            // loop through childs till there's a child
            while ( c.Childs.Count > 0 )
            {
                // update the c from the childs
                c = c.Childs[ 0 ];

                // check if stop is marked and c element has the PressureDropB parameter
                #region StopOnExpansionFitting
                if ( stop )
                {
                    if ( c.Element != null && c.Element.get_Parameter( SystemGlobalParameters.PressureDropB_ParameterName ) != null )
                    {
                        // The element that carries the parameter is itself left out of the sum.
                        break;
                    }
                }
                #endregion

                sumpd = sumpd + c.PressureDrop;
            }

            te.TotalLineDrop = sumpd;
        }


        /// <summary>
        /// Function UpdatePressureDrop for recalculate pressure drop for each element
        /// </summary>
        /// <param name="te"></param>
        public void UpdatePressureDrop( SystemTreeElement te )
        {
            FamilyInstance fi = te.Element as FamilyInstance;

            // Both connectors are required. Elements that are not mechanical-fitting family
            // instances return without touching PressureDrop.
            if ( ( te.ConnectorIn == null ) || ( te.ConnectorOut == null ) )
            {
                return;
            }

            if ( fi != null )
            {
                MechanicalFitting mf = fi.MEPModel as MechanicalFitting;
                PipingSystem pipesys;
                if ( te.ConnectorIn != null )
                {
                    // The cast gives null when the system is not a PipingSystem, and that selects
                    // the gravity-based formula further down.
                    pipesys = te.ConnectorIn.MEPSystem as PipingSystem;
                }
                else
                {
                    pipesys = te.ConnectorOut.MEPSystem as PipingSystem;
                }

                // Part types other than elbow, transition and tee leave k at 0, so a drop of 0 is
                // written.
                double pressureDropKoefficient = 0;

                if ( mf != null )
                {
                    // Calculate fitting elbow
                    if ( mf.PartType == PartType.Elbow )
                    {
                        Parameter radiusParameter = fi.get_Parameter( SystemGlobalParameters.CenterRadius_ParameterName );
                        Parameter diameterParameter = fi.get_Parameter( SystemGlobalParameters.NominalDiameter_ParameterName );
                        if ( radiusParameter != null && diameterParameter != null )
                        {
                            // Ratio of centre radius to nominal diameter, times ten and truncated.
                            // For example, radius 0.5 and diameter 1 give 5, so the coefficient is
                            // 1.
                            int radiusDiutstance = ( int ) ( ( radiusParameter.AsDouble() / diameterParameter.AsDouble() ) * 10 );

                            // The tests run in sequence, so a value of exactly 7 meets both the
                            // first and the second, and the later assignment leaves 0.35.
                            if ( radiusDiutstance <= 7 )
                            {
                                pressureDropKoefficient = 1;
                            }
                            if ( radiusDiutstance >= 7 && radiusDiutstance < 15 )
                            {
                                pressureDropKoefficient = 0.35;
                            }
                            if ( radiusDiutstance >= 15 && radiusDiutstance < 25 )
                            {
                                pressureDropKoefficient = 0.20;
                            }
                            if ( radiusDiutstance >= 25 )
                            {
                                pressureDropKoefficient = 0.15;
                            }
                        }
                        else
                        {
                            pressureDropKoefficient = 0.7;
                        }
                    }

                    // Calculate fitting "Reducer-Ecc"
                    if ( mf.PartType == PartType.Transition )
                    {
                        // The names are swapped relative to the connectors. k is 0.5 when the
                        // outgoing diameter is smaller than the incoming one, and 1 when it is
                        // equal or larger.
                        double elbowIn = GetDiameter( te.ConnectorOut );
                        double elbowOut = GetDiameter( te.ConnectorIn );

                        if ( elbowIn < elbowOut )
                        {
                            pressureDropKoefficient = 0.5;
                        }
                        else
                        {
                            pressureDropKoefficient = 1;
                        }
                    }

                    // Calculate fitting Tee
                    if ( mf.PartType == PartType.Tee )
                    {
                        int inConnectors = 0; 
                        int outConnectors = 0;
                        // Angles are compared as truncated hundredths; for example 1.5708 becomes
                        // 157 and 0.004 becomes 0. Combinations not listed below leave k at 0.
                        int angleIn = (int) (te.ConnectorIn.Angle * 100);
                        int angleOut = (int) (te.ConnectorOut.Angle * 100);
                        Parameter radiusParameter = fi.get_Parameter( SystemGlobalParameters.CenterRadius_ParameterName );
                        Parameter diameterParameter = fi.get_Parameter( SystemGlobalParameters.NominalDiameter_ParameterName );

                        // get connectors of tee fitting
                        foreach ( Connector c in mf.ConnectorManager.Connectors )
                        {
                            // Only piping-domain connectors are counted, so a tee whose connectors
                            // give other counts than 1/2 or 2/1 keeps k at 0.
                            if ( c.Domain == Domain.DomainPiping )
                            {
                                if ( c.Direction == FlowDirectionType.In )
                                {
                                    inConnectors = inConnectors + 1;
                                }
                                if ( c.Direction == FlowDirectionType.Out )
                                {
                                    outConnectors = outConnectors + 1;
                                }
                            }
                        }

                        if ( radiusParameter != null && diameterParameter != null )
                        {
                            if ( inConnectors == 1 && outConnectors == 2 )
                            {
                                if ( angleIn == 0 && angleOut == 157 )
                                {
                                    pressureDropKoefficient = 1.9;
                                }
                                if ( angleIn == 0 && angleOut == 0 )
                                {
                                    pressureDropKoefficient = 0.3;
                                }
                            }
                            else if ( inConnectors == 2 && outConnectors == 1 )
                            {
                                if ( angleIn == 157 && angleOut == 0 )
                                {
                                    pressureDropKoefficient = 0.4;
                                }
                                if ( angleIn == 0 && angleOut == 0 )
                                {
                                    pressureDropKoefficient = 0.2;
                                }
                            }
                        }
                        else
                        {
                            if ( inConnectors == 1 && outConnectors == 2 )
                            {
                                if ( angleIn == 0 && angleOut == 157 )
                                {
                                    pressureDropKoefficient = 1.3;
                                }
                                if ( angleIn == 157 && angleOut == 0 )
                                {
                                    pressureDropKoefficient = 1.5;
                                }
                                if ( angleIn == 0 && angleOut == 0 )
                                {
                                    pressureDropKoefficient = 0.3;
                                }
                            }
                            else if ( inConnectors == 2 && outConnectors == 1 )
                            {
                                if ( angleIn == 0 && angleOut == 157 )
                                {
                                    pressureDropKoefficient = 3;
                                }
                                if ( angleIn == 157 && angleOut == 0 )
                                {
                                    pressureDropKoefficient = 0.9;
                                }
                                if ( angleIn == 0 && angleOut == 0 )
                                {
                                    pressureDropKoefficient = 0.6;
                                }
                            }
                        }
                    }

                    // Read the fluid density pfl of the piping system for the kinetic pressure pfl·ϑ²/2
                    // ϑ - Fluid velocity
                    Parameter gParameter = null;
                    if ( pipesys != null )
                    {
                        gParameter = pipesys.get_Parameter( BuiltInParameter.RBS_PIPE_FLUID_DENSITY_PARAM );
                    }
                    double gValue = 0;
                    if ( gParameter != null && gParameter.StorageType == StorageType.Double )
                    {
                        gValue = gParameter.AsDouble();
                    }
                    try
                    {
                        // If the conversion throws, the density becomes 0, and so does the drop of
                        // a fitting in a piping system.
                        gValue = MyUnit.CovertFromAPI( DisplayUnitType.DUT_KILOGRAMS_PER_CUBIC_METER, gValue );
                    }
                    catch
                    {
                        gValue = 0;
                    }

                    // Calculate "Ptot" the total pressure loss along ∆Ptot, due to friction.
                    // Where Depression = k * ( ϑ² / 2 ) * pfl
                    // shi - local head loss     || koefficient   || water consumption  || density of fluid
                    // shi - pressure drop
                    Double shi = 0;
                    double speed = MyUnit.CovertFromAPI( DisplayUnitType.DUT_METERS_PER_SECOND, te.Velocity );
                    if ( pipesys != null )
                    {
                        // For example, k 0.3, speed 2 m/s and density 1000 give 0.3·4/2·1000 = 600
                        // before conversion.
                        shi = pressureDropKoefficient * Math.Pow( speed, 2 ) / 2 * gValue;
                    }
                    else
                    {
                        // Take g value in meters per second per second
                        var g = 9.8;
                        shi = pressureDropKoefficient * Math.Pow( speed, 2 ) / ( 2 * g ) * 9807;
                    }

                    // Convert pressure drop to API units in Pascals
                    te.PressureDrop = MyUnit.CovertToAPI( shi, DisplayUnitType.DUT_PASCALS );
                }
            }
        }


        /// <summary>
        /// Function UpdatePressureDropForDuctFitting for recalculate pressure drop for ducting elements
        /// </summary>
        /// <param name="te"></param>
        public void UpdatePressureDropForDuctFitting( SystemTreeElement te )
        {
            FamilyInstance fi = te.Element as FamilyInstance;

            // _commandData is required because the elbow calculation builds lines through its
            // application's Create object.
            if ( ( te.ConnectorIn == null ) || ( te.ConnectorOut == null ) || ( _commandData == null ) )
            {
                return;
            }

            if ( fi != null )
            {
                MechanicalFitting mf = fi.MEPModel as MechanicalFitting;

                if ( mf != null )
                {
                    MEPSystem ductSys;
                    if ( te.ConnectorIn != null )
                    {
                        ductSys = te.ConnectorIn.MEPSystem;
                    }
                    else
                    {
                        ductSys = te.ConnectorOut.MEPSystem;
                    }

                    // Take g value in meters per second per second
                    var g = 9.8;

                    // Calculate fitting elbow
                    if ( mf.PartType == PartType.Elbow )
                    {
                        // Each calculator is wrapped so that an exception leaves PressureDrop at
                        // its earlier value, which is 0 when called from CalculateReturnLine.
                        try
                        {
                            CalculatePreasureDropForElbow( te, g );
                        }
                        catch
                        {
                        }
                    }

                    // Calculate fitting "Reducer-Ecc"
                    if ( mf.PartType == PartType.Transition )
                    {
                        try
                        {
                            CalculatePreasureDropForTransition( te, g );
                        }
                        catch
                        {
                        }
                    }

                    // Calculate fitting Tee
                    if ( mf.PartType == PartType.Tee )
                    {
                        try
                        {
                            CalculatePreasureDropForTee( mf, te, te.ConnectorIn, te.ConnectorOut, g );
                        }
                        catch
                        {
                        }

                    }
                }
            }
        }

        private void CalculatePreasureDropForElbow(SystemTreeElement te, double g)
        {
            // Uses the X axes of the two connector coordinate systems to construct the elbow's
            // centre lines.
            XYZ v1 = te.ConnectorIn.CoordinateSystem.BasisX;
            XYZ v2 = te.ConnectorOut.CoordinateSystem.BasisX;
            if ( v1 != null && v2 != null )
            {
                double distanceBetweenOrigins = 5;
                // Points 5 units along +X from the inlet and along −X from the outlet give a bound
                // line through each connector origin. These lines are then made unbound so that
                // they can meet outside the fitting.
                XYZ FromCoordPositiveX = te.ConnectorIn.CoordinateSystem.Origin + distanceBetweenOrigins * v1;
                XYZ ToCoordNegativeX = te.ConnectorOut.CoordinateSystem.Origin + distanceBetweenOrigins * -v2;

                Line lineFirst = MyGeometry.NewLineBound( _commandData.Application.Application.Create, FromCoordPositiveX, te.ConnectorIn.CoordinateSystem.Origin ); // frominpositivex
                Line lineSecond = MyGeometry.NewLineBound( _commandData.Application.Application.Create, ToCoordNegativeX, te.ConnectorOut.CoordinateSystem.Origin ); // tooutnegativex

                lineFirst = MyGeometry.MakeLineUnbound( ref _applicationServices, lineFirst );
                lineSecond = MyGeometry.MakeLineUnbound( ref _applicationServices, lineSecond );

                XYZ intersectionPointCoord = MyGeometry.GetLinesIntersectionPoint( lineFirst, lineSecond );

                double R = 0;
                if ( intersectionPointCoord != null )
                {
                    // R is the distance from the intersection to the inlet origin. It stays 0 when
                    // GetLinesIntersectionPoint returns null.
                    R = intersectionPointCoord.DistanceTo( te.ConnectorIn.CoordinateSystem.Origin );
                }

                double diamConnectIn = GetDiameter( te.ConnectorIn );
                double diamConnectOut = GetDiameter( te.ConnectorOut );

                // For example, R 2 and outlet diameter 1 give r 2 and a0 0.2758/4 = 0.06895. An
                // inlet angle of π/2 keeps that value, and smaller angles scale it down in
                // proportion.
                double r = R / diamConnectOut;
                double a0 = 0.2758 / Math.Pow( r, 2 );
                double pd_curved = a0 * te.ConnectorIn.Angle / ( Math.PI / 2 );
                double speed = MyUnit.CovertFromAPI( DisplayUnitType.DUT_METERS_PER_SECOND, te.Velocity );
                double shi = pd_curved * Math.Pow( speed, 2 ) / ( 2 * g ) * 9807;

                te.PressureDrop = MyUnit.CovertToAPI( shi, DisplayUnitType.DUT_PASCALS );
            }
        }

        private void CalculatePreasureDropForTransition(SystemTreeElement te, double g)
        {
            if ( ( te.ConnectorIn != null ) && ( te.ConnectorOut != null ) )
            {
                int eid = te.Id.IntegerValue;
                double diamConnectIn = GetDiameter( te.ConnectorIn );
                double diamConnectOut = GetDiameter( te.ConnectorOut );
                // alpha stays π/2 unless the radius difference exceeds 0.001. For example,
                // diameters 0.5 and 0.3 over a length of 0.4 give atan(0.1/0.4) ≈ 0.245.
                double alpha = Math.PI / 2;
                double length = te.ConnectorIn.Origin.DistanceTo( te.ConnectorOut.Origin );
                double difference = Math.Abs( diamConnectIn - diamConnectOut ) / 2;
                if ( difference > 0.001 )
                {
                    alpha = Math.Atan( difference / length );
                }

                double kmest = 0d;
                double s1 = 0;
                double s2 = 0;
                // The upstream velocity comes from the nearest ancestor with one, or else from the
                // elements connected to the inlet. The downstream velocity comes from the first
                // child's subtree.
                s1 = GetVelocityFromNearesParent( te );
                if ( s1 < 0.0001 )
                {
                    s1 = GetVelocityFromAnyNearestElementToInConnector( te.ConnectorIn );
                }
                if ( ( te.Childs != null ) && ( te.Childs.Count > 0 ) )
                {
                    s2 = GetVelocityFromNearesChild( te.Childs[ 0 ] );
                }


                // Without both velocities the drop is not set.
                if ( ( s1 > 0 ) && ( s2 > 0 ) )
                {
                    double m = s1 / s2;
                    if ( Math.Abs( alpha - Math.PI / 2 ) < 0.001 )
                    {
                        // For example, s1 2 and s2 1 give m 2, and 0.415·ln 2 − 0.0099 ≈ 0.278.
                        kmest = 0.415 * Math.Log( m ) - 0.0099;
                    }
                    else
                    {
                        kmest = -0.58038182760732 * Math.Pow( Math.Log10( m ), 2 ) + 0.68996565826337 * Math.Log10( m ) - 0.0002862281611 * alpha;
                    }

                    if ( Math.Abs( m - 1 ) < 0.001 )
                    {
                        // Equal velocities override either formula and give k 1.
                        kmest = 1;
                    }

                    double speed = MyUnit.CovertFromAPI( DisplayUnitType.DUT_METERS_PER_SECOND, te.Velocity );
                    double shi = kmest * Math.Pow( speed, 2 ) / ( 2 * g ) * 9807;
                    te.PressureDrop = MyUnit.CovertToAPI( shi, DisplayUnitType.DUT_PASCALS );
                }
            }
        }

        private double GetVelocityFromAnyNearestElementToInConnector(Connector connector)
        {
            double value = 0;
            try
            {
                if ( connector.Owner != null )
                {
                    // Reads the owner's velocity, and falls back from the duct parameter to the
                    // pipe parameter.
                    Parameter param = connector.Owner.get_Parameter( BuiltInParameter.RBS_VELOCITY );
                    if ( param == null )
                    {
                        param = connector.Owner.get_Parameter( BuiltInParameter.RBS_PIPE_VELOCITY_PARAM );
                    }

                    if ( param != null )
                    {
                        value = param.AsDouble();
                    }

                    // Below 0.001 the search moves to connected connectors that belong to other
                    // elements.
                    if ( value < 0.001 && connector.AllRefs != null && connector.AllRefs.Size > 0 )
                    {
                        foreach ( Connector c1 in connector.AllRefs )
                        {
                            if ( c1.Owner != null && c1.Owner.Id.IntegerValue != connector.Owner.Id.IntegerValue )
                            {
                                Connector actualConnector = null;

                                // With an empty or absent elementConnectors map, any connected Out
                                // connector is taken. Otherwise the owner must be in the map and
                                // pass ContainsOrigin and GetConnectorsDirection as OUT.
                                if ( ( elementConnectors == null ) || ( elementConnectors != null && elementConnectors.Count == 0 ) )
                                {
                                    if ( c1.Direction == FlowDirectionType.Out )
                                    {
                                        actualConnector = c1;
                                    }
                                }
                                else
                                {
                                    if ( elementConnectors != null &&
                                        elementConnectors.Count > 0 &&
                                        elementConnectors.ContainsKey( c1.Owner.Id.IntegerValue ) &&
                                        ContainsOrigin( c1, elementConnectors[ c1.Owner.Id.IntegerValue ] ) &&
                                        GetConnectorsDirection( c1, elementConnectors[ c1.Owner.Id.IntegerValue ] ) == SystemTypeEnumeration.ConnectorFlowDirection.OUT )
                                    {
                                        actualConnector = c1;
                                    }

                                }
                                if ( actualConnector != null )
                                {
                                    // The recursion starts from each of the neighbour's connectors, so
                                    // its owner becomes the element whose parameters are read next.
                                    foreach ( Connector c2 in c1.ConnectorManager.Connectors )
                                    {
                                        value = GetVelocityFromAnyNearestElementToInConnector( c2 );
                                        if ( value > 0.001 )
                                        {
                                            // The first velocity above 0.001 found in the
                                            // connector order ends the search.
                                            return value;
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
            // Any exception during the search ends it, and the value read so far, possibly 0, is
            // returned.
            return value;
        }

        /// <summary>
        /// Pairs an element id with a section's summed drop.
        /// </summary>
        private class GetSectionResult
        {
            public ElementId lastId;
            public double sectionDrop;
            public GetSectionResult(ElementId lastId, double sectionDrop)
            {
                this.lastId = lastId;
                this.sectionDrop = sectionDrop;
            }
        }

        /// <summary>
        /// Climbs the Parent links and returns the first positive velocity, or 0 at the root.
        /// </summary>
        private double GetVelocityFromNearesParent(SystemTreeElement te)
        {
            double velocity = 0;
            if ( te.Velocity > 0 )
            {
                return te.Velocity;
            }
            else
            {
                if ( te != null && te.Parent != null )
                {
                    velocity = GetVelocityFromNearesParent( te.Parent );
                }
            }

            return velocity;
        }

        /// <summary>
        /// Searches the subtree depth-first in child order, unlike the single parent chain, and
        /// returns the first positive velocity, or 0.
        /// </summary>
        private double GetVelocityFromNearesChild( SystemTreeElement te )
        {
            double velocity = 0;
            if ( te.Velocity > 0 )
            {
                return te.Velocity;
            }
            else
            {
                if ( te != null && te.Childs != null && te.Childs.Count > 0 )
                {
                    foreach ( SystemTreeElement temp in te.Childs )
                    {
                        velocity = GetVelocityFromNearesChild( temp );
                        if ( velocity > 0 )
                        {
                            break;
                        }
                    }
                }
            }
            return velocity;
        }

        private void CalculatePreasureDropForTee(MechanicalFitting mf, SystemTreeElement te, Connector inC, Connector outC, double g)
        {
            int inConnectors = 0;
            int outConnectors = 0;
            int angleIn = ( int ) ( te.ConnectorIn.Angle * 100 );
            int angleOut = ( int ) ( te.ConnectorOut.Angle * 100 );

            // get connectors of tee fitting
            foreach ( Connector c in mf.ConnectorManager.Connectors )
            {
                // Both piping and HVAC connectors are counted here.
                if ( c.Domain == Domain.DomainPiping || c.Domain == Domain.DomainHvac )
                {
                    if ( c.Direction == FlowDirectionType.In )
                    {
                        inConnectors = inConnectors + 1;
                    }
                    if ( c.Direction == FlowDirectionType.Out )
                    {
                        outConnectors = outConnectors + 1;
                    }
                }
            }

            // k is 1 for a 1-in/2-out or a 2-in/1-out tee, and 0 otherwise.
            double pd = 0;
            if ( inConnectors == 1 && outConnectors == 2 )
            {
                pd = 1;
            }
            else if ( inConnectors == 2 && outConnectors == 1 )
            {
                pd = 1;
            }
            // te.Velocity is converted in the same way as in the other calculators.
            double speed = MyUnit.CovertFromAPI( DisplayUnitType.DUT_METERS_PER_SECOND, te.Velocity );
            // For example, k 1, speed 5 m/s and g 9.8 give 25/19.6·9807 ≈ 12509 before conversion.
            te.PressureDrop = MyUnit.CovertToAPI( pd * Math.Pow( speed, 2 ) / ( 2 * g ) * 9807, DisplayUnitType.DUT_PASCALS );
        }

        #endregion
    }
}
