/*
 * Keeps, for each end of a wall, a record of how that wall was split around a gap, and can resize
 * that gap later. Each record names the wall that was shortened, the wall on the far side of the
 * gap, and the gap width. To change a gap, the current gap is measured by projecting this wall's
 * end onto the extended line of the far wall. Then the near wall is shortened or lengthened by
 * half the change, and the stored width is updated only when the resize succeeds. The dictionary
 * keyed by wall end is the only shared state, and both the resize and the measurement read it.
 */
using System;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using Tallenex.Revit.LorroZo.BID.WallJoins;
using Tallenex.Revit.LorroZo.BID.WallJoins.Enums;
using Tallenex.Revit.LorroZo.Common;
using Tallenex.Revit.LorroZo.Common.FormSettings;
namespace Tallenex.Revit.LorroZo.BID.WallSplits
{
    public class WallSplitPersitInformation
    {
        /// <summary>
        /// Holds one record per wall end; AddSplit overwrites rather than duplicating a key.
        /// </summary>
        public SerializableDictionary<WallEndType, WallSplitPersitInfo> WallEndsSplits;

        /// <summary>
        /// Public field, so it is serialized along with the splits.
        /// </summary>
        public double SchemaVersion = 1.0;

        public WallSplitPersitInformation()
        {
            WallEndsSplits = new SerializableDictionary<WallEndType, WallSplitPersitInfo>();
        }

        public void AddSplit(WallEndType wallEnd, WallSplitPersitInfo splitInfo)
        {
            if (WallEndsSplits.ContainsKey(wallEnd))
            {
                WallEndsSplits[wallEnd] = splitInfo;
            }
            else
            {
                WallEndsSplits.Add(wallEnd, splitInfo);
            }
        }

        /// <summary>
        /// Each end is handled on its own; an end with no record, no far wall, or a gap that cannot
        /// be measured is left unchanged.
        /// </summary>
        public void ChangeGapDistanceBothEnds(double newGapDistance, Document doc)
        {
            ChangeGapDistanceOneEnd(newGapDistance, WallEndType.Start,doc);
            ChangeGapDistanceOneEnd(newGapDistance, WallEndType.End, doc);
        }


        void ChangeGapDistanceOneEnd(double newGapDistance, WallEndType endType, Document doc, bool firstTime = true)
        {
            if (WallEndsSplits != null && WallEndsSplits.ContainsKey(endType))
            {
                WallSplitPersitInfo splitInfo = WallEndsSplits[endType];
                if (splitInfo != null)
                {
                    double oldGapDistance = 0.0;
                    double offset = 0.0;
                    double offsetLonger = newGapDistance - WallEndsSplits[endType].GapDistance;

                    if (String.IsNullOrWhiteSpace(WallEndsSplits[endType].SplittedWallAfterGapUID))
                    {
                        //No wall after gap
                    }
                    else
                    {
                        Wall thisWall = WallUtilities.GetWall(WallEndsSplits[endType].WallUID, doc);
                        oldGapDistance = RecalculateGapDistance((Wall)thisWall, endType, doc);
                        double diff = oldGapDistance - newGapDistance;
                        double newOffset = diff / 2.0;
                        if (oldGapDistance != -1.0)
                        {
                            // Only half of the change is applied to this wall. For example, an old
                            // gap of 0.5 and a new gap of 1.0 give +0.25, so the wall is shortened
                            // by 0.25; an old gap of 1.0 and a new gap of 0.4 give -0.3, so it is
                            // lengthened by 0.3.
                            offset = -(oldGapDistance - newGapDistance) / 2.0;
                            XYZ newEndPoint = null;
                            if (thisWall != null)
                            {
                                if (offset > 0.0)
                                {
                                    
                                    newEndPoint = WallUtilities.MakeWallShorter(thisWall, (int)endType, offset, doc);
                                }
                                else
                                {
                                    
                                    offset = Math.Abs(offset);

                                    newEndPoint = WallUtilities.MakeWallLonger(thisWall, (int)endType, offset, doc);
                                }
                                // If the resize returns no point, the stored GapDistance keeps its
                                // old value, so the record still describes the model.
                                if (newEndPoint != null)
                                {
                                    WallEndsSplits[endType].GapDistance = newGapDistance;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns -1 when the end point or far wall is missing. It also returns -1 when the
        /// projected point does not coincide with the end point, meaning this end is not in line
        /// with the far wall. Callers check for that value.
        /// </summary>
        double RecalculateGapDistance(Wall wall, WallEndType endType, Document doc)
        {
            XYZ wallEndPoint = WallUtilities.GetWallEndPoint(wall, (int)endType);
            LocationCurve locationWall = MyGeometry.GetLocationCurve(wall);
            if (wallEndPoint != null)
            {
                Wall wall1 = WallUtilities.GetWall(WallEndsSplits[endType].SplittedWallAfterGapUID, doc);
                LocationCurve locationWall1 = wall1 != null ? MyGeometry.GetLocationCurve(wall1) : null;
                if (locationWall1 == null) return -1.0;
                Curve locationCurveExtented1 = WallUtilities.LengthenCurve(locationWall1.Curve, doc);
                XYZ pointProjected = MyGeometry.GetPointProjected(locationCurveExtented1, wallEndPoint);
                if (pointProjected != null && pointProjected.IsAlmostEqualTo(wallEndPoint))
                {
                    XYZ vector1 = MyGeometry.GetVector(wallEndPoint, pointProjected);
                    XYZ vectorwall = (locationWall.Curve as Line).Direction;
                    // The far wall's facing end is the opposite one: a Start end faces the other
                    // wall's End, and an End faces its Start.
                    WallEndType endtypeOtherWall = WallEndType.Start;
                    if (endType == WallEndType.Start) endtypeOtherWall = WallEndType.End;
                    return GetGapDistanceBetweenWalls(wall, wall1, endType, endtypeOtherWall, doc);
                }
            }
            return -1.0;
        }

        /// <summary>
        /// The distance is measured along wall0's location direction. That direction is negated for
        /// the Start/End pairing, so the measurement points from wall0's start toward the far wall.
        /// </summary>
        double GetGapDistanceBetweenWalls(Wall wall0, Wall wall1, WallEndType wall0EndType, WallEndType wall1EndType, Document doc)
        {
            XYZ ep0 = WallUtilities.GetWallEndPoint(wall0, (int)wall0EndType);
            XYZ ep1 = WallUtilities.GetWallEndPoint(wall1, (int)wall1EndType);
            double distance = -1;
            if (wall0EndType == WallEndType.Start && wall1EndType == WallEndType.End)
            {
                distance = MyGeometry.GetDistanceByVector(ep0, ep1, MyGeometry.GetVectorOfElementLocationLine(wall0).Negate());
            }
            else
            {
                distance = MyGeometry.GetDistanceByVector(ep0, ep1, MyGeometry.GetVectorOfElementLocationLine(wall0));
            }
            
            return distance;
        }
    }
    /// <summary>
    /// Split record with a public parameterless constructor and read-write properties, so it can be
    /// written and read with the dictionary.
    /// </summary>
    public class WallSplitPersitInfo
    {
        string _originalWallUID;
        string _wallUID;
        double _gapDistance;
        string _splittedWallAfterGapUID;

        public WallSplitPersitInfo()
        {
           
        }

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
