namespace Tallenex.Revit.LE.Extentions.Common.Controls.RoomData.HellperClasses
{
    /// <summary>
    /// How the rooms' wall areas are worked out: less the walls' openings, or up to the ceiling.
    /// </summary>
    public enum WallCalculationMetod
    {
        LessWall,
        CeilingHeight
    }
}
