/*
 * Derives the outline of a Revit wall's interior side face as curves, then sorts those curves into
 * top, bottom and side groups. Each profile builder opens a SubTransaction, clears fins (two of
 * them also delete inserts), regenerates, reads the face edges and rolls back, so the model edits
 * are undone. The raw edges then pass through IsCurveArrayRectangleAndJoinSegments, which merges
 * touching collinear lines. The classification methods split a profile by position along the
 * wall's location line and by height, while the Z helpers pick extreme points. Most methods catch
 * every exception and return what they have instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Common;

namespace Tallenex.Revit.LE.Extentions.Calculate.Profile
{
  /// <summary>
  /// Stateless: every member is static and works only on its arguments and on the Revit document
  /// reached through them.
  /// </summary>
  public static class WallProfileManager
  {
    /// <summary>
    /// Wyliczanie profilu sciany
    /// </summary>
    /// <param name="wall"></param>
    /// <returns></returns>
    public static CurveArray GetProfile(Wall wall)
    {
      // Returns the outline from CalculateProfile; an empty CurveArray means the calculation
      // failed.
      return CalculateProfile(wall);
    }

    /// <summary>
    /// Wyliczanie profilu sciany razem z otworami
    /// </summary>
    /// <param name="wall"></param>
    /// <returns></returns>
    public static CurveArray GetProfileWithOpenings(Wall wall)
    {
      // Unlike GetProfile, the inserts stay in the model while the face is read, so the outline is
      // taken from the wall as its openings currently cut it.
      return CalculateProfileWithOpenings(wall);
    }


    /// <summary>
    /// Requires an open Transaction on the wall's document, because a SubTransaction can only start
    /// inside one; without it Start throws and the outer catch returns the empty array. The result
    /// comes from one edge loop of the first interior side face, read after inserts and fins are
    /// taken out.
    /// </summary>
    private static CurveArray CalculateProfile(Wall wall)
    {
      var profile = new CurveArray();
      try
      {
        // Gathers the ids of every hosted insert, including rectangular openings, shadows and
        // embedded walls, so that all of them are deleted before the face is read.
        var results = wall.FindInserts(true, true, true, true);
        // Holds a second set of the edge curves; this is the array handed to the joining step,
        // while profile keeps the raw edges as the fallback.
        CurveArray curveswithoutprofilewithopenings = new CurveArray();
        var subTransaction = new SubTransaction(wall.Document);
        subTransaction.Start();
        try
        {
          foreach (var result in results)
          {
            // Deletion happens inside the sub-transaction, so the rollback below restores each
            // insert.
            var el = ElementInfoCS.GetElement(wall.Document, result);
            ElementInfoCS.DeleteElement(el);
          }
          try
          {
            // Removing side and reveal fins from the type's compound structure keeps sweep
            // geometry out of the side face. The change is made on the wall type, so until
            // rollback it affects every wall of that type. A type without a compound structure, or
            // one that rejects the change, skips this step and the method continues.
            var cs = wall.WallType.GetCompoundStructure();
            cs.ClearWallSweeps(WallSweepType.SideFins);
            cs.ClearWallSweeps(WallSweepType.RevealFins);
            wall.WallType.SetCompoundStructure(cs);
          }
          catch (Exception ) { }
          // Regeneration is needed so the deletions and the structure change are reflected in the
          // wall's geometry before its faces are queried.
          wall.Document.Regenerate();
          // The wall is fetched again by id after regeneration, and that element is the one whose
          // side faces are requested.
          var element = ElementInfoCS.GetElement(wall.Document, wall.Id);
          IList<Reference> faceList = HostObjectUtils.GetSideFaces(element as Wall, ShellLayerType.Interior);
          // Only the first interior side face is used; if the list is empty, faceList[0] throws
          // and the catch below rolls back.
          var geometryObject = wall.GetGeometryObjectFromReference(faceList[0]);

          // Only planar and cylindrical faces are read; any other face type leaves both arrays
          // empty.
          if (geometryObject is PlanarFace)
          {
            var planarFace = geometryObject as PlanarFace;
            if (planarFace.EdgeLoops != null && !planarFace.EdgeLoops.IsEmpty)
            {
              // Only the loop that MyGeometry.GetLongestEdgeLoop picks is kept, so any other loops
              // on the face are ignored.
              var edgeArray = MyGeometry.GetLongestEdgeLoop(planarFace.EdgeLoops);
              foreach (Edge item in edgeArray)
              {
                profile.Append(item.AsCurve());
                curveswithoutprofilewithopenings.Append(item.AsCurve());
              }
            }
          }
          else if (geometryObject is CylindricalFace)
          {
            var cylindricalFace = geometryObject as CylindricalFace;
            if (cylindricalFace.EdgeLoops != null && !cylindricalFace.EdgeLoops.IsEmpty)
            {
              var edgeArray = MyGeometry.GetLongestEdgeLoop(cylindricalFace.EdgeLoops);
              foreach (Edge item in edgeArray)
              {
                profile.Append(item.AsCurve());
                curveswithoutprofilewithopenings.Append(item.AsCurve());
              }
            }
          }

          // The status check avoids rolling back a sub-transaction that is no longer Started.
          // After rollback and regeneration, the deleted inserts and the original compound
          // structure are back, while the curves already collected remain in the local arrays.
          if (subTransaction.GetStatus() == TransactionStatus.Started)
          {
            subTransaction.RollBack();
          }

          wall.Document.Regenerate();
        }
        catch (Exception)
        {
          // Any failure after Start lands here, so the model is rolled back even when face
          // extraction throws; whatever curves were gathered before the failure are still used
          // below.
          subTransaction.RollBack();
          wall.Document.Regenerate();
        }
        // The joined result replaces the raw edges whenever it contains any curve, whether or not
        // it formed exactly four sides; an empty result keeps the raw edges. Example: five lines,
        // with the bottom edge split into two collinear pieces, join to four lines, and those four
        // become the profile.
        var refinedProfile = new CurveArray();
        if (IsCurveArrayRectangleAndJoinSegments(wall.Document.Application, ref curveswithoutprofilewithopenings, out refinedProfile))
        {
          profile = refinedProfile;
        }
        if (refinedProfile.Size > 0)
        {
          profile = refinedProfile;
        }
      }
      catch { }
      return profile;
    }
    /// <summary>
    /// Same sequence as CalculateProfile, except that no inserts are deleted: only fins are cleared
    /// inside the sub-transaction before the interior side face is read, and the rollback restores
    /// the type's compound structure.
    /// </summary>
    private static CurveArray CalculateProfileWithOpenings(Wall wall)
    {
      var profile = new CurveArray();
      try
      {
        CurveArray curveswithoutprofilewithopenings = new CurveArray();
        var subTransaction = new SubTransaction(wall.Document);
        subTransaction.Start();
        try
        {
          // As in CalculateProfile, the fin change applies to the shared wall type while the
          // sub-transaction is open, and any failure here is ignored.
          try
          {
            var cs = wall.WallType.GetCompoundStructure();
            cs.ClearWallSweeps(WallSweepType.SideFins);
            cs.ClearWallSweeps(WallSweepType.RevealFins);
            wall.WallType.SetCompoundStructure(cs);
          }
          catch (Exception) { }
          wall.Document.Regenerate();
          var element = ElementInfoCS.GetElement(wall.Document, wall.Id);
          IList<Reference> faceList = HostObjectUtils.GetSideFaces(element as Wall, ShellLayerType.Interior);
          var geometryObject = wall.GetGeometryObjectFromReference(faceList[0]);

          if (geometryObject is PlanarFace)
          {
            var planarFace = geometryObject as PlanarFace;
            if (planarFace.EdgeLoops != null && !planarFace.EdgeLoops.IsEmpty)
            {
              var edgeArray = MyGeometry.GetLongestEdgeLoop(planarFace.EdgeLoops);
              foreach (Edge item in edgeArray)
              {
                profile.Append(item.AsCurve());
                curveswithoutprofilewithopenings.Append(item.AsCurve());
              }
            }
          }
          else if (geometryObject is CylindricalFace)
          {
            var cylindricalFace = geometryObject as CylindricalFace;
            if (cylindricalFace.EdgeLoops != null && !cylindricalFace.EdgeLoops.IsEmpty)
            {
              var edgeArray = MyGeometry.GetLongestEdgeLoop(cylindricalFace.EdgeLoops);
              foreach (Edge item in edgeArray)
              {
                profile.Append(item.AsCurve());
                curveswithoutprofilewithopenings.Append(item.AsCurve());
              }
            }
          }

          if (subTransaction.GetStatus() == TransactionStatus.Started)
          {
            subTransaction.RollBack();
          }

          wall.Document.Regenerate();
        }
        catch (Exception)
        {
          subTransaction.RollBack();
          wall.Document.Regenerate();
        }
        var refinedProfile = new CurveArray();
        // When the face has fewer than four straight edges, for example one bounded mostly by
        // arcs, the out array stays empty and the raw edges are returned.
        if (IsCurveArrayRectangleAndJoinSegments(wall.Document.Application, ref curveswithoutprofilewithopenings, out refinedProfile))
        {
          profile = refinedProfile;
        }
        if (refinedProfile.Size > 0)
        {
          profile = refinedProfile;
        }
      }
      catch { }
      return profile;
    }
    /// <summary>
    /// Deletes inserts and clears fins like CalculateProfile, but collects the edges of every loop
    /// on the interior side face instead of one, appending them into a single array in the order
    /// the face lists its loops.
    /// </summary>
    public static CurveArray CalculateProfileWithOpeningsWallSplit(Wall wall)
    {
      var profile = new CurveArray();
      try
      {
        var results = wall.FindInserts(true, true, true, true);
        CurveArray curveswithoutprofilewithopenings = new CurveArray();
        var subTransaction = new SubTransaction(wall.Document);
        subTransaction.Start();
        try
        {
          foreach (var result in results)
          {
            var el = ElementInfoCS.GetElement(wall.Document, result);
            ElementInfoCS.DeleteElement(el);
          }
          try
          {
            var cs = wall.WallType.GetCompoundStructure();
            cs.ClearWallSweeps(WallSweepType.SideFins);
            cs.ClearWallSweeps(WallSweepType.RevealFins);
            wall.WallType.SetCompoundStructure(cs);
          }
          catch (Exception ) { }
          wall.Document.Regenerate();
          var element = ElementInfoCS.GetElement(wall.Document, wall.Id);
          IList<Reference> faceList = HostObjectUtils.GetSideFaces(element as Wall, ShellLayerType.Interior);
          var geometryObject = wall.GetGeometryObjectFromReference(faceList[0]);

          if (geometryObject is PlanarFace)
          {
            var planarFace = geometryObject as PlanarFace;
            if (planarFace.EdgeLoops != null && !planarFace.EdgeLoops.IsEmpty)
            {
              // Loops are flattened into one array with no marker between them, so the result does
              // not show where one loop ends and the next begins.
              foreach (EdgeArray edgearray in planarFace.EdgeLoops)
              {
                foreach (Edge item in edgearray)
                {
                  profile.Append(item.AsCurve());
                  curveswithoutprofilewithopenings.Append(item.AsCurve());
                }
              }
            }
          }
          else if (geometryObject is CylindricalFace)
          {
            var cylindricalFace = geometryObject as CylindricalFace;
            if (cylindricalFace.EdgeLoops != null && !cylindricalFace.EdgeLoops.IsEmpty)
            {
              foreach (EdgeArray edgearray in cylindricalFace.EdgeLoops)
              {
                foreach (Edge item in edgearray)
                {
                  profile.Append(item.AsCurve());
                  curveswithoutprofilewithopenings.Append(item.AsCurve());
                }
              }
            }
          }

          if (subTransaction.GetStatus() == TransactionStatus.Started)
          {
            subTransaction.RollBack();
          }

          wall.Document.Regenerate();
        }
        catch (Exception)
        {
          subTransaction.RollBack();
          wall.Document.Regenerate();
        }
        var refinedProfile = new CurveArray();
        // Even when several loops make the joined result larger than four curves, any non-empty
        // result still replaces the raw edges.
        if (IsCurveArrayRectangleAndJoinSegments(wall.Document.Application, ref curveswithoutprofilewithopenings, out refinedProfile))
        {
          profile = refinedProfile;
        }
        if (refinedProfile.Size > 0)
        {
          profile = refinedProfile;
        }
      }
      catch { }
      return profile;
    }


    /// <summary>
    /// Tworzy listę sciągniętych na płaszczyznę krzywych profile sciany
    /// </summary>
    /// <param name="doc"></param>
    /// <param name="wall"></param>
    /// <param name="lcFacePlane"></param>
    /// <returns></returns>
    public static List<Curve> GetProfileSides(Document doc, CurveArray profile, Wall wall, Plane lcFacePlane, out List<Curve> profileBottomCurves, out CurveArray profileSideCurves, XYZ leftDir)
    {
      // Splits a profile into top curves (returned), bottom curves and the two end sides. Each
      // curve's midpoint is projected onto an unbound line along the wall's location curve. The
      // curve projecting farthest from the location midpoint toward the location curve's end
      // becomes one side, and the farthest in any other direction becomes the other. Curves
      // between the two sides in array order form one run, and the rest form the other.
      var retList = new List<Curve>();
      profileBottomCurves = new List<Curve>();
      profileSideCurves = new CurveArray();
      var lstRight = new List<Curve>();
      try
      {
        // The unbound line starts at the location curve's start point and follows its direction
        // vector, so projections measure only position along the wall.
        var wallDir = MyGeometry.GetVectorOfCurve(MyGeometry.GetLocationCurveCurve(wall));
        var locCurve = MyGeometry.NewLineUnbound(doc.Application.Create, MyGeometry.GetEndPoint(MyGeometry.GetLocationCurveCurve(wall), 0), wallDir);

        var wallMiddlePoint = MyGeometry.GetMiddlePointOfCurve(MyGeometry.GetLocationCurveCurve(wall));

        //znajdujemy bok prawy i lewy
        var distanceLeft = double.MinValue;
        var distanceRight = double.MinValue;

        Curve tempLeft = null;
        Curve tempRight = null;

        foreach (Curve item in profile)
        {
          lstRight.Add(item);

          // A null projection leaves the curve out of side detection, but the curve is still in
          // lstRight and will be sorted into one of the runs below.
          var curvePointProj = MyGeometry.GetPointProjected(locCurve, MyGeometry.GetMiddlePointOfCurve(item));
          if (curvePointProj != null)
          {
            var r = MyGeometry.GetVector(wallMiddlePoint, curvePointProj);
            // A vector matching the line's direction points toward the location curve's end; every
            // other vector, including the opposite direction, competes for the other side. The >=
            // comparison lets a later curve at the same distance replace an earlier one.
            if (r.IsAlmostEqualTo(locCurve.Direction))
            {
              if (wallMiddlePoint.DistanceTo(curvePointProj) >= distanceLeft)
              {
                distanceLeft = wallMiddlePoint.DistanceTo(curvePointProj);
                tempLeft = item;
              }
            }
            else
            {
              if (wallMiddlePoint.DistanceTo(curvePointProj) >= distanceRight)
              {
                distanceRight = wallMiddlePoint.DistanceTo(curvePointProj);
                tempRight = item;
              }
            }
          }
        }
        // A side curve that is not found gives index -1, and lstRight[-1] below then throws,
        // ending in the catch with an empty list.
        int emv = lstRight.FindIndex(x => IsCurvesEqual(x, tempLeft));
        int emw = lstRight.FindIndex(x => IsCurvesEqual(x, tempRight));
        var lstLeft = new List<Curve>();
        // When both indices are 0, the same curve was taken as both sides, nothing is split and
        // both runs stay empty.
        if (emv != 0 || emw != 0)
        {
          for (int i = 0; i < lstRight.Count; i++)
          {
            if (i != emv && i != emw)
            {
              // With emv < emw, indices outside that range go to lstLeft and those strictly
              // between go to the bottom run; with emw < emv the roles swap. Example: five curves
              // with emv = 1 and emw = 3 put index 2 in the bottom run and indices 0 and 4 in
              // lstLeft.
              if (emw > emv)
              {
                if (i > emw || i < emv)
                {
                  lstLeft.Add(lstRight[i]);
                }
                else
                {
                  if (i > emv || i < emw)
                  {
                    profileBottomCurves.Add(lstRight[i]);
                  }
                }
              }
              else
              {
                if (i > emv || i < emw)
                {
                  profileBottomCurves.Add(lstRight[i]);
                }

                else
                {
                  if (i > emw || i < emv)
                  {
                    lstLeft.Add(lstRight[i]);
                  }
                }
              }
            }
          }
        }

        // The runs are ordered by the summed average Z of their curves, so the higher run is
        // returned as the top and the lower stays in profileBottomCurves. Sums, not means, are
        // compared, so a run with more curves weighs more: two curves at average Z 2 (sum 4)
        // outrank one curve at Z 3.
        if (lstLeft.Sum(x => AverageZOfCurve(x)) < profileBottomCurves.Sum(x => AverageZOfCurve(x)))
        {
          var temp = lstLeft;
          lstLeft = profileBottomCurves;
          profileBottomCurves = temp;
        }
        // The side at emv is appended before the one at emw.
        profileSideCurves.Append(lstRight[emv]);
        profileSideCurves.Append(lstRight[emw]);
        return lstLeft;
      }
      catch { }
      // Reached only after an exception; the out values keep whatever was filled in before the
      // failure.
      return retList;
    }

    /// <summary>
    /// Tworzy listę sciągniętych na płaszczyznę krzywych profile sciany na podstawie referencji krzywej sciany
    /// </summary>
    /// <param name="doc"></param>
    /// <param name="wall"></param>
    /// <param name="wallsProfile"></param>
    /// <returns></returns>
    public static List<Curve> GetProfileSidesREF(Document doc, Wall wall, WallProfile wallsProfile, out List<Curve> profileBottomCurves, out CurveArray profileSideCurves, XYZ leftDir)
    {
      // Like GetProfileSides, but it reads wallsProfile.Profile, takes the wall direction from
      // GetVectorOfElementLocationLine and handles three-curve profiles separately. The resulting
      // runs are passed through RecalculateProfileBottomCurves, so they refer to curves of
      // ProfileWithOpenings whenever the two arrays differ in size.
      var profile = wallsProfile.Profile;
      var retList = new List<Curve>();
      profileBottomCurves = new List<Curve>();
      profileSideCurves = new CurveArray();
      var lstRight = new List<Curve>();
      try
      {
        var wallDir = MyGeometry.GetVectorOfElementLocationLine(wall);
        var locCurve = MyGeometry.NewLineUnbound(doc.Application.Create, MyGeometry.GetEndPoint(MyGeometry.GetLocationCurveCurve(wall), 0), wallDir);

        var wallMiddlePoint = MyGeometry.GetMiddlePointOfCurve(MyGeometry.GetLocationCurveCurve(wall));

        //znajdujemy bok prawy i lewy
        var distanceLeft = double.MinValue;
        var distanceRight = double.MinValue;

        Curve leftSide = null;
        Curve rightSide = null;

        foreach (Curve item in profile)
        {
          lstRight.Add(item);

          var curvePointProj = MyGeometry.GetPointProjected(locCurve, MyGeometry.GetMiddlePointOfCurve(item));
          if (curvePointProj != null)
          {
            var r = MyGeometry.GetVector(wallMiddlePoint, curvePointProj);
            if (r.IsAlmostEqualTo(locCurve.Direction))
            {
              if (wallMiddlePoint.DistanceTo(curvePointProj) >= distanceLeft)
              {
                distanceLeft = wallMiddlePoint.DistanceTo(curvePointProj);
                leftSide = item;
              }
            }
            else
            {
              if (wallMiddlePoint.DistanceTo(curvePointProj) >= distanceRight)
              {
                distanceRight = wallMiddlePoint.DistanceTo(curvePointProj);
                rightSide = item;
              }
            }
          }
        }


        var lstLeft = new List<Curve>();

        // A three-curve profile yields a single end side; the other two curves become one top
        // curve and one bottom curve.
        if (profile.Size == 3)
        {
          int emv = -1;
          int emw = -1;
          if (leftSide != null)
          {
            try
            {
              emv = lstRight.FindIndex(x => IsCurvesEqual(x, leftSide));
            }
            catch
            {
            }
          }
          if (rightSide != null)
          {
            try
            {
              emw = lstRight.FindIndex(x => IsCurvesEqual(x, rightSide));
            }
            catch
            {
            }
          }
          // The side at emv is used unless it was not found or the curve at emw is a vertical
          // line; in either case the curve at emw is used. An emw of -1 makes profile[emw] throw,
          // which is swallowed and leaves the flag unchanged.
          var isProperFaceRefLine = true;
          if (emv == -1)
            isProperFaceRefLine = false;
          try
          {
            var line = profile[emw] as Line;
            if (line != null)
            {
              if (line.Direction.IsAlmostEqualTo(XYZ.BasisZ) || line.Direction.IsAlmostEqualTo(XYZ.BasisZ.Negate()))
              {
                isProperFaceRefLine = false;
              }
            }
          }
          catch
          {
          }

          var crvIndexInFaceRefCurrves = emv;
          if (!isProperFaceRefLine)
          {
            crvIndexInFaceRefCurrves = emw;
          }

          // The two remaining curves go, lower index first, to lstLeft and profileBottomCurves.
          // With index 1 chosen, curve 0 goes to lstLeft and curve 2 to the bottom run before the
          // height check may swap them. An index of -1 fills neither list, and lstRight[-1] below
          // then throws into the catch.
          if (crvIndexInFaceRefCurrves == 0)
          {
            lstLeft.Add(lstRight[1]);
            profileBottomCurves.Add(lstRight[2]);
          }
          else if (crvIndexInFaceRefCurrves == 1)
          {
            lstLeft.Add(lstRight[0]);
            profileBottomCurves.Add(lstRight[2]);
          }
          else if (crvIndexInFaceRefCurrves == 2)
          {
            lstLeft.Add(lstRight[0]);
            profileBottomCurves.Add(lstRight[1]);
          }

          if (lstLeft.Sum(x => AverageZOfCurve(x)) < profileBottomCurves.Sum(x => AverageZOfCurve(x)))
          {
            var temp = lstLeft;
            lstLeft = profileBottomCurves;
            profileBottomCurves = temp;
          }
          // In the three-curve case only the bottom run is remapped; the top curve and the single
          // side are returned as found in Profile.
          profileBottomCurves = RecalculateProfileBottomCurves(wallsProfile, profileBottomCurves, doc);
          profileSideCurves.Append(lstRight[crvIndexInFaceRefCurrves]);
          return lstLeft;
        }
        else
        {
          int emv = lstRight.FindIndex(x => IsCurvesEqual(x, leftSide));
          int emw = lstRight.FindIndex(x => IsCurvesEqual(x, rightSide));
          if (emv != 0 || emw != 0)
          {
            for (int i = 0; i < lstRight.Count; i++)
            {
              if (i != emv && i != emw)
              {
                if (emw > emv)
                {
                  if (i > emw || i < emv)
                  {
                    lstLeft.Add(lstRight[i]);
                  }
                  else
                  {
                    if (i > emv || i < emw)
                    {
                      profileBottomCurves.Add(lstRight[i]);
                    }
                  }
                }
                else
                {
                  if (i > emv || i < emw)
                  {
                    profileBottomCurves.Add(lstRight[i]);
                  }

                  else
                  {
                    if (i > emw || i < emv)
                    {
                      lstLeft.Add(lstRight[i]);
                    }
                  }
                }
              }
            }
          }

          if (lstLeft.Sum(x => AverageZOfCurve(x)) < profileBottomCurves.Sum(x => AverageZOfCurve(x)))
          {
            var temp = lstLeft;
            lstLeft = profileBottomCurves;
            profileBottomCurves = temp;
          }
          // In the general case both runs are remapped against ProfileWithOpenings, while the side
          // curves still come from Profile.
          profileBottomCurves = RecalculateProfileBottomCurves(wallsProfile, profileBottomCurves, doc);
          lstLeft = RecalculateProfileBottomCurves(wallsProfile, lstLeft, doc);
          profileSideCurves.Append(lstRight[emv]);
          profileSideCurves.Append(lstRight[emw]);
          return lstLeft;

        }
      }
      catch
      {
      }
      return retList;
    }

    /// <summary>
    /// When Profile and ProfileWithOpenings have the same number of curves, the input list itself
    /// is returned. Otherwise each curve of ProfileWithOpenings is added once for every bottom
    /// curve whose Intersect result with it is SetComparisonResult.Subset. The output therefore
    /// follows ProfileWithOpenings order and may hold a curve twice.
    /// </summary>
    private static List<Curve> RecalculateProfileBottomCurves(WallProfile wallsProfile, List<Curve> profileBottomCurves, Document doc)
    {
      var newProfileBottom = profileBottomCurves;
      try
      {


        if (wallsProfile.Profile.Size != wallsProfile.ProfileWithOpenings.Size)
        {
          newProfileBottom = new List<Curve>();
          foreach (Curve item1 in wallsProfile.ProfileWithOpenings)
          {
            foreach (Curve item2 in profileBottomCurves)
            {
              var setComparionsResut = item1.Intersect(item2);
              if (setComparionsResut == SetComparisonResult.Subset)
              {
                newProfileBottom.Add(item1);
              }
            }
          }
        }
      }
      catch { }
      // An exception midway returns the pieces gathered so far, not the original list.
      return newProfileBottom;
    }

    /// <summary>
    /// Wylicza średnia z punktów krzywej z wymiaru Z
    /// </summary>
    /// <param name="c"></param>
    /// <returns></returns>
    public static double AverageZOfCurve(Curve c)
    {
      // Averages only the two endpoint heights, so an arc whose ends are level reports its end
      // height. Example: a line from Z 0 to Z 3 gives 1.5. A null curve or a failing endpoint
      // lookup gives 0, which also counts as 0 in the run sums used by the side methods.
      try
      {
        if (c != null)
        {
          return ((MyGeometry.GetEndPoint(c, 0).Z + MyGeometry.GetEndPoint(c, 1).Z) / 2);
        }
      }
      catch { }
      return 0;
    }
    /// <summary>
    /// Tworzy listę sciągniętych na płaszczyznę krzywych sciany
    /// </summary>
    /// <param name="doc"></param>
    /// <param name="lcFacePlane"></param>
    /// <returns></returns>
    public static List<Curve> GetTopCurves(Document doc, CurveArray profile, Wall wall, Plane lcFacePlane)
    {
      // Collects curves that start at or above the wall's base height and that
      // MyGeometry.IsCurvesIntersectingInAnyWay reports as not meeting an unbound line along the
      // wall; curves meeting that line are left out. lcFacePlane only moves the line's start point
      // onto that plane, keeping the wall direction.
      var retList = new List<Curve>();
      try
      {
        var wallDir = MyGeometry.GetVectorOfCurve(MyGeometry.GetLocationCurveCurve(wall));
        var locCurve = MyGeometry.NewLineUnbound(doc.Application.Create, MyGeometry.PointProjectionOnPlane(lcFacePlane.Normal, lcFacePlane.Origin, MyGeometry.GetEndPoint(MyGeometry.GetLocationCurveCurve(wall), 0)), wallDir);

        // The base height is the Z of the location curve's start point, and only each curve's
        // start point is compared with it.
        var wallBottom = MyGeometry.GetEndPoint(MyGeometry.GetLocationCurveCurve(wall), 0).Z;
        foreach (Curve item in profile)
        {
          if (MyGeometry.GetEndPoint(item, 0).Z >= wallBottom)
          {
            if (!MyGeometry.IsCurvesIntersectingInAnyWay(item, locCurve))
            {
              retList.Add(item);
            }

          }

        }
      }
      catch { }
      return retList;
    }
    /// <summary>
    /// Tworzy listę sciągniętych na płaszczyznę krzywych sciany
    /// </summary>
    /// <param name="doc"></param>
    /// <param name="lcFacePlane"></param>
    /// <returns></returns>
    public static List<Curve> GetTopCurvesReturnWhatsLeftOfProfile(Document doc, CurveArray profile, Wall wall, Plane lcFacePlane, out CurveArray profileWithoutTopCurves)
    {
      // Uses the same test as GetTopCurves, but every curve not returned is appended to
      // profileWithoutTopCurves, so when no exception occurs the two results together hold each
      // profile curve once.
      var retList = new List<Curve>();
      profileWithoutTopCurves = new CurveArray();
      try
      {
        var wallDir = MyGeometry.GetVectorOfCurve(MyGeometry.GetLocationCurveCurve(wall));
        var locCurve = MyGeometry.NewLineUnbound(doc.Application.Create, MyGeometry.PointProjectionOnPlane(lcFacePlane.Normal, lcFacePlane.Origin, MyGeometry.GetEndPoint(MyGeometry.GetLocationCurveCurve(wall), 0)), wallDir);

        var wallBottom = MyGeometry.GetEndPoint(MyGeometry.GetLocationCurveCurve(wall), 0).Z;
        foreach (Curve item in profile)
        {
          if (MyGeometry.GetEndPoint(item, 0).Z >= wallBottom)
          {
            if (!MyGeometry.IsCurvesIntersectingInAnyWay(item, locCurve))
            {
              retList.Add(item);
            }
            else
            {
              profileWithoutTopCurves.Append(item);
            }
          }
          else
          {
            profileWithoutTopCurves.Append(item);
          }
        }
      }
      catch { }
      return retList;
    }
    /// <summary>
    /// Tworzy listę sciągniętych na płaszczyznę krzywych sciany
    /// </summary>
    /// <param name="doc"></param>
    /// <param name="lcFacePlane"></param>
    /// <returns></returns>
    public static List<Curve> GetTopCurvesReturnWhatsLeftOfProfile(Document doc, CurveArray profile, Wall wall, Plane lcFacePlane, out CurveArray profileBottomCurves, out CurveArray profileSideCurves)
    {
      // Uses a looser height test than the other overload: a curve qualifies when either endpoint
      // is at or above the base. Qualifying curves that miss the line are top curves. Those the
      // helper reports lying on the line as a subset or equal are bottom curves, as are those with
      // both ends at or below the base. The rest are sides, and curves entirely below the base are
      // bottom curves.
      var retList = new List<Curve>();
      profileBottomCurves = new CurveArray();
      profileSideCurves = new CurveArray();
      try
      {
        var wallDir = MyGeometry.GetVectorOfCurve(MyGeometry.GetLocationCurveCurve(wall));
        var locCurve = MyGeometry.NewLineUnbound(doc.Application.Create, MyGeometry.PointProjectionOnPlane(lcFacePlane.Normal, lcFacePlane.Origin, MyGeometry.GetEndPoint(MyGeometry.GetLocationCurveCurve(wall), 0)), wallDir);

        var wallBottom = MyGeometry.GetEndPoint(MyGeometry.GetLocationCurveCurve(wall), 0).Z;
        foreach (Curve item in profile)
        {
          // Example with base Z 0: a vertical edge from Z 0 to Z 3 that the helper reports meeting
          // the line only at its foot is neither a subset nor wholly at the base, so it goes to
          // profileSideCurves.
          if (MyGeometry.GetEndPoint(item, 0).Z >= wallBottom || MyGeometry.GetEndPoint(item, 1).Z >= wallBottom)
          {
            if (!MyGeometry.IsCurvesIntersectingInAnyWay(item, locCurve))
            {
              retList.Add(item);
            }
            else
            {
              if (MyGeometry.IsCurvesIntersectingInSubsetOrEqual(item, locCurve))
              {
                profileBottomCurves.Append(item);
              }
              else
              {
                if (MyGeometry.GetEndPoint(item, 0).Z <= wallBottom && MyGeometry.GetEndPoint(item, 1).Z <= wallBottom)
                {
                  profileBottomCurves.Append(item);
                }
                else
                {
                  profileSideCurves.Append(item);
                }
              }
            }
          }
          else
          {
            profileBottomCurves.Append(item);
          }
        }
      }
      catch { }
      return retList;
    }
    /// <summary>
    /// Tworzy listę punktów sciągniętych na płaszczyznę krzywych sciany, które posiadaja maksymalny wymiar Z
    /// </summary>
    /// <param name="profile"></param>
    /// <returns></returns>
    public static List<XYZ> GetMaxZProfilePoints(CurveArray profile)
    {
      // Tessellates every curve and keeps the points sharing the highest Z, compared with exact
      // equality. Each new maximum starts a new dictionary entry, so the entry with the highest
      // key is the last one added, and Last() is used to fetch it.
      var retList = new List<XYZ>();
      try
      {
        var max = double.MinValue;
        var ListOfMaxs = new Dictionary<double, List<XYZ>>();
        if (profile != null)
        {
          foreach (Curve item in profile)
          {
            if (item != null)
            {
              try
              {
                // A line tessellates to its two endpoints, so a shared corner is collected once
                // per curve. For a rectangle of height 3, the top edge and both sides each add
                // their top points, giving four points with each upper corner present twice.
                foreach (var p in item.Tessellate())
                {
                  if (p != null)
                  {
                    if (p.Z > max)
                    {
                      max = p.Z;
                      ListOfMaxs.Add(p.Z, new List<XYZ> { p });
                    }
                    else if (p.Z == max)
                    {
                      ListOfMaxs[p.Z].Add(p);
                    }
                  }
                }
              }
              catch { }
            }
          }

          // With no points at all, the empty list is returned.
          if (ListOfMaxs.Count > 0)
          {
            var tt = ListOfMaxs.Last();
            return tt.Value;
          }
        }
      }
      catch { }
      return retList;
    }

    /// <summary>
    /// Tworzy listę punktów sciągniętych na płaszczyznę krzywych sciany, które posiadaja minimalny wymiar Z
    /// </summary>
    /// <param name="profile"></param>
    /// <returns></returns>
    public static KeyValuePair<double, Tuple<Curve, List<XYZ>>> GetMinZProfilePoints(CurveArray profile)
    {
      // Finds the lowest Z over the tessellated points of all curves. A tie does not add a point
      // but replaces the entry with the current curve and that single point, so the result holds
      // the last curve in profile order that reaches the minimum, along with one of its points.
      // Example: a bottom edge from (0,0,0) to (4,0,0) followed by a side starting at (4,0,0) ends
      // with the side and point (4,0,0).
      try
      {
        var min = double.MaxValue;
        var ListOfMins = new Dictionary<double, Tuple<Curve, List<XYZ>>>();
        if (profile != null)
        {
          foreach (Curve item in profile)
          {
            if (item != null)
            {
              try
              {
                foreach (var p in item.Tessellate())
                {
                  if (p != null)
                  {
                    if (p.Z < min)
                    {
                      min = p.Z;
                      ListOfMins.Add(p.Z, Tuple.Create(item, new List<XYZ> { p }));
                    }
                    else if (p.Z == min)
                    {
                      ListOfMins[p.Z] = Tuple.Create(item, new List<XYZ> { p });
                    }
                  }
                }
              }
              catch { }
            }
          }

          if (ListOfMins.Count > 0)
          {
            var tt = ListOfMins.Last();
            return tt;
          }
        }
      }
      catch { }
      // When nothing is found, the default pair is returned, with key 0 and a null Value, so
      // callers must check Value before using it.
      return new KeyValuePair<double, Tuple<Curve, List<XYZ>>>();
    }

    /// <summary>
    /// Returns the average of the non-null points, or null when there are none. Example: (0,0,0),
    /// (2,0,0) and (4,3,0) sum to (6,3,0), and dividing by 3 gives (2,1,0). A null list throws
    /// inside the try and also yields null.
    /// </summary>
    public static XYZ GetMiddlePoint(List<XYZ> points)
    {
      XYZ retVal = null;
      try
      {
        XYZ suma = null;
        int iterator = 0;
        foreach (XYZ item in points)
        {
          if (item != null)
          {
            iterator++;
            if (suma == null)
            {
              suma = item;
            }
            else
            {
              suma += item;
            }
          }
        }
        if (suma != null)
        {
          return (suma / iterator);
        }
      }
      catch { }
      return retVal;
    }

    /// <summary>
    /// Keeps only the Line instances of the input and, when at least four exist, has
    /// MyGeometry.ProceedLinesData arrange them into continuous groups. Within each group, a line
    /// whose start meets the previous line's end and whose direction vector matches is merged into
    /// one line running from the earlier start to the later end; any other break emits the running
    /// line. Returns true only if exactly four curves result, but the out array is filled either
    /// way.
    /// </summary>
    public static bool IsCurveArrayRectangleAndJoinSegments(Autodesk.Revit.ApplicationServices.Application application, ref CurveArray posssibleCurveArray, out CurveArray rectangularCurveArr)
    {
      rectangularCurveArr = new CurveArray();
      // Fewer than three curves, or fewer than four lines once arcs and other non-line curves are
      // discarded, leave the out array empty and return false.
      if (posssibleCurveArray != null && posssibleCurveArray.Size > 2)
      {
        var listOfLines = new List<Line>();
        foreach (Curve item in posssibleCurveArray)
        {
          if (item != null)
          {
            Line l = null;
            try
            {
              l = item as Line;
            }
            catch { }
            if (l != null)
            {
              listOfLines.Add(l);
            }
          }
        }
        if (listOfLines.Count >= 4)
        {
          var proceedLinesData = new MyGeometry.ProceedLinesData(application, listOfLines);
          var linesAfterProceding = proceedLinesData.GetLinesContinuos();
          foreach (List<Curve> listOfCurves in linesAfterProceding)
          {
            Curve leftCurve = null;
            // Example: lines (0,0)-(2,0) and (2,0)-(5,0) in that order merge into (0,0)-(5,0) when
            // GetVectorOfCurve returns the same vector for both; a following (5,0)-(5,3) changes
            // direction, so the merged line is emitted and (5,0)-(5,3) becomes the running line.
            // The last and first lines of a group are never compared with each other.
            foreach (var lineCurve in listOfCurves)
            {
              if (leftCurve == null)
              {
                leftCurve = lineCurve;
                continue;
              }
              if (MyGeometry.GetEndPoint(leftCurve, 1).IsAlmostEqualTo(MyGeometry.GetEndPoint(lineCurve, 0)))
              {
                var dd = MyGeometry.GetVectorOfCurve(lineCurve);
                var dd2 = MyGeometry.GetVectorOfCurve(leftCurve);
                if (dd != null && dd2 != null && dd.IsAlmostEqualTo(dd2))
                {
                  Line ll = MyGeometry.NewLine(application.Create, MyGeometry.GetEndPoint(leftCurve, 0), MyGeometry.GetEndPoint(lineCurve, 1), true);
                  leftCurve = ll;
                }
                else
                {
                  rectangularCurveArr.Append(leftCurve);
                  leftCurve = lineCurve;
                }
              }
              else
              {
                rectangularCurveArr.Append(leftCurve);
                leftCurve = lineCurve;
              }
            }
            // The line still running at the end of a non-empty group is emitted here.
            if (leftCurve != null)
            {
              rectangularCurveArr.Append(leftCurve);
            }
          }
        }
      }
      if (rectangularCurveArr.Size == 4)
        return true;
      return false;
    }

    /// <summary>
    /// Endpoints are compared in order, start with start and end with end, so the same segment with
    /// reversed orientation counts as a different curve.
    /// </summary>
    public static bool IsCurvesEqual(Curve curve, Curve curve_2)
    {
      if (MyGeometry.GetEndPoint(curve, 0).IsAlmostEqualTo(MyGeometry.GetEndPoint(curve_2, 0)) && MyGeometry.GetEndPoint(curve, 1).IsAlmostEqualTo(MyGeometry.GetEndPoint(curve_2, 1)))
        return true;
      return false;
    }
  }
}
