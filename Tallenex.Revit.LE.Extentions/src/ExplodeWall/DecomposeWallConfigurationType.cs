namespace Tallenex.Revit.LE.Extentions.ExplodeWall
{
    /// <summary>
    /// Which layer wall takes over the openings of an exploded compound wall.
    /// </summary>
    public enum DecomposeWallConfigurationType
    {
        PutOpeningsToStructuralLayer,
        PutOpeningsToExternalLayer
    }
}
