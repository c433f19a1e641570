// Stand-in for the pendant UI framework's dialog base classes (DRAVEVIO.Robotics.Tps.Windows.Forms
// GTPUMasterDialog and GTPUMasterDialog_Input1). A dialog is a 640x390 UserControl: MainPanel on
// top, the command bar below it. The bar shows the Menu's items left to right as buttons (named
// "MenuItem<index>"), DockToRight items and then ActionItem ("ActionItem") and CancelItem
// ("CancelItem") at the right end, and follows every later change to the items or to Menu. A
// button raises its item's Click; an item with sub-items opens a pop-up list of buttons instead
// (named "SubItem<index>"), and choosing one raises that sub-item's Click.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
    public class GTPUMasterDialog : UserControl
    {
        private const int BarHeight = 56;
        private const int DefaultItemWidth = 128;
        private const int PopupRowHeight = 24;
        private static readonly Color PressedColor = Color.FromArgb(150, 185, 220);

        // Created before the base constructor runs, which may already lay the control out.
        private readonly Panel _mainPanel = new Panel();
        private readonly Panel _commandBar = new Panel();
        private readonly Panel _popup = new Panel();
        private readonly Dictionary<MenuItem, System.Windows.Forms.Button> _barButtons =
            new Dictionary<MenuItem, System.Windows.Forms.Button>();
        private readonly MenuItem _actionItem = new MenuItem("OK");
        private readonly MenuItem _cancelItem = new MenuItem("Cancel");
        private MainMenu _menu;
        private MenuItem _popupOwner;           // the item whose sub-items are open, or null
        private bool _actionItemEnabled;
        private bool _cancelItemEnabled;
        private bool _formAppearance;
        private Image _icon;
        private DialogResult _dialogResult = DialogResult.None;

        public GTPUMasterDialog()
        {
            _commandBar.Name = "CommandBar";
            _commandBar.BackColor = SystemColors.ControlDark;
            _popup.Name = "SubItemList";
            _popup.BorderStyle = BorderStyle.FixedSingle;
            _popup.AutoScroll = true;
            _popup.Visible = false;
            Controls.Add(_popup);
            Controls.Add(_mainPanel);
            Controls.Add(_commandBar);

            _actionItem.Changed += OnMenuChanged;
            _actionItem.Click += ActionItem_Click;
            _cancelItem.Changed += OnMenuChanged;
            _cancelItem.Click += CancelItem_Click;

            Size = new Size(640, 390);
            Menu = new MainMenu();
        }

        public event EventHandler Closed;

        public Panel MainPanel
        {
            get { return _mainPanel; }
        }

        /// <summary>The items shown on the command bar; replacing it rebuilds the bar.</summary>
        public MainMenu Menu
        {
            get { return _menu; }
            set
            {
                if (_menu != null)
                {
                    _menu.Changed -= OnMenuChanged;
                }
                _menu = value;
                if (_menu != null)
                {
                    _menu.Changed += OnMenuChanged;
                }
                UpdateBar();
            }
        }

        public Image Icon
        {
            get { return _icon; }
            set { _icon = value; }
        }

        public MenuItem ActionItem
        {
            get { return _actionItem; }
        }

        public MenuItem CancelItem
        {
            get { return _cancelItem; }
        }

        public bool ActionItemEnabled
        {
            get { return _actionItemEnabled; }
            set
            {
                _actionItemEnabled = value;
                UpdateBar();
            }
        }

        public bool CancelItemEnabled
        {
            get { return _cancelItemEnabled; }
            set
            {
                _cancelItemEnabled = value;
                UpdateBar();
            }
        }

        /// <summary>Kept for the callers; the stand-in draws no window frame.</summary>
        public bool FormAppearance
        {
            get { return _formAppearance; }
            set { _formAppearance = value; }
        }

        public DialogResult DialogResult
        {
            get { return _dialogResult; }
            set { _dialogResult = value; }
        }

        /// <summary>Adds the dialog to newParent and brings it to the front.</summary>
        public void ShowMe(Control newParent)
        {
            if (Parent != newParent)
            {
                newParent.Controls.Add(this);
            }
            Visible = true;
            BringToFront();
        }

        /// <summary>Removes the dialog from its parent and raises Closed.</summary>
        public void CloseMe()
        {
            HidePopup();
            if (Parent != null)
            {
                Parent.Controls.Remove(this);
            }
            EventHandler handler = Closed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        protected virtual void ActionItem_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            CloseMe();
        }

        protected virtual void CancelItem_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            CloseMe();
        }

        /// <summary>Lays out MainPanel and the bar before subclasses' OnResize sees the new size.</summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            Size client = ClientSize;
            _mainPanel.Bounds = new Rectangle(0, 0, client.Width, Math.Max(0, client.Height - BarHeight));
            _commandBar.Bounds = new Rectangle(0, Math.Max(0, client.Height - BarHeight), client.Width, BarHeight);
            LayoutBar();
            base.OnSizeChanged(e);
        }

        private void OnMenuChanged(object sender, EventArgs e)
        {
            UpdateBar();
        }

        /// <summary>The items on the bar, in order, with the name of their button.</summary>
        private List<KeyValuePair<MenuItem, string>> BarItems()
        {
            List<KeyValuePair<MenuItem, string>> items = new List<KeyValuePair<MenuItem, string>>();
            if (_menu != null)
            {
                for (int i = 0; i < _menu.MenuItems.Count; i++)
                {
                    items.Add(new KeyValuePair<MenuItem, string>(_menu.MenuItems[i], "MenuItem" + i));
                }
            }
            if (_actionItemEnabled)
            {
                items.Add(new KeyValuePair<MenuItem, string>(_actionItem, "ActionItem"));
            }
            if (_cancelItemEnabled)
            {
                items.Add(new KeyValuePair<MenuItem, string>(_cancelItem, "CancelItem"));
            }
            return items;
        }

        private void UpdateBar()
        {
            if (IsDisposed)
            {
                return;
            }
            List<KeyValuePair<MenuItem, string>> items = BarItems();
            HashSet<MenuItem> wanted = new HashSet<MenuItem>();
            foreach (KeyValuePair<MenuItem, string> pair in items)
            {
                wanted.Add(pair.Key);
            }
            foreach (MenuItem gone in new List<MenuItem>(_barButtons.Keys))
            {
                if (!wanted.Contains(gone))
                {
                    System.Windows.Forms.Button button = _barButtons[gone];
                    _barButtons.Remove(gone);
                    _commandBar.Controls.Remove(button);
                    button.Dispose();
                }
            }
            for (int i = 0; i < items.Count; i++)
            {
                MenuItem item = items[i].Key;
                System.Windows.Forms.Button button;
                if (!_barButtons.TryGetValue(item, out button))
                {
                    button = new System.Windows.Forms.Button();
                    button.Tag = item;
                    button.UseVisualStyleBackColor = false;
                    button.TextImageRelation = TextImageRelation.ImageBeforeText;
                    button.Click += OnBarButtonClick;
                    _barButtons.Add(item, button);
                    _commandBar.Controls.Add(button);
                }
                _commandBar.Controls.SetChildIndex(button, i);
                button.Name = items[i].Value;
                button.Text = item.Text;
                button.Image = item.Pressed && item.ImageSelected != null ? item.ImageSelected : item.Image;
                button.Enabled = item.Enabled;
                button.BackColor = item.Pressed ? PressedColor : SystemColors.Control;
            }
            LayoutBar();
            if (_popupOwner != null && (!wanted.Contains(_popupOwner) || _popupOwner.MenuItems.Count == 0))
            {
                HidePopup();
            }
            else if (_popupOwner != null)
            {
                FillPopup();
            }
        }

        /// <summary>Left items from the left edge; DockToRight items, ActionItem and CancelItem from the right edge.</summary>
        private void LayoutBar()
        {
            List<MenuItem> left = new List<MenuItem>();
            List<MenuItem> right = new List<MenuItem>();
            foreach (KeyValuePair<MenuItem, string> pair in BarItems())
            {
                bool atRight = pair.Key == _actionItem || pair.Key == _cancelItem || pair.Key.DockToRight;
                (atRight ? right : left).Add(pair.Key);
            }
            int x = 0;
            foreach (MenuItem item in left)
            {
                x += PlaceButton(item, x, false);
            }
            x = _commandBar.Width;
            for (int i = right.Count - 1; i >= 0; i--)
            {
                x -= PlaceButton(right[i], x, true);
            }
        }

        private int PlaceButton(MenuItem item, int x, bool fromRight)
        {
            System.Windows.Forms.Button button;
            if (!_barButtons.TryGetValue(item, out button))
            {
                return 0;
            }
            int width = item.Width < 0 ? DefaultItemWidth : item.Width;
            button.Visible = width > 0;
            button.Bounds = new Rectangle(fromRight ? x - width : x, 2, width, BarHeight - 4);
            return width;
        }

        private void OnBarButtonClick(object sender, EventArgs e)
        {
            MenuItem item = (MenuItem)((Control)sender).Tag;
            if (item.MenuItems.Count > 0)
            {
                if (_popupOwner == item)
                {
                    HidePopup();
                }
                else
                {
                    ShowPopup(item);
                }
                return;
            }
            HidePopup();
            item.PerformClick();
        }

        private void ShowPopup(MenuItem owner)
        {
            _popupOwner = owner;
            FillPopup();
            _popup.Visible = true;
            _popup.BringToFront();
        }

        private void HidePopup()
        {
            _popup.Visible = false;
            _popupOwner = null;
        }

        /// <summary>One button per sub-item, in a list standing on the owner's bar button.</summary>
        private void FillPopup()
        {
            List<Control> old = new List<Control>();
            foreach (Control control in _popup.Controls)
            {
                old.Add(control);
            }
            _popup.Controls.Clear();
            foreach (Control control in old)
            {
                control.Dispose();
            }

            Menu.MenuItemCollection subItems = _popupOwner.MenuItems;
            int width = Math.Max(200, _barButtons[_popupOwner].Width);
            for (int i = 0; i < subItems.Count; i++)
            {
                MenuItem subItem = subItems[i];
                System.Windows.Forms.Button button = new System.Windows.Forms.Button();
                button.Name = "SubItem" + i;
                button.Text = subItem.Text;
                button.Tag = subItem;
                button.Enabled = subItem.Enabled;
                button.UseVisualStyleBackColor = false;
                button.BackColor = subItem.Checked ? PressedColor : SystemColors.Control;
                button.Bounds = new Rectangle(0, i * PopupRowHeight, width, PopupRowHeight);
                button.Click += OnSubItemButtonClick;
                _popup.Controls.Add(button);
            }
            // As high as the list, or as MainPanel when the list is longer (it then scrolls).
            int height = subItems.Count * PopupRowHeight + 2;
            if (height > _commandBar.Top)
            {
                height = _commandBar.Top;
                width += SystemInformation.VerticalScrollBarWidth;
            }
            int x = Math.Max(0, Math.Min(_barButtons[_popupOwner].Left, ClientSize.Width - width - 2));
            _popup.Bounds = new Rectangle(x, _commandBar.Top - height, width + 2, height);
        }

        private void OnSubItemButtonClick(object sender, EventArgs e)
        {
            MenuItem subItem = (MenuItem)((Control)sender).Tag;
            HidePopup();
            subItem.PerformClick();
        }
    }

    public class GTPUMasterDialog_Input1 : GTPUMasterDialog
    {
        private readonly Label _labelItem;
        private readonly Label _labelItemType;
        private readonly Label _labelAction;
        private readonly Label _labelDescription;

        public GTPUMasterDialog_Input1()
        {
            _labelItem = AddLabel(5);
            _labelItemType = AddLabel(30);
            _labelAction = AddLabel(55);
            _labelDescription = AddLabel(80);
        }

        public Label LabelItem
        {
            get { return _labelItem; }
        }

        public Label LabelItemType
        {
            get { return _labelItemType; }
        }

        public Label LabelAction
        {
            get { return _labelAction; }
        }

        public Label LabelDescription
        {
            get { return _labelDescription; }
        }

        public BorderStyle ControlBorderStyle
        {
            get { return BorderStyle; }
            set { BorderStyle = value; }
        }

        /// <summary>A label at the top left of MainPanel, shown only while it has text.</summary>
        private Label AddLabel(int y)
        {
            Label label = new Label();
            label.AutoSize = true;
            label.Location = new Point(10, y);
            label.Visible = false;
            label.TextChanged += delegate { label.Visible = label.Text.Length > 0; };
            MainPanel.Controls.Add(label);
            return label;
        }
    }
}
