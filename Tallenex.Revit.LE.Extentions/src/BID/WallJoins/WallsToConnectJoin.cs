/*
 * Holds a pair of Revit walls that are to be joined, with the join point, the connection type and,
 * for T-type joins, which wall joins into which. Both constructors read the walls once. They store
 * the ids, whether the wall types differ, Flipped, Orientation, whether each location is a
 * straight line, and a unit direction toward the join point. Callers then read these stored values
 * through getters instead of the live walls. IsConnectionEqualTo matches a pair by id in either
 * order, so a caller can tell whether a pair is already recorded.
 */
#region Usings
using System;

using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.BID.WallJoins.Enums;
using Tallenex.Revit.LE.Extentions.Common;
#endregion

namespace Tallenex.Revit.LE.Extentions.BID.WallJoins
{
    public class WallsToConnectJoin
    {
        #region Members
        /// <summary>
        /// For T-type joins: null unless passed to a constructor, and nothing in this class reads
        /// them.
        /// </summary>
        public Wall TTypeJoinsTo, TTypeJoiner;
        public WallConnectionType connectionType;
        #endregion

        #region Properties
        public Wall Wall0 { get; set; }
        public Wall Wall1 { get; set; }

        /// <summary>
        /// These stay Invalid when the int-based constructor is used; only the WallEndType
        /// constructor sets them.
        /// </summary>
        public WallEndType Wall0EndType = WallEndType.Invalid;
        public WallEndType Wall1EndType = WallEndType.Invalid;

        public bool IsConnectionEqualTo(Wall w0, Wall w1)
        {
            // The match ignores order: with stored ids 5 and 9, both (5, 9) and (9, 5) return
            // true. && binds tighter than ||, so each side of the || checks one complete ordering.
            if (Wall0Id == w0.Id.IntegerValue &&  Wall1Id == w1.Id.IntegerValue ||
                Wall1Id == w0.Id.IntegerValue && Wall0Id == w1.Id.IntegerValue)
                return true;

            return false;
        }

        private bool isLine0;
        public bool IsLine0
        {
            get { return isLine0; }
        }

        private bool isLine1;
        public bool IsLine1
        {
            get { return isLine1; }
        }

        private XYZ wallVector0;
        public XYZ WallVector0
        {
            get { return wallVector0; }
        }

        private XYZ wallVector1;
        public XYZ WallVector1
        {
            get { return wallVector1; }
            set { wallVector1 = value; }
        }

        /// <summary>
        /// True only for a straight location line; an Arc or any other curve gives false. It relies
        /// on the wall's Location being a LocationCurve.
        /// </summary>
        private bool IsLine(Wall wall)
        {
            LocationCurve lc = wall.Location as LocationCurve;
            Curve curve = lc.Curve;
            if (curve is Line)
                return true;
            return false;
        }

        /// <summary>
        /// Reads originalPoint, so each constructor must assign that field before calling this.
        /// </summary>
        private XYZ GetWallVector(Wall wall)
        {
            LocationCurve lc = wall.Location as LocationCurve;
            Curve curve = lc.Curve;
            if (curve is Line)
            {
                // For a line it picks the endpoint farther from originalPoint and returns the unit
                // vector from it toward originalPoint. With endpoints (0,0,0) and (4,0,0) and
                // originalPoint (4,0,0), the first endpoint is 4 away against 0, so the result is
                // (1,0,0).
                if ((originalPoint - MyGeometry.GetEndPoint(curve, 0)).GetLength() > (originalPoint - MyGeometry.GetEndPoint(curve, 1)).GetLength())
                    return (originalPoint - MyGeometry.GetEndPoint(curve, 0)).Normalize();
                return (originalPoint - MyGeometry.GetEndPoint(curve, 1)).Normalize();
            }
            // For an arc it samples normalized parameters 0.1 and 0.9, keeps the sample nearer to
            // originalPoint and returns the unit vector from that sample toward originalPoint.
            if (curve is Arc)
            {
                Arc arc = (Arc)curve;
                if ((originalPoint - arc.Evaluate(0.1, true)).GetLength() < (originalPoint - arc.Evaluate(0.9, true)).GetLength())
                    return (originalPoint - arc.Evaluate(0.1, true)).Normalize();
                return (originalPoint - arc.Evaluate(0.9, true)).Normalize();
            }
            // Any other curve type yields null, so WallVector0 and WallVector1 can be null.
            return null;
        }

        private XYZ originalPoint;
        public XYZ OriginalPoint
        {
            get { return originalPoint; }
        }

        private int wall0Id = -1;
        public int Wall0Id
        {
            get { return wall0Id; }
        }

        private int wall1Id = -1;
        public int Wall1Id
        {
            get { return wall1Id; }
        }

        private bool different;
        public bool Different
        {
            get { return different; }
        }

        private bool flipped0;
        public bool Flipped0
        {
            get { return flipped0; }
        }

        private bool flipped1;
        public bool Flipped1
        {
            get { return flipped1; }
        }

        private XYZ orientation0;
        public XYZ Orientation0
        {
            get { return orientation0; }
        }

        private XYZ orientation1;
        public XYZ Orientation1
        {
            get { return orientation1; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// This constructor leaves Wall0EndType and Wall1EndType at Invalid.
        /// </summary>
        public WallsToConnectJoin(Wall wall0, Wall wall1, int wall0End, int wall1End, XYZ originalPoint, WallConnectionType connectionType,  Wall TTypeJoinsTo = null, Wall TTypeJoiner = null)
        {
            this.connectionType = connectionType;
            this.TTypeJoinsTo = TTypeJoinsTo;
            this.TTypeJoiner = TTypeJoiner;
            this.Wall0 = wall0;
            this.Wall1 = wall1;

            this.wall0Id = wall0.Id.IntegerValue;
            this.wall1Id = wall1.Id.IntegerValue;

            // Must come before the GetWallVector calls below, which read this field.
            this.originalPoint = originalPoint;

            this.different = wall0.WallType.Id != wall1.WallType.Id;
            this.flipped0 = wall0.Flipped;
            this.flipped1 = wall1.Flipped;
            this.orientation0 = wall0.Orientation;
            this.orientation1 = wall1.Orientation;
            this.wallVector0 = GetWallVector(wall0);
            this.wallVector1 = GetWallVector(wall1);
            this.isLine0 = IsLine(wall0);
            this.isLine1 = IsLine(wall1);
        }

        public WallsToConnectJoin(Wall wall0, Wall wall1, WallEndType wall0EndType, WallEndType wall1EndType, XYZ originalPoint, WallConnectionType connectionType, Wall TTypeJoinsTo = null, Wall TTypeJoiner = null)
        {
            this.connectionType = connectionType;
            this.TTypeJoinsTo = TTypeJoinsTo;
            this.TTypeJoiner = TTypeJoiner;
            this.Wall0 = wall0;
            this.Wall1 = wall1;
            this.Wall0EndType = wall0EndType;
            this.Wall1EndType = wall1EndType;

            // A T-type join with an unspecified end is treated as joining at the wall's middle, so
            // Invalid becomes Midlle for either wall.
            if (connectionType == WallConnectionType.TType)
            {
                if (wall0EndType == WallEndType.Invalid)
                    this.Wall0EndType = WallEndType.Midlle;
                if (wall1EndType == WallEndType.Invalid)
                    this.Wall1EndType = WallEndType.Midlle;
            }

            this.wall0Id = wall0.Id.IntegerValue;
            this.wall1Id = wall1.Id.IntegerValue;

            this.originalPoint = originalPoint;

            this.different = wall0.WallType.Id != wall1.WallType.Id;
            this.flipped0 = wall0.Flipped;
            this.flipped1 = wall1.Flipped;
            this.orientation0 = wall0.Orientation;
            this.orientation1 = wall1.Orientation;
            this.wallVector0 = GetWallVector(wall0);
            this.wallVector1 = GetWallVector(wall1);
            this.isLine0 = IsLine(wall0);
            this.isLine1 = IsLine(wall1);
        }
        #endregion
    }
}
