/*
 * Extends the generic filter panel with two extra tabs for I/O lists: a Category tab built on the
 * name-filter tab, and the Settings tab that holds the filter limit. InitializeComponent creates
 * both tabs, sizes them to the panel's tab control, wires their Reset buttons to OnReset_Click and
 * relabels the first tab. FilterButtonClick fans one subscription out to the Filter buttons of all
 * three tabs, so a caller handles filtering in one place. The filter string properties are plain
 * holders that store and return what the caller sets, and nothing in this class reads them.
 * UseInteligence passes through to the Settings tab.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Tps.Controls;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Tps.Settings;
using Button = System.Windows.Forms.Button;

namespace DRAVEVIO.Robotics.Tps.Controls
{
    /// <summary>
    /// Summary description for TpsCtrlIOFilterPanel.
    /// </summary>
    public class TpsCtrlIOFilterPanel : TpsCtrlFilterPanel
    {

        #region private members
        #region private controls
        /// <summary>
        /// Created in InitializeComponent, disposed in Dispose and null afterwards.
        /// </summary>
        TpsSettingsTabPage _tbSettings;
        TpsCategoryTabPage _tbCategory;
        #endregion
        #region private variables
        /// <summary>
        /// These filter fields all start empty and change only through their properties.
        /// </summary>
        private string _ioSignalFilter = string.Empty;
        private string _ioUnitFilter = string.Empty;
        private string _ioBusFilter = string.Empty;
        private string _ioAliasIOFilter = string.Empty;

        private string _ioDigInFilter = string.Empty;
        private string _ioDigOutFilter = string.Empty;
        private string _ioAnaloginFilter = string.Empty;
        private string _ioAnalogOutFilter = string.Empty;
        private string _ioGrpInFilter = string.Empty;
        private string _ioGrpOutFilter = string.Empty;
        private string _ioCommonFilter = string.Empty;
        private string _ioSafetySigFilter = string.Empty;

        private string _ioSimulatedIOFilter = string.Empty;
        #endregion
        #region private resources
        private TpsResourceManager _tpsRM;
        #endregion
        #endregion

        /// <summary>
        /// Method to get and set the Category tab checkbox state
        /// </summary>
        public string CategoryString
        {
            // Forwards to the Category tab's TargetText, so reads and writes act on that tab
            // directly and no copy is kept here.
            get { return _tbCategory.TargetText; }
            set { _tbCategory.TargetText = value; }
        }
        /// <summary>
        ///  Method to get and set the Category tab enable state
        /// </summary>
        public bool EnableCategoryTab
        {
            // Setting false disables the Category tab page and, with it, its child controls.
            get { return _tbCategory.Enabled; }
            set { _tbCategory.Enabled = value; }
        }

        #region public member variables
        /// <summary>
        /// IO Signal filter
        /// </summary>
        public string IOSignalFilterString
        {
            // Stored and returned as is; no filtering is done in this class.
            get { return _ioSignalFilter; }
            set { _ioSignalFilter = value; }
        }
        /// <summary>
        /// IO Unit filter
        /// </summary>
        public string IOUnitFilterString
        {
            get { return _ioUnitFilter; }
            set { _ioUnitFilter = value; }
        }
        /// <summary>
        /// IO Bus filter
        /// </summary>
        public string IOBusFilterString
        {
            get { return _ioBusFilter; }
            set { _ioBusFilter = value; }
        }
        /// <summary>
        /// Digital input filter
        /// </summary>
        public string DigInFilterString
        {
            get { return _ioDigInFilter; }
            set { _ioDigInFilter = value; }
        }
        /// <summary>
        /// Digital output filter
        /// </summary>
        public string DigOutFilterString
        {
            get { return _ioDigOutFilter; }
            set { _ioDigOutFilter = value; }
        }
        /// <summary>
        /// Analog input filter
        /// </summary>
        public string AnalogInFilterString
        {
            get { return _ioAnaloginFilter; }
            set { _ioAnaloginFilter = value; }
        }
        /// <summary>
        /// Analog output filter
        /// </summary>
        public string AnalogOutFilterString
        {
            get { return _ioAnalogOutFilter; }
            set { _ioAnalogOutFilter = value; }
        }
        /// <summary>
        /// Group input filter
        /// </summary>
        public string GrpInFilterString
        {
            get { return _ioGrpInFilter; }
            set { _ioGrpInFilter = value; }
        }
        /// <summary>
        /// Group output filter
        /// </summary>
        public string GrpOutFilterString
        {
            get { return _ioGrpOutFilter; }
            set { _ioGrpOutFilter = value; }
        }
        /// <summary>
        /// most common filter
        /// </summary>
        public string MostCommonFilterString
        {
            get { return _ioCommonFilter; }
            set { _ioCommonFilter = value; }
        }
        /// <summary>
        /// safety signal filter
        /// </summary>
        public string SafetySigFilterString
        {
            get { return _ioSafetySigFilter; }
            set { _ioSafetySigFilter = value; }
        }

        /// <summary>
        /// Alias IO filter
        /// </summary>
        public string AliasIOFilterString
        {
            get { return _ioAliasIOFilter; }
            set { _ioAliasIOFilter = value; }
        }

        /// <summary>
        /// Simulated IO filter
        /// </summary>
        public string SimulatedIOFilterString
        {
            get { return _ioSimulatedIOFilter; }
            set { _ioSimulatedIOFilter = value; }
        }
        #endregion

        /// <summary>
        ///Register filter button click event all filter button in this control
        ///1. ABC page Filter button click event
        ///2. Category page Filter button click event
        ///3. settings page Filter button click event
        /// </summary>
        public event EventHandler FilterButtonClick
        {
            add
            {
                // One handler is attached to every tab's Filter button. Remove must get the same
                // delegate to detach it from all three.
                _tbABC.FilterClick += value;
                _tbCategory.FilterClick += value;
                _tbSettings.FilterClick += value;
            }
            remove
            {
                _tbABC.FilterClick -= value;
                _tbCategory.FilterClick -= value;
                _tbSettings.FilterClick -= value;
            }
        }


        /// <summary>
        /// Constructor
        /// </summary>
        public TpsCtrlIOFilterPanel()
        {
            try
            {
                // Created before InitializeComponent, which reads the tab titles from it.
                _tpsRM = new TpsResourceManager();
                //InitializeComponent
                InitializeComponent();
            }
            catch (GeneralException ex)
            {
                ExceptionHelp.ReThrowException(this, "TpsCtrlIOFilterPanel", ex);
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "TpsCtrlIOFilterPanel", ex);
            }
        }


        /// <summary>
        /// Dispose method
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                // The child tabs are disposed only on the managed path, and the IsDisposed check
                // keeps a second call from disposing them again.
                if (disposing)
                {
                    if (!IsDisposed)
                    {
                        if (_tbCategory != null)
                        {
                            _tbCategory.Dispose();
                        }
                        // Set to null outside the null check so later code sees no page.
                        _tbCategory = null;

                        if (_tbSettings != null)
                        {
                            _tbSettings.Dispose();
                        }
                        _tbSettings = null;
                    }
                    // Base disposal is called only when disposing is true.
                    base.Dispose(disposing);
                }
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
        /// This overrides the method in TpsCtrlFilterPanel
        /// </summary>
        protected override void OnReset_Click(object sender, EventArgs e)
        {
            Cursor originalCurs = Cursor.Current;
            try
            {
                // The wait cursor covers both resets and is restored in finally.
                Cursor.Current = Cursors.WaitCursor;
                // The Category tab is reset before the base reset runs.
                _tbCategory.ResetFilter();
                base.OnReset_Click(sender, e);
            }
            catch (Exception ex)
            {
                ExceptionHelp.HandleException(this, "OnReset_Click", ex);
            }
            finally
            {
                Cursor.Current = originalCurs;
            }
        }

        /// <summary>
        /// Check if the number of signals or groups is greater than the current filter limit
        /// </summary>
        /// <param name="signals"></param>
        /// <returns></returns>
        public bool UseInteligence(int signals)
        {
            try
            {
                // Returns the Settings tab's answer, which is true only when the count exceeds the
                // stored limit.
                return _tbSettings.UseInteligence(signals);
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "UseInteligence", ex);
            }
            // Reached only when the call threw and the handler returned.
            return false;
        }

        #region InitializeComponent
        /// <summary>
        /// Initialize the components of IO Filter Panel
        /// 1. Create settings part and category part user controls
        /// 2. Assign filter and reset event handlers
        /// 3. Add user controls in the tab control.
        /// </summary>
        private void InitializeComponent()
        {
            try
            {
                _EnableViewTab = false;
                _tbCategory = new TpsCategoryTabPage();
                _tbSettings = new TpsSettingsTabPage();
                //---------------------
                _tbCategory.Size = _tabCtrl.Size;
                _tbCategory.Location = new Point(0, TpsCtrlFilterPanel.START_Y);
                _tbCategory.Text = _tpsRM.GetString("VIEWIO_TXT_FLTPNL_CATEGORY");
                _tbCategory._resetBtn.Click += new EventHandler(OnReset_Click);
                //-----------------------
                _tbSettings.Size = _tabCtrl.Size;
                _tbSettings.Location = new Point(0, TpsCtrlFilterPanel.START_Y);
                _tbSettings.Text = _tpsRM.GetString("VIEWIO_TXT_FLTPNL_SETTINGS");
                _tbSettings.ResetClick += new EventHandler(OnReset_Click);
                //-----------------------
                _tabCtrl.TabPages.Add(_tbCategory);
                _tabCtrl.TabPages.Add(_tbSettings);
                //-----------------------
                _tabCtrl.TabPages[0].Text = _tpsRM.GetString("VIEWIO_TXT_FLTPNL_NAME");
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
        /// <summary>
        /// Class for Category Tab page of IO Filter
        /// Inherited from  "ABC tab page"
        /// Base tap page already have UI for "filter by" and "enter items to filter" the signal list
        /// </summary>
        internal class TpsCategoryTabPage : TpsABCTabPage
        {
            /// <summary>
            /// Declared again in this class and filled from the base button in the constructor, so
            /// the panel can hook its Click in InitializeComponent.
            /// </summary>
            internal Button _resetBtn;
            TpsResourceManager _tpsRM;

            /// <summary>
            /// Constructor
            /// </summary>
            public TpsCategoryTabPage()
                : base()
            {
                _tpsRM = new TpsResourceManager();
                // Copies the base reference, so both names refer to the same button.
                _resetBtn = base._resetBtn;
                // Reuses the base filter label with a category caption.
                _lblFilter.Text = _tpsRM.GetString("VIEWIO_TXT_FLTPNL_CATEGORYCOLON");
            }

            /// <summary>
            /// Dispose method
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                // Base disposal runs only when disposing is true.
                if (disposing)
                {
                    base.Dispose(disposing);
                }
            }
            
        }
    }
}
