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
        public virtual bool Insert(Element element)
        {
            if (elements.Contains(element))
                return false;
            elements.Add(element);
            return true;
        }

        /// <summary>Walks a copy, so the set may change while it is walked.</summary>
        public IEnumerator<Element> GetEnumerator() => new List<Element>(elements).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public bool Contains(Element element) => elements.Contains(element);
        public virtual void Clear() => elements.Clear();

        /// <summary>Removes the element; 1 when it was in the set, else 0.</summary>
        public int Erase(Element element) => elements.Remove(element) ? 1 : 0;
    }
}
