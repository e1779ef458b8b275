/*
 * Wraps a non-generic IEnumerator so it can be used as an IEnumerator<T>, passing MoveNext and
 * Reset through and casting each current item to T.
 */
using System.Collections;
using System.Collections.Generic;

namespace Tallenex.Revit.LorroZo.ElementsFilter
{

    public class TypedEnumerator<T> : IEnumerator<T>    
    {
        IEnumerator _iterator;
        public TypedEnumerator( IEnumerator iterator )
        {
            _iterator = iterator;
        }

        #region IEnumerator Members
        public void Reset()
        {
            _iterator.Reset();
        }

        public bool MoveNext()
        {
            return _iterator.MoveNext();
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Does nothing, so disposing this wrapper never disposes the wrapped enumerator.
        /// </summary>
        public void Dispose()
        {
        }
        #endregion

        #region IEnumerator Members
        public object IEnumerator_Current
        {
            get
            {
                return _iterator.Current;
            }
        }

        object IEnumerator.Current
        {
            get
            {
                return IEnumerator_Current;
            }
        }

        public T Current
        {
            get
            {
                // Throws InvalidCastException if the current item is not a T, and
                // NullReferenceException if T is a value type and the item is null.
                return (T)_iterator.Current;
            }
        }
        #endregion
    }
}
