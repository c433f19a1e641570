/*
 * Draws a framed box with a title set into its top edge and two rows, minimum and maximum, each
 * with its label on the left and its formatted value right-aligned. The constructor loads the
 * three texts from resources and sizes the control from the measured height of the title line.
 * OnPaint then lays out the frame and the rows from that same height. The property setters only
 * store values and do not invalidate, so a change appears on the next repaint.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Dcl;

namespace DRAVEVIO.Robotics.Tps.Controls
{
    public class TpsCtrlMinMaxLabel : TpsControl
    {
        private string _stMin = "Minimum:";
        private string _stMax = "Maximum:";
        private double _minVal;
        private double _maxVal;
        /// <summary>
        /// Selects which IOSettings format string OnPaint uses: the analog format when true, the
        /// digital format when false.
        /// </summary>
        private bool _decimal;
        /// <summary>
        /// When true, OnPaint still draws the minimum and maximum labels but leaves out both
        /// numbers.
        /// </summary>
        private bool _bNoLimits;
        private int _borderWidth = 1;
        private Color _borderColor = Color.Black;
        /// <summary>
        /// A single brush is used for all drawing. OnPaint switches its color between the border
        /// color and ForeColor, and Dispose releases it.
        /// </summary>
        private SolidBrush _brush;
        private Font _font = TpsFont.Font10;
        private int _leftIndent = 5;
        private int _topIndent = 2;
        private TpsResourceManager _tpsRM;

        public TpsCtrlMinMaxLabel() {
            try{
                _brush = new SolidBrush(Color.Black);
                _tpsRM = new TpsResourceManager();
                InitializeComponent();
                Text = _tpsRM.GetString("VIEWIO_TXT_NPLIMITS");
                _stMin = _tpsRM.GetString("VIEWIO_TXT_NPMIN");
                _stMax = _tpsRM.GetString("VIEWIO_TXT_NPMAX");
                using(Graphics gr = CreateGraphics()){
                    SizeF size = gr.MeasureString(Text, _font);
                    // With the default indents and border, the height is 3.5 text lines plus 11
                    // pixels: for a measured height of 16 this is 8 + 48 + 8 + 2 + 1 = 67. The
                    // width is fixed at 190 whatever the text length.
                    int sizeY = (int) (4 * _topIndent + 3 * size.Height + (size.Height / 2) + _topIndent + _borderWidth);
                    int sizeX = 2 * (_leftIndent + 90);
                    this.Size = new Size(sizeX, sizeY);
                }
            }catch(Exception ex) {
                // Any failure during construction, including the resource lookups and the
                // measuring, is passed to GenerateException.
                ExceptionHelp.GenerateException(this, "TpsCtrlMinMaxLabel", ex);
            }
        }

        public bool NoLimits{
            set { _bNoLimits = value; }
            get { return _bNoLimits; }
        }

        public int BorderWidth {
            set { _borderWidth = value; }
            get { return _borderWidth; }
        }

        public Color BorderColor {
            set { _borderColor = value; }
            get { return _borderColor; }
        }

        public string Title {
            set { Text = value; }
            get { return Text; }
        }

        public string MinText {
            set { _stMin = value; }
            get { return _stMin; }
        }

        public string MaxText {
            set { _stMax = value; }
            get { return _stMax; }
        }

        public double MinValue {
            set {
                _minVal = value;
            }
            get { return _minVal; }
        }

        public double MaxValue {
            set {
                _maxVal = value;
            }
            get { return _maxVal;}
        }

        public bool Decimal {
            set { _decimal = value; }
            get { return _decimal;}
        }

       
        protected override void OnPaint(PaintEventArgs pe)
        {
            try{
                SizeF size = pe.Graphics.MeasureString(Text, _font);
                int lineHeightOfText = (int) size.Height;
                // The top edge of the frame runs through the middle of the title line, e.g. y = 2
                // + 16 / 2 = 10 for a 16-pixel line.
                int y = (int) (_topIndent + size.Height / 2);
                _brush.Color = _borderColor;
                // The top edge is drawn in two pieces that leave a gap from x = 2 to titleRight,
                // where the title text sits.
                int titleRight = (int) (size.Width + 4);

                pe.Graphics.FillRectangle(_brush, 0, y, 2, _borderWidth);
                pe.Graphics.FillRectangle(_brush, titleRight, y, Width - titleRight, _borderWidth);

                pe.Graphics.FillRectangle(_brush, Width - _borderWidth, y, _borderWidth, Height);
                pe.Graphics.FillRectangle(_brush, 0, Height - _borderWidth, Width, _borderWidth);
                pe.Graphics.FillRectangle(_brush, 0, y, _borderWidth, Height);

                _brush.Color = this.ForeColor;
                // The title is drawn at x = 3, inside the gap left in the top edge.
                pe.Graphics.DrawString(Text, _font, _brush, 3, _topIndent);

                // Rows are stacked one text line apart below the title: the minimum row at two
                // indents plus one line height, the maximum row at three indents plus two line
                // heights.
                y = (2 * _topIndent) + lineHeightOfText;
                string sFormat;
                if( _decimal)
                    sFormat = IOSettings.AnalogFormat;
                else
                    sFormat = IOSettings.DigitalFormat;


                // The value is measured first so it can be right-aligned at x = Width - 5 - value
                // width, e.g. 190 - 5 - 30 = 155.
                size = pe.Graphics.MeasureString(_minVal.ToString(sFormat), _font);
                pe.Graphics.DrawString(_stMin, _font, _brush, _leftIndent, y);
                if( !_bNoLimits)
                    pe.Graphics.DrawString(_minVal.ToString(sFormat), _font, _brush, (int) (Width - _leftIndent - size.Width), y);

                y = (3 * _topIndent) + (2 * lineHeightOfText);
                size = pe.Graphics.MeasureString(_maxVal.ToString(sFormat), _font);
                pe.Graphics.DrawString(_stMax, _font, _brush, _leftIndent, y);
                if( !_bNoLimits)
                    pe.Graphics.DrawString(_maxVal.ToString(sFormat), _font, _brush, (int) (Width - _leftIndent - size.Width), y);

                // base.OnPaint runs after the custom drawing, still inside the try, so a failure
                // in either one goes to HandleException.
                base.OnPaint (pe);
            }catch(Exception ex){
                ExceptionHelp.HandleException(this, "OnPaint", ex);
            }
        }
        protected override void Dispose ( bool disposing )
		{
			try
			{
				// The IsDisposed check keeps a second Dispose call from disposing the brush again.
				if ( !IsDisposed )
				{
					if ( disposing ){
                        _brush.Dispose();
					}

					base.Dispose ( disposing );
				}
			}
			catch ( Exception ex )
			{
				DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException ( this, "Dispose", ex );
			}
		}

        #region Component Designer generated code
        private void InitializeComponent()
        {
        }
        #endregion
    }
}
