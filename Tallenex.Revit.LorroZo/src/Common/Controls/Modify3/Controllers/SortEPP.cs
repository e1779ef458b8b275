/*
 * Holds the sort state of a BID browser for IBidBrowserSort: an ordered list of sort strings and
 * two KeyValue filter lists. Each list starts empty, so the getters return a usable list unless a
 * caller assigns null.
 */
using Tallenex.Revit.LorroZo.Common.Controls.Modify3.Interfaces;
using System.Collections.Generic;
using Tallenex.Revit.LorroZo.Common.Serializations;

namespace Tallenex.Revit.LorroZo.Common.Controls.Modify3.Controllers
{
    public class SortEPP : IBidBrowserSort
    {
        /// <summary>
        /// Holds the sort entries in their given order, as strings.
        /// </summary>
        private List<string> sort = new List<string>();
        private List<KeyValue> rowFilter = new List<KeyValue>();
        private List<KeyValue> rowFilterGrid = new List<KeyValue>();


        public List<string> Sort
        {
            get { return sort; }
            set { sort = value; }
        }

        public List<KeyValue> RowFilter
        {
            get { return rowFilter; }
            set { rowFilter = value; }
        }

        public List<KeyValue> RowFilterGrid
        {
            get { return rowFilterGrid; }
            set { rowFilterGrid = value; }
        }
    }
}
