/*
 * Records, for one wall, how each of its ends (Start, End and Midlle) was shortened or lengthened
 * and which other wall ends it joins to, and uses that record to undo, flip or re-gap those ends
 * in the open Revit document. The record is a dictionary from end type to end information. Reverse
 * and LengthenOrShorthenAlreadyDisjoined both run ResoreToOriginalState first, which puts the end
 * and its joined walls back through a fixed series of committed transactions. They then reapply
 * the wanted change through WallJoinsManager in one more transaction. ChangeGapDistanceBothEnds
 * measures the real gap from geometry and moves a shortened end by the difference. A middle end
 * pushes the change to the walls it joins, and their records are saved back through
 * WallJoinsPersistance.
 */
using System;
using Tallenex.Revit.LE.Extentions.BID.WallJoins.Enums;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify2MenuCommands;
using Tallenex.Revit.LE.Extentions.Common.FormSettings;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Tallenex.Revit.LE.Extentions.BID.WallJoins
{
    public class WallEnds
    {
        /// <summary>
        /// Location curve of the wall, taken at construction from the wall or set later through
        /// SetLocationCurve.
        /// </summary>
        public Curve Lc;
        public double Ver = 1.0;
        public ElementId Id;

        /// <summary>
        /// Null until the first AddWallEndInformation call; the public methods check for null and
        /// for the key before use, but the private restore and joining helpers index it directly
        /// and expect the entry to exist.
        /// </summary>
        public SerializableDictionary<WallEndType, WallEndInformation> wallEnds;

        public WallEnds()
        {

        }

        public WallEnds(Wall wall)
        {
            Id = wall.Id;
            Lc = MyGeometry.GetLocationCurveCurve(wall);
        }

        public void SetLocationCurve(Curve locationCurve)
        {
            Lc = locationCurve;
        }

        /// <summary>
        /// Stores the information under its own end type; a second entry for the same end replaces
        /// the first, so each end keeps at most one record.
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
        /// Undoes the current change at one end and applies the opposite one with a gap of 0: a
        /// shortened end is lengthened and a lengthened end is shortened. An end that is neither is
        /// only restored.
        /// </summary>
        public void Reverse(WallEndType endType, ExternalCommandData commandData, bool useTypeConfig = false)
        {
            if (wallEnds != null && wallEnds.ContainsKey(endType) && wallEnds[endType] != null)
            {
                if (wallEnds[endType].IsShorthenedAndConnectingShorthenedToo(commandData.Application.ActiveUIDocument.Document))
                    return;    //It avoids disastrous update timeout to go to a valid state in the case that is shortening a wall and connecting it to walls that are already shortened.
                Wall wall = WallUtilities.GetWall(Id, commandData);
                // Runs its own transactions, so it has to finish before the transaction below is
                // started.
                ResoreToOriginalState(endType, commandData, wall);
                Document doc = commandData.Application.ActiveUIDocument.Document;
                Transaction tr = new Transaction(doc, "aa");
                tr.Start();
                WallJoinsManager wjm = new WallJoinsManager(commandData);
                if (wallEnds[endType].Shortened)
                    wjm.DisallowWallJoinsToOneEnd(wall, 0, WallShorteningType.LenthenOneEnd, endType, false, true);
                else if (wallEnds[endType].Lengthened)
                    wjm.DisallowWallJoinsToOneEnd(wall, 0, WallShorteningType.ShorthenOneEnd, endType, false, true);
                tr.Commit();
            }
        }

        /// <summary>
        /// Must be called with no transaction open, because it starts and commits its own. Each
        /// step is committed before the next starts, so each sees the changes of the one before:
        /// restore the recorded states, allow joining at this end, allow joining on every joined
        /// wall end, then disallow and allow this end once more after a regenerate.
        /// </summary>
        public void ResoreToOriginalState(WallEndType endType, ExternalCommandData commandData, Wall wall)
        {
            Document doc = commandData.Application.ActiveUIDocument.Document;
            Transaction tr = new Transaction(doc, "aa");
            tr.Start();
            RestoreOriginalJoinedStateNoAllow(endType, commandData);
            tr.Commit();
            tr.Start();
            WallUtilities.AllowWallJoinAtEnd(wall, endType);
            tr.Commit();
            tr.Start();
            AllowJoining(endType, commandData);
            tr.Commit();
            tr.Start();
            commandData.Application.ActiveUIDocument.Document.Regenerate(); //Removing this produces some disappearings of walls.
            WallUtilities.DisallowWallJoinAtEnd(wall, endType);
            tr.Commit();
            tr.Start();
            WallUtilities.AllowWallJoinAtEnd(wall, endType);
            tr.Commit();
            tr.Start();
            // The tiny move is along the wall's own direction. If the location curve is not a
            // Line, the as-cast gives null, the Direction access throws, and the empty catch skips
            // the move while the transaction is still committed.
            try
            {
                wall.Location.Move(((MyGeometry.GetLocationCurveCurve(wall) as Line).Direction) * 0.0001);
            }
            catch { }
            tr.Commit();
        }

        /// <summary>
        /// Same as RestoreOriginalJoinedStateNoAllow, except that it also allows joining at each
        /// joined wall's end right away and lets any exception pass to the caller.
        /// </summary>
        void RestoreOriginalJoinedState(WallEndType endType, ExternalCommandData commandData)
        {
            wallEnds[endType].RestoreOriginal(Id, commandData, endType);
            foreach (IdWallEndType idwe in wallEnds[endType].JoinsTo)
            {
                Wall jwall = idwe.GetWall(commandData.Application.ActiveUIDocument.Document);
                if (jwall != null)
                {
                    WallUtilities.AllowWallJoinAtEnd(jwall, idwe.EndType);
                    WallEnds we = WallJoinsPersistance.GetWallJoinInformation(jwall);
                    if (we != null)
                    {
                        we.wallEnds[idwe.EndType].RestoreOriginal(we.Id, commandData, idwe.EndType);
                    }
                }
            }
        }
        /// <summary>
        /// Restores this end and then the recorded end of every joined wall that has stored join
        /// information. Any exception ends the loop silently, so later joined walls may stay
        /// unrestored; joining on them is allowed later by AllowJoining.
        /// </summary>
        void RestoreOriginalJoinedStateNoAllow(WallEndType endType, ExternalCommandData commandData)
        {
            try
            {
                wallEnds[endType].RestoreOriginal(Id, commandData, endType);
                foreach (IdWallEndType idwe in wallEnds[endType].JoinsTo)
                {
                    Wall jwall = idwe.GetWall(commandData.Application.ActiveUIDocument.Document);
                    if (jwall != null)
                    {
                        WallEnds we = WallJoinsPersistance.GetWallJoinInformation(jwall);
                        if (we != null)
                        {
                            we.wallEnds[idwe.EndType].RestoreOriginal(we.Id, commandData, idwe.EndType);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Only allows joins on the other walls' ends; the state of this wall's own end is handled
        /// by the caller.
        /// </summary>
        void AllowJoining(WallEndType endType, ExternalCommandData commandData)
        {
            foreach (IdWallEndType idwe in wallEnds[endType].JoinsTo)
            {
                Wall jwall = idwe.GetWall(commandData.Application.ActiveUIDocument.Document);
                if (jwall != null)
                {
                    WallUtilities.AllowWallJoinAtEnd(jwall, idwe.EndType);
                }
            }
        }

        /// <summary>
        /// Switches an end that is already disjoined between shortened and lengthened, keeping the
        /// stored GapDistance.
        /// </summary>
        internal void LengthenOrShorthenAlreadyDisjoined(double gapDistanceInFeet, WallShorteningType shorteningType, WallEndType endType, ExternalCommandData commandData)
        {
            if (wallEnds != null && wallEnds.ContainsKey(endType) && wallEnds[endType] != null)
            {
                if (wallEnds[endType].IsShorthenedAndConnectingShorthenedToo(commandData.Application.ActiveUIDocument.Document) && shorteningType == WallShorteningType.ShorthenOneEnd)
                    return;    //It avoids disastrous update timeout to go to a valid state in the case that is shortening a wall and connecting it to walls that are already shortened.
                // Asking for the state the end already has does nothing, so repeating a command
                // has no effect.
                if ((wallEnds[endType].Shortened && shorteningType == WallShorteningType.ShorthenOneEnd) || (wallEnds[endType].Lengthened && shorteningType == WallShorteningType.LenthenOneEnd))
                    return;
                Document doc = commandData.Application.ActiveUIDocument.Document;
                Wall wall = WallUtilities.GetWall(Id, commandData);
                ResoreToOriginalState(endType, commandData, wall);
                Transaction tr = new Transaction(doc, "aa");
                tr.Start();
                WallJoinsManager wjm = new WallJoinsManager(commandData);
                // Only a switch between the two states is reapplied; an end that was neither
                // shortened nor lengthened is just restored, and the transaction commits empty.
                if (wallEnds[endType].Shortened && shorteningType == WallShorteningType.LenthenOneEnd)
                    wjm.DisallowWallJoinsToOneEnd(wall, wallEnds[endType].GapDistance, shorteningType, endType, false, true);
                else if (wallEnds[endType].Lengthened && shorteningType == WallShorteningType.ShorthenOneEnd)
                    wjm.DisallowWallJoinsToOneEnd(wall, wallEnds[endType].GapDistance, shorteningType, endType, false, true);
                tr.Commit();
            }
        }

        /// <summary>
        /// Order matters: this wall's Start and End are changed first, then the walls joined at the
        /// middle are changed through their own stored records.
        /// </summary>
        internal void ChangeGapDistanceBothEnds(double newGapDistance, ExternalCommandData commandData)
        {
            ChangeGapDistanceOneEnd(newGapDistance, WallEndType.Start, commandData);
            ChangeGapDistanceOneEnd(newGapDistance, WallEndType.End, commandData);
            ChangeGapDistanceOneEndMidlle(newGapDistance, WallEndType.Midlle, commandData);
        }

        /// <summary>
        /// Only ends marked as shortened are changed. The gap is measured again from geometry
        /// instead of trusting the stored value, and the stored GapDistance is updated only after
        /// the wall end has really moved.
        /// </summary>
        private void ChangeGapDistanceOneEnd(double newGapDistance, WallEndType endType, ExternalCommandData commandData, bool firstTime = true)
        {
            if (wallEnds != null && wallEnds.ContainsKey(endType) && wallEnds[endType] != null)
            {
                double oldDistance = 0;
                double newDistance = newGapDistance - wallEnds[endType].GapDistance;
                if (wallEnds[endType].Shortened)
                {
                    Wall wall = WallUtilities.GetWall(Id, commandData.Application.ActiveUIDocument.Document);
                    oldDistance = RecalculateGapDistance(wall, endType, commandData);
                    // -1 means no joined wall lined up with this end, so the wall and the stored
                    // gap are left as they are.
                    if (oldDistance != -1)
                    {
                        newDistance = newGapDistance - oldDistance;
                        if (wall != null)
                        {
                            XYZ newEnd = null;
                            // Example: a new gap of 0.5 and a measured gap of 0.3 give 0.2, so the
                            // wall is shortened by 0.2; a measured gap of 0.8 gives -0.3, so it is
                            // lengthened by 0.3. A difference of exactly 0 takes the lengthen
                            // branch with distance 0.
                            if (newDistance > 0)
                                newEnd = WallUtilities.MakeWallShorter(wall, (int)endType, newDistance, commandData.Application.ActiveUIDocument.Document);
                            else
                            {
                                newDistance = Math.Abs(newDistance);
                                newEnd = WallUtilities.MakeWallLonger(wall, (int)endType, newDistance, commandData.Application.ActiveUIDocument.Document);
                            }
                            if (newEnd != null)
                            {
                                wallEnds[endType].GapDistance = newGapDistance;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only acts on the Midlle entry. Each joined wall's record is loaded, its joined end is
        /// re-gapped and the record is saved back to that wall, so the change lasts on those walls.
        /// </summary>
        private void ChangeGapDistanceOneEndMidlle(double newGapDistance, WallEndType endType, ExternalCommandData commandData)
        {
            if (wallEnds != null && wallEnds.ContainsKey(endType) && wallEnds[endType] != null && endType == WallEndType.Midlle)
            {
                foreach (IdWallEndType idwe in wallEnds[endType].JoinsTo)
                {
                    Wall jwall = idwe.GetWall(commandData.Application.ActiveUIDocument.Document);
                    if (jwall != null)
                    {
                        WallEnds we = WallJoinsPersistance.GetWallJoinInformation(jwall);
                        if (we != null)
                        {
                            we.ChangeGapDistanceOneEnd(newGapDistance, idwe.EndType, commandData,false);
                            WallJoinsPersistance.SetWallJoinInformation(jwall, we);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the gap between this wall's end and the joined wall it points at, or -1. For
        /// each joined wall, this end point is projected onto that wall's lengthened curve. If the
        /// step from the end to the projection runs along this wall's direction, either way, that
        /// wall lies straight ahead and its gap is measured. Otherwise the two lines are
        /// intersected and the same direction test is applied to the intersection point. The first
        /// joined wall whose projection exists settles the result, so later ones are not tried.
        /// </summary>
        private double RecalculateGapDistance(Wall falseWall, WallEndType endType, ExternalCommandData commandData)
        {
            XYZ falseWallPointEnd = WallUtilities.GetWallEndPoint(falseWall, (int)endType);
            LocationCurve falseLocationCurve = MyGeometry.GetLocationCurve(falseWall);
            if (falseWallPointEnd != null)
            {
                foreach (IdWallEndType idwe in wallEnds[endType].JoinsTo)
                {
                    Wall wall = idwe.GetWall(commandData.Application.ActiveUIDocument.Document);
                    if (wall == null)
                        continue;
                    LocationCurve lc = MyGeometry.GetLocationCurve(wall);

                    // Lengthening the joined wall's curve lets the projection land on its line
                    // even when the end point lies past that wall's own ends.
                    Curve infiniteLine = WallUtilities.LengthenCurve(lc.Curve, commandData.Application.ActiveUIDocument.Document);

                    XYZ proj = MyGeometry.GetPointProjected(infiniteLine, falseWallPointEnd);

                    if (proj != null)
                    {
                      
                        XYZ vector = MyGeometry.GetVector(falseWallPointEnd, proj);
                        if (vector.IsAlmostEqualTo((falseLocationCurve.Curve as Line).Direction) || vector.IsAlmostEqualTo((falseLocationCurve.Curve as Line).Direction.Negate()))
                        {
                            double d = GetGapDistanceBetweenWalls(falseWall, wall, endType, idwe.EndType, commandData);
                            return d;
                        }
                        else
                        {
                            try
                            {
                                Line falseWallLine = lc.Curve as Line;
                                if (falseWallLine != null)
                                {
                                    // Built from this wall's two end points, so the intersection
                                    // can fall beyond the wall's current, shortened end.
                                    Line falseWallLineAllowedtoBeUnbound = MyGeometry.NewLineUnbound(commandData.Application.Application.Create, MyGeometry.GetEndPoint(falseLocationCurve.Curve, 0), MyGeometry.GetVector(MyGeometry.GetEndPoint(falseLocationCurve.Curve, 0), MyGeometry.GetEndPoint(falseLocationCurve.Curve, 1)));
                                    if (lc.Curve is Line)
                                    {
                                        proj = MyGeometry.GetLinesIntersectionPoint(falseWallLineAllowedtoBeUnbound, lc.Curve as Line);
                                        if (proj != null)
                                        {
                                            vector = MyGeometry.GetVector(falseWallPointEnd, proj);
                                            if (vector.IsAlmostEqualTo((falseLocationCurve.Curve as Line).Direction) || vector.IsAlmostEqualTo((falseLocationCurve.Curve as Line).Direction.Negate()))
                                            {
                                                double d = GetGapDistanceBetweenWalls(falseWall, wall, endType, idwe.EndType, commandData);
                                                return d;
                                            }
                                        }
                                    }

                                }
                            }
                            catch
                            {
                            }
                            // Reached when the intersection fails, points sideways, or throws; the
                            // catch folds every error into this same -1.
                            return -1;
                        }
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Measures how far wall0's chosen end point is from wall1, along wall0's line, to the
        /// nearer of wall1's two side faces.
        /// </summary>
        private double GetGapDistanceBetweenWalls(Wall wall0, Wall wall1, WallEndType wall0EndType, WallEndType wall1EndType, ExternalCommandData commandData)
        {
            LocationCurve lc0 = MyGeometry.GetLocationCurve(wall0);

            //If we want to know the projection we want to know what wall side is being used to connect with the other wall.
            //We make projections over two location wall side faces only. This is a funcion that creates both an outside and a inside face plane for a wall.
            Plane outerSideFaceProjectionPlane;
            Plane innerSideFaceProjectionPlane;
            // Both side planes are needed because the function does not know which face of wall1
            // faces wall0; the nearer one is chosen at the end.
            WallUtilities.GetWallSideFacesPlanes(wall1, out outerSideFaceProjectionPlane, out innerSideFaceProjectionPlane);

            //The problem with this is that the curve must be unbounded,
            Curve curve0Unbound = WallUtilities.MakeCurveUnbound(lc0.Curve, commandData.Application.ActiveUIDocument.Document);

            //We create a point over the unbounded curve.
            XYZ pointInCurve0 = curve0Unbound.Evaluate(0, false);

            //As we want to know the distance of the points that are created with this line we create another point over the unboundedcurve.
            XYZ pointInCurve1 = curve0Unbound.Evaluate(1, false);

           
            //We create a intersection, projection, between the infinite line pointInCurve0 and pointInCurve1 and the plane (wall side). Each position (Start or End) of curve0Unbound has one projection in each wall side face (Normal and Origin).
            XYZ projectionPointStartWall0NormalFace = MyGeometry.LinePlaneIntersection(outerSideFaceProjectionPlane.Normal, outerSideFaceProjectionPlane.Origin, pointInCurve0, pointInCurve1);
            // Each plane is hit by the same infinite line through wall0, so the two points differ
            // only by wall1's thickness measured along that line.
            XYZ projectionPointStartWall0OriginFace = MyGeometry.LinePlaneIntersection(innerSideFaceProjectionPlane.Normal, innerSideFaceProjectionPlane.Origin, pointInCurve0, pointInCurve1);

            //We get the end point of the wall0 at the given end type to calculate the distance between projections.
            XYZ wall0EndPoint = MyGeometry.GetEndPoint(lc0.Curve, (int)wall0EndType);

            //Here we calculate the distance between the wall0 end point and both projection points we created, now we can compare them to obtain the distance of the "deleted" wall (shortening endtype).
            double d0 = wall0EndPoint.DistanceTo(projectionPointStartWall0NormalFace);
            double d1 = wall0EndPoint.DistanceTo(projectionPointStartWall0OriginFace);

            // The smaller distance belongs to the face turned toward wall0. Example: 0.4 to the
            // outer face and 0.9 to the inner face returns 0.4. When the two are equal, d1 is
            // returned.
            if (d0 < d1)
            {
                return d0;
            }
            else
            {
                return d1;
            }
        }
    }
}
