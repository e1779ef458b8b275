namespace Tallenex.Revit.LE.Extentions.BID.WallJoins.Enums
{
    /// <summary>
    /// Which end(s) of a wall a join change works on, and whether a single end is shortened or
    /// lengthened.
    /// </summary>
    public enum WallShorteningType
    {
        AtStartPoint,
        AtEndPoint,
        AtBothEnds,
        ShorthenOneEnd,
        LenthenOneEnd,
        // Lengthening the clicked wall's end is shortening the other wall's end at that join.
        ShorthenTheOtherEnd = LenthenOneEnd
    }
}
