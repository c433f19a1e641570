// Stand-in for the pendant UI framework's command-bar menus (DRAVEVIO.Robotics.Tps.Windows.Forms
// Menu, MainMenu, MenuItem). A menu holds items; an item can hold sub-items. Every change to an
// item or a collection is reported up the tree, so the dialog that shows the menu on its command
// bar can follow it. PerformClick is what a command-bar button calls (host side).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
    public class Menu
    {
        private readonly MenuItemCollection _items;
        private Menu _parent;

        public Menu()
        {
            _items = new MenuItemCollection(this);
        }

        public MenuItemCollection MenuItems
        {
            get { return _items; }
        }

        /// <summary>Raised when this menu, one of its items or a sub-item changes.</summary>
        internal event EventHandler Changed;

        internal void OnChanged()
        {
            EventHandler handler = Changed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
            if (_parent != null)
            {
                _parent.OnChanged();
            }
        }

        public class MenuItemCollection : IEnumerable
        {
            private readonly Menu _owner;
            private readonly List<MenuItem> _list = new List<MenuItem>();

            internal MenuItemCollection(Menu owner)
            {
                _owner = owner;
            }

            public int Count
            {
                get { return _list.Count; }
            }

            public MenuItem this[int index]
            {
                get { return _list[index]; }
            }

            public int Add(MenuItem item)
            {
                if (item == null)
                {
                    throw new ArgumentNullException("item");
                }
                item._parent = _owner;
                _list.Add(item);
                _owner.OnChanged();
                return _list.Count - 1;
            }

            public void Clear()
            {
                if (_list.Count == 0)
                {
                    return;
                }
                foreach (MenuItem item in _list)
                {
                    item._parent = null;
                }
                _list.Clear();
                _owner.OnChanged();
            }

            public IEnumerator GetEnumerator()
            {
                return _list.GetEnumerator();
            }
        }
    }

    public class MainMenu : Menu
    {
    }

    public class MenuItem : Menu
    {
        private string _text = string.Empty;
        private bool _enabled = true;
        private bool _toggle;
        private bool _pressed;
        private bool _checked;
        private bool _dockToRight;
        private int _width = -1;
        private Image _image;
        private Image _imageSelected;

        public MenuItem()
        {
        }

        public MenuItem(string text)
        {
            _text = text ?? string.Empty;
        }

        public event EventHandler Click;

        public string Text
        {
            get { return _text; }
            set { Set(ref _text, value ?? string.Empty); }
        }

        public bool Enabled
        {
            get { return _enabled; }
            set { Set(ref _enabled, value); }
        }

        /// <summary>A toggle item flips Pressed each time it is pressed.</summary>
        public bool Toggle
        {
            get { return _toggle; }
            set { Set(ref _toggle, value); }
        }

        public bool Pressed
        {
            get { return _pressed; }
            set { Set(ref _pressed, value); }
        }

        public bool Checked
        {
            get { return _checked; }
            set { Set(ref _checked, value); }
        }

        /// <summary>Shown at the right end of the command bar.</summary>
        public bool DockToRight
        {
            get { return _dockToRight; }
            set { Set(ref _dockToRight, value); }
        }

        /// <summary>Button width on the command bar; 0 hides the item, a negative value means the default width.</summary>
        public int Width
        {
            get { return _width; }
            set { Set(ref _width, value); }
        }

        public Image Image
        {
            get { return _image; }
            set { Set(ref _image, value); }
        }

        /// <summary>Shown instead of Image while the item is pressed.</summary>
        public Image ImageSelected
        {
            get { return _imageSelected; }
            set { Set(ref _imageSelected, value); }
        }

        /// <summary>
        /// Host side: what the command-bar button does. A toggle item flips Pressed first; then
        /// Click is raised with this item as sender.
        /// </summary>
        public void PerformClick()
        {
            if (_toggle)
            {
                Pressed = !_pressed;
            }
            EventHandler handler = Click;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void Set<T>(ref T field, T value)
        {
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                OnChanged();
            }
        }
    }
}
