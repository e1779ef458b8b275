using System;
using System.Drawing;
using Tallenex.Revit.SmartBrowser.OleStorageRead;

namespace Tallenex.Revit.SmartBrowser.ThumbnailCreator
{
    /// <summary>
    /// Makes thumbnails of family files from the preview image they store, scaled to fit the
    /// given size on a white ground.
    /// </summary>
    public class ThumbnailCreator : IDisposable
    {
        private readonly int _width;
        private readonly int _height;

        public ThumbnailCreator(int width, int height)
        {
            _width = width;
            _height = height;
        }

        /// <summary>The file's thumbnail; throws when the file stores no preview.</summary>
        public Bitmap GetThumbNail(string fileName)
        {
            using (Image preview = new OleStorage(fileName).OpenStructuredStorageFile())
            {
                if (preview == null)
                    throw new InvalidOperationException("The file has no preview image: " + fileName);
                double scale = Math.Min((double)_width / preview.Width, (double)_height / preview.Height);
                int w = (int)(preview.Width * scale), h = (int)(preview.Height * scale);
                Bitmap thumbnail = new Bitmap(_width, _height);
                using (Graphics g = Graphics.FromImage(thumbnail))
                {
                    g.Clear(Color.White);
                    g.DrawImage(preview, (_width - w) / 2, (_height - h) / 2, w, h);
                }
                return thumbnail;
            }
        }

        public void Dispose()
        {
        }
    }
}
