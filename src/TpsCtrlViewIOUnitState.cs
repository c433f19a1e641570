/*
 * Shows the input and output values of one I/O unit as list rows, one row per eight logical bits,
 * and keeps them current while the controller is not in Auto mode. Setting IODataInfo validates
 * the unit, restores the list view and rebuilds every row through _updateListView. ShowMe then
 * subscribes to the unit's bitmap and state events. Their handlers queue work with BeginInvoke,
 * which runs _refreshListView or onIOUnitUnconnected on the control's thread. When data cannot be
 * read, ShowErrorMessage swaps the list for a label and disables the first menu item. The close
 * command removes both subscriptions, so IODataInfo must be set before ShowMe.
 */
#region TpsCtrlViewIOState namespace

namespace DRAVEVIO.Robotics.Tps.Controls
{
    #region Using directives

    using System;
    using System.Windows.Forms;
    using System.Data;
    using DRAVEVIO.Robotics.Dcl;
    using DRAVEVIO.Robotics.Dcl.IOSystem;
    using DRAVEVIO.Robotics.Tps.Windows.Forms;
    using ListViewItem = DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem;

    #endregion
    internal class TpsCtrlViewIOUnitState : TpsCtrlIOMasterDlg
    {
        /// <summary>
        /// Latest controller operating mode, read at construction and updated by the mode-change
        /// event; both unit event handlers ignore events while it is Auto.
        /// </summary>
        Controller.OperatingModeType _currentOpMode = Controller.OperatingModeType.Undefined;
        /// <summary>
        /// Unit whose data is shown; every read, subscription and error text uses it, so it must be
        /// assigned before ShowMe or any refresh.
        /// </summary>
        IODataInfo _ioDataInfo = null;
        /// <summary>
        /// Controller owned by this dialog, kept so Dispose can detach the mode-change handler and
        /// dispose it.
        /// </summary>
        Controller _dclCtrl = null;

        /// <summary>
        /// Created lazily by ShowErrorMessage and reused; it takes the list view's place in
        /// MainPanel while an error is shown.
        /// </summary>
        private Label _lblError = null;

        public TpsCtrlViewIOUnitState(IOSystem ioSystemRef)
            : base(ioSystemRef)
        {
            try
            {
                // Controls are set up before the controller is created, so a failure while reading
                // the mode still leaves a built dialog; any exception goes to
                // ExceptionHelp.GenerateException.
                InitializeComponent();
                _setupControls();

                // Initialize the operating mode of the controller
                _dclCtrl = new Controller();
                _currentOpMode = _dclCtrl.OperatingMode;

                // Register for events changes in the system's operating mode.
                _dclCtrl.OperatingModeChange += new Controller.OperatingModeChangeHandler(_dclCtrl_OperatingModeChange);
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "TpsCtrlViewIOUnitState", ex);
            }
        }

        // Event that will be invoked when a system operating mode change has occured.
        private void _dclCtrl_OperatingModeChange(object sender, Controller.OperatingModeTypeArgs e)
        {
            try
            {
                // Reads the mode again from the controller rather than from the event arguments.
                _currentOpMode = _dclCtrl.OperatingMode;
            }
            catch (Exception ex)
            {
                ExceptionHelp.HandleException(this, "_dclCtrl_OperatingModeChange", ex);
            }
        }

        private void _setupControls()
        {
            try
            {
                // set dialog title
                Text = _tpsRM.GetString("VIEWIO_TXT_MUNIT");

                _ctrlTbPgHeading.TitleLabel = _tpsRM.GetString("VIEWIO_TXT_VIEWUNITSTATETITLELABEL");
                _ctrlTbPgHeading.Instruction = _tpsRM.GetString("VIEWIO_TXT_VIEWUNITSTATEINSTRUCTION");

                // setup the memberspec name and type column headers
                _listView.Columns.Add(_tpsRM.GetString("VIEWIO_TXT_VIEWUNITSTATECLMN1"), (_listView.Width - _paddingLeft) / 3, HorizontalAlignment.Left);
                // The width minus padding is split 1:2 with integer division, e.g. width 640 and
                // padding 10 give columns of 210 and 420.
                _listView.Columns.Add(_tpsRM.GetString("VIEWIO_TXT_VIEWUNITSTATECLMN2"), 2 * (_listView.Width - _paddingLeft) / 3, HorizontalAlignment.Left);

                Text_Refresh = _tpsRM.GetString("COMMON_TXT_REFRESH");
                Enable_Refresh = true;
				// The close command's click is handled by CancelItem_Click, which also
				// unsubscribes the unit events.
				CancelItem.Text = _tpsRM.GetString("COMMON_TXT_CLOSE");
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "_setupControls", ex);
            }
        }

        public IODataInfo IODataInfo
        {
            get { return _ioDataInfo; }
            set
            {
                try
                {
                    // we only take this type
                    if (value.Type != IODataType.Data)
                        throw (new Exception());

                    _ioDataInfo = value;
                    // set title of dialog
                    _ctrlTbPgHeading.TitleText = _ioDataInfo.Name;

                    // if error label is present, remove it
                    if (_lblError != null)
                        if (MainPanel.Controls.Contains(_lblError))
                            MainPanel.Controls.Remove(_lblError);

                    // re-add list view
                    if (!MainPanel.Controls.Contains(_listView))
                        MainPanel.Controls.Add(_listView);

                    // Re-enables the first menu item, which ShowErrorMessage and
                    // onIOUnitUnconnected disable; _updateListView may disable it again if the
                    // read fails.
                    Menu.MenuItems[0].Enabled = true;

                    // update the list view
                    _updateListView();

                }
                catch (Exception ex)
                {
                    ExceptionHelp.GenerateException(this, "IODataInfo", ex);
                }
            }
        }

        #region helper functions
        /// <summary>
        /// Used to format a byte array into an input or output format
        /// </summary>
        string _formatByteString(int[] bytes, bool showAsInvalid)
        {
            try
            {
                // Writes the values from the highest index down to index 0, separated by single
                // spaces, or an X in every place when showAsInvalid is set. For example, {1,0,0,0}
                // gives "0 0 0 1". An empty array fails at bytes[0] and is passed to
                // GenerateException.
                System.Text.StringBuilder resultStr = new System.Text.StringBuilder();

                // The loop stops before index 0, so the last value is appended after the loop and
                // no trailing space is added.
                for (int i = bytes.Length - 1; i > 0; i--)
                {
                    if (showAsInvalid)
                        resultStr.Append("X");
                    else
                        resultStr.Append(bytes[i]);

                    resultStr.Append(" ");
                }

                if (showAsInvalid)
                    resultStr.Append("X");
                else
                    resultStr.Append(bytes[0]);

                return resultStr.ToString();
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "_formatByteString", ex);
            }
            // we should never get here
            return string.Empty;
        }

        /// <summary>
        /// Formats the ints to be in order 
        /// </summary>
        string _formatInteger(int value)
        {
            try
            {
                // Zero-pads to three digits, e.g. 7 becomes "007", 15 becomes "015", and 120 stays
                // "120".
                if (value < 10)
                    return "00" + value.ToString();
                if (value < 100)
                    return "0" + value.ToString();

                return value.ToString();
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "_formatInteger", ex);
            }
            // we should never get here
            return string.Empty;
        }

        #region Updating
        void _updateListView()
        {
            try
            {
                // Rebuilds all rows from scratch; the IODataInfo setter calls it and
                // _refreshListView reaches it through that setter.
                using (IOUnitData ioUD = new IOUnitData(_ioDataInfo))
                {

                    IOUnitData.UnitByteData[] inDatas = new IOUnitData.UnitByteData[0];
                    IOUnitData.UnitByteData[] outDatas = new IOUnitData.UnitByteData[0];

                    try
                    {
                        getUnitByteData(ioUD, out inDatas, out outDatas);
                        // If neither direction has data, the unresolved message replaces the list;
                        // the code below still runs and leaves an empty list with a count of zero.
                        if (inDatas.Length <= 0 && outDatas.Length <= 0)
                        {
                            ShowErrorMessage(ReturnCodeRobAPI.ioApiIOUnitUnresolved);
                        }
                    }
                    catch (GeneralException gEx)
                    {

                        // The exception's HResult is cast to a return code; only a disabled unit
                        // counts as expected, and every other code is also traced before the
                        // method returns with the error label shown.
                        bool unitIsDisabled = ShowErrorMessage((ReturnCodeRobAPI)gEx.HResult);
                        if (unitIsDisabled == false)
                        {
                            ExceptionHelp.TraceUnhandledSystemExceptions(this, "_updateListView", gEx, " Could not get unit data! ");
                        }
                        return;
                    }


                    // Logical number of the first bit in the current row; each row covers eight
                    // bits.
                    int currLogPoint = 0;

                    // we stop updates until all the items have been added...
                    _listView.SuspendLayout();

                    // in case update is called twice we must clear the list
                    _listView.Items.Clear();

                    // On a disabled unit the rows are still built, but every value is shown as X.
                    bool unitDisabled = (_dclIO.GetIOUnitLogicalState(_ioDataInfo) == IOUnitLogicalState.UnitDisabled);
                    // build the data strings in the listview
                    foreach (IOUnitData.UnitByteData currInData in inDatas)
                    {
                        // Label for the current row, e.g. the second input entry has currLogPoint
                        // 8 and reads "Input Bits 015-008".
                        ListViewItem tmpItem = new ListViewItem("Input Bits " + _formatInteger(currLogPoint + 7) + "-" + _formatInteger(currLogPoint));

                        tmpItem.SubItems.Add(_formatByteString(ioUD.UnpackUnitByteData(currInData), unitDisabled));

                        _listView.Items.Add(tmpItem);
                        currLogPoint += 8;
                    }

                    // Output numbering restarts at 0 and is independent of the input rows.
                    currLogPoint = 0;

                    foreach (IOUnitData.UnitByteData currOutData in outDatas)
                    {
                        ListViewItem tmpItem = new ListViewItem("Output Bits " + _formatInteger(currLogPoint + 7) + "-" + _formatInteger(currLogPoint));

                        tmpItem.SubItems.Add(_formatByteString(ioUD.UnpackUnitByteData(currOutData), unitDisabled));

                        _listView.Items.Add(tmpItem);
                        currLogPoint += 8;
                    }

                    // continue updateing the listview
                    _listView.ResumeLayout();

                    // Update BottomRightCornerText to show number of objects in list.
                    _ctrlTbPgHeading.BottomRightCornerText = string.Format(_tpsRM.GetString("VIEWIO_TXT_LVNOOFITEMS"), _listView.Items.Count);
                }
            }
            catch (Exception ex)
            {
                // Any other failure is reported in a message box that shows the exception text.
                GTPUMessageBox.Show(this, null, ex.Message, _tpsRM.GetString("VIEWIO_TXT_MSGBOXTITLEERROR"), System.Windows.Forms.MessageBoxIcon.Hand, System.Windows.Forms.MessageBoxButtons.OK, new object[0]);
            }
        }

        void _refreshListView()
        {
            try
            {
                // Updates the value text of the existing rows in place, relying on _updateListView
                // having added the input rows first and the output rows after them.
                using (IOUnitData ioUD = new IOUnitData(_ioDataInfo))
                {
                    IOUnitData.UnitByteData[] inDatas = new IOUnitData.UnitByteData[0];
                    IOUnitData.UnitByteData[] outDatas = new IOUnitData.UnitByteData[0];

                    try
                    {
                        getUnitByteData(ioUD, out inDatas, out outDatas);
                    }
                    catch (GeneralException gEx)
                    {
                        bool unitIsDisabled = ShowErrorMessage((ReturnCodeRobAPI)gEx.HResult);
                        if (unitIsDisabled == false)
                        {
                            ExceptionHelp.TraceUnhandledSystemExceptions(this, "_updateListView", gEx, " Could not get unit data! ");
                        }
                        return;
                    }

                    // the unit had no data when the list was built (an error is shown instead): build it now
                    if (!MainPanel.Controls.Contains(_listView) || _listView.Items.Count != inDatas.Length + outDatas.Length)
                    {
                        IODataInfo = _ioDataInfo;
                        return;
                    }

                    // we stop updates until all the items have been added...
                    _listView.SuspendLayout();

                    bool unitDisabled = (_dclIO.GetIOUnitLogicalState(_ioDataInfo) == IOUnitLogicalState.UnitDisabled);

                    // Row index runs on from the inputs into the outputs, matching the order in
                    // which _updateListView adds them.
                    int currLVItem = 0;
                    // build the data strings in the listview
                    foreach (IOUnitData.UnitByteData currInData in inDatas)
                    {
                        ListViewItem tmpItem = _listView.Items[currLVItem];

                        // Only sub-item 1, the value column, is rewritten; the bit-range label
                        // stays as built.
                        tmpItem.SubItems[1].Text = _formatByteString(ioUD.UnpackUnitByteData(currInData), unitDisabled);
                        currLVItem++;
                    }

                    foreach (IOUnitData.UnitByteData currOutData in outDatas)
                    {
                        ListViewItem tmpItem = _listView.Items[currLVItem];

                        tmpItem.SubItems[1].Text = _formatByteString(ioUD.UnpackUnitByteData(currOutData), unitDisabled);
                        currLVItem++;
                    }

                    // continue updateing the listview
                    _listView.ResumeLayout();

                    // flush the buffer
                    _listView.Invalidate();
                }
            }
            catch (Exception ex)
            {
                GTPUMessageBox.Show(this, null, ex.Message, _tpsRM.GetString("VIEWIO_TXT_MSGBOXTITLEERROR"), System.Windows.Forms.MessageBoxIcon.Hand, System.Windows.Forms.MessageBoxButtons.OK, new object[0]);
            }
        }

        /// <summary>
        /// Reads the inputs, then the outputs. A GeneralException is passed to
        /// ExceptionHelp.ReThrowException and anything else to GenerateException; both callers
        /// catch GeneralException and map its HResult to a return code.
        /// </summary>
        private void getUnitByteData(IOUnitData ioUD, out IOUnitData.UnitByteData[] inDatas, out IOUnitData.UnitByteData[] outDatas)
        {
            // Out parameters must be assigned on every path, including the catch blocks, so both
            // start as null.
            inDatas = null;
            outDatas = null;

            try
            {
                ioUD.ReadInputData(out inDatas);
                ioUD.ReadOutputData(out outDatas);
            }
            catch (GeneralException gnEx)
            {
                ExceptionHelp.ReThrowException(this, "getUnitByteData", gnEx);
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "getUnitByteData", ex);
            }
        }

        #endregion

        /// <summary>
        /// Show an error message if the unit is disabled by the user or other cause
        /// </summary>
        private bool ShowErrorMessage(ReturnCodeRobAPI error)
        {
            // True only for ioApiIOUnitDisabled; callers use it to skip tracing the failure.
            bool unitDisabled = false;

            try
            {
                string errorString = string.Empty;

                // The first menu item stays disabled while an error is shown; the IODataInfo
                // setter and onIOUnitUpdate enable it again.
                Menu.MenuItems[0].Enabled = false;

                switch (error)
                {
                    case ReturnCodeRobAPI.ioApiIOUnitDisabled:
                        errorString = string.Format(_tpsRM.GetString("VIEWIO_TXT_ERRUNITDISABLED"), _ioDataInfo.Name);
                        unitDisabled = true;
                        break;
                    // Every other code, ioApiIOUnitUnresolved included, gets the generic
                    // unresolved text.
                    default:
                        errorString = _tpsRM.GetString("VIEWIO_TXT_ERRUNITUNRESOLVED");
                        break;
                }

                if (errorString != string.Empty)
                {
                    if (MainPanel.Controls.Contains(_listView))
                        MainPanel.Controls.Remove(_listView);

                    // The label is created once with a fixed size and placed 30 pixels below the
                    // list's top, then reused for later errors.
                    if (_lblError == null)
                    {
                        _lblError = new Label();
                        _lblError.Size = new System.Drawing.Size(620, 360);
                        _lblError.Location = new System.Drawing.Point(10, _listView.Top + 30);
                        _lblError.Font = TpsFont.Font12b;
                    }

                    if (!MainPanel.Controls.Contains(_lblError))
                    {
                        MainPanel.Controls.Add(_lblError);
                    }

                    _lblError.Text = errorString;
                    // make sure it's drawn correctly.
                    Invalidate();
                }
            }
            catch (GeneralException gEx)
            {
                ExceptionHelp.ReThrowException(this, "ShowErrorMessage", gEx);
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "ShowErrorMessage", ex);
            }
            return unitDisabled;
        }

        #region events
        /*-------------------------------EVENTS-----------------------------------*/

        /// <summary>
        /// Event handler that is called when the IO unit state changes.
        /// </summary>
        /// <param name="sender">Origin of sender.</param>
        /// <param name="args">Event parameters.</param>
        private void onIOUnitUpdate(object sender, IOSUnitChangeEventArgs args)
        {
            try
            {
                // Only update list if the system isn't in auto mode.
                if (_currentOpMode != Controller.OperatingModeType.Auto)
                {
                    // UI changes are queued with BeginInvoke so they run on the control's thread.
                    // An unconnected unit marks every value invalid; any other state re-enables
                    // the first menu item and refreshes the values.
                    if (args.NewIOUnitState.PhysicalState == IOUnitPhysicalState.Unconnected)
                    {
                        BeginInvoke(new EventHandler(onIOUnitUnconnected), new object[] { sender, args });
                    }
                    else
                    {
                        BeginInvoke(new MethodInvoker(delegate { Menu.MenuItems[0].Enabled = true; }));
                        BeginInvoke(new EventHandler(IOUnitBitmapChanged), new object[] { sender, args });
                    }
                }
            }
            catch (GeneralException gnEx)
            {
                ExceptionHelp.ReThrowException(this, "onIOUnitUpdate", gnEx);
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "onIOUnitUpdate", ex);
            }
        }

        private void onIOUnitUnconnected(object sender, EventArgs args)
        {
            try
            {
                // Rows are kept and every value is replaced with eight X marks; the first menu
                // item is disabled until the unit reports another state.
                foreach (ListViewItem cLVItem in _listView.Items)
                {
                    cLVItem.SubItems[1].Text = "X X X X X X X X";
                }
                Menu.MenuItems[0].Enabled = false;
            }
            catch (GeneralException gnEx)
            {
                ExceptionHelp.ReThrowException(this, "onIOUnitUnconnected", gnEx);
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "onIOUnitUnconnected", ex);
            }
        }



        public new void ShowMe(Control newParent)
        {
            try
            {
                // Both subscriptions use _ioDataInfo, which must already be set; CancelItem_Click
                // removes them. Because the method is declared new, only calls made through this
                // type subscribe.
                _dclIO.SubscribeIOUnitBitmap(_ioDataInfo, new IOUnitChangeHandler(OnIOUnitBitmapChanged));
                _dclIO.SubscribeIOUnit(_ioDataInfo, new IOUnitChangeHandler(onIOUnitUpdate));

                base.ShowMe(newParent);
            }
            catch (GeneralException gnEx)
            {
                ExceptionHelp.ReThrowException(this, "ShowMe", gnEx);
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "ShowMe", ex);
            }
        }


        private void OnIOUnitBitmapChanged(object sender, IOSUnitChangeEventArgs args)
        {
            try
            {
                // Only update list if the system isn't in auto mode.
                if (_currentOpMode != Controller.OperatingModeType.Auto)
                {
                    // The bitmap event is filtered by operating mode in the same way as the state
                    // event, and the refresh is queued onto the control's thread.
                    BeginInvoke(new EventHandler(IOUnitBitmapChanged), new object[] { sender, args });
                }
            }
            catch (Exception ex)
            {
                ExceptionHelp.HandleException(this, "OnIOUnitBitmapChanged", ex);
            }
        }

        private void IOUnitBitmapChanged(object sender, EventArgs args)
        {
            try
            {
                // Reached through BeginInvoke from both unit event handlers, so the refresh runs
                // on the control's thread.
                _refreshListView();
            }
            catch (Exception ex)
            {
                ExceptionHelp.HandleException(this, "OnIOUnitBitmapChanged", ex);
            }
        }

        protected override void item_Click(object sender, EventArgs e)
        {
            try
            {
                // Rewrites the current values in place, or rebuilds the rows when their count
                // changed.
                _refreshListView();
            }
            catch (Exception ex)
            {
                ExceptionHelp.HandleException(this, "Refresh_CmdBarItemPressed", ex);
            }
        }

        protected override void CancelItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Removes the two handlers added in ShowMe before the base close logic runs.
                _dclIO.UnSubscribeIOUnitBitmap(_ioDataInfo, new IOUnitChangeHandler(OnIOUnitBitmapChanged));
                _dclIO.UnSubscribeIOUnit(_ioDataInfo, new IOUnitChangeHandler(onIOUnitUpdate));

                base.CancelItem_Click(sender, e);
            }
            catch (Exception ex)
            {
                ExceptionHelp.HandleException(this, "CancelItem_Click", ex);
            }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            try
            {
                // The IsDisposed guard keeps repeated calls from running the cleanup or
                // base.Dispose again.
                if (!IsDisposed)
                {
                    if (disposing)
                    {
                        if (_lblError != null)
                            _lblError.Dispose();
                        _lblError = null;

                        DclConsole.WriteLine("Dispose TpsCtrlViewIOUnitState");

                        if (_dclCtrl != null)
                        {
                            // The mode-change handler is detached before the controller is
                            // disposed, and the field is cleared so the controller is not used
                            // afterwards.
                            _dclCtrl.OperatingModeChange -= new Controller.OperatingModeChangeHandler(_dclCtrl_OperatingModeChange);
                            _dclCtrl.Dispose();
                            _dclCtrl = null;
                        }

                    }

                    // Call base class
                    base.Dispose(disposing);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelp.HandleException(this, "Dispose", ex);
            }
        }

        /// <summary>
        /// Empty; the constructor still calls it before _setupControls.
        /// </summary>
        private void InitializeComponent()
        {
        }
        #endregion
    }
}
#endregion
