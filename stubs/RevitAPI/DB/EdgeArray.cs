// Stand-in for the CAD host's API type EdgeArray.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class EdgeArray : IEnumerable<Edge>
    {
        internal readonly List<Edge> items = new List<Edge>();

        public int Size => items.Count;
        public Edge this[int index] => items[index];
        public EdgeArrayIterator ForwardIterator() => new EdgeArrayIterator(items);
        public IEnumerator<Edge> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
