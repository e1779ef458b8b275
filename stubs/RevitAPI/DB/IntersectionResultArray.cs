// Stand-in for the CAD host's API type IntersectionResultArray.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class IntersectionResultArray : IEnumerable<IntersectionResult>
    {
        internal readonly List<IntersectionResult> items = new List<IntersectionResult>();

        public int Size => items.Count;
        public bool IsEmpty => items.Count == 0;
        public IntersectionResult this[int index] => items[index];
        public IEnumerator<IntersectionResult> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
