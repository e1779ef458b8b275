namespace Tallenex.Revit.LE.Extentions.BID.WallJoins.Enums
{
    /// <summary>
    /// How two walls meet: end to end, or one wall's end on the other's side.
    /// </summary>
    public enum WallConnectionType
    {
        EndToEnd,
        TType
    }
}
