// Stand-in for the CAD host's API type FamilySymbolSetIterator (older API).
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class FamilySymbolSetIterator : IEnumerator
    {
        private readonly List<FamilySymbol> items;
        private int index = -1;

        internal FamilySymbolSetIterator(List<FamilySymbol> items) { this.items = items; }

        public object Current => items[index];
        public bool MoveNext() => ++index < items.Count;
        public void Reset() => index = -1;
    }
}
