using System.Collections.Generic;

namespace Tallenex.BimNavigator.Models
{
    /// <summary>
    /// Tells whether an item passes, and keeps the passing ones of a sequence.
    /// </summary>
    public interface IGenericElementFilter<T>
    {
        bool IsPassing(T model);
        IEnumerable<T> Filter(IEnumerable<T> elements);
    }
}
