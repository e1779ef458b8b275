// Stand-in for the CAD host's API type FaceArrayIterator.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class FaceArrayIterator : IEnumerator
    {
        private readonly List<Face> items;
        private int index = -1;

        internal FaceArrayIterator(List<Face> items) { this.items = items; }

        public object Current => items[index];
        public bool MoveNext() => ++index < items.Count;
        public void Reset() => index = -1;
    }
}
