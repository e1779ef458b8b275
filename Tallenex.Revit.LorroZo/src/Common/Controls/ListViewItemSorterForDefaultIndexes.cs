/*
 * Orders ListViewFieldsOrderListClass items by ascending defaultIndex through CompareTo, and a
 * null argument throws.
 */
using System.Collections.Generic;

namespace Tallenex.Revit.LorroZo.Common.Controls
{
    public class ListViewItemSorterForDefaultIndexes : IComparer<ListViewFieldsOrderListClass>
    {
        public int Compare
        (
            ListViewFieldsOrderListClass index1,
            ListViewFieldsOrderListClass index2
        )
        {
            return index1.defaultIndex.CompareTo(index2.defaultIndex);
        }
    }
}
