/*
 * Loads an image file and scales it to fit a fixed-size white bitmap, keeping its proportions and
 * centring it; a missing file or an empty name gives null.
 */
using System.Drawing;
using System.IO;

namespace Tallenex.Revit.AcListView
{
    /// <summary>Reads an image file into a thumbnail of the given size (aspect kept, centred).</summary>
    public static class ThumbnailExtractor
    {
        public static Image ImageFromFile(string fileName, Size size)
        {
            if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
                return null;
            Image source;
            // The image is copied into a new Bitmap so the stream can be closed and the file is
            // not held open.
            using (FileStream stream = File.OpenRead(fileName))
            using (Image loaded = Image.FromStream(stream))
                source = new Bitmap(loaded);
            // For a 256 by 128 image and a 128 by 128 size: scale 0.5, drawn 128 by 64 at 0,32.
            double scale = System.Math.Min((double)size.Width / source.Width, (double)size.Height / source.Height);
            int w = (int)(source.Width * scale), h = (int)(source.Height * scale);
            Bitmap thumb = new Bitmap(size.Width, size.Height);
            using (Graphics g = Graphics.FromImage(thumb))
            {
                g.Clear(Color.White);
                g.DrawImage(source, (size.Width - w) / 2, (size.Height - h) / 2, w, h);
            }
            source.Dispose();
            return thumb;
        }
    }
}
