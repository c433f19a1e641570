// Stand-in for the pendant UI framework's plain controls (DRAVEVIO.Robotics.Tps.Windows.Forms
// TpsControl, TpsLabel, Button, ComboBox, GroupBox, RadioButton, TabPage, TpsFont and the alignment
// enums). They are the Windows Forms controls with the few extra properties the callers set;
// TpsLabel shows its Title followed by its Text, GroupBox shows its Title as the caption.
using System.Drawing;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
    public enum ContentAlignmentDRAVEVIO
    {
        MiddleLeft = ContentAlignment.MiddleLeft
    }

    public enum HorAlign
    {
        Justify
    }

    public enum VerAlign
    {
        Top
    }

    public enum LineStyle
    {
        GroupBox
    }

    public class TpsControl : UserControl
    {
    }

    public class TpsLabel : System.Windows.Forms.Label
    {
        private string _title = string.Empty;
        private bool _multiline;
        private bool _wordWrap;

        /// <summary>Shown before Text.</summary>
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value ?? string.Empty;
                Invalidate();
            }
        }

        /// <summary>Breaks the text into lines where it does not fit.</summary>
        public bool Multiline
        {
            get { return _multiline; }
            set
            {
                _multiline = value;
                Invalidate();
            }
        }

        public bool WordWrap
        {
            get { return _wordWrap; }
            set
            {
                _wordWrap = value;
                Invalidate();
            }
        }

        public Color SelectionColor { get; set; }

        public ContentAlignment TextAlignment
        {
            get { return TextAlign; }
            set { TextAlign = value; }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            string shown = _title.Length == 0 ? Text : (Text.Length == 0 ? _title : _title + " " + Text);
            TextFormatFlags flags = TextFormatFlags.NoPrefix
                | ((_multiline || _wordWrap) ? TextFormatFlags.WordBreak : TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis);
            TextRenderer.DrawText(e.Graphics, shown, Font, ClientRectangle,
                Enabled ? ForeColor : SystemColors.GrayText, flags);
        }
    }

    public class Button : System.Windows.Forms.Button
    {
        public BorderStyle BorderStyle { get; set; }

        public Color SelectionColor { get; set; }

        public new ContentAlignmentDRAVEVIO TextAlign
        {
            get { return (ContentAlignmentDRAVEVIO)base.TextAlign; }
            set { base.TextAlign = (ContentAlignment)value; }
        }
    }

    public class ComboBox : System.Windows.Forms.ComboBox
    {
        public BorderStyle BorderStyle { get; set; }

        public Color SelectionColor { get; set; }
    }

    public class RadioButton : System.Windows.Forms.RadioButton
    {
        public BorderStyle BorderStyle { get; set; }

        public Color SelectionColor { get; set; }
    }

    public class GroupBox : System.Windows.Forms.GroupBox
    {
        /// <summary>The caption drawn on the frame.</summary>
        public string Title
        {
            get { return Text; }
            set { Text = value; }
        }

        public HorAlign HorizontalAlign { get; set; }

        public VerAlign VerticalAlign { get; set; }

        public LineStyle LineStyle { get; set; }
    }

    public class TabPage : System.Windows.Forms.TabPage
    {
    }

    /// <summary>The pendant's fonts by size in points; "b" is bold.</summary>
    public static class TpsFont
    {
        private static readonly Font _font9 = Make(9, FontStyle.Regular);
        private static readonly Font _font10 = Make(10, FontStyle.Regular);
        private static readonly Font _font10b = Make(10, FontStyle.Bold);
        private static readonly Font _font11 = Make(11, FontStyle.Regular);
        private static readonly Font _font11b = Make(11, FontStyle.Bold);
        private static readonly Font _font12 = Make(12, FontStyle.Regular);
        private static readonly Font _font12b = Make(12, FontStyle.Bold);
        private static readonly Font _font13 = Make(13, FontStyle.Regular);
        private static readonly Font _font13b = Make(13, FontStyle.Bold);

        public static Font Font9 { get { return _font9; } }
        public static Font Font10 { get { return _font10; } }
        public static Font Font10b { get { return _font10b; } }
        public static Font Font11 { get { return _font11; } }
        public static Font Font11b { get { return _font11b; } }
        public static Font Font12 { get { return _font12; } }
        public static Font Font12b { get { return _font12b; } }
        public static Font Font13 { get { return _font13; } }
        public static Font Font13b { get { return _font13b; } }

        private static Font Make(float size, FontStyle style)
        {
            return new Font(FontFamily.GenericSansSerif, size, style, GraphicsUnit.Point);
        }
    }
}
