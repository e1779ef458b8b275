// Stand-in for the CAD host's API type FamilySymbolSet (older API).
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class FamilySymbolSet : IEnumerable<FamilySymbol>
    {
        private readonly List<FamilySymbol> symbols;

        internal FamilySymbolSet(IEnumerable<FamilySymbol> symbols) { this.symbols = new List<FamilySymbol>(symbols); }

        public int Size => symbols.Count;
        public bool IsEmpty => symbols.Count == 0;
        public FamilySymbolSetIterator ForwardIterator() => new FamilySymbolSetIterator(symbols);
        public IEnumerator<FamilySymbol> GetEnumerator() => symbols.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
