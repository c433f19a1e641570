// Stand-in for the pendant UI framework's text-entry dialog (DRAVEVIO.Robotics.Tps.Windows.Forms.AlphaPad).
// A master dialog with its Text as caption and a text box holding SelectedText. OK (the
// "ActionItem" bar button) and Cancel ("CancelItem") set DialogResult and raise Closing; unless a
// handler cancels, the dialog closes and raises Closed.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
    public class AlphaPad : GTPUMasterDialog
    {
        private readonly Label _caption = new Label();
        private readonly TextBox _textBox = new TextBox();

        public AlphaPad()
        {
            _caption.Bounds = new Rectangle(10, 10, 620, 24);
            _textBox.Name = "Text";
            _textBox.Bounds = new Rectangle(10, 40, 620, 30);
            MainPanel.Controls.Add(_caption);
            MainPanel.Controls.Add(_textBox);
            ActionItemEnabled = true;
            CancelItemEnabled = true;
        }

        public event CancelEventHandler Closing;

        /// <summary>The text being edited.</summary>
        public string SelectedText
        {
            get { return _textBox.Text; }
            set { _textBox.Text = value ?? string.Empty; }
        }

        /// <summary>Shows the pad in newParent with the whole text selected.</summary>
        public new void ShowMe(Control newParent)
        {
            base.ShowMe(newParent);
            _textBox.SelectAll();
            _textBox.Focus();
        }

        protected override void OnTextChanged(EventArgs e)
        {
            _caption.Text = Text;
            base.OnTextChanged(e);
        }

        protected override void ActionItem_Click(object sender, EventArgs e)
        {
            Finish(DialogResult.OK);
        }

        protected override void CancelItem_Click(object sender, EventArgs e)
        {
            Finish(DialogResult.Cancel);
        }

        private void Finish(DialogResult result)
        {
            DialogResult = result;
            CancelEventArgs args = new CancelEventArgs();
            CancelEventHandler handler = Closing;
            if (handler != null)
            {
                handler(this, args);
            }
            if (!args.Cancel)
            {
                CloseMe();
            }
        }
    }
}
