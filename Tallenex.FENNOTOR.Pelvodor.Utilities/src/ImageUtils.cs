/*
 * Converts a GDI bitmap to a WPF image by writing it as PNG into memory and decoding it again.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Tallenex.FENNOTOR.Pelvodor.Utilities
{
    public static class ImageUtils
    {
        /// <summary>The bitmap as a WPF image (a frozen PNG copy), for window icons and ribbon buttons.</summary>
        public static ImageSource BitmapToImageSource(Bitmap bitmap)
        {
            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                stream.Position = 0;
                var image = new BitmapImage();
                image.BeginInit();
                // OnLoad decodes the whole stream at EndInit, so the image stays usable after the
                // stream is disposed at the end of the using block.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
                image.Freeze();
                return image;
            }
        }
    }
}
