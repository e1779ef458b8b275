// Stand-in for the CAD host's API type EdgeArrayArray.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class EdgeArrayArray : IEnumerable<EdgeArray>
    {
        internal readonly List<EdgeArray> items = new List<EdgeArray>();

        public int Size => items.Count;
        public bool IsEmpty => items.Count == 0;
        public EdgeArray this[int index] => items[index];
        public IEnumerator<EdgeArray> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
