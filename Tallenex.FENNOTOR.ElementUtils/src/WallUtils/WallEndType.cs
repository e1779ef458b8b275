namespace Tallenex.FENNOTOR.ElementUtils.WallUtils
{
    /// <summary>
    /// A wall end. Base and End are the host's end indexes 0 and 1 (the calls cast them); Start is
    /// what a click nearer end 0 gives, and is no host index.
    /// </summary>
    public enum WallEndType
    {
        Base = 0,
        End = 1,
        Start = 2
    }
}
