namespace Tallenex.FENNOTOR.ElementUtils.StorageClasses
{
    /// <summary>
    /// The kind of a timber member for machining.
    /// </summary>
    public enum CNCElementType
    {
        stud,
        web,
        plate,
        chord
    }
}
