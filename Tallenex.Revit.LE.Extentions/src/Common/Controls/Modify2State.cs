using System.Collections.Generic;
using Tallenex.Revit.LE.Extentions.Common.Serializations;

namespace Tallenex.Revit.LE.Extentions.Common.Controls
{
    /// <summary>
    /// A snapshot of the element browser's grid: its layout, filters, sort and the rows shown.
    /// </summary>
    public class Modify2State
    {
        public DataGridViewState dgState;
        public List<KeyValue> RowFilter;
        public List<KeyValue> RowFilterGrid;
        public HashSet<ElementInfoCS> selectedElementsFromCurrentGridView;
        public List<string> Sort;
    }
}
