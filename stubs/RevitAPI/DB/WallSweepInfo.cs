// Stand-in for the CAD host's API type WallSweepInfo.
namespace Autodesk.Revit.DB
{
    /// <summary>A sweep or reveal kept in a wall type's layers.</summary>
    public class WallSweepInfo
    {
        public WallSweepInfo(WallSweepType wallSweepType, bool isVertical)
        {
            WallSweepType = wallSweepType;
            IsVertical = isVertical;
        }

        public WallSweepType WallSweepType { get; }
        public bool IsVertical { get; }
    }
}
