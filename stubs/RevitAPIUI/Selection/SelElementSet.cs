// Stand-in for the CAD host's API type SelElementSet (older API).
using System.Collections;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI.Selection
{
    public class SelElementSet : IEnumerable<Element>
    {
        private readonly List<Element> elements = new List<Element>();

        public int Size => elements.Count;
        public void Insert(Element element) => elements.Add(element);
        public IEnumerator<Element> GetEnumerator() => elements.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
