/*
 * Keeps, for each wall, a serializable record of how each of its ends (start, end, middle) was
 * joined before it was shortened or lengthened, and uses that record to undo, redo or resize those
 * edits. WallEnds holds the wall id, a location curve and a dictionary from end type to
 * WallEndInformation, which stores the original end point, the gap, the shortened and lengthened
 * flags and the walls joined there. Reverse and LengthenOrShorthenAlreadyDisjoined first call
 * ResoreToOriginalState, which commits a chain of separate transactions that put end points back
 * and switch join permissions. They then hand the wall to WallJoinsManager in one more
 * transaction. Gap changes measure the current gap from geometry and move the end by the
 * difference, loading joined walls' records through WallJoinsPersistance.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using View = Autodesk.Revit.DB.View;
using Tallenex.Revit.LorroZo.BID.WallJoins.Enums;
using Tallenex.Revit.LorroZo.Common;
using Tallenex.Revit.LorroZo.Common.FormSettings;
using Tallenex.Revit.LorroZo.Common.Controls.Modify2MenuCommands;

namespace Tallenex.Revit.LorroZo.BID.WallJoins
{
    /// <summary>
    /// Join record for one wall, with public fields and a parameterless constructor so it can be
    /// serialized together with its SerializableDictionary.
    /// </summary>
    public class WallEnds
    {
        /// <summary>
        /// Snapshot of the wall's location curve taken at construction; it changes only through
        /// SetLocationCurve, not when the wall is edited.
        /// </summary>
        public Curve Lc;


        /// <summary>
        /// Used to look the wall up again in the active document and passed to RestoreOriginal as
        /// the wall to edit.
        /// </summary>
        public ElementId Id;

        #region Join information

        /// <summary>
        /// Null until the first AddWallEndInformation call. Public methods check for null and for
        /// the key, but the private restore and join helpers assume the entry for the requested end
        /// exists.
        /// </summary>
        public SerializableDictionary<WallEndType, WallEndInformation> wallEnds;

        public double Ver = 1.0;

        #endregion Join information

        #region Constructors

        /// <summary>
        /// Serialisation...
        /// </summary>
        public WallEnds()
        {
        }

        /// <summary>
        /// Takes the id and current location curve from the wall and leaves wallEnds null until a
        /// record is added.
        /// </summary>
        public WallEnds(Wall wall)
        {
            this.Id = wall.Id;
            Lc = MyGeometry.GetLocationCurveCurve(wall);
        }

        public void SetLocationCurve(Curve locationCurve)
        {
            Lc = locationCurve;
        }

        #endregion Constructors

        /// <summary>
        /// Creates the dictionary on first use. Entries are keyed by wei.EndType, so adding a
        /// second record for the same end replaces the first and there is at most one record per
        /// end.
        /// </summary>
        internal void AddWallEndInformation(WallEndInformation wei)
        {
            if (wallEnds == null)
            {
                wallEnds = new SerializableDictionary<WallEndType, WallEndInformation>();
            }
            if (wallEnds.ContainsKey(wei.EndType))
            {
                wallEnds[wei.EndType] = wei;
            }
            else
            {
                wallEnds[wei.EndType] = wei;
            }
        }

        /// <summary>
        /// Undoes a recorded shortening or lengthening at one end. Nothing happens if there is no
        /// record for the end, or if the end is shortened and a joined wall's matching end is
        /// shortened too. Otherwise the end is restored and the opposite operation is applied with
        /// a gap of 0. If neither flag is set, the final transaction commits with no change.
        /// </summary>
        public void Reverse(WallEndType endType, ExternalCommandData commandData, bool useTypeConfig = false)
        {
            if (wallEnds != null)
            {
                if (wallEnds.ContainsKey(endType) && wallEnds[endType] != null)
                {
                    // no rool back for this shorten
                    if (this.wallEnds[endType].IsShorthenedAndConnectingShorthenedToo(commandData.Application.ActiveUIDocument.Document))
                    {
                        return;
                    }

                    // Fetched before the restore because ResoreToOriginalState and the join
                    // manager both work on this wall instance.
                    Wall wall = WallUtilities.GetWall(Id,commandData);

                    ResoreToOriginalState(endType, commandData, wall);

                    Autodesk.Revit.DB.Document doc = commandData.Application.ActiveUIDocument.Document;

                    // ResoreToOriginalState has already committed all of its own transactions, so
                    // this one does not overlap them.
                    Transaction t = new Transaction(doc, "aa");
                    t.Start();

                    WallJoinsManager wjm = new WallJoinsManager(commandData);
                    // A recorded shortening is answered with LenthenOneEnd and a recorded
                    // lengthening with ShorthenOneEnd; the flags are read after the restore, which
                    // does not change them.
                    if (wallEnds[endType].Shortened)
                    {
                        wjm.DisallowWallJoinsToOneEnd(wall, 0, WallShorteningType.LenthenOneEnd, endType, false, true);
                    }
                    else if (wallEnds[endType].Lengthened)
                    {
                        wjm.DisallowWallJoinsToOneEnd(wall, 0, WallShorteningType.ShorthenOneEnd, endType, false, true);
                    }

                    t.Commit();
                }
            }
        }

        /// <summary>
        /// Reuses one Transaction object, starting and committing it six times, so each step sees
        /// the committed result of the previous one. The order is: move end points back on this
        /// wall and on the joined walls' matching ends, allow joins at this end, allow joins at the
        /// joined ends, regenerate and disallow this end, allow it again, then nudge the wall.
        /// </summary>
        public void ResoreToOriginalState(WallEndType endType, ExternalCommandData commandData, Wall wall)
        {
            Autodesk.Revit.DB.Document doc = commandData.Application.ActiveUIDocument.Document;

            Transaction t = new Transaction(doc, "aa");
            t.Start();
            // The NoAllow variant swallows any exception, so a missing entry or a failed restore
            // still lets the later steps run.
            RestoreOriginalJoinedStateNoAllow(endType, commandData);
            t.Commit();

            t.Start();
            WallUtilities.AllowWallJoinAtEnd(wall, endType);
            t.Commit();

            t.Start();
            AllowJoining(endType, commandData);
            t.Commit();

            // The regeneration comes first so the disallow acts on the geometry already updated by
            // the earlier commits; the permission is then switched back on in its own commit.
            t.Start();
            commandData.Application.ActiveUIDocument.Document.Regenerate();
            WallUtilities.DisallowWallJoinAtEnd(wall, endType);
            t.Commit();

            t.Start();
            WallUtilities.AllowWallJoinAtEnd(wall, endType);
            t.Commit();

            /// !!! this is needed

            // have to do this to regevaluate with the type rules, but if moved with the end then no point
            t.Start();

            {
                try
                {
                    // Moves the whole wall 0.0001 feet along its location line. If the curve is
                    // not a Line the cast gives null, and the exception is swallowed so the commit
                    // still runs.
                    wall.Location.Move((MyGeometry.GetLocationCurveCurve(wall) as Line).Direction * 0.0001);
                }
                catch
                {
                }
            }

            t.Commit();
        }

        /// <summary>
        /// Like RestoreOriginalJoinedStateNoAllow, but it also allows joining at each joined wall's
        /// end. Exceptions are not caught here, and each joined wall's record must have an entry
        /// for its joined end.
        /// </summary>
        private void RestoreOriginalJoinedState(WallEndType endType, ExternalCommandData commandData)
        {
            wallEnds[endType].RestoreOriginal(Id, commandData, endType);

            foreach (IdWallEndType idwallEndType in wallEnds[endType].JoinsTo)
            {
                Wall wall = idwallEndType.GetWall(commandData.Application.ActiveUIDocument.Document);
                if (wall != null)
                {
                    WallUtilities.AllowWallJoinAtEnd(wall, idwallEndType.EndType);

                    // dont forget to fix the joining wall's information too.

                    WallEnds jwi = WallJoinsPersistance.GetWallJoinInformation(wall);

                    if (jwi != null)
                    {
                        jwi.wallEnds[idwallEndType.EndType].RestoreOriginal(jwi.Id, commandData, idwallEndType.EndType);
                    }
                }
            }
        }

        /// <summary>
        /// Restores this wall's end, then the matching end of each joined wall that still exists
        /// and has a persisted record. It does not save those joined records back.
        /// </summary>
        private void RestoreOriginalJoinedStateNoAllow(WallEndType endType, ExternalCommandData commandData)
        {
            try
            {
                wallEnds[endType].RestoreOriginal(Id, commandData, endType);

                foreach (IdWallEndType idwallEndType in wallEnds[endType].JoinsTo)
                {
                    Wall wall = idwallEndType.GetWall(commandData.Application.ActiveUIDocument.Document);
                    if (wall != null)
                    {
                        // dont forget to fix the joining wall's information too.

                        WallEnds jwi = WallJoinsPersistance.GetWallJoinInformation(wall);

                        if (jwi != null)
                        {
                            jwi.wallEnds[idwallEndType.EndType].RestoreOriginal(jwi.Id, commandData, idwallEndType.EndType);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Re-enables joining at the recorded end of every joined wall still in the document. It
        /// needs an entry for endType with a non-null JoinsTo.
        /// </summary>
        private void AllowJoining(WallEndType endType, ExternalCommandData commandData)
        {
            foreach (IdWallEndType idwallEndType in wallEnds[endType].JoinsTo)
            {
                Wall wall = idwallEndType.GetWall(commandData.Application.ActiveUIDocument.Document);
                if (wall != null)
                {
                    WallUtilities.AllowWallJoinAtEnd(wall, idwallEndType.EndType);
                }
            }
        }

        /// <summary>
        /// Switches an end that was already disjoined from shortened to lengthened or back. It
        /// returns early on a request to shorten an end that is shortened and whose joined end is
        /// also shortened, and on a request that repeats the end's current flag. The distance
        /// applied is the end's stored GapDistance. Example: a Shortened end asked to LenthenOneEnd
        /// is restored, then passed to the join manager as LenthenOneEnd with its stored gap.
        /// </summary>
        internal void LengthenOrShorthenAlreadyDisjoined(double gapDistanceInFeet, WallShorteningType shorteningType, WallEndType endType, ExternalCommandData commandData)
        {
            if (wallEnds != null)
            {
                if (wallEnds.ContainsKey(endType) && wallEnds[endType] != null)
                {
                    // no rool back for this shorten
                    if (this.wallEnds[endType].IsShorthenedAndConnectingShorthenedToo(commandData.Application.ActiveUIDocument.Document) && shorteningType == WallShorteningType.ShorthenOneEnd)
                    {
                        return;
                    }

                    // can not lengthen or shoren ether
                    if ((this.wallEnds[endType].Shortened && shorteningType == WallShorteningType.ShorthenOneEnd) ||
                        (this.wallEnds[endType].Lengthened && shorteningType == WallShorteningType.LenthenOneEnd))
                    {
                        return;
                    }

                    Wall wall = WallUtilities.GetWall(Id, commandData);

                    // The restore runs even when no flag matches below, so a request on an end
                    // with neither flag set only restores it.
                    ResoreToOriginalState(endType, commandData, wall);

                    Autodesk.Revit.DB.Document doc = commandData.Application.ActiveUIDocument.Document;

                    Transaction t = new Transaction(doc, "aa");

                    // if previously shortened can only lengthen again

                    t.Start();
                    WallJoinsManager wjm = new WallJoinsManager(commandData);
                    if (wallEnds[endType].Shortened && shorteningType == WallShorteningType.LenthenOneEnd)
                    {
                        wjm.DisallowWallJoinsToOneEnd(wall, wallEnds[endType].GapDistance, WallShorteningType.LenthenOneEnd, endType, false, true);
                    }
                    else if (wallEnds[endType].Lengthened && shorteningType == WallShorteningType.ShorthenOneEnd)
                    {
                        wjm.DisallowWallJoinsToOneEnd(wall, wallEnds[endType].GapDistance, WallShorteningType.ShorthenOneEnd, endType, false, true);
                    }

                    t.Commit();
                }
            }
        }

        /// <summary>
        /// Start and End are resized on this wall; for the middle, the change goes to the walls
        /// joined at this wall's middle.
        /// </summary>
        internal void ChangeGapDistanceBothEnds(double newGapDistance, ExternalCommandData commandData)
        {
            ChangeGapDistanceOneEnd(newGapDistance, WallEndType.Start, commandData);
            ChangeGapDistanceOneEnd(newGapDistance, WallEndType.End, commandData);
            ChangeGapDistanceOneEndMidlle(newGapDistance, WallEndType.Midlle, commandData);
        }

        /// <summary>
        /// Only acts on a shortened end. The move is the requested gap minus the gap measured from
        /// geometry, not the stored one. Example: measured 0.5, requested 0.8 gives +0.3, so the
        /// wall is made 0.3 shorter; requested 0.2 gives -0.3, so it is made 0.3 longer. A
        /// measurement of -1 means no gap was found, and nothing changes.
        /// </summary>
        private void ChangeGapDistanceOneEnd(double newGapDistance, WallEndType endType, ExternalCommandData commandData, bool firstTime = true)
        {
            if (wallEnds != null)
            {
                if (wallEnds.ContainsKey(endType) && wallEnds[endType] != null)
                {
                    double calculatedDistance = 0;
                    double newLengthToGoTo = newGapDistance - wallEnds[endType].GapDistance;

                    if (wallEnds[endType].Shortened)
                    {
                        Wall wall = WallUtilities.GetWall(Id, commandData.Application.ActiveUIDocument.Document);

                        calculatedDistance = RecalculateGapDistance(wall, endType, commandData);

                        if (calculatedDistance != -1)
                        {
                            newLengthToGoTo = newGapDistance - calculatedDistance;

                            if (wall != null)
                            {
                                XYZ retPoint = null;
                                if (newLengthToGoTo > 0)
                                {
                                    retPoint = WallUtilities.MakeWallShorter(wall, (int)endType, newLengthToGoTo, commandData.Application.ActiveUIDocument.Document);
                                }
                                else
                                {
                                    newLengthToGoTo = Math.Abs(newLengthToGoTo);
                                    retPoint = WallUtilities.MakeWallLonger(wall, (int)endType, newLengthToGoTo, commandData.Application.ActiveUIDocument.Document);
                                }

                                // The stored gap is updated only when the wall utility returns a
                                // point, so a failed move leaves the record as it was.
                                if (retPoint != null)
                                {
                                    wallEnds[endType].GapDistance = newGapDistance;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For each wall joined at this wall's middle, resizes the gap at that wall's recorded end
        /// and writes its record back through WallJoinsPersistance. This wall's own record is not
        /// changed.
        /// </summary>
        private void ChangeGapDistanceOneEndMidlle(double newGapDistance, WallEndType endType, ExternalCommandData commandData)
        {
            if (wallEnds != null)
            {
                if (wallEnds.ContainsKey(endType) && wallEnds[endType] != null)
                {
                    if (endType == WallEndType.Midlle)
                    {
                        foreach (IdWallEndType idwallEndType in wallEnds[endType].JoinsTo)
                        {
                            Wall wall = idwallEndType.GetWall(commandData.Application.ActiveUIDocument.Document);
                            if (wall != null)
                            {
                                // dont forget to fix the joining wall's information too.

                                WallEnds jwi = WallJoinsPersistance.GetWallJoinInformation(wall);

                                if (jwi != null)
                                {
                                    jwi.ChangeGapDistanceOneEnd(newGapDistance, idwallEndType.EndType, commandData, false);

                                    WallJoinsPersistance.SetWallJoinInformation(wall, jwi);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Measures the current gap at one end, returning -1 when none is found. The first joined
        /// wall whose extended curve gives a projection decides the result, because both branches
        /// return. A head-on join is detected when the vector from the end point to its projection
        /// lies along the wall's direction. Otherwise the wall's unbound line is intersected with
        /// the joined wall's line and the same test is repeated.
        /// </summary>
        private double RecalculateGapDistance(Wall wall, WallEndType endType, ExternalCommandData commandData)
        {
            XYZ wallEndPoint = WallUtilities.GetWallEndPoint(wall, (int)endType);
            LocationCurve wallLc = MyGeometry.GetLocationCurve(wall);

            if (wallEndPoint != null)
            {
                // find where is the latest intersection, testing for now only with one wall connecting ...
                foreach (IdWallEndType idwallEndType in wallEnds[endType].JoinsTo)
                {
                    Wall joinedWall = idwallEndType.GetWall(commandData.Application.ActiveUIDocument.Document);
                    if (joinedWall == null)
                    {
                        continue;
                    }

                    LocationCurve joinedLc = MyGeometry.GetLocationCurve(joinedWall);

                    // The joined curve is lengthened before projecting, so an end lying past the
                    // joined wall's own ends still gets a projection.
                    Curve extLc = WallUtilities.LengthenCurve(joinedLc.Curve, commandData.Application.ActiveUIDocument.Document);

                    XYZ intersectionPoint = MyGeometry.GetPointProjected(extLc, wallEndPoint);

                    if (intersectionPoint != null)
                    {
                        XYZ vectorStart = MyGeometry.GetVector(wallEndPoint, intersectionPoint);

                        XYZ wallVector = (wallLc.Curve as Line).Direction;

                        if (vectorStart.IsAlmostEqualTo(wallVector) || vectorStart.IsAlmostEqualTo(wallVector.Negate()))
                        {
                            double calculatedDistance0 = GetGapDistanceBetweenWalls(wall, joinedWall, endType, idwallEndType.EndType, commandData);

                            return calculatedDistance0;
                        }
                        else
                        {
                            try
                            {
                                Line primaryWallLocationLine = joinedLc.Curve as Line;
                                if (primaryWallLocationLine != null)
                                {
                                    // Unbound line through the wall's first end point along its
                                    // start-to-end direction, used to find where the wall would
                                    // meet the joined wall at an angle.
                                    Line lcext = MyGeometry.NewLineUnbound(commandData.Application.Application.Create, MyGeometry.GetEndPoint(wallLc.Curve, 0),
                                        MyGeometry.GetVector(MyGeometry.GetEndPoint(wallLc.Curve, 0), MyGeometry.GetEndPoint(wallLc.Curve, 1)));

                                    if (joinedLc.Curve is Line)
                                    {
                                        intersectionPoint = MyGeometry.GetLinesIntersectionPoint(lcext, joinedLc.Curve as Line);

                                        if (intersectionPoint != null)
                                        {
                                            vectorStart = MyGeometry.GetVector(wallEndPoint, intersectionPoint);

                                            wallVector = (wallLc.Curve as Line).Direction;

                                            if (vectorStart.IsAlmostEqualTo(wallVector) || vectorStart.IsAlmostEqualTo(wallVector.Negate()))
                                            {
                                                double calculatedDistance0 = GetGapDistanceBetweenWalls(wall, joinedWall, endType, idwallEndType.EndType, commandData);

                                                return calculatedDistance0;
                                            }
                                        }
                                    }
                                }
                            }
                            catch
                            {
                            }

                            return -1;
                        }
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Intersects the wall's unbound location line with the planes of the joined wall's two
        /// side faces and returns the distance from the chosen end to the nearer one, which is the
        /// face it approaches. Example: an end 0.3 from the near face of a 0.6 thick wall gives d0
        /// = 0.3 and d1 = 0.9, so the result is 0.3.
        /// </summary>
        private double GetGapDistanceBetweenWalls(Wall wall, Wall joinedWall, WallEndType wallEndType, WallEndType joinedWallEndType, ExternalCommandData commandData)
        {
            // get the wall's lc material
            LocationCurve wallLc = MyGeometry.GetLocationCurve(wall);

            // get the joined wall 2 material faces planes
            Plane sideNormalPlane_0, sideNormalPlane_1;
            WallUtilities.GetWallSideFacesPlanes(joinedWall, out sideNormalPlane_0, out sideNormalPlane_1);

            // extend this walls lc so it woill definetly intersect with the joined wall's material planes
            Curve extendedCurve = WallUtilities.MakeCurveUnbound(wallLc.Curve, commandData.Application.ActiveUIDocument.Document);
            // Raw parameters 0 and 1 on the unbound curve give two distinct points, which define
            // the line for the plane intersection.
            XYZ p0 = extendedCurve.Evaluate(0, false);
            XYZ p1 = extendedCurve.Evaluate(1, false);

            // find the 2 intersections with the 2 planes
            XYZ resultSide0 = MyGeometry.LinePlaneIntersection(sideNormalPlane_0.Normal, sideNormalPlane_0.Origin, p0, p1);
            XYZ resultSide1 = MyGeometry.LinePlaneIntersection(sideNormalPlane_1.Normal, sideNormalPlane_1.Origin, p0, p1);

            XYZ wallEndPoint = MyGeometry.GetEndPoint(wallLc.Curve, (int)wallEndType);
            double d0 = wallEndPoint.DistanceTo(resultSide0);
            double d1 = wallEndPoint.DistanceTo(resultSide1);

            if (d0 < d1)
            {
                return d0;
            }

            return d1;
        }
    }

    /// <summary>
    /// Record for one end of a wall. The original end point is stored as three doubles and rebuilt
    /// by GetOrgPoint.
    /// </summary>
    public class WallEndInformation
    {
        /// <summary>
        /// Gap in feet last applied at this end. It is updated by ChangeGapDistanceOneEnd and used
        /// when LengthenOrShorthenAlreadyDisjoined switches the operation.
        /// </summary>
        public double GapDistance;

        public double OrgPointX;

        public double OrgPointY;

        public double OrgPointZ;

        public WallEndType EndType;

        /// <summary>
        /// Null until AddJoiningWall is first called; the methods that loop over it expect it to be
        /// set.
        /// </summary>
        public List<IdWallEndType> JoinsTo;

        /// <summary>
        /// Together with Lengthened, this decides which opposite operation Reverse applies and
        /// which requests LengthenOrShorthenAlreadyDisjoined ignores.
        /// </summary>
        public bool Shortened;

        public bool Lengthened;

        public double Ver = 1.0;

        public WallEndInformation()
        {
        }

        /// <summary>
        /// A null point leaves the coordinates at 0, so GetOrgPoint would later give the origin.
        /// </summary>
        public WallEndInformation(XYZ point, WallEndType endType, bool shortened, bool lengthened, double gapDistance = 0)
        {
            GapDistance = gapDistance;
            if (point != null)
            {
                OrgPointX = point.X;
                OrgPointY = point.Y;
                OrgPointZ = point.Z;
            }
            EndType = endType;
            Shortened = shortened;
            Lengthened = lengthened;
        }

        /// <summary>
        /// Duplicates are not checked, so the same joined wall can be listed twice.
        /// </summary>
        public void AddJoiningWall(IdWallEndType joiningWall)
        {
            if (JoinsTo == null)
            {
                JoinsTo = new List<IdWallEndType>() { joiningWall };
            }
            else
            {
                JoinsTo.Add(joiningWall);
            }
        }

        public XYZ GetOrgPoint()
        {
            try
            {
                return new XYZ(OrgPointX, OrgPointY, OrgPointZ);
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Rebuilds each ElementId from the stored integer and skips walls no longer in the
        /// document.
        /// </summary>
        public List<Wall> GetJoiningWalls(Autodesk.Revit.DB.Document doc)
        {
            List<Wall> ret = new List<Wall>();

            foreach (IdWallEndType wi in JoinsTo)
            {
                Wall w = WallUtilities.GetWall(new ElementId(wi.IdInt), doc);
                if (w != null)
                {
                    ret.Add(w);
                }
            }

            return ret;
        }

        /// <summary>
        /// Same as GetJoiningWalls but keeps only walls joined at their middle.
        /// </summary>
        public List<Wall> GetMiddleJoiningWalls(Autodesk.Revit.DB.Document doc)
        {
            List<Wall> ret = new List<Wall>();

            foreach (IdWallEndType wi in JoinsTo)
            {
                if (wi.EndType == WallEndType.Midlle)
                {
                    Wall w = WallUtilities.GetWall(new ElementId(wi.IdInt), doc);
                    if (w != null)
                    {
                        ret.Add(w);
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Moves only the Start or End point back to the stored original, keeping the opposite end
        /// where it is. A Midlle end or a non-line wall is left unchanged. Setting the location
        /// curve edits the document, so callers wrap it in an open transaction.
        /// </summary>
        public void RestoreOriginal(ElementId id, ExternalCommandData commandData, WallEndType endType)
        {
            Wall wall = WallUtilities.GetWall(id, commandData.Application.ActiveUIDocument.Document);

            if (wall != null)
            {
                LocationCurve wlc = MyGeometry.GetLocationCurve(wall);

                if (wlc.Curve is Line)
                {
                    XYZ orgPoint = GetOrgPoint();

                    if (endType == WallEndType.Start)
                    {
                        wlc.Curve = MyGeometry.NewLineBound(commandData.Application.Application.Create, orgPoint, MyGeometry.GetEndPoint(wlc.Curve, 1));
                    }
                    else if (endType == WallEndType.End)
                    {
                        wlc.Curve = MyGeometry.NewLineBound(commandData.Application.Application.Create, MyGeometry.GetEndPoint(wlc.Curve, 0), orgPoint);
                    }
                }
            }
        }

        /// <summary>
        /// Reports true only for a shortened end whose joined wall has a persisted record that is
        /// shortened at the joined end.
        /// </summary>
        internal bool IsShorthenedAndConnectingShorthenedToo(Autodesk.Revit.DB.Document doc)
        {
            if (Shortened)
            {
                return IsConnectingWallsShorthened(doc);
            }

            return false;
        }

        /// <summary>
        /// Reads each joined wall's persisted record at the end it was joined by. A missing entry
        /// throws inside the try and is counted as not shortened.
        /// </summary>
        internal bool IsConnectingWallsShorthened(Autodesk.Revit.DB.Document doc)
        {
            foreach (IdWallEndType jwi in JoinsTo)
            {
                Wall joinedWall = jwi.GetWall(doc);

                if (joinedWall != null)
                {
                    WallEnds joinedWi = WallJoinsPersistance.GetWallJoinInformation(joinedWall);

                    if (joinedWi != null)
                    {
                        try
                        {
                            if (joinedWi.wallEnds[jwi.EndType].Shortened)
                            {
                                return true;
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Unlike the constructor, this needs a non-null point.
        /// </summary>
        internal void SetOrgPoint(XYZ point)
        {
            OrgPointX = point.X;
            OrgPointY = point.Y;
            OrgPointZ = point.Z;
        }

        /// <summary>
        /// Returns the stored gap of the first joined end that is shortened, or 0 if there is none.
        /// Unlike IsConnectingWallsShorthened, it expects each joined record to have an entry for
        /// the joined end.
        /// </summary>
        internal double GetFirstConnectingShorthenedWallGap(Document doc)
        {
            foreach (IdWallEndType jwi in JoinsTo)
            {
                Wall joinedWall = jwi.GetWall(doc);

                if (joinedWall != null)
                {
                    WallEnds joinedWi = WallJoinsPersistance.GetWallJoinInformation(joinedWall);
                    if (joinedWi != null)
                    {
                        if (joinedWi.wallEnds[jwi.EndType].Shortened)
                        {
                            return joinedWi.wallEnds[jwi.EndType].GapDistance;
                        }
                    }
                }
            }

            return 0;
        }
    }
}
