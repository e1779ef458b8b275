using System.Drawing;

namespace Tallenex.Revit.LE.NetworkLicense.Properties
{
    /// <summary>
    /// The folder names under the application data folder (company, then product, as
    /// ApplicationData.GetFileName says; taken from this part's namespace) and the ribbon images.
    /// The artwork is not in the repo: each image is a blank placeholder of its size.
    /// </summary>
    internal static class Resources
    {
        internal static string ApplicationData_Product => "Tallenex";

        internal static string ApplicationData_SubProduct => "NetworkLicense";

        internal static Bitmap licence_32 => new Bitmap(32, 32);

        internal static Bitmap icon_16x16_help => new Bitmap(16, 16);

        internal static Bitmap icon_16x16_about => new Bitmap(16, 16);
    }
}
