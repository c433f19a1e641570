/*
 * Lets the user key in a number on a touch keypad, keeps that number in step with the text as it
 * is typed, and on confirmation can check it against the minimum and maximum held by the limits
 * label. The mode chosen at construction decides the layout. One layout is a full master dialog
 * confirmed through the base action item; the other is a compact panel with its own OK and Cancel
 * buttons. Each text edit reparses the value and raises ValueChanged. Confirmation parses the text
 * again and applies the limits, then either closes the dialog or shows an error box and leaves it
 * open for another entry.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using System.Globalization;

using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Globalization;
using DRAVEVIO.Robotics.Dcl;
using Button = DRAVEVIO.Robotics.Tps.Windows.Forms.Button;

namespace DRAVEVIO.Robotics.Tps.Controls
{
    internal class TpsCtrlIONumEditor : GTPUMasterDialog_Input1
	{
		#region Variables
        private TpsResourceManager _tpsRM = null;
		private TextBox _textbox;
		private NumPad _numpad;
		private TpsCtrlMinMaxLabel _minMaxLabel;
		private Button _okBtn = null;
		private Button _cancelBtn = null;
		/// <summary>
		/// When true, the OK paths reject entries outside MinValue..MaxValue. The compact OK and
		/// Cancel buttons reset it to false after every successful close, so callers must set it
		/// again before each showing.
		/// </summary>
		private bool _validateInput  = false;

		public enum Modes { MasterDialogMode, NumpadMode };
		/// <summary>
		/// Fixed at construction. It sets the creation order in _Init, whether the text box is
		/// placed on the panel, and whether the dialog builds its own buttons.
		/// </summary>
		private Modes _mode = Modes.MasterDialogMode;
		private SolidBrush _brush = null;

		/// <summary>
		/// Pixel margins between the keypad, the limits label, the buttons and the panel edges; in
		/// compact mode they also size the form.
		/// </summary>
		private int _horizontalIndent = 10;
		private int _verticalIndent = 5;

		/// <summary>
		/// Last number parsed from the keypad's target text or written through Value; it starts at
		/// 0.
		/// </summary>
		private double _value = 0;
		/// <summary>
		/// Chooses between IOSettings.AnalogFormat and IOSettings.DigitalFormat whenever the value
		/// is written back into the text.
		/// </summary>
		private bool _decimal = false;

        MessageBoxEventHandler _onEnteredValueNotValidDelegate = null;

        /// <summary>
        /// en-US number format with user overrides off, so _onTextChanged always reads '.' as the
        /// decimal separator whatever the panel's regional settings.
        /// </summary>
        System.Globalization.NumberFormatInfo _nfiUS;
		#endregion

		#region Constructors
		public TpsCtrlIONumEditor(TpsCtrlIONumEditor.Modes mode) 
		{
            try
            {
                _nfiUS = new CultureInfo("en-US", false).NumberFormat;
                _brush = new SolidBrush(Color.Black);
                _tpsRM = new TpsResourceManager();
                // Created once so the same handler instance is passed to every error message box.
                _onEnteredValueNotValidDelegate = new MessageBoxEventHandler(_onEnteredValueNotValid);
                _mode = mode;
                _Init();
                // Hooked after _Init because _createNumPad assigns the keypad target; the Target
                // setter later moves this hook when the target changes.
                _numpad.Target.TextChanged += new EventHandler(_onTextChanged);
            }
            catch (System.Exception ex)
            {
                ExceptionHelp.GenerateException(this, "TpsCtrlIONumEditor", ex);
            }		
		}
		#endregion

		#region Public members
		public bool NoLimits
		{
			get 
			{
				return _minMaxLabel.NoLimits;
			}
			set 
			{
				_minMaxLabel.NoLimits = value;
			}
		}

		public bool Decimal
		{
			get 
			{
				return _decimal;
			}
			set 
			{
                try
                {

                    // Changing the flag reformats the current value into the text straight away;
                    // if the text changes, TextChanged fires and the value is reparsed.
                    _decimal = value;
                    if (_decimal)
                    {
                        _numpad.Target.Text = _value.ToString(IOSettings.AnalogFormat, CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        _numpad.Target.Text = _value.ToString(IOSettings.DigitalFormat, CultureInfo.InvariantCulture);
                    }
                    _minMaxLabel.Decimal = _decimal;
                }
                catch (System.Exception ex)
                {
                    ExceptionHelp.GenerateException(this, "Decimal", ex);
                }	
			}      
		}

		public bool EnablePoint
		{
			get 
			{
				return _numpad.EnablePoint;
			}
			set 
			{
				_numpad.EnablePoint = value;
			}
		}

		public bool EnableSign
		{
			get 
			{
				return _numpad.EnableSign;
			}
			set 
			{
				_numpad.EnableSign = value;
			}
		}

		public TextBoxBase Target 
		{
			set 
			{
                try
                {

                    // Only honoured in NumpadMode; in MasterDialogMode the keypad stays bound to
                    // the internal text box. The handler is removed from the old target and added
                    // to the new one, so only the current target drives _value. Removal works
                    // because delegates to the same method and instance compare equal.
                    if (_mode == Modes.NumpadMode)
                    {
                        _numpad.Target.TextChanged -= new EventHandler(_onTextChanged);
                        if (value != null)
                        {
                            _numpad.Target = value;
                        }
                        else
                        {
                            // Null restores the internal text box as the target.
                            _numpad.Target = _textbox;
                        }
                        _numpad.Target.TextChanged += new EventHandler(_onTextChanged);
                    }
                }
                catch (System.Exception ex)
                {
                    ExceptionHelp.GenerateException(this, "Target", ex);
                }	
			}
		}
	
		public string Action
		{
			get 
			{
				return LabelAction.Text;
			}
			set 
			{
				LabelAction.Text = value;
			}
		}

		public string Description
		{
			get 
			{
				return LabelDescription.Text;
			}
			set 
			{
				LabelDescription.Text = value;
			}
		}

		public double Value
		{
			get 
			{
				return _value;
			}
			set 
			{
                try
                {

                    // Writing reformats the value into the target text. When the text actually
                    // changes, _onTextChanged reparses it, so _value ends up as the formatted
                    // number.
                    _value = value;
                    if (_decimal)
                    {
                        _numpad.Target.Text = _value.ToString(IOSettings.AnalogFormat, CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        _numpad.Target.Text = _value.ToString(IOSettings.DigitalFormat, CultureInfo.InvariantCulture);
                    }
                }
                catch (System.Exception ex)
                {
                    ExceptionHelp.GenerateException(this, "Value", ex);
                }	
			}
		}

		public bool ValidateInput 
		{
			get 
			{
				return _validateInput;
			}
			set 
			{
				_validateInput = value;
			}
		}

		public string LimitsLabelTitle
		{
			get 
			{
				return _minMaxLabel.Title;
			}
			set 
			{
				_minMaxLabel.Title = value;
			}
		}

		public string MinText
		{
			get 
			{
				return _minMaxLabel.MinText;
			}
			set 
			{
				_minMaxLabel.MinText = value;
			}
		}

		public string MaxText
		{
			get 
			{
				return _minMaxLabel.MaxText;
			}
			set 
			{
				_minMaxLabel.MaxText = value;
			}
		}

		/// <summary>
		/// The bounds live on the limits label, which is also what both confirmation paths compare
		/// against.
		/// </summary>
		public double MinValue
		{
			get 
			{
				return _minMaxLabel.MinValue;
			}
			set 
			{
				_minMaxLabel.MinValue = value;
			}
		}

		public double MaxValue
		{
			get 
			{
				return _minMaxLabel.MaxValue;
			}
			set 
			{
				_minMaxLabel.MaxValue = value;
			}
		}
		#endregion

		#region Private methods
		/// <summary>
		/// The order differs by mode because of dependencies. In master mode, _createNumPad binds
		/// and aligns the text box, so the text box must exist first. In compact mode,
		/// _setupMasterDialog sizes the form from the keypad and limits label, so both must be
		/// created before it runs.
		/// </summary>
		private void _Init() 
		{
            try
            {
                if (_mode == Modes.MasterDialogMode)
                {
                    InitializeComponent();
                    _setupMasterDialog();
                    _createTextBox();
                    _createNumPad();
                    _createMinMaxLabel();
                }
                else
                {
                    _createTextBox();
                    _createMinMaxLabel();
                    _createNumPad();
                    _setupMasterDialog();
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHelp.GenerateException(this, "_Init", ex);
            }		
		}

		/// <summary>
		/// The text box starts with 0 in analog format. It is added to the panel only in master
		/// mode; in compact mode it is never shown and serves only as the default keypad target.
		/// </summary>
		private void _createTextBox() 
		{
            try
            {

                _textbox = new TextBox();
                _textbox.Font = TpsFont.Font13b;
                _textbox.Size = new Size(150, 32);
                _textbox.TextAlign = HorizontalAlignment.Right;
                _textbox.Location = new Point(128, 10);
                _textbox.Text = _value.ToString(IOSettings.AnalogFormat, CultureInfo.InvariantCulture);
                if (_mode == Modes.MasterDialogMode)
                {
                    MainPanel.Controls.Add(_textbox);
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHelp.GenerateException(this, "_createTextBox", ex);
            }	
		}

		/// <summary>
		/// Sign entry is on by default. Master mode anchors the keypad to the panel's bottom-right
		/// corner and sets the text box one pixel above the keypad's top. Example: a 640-wide panel
		/// and a 300-wide keypad give X = 640 - 300 - 10 = 330. Compact mode puts the keypad at the
		/// top-left margin.
		/// </summary>
		private void _createNumPad() 
		{
            try
            {
                _numpad = new NumPad();
                _numpad.EnableSign = true;
                if (_mode == Modes.MasterDialogMode)
                {
                    _numpad.Location = new Point(MainPanel.Width - _numpad.Width - _horizontalIndent,
                        MainPanel.Height - _numpad.Height - _verticalIndent);
                    _numpad.Target = _textbox;	
                    MainPanel.Controls.Add(_numpad);
                    _textbox.Top = _numpad.Top - 1;
                }
                else
                {
                    _numpad.Location = new Point(_horizontalIndent, _verticalIndent);
                    MainPanel.Controls.Add(_numpad);
                    _numpad.Target = _textbox;
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHelp.GenerateException(this, "_createNumPad", ex);
            }	

		}

		/// <summary>
		/// Placed at the bottom-left margin; compact mode later moves it up above the button row.
		/// </summary>
		private void _createMinMaxLabel() 
		{
            try
            {

                _minMaxLabel = new TpsCtrlMinMaxLabel();
                _minMaxLabel.Location = new Point(_horizontalIndent, MainPanel.Height - _minMaxLabel.Height - _verticalIndent);
                _minMaxLabel.BackColor = MainPanel.BackColor;
                MainPanel.Controls.Add(_minMaxLabel);
            }
            catch (System.Exception ex)
            {
                ExceptionHelp.GenerateException(this, "_createMinMaxLabel", ex);
            }			
		}

		/// <summary>
		/// Master mode turns on the base dialog's action and cancel items and hides any compact
		/// buttons. Compact mode sizes the form around the keypad, builds OK and Cancel once, and
		/// lays them along the bottom edge.
		/// </summary>
		private void _setupMasterDialog()
		{
            try
            {
                if (_mode == Modes.MasterDialogMode)
                {
                    CancelItemEnabled = true;
                    ActionItemEnabled = true;
                    Text = _tpsRM.GetString("VIEWIO_TXT_ATTRCAPTION");
                    LabelItem.Text = "";
                    LabelItemType.Text = "";
                    FormAppearance = true;
                    if (_okBtn != null)
                    {
                        _okBtn.Visible = false;
                    }
                    if (_cancelBtn != null)
                    {
                        _cancelBtn.Visible = false;
                    }
                }
                else
                {
                    // Example: a 200x250 keypad and a 40-high label give a form 220 wide and 250 +
                    // 15 + 40 + 40 = 345 high; the panel is then 3 pixels smaller each way.
                    this.Size = new Size(_numpad.Width + (2 * _horizontalIndent),
                        _numpad.Height + (3 * _verticalIndent) + _minMaxLabel.Height + 40);
                    MainPanel.Size = new Size(this.Width - 3, this.Height - 3);
                    MainPanel.Location = new Point(0, 0);
                    // The null checks stop a repeated call from adding duplicate buttons or click
                    // handlers.
                    if (_okBtn == null)
                    {
                        _okBtn = new Button();
                        _okBtn.Font = TpsFont.Font13;
                        _okBtn.Size = new Size(80, 30);
                        _okBtn.Location = new Point(_horizontalIndent, this.Height - _verticalIndent - _okBtn.Height);
                        _okBtn.Text = _tpsRM.GetString("COMMON_TXT_OK");
                        _okBtn.Click += new EventHandler(onButtonClick);
                        MainPanel.Controls.Add(_okBtn);
                    }

                    if (_cancelBtn == null)
                    {
                        _cancelBtn = new Button();
                        _cancelBtn.Font = TpsFont.Font13;
                        _cancelBtn.Size = new Size(100, 30);
                        // Right-aligned: on a 220-wide form, X = 220 - 10 - 100 = 110.
                        _cancelBtn.Location = new Point(this.Width - _horizontalIndent - _cancelBtn.Width, this.Height - _verticalIndent - _cancelBtn.Height);
                        _cancelBtn.Text = _tpsRM.GetString("COMMON_TXT_CANCEL");
                        _cancelBtn.Click += new EventHandler(onButtonClick);
                        MainPanel.Controls.Add(_cancelBtn);
                    }
                    MainPanel.BringToFront();
                    ControlBorderStyle = BorderStyle.FixedSingle;
                    // Lifted above the button row by subtracting the label height, two indents and
                    // the button height from the panel height.
                    _minMaxLabel.Location = new Point(_horizontalIndent,
                        MainPanel.Height - _minMaxLabel.Height - 2 * _verticalIndent - _okBtn.Height);
                    _okBtn.Visible = true;
                    _cancelBtn.Visible = true;
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHelp.GenerateException(this, "_setupMasterDialog", ex);
            }		
		}

		/// <summary>
		/// Handles both compact buttons. With validation on, an out-of-range entry sets
		/// DialogResult to Cancel and then throws. The catch shows the message and skips CloseMe,
		/// so the dialog stays open for another try.
		/// </summary>
		private void onButtonClick(object sender, System.EventArgs e)
		{
            try
            {
                if (sender.Equals(_okBtn))
                {
                    if (_validateInput)
                    {
                        double numEntered;
                        // Empty text counts as 0, so with limits 5..10 an empty entry is rejected.
                        if (_numpad.Target.Text != string.Empty)
                        {
                            numEntered = double.Parse(_numpad.Target.Text, NumberStyles.Float, CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            numEntered = 0;
                        }
                        if ((numEntered < _minMaxLabel.MinValue) || (numEntered > _minMaxLabel.MaxValue))
                        {
                            this.DialogResult = DialogResult.Cancel;
                            throw new Exception(_tpsRM.GetString("VIEWIO_TXT_NUMPADOUTRANGEMSG"));
                        }
                        else
                        {
                            _value = numEntered;
                            this.DialogResult = DialogResult.OK;
                        }
                    }
                    else
                    {
                        this.DialogResult = DialogResult.OK;
                    }
                }
                else
                {
                    this.DialogResult = DialogResult.Cancel;
                }

                // Reached only when nothing threw, so validation stays armed after a rejected
                // entry.
                ValidateInput = false;
                this.CloseMe();
            }
            catch (Exception ex)
            {
                // The box is parented to this.Parent, and its callback reselects the text once it
                // closes.
                GTPUMessageBox.Show(this.Parent, _onEnteredValueNotValidDelegate,
                    ex.Message, _tpsRM.GetString("VIEWIO_TXT_NUMPADOUTRANGETITLE"), MessageBoxIcon.Error, MessageBoxButtons.OK);
            }
		}
		#endregion

		#region Overridden methods
		/// <summary>
		/// This hides rather than overrides the base method, so the select-and-focus step runs only
		/// when ShowMe is called through this type. It selects the whole current text and gives the
		/// text box focus.
		/// </summary>
		public new void ShowMe(Control newParent) 
		{
            try
            {
                 base.ShowMe(newParent);
                _textbox.SelectAll();
                _textbox.Focus();
            }
            catch (System.Exception ex)
            {
                ExceptionHelp.GenerateException(this, "ShowMe", ex);
            }		
		}
		#endregion

        #region EventHandling
		/// <summary>
		/// Raised only from _onTextChanged after non-empty text parses; confirmation does not raise
		/// it.
		/// </summary>
		public event EventHandler ValueChanged;

		/// <summary>
		/// Empty text is ignored and keeps the previous _value. Text that fails to parse, such as a
		/// lone "-", goes to the handler and also leaves _value unchanged.
		/// </summary>
		private void _onTextChanged(object sender, EventArgs e)
		{
            try
            {
                if (_numpad.Target.Text != string.Empty)
                {
                    // NumberStyles.Float allows a leading sign, a decimal point and an exponent
                    // but no thousands separators, so "1.5e2" gives 150.
                    _value = double.Parse(_numpad.Target.Text, NumberStyles.Float, _nfiUS);
                    if (this.ValueChanged != null)
                    {
                        this.ValueChanged(this, new EventArgs());
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelp.HandleException(this, "_onTextChanged", ex);
            }
		}

        /// <summary>
        /// Runs after the error box closes; it reselects the internal text box's content so the
        /// rejected entry can be typed over.
        /// </summary>
        private void _onEnteredValueNotValid(object sender, MessageBoxEventArgs e)
        {
            try
            {
                _textbox.SelectAll();
                _textbox.Focus();
            }
            catch (Exception ex)
            {
                ExceptionHelp.HandleException(this, "_onEnteredValueNotValid", ex);
            }
        }
        #endregion

		#region Protected members
		/// <summary>
		/// Confirmation path for master mode. Without validation it always stores the parsed entry
		/// in _value; with validation it stores the entry only when it is within the limits. If
		/// anything throws, including a parse error, base.ActionItem_Click is skipped and the error
		/// box is shown instead. Example: with limits 0..10, an entry of 12 shows the error and
		/// leaves _value unchanged.
		/// </summary>
		protected override void ActionItem_Click(object sender, System.EventArgs e)
		{
            try
            {
                double numEntered;
                if (_numpad.Target.Text != string.Empty)
                {
                    numEntered = double.Parse(_numpad.Target.Text, NumberStyles.Float, CultureInfo.InvariantCulture);
                }
                else
                {
                    numEntered = 0;
                }
                if (_validateInput)
                {
                    if ((numEntered < _minMaxLabel.MinValue) || (numEntered > _minMaxLabel.MaxValue))
                    {
                        throw new Exception(_tpsRM.GetString("VIEWIO_TXT_NUMPADOUTRANGEMSG"));
                    }
                    else
                    {
                        _value = numEntered;
                    }
                }
                else
                {
                    _value = numEntered;
                }
                base.ActionItem_Click(sender, e);
            }
            catch (Exception ex)
            {
                GTPUMessageBox.Show(this, _onEnteredValueNotValidDelegate,
                    ex.Message, _tpsRM.GetString("VIEWIO_TXT_NUMPADOUTRANGETITLE"), MessageBoxIcon.Error, MessageBoxButtons.OK);
            }
		}

		protected override void Dispose(bool disposing) 
		{
            try
            {
                // The IsDisposed guard keeps a second call from disposing again.
                if (!IsDisposed)
                {
                    if (disposing)
                    {
                        // Each owned control and the border brush is disposed and its field nulled
                        // before the base dispose runs.
                        if (_brush != null)
                        {
                            _brush.Dispose();
                        }
                        _brush = null;
                        if (_okBtn != null)
                        {
                            _okBtn.Dispose();
                        }
                        _okBtn = null;
                        if (_cancelBtn != null)
                        {
                            _cancelBtn.Dispose();
                        }
                        _cancelBtn = null;
                        if (_textbox != null)
                        {
                            _textbox.Dispose();
                        }
                        _textbox = null;
                        if (_numpad != null)
                        {
                            _numpad.Target.TextChanged -= new EventHandler(_onTextChanged);
                            _numpad.Dispose();
                        }
                        _numpad = null;
                        if (_minMaxLabel != null)
                        {
                            _minMaxLabel.Dispose();
                        }
                        _minMaxLabel = null;
                    }
                    base.Dispose(disposing);
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHelp.GenerateException(this, "Dispose", ex);
            }	
		}

		/// <summary>
		/// Draws a one-pixel frame along all four edges with _brush, then lets the base paint.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e) 
		{
            try
            {
                //Top Line
                e.Graphics.FillRectangle(_brush, 0, 0, this.Width, 1);
                //Right Line
                e.Graphics.FillRectangle(_brush, this.Width - 1, 0, 1, this.Height);
                //Bottom Line
                e.Graphics.FillRectangle(_brush, 0, this.Height - 1, this.Width, 1);
                //Left Line
                e.Graphics.FillRectangle(_brush, 0, 0, 1, this.Height);

                base.OnPaint(e);
            }
            catch (System.Exception ex)
            {
                ExceptionHelp.HandleException(this, "OnPaint", ex);
            }	
		}
		#endregion

		/// <summary>
		/// Used only in master mode: a fixed 640x390 form at the origin, set before _Init lays out
		/// the panel contents.
		/// </summary>
		private void InitializeComponent()
		{
			this.Size = new System.Drawing.Size(640,390);
			this.Location = new System.Drawing.Point(0,0);
		}
	}
}
