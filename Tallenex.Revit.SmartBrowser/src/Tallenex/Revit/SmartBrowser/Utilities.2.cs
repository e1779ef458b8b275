using System;
using System.Linq;

using System.Drawing;
using System.Windows.Media.Imaging;
using System.IO;

namespace Tallenex.Revit.SmartBrowser
{
    public class Utilities
    {
        /// <summary>
        /// This method kill another instance if one exist
        /// </summary>
        public static void FamilyBrowserFormShutDown()
        {

            try
            {
                // Only processes with this exact name are killed; the launcher starts a different
                // executable name. Errors such as access denied or an already exited process are
                // ignored.
                System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcessesByName("Tallenex.Revit.FamilyBrowserXML");
                foreach (System.Diagnostics.Process p in processes)
                {
                    p.Kill();
                }
            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// This method retrieves an image from file on the local computer
        /// </summary>
        /// <param name="filePath">The Current Path Selection</param>
        /// <returns>Gets an Image from local file system</returns>
        public static System.Drawing.Image GetImage(string filePath)
        {
            System.IO.Stream s = System.IO.File.Open(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            System.Drawing.Image image;
            using (System.Drawing.Image loaded = System.Drawing.Image.FromStream(s))
            {
                image = new System.Drawing.Bitmap(loaded);
            }
            // Image.FromStream needs the stream kept open for the image's lifetime, so the image
            // is copied into an independent bitmap before the stream is closed.
            s.Close();

            return image;
        }

        public static BitmapSource CreateThumbnailFromRFA(string path, int thumbnailWidth)
        {
            using (Redbolts.Blog.Common.Ext35.Imaging.ShellFileThumbnail thumb = new Redbolts.Blog.Common.Ext35.Imaging.ShellFileThumbnail(path))
            {
                // The two flags are passed through to ShellFileThumbnail; the caller treats any
                // exception as "no thumbnail".
                BitmapSource source = thumb.ExtractImage(thumbnailWidth, true, true);
                return source;
            }
        }

        /// <summary>
        /// Every error is swallowed, so the caller cannot tell whether the PNG was written and
        /// records the path either way.
        /// </summary>
        public static void CrearePngFile(BitmapSource source, string fileName)
        {
            try
            {
                FileStream fs = new FileStream(fileName, FileMode.Create);
                PngBitmapEncoder bitmapEncoder = new PngBitmapEncoder();
                bitmapEncoder.Frames.Add(BitmapFrame.Create(source));
                bitmapEncoder.Save(fs);
                fs.Close();
            }
            catch (Exception)
            {

            }
        }
    }

}
