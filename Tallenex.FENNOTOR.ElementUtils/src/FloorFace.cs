namespace Tallenex.FENNOTOR.ElementUtils
{
    /// <summary>
    /// The face of a floor that its layout is measured on.
    /// </summary>
    public enum FloorFace
    {
        Top,
        Bottom
    }
}
