/*
 * Keeps the elements that match at least one of a set of header/text filters. FilterElements
 * lazily yields each element for which any filter passes CellFilter. CellFilter reads the
 * element's cell under the header's UniqueId and hands the cell text and the filter text, both
 * lowered invariantly, to the caller's predicate.
 */
using RaldaLia.ModelExporter.HardCore.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RaldaLia.ModelExporter.HardCore.Models
{   
    public class ElementFilter
    {
        public static bool CellFilter(IElementModel e,
                                        IParamHeader header,
                                        string value,
                                        Func<string, string, bool> pred)
        {
          
                var v = e[header.UniqueId].Value.ToString();
                if(pred(v.ToLowerInvariant(), value.ToLowerInvariant()))
            {
                    return true;
                }
            return false;
        }
        public static IEnumerable<IElementModel> FilterElements(IElementModel[] coll, Tuple<IParamHeader, string>[] filters, Func<string, string, bool> pred)
        {
            foreach (var elementModel in coll)
            {
                // An empty filter array yields no elements, because Any is false on an empty
                // sequence.
                if(filters.Any(x =>  CellFilter(elementModel, x.Item1, x.Item2, pred)))
                {
                    yield return elementModel;
                }
                

            }
        }


    }
}
