/*
 * Breaks and restores joins between Revit walls by moving the ends of their location lines and
 * storing what was changed on each wall. Batch commands first gather the end-to-end and T
 * connections of the selected walls through WallConnections, then handle each connection. For an
 * end-to-end pair, Revit's automatic join is disallowed, one wall is pulled back from its
 * partner's near side face by a gap and the other is extended to the partner's far face. For a T,
 * only the joining wall is pulled back. Each change is saved as a WallEnds record through
 * WallJoinsPersistance, and those records later drive restoring, reversing and gap changes.
 * Per-type settings, loaded once from an XML file, decide whether a wall may be unjoined and can
 * override the gap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Tallenex.Revit.LorroZo.BID.WallJoins.AutoClick;
using Tallenex.Revit.LorroZo.BID.WallJoins.Configuration;
using Tallenex.Revit.LorroZo.BID.WallJoins.Enums;
using Tallenex.Revit.LorroZo.Common;
using Tallenex.Revit.LorroZo.Common.Controls.Modify2MenuCommands;
using Tallenex.Revit.LorroZo.Utilities; 

namespace Tallenex.Revit.LorroZo.BID.WallJoins
{
    /// <summary>
    /// An instance keeps its type configuration for its whole life, but the batch Disallow path
    /// overwrites the command data, selection and flag fields on every call, so a second batch call
    /// replaces the state left by the first.
    /// </summary>
    public class WallJoinsManager
    {
        private const short _defaultGapDistanceToUndefinedInFeets = 0;
        /// <summary>
        /// Set by the constructor and replaced by each batch Disallow call; every geometry method
        /// builds new lines through its Application.Create, and TryToDo and the reverse and
        /// gap-change paths pass it on.
        /// </summary>
        private ExternalCommandData _commandData;
        /// <summary>
        /// Null until DisallowWallJoinsToSelected runs; ProceedEndToEndJT reads it to decide which
        /// wall of a pair with no matching end is shortened.
        /// </summary>
        private List<Wall> _selectedWalls;
        /// <summary>
        /// Never null after construction: a failed or empty load falls back to a new
        /// WallTypesXmlInformation.
        /// </summary>
        private WallTypesXmlInformation _wallTypesConfig;
        private Wall _userClickedWall;
        /// <summary>
        /// Read by ProceedTJT instead of a parameter, so it reflects the flag of the latest
        /// DisallowWallJoinsToSelected call.
        /// </summary>
        private bool _useTypeConfig;

        /// <summary>
        /// File name handed to ApplicationData.DeserializeXml; as a static field, a new value
        /// affects only managers constructed after the change.
        /// </summary>
        public static string wallTypesXmlFileName = "WallTypesJoinsConfiguration.xml";

        /// <summary>
        /// The type configuration is read here once, so edits to the XML file take effect only for
        /// a manager created afterwards.
        /// </summary>
        public WallJoinsManager(ExternalCommandData commandData)
        {
            _commandData = commandData;
            InitalizeTypeConfig();
        }

        private void InitalizeTypeConfig()
        {
            try
            {
                // Any exception from reading or deserializing is swallowed, and a result of
                // another type becomes null through the as cast; both cases reach the default
                // below.
                _wallTypesConfig = ApplicationData.DeserializeXml(typeof (Configuration.WallTypesXmlInformation), wallTypesXmlFileName) as WallTypesXmlInformation;
            }
            catch
            {
                
            }
            if (_wallTypesConfig == null)
            {
                _wallTypesConfig = new WallTypesXmlInformation();
            }
        }

        /// <summary>
        /// Undoes earlier unjoins from the record stored on each wall. Walls without a record are
        /// skipped, and each end is restored in its own try, so a failure at the start still lets
        /// the End side be restored.
        /// </summary>
        public void AllowWallJoinsToSelectedFormConfig(List<Wall> selectedWalls, ExternalCommandData commandData)
        {
            foreach (var item in selectedWalls)
            {
                WallEnds wallJoins = WallJoinsPersistance.GetWallJoinInformation(item);
                if (wallJoins != null)
                {
                    try
                    {
                        // The indexer lookup acts as a presence check: if it throws for this end,
                        // ResoreToOriginalState is skipped through the catch.
                        var x = wallJoins.wallEnds[WallEndType.Start];
                        wallJoins.ResoreToOriginalState(WallEndType.Start, commandData, item);
                    }
                    catch (Exception)
                    {
                        
                    }
                    try
                    {
                        var x = wallJoins.wallEnds[WallEndType.End];
                        wallJoins.ResoreToOriginalState(WallEndType.End, commandData, item);
                    }
                    catch (Exception)
                    {
                        
                    }
                }
            }
        }

        /// <summary>
        /// Uses the global gap and shortening type with type-based gaps off; unjoin permission is
        /// still checked per wall type further down.
        /// </summary>
        public void DisallowWallJoinsToSelectedFormConfig(List<Wall> selectedWalls, ExternalCommandData commandData)
        {
            var configuration = WallJoinsConfiguration.GetConfiguration();

            DisallowWallJoinsToSelected(selectedWalls, commandData, configuration.GapDistanceInFeet, configuration.ShorteringType, false);
        }

        /// <summary>
        /// Same as the previous method but with useTypeConfig set, so the type of each shortened
        /// wall may replace the global gap.
        /// </summary>
        public void DisallowWallJoinsToSelectedFormTypesConfig(List<Wall> selectedWalls, ExternalCommandData commandData)
        {
            var configuration = WallJoinsConfiguration.GetConfiguration();

            DisallowWallJoinsToSelected(selectedWalls, commandData, configuration.GapDistanceInFeet, configuration.ShorteringType, true);
        }

        /// <summary>
        /// Works in two passes. Every selected wall is searched for connections first, and only
        /// then are the connections processed. This way all of them are found in the model before
        /// any location line is moved.
        /// </summary>
        private void DisallowWallJoinsToSelected(List<Wall> selectedWalls, ExternalCommandData commandData, double gapDistanceInFeet, WallShorteningType shorteningType, bool useTypeConfig = false)
        {
            _commandData = commandData;
            _selectedWalls = selectedWalls;
            // These fields carry state into ProceedEndToEndJT and ProceedTJT and have to be set
            // before the second loop runs.
            _useTypeConfig = useTypeConfig;
            List<WallsToConnectJoin> wallConnections = new List<WallsToConnectJoin>();

            foreach (var item in selectedWalls)
            {
                // Only the three end-based shortening types add connections, with AtBothEnds also
                // given the whole selection; any other value leaves the list empty and leads to
                // the fallback at the end.
                switch (shorteningType)
                {
                    case WallShorteningType.AtStartPoint:
                        WallConnections.InvestigateWallsConnectionsOneEnd(ref wallConnections, item, WallEndType.Start);
                        break;
                    case WallShorteningType.AtEndPoint:
                        WallConnections.InvestigateWallsConnectionsOneEnd(ref wallConnections, item, WallEndType.End);
                        break;
                    case WallShorteningType.AtBothEnds:
                        WallConnections.InvestigateWallsConnections22(ref wallConnections, item, selectedWalls);
                        break;
                }
            }
            foreach (var item in wallConnections)
            {
                // A failing connection is skipped so the rest of the batch still runs; whatever it
                // changed before throwing is not undone here.
                try
                {
                    switch (item.connectionType)
                    {
                        case WallConnectionType.EndToEnd:
                            ProceedEndToEndJT(item, gapDistanceInFeet, shorteningType, useTypeConfig);
                            break;
                        case WallConnectionType.TType:
                            ProceedTJT(item, gapDistanceInFeet);
                            break;
                        default:
                            break;
                    }
                }
                catch
                {

                }
            }
            // With no connections found, joins are disallowed on every selected wall without
            // moving any geometry or writing records.
            if (wallConnections.Count == 0)
            {
                WallUtilities.DisallowWallJoinsToWalls(selectedWalls);

            }
        }

        /// <summary>
        /// Handles two walls meeting end to end. One wall is shortened to leave a gap and the other
        /// is lengthened across its partner. Each changed end is recorded on its own wall for later
        /// restore or reverse.
        /// </summary>
        private void ProceedEndToEndJT(WallsToConnectJoin wtc, double gapDistanceInFeet, WallShorteningType shorteningType, bool useTypeConfig = false)
        {

            bool unjoinIsAllowedWall0 = IsUnjoinAllowedFromTypesConfig(wtc.Wall0);
            bool unjoinIsAllowedWall1 = IsUnjoinAllowedFromTypesConfig(wtc.Wall1);

            // The pair is handled if either wall's type permits unjoining, but only permitted
            // walls are unjoined, moved or recorded.
            if (unjoinIsAllowedWall0 == false && unjoinIsAllowedWall1 == false)
            {
                return;//pass - ignore this connection
            }
            // Joins are disallowed before any end is moved, whereas ProceedEndToEndJT_OneEnd does
            // it after moving.
            if (unjoinIsAllowedWall0)
                WallUtilities.DisallowWallJoinAtEnd(wtc.Wall0, wtc.Wall0EndType);
            if (unjoinIsAllowedWall1)
                WallUtilities.DisallowWallJoinAtEnd(wtc.Wall1, wtc.Wall1EndType);

            // Existing records are loaded so the new end information is added to them; a wall
            // without one gets a fresh WallEnds.
            var wj0 = WallJoinsPersistance.GetWallJoinInformation(wtc.Wall0);
            var wj1 = WallJoinsPersistance.GetWallJoinInformation(wtc.Wall1);

            if (wj0 == null)
            {
                wj0 = new WallEnds(wtc.Wall0);
            }
            if (wj1 == null)
            {
                wj1 = new WallEnds(wtc.Wall1);
            }

            WallEndInformation wei0 = null;
            WallEndInformation wei1 = null;
            // Each wall's end index is compared with the integer value of shorteningType, and the
            // wall whose end matches is shortened while its partner is lengthened. Wall0 is tested
            // first, so if both match only Wall0 is shortened.
            if ((int)wtc.Wall0EndType == (int)shorteningType)//shorten the wall0
            {
                if (useTypeConfig)
                {
                    gapDistanceInFeet = GetGapDistanceFromTypesConfig(wtc.Wall0, gapDistanceInFeet);
                }
                if (unjoinIsAllowedWall0)
                {
                    // The end point is read before MakeWallShorter moves it, so the record keeps
                    // the original position; the shortened end gets flags true/false, the
                    // lengthened partner false/true.
                    wei0 = new WallEndInformation(wtc.Wall0.GetLocationCurveCurve().GetEndPoint((int)wtc.Wall0EndType), wtc.Wall0EndType, true, false, gapDistanceInFeet);
                    MakeWallShorter(_commandData, wtc.Wall0, wtc.Wall1, (int)wtc.Wall0EndType, gapDistanceInFeet, WallShorteningType.AtStartPoint);
                }

                if (unjoinIsAllowedWall1)
                {
                    wei1 = new WallEndInformation(wtc.Wall1.GetLocationCurveCurve().GetEndPoint((int)wtc.Wall1EndType), wtc.Wall1EndType, false, true, gapDistanceInFeet);
                    // The lengthened wall gets no gap: its end goes to the far side face of the
                    // shortened wall.
                    MakeWallLonger(_commandData, wtc.Wall1, wtc.Wall0, (int)wtc.Wall1EndType);
                }
            }
            else if ((int)wtc.Wall1EndType == (int)shorteningType)//shorten the wall1
            {
                if (useTypeConfig)
                {
                    gapDistanceInFeet = GetGapDistanceFromTypesConfig(wtc.Wall1, gapDistanceInFeet);
                }
                if (unjoinIsAllowedWall1)
                {
                    wei1 = new WallEndInformation(wtc.Wall1.GetLocationCurveCurve().GetEndPoint((int)wtc.Wall1EndType), wtc.Wall1EndType, true, false, gapDistanceInFeet);
                    MakeWallShorter(_commandData, wtc.Wall1, wtc.Wall0, (int)wtc.Wall1EndType, gapDistanceInFeet, WallShorteningType.AtStartPoint);
                }
                if (unjoinIsAllowedWall0)
                {
                    wei0 = new WallEndInformation(wtc.Wall0.GetLocationCurveCurve().GetEndPoint((int)wtc.Wall0EndType), wtc.Wall0EndType, false, true, gapDistanceInFeet);
                    MakeWallLonger(_commandData, wtc.Wall0, wtc.Wall1, (int)wtc.Wall0EndType);

                }
            }
            else
            {
                // Neither end matches the shortening type, so the selection decides: a wall listed
                // exactly once in _selectedWalls is shortened, and any other wall (unselected, or
                // listed twice) is lengthened and recorded with gap 0.
                double configuredGapDistanceInFeet = gapDistanceInFeet;
                bool avaibleAtThisTime0 = _selectedWalls.FindAll(x => x.Id == wtc.Wall0.Id).Count == 1;
                bool avaibleAtThisTime1 = _selectedWalls.FindAll(x => x.Id == wtc.Wall1.Id).Count == 1;

                // When both walls are selected, both are shortened against each other's faces,
                // each with its own type gap if enabled.
                if (avaibleAtThisTime0)
                {
                    if (useTypeConfig)
                    {
                        gapDistanceInFeet = GetGapDistanceFromTypesConfig(wtc.Wall0, gapDistanceInFeet);
                    }
                    if (unjoinIsAllowedWall0)
                    {
                        wei0 = new WallEndInformation(wtc.Wall0.GetLocationCurveCurve().GetEndPoint((int)wtc.Wall0EndType), wtc.Wall0EndType, true, false, gapDistanceInFeet);
                        MakeWallShorter(_commandData, wtc.Wall0, wtc.Wall1, (int)wtc.Wall0EndType, gapDistanceInFeet, WallShorteningType.AtStartPoint);
                    }
                }
                else
                {
                    if (unjoinIsAllowedWall0)
                    {
                        // A lengthened end is recorded with gap 0 regardless of the configured
                        // gap.
                        wei0 = new WallEndInformation(wtc.Wall0.GetLocationCurveCurve().GetEndPoint((int)wtc.Wall0EndType), wtc.Wall0EndType, false, true, 0);
                        MakeWallLonger(_commandData, wtc.Wall0, wtc.Wall1, (int)wtc.Wall0EndType);
                    }
                }

                if (avaibleAtThisTime1)
                {
                    if (useTypeConfig)
                    {
                        // The configured gap, not wall0's type result, is the default passed here
                        // for wall1.
                        gapDistanceInFeet = GetGapDistanceFromTypesConfig(wtc.Wall1, configuredGapDistanceInFeet);
                    }

                    if (unjoinIsAllowedWall1)
                    {
                        wei1 = new WallEndInformation(wtc.Wall1.GetLocationCurveCurve().GetEndPoint((int)wtc.Wall1EndType), wtc.Wall1EndType, true, false, gapDistanceInFeet);
                        MakeWallShorter(_commandData, wtc.Wall1, wtc.Wall0, (int)wtc.Wall1EndType, gapDistanceInFeet, WallShorteningType.AtStartPoint);
                    }
                }
                else
                {
                    if (unjoinIsAllowedWall1)
                    {
                        wei1 = new WallEndInformation(wtc.Wall1.GetLocationCurveCurve().GetEndPoint((int)wtc.Wall1EndType), wtc.Wall1EndType, false, true, 0);
                        MakeWallLonger(_commandData, wtc.Wall1, wtc.Wall0, (int)wtc.Wall1EndType);
                    }
                }
            }

            // Each record is linked to the partner's id and end type, added to the wall's WallEnds
            // and written back on that wall.
            if (wei0 != null)
            {
                wei0.AddJoiningWall(new IdWallEndType(wtc.Wall1.Id, wtc.Wall1EndType));
                wj0.AddWallEndInformation(wei0);
                WallJoinsPersistance.SetWallJoinInformation(wtc.Wall0, wj0);
            }

            if (wei1 != null)
            {
                wei1.AddJoiningWall(new IdWallEndType(wtc.Wall0.Id, wtc.Wall0EndType));
                wj1.AddWallEndInformation(wei1);
                WallJoinsPersistance.SetWallJoinInformation(wtc.Wall1, wj1);
            }
        }

        /// <summary>
        /// Returns the type-specific gap, or the given default unchanged when the lookup throws;
        /// what is returned for a type without a setting depends on WallTypesXmlInformation.
        /// </summary>
        private double GetGapDistanceFromTypesConfig(Wall wall, double defaultGapDistanceInFeet)
        {
            try
            {
                defaultGapDistanceInFeet = _wallTypesConfig.GetGapDistanceForType(wall, defaultGapDistanceInFeet);
            }
            catch
            {
                //pass
            }
            return defaultGapDistanceInFeet;
        }

        /// <summary>
        /// No catch here, unlike the gap lookup, so an exception from the type configuration
        /// reaches the caller.
        /// </summary>
        private bool IsUnjoinAllowedFromTypesConfig(Wall wall)
        {
            return _wallTypesConfig.GetIfUnjoinIsAllowed(wall);
        }

        /// <summary>
        /// Handles a T connection. Only TTypeJoiner, whose end meets the side of TTypeJoinsTo, is
        /// moved: it is pulled back from the nearer side face by the gap. The wall it meets keeps
        /// its geometry.
        /// </summary>
        private void ProceedTJT(WallsToConnectJoin wtc, double gapDistanceInFeet)
        {
            // Reads the field set by DisallowWallJoinsToSelected rather than a parameter, and
            // looks up the gap before checking whether unjoining is allowed.
            if (_useTypeConfig)
                gapDistanceInFeet = GetGapDistanceFromTypesConfig(wtc.TTypeJoiner, gapDistanceInFeet);

            bool unjoinIsAllowed = IsUnjoinAllowedFromTypesConfig(wtc.TTypeJoiner);
            if (unjoinIsAllowed == false)
            {
                return;
            }


            // Joins are disallowed at both connection ends before the joiner's line is rebuilt.
            DissableWallJoinsAtEnds(wtc);
            var locationCurve = wtc.TTypeJoiner.GetLocationCurve();

            Plane planeTo1, planeTo2;
            WallUtilities.GetWallSideFacesPlanes(wtc.TTypeJoinsTo, out planeTo1, out planeTo2);

            // Intersects the line through the joiner's end, along its direction, with each
            // side-face plane of the wall it meets; the second point, 100 feet along, only fixes
            // the line's direction.
            var p1 = MyGeometry.LinePlaneIntersection(planeTo1.Normal, planeTo1.Origin, locationCurve.Curve.GetEndPoint((int)wtc.Wall0EndType), locationCurve.Curve.GetEndPoint((int)wtc.Wall0EndType) + (locationCurve.Curve as Line).Direction * 100);
            var p2 = MyGeometry.LinePlaneIntersection(planeTo2.Normal, planeTo2.Origin, locationCurve.Curve.GetEndPoint((int)wtc.Wall0EndType), locationCurve.Curve.GetEndPoint((int)wtc.Wall0EndType) + (locationCurve.Curve as Line).Direction * 100);

            var wj0 = WallJoinsPersistance.GetWallJoinInformation(wtc.Wall0);
            var wj1 = WallJoinsPersistance.GetWallJoinInformation(wtc.Wall1);

            if (wj0 == null)
            {
                wj0 = new WallEnds(wtc.Wall0);
            }
            if (wj1 == null)
            {
                wj1 = new WallEnds(wtc.Wall1);
            }

            WallEndInformation wei;
            WallEndInformation wei2;
            XYZ newEnd;
            // Same choice as MakeWallShorter: the face nearer the joiner's opposite end is the
            // near face, and the new end is moved from it back along the wall by the gap.
            if ((int)wtc.Wall0EndType == 0)
            {
                var l1 = p1.DistanceTo(locationCurve.Curve.GetEndPoint(1));
                var l2 = p2.DistanceTo(locationCurve.Curve.GetEndPoint(1));
                if (l2 > l1)
                {
                    newEnd = p1;
                    newEnd += (locationCurve.Curve as Line).Direction * gapDistanceInFeet;
                }
                else
                {
                    newEnd = p2;
                    newEnd += (locationCurve.Curve as Line).Direction * gapDistanceInFeet;
                }
                wei = new WallEndInformation(locationCurve.Curve.GetEndPoint((int)wtc.Wall0EndType), wtc.Wall0EndType, true, false, gapDistanceInFeet);
                // The wall met by the T is not moved, so its record carries no point, both flags
                // false and -1 in the gap slot.
                wei2 = new WallEndInformation(null, wtc.Wall1EndType, false, false, -1);


                // Assigning a new bound line to LocationCurve.Curve moves the wall, which Revit
                // only accepts inside an open transaction.
                locationCurve.Curve = MyGeometry.NewLineBound(_commandData.Application.Application.Create, newEnd, locationCurve.Curve.GetEndPoint(1));
            }
            else
            {
                // End 1 case: distances are measured to endpoint 0, and the reversed direction
                // pulls the new end back toward endpoint 0.
                var l1 = p1.DistanceTo(locationCurve.Curve.GetEndPoint(0));
                var l2 = p2.DistanceTo(locationCurve.Curve.GetEndPoint(0));
                if (l2 > l1)
                {
                    newEnd = p1;
                    newEnd += (locationCurve.Curve as Line).Direction.Negate() * gapDistanceInFeet;
                }
                else
                {
                    newEnd = p2;
                    newEnd += (locationCurve.Curve as Line).Direction.Negate() * gapDistanceInFeet;
                }
                wei = new WallEndInformation(locationCurve.Curve.GetEndPoint((int)wtc.Wall0EndType), wtc.Wall0EndType, true, false, gapDistanceInFeet);
                wei2 = new WallEndInformation(null, wtc.Wall1EndType, false, false, -1);

                locationCurve.Curve = MyGeometry.NewLineBound(_commandData.Application.Application.Create, locationCurve.Curve.GetEndPoint(0), newEnd);
            }

            // Each record names the other wall and end; they are saved on the joiner and on the
            // wall it meets.
            wei.AddJoiningWall(new IdWallEndType(wtc.Wall1.Id, wtc.Wall1EndType));
            wei2.AddJoiningWall(new IdWallEndType(wtc.Wall0.Id, wtc.Wall0EndType));
            wj0.AddWallEndInformation(wei);
            wj1.AddWallEndInformation(wei2);

            WallJoinsPersistance.SetWallJoinInformation(wtc.TTypeJoiner, wj0);
            WallJoinsPersistance.SetWallJoinInformation(wtc.TTypeJoinsTo, wj1);
        }

        /// <summary>
        /// Calls Revit's WallUtils with the 0/1 end index; an end is skipped when IsWallEndValid
        /// rejects its type.
        /// </summary>
        private static void DissableWallJoinsAtEnds(WallsToConnectJoin wtc)
        {
            if (WallUtilities.IsWallEndValid(wtc.Wall0EndType))
                WallUtils.DisallowWallJoinAtEnd(wtc.Wall0, (int)wtc.Wall0EndType);
            if (WallUtilities.IsWallEndValid(wtc.Wall1EndType))
                WallUtils.DisallowWallJoinAtEnd(wtc.Wall1, (int)wtc.Wall1EndType);
        }

        /// <summary>
        /// Counterpart of DissableWallJoinsAtEnds, re-allowing joins with the same end check.
        /// </summary>
        private static void EnableWallJoinsAtEnds(WallsToConnectJoin wtc)
        {
            if (WallUtilities.IsWallEndValid(wtc.Wall0EndType))
                WallUtils.AllowWallJoinAtEnd(wtc.Wall0, (int)wtc.Wall0EndType);
            if (WallUtilities.IsWallEndValid(wtc.Wall1EndType))
                WallUtils.AllowWallJoinAtEnd(wtc.Wall1, (int)wtc.Wall1EndType);
        }

        /// <summary>
        /// Make wall shorter so they are not joined
        /// </summary>
        private void MakeWallShorter(ExternalCommandData commandData, Wall wallToMakeShorter, Wall wallToMakeShoerterFrom, int wallToMakeShorterEnd, double gabDistanceInFeet = 0, WallShorteningType shorteningType = WallShorteningType.AtStartPoint)
        {
            // Only straight walls are handled: for a location curve that is not a Line, the as
            // cast yields null and the Direction access throws, which the callers' catch blocks
            // absorb.
            LocationCurve locationCurve0 = wallToMakeShorter.GetLocationCurve();

            Plane planeTo1, planeTo2;
            // The two side faces of the other wall are the candidate planes where the new end can
            // stop.
            WallUtilities.GetWallSideFacesPlanes(wallToMakeShoerterFrom, out planeTo1, out planeTo2);

            var p1 = MyGeometry.LinePlaneIntersection(planeTo1.Normal, planeTo1.Origin, locationCurve0.Curve.GetEndPoint(wallToMakeShorterEnd), locationCurve0.Curve.GetEndPoint(wallToMakeShorterEnd) + (locationCurve0.Curve as Line).Direction * 100);
            var p2 = MyGeometry.LinePlaneIntersection(planeTo2.Normal, planeTo2.Origin, locationCurve0.Curve.GetEndPoint(wallToMakeShorterEnd), locationCurve0.Curve.GetEndPoint(wallToMakeShorterEnd) + (locationCurve0.Curve as Line).Direction * 100);

            XYZ newEnd;
            // Callers here always pass AtStartPoint, so this compares the end index with that
            // value's integer; when equal, endpoint 0 is replaced, otherwise endpoint 1.
            if (wallToMakeShorterEnd == (int)shorteningType)
            {
                var l1 = p1.DistanceTo(locationCurve0.Curve.GetEndPoint(1));
                var l2 = p2.DistanceTo(locationCurve0.Curve.GetEndPoint(1));
                // Example: wall from (0,0,0) to (10,0,0), p1 at x = -0.25, p2 at x = 0.25, gap
                // 0.1. Distances to endpoint 1 are 10.25 and 9.75, so p2 wins. Direction (1,0,0)
                // times 0.1 moves the new start to (0.35,0,0).
                if (l2 > l1)
                {
                    newEnd = p1;
                    newEnd += (locationCurve0.Curve as Line).Direction * gabDistanceInFeet;
                }
                else
                {
                    newEnd = p2;
                    newEnd += (locationCurve0.Curve as Line).Direction * gabDistanceInFeet;
                }

                locationCurve0.Curve = MyGeometry.NewLineBound(commandData.Application.Application.Create, newEnd, locationCurve0.Curve.GetEndPoint(1));
            }
            else
            {
                // Example: end 1 at (10,0,0), faces at x = 9.75 and 10.25, gap 0.1. Distances to
                // endpoint 0 are 9.75 and 10.25, so x = 9.75 wins. The negated direction moves the
                // new end to (9.65,0,0).
                var l1 = p1.DistanceTo(locationCurve0.Curve.GetEndPoint(0));
                var l2 = p2.DistanceTo(locationCurve0.Curve.GetEndPoint(0));
                if (l2 > l1)
                {
                    newEnd = p1;
                    newEnd += (locationCurve0.Curve as Line).Direction.Negate() * gabDistanceInFeet;
                }
                else
                {
                    newEnd = p2;
                    newEnd += (locationCurve0.Curve as Line).Direction.Negate() * gabDistanceInFeet;
                }

                locationCurve0.Curve = MyGeometry.NewLineBound(commandData.Application.Application.Create, locationCurve0.Curve.GetEndPoint(0), newEnd);
            }
        }

        /// <summary>
        /// Make wall longer up to the farther side face of the other wall
        /// </summary>
        private void MakeWallLonger(ExternalCommandData commandData, Wall wallToMakeLonger, Wall wallToMakeLongerFrom, int wallToMakeLongerEnd, double gabDistanceInFeet = 0)
        {
            // Uses the same two intersections as MakeWallShorter, but the comparison is inverted,
            // so the intersection farther from the wall's opposite end is taken and no gap is
            // added.
            LocationCurve locationCurve1 = wallToMakeLonger.GetLocationCurve();

            Plane planeTo1, planeTo2;
            WallUtilities.GetWallSideFacesPlanes(wallToMakeLongerFrom, out planeTo1, out planeTo2);

            var p1 = MyGeometry.LinePlaneIntersection(planeTo1.Normal, planeTo1.Origin, locationCurve1.Curve.GetEndPoint(wallToMakeLongerEnd), locationCurve1.Curve.GetEndPoint(wallToMakeLongerEnd) + (locationCurve1.Curve as Line).Direction * 100);
            var p2 = MyGeometry.LinePlaneIntersection(planeTo2.Normal, planeTo2.Origin, locationCurve1.Curve.GetEndPoint(wallToMakeLongerEnd), locationCurve1.Curve.GetEndPoint(wallToMakeLongerEnd) + (locationCurve1.Curve as Line).Direction * 100);

            XYZ newEnd;

            if (wallToMakeLongerEnd == 0)
            {
                var l1 = p1.DistanceTo(locationCurve1.Curve.GetEndPoint(1));
                var l2 = p2.DistanceTo(locationCurve1.Curve.GetEndPoint(1));
                // Example: wall from (0,0,0) to (10,0,0), p1 at x = -0.25, p2 at x = 0.25.
                // Distances to endpoint 1 are 10.25 and 9.75, so l2 < l1 and p1 is taken. The new
                // start becomes (-0.25,0,0), past the partner's centre.
                if (l2 < l1)
                {
                    newEnd = p1;
                }
                else
                {
                    newEnd = p2;
                }
                locationCurve1.Curve = MyGeometry.NewLineBound(commandData.Application.Application.Create, newEnd, locationCurve1.Curve.GetEndPoint(1));
            }
            else
            {
                var l1 = p1.DistanceTo(locationCurve1.Curve.GetEndPoint(0));
                var l2 = p2.DistanceTo(locationCurve1.Curve.GetEndPoint(0));
                // End 1 case mirrors the above, measuring to endpoint 0 and replacing endpoint 1.
                if (l2 < l1)
                {
                    newEnd = p1;
                }
                else
                {
                    newEnd = p2;
                }
                locationCurve1.Curve = MyGeometry.NewLineBound(commandData.Application.Application.Create, locationCurve1.Curve.GetEndPoint(0), newEnd);
            }
        }

        /// <summary>
        /// Re-allows Revit joins at both ends of each wall without touching geometry or stored
        /// records; a wall that throws is skipped and the loop goes on.
        /// </summary>
        public void AllowWallJoinsOnlyIntersections(List<Wall> walls)
        {
            foreach (var item in walls)
            {
                try
                {
                    WallUtils.AllowWallJoinAtEnd(item, 0);
                    WallUtils.AllowWallJoinAtEnd(item, 1);
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Each click command starts a new AutoJoinUnjoinManager over the selection and returns
        /// once its start method returns.
        /// </summary>
        public void ClickJoinsLenthen(List<Wall> selectedWalls, ExternalCommandData commandData)
        {
            var manager = new AutoJoinUnjoinManager(commandData, selectedWalls);
            manager.StartLengthen();
        }

        public void ClickJoinsShorten(List<Wall> selectedWalls, ExternalCommandData commandData)
        {
            var manager = new AutoJoinUnjoinManager(commandData, selectedWalls);
            manager.StartShorten();
        }

        public void ClickJoinsReverse(List<Wall> selectedWalls, ExternalCommandData commandData)
        {
            var manager = new AutoJoinUnjoinManager(commandData, selectedWalls);
            manager.StartReverse();
        }

        /// <summary>
        /// Shortens at one clicked end inside its own transaction, which is committed even if the
        /// work throws.
        /// </summary>
        internal void ClickOnWallShorthen(Wall wall, WallEndType endType, double gapDistance)
        {
            // Starts true, so an exception leaves it true and the fallback does not run; only a
            // normal return with no connection found gives false.
            bool success = true;

            Transaction transaction = new Transaction(wall.Document, "aa");
            transaction.Start();
            try
            {
                success = DisallowWallJoinsToOneEnd(wall, gapDistance, WallShorteningType.ShorthenOneEnd, endType, true, true);
            }
            catch
            {

            }
            transaction.Commit();
            // Fallback for an end with no current connection: the wall's stored record, if any, is
            // adjusted with gap 0, after the transaction above has already been committed.
            if (success == false && IsUnjoinAllowedFromTypesConfig(wall))
            {
                TryToDo(wall, 0, WallShorteningType.ShorthenOneEnd, endType);
            }
        }

        /// <summary>
        /// Same flow as ClickOnWallShorthen but with LenthenOneEnd, so the clicked wall is
        /// lengthened and its partner shortened.
        /// </summary>
        internal void ClickOnWallLengthen(Wall wall, WallEndType endType, double gapDistance)
        {
            bool success = true;

            Transaction transaction = new Transaction(wall.Document, "aa");
            transaction.Start();
            try
            {
                success = DisallowWallJoinsToOneEnd(wall, gapDistance, WallShorteningType.LenthenOneEnd, endType, true, true);
            }
            catch
            {

            }
            transaction.Commit();
            if (success == false && IsUnjoinAllowedFromTypesConfig(wall))
            {
                TryToDo(wall, 0, WallShorteningType.LenthenOneEnd, endType);
            }
        }

        /// <summary>
        /// Unlike the other click handlers, it opens no transaction and works only from the wall's
        /// stored record.
        /// </summary>
        internal void ClickOnWallReverse(Wall wall, WallEndType endType)
        {
            WallJoinsConfiguration config = WallJoinsConfiguration.GetConfiguration();
            if (IsUnjoinAllowedFromTypesConfig(wall))
            {
                DisallowWallJoinsToOneEndReverse(wall, config.GapDistanceInFeet, WallShorteningType.ShorthenOneEnd, endType);
            }
        }

        /// <summary>
        /// Processes the connections at one end of one wall. Returns false only when fromUser is
        /// set and no connection is found, and true otherwise, even if every connection threw.
        /// </summary>
        public bool DisallowWallJoinsToOneEnd(Wall wall, double gapDistanceInFeet, WallShorteningType shorteningType, WallEndType endType, bool fromUser = true, bool useTypeConfig = true)
        {
            List<WallsToConnectJoin> wallConnections = new List<WallsToConnectJoin>();
            WallConnections.InvestigateWallsConnectionsOneEnd(ref wallConnections, wall, endType);
            // The clicked end is unjoined before its connections are processed, if its type allows
            // it.
            if (IsUnjoinAllowedFromTypesConfig(wall))
            {
                WallUtilities.DisallowWallJoinAtEnd(wall, endType);
            }
            foreach (var item in wallConnections)
            {
                try
                {
                    switch (item.connectionType)
                    {
                        case WallConnectionType.EndToEnd:
                            ProceedEndToEndJT_OneEnd(item, gapDistanceInFeet, shorteningType, useTypeConfig);
                            break;
                        case WallConnectionType.TType:
                            ProceedTJT2(item, gapDistanceInFeet);
                            break;
                        default:
                            break;
                    }
                }
                catch
                {

                }
            }
            if (wallConnections.Count == 0 && fromUser)
            {
                return false;
            }
            return true;

        }

        /// <summary>
        /// Adjusts an end that was already disjoined, using only the saved record; a wall with no
        /// record is left alone.
        /// </summary>
        private void TryToDo(Wall wall, double gapDistanceInFeet, WallShorteningType shorteningType, WallEndType endType)
        {
            WallEnds wallEnds = WallJoinsPersistance.GetWallJoinInformation(wall);
            if (wallEnds == null)
            {
                return;
            }
            wallEnds.LengthenOrShorthenAlreadyDisjoined(gapDistanceInFeet, shorteningType, endType, _commandData);
        }

        private void DisallowWallJoinsToOneEndReverse(Wall wall, double gapDistanceInFeet, WallShorteningType shorteningType, WallEndType endType)
        {
            ProceedEndToEndJT_OneEndReverse(wall, gapDistanceInFeet, shorteningType, endType);
        }

        /// <summary>
        /// One-end variant of ProceedEndToEndJT, driven by the click type rather than matching end
        /// indices. ShorthenOneEnd shortens Wall0 and lengthens Wall1, and LenthenOneEnd does the
        /// reverse. The type gap comes from the wall being shortened.
        /// </summary>
        private void ProceedEndToEndJT_OneEnd(WallsToConnectJoin wtc, double gapDistanceInFeet, WallShorteningType shorteningType, bool useTypeConfig)
        {
            bool unjoinIsAllowedWall0 = IsUnjoinAllowedFromTypesConfig(wtc.Wall0);
            bool unjoinIsAllowedWall1 = IsUnjoinAllowedFromTypesConfig(wtc.Wall1);
            if (unjoinIsAllowedWall0 == false && unjoinIsAllowedWall1 == false)
            {
                return;//pass - ignore this connection
            }
            var wj0 = WallJoinsPersistance.GetWallJoinInformation(wtc.Wall0);
            var wj1 = WallJoinsPersistance.GetWallJoinInformation(wtc.Wall1);
            if (wj0 == null)
            {
                wj0 = new WallEnds(wtc.Wall0);
            }
            if (wj1 == null)
            {
                wj1 = new WallEnds(wtc.Wall1);
            }

            WallEndInformation wei0 = null;
            WallEndInformation wei1 = null;
            // Any other shortening type builds no records, but the joins below are still
            // disallowed.
            switch (shorteningType)
            {
                case WallShorteningType.ShorthenOneEnd://shorten the wall0
                    if (useTypeConfig)
                    {
                        gapDistanceInFeet = GetGapDistanceFromTypesConfig(wtc.Wall0, gapDistanceInFeet);
                    }
                    if (unjoinIsAllowedWall0)
                    {
                        wei0 = new WallEndInformation(wtc.Wall0.GetLocationCurveCurve().GetEndPoint((int)wtc.Wall0EndType), wtc.Wall0EndType, true, false, gapDistanceInFeet);
                        MakeWallShorter(_commandData, wtc.Wall0, wtc.Wall1, (int)wtc.Wall0EndType, gapDistanceInFeet, WallShorteningType.AtStartPoint);
                    }
                    if (unjoinIsAllowedWall1)
                    {
                        wei1 = new WallEndInformation(wtc.Wall1.GetLocationCurveCurve().GetEndPoint((int)wtc.Wall1EndType), wtc.Wall1EndType, false, true, gapDistanceInFeet);
                        MakeWallLonger(_commandData, wtc.Wall1, wtc.Wall0, (int)wtc.Wall1EndType);
                    }
                    break;
                case WallShorteningType.LenthenOneEnd://lengthen the wall0, shorten the wall1
                    if (useTypeConfig)
                    {
                        gapDistanceInFeet = GetGapDistanceFromTypesConfig(wtc.Wall1, gapDistanceInFeet);
                    }
                    if (unjoinIsAllowedWall1)
                    {
                        wei1 = new WallEndInformation(wtc.Wall1.GetLocationCurveCurve().GetEndPoint((int)wtc.Wall1EndType), wtc.Wall1EndType, true, false, gapDistanceInFeet);
                        MakeWallShorter(_commandData, wtc.Wall1, wtc.Wall0, (int)wtc.Wall1EndType, gapDistanceInFeet, WallShorteningType.AtStartPoint);
                    }
                    if (unjoinIsAllowedWall0)
                    {
                        wei0 = new WallEndInformation(wtc.Wall0.GetLocationCurveCurve().GetEndPoint((int)wtc.Wall0EndType), wtc.Wall0EndType, false, true, gapDistanceInFeet);
                        MakeWallLonger(_commandData, wtc.Wall0, wtc.Wall1, (int)wtc.Wall0EndType);

                    }
                    break;
            }
            // Here joins are disallowed after the lines have been moved.
            if (unjoinIsAllowedWall0)
            {
                WallUtilities.DisallowWallJoinAtEnd(wtc.Wall0, wtc.Wall0EndType);
            }
            if (unjoinIsAllowedWall1)
            {
                WallUtilities.DisallowWallJoinAtEnd(wtc.Wall1, wtc.Wall1EndType);
            }

            if (wei0 != null)
            {
                wei0.AddJoiningWall(new IdWallEndType(wtc.Wall1.Id, wtc.Wall1EndType));
                wj0.AddWallEndInformation(wei0);
                WallJoinsPersistance.SetWallJoinInformation(wtc.Wall0, wj0);
            }

            if (wei1 != null)
            {
                wei1.AddJoiningWall(new IdWallEndType(wtc.Wall0.Id, wtc.Wall0EndType));
                wj1.AddWallEndInformation(wei1);
                WallJoinsPersistance.SetWallJoinInformation(wtc.Wall1, wj1);
            }
        }

        /// <summary>
        /// Does nothing for a wall without a stored record; the gap and shortening type are not
        /// passed on to Reverse.
        /// </summary>
        private void ProceedEndToEndJT_OneEndReverse(Wall wall, double gapDistanceInFeet, WallShorteningType shorteningType, WallEndType endType)
        {
            var wallJoinInformation = WallJoinsPersistance.GetWallJoinInformation(wall);
            if (wallJoinInformation == null)
            {
                return;
            }
            wallJoinInformation.Reverse(endType, _commandData, false);
        }

        /// <summary>
        /// Single-click T variant. Unlike ProceedTJT, it does not disallow joins here, because the
        /// caller already did so at the clicked end.
        /// </summary>
        private void ProceedTJT2(WallsToConnectJoin wtc, double gapDistanceInFeet)
        {
            // The gap is always taken from the type configuration here, whatever useTypeConfig the
            // caller had.
            if (IsUnjoinAllowedFromTypesConfig(wtc.TTypeJoiner) == false)
            {
                return;
            }
            gapDistanceInFeet = GetGapDistanceFromTypesConfig(wtc.TTypeJoiner, gapDistanceInFeet);
            LocationCurve locationCurve = wtc.TTypeJoiner.GetLocationCurve();

            Plane planeTo1, planeTo2;
            WallUtilities.GetWallSideFacesPlanes(wtc.TTypeJoinsTo, out planeTo1, out planeTo2);

            var p1 = MyGeometry.LinePlaneIntersection(planeTo1.Normal, planeTo1.Origin, locationCurve.Curve.GetEndPoint((int)wtc.Wall0EndType), locationCurve.Curve.GetEndPoint((int)wtc.Wall0EndType) + (locationCurve.Curve as Line).Direction * 100);
            var p2 = MyGeometry.LinePlaneIntersection(planeTo2.Normal, planeTo2.Origin, locationCurve.Curve.GetEndPoint((int)wtc.Wall0EndType), locationCurve.Curve.GetEndPoint((int)wtc.Wall0EndType) + (locationCurve.Curve as Line).Direction * 100);

            var wj0 = WallJoinsPersistance.GetWallJoinInformation(wtc.Wall0);
            var wj1 = WallJoinsPersistance.GetWallJoinInformation(wtc.Wall1);

            if (wj0 == null)
            {
                wj0 = new WallEnds(wtc.Wall0);
            }
            if (wj1 == null)
            {
                wj1 = new WallEnds(wtc.Wall1);
            }

            WallEndInformation wei;
            WallEndInformation wei2;
            XYZ newEnd;
            if ((int)wtc.Wall0EndType == 0)
            {
                var l1 = p1.DistanceTo(locationCurve.Curve.GetEndPoint(1));
                var l2 = p2.DistanceTo(locationCurve.Curve.GetEndPoint(1));
                if (l2 > l1)
                {
                    newEnd = p1;
                    newEnd += (locationCurve.Curve as Line).Direction * gapDistanceInFeet;
                }
                else
                {
                    newEnd = p2;
                    newEnd += (locationCurve.Curve as Line).Direction * gapDistanceInFeet;
                }
                wei = new WallEndInformation(locationCurve.Curve.GetEndPoint((int)wtc.Wall0EndType), wtc.Wall0EndType, true, false, gapDistanceInFeet);
                wei2 = new WallEndInformation(null, wtc.Wall1EndType, false, false, -1);


                locationCurve.Curve = MyGeometry.NewLineBound(_commandData.Application.Application.Create, newEnd, locationCurve.Curve.GetEndPoint(1));
            }
            else
            {
                var l1 = p1.DistanceTo(locationCurve.Curve.GetEndPoint(0));
                var l2 = p2.DistanceTo(locationCurve.Curve.GetEndPoint(0));
                if (l2 > l1)
                {
                    newEnd = p1;
                    newEnd += (locationCurve.Curve as Line).Direction.Negate() * gapDistanceInFeet;
                }
                else
                {
                    newEnd = p2;
                    newEnd += (locationCurve.Curve as Line).Direction.Negate() * gapDistanceInFeet;
                }
                wei = new WallEndInformation(locationCurve.Curve.GetEndPoint((int)wtc.Wall0EndType), wtc.Wall0EndType, true, false, gapDistanceInFeet);
                wei2 = new WallEndInformation(null, wtc.Wall1EndType, false, false, -1);

                locationCurve.Curve = MyGeometry.NewLineBound(_commandData.Application.Application.Create, locationCurve.Curve.GetEndPoint(0), newEnd);
            }

            wei.AddJoiningWall(new IdWallEndType(wtc.Wall1.Id, wtc.Wall1EndType));
            wj0.AddWallEndInformation(wei);

            WallJoinsPersistance.SetWallJoinInformation(wtc.TTypeJoiner, wj0);

            wei.AddJoiningWall(new IdWallEndType(wtc.Wall1.Id, wtc.Wall1EndType));
            wei2.AddJoiningWall(new IdWallEndType(wtc.Wall0.Id, wtc.Wall0EndType));
            wj0.AddWallEndInformation(wei);
            wj1.AddWallEndInformation(wei2);

            WallJoinsPersistance.SetWallJoinInformation(wtc.TTypeJoiner, wj0);
            WallJoinsPersistance.SetWallJoinInformation(wtc.TTypeJoinsTo, wj1);
        }

        /// <summary>
        /// Applies the global gap to both ends of every selected wall that has a record, in one
        /// transaction per such wall.
        /// </summary>
        public void ChangeGapDistanceFromConfig(List<Wall> selectedWalls)
        {
            var configuration = WallJoinsConfiguration.GetConfiguration();
            // One Transaction object is started and committed for each wall with a record; walls
            // without one open nothing.
            Transaction transaction = new Transaction(_commandData.Application.ActiveUIDocument.Document, "aa");
            foreach (var item in selectedWalls)
            {
                WallEnds wallEnds = WallJoinsPersistance.GetWallJoinInformation(item);
                if (wallEnds != null)
                {
                    transaction.Start();
                    try
                    {
                        wallEnds.ChangeGapDistanceBothEnds(configuration.GapDistanceInFeet, _commandData);
                        WallJoinsPersistance.SetWallJoinInformation(item, wallEnds);
                    }
                    finally
                    {
                        // Commit in finally keeps what the change did even when it throws; the
                        // exception then leaves the loop, and later walls are not changed.
                        transaction.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// As above, but each wall's type may replace the global gap.
        /// </summary>
        public void ChangeGapDistanceFromTYPEConfig(List<Wall> selectedWalls)
        {
            var configuration = WallJoinsConfiguration.GetConfiguration();
            Transaction transaction = new Transaction(_commandData.Application.ActiveUIDocument.Document, "aa");
            foreach (var item in selectedWalls)
            {
                WallEnds wallEnds = WallJoinsPersistance.GetWallJoinInformation(item);
                if (wallEnds != null)
                {
                    transaction.Start();
                    try
                    {
                        // Called directly rather than through GetGapDistanceFromTypesConfig, so a
                        // failing lookup throws instead of falling back to the global gap.
                        var gap = _wallTypesConfig.GetGapDistanceForType(item, configuration.GapDistanceInFeet);
                        wallEnds.ChangeGapDistanceBothEnds(gap, _commandData);
                        WallJoinsPersistance.SetWallJoinInformation(item, wallEnds);
                    }
                    finally
                    {
                        transaction.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Opens no transaction of its own, unlike the two methods above, and leaves a wall without
        /// a record unchanged.
        /// </summary>
        public void ChangeGapDistanceFromConfigClick(Wall wall, double gap)
        {
            WallEnds wallEnds = WallJoinsPersistance.GetWallJoinInformation(wall);
            if (wallEnds != null)
            {
                wallEnds.ChangeGapDistanceBothEnds(gap, _commandData);
                WallJoinsPersistance.SetWallJoinInformation(wall, wallEnds);
            }
        }
    }
}
