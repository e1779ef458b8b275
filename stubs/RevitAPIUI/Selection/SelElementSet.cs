// Stand-in for the CAD host's API type SelElementSet (older API).
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI.Selection
{
    /// <summary>The selected elements; changing the set changes the selection it came from.</summary>
    public class SelElementSet : ElementSet
    {
        /// <summary>Stand-in only: the selection the set stands for, if any.</summary>
        internal Selection owner;

        public static SelElementSet Create() => new SelElementSet();
        public void Add(Element element) => Insert(element);

        public override bool Insert(Element element)
        {
            bool added = base.Insert(element);
            owner?.Include(element.Id);
            return added;
        }

        public override void Clear()
        {
            base.Clear();
            owner?.SetElementIds(new List<ElementId>());
        }

        public void Remove(Element element)
        {
            Erase(element);
            owner?.SetElementIds(this.Select(e => e.Id).ToList());
        }
    }
}
