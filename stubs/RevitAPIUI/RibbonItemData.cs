// Stand-in for the CAD host's API type RibbonItemData.
namespace Autodesk.Revit.UI
{
    /// <summary>What a ribbon item is made from. The real API types the images as the WPF
    /// ImageSource, which Mono cannot load (it has no PresentationCore), so any image is kept as
    /// given.</summary>
    public abstract class RibbonItemData
    {
        protected RibbonItemData(string name, string text)
        {
            Name = name;
            Text = text;
        }

        public string Name { get; }
        public string Text { get; set; }
        public object Image { get; set; }
        public object LargeImage { get; set; }
    }
}
