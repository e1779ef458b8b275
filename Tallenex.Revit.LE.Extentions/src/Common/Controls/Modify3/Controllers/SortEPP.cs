/*
 * Implements the browser sort contract by storing three caller-supplied lists and returning them
 * unchanged, with no logic between setter and getter.
 */
using Tallenex.Revit.LE.Extentions.Common.Serializations;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify3.Interfaces;

using System.Collections.Generic;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.Modify3.Controllers
{
    /// <summary>
    /// Plain holder for a browser's sort columns and its two row filter lists; all three start
    /// empty, not null.
    /// </summary>
    public class SortEPP : IBidBrowserSort
    {
        private List<string> sort = new List<string>();
        private List<KeyValue> rowFilter = new List<KeyValue>();
        private List<KeyValue> rowFilterGrid = new List<KeyValue>();

        public List<string> Sort
        {
            // Assignment keeps the caller's list itself, not a copy, and accepts null, which the
            // getter then returns.
            set { sort = value; }
            get
            {
                return sort;
            }
        }

        public List<KeyValue> RowFilter
        {
            set { rowFilter = value; }
            get
            {
                return rowFilter;
            }
        }

        /// <summary>
        /// Getters return the stored instance, so edits a caller makes to it change this object's
        /// state.
        /// </summary>
        public List<KeyValue> RowFilterGrid
        {
            set { rowFilterGrid = value; }
            get
            {
                return rowFilterGrid;
            }
        }
    }
}
