using System;
using System.Drawing;
using System.IO;
using System.Net;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    /// <summary>Drawing on images: an overlay in a corner, a price label, a fitted copy; and images from the web.</summary>
    public class ImageUtilities
    {
        /// <summary>Draws the update mark over the image's lower right corner (the image is replaced by a copy).</summary>
        public static void AddUpdateImage(ref Image image, Image updateImage)
        {
            if (image == null || updateImage == null)
                return;
            Bitmap copy = new Bitmap(image);
            using (Graphics g = Graphics.FromImage(copy))
            {
                int w = Math.Min(updateImage.Width, copy.Width / 2), h = Math.Min(updateImage.Height, copy.Height / 2);
                g.DrawImage(updateImage, copy.Width - w, copy.Height - h, w, h);
            }
            image = copy;
        }

        /// <summary>Writes the text on a filled band at the image's top (the image is replaced by a copy).</summary>
        public static void AddTextWatermark(ref Image image, string text, Font font, Color textColor, Color backColor)
        {
            Bitmap copy = new Bitmap(image);
            using (Graphics g = Graphics.FromImage(copy))
            using (Brush back = new SolidBrush(backColor))
            using (Brush fore = new SolidBrush(textColor))
            {
                SizeF size = g.MeasureString(text, font);
                g.FillRectangle(back, 0, 0, size.Width + 4, size.Height + 2);
                g.DrawString(text, font, fore, 2, 1);
            }
            image = copy;
        }

        /// <summary>The image at the address (a web address or a file path).</summary>
        public static Image GetImageFromUrl(string url)
        {
            if (File.Exists(url))
                return Image.FromFile(url);
            using (WebClient client = new WebClient())
            using (MemoryStream stream = new MemoryStream(client.DownloadData(url)))
                return new Bitmap(Image.FromStream(stream));
        }

        /// <summary>The image scaled to fit the size, centred on white.</summary>
        public static Image ResizeImageWithColorFill(int width, int height, Image image)
        {
            double scale = Math.Min((double)width / image.Width, (double)height / image.Height);
            int w = (int)(image.Width * scale), h = (int)(image.Height * scale);
            Bitmap result = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(result))
            {
                g.Clear(Color.White);
                g.DrawImage(image, (width - w) / 2, (height - h) / 2, w, h);
            }
            return result;
        }
    }
}
