// Stand-in for the CAD host's API type FaceArray.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class FaceArray : IEnumerable<Face>
    {
        internal readonly List<Face> items = new List<Face>();

        public int Size => items.Count;
        public bool IsEmpty => items.Count == 0;
        public Face get_Item(int index) => items[index];
        public FaceArrayIterator ForwardIterator() => new FaceArrayIterator(items);
        public IEnumerator<Face> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
