/*
 * Derives a wall's outline as seen on its exterior side face and sorts that outline into top,
 * bottom and side curves. The profile methods start a SubTransaction, so they need an open
 * Transaction on the wall's document. Inside it they may delete the wall's inserts, clear sweeps
 * and reveals from the wall type, regenerate and copy the edges of the first exterior side face.
 * They then roll everything back, regenerate again and join touching collinear line segments
 * through IsCurveArrayRectangleAndJoinSegments. The classification methods take such a profile
 * with the wall's location curve, and RecalculateProfileBottomCurves maps chains onto the outline
 * with openings. Errors are swallowed throughout, so callers get empty or partly filled results
 * instead of exceptions.
 */
using System;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Tallenex.Revit.LorroZo.Common;

namespace Tallenex.Revit.LorroZo.Calculate.Profile
{
    public static class WallProfileManager
    {
        /// <summary>
        /// Returns the outline with every insert removed first, so hosted openings do not cut it.
        /// An empty array means the face could not be read.
        /// </summary>
        public static CurveArray GetProfile(Wall wall)
        {
            return CalculateProfile(wall);
        }
        /// <summary>
        /// Keeps inserts in place, so openings that cut the outer boundary appear as notches. Only
        /// one edge loop is read, so loops around openings fully inside the face are not part of
        /// the result.
        /// </summary>
        public static CurveArray GetProfileWithOpenings(Wall wall)
        {
            return CalculateProfileWithOpenings(wall);
        }
        /// <summary>
        /// The SubTransaction below can only start inside an open Transaction. Every edit made here
        /// is rolled back before returning, so the document ends as it began, although it is
        /// regenerated twice along the way.
        /// </summary>
        private static CurveArray CalculateProfile(Wall wall)
        {
            CurveArray result = new CurveArray();
            try
            {
                // Collected before any deletion, so the list reflects the wall as the caller left
                // it. The four flags ask for rectangular openings, shadows, embedded walls and
                // shared embedded inserts.
                IList<ElementId> inserts = wall.FindInserts(true, true, true, true);
                CurveArray curveArrMerged = new CurveArray();
                // Groups the deletions and the wall type change so that a single rollback undoes
                // them all.
                SubTransaction accTrans = new SubTransaction(wall.Document);
                accTrans.Start();
                try
                {
                    //delete wall inserts
                    foreach (ElementId id in inserts)
                    {
                        Element insert = ElementInfoCS.GetElement(wall.Document, id);
                        // Deleting the inserts removes the openings they cut, so the side face is
                        // read as a plain outline.
                        ElementInfoCS.DeleteElement(insert);
                    }
                    // Sweeps and reveals are cleared on the wall type, not the wall, so the change
                    // reaches every wall of that type until the rollback undoes it. Any failure
                    // here is ignored and the face is read with sweeps left as they are.
                    try
                    {
                        //delete wall sweeps
                        CompoundStructure structure = wall.WallType.GetCompoundStructure();
                        structure.ClearWallSweeps(WallSweepType.Sweep);
                        structure.ClearWallSweeps(WallSweepType.Reveal);
                        wall.WallType.SetCompoundStructure(structure);
                    }
                    catch { }
                    // Regeneration is needed so the deletions and the type change reach the wall's
                    // geometry before the face is queried.
                    wall.Document.Regenerate();
                    Element wallAfterEdit = ElementInfoCS.GetElement(wall.Document, wall.Id);
                    // Only the first exterior side face reference is used. An empty list makes
                    // r[0] throw, which the catch below turns into a rollback and an empty
                    // profile.
                    IList<Reference> r = HostObjectUtils.GetSideFaces(wallAfterEdit as Wall, ShellLayerType.Exterior);
                    // The reference is resolved through the original wall object, which has the
                    // same element id as wallAfterEdit.
                    GeometryObject geoSide = wall.GetGeometryObjectFromReference(r[0]);
                    if (geoSide is PlanarFace)
                    {
                        PlanarFace fAkt = geoSide as PlanarFace;
                        if (fAkt.EdgeLoops != null && !fAkt.EdgeLoops.IsEmpty)
                        {
                            // Only the loop returned by MyGeometry.GetLongestEdgeLoop is used, and
                            // any other loops of the face are dropped. Each curve goes into result
                            // as the raw fallback and into curveArrMerged for the joining step.
                            EdgeArray eA = MyGeometry.GetLongestEdgeLoop(fAkt.EdgeLoops);
                            foreach (Edge e in eA)
                            {
                                result.Append(e.AsCurve());
                                curveArrMerged.Append(e.AsCurve());
                            }
                        }
                    }
                    // Curved walls give a CylindricalFace, whose edges are collected the same way.
                    // Any other face type leaves both arrays empty.
                    if (geoSide is CylindricalFace)
                    {
                        CylindricalFace fAkt = geoSide as CylindricalFace;
                        if (fAkt.EdgeLoops != null && !fAkt.EdgeLoops.IsEmpty)
                        {
                            EdgeArray eA = MyGeometry.GetLongestEdgeLoop(fAkt.EdgeLoops);
                            foreach (Edge e in eA)
                            {
                                result.Append(e.AsCurve());
                                curveArrMerged.Append(e.AsCurve());
                            }
                        }
                    }

                    // The curves were copied out with AsCurve before this point, so the rollback
                    // that restores inserts, sweeps and reveals does not touch them. The status
                    // check avoids rolling back a subtransaction that is no longer started.
                    if (accTrans.GetStatus() == TransactionStatus.Started)
                    {
                        accTrans.RollBack();
                    }
                    // Regenerates so later geometry queries see the restored elements.
                    wall.Document.Regenerate();
                }
                catch (System.Exception)
                {
                    // Any failure is undone the same way. result keeps whatever curves were
                    // appended before the failure.
                    accTrans.RollBack();
                    wall.Document.Regenerate();
                }
                CurveArray furtherJoined = new CurveArray();
                // The boolean is true only when exactly four curves remain. The next check also
                // takes the joined array whenever it is non-empty, so a joined result of any size
                // replaces the raw edges. With fewer than four lines the joined array stays empty
                // and the raw edges are returned.
                if (IsCurveArrayRectangleAndJoinSegments(wall.Document.Application, ref curveArrMerged, out furtherJoined))
                {
                    result = furtherJoined;
                }
                if (furtherJoined.Size > 0)
                {
                    result = furtherJoined;
                }
            }
            catch { }
            return result;
        }
        /// <summary>
        /// Same sequence as CalculateProfile, minus the deletion of inserts. Here the
        /// subtransaction only has to undo the wall type change.
        /// </summary>
        private static CurveArray CalculateProfileWithOpenings(Wall wall)
        {
            CurveArray result = new CurveArray();
            try
            {
                CurveArray curveArrMerged = new CurveArray();
                SubTransaction accTrans = new SubTransaction(wall.Document);
                accTrans.Start();
                try
                {
                    // Sweeps and reveals are still cleared, so only openings, not added profiles,
                    // change the face boundary.
                    try
                    {
                        //delete wall sweeps
                        CompoundStructure structure = wall.WallType.GetCompoundStructure();
                        structure.ClearWallSweeps(WallSweepType.Sweep);
                        structure.ClearWallSweeps(WallSweepType.Reveal);
                        wall.WallType.SetCompoundStructure(structure);
                    }
                    catch { }
                    wall.Document.Regenerate();
                    Element wallAfterEdit = ElementInfoCS.GetElement(wall.Document, wall.Id);
                    IList<Reference> r = HostObjectUtils.GetSideFaces(wallAfterEdit as Wall, ShellLayerType.Exterior);
                    GeometryObject geoSide = wall.GetGeometryObjectFromReference(r[0]);
                    if (geoSide is PlanarFace)
                    {
                        PlanarFace fAkt = geoSide as PlanarFace;
                        if (fAkt.EdgeLoops != null && !fAkt.EdgeLoops.IsEmpty)
                        {
                            // As in CalculateProfile, only one loop is kept, so openings fully
                            // enclosed by the face leave no curves here.
                            EdgeArray eA = MyGeometry.GetLongestEdgeLoop(fAkt.EdgeLoops);
                            foreach (Edge e in eA)
                            {
                                result.Append(e.AsCurve());
                                curveArrMerged.Append(e.AsCurve());
                            }
                        }
                    }
                    if (geoSide is CylindricalFace)
                    {
                        CylindricalFace fAkt = geoSide as CylindricalFace;

                        if (fAkt.EdgeLoops != null && !fAkt.EdgeLoops.IsEmpty)
                        {
                            EdgeArray eA = MyGeometry.GetLongestEdgeLoop(fAkt.EdgeLoops);
                            foreach (Edge e in eA)
                            {
                                result.Append(e.AsCurve());
                                curveArrMerged.Append(e.AsCurve());
                            }
                        }
                    }

                    if (accTrans.GetStatus() == TransactionStatus.Started)
                    {
                        accTrans.RollBack();
                    }
                    wall.Document.Regenerate();
                }
                catch (System.Exception)
                {
                    accTrans.RollBack();
                    wall.Document.Regenerate();
                }
                // Joining still requires touching, same-direction lines. Segments on one line that
                // are separated by a notch stay apart.
                CurveArray furtherJoined = new CurveArray();
                if (IsCurveArrayRectangleAndJoinSegments(wall.Document.Application, ref curveArrMerged, out furtherJoined))
                {
                    result = furtherJoined;
                }
                if (furtherJoined.Size > 0)
                {
                    result = furtherJoined;
                }
            }
            catch {
            }
            return result;
        }
        /// <summary>
        /// Deletes inserts like CalculateProfile but keeps every edge loop of the face. The loops
        /// are appended one after another into a single CurveArray, and nothing in the result marks
        /// where one loop ends.
        /// </summary>
        public static CurveArray CalculateProfileWithOpeningsWallSplit(Wall wall)
        {
            CurveArray result = new CurveArray();
            try
            {
                IList<ElementId> inserts = wall.FindInserts(true, true, true, true);
                CurveArray curveArrMerged = new CurveArray();
                SubTransaction accTrans = new SubTransaction(wall.Document);
                accTrans.Start();
                try
                {
                    //delete wall inserts
                    foreach (ElementId id in inserts)
                    {
                        Element insert = ElementInfoCS.GetElement(wall.Document, id);
                        ElementInfoCS.DeleteElement(insert);
                    }
                    try
                    {
                        //delete wall sweeps
                        CompoundStructure structure = wall.WallType.GetCompoundStructure();
                        structure.ClearWallSweeps(WallSweepType.Sweep);
                        structure.ClearWallSweeps(WallSweepType.Reveal);
                        wall.WallType.SetCompoundStructure(structure);
                    }
                    catch { }
                    wall.Document.Regenerate();
                    Element wallAfterEdit = ElementInfoCS.GetElement(wall.Document, wall.Id);
                    IList<Reference> r = HostObjectUtils.GetSideFaces(wallAfterEdit as Wall, ShellLayerType.Exterior);
                    GeometryObject geoSide = wall.GetGeometryObjectFromReference(r[0]);
                    if (geoSide is PlanarFace)
                    {
                        PlanarFace fAkt = geoSide as PlanarFace;
                        if (fAkt.EdgeLoops != null && !fAkt.EdgeLoops.IsEmpty)
                        {
                            // Loops are flattened in the order the face's EdgeLoops enumerates
                            // them.
                            foreach (EdgeArray ea in fAkt.EdgeLoops)
                            {
                                foreach (Edge e in ea)
                                {
                                    result.Append(e.AsCurve());
                                    curveArrMerged.Append(e.AsCurve());
                                }
                            }
                        }
                    }
                    if (geoSide is CylindricalFace)
                    {
                        CylindricalFace fAkt = geoSide as CylindricalFace;

                        if (fAkt.EdgeLoops != null && !fAkt.EdgeLoops.IsEmpty)
                        {
                            foreach (EdgeArray ea in fAkt.EdgeLoops)
                            {
                                foreach (Edge e in ea)
                                {
                                    result.Append(e.AsCurve());
                                    curveArrMerged.Append(e.AsCurve());
                                }
                            }
                        }
                    }

                    if (accTrans.GetStatus() == TransactionStatus.Started)
                    {
                        accTrans.RollBack();
                    }
                    wall.Document.Regenerate();
                }
                catch (System.Exception)
                {
                    accTrans.RollBack();
                    wall.Document.Regenerate();
                }
                CurveArray furtherJoined = new CurveArray();
                // The joining step sees one flat list, so curves from different loops are merged
                // only if they happen to touch end to start with the same direction.
                if (IsCurveArrayRectangleAndJoinSegments(wall.Document.Application, ref curveArrMerged, out furtherJoined))
                {
                    result = furtherJoined;
                }
                if (furtherJoined.Size > 0)
                {
                    result = furtherJoined;
                }
            }
            catch { 
            }
            return result;
        }
        /// <summary>
        /// Keeps profile curves that start at or above the location curve's start height and never
        /// meet a line running along the wall. Only each curve's start point is tested. On an error
        /// the curves gathered so far are returned.
        /// </summary>
        public static List<Curve> GetTopCurves(Document doc, CurveArray profile, Wall wall, Plane lcFacePlane)
        {
            List<Curve> curves = new List<Curve>();
            try
            {
                // The unbound line passes through the location curve's start point projected onto
                // lcFacePlane and runs in the location curve's direction, so it lies in the face
                // plane at that start height.
                Line localCsY = MyGeometry.NewLineUnbound(doc.Application.Create, MyGeometry.PointProjectionOnPlane(lcFacePlane.Normal, lcFacePlane.Origin, MyGeometry.GetEndPoint(MyGeometry.GetLocationCurveCurve(wall), 0)), MyGeometry.GetVectorOfCurve(MyGeometry.GetLocationCurveCurve(wall)));// направление X
                // Height of the location curve's start, compared with each profile curve's start
                // point.
                double zct = MyGeometry.GetEndPoint(MyGeometry.GetLocationCurveCurve(wall), 0).Z;
                // For a rectangular outline from Z 0 to Z 3 with zct 0, the bottom edge lies on
                // the line and is dropped. The top edge starts above zct and misses the line, so
                // it is kept. A vertical side starting at the top is dropped only if
                // MyGeometry.IsCurvesIntersectingInAnyWay counts its foot touching the line.
                foreach (Curve curve in profile)
                {
                    if (MyGeometry.GetEndPoint(curve, 0).Z >= zct)
                    {
                        if (!MyGeometry.IsCurvesIntersectingInAnyWay(curve, localCsY))
                        {
                            curves.Add(curve);
                        }
                    }
                }
            }
            catch { }
            return curves;
        }
        /// <summary>
        /// Uses the same test as GetTopCurves. Every curve that fails it, either by starting below
        /// zct or by meeting the line, goes into profileWithoutTopCurves in profile order.
        /// </summary>
        public static List<Curve> GetTopCurvesReturnWhatsLeftOfProfile(Document doc, CurveArray profile, Wall wall, Plane lcFacePlane, out CurveArray profileWithoutTopCurves)
        {
            List<Curve> curves = new List<Curve>();
            profileWithoutTopCurves = new CurveArray();
            try
            {
                Line localCsY = MyGeometry.NewLineUnbound(doc.Application.Create, MyGeometry.PointProjectionOnPlane(lcFacePlane.Normal, lcFacePlane.Origin, MyGeometry.GetEndPoint(MyGeometry.GetLocationCurveCurve(wall), 0)), MyGeometry.GetVectorOfCurve(MyGeometry.GetLocationCurveCurve(wall)));// направление X
                double zct = MyGeometry.GetEndPoint(MyGeometry.GetLocationCurveCurve(wall), 0).Z;
                foreach (Curve curve in profile)
                {
                    if (MyGeometry.GetEndPoint(curve, 0).Z >= zct)
                    {
                        if (!MyGeometry.IsCurvesIntersectingInAnyWay(curve, localCsY))
                        {
                            curves.Add(curve);
                        }
                        else { 
                            profileWithoutTopCurves.Append(curve);
                        }
                    }
                    else
                    {
                        profileWithoutTopCurves.Append(curve);
                    }
                }
            }
            catch { }
            return curves;
        }
        /// <summary>
        /// Picks two side curves from a closed profile, splits the rest into the two chains between
        /// them and returns the chain with the higher Z sum. The chain with the lower sum comes
        /// back through profileBottomCurves, and both sides through profileSideCurves.
        /// </summary>
        public static List<Curve> GetProfileSides(Document doc, CurveArray profile, Wall wall, Plane lcFacePlane, out List<Curve> profileBottomCurves, out CurveArray profileSideCurves, XYZ leftDir)
        {
            List<Curve> sidesCurves = new List<Curve>();
            profileBottomCurves = new List<Curve>();
            profileSideCurves = new CurveArray();
            List<Curve> profileList = new List<Curve>();
            try
            {
                Curve leftSide = null;
                Curve rightSide = null;
                // The line runs through the location curve's start point itself, not a projection
                // onto a face plane. middlePoint is the location curve's midpoint.
                XYZ direction = MyGeometry.GetVectorOfCurve(MyGeometry.GetLocationCurveCurve(wall));
                Line localCsY = MyGeometry.NewLineUnbound(doc.Application.Create, MyGeometry.GetEndPoint(MyGeometry.GetLocationCurveCurve(wall), 0), direction);
                XYZ middlePoint = MyGeometry.GetMiddlePointOfCurve(MyGeometry.GetLocationCurveCurve(wall));
                // Starting at double.MinValue lets the first curve seen on each side win. The >=
                // tests below let later curves win ties.
                double currLeftLength = double.MinValue;
                double currRightLength = double.MinValue;


                foreach (Curve curve in profile)
                {
                    profileList.Add(curve);
                    // Each curve's midpoint is projected onto the line, and a null projection
                    // leaves the curve out of the side search. The vector from the location
                    // midpoint to the projection shows which half of the wall the curve lies over,
                    // and the farthest curve in each half becomes that side.
                    XYZ intersectionPoint = MyGeometry.GetPointProjected(localCsY, MyGeometry.GetMiddlePointOfCurve(curve));
                    if (intersectionPoint != null)
                    {
                        XYZ dir = MyGeometry.GetVector(middlePoint, intersectionPoint);
                        if (dir.IsAlmostEqualTo(localCsY.Direction))
                        {
                            if (middlePoint.DistanceTo(intersectionPoint) >= currLeftLength)
                            {
                                currLeftLength = middlePoint.DistanceTo(intersectionPoint);
                                leftSide = curve;
                            }
                        }
                        else
                        {
                            if (middlePoint.DistanceTo(intersectionPoint) >= currRightLength)
                            {
                                currRightLength = middlePoint.DistanceTo(intersectionPoint);
                                rightSide = curve;
                            }
                        }
                    }

                }
                // Sides are located again by endpoint comparison, so a repeated curve maps to its
                // first copy. A side that was never set, or is not found, ends in the catch:
                // either here or when index -1 is used below. The empty sidesCurves is then
                // returned, while profileBottomCurves may already hold curves.
                int indexOfLeftSide = profileList.FindIndex(x => IsCurvesEqual(x, leftSide));
                int indexOfRightSide = profileList.FindIndex(x => IsCurvesEqual(x, rightSide));
                List<Curve> questionableCurve = new List<Curve>();
                // When both indices are 0, no curve is sorted and both chains stay empty.
                if (!(indexOfLeftSide == 0 && indexOfRightSide == 0))
                {
                    // Walking forward from the left side to the right side, wrapping past the end,
                    // gives the bottom candidates; the walk from right back to left gives
                    // questionableCurve. With six curves, left 1 and right 4: indices 2 and 3 go
                    // to bottom, 0 and 5 to questionable. With left 4 and right 1: indices 5 and 0
                    // go to bottom, 2 and 3 to questionable.
                    for (int i = 0; i < profileList.Count; i++)
                    {
                        if (!(i == indexOfLeftSide) && !(i == indexOfRightSide)) // is not a side
                        {
                            if (indexOfRightSide > indexOfLeftSide)
                            {
                                if (i > indexOfRightSide || i < indexOfLeftSide)
                                    questionableCurve.Add(profileList[i]);
                                else
                                {
                                    if (i > indexOfLeftSide || i < indexOfRightSide)
                                        profileBottomCurves.Add(profileList[i]);
                                }
                            }
                            else
                            {
                                if (i > indexOfLeftSide || i < indexOfRightSide)
                                {
                                    profileBottomCurves.Add(profileList[i]);
                                }
                                else
                                {
                                    if (i > indexOfRightSide || i < indexOfLeftSide)
                                        questionableCurve.Add(profileList[i]);
                                }
                            }
                        }
                    }
                }
                //there is no curve left and right
                //need to detec by max-z,min-z
                double sumQuestionableCurve = questionableCurve.Sum(x => AverageZOfCurve(x)); ;
                // Chains are compared by the sum, not the mean, of their curves' average Z, so a
                // chain with more curves weighs more. One curve at Z 3 sums to 3 and loses to two
                // curves at Z 2 summing to 4, so the swap would make the pair the returned chain.
                double sumProfileBottomCurves = profileBottomCurves.Sum(x => AverageZOfCurve(x));
                if (sumQuestionableCurve < sumProfileBottomCurves)
                {
                    var swap = questionableCurve;
                    questionableCurve = profileBottomCurves;
                    profileBottomCurves = swap;
                }

                // The left side is appended first, then the right.
                profileSideCurves.Append(profileList[indexOfLeftSide]);
                profileSideCurves.Append(profileList[indexOfRightSide]);
                return questionableCurve;
            }
            catch { }
            return sidesCurves;
        }
        /// <summary>
        /// Works like GetProfileSides but reads the outline from wallsProfile.Profile and treats
        /// three-curve outlines separately. The resulting chains go through
        /// RecalculateProfileBottomCurves so they follow wallsProfile.ProfileWithOpenings.
        /// </summary>
        public static List<Curve> GetProfileSidesREF(Document doc, Wall wall, WallProfile wallsProfile, out List<Curve> profileBottomCurves, out CurveArray profileSideCurves, XYZ leftDir)
        {
            CurveArray profile = wallsProfile.Profile;
            List<Curve> result = new List<Curve>();
            profileBottomCurves = new List<Curve>();
            profileSideCurves = new CurveArray();
            List<Curve> profileList = new List<Curve>();
            try
            {
                // Direction comes from MyGeometry.GetVectorOfElementLocationLine, while the start
                // point and midpoint still come from the location curve.
                XYZ direction = MyGeometry.GetVectorOfElementLocationLine(wall);
                Line localCsY = MyGeometry.NewLineUnbound(doc.Application.Create, MyGeometry.GetEndPoint(MyGeometry.GetLocationCurveCurve(wall), 0), direction);
                XYZ middlePoint = MyGeometry.GetMiddlePointOfCurve(MyGeometry.GetLocationCurveCurve(wall));
                double currLeftLength = double.MinValue;
                double currRightLength = double.MinValue;
                Curve leftSide = null;
                Curve rightSide = null;
                foreach (Curve curve in profile)
                {
                    profileList.Add(curve);
                    XYZ intersectionPoint = MyGeometry.GetPointProjected(localCsY, MyGeometry.GetMiddlePointOfCurve(curve));
                    if (intersectionPoint != null)
                    {
                        XYZ dir = MyGeometry.GetVector(middlePoint, intersectionPoint);
                        if (dir.IsAlmostEqualTo(localCsY.Direction))
                        {
                            if (middlePoint.DistanceTo(intersectionPoint) >= currLeftLength)
                            {
                                currLeftLength = middlePoint.DistanceTo(intersectionPoint);
                                leftSide = curve;
                            }
                        }
                        else
                        {
                            if (middlePoint.DistanceTo(intersectionPoint) >= currRightLength)
                            {
                                currRightLength = middlePoint.DistanceTo(intersectionPoint);
                                rightSide = curve;
                            }
                        }
                    }
                }

                List<Curve> profileTopCurvesToOutput = new List<Curve>();
                // A three-curve outline has a single dividing curve. Its two neighbours are split
                // into one top curve and one bottom curve.
                if (profile.Size == 3)
                {
                    int indexOfLeftSide = -1;
                    int indexOfRightSide = -1;
                    // Each index lookup is guarded on its own, so a failed match leaves -1 instead
                    // of ending the method.
                    if(leftSide!=null)
                    {
                        try
                        {
                            indexOfLeftSide = profileList.FindIndex(x => IsCurvesEqual(x, leftSide));
                        }
                        catch { }
                    }
                    if (rightSide != null)
                    {
                        try
                        {
                            indexOfRightSide = profileList.FindIndex(x => IsCurvesEqual(x, rightSide));
                        }
                        catch { }
                    }
                    // The left side is the dividing curve unless it was not found or the right
                    // side is a vertical line. In either of those cases the right side is used.
                    bool oppositeToMinZCorrect = true;
                    if (indexOfLeftSide == -1)// if left not correct
                    {
                        oppositeToMinZCorrect = false;
                    }
                    try
                    {
                        // With indexOfRightSide at -1 the indexer throws, and the catch leaves the
                        // flag unchanged.
                        Line line = profile[indexOfRightSide] as Line;
                        if (line != null)
                        {
                            if (line.Direction.IsAlmostEqualTo(XYZ.BasisZ) || line.Direction.IsAlmostEqualTo(XYZ.BasisZ.Negate()))
                            {
                                oppositeToMinZCorrect = false;
                            }
                        }
                    }
                    catch { }

                    int minZProfileCurveToUse = indexOfLeftSide;
                    if (!oppositeToMinZCorrect)
                    {
                        minZProfileCurveToUse = indexOfRightSide;
                    }

                    // The lower-index neighbour goes to top and the higher to bottom before the Z
                    // check below sorts them. An index of -1 assigns neither, and the indexing at
                    // the end then throws into the catch, returning an empty list.
                    if (minZProfileCurveToUse == 0)
                    {
                        profileTopCurvesToOutput.Add(profileList[1]);
                        profileBottomCurves.Add(profileList[2]);
                    }
                    else if (minZProfileCurveToUse == 1)
                    {
                        profileTopCurvesToOutput.Add(profileList[0]);
                        profileBottomCurves.Add(profileList[2]);
                    }
                    else if (minZProfileCurveToUse == 2)
                    {
                        profileTopCurvesToOutput.Add(profileList[0]);
                        profileBottomCurves.Add(profileList[1]);
                    }

                    // With index 1 chosen, curve 0 with average Z 0 goes to top and curve 2 with
                    // average Z 1.5 to bottom. The test 0 < 1.5 then swaps them.
                    double averageZProfileTopCurvesOutput = profileTopCurvesToOutput.Sum(x => AverageZOfCurve(x));
                    double averageZProfileBottomCurvesOutput = profileBottomCurves.Sum(x => AverageZOfCurve(x));

                    if (averageZProfileTopCurvesOutput < averageZProfileBottomCurvesOutput)
                    {
                        var swap = profileTopCurvesToOutput;
                        profileTopCurvesToOutput = profileBottomCurves;
                        profileBottomCurves = swap;
                    }
                    // In this branch only the bottom curve is matched against the outline with
                    // openings. The top curve and the single side curve are returned as found.
                    profileBottomCurves = RecalculateProfileBottomCurves(wallsProfile, profileBottomCurves, doc);
                    profileSideCurves.Append(profileList[minZProfileCurveToUse]);
                    return profileTopCurvesToOutput;
                }
                else
                {
                    // Any size other than three follows the same forward walk between the sides as
                    // GetProfileSides, with the higher chain held in profileTopCurvesToOutput.
                    int indexOfLeftSide = profileList.FindIndex(x => IsCurvesEqual(x, leftSide));
                    int indexOfRightSide = profileList.FindIndex(x => IsCurvesEqual(x, rightSide));
                    if (!(indexOfLeftSide == 0 && indexOfRightSide == 0))
                    {
                        for (int i = 0; i < profileList.Count; i++)
                        {
                            if (!(i == indexOfLeftSide) && !(i == indexOfRightSide)) // is not a side
                            {
                                if (indexOfRightSide > indexOfLeftSide)
                                {
                                    if (i > indexOfRightSide || i < indexOfLeftSide)
                                        profileTopCurvesToOutput.Add(profileList[i]);
                                    else
                                    {
                                        if (i > indexOfLeftSide || i < indexOfRightSide)
                                            profileBottomCurves.Add(profileList[i]);
                                    }
                                }
                                else
                                {
                                    if (i > indexOfLeftSide || i < indexOfRightSide)
                                    {
                                        profileBottomCurves.Add(profileList[i]);
                                    }
                                    else
                                    {
                                        if (i > indexOfRightSide || i < indexOfLeftSide)
                                            profileTopCurvesToOutput.Add(profileList[i]);
                                    }
                                }
                            }
                        }
                    }
                    //there is no curve left and right
                    //need to detec by max-z,min-z
                    double sumAverageZOfCurveProfileTopCurvesToOutput = profileTopCurvesToOutput.Sum(x => AverageZOfCurve(x));
                    double averageZProfileBottomCurves = profileBottomCurves.Sum(x => AverageZOfCurve(x));
                    if (sumAverageZOfCurveProfileTopCurvesToOutput < averageZProfileBottomCurves)
                    {
                        var swap = profileTopCurvesToOutput;
                        profileTopCurvesToOutput = profileBottomCurves;
                        profileBottomCurves = swap;
                    }
                    // Both chains are matched against the outline with openings, so either may
                    // come back as the pieces left between openings.
                    profileBottomCurves = RecalculateProfileBottomCurves(wallsProfile, profileBottomCurves, doc);
                    profileTopCurvesToOutput = RecalculateProfileBottomCurves(wallsProfile, profileTopCurvesToOutput, doc);
                    profileSideCurves.Append(profileList[indexOfLeftSide]);
                    profileSideCurves.Append(profileList[indexOfRightSide]);
                    return profileTopCurvesToOutput;
                }
            }
            catch { }
            return result;
        }        
        // check if still bottom
        private static List<Curve> RecalculateProfileBottomCurves(WallProfile wallsProfile, List<Curve> profileBottomCurves, Document doc)
        {
            List<Curve> result = profileBottomCurves;
            try
            {
                if (wallsProfile.Profile.Size != wallsProfile.ProfileWithOpenings.Size)
                {
                    result = new List<Curve>();
                    foreach (Curve openingCurve in wallsProfile.ProfileWithOpenings)
                    {
                        foreach (Curve bottomWallCurve in profileBottomCurves)
                        {
                            // Intersect gives Equal for coincident curves and Subset when the
                            // opening curve is a piece of the bottom segment split by an opening.
                            SetComparisonResult s = openingCurve.Intersect(bottomWallCurve);
                            if (s == SetComparisonResult.Equal || s == SetComparisonResult.Subset)
                            {
                                result.Add(openingCurve);
                            }
                        }
                    }
                }
            }
            catch { }
            return result;
        }
        /// <summary>
        /// Averages only the two end point Zs, so an arc bulging between level ends scores like its
        /// ends. Ends at Z 0 and Z 3 give 1.5. A null curve or a failed read gives 0.0, which
        /// cannot be told apart from a curve at Z 0.
        /// </summary>
        public static double AverageZOfCurve(Curve c)
        {
            try
            {
                if (c != null)
                {
                    return (MyGeometry.GetEndPoint(c, 0).Z + MyGeometry.GetEndPoint(c, 1).Z) / 2;
                }
            }
            catch
            {
            }
            return 0.0;
        }
        /// <summary>
        /// Sorts every profile curve into top, bottom or side, using the same line along the wall
        /// and the same zct as GetTopCurves.
        /// </summary>
        public static List<Curve> GetTopCurvesReturnWhatsLeftOfProfile(Document doc, CurveArray profile, Wall wall, Plane lcFacePlane, out CurveArray profileBottomCurves, out CurveArray profileSideCurves)
        {
            List<Curve> curves = new List<Curve>();
            profileBottomCurves = new CurveArray();
            profileSideCurves = new CurveArray();
            try
            {
                Line localCsY = MyGeometry.NewLineUnbound(doc.Application.Create, MyGeometry.PointProjectionOnPlane(lcFacePlane.Normal, lcFacePlane.Origin, MyGeometry.GetEndPoint(MyGeometry.GetLocationCurveCurve(wall), 0)), MyGeometry.GetVectorOfCurve(MyGeometry.GetLocationCurveCurve(wall)));// направление X
                double zct = MyGeometry.GetEndPoint(MyGeometry.GetLocationCurveCurve(wall), 0).Z;
                foreach (Curve curve in profile)
                {
                    // A curve qualifies if either end reaches zct, whereas the other overloads
                    // test only the start.
                    if (MyGeometry.GetEndPoint(curve, 0).Z >= zct || MyGeometry.GetEndPoint(curve, 1).Z >= zct)
                    {
                        if (!MyGeometry.IsCurvesIntersectingInAnyWay(curve, localCsY))
                        {
                            curves.Add(curve);
                        }
                        else
                        {
                            // Curves lying along the line are bottom, as are curves meeting it
                            // with both ends at or below zct; the rest are sides. A vertical edge
                            // from Z 0 to Z 3 with zct 0 touches the line at its foot. It is not a
                            // subset of the line and has one end above zct, so it becomes a side.
                            if (MyGeometry.IsCurvesIntersectingInSubsetOrEqual(curve, localCsY))
                            {
                                profileBottomCurves.Append(curve);
                            }
                            else if(MyGeometry.GetEndPoint(curve, 0).Z <= zct && MyGeometry.GetEndPoint(curve, 1).Z <= zct)
                            {
                                profileBottomCurves.Append(curve);
                            }
                            else
                            {
                                profileSideCurves.Append(curve);
                            }
                        }
                    }
                    else
                    {
                        // Curves lying entirely below zct go to bottom.
                        profileBottomCurves.Append(curve);
                    }
                }
            }
            catch { }
            return curves;
        }
        /// <summary>
        /// Returns the tessellated profile points at the highest Z, or an empty list when there are
        /// none.
        /// </summary>
        public static List<XYZ> GetMaxZProfilePoints(CurveArray profile)
        {
            List<XYZ> result = new List<XYZ>();
            try
            {
                double maxZ = double.MinValue;
                Dictionary<Double, List<XYZ>> localProfilePoints = new Dictionary<double, List<XYZ>>();
                if (profile != null)
                {
                    foreach (Curve c in profile)
                    {
                        if (c != null)
                        {
                            try
                            {
                                foreach (XYZ p in c.Tessellate())
                                {
                                    if (p != null)
                                    {
                                        // A strictly higher Z adds a new key, so keys only rise
                                        // and Add never meets a duplicate; an exactly equal Z
                                        // joins the current key. Because the comparison is exact,
                                        // points a rounding error lower are left out, and a vertex
                                        // shared by two adjacent curves is listed once per curve.
                                        if (p.Z > maxZ)
                                        {
                                            maxZ = p.Z;
                                            localProfilePoints.Add(p.Z, new List<XYZ> { p });
                                        }
                                        else if (p.Z == maxZ)
                                        {
                                            localProfilePoints[p.Z].Add(p);
                                        }
                                    }
                                }
                            }
                            catch { }
                        }
                    }
                    if (localProfilePoints.Count > 0)
                    {
                        // The entry added last holds the maximum Z, and Last() reads it through
                        // the dictionary's enumeration order.
                        KeyValuePair<double, List<XYZ>> pair = localProfilePoints.Last();
                        List<XYZ> newList = pair.Value;
                        return newList;
                    }
                }
            }
            catch { }
            return result;
        }
        //(Z, (CurveForXYZ, XYZ))
        public static KeyValuePair<double, Tuple<Curve, List<XYZ>>> GetMinZProfilePoints(CurveArray profile)
        {
            try
            {
                double minZ = double.MaxValue;
                Dictionary<Double, Tuple<Curve, List<XYZ>>> localProfilePoints = new Dictionary<double, Tuple<Curve, List<XYZ>>>();
                if (profile != null)
                {
                    foreach (Curve c in profile)
                    {
                        if (c != null)
                        {
                            try
                            {
                                foreach (XYZ p in c.Tessellate())
                                {
                                    if (p != null)
                                    {
                                        if (p.Z < minZ)
                                        {
                                            minZ = p.Z;
                                            localProfilePoints.Add(p.Z, Tuple.Create(c, new List<XYZ> { p }));
                                        }
                                        else if (p.Z == minZ)
                                        {
                                            localProfilePoints[p.Z] = Tuple.Create(c, new List<XYZ> { p });
                                        }
                                    }
                                }
                            }
                            catch { }
                        }
                    }
                    if (localProfilePoints.Count > 0)
                    {
                        KeyValuePair<double, Tuple<Curve, List<XYZ>>> pair = localProfilePoints.Last();
                        return pair;
                    }
                }
            }
            catch { }
            return new KeyValuePair<double, Tuple<Curve, List<XYZ>>>();
        }
        /// <summary>
        /// Averages the non-null points, so (0,0,0) and (2,4,6) give (1,2,3). Returns null when no
        /// point is non-null, and a null list also ends in the catch with null.
        /// </summary>
        public static XYZ GetMiddlePoint(List<XYZ> points)
        {
            XYZ result = null;
            try
            {
                XYZ sum = null;
                int count = 0;
                foreach (XYZ p in points)
                {
                    if (p != null)
                    {
                        count++;
                        if (sum == null)
                        {
                            sum = p;
                        }
                        else
                        {
                            sum += p;
                        }
                    }
                }
                if (sum != null)
                {
                    XYZ middlePoint = sum / count;

                    return middlePoint;
                }
            }
            catch { }
            return result;
        }
        /// <summary>
        /// Returns true only when exactly four curves come out, the count a rectangle gives.
        /// rectangularCurveArr holds the joined curves whatever their count. The input array is
        /// read but not reassigned.
        /// </summary>
        public static bool IsCurveArrayRectangleAndJoinSegments(Autodesk.Revit.ApplicationServices.Application application, ref CurveArray posssibleCurveArray, out CurveArray rectangularCurveArr)
        {
            rectangularCurveArr = new CurveArray();
            if (posssibleCurveArray != null)
            {
                if (posssibleCurveArray.Size > 2)
                {
                    List<Line> lines = new List<Line>();
                    // Only Line instances are kept. When at least four lines exist, arcs and other
                    // curves are absent from the output entirely.
                    foreach (Curve curve in posssibleCurveArray)
                    {
                        if (curve != null)
                        {
                            Line lineAkt = null;
                            try
                            {
                                lineAkt = curve as Line;
                            }
                            catch { }
                            if (lineAkt != null)
                            {
                                lines.Add(lineAkt);
                            }
                        }
                    }
                    // With fewer than four lines nothing is joined and the output stays empty.
                    if (lines.Count >= 4)
                    {
                        // MyGeometry.ProceedLinesData groups the lines via GetLinesContinuos.
                        // Joining works inside each list, so lines in different lists are never
                        // merged.
                        MyGeometry.ProceedLinesData data = new MyGeometry.ProceedLinesData(application, lines);
                        List<List<Curve>> results = data.GetLinesContinuos();
                        foreach (List<Curve> list in results)
                        {
                            // curveStart holds the line being grown within the current list.
                            Curve curveStart = null;
                            foreach (Curve cur in list)
                            {
                                if (curveStart == null)
                                    curveStart = cur;
                                else
                                {
                                    // A line is merged only when it starts where the grown line
                                    // ends and MyGeometry.GetVectorOfCurve gives both the same
                                    // vector. For example, (0,0,0)-(5,0,0) followed by
                                    // (5,0,0)-(10,0,0) becomes (0,0,0)-(10,0,0). A gap, a turn or
                                    // a reversed segment closes the grown line and starts a new
                                    // one.
                                    if (MyGeometry.GetEndPoint(curveStart, 1).IsAlmostEqualTo(MyGeometry.GetEndPoint(cur, 0)))
                                    {
                                        XYZ dirStart = MyGeometry.GetVectorOfCurve(cur);
                                        XYZ dirEnd = MyGeometry.GetVectorOfCurve(curveStart);
                                        if (dirStart != null && dirEnd != null && dirStart.IsAlmostEqualTo(dirEnd))
                                        {
                                            Line newLine = MyGeometry.NewLine(application.Create, MyGeometry.GetEndPoint(curveStart, 0), MyGeometry.GetEndPoint(cur, 1), true);
                                            curveStart = newLine;
                                        }
                                        else
                                        {
                                            rectangularCurveArr.Append(curveStart);
                                            curveStart = cur;
                                        }
                                    }
                                    else
                                    {
                                        rectangularCurveArr.Append(curveStart);
                                        curveStart = cur;
                                    }
                                }
                            }
                            // Flushes the last grown line of each list. First and last pieces that
                            // are collinear across the wrap of a closed chain stay separate.
                            if (curveStart != null)
                                rectangularCurveArr.Append(curveStart);
                        }
                    }
                }
            }
            if (rectangularCurveArr.Size == 4)
                return true;
            return false;
        }
        /// <summary>
        /// Compares start with start and end with end within Revit's almost-equal tolerance. The
        /// same segment traced in the opposite direction counts as different, and the shape between
        /// the ends is not compared.
        /// </summary>
        public static bool IsCurvesEqual(Curve curve, Curve curve_2)
        {
            if (MyGeometry.GetEndPoint(curve, 0).IsAlmostEqualTo(MyGeometry.GetEndPoint(curve_2, 0)) &&
                    MyGeometry.GetEndPoint(curve, 1).IsAlmostEqualTo(MyGeometry.GetEndPoint(curve_2, 1)))
                return true;
            return false;
        }
    }
}
