// Stand-in for the pendant UI framework's message box (DRAVEVIO.Robotics.Tps.Windows.Forms
// GTPUMessageBox, MessageBoxEventArgs, MessageBoxEventHandler). Show does not block: it opens a
// non-modal form named "GTPUMessageBox" (listed in Application.OpenForms) over the owner, with
// the caption as title, the text in a label and one button per MessageBoxButtons choice, whose
// text is the DialogResult's name ("OK", "Cancel", "Yes", "No", "Abort", "Retry", "Ignore").
// Pressing a button closes the box and then calls the callback with that DialogResult.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
    public delegate void MessageBoxEventHandler(object sender, MessageBoxEventArgs e);

    public class MessageBoxEventArgs : EventArgs
    {
        private readonly DialogResult _dialogResult;

        public MessageBoxEventArgs(DialogResult dialogResult)
        {
            _dialogResult = dialogResult;
        }

        public DialogResult DialogResult
        {
            get { return _dialogResult; }
        }
    }

    public static class GTPUMessageBox
    {
        private const int ButtonWidth = 90;
        private const int ButtonHeight = 34;

        /// <summary>
        /// Opens the box and returns at once. owner and callback may be null; args, when given,
        /// fill the {0}-style placeholders of text.
        /// </summary>
        public static void Show(Control owner, MessageBoxEventHandler callback, string text, string caption,
            MessageBoxIcon icon, MessageBoxButtons buttons, params object[] args)
        {
            Form box = new Form();
            box.Name = "GTPUMessageBox";
            box.Text = caption ?? string.Empty;
            box.FormBorderStyle = FormBorderStyle.FixedDialog;
            box.ControlBox = false;
            box.ShowInTaskbar = false;
            box.ClientSize = new Size(420, 190);

            int textLeft = 12;
            Icon image = IconOf(icon);
            if (image != null)
            {
                PictureBox picture = new PictureBox();
                picture.Image = image.ToBitmap();
                picture.Bounds = new Rectangle(12, 12, 32, 32);
                box.Controls.Add(picture);
                textLeft = 56;
            }
            Label message = new Label();
            message.Name = "Message";
            message.Text = args != null && args.Length > 0 ? string.Format(text, args) : text;
            message.Bounds = new Rectangle(textLeft, 12, box.ClientSize.Width - textLeft - 12, 120);
            box.Controls.Add(message);

            DialogResult[] results = ResultsOf(buttons);
            int x = box.ClientSize.Width - results.Length * (ButtonWidth + 8) - 4;
            foreach (DialogResult result in results)
            {
                System.Windows.Forms.Button button = new System.Windows.Forms.Button();
                button.Name = result.ToString();
                button.Text = result.ToString();
                button.Bounds = new Rectangle(x, box.ClientSize.Height - ButtonHeight - 12, ButtonWidth, ButtonHeight);
                DialogResult chosen = result;
                button.Click += delegate
                {
                    box.Close();
                    if (callback != null)
                    {
                        callback(box, new MessageBoxEventArgs(chosen));
                    }
                };
                box.Controls.Add(button);
                x += ButtonWidth + 8;
            }

            Form ownerForm = owner == null ? null : owner.FindForm();
            if (ownerForm != null && ownerForm.Visible)
            {
                Rectangle area = owner.RectangleToScreen(owner.ClientRectangle);
                box.StartPosition = FormStartPosition.Manual;
                box.Location = new Point(area.Left + (area.Width - box.Width) / 2, area.Top + (area.Height - box.Height) / 2);
                box.Show(ownerForm);
            }
            else
            {
                box.StartPosition = FormStartPosition.CenterScreen;
                box.Show();
            }
        }

        private static DialogResult[] ResultsOf(MessageBoxButtons buttons)
        {
            switch (buttons)
            {
                case MessageBoxButtons.OKCancel:
                    return new[] { DialogResult.OK, DialogResult.Cancel };
                case MessageBoxButtons.AbortRetryIgnore:
                    return new[] { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore };
                case MessageBoxButtons.YesNoCancel:
                    return new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel };
                case MessageBoxButtons.YesNo:
                    return new[] { DialogResult.Yes, DialogResult.No };
                case MessageBoxButtons.RetryCancel:
                    return new[] { DialogResult.Retry, DialogResult.Cancel };
                default:
                    return new[] { DialogResult.OK };
            }
        }

        private static Icon IconOf(MessageBoxIcon icon)
        {
            switch (icon)
            {
                case MessageBoxIcon.Error:
                    return SystemIcons.Error;
                case MessageBoxIcon.Question:
                    return SystemIcons.Question;
                case MessageBoxIcon.Warning:
                    return SystemIcons.Warning;
                case MessageBoxIcon.Information:
                    return SystemIcons.Information;
                default:
                    return null;
            }
        }
    }
}
