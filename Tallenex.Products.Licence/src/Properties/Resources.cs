using System.Drawing;

namespace Tallenex.Products.Licence.Properties
{
    /// <summary>
    /// The forms' icons and logos. The artwork is not in the repo: each is a blank placeholder of
    /// the size the forms lay out.
    /// </summary>
    internal static class Resources
    {
        internal static Icon IconAbout => BlankIcon();

        internal static Icon IconLicence => BlankIcon();

        internal static Bitmap EDU => new Bitmap(132, 43);

        internal static Bitmap FormLogoPelreLia => new Bitmap(100, 72);

        private static Icon BlankIcon()
        {
            using (Bitmap bitmap = new Bitmap(16, 16))
                return Icon.FromHandle(bitmap.GetHicon());
        }
    }
}
