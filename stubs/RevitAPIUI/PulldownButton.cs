// Stand-in for the CAD host's API type PulldownButton.
using System.Collections.Generic;

namespace Autodesk.Revit.UI
{
    /// <summary>A drop-down of push buttons; separators show only on screen.</summary>
    public class PulldownButton : RibbonItem
    {
        private readonly List<PushButton> items = new List<PushButton>();

        internal PulldownButton(PulldownButtonData data) : base(data) { }

        public PushButton AddPushButton(PushButtonData buttonData)
        {
            PushButton button = new PushButton(buttonData);
            items.Add(button);
            return button;
        }

        public void AddSeparator() { }

        public IList<PushButton> GetItems() => items.AsReadOnly();
    }
}
