namespace Tallenex.Revit.LE.Extentions.Common.Controls.RoomData.HellperClasses
{
    /// <summary>
    /// How high the rooms' walls are counted: to the lower of the wall and the room (LessWall), or to
    /// the room's ceiling (CeilingHeight).
    /// </summary>
    public enum WallCalculationMetod
    {
        LessWall,
        CeilingHeight
    }
}
