using System.Collections;
using System.Collections.Generic;

namespace Tallenex.Revit.LE.Extentions.ElementsFilter
{
    /// <summary>
    /// A simple wrapper that converts an older IEnumerator to an equivalent
    /// implementation of IEnumerator{T}.
    /// </summary>
    public class TypedEnumerator<T> : IEnumerator<T>
    {
        private IEnumerator _iterator;

        /// <summary>
        /// The wrapped enumerator is kept as is; Dispose does nothing with it.
        /// </summary>
        public TypedEnumerator(IEnumerator iterator)
        {
            _iterator = iterator;
        }

        public void Reset() { _iterator.Reset(); }
        public bool MoveNext() { return _iterator.MoveNext(); }
        public void Dispose() { }

        /// <summary>
        /// Throws an invalid cast exception when the current item isn't a T.
        /// </summary>
        public T Current { get { return (T)_iterator.Current; } }
        public object IEnumerator_Current { get { return _iterator.Current; } }
        object IEnumerator.Current { get { return  this.IEnumerator_Current; } }
    }
}
