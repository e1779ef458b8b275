namespace Tallenex.Revit.LE.Extentions.Common.Interfaces
{
    /// <summary>
    /// A form that reports how it was closed through its ExitCode, and closes asking its
    /// caller to read the data again.
    /// </summary>
    public interface IExitCodes
    {
        void CloseDataRefresh();
    }
}
