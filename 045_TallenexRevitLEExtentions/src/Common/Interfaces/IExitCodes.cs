namespace Tallenex.Revit.LE.Extentions.Common.Interfaces
{
    /// <summary>
    /// Marks a form that reports how it was closed through its ExitCode.
    /// </summary>
    public interface IExitCodes
    {
    }
}
