using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.BID.WallJoins.Enums;
using Tallenex.Revit.LE.Extentions.Common;

namespace Tallenex.Revit.LE.Extentions.ExplodeWall
{
    /// <summary>
    /// Two walls being exploded that meet at a point: their ids, kinds of curve, types, flips and
    /// directions, taken before the walls are deleted. For a T join, connectorId is the wall whose
    /// end touches the other, connectsToId the wall it touches.
    /// </summary>
    public class WallsToConnect
    {
        public int connectorId = -1;
        public int connectsToId = -1;

        public WallConnectionType WallConenctionType { get; }
        public int Wall0Id { get; }
        public int Wall1Id { get; }
        public XYZ OriginalPoint { get; }
        public bool IsLine0 { get; }
        public bool IsLine1 { get; }
        public bool Different { get; }
        public XYZ Orientation0 { get; }
        public XYZ Orientation1 { get; }
        public XYZ WallVector0 { get; }
        public XYZ WallVector1 { get; }

        public WallsToConnect(Wall wall0, Wall wall1, XYZ originalPoint, WallConnectionType connectionType)
        {
            WallConenctionType = connectionType;
            Wall0Id = wall0.Id.IntegerValue;
            Wall1Id = wall1.Id.IntegerValue;
            OriginalPoint = originalPoint;
            IsLine0 = MyGeometry.GetLocationCurveCurve(wall0) is Line;
            IsLine1 = MyGeometry.GetLocationCurveCurve(wall1) is Line;
            Different = wall0.WallType.Id != wall1.WallType.Id;
            Orientation0 = wall0.Orientation;
            Orientation1 = wall1.Orientation;
            WallVector0 = GetWallVector(wall0);
            WallVector1 = GetWallVector(wall1);
        }

        /// <summary>
        /// The unit vector from the wall's far end towards the joint point (null for a wall that is
        /// no line).
        /// </summary>
        private XYZ GetWallVector(Wall wall)
        {
            Line line = MyGeometry.GetLocationCurveCurve(wall) as Line;
            if (line == null)
                return null;
            XYZ p0 = MyGeometry.GetEndPoint(line, 0);
            XYZ p1 = MyGeometry.GetEndPoint(line, 1);
            XYZ far = OriginalPoint.DistanceTo(p0) > OriginalPoint.DistanceTo(p1) ? p0 : p1;
            return (OriginalPoint - far).Normalize();
        }
    }
}
