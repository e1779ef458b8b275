/*
 * Shows AcListViewItem objects in a WinForms ListView that it wraps, and keeps that list in step
 * with its own Items collection: each insert, removal or clear is repeated at the same index. Each
 * row's Tag holds its AcListViewItem and each column's Tag holds its AcListViewColumnHeader, which
 * is how the forwarded drag and column-click events map back to the caller's objects. Thumbnails
 * are cached in one image list keyed by the full file name, label included. Changing the view,
 * adding a column or toggling a column's visibility rebuilds every row and column from the two
 * collections.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace Tallenex.Revit.AcListView
{
    /// <summary>
    /// A list of files shown as thumbnails (Icons) or as rows with columns (Details). The
    /// thumbnail is read from the item's file; a label given before the file name (a price) is
    /// drawn on it.
    /// </summary>
    public class AcListView : UserControl
    {
        /// <summary>
        /// Also sets the cell size of the image list, so every thumbnail is drawn into a 128 by 128
        /// bitmap.
        /// </summary>
        public static readonly Size ThumbnailSize = new Size(128, 128);

        private readonly ListView _list = new ListView();
        private readonly ImageList _images = new ImageList();
        /// <summary>
        /// Starts at Icons, matching the LargeIcon view set in the constructor; the View setter
        /// rebuilds the list.
        /// </summary>
        private View _view = View.Icons;

        public event EventHandler<ItemDragEventArgs> ItemDrag;
        public event EventHandler<ColumnClickEventArgs> ColumnClick;
        public event EventHandler<ItemCollectionChangedEventArgs> ItemCollectionChanged;
        public event EventHandler SelectionChanged;
        public event EventHandler ItemDoubleClick;

        public AcListView()
        {
            Items = new ItemCollection(this);
            Columns = new ColumnCollection(this);
            _images.ImageSize = ThumbnailSize;
            _images.ColorDepth = ColorDepth.Depth32Bit;
            _list.Dock = DockStyle.Fill;
            _list.HideSelection = false;
            _list.FullRowSelect = true;
            _list.LargeImageList = _images;
            _list.SmallImageList = _images;
            _list.View = System.Windows.Forms.View.LargeIcon;
            // The wrapped control reports its own rows; the Tag cast turns them back into
            // AcListViewItem, and gives null when the dragged object is not a row.
            _list.ItemDrag += (s, e) => ItemDrag?.Invoke(this, new ItemDragEventArgs((e.Item as ListViewItem)?.Tag as AcListViewItem));
            _list.SelectedIndexChanged += (s, e) => SelectionChanged?.Invoke(this, EventArgs.Empty);
            _list.DoubleClick += (s, e) => ItemDoubleClick?.Invoke(this, EventArgs.Empty);
            // e.Column counts only visible columns, because hidden ones are never added to the
            // wrapped list.
            _list.ColumnClick += (s, e) => ColumnClick?.Invoke(this, new ColumnClickEventArgs(_list.Columns[e.Column].Tag as AcListViewColumnHeader));
            _list.LostFocus += (s, e) => OnLostFocus(e);
            Controls.Add(_list);
        }

        public ItemCollection Items { get; private set; }
        public ColumnCollection Columns { get; private set; }

        public View View
        {
            get { return _view; }
            set { _view = value; Rebuild(); }
        }

        /// <summary>The selected items, in list order.</summary>
        public List<AcListViewItem> SelectedItems
        {
            get
            {
                List<AcListViewItem> selected = new List<AcListViewItem>();
                foreach (ListViewItem item in _list.SelectedItems)
                    selected.Add((AcListViewItem)item.Tag);
                return selected;
            }
        }

        /// <summary>Selects the given item (and no other).</summary>
        public void Select(AcListViewItem item)
        {
            // Compares by reference, so passing an item that is not in the list clears the
            // selection.
            foreach (ListViewItem lvi in _list.Items)
                lvi.Selected = lvi.Tag == item;
        }

        /// <summary>
        /// Clears and refills the wrapped list from Items and Columns; the thumbnail cache is kept,
        /// so only new file names are read from disk. BeginUpdate and EndUpdate hold off repainting
        /// until all rows are back.
        /// </summary>
        private void Rebuild()
        {
            _list.BeginUpdate();
            _list.Items.Clear();
            _list.Columns.Clear();
            _list.View = _view == View.Details ? System.Windows.Forms.View.Details : System.Windows.Forms.View.LargeIcon;
            // Details rows are drawn without thumbnails, because that view takes its icons from
            // the small image list.
            _list.SmallImageList = _view == View.Details ? null : _images;
            foreach (AcListViewColumnHeader header in Columns)
                if (header.Visible)
                    _list.Columns.Add(new ColumnHeader { Text = header.Text, Width = header.Width, Tag = header });
            foreach (AcListViewItem item in Items)
                _list.Items.Add(ToListViewItem(item));
            _list.EndUpdate();
        }

        private ListViewItem ToListViewItem(AcListViewItem item)
        {
            // The key is the whole FileName, so one file with two different labels gives two
            // cached thumbnails; a null name shares the "" key.
            string key = item.FileName ?? "";
            if (!_images.Images.ContainsKey(key))
            {
                Image thumb = null;
                // A read that throws, or a missing file (null result), falls back to a blank
                // bitmap, so every row gets an image.
                try { thumb = ThumbnailExtractor.ImageFromFile(item.ImagePath, ThumbnailSize); }
                catch { }
                thumb = thumb ?? new Bitmap(ThumbnailSize.Width, ThumbnailSize.Height);
                // The label is painted into the cached bitmap itself, at 2,2 in the control's
                // font, so it shows wherever that key is used.
                if (item.Label != null)
                    using (Graphics g = Graphics.FromImage(thumb))
                        g.DrawString(item.Label, Font, Brushes.DarkRed, 2, 2);
                _images.Images.Add(key, thumb);
            }
            ListViewItem lvi = new ListViewItem(item.Text, key) { Tag = item };
            // The first visible column shows the item's own Text, so sub-item texts start at the
            // second column. Each text is looked up by its column's Text, and a missing entry
            // shows empty. With columns "Name" and "Size" and subItemsTexts {Size: "3 MB"}, the
            // row reads Text, then "3 MB".
            if (_view == View.Details)
            {
                bool first = true;
                foreach (ColumnHeader column in _list.Columns)
                {
                    AcListViewColumnHeader header = (AcListViewColumnHeader)column.Tag;
                    if (first) { first = false; continue; }
                    string text;
                    item.subItemsTexts.TryGetValue(header.Text, out text);
                    lvi.SubItems.Add(text ?? "");
                }
            }
            return lvi;
        }

        /// <summary>
        /// Repeats each change in the wrapped list at the same index, then raises
        /// ItemCollectionChanged; new rows are built in the current view with the current columns.
        /// </summary>
        public class ItemCollection : Collection<AcListViewItem>
        {
            private readonly AcListView _owner;
            internal ItemCollection(AcListView owner) { _owner = owner; }

            protected override void InsertItem(int index, AcListViewItem item)
            {
                base.InsertItem(index, item);
                _owner._list.Items.Insert(index, _owner.ToListViewItem(item));
                _owner.ItemCollectionChanged?.Invoke(_owner, new ItemCollectionChangedEventArgs());
            }

            protected override void RemoveItem(int index)
            {
                base.RemoveItem(index);
                _owner._list.Items.RemoveAt(index);
                _owner.ItemCollectionChanged?.Invoke(_owner, new ItemCollectionChangedEventArgs());
            }

            protected override void ClearItems()
            {
                base.ClearItems();
                _owner._list.Items.Clear();
                // Clearing also drops every cached thumbnail, so later items read their files
                // again; removing a single item keeps its thumbnail.
                _owner._images.Images.Clear();
                _owner.ItemCollectionChanged?.Invoke(_owner, new ItemCollectionChangedEventArgs());
            }
        }

        /// <summary>
        /// Adding a column gives it its owner and rebuilds the whole list.
        /// </summary>
        public class ColumnCollection : Collection<AcListViewColumnHeader>
        {
            private readonly AcListView _owner;
            internal ColumnCollection(AcListView owner) { _owner = owner; }

            protected override void InsertItem(int index, AcListViewColumnHeader item)
            {
                base.InsertItem(index, item);
                item.Owner = _owner;
                _owner.Rebuild();
            }
        }

        /// <summary>A column: the thumbnail with the item's text, or the sub-item of its text.</summary>
        public class AcListViewColumnHeader
        {
            private bool _visible = true;
            /// <summary>
            /// Set when the header is added to Columns; until then, changing Visible only stores
            /// the value.
            /// </summary>
            internal AcListView Owner;

            public ColumnType Type;
            public string Text;
            /// <summary>
            /// Width in pixels used when none is set.
            /// </summary>
            public int Width = 150;

            public AcListViewColumnHeader(ColumnType type) : this(type, "") { }

            public AcListViewColumnHeader(ColumnType type, string text)
            {
                Type = type;
                Text = text;
            }

            public bool Visible
            {
                get { return _visible; }
                set
                {
                    // Rebuilds only on a real change.
                    if (_visible == value) return;
                    _visible = value;
                    Owner?.Rebuild();
                }
            }
        }
    }
}
