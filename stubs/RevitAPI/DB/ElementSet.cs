// Stand-in for the CAD host's API type ElementSet.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class ElementSet : IEnumerable<Element>
    {
        private readonly List<Element> elements = new List<Element>();

        public int Size => elements.Count;

        /// <summary>Adds the element unless it is already in the set.</summary>
        public bool Insert(Element element)
        {
            if (elements.Contains(element))
                return false;
            elements.Add(element);
            return true;
        }

        public IEnumerator<Element> GetEnumerator() => elements.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public bool Contains(Element element) => elements.Contains(element);
        public void Clear() => elements.Clear();
    }
}
