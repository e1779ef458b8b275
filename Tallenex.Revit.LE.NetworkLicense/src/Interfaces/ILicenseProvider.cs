using Tallenex.Products;

namespace Tallenex.Revit.LE.NetworkLicense.Interfaces
{
    /// <summary>
    /// Takes, frees and counts seats of a shared licence.
    /// </summary>
    public interface ILicenseProvider
    {
        bool GetLicense(Package package, Component component);

        void ReleaseLicense(bool fromIdle, Package package, Component component, bool showRealeasingMessage = true, bool showMessage = true);

        bool CheckLicense(Package package, Component component, out string message);
    }
}
