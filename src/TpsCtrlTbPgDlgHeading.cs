/*
 * Paints the heading strip of a dialog page: an optional top border line, a bold title label
 * followed by the title text on the top line, an instruction at the bottom left and a row counter
 * text at the bottom right. Every text setter invalidates the control. The hiding SuspendLayout
 * and ResumeLayout methods turn painting of this content off and back on through a single flag. A
 * TpsLabel owned elsewhere can be handed in. While the title text is non-empty, each paint moves
 * that label to sit after the measured title label and shows or hides it according to its own
 * text.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Tps.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Controls
{
	/// <summary>
	/// Summary description for TpsCtrlTbPgDlgHeading.
	/// </summary>
	public class TpsCtrlTbPgDlgHeading : TpsControl
	{
        private Color _borderColor = Color.Black;
        private int _borderWidth = 1;
        private int _leftIndent = 5;
        private int _rightIndent = 5;
        private int _topIndent = 5;
        private int _bottomIndent = 1;
        private string _titleLabel = "Title: ";
        private string _titleText = "Title";
        private string _instruction = "Instruction";
        private string _itemOfTotalText = "Row x Of y";
        private SolidBrush _brush;
        /// <summary>
        /// While true, OnPaint skips all custom drawing. The flag changes only through this class's
        /// SuspendLayout and ResumeLayout.
        /// </summary>
        private bool _suspendLayout;
        private Font _font =  TpsFont.Font12b;
        private Font _fontInstr = TpsFont.Font10b;
        private Font _fontSmall = TpsFont.Font10;
        private bool _bUpperBorder;
        /// <summary>
        /// Label supplied by the owning control. This class only positions, sizes and shows or
        /// hides it during OnPaint, and its Dispose does not release it.
        /// </summary>
        private TpsLabel _lbTitleName;
        /// <summary>
        /// Constructor
        /// </summary>
		public TpsCtrlTbPgDlgHeading() : base()
		{
            try{
                _brush = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
                // This call is required by the Windows.Forms Designer.
                InitializeComponent();
            }catch(Exception ex){
                ExceptionHelp.GenerateException(this, "TpsCtrlTbPgDlgHeading", ex);
            }
		}
        /// <summary>
        /// Office TpsLabel control.
        /// </summary>
        public TpsLabel TpsLabelTitleName{
            get { return _lbTitleName; }
            set { _lbTitleName = value; }
        }

        /// <summary>
        /// Gets or sets the upper border flag.
        /// </summary>
        public bool VisibleUpperBorder
        {
            get { return _bUpperBorder;}
            set {
                _bUpperBorder = value;
                // Setting the flag repaints so the top line appears or disappears at once.
                Invalidate();
            }
        }

        /// <summary>
        /// Bottom right corner text. It's the text, Row X Of Y (X-Current Page Row, Y-Total Rows).
        /// </summary>
        public string BottomRightCornerText {
            set { _itemOfTotalText = value; Invalidate();}
            get { return _itemOfTotalText;}
        }

        /// <summary>
        /// Instruction text.
        /// </summary>
        public string Instruction {
            set { _instruction = value; Invalidate();}
            get { return _instruction;}
        }
        /// <summary>
        /// Title text.
        /// </summary>
        public string TitleText{
            set { _titleText = value; Invalidate();}
            get { return _titleText;}
        }
        /// <summary>
        /// Title label.
        /// </summary>
        public string TitleLabel{
            set {
                try{
                _titleLabel = value;
                // With an empty array, TrimEnd removes trailing white space; exactly one space is
                // then appended. So "Title:   " becomes "Title: ", while an empty value stays
                // empty and draws nothing.
                _titleLabel = _titleLabel.TrimEnd(new char[]{});
                if( _titleLabel.Length > 0)
                    _titleLabel += " ";
                Invalidate();
                }catch (Exception ex){
                    ExceptionHelp.GenerateException(this, "TitleLabel", ex);
                }
            }
            get { return _titleLabel;}
        }

        #region Properties-LeftIndent, RightIndent
        /// <summary>
        /// Left border, beginning. It's in pixels.
        /// </summary>
        public int LeftIndent{
            set {_leftIndent = value; Invalidate();}
            get { return _leftIndent;}
        }
        /// <summary>
        /// Right border, beginning. It's in pixels.
        /// </summary>
        
        public int RightIndent{
            set {_rightIndent = value; Invalidate();}
            get { return _rightIndent;}
        }
        #endregion

        /// <summary>
        /// Maintain the control on UI until ResumeLayout is called.
        /// </summary>
        public new void SuspendLayout()
        {
            _suspendLayout = true;
        }
        /// <summary>
        /// Allow to redraw the control.
        /// </summary>
        public new void ResumeLayout()
        {
            _suspendLayout = false;
            // Invalidate is needed because any paint during the suspension drew only the base
            // content.
            Invalidate();
        }

        /// <summary>
        /// Set Office Tps Label control.
        /// </summary>
        /// <param name="tps"></param>
        public void SetTpsLabelControl(ref TpsLabel tps)
        {
            // Only the reference is stored; the ref modifier does not change the caller's variable
            // here.
            TpsLabelTitleName = tps;
        }

        #region Overriden OnPaint
        protected override void OnPaint(PaintEventArgs pe)
		{
            try{
                if(!_suspendLayout){
                    _brush.Color = _borderColor;
                    if (_bUpperBorder)
                        pe.Graphics.FillRectangle(_brush, 0, 0, Width, _borderWidth);

                    // The label is measured even when it is empty, because its width sets where
                    // the title text and the external label start.
                    SizeF size = pe.Graphics.MeasureString(_titleLabel, _font);
                    _brush.Color = this.ForeColor;
                    if(_titleLabel.Length > 0)
                        pe.Graphics.DrawString(_titleLabel, _font, _brush, _leftIndent + _borderWidth, _topIndent);

                    if(_titleText.Length > 0){
                        if( _lbTitleName != null){
                            if( _lbTitleName.Text.Length > 0){
                                _lbTitleName.Visible = true;
                                // The label is placed at x = left indent + label width + border
                                // width, e.g. 5 + 50 + 1 = 56. It has a fixed y of 30 and a fixed
                                // size of 60 by 19, below the title text line that starts at y =
                                // 5.
                                _lbTitleName.Location = new Point((int) (_leftIndent + size.Width + _borderWidth), 30);
                                _lbTitleName.Size = new Size(60, 19);
                                _lbTitleName.BringToFront();
                            }else
                                _lbTitleName.Visible = false;
                        }
                        // The title text is drawn on the top line at the same x as the external
                        // label.
                        pe.Graphics.DrawString(_titleText, _font, _brush, _leftIndent + size.Width + _borderWidth, _topIndent);
                    }

                    size = pe.Graphics.MeasureString(_instruction, _fontInstr);
                    // The instruction is bottom-aligned at y = Height - 1 - text height, e.g. 50 -
                    // 1 - 14 = 35 for the default 50-pixel height.
                    pe.Graphics.DrawString(_instruction, _fontInstr, _brush, _leftIndent + _borderWidth, Height - _bottomIndent - size.Height);

                    size = pe.Graphics.MeasureString(_itemOfTotalText, _fontSmall);
                    // The counter text is right-aligned against the right indent and border: x =
                    // 640 - 5 - 1 - 80 = 554 for an 80-pixel-wide text in a 640-pixel control.
                    pe.Graphics.DrawString(_itemOfTotalText, _fontSmall, _brush, Width - _rightIndent - _borderWidth - size.Width, Height - _bottomIndent - size.Height);
                }
                // base.OnPaint runs whether or not painting is suspended.
                base.OnPaint (pe);
            }catch(Exception ex){
                ExceptionHelp.HandleException(this, "OnPaint", ex);
            }
		}
        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
		protected override void Dispose(bool disposing)
		{
            try{
                // Guards against a second Dispose releasing the brush twice.
                if(!IsDisposed){
                    if( disposing){
                        DclConsole.WriteLine("Dispose: TpsCtrlTbPgDlgHeading");
                        _brush.Dispose();
                    }
                    base.Dispose(disposing);
                }
            }catch(Exception ex){
                ExceptionHelp.GenerateException(this, "Dispose", ex);
            }
		}
        #region Component Designer generated code
        /// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.Size = new Size(640, 50);
            this.Location = new Point(0, 0);
		}
		#endregion
	}
}
