// Stand-in for the CAD host's API type CurveArray.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class CurveArray : IEnumerable<Curve>
    {
        [System.Runtime.CompilerServices.IndexerName("Items")]
        public Curve this[int index] => items[index];
        /// <summary>
        /// No Insert, Clear or item setter here, unlike the host's array.
        /// </summary>
        private readonly List<Curve> items = new List<Curve>();

        public int Size => items.Count;
        public bool IsEmpty => items.Count == 0;
        public void Append(Curve curve) => items.Add(curve);
        public Curve get_Item(int index) => items[index];
        public IEnumerator<Curve> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
