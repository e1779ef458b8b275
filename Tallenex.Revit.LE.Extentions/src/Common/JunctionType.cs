namespace Tallenex.Revit.LE.Extentions.Common
{
    /// <summary>
    /// How a branch joins a pipe or duct: with a tee fitting, or tapped into it.
    /// </summary>
    public enum JunctionType
    {
        Tee,
        Tap
    }
}
