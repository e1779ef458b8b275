// Stand-in for the CAD host's API type RibbonItemData.
using System.Drawing;

namespace Autodesk.Revit.UI
{
    /// <summary>What a ribbon item is made from. Images are plain images here.</summary>
    public abstract class RibbonItemData
    {
        protected RibbonItemData(string name, string text)
        {
            Name = name;
            Text = text;
        }

        public string Name { get; }
        public string Text { get; set; }
        public Image Image { get; set; }
        public Image LargeImage { get; set; }
    }
}
