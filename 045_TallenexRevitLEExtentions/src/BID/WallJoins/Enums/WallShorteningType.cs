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
        ShorthenTheOtherEnd
    }
}
