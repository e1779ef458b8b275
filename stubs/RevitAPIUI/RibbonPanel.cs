// Stand-in for the CAD host's API type RibbonPanel.
using System.Collections.Generic;

namespace Autodesk.Revit.UI
{
    /// <summary>A panel of a ribbon tab; separators show only on screen.</summary>
    public class RibbonPanel
    {
        private readonly List<RibbonItem> items = new List<RibbonItem>();

        internal RibbonPanel(string name) { Name = name; }

        public string Name { get; }

        /// <summary>Makes a push button or a drop-down from its data.</summary>
        public RibbonItem AddItem(RibbonItemData itemData)
        {
            RibbonItem item = itemData is PushButtonData push ? (RibbonItem)new PushButton(push) : new PulldownButton((PulldownButtonData)itemData);
            items.Add(item);
            return item;
        }

        public void AddSeparator() { }

        public IList<RibbonItem> GetItems() => items.AsReadOnly();
    }
}
