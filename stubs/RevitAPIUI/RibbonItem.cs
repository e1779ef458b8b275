// Stand-in for the CAD host's API type RibbonItem.
namespace Autodesk.Revit.UI
{
    /// <summary>An item on the ribbon, made from its data.</summary>
    public abstract class RibbonItem
    {
        protected RibbonItem(RibbonItemData data)
        {
            Name = data.Name;
            ItemText = data.Text;
        }

        public string Name { get; }
        public string ItemText { get; set; }
    }
}
