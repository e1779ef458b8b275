// Stand-in for the CAD host's API type ElementArray.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class ElementArray : IEnumerable<Element>
    {
        private readonly List<Element> items = new List<Element>();

        public int Size => items.Count;
        public bool IsEmpty => items.Count == 0;
        public void Append(Element element) => items.Add(element);
        public Element get_Item(int index) => items[index];
        public IEnumerator<Element> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
