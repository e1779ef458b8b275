/*
 * Stores split information for each end of a wall: the wall, the wall split off beyond a gap, and
 * the gap's width. It also resizes those gaps. ChangeGapDistanceBothEnds handles the Start end and
 * then the End end. For each end, it measures the current gap from the document geometry, shortens
 * or lengthens the wall at that end by half the difference, and updates the stored GapDistance
 * only if that edit returns an end point. RecalculateGapDistance and GetGapDistanceBetweenWalls do
 * the measuring and return -1 when the gap cannot be measured; a -1 leaves both the wall and the
 * stored data unchanged.
 */
using System;
using Tallenex.Revit.LE.Extentions.BID.WallJoins;
using Tallenex.Revit.LE.Extentions.BID.WallJoins.Enums;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Common.FormSettings;
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.BID.WallSplits
{
    public class WallSplitPersitInformation
    {
        /// <summary>
        /// Keyed by wall end, so each end holds at most one split; AddSplit keeps that rule by
        /// overwriting.
        /// </summary>
        public SerializableDictionary<WallEndType, WallSplitPersitInfo> WallEndsSplits;
        public double SchemaVersion = 1;

        public WallSplitPersitInformation()
        {
            WallEndsSplits = new SerializableDictionary<WallEndType, WallSplitPersitInfo>();
        }

        /// <summary>
        /// A second call for the same end replaces the stored entry, so the latest split for that
        /// end wins.
        /// </summary>
        public void AddSplit(WallEndType wallEnd, WallSplitPersitInfo splitInfo)
        {
            if (this.WallEndsSplits.ContainsKey(wallEnd))
            {
                this.WallEndsSplits[wallEnd] = splitInfo;
            }
            else
            {
                this.WallEndsSplits.Add(wallEnd, splitInfo);
            }
        }

        public void ChangeGapDistanceBothEnds(double newGapDistance, Document  doc)
        {
            this.ChangeGapDistanceOneEnd(newGapDistance, WallEndType.Start ,doc);
            this.ChangeGapDistanceOneEnd(newGapDistance, WallEndType.End, doc);
        }

        /// <summary>
        /// The call does nothing if the dictionary, the key or the entry is null or missing, or if
        /// the split-wall id is blank.
        /// </summary>
        private void ChangeGapDistanceOneEnd(double newGapDistance, WallEndType endType, Document  doc, bool firstTime = true)
        {
            if (WallEndsSplits != null)
                if (WallEndsSplits.ContainsKey(endType))
                    if (WallEndsSplits[endType] != null)
                    {
                        double currentGapDistance = 0;

                        double recalculatedGap = newGapDistance - WallEndsSplits[endType].GapDistance;
                        if (!string.IsNullOrWhiteSpace(WallEndsSplits[endType].SplittedWallAfterGapUID))
                        {

                         Wall wall = WallUtilities.GetWall(WallEndsSplits[endType].WallUID, doc);
                            currentGapDistance = this.RecalculateGapDistance(wall, endType, doc);

                            if (currentGapDistance != -1) {
                                // Signed half of the difference between the target gap and the
                                // measured gap. Measured 10 and target 14 gives 2, so the wall is
                                // shortened by 2; measured 10 and target 6 gives -2, so it is
                                // lengthened by 2.
                                recalculatedGap = -(currentGapDistance - newGapDistance) / 2;

                                if (wall != null)
                                {
                                    XYZ curveEndPoint = null;

                                    if (recalculatedGap > 0) // i need shorter wall
                                    {

                                        curveEndPoint = WallUtilities.MakeWallShorter(wall, (int)endType, recalculatedGap, doc);
                                    }
                                    else
                                    {
                                        recalculatedGap = Math.Abs(recalculatedGap);
                                        curveEndPoint = WallUtilities.MakeWallLonger(wall, (int)endType, recalculatedGap, doc);
                                    }

                                    if (curveEndPoint != null)
                                    {
                                        // Records the requested gap rather than a re-measured one,
                                        // and only when the wall edit returned an end point.
                                        WallEndsSplits[endType].GapDistance = newGapDistance;
                                    }
                                }
                            }

                        }

                    }
        }

        /// <summary>
        /// Measures only when the wall's end at endType lies on the split wall's location curve
        /// extended by LengthenCurve. This is checked by projecting that end onto the extended
        /// curve and requiring the projection to match it within Revit's tolerance; otherwise the
        /// method returns -1.
        /// </summary>
        private double RecalculateGapDistance(Wall wall, WallEndType endType, Document doc)
        {
           XYZ existingEndPoint = WallUtilities.GetWallEndPoint(wall, (int)endType);

            if (existingEndPoint != null)
            {
               Wall splittedWall = WallUtilities.GetWall(this.WallEndsSplits[endType].SplittedWallAfterGapUID, doc);
                LocationCurve wall2LC = splittedWall != null ? MyGeometry.GetLocationCurve(splittedWall) : null;
                if (wall2LC == null)
                    return -1;
                Curve lengthenedCurve = WallUtilities.LengthenCurve(wall2LC.Curve, doc);

                XYZ pointProjected = MyGeometry.GetPointProjected(lengthenedCurve, existingEndPoint);

                if (pointProjected != null)
                {
                    if (pointProjected.IsAlmostEqualTo(existingEndPoint))
                    {
                       // The gap is measured against the split wall's opposite end: the wall's
                       // Start pairs with the split wall's End, and the wall's End with its Start.
                       WallEndType secondWallEndSplit = WallEndType.Start;
                        if (endType == WallEndType.Start)
                        {
                            secondWallEndSplit = WallEndType.End;
                        }

                        return this.GetGapDistanceBetweenWalls(wall, splittedWall, endType, secondWallEndSplit, doc);
                    }
                }
            }

            return -1;
        }


        private double GetGapDistanceBetweenWalls(Wall wall0, Wall wall1, 
            WallEndType wall0EndType, WallEndType wall1EndType, 
            Document doc)
        {
            XYZ e1 = WallUtilities.GetWallEndPoint(wall0, (int)wall0EndType);
            XYZ e2 = WallUtilities.GetWallEndPoint(wall1, (int)wall1EndType);

            double gapDistance = -1;
            // When wall0's Start is paired with wall1's End, the direction of wall0's location
            // line is negated before measuring; every other pairing uses it unchanged.
            if (wall0EndType == WallEndType.Start && wall1EndType == WallEndType.End)
            {
                gapDistance = MyGeometry.GetDistanceByVector(e1, e2, MyGeometry.GetVectorOfElementLocationLine(wall0).Negate(), -1);
            }
            else
            {
                gapDistance = MyGeometry.GetDistanceByVector(e1, e2, MyGeometry.GetVectorOfElementLocationLine(wall0), -1);
            }
            
            return gapDistance;

        }

    }


    /// <summary>
    /// Plain data for one split end: the ids of the original wall, the resized wall and the wall
    /// after the gap, kept as strings, plus the gap width last set.
    /// </summary>
    public class WallSplitPersitInfo
    {
        private string _originalWallUID;
        private string _wallUID;
        private double _gapDistance;
        private string _splittedWallAfterGapUID;

        public string OriginalWallUID
        {
            get { return _originalWallUID; }
            set { _originalWallUID = value; }
        }

        public string WallUID
        {
            get { return _wallUID; }
            set { _wallUID = value; }
        }

        public double GapDistance
        {
            get { return _gapDistance; }
            set { _gapDistance = value; }
        }

        public string SplittedWallAfterGapUID
        {
            get { return _splittedWallAfterGapUID; }
            set { _splittedWallAfterGapUID = value; }
        }
    }


}
