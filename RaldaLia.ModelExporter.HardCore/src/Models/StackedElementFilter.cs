/*
 * Combines predicates with logical AND: an element passes only if every added predicate returns
 * true, and with no predicates everything passes. IsPassing checks them in order and stops at the
 * first false. Filter chains one lazy Where per predicate, so nothing runs until the result is
 * enumerated.
 */
using Tallenex.BimNavigator.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RaldaLia.ModelExporter.HardCore.Models
{
   public class StackedElementFilter<T> : IGenericElementFilter<T>
    {
        List<Func<T, bool>> _predicateList;

        public StackedElementFilter(): base()
        {
             _predicateList = new List<Func<T, bool>>(); 
        }

        public StackedElementFilter(IGenericElementFilter<T> filter) : this()
        {
            // The wrapped filter's IsPassing becomes the first check in the stack.
            _predicateList.Add(filter.IsPassing);
        }

        public void AddFilter(Func<T,bool> predicate)
        {
            _predicateList.Add(predicate); 
        }

        public bool IsPassing(T model)
        {
            foreach (var f in _predicateList)
            {
                if (!f.Invoke(model)) 
                    return false;
            }

            return true; 
        }

        public IEnumerable<T> Filter(IEnumerable<T> elements)
        {
            return RecusiveFilter(elements, _predicateList);
        }

        IEnumerable<T> RecusiveFilter(IEnumerable<T> elements, IEnumerable<Func<T, bool>> predicate)
        {
            // Each call peels off the first predicate with Skip(1) until one remains. For example,
            // three predicates build three nested Where calls.
            if (!predicate.Any()) 
                return elements;

            if(predicate.Count() > 1)
            {
                var e = elements.Where(x => predicate.First().Invoke(x));
                return RecusiveFilter(e, predicate.Skip(1)); 
            }

            return elements.Where(x => predicate.Last().Invoke(x));
        }
    }
}
