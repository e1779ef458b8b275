// Stand-in for the CAD host's API type ViewSet.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class ViewSet : IEnumerable<View>
    {
        private readonly List<View> items;

        internal ViewSet(IEnumerable<View> views) { items = new List<View>(views); }

        public ViewSet() : this(new View[0]) { }

        /// <summary>Adds the view; false when it is in the set already.</summary>
        public bool Insert(View view)
        {
            if (items.Contains(view))
                return false;
            items.Add(view);
            return true;
        }

        public int Size => items.Count;
        public bool IsEmpty => items.Count == 0;
        public IEnumerator<View> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
