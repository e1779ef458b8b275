namespace Tallenex.Revit.LE.NetworkLicense.Interfaces
{
    /// <summary>
    /// Releases the licence after a time without use.
    /// </summary>
    public interface ILicenseTimer
    {
        void ResetTimer();

        void CheckTimer();
    }
}
