/*
 * Lists the signals of one IO unit in the signal view inherited from TpsCtrlIOSignals, with the
 * unit name shown in a label placed inside the page heading. Assigning IODataInfo accepts only
 * unit entries, sets that label and fills the list; the same fill runs again when the layout
 * selection or the filter changes. ShowMe subscribes to signal updates, shows the control, marks
 * it active and hooks the filter panel's button. The Close menu item added in the constructor
 * removes that hook, closes the control and marks it inactive. Activate only renews the
 * subscriptions without showing anything.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using DRAVEVIO.Robotics.Dcl.IOSystem;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Tps.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Controls
{
    /// <summary>
    /// Summary description for TpsCtrlViewIOSignals.
    /// </summary>
    internal class TpsCtrlViewIOUnitSignals : TpsCtrlIOSignals
    {
        IODataInfo _ioDataInfo;
        /// <summary>
        /// True between ShowMe and the Close click; nothing else changes it.
        /// </summary>
        bool _bIsActive;
        /// <summary>
        /// Created in _setupControls, added to this control and handed to the heading, which moves
        /// it beside its title label on each paint.
        /// </summary>
        private TpsLabel _lbTitleName;

        public TpsCtrlViewIOUnitSignals(DRAVEVIO.Robotics.Dcl.IOSystem.IOSystem ioSystemRef):
            base(ioSystemRef)
        {
            try
            {
                // This call is required by the Windows.Forms Designer.
                InitializeComponent();
                // The Close item and the controls are set up after InitializeComponent, using the
                // inherited menu and resource manager.
                _adjustCmdBar();
                _setupControls();
            }catch(Exception ex)
            {
                ExceptionHelp.GenerateException(this, "TpsCtrlViewIOUnitSignals", ex);
            }
        }

        /// <summary>
        /// Gets status of the control.
        /// </summary>
        public bool IsActive{
            get { return _bIsActive;}
        }

        /// <summary>
        /// gets or sets unit for which we would like to see signal list
        /// </summary>
        public DRAVEVIO.Robotics.Dcl.IOSystem.IODataInfo IODataInfo {
            get {return _ioDataInfo;}
            set {
                try {
                    // Any type other than a unit throws. The catch passes it to GenerateException,
                    // leaving the previous unit and list in place.
                    if (value.Type != IODataType.UNIT)
                        throw new Exception();
                    _ioDataInfo = value;
                     _lbTitleName.Text = _ioDataInfo.Name;
                    // The label is shown only for a non-empty name.
                    if (_lbTitleName.Text.Length > 0){
                        _lbTitleName.Visible = true;
                        _lbTitleName.BringToFront();
                    }else
                        _lbTitleName.Visible = false;
                    _updateListView();
                }catch (Exception ex){
                    ExceptionHelp.GenerateException(this, "IODataInfo", ex);
                }
            }
        }

        /// <summary>
        /// Update the list. 
        /// </summary>
        void _updateListView(){
            try{
                // The list is reset before the signals of the current unit are read, filtered by
                // the filter and category strings stored from the filter panel.
                ResetSignalView(_listView, true);
                IODataInfoCollection unitSignals = _dclIO.GetSignals(_ioDataInfo, IOFilterType.ExcludeDeviceNetParams,
                                                    GetFilterString(), GetCategoryString(), true);
                HideShowLayoutcomboBox(true);
                // Index 0 of the layout box selects the simple layout.
                bool bSimpleLayout = _cbLayout.SelectedIndex == 0;
                ShowSignals(unitSignals, _ioDataInfo.FilterType, bSimpleLayout);
                ResetCmdBar();
                // The fifth menu item is disabled after ResetCmdBar, so whatever state the reset
                // gives it is overridden for this view.
                Menu.MenuItems[4].Enabled = false;

            }catch(GeneralException gex){
                ExceptionHelp.ReThrowException(this, "_updateListView", gex);
            }catch(Exception ex){
                ExceptionHelp.GenerateException(this, "_updateListView", ex);
            }
        }

        /// <summary>
        /// Initial subscription for signals
        /// </summary>
        public void Activate(){
            try{
                //Display signal list
                InitSubscriptions();
            }catch(GeneralException gex){
                ExceptionHelp.ReThrowException(this, "Activate", gex);
            }catch(Exception ex){
                ExceptionHelp.GenerateException(this, "Activate", ex);
            }
        }
        /// <summary>
        /// Show this control
        /// </summary>
        public void ShowMe(Control newParent){
            try{
                // Subscriptions are set up before the base ShowMe displays the control.
                InitSubscriptions();
                base.ShowMe(newParent);
                _bIsActive = true;
                // Each ShowMe adds the filter handler and _onCloseClick removes one, so ShowMe and
                // Close are meant to be called in turn.
                _ioFilterPnl.FilterButtonClick += new EventHandler(_onFilterPnl_FilterButtonClick);
            }catch(GeneralException gex){
                ExceptionHelp.ReThrowException(this, "ShowMe", gex);
            }catch(Exception ex){
                ExceptionHelp.GenerateException(this, "ShowMe", ex);
            }
        }
        /// <summary>
        /// Clicking on FilterButton from IOFilterPanel.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _onFilterPnl_FilterButtonClick(object sender, EventArgs e){
            try{
                // Filter strings are stored first because _updateListView reads them through
                // GetFilterString and GetCategoryString. Subscriptions are renewed after the list
                // is refilled.
                StoreFilterStrings();
                _updateListView();
                InitSubscriptions();
                // The filter label is shown only when a filter string is set.
                _lblRegExp.Text = _ioFilterPnl.FilterString;
                if (_lblRegExp.Text.Length > 0){
                    _lblRegExp.Visible = true;
                    _lblRegExp.BringToFront();
                }else
                    _lblRegExp.Visible = false;
            }catch(Exception ex){
                ExceptionHelp.HandleException(this, "_onFilterPnl_FilterButtonClick", ex);
            }
        }

        private void _onCloseClick(object sender, EventArgs e)
        {
            try
            {
                // A new delegate for the same method and target removes the one added in ShowMe,
                // because delegates compare equal by target and method.
                _ioFilterPnl.FilterButtonClick -= new EventHandler(_onFilterPnl_FilterButtonClick);
                CloseMe();
                _bIsActive = false;
            }catch(Exception ex)
            {
                ExceptionHelp.HandleException(this, "_onCloseClick", ex);
            }
        }

        /// <summary>
        /// Adjust Cmd Bar by close item only.
        /// </summary>
        void _adjustCmdBar()
        {
            try{
                DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem close = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
                close.Text = _tpsRM.GetString( "COMMON_TXT_CLOSE");
                close.Enabled = true;
                close.Click += new EventHandler(_onCloseClick);
                // The Close item is appended after any items already in the inherited menu.
                Menu.MenuItems.Add(close);
            }
            catch(Exception ex){
                ExceptionHelp.GenerateException(this, "_adjustCmdBar", ex);
            }
        }

        /// <summary>
        /// Setups UI
        /// </summary>
        void _setupControls()
        {
            try{
                Text = _tpsRM.GetString("VIEWIO_TXT_MUNIT");
                _lblLayoutInfo.Visible = true;
                _cbLayout.Visible = true;
                _tbPgHeading.VisibleUpperBorder = true;
                _tbPgHeading.TitleLabel = _tpsRM.GetString("VIEWIO_TXT_VIEWUNITSSIGTITLELABEL");
                _tbPgHeading.Instruction = _tpsRM.GetString("VIEWIO_TXT_VIEWUNITSSIGINSTRUCTION");

                // The list fills the main panel below the heading, with its top at the heading's
                // height.
                _listView.Height = MainPanel.Height - _tbPgHeading.Height;
                _listView.Location = new System.Drawing.Point(0, _tbPgHeading.Height);

                _lbTitleName = new TpsLabel();
                // Starting position and size only: while the title text is set, the heading's
                // OnPaint replaces the position and sets the size to 60 by 19.
                _lbTitleName.Location = new System.Drawing.Point(174, 30);
                _lbTitleName.Size = new System.Drawing.Size(65, 19);
                _lbTitleName.Visible = false;

                Controls.Add(_lbTitleName);
                _tbPgHeading.SetTpsLabelControl(ref _lbTitleName);

            }catch(Exception ex){
                ExceptionHelp.GenerateException(this, "_setupControls", ex);
            }
        }
        protected override void _cbLayout_SelectedIndexChanged(object sender, EventArgs e)
        {
            try{
                // The base handler runs first, then the list is rebuilt. Only SystemException is
                // caught here.
                base._cbLayout_SelectedIndexChanged(sender, e);
                _updateListView();
            }catch(SystemException ex){
                ExceptionHelp.HandleException(this, "_cbLayout_SelectedIndexChanged", ex);
            }
        }

        #region Overriden Dispose
        protected override void Dispose(bool disposing)
		{
            try{
                if(!IsDisposed){
                    if( disposing){
                        DclConsole.WriteLine("Dispose TpsCtrlViewIOUnitSignals");
                        // The title label is disposed here because this class created it; the
                        // heading only holds a reference to it.
                        if (_lbTitleName != null)
                            _lbTitleName.Dispose();
                        _lbTitleName = null;
                    }
                    base.Dispose(disposing);
                }
            }catch(Exception ex){
                ExceptionHelp.GenerateException(this, "Dispose", ex);
            }
		}
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Size = new System.Drawing.Size(640, 390);
        }
        #endregion
    }
}
