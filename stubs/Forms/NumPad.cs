// Stand-in for the pendant UI framework's numeric keypad (DRAVEVIO.Robotics.Tps.Windows.Forms.NumPad).
// Its keys are buttons named by their text: "0".."9", "." (point), "+/-" (sign), "E" (exponent,
// shown when ExponentFormatButton is set) and "<-" (erase). A key types into the Target text box
// the way a keyboard does: it replaces the selection or inserts at the caret; "+/-" adds or removes
// a leading minus, "<-" deletes the selection or the character before the caret. EnablePoint and
// EnableSign switch the point and sign keys.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
    public class NumPad : UserControl
    {
        private const int KeyWidth = 48;
        private const int KeyHeight = 40;
        private const int Gap = 4;

        private readonly System.Windows.Forms.Button _point;
        private readonly System.Windows.Forms.Button _sign;
        private readonly System.Windows.Forms.Button _exponent;
        private TextBoxBase _target;
        private bool _enablePoint = true;
        private bool _enableSign = true;
        private bool _exponentFormatButton;

        public NumPad()
        {
            string[] digits = { "7", "8", "9", "4", "5", "6", "1", "2", "3" };
            for (int i = 0; i < digits.Length; i++)
            {
                AddKey(digits[i], i % 3, i / 3, 1);
            }
            AddKey("0", 0, 3, 2);
            _point = AddKey(".", 2, 3, 1);
            AddKey("<-", 3, 0, 1);
            _sign = AddKey("+/-", 3, 1, 1);
            _exponent = AddKey("E", 3, 2, 1);
            _exponent.Visible = false;
            Size = new Size(4 * KeyWidth + 5 * Gap, 4 * KeyHeight + 5 * Gap);
        }

        /// <summary>The text box the keys type into.</summary>
        public TextBoxBase Target
        {
            get { return _target; }
            set { _target = value; }
        }

        public bool EnablePoint
        {
            get { return _enablePoint; }
            set { _point.Enabled = _enablePoint = value; }
        }

        public bool EnableSign
        {
            get { return _enableSign; }
            set { _sign.Enabled = _enableSign = value; }
        }

        public bool ExponentFormatButton
        {
            get { return _exponentFormatButton; }
            set { _exponent.Visible = _exponentFormatButton = value; }
        }

        private System.Windows.Forms.Button AddKey(string text, int column, int row, int span)
        {
            System.Windows.Forms.Button key = new System.Windows.Forms.Button();
            key.Name = text;
            key.Text = text;
            key.TabStop = false;
            key.Bounds = new Rectangle(Gap + column * (KeyWidth + Gap), Gap + row * (KeyHeight + Gap),
                span * KeyWidth + (span - 1) * Gap, KeyHeight);
            key.Click += OnKeyClick;
            Controls.Add(key);
            return key;
        }

        private void OnKeyClick(object sender, EventArgs e)
        {
            if (_target == null)
            {
                return;
            }
            string key = ((Control)sender).Text;
            string text = _target.Text;
            int start = Math.Min(_target.SelectionStart, text.Length);
            int length = Math.Min(_target.SelectionLength, text.Length - start);
            int caret;
            if (key == "+/-")
            {
                text = text.StartsWith("-") ? text.Substring(1) : "-" + text;
                caret = text.Length;
            }
            else if (key == "<-")
            {
                if (length == 0 && start > 0)
                {
                    start--;
                    length = 1;
                }
                text = text.Remove(start, length);
                caret = start;
            }
            else
            {
                text = text.Remove(start, length).Insert(start, key);
                caret = start + key.Length;
            }
            _target.Text = text;
            _target.Select(caret, 0);
        }
    }
}
