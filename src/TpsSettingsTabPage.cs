/*
 * Provides the Settings tab of the I/O filter panel, where the operator views and edits the item
 * limit above which filtering is used. The constructor loads the stored limit into a hidden text
 * box, stores 100 if no limit exists, and shows the value in an info label. The Change button
 * switches between two modes: a read mode with the info text plus Filter and Reset, and an edit
 * mode with the text box, the range labels and a numeric pad that types into the box. While
 * editing, TextChanged colours the text red when it falls outside 0 to 2048, and Done saves only
 * black text. UseInteligence reads the same text box to decide whether a list is long enough to
 * filter.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing;

using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Settings;
using Button = System.Windows.Forms.Button;

namespace DRAVEVIO.Robotics.Tps.Controls
{
    /// <summary>
    /// Class for Settings part tab page.
    /// This class 
    ///     1. construct the settings part.
    ///     2. provides the handler for NumPad related events(text box). 
    ///     3. provides the custom handlers for 'reset' and 'filter' events.  
    ///     4. provides the user interface used to update/save the settings value
    /// </summary>
    internal class TpsSettingsTabPage : DRAVEVIO.Robotics.Tps.Windows.Forms.TabPage
    {
        #region constants
        /// <summary>
        /// Inclusive limits, checked in OnTbNOfItems_TextChanged and shown on the range labels.
        /// </summary>
        private const int MINVAL = 0;
        private const int MAXVAL = 2048;
        /// <summary>
        /// Written and stored when the settings hold no limit yet.
        /// </summary>
        private const int DEFAULT_VALUE = 100;
        
        private Label _lblInfo;
        private Label _lblMaxVal;
        private Label _lblMinVal;
        private Button _btnFilter;
        private Button _btnReset;
        private Button _btnChange;
        /// <summary>
        /// Holds the limit as text; its ForeColor doubles as the validity flag that Done reads.
        /// </summary>
        private TextBox _tbNOfItems;
        private NumPad _numPad;
        #endregion
        private TpsResourceManager _tpsRM;
        /// <summary>
        /// Source and store of the limit: read once in the constructor and written on every
        /// accepted change.
        /// </summary>
        private FPIOFilterSettings _fpSysSettings;
        /// <summary>
        /// TpsSettingsTabPage constructor.
        /// 1. Instantiate Tps Resource manager
        /// 2. Instantiate Fast Path I/O filter settings
        /// 3. Call InitializeComponent 
        /// 4. construct info text using resource manager
        /// </summary>
        public TpsSettingsTabPage()
            : base()
        {
            try
            {
                // Both are created before InitializeComponent, which reads resource strings for
                // the labels and buttons.
                _tpsRM = new TpsResourceManager();
                _fpSysSettings = new FPIOFilterSettings();

                InitializeComponent();
                // Runs after InitializeComponent because it writes the text box, whose TextChanged
                // handler then sets the colour for the loaded value.
                _initTextBox();
                // Built last so the info text shows the loaded limit instead of the text box's
                // initial 2048.
                _lblInfo.Text = _getSettingsMainText();
            }
            catch (GeneralException ex)
            {
                ExceptionHelp.ReThrowException(this, "TpsSettingsTabPage", ex);
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "TpsSettingsTabPage", ex);
            }
        }

        /// <summary>
        /// Dispose method
        /// </summary>
        /// <param name="disposing">flag for managed code and unmanaged code</param>
        protected override void Dispose(bool disposing)
        {
            try
            {
                // Guards against a second dispose, since the fields below are set to null.
                if (IsDisposed)
                {
                    return;
                }
                if (disposing)
                {
                    if (_lblInfo != null)
                    {
                        _lblInfo.Dispose();
                        _lblInfo = null;
                    }
                    if (_lblMaxVal != null)
                    {
                        _lblMaxVal.Dispose();
                        _lblMaxVal = null;
                    }
                    if (_lblMinVal != null)
                    {
                        _lblMinVal.Dispose();
                        _lblMinVal = null;
                    }
                    if (_btnFilter != null)
                    {
                        _btnFilter.Dispose();
                        _btnFilter = null;
                    }
                    if (_btnReset != null)
                    {
                        _btnReset.Dispose();
                        _btnReset = null;
                    }
                    if (_btnChange != null)
                    {
                        _btnChange.Dispose();
                        _btnChange = null;
                    }
                    if (_tbNOfItems != null)
                    {
                        _tbNOfItems.Dispose();
                        _tbNOfItems = null;
                    }
                    if (_numPad != null)
                    {
                        _numPad.Dispose();
                        _numPad = null;
                    }
                }

                // Called after the child controls so the base class tears down only what is left.
                base.Dispose(disposing);
            }
            catch (GeneralException ex)
            {
                ExceptionHelp.ReThrowException(this, "Dispose", ex);
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "Dispose", ex);
            }
        }

        /// <summary>
        /// Handler for filter event raised from settings part tab page
        /// </summary>
        public event EventHandler FilterClick
        {
            add
            {
                // Handlers go straight onto the button, so subscribers see _btnFilter as the
                // sender; the button must already exist, which the constructor ensures.
                _btnFilter.Click += value;
            }
            remove
            {
                _btnFilter.Click -= value;
            }
        }

        /// <summary>
        /// handler for reset event raised from settings part tab page
        /// </summary>
        public event EventHandler ResetClick
        {
            add
            {
                // Same forwarding as FilterClick, onto the Reset button.
                _btnReset.Click += value;
            }
            remove
            {
                _btnReset.Click -= value;
            }
        }

        #region InitializeComponent
        /// <summary>
        /// Instantiate all UI control related to settings part
        /// </summary>
        private void InitializeComponent()
        {
            try
            {
                _lblInfo = new Label();
                _lblMaxVal = new Label();
                _lblMinVal = new Label();
                _btnChange = new Button();
                _tbNOfItems = new TextBox();
                _numPad = new NumPad();

                //--------------- text box tb_NOfItems
                _tbNOfItems.Size = new Size(120, 24);
                _tbNOfItems.Location = new Point(20, 50);

                _tbNOfItems.Font = TpsFont.Font12;
                _tbNOfItems.ForeColor = Color.Black;
                _tbNOfItems.Text = MAXVAL.ToString();

                _tbNOfItems.Hide();
                _tbNOfItems.TextChanged += new EventHandler(OnTbNOfItems_TextChanged);

                //------- lbl_MaxVal
                _lblMaxVal.Location = new Point(_tbNOfItems.Left, _tbNOfItems.Bottom + 10);
                _lblMaxVal.Size = new Size(150, 20);

                _lblMaxVal.Font = TpsFont.Font10;

                _lblMaxVal.Text = string.Format(_tpsRM.GetString("VIEWIO_TXT_FLTPNL_MAXVAL"), MAXVAL);
                _lblMaxVal.Hide();

                //------- lbl_MinVal
                _lblMinVal.Location = new Point(_lblMaxVal.Left, _lblMaxVal.Bottom + 10);
                _lblMinVal.Size = new Size(150, 20);

                _lblMinVal.Font = TpsFont.Font10;

                _lblMinVal.Text = string.Format(_tpsRM.GetString("VIEWIO_TXT_FLTPNL_MINVAL"), MINVAL);
                _lblMinVal.Hide();

                //------- lbl_info
                _lblInfo.Size = new Size(293, 107);
                _lblInfo.Location = new Point(80, 30);

                _lblInfo.Font = TpsFont.Font12;

                _lblInfo.Text = string.Empty;
                //.........................
                _btnChange.Size = new Size(102, 40);
                _btnChange.Location = new Point(271, 147);

                _btnChange.Font = TpsFont.Font12b;

                _btnChange.Text = _tpsRM.GetString("VIEWIO_TXT_FLTPNL_BTNCHANGE");

                _btnChange.Click += new EventHandler(OnBtnChange_Click);
                //........................
                _numPad.Location = new Point((this.Width - _numPad.Width - 1), 20);

                _numPad.EnablePoint = false;
                _numPad.EnableSign = false;
                _numPad.ExponentFormatButton = false;

                // Sets the controls target to the signal value text box
                _numPad.Target = _tbNOfItems;
                _numPad.Hide();

                // buttons
                _btnFilter = new Button();
                _btnFilter.Size = new Size(102, 40);
                _btnFilter.Location = new Point(271, 207);
                _btnFilter.Font = TpsFont.Font12b;
                _btnFilter.Text = _tpsRM.GetString("FILTPNL_TXT_FILTER");

                _btnReset = new Button();
                _btnReset.Size = new Size(102, 40);
                _btnReset.Location = new Point(80, 207);
                _btnReset.Font = TpsFont.Font12b;
                _btnReset.Text = _tpsRM.GetString("FILTPNL_TXT_RESET");

                //............ add currolls to panel
                this.Controls.Add(_btnFilter);
                this.Controls.Add(_btnReset);
                this.Controls.Add(_lblInfo);
                this.Controls.Add(_tbNOfItems);
                this.Controls.Add(_lblMaxVal);
                this.Controls.Add(_lblMinVal);
                this.Controls.Add(_btnChange);
                this.Controls.Add(_numPad);
            }
            catch (GeneralException ex)
            {
                ExceptionHelp.ReThrowException(this, "InitializeComponent", ex);
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "InitializeComponent", ex);
            }
        }
        #endregion

        #region private methods
        /// <summary>
        /// Construct the infotext
        /// </summary>
        /// <returns></returns>
        private string _getSettingsMainText()
        {
            string strText = string.Empty;
            try
            {
                // The resource text gets the current text box value as its first format argument.
                strText = string.Format(_tpsRM.GetString("VIEWIO_TXT_FLTPNL_SETTINGSMAIN"), _tbNOfItems.Text);
            }
            catch (GeneralException ex)
            {
                ExceptionHelp.ReThrowException(this, "_getSettingsMainText", ex);
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "_getSettingsMainText", ex);
            }

            return strText;
        }

        /// <summary>
        /// update the filter limit value in the settings.xml and saves.
        /// Also sent events to update changes in controller
        /// </summary>
        private void _storeFilterLimit()
        {
            try
            {
                // The text is passed as typed; on the Done path only values the range check
                // coloured black reach here.
                _fpSysSettings.SetAndStoreFilterLimit(_tbNOfItems.Text);
            }
            catch (GeneralException ex)
            {
                ExceptionHelp.ReThrowException(this, "_storeFilterLimit", ex);
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "_storeFilterLimit", ex);
            }
        }

        /// <summary>
        /// Read from settings and set FilterLimit if not available to some default value
        /// </summary>
        private void _initTextBox()
        {
            try
            {
                string fValue = _fpSysSettings.FilterLimit;
                // Null and empty both count as no stored limit.
                if (fValue != null && !fValue.Equals(string.Empty))
                {
                    _tbNOfItems.Text = fValue;
                }
                else
                {
                    _tbNOfItems.Text = DEFAULT_VALUE.ToString();
                    // Stored at once so the next load finds the default instead of taking this
                    // branch again.
                    _storeFilterLimit();
                }

            }
            catch (GeneralException ex)
            {
                ExceptionHelp.ReThrowException(this, "_initTextBox", ex);
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "_initTextBox", ex);
            }
        }

        #endregion


        #region public methods

        /// <summary>
        /// Check if the number of signals or groups is greater than the current filter limit
        /// </summary>
        /// <param name="signals"></param>
        /// <returns></returns>
        public bool UseInteligence(int signals)
        {
            try
            {
                // Non-numeric text throws here and falls through to the handler.
                int filterLimit = Convert.ToInt32(_tbNOfItems.Text);
                // The test is strictly greater: with a limit of 100, 100 signals give false and
                // 101 give true.
                if (filterLimit < signals)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "UseInteligence", ex);
            }

            // Reached only when the conversion throws and the exception handler returns.
            return false;
        }
        #endregion

        #region "Events handler"
        /// <summary>
        /// Change the label and textbox depending on who much of the
        /// labels is displayed at the moment
        /// </summary>
        private void OnBtnChange_Click(object sender, EventArgs e)
        {
            // Saved so the finally block can restore it whatever happens.
            Cursor originalCurs = Cursor.Current;

            try
            {
                Cursor.Current = Cursors.WaitCursor;

                // The numpad's visibility tells the mode. Visible means the page is editing, so
                // this press is Done.
                if (_numPad.Visible)
                {
                    //Handle empty string
                    if (_tbNOfItems.Text == string.Empty)
                    {
                        // An empty box becomes "0", which TextChanged then colours black, so an
                        // empty entry is saved as 0.
                        _tbNOfItems.Text = MINVAL.ToString();
                    }

                    // Check that the numpad is displayed and that the content of the
                    // textbox is correct. If so update the labels with new values and hide
                    // the textbox and the numpad.
                    if (_tbNOfItems.ForeColor == Color.Black)
                    {
                        // Only in-range text leaves edit mode; red text keeps the editor open and
                        // nothing is stored.
                        _lblInfo.Show();
                        // Refreshed before saving so the label already shows the accepted value.
                        _lblInfo.Text = _getSettingsMainText();

                        // Save the settings to file.
                        _storeFilterLimit();

                        _tbNOfItems.Hide();
                        _lblMaxVal.Hide();
                        _lblMinVal.Hide();
                        _btnChange.Text = _tpsRM.GetString("VIEWIO_TXT_FLTPNL_BTNCHANGE");
                        // Moves the Change button back to its read-mode slot above Filter.
                        _btnChange.Location = new Point(271, 147);
                        _numPad.Hide();

                        // The Contains checks keep a repeated Done from adding the buttons twice.
                        if (!this.Controls.Contains(_btnFilter))
                        {
                            this.Controls.Add(_btnFilter);
                        }
                        if (!this.Controls.Contains(_btnReset))
                        {
                            this.Controls.Add(_btnReset);
                        }
                    }
                }
                else
                {
                    // Filter and Reset are taken off the page while editing; the Change button
                    // moves into their bottom row.
                    if (this.Controls.Contains(_btnFilter))
                    {
                        this.Controls.Remove(_btnFilter);
                    }
                    if (this.Controls.Contains(_btnReset))
                    {
                        this.Controls.Remove(_btnReset);
                    }

                    //Get sel text
                    _lblInfo.Hide();
                    _tbNOfItems.Show();

                    _tbNOfItems.SelectAll();

                    _lblMaxVal.Show();
                    _lblMinVal.Show();
                    _btnChange.Text = _tpsRM.GetString("VIEWIO_TXT_FLTPNL_BTNDONE");
                    // Takes the position Filter held in read mode.
                    _btnChange.Location = new Point(271, 207);
                    // Placed 20 pixels in from the right edge, against 1 pixel at construction.
                    _numPad.Location = new Point(Width - _numPad.Width - 20, 20);
                    _numPad.Show();
                }
            }
            catch (Exception ex)
            {
                ExceptionHelp.HandleException(this, "OnBtnChange_Click", ex);
            }
            finally
            {
                // Restores the cursor even when the handler failed.
                Cursor.Current = originalCurs;
            }
        }

        /// <summary>
        /// performs limit check in the textbox if it holds
        /// any values between the CONST MINVAL AND MAXVAL
        /// if not changes the color to RED
        /// </summary>
        private void OnTbNOfItems_TextChanged(object sender, EventArgs e)
        {
            try
            {
                // An empty box keeps its previous colour; the Done path replaces it with 0.
                if (_tbNOfItems.Text != string.Empty)
                {
                    // Non-numeric or oversized text throws here and the colour stays as it was.
                    // For example, "2049" turns red, while "2048" and "0" are black.
                    int i = Convert.ToInt32(_tbNOfItems.Text);
                    if ((i < MINVAL) || (i > MAXVAL))
                        _tbNOfItems.ForeColor = Color.Red;
                    else
                        _tbNOfItems.ForeColor = Color.Black;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelp.HandleException(this, "OnTbNOfItems_TextChanged", ex);
            }
        }
        #endregion
    }
}
