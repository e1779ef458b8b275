/*
 * Holds found families as lists of oType values keyed by string.
 */
using System.Collections.Generic;

namespace Tallenex.Revit.SmartBrowser.Search
{
    public class SearchRezult
    {
        public Dictionary<string, List<LoadFamily.XMLDataClases.oType>> FoundFamilies { get; set; }
    }
}
