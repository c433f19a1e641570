// Stand-in for the pendant UI framework's list (DRAVEVIO.Robotics.Tps.Windows.Forms ListView,
// ColumnHeader, ListViewItem). A details list: a header of column buttons (a press makes that
// column the sort column, sorts, and raises ColumnClick), then one row button per visible row
// (Text is the item's text, Tag the item; a press selects the row as a tap does), and a scroll bar.
// SelectedIndex / SelectedItem are settable and raise SelectedIndexChanged; TopItem is the first
// visible row and ScopeChange is raised when it changes. Sort() orders the rows with the sort
// column's HeaderSorter (column 0 until a column is pressed; no sorter leaves the order).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
    public class ListView : UserControl
    {
        private const int HeaderHeight = 26;
        private const int CountHeight = 18;

        private readonly ColumnHeaderCollection _columns;
        private readonly ListViewItemCollection _items;
        private readonly Panel _header = new Panel();
        private readonly VScrollBar _scrollBar = new VScrollBar();
        private readonly List<Row> _rows = new List<Row>();
        private View _view = View.Details;
        private int _itemHeight = 24;
        private bool _showSelection = true;
        private bool _showNumberOfItems;
        private int _sortColumn;
        private int _top;
        private ListViewItem _selected;
        private bool _settingScroll;

        public ListView()
        {
            _columns = new ColumnHeaderCollection(this);
            _items = new ListViewItemCollection(this);
            BackColor = Color.White;
            _header.Name = "Header";
            _scrollBar.Name = "ScrollBar";
            _scrollBar.Visible = false;
            _scrollBar.ValueChanged += delegate
            {
                if (!_settingScroll)
                {
                    SetTop(_scrollBar.Value);
                }
            };
            Controls.Add(_header);
            Controls.Add(_scrollBar);
            LayoutRows();
        }

        public event EventHandler SelectedIndexChanged;

        public event EventHandler ScopeChange;

        public event ColumnClickEventHandler ColumnClick;

        /// <summary>Only the details view is drawn.</summary>
        public View View
        {
            get { return _view; }
            set { _view = value; }
        }

        public int ItemHeigth
        {
            get { return _itemHeight; }
            set
            {
                _itemHeight = Math.Max(1, value);
                LayoutRows();
            }
        }

        /// <summary>Whether the selected row is highlighted.</summary>
        public bool ShowSelection
        {
            get { return _showSelection; }
            set
            {
                _showSelection = value;
                RefreshRows();
            }
        }

        /// <summary>Whether "first-last of count" is shown below the rows.</summary>
        public bool ShowNumberOfItems
        {
            get { return _showNumberOfItems; }
            set
            {
                _showNumberOfItems = value;
                LayoutRows();
            }
        }

        public ColumnHeaderCollection Columns
        {
            get { return _columns; }
        }

        public ListViewItemCollection Items
        {
            get { return _items; }
        }

        public ListViewItem SelectedItem
        {
            get { return _selected; }
            set
            {
                if (value != null && value.ListView != this)
                {
                    throw new ArgumentException("The item is not in this list.");
                }
                Select(value);
            }
        }

        public int SelectedIndex
        {
            get { return _selected == null ? -1 : _selected.Index; }
            set
            {
                if (value < -1 || value >= _items.Count)
                {
                    throw new ArgumentOutOfRangeException("value");
                }
                Select(value < 0 ? null : _items[value]);
            }
        }

        /// <summary>The first visible row, or null when the list is empty.</summary>
        public ListViewItem TopItem
        {
            get { return _items.Count == 0 ? null : _items[_top]; }
        }

        /// <summary>Scrolls as little as needed to show the row.</summary>
        public void EnsureVisible(int index)
        {
            if (index < 0 || index >= _items.Count)
            {
                throw new ArgumentOutOfRangeException("index");
            }
            if (index < _top)
            {
                SetTop(index);
            }
            else if (index >= _top + VisibleRows)
            {
                SetTop(index - VisibleRows + 1);
            }
        }

        /// <summary>Orders the rows with the sort column's HeaderSorter, keeping equal rows in order.</summary>
        public void Sort()
        {
            if (_sortColumn >= _columns.Count || _columns[_sortColumn].HeaderSorter == null)
            {
                return;
            }
            IComparer sorter = _columns[_sortColumn].HeaderSorter;
            int column = _sortColumn;
            List<ListViewItem> sorted = _items.List
                .OrderBy(item => column < item.SubItems.Count ? item.SubItems[column].Text : string.Empty,
                    Comparer<string>.Create((a, b) => sorter.Compare(a, b)))
                .ToList();
            _items.List.Clear();
            _items.List.AddRange(sorted);
            _items.Renumber();
            RefreshRows();
        }

        private int VisibleRows
        {
            get
            {
                int height = ClientSize.Height - HeaderHeight - (_showNumberOfItems ? CountHeight : 0);
                return Math.Max(1, height / _itemHeight);
            }
        }

        /// <summary>Whether there are more items than rows, so the scroll bar is shown.</summary>
        private bool Scrolling
        {
            get { return _items.Count > _rows.Count; }
        }

        private int MaxTop
        {
            get { return Math.Max(0, _items.Count - VisibleRows); }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            LayoutRows();
            base.OnSizeChanged(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (_showNumberOfItems && _items.Count > 0)
            {
                int last = Math.Min(_items.Count, _top + VisibleRows);
                string text = string.Format("{0}-{1} of {2}", _top + 1, last, _items.Count);
                Rectangle area = new Rectangle(0, ClientSize.Height - CountHeight, ClientSize.Width - 4, CountHeight);
                TextRenderer.DrawText(e.Graphics, text, Font, area, ForeColor,
                    TextFormatFlags.Right | TextFormatFlags.VerticalCenter);
            }
        }

        private void Select(ListViewItem item)
        {
            ListViewItem old = _selected;
            _selected = item;
            RefreshRows();
            if (item != null || old != null)
            {
                EventHandler handler = SelectedIndexChanged;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }

        private void SetTop(int top)
        {
            top = Math.Max(0, Math.Min(top, MaxTop));
            if (top == _top)
            {
                return;
            }
            _top = top;
            RefreshRows();
            EventHandler handler = ScopeChange;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>One row button per visible row, below the header.</summary>
        private void LayoutRows()
        {
            if (_items == null)
            {
                // Called from the base constructor, before the collections exist.
                return;
            }
            int count = VisibleRows;
            while (_rows.Count > count)
            {
                Row row = _rows[_rows.Count - 1];
                _rows.RemoveAt(_rows.Count - 1);
                Controls.Remove(row);
                row.Dispose();
            }
            while (_rows.Count < count)
            {
                Row row = new Row(this, _rows.Count);
                _rows.Add(row);
                Controls.Add(row);
            }
            _top = Math.Max(0, Math.Min(_top, MaxTop));
            RefreshRows();
            Invalidate();
        }

        /// <summary>Puts the visible items on the row buttons and sizes header, rows and scroll bar.</summary>
        internal void RefreshRows()
        {
            UpdateScrollBar();
            int width = ClientSize.Width - (Scrolling ? _scrollBar.Width : 0);
            _header.Bounds = new Rectangle(0, 0, ClientSize.Width, HeaderHeight);
            for (int i = 0; i < _rows.Count; i++)
            {
                Row row = _rows[i];
                ListViewItem item = _top + i < _items.Count ? _items[_top + i] : null;
                row.Bounds = new Rectangle(0, HeaderHeight + i * _itemHeight, width, _itemHeight);
                row.Tag = item;
                row.Text = item == null ? string.Empty : item.Text;
                row.Invalidate();
            }
            if (_showNumberOfItems)
            {
                Invalidate(new Rectangle(0, ClientSize.Height - CountHeight, ClientSize.Width, CountHeight));
            }
        }

        private void UpdateScrollBar()
        {
            _scrollBar.Bounds = new Rectangle(ClientSize.Width - _scrollBar.Width, HeaderHeight,
                _scrollBar.Width, _rows.Count * _itemHeight);
            _settingScroll = true;
            _scrollBar.Maximum = Math.Max(0, _items.Count - 1);
            _scrollBar.LargeChange = Math.Max(1, _rows.Count);
            _scrollBar.Value = Math.Min(_top, _scrollBar.Maximum);
            _settingScroll = false;
            _scrollBar.Visible = Scrolling;
        }

        /// <summary>After an item was appended: only the rows it shows on, or the scroll bar, change.</summary>
        internal void ItemAdded(ListViewItem item)
        {
            if (item.Index <= _top + _rows.Count)
            {
                // Visible, or the first one that needs the scroll bar (which narrows the rows).
                RefreshRows();
            }
            else
            {
                UpdateScrollBar();
            }
        }

        /// <summary>Repaints the row that shows item, if it is visible.</summary>
        internal void RefreshItem(ListViewItem item)
        {
            int slot = item.Index - _top;
            if (slot >= 0 && slot < _rows.Count)
            {
                _rows[slot].Text = item.Text;
                _rows[slot].Invalidate();
            }
        }

        internal Rectangle GetBounds(ListViewItem item)
        {
            int width = ClientSize.Width - (Scrolling ? _scrollBar.Width : 0);
            return new Rectangle(0, HeaderHeight + (item.Index - _top) * _itemHeight, width, _itemHeight);
        }

        /// <summary>One button per column, as wide as the column.</summary>
        internal void RefreshHeader()
        {
            List<Control> old = new List<Control>();
            foreach (Control control in _header.Controls)
            {
                old.Add(control);
            }
            _header.Controls.Clear();
            foreach (Control control in old)
            {
                control.Dispose();
            }
            int x = 0;
            for (int i = 0; i < _columns.Count; i++)
            {
                System.Windows.Forms.Button button = new System.Windows.Forms.Button();
                button.Name = "Column" + i;
                button.Text = _columns[i].Text;
                button.Tag = i;
                button.TextAlign = ContentAlignment.MiddleLeft;
                button.Bounds = new Rectangle(x, 0, _columns[i].Width, HeaderHeight);
                button.Click += OnColumnButtonClick;
                _header.Controls.Add(button);
                x += _columns[i].Width;
            }
            RefreshRows();
        }

        private void OnColumnButtonClick(object sender, EventArgs e)
        {
            _sortColumn = (int)((Control)sender).Tag;
            Sort();
            ColumnClickEventHandler handler = ColumnClick;
            if (handler != null)
            {
                handler(this, new ColumnClickEventArgs(_sortColumn));
            }
        }

        private void PaintRow(Graphics g, Row row)
        {
            ListViewItem item = row.Tag as ListViewItem;
            bool selected = item != null && item == _selected && _showSelection;
            Rectangle bounds = row.ClientRectangle;
            using (Brush back = new SolidBrush(selected ? SystemColors.Highlight : BackColor))
            {
                g.FillRectangle(back, bounds);
            }
            using (Pen line = new Pen(Color.LightGray))
            {
                g.DrawLine(line, 0, bounds.Bottom - 1, bounds.Right, bounds.Bottom - 1);
            }
            if (item == null)
            {
                return;
            }
            int x = 0;
            for (int i = 0; i < _columns.Count; i++)
            {
                ColumnHeader column = _columns[i];
                if (i < item.SubItems.Count)
                {
                    ListViewItem.ListViewSubItem subItem = item.SubItems[i];
                    Color color = selected ? SystemColors.HighlightText
                        : (subItem.ForeColor.IsEmpty ? ForeColor : subItem.ForeColor);
                    TextFormatFlags flags = TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis;
                    if (column.TextAlign == HorizontalAlignment.Right)
                    {
                        flags |= TextFormatFlags.Right;
                    }
                    else if (column.TextAlign == HorizontalAlignment.Center)
                    {
                        flags |= TextFormatFlags.HorizontalCenter;
                    }
                    Rectangle cell = new Rectangle(x + 3, 0, Math.Max(0, column.Width - 6), bounds.Height);
                    TextRenderer.DrawText(g, subItem.Text, Font, cell, color, flags);
                }
                x += column.Width;
            }
        }

        /// <summary>A visible row: painted by the list, pressing it selects its item.</summary>
        private class Row : System.Windows.Forms.Button
        {
            private readonly ListView _owner;

            public Row(ListView owner, int slot)
            {
                _owner = owner;
                Name = "Row" + slot;
                TabStop = false;
                UseMnemonic = false;
            }

            protected override void OnClick(EventArgs e)
            {
                ListViewItem item = Tag as ListViewItem;
                if (item != null)
                {
                    _owner.SelectedItem = item;
                }
                base.OnClick(e);
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                _owner.PaintRow(e.Graphics, this);
            }
        }

        public class ColumnHeaderCollection
        {
            private readonly ListView _owner;
            private readonly List<ColumnHeader> _list = new List<ColumnHeader>();

            internal ColumnHeaderCollection(ListView owner)
            {
                _owner = owner;
            }

            public int Count
            {
                get { return _list.Count; }
            }

            public ColumnHeader this[int index]
            {
                get { return _list[index]; }
            }

            public ColumnHeader Add(string text, int width, HorizontalAlignment textAlign)
            {
                ColumnHeader column = new ColumnHeader(_owner, text, width, textAlign);
                _list.Add(column);
                _owner.RefreshHeader();
                return column;
            }

            public void Clear()
            {
                _list.Clear();
                _owner.RefreshHeader();
            }
        }

        public class ListViewItemCollection : IEnumerable
        {
            private readonly ListView _owner;
            private readonly List<ListViewItem> _list = new List<ListViewItem>();

            internal ListViewItemCollection(ListView owner)
            {
                _owner = owner;
            }

            public int Count
            {
                get { return _list.Count; }
            }

            public int Capacity
            {
                get { return _list.Capacity; }
                set { _list.Capacity = value; }
            }

            public ListViewItem this[int index]
            {
                get { return _list[index]; }
            }

            internal List<ListViewItem> List
            {
                get { return _list; }
            }

            public ListViewItem Add(ListViewItem item)
            {
                if (item.ListView != null)
                {
                    throw new ArgumentException("The item is already in a list.");
                }
                item.ListView = _owner;
                item.Index = _list.Count;
                _list.Add(item);
                _owner.ItemAdded(item);
                return item;
            }

            /// <summary>Empties the list; the selection and the scroll position go with the items.</summary>
            public void Clear()
            {
                foreach (ListViewItem item in _list)
                {
                    item.ListView = null;
                    item.Index = -1;
                }
                _list.Clear();
                _owner._selected = null;
                _owner._top = 0;
                _owner.RefreshRows();
            }

            public IEnumerator GetEnumerator()
            {
                return _list.GetEnumerator();
            }

            internal void Renumber()
            {
                for (int i = 0; i < _list.Count; i++)
                {
                    _list[i].Index = i;
                }
            }
        }
    }

    public class ColumnHeader
    {
        private readonly ListView _owner;
        private string _text;

        internal ColumnHeader(ListView owner, string text, int width, HorizontalAlignment textAlign)
        {
            _owner = owner;
            _text = text ?? string.Empty;
            Width = width;
            TextAlign = textAlign;
        }

        public string Text
        {
            get { return _text; }
            set
            {
                _text = value ?? string.Empty;
                _owner.RefreshHeader();
            }
        }

        public int Width { get; private set; }

        public HorizontalAlignment TextAlign { get; private set; }

        /// <summary>Compares two cell texts of this column; used by ListView.Sort.</summary>
        public IComparer HeaderSorter { get; set; }
    }

    public class ListViewItem
    {
        private readonly ListViewSubItemCollection _subItems;

        public ListViewItem(string text)
        {
            _subItems = new ListViewSubItemCollection(this);
            _subItems.Add(text);
            Index = -1;
        }

        /// <summary>The first column's text (SubItems[0]).</summary>
        public string Text
        {
            get { return _subItems[0].Text; }
            set { _subItems[0].Text = value; }
        }

        public object Tag { get; set; }

        /// <summary>Position in the list, or -1 when the item is in none.</summary>
        public int Index { get; internal set; }

        /// <summary>The row's rectangle in the list's coordinates.</summary>
        public Rectangle Bounds
        {
            get { return ListView == null ? Rectangle.Empty : ListView.GetBounds(this); }
        }

        public ListViewSubItemCollection SubItems
        {
            get { return _subItems; }
        }

        internal ListView ListView { get; set; }

        internal void Changed()
        {
            if (ListView != null)
            {
                ListView.RefreshItem(this);
            }
        }

        public class ListViewSubItem
        {
            private readonly ListViewItem _owner;
            private string _text;
            private Color _foreColor = Color.Empty;

            internal ListViewSubItem(ListViewItem owner, string text)
            {
                _owner = owner;
                _text = text ?? string.Empty;
            }

            public string Text
            {
                get { return _text; }
                set
                {
                    _text = value ?? string.Empty;
                    _owner.Changed();
                }
            }

            /// <summary>This cell's text colour; empty means the list's ForeColor.</summary>
            public Color ForeColor
            {
                get { return _foreColor; }
                set
                {
                    _foreColor = value;
                    _owner.Changed();
                }
            }
        }

        public class ListViewSubItemCollection
        {
            private readonly ListViewItem _owner;
            private readonly List<ListViewSubItem> _list = new List<ListViewSubItem>();

            internal ListViewSubItemCollection(ListViewItem owner)
            {
                _owner = owner;
            }

            public int Count
            {
                get { return _list.Count; }
            }

            public ListViewSubItem this[int index]
            {
                get { return _list[index]; }
            }

            public ListViewSubItem Add(string text)
            {
                ListViewSubItem subItem = new ListViewSubItem(_owner, text);
                _list.Add(subItem);
                _owner.Changed();
                return subItem;
            }
        }
    }
}
