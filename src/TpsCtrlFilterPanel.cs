/*
 * The generic filter panel that TpsCtrlIOFilterPanel extends: a panel holding a tab control whose
 * first page, the name tab, holds the name filter. FilterString reads and writes that tab's text,
 * SetTabPage brings a page to the front by its number (1 is the name tab) and OnReset_Click, which
 * the name tab's Reset button calls, clears the name filter.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using DRAVEVIO.Robotics.Dcl;

namespace DRAVEVIO.Robotics.Tps.Controls
{
    /// <summary>
    /// Filter panel with a name tab.
    /// </summary>
    public class TpsCtrlFilterPanel : Panel
    {
        /// <summary>
        /// Top of the tab pages inside the panel.
        /// </summary>
        public const int START_Y = 30;

        protected TabControl _tabCtrl;
        protected TpsABCTabPage _tbABC;
        /// <summary>
        /// Whether a subclass offers a view tab; this panel has none.
        /// </summary>
        protected bool _EnableViewTab;

        /// <summary>
        /// Constructor
        /// </summary>
        public TpsCtrlFilterPanel()
        {
            try
            {
                Size = new Size(400, 300);
                BorderStyle = BorderStyle.FixedSingle;

                _tabCtrl = new TabControl();
                _tabCtrl.Location = new Point(0, 0);
                _tabCtrl.Size = new Size(Width - 2, Height - 2);

                _tbABC = new TpsABCTabPage();
                _tbABC.Size = _tabCtrl.Size;
                _tbABC.Location = new Point(0, START_Y);
                _tbABC._resetBtn.Click += new EventHandler(OnReset_Click);
                _tabCtrl.TabPages.Add(_tbABC);

                Controls.Add(_tabCtrl);
            }
            catch (GeneralException ex)
            {
                ExceptionHelp.ReThrowException(this, "TpsCtrlFilterPanel", ex);
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "TpsCtrlFilterPanel", ex);
            }
        }

        /// <summary>
        /// The name filter, as typed on the name tab.
        /// </summary>
        public string FilterString
        {
            get { return _tbABC.TargetText; }
            set { _tbABC.TargetText = value; }
        }

        /// <summary>
        /// Shows the tab page with the given number, counted from 1.
        /// </summary>
        public void SetTabPage(int page)
        {
            try
            {
                _tabCtrl.SelectedIndex = page - 1;
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "SetTabPage", ex);
            }
        }

        /// <summary>
        /// Clears the name filter.
        /// </summary>
        protected virtual void OnReset_Click(object sender, EventArgs e)
        {
            try
            {
                _tbABC.ResetFilter();
            }
            catch (Exception ex)
            {
                ExceptionHelp.HandleException(this, "OnReset_Click", ex);
            }
        }
    }

    /// <summary>
    /// The name tab of the filter panel: a label, the filter text and the Filter and Reset buttons.
    /// </summary>
    public class TpsABCTabPage : DRAVEVIO.Robotics.Tps.Windows.Forms.TabPage
    {
        protected Label _lblFilter;
        protected TextBox _tbFilter;
        protected internal Button _resetBtn;
        private Button _filterBtn;

        /// <summary>
        /// Constructor
        /// </summary>
        public TpsABCTabPage()
            : base()
        {
            try
            {
                DRAVEVIO.Robotics.Tps.Resources.TpsResourceManager tpsRM = new DRAVEVIO.Robotics.Tps.Resources.TpsResourceManager();

                _lblFilter = new Label();
                _lblFilter.Location = new Point(20, 30);
                _lblFilter.Size = new Size(200, 20);
                _lblFilter.Text = tpsRM.GetString("VIEWIO_TXT_FLTPNL_NAME");

                _tbFilter = new TextBox();
                _tbFilter.Location = new Point(20, 55);
                _tbFilter.Size = new Size(250, 24);

                _filterBtn = new Button();
                _filterBtn.Size = new Size(102, 40);
                _filterBtn.Location = new Point(271, 207);
                _filterBtn.Text = tpsRM.GetString("FILTPNL_TXT_FILTER");

                _resetBtn = new Button();
                _resetBtn.Size = new Size(102, 40);
                _resetBtn.Location = new Point(80, 207);
                _resetBtn.Text = tpsRM.GetString("FILTPNL_TXT_RESET");

                Controls.Add(_lblFilter);
                Controls.Add(_tbFilter);
                Controls.Add(_filterBtn);
                Controls.Add(_resetBtn);
            }
            catch (GeneralException ex)
            {
                ExceptionHelp.ReThrowException(this, "TpsABCTabPage", ex);
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "TpsABCTabPage", ex);
            }
        }

        /// <summary>
        /// Raised by the Filter button.
        /// </summary>
        public event EventHandler FilterClick
        {
            add { _filterBtn.Click += value; }
            remove { _filterBtn.Click -= value; }
        }

        /// <summary>
        /// The filter text.
        /// </summary>
        public string TargetText
        {
            get { return _tbFilter.Text; }
            set { _tbFilter.Text = value; }
        }

        /// <summary>
        /// Clears the filter text.
        /// </summary>
        public void ResetFilter()
        {
            _tbFilter.Text = string.Empty;
        }
    }
}
