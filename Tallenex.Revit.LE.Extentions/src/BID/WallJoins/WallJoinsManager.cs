/*
 * Disallows Revit wall joins between connected walls and edits their location lines so that one
 * wall stops short of the other by a gap while its partner is extended through. Each edit is
 * recorded so it can later be restored, reversed or given a new gap. The list-based entry points
 * collect connections through WallConnections, then pass each end-to-end pair to ProceedEndToEndJT
 * and each T meeting to ProceedTJT. Those handlers compute new end points against the side-face
 * planes of the other wall, either through MakeWallShorter and MakeWallLonger or with inline
 * geometry. Single-click entry points go through DisallowWallJoinsToOneEnd and fall back to the
 * stored records when no connection is found. Per-type rules for unjoining and gaps come from an
 * XML file read once in the constructor, the global gap and mode come from WallJoinsConfiguration,
 * and records are kept as WallEnds through WallJoinsPersistance.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Revit.LE.Extentions.BID.WallJoins.AutoClick;
using Tallenex.Revit.LE.Extentions.BID.WallJoins.Configuration;
using Tallenex.Revit.LE.Extentions.BID.WallJoins.Enums;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Utilities;
using Controls = Tallenex.Revit.LE.Extentions.Common.Controls;

namespace Tallenex.Revit.LE.Extentions.BID.WallJoins
{
    /// <summary>
    /// One instance serves one command. The constructor loads the type rules, and the list-based
    /// disallow call stores the command data, the selection and the type-config flag in fields that
    /// the per-connection handlers read later.
    /// </summary>
    public class WallJoinsManager
    {
        private const Int16 _defaultGapDistanceToUndefinedInFeets = 0;
        /// <summary>
        /// Supplies the Revit application whose creation object builds the new lines. It is set by
        /// the constructor and replaced on each DisallowWallJoinsToSelected call.
        /// </summary>
        private ExternalCommandData _commandData;
        /// <summary>
        /// Read only by the fallback branch of ProceedEndToEndJT to decide which wall of a pair is
        /// shortened. It stays null until DisallowWallJoinsToSelected has run.
        /// </summary>
        private List<Wall> _selectedWalls;
        /// <summary>
        /// Lets ProceedTJT, which takes no flag parameter, know whether per-type gaps apply.
        /// </summary>
        private Boolean _useTypeConfig;

        /// <summary>
        /// Name handed to ApplicationData.DeserializeXml when the type rules are loaded.
        /// </summary>
        public static String wallTypesXmlFileName = "WallTypesJoinsConfiguration.xml";
        /// <summary>
        /// Never null after construction, because InitalizeTypeConfig falls back to an empty
        /// instance. The type lookups below dereference it without a check.
        /// </summary>
        private WallTypesXmlInformation _wallTypesConfig;
        private Wall _userClickedWall;

        public WallJoinsManager(ExternalCommandData commandData)
        {
            _commandData = commandData;
            // Loads the type rules once, so changes to the XML file made after construction are
            // not seen by this instance.
            InitalizeTypeConfig();
        }

        private void InitalizeTypeConfig()
        {
            try
            {
                // Any exception while reading or parsing is swallowed, and a result of another
                // type becomes null through the as cast. Both cases end in the empty fallback
                // below.
                _wallTypesConfig = ApplicationData.DeserializeXml(typeof (WallTypesXmlInformation),
                    wallTypesXmlFileName) as WallTypesXmlInformation;
            }
            catch
            {
            }
            // An empty instance keeps every later lookup working when the file is missing or
            // unreadable.
            if (_wallTypesConfig == null)
            {
                _wallTypesConfig = new WallTypesXmlInformation();
            }
        }

        /// <summary>
        /// Undoes earlier disallow runs by handing each stored end record back to its WallEnds for
        /// restoration. Walls without a stored record are skipped.
        /// </summary>
        public void AllowWallJoinsToSelectedFormConfig(List<Wall> selectedWalls, ExternalCommandData commandData)
        {
            foreach (Wall w in selectedWalls)
            {
                WallEnds wes = Controls.Modify2MenuCommands.WallJoinsPersistance.GetWallJoinInformation(w);
                if (wes == null)
                {
                    continue;
                }
                try
                {
                    // The entry lookup shares a try with the restore. If the lookup throws, this
                    // end's restore is skipped, while the end below is still tried.
                    WallEndInformation startInformation = wes.wallEnds[WallEndType.Start];
                    wes.ResoreToOriginalState(WallEndType.Start, commandData, w);
                }
                catch (Exception ex)
                {
                }
                
                try
                {
                    // Handled on its own, so the end is restored even when the start failed.
                    WallEndInformation endInformation = wes.wallEnds[WallEndType.End];
                    wes.ResoreToOriginalState(WallEndType.End, commandData, w);
                }
                catch (Exception ex)
                {
                }
            }
        }
        /// <summary>
        /// Uses the global gap and shortening mode. Each wall's type still decides whether it may
        /// be unjoined, but its type gap is not applied.
        /// </summary>
        public void DisallowWallJoinsToSelectedFormConfig(List<Wall> selectedWalls, ExternalCommandData commandData)
        {
            WallJoinsConfiguration settings = WallJoinsConfiguration.GetConfiguration();

            DisallowWallJoinsToSelected(selectedWalls
                , commandData
                , settings.GapDistanceInFeet
                , settings.ShorteringType
                );
        }

        /// <summary>
        /// Same as the global variant but with useTypeConfig set. The gap for each shortened wall
        /// then comes from its type entry, with the global gap as default.
        /// </summary>
        public void DisallowWallJoinsToSelectedFormTypesConfig(List<Wall> selectedWalls, ExternalCommandData commandData)
        {
            WallJoinsConfiguration settings = WallJoinsConfiguration.GetConfiguration();

            DisallowWallJoinsToSelected(selectedWalls
                , commandData
                , settings.GapDistanceInFeet
                , settings.ShorteringType
                , true
                );
        }

        /// <summary>
        /// Collects the connections of the whole selection, then edits each one. The fields are set
        /// first because the handlers read them instead of taking them as parameters.
        /// </summary>
        private void DisallowWallJoinsToSelected(
            List<Wall> selectedWalls
            , ExternalCommandData commandData
            , double gapDistanceInFeet
            , WallShorteningType shorteningType
            , Boolean useTypeConfig = false)
        {
            // eigene variaablen setzen
            _commandData = commandData;
            _selectedWalls = selectedWalls;
            _useTypeConfig = useTypeConfig;

            // One list for the whole selection; each WallConnections call appends to it through
            // ref.
            List<WallsToConnectJoin> wallsToShort = new List<WallsToConnectJoin>();
            #region sort WallsToConnectJoin existents

            foreach (Wall w in selectedWalls)
            {
                // AtStartPoint and AtEndPoint examine one end of each wall. AtBothEnds also
                // receives the selection. Any other mode adds nothing, which leads to the fallback
                // at the end.
                switch (shorteningType)
                {
                    case (WallShorteningType.AtStartPoint):
                        WallConnections.InvestigateWallsConnectionsOneEnd(ref wallsToShort, w
                            , WallEndType.Start);
                        break;
                    case (WallShorteningType.AtEndPoint):
                        WallConnections.InvestigateWallsConnectionsOneEnd(ref wallsToShort, w
                            , WallEndType.End);
                        break;
                    case (WallShorteningType.AtBothEnds):
                        WallConnections.InvestigateWallsConnections22(ref wallsToShort, w
                            , selectedWalls);
                        break;
                }
            }

            #endregion


            foreach (WallsToConnectJoin wtc in wallsToShort)
            {
                // Each connection is edited in its own try. A failing pair, for example one with a
                // curved wall whose Line cast yields null, is skipped and the rest still run.
                try
                {
                    switch (wtc.connectionType)
                    {
                        case WallConnectionType.EndToEnd:
                            // The end-to-end handler gets the flag as a parameter, while the T
                            // handler reads it from the _useTypeConfig field set above.
                            ProceedEndToEndJT(wtc, gapDistanceInFeet, shorteningType, useTypeConfig);
                            break;
                        case WallConnectionType.TType:
                            ProceedTJT(wtc, gapDistanceInFeet
                                );
                            break;
                    }
                }
                catch
                {
                }
            }


            // When no connection was found at all, the walls only get their joins disallowed.
            // There is no geometry change and no stored record.
            if (wallsToShort.Count == 0)
            {
                WallUtilities.DisallowWallJoinsToWalls(selectedWalls);
            }
        }

        /// <summary>
        /// Handles two walls meeting end to end. One wall is shortened to the near face of the
        /// other plus the gap, the other is extended to the far face of the first, and both edits
        /// are recorded. Roles follow whichever wall's end matches the mode or, if neither does,
        /// membership in the selection.
        /// </summary>
        private void ProceedEndToEndJT(WallsToConnectJoin wtc
            , Double gapDistanceInFeet
            , WallShorteningType shorteningType
            , Boolean useTypeConfig = false)
        {
            Boolean wall0Selected, wall1Selected;
            // Despite the names, these flags hold the type rule for unjoining, not whether the
            // user picked the wall.
            wall0Selected = IsUnjoinAllowedFromTypesConfig(wtc.Wall0);
            wall1Selected = IsUnjoinAllowedFromTypesConfig(wtc.Wall1);
            // If neither type allows unjoining, the pair is left untouched and nothing is stored.
            if ((!wall0Selected) && (!wall1Selected))
            {
                return;
            }
            #region Disable Joins

            if (wall0Selected)
            {
                WallUtilities.DisallowWallJoinAtEnd(wtc.Wall0, wtc.Wall0EndType);
            }
            if (wall1Selected)
            {
                WallUtilities.DisallowWallJoinAtEnd(wtc.Wall1, wtc.Wall1EndType);
            }
            #endregion

            #region splitEnds old WallEnds of this Wall / or create a new one
            // Existing records are extended rather than replaced, so edits stored earlier for the
            // other end are kept.
            WallEnds we_0 = Controls.Modify2MenuCommands.WallJoinsPersistance.GetWallJoinInformation(wtc.Wall0);
            WallEnds we_1 = Controls.Modify2MenuCommands.WallJoinsPersistance.GetWallJoinInformation(wtc.Wall1);
            if (we_0 == null)
            {
                we_0 = new WallEnds(wtc.Wall0);
            }
            if (we_1 == null)
            {
                we_1 = new WallEnds(wtc.Wall1);
            }
            #endregion

            WallEndInformation we0_information = null;
            WallEndInformation we1_information = null;
            // The end type and the mode are compared as integers, so this branch runs when Wall0's
            // end has the mode's numeric value. When neither end matches, the last branch decides
            // by the selection.
            if ((int) wtc.Wall0EndType == (int) shorteningType)
            {
                if (useTypeConfig)
                {
                    // The gap follows the shortened wall's type and is reused in the lengthened
                    // wall's record.
                    gapDistanceInFeet = GetGapDistanceFromTypesConfig(wtc.Wall0, gapDistanceInFeet);
                }

                #region shorten wall0 and get new start-points for lengthening wall1
                if (wall0Selected)
                {
                    // Built before MakeWallShorter moves the end, so the record keeps the end
                    // point as it was before the edit.
                    we0_information = new WallEndInformation(
                        MyGeometry.GetEndPoint(MyGeometry.GetLocationCurveCurve(wtc.Wall0)
                                               , (int) wtc.Wall0EndType)
                        , wtc.Wall0EndType
                        , shorten: true
                        , makeLonger: false
                        , gabDistanceInFeet: gapDistanceInFeet);

                    // The last argument is always AtStartPoint, so inside MakeWallShorter the end
                    // index alone decides which end moves.
                    MakeWallShorter(_commandData
                                    , wtc.Wall0
                                    , wtc.Wall1
                                    , (int) wtc.Wall0EndType
                                    , gapDistanceInFeet
                                    , WallShorteningType.AtStartPoint);
                }
                if (wall1Selected)
                {
                    we1_information = new WallEndInformation(
                        MyGeometry.GetEndPoint(MyGeometry.GetLocationCurveCurve(wtc.Wall1)
                                               , (int) wtc.Wall1EndType)
                        , wtc.Wall1EndType
                        , shorten: false
                        , makeLonger: true
                        , gabDistanceInFeet: gapDistanceInFeet);
                    // No gap is passed, so the partner is extended exactly to the far face of the
                    // shortened wall.
                    MakeWallLonger(_commandData
                                   , wtc.Wall1
                                   , wtc.Wall0
                                   , (int) wtc.Wall1EndType
                        );
                }
                #endregion
            }
            else if ((int) wtc.Wall1EndType == (int) shorteningType)
            {
                // Mirror of the branch above with the roles swapped: Wall1's type gives the gap,
                // Wall1 is shortened and Wall0 is extended.
                if (useTypeConfig)
                {
                    gapDistanceInFeet = GetGapDistanceFromTypesConfig(wtc.Wall1, gapDistanceInFeet);
                }

                #region shorten wall1 and get new start-points for lengthening wall0
                if (wall1Selected)
                {
                    we1_information = new WallEndInformation(
                        MyGeometry.GetEndPoint(MyGeometry.GetLocationCurveCurve(wtc.Wall1)
                                               , (int) wtc.Wall1EndType)
                        , wtc.Wall1EndType
                        , shorten: true
                        , makeLonger: false
                        , gabDistanceInFeet: gapDistanceInFeet);
                    MakeWallShorter(_commandData
                                    , wtc.Wall1
                                    , wtc.Wall0
                                    , (int) wtc.Wall1EndType
                                    , gapDistanceInFeet
                                    , WallShorteningType.AtStartPoint);
                }
                if (wall0Selected)
                {
                    we0_information = new WallEndInformation(
                        MyGeometry.GetEndPoint(MyGeometry.GetLocationCurveCurve(wtc.Wall0)
                                               , (int) wtc.Wall0EndType)
                        , wtc.Wall0EndType
                        , shorten: false
                        , makeLonger: true
                        , gabDistanceInFeet: gapDistanceInFeet);
                    MakeWallLonger(_commandData
                                   , wtc.Wall0
                                   , wtc.Wall1
                                   , (int) wtc.Wall0EndType
                        );
                }
                #endregion
            }
            else
            {
                #region both walls are not in selected Range

                double configuredGapDistanceInFeet = gapDistanceInFeet;
                // Exactly one Id match counts as in range. A wall listed twice in the selection
                // yields 2 and is treated as out of range.
                Boolean wall0IsInRange = (_selectedWalls.FindAll(delegate(Wall x)
                                                                     {
                                                                         return x.Id == wtc.Wall0.Id;
                                                                     }).Count == 1);
                Boolean wall1IsInRange = (_selectedWalls.FindAll(delegate(Wall x)
                                                                     {
                                                                         return x.Id == wtc.Wall1.Id;
                                                                     }).Count == 1);

                // A selected wall is shortened and an unselected one is extended, so with one wall
                // of the pair selected, the result matches the branches above. With both selected,
                // each is shortened to the other's near face plus its own gap.
                if (wall0IsInRange)
                {
                    // This reassigns the shared gap variable; the Wall1 lookup below takes the
                    // configured gap as its default, not Wall0's type gap.
                    if (useTypeConfig)
                    {
                        gapDistanceInFeet = GetGapDistanceFromTypesConfig(wtc.Wall0, gapDistanceInFeet);
                    }
                    if (wall0Selected)
                    {
                        we0_information = new WallEndInformation(
                            MyGeometry.GetEndPoint(
                                MyGeometry.GetLocationCurveCurve(
                                    wtc.Wall0)
                                   , (int) wtc.Wall0EndType)
                            , wtc.Wall0EndType
                            , shorten: true
                            , makeLonger: false
                            , gabDistanceInFeet: gapDistanceInFeet);
                        MakeWallShorter(_commandData
                                        , wtc.Wall0
                                        , wtc.Wall1
                                        , (int) wtc.Wall0EndType
                                        , gapDistanceInFeet
                                        , WallShorteningType.AtStartPoint);
                    }
                }
                else
                {
                    // The extended wall's record carries a gap of 0 here. In the first two
                    // branches it carries the shortened wall's gap instead.
                    if (wall0Selected)
                    {
                        we0_information = new WallEndInformation(
                            MyGeometry.GetEndPoint(
                                MyGeometry.GetLocationCurveCurve(
                                    wtc.Wall0)
                                   , (int) wtc.Wall0EndType)
                            , wtc.Wall0EndType
                            , shorten: false
                            , makeLonger: true
                            , gabDistanceInFeet: 0);
                        MakeWallLonger(_commandData
                                       , wtc.Wall0
                                       , wtc.Wall1
                                       , (int) wtc.Wall0EndType
                            );
                    }
                }


                if (wall1IsInRange)
                {
                    if (useTypeConfig)
                    {
                        gapDistanceInFeet = GetGapDistanceFromTypesConfig(wtc.Wall1, configuredGapDistanceInFeet);
                    }
                    if (wall1Selected)
                    {
                        we1_information = new WallEndInformation(
                            MyGeometry.GetEndPoint(
                                MyGeometry.GetLocationCurveCurve(
                                    wtc.Wall1)
                                   , (int) wtc.Wall1EndType)
                            , wtc.Wall1EndType
                            , shorten: true
                            , makeLonger: false
                            , gabDistanceInFeet: gapDistanceInFeet);
                        MakeWallShorter(_commandData
                                        , wtc.Wall1
                                        , wtc.Wall0
                                        , (int) wtc.Wall1EndType
                                        , gapDistanceInFeet
                                        , WallShorteningType.AtStartPoint);
                    }
                }
                else
                {
                    if (wall1Selected)
                    {
                        we1_information = new WallEndInformation(
                            MyGeometry.GetEndPoint(
                                MyGeometry.GetLocationCurveCurve(
                                    wtc.Wall1)
                                   , (int) wtc.Wall1EndType)
                            , wtc.Wall1EndType
                            , shorten: false
                            , makeLonger: true
                            , gabDistanceInFeet: 0);
                        MakeWallLonger(_commandData
                                       , wtc.Wall1
                                       , wtc.Wall0
                                       , (int) wtc.Wall1EndType
                            );
                    }
                }

                #endregion
            }
            #region save 2 configs
            // Records exist only for walls whose type allows unjoining. Each record names its
            // partner wall and end before it is added and saved.
            if (we0_information != null)
            {
                we0_information.AddJoiningWall(new IdWallEndType(wtc.Wall1.Id, wtc.Wall1EndType));
                we_0.AddWallEndInformation(we0_information);
                Controls.Modify2MenuCommands.WallJoinsPersistance.SetWallJoinInformation(wtc.Wall0, we_0);
            }
            if (we1_information != null)
            {
                we1_information.AddJoiningWall(new IdWallEndType(wtc.Wall0.Id, wtc.Wall0EndType));
                we_1.AddWallEndInformation(we1_information);
                Controls.Modify2MenuCommands.WallJoinsPersistance.SetWallJoinInformation(wtc.Wall1, we_1);
            }
            #endregion
        }

        /// <summary>
        /// Returns the type's gap, or the given default when the lookup throws. The default is also
        /// handed to the lookup itself.
        /// </summary>
        private Double GetGapDistanceFromTypesConfig(Wall wall, Double defaultGapDistanceInFeet)
        {
            try
            {
                defaultGapDistanceInFeet = _wallTypesConfig.GetGapDistanceForType(wall, defaultGapDistanceInFeet);
            }
            catch
            {
            }
            return defaultGapDistanceInFeet;
        }
        /// <summary>
        /// Has no catch, so a throwing lookup reaches the caller, where the per-connection try
        /// usually absorbs it.
        /// </summary>
        private Boolean IsUnjoinAllowedFromTypesConfig(Wall wall)
        {
            return _wallTypesConfig.GetIfUnjoinIsAllowed(wall);
        }

        /// <summary>
        /// Handles a T meeting. Only the joining wall (TTypeJoiner) is shortened, to the near face
        /// of the wall it meets plus the gap. The wall it meets keeps its geometry and gets a
        /// marker record only. The type's gap is applied only when useTypeConfig was set.
        /// </summary>
        private void ProceedTJT(WallsToConnectJoin wtc, Double gapDistanceInFeet)
        {
            // Reads the field, so it reflects the flag of the last DisallowWallJoinsToSelected
            // call.
            if (_useTypeConfig)
                gapDistanceInFeet = GetGapDistanceFromTypesConfig(wtc.TTypeJoiner, gapDistanceInFeet);

            // Only the joiner's type is checked; the type of the wall being met has no say here.
            Boolean wallIsAllowedToUnjoin = IsUnjoinAllowedFromTypesConfig(wtc.TTypeJoiner);
            if (!wallIsAllowedToUnjoin)
            {
                return;
            }
            


            // Joins are disallowed at both walls' valid ends before the curve is edited.
            DissableWallJoinsAtEnds(wtc);
            // Assigning Curve on this LocationCurve below moves the joiner in the model.
            LocationCurve lc = MyGeometry.GetLocationCurve(wtc.TTypeJoiner);
            Plane p0;
            Plane p1;
            // Side-face planes of the wall being met. The joiner is cut at whichever one lies
            // nearer to its kept end, so the order of p0 and p1 does not matter.
            WallUtilities.GetWallSideFacesPlanes(wtc.TTypeJoinsTo, out p0, out p1);

            // find out, where to put the new End

            XYZ intersectionStart0 = MyGeometry.LinePlaneIntersection(p0.Normal, p0.Origin
                                                                      , MyGeometry.GetEndPoint(lc.Curve,
                                                                                               (int) wtc.Wall0EndType)
                                                                      , MyGeometry.GetEndPoint(lc.Curve,
                                                                                               (int) wtc.Wall0EndType) +
                                                                        (lc.Curve as Line).Direction*100);
            // Both intersections use the same line, through the joiner's moving end along its
            // direction, and differ only in the plane.
            XYZ intersectionStart1 = MyGeometry.LinePlaneIntersection(p1.Normal, p1.Origin
                                                                      , MyGeometry.GetEndPoint(lc.Curve,
                                                                                               (int) wtc.Wall0EndType)
                                                                      , MyGeometry.GetEndPoint(lc.Curve,
                                                                                               (int) wtc.Wall0EndType) +
                                                                        (lc.Curve as Line).Direction*100);

            #region splitEnds old WallEnds of this Wall / or create a new one
            WallEnds we_0 = Controls.Modify2MenuCommands.WallJoinsPersistance.GetWallJoinInformation(wtc.Wall0);
            WallEnds we_1 = Controls.Modify2MenuCommands.WallJoinsPersistance.GetWallJoinInformation(wtc.Wall1);
            if (we_0 == null)
            {
                we_0 = new WallEnds(wtc.Wall0);
            }
            if (we_1 == null)
            {
                we_1 = new WallEnds(wtc.Wall1);
            }
            #endregion

            WallEndInformation we0_information;
            WallEndInformation we1_information;
            XYZ newStartPoint;
            // For the start, index 1 is kept and the gap is added along Direction, which runs from
            // start to end. That pulls the new start from the face back toward the kept end.
            if (wtc.Wall0EndType == WallEndType.Start)
            {
                Double distToStart0 = intersectionStart0.DistanceTo(MyGeometry.GetEndPoint(lc.Curve, 1));
                Double distToStart1 = intersectionStart1.DistanceTo(MyGeometry.GetEndPoint(lc.Curve, 1));

                // The face nearer to the kept end wins. On equal distances the second face is
                // used.
                if (distToStart1 > distToStart0)
                {
                    newStartPoint = intersectionStart0;
                    newStartPoint = intersectionStart0 + (lc.Curve as Line).Direction*gapDistanceInFeet;
                }
                else
                {
                    newStartPoint = intersectionStart1;
                    newStartPoint = intersectionStart1 + (lc.Curve as Line).Direction*gapDistanceInFeet;
                }

                // Taken from the curve before it is replaced, so it holds the old end point.
                we0_information = new WallEndInformation(
                    MyGeometry.GetEndPoint(lc.Curve, (int) wtc.Wall0EndType)
                    , wtc.Wall0EndType
                    , shorten: true
                    , makeLonger: false
                    , gabDistanceInFeet: gapDistanceInFeet);
                // A null point and a gap of -1 set this marker apart from records of moved ends.
                we1_information = new WallEndInformation(
                    null, wtc.Wall1EndType
                    , shorten: false
                    , makeLonger: false
                    , gabDistanceInFeet: -1);

                // Rebuilt as a bound line from the new start to the unchanged end.
                lc.Curve = MyGeometry.NewLineBound(_commandData.Application.Application.Create,
                                                   newStartPoint
                                                   , MyGeometry.GetEndPoint(lc.Curve, 1)
                    );
            }
            else
            {
                // For the end, index 0 is kept and the gap is applied against Direction. Example:
                // joiner from (0,0,0) to (10,0,0), faces at x = 9.75 and 10.25, gap 0.1. The
                // distances to the kept point are 9.75 and 10.25, so the new end is (9.65,0,0).
                Double distToStart0 = intersectionStart0.DistanceTo(MyGeometry.GetEndPoint(lc.Curve, 0));
                Double distToStart1 = intersectionStart1.DistanceTo(MyGeometry.GetEndPoint(lc.Curve, 0));

                if (distToStart1 > distToStart0)
                {
                    newStartPoint = intersectionStart0;
                    newStartPoint = intersectionStart0 + ((lc.Curve as Line).Direction).Negate()*gapDistanceInFeet;
                }
                else
                {
                    newStartPoint = intersectionStart1;
                    newStartPoint = intersectionStart1 + ((lc.Curve as Line).Direction).Negate()*gapDistanceInFeet;
                }

                we0_information = new WallEndInformation(
                    MyGeometry.GetEndPoint(lc.Curve, (int) wtc.Wall0EndType)
                    , wtc.Wall0EndType
                    , shorten: true
                    , makeLonger: false
                    , gabDistanceInFeet: gapDistanceInFeet);
                we1_information = new WallEndInformation(
                    null, wtc.Wall1EndType
                    , shorten: false
                    , makeLonger: false
                    , gabDistanceInFeet: -1);

                lc.Curve = MyGeometry.NewLineBound(_commandData.Application.Application.Create,
                                                   MyGeometry.GetEndPoint(lc.Curve, 0)
                                                   , newStartPoint
                    );
            }

            // Each record names the partner wall and end, so the pair can be found from either
            // side.
            we0_information.AddJoiningWall(new IdWallEndType(wtc.Wall1.Id, wtc.Wall1EndType));
            we1_information.AddJoiningWall(new IdWallEndType(wtc.Wall0.Id, wtc.Wall0EndType));

            we_0.AddWallEndInformation(we0_information);
            we_1.AddWallEndInformation(we1_information);

            // Saved under the joiner and under the wall it meets.
            Controls.Modify2MenuCommands.WallJoinsPersistance.SetWallJoinInformation(wtc.TTypeJoiner, we_0);
            Controls.Modify2MenuCommands.WallJoinsPersistance.SetWallJoinInformation(wtc.TTypeJoinsTo, we_1);
        }

        /// <summary>
        /// Revit's WallUtils takes the end as 0 or 1. Ends that fail WallUtilities.IsWallEndValid
        /// are skipped.
        /// </summary>
        private static void DissableWallJoinsAtEnds(WallsToConnectJoin wtc)
        {
            if (WallUtilities.IsWallEndValid(wtc.Wall0EndType))
            {
                WallUtils.DisallowWallJoinAtEnd(wtc.Wall0, (int)wtc.Wall0EndType);
            }
            if (WallUtilities.IsWallEndValid(wtc.Wall1EndType))
            {
                WallUtils.DisallowWallJoinAtEnd(wtc.Wall1, (int)wtc.Wall1EndType);
            }
        }

        /// <summary>
        /// Counterpart of DissableWallJoinsAtEnds with the same validity filter.
        /// </summary>
        private static void EnableWallJoinsAtEnds(WallsToConnectJoin wtc)
        {
            if (WallUtilities.IsWallEndValid(wtc.Wall0EndType))
            {
                WallUtils.AllowWallJoinAtEnd(wtc.Wall0, (int)wtc.Wall0EndType);
            }
            if (WallUtilities.IsWallEndValid(wtc.Wall1EndType))
            {
                WallUtils.AllowWallJoinAtEnd(wtc.Wall1, (int)wtc.Wall1EndType);
            }
        }

        /// <summary>
        /// Moves one end of a straight wall so it stops at the near side face of another wall, set
        /// back by the gap. The curve must be a Line, because Direction is read through an as cast.
        /// </summary>
        private void MakeWallShorter(
            ExternalCommandData commandData,
            Wall wallToMakeShorter
            , Wall wallToMakeShoerterFrom
            , int wallToMakeShorterEnd
            , Double gabDistanceInFeet = 0
            , WallShorteningType shorteningType = WallShorteningType.AtStartPoint
            )
        {
            LocationCurve lc = MyGeometry.GetLocationCurve(wallToMakeShorter);
            Plane p0;
            Plane p1;
            // Side faces of the other wall. Which of the two is nearer is found below by distance.
            WallUtilities.GetWallSideFacesPlanes(wallToMakeShoerterFrom, out p0, out p1);
            // The line through the moving end along the wall's direction is intersected with each
            // face plane.
            XYZ intersection0 = MyGeometry.LinePlaneIntersection(p0.Normal, p0.Origin
                , MyGeometry.GetEndPoint(lc.Curve, wallToMakeShorterEnd)
                , MyGeometry.GetEndPoint(lc.Curve, wallToMakeShorterEnd) + (lc.Curve as Line).Direction * 100
                );

            XYZ intersection1 = MyGeometry.LinePlaneIntersection(p1.Normal, p1.Origin
                , MyGeometry.GetEndPoint(lc.Curve, wallToMakeShorterEnd)
                , MyGeometry.GetEndPoint(lc.Curve, wallToMakeShorterEnd) + (lc.Curve as Line).Direction * 100
                );
            XYZ newStartPoint;
            Double distToStart0;
            Double distToStart1;
            // Callers pass AtStartPoint, so this branch runs when the end index equals that mode's
            // value. It keeps index 1 and replaces index 0; the other branch does the reverse.
            if (wallToMakeShorterEnd == (int)shorteningType)
            {
                distToStart0 = intersection0.DistanceTo(MyGeometry.GetEndPoint(lc.Curve, 1));
                distToStart1 = intersection1.DistanceTo(MyGeometry.GetEndPoint(lc.Curve, 1));

                // Example: wall from (0,0,0) to (10,0,0), other wall's faces at x = -0.25 and
                // 0.25, gap 0.1. The distances to the kept end are 10.25 and 9.75, so the new
                // start is (0.25,0,0) moved 0.1 toward the kept end, giving (0.35,0,0).
                if (distToStart1 > distToStart0)
                {
                    newStartPoint = intersection0 + (lc.Curve as Line).Direction * gabDistanceInFeet;
                }
                else
                {
                    newStartPoint = intersection1 + (lc.Curve as Line).Direction * gabDistanceInFeet;
                }
                // Assigning the curve moves the wall in the model.
                lc.Curve = MyGeometry.NewLineBound(commandData.Application.Application.Create,
                    newStartPoint
                    , MyGeometry.GetEndPoint(lc.Curve, 1)
                    );
            }
            else
            {
                // Index 0 is kept and the gap is applied against Direction, so the new end stays
                // inside the wall's old extent.
                distToStart0 = intersection0.DistanceTo(MyGeometry.GetEndPoint(lc.Curve, 0));
                distToStart1 = intersection1.DistanceTo(MyGeometry.GetEndPoint(lc.Curve, 0));

                if (distToStart1 > distToStart0)
                {
                    newStartPoint = intersection0 + (lc.Curve as Line).Direction.Negate() * gabDistanceInFeet;
                }
                else
                {
                    newStartPoint = intersection1 + (lc.Curve as Line).Direction.Negate() * gabDistanceInFeet;
                }
                lc.Curve = MyGeometry.NewLineBound(commandData.Application.Application.Create
                    , MyGeometry.GetEndPoint(lc.Curve, 0)
                    , newStartPoint

                    );
            }
        }

        /// <summary>
        /// Moves one end of a straight wall to the far side face of another wall, so it runs
        /// through the meeting. The gap does not enter the new point.
        /// </summary>
        private void MakeWallLonger(
            ExternalCommandData commandData,
            Wall wallToMakeLonger
            , Wall wallToMakeLongerFrom
            , int wallToMakeLongerEnd
            , double gabDistanceInFeet = 0
            )
        {
            LocationCurve lc = MyGeometry.GetLocationCurve(wallToMakeLonger);
            Plane p0;
            Plane p1;
            WallUtilities.GetWallSideFacesPlanes(wallToMakeLongerFrom, out p0, out p1);
            XYZ intersection0 = MyGeometry.LinePlaneIntersection(p0.Normal, p0.Origin
                , MyGeometry.GetEndPoint(lc.Curve, wallToMakeLongerEnd)
                , MyGeometry.GetEndPoint(lc.Curve, wallToMakeLongerEnd) + (lc.Curve as Line).Direction * 100
                );

            XYZ intersection1 = MyGeometry.LinePlaneIntersection(p1.Normal, p1.Origin
                , MyGeometry.GetEndPoint(lc.Curve, wallToMakeLongerEnd)
                , MyGeometry.GetEndPoint(lc.Curve, wallToMakeLongerEnd) + (lc.Curve as Line).Direction * 100
                );
            XYZ newStartPoint;
            Double distToStart0;
            Double distToStart1;
            // Compared with AtStartPoint's value directly, so as called here, it matches
            // MakeWallShorter's first branch.
            if (wallToMakeLongerEnd == (int)WallShorteningType.AtStartPoint)
            {
                distToStart0 = intersection0.DistanceTo(MyGeometry.GetEndPoint(lc.Curve, 1));
                distToStart1 = intersection1.DistanceTo(MyGeometry.GetEndPoint(lc.Curve, 1));

                // The comparison is the opposite of MakeWallShorter's: the face farther from the
                // kept end wins. Example: wall from (0,0,0) to (0,10,0) lengthened at its start,
                // faces at y = -0.25 and 0.25. The distances are 10.25 and 9.75, so the new start
                // is (0,-0.25,0).
                if (distToStart1 < distToStart0)
                {
                    newStartPoint = intersection0;
                }
                else
                {
                    newStartPoint = intersection1;
                }
                lc.Curve = MyGeometry.NewLineBound(commandData.Application.Application.Create,
                    newStartPoint
                    , MyGeometry.GetEndPoint(lc.Curve, 1)
                    );
            }
            else
            {
                distToStart0 = intersection0.DistanceTo(MyGeometry.GetEndPoint(lc.Curve, 0));
                distToStart1 = intersection1.DistanceTo(MyGeometry.GetEndPoint(lc.Curve, 0));

                if (distToStart1 < distToStart0)
                {
                    newStartPoint = intersection0;
                }
                else
                {
                    newStartPoint = intersection1;
                }
                lc.Curve = MyGeometry.NewLineBound(commandData.Application.Application.Create
                    , MyGeometry.GetEndPoint(lc.Curve, 0)
                    , newStartPoint

                    );
            }
        }

        /// <summary>
        /// Allows joins at both ends of each wall directly in Revit. Stored records are left as
        /// they are and no geometry is restored. A failure on one wall is swallowed and the next is
        /// tried.
        /// </summary>
        public void AllowWallJoinsOnlyIntersections(List<Wall> walls)
        {
            foreach(Wall wall in walls)
            {
                try
                {
                    WallUtils.AllowWallJoinAtEnd(wall, 0);
                    WallUtils.AllowWallJoinAtEnd(wall, 1);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Each click mode gets a new AutoJoinUnjoinManager over the selection, which then runs the
        /// chosen mode.
        /// </summary>
        public void ClickJoinsLenthen(List<Wall> selectedWalls, ExternalCommandData commandData)
        {
            AutoJoinUnjoinManager manager = new AutoJoinUnjoinManager(commandData, selectedWalls);
            manager.StartLengthen();
        }

        public void ClickJoinsShorten(List<Wall> selectedWalls, ExternalCommandData commandData)
        {
            AutoJoinUnjoinManager manager = new AutoJoinUnjoinManager(commandData, selectedWalls);
            manager.StartShorten();

        }

        public void ClickJoinsReverse(List<Wall> selectedWalls, ExternalCommandData commandData)
        {
            AutoJoinUnjoinManager manager = new AutoJoinUnjoinManager(commandData, selectedWalls);
            manager.StartReverse();

        }

        /// <summary>
        /// Handles a click on one wall end. It tries to unjoin and shorten at that end in its own
        /// transaction; if no connection is found there, it adjusts the wall's stored records
        /// instead.
        /// </summary>
        internal void ClickOnWallShorthen(Wall wall, WallEndType endType, double gapDistance)
        {
            bool success = true;

            Transaction transA = new Transaction(wall.Document, "aa");
            // The transaction is committed even when the call throws, keeping whatever was changed
            // before the exception.
            transA.Start();
            try
            {
                success = DisallowWallJoinsToOneEnd(wall
                    , gapDistanceInFeet: gapDistance
                    , shorteningType:
                        WallShorteningType.ShorthenOneEnd
                    , endType: endType
                    , fromUser: true
                    , useTypeConfig: true
                    );
            }
            catch
            {
            }
            transA.Commit();

            // success stays true when an exception was swallowed, so the fallback runs only when
            // the search found no connection at this end.
            if (success == false)
            {
                if (IsUnjoinAllowedFromTypesConfig(wall))
                {
                    // TryToDo does nothing when the wall has no stored record, and it runs after
                    // the transaction above is committed.
                    this.TryToDo(wall, 0, WallShorteningType.ShorthenOneEnd
                                 , endType: endType);                    
                }
            }
        }

        /// <summary>
        /// Same flow as ClickOnWallShorthen with LenthenOneEnd. That mode is not one of the two
        /// cases ProceedEndToEndJT_OneEnd handles, so at end-to-end meetings the first step only
        /// disallows joins.
        /// </summary>
        internal void ClickOnWallLengthen(Wall wall, WallEndType endType, double gapDistance)
        {
            bool success = true;

            Transaction transA = new Transaction(wall.Document, "aa");
            transA.Start();
            try
            {
                success = this.DisallowWallJoinsToOneEnd(wall
                    , gapDistanceInFeet: gapDistance
                    , shorteningType: WallShorteningType.LenthenOneEnd
                    , endType: endType
                    , fromUser: true
                    , useTypeConfig: true
                    );
            }
            catch
            {
            }
            transA.Commit();

            if (success == false)
            {
                if (IsUnjoinAllowedFromTypesConfig(wall))
                {
                    this.TryToDo(wall, 0, WallShorteningType.LenthenOneEnd
                                 , endType);                    
                }
            }
        }

        /// <summary>
        /// Reverses the stored edit at the clicked end through the wall's WallEnds record;
        /// WallEnds.Reverse receives only the end type and the command data. Nothing happens when
        /// the type forbids unjoining or no record exists, and no transaction is opened here.
        /// </summary>
        internal void ClickOnWallReverse(Wall wall, WallEndType endType)
        {
            WallJoinsConfiguration settings = WallJoinsConfiguration.GetConfiguration();
            if (IsUnjoinAllowedFromTypesConfig(wall))
            {
                this.DisallowWallJoinsToOneEndReverse(wall
                    , gapDistanceInFeet: settings.GapDistanceInFeet
                    , shorteningType: WallShorteningType.ShorthenOneEnd
                    , endType: endType
                    );
            }            
        }

        /// <summary>
        /// Unjoins one end of a wall and edits each connection found there. Returns false only for
        /// a user call with no connection found, which the click handlers take as the cue to fall
        /// back to stored records.
        /// </summary>
        public bool DisallowWallJoinsToOneEnd(Wall wall, 
            double gapDistanceInFeet , 
            WallShorteningType shorteningType , 
            WallEndType endType,
            bool fromUser = true,
            bool useTypeConfig = true)
{
            List<WallsToConnectJoin> wallsToShort = new List<WallsToConnectJoin>();
            WallConnections.InvestigateWallsConnectionsOneEnd(ref wallsToShort, wall
                             , endType);

            // The clicked end is unjoined here according to the wall's own type; the handlers
            // below unjoin the partner ends.
            if (IsUnjoinAllowedFromTypesConfig(wall))
            {
                // Disable Joins
                WallUtilities.DisallowWallJoinAtEnd(wall, endType);
            }
           

            // Failures are swallowed per connection, so the result reflects only whether
            // connections were found, not whether the edits succeeded.
            foreach (WallsToConnectJoin wtc in wallsToShort)
            {
                
                try
                {
                    switch (wtc.connectionType)
                    {
                        case WallConnectionType.EndToEnd:
                            ProceedEndToEndJT_OneEnd(wtc, gapDistanceInFeet, shorteningType, useTypeConfig);
                            break;
                        case WallConnectionType.TType:
                            // T meetings ignore the mode and useTypeConfig; ProceedTJT2 always
                            // looks up the joiner's type gap.
                            ProceedTJT2(wtc, gapDistanceInFeet );
                            break;
                    }
                }
                catch
                {
                }
            }
            if (wallsToShort.Count == 0 && fromUser==true)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Lets the WallEnds record saved by an earlier run lengthen or shorten its already
        /// unjoined end. It uses the _commandData field, so the application comes from the
        /// constructor or the last list run.
        /// </summary>
        private void TryToDo(Wall wall, double gapDistanceInFeet
            , WallShorteningType shorteningType
            , WallEndType endType)
        {
            WallEnds wallEnds = Controls.Modify2MenuCommands.WallJoinsPersistance.GetWallJoinInformation(wall);
            if (wallEnds != null)
            {
                wallEnds.LengthenOrShorthenAlreadyDisjoined(gapDistanceInFeet,
                    shorteningType, endType, _commandData);
            }
            else
            {
                return;
            }
        }

        private void DisallowWallJoinsToOneEndReverse(Wall wall, double gapDistanceInFeet, WallShorteningType shorteningType, WallEndType endType)
        {
            ProceedEndToEndJT_OneEndReverse(wall,gapDistanceInFeet,shorteningType,endType);
        }

        /// <summary>
        /// Single-click version of ProceedEndToEndJT, where the mode alone picks the roles.
        /// ShorthenOneEnd shortens Wall0 and lengthens Wall1, and ShorthenTheOtherEnd does the
        /// reverse, without looking at the selection.
        /// </summary>
        private void ProceedEndToEndJT_OneEnd(WallsToConnectJoin wtc
            , Double gapDistanceInFeet
            , WallShorteningType shorteningType
            , Boolean useTypeConfig)
        {
            Boolean wall0Selected, wall1Selected;
            wall0Selected = IsUnjoinAllowedFromTypesConfig(wtc.Wall0);
            wall1Selected = IsUnjoinAllowedFromTypesConfig(wtc.Wall1);
            if ((!wall0Selected) && (!wall1Selected))
            {
                return;
            }
            #region splitEnds old WallEnds of this Wall / or create a new one
            WallEnds we_0 = Controls.Modify2MenuCommands.WallJoinsPersistance.GetWallJoinInformation(wtc.Wall0);
            WallEnds we_1 = Controls.Modify2MenuCommands.WallJoinsPersistance.GetWallJoinInformation(wtc.Wall1);
            if (we_0 == null)
            {
                we_0 = new WallEnds(wtc.Wall0);
            }
            if (we_1 == null)
            {
                we_1 = new WallEnds(wtc.Wall1);
            }
            #endregion

            WallEndInformation we0_information = null;
            WallEndInformation we1_information = null;

            // Other modes leave both records null, so only the joins are disallowed below and
            // nothing is saved.
            switch (shorteningType)
            {
                case WallShorteningType.ShorthenOneEnd:
                    if (useTypeConfig)
                    {
                        gapDistanceInFeet = GetGapDistanceFromTypesConfig(wtc.Wall0, gapDistanceInFeet);
                    }

                    #region shorten wall0 and get new start-points for lengthening wall1
                    if (wall0Selected)
                    {
                        we0_information = new WallEndInformation(
                            MyGeometry.GetEndPoint(MyGeometry.GetLocationCurveCurve(wtc.Wall0)
                                                   , (int) wtc.Wall0EndType)
                            , wtc.Wall0EndType
                            , shorten: true
                            , makeLonger: false
                            , gabDistanceInFeet: gapDistanceInFeet);

                        MakeWallShorter(_commandData
                                        , wtc.Wall0
                                        , wtc.Wall1
                                        , (int) wtc.Wall0EndType
                                        , gapDistanceInFeet
                                        , WallShorteningType.AtStartPoint);
                    }
                    if (wall1Selected)
                    {
                        we1_information = new WallEndInformation(
                            MyGeometry.GetEndPoint(MyGeometry.GetLocationCurveCurve(wtc.Wall1)
                                                   , (int) wtc.Wall1EndType)
                            , wtc.Wall1EndType
                            , shorten: false
                            , makeLonger: true
                            , gabDistanceInFeet: gapDistanceInFeet);
                        MakeWallLonger(_commandData
                                       , wtc.Wall1
                                       , wtc.Wall0
                                       , (int) wtc.Wall1EndType
                            );
                    }
                    #endregion
                    break;

                case WallShorteningType.ShorthenTheOtherEnd:
                    if (useTypeConfig)
                    {
                        gapDistanceInFeet = GetGapDistanceFromTypesConfig(wtc.Wall1, gapDistanceInFeet);
                    }
                    #region shorten wall1 and get new start-points for lengthening wall0
                    if (wall1Selected)
                    {
                        we1_information = new WallEndInformation(
                            MyGeometry.GetEndPoint(MyGeometry.GetLocationCurveCurve(wtc.Wall1)
                                                   , (int) wtc.Wall1EndType)
                            , wtc.Wall1EndType
                            , shorten: true
                            , makeLonger: false
                            , gabDistanceInFeet: gapDistanceInFeet);
                        MakeWallShorter(_commandData
                                        , wtc.Wall1
                                        , wtc.Wall0
                                        , (int) wtc.Wall1EndType
                                        , gapDistanceInFeet
                                        , WallShorteningType.AtStartPoint);
                    }
                    if (wall0Selected)
                    {
                        we0_information = new WallEndInformation(
                            MyGeometry.GetEndPoint(MyGeometry.GetLocationCurveCurve(wtc.Wall0)
                                                   , (int) wtc.Wall0EndType)
                            , wtc.Wall0EndType
                            , shorten: false
                            , makeLonger: true
                            , gabDistanceInFeet: gapDistanceInFeet);
                        MakeWallLonger(_commandData
                                       , wtc.Wall0
                                       , wtc.Wall1
                                       , (int) wtc.Wall0EndType
                            );
                    }
                    #endregion
                    break;
            }

            #region Disable Joins

            // Unlike ProceedEndToEndJT, joins are disallowed here after the curves are edited.
            if (wall0Selected)
            {
                WallUtilities.DisallowWallJoinAtEnd(wtc.Wall0, wtc.Wall0EndType);
            }
            if (wall1Selected)
            {
                WallUtilities.DisallowWallJoinAtEnd(wtc.Wall1, wtc.Wall1EndType);
            }
            #endregion
            #region save 2 configs
            if (we0_information != null)
            {
                we0_information.AddJoiningWall(new IdWallEndType(wtc.Wall1.Id, wtc.Wall1EndType));
                we_0.AddWallEndInformation(we0_information);
                Controls.Modify2MenuCommands.WallJoinsPersistance.SetWallJoinInformation(wtc.Wall0, we_0);
            }
            if (we1_information != null)
            {
                we1_information.AddJoiningWall(new IdWallEndType(wtc.Wall0.Id, wtc.Wall0EndType));
                we_1.AddWallEndInformation(we1_information);
                Controls.Modify2MenuCommands.WallJoinsPersistance.SetWallJoinInformation(wtc.Wall1, we_1);
            }
            #endregion
        }

        /// <summary>
        /// Returns early without a record; otherwise WallEnds.Reverse handles the clicked end.
        /// </summary>
        private void ProceedEndToEndJT_OneEndReverse(Wall wall
            , Double gapDistanceInFeet
            , WallShorteningType shorteningType, WallEndType endType)
        {
            #region splitEnds old WallEnds of this Wall / or create a new one
            WallEnds we_0 = Controls.Modify2MenuCommands.WallJoinsPersistance.GetWallJoinInformation(wall);
            
            if (we_0 == null)
            {
                return;
            }
            
            #endregion

            we_0.Reverse(endType, _commandData, false);
        }

        /// <summary>
        /// This is the T-meeting handler for single-end clicks. Unlike ProceedTJT, it does not
        /// disallow joins before editing the curve.
        /// </summary>
        private void ProceedTJT2(WallsToConnectJoin wtc, Double gapDistanceInFeet)
        {
            // A forbidden type returns before any lookup or geometry work.
            if (!IsUnjoinAllowedFromTypesConfig(wtc.TTypeJoiner))
            {
                return;
            }
            // The type gap is applied on every call, with the passed gap as default. ProceedTJT,
            // by contrast, first checks the type-config flag.
            gapDistanceInFeet = GetGapDistanceFromTypesConfig(wtc.TTypeJoiner, gapDistanceInFeet);
            LocationCurve lc = MyGeometry.GetLocationCurve(wtc.TTypeJoiner);
            Plane p0;
            Plane p1;
            WallUtilities.GetWallSideFacesPlanes(wtc.TTypeJoinsTo, out p0, out p1);

            // find out, where to put the new End

            XYZ intersectionStart0 = MyGeometry.LinePlaneIntersection(p0.Normal, p0.Origin
                                                                      , MyGeometry.GetEndPoint(lc.Curve,
                                                                                               (int) wtc.Wall0EndType)
                                                                      , MyGeometry.GetEndPoint(lc.Curve,
                                                                                               (int) wtc.Wall0EndType) +
                                                                        (lc.Curve as Line).Direction*100);
            XYZ intersectionStart1 = MyGeometry.LinePlaneIntersection(p1.Normal, p1.Origin
                                                                      , MyGeometry.GetEndPoint(lc.Curve,
                                                                                               (int) wtc.Wall0EndType)
                                                                      , MyGeometry.GetEndPoint(lc.Curve,
                                                                                               (int) wtc.Wall0EndType) +
                                                                        (lc.Curve as Line).Direction*100);

            

            // Records are read through Wall0 and Wall1 and saved through TTypeJoiner and
            // TTypeJoinsTo, as in ProceedTJT.
            WallEnds we_0 = Controls.Modify2MenuCommands.WallJoinsPersistance.GetWallJoinInformation(wtc.Wall0);
            WallEnds we_1 = Controls.Modify2MenuCommands.WallJoinsPersistance.GetWallJoinInformation(wtc.Wall1);
            if (we_0 == null)
            {
                we_0 = new WallEnds(wtc.Wall0);
            }
            if (we_1 == null)
            {
                we_1 = new WallEnds(wtc.Wall1);
            }

            WallEndInformation we0_information;
            WallEndInformation we1_information;
            XYZ newStartPoint;
            // Same end-point choice as ProceedTJT: a moved start keeps index 1, a moved end keeps
            // index 0, and each goes to the nearer face plus the gap.
            if (wtc.Wall0EndType == WallEndType.Start)
            {
                Double distToStart0 = intersectionStart0.DistanceTo(MyGeometry.GetEndPoint(lc.Curve, 1));
                Double distToStart1 = intersectionStart1.DistanceTo(MyGeometry.GetEndPoint(lc.Curve, 1));

                if (distToStart1 > distToStart0)
                {
                    newStartPoint = intersectionStart0;
                    newStartPoint = intersectionStart0 + (lc.Curve as Line).Direction*gapDistanceInFeet;
                }
                else
                {
                    newStartPoint = intersectionStart1;
                    newStartPoint = intersectionStart1 + (lc.Curve as Line).Direction*gapDistanceInFeet;
                }

                we0_information = new WallEndInformation(
                    MyGeometry.GetEndPoint(lc.Curve, (int) wtc.Wall0EndType)
                    , wtc.Wall0EndType
                    , shorten: true
                    , makeLonger: false
                    , gabDistanceInFeet: gapDistanceInFeet);
                we1_information = new WallEndInformation(
                    null, wtc.Wall1EndType
                    , shorten: false
                    , makeLonger: false
                    , gabDistanceInFeet: -1);

                lc.Curve = MyGeometry.NewLineBound(_commandData.Application.Application.Create,
                                                   newStartPoint
                                                   , MyGeometry.GetEndPoint(lc.Curve, 1)
                    );
            }
            else
            {
                Double distToStart0 = intersectionStart0.DistanceTo(MyGeometry.GetEndPoint(lc.Curve, 0));
                Double distToStart1 = intersectionStart1.DistanceTo(MyGeometry.GetEndPoint(lc.Curve, 0));

                if (distToStart1 > distToStart0)
                {
                    newStartPoint = intersectionStart0;
                    newStartPoint = intersectionStart0 + ((lc.Curve as Line).Direction).Negate()*gapDistanceInFeet;
                }
                else
                {
                    newStartPoint = intersectionStart1;
                    newStartPoint = intersectionStart1 + ((lc.Curve as Line).Direction).Negate()*gapDistanceInFeet;
                }

                we0_information = new WallEndInformation(
                    MyGeometry.GetEndPoint(lc.Curve, (int) wtc.Wall0EndType)
                    , wtc.Wall0EndType
                    , shorten: true
                    , makeLonger: false
                    , gabDistanceInFeet: gapDistanceInFeet);
                we1_information = new WallEndInformation(
                    null, wtc.Wall1EndType
                    , shorten: false
                    , makeLonger: false
                    , gabDistanceInFeet: -1);

                lc.Curve = MyGeometry.NewLineBound(_commandData.Application.Application.Create,
                                                   MyGeometry.GetEndPoint(lc.Curve, 0)
                                                   , newStartPoint
                    );
            }

            we0_information.AddJoiningWall(new IdWallEndType(wtc.Wall1.Id, wtc.Wall1EndType));
            we_0.AddWallEndInformation(we0_information);
            Controls.Modify2MenuCommands.WallJoinsPersistance.SetWallJoinInformation(wtc.TTypeJoiner, we_0);

            we0_information.AddJoiningWall(new IdWallEndType(wtc.Wall1.Id, wtc.Wall1EndType));
            we1_information.AddJoiningWall(new IdWallEndType(wtc.Wall0.Id, wtc.Wall0EndType));

            we_0.AddWallEndInformation(we0_information);
            we_1.AddWallEndInformation(we1_information);

            // Both walls' records end up saved: the joiner's under TTypeJoiner and the marker
            // under TTypeJoinsTo.
            Controls.Modify2MenuCommands.WallJoinsPersistance.SetWallJoinInformation(wtc.TTypeJoiner, we_0);
            Controls.Modify2MenuCommands.WallJoinsPersistance.SetWallJoinInformation(wtc.TTypeJoinsTo, we_1);
        }

        /// <summary>
        /// Applies the global gap to walls that already carry records. Walls without one are
        /// skipped and get no transaction.
        /// </summary>
        public void ChangeGapDistanceFromConfig(List<Wall> selectedWalls)
        {
            WallJoinsConfiguration settings = WallJoinsConfiguration.GetConfiguration();

            // One Transaction object is started for each processed wall and committed in finally.
            // Each wall's change is therefore committed even when the gap change throws, and the
            // exception then ends the loop.
            Transaction transaction = new Transaction(_commandData.Application.ActiveUIDocument.Document, "aa");
            foreach (Wall w in selectedWalls)
            {
                WallEnds wes = Controls.Modify2MenuCommands.WallJoinsPersistance.GetWallJoinInformation(w);
                if (wes == null)
                {
                    continue;
                }
                transaction.Start();
                try
                {
                    // The record recomputes both ends with the new gap and is then saved back.
                    wes.ChangeGapDistanceBothEnds(settings.GapDistanceInFeet, _commandData);
                    Controls.Modify2MenuCommands.WallJoinsPersistance.SetWallJoinInformation(w, wes);
                }
                finally
                {
                    transaction.Commit();
                }
            }
        }
        /// <summary>
        /// Same as ChangeGapDistanceFromConfig, but each wall gets its type's gap with the global
        /// gap as default.
        /// </summary>
        public void ChangeGapDistanceFromTYPEConfig(List<Wall> selectedWalls)
        {
            WallJoinsConfiguration settings = WallJoinsConfiguration.GetConfiguration();

            Transaction transaction = new Transaction(_commandData.Application.ActiveUIDocument.Document, "aa");
            foreach (Wall w in selectedWalls)
            {
                WallEnds wes = Controls.Modify2MenuCommands.WallJoinsPersistance.GetWallJoinInformation(w);
                if (wes == null)
                {
                    continue;
                }
                transaction.Start();
                try
                {
                    // Called without the try used in GetGapDistanceFromTypesConfig. A throwing
                    // lookup therefore leaves the loop after the commit in finally.
                    Double gapDistance = _wallTypesConfig.GetGapDistanceForType(w, settings.GapDistanceInFeet);
                    wes.ChangeGapDistanceBothEnds(gapDistance, _commandData);
                    Controls.Modify2MenuCommands.WallJoinsPersistance.SetWallJoinInformation(w, wes);
                }
                finally
                {
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Click variant for one wall with an explicit gap. It opens no transaction itself and does
        /// nothing for a wall without a record.
        /// </summary>
        public void ChangeGapDistanceFromConfigClick(Wall wall, double gap)
        {
            WallEnds wes = Controls.Modify2MenuCommands.WallJoinsPersistance.GetWallJoinInformation(wall);
            if (wes != null)
            {
               
                    wes.ChangeGapDistanceBothEnds(gap, _commandData);
                    Controls.Modify2MenuCommands.WallJoinsPersistance.SetWallJoinInformation(wall, wes);
                
            }
        }
    }
}
