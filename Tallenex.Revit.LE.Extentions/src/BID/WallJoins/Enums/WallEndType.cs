namespace Tallenex.Revit.LE.Extentions.BID.WallJoins.Enums
{
    /// <summary>
    /// A wall end. Start and End are the host's end indexes 0 and 1 (the wall-join calls cast
    /// them); Midlle is where a T join meets a wall's side.
    /// </summary>
    public enum WallEndType
    {
        Start = 0,
        End = 1,
        Midlle,
        Invalid
    }
}
