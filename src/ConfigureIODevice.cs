/*
 * Drives a dialog that configures a local I/O device in the EIO configuration domain. Init reads
 * the device's configuration XML from the IO system and decodes it into attributes and modules
 * through ReadXMLDeviceData and the hex helpers. UpdateCfgTypeInfos then compares the device with
 * the existing ETHERNETIP_DEVICE instances and sets up the radio buttons and the combo box. When
 * the user presses Configure, ConfigureDevice writes a device instance plus one EIO_SIGNAL
 * instance per I/O point, and a Yes/No prompt can warm-start the controller. _deviceData, the two
 * CfgTypeInfo fields and iAlphaPad are the state these steps share, so Init must run before the
 * action item.
 */
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Dcl.Cfg;
using DRAVEVIO.Robotics.Dcl.IOSystem;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Taf.Base;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Resources;
using GroupBox = DRAVEVIO.Robotics.Tps.Windows.Forms.GroupBox;
using RadioButton = DRAVEVIO.Robotics.Tps.Windows.Forms.RadioButton;
using ComboBox = DRAVEVIO.Robotics.Tps.Windows.Forms.ComboBox;
using Button = DRAVEVIO.Robotics.Tps.Windows.Forms.Button;
using MainMenu = DRAVEVIO.Robotics.Tps.Windows.Forms.MainMenu;
using TextBox = System.Windows.Forms.TextBox;
using DialogResult = System.Windows.Forms.DialogResult;

namespace DRAVEVIO.Robotics.Tps.Controls
{
  /// <summary>
  /// Builds a dialog with three group boxes: read-only device details, a choice between a new
  /// device and an update, and the signal name prefix. Text entry for the two name fields goes
  /// through a popup AlphaPad.
  /// </summary>
  internal class ConfigureIODevice : GTPUMasterDialog, ITacDialog
  {

    #region Controls
    private TpsLabel tpsLabelSerialNumberIdValue;
    private TpsLabel tpsLabelSerialNumberId;
    private TpsLabel tpsLabelNameValue;
    private TpsLabel tpsLabelName;
    private TpsLabel tpsLabelValue;
    private TpsLabel tpsLabelStatusValue;
    private TpsLabel tpsLabelStatus;
    private GroupBox groupBoxConfiguration;
    private RadioButton radioButtonUpdateDevice;
    private RadioButton radioButtonNewDevice;
    private ComboBox comboBox_ConfNewDevice;
    private TpsLabel tpsLabelLabel;
    private Button buttonDeviceName;
    private TpsLabel tpsLabelCreateSignal;
    private Button button_SignalPrefix;
    private TpsLabel tpsLabel_SigNameEx;
    private GroupBox groupBoxCreateSignal;
    private TextBox textBoxNewDeviceName;
    private TextBox textBoxSignalPrefixName;
    private GroupBox groupBoxDeviceDetails;
    #endregion

    #region Member Variables

    /// <summary>
    /// Supplies the localized strings for the warm-restart prompt shown after a successful
    /// configuration.
    /// </summary>
    protected TpsResourceManager _tpsRM;
    /// <summary>
    /// Set by Init and used for every attribute and XML query on the device; it stays null until
    /// Init runs.
    /// </summary>
    private IOSystem _dclIO;
    /// <summary>
    /// Holds the decoded device. It stays null when Init sees a device that is not local or when
    /// decoding fails, and ActionItem_Click then does nothing.
    /// </summary>
    private LocalIOENIPDeviceInfo _deviceData = null;
    /// <summary>
    /// Created on first use by UpdateCfgTypeInfos and released in Dispose.
    /// </summary>
    private Cfg _cfgHelper;

    /// <summary>
    /// Used to DCL Domain CFG type: TYPE.EIO.ETHERNETIP.ETHERNETIP_DEVICE
    /// </summary>
    private CfgTypeInfo _enipCfgTypeInfo;

    /// <summary>
    ///  Used to DCL Domain CFG type: "EIO_SIGNAL"
    /// </summary>
    private CfgTypeInfo _signalTypeInfo;

    // -1=nothing, 0=devicename, 1=signalname
    int iAlphaPad = -1;
    #endregion

    #region Constructors

    /// <summary>
    /// Constructor
    /// </summary>
    public ConfigureIODevice()
    {
      // Builds the controls first, then runs the second init step. That step adds the group boxes
      // to MainPanel and resumes the layout that InitializeComponent suspended, so the two calls
      // must stay in this order.
      try
      {
        _tpsRM = new TpsResourceManager();
        InitializeComponent();
        ABBinit();

        Menu = new MainMenu();
        Text = "Configure IO Device";
        Name = "Device Name";
      }
      catch (Exception e)
      {
        // Errors during construction are passed to GenerateException, not HandleException as in
        // the other handlers.
        ExceptionHelp.GenerateException(this, "ConfigureIODevice", e);
      }
    }
    #endregion Constructors

    #region Methods

    /// <summary>
    /// Must be called after construction and before the user presses Configure. For a local device
    /// it loads and decodes the configuration and fills the dialog. Otherwise it only writes a
    /// notice into the prefix box. Exceptions are reported, not thrown.
    /// </summary>
    public void Init(ref IOSystem dclIO, IODataInfo info)
    {
      try
      {
        _dclIO = dclIO;
        string title = "Configure Local IO Device";
        Text = title;
        if (IsLocalDevice(info))
        {
          // UpdateDeviceData must run first because UpdateCfgTypeInfos reads _deviceData.Name and
          // _deviceData.Attributes.
          UpdateDeviceData(_dclIO.GetIOUnitConfigurationXmlData(info));
          UpdateCfgTypeInfos();
          // This runs after UpdateCfgTypeInfos, so info.Name replaces any text the radio-button
          // handlers may have written while the check state was being set.
          textBoxSignalPrefixName.Text = info.Name;         
          tpsLabel_SigNameEx.Title = string.Format("(New signals will be connected to the last unmapped points of the device or extension. Naming ex. \"{0}DI1\", \"{0}DI2\" etc.)", textBoxSignalPrefixName.Text);
        }
        else
        {
          // _deviceData is left null on this path, which turns the Configure action into a no-op.
          textBoxSignalPrefixName.Text = "It is not a Local IO Device";
          tpsLabel_SigNameEx.Title = "";
        }       
      }
      catch (Exception e)
      {
        ExceptionHelp.HandleException(this, "Init", e);
      }
    }

    /// <summary>
    /// Cleans up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      try
      {
        // The Cfg helper is released before the IsDisposed check, so it is released even when the
        // base form already counts as disposed.
        if (_cfgHelper != null)
        {
          _cfgHelper.Dispose();
          _cfgHelper = null;
        }

        if (!IsDisposed)
        {
          // Child controls are disposed only when called from Dispose(true), not from a finalizer
          // path.
          if (disposing)
          {
            if (_deviceData != null)
            {
              _deviceData = null;
            }

            if (tpsLabelSerialNumberId != null)
            {
              tpsLabelSerialNumberId.Dispose();
            }
            if (tpsLabelNameValue != null)
            {
              tpsLabelNameValue.Dispose();
            }
            if (tpsLabelName != null)
            {
              tpsLabelName.Dispose();
            }
            if (tpsLabelValue != null)
            {
              tpsLabelValue.Dispose();
            }
            if (tpsLabelStatusValue != null)
            {
              tpsLabelStatusValue.Dispose();
            }
            if ( tpsLabelStatus != null)
            {
              tpsLabelStatus.Dispose();
            }
            if (groupBoxConfiguration != null)
            {
              groupBoxConfiguration.Dispose();
            }
            if (radioButtonUpdateDevice != null)
            {
              radioButtonUpdateDevice.Dispose();
            }
            if (radioButtonNewDevice != null)
            {
              radioButtonNewDevice.Dispose();
            }
            if (comboBox_ConfNewDevice != null)
            {
              comboBox_ConfNewDevice.Dispose();
            }
            if (tpsLabelLabel != null)
            {
              tpsLabelLabel.Dispose();
            }
            if (buttonDeviceName != null)
            {
              buttonDeviceName.Dispose();
            }
            if (tpsLabelCreateSignal != null)
            {
              tpsLabelCreateSignal.Dispose();
            }
            if (button_SignalPrefix != null)
            {
              button_SignalPrefix.Dispose();
            }
            if (tpsLabel_SigNameEx != null)
            {
              tpsLabel_SigNameEx.Dispose();
            }
            if (groupBoxCreateSignal != null)
            {
              groupBoxCreateSignal.Dispose();
            }
            if (textBoxNewDeviceName != null)
            {
              textBoxNewDeviceName.Dispose();
            }
            if (textBoxSignalPrefixName != null)
            {
              textBoxSignalPrefixName.Dispose();
            }
            if (groupBoxDeviceDetails != null)
            {
              groupBoxDeviceDetails.Dispose();
            }

            // Clearing the references makes later handler calls fail fast, not run against
            // disposed controls.
            tpsLabelSerialNumberId = null;
            tpsLabelNameValue = null;
            tpsLabelName = null;
            tpsLabelValue = null;
            tpsLabelStatusValue = null;
            tpsLabelStatus = null;
            groupBoxConfiguration = null;
            radioButtonUpdateDevice = null;
            radioButtonNewDevice = null;
            comboBox_ConfNewDevice = null;
            tpsLabelLabel = null;
            buttonDeviceName = null;
            tpsLabelCreateSignal = null;
            button_SignalPrefix = null;
            tpsLabel_SigNameEx = null;
            groupBoxCreateSignal = null;
            textBoxNewDeviceName = null;
            textBoxSignalPrefixName = null;
            groupBoxDeviceDetails = null;
          }
          // The base dispose is skipped once the form reports IsDisposed, which keeps a second
          // Dispose call from disposing it again.
          base.Dispose(disposing);
        } // if (!IsDisposed)
      }
      catch (Exception e)
      {
        ExceptionHelp.HandleException(this, "Dispose", e);
      }
    }
    #endregion Methods

    #region Event Handling

    /// <summary>
    /// Eventhandler, used to register the user response from the warmstart messagebox
    /// </summary>
    /// <param name="sender">This</param>
    /// <param name="e">MessageBoxEventArgs</param>
    protected void WarmStart_Ack(object sender, MessageBoxEventArgs e)
    {
      // Receives the Yes/No answer to the prompt shown by ActionItem_Click after ConfigureDevice
      // succeeds.
      try
      {
        if (e.DialogResult == DialogResult.Yes)
        {
          // The Controller is created only for the restart request and is disposed by the using
          // block right after it.
          using (Controller cont = new Controller())
          {
            cont.Restart(Controller.RestartModeType.WarmStart);
          }
        }
        else
        {
          base.ActionItem_Click(this, EventArgs.Empty); //just close dialogbox when user says no
        }
      }
      catch (GeneralException ge)
      {
        ExceptionHelp.HandleException(this, "WarmStart_Ack", ge);
      }
      catch (Exception e2)
      {
        ExceptionHelp.HandleException(this, "WarmStart_Ack", e2);
      }
    }

    /// <summary>
    /// Overrides the dialog's action button, which ABBinit labels Configure. A null _deviceData
    /// means Init found no decodable local device, so nothing happens.
    /// </summary>
    protected override void ActionItem_Click(object sender, EventArgs e)
    {
      try
      {
        if (_deviceData == null)
        {
          return;
        }

        // With the new-device option checked, the typed name becomes a new instance. Otherwise the
        // combo box names an existing instance to update.
        string sDeviceName = (radioButtonNewDevice.Checked) ? textBoxNewDeviceName.Text : comboBox_ConfNewDevice.Text;
        // The restart prompt appears only on success. A false result, such as an empty name,
        // leaves the dialog open with no message from here.
        if (ConfigureDevice(sDeviceName, radioButtonNewDevice.Checked))
        {
          GTPUMessageBox.Show(this, new MessageBoxEventHandler(WarmStart_Ack), "Device Configured \n\n" + _tpsRM.GetString("VIEWCPSP_TXT_WARM_RESTART"), _tpsRM.GetString("VIEWCPSP_TXT_RESTART"), System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxButtons.YesNo);
        }        
      }
      catch (Exception ge)
      {
        ExceptionHelp.HandleException(this, "ActionItem_Click", ge);
      }
    }






    /// <summary>
    /// Creates every control and places it in its group box, and wires the click, check-changed and
    /// text-changed handlers. It suspends layout on the three group boxes and on the form, and
    /// ABBinit resumes that layout afterwards.
    /// </summary>
    private void InitializeComponent()
    {
      this.groupBoxDeviceDetails = new GroupBox();
      this.tpsLabelValue = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
      this.tpsLabelLabel = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
      this.tpsLabelStatusValue = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
      this.tpsLabelStatus = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
      this.tpsLabelSerialNumberIdValue = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
      this.tpsLabelSerialNumberId = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
      this.tpsLabelNameValue = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
      this.tpsLabelName = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsLabel();
      this.groupBoxConfiguration = new GroupBox();
      this.textBoxNewDeviceName = new TextBox();
      this.buttonDeviceName = new Button();
      this.comboBox_ConfNewDevice = new ComboBox();
      this.radioButtonUpdateDevice = new RadioButton();
      this.radioButtonNewDevice = new RadioButton();
      this.tpsLabelCreateSignal = new TpsLabel();
      this.button_SignalPrefix = new Button();
      this.tpsLabel_SigNameEx = new TpsLabel();
      this.groupBoxCreateSignal = new GroupBox();
      this.textBoxSignalPrefixName = new System.Windows.Forms.TextBox();
      this.groupBoxDeviceDetails.SuspendLayout();
      this.groupBoxConfiguration.SuspendLayout();
      this.groupBoxCreateSignal.SuspendLayout();
      this.SuspendLayout();
       
      // groupBoxDeviceDetails
       
      this.groupBoxDeviceDetails.Controls.Add(this.tpsLabelValue);
      this.groupBoxDeviceDetails.Controls.Add(this.tpsLabelLabel);
      this.groupBoxDeviceDetails.Controls.Add(this.tpsLabelStatusValue);
      this.groupBoxDeviceDetails.Controls.Add(this.tpsLabelStatus);
      this.groupBoxDeviceDetails.Controls.Add(this.tpsLabelSerialNumberIdValue);
      this.groupBoxDeviceDetails.Controls.Add(this.tpsLabelSerialNumberId);
      this.groupBoxDeviceDetails.Controls.Add(this.tpsLabelNameValue);
      this.groupBoxDeviceDetails.Controls.Add(this.tpsLabelName);
      this.groupBoxDeviceDetails.HorizontalAlign = DRAVEVIO.Robotics.Tps.Windows.Forms.HorAlign.Justify;
      this.groupBoxDeviceDetails.LineStyle = DRAVEVIO.Robotics.Tps.Windows.Forms.LineStyle.GroupBox;
      this.groupBoxDeviceDetails.Location = new System.Drawing.Point(3, 3);
      this.groupBoxDeviceDetails.Name = "groupBoxDeviceDetails";
      this.groupBoxDeviceDetails.Size = new System.Drawing.Size(634, 100);
      this.groupBoxDeviceDetails.Title = "Connected device";
      this.groupBoxDeviceDetails.VerticalAlign = DRAVEVIO.Robotics.Tps.Windows.Forms.VerAlign.Top;
       
      // tpsLabelValue
       
      this.tpsLabelValue.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.tpsLabelValue.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font9;
      this.tpsLabelValue.Location = new System.Drawing.Point(122, 75);
      this.tpsLabelValue.Multiline = true;
      this.tpsLabelValue.Name = "tpsLabelValue";
      this.tpsLabelValue.SelectionColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(172)))), ((int)(((byte)(182)))));
      this.tpsLabelValue.Size = new System.Drawing.Size(509, 24);
      this.tpsLabelValue.TabIndex = 7;
      this.tpsLabelValue.TextAlignment = System.Drawing.ContentAlignment.TopLeft;
      this.tpsLabelValue.Title = "";
       
      // tpsLabelLabel
       
      this.tpsLabelLabel.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.tpsLabelLabel.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font9;
      this.tpsLabelLabel.Location = new System.Drawing.Point(17, 75);
      this.tpsLabelLabel.Multiline = true;
      this.tpsLabelLabel.Name = "tpsLabelLabel";
      this.tpsLabelLabel.SelectionColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(172)))), ((int)(((byte)(182)))));
      this.tpsLabelLabel.Size = new System.Drawing.Size(77, 24);
      this.tpsLabelLabel.TabIndex = 6;
      this.tpsLabelLabel.TextAlignment = System.Drawing.ContentAlignment.TopLeft;
      this.tpsLabelLabel.Title = "Label:";
       
      // tpsLabelStatusValue
       
      this.tpsLabelStatusValue.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.tpsLabelStatusValue.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font9;
      this.tpsLabelStatusValue.Location = new System.Drawing.Point(122, 55);
      this.tpsLabelStatusValue.Multiline = true;
      this.tpsLabelStatusValue.Name = "tpsLabelStatusValue";
      this.tpsLabelStatusValue.SelectionColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(172)))), ((int)(((byte)(182)))));
      this.tpsLabelStatusValue.Size = new System.Drawing.Size(248, 24);
      this.tpsLabelStatusValue.TabIndex = 5;
      this.tpsLabelStatusValue.TextAlignment = System.Drawing.ContentAlignment.TopLeft;
      this.tpsLabelStatusValue.Title = "";
       
      // tpsLabelStatus
       
      this.tpsLabelStatus.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.tpsLabelStatus.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font9;
      this.tpsLabelStatus.Location = new System.Drawing.Point(16, 55);
      this.tpsLabelStatus.Multiline = true;
      this.tpsLabelStatus.Name = "tpsLabelStatus";
      this.tpsLabelStatus.SelectionColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(172)))), ((int)(((byte)(182)))));
      this.tpsLabelStatus.Size = new System.Drawing.Size(100, 24);
      this.tpsLabelStatus.TabIndex = 4;
      this.tpsLabelStatus.TextAlignment = System.Drawing.ContentAlignment.TopLeft;
      this.tpsLabelStatus.Title = "Status:";
       
      // tpsLabelSerialNumberIdValue
       
      this.tpsLabelSerialNumberIdValue.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.tpsLabelSerialNumberIdValue.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font9;
      this.tpsLabelSerialNumberIdValue.Location = new System.Drawing.Point(122, 33);
      this.tpsLabelSerialNumberIdValue.Multiline = true;
      this.tpsLabelSerialNumberIdValue.Name = "tpsLabelSerialNumberIdValue";
      this.tpsLabelSerialNumberIdValue.SelectionColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(172)))), ((int)(((byte)(182)))));
      this.tpsLabelSerialNumberIdValue.Size = new System.Drawing.Size(100, 24);
      this.tpsLabelSerialNumberIdValue.TabIndex = 3;
      this.tpsLabelSerialNumberIdValue.TextAlignment = System.Drawing.ContentAlignment.TopLeft;
      this.tpsLabelSerialNumberIdValue.Title = "";
       
      // tpsLabelSerialNumberId
       
      this.tpsLabelSerialNumberId.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.tpsLabelSerialNumberId.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font9;
      this.tpsLabelSerialNumberId.Location = new System.Drawing.Point(15, 33);
      this.tpsLabelSerialNumberId.Multiline = true;
      this.tpsLabelSerialNumberId.Name = "tpsLabelSerialNumberId";
      this.tpsLabelSerialNumberId.SelectionColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(172)))), ((int)(((byte)(182)))));
      this.tpsLabelSerialNumberId.Size = new System.Drawing.Size(100, 24);
      this.tpsLabelSerialNumberId.TabIndex = 2;
      this.tpsLabelSerialNumberId.TextAlignment = System.Drawing.ContentAlignment.TopLeft;
      this.tpsLabelSerialNumberId.Title = "Address:";
       
      // tpsLabelNameValue
       
      this.tpsLabelNameValue.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.tpsLabelNameValue.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font9;
      this.tpsLabelNameValue.Location = new System.Drawing.Point(122, 14);
      this.tpsLabelNameValue.Multiline = true;
      this.tpsLabelNameValue.Name = "tpsLabelNameValue";
      this.tpsLabelNameValue.SelectionColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(172)))), ((int)(((byte)(182)))));
      this.tpsLabelNameValue.Size = new System.Drawing.Size(290, 24);
      this.tpsLabelNameValue.TabIndex = 1;
      this.tpsLabelNameValue.TextAlignment = System.Drawing.ContentAlignment.TopLeft;
      this.tpsLabelNameValue.Title = "";
       
      // tpsLabelName
       
      this.tpsLabelName.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.tpsLabelName.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font9;
      this.tpsLabelName.Location = new System.Drawing.Point(16, 14);
      this.tpsLabelName.Multiline = true;
      this.tpsLabelName.Name = "tpsLabelName";
      this.tpsLabelName.SelectionColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(172)))), ((int)(((byte)(182)))));
      this.tpsLabelName.Size = new System.Drawing.Size(77, 24);
      this.tpsLabelName.TabIndex = 0;
      this.tpsLabelName.TextAlignment = System.Drawing.ContentAlignment.TopLeft;
      this.tpsLabelName.Title = "Name:";
       
      // groupBoxConfiguration
       
      this.groupBoxConfiguration.Controls.Add(this.textBoxNewDeviceName);
      this.groupBoxConfiguration.Controls.Add(this.buttonDeviceName);
      this.groupBoxConfiguration.Controls.Add(this.comboBox_ConfNewDevice);
      this.groupBoxConfiguration.Controls.Add(this.radioButtonUpdateDevice);
      this.groupBoxConfiguration.Controls.Add(this.radioButtonNewDevice);
      this.groupBoxConfiguration.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font11;
      this.groupBoxConfiguration.HorizontalAlign = DRAVEVIO.Robotics.Tps.Windows.Forms.HorAlign.Justify;
      this.groupBoxConfiguration.LineStyle = DRAVEVIO.Robotics.Tps.Windows.Forms.LineStyle.GroupBox;
      this.groupBoxConfiguration.Location = new System.Drawing.Point(3, 105);
      this.groupBoxConfiguration.Name = "groupBoxConfiguration";
      this.groupBoxConfiguration.Size = new System.Drawing.Size(633, 87);
      this.groupBoxConfiguration.Title = "Configuration";
      this.groupBoxConfiguration.VerticalAlign = DRAVEVIO.Robotics.Tps.Windows.Forms.VerAlign.Top;
       
      // textBoxNewDeviceName
       
      this.textBoxNewDeviceName.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font11b;
      this.textBoxNewDeviceName.Location = new System.Drawing.Point(250, 24);
      this.textBoxNewDeviceName.Name = "textBoxNewDeviceName";
      this.textBoxNewDeviceName.Size = new System.Drawing.Size(232, 24);
      this.textBoxNewDeviceName.TabIndex = 21;
       
      // buttonDeviceName
       
      this.buttonDeviceName.BackColor = System.Drawing.Color.White;
      this.buttonDeviceName.BackgroundImage = null;
      this.buttonDeviceName.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.buttonDeviceName.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font11b;
      this.buttonDeviceName.Image = null;
      this.buttonDeviceName.Location = new System.Drawing.Point(488, 26);
      this.buttonDeviceName.Name = "buttonDeviceName";
      this.buttonDeviceName.SelectionColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(172)))), ((int)(((byte)(182)))));
      this.buttonDeviceName.Size = new System.Drawing.Size(70, 21);
      this.buttonDeviceName.TabIndex = 4;
      this.buttonDeviceName.Text = "ABC....";
      this.buttonDeviceName.TextAlign = DRAVEVIO.Robotics.Tps.Windows.Forms.ContentAlignmentDRAVEVIO.MiddleLeft;
      this.buttonDeviceName.Click += new System.EventHandler(this.buttonDeviceName_Click);

      // comboBox_ConfNewDevice
       
      this.comboBox_ConfNewDevice.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.comboBox_ConfNewDevice.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font11b;
      this.comboBox_ConfNewDevice.Location = new System.Drawing.Point(250, 53);
      this.comboBox_ConfNewDevice.Name = "comboBox_ConfNewDevice";
      this.comboBox_ConfNewDevice.SelectionColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(172)))), ((int)(((byte)(182)))));
      this.comboBox_ConfNewDevice.Size = new System.Drawing.Size(232, 22);
      this.comboBox_ConfNewDevice.TabIndex = 2;
      this.comboBox_ConfNewDevice.Text = "comboBoxNewD";
       
      // radioButtonUpdateDevice
       
      this.radioButtonUpdateDevice.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.radioButtonUpdateDevice.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font11;
      this.radioButtonUpdateDevice.Location = new System.Drawing.Point(11, 55);
      this.radioButtonUpdateDevice.Name = "radioButtonUpdateDevice";
      this.radioButtonUpdateDevice.SelectionColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(172)))), ((int)(((byte)(182)))));
      this.radioButtonUpdateDevice.Size = new System.Drawing.Size(148, 22);
      this.radioButtonUpdateDevice.TabIndex = 1;
      this.radioButtonUpdateDevice.Text = "Update device:";
      this.radioButtonUpdateDevice.CheckedChanged += new System.EventHandler(this.radioButtonUpdateDevice_CheckedChanged);
      
      // radioButtonNewDevice
       
      this.radioButtonNewDevice.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.radioButtonNewDevice.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font11;
      this.radioButtonNewDevice.Location = new System.Drawing.Point(11, 27);
      this.radioButtonNewDevice.Name = "radioButtonNewDevice";
      this.radioButtonNewDevice.SelectionColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(172)))), ((int)(((byte)(182)))));
      this.radioButtonNewDevice.Size = new System.Drawing.Size(189, 22);
      this.radioButtonNewDevice.TabIndex = 0;
      this.radioButtonNewDevice.Text = "Configure new device:";
      this.radioButtonNewDevice.CheckedChanged += new System.EventHandler(this.radioButtonNewDevice_CheckedChanged);

      // tpsLabelCreateSignal
       
      this.tpsLabelCreateSignal.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.tpsLabelCreateSignal.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font11;
      this.tpsLabelCreateSignal.Location = new System.Drawing.Point(12, 29);
      this.tpsLabelCreateSignal.Multiline = true;
      this.tpsLabelCreateSignal.Name = "tpsLabelCreateSignal";
      this.tpsLabelCreateSignal.SelectionColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(172)))), ((int)(((byte)(182)))));
      this.tpsLabelCreateSignal.Size = new System.Drawing.Size(217, 24);
      this.tpsLabelCreateSignal.TabIndex = 8;
      this.tpsLabelCreateSignal.TextAlignment = System.Drawing.ContentAlignment.TopLeft;
      this.tpsLabelCreateSignal.Title = "Using name prefix:";

      // button_SignalPrefix
       
      this.button_SignalPrefix.BackColor = System.Drawing.Color.White;
      this.button_SignalPrefix.BackgroundImage = null;
      this.button_SignalPrefix.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.button_SignalPrefix.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font11b;
      this.button_SignalPrefix.Image = null;
      this.button_SignalPrefix.Location = new System.Drawing.Point(489, 31);
      this.button_SignalPrefix.Name = "button_SignalPrefix";
      this.button_SignalPrefix.SelectionColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(172)))), ((int)(((byte)(182)))));
      this.button_SignalPrefix.Size = new System.Drawing.Size(70, 21);
      this.button_SignalPrefix.TabIndex = 10;
      this.button_SignalPrefix.Text = "ABC....";
      this.button_SignalPrefix.TextAlign = DRAVEVIO.Robotics.Tps.Windows.Forms.ContentAlignmentDRAVEVIO.MiddleLeft;
      this.button_SignalPrefix.Click += new System.EventHandler(this.button_SignalPrefix_Click);
      
      // tpsLabel_SigNameEx
       
      this.tpsLabel_SigNameEx.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.tpsLabel_SigNameEx.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font11;
      this.tpsLabel_SigNameEx.Location = new System.Drawing.Point(11, 59);
      this.tpsLabel_SigNameEx.Multiline = true;
      this.tpsLabel_SigNameEx.Name = "tpsLabel_SigNameEx";
      this.tpsLabel_SigNameEx.SelectionColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(172)))), ((int)(((byte)(182)))));
      this.tpsLabel_SigNameEx.Size = new System.Drawing.Size(557, 36);
      this.tpsLabel_SigNameEx.TabIndex = 11;
      this.tpsLabel_SigNameEx.TextAlignment = System.Drawing.ContentAlignment.TopLeft;
      this.tpsLabel_SigNameEx.Title = "(New signals will be connected to the last unmapped points of the device or extension. Naming ex. \"{0}DI1\", \"{0}DI2\" etc.)";
      this.tpsLabel_SigNameEx.WordWrap = true;

      // groupBoxCreateSignal
       
      this.groupBoxCreateSignal.Controls.Add(this.textBoxSignalPrefixName);
      this.groupBoxCreateSignal.Controls.Add(this.button_SignalPrefix);
      this.groupBoxCreateSignal.Controls.Add(this.tpsLabel_SigNameEx);
      this.groupBoxCreateSignal.Controls.Add(this.tpsLabelCreateSignal);
      this.groupBoxCreateSignal.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font11;
      this.groupBoxCreateSignal.HorizontalAlign = DRAVEVIO.Robotics.Tps.Windows.Forms.HorAlign.Justify;
      this.groupBoxCreateSignal.LineStyle = DRAVEVIO.Robotics.Tps.Windows.Forms.LineStyle.GroupBox;
      this.groupBoxCreateSignal.Location = new System.Drawing.Point(3, 198);
      this.groupBoxCreateSignal.Name = "groupBoxCreateSignal";
      this.groupBoxCreateSignal.Size = new System.Drawing.Size(634, 109);
      this.groupBoxCreateSignal.Title = "Create I/O Signals";
      this.groupBoxCreateSignal.VerticalAlign = DRAVEVIO.Robotics.Tps.Windows.Forms.VerAlign.Top;
      
      // textBoxSignalPrefixName
       
      this.textBoxSignalPrefixName.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font11b;
      this.textBoxSignalPrefixName.Location = new System.Drawing.Point(251, 29);
      this.textBoxSignalPrefixName.Name = "textBoxSignalPrefixName";
      this.textBoxSignalPrefixName.Size = new System.Drawing.Size(232, 24);
      this.textBoxSignalPrefixName.TabIndex = 22;
      this.textBoxSignalPrefixName.TextChanged += new System.EventHandler(SignalNameTextChanged);
    }

    /// <summary>
    /// Opens the on-screen keyboard for whichever field iAlphaPad names. The same iAlphaPad value
    /// later tells Alphapad_Closed where to write the result, so it must not change while the pad
    /// is open.
    /// </summary>
    private void OpenAlphaPad()
    {
      try
      {
        AlphaPad p = new AlphaPad();
        // Preloads the signal prefix, then switches to the device name when iAlphaPad is 0. Any
        // other value, -1 included, edits the prefix.
        p.SelectedText = textBoxSignalPrefixName.Text;
        if (iAlphaPad == 0)
        {
          p.SelectedText = textBoxNewDeviceName.Text;
        }
        p.Closing += new CancelEventHandler(Alphapad_Closing);
        p.Closed += new EventHandler(Alphapad_Closed);
        p.Text = this.Text;
        p.Icon = base.Icon;
        // ShowMe returns control here. The chosen text is applied later in Alphapad_Closed.
        p.ShowMe(this);
      }
      catch (Exception e)
      {
        ExceptionHelp.HandleException(this, "OpenAlphaPad", e);
      }
    }

    /// <summary>
    /// Marks the device-name field as the target before opening the pad.
    /// </summary>
    private void buttonDeviceName_Click(object sender, System.EventArgs e)
    {
      iAlphaPad = 0;
      OpenAlphaPad();
    }

    /// <summary>
    /// Marks the signal-prefix field as the target before opening the pad.
    /// </summary>
    private void button_SignalPrefix_Click(object sender, System.EventArgs e)
    {
      iAlphaPad = 1;
      OpenAlphaPad();
    }


    /// <summary>
    /// Second half of construction. It puts the group boxes InitializeComponent built into
    /// MainPanel, resumes their suspended layout, and labels the action and cancel items.
    /// </summary>
    private void ABBinit()
    {
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
      this.BackColor = System.Drawing.SystemColors.Window;
      this.MainPanel.Controls.Add(this.groupBoxConfiguration);
      this.MainPanel.Controls.Add(this.groupBoxDeviceDetails);
      this.MainPanel.Controls.Add(this.groupBoxCreateSignal);
      this.Size = new System.Drawing.Size(640, 390);
      this.groupBoxDeviceDetails.ResumeLayout(false);
      this.groupBoxConfiguration.ResumeLayout(false);
      this.groupBoxCreateSignal.ResumeLayout(false);
      this.ResumeLayout(false);

      // Both dialog buttons start enabled. UpdateCfgTypeInfos later enables ActionItem again for a
      // local device.
      this.ActionItemEnabled = true;
      this.CancelItemEnabled = true;
      this.ActionItem.Text = "Configure";
      this.CancelItem.Text = "Close";
    }// DRAVEVIOInit()

    private void Alphapad_Closing(object sender, CancelEventArgs e)
    {
      try
      {
        AlphaPad p = (AlphaPad)sender;
        DialogResult result = p.DialogResult;
      }
      catch (Exception ex)
      {
        ExceptionHelp.HandleException(this, "Alphapad_Closing", ex);
      }
    }

    /// <summary>
    /// Copies the pad text back only on OK. An iAlphaPad of 0 writes the device name and anything
    /// else writes the prefix. The pad is disposed on every close, whatever the result.
    /// </summary>
    private void Alphapad_Closed(object sender, EventArgs e)
    {
      try
      {
        AlphaPad p = sender as AlphaPad;
        if (p.DialogResult == DialogResult.OK)
        {
          if (iAlphaPad == 0)
          {
            textBoxNewDeviceName.Text = p.SelectedText;
          }
          else
          {
            textBoxSignalPrefixName.Text = p.SelectedText;
          }
        }
        p.Dispose();
      }
      catch (Exception ex)
      {
        ExceptionHelp.HandleException(this, "Alphapad_Closed", ex);
      }
    }

    /// <summary>
    /// Keeps the naming example in step with the prefix. For example, the prefix "Dev" shows
    /// "DevDI1", "DevDI2", which is the same name scheme ConfigureDevice uses.
    /// </summary>
    private void SignalNameTextChanged(object sender, System.EventArgs e)
    {
        tpsLabel_SigNameEx.Title = string.Format("(New signals will be connected to the last unmapped points of the device or extension. Naming ex. \"{0}DI1\", \"{0}DI2\" etc.)", textBoxSignalPrefixName.Text);
    }

    #endregion Event Handling

    #region ITacDialog Members

    /// <summary>
    /// The interface hooks do no work. CloseDialog always reports a null result object.
    /// </summary>
    void ITacDialog.OpenDialog()
    {
    }

    void ITacDialog.CloseDialog(out object dialogResultObject)
    {
      dialogResultObject = null;
    }
    #endregion

    #region Private methods

    /// <summary>
    /// Reads the DeviceType attribute and accepts only two fixed combinations of type, ProductCode
    /// and VendorId, compared as strings. Any other type, a mismatch or a query exception gives
    /// false.
    /// </summary>
    private bool IsLocalDevice(IODataInfo di)
    {
      try
      {
        string deviceType = _dclIO.GetIOUnitConfigurationAttribute(di, "DeviceType");

        if (deviceType == "12")
        {
          return _dclIO.GetIOUnitConfigurationAttribute(di, "ProductCode") == "29" &&
              _dclIO.GetIOUnitConfigurationAttribute(di, "VendorId") == "75";
        }
        else if (deviceType == "43")
        {
          return _dclIO.GetIOUnitConfigurationAttribute(di, "ProductCode") == "1" &&
              _dclIO.GetIOUnitConfigurationAttribute(di, "VendorId") == "613";
        }
        
      }
      catch (Exception e)
      {
        ExceptionHelp.HandleException(this, "IsLocalDevice", e);
      }
      return false;
    }


      /// <summary>
      /// Converts a run of hex digits, two per byte, into bytes. For example, "8400" gives {0x84,
      /// 0x00}. An odd length, null input or a non-hex character gives null, and an empty string
      /// gives an empty array.
      /// </summary>
      public byte[] ConvertHexStringToByteArray(string hexString)
      {
          try
          {
              if ((hexString.Length % 2) != 0)
              {

                  return null;
              }

              byte[] data = new byte[hexString.Length / 2];
              for (int index = 0; index < data.Length; index++)
              {

                  string byteValue = hexString.Substring(index * 2, 2);
                  // Parsing uses the invariant culture, so the result does not depend on the
                  // controller's locale.
                  data[index] = byte.Parse(byteValue, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
              }

              return data;
          }
          catch (Exception e)
          {
              ExceptionHelp.HandleException(this, "ConvertHexStringToByteArray", e);
          }
          return null;
      }


      /// <summary>
      /// Convert the configuration strings read from xml to byte array
      /// one hex char presents nibbles, so one string contains 2 bytes/2 chars
      /// </summary>
      /// <param name="cfg"></param>
      /// <returns></returns>
      private List<byte> ConvertHexListToByteList(List<string> cfg)
      {

          // Joins the bytes of every token in order. For example, ["8400", "0100"] gives 84 00 01
          // 00. A token of odd length or with bad digits adds nothing and does not stop the rest.
          try
          {
              List<byte> cfgList = new List<byte>();
              foreach (string item in cfg)
              {
                  byte[] bytes = ConvertHexStringToByteArray(item);
                  if (bytes != null)
                  {
                      cfgList.AddRange(ConvertHexStringToByteArray(item));

                  }
              }
              return cfgList;
          }
          catch (Exception e)
          {
              ExceptionHelp.HandleException(this, "ConvertHexListToByteList", e);
          }
          return null;
      }

      /// <summary>
      /// Parses the device XML in two passes over the data. The first pass collects the Parameter
      /// elements into Attributes and the ConfigurationData hex tokens. The second pass decodes
      /// those bytes into modules and the total input and output bit sizes. It returns null when
      /// the module count in the first byte does not match the modules decoded, and on any
      /// exception.
      /// </summary>
      private LocalIOENIPDeviceInfo ReadXMLDeviceData(string sXML)
      {
          try
          {
              LocalIOENIPDeviceInfo deviceInfo = new LocalIOENIPDeviceInfo();
              deviceInfo.Attributes = new Dictionary<string, string>();

              int expectedNbrOfModules = 0;
              int foundNbrOfModules = 0;

              // Read whole data
              bool bFoundName = false;
              List<string> sConfigHex = new List<string>();

              using (XmlTextReader r = new XmlTextReader(new StringReader(sXML)))
              {
                  // With no resolver set, the reader fetches no external entities or DTDs while
                  // parsing.
                  r.XmlResolver = null;
                  bool bConfigFound = false;
                  while (r.Read())
                  {
                      if (r.NodeType == XmlNodeType.Element)
                      {
                          // The first element met, the document root, gives the device its name.
                          if (!bFoundName && !string.IsNullOrEmpty(r.Name))
                          {
                              bFoundName = true;
                              deviceInfo.Name = r.Name;
                          }

                          if (r.Name == "Parameter" && r.HasAttributes)
                          {
                              string sKey = r.GetAttribute("Name");
                              if (!string.IsNullOrEmpty(sKey))
                              {

                                  // ReadString takes the element's text. Dictionary.Add throws on
                                  // a repeated Name, and that exception ends the parse with null.
                                  string sValue = r.ReadString();
                                  r.MoveToContent();

                                  deviceInfo.Attributes.Add(sKey, sValue);

                                  // Config data could be split to several rows 
                                  // max 490 charr per line, 1 char presents nibble, 2 chars a byte
                                  // ... <Parameter Name="ConfigurationData_12">8400 0100 </Parameter> 
                                  if (!string.IsNullOrEmpty(sValue))
                                  {
                                      if (sKey.IndexOf("ConfigurationSize") > -1)
                                      {
                                          // ConfigurationSize sets how many hex tokens are kept.
                                          // It has to come before the data parameters, because
                                          // with the count still 0 the first token ends the
                                          // collection.
                                          expectedNbrOfModules = Convert.ToInt32(sValue);
                                      }
                                      if (sKey.IndexOf("ConfigurationData") > -1)
                                      {
                                          if (!bConfigFound)
                                          {
                                              // The data can be split over several
                                              // ConfigurationData parameters. Tokens are split on
                                              // single spaces and taken in document order until
                                              // exactly expectedNbrOfModules tokens are held, and
                                              // everything after that is ignored.
                                              string[] splittedConfigData = sValue.Split(' ');
                                              foundNbrOfModules += splittedConfigData.Length;
                                              foreach (string s in splittedConfigData)
                                              {
                                                  if (sConfigHex.Count == expectedNbrOfModules)
                                                  {
                                                      bConfigFound = true;
                                                      break;
                                                  }
                                                  sConfigHex.Add(s);
                                              }
                                          }
                                      }
                                  }
                              }
                          }
                      }
                  }
              }

              uint iNumberOfInput = 0;

              // contains e.g. second input "04 08 02 08 00 09 02 08 00", through NordEthernet module
              List<byte> byteList = ConvertHexListToByteList(sConfigHex);


              // Layout after byte 0, the module count: each module starts with an instance count
              // n, followed by n triples of code, point count and bits per point. Within the inner
              // loop k advances to the last byte read, and the outer k++ then moves to the next
              // module's count.
              for (int k = 1; k < byteList.Count; k++)
              {
                  if (byteList[k] == 0)
                  {
                      // A zero instance count ends decoding, as does a module whose triples would
                      // run past the end of the list.
                      break;
                  }

                  int numberOfInstances = byteList[k];
                  if (k + numberOfInstances * 3 >= byteList.Count)//checking that instances fits
                  {
                      break;
                  }

                  ModuleData moduleData = new ModuleData();

                  for (int j = 0; j < numberOfInstances; j++)
                  {
                      InstanceData instanceData = new InstanceData();
                      moduleData.Instances.Add(instanceData);
                      // Every instance of a module gets the same start bit: the larger of the
                      // input and output bit totals from the earlier modules. For example, a first
                      // module with 8 one-bit inputs makes the second module start at 8.
                      moduleData.DeviceMappingStart = iNumberOfInput;

                      // Codes outside the range from DiscreteInputPoint to AnalogOutputPoint
                      // become NotDefined. They add no bits, and ConfigureDevice skips them.
                      if (byteList[++k] >= (byte)InstanceCode.DiscreteInputPoint && byteList[k] <= (byte)InstanceCode.AnalogOutputPoint)
                      {
                          instanceData.Code = (InstanceCode)byteList[k];
                      }
                      else
                      {
                          instanceData.Code = InstanceCode.NotDefined;
                      }

                      instanceData.Count = byteList[++k];
                      instanceData.NumberOfBitsUsed = byteList[++k];

                      switch (instanceData.Code)
                      {
                          case InstanceCode.DiscreteInputPoint:
                          case InstanceCode.AnalogInputPoint:
                              // Bits add up as count times width. For example, 8 points of 1 bit
                              // add 8 and 2 points of 16 bits add 32.
                              deviceInfo.InputBitSize += instanceData.Count * instanceData.NumberOfBitsUsed;
                              break;
                          case InstanceCode.DiscreteOutputPoint:
                          case InstanceCode.AnalogOutputPoint:
                              deviceInfo.OutputBitSize += instanceData.Count * instanceData.NumberOfBitsUsed;
                              break;
                          default:
                              break;
                      }

                  }
                  iNumberOfInput = Math.Max(deviceInfo.InputBitSize, deviceInfo.OutputBitSize);
                  deviceInfo.Modules.Add(moduleData);
              }


              // An empty byte list makes this index throw, and the catch returns null.
              if (deviceInfo.Modules.Count != byteList[0])
              {
                  return null;
              }

              return deviceInfo;
          }
          catch (Exception e)
          {
              ExceptionHelp.HandleException(this, "ReadXMLDeviceData", e);
          }
          return null;
      }



      /// <summary>
      /// Locates the EIO domain and its ETHERNETIP_DEVICE and EIO_SIGNAL types. It then scans the
      /// existing device instances for one with the same Address, which counts as configured, and
      /// for instances with an identical configuration, which become candidates. Last it fills the
      /// detail labels and sets the radio buttons and combo box to match.
      /// </summary>
      private void UpdateCfgTypeInfos()
      {
          if (_cfgHelper == null)
          {
              _cfgHelper = new Cfg();
          }

          CfgDomain enipDomain = null;
          CfgDomainInfo[] cfgDomainInfos = _cfgHelper.Domains;
          CfgDomainInfo domainInfo = null;
          // The first domain of type EIO is used. If there is none, domainInfo stays null when it
          // is passed to CfgDomain.
          foreach (CfgDomainInfo di in cfgDomainInfos)
          {
              if (di.Type == CfgDomainType.EIO)
              {
                  domainInfo = di;
                  break;
              }
          }

          enipDomain = new CfgDomain(domainInfo);

          CfgTypeInfo[] types = enipDomain.Types;
          // Both fields start as empty type infos, so a type that is not found leaves a blank
          // CfgTypeInfo rather than null.
          _enipCfgTypeInfo = new CfgTypeInfo();
          _signalTypeInfo = new CfgTypeInfo();
          foreach (CfgTypeInfo i in types)
          {
              if (i.Name == "ETHERNETIP_DEVICE")
              {
                  // The parent type is set only when the template entry for the type holds a
                  // comma-separated pair.
                  if (CfgDomain._dictTemplateType.ContainsKey(i.Name) &&
                      CfgDomain._dictTemplateType[i.Name].IndexOf(',') != -1)
                  {
                      try
                      {
                          _enipCfgTypeInfo = i;
                          CfgTypeInfo inner = i;
                          string family;
                          // The part before the comma names the parent family. Its Url is the
                          // device type's Url with the type name replaced by that family.
                          string[] strArray = CfgDomain._dictTemplateType[i.Name].Split(new char[] { ',' });
                          string name = strArray[1];
                          family = strArray[0];

                          if (family != null)
                          {
                              inner.Name = family;
                              inner.Url = _enipCfgTypeInfo.Url.Replace(i.Name, family);
                              _enipCfgTypeInfo.ParentTypeOfDevice = inner;
                          }
                      }
                      catch (Exception e)
                      {
                          ExceptionHelp.HandleException(this, "ViewItem_Click update parent", e);
                      }
                  }

                  
              }
              if (i.Name == "EIO_SIGNAL")
              {
                  _signalTypeInfo = i;
              }
          }


          // Every later read of device instances goes through this CfgType, built from the type
          // info chosen above.
          CfgType ethernetIpDeviceCfgType = new CfgType(_enipCfgTypeInfo);

          bool isDeviceConfigured = false;
          List<string> idleCandidateList = new List<string>();
          string valueInDB = "";
          string configuredName = _deviceData.Name;
          for (int i = 0; i < ethernetIpDeviceCfgType.Instances.Length; i++)
          {
              ethernetIpDeviceCfgType.GetParameter(ethernetIpDeviceCfgType.Instances[i].Name, "Address", out valueInDB);
              // Matching the Address marks the device as configured. If several instances match,
              // the last one wins as configuredName.
              if (_deviceData.Attributes["Address"] == valueInDB)
              {
                  isDeviceConfigured = true;
                  configuredName = ethernetIpDeviceCfgType.Instances[i].Name;
              }

              int deviceConfigurationSize = Convert.ToInt32(_deviceData.Attributes["ConfigurationSize"]);
              ethernetIpDeviceCfgType.GetParameter(
                ethernetIpDeviceCfgType.Instances[i].Name, "ConfigurationSize", out valueInDB);
              int instanceConfigurationSize = Convert.ToInt32(valueInDB);
              bool idleMatch = false;
            
              // An instance becomes a candidate only when its ConfigurationSize matches and every
              // ConfigurationData parameter matches the device value exactly. A single mismatch,
              // or no ConfigurationData key at all, leaves idleMatch false.
              if (deviceConfigurationSize == instanceConfigurationSize)
              {
                  foreach (string s in _deviceData.Attributes.Keys)
                  {
                      if (s.IndexOf("ConfigurationData") > - 1)
                      {
                        ethernetIpDeviceCfgType.GetParameter(ethernetIpDeviceCfgType.Instances[i].Name, s, out valueInDB);
                        if (valueInDB == _deviceData.Attributes[s])
                        {
                            idleMatch = true;
                        }
                        else
                        {
                            idleMatch = false;
                            break;
                        }
                      }
                  }

                  
              }
              if (idleMatch)
              {
                  idleCandidateList.Add(ethernetIpDeviceCfgType.Instances[i].Name);
              }
          }

          this.tpsLabelNameValue.Text = _deviceData.Name;
          this.tpsLabelSerialNumberIdValue.Text = _deviceData.Attributes["Address"];
          this.tpsLabelValue.Text = _deviceData.Attributes["Label"];
          
          // Default state: the new-device controls are enabled and the update controls are
          // disabled. The two branches below then change this.
          radioButtonNewDevice.Enabled = true;
          this.textBoxNewDeviceName.Enabled = true;
          this.buttonDeviceName.Enabled = true;
          this.radioButtonUpdateDevice.Enabled = false;
          comboBox_ConfNewDevice.Enabled = false;
          ActionItem.Enabled = true;

          // For a configured device only the update path is offered, and the combo box is fixed to
          // the instance with the same Address. Its Label is read from the database and replaces
          // the device's own Label.
          if (isDeviceConfigured)
          {
              tpsLabelStatusValue.Text = "Configured";
              string sValuetmp = "";
              ethernetIpDeviceCfgType.GetParameter(configuredName, "Label", out sValuetmp);
              tpsLabelValue.Text = sValuetmp;

              radioButtonNewDevice.Enabled = false;
              radioButtonNewDevice.Checked = false;
              textBoxNewDeviceName.Enabled = false;
              buttonDeviceName.Enabled = false;

              radioButtonUpdateDevice.Enabled = true;
              radioButtonUpdateDevice.Checked = true;
              comboBox_ConfNewDevice.Enabled = true;
              comboBox_ConfNewDevice.Items.Add(configuredName);
              comboBox_ConfNewDevice.SelectedIndex = 0;
              textBoxNewDeviceName.Text = "";
          }
          else
          {
              // For an unconfigured device the new-device path is checked with the device's own
              // name filled in. Update is offered only when an instance with the same
              // configuration exists, and the first candidate is preselected.
              tpsLabelStatusValue.Text = "Not configured";
              textBoxNewDeviceName.Text = _deviceData.Name;
              radioButtonNewDevice.Checked = true;

              if (idleCandidateList.Count > 0)
              {
                  radioButtonUpdateDevice.Enabled = true;
                  comboBox_ConfNewDevice.Enabled = true;
                  comboBox_ConfNewDevice.Items.Clear();                 

                  foreach (string i in idleCandidateList)
                  {
                      comboBox_ConfNewDevice.Items.Add(i);

                  }
                  comboBox_ConfNewDevice.SelectedIndex = 0;
              }
          }
      }

      /// <summary>
      /// Writes the device instance and its signals to the configuration database. It returns false
      /// on an empty name or on any exception, and true once all writes are done. It depends on
      /// _deviceData, _enipCfgTypeInfo and _signalTypeInfo, which Init sets.
      /// </summary>
      private bool ConfigureDevice(string deviceName, bool newDevice)
      {
          try
          {
              if (string.IsNullOrEmpty(deviceName))
              {
                  return false;
              }
              CfgType ethernetIpDeviceCfgType = new CfgType(_enipCfgTypeInfo);

              // Bit sizes are rounded up to whole bytes. For example, 12 input bits give 12 / 8 =
              // 1, and since 1 * 8 < 12 the size becomes 2 bytes.
              uint inByteSize = _deviceData.InputBitSize / 8;
              uint outByteSize = _deviceData.OutputBitSize / 8;
              if (inByteSize * 8 < _deviceData.InputBitSize)
              {
                  inByteSize++;
              }
              if (outByteSize * 8 < _deviceData.OutputBitSize)
              {
                  outByteSize++;
              }

              if (newDevice)
              {
                  // A new instance receives every decoded attribute except the two sizes, which
                  // are written afterwards from the rounded byte counts.
                  ethernetIpDeviceCfgType.CreateDefaultInstance(deviceName);
                  foreach (string att in _deviceData.Attributes.Keys)
                  {
                      if (att != "InputSize" && att != "OutputSize")
                      {
                          ethernetIpDeviceCfgType.SetParameter(deviceName, att, _deviceData.Attributes[att]);
                      }
                  }
              }
              else
              {
                  // An update keeps the instance's other parameters. It rewrites only the
                  // configuration data, Simulated and Address, taken from the device.
                  ethernetIpDeviceCfgType.SetParameter(deviceName, "ConfigurationSize", _deviceData.Attributes["ConfigurationSize"]);
                  foreach (string att in _deviceData.Attributes.Keys)
                  {
                      if (att.IndexOf("ConfigurationData") > -1)
                      {
                          ethernetIpDeviceCfgType.SetParameter(deviceName, att, _deviceData.Attributes[att]);
                      }
                  }

                  ethernetIpDeviceCfgType.SetParameter(deviceName, "Simulated", _deviceData.Attributes["Simulated"]);
                  ethernetIpDeviceCfgType.SetParameter(deviceName, "Address", _deviceData.Attributes["Address"]);
              }

              // signals must be placed in bytes, input or output, not mixed i.e bits
              ethernetIpDeviceCfgType.SetParameter(deviceName, "InputSize", inByteSize.ToString());
              // Both paths end with the rounded sizes, so the values stored always cover every
              // decoded bit.
              ethernetIpDeviceCfgType.SetParameter(deviceName, "OutputSize", outByteSize.ToString());

              //Now create signals
              int[] signalCounter = { 1, 1, 1, 1 };
              // The order of the tags follows the order of the InstanceCode values from
              // DiscreteInputPoint onwards. Each tag keeps its own counter, starting at 1, across
              // all modules.
              string[] signalTags = { "DI", "DO", "AI", "AO" };
              CfgType signalCfg = new CfgType(_signalTypeInfo);
              foreach (var m in _deviceData.Modules)
              {
                  foreach (var instance in m.Instances)
                  {
                      if (instance.Code == InstanceCode.NotDefined)
                          continue;
                      // The offset of the code from DiscreteInputPoint picks both the tag and its
                      // counter.
                      int tagIndex = instance.Code - InstanceCode.DiscreteInputPoint;
                      string tag = signalTags[tagIndex];
                      // The bit position starts again at the module's start for each instance and
                      // then moves forward by NumberOfBitsUsed for each point.
                      uint deviceStartBit = m.DeviceMappingStart;
                      for (int i = 0; i < instance.Count; i++)
                      {
                          // For example, the prefix "Dev" with two digital inputs gives DevDI1 and
                          // DevDI2. The prefix box is read at this point, not from the device
                          // name.
                          string signalName = textBoxSignalPrefixName.Text + tag + (signalCounter[tagIndex]++);

                          int startBit = (int)deviceStartBit;
                          int stopBit = startBit + (int)instance.NumberOfBitsUsed - 1;
                          deviceStartBit = (uint)(stopBit + 1);
                          // A one-bit point maps to a single bit such as "8", and a wider point to
                          // a range. A 16-bit point starting at 8 maps to "8-23".
                          string bitSpec = startBit == stopBit ? startBit.ToString() : (startBit + "-" + stopBit);

                          signalCfg.CreateDefaultInstance(signalName);
                          signalCfg.SetParameter(signalName, "Device", deviceName);
                          signalCfg.SetParameter(signalName, "DeviceMap", bitSpec);
                          signalCfg.SetParameter(signalName, "SignalType", tag);
                      }
                  }
              }

              return true;
          }
          catch (GeneralException ge)
          {
              // Library GeneralExceptions are handled, while other exceptions go to
              // GenerateException. Both paths return false.
              ExceptionHelp.HandleException(this, "ConfigureNewDevice", ge);
          }
          catch (Exception e)
          {
              ExceptionHelp.GenerateException(this, "ConfigureNewDevice", e);
          }
          return false;
      }

      private void UpdateDeviceData(string sDeviceXmlData)
      {
          // read device data, find the device that matches in database, if any
          try
          {
              if (_deviceData == null)
              {
                  _deviceData = new LocalIOENIPDeviceInfo();
              }

              // The result of ReadXMLDeviceData replaces the field, so a decode failure leaves
              // _deviceData null.
              _deviceData = ReadXMLDeviceData(sDeviceXmlData);

          }
          catch (GeneralException ge)
          {
              ExceptionHelp.HandleException(this, "UpdateDeviceData", ge);
          }
          catch (Exception e)
          {
              ExceptionHelp.GenerateException(this, "UpdateDeviceData", e);
          }
      }

      /// <summary>
      /// Choosing a new device copies the typed device name into the signal prefix.
      /// </summary>
      private void radioButtonNewDevice_CheckedChanged(object sender, EventArgs e)
      {
          textBoxSignalPrefixName.Text = textBoxNewDeviceName.Text;
      }

      /// <summary>
      /// Choosing an update clears the prefix, then fills it with the selected instance name when
      /// one is shown.
      /// </summary>
      private void radioButtonUpdateDevice_CheckedChanged(object sender, EventArgs e)
      {
          textBoxSignalPrefixName.Text = "";
          string strConfNewDevice = comboBox_ConfNewDevice.Text;         
          if (!string.IsNullOrEmpty(strConfNewDevice ))
          {
              textBoxSignalPrefixName.Text = strConfNewDevice;
          }
      }
    #endregion
  }



}
