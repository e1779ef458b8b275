// Stand-in for the CAD host's API type ReferenceArray.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class ReferenceArray : IEnumerable<Reference>
    {
        private readonly List<Reference> items = new List<Reference>();

        public int Size => items.Count;
        public bool IsEmpty => items.Count == 0;
        public void Append(Reference reference) => items.Add(reference);
        /// <summary>The reference at the index (get_Item in older code).</summary>
        public Reference this[int index] => items[index];
        public IEnumerator<Reference> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
