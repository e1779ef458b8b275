// Stand-in for the CAD host's API type EdgeArrayIterator.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class EdgeArrayIterator : IEnumerator
    {
        private readonly List<Edge> items;
        private int index = -1;

        internal EdgeArrayIterator(List<Edge> items) { this.items = items; }

        public object Current => items[index];
        public bool MoveNext() => ++index < items.Count;
        public void Reset() => index = -1;
    }
}
