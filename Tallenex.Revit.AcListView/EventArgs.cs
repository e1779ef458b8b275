/*
 * Event data the list view raises: the dragged item, the clicked column, and an empty notice that
 * the item collection changed.
 */
using System;

namespace Tallenex.Revit.AcListView
{
    public class ItemDragEventArgs : EventArgs
    {
        /// <summary>
        /// Null when the dragged row held no AcListViewItem.
        /// </summary>
        public AcListViewItem Item { get; private set; }
        public ItemDragEventArgs(AcListViewItem item) { Item = item; }
    }

    public class ColumnClickEventArgs : EventArgs
    {
        public AcListView.AcListViewColumnHeader Column { get; private set; }
        public ColumnClickEventArgs(AcListView.AcListViewColumnHeader column) { Column = column; }
    }

    public class ItemCollectionChangedEventArgs : EventArgs
    {
    }
}
