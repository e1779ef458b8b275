namespace Tallenex.FENNOTOR.ElementUtils
{
    /// <summary>
    /// Which faces of a host object are meant: top, bottom, the two sides of a wall, the side faces
    /// (all but top and bottom), or none.
    /// </summary>
    public enum LayerType
    {
        Undifiend,
        Top,
        Bottom,
        Exterior,
        Interior,
        Side,
        No
    }
}
