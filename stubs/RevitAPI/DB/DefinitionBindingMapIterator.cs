// Stand-in for the CAD host's API type DefinitionBindingMapIterator.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class DefinitionBindingMapIterator : IEnumerator
    {
        private readonly List<KeyValuePair<Definition, Binding>> items;
        private int index = -1;

        internal DefinitionBindingMapIterator(List<KeyValuePair<Definition, Binding>> items) { this.items = items; }

        public Definition Key => items[index].Key;
        public object Current => items[index].Value;
        public bool MoveNext() => ++index < items.Count;
        public void Reset() => index = -1;
    }
}
