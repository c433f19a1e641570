/*
 * Shows the units found on one EtherNet/IP or PROFINET bus or module unit, with each unit's
 * address and a MAC address read from the device. Assigning IODataInfo checks the type, puts the
 * list back in place of any error label, relabels the heading and columns, and calls
 * _updateListView. That method searches units through the shared IO object and filters them. For
 * each active unit it calls GetENIPUnitMACAddress, which sends one request over the stream channel
 * through the DeviceAccess created in InitializeComponent and formats the reply as hex. A
 * GeneralException from the search goes to ShowErrorMessage, which swaps the list for a large
 * error label until IODataInfo is set again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Text;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Controllers.Services;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Dcl.IOSystem;

namespace DRAVEVIO.Robotics.Tps.Controls
{
    internal class TpsCtrlViewIOUnitID : TpsCtrlIOMasterDlg
    {
        /// <summary>
        /// Size of the reply buffer, and also the maximum length passed to SendAndReceive.
        /// </summary>
        const int _BUFFERSIZE = 1024;
        const string _STREAMCHANNEL = "/FCI1:/"; // Controller "Stream" channel to EtherNet/IP bus.
        const string _ENIPBUSTYPE = "ENIP";
        const string _PNETBUSTYPE = "PNET";
        /// <summary>
        /// Device access object used only by GetENIPUnitMACAddress. It is created in
        /// InitializeComponent and disposed in Dispose.
        /// </summary>
        DeviceAccess _devAcc;
        DRAVEVIO.Robotics.Dcl.IOSystem.IODataInfo _ioDataInfo;
        /// <summary>
        /// Error label created on first use by ShowErrorMessage. While an error is shown, it
        /// replaces _listView in MainPanel.
        /// </summary>
        Label _lblError;
        DRAVEVIO.Robotics.Dcl.Controller _controller;

        /// <summary>
        /// ctor
        /// </summary>
        public TpsCtrlViewIOUnitID(DRAVEVIO.Robotics.Dcl.IOSystem.IOSystem ioSystemRef) : base(ioSystemRef)
        {
            try{
                InitializeComponent();
                _setupControls();
            }catch( Exception ex){
                ExceptionHelp.GenerateException(this, "TpsCtrlViewIOUnitState", ex);
            }
        }

        /// <summary>
        /// Setup controls.
        /// </summary>
        private void _setupControls()
        {
            try{
                Text = _tpsRM.GetString("VIEWIO_TXT_VIEWUNITSTATETITLEINDENTIFICATION");
                _ctrlTbPgHeading.Instruction = _tpsRM.GetString("VIEWIO_TXT_VIEWUNITSTATEINSTRUCTION");
                // Three equal columns share the list width minus the left padding, with integer
                // division, e.g. (640 - 10) / 3 = 210 pixels each. Only the first column gets a
                // header here; the other two are named when a bus is assigned.
                _listView.Columns.Add(_tpsRM.GetString("VIEWIO_TXT_VIEWUNITSTATEUNITCL"), ((_listView.Width - _paddingLeft) / 3), HorizontalAlignment.Left);
                _listView.Columns.Add("", ((_listView.Width - _paddingLeft) / 3), HorizontalAlignment.Left);
                _listView.Columns.Add("", ((_listView.Width - _paddingLeft) / 3), HorizontalAlignment.Left);

                // The refresh command is blanked and disabled, and the cancel item is renamed to
                // Close.
                Text_Refresh = string.Empty;
                Enable_Refresh = false;
                CancelItem.Text = _tpsRM.GetString("COMMON_TXT_CLOSE");
            }catch(Exception ex){
                ExceptionHelp.GenerateException(this, "_setupControls", ex);
            }
        }

        #region Properties
        /// <summary>
        /// Gets or sets unit info.
        /// </summary>
        public DRAVEVIO.Robotics.Dcl.IOSystem.IODataInfo IODataInfo{
            get { return _ioDataInfo;}
            set {
                try {
                    // Only bus and PNET module unit entries are accepted. Any other type throws,
                    // and the catch below passes it to GenerateException without changing the
                    // current unit.
                    if ((value.Type != IODataType.IOBus) && (value.Type != IODataType.PNETMODULEUNIT))
                        throw new System.ArgumentException();
                    _ioDataInfo = value;
                    _ctrlTbPgHeading.TitleText = _ioDataInfo.Name;
                    // If an earlier search failed, its error label is removed, the list is put
                    // back and the first menu item is re-enabled before the new search runs.
                    if (_lblError != null && MainPanel.Controls.Contains(_lblError))
                        MainPanel.Controls.Remove(_lblError);
                    if (!MainPanel.Controls.Contains(_listView))
                        MainPanel.Controls.Add(_listView);
                    Menu.MenuItems[0].Enabled = true;
                    // Only these two bus names get the MAC title label and the IP and MAC column
                    // headers. For any other name the title label is cleared, and the column
                    // headers keep their previous text.
                    if (_ioDataInfo.Name == "EtherNetIP" || _ioDataInfo.Name == "PROFINET")
                    {
                        _ctrlTbPgHeading.TitleLabel = _tpsRM.GetString("VIEWIO_TXT_VIEWUNITSTATETITLEMAC");
                        _listView.Columns[1].Text = _tpsRM.GetString("VIEWIO_TXT_VIEWUNITSTATEIPADDRESS");
                        _listView.Columns[2].Text = _tpsRM.GetString("VIEWIO_TXT_VIEWUNITSTATEMACADDRESS");
                    }
                    else
                    {
                        _ctrlTbPgHeading.TitleLabel = "";
                    }
                    _updateListView();
                }catch(Exception ex){
                    ExceptionHelp.GenerateException(this, "IODataInfo", ex);
                }
            }
        }
        #endregion

        #region Private
        /// <summary>
        /// Returns a unit's MAC address. Button EtherNet/IP.
        /// </summary>
        /// <param name="unitName">The name of the unit to investigate.</param>
        /// <returns></returns>
        private string GetENIPUnitMACAddress(string unitName)
        {
            string macAddress = string.Empty;

            try
            {
                StringBuilder sbPacket = new StringBuilder();
                byte[] sendBuffer = null;
                byte[] responseBuffer = null;
                int responseLength = 0;
                // The request path is built from service, class and instance codes, then packed
                // with the command code into sendBuffer.
                string path_idClassInstance =
                    _devAcc.CreateStringPath(
                    (byte)EnipServices.SrvEipBusRead,
                    (byte)EnipClasses.ClassModuleIo,
                    (byte)EnipInstances.Id);

                _devAcc.PackENIPHeader(
                    (int)EnipCommand.CmdRRData,
                    path_idClassInstance,
                    null,
                    out sendBuffer);
                // The target is chosen by prefixing the unit name with the stream channel, so each
                // call addresses one named unit.
                _devAcc.DeviceName = _STREAMCHANNEL + unitName;
                responseBuffer = new byte[_BUFFERSIZE];
                _devAcc.SendAndReceive(sendBuffer, responseBuffer, _BUFFERSIZE, out responseLength);

                // Each byte becomes two lowercase hex digits followed by a space, and Trim drops
                // the last space. A 7-byte reply gives six space-separated pairs, while a reply of
                // 6 bytes or fewer keeps its first byte.
                for (int i = 0; i < responseLength; i++)
                {
                    if (responseLength > 6 && i == 0)  // Skip the command byte.
                        continue;
                    sbPacket.Append(responseBuffer[i].ToString("x2"));
                    sbPacket.Append(" ");
                }

                macAddress = sbPacket.ToString().Trim();

            }
            catch (Exception)
            {
                // Any failure in packing, sending or formatting yields the localized unknown text
                // instead of throwing, so one unreachable unit does not stop the list from
                // filling.
                macAddress = _tpsRM.GetString("VIEWIO_TXT_PSUNKNOWN");
            }

            return macAddress;
        }

        /// <summary>
        /// Update the client list. 
        /// </summary>
        private void _updateListView()
        {
            try{
                // units starts as an empty array. The search then fills it through the out
                // parameter, limited to units on this bus's name.
                IOUnit[] units = new IOUnit[0];
                                                    // Find out whether a (or, in this case, with EtherNet/IP, maybe several)
                                                    // unit is resolved. Currently, this seems to be the easiest way.
                                                    // UnitSearchMethod.Profinet returns unresolved EtherNet/IP devices, if any.
                _dclIO.SearchUnits(UnitSearchMethod.Profinet, string.Empty, string.Empty, _ioDataInfo.Name, false, false, out units);

                // Fetch io units.
                IODataInfoCollection ioUnitMappedData = _dclIO.IOUnits;

                // Layout is suspended while the list is cleared and refilled, and resumed after
                // the loop.
                _listView.SuspendLayout();

                _listView.Items.Clear();

                for (int i = 0; i < units.Length; i++){
                    // Because of operator precedence, a unit is kept in either of two cases: its
                    // bus name ends with the first suffix checked, or its bus name starts with
                    // EtherNetIP in any letter case and the unit is not EN_Internal_Device. Every
                    // other unit is skipped.
                    if (!(units[i].Bus.EndsWith("Anybus") || (units[i].Bus.ToLower().StartsWith("EtherNetIP".ToLower())) && (units[i].Name != "EN_Internal_Device")))
                        continue;
                    DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem item = new DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem(units[i].Name);
                    item.SubItems.Add(units[i].Address);
                    // The MAC address is queried only for physically active units; units in other
                    // states show the unknown text without sending anything.
                    if (units[i].PhysicalState == IOUnitPhysicalState.Active){
                        item.SubItems.Add(GetENIPUnitMACAddress(units[i].Name));
                    }
                    else
                    {
                        item.SubItems.Add(_tpsRM.GetString("VIEWIO_TXT_PSUNKNOWN"));
                    }

                    _listView.Items.Add(item);
                    // The item's Tag gets the first mapped unit entry with the same name, or stays
                    // null when none matches.
                    foreach (IODataInfo unitInfo in ioUnitMappedData){
                        if (unitInfo.Name == units[i].Name){
                            item.Tag = unitInfo;
                            break;
                        }
                    }
                }

                _listView.ResumeLayout();
            }catch( GeneralException ex){
                // The exception's HResult is taken as a robot API return code, which selects the
                // message.
                ShowErrorMessage((ReturnCodeRobAPI) ex.HResult);
            }catch(Exception ex){
                // Any other exception is shown directly in an error message box, leaving the list
                // as far as it was filled.
                GTPUMessageBox.Show(this, null, ex.Message, _tpsRM.GetString("VIEWIO_TXT_MSGBOXTITLEERROR"),
                    MessageBoxIcon.Error, MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// Shows an error message
        /// </summary>
        /// <param name="error">The error code as a ReturnCodeRobAPI</param>
        /// <returns>Returns true if the error is because the unit is disabled. Otherwise false.</returns>
        bool ShowErrorMessage(ReturnCodeRobAPI error){
            bool unitIsDisabled = false;
            try{
                string errMessage = string.Empty;
                // The first menu item is disabled while an error is shown; the IODataInfo setter
                // re-enables it.
                Menu.MenuItems[0].Enabled = false;
                switch (error){
                    // An invalid unit definition is reported as a disabled unit, named after the
                    // current bus, and is the only case that returns true. Every other code gets
                    // the unresolved message.
                    case ReturnCodeRobAPI.IO_IOACCESS_INVALID_UNIT_DEFINITION:
                        errMessage = string.Format(_tpsRM.GetString("VIEWIO_TXT_ERRUNITDISABLED"), _ioDataInfo.Name);
                        unitIsDisabled = true;
                        break;
                    default:
                        errMessage = _tpsRM.GetString("VIEWIO_TXT_ERRUNITUNRESOLVED");
                        break;
                }

                if (errMessage != string.Empty)
                {
                    if (MainPanel.Controls.Contains(_listView))
                        MainPanel.Controls.Remove(_listView);

                    if (_lblError == null)
                    {
                        _lblError = new Label();
                        // The label is 620 by 360 and placed 30 pixels below the list's top,
                        // covering the area the list occupied.
                        _lblError.Size = new Size(620, 360);
                        _lblError.Location = new Point(10, (_listView.Top + 30));
                        _lblError.Font = TpsFont.Font12b;
                    }

                    if (!MainPanel.Controls.Contains(_lblError))
                        MainPanel.Controls.Add(_lblError);

                    _lblError.Text = errMessage;
                    Invalidate();
                }
            }catch(GeneralException gex){
                ExceptionHelp.ReThrowException(this, "ShowErrorMessage", gex);
            }catch(Exception ex){
                ExceptionHelp.GenerateException(this, "ShowErrorMessage", ex);
            }
            return unitIsDisabled;
        }
        #endregion

        #region Overriden Dispose
        protected override void Dispose(bool disposing)
		{
            try{
                // Each owned object is disposed and set to null at most once, guarded by
                // IsDisposed and the null checks.
                if(!IsDisposed){
                    if( disposing){
                        if (_lblError != null)
                            _lblError.Dispose();
                        _lblError = null;
                        if (_devAcc != null)
                            _devAcc.Dispose();
                        _devAcc = null;
                        if (_controller != null)
                            _controller.Dispose();
                        _controller = null;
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
            _controller = new DRAVEVIO.Robotics.Dcl.Controller();
            _devAcc = new DeviceAccess();
		}
		#endregion
   }
}
