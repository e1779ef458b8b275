/*
 * Shows the images from a ResourceManager's resource set for the current UI culture in a
 * large-icon ListView for picking one. Keys named in pictureSort come first, in that order, and
 * the remaining images follow alphabetically. The item whose key equals value is preselected. OK
 * or a double click closes the form with DialogResult.OK, and GetImage then returns the chosen
 * image.
 */
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Windows.Forms;

namespace Tallenex.Revit.LE.Extentions.Common.Forms
{
    /// <summary>
    /// The images of a resource set to choose one from (in the given order, the others after),
    /// with the current one selected.
    /// </summary>
    public class FormShowImages : Form
    {
        public ListView ListViewImages = new ListView { Dock = DockStyle.Fill, MultiSelect = false, HideSelection = false };
        private readonly ImageList _images = new ImageList { ColorDepth = ColorDepth.Depth32Bit };

        public FormShowImages(ResourceManager resource, Size imageSize, string value, bool showText, List<string> pictureSort)
        {
            // Each side is clamped to 256, the largest size ImageList accepts; for example,
            // 300x120 becomes 256x120.
            _images.ImageSize = new Size(System.Math.Min(imageSize.Width, 256), System.Math.Min(imageSize.Height, 256));
            ListViewImages.LargeImageList = _images;
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Controls.Add(ListViewImages);
            Controls.Add(ok);
            AcceptButton = ok;

            Dictionary<string, Image> images = new Dictionary<string, Image>();
            ResourceSet set = resource?.GetResourceSet(CultureInfo.CurrentUICulture, true, true);
            if (set != null)
            {
                foreach (DictionaryEntry entry in set)
                {
                    // Non-image resources, such as strings, are skipped.
                    if (entry.Value is Image image)
                        images[entry.Key.ToString()] = image;
                }
            }
            // Sort keys with no matching image are dropped. For example, sort {b, x} with images
            // {a, b, c} gives the order b, a, c.
            IEnumerable<string> keys = (pictureSort ?? new List<string>()).Where(images.ContainsKey).Concat(images.Keys.OrderBy(k => k).Where(k => pictureSort == null || !pictureSort.Contains(k)));
            foreach (string key in keys)
            {
                _images.Images.Add(key, images[key]);
                ListViewItem item = ListViewImages.Items.Add(showText ? key : "", key);
                item.Selected = key == value;
            }
            ListViewImages.DoubleClick += (sender, e) => { DialogResult = DialogResult.OK; };
        }

        /// <summary>
        /// The selected image; null when none is selected.
        /// </summary>
        public Image GetImage()
        {
            // ImageKey is the resource key the image was added under in the constructor, so it
            // finds the matching image in _images.
            return ListViewImages.SelectedItems.Count == 0 ? null : _images.Images[ListViewImages.SelectedItems[0].ImageKey];
        }
    }
}
