// Stand-in for the CAD host's API type SelElementSet (older API).
using System.Collections;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI.Selection
{
    /// <summary>The selected elements; changing the set changes the selection it came from.</summary>
    public class SelElementSet : IEnumerable<Element>
    {
        private readonly List<Element> elements = new List<Element>();

        /// <summary>Stand-in only: the selection the set stands for, if any.</summary>
        internal Selection owner;

        public int Size => elements.Count;

        public static SelElementSet Create() => new SelElementSet();
        public void Add(Element element) => Insert(element);

        public void Insert(Element element)
        {
            elements.Add(element);
            owner?.Include(element.Id);
        }

        public void Clear()
        {
            elements.Clear();
            owner?.SetElementIds(new List<ElementId>());
        }

        public IEnumerator<Element> GetEnumerator() => elements.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public void Remove(Element element)
        {
            elements.Remove(element);
            owner?.SetElementIds(elements.ConvertAll(e => e.Id));
        }
    }
}
