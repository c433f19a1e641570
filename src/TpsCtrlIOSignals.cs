/*
 * A Windows Forms tab-page control that lists the I/O signals, units and buses of an IOSystem and
 * lets the operator act on the selected row through a five-slot command bar: write values,
 * simulate, enable or disable units, start buses and auto-configure. ShowSignals fills the list,
 * and the item-click handlers move the selection into _selIODataInfo. _adjustCommandBar then
 * relabels the slots, enables them and rebinds their click handlers based on item type, signal
 * filter, UAS rights, internal state and operating mode. Scrolling and column clicks move change
 * subscriptions so that only rows inside the ten-row visible window get live updates, and those
 * updates rewrite cells in place. Filter strings are read from and written back to front-panel
 * system settings. The constructor must build the command bar before any code indexes
 * Menu.MenuItems[0] to [4].
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.WinCore.TPAppFwkRuntime;
using DRAVEVIO.Robotics.Dcl.IOSystem;
using DRAVEVIO.Robotics.Tps.Settings;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Dcl.Cfg;
using MenuItem = DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem;
using ListView = DRAVEVIO.Robotics.Tps.Windows.Forms.ListView;
using ListViewItem = DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem;
using Button = System.Windows.Forms.Button;
using TextBox = System.Windows.Forms.TextBox;
using Panel = System.Windows.Forms.Panel;
using Control = System.Windows.Forms.Control;

namespace DRAVEVIO.Robotics.Tps.Controls
{
	internal class TpsCtrlIOSignals : TpsCtrlTbPgDlg
	{
		#region Destructor

		/// <summary>
		/// Releases the settings objects, child views, overlay controls, buttons and pen this view
		/// owns, and sets each field to null so a repeated call finds nothing left to release. The
		/// IOSystem is disposed only when the constructor created it, because one passed in belongs
		/// to the caller. The controller's mode-change handler is detached, and the submenu under
		/// slot 4 is emptied. base.Dispose runs only when the control is not already disposed.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (this.IsDisposed == false)
				{
					if (false != disposing)
					{
						DclConsole.WriteLine("Dispose: TpsCtrlIOSignals");

						if (null != this._fpSysSettings)
						{
							this._fpSysSettings.Dispose();
						}
						this._fpSysSettings = null;

						if (null != this._fpSettings)
						{
							this._fpSettings.Dispose();
						}
						this._fpSettings = null;

						if (null != this._textbox)
						{
							this._textbox.Dispose();
						}
						this._textbox = null;

						if (null != this._ionumpad)
						{
							this._ionumpad.Dispose();
						}
						this._ionumpad = null;

						if (null != this._ioFilterPnl)
						{
							this._ioFilterPnl.Dispose();
						}
						this._ioFilterPnl = null;

						if (null != this._ctrlViewIOUnitState)
						{
							this._ctrlViewIOUnitState.Dispose();
						}
						this._ctrlViewIOUnitState = null;

						if (null != this._ctrlViewIOUnitSignals)
						{
							this._ctrlViewIOUnitSignals.Dispose();
						}
						this._ctrlViewIOUnitSignals = null;

						if (null != this._penSolidBorder)
						{
							this._penSolidBorder.Dispose();
						}
						this._penSolidBorder = null;

						if (null != this._enableIOUnitBtn)
						{
							this._enableIOUnitBtn.Dispose();
						}
						this._enableIOUnitBtn = null;

						if (null != this._disableIOUnitBtn)
						{
							this._disableIOUnitBtn.Dispose();
						}
						this._disableIOUnitBtn = null;

						if (null != this._startIOUnitBtn)
						{
							this._startIOUnitBtn.Dispose();
						}
						this._startIOUnitBtn = null;

						if (null != this._stopIOUnitBtn)
						{
							this._stopIOUnitBtn.Dispose();
						}
						this._stopIOUnitBtn = null;

						if (null != this._ioUnitFuncPnl)
						{
							this._ioUnitFuncPnl.Dispose();
						}
						this._ioUnitFuncPnl = null;

						// Ownership rule: _bDclIOCreatedLocally is set only when the constructor
						// received a null IOSystem and created its own.
						if (this._bDclIOCreatedLocally)
						{
							if (null != this._dclIO)
							{
								this._dclIO.Dispose();
							}
							this._dclIO = null;
						}

						if (null != this._dclCtrl)
						{
							this._dclCtrl.Dispose();
							this._dclCtrl.OperatingModeChange -= new Dcl.Controller.OperatingModeChangeHandler(this._dclCtrl_OperatingModeChange);
						}
						this._dclCtrl = null;

						// Slot 4 holds submenu items built at run time for unit actions or bus
						// configuration. They are cleared here, before the base class tears the
						// menu down.
						if ((null != this.Menu) && this.Menu.MenuItems[4].MenuItems.Count > 0)
						{
							this.Menu.MenuItems[4].MenuItems.Clear();
						}
					}
					base.Dispose(disposing);
				}
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "Dispose", ex);
			}
		}

		#endregion

		#region Public and Internal Methods

		/// <summary>
		/// Draws a one-pixel black frame around the unit function panel while it is visible.
		/// Example: a panel at (361, 50) sized 278x200 gives the rectangle (360, 49, 280, 202),
		/// which lies just outside the panel on all four sides.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			try
			{
				if (this._ioUnitFuncPnl != null && this._ioUnitFuncPnl.Visible == true)
				{
					// The rectangle is computed on the first paint after the panel exists and is
					// reused afterwards. No shown code moves the panel once it is created.
					if (this._borderRect == Rectangle.Empty)
					{
						this._borderRect = new Rectangle(this._ioUnitFuncPnl.Location.X - 1, this._ioUnitFuncPnl.Location.Y - 1, this._ioUnitFuncPnl.Width + 2, this._ioUnitFuncPnl.Height + 2);
					}

					e.Graphics.DrawRectangle(this._penSolidBorder, this._borderRect);
				}
			}
			catch (Exception ex)
			{
				ExceptionHelp.HandleException(this, "OnPaint", ex);
			}
			// The base paint runs even if drawing the border fails, because the exception is
			// handled rather than rethrown.
			base.OnPaint(e);
		}

		private void InitializeComponent()
		{

		}

		/// <summary>
		/// Hides the base ShowMe with new, so that the filter button in slot 0 and the filter panel
		/// are ready before the page appears. Under C# rules, a call made through a base-class
		/// reference skips these two steps.
		/// </summary>
		public new void ShowMe(Control newParent) 
		{
			try
			{
				this._initFilterPanelMenuItem_Invoke();
				this._initFilterPanel();

				base.ShowMe(newParent);
			}
			catch (GeneralException ex)
			{
				ExceptionHelp.ReThrowException(this, "ShowMe", ex);
			}
			catch(Exception ex)
			{
				ExceptionHelp.GenerateException(this, "ShowMe", ex);
			}
		}

		#endregion

		#region Event Handling

		/// <summary>
		/// An IODataInfo copy that also carries the name of the bus the unit sits on and the unit's
		/// access-level flags. _updateUnitActivateButton reads both of them to decide whether slot
		/// 2 can enable or disable the unit.
		/// </summary>
		public class TpsCtrlIOUnitInfo : IODataInfo
		{
			#region Private Data

			private string _bus;
			private IOAccessLevels _accessLevel;

			#endregion

			#region Constructor

			/// <summary>
			/// Copies Url, Name, Type and FilterType from the given info into the base. A null info
			/// fails while the base arguments are evaluated, before the try block is reached.
			/// </summary>
			public TpsCtrlIOUnitInfo(IODataInfo info, string bus, IOAccessLevels accessLevel)
				: base(info.Url, info.Name, info.Type, info.FilterType)
			{
				try
				{
					this._bus = bus;
					this._accessLevel = accessLevel;
				}
				catch (GeneralException gex)
				{
					ExceptionHelp.ReThrowException(this, "TpsCtrlIOUnitInfo", gex);
				}
				catch (Exception gex)
				{
					ExceptionHelp.GenerateException(this, "TpsCtrlIOUnitInfo", gex);
				}
			}

			#endregion

			#region Public & Internal Methods and Properties

			public string Bus { get { return this._bus; } }
			public IOAccessLevels AccessLevel { get { return this._accessLevel; } }

			/// <summary>
			/// Returns true only when the stored bus name equals "Local", compared
			/// case-sensitively. For such units, _updateUnitActivateButton blanks and disables slot
			/// 2.
			/// </summary>
			public bool IsBusLocal(IOSystem dclIO)
			{
				try
				{
					return this._bus == "Local";
				}
				catch (GeneralException)
				{
					return false;
				}
				catch (Exception)
				{
					return false;
				}
			}

			#endregion

		}

		#endregion

		#region Internal members

		/// <summary>
		/// Normal allows writes. ReadOnlyAuto leaves the block toggle to each signal's auto-mode
		/// write access (see _toggleBtnAllowed). ReadOnlySystemFailure makes the value and simulate
		/// handlers show a warning instead of writing.
		/// </summary>
		public enum InternalStateType { Normal, ReadOnlyAuto, ReadOnlySystemFailure };
		/// <summary>
		/// Text of the most recently clicked row. Each of the three item-click handlers records it.
		/// </summary>
		private string _lastClickedItem = string.Empty;

		/// <summary>
		/// Setting the state immediately re-applies the toggle rules to the current selection.
		/// Without this, the command bar would keep the toggle states of the previous state until
		/// the next click.
		/// </summary>
		public virtual InternalStateType InternalState
		{
			get { return this._internalState; }
			set 
			{
				try
				{
					this._internalState = value;

					if (this._bSelected)
					{
						// Only group and analog signals use slot 1 as a toggle, and it toggles
						// only in Normal state. Digital signals use slot 1 as a plain "0" button.
						if ((this._selIODataInfo.FilterType & IOFilterType.Group) > 0 || (this._selIODataInfo.FilterType & IOFilterType.Analog) > 0)
						{
							base.Menu.MenuItems[1].Toggle = ( InternalStateType.Normal == this._internalState ? true : false);
						}

						// block signal items
						base.Menu.MenuItems[3].Toggle = this._toggleBtnAllowed(this._selIODataInfo);

						// unit item
						if (this._selIODataInfo.Type == IODataType.IOUnit)
						{
							// For a unit row, slot 2's enabled state depends on the internal state
							// and the unit's access flags, so it is recomputed here without
							// rebinding its click handler.
							this._updateUnitActivateButton((TpsCtrlIOUnitInfo)this._selIODataInfo);
						}
						base.Invalidate();
					}
				}
				catch (Exception ex)
				{
					ExceptionHelp.GenerateException(this, "InternalState", ex);
				}
			}
		}

		private InternalStateType _internalState;

		#endregion

		#region Private & Protected Members 

		/// <summary>
		/// The IOSystem behind every read, write, block and subscription in this view. It may be
		/// supplied by the caller or created by the constructor.
		/// </summary>
		protected IOSystem _dclIO;
		private bool _bDclIOCreatedLocally;
		/// <summary>
		/// The current selection. The constructor seeds it with an empty IODataInfo so code that
		/// reads FilterType before any click does not get null. _prevIODataInfo holds the selection
		/// before the last click, and _adjustCommandBar compares the two filter types to decide
		/// whether to rebind handlers.
		/// </summary>
		protected IODataInfo _selIODataInfo = null;
		protected IODataInfo _prevIODataInfo = null;
		/// <summary>
		/// Maps each I/O unit name to the signals that unit reports. GetDeviceNameFromMap searches
		/// it to show the device of a signal.
		/// </summary>
		private Dictionary<string, IODataInfoCollection> _sigDictionary = new Dictionary<string,IODataInfoCollection>();
		/// <summary>
		/// Maps each unit name to true when the unit's search result has Type "Virtual".
		/// IsSignalVirtual reads it through the device name of a signal.
		/// </summary>
		private Dictionary<string, bool> _busvirtualDictionary = new Dictionary<string, bool>();

		/// <summary>
		/// The numeric editor and the text box overlay used to type group and analog values. Both
		/// are created on first use and reused afterwards.
		/// </summary>
		private TpsCtrlIONumEditor _ionumpad;
		private TextBox _textbox;

		/// <summary>
		/// UAS view level read from system settings. "Watch" together with a null _grantWriteIO
		/// hides the write controls.
		/// </summary>
		private string _uasViewLevel = string.Empty;

		protected TpsCtrlViewIOUnitState _ctrlViewIOUnitState;
		protected TpsCtrlViewIOUnitID _ctrlViewIOUnitID;
		protected TpsCtrlViewIOUnitSignals _ctrlViewIOUnitSignals;

		protected TpsCtrlIOFilterPanel _ioFilterPnl;

        protected TpsLabel _lblRegExp = null;
        protected TpsLabel _lbActFilter = null;

		/// <summary>
		/// Size of the row window that holds change subscriptions. Scrolling, change handling and
		/// InitSubscriptions all use this window.
		/// </summary>
		protected const int _maxVisibleListViewItems = 10;
		/// <summary>
		/// Index of the top row when subscriptions were last arranged. _onListviewScopeChanged
		/// compares the new top row with it to detect a one-row scroll.
		/// </summary>
		private int _topItemIndex = 0;

		// Strings
		private string _psDeactivatedStr = string.Empty;
		/// <summary>
		/// Localized labels for physical and logical states. _InitTextResources fills them once in
		/// the constructor, so state changes do not need a resource lookup.
		/// </summary>
		private string _psRunningStr = string.Empty;
		private string _psErrorStr = string.Empty;
		private string _psUnconnectedStr = string.Empty;
		private string _psUnconfiguredStr = string.Empty;
		private string _psStartupStr = string.Empty;
		private string _psInitStr = string.Empty;
		private string _psHaltedStr = string.Empty;
		private string _psUnknownStr = string.Empty;

		private string _lsEnabledStr = string.Empty;
		private string _lsDisabledStr = string.Empty;

		/// <summary>
		/// Property-key names that GetFilterFromFPSys matches literally in its switch to load the
		/// per-category filter strings below.
		/// </summary>
		private string[] _SignalFilters = new string[] { "_DIFILTER", "_DOFILTER", "_DOFILTER", "_AIFILTER", "_AOFILTER", "_GRPIFILTER", "_GRPOFILTER", "_MOSTCOMMONFILTER", "_SAFETYFILTER", "_ALIASFILTER", "_SIMULATEDFILTER" };

		/// <summary>
		/// Per-category filter strings loaded from system settings and passed to the filter panel
		/// in _initFilterPanel.
		/// </summary>
		private string digInputName = string.Empty;
		private string digOutputName = string.Empty;
		private string analogInputName = string.Empty;
		private string analogOutName = string.Empty;
		private string grpInputName = string.Empty;
		private string grpOutName = string.Empty;
		private string mostCommonName = string.Empty;
		private string safetySigName = string.Empty;
		private string aliasIOName = string.Empty;
		private string simulatedIOName = string.Empty;

		/// <summary>
		/// True while the numeric editor is open. While it is open, the list and every command slot
		/// are disabled, and a second press of slot 1 closes the editor instead of opening it.
		/// </summary>
		private bool _numpadVisible;

		/// <summary>
		/// Becomes true on the first row click. After that, the InternalState setter touches the
		/// command bar.
		/// </summary>
		private bool _bSelected;
		/// <summary>
		/// Result of the UAS write-IO rights check. When it is null, the write slots are hidden
		/// only if the view level is Watch.
		/// </summary>
		private DRAVEVIO.Robotics.Dcl.Controller.Grant _grantWriteIO = null;

		/// <summary>
		/// Panel of four unit buttons, built lazily by _init_ioUnitFuncPnl and toggled by
		/// _onViewUnitEditClick.
		/// </summary>
		private Panel _ioUnitFuncPnl;
		private Button _enableIOUnitBtn;
		private Button _disableIOUnitBtn;
		private Button _startIOUnitBtn;
		private Button _stopIOUnitBtn;

		private Pen _penSolidBorder;
		/// <summary>
		/// Cached frame around _ioUnitFuncPnl. It stays Rectangle.Empty until the first paint while
		/// the panel is visible.
		/// </summary>
		Rectangle _borderRect;

		#endregion

		#region constuctor...

		/// <summary>
		/// Builds the view in a fixed order. First it reads UAS rights and settings and seeds the
		/// selection fields with empty infos. Then it loads text resources and connects to the
		/// controller for mode changes. If no IOSystem is passed, it creates one and marks it as
		/// owned. Next come the layout combo box and the five command slots, then the border pen.
		/// Finally it subscribes to UAS file changes and builds the unit-to-signal map.
		/// </summary>
		public TpsCtrlIOSignals(IOSystem ioSystemRef)
		{
			try
			{
				// The en-US number format is used to parse cell text back into a double in
				// _on123Click. Cells are written with the invariant culture, which also uses '.'
				// as the decimal separator.
				this._nfiUS = new System.Globalization.CultureInfo("en-US", false).NumberFormat; 

				this._GetUASInfo();

				this._fpSysSettings = new FPIOFilterSettings();
				this._fpSettings = new TpsCtrlIOFPSettings();

				// in case a reference is not passed setting selIODataInfo to null could result in a NullReferenceException
				this._selIODataInfo = new IODataInfo();
				this._prevIODataInfo = new IODataInfo();

				InitializeComponent();
				this._InitTextResources();

				this._dclIO = ioSystemRef;
				this._dclCtrl = new Dcl.Controller();
				if (this._dclCtrl != null)
				{
					// The starting operating mode is stored so the digital-input and bus rules in
					// _adjustCommandBar work before any mode change arrives.
					this._currentOpMode = this._dclCtrl.OperatingMode;
					this._dclCtrl.OperatingModeChange += new DRAVEVIO.Robotics.Dcl.Controller.OperatingModeChangeHandler(this._dclCtrl_OperatingModeChange);
				}

				// Fallback: with no IOSystem from the caller, the view creates its own and takes
				// over disposing it.
				if (null == this._dclIO)
				{
					this._dclIO = new IOSystem();
					this._bDclIOCreatedLocally = true;
				}

				if (null != this._fpSettings)
				{
					this._setupLayoutComboBox();
				}

				if (null != this._dclIO)
				{
					// Creates the five menu slots that every later Menu.MenuItems[0..4] access
					// depends on, and hooks list scrolling to the subscription logic.
					this._setupCmdBarAndListview();
				}

				this._penSolidBorder = new Pen(Color.Black);
				this._borderRect = Rectangle.Empty;

				//////////////////////////////////////////////
				// Subscribe to UAS state changes
				TafReflector.SubscribeCategory(this, new TafReflectorEventHandler(this.UpdateMenuItemOnUASChange), "XML_FILE_CHANGED");
				//////////////////////////////////////////////

				this.InitializeSignalDeviceMap();
			}
			catch (Exception gex)
			{
				ExceptionHelp.GenerateException(this, "TpsCtrlIOSignals", gex);
			}
		}
		#endregion

		#region handle controller state...

		/// <summary>
		/// Stores the new operating mode and rebuilds the command bar for the selected row.
		/// Digital-input buttons depend on whether the mode is Auto, and bus scan/configure items
		/// depend on manual mode.
		/// </summary>
		private void _dclCtrl_OperatingModeChange(object sender, DRAVEVIO.Robotics.Dcl.Controller.OperatingModeTypeArgs e)
		{
			try
			{
				this._currentOpMode = this._dclCtrl.OperatingMode;

				// Initialize Command Bar but ensure the proper signal type
				if (null != this._listView.SelectedItem)
					this._adjustCommandBar((IODataInfo)this._listView.SelectedItem.Tag);
			}
			catch (DRAVEVIO.Robotics.GeneralException iex)
			{
				ExceptionHelp.ReThrowException(this, "_dclController_OperatingModeChange", iex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "_dclController_OperatingModeChange", ex);
			}
		}
		#endregion

		#region handle dclIO ...
		/// <summary>
		/// Rebuilds both lookup maps from scratch. For every unit, it stores the full signal list
		/// (filter NONE) and its virtual flag. Both dictionaries are cleared first, so calling this
		/// again does not hit duplicate keys on Add.
		/// </summary>
		private void InitializeSignalDeviceMap()
		{
            try
            {
                this._sigDictionary.Clear();
                this._busvirtualDictionary.Clear();
                IODataInfoCollection unitCollection = this._dclIO.IOUnits;

                foreach (IODataInfo unitinfo in unitCollection)
                {
                    IODataInfoCollection unitSignals = this._dclIO.GetSignals(unitinfo, IOFilterType.NONE);
                    this._sigDictionary.Add(unitinfo.Name, unitSignals);
                    this.UpdateDeviceType(unitinfo.Name);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelp.HandleException(this, "InitializeSignalDeviceMap", ex);
            }
		}

		/// <summary>
		/// Lists all units with empty search criteria and records, for the unit with the given
		/// name, whether its Type is "Virtual". A unit missing from the search result gets no
		/// entry.
		/// </summary>
		private void UpdateDeviceType(string unitName)
		{
			try
			{
				IOUnit[] searchUnits = new IOUnit[0];

				// With empty name strings, the search is not narrowed to any bus, so every unit is
				// returned and the loop below picks the matching name.
				this._dclIO.SearchUnits(UnitSearchMethod.BusName, string.Empty, string.Empty, string.Empty, false, false, out searchUnits);

				for (int i = 0; i < searchUnits.Length; i++)
				{
					if (searchUnits[i].Name.Equals(unitName))
					{
						if (searchUnits[i].Type.Equals("Virtual"))
						{
							this._busvirtualDictionary.Add(unitName, true);
						}
						else
						{
							this._busvirtualDictionary.Add(unitName, false);
						}
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionHelp.HandleException(this, "GetDeviceType", ex);
			}
		}
		#endregion

		#region handle the _ioFilterPnl...

		/// <summary>
		/// Follows the toggle state of slot 0: pressed shows the filter panel and raises it above
		/// the list, released hides it and sends it to the back.
		/// </summary>
		protected void _onFilterMenuItemClick(object sender, EventArgs e)
		{
			try
			{
				if (this.Menu.MenuItems[0].Pressed == true)
				{
					this._ioFilterPnl.Visible = true;
					this._ioFilterPnl.Show();
					this._ioFilterPnl.BringToFront();
				}
				else
				{
					this._ioFilterPnl.Visible = false;
					this._ioFilterPnl.SendToBack();
					this._ioFilterPnl.Hide();
				}
			}
			catch (Exception ex)
			{
				ExceptionHelp.HandleException(this, "_onFilterMenuItemClick", ex);
			}
		}

		#endregion

		#region handle the _listView...
		/// <summary>
		/// Refreshes one row after a signal change. The row index arrives boxed in sender, and the
		/// EventArgs are really IOSignalChangeEventArgs. The row is updated only if it still shows
		/// the signal whose URL changed, because the list may have been refilled since the event
		/// was queued.
		/// </summary>
		private void _onUpdateItem(object sender, EventArgs e)
		{
			try
			{
				ListViewItem item = this._listView.Items[(int)sender];
				IOSignalChangeEventArgs args = (IOSignalChangeEventArgs)e;

				if (((IODataInfo)item.Tag).Url == args.SignalInfo.Url)
				{
					Color valueColor = Color.Green;

					// Only columns showing Value or Device are rewritten, because Type and label
					// do not change with signal state.
					if (_fpSettings.SignalViewLayout.Column2.Property == "Value" || _fpSettings.SignalViewLayout.Column2.Property == "Device")
					{
						this._listView.Items[(int)sender].SubItems[1].Text = this.ParseColumnValue(_fpSettings.SignalViewLayout.Column2.Property, args.NewSignalState, (IODataInfo)item.Tag, out valueColor);
						// Only the second column gets the returned color: blue while the signal is
						// simulated, green otherwise.
						this._listView.Items[(int)sender].SubItems[1].ForeColor = valueColor;
					}

					if (_fpSettings.SignalViewLayout.Column3.Property == "Value" || _fpSettings.SignalViewLayout.Column3.Property == "Device")
					{
						this._listView.Items[(int)sender].SubItems[2].Text = this.ParseColumnValue(_fpSettings.SignalViewLayout.Column3.Property, args.NewSignalState, (IODataInfo)item.Tag, out valueColor);
					}

					if (_fpSettings.SignalViewLayout.Column4.Property == "Value" || _fpSettings.SignalViewLayout.Column4.Property == "Device")
					{
						this._listView.Items[(int)sender].SubItems[3].Text = this.ParseColumnValue(_fpSettings.SignalViewLayout.Column4.Property, args.NewSignalState, (IODataInfo)item.Tag, out valueColor);
					}

					// Invalidating only the row bounds repaints that row instead of the whole
					// list.
					this._listView.Invalidate(this._listView.Items[(int)sender].Bounds);
				}
			}
			catch (Exception ex)
			{
				ExceptionHelp.HandleException(this, "_onUpdateItem outer", ex);
			}
		}

		/// <summary>
		/// Returns the name of the first unit whose signal list contains a signal with exactly this
		/// name, or an empty string if none does. If a unit is not yet in the map, for example
		/// after a warm restart, the map is rebuilt before it is read.
		/// </summary>
		internal string GetDeviceNameFromMap(string signalname)
		{
			IODataInfoCollection unitCollection = this._dclIO.IOUnits;

			foreach (IODataInfo unitinfo in unitCollection)
			{
				if (!this._sigDictionary.ContainsKey(unitinfo.Name)) // a device added by a warm restart
					this.InitializeSignalDeviceMap();
				IODataInfoCollection unitSignals = this._sigDictionary[unitinfo.Name];
                foreach (IODataInfo signalinfo in unitSignals)
				{
					if (signalinfo.Name.Equals(signalname))
					{
						return unitinfo.Name;
					}
				}
			}

			return string.Empty;
		}

		/// <summary>
		/// Text for a Value or Device cell given a signal state. With good quality, Value is
		/// formatted with the analog or digital format and gets " (Sim)" and blue when blocked, and
		/// Device/DeviceName resolve the owning unit. Any other column name gives "X". With other
		/// quality, only DeviceName is resolved, Value stays empty apart from a possible " (Sim)",
		/// and everything else is "X".
		/// </summary>
		private string ParseColumnValue(string colName, Robotics.Dcl.IOSystem.IOSignalState state, IODataInfo data, out Color colColor)
		{
			string text = string.Empty;
			colColor = Color.Green;

			try
			{
				if (state.Quality == IOData.Quality.Good)
				{

					switch (colName)
					{
						case "Value":
							if ((data.FilterType & IOFilterType.Analog) > 0)
							{
								// Analog values use the invariant culture, so the decimal point is
								// '.'. _on123Click depends on this when it parses the cell back.
								text = state.Value.ToString(IOSettings.AnalogFormat, System.Globalization.CultureInfo.InvariantCulture);
							}
							else
							{
								text = state.Value.ToString(IOSettings.DigitalFormat);
							}

							if (state.Blocked)
							{
								colColor = Color.Blue;
								text += " (Sim)";
							}
							else
							{
								colColor = Color.Green;
							}
							break;
						case "Device":
						case "DeviceName":
							text = this.GetDeviceNameFromMap(data.Name);
							colColor = Color.Green;
							break;
						default:
							text = "X";
							break;
					}
				}
				else
				{
					if (colName == "DeviceName") //DeviceName only supported for Signals
						text = this.GetDeviceNameFromMap(data.Name);
					else if (colName == "Value")
					{
						if (state.Blocked)
						{
							colColor = Color.Blue;
							text += " (Sim)";
						}
					}
					else
						text = "X";
				}
			}
			catch (DRAVEVIO.Robotics.GeneralException iex)
			{
				ExceptionHelp.ReThrowException(this, "ParseColumnValue", iex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "ParseColumnValue", ex);
			}
			return text;
		}

		/// <summary>
		/// Keeps change subscriptions aligned with the visible rows. step is the previous top index
		/// minus the current one.
		/// </summary>
		private void _onListviewScopeChanged(object sender, EventArgs e)
		{
			try
			{
				// listview scrolled only one step upward of downward
				int step = this._topItemIndex - this._listView.TopItem.Index;

				// A one-row scroll moves a single subscription. Example: the top row goes from 5
				// to 6, so step is -1: row 5 is unsubscribed and row 15 (5 + 10), the new last
				// visible row, is subscribed.
				if (step == -1 || step == 1)
				{
					IODataInfo removeableIOInfo, addableIOInfo;
					// For step 1 (top row from 6 to 5), row 15 leaves the window and the new top
					// row 5 is subscribed. The subscribe call is chosen by the type of the removed
					// row, so both rows are assumed to be of the same kind.
					if (step == -1)
					{
						removeableIOInfo = (IODataInfo)this._listView.Items[this._topItemIndex].Tag;
						addableIOInfo = (IODataInfo)this._listView.Items[this._topItemIndex + _maxVisibleListViewItems].Tag;
					}
					else
					{
						removeableIOInfo = (IODataInfo)this._listView.Items[this._listView.TopItem.Index + _maxVisibleListViewItems].Tag;
						addableIOInfo = (IODataInfo)this._listView.TopItem.Tag;
					}
					switch (removeableIOInfo.Type)
					{
						case IODataType.IOSignal:
							this._dclIO.UnSubscribeSignal(removeableIOInfo, new IOSignalChangeHandler(this._onSignalChanged));
							this._dclIO.SubscribeSignal(addableIOInfo, new IOSignalChangeHandler(this._onSignalChanged));
							break;
						case IODataType.IOUnit:
							this._dclIO.UnSubscribeIOUnit(removeableIOInfo, new IOUnitChangeHandler(this._onIOUnitChanged));
							this._dclIO.SubscribeIOUnit(addableIOInfo, new IOUnitChangeHandler(this._onIOUnitChanged));
							break;
						case IODataType.IOBus:
							this._dclIO.UnSubscribeIOBus(removeableIOInfo, new IOBusChangeHandler(this._onIOBusChanged));
							this._dclIO.SubscribeIOBus(addableIOInfo, new IOBusChangeHandler(this._onIOBusChanged));
							break;
						default:
							break;
					}
				}
				//listview newly initialized
				else if (step != 0)
				{
					// For any larger jump, all subscriptions are dropped and the whole visible
					// window is subscribed again. A step of 0 leaves subscriptions unchanged.
					this._dclIO.UnSubscribeAll();

					// The window end is capped at the item count. Example: top row 95 with 100
					// items gives endIndex 100, so rows 95 to 99 are subscribed.
					int endIndex = this._listView.TopItem.Index + _maxVisibleListViewItems > this._listView.Items.Count ? this._listView.Items.Count : this._listView.TopItem.Index + _maxVisibleListViewItems;
					for (int i = this._listView.TopItem.Index; i < endIndex; i++)
					{
						ListViewItem item = this._listView.Items[i];
						IODataInfo tmpIODataInfo = (IODataInfo)item.Tag;

						switch (tmpIODataInfo.Type)
						{
							case IODataType.IOSignal:
								this._dclIO.SubscribeSignal(tmpIODataInfo, new IOSignalChangeHandler(this._onSignalChanged));
								break;
							case IODataType.IOUnit:
								this._dclIO.SubscribeIOUnit(tmpIODataInfo, new IOUnitChangeHandler(this._onIOUnitChanged));
								break;
							case IODataType.IOBus:
								this._dclIO.SubscribeIOBus(tmpIODataInfo, new IOBusChangeHandler(this._onIOBusChanged));
								break;
							default:
								break;
						}
					}
				}
				// The new top index is stored so the next scroll event can compute its step.
				this._topItemIndex = this._listView.TopItem.Index;
			}
			catch (Exception ex)
			{
				ExceptionHelp.HandleException(this, "_onListviewScopeChanged", ex);
			}
		}

		/// <summary>
		/// Finds every visible row whose URL matches the changed signal and refreshes each one
		/// through _onUpdateItem. The same signal can appear in more than one row, so the scan does
		/// not stop at the first match.
		/// </summary>
		private void _onSignalChanged(object sender, IOSignalChangeEventArgs sce)
		{
			List<int> itemList = new List<int>(2);
			try
			{
				int i = this._listView.TopItem.Index;
				while (i < this._listView.TopItem.Index + _maxVisibleListViewItems && i < this._listView.Items.Count)
				{
					IODataInfo iOInfo = (IODataInfo)this._listView.Items[i].Tag;
					if (iOInfo.Url == sce.SignalInfo.Url)
					{
						itemList.Add(i);
					}
					i++;
				}

				for (int j = 0; j < itemList.Count; j++)
				{
					this._onUpdateItem(itemList[j], sce);
				}
			}
			catch (Exception ex)
			{
				ExceptionHelp.HandleException(this, "_onSignalChanged", ex);
			}
		}

		/// <summary>
		/// Reports whether the signal's device is virtual, using the maps built by
		/// InitializeSignalDeviceMap. The result is true when the map is empty, when no device owns
		/// the signal name, or when the lookup throws. Only a device known to be non-virtual gives
		/// false.
		/// </summary>
		private bool IsSignalVirtual(IODataInfo signal)
		{
			try
			{
				if (this._busvirtualDictionary.Count > 0)
				{
					string deviceName = this.GetDeviceNameFromMap(signal.Name);
					if (!string.IsNullOrEmpty(deviceName))
					{
						return this._busvirtualDictionary[deviceName];
					}
					else
					{
						// no check has been(could have been) done to see if the signal device is a virtual device
						return true;
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionHelp.HandleException(this, "IsSignalVirtual", ex);
				return true;
			}
			return true;
		}

		/// <summary>
		/// Finds the first visible row for the changed unit and writes the new physical state into
		/// its fourth column. If that row is selected, the command bar is rebuilt, since slot
		/// availability depends on the unit's state.
		/// </summary>
		private void _onIOUnitChanged(object sender, IOSUnitChangeEventArgs sce)
		{
			int itemIndex = -1;
			try
			{
				for (int i = this._listView.TopItem.Index; i < this._listView.TopItem.Index + _maxVisibleListViewItems && i < this._listView.Items.Count; i++)
				{
					IODataInfo iOInfo = (IODataInfo)this._listView.Items[i].Tag;
					if (iOInfo.Url == sce.IOUnitInfo.Url)
					{
						itemIndex = i;
						break;
					}
				}

				if (itemIndex != -1)
				{
					ListViewItem item = this._listView.Items[itemIndex];

					item.SubItems[3].Text = this._getPhysicalStateString(sce.NewIOUnitState.PhysicalState);
					this._listView.Invalidate(this._listView.Items[itemIndex].Bounds);

					if (item == this._listView.SelectedItem)
					{
						this._adjustCommandBar((TpsCtrlIOUnitInfo)item.Tag);
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionHelp.HandleException(this, "_onIOUnitChanged", ex);
			}
		}

		/// <summary>
		/// Like the unit handler, but writes the bus physical state into the third column. For a
		/// selected DeviceNet bus, the Start button is re-evaluated; for any other selected bus,
		/// slot 2 is blanked.
		/// </summary>
		private void _onIOBusChanged(object sender, IOBusChangeEventArgs sce)
		{
			int itemIndex = -1;
			try
			{
				for (int i = this._listView.TopItem.Index; i < this._listView.TopItem.Index + _maxVisibleListViewItems && i < this._listView.Items.Count; i++)
				{
					IODataInfo iOInfo = (IODataInfo)this._listView.Items[i].Tag;
					if (iOInfo.Url == sce.IOBusInfo.Url)
					{
						itemIndex = i;
						break;
					}
				}

				if (itemIndex != -1)
				{
					ListViewItem item = this._listView.Items[itemIndex];

					item.SubItems[2].Text = this._getPhysicalStateString(sce.NewIOBusState.PhysicalState);
					this._listView.Invalidate(this._listView.Items[itemIndex].Bounds);

					if (item == this._listView.SelectedItem)
					{
						IODataInfo iinfo = (IODataInfo)item.Tag;
						if (iinfo.Name == "DeviceNet")
						{
							this.Menu.MenuItems[2].Text = this._tpsRM.GetString("VIEWIO_TXT_BTNSTART");
							// The Start button is enabled only while the bus is in Error or Halted
							// (see EnableBusStartButton).
							this.Menu.MenuItems[2].Enabled = this.EnableBusStartButton((IODataInfo)item.Tag);
						}
						else
						{
							this.Menu.MenuItems[2].Text = string.Empty;
							this.Menu.MenuItems[2].Enabled = false;
						}
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionHelp.HandleException(this, "_onIOUnitChanged", ex);
			}
		}

		/// <summary>
		/// Copies the editor's current value into the overlay text box, formatted with the analog
		/// format and the invariant culture.
		/// </summary>
		private void _onNumPadValueChanged(object sender, EventArgs e)
		{
			try
			{
				this._textbox.Text = this._ionumpad.Value.ToString(IOSettings.AnalogFormat, System.Globalization.CultureInfo.InvariantCulture);
			}
			catch (Exception ex)
			{
				ExceptionHelp.HandleException(this, "_onNumPadValueChanged", ex);
			}
		}

		private void _enableIOUnitBtn_Click(object sender, EventArgs e)
		{
		}
		private void _disableIOUnitBtn_Click(object sender, EventArgs e)
		{
		}
		private void _startIOUnitBtn_Click(object sender, EventArgs e)
		{
		}
		private void _stopIOUnitBtn_Click(object sender, EventArgs e)
		{
		}
		#endregion

		#region Handle _ctrlViewIOUnitState...

		/// <summary>
		/// Creates the unit-state child view on first use, points it at the current selection and
		/// shows it on the first ancestor large enough to host it (see _getTabControl).
		/// </summary>
		protected void _onViewUnitStateClick(object sender, EventArgs ce)
		{
			try
			{
                if (null == this._ctrlViewIOUnitState)
                {
                    this._ctrlViewIOUnitState = new TpsCtrlViewIOUnitState(this._dclIO);
                }
                this._ctrlViewIOUnitState.IODataInfo = this._selIODataInfo;

                this._ctrlViewIOUnitState.ShowMe(this._getTabControl());
			}
			catch(Exception ex)
			{
				ExceptionHelp.HandleException(this, "_onViewUnitStateClick", ex);
			}
		}
		#endregion

		#region Handle _ctrlViewIOUnitID...

		/// <summary>
		/// Opens the unit-identification list for the selected item. The child view is disposed
		/// again in _onIOUnitIDClosed, so each opening after a close creates a new one.
		/// </summary>
		protected void _onUnitIDListClick(object sender, EventArgs ce)
		{
			try
			{
				if (null == this._ctrlViewIOUnitID)
				{
					this._ctrlViewIOUnitID = new TpsCtrlViewIOUnitID(this._dclIO);
				}
				this._ctrlViewIOUnitID.IODataInfo = this._selIODataInfo;

				this._ctrlViewIOUnitID.Closed += new EventHandler(this._onIOUnitIDClosed); 

				this._ctrlViewIOUnitID.ShowMe(this._getTabControl());
			}
			catch(Exception ex)
			{
				ExceptionHelp.HandleException(this, "_onUnitIDListClick", ex);
			}
		}

		/// <summary>
		/// Detaches the close handler and disposes the identification view, so the next click
		/// creates a fresh view bound to the then-current selection.
		/// </summary>
		private void _onIOUnitIDClosed(object sender, EventArgs e)
		{
			try
			{
				if (null != this._ctrlViewIOUnitID)
				{
					this._ctrlViewIOUnitID.Closed -= new EventHandler(this._onIOUnitIDClosed); 
					this._ctrlViewIOUnitID.Dispose();
					this._ctrlViewIOUnitID = null;
				}
			}
			catch (Exception ex)
			{
				ExceptionHelp.HandleException(this, "_onIOUnitIDClosed", ex);
			}
		}

		/// <summary>
		/// Reads one attribute from the selected unit over a device stream and shows it as
		/// space-separated uppercase hex bytes in a message box. The device name is _STREAMCHANNEL
		/// followed by the unit name. The DeviceAccess object is always disposed in finally,
		/// including when the exchange fails.
		/// </summary>
		protected void _onUnitIDClick(object sender, EventArgs ce)
		{
            DeviceAccess devnet = null;
            string macAddress = String.Empty;
            int DEVICE_BUFFER_SIZE = 1024;

            try
            {
                devnet = new DeviceAccess();
                const string PREFIX = "        ";
                System.Text.StringBuilder strbldr = new System.Text.StringBuilder();
                byte[] pkt_cmd = null;
                byte[] pkt_str = null;
                int actualDataRead = 0;

                // Builds an object/instance/attribute path and packs it into a single-attribute
                // read request, the only request sent here.
                string path = devnet.CreateStringPath( (byte)DeviceAccess.ENIP_Objects.Ethernet_Link_Object, 0x01, (byte)DeviceAccess.ENIP_Link_Object_Attr.MAC_Layer_Addr );
                devnet.PackENIPHeader((byte)DeviceAccess.ServiceCode.GetAttributeSingle, path, null, out pkt_cmd);
                devnet.DeviceName = _STREAMCHANNEL + this._selIODataInfo.Name;

                // read from device
                pkt_str = new byte[DEVICE_BUFFER_SIZE];
                devnet.SendAndReceive( pkt_cmd, pkt_str, DEVICE_BUFFER_SIZE, out actualDataRead );

                // When more than six bytes come back, the first byte is skipped. Example: seven
                // bytes read gives bytes 1 to 6 as "xx " pairs; six or fewer bytes are all shown.
                for (int i=0;i<actualDataRead;i++)
                {
					if (actualDataRead <= 6 || i != 0)
					{
						strbldr.Append(pkt_str[i].ToString("x2"));
						strbldr.Append(" ");
					}
                }
                // Trim removes the trailing space left by the loop, and ToUpper turns the "x2" hex
                // digits into capitals.
                macAddress = strbldr.ToString().Trim().ToUpper();

				string msgbody = String.Format("\nI/O Unit:{0}{1}\nMAC Address: {2}",PREFIX,this._selIODataInfo.Name,macAddress);
				string msgtitle = this._tpsRM.GetString("VIEWIO_TXT_VIEWUNITSTATETITLEINDENTIFICATION");
				GTPUMessageBox.Show(null, null, msgbody, msgtitle, MessageBoxIcon.None, MessageBoxButtons.OK);
            }
			catch (Exception f)
			{
				ExceptionHelp.HandleException(this, "_onUnitIDClick", f);
			}
            finally
            {
                if (null != devnet) { devnet.Dispose(); }
                devnet = null;
            }
		}
		#endregion

		#region Handle _ioUnitFuncPnl...

		/// <summary>
		/// Creates the unit function panel on the first call (it starts visible). Later calls
		/// toggle its visibility and z-order.
		/// </summary>
		protected void _onViewUnitEditClick(object sender, EventArgs ce)
		{
			try
			{
				if (null == this._ioUnitFuncPnl)
				{
					this._init_ioUnitFuncPnl();
				}
				else
				{
					if (true == this._ioUnitFuncPnl.Visible)
					{
						this._ioUnitFuncPnl.Visible = false;
						this._ioUnitFuncPnl.SendToBack();
					}
					else
					{
						this._ioUnitFuncPnl.Visible = true;
						this._ioUnitFuncPnl.BringToFront();
					}
					// Invalidating the cached border rectangle makes OnPaint draw or erase the
					// frame together with the panel.
					base.Invalidate(this._borderRect);
				}
			}
			catch (Exception ex)
			{
				ExceptionHelp.HandleException(this, "_onViewUnitEditClick", ex);
			}
		}

		/// <summary>
		/// Opens the device configuration dialog for the selected row. The IOSystem is passed by
		/// ref, so the dialog can replace this view's reference.
		/// </summary>
		private void _displayDialogBox(object sender, EventArgs e)
		{
			try
			{
				ConfigureIODevice frm = new ConfigureIODevice();

				frm.Init(ref this._dclIO,(IODataInfo) this._listView.SelectedItem.Tag);
				frm.ShowMe(this);
			}
			catch (Exception ex)
			{
				ExceptionHelp.HandleException(this, "_displayDialogBox", ex);
			}
		}

		/// <summary>
		/// Toggles the selected unit: an Enabled unit is disabled, and a unit in any other logical
		/// state is enabled.
		/// </summary>
		protected void _onEnableDisableUnitClick(object sender, EventArgs e)
		{
			try
			{
				if (this._dclIO.GetIOUnitLogicalState((IODataInfo)this._listView.SelectedItem.Tag) == IOUnitLogicalState.Enabled)
				{
					this._dclIO.DisableIOUnit((IODataInfo)this._listView.SelectedItem.Tag);
				}
				else
				{
					this._dclIO.EnableIOUnit((IODataInfo)this._listView.SelectedItem.Tag);
				}
			}
			catch (Exception ex)
			{
				ExceptionHelp.HandleException(this, "_onEnableDisableUnitClick", ex);
			}
		}
		#endregion

		#region Handle Bus Start/Stop...

		/// <summary>
		/// Starts the selected bus. Slot 2 is bound to this handler only for DeviceNet, and only
		/// while EnableBusStartButton allows it.
		/// </summary>
		protected void _onStartStopBusClick(object sender, EventArgs e)
		{
			try
			{
				this._dclIO.StartIOBus((IODataInfo)this._listView.SelectedItem.Tag);
			}
			catch (Exception ex)
			{
				ExceptionHelp.HandleException(this, "_onStartStopBusClick", ex);
			}
		}

		#endregion

		#region Handle _ctrlViewIOUnitSignals...

		/// <summary>
		/// Creates the unit-signals child view on first use, binds it to the selection and hooks
		/// its Closed event so this view can tidy up afterwards.
		/// </summary>
		protected void _onViewUnitSignalsClick(object sender, EventArgs ce)
		{
			try
			{
                if (null == this._ctrlViewIOUnitSignals)
				{
				    this._ctrlViewIOUnitSignals = new TpsCtrlViewIOUnitSignals(this._dclIO);
                }
			    this._ctrlViewIOUnitSignals.IODataInfo = this._selIODataInfo;

				this._ctrlViewIOUnitSignals.Closed += new EventHandler(this._onIOUnitsSignalsClosed);

                this._ctrlViewIOUnitSignals.ShowMe(this._getTabControl());
			}
			catch (Exception ex)
			{
				ExceptionHelp.HandleException(this, "_onViewUnitSignalsClick", ex);
			}
		}

		/// <summary>
		/// Disposes the signals child view and rebuilds this view's subscriptions for its own
		/// visible rows once the child is gone.
		/// </summary>
		private void _onIOUnitsSignalsClosed(object sender, EventArgs e)
		{
			try
			{
				this._ctrlViewIOUnitSignals.Closed -= new EventHandler(this._onIOUnitsSignalsClosed);
				this._ctrlViewIOUnitSignals.Dispose(true);
				this._ctrlViewIOUnitSignals = null;
                this.InitSubscriptions();
			}
			catch (Exception ex)
			{
				ExceptionHelp.HandleException(this, "_onIOUnitsSignalsClosed", ex);
			}
		}
		#endregion
		#region Handle _ionumpad...

		/// <summary>
		/// Runs when the numeric editor closes. Only an OK result writes the value and updates the
		/// selected row's value cell; a cancel writes nothing. The finally block restores the list
		/// and the command slots whatever the outcome.
		/// </summary>
		private void _ionumpad_Closed(object sender, EventArgs e)
		{
			double value = 0;
			bool blocked = false;
			try
			{
                if (this._ionumpad.DialogResult == DialogResult.OK)
				{
					value = this._ionumpad.Value;
					this._dclIO.WriteSignal(this._selIODataInfo, value);

					// Group values are shown with the digital format, other values with the analog
					// format, both in the invariant culture, matching how ShowSignals formats
					// them.
					if ((this._selIODataInfo.FilterType & IOFilterType.Group) > 0)
					{
						this._listView.SelectedItem.SubItems[1].Text = value.ToString(IOSettings.DigitalFormat, System.Globalization.CultureInfo.InvariantCulture);
					}
					else
					{
						this._listView.SelectedItem.SubItems[1].Text = value.ToString(IOSettings.AnalogFormat, System.Globalization.CultureInfo.InvariantCulture);
					}

					// The " (Sim)" suffix is added back because the block status is not part of
					// the written value.
					if (this._dclIO.GetSignalBlockedStatus(this._selIODataInfo) == true)
					{
						this._listView.SelectedItem.SubItems[1].Text += " (Sim)";
					}
					this._listView.Invalidate(this._listView.SelectedItem.Bounds);
				}
            }
            catch (GeneralException ex)
            {
                // The HResult picks the message. The two codes named in the comments get the
                // access-level and access-denied texts, and any other code gets a generic
                // value-set error that names the signal and the value.
                string msg = string.Empty;
                string msgTitle = string.Empty;
                MessageBoxIcon msgBoxIcon = MessageBoxIcon.None;

                // For now, GENERAL_E_NO_WRITE_ACCESS_POINT, -1073445867, UAS_E_ACCESS_DENIED, are in fact the same errorcode (up-level control does not work)                
                if (ex.HResult == -1073445860) // UAS_E_ACCESS_DENIED_DUE_TO_AUTO_MODE
                {
                    msg = this._tpsRM.GetString("VIEWIO_TXT_ACCLEVELMSG");
                    msgTitle = this._tpsRM.GetString("VIEWIO_TXT_MSGBOXTITLEERROR");
                    msgBoxIcon = MessageBoxIcon.Exclamation;
                }
                else if(ex.HResult == -1073445867) // UAS_E_ACCESS_DENIED
                {
					msg = this._tpsRM.GetString("VIEWUAS_TXT_ACCDENIEDMSG"); ;
                    msgTitle = this._tpsRM.GetString("VIEWUAS_TXT_ACCDENIED");
                    msgBoxIcon = MessageBoxIcon.Asterisk;
                }
                else
                {
					msg = String.Format(this._tpsRM.GetString("VIEWIO_TXT_VALUESETERROR"), this._selIODataInfo.Name, value.ToString());
                    msgTitle = this._tpsRM.GetString("VIEWIO_TXT_MSGBOXTITLEERROR");
                    msgBoxIcon = MessageBoxIcon.Error;
                }

                GTPUMessageBox.Show(this.Parent, null, msg, msgTitle, msgBoxIcon, MessageBoxButtons.OK);
            }
			catch (Exception ex)
			{
				ExceptionHelp.HandleException(this, "_ionumpad_Closed", ex);
			}
			finally
			{
				// The handler is detached on every close, because _on123Click attaches it again
				// each time it opens the editor.
				this._ionumpad.Closed -= new EventHandler(this._ionumpad_Closed);

				// _numpadVisible is still true here, so the list and all slots are re-enabled
				// before the flag is cleared.
				this._listView.Enabled = this._numpadVisible;

				for (int i = 0; i < this.Menu.MenuItems.Count; i++)
				{
					Menu.MenuItems[i].Enabled = this._numpadVisible;
				}
				// Slot 3's pressed state is resynchronized with the signal's real block status,
				// which _on123Click forced to unpressed.
				blocked = this._dclIO.GetSignalBlockedStatus((IODataInfo)this._listView.SelectedItem.Tag);
				this.Menu.MenuItems[3].Pressed = blocked;
				this.MainPanel.Controls.Remove(this._textbox);

				this._numpadVisible = false;

				// With the flag now false, group signals get the same enabling a second time.
				if ((this._selIODataInfo.FilterType & IOFilterType.Group) > 0)
				{
					for (int i = 0; i < this.Menu.MenuItems.Count; i++)
					{
						Menu.MenuItems[i].Enabled = !this._numpadVisible;
					}
					this._listView.Enabled = !this._numpadVisible;
				}

				this.Invalidate();
			}
		}
		#endregion

		#region _on123Click... numpad or keypad?
		/// <summary>
		/// Handles slot 1 for group and analog signals. In system-failure state, it only warns. If
		/// the editor is closed, it opens the editor preloaded with the cell value, the signal's
		/// limits and input rules, with a text box over the value cell. If the editor is open, it
		/// closes it without writing.
		/// </summary>
		protected void _on123Click(object sender, EventArgs ce)
		{
			try
			{
				if (this._internalState == InternalStateType.ReadOnlySystemFailure)
				{
					this.showReadOnlyMessageBox();
				}
				else if (this._numpadVisible == false)
				{
					double limit = 0;

					if (null == this._ionumpad)
					{
						this._ionumpad = new TpsCtrlIONumEditor(TpsCtrlIONumEditor.Modes.NumpadMode);
						this._ionumpad.Location = new Point(this._listView.Width - this._ionumpad.Width - 1, this.MainPanel.Bottom - this._ionumpad.Height - 1);
					}
					this._ionumpad.Closed += new EventHandler(this._ionumpad_Closed);

					// Group and digital values are integers, so the decimal key is turned off.
					if ((this._selIODataInfo.FilterType & IOFilterType.Group) > 0 || (this._selIODataInfo.FilterType & IOFilterType.Digital) > 0)
					{
						this._ionumpad.Decimal = false;
					}
					else
					{
						this._ionumpad.Decimal = true;
					}

					// The Value property will ValidateInput so we need to strip out " (Sim)" string
                    string valStr = string.Empty;

                    if (this._listView.SelectedItem.SubItems[1].Text.IndexOf(" (Sim)") > -1)
                    {
                        valStr = this._listView.SelectedItem.SubItems[1].Text.Replace(" (Sim)", "");
                    }
                    else
                    {
                        valStr = this._listView.SelectedItem.SubItems[1].Text;
                    }
					// Example: the cell "12.5 (Sim)" becomes "12.5" and parses to 12.5. Without
					// stripping the suffix, the parse would throw.
					this._ionumpad.Value = double.Parse(valStr, System.Globalization.NumberStyles.Float, _nfiUS);

					// The minimum and maximum come from the signal itself, so the editor can
					// reject values outside the signal's range.
					this._dclIO.ReadSignalMinValue(this._selIODataInfo, out limit);
					this._ionumpad.MinValue = limit;
					this._dclIO.ReadSignalMaxValue(this._selIODataInfo, out limit);
					this._ionumpad.MaxValue = limit;
					// The point key is disabled for group signals. The sign key is enabled only
					// when the range or the current value allows negative numbers, for example a
					// minimum of -10 or a current value of -3.
					this._ionumpad.EnablePoint = !((this._selIODataInfo.FilterType & IOFilterType.Group) == IOFilterType.Group);
					this._ionumpad.EnableSign = ((this._ionumpad.MinValue < 0) || (this._ionumpad.Value < 0));

					this._ionumpad.ShowMe(this);

					// The overlay shows the starting value in the same format as the cell, so it
					// lines up with what the user saw.
					if ((this._selIODataInfo.FilterType & IOFilterType.Group) > 0)
					{
						this._launchTextBox(this._ionumpad.Value.ToString(IOSettings.DigitalFormat, System.Globalization.CultureInfo.InvariantCulture));
					}
					else
					{
						this._launchTextBox(this._ionumpad.Value.ToString(IOSettings.AnalogFormat, System.Globalization.CultureInfo.InvariantCulture));
					}

					// Validation is switched on only after Value and the limits are set, and the
					// text box is then made the typing target.
					this._ionumpad.ValidateInput = true;
					this._ionumpad.Target = this._textbox;

					this._numpadVisible = true;
				}
				else
				{
					// Second press: the close handler is detached before CloseMe, so closing this
					// way does not write a value.
					this._ionumpad.Closed -= new EventHandler(this._ionumpad_Closed);

					this._ionumpad.ValidateInput = false;
					this.MainPanel.Controls.Remove(this._textbox);

					this._numpadVisible = false;

					this._ionumpad.CloseMe();
				}

				// Disable/Enable listviw
                this._listView.Enabled = !this._numpadVisible;
				
				// Disable/Enable all Commandbar buttons
                for (int i = 0; i < this.Menu.MenuItems.Count; i++)
				{
					// While the editor is open, every slot and the list are disabled so the
					// selection cannot change under the pending write. Slot 3 is then shown
					// unpressed.
					this.Menu.MenuItems[i].Enabled = !this._numpadVisible;
				}

				// Always set button to unpressed state
				this.Menu.MenuItems[3].Pressed = false;

				this.Invalidate();
			}
			catch (Exception ex)
			{
				ExceptionHelp.HandleException(this, "_on123Click", ex);
			}
		}
		#endregion

		#region Handle digital command buttons on view IO Signals page...

		/// <summary>
		/// Writes 0 when slot 1 sent the click and 1 when any other slot did. The value cell is
		/// then updated immediately, without waiting for the change event, with " (Sim)" appended
		/// if the signal is blocked.
		/// </summary>
		protected void _onSetDigitalValueClick(object sender, EventArgs ce)
		{
			float val = 0;
			try
			{
				if (this._internalState == InternalStateType.ReadOnlySystemFailure)
				{
					showReadOnlyMessageBox();
				}
				else
				{
					if (sender.Equals(this.Menu.MenuItems[1]))
					{
						val = 0;
					}
					else
					{
						val = 1;
					}
					// The write goes to _selIODataInfo, while the cell updated below is the row at
					// SelectedIndex. The item-click handlers keep the two in step.
					this._dclIO.WriteSignal(this._selIODataInfo, val);
					ListViewItem selItem = this._listView.Items[this._listView.SelectedIndex];

					if (this._dclIO.GetSignalBlockedStatus(this._selIODataInfo) == true)
					{
						selItem.SubItems[1].Text = val.ToString() + " (Sim)";
					}
					else
					{
						selItem.SubItems[1].Text = val.ToString();
					}

					this._listView.Invalidate(this._listView.SelectedItem.Bounds);
				}
			}
			catch (GeneralException ex)
			{
				string msg = string.Empty;
				string msgTitle = string.Empty;
				MessageBoxIcon msgBoxIcon = MessageBoxIcon.None;

				// For now, GENERAL_E_NO_WRITE_ACCESS_POINT, -1073445867, UAS_E_ACCESS_DENIED, are in fact the same errorcode (up-level control does not work)                
				if (ex.HResult == -1073445860) // UAS_E_ACCESS_DENIED_DUE_TO_AUTO_MODE
				{
					msg = this._tpsRM.GetString("VIEWIO_TXT_ACCLEVELMSG");
					msgTitle = this._tpsRM.GetString("VIEWIO_TXT_MSGBOXTITLEERROR");
					msgBoxIcon = MessageBoxIcon.Exclamation;
				}
				else if (ex.HResult == -1073445867) // UAS_E_ACCESS_DENIED
				{
					msg = this._tpsRM.GetString("VIEWUAS_TXT_ACCDENIEDMSG");
					msgTitle = this._tpsRM.GetString("VIEWUAS_TXT_ACCDENIED");
					msgBoxIcon = MessageBoxIcon.Asterisk;
				}
				else if (ex.HResult == -1073438204)
				{
					// A third HResult gets its own message key instead of the generic value-set
					// text.
					msg = this._tpsRM.GetString("VIEWIO_TXT_SET_BY_DEVICE_TRANSFER");
					msgTitle = this._tpsRM.GetString("VIEWIO_TXT_MSGBOXTITLEERROR");
					msgBoxIcon = MessageBoxIcon.Error;
				}
				else
				{
					msg = String.Format(this._tpsRM.GetString("VIEWIO_TXT_VALUESETERROR"), this._selIODataInfo.Name, val.ToString());
					msgTitle = this._tpsRM.GetString("VIEWIO_TXT_MSGBOXTITLEERROR");
					msgBoxIcon = MessageBoxIcon.Error;
				}

				GTPUMessageBox.Show(this.Parent, null, msg, msgTitle, msgBoxIcon, MessageBoxButtons.OK);

			}
			catch (Exception ex)
			{
				ExceptionHelp.HandleException(this, "_onSetDigitalValueClick", ex);
			}
		}
		#endregion

		#region Handle SIMULATE BUTTON...

		/// <summary>
		/// Flips the block (simulation) state of the selected signal: the current status is read,
		/// then its opposite is written. The finally block rebuilds the command bar, so the
		/// Block/Unblock text and pressed state match the real status even when the call fails.
		/// </summary>
		protected void _onSimulateClick(object sender, EventArgs ce)
		{
			bool blocked = false;

			try
			{
				if (this._internalState == InternalStateType.ReadOnlySystemFailure)
				{
					showReadOnlyMessageBox();
				}
				else
				{
					ListViewItem selItem = this._listView.Items[this._listView.SelectedIndex];

					blocked = this._dclIO.GetSignalBlockedStatus((IODataInfo)selItem.Tag);
					// The status is read from the row's tag, but the block is applied to
					// _selIODataInfo. A row click sets both to the same object.
					this._dclIO.BlockSignal(this._selIODataInfo, !blocked);
				}
			}
			catch (GeneralException ex)
			{
				
				string msg = string.Empty;
				string msgTitle = string.Empty;
				MessageBoxIcon msgBoxIcon = MessageBoxIcon.None;

				// For now, GENERAL_E_NO_WRITE_ACCESS_POINT, -1073445867, UAS_E_ACCESS_DENIED, are in fact the same errorcode (up-level control does not work)                
				if (ex.HResult == -1073445860) // UAS_E_ACCESS_DENIED_DUE_TO_AUTO_MODE
				{
					msg = this._tpsRM.GetString("VIEWIO_TXT_ACCLEVELMSG2");
					msgTitle = this._tpsRM.GetString("VIEWIO_TXT_MSGBOXTITLEERROR");
					msgBoxIcon = MessageBoxIcon.Exclamation;
				}
				else if (ex.HResult == -1073445867) // UAS_E_ACCESS_DENIED
				{
					msg = this._tpsRM.GetString("VIEWUAS_TXT_ACCDENIEDMSG");
					msgTitle = this._tpsRM.GetString("VIEWUAS_TXT_ACCDENIED");
					msgBoxIcon = MessageBoxIcon.Asterisk;
				}
				else
				{
					msg = String.Format(this._tpsRM.GetString("VIEWIO_TXT_BLOCKSTATESETERROR"), this._selIODataInfo.Name, !blocked);
					msgTitle = this._tpsRM.GetString("VIEWIO_TXT_MSGBOXTITLEERROR");
					msgBoxIcon = MessageBoxIcon.Error;
				}

				GTPUMessageBox.Show(this.Parent, null, msg, msgTitle, msgBoxIcon, MessageBoxButtons.OK);
			}
			catch (Exception ex)
			{
				ExceptionHelp.HandleException(this, "_onSimulateClick", ex);
			}
			finally
			{
				this._adjustCommandBar(this._selIODataInfo);
			}
		}
		#endregion

		#region Listview Item Click handler
		/// <summary>
		///	 This method sets up the command bar for signals - SubItem columns[1] = VALUE 
		/// </summary>
		protected void _onIOSignalItemClick(object sender, EventArgs e)
		{
			try
			{
				// Records the click, resets the bar and shifts the current selection into
				// _prevIODataInfo before storing the new one. _adjustCommandBar needs both to
				// decide whether handlers must be rebound.
				this._lastClickedItem = this._listView.SelectedItem.Text;
				this._bSelected = true;

				this.ResetCmdBar();

				// when the element below SelItem was an Unit the _selIODataInfo is type of _selIoUnit so when comparing prevIO. filtertype there will be an exception...
				this._prevIODataInfo = this._selIODataInfo;

				ListViewItem selItem = this._listView.SelectedItem;
				
				if (selItem.Tag is IODataInfo == true)
				{
					this._selIODataInfo = (IODataInfo)selItem.Tag;

					// The bar is configured only for rows whose value cell is not "X", whose
					// category is not "safety" and whose filter lacks SendMessage. Any other row
					// leaves the command bar in its reset state.
					if (selItem.SubItems[1].Text != "X" && !this._dclIO.GetSignalCategory(this._selIODataInfo).Equals("safety") && (this._selIODataInfo.FilterType & IOFilterType.SendMessage) == 0)
					{
						this._adjustCommandBar((IODataInfo)selItem.Tag);
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionHelp.HandleException(this, "_onIOSignalItemClick", ex);
			}
		}
		#endregion

		#region Listview Item Click handler
		/// <summary>
		///	 This method sets up the command bar for units - SubItem columns[3] = STATE (read write signals on view I/O unit page)
		/// </summary>
		protected void _onIOUnitItemClick(object sender, EventArgs e)
		{
			try
			{
				// Unit rows always get a command bar: the selection is shifted and the unit layout
				// of _adjustCommandBar is applied.
				this._lastClickedItem = this._listView.SelectedItem.Text;
				this._bSelected = true;

				// keep track on what filter was used in last ListviewItem...
				this._prevIODataInfo = this._selIODataInfo;
				this._selIODataInfo = (IODataInfo)this._listView.SelectedItem.Tag;

				this.ResetCmdBar();
				this._adjustCommandBar((IODataInfo)this._listView.SelectedItem.Tag);
			}
			catch (Exception ex)
			{
				ExceptionHelp.HandleException(this, "_onIOUnitItemClick", ex);
			}
		}
		#endregion

		#region Listview Item Click handler
		/// <summary>
		///	 This method sets up the command bar for buses
		/// </summary>
		protected void _onIOBusItemClick(object sender, EventArgs e)
		{
			try
			{
				// Bus rows follow the same steps as unit rows and get the bus layout.
				this._lastClickedItem = this._listView.SelectedItem.Text;
				this._bSelected = true;

				// keep track on what filter was used in last ListviewItem...
				this._prevIODataInfo = this._selIODataInfo;
				this._selIODataInfo = (IODataInfo)this._listView.SelectedItem.Tag;

				this.ResetCmdBar();
				this._adjustCommandBar((IODataInfo)this._listView.SelectedItem.Tag);
			}
			catch (Exception ex)
			{
				ExceptionHelp.HandleException(this, "_onIOBusItemClick", ex);
			}
		}
		#endregion

		#region handle IO Unit functionality...

		/// <summary>
		/// If the unit function panel is showing, hides it through the toggle handler and releases
		/// slot 1.
		/// </summary>
		private void _cmdBarItemView_Click(object sender, EventArgs e)
		{
			try
			{
				if (null != this._ioUnitFuncPnl && true == this._ioUnitFuncPnl.Visible)
				{
					this._onViewUnitEditClick(this, EventArgs.Empty);
					this.Menu.MenuItems[1].Pressed = false;
				}
			}
			catch (Exception ex)
			{
				ExceptionHelp.HandleException(this, "_cmdBarItemView_Click", ex);
			}
		}
		#endregion
                
		#region Private

		/// <summary>
		/// Loads every state label once, so the state-to-text methods below only copy strings.
		/// </summary>
		private void _InitTextResources()
		{
			this._psDeactivatedStr = this._tpsRM.GetString("VIEWIO_TXT_PSDEACTIVATED");
			this._psErrorStr = this._tpsRM.GetString("VIEWIO_TXT_PSERROR");
			this._psInitStr = this._tpsRM.GetString("VIEWIO_TXT_PSINIT");
			this._psRunningStr = this._tpsRM.GetString("VIEWIO_TXT_PSRUNNING");
			this._psStartupStr = this._tpsRM.GetString("VIEWIO_TXT_PSSTARTUP");
			this._psUnconfiguredStr = this._tpsRM.GetString("VIEWIO_TXT_PSUNCONFIGURED");
			this._psUnconnectedStr = this._tpsRM.GetString("VIEWIO_TXT_PSUNCONNECTED");
			this._psUnknownStr = this._tpsRM.GetString("VIEWIO_TXT_PSUNKNOWN");
			this._psHaltedStr = this._tpsRM.GetString("VIEWIO_TXT_PSHALTED");

			this._lsDisabledStr = this._tpsRM.GetString("VIEWIO_TXT_LSDISABLED");
			this._lsEnabledStr = this._tpsRM.GetString("VIEWIO_TXT_LSENABLED");
		}

		/// <summary>
		/// Maps a bus physical state to its localized label. States without a label fall back to
		/// "unknown". If the mapping throws, the enum name is returned instead.
		/// </summary>
		internal string _getPhysicalStateString(IOBusPhysicalState state)
		{
			string retString = string.Empty;
			try
			{
				switch (state)
				{
					case IOBusPhysicalState.Error:
						retString = this._psErrorStr;
						break;
					case IOBusPhysicalState.Halted:
						retString = this._psHaltedStr;
						break;
					case IOBusPhysicalState.Initializing:
						retString = this._psInitStr;
						break;
					case IOBusPhysicalState.Running:
						retString = this._psRunningStr;
						break;
					case IOBusPhysicalState.Starting:
						retString = this._psStartupStr;
						break;
					case IOBusPhysicalState.Unknown:
						retString = this._psUnknownStr;
						break;
					default:
						retString = this._psUnknownStr;
						break;
				}
			}
			catch (Exception ex)
			{
				retString = state.ToString();
				ExceptionHelp.HandleException(this, "_getPhysicalStateString", ex);
			}
			return retString;
		}

		/// <summary>
		/// The unit-state overload adds labels for Deactivated, Unconfigured and Unconnected, which
		/// the bus overload lacks.
		/// </summary>
		internal string _getPhysicalStateString(IOUnitPhysicalState state)
		{
			string retString = string.Empty;
			try
			{
				switch (state)
				{
					case IOUnitPhysicalState.Deactivated:
						retString = this._psDeactivatedStr;
						break;
					case IOUnitPhysicalState.Error:
						retString = this._psErrorStr;
						break;
					case IOUnitPhysicalState.Initializing:
						retString = this._psInitStr;
						break;
					case IOUnitPhysicalState.Running:
						retString = this._psRunningStr;
						break;
					case IOUnitPhysicalState.Starting:
						retString = this._psStartupStr;
						break;
					case IOUnitPhysicalState.Unconfigured:
						retString = this._psUnconfiguredStr;
						break;
					case IOUnitPhysicalState.Unconnected:
						retString = this._psUnconnectedStr;
						break;
					case IOUnitPhysicalState.Unknown:
						retString = this._psUnknownStr;
						break;
					default:
						retString = this._psUnknownStr;
						break;
				}
			}
			catch (Exception ex)
			{
				retString = state.ToString();
				ExceptionHelp.HandleException(this, "_getPhysicalStateString", ex);
			}
			return retString;
		}

		/// <summary>
		/// Maps Enabled and Disabled to their labels; Unknown and any other value use the "unknown"
		/// physical-state text.
		/// </summary>
		private string _getLogicalStateString(IOUnitLogicalState state)
		{
			string retString = string.Empty;
			try
			{
				switch (state)
				{
					case IOUnitLogicalState.Disabled:
						retString = this._lsDisabledStr;
						break;
					case IOUnitLogicalState.Enabled:
						retString = this._lsEnabledStr;
						break;
					case IOUnitLogicalState.Unknown:
						retString = this._psUnknownStr;
						break;
					default:
						retString = this._psUnknownStr;
						break;
				}
			}
			catch (Exception ex)
			{
				retString = state.ToString();
				ExceptionHelp.HandleException(this, "_getLogicalStateString", ex);
			}
			return retString;
		}

        /// <summary>
        /// Warning shown instead of writing while the internal state is ReadOnlySystemFailure.
        /// </summary>
        private void showReadOnlyMessageBox()
        {
            try
            {
                GTPUMessageBox.Show(null, null, this._tpsRM.GetString("COMMON_TXT_INSYSTEMFAILURE"), this._tpsRM.GetString("COMMON_TXT_INSYSTEMFAILURETITLE"), 
                    MessageBoxIcon.Warning, MessageBoxButtons.OK);
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "showReadOnlyMessageBox", ex);
            }
        }

		#endregion

		#region Private to this Class (TpsCtrlIOSignals)

        /// <summary>
        /// Returns the configuration instance whose name equals the item name among the instances
        /// of its type. If none matches, it throws an exception with a localized mismatch message
        /// naming the item.
        /// </summary>
        private CfgInstanceInfo _getCfgInstanceInfo(IODataInfo dataInfo)
        {
            try
            {
				CfgInstanceInfo[] infos = this._dclIO.GetCfgInstances(dataInfo.Type);

                foreach (CfgInstanceInfo inf in infos)
                {
                    if (inf.Name == dataInfo.Name)
                    {
                        return inf;
                    }
                }
            }
            catch (GeneralException ex)
            {
                ExceptionHelp.ReThrowException(this, "_getCfgInstanceInfo", ex);
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "_getCfgInstanceInfo", ex);
            }
			throw new System.Exception(string.Format(this._tpsRM.GetString("VIEWIO_TXT_SIGNALSIOSYSANDCFGMISMATCH"),dataInfo.Name));
        }

		/// <summary>
		/// Drops every subscription and subscribes the signals, units and buses in the ten-row
		/// window starting at the top row, then stores that top index for the scroll logic. With no
		/// top row (empty list), nothing is subscribed.
		/// </summary>
		protected void InitSubscriptions()
		{
			try
			{
				this._dclIO.UnSubscribeAll();

                if ((this._listView.TopItem != null))
                {

                    // Subscribe to changes of signals, iounits, and buses that are visible
                    int endIndex = this._listView.TopItem.Index + _maxVisibleListViewItems > this._listView.Items.Count ? this._listView.Items.Count : this._listView.TopItem.Index + _maxVisibleListViewItems;
                    // Example: top row 0 with 4 items gives endIndex 4, so only those four rows
                    // are subscribed.
                    for (int i = this._listView.TopItem.Index; i < endIndex; i++)
                    {
                        ListViewItem item = this._listView.Items[i];
                        IODataInfo tmpIODataInfo = (IODataInfo)item.Tag;

                        switch (tmpIODataInfo.Type)
                        {
                            case IODataType.IOSignal:
                                this._dclIO.SubscribeSignal(tmpIODataInfo, new IOSignalChangeHandler(this._onSignalChanged));
                                break;
                            case IODataType.IOUnit:
                                this._dclIO.SubscribeIOUnit(tmpIODataInfo, new IOUnitChangeHandler(this._onIOUnitChanged));
                                break;
                            case IODataType.IOBus:
                                this._dclIO.SubscribeIOBus(tmpIODataInfo, new IOBusChangeHandler(this._onIOBusChanged));
                                break;
                            default:
                                break;
                        }
                    }

                    this._topItemIndex = this._listView.TopItem.Index;
                }
			}
			catch (GeneralException ex)
			{
				ExceptionHelp.ReThrowException(this, "InitSubscriptions", ex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "InitSubscriptions", ex);
			}
		}
        
		/// <summary>
		/// Walks up the parent chain until it reaches a control at least 640 wide and 390 high, and
		/// uses it as the host for full-size child views.
		/// </summary>
		private Control _getTabControl()
		{
			Control ctrl = this.Parent;
			try
			{
				while (ctrl.Width < 640 || ctrl.Height < 390)
				{
					ctrl = ctrl.Parent;
				}
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "_getTabControl", ex);
			}
			return ctrl;
		}

		/// <summary>
		/// Places the shared text box over the value cell of the selected row, fills and selects
		/// the text and gives it focus, so typing on the numeric editor shows up in place.
		/// </summary>
		private void _launchTextBox(string text)
		{
			try
			{
				if (null == this._textbox)
				{
					this._textbox = new TextBox();
					// Size is set only on creation, from column 1's width and the row height. A
					// later change of layout does not resize an existing box.
					this._textbox.Size = new Size(this._listView.Columns[1].Width, this._listView.ItemHeigth);
					this._textbox.Font = this._listView.Font;
				}

				// Y is the list top plus 26 plus one row height for each row below the top row.
				// Example: list top 40, row height 30, selected row 5, top row 3 gives 40 + 26 +
				// 60 = 126.
				this._textbox.Location = new Point(this._listView.Left + this._listView.Columns[0].Width, this._listView.Top + 26 + this._listView.ItemHeigth * (this._listView.SelectedIndex - this._listView.TopItem.Index));
				this._textbox.Text = text;

				// The box is added to MainPanel on each launch and removed again on each close, in
				// _ionumpad_Closed and _on123Click.
				this.MainPanel.Controls.Add(this._textbox);
				this._textbox.SelectAll();
				this._textbox.BringToFront();
				this._textbox.Focus();
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "_launchTextBox", ex);
			}
		}

		/// <summary>
		/// Delegate type that lets _initFilterPanelMenuItem be marshalled to the UI thread.
		/// </summary>
		private delegate void DelegateFilterPanelMenuItem();
		
		/// <summary>
		/// When called off the UI thread (InvokeRequired), marshals the slot 0 setup with Invoke,
		/// which waits for it to finish. On the UI thread it runs directly.
		/// </summary>
		private void _initFilterPanelMenuItem_Invoke()
		{
			try
			{
				if (this.InvokeRequired)
				{
					this.Invoke(new DelegateFilterPanelMenuItem(this._initFilterPanelMenuItem));
				}
				else
				{
					this._initFilterPanelMenuItem();
				}
			}
			catch (GeneralException ex)
			{
				ExceptionHelp.ReThrowException(this, "_initFilterPanelMenuItem_Invoke", ex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "_initFilterPanelMenuItem_Invoke", ex);
			}
		}

		/// <summary>
		///  Sets up the command bar for the selected signal, unit or bus.
		/// </summary>
		/// <param name="dataInfo"></param>
		private void _adjustCommandBar(IODataInfo dataInfo)
		{
			try
			{
				bool blocked = false;
				// The virtual flag is computed up front for every item type. Only signal branches
				// use it.
				bool isSignalVirtual = this.IsSignalVirtual(dataInfo);

				// Signal layout: slot 0 is the filter button, slot 1 is the keypad or "0", slot 2
				// is "1" for digital signals, slot 3 is Block/Unblock. Widths are reset here
				// because unit and bus layouts resize the same slots.
				if (dataInfo.Type == IODataType.IOSignal) //SIGNAL ITEM
				{
                    this.Menu.MenuItems[0].Width = 100;
                    this.Menu.MenuItems[1].Width = 28;

					//Init filterPanelMenuItem
					this._initFilterPanelMenuItem_Invoke();
                    
					//GROUP OR ANALOG SIGNAL
					if ( ( dataInfo.FilterType & IOFilterType.Group) > 0 || (dataInfo.FilterType & IOFilterType.Analog) > 0 )
					{

						// Write controls appear when the user holds the IO write grant, or lacks
						// it while the view level is anything other than Watch.
						if (null != this._grantWriteIO || (null == this._grantWriteIO && !UASViewLevelTypes.Watch.ToString().Equals(this._uasViewLevel)))
						{

							this.Menu.MenuItems[1].Toggle = false;
							this.Menu.MenuItems[1].Width = 128 ;
							this.Menu.MenuItems[2].Width = 28;
                            
							this.Menu.MenuItems[1].Enabled = true;
							this.Menu.MenuItems[1].Text = this._tpsRM.GetString("VIEWIO_TXT_VIEWCMD123");
							blocked = this._dclIO.GetSignalBlockedStatus(dataInfo);
							// For group and analog signals, slot 3 toggles only in Normal state.
							this.Menu.MenuItems[3].Toggle = (this._internalState == InternalStateType.Normal);

							if ( null != this._grantWriteIO || (null== this._grantWriteIO && !UASViewLevelTypes.Watch.ToString().Equals(this._uasViewLevel)))
							{
								if (isSignalVirtual == false)
								{
									if (blocked == false)
									{
										this.Menu.MenuItems[3].Text = this._tpsRM.GetString("VIEWIO_TXT_VIEWCMDBLOCK");
									}
									else
									{
										this.Menu.MenuItems[3].Text = this._tpsRM.GetString("VIEWIO_TXT_VIEWCMDUNBLOCK");
									}
								}
							}
							else
							{
								this.Menu.MenuItems[3].Text = "";
							}

							// Block/Unblock is disabled for virtual signals, and its pressed state
							// mirrors the current block status.
							this.Menu.MenuItems[3].Enabled = !isSignalVirtual;

							this.Menu.MenuItems[3].Pressed = blocked;

							// An input can be written only while simulated, unless its device is
							// virtual. Example: a blocked non-virtual analog input enables slot 1;
							// an unblocked one disables it.
							if ((dataInfo.FilterType & IOFilterType.Input) > 0)
							{
								// if signal in not simulated or is virtual let the menuebutton be enabled so I can change its value
								if (isSignalVirtual == false)
								{
									// SIG IS NON VIRTUAL
									this.Menu.MenuItems[1].Enabled = blocked;
								}
								else
								{
									// SIG IS VIRTUAL
									this.Menu.MenuItems[1].Enabled = true;
								}
							}

							// Handlers are rebound only when the filter type differs from the
							// previous selection or there was none. Selecting another signal of
							// the same filter type keeps the handlers already on the slots.
							if (null == this._prevIODataInfo || this._selIODataInfo.FilterType != this._prevIODataInfo.FilterType)
							{
								this.SetCmdBarItemClickHandler(new EventHandler(_on123Click), 1); //KeyPad
								this.SetCmdBarItemClickHandler(null, 2);
								this.SetCmdBarItemClickHandler(new EventHandler(_onSimulateClick), 3);
							}
						}
					}
					//DIGITAL SIGNAL
					else if ( (dataInfo.FilterType & IOFilterType.Digital) > 0 )
					{
						// No control, no cmdbar buttons for 0 and 1
						if (null != this._grantWriteIO || (null== this._grantWriteIO && !UASViewLevelTypes.Watch.ToString().Equals(this._uasViewLevel)))
						{
							// Digital signals split the space between the "0" and "1" buttons,
							// each 78 wide.
							this.Menu.MenuItems[1].Width = 78;
							this.Menu.MenuItems[2].Width = 78;

							this.Menu.MenuItems[1].Toggle = false;

							this.Menu.MenuItems[1].Text = "0";
							this.Menu.MenuItems[2].Text = "1";
							blocked = this._dclIO.GetSignalBlockedStatus(dataInfo);

							// Slot 3 can toggle only when _toggleBtnAllowed allows it for the
							// current internal state.
							this.Menu.MenuItems[3].Toggle = this._toggleBtnAllowed(dataInfo); 

							if ( null != this._grantWriteIO || (null== this._grantWriteIO && !UASViewLevelTypes.Watch.ToString().Equals(this._uasViewLevel)))
							{
								if (isSignalVirtual == false)
								{
									if (blocked == false)
									{
										this.Menu.MenuItems[3].Text = this._tpsRM.GetString("VIEWIO_TXT_VIEWCMDBLOCK");
									}
									else
									{
										this.Menu.MenuItems[3].Text = this._tpsRM.GetString("VIEWIO_TXT_VIEWCMDUNBLOCK");
									}

									this.Menu.MenuItems[3].Enabled = true;
									this.Menu.MenuItems[3].Pressed = blocked;
								}
							}
							else
							{
								this.Menu.MenuItems[3].Text = "";
							}

							// A digital input can be set only while blocked, unless the signal is
							// virtual and the controller is not in Auto. Example: a virtual input
							// in manual mode enables both buttons; the same input in Auto needs to
							// be blocked first.
							if ((dataInfo.FilterType & IOFilterType.Input) > 0)
							{
								if (isSignalVirtual == false || this._currentOpMode == DRAVEVIO.Robotics.Dcl.Controller.OperatingModeType.Auto)
								{
                                    this.Menu.MenuItems[1].Enabled = blocked;
                                    this.Menu.MenuItems[2].Enabled = blocked;
								}
								else
								{
                                    this.Menu.MenuItems[1].Enabled = true;
                                    this.Menu.MenuItems[2].Enabled = true;
								}
							}
							else
							{
                                this.Menu.MenuItems[1].Enabled = true;
                                this.Menu.MenuItems[2].Enabled = true;
							}

							// Outputs always get both buttons enabled, overriding the input rule
							// above for signals that carry both flags.
							if ((dataInfo.FilterType & IOFilterType.Output) > 0)
							{
                                this.Menu.MenuItems[1].Enabled = true;
                                this.Menu.MenuItems[2].Enabled = true;
							}

							// The same rebinding rule as for analog signals: handlers change only
							// when the filter type changed.
							if (null == this._prevIODataInfo || this._selIODataInfo.FilterType != this._prevIODataInfo.FilterType)
							{
								this.SetCmdBarItemClickHandler(new EventHandler(_onSetDigitalValueClick), 1); //POS 0
								this.SetCmdBarItemClickHandler(new EventHandler(_onSetDigitalValueClick), 2); //POS 1
								this.SetCmdBarItemClickHandler(new EventHandler(_onSimulateClick), 3);
							}
						}

					}
				}
				// UNIT ITEM
				else if (dataInfo.Type == IODataType.IOUnit)
				{
					// Unit layout: slot 2 enables or disables the unit, slot 3 opens its signal
					// list, slot 4 shows state, either directly or through an actions submenu.
					this._updateUnitActivateButton((TpsCtrlIOUnitInfo)dataInfo, true); //POS 2

                    this.Menu.MenuItems[3].Width = 128;
                    this.Menu.MenuItems[3].Text = this._tpsRM.GetString("VIEWIO_TXT_VIEWCMDSIGNALS");
                    this.Menu.MenuItems[3].Enabled = true;
                    int nextItem = 2;

					// Old submenu items are unhooked from their handlers before the list is
					// cleared, so items from a previous unit do not keep firing.
					if (this.Menu.MenuItems[4].MenuItems.Count > 0)
					{
						if (this.Menu.MenuItems[4].MenuItems[0] != null)
						{
							this.Menu.MenuItems[4].MenuItems[0].Click -= new EventHandler(this._onViewUnitStateClick);
						}
						if (this.Menu.MenuItems[4].MenuItems[1] != null)
						{
							this.Menu.MenuItems[4].MenuItems[1].Click -= new EventHandler(this._onUnitIDClick);
						}
						if (this.Menu.MenuItems[4].MenuItems.Count > nextItem)
						{
							if (this.Menu.MenuItems[4].MenuItems[2] != null)
							{
								this.Menu.MenuItems[4].MenuItems[2].Click -= new EventHandler(this._displayDialogBox);
							}
						}

						this.Menu.MenuItems[4].MenuItems.Clear();
					}

					// The bus name comes from the selected row's tag, so unit rows must carry
					// TpsCtrlIOUnitInfo tags for this cast to succeed.
					string bus = ((TpsCtrlIOUnitInfo)this._listView.SelectedItem.Tag).Bus;
					// Because && binds tighter than ||, this is (EtherNetIP bus and unit not
					// EN_Internal_Device) or (EtherNetIP or PROFINET bus whose name ends in
					// "Anybus"). The prefixes are compared case-insensitively and the suffix
					// case-sensitively. Example: bus "PROFINET_Anybus" gets the submenu.
					if ( bus.ToLower().StartsWith("EtherNetIP".ToLower()) && dataInfo.Name != "EN_Internal_Device" ||
						(bus.ToLower().StartsWith("EtherNetIP".ToLower()) || bus.ToLower().StartsWith("PROFINET".ToLower())) && bus.EndsWith("Anybus"))
					{
						this.Menu.MenuItems[4].MenuItems.Add(new MenuItem(this._tpsRM.GetString("VIEWIO_TXT_VIEWCMDSTATE")));
						this.Menu.MenuItems[4].MenuItems.Add(new MenuItem(this._tpsRM.GetString("VIEWIO_TXT_VIEWUNITSTATETITLEINDENTIFICATION")));

						if (bus.ToLower().StartsWith("EtherNetIP".ToLower()))
						{
							this.Menu.MenuItems[4].MenuItems.Add(new MenuItem("Configure Local I/O"));
						}
						this.Menu.MenuItems[4].Text = "Actions";
						this.Menu.MenuItems[4].Enabled = true;
						this.SetCmdBarItemClickHandler(null, 4);
						// State and identification are enabled only while the unit is physically
						// Running. The third item, present only on EtherNetIP buses, has no such
						// check.
						this.Menu.MenuItems[4].MenuItems[0].Enabled =
                            this.Menu.MenuItems[4].MenuItems[1].Enabled =
							(this._dclIO.GetIOUnitPhysicalState(dataInfo) == IOUnitPhysicalState.Running);
						this.Menu.MenuItems[4].MenuItems[0].Click += new EventHandler(this._onViewUnitStateClick);
						this.Menu.MenuItems[4].MenuItems[1].Click += new EventHandler(this._onUnitIDClick);
						if (bus.ToLower().StartsWith("EtherNetIP".ToLower()))
						{
							this.Menu.MenuItems[4].MenuItems[2].Click += new EventHandler(_displayDialogBox);
						}
                    }
					else
					{
                        // Any other unit gets a single state button that works only while the unit
                        // is Running.
                        this.Menu.MenuItems[4].Text = this._tpsRM.GetString("VIEWIO_TXT_VIEWCMDSTATE");
                        this.Menu.MenuItems[4].Enabled = (this._dclIO.GetIOUnitPhysicalState(dataInfo) == IOUnitPhysicalState.Running);
						this.SetCmdBarItemClickHandler(new EventHandler(this._onViewUnitStateClick), 4); //POS 4
                    }
                    
					// Slot 1 loses its handler, so a signal handler bound earlier cannot fire on a
					// unit row.
					this.SetCmdBarItemClickHandler(null, 1); // POS 1
					this.SetCmdBarItemClickHandler(new EventHandler(this._onViewUnitSignalsClick), 3); // POS 3

				}
				// BUS ITEM
				else if (dataInfo.Type == IODataType.IOBus)
				{
					// Bus layout: only DeviceNet has a Start button in slot 2. Every other bus
					// leaves slot 2 blank and inactive.
					if (dataInfo.Name == "DeviceNet")
					{
						this.Menu.MenuItems[2].Text = this._tpsRM.GetString("VIEWIO_TXT_BTNSTART");
						this.Menu.MenuItems[2].Enabled = this.EnableBusStartButton(dataInfo);
						this.SetCmdBarItemClickHandler(new EventHandler(this._onStartStopBusClick), 2);  //POS 2
					}
					else
					{
                        this.Menu.MenuItems[2].Text = string.Empty;
                        this.Menu.MenuItems[2].Enabled = false;
						this.SetCmdBarItemClickHandler(null, 2);
					}

                    // A width of 0 hides slot 1 for buses. Slots 3 and 4 are cleared and disabled
                    // before the bus-specific rules below enable them.
                    this.Menu.MenuItems[1].Width = 0;
                    this.Menu.MenuItems[2].Width = 128;
                    this.Menu.MenuItems[3].Text = string.Empty;

					this.Menu.MenuItems[3].MenuItems.Clear();
                    this.Menu.MenuItems[3].Enabled = false;
                    this.Menu.MenuItems[3].Toggle = false;
                    
                    this.Menu.MenuItems[4].Text = string.Empty;
					this.Menu.MenuItems[4].MenuItems.Clear();
                    this.Menu.MenuItems[4].Enabled = false;
					this.SetCmdBarItemClickHandler(null, 3);
					this.SetCmdBarItemClickHandler(null, 4);

					IOBusPhysicalState busState = this._dclIO.GetIOBusPhysicalState(dataInfo);

					// Scan and configure actions need a bus that is not in Error and a controller
					// in one of the two manual modes.
					bool busStateEnablingFactor = busState == IOBusPhysicalState.Error ? false : true;

					bool ctrlOpModeIsManual = false;

					if (this._currentOpMode == DRAVEVIO.Robotics.Dcl.Controller.OperatingModeType.ManualReducedSpeed || this._currentOpMode == DRAVEVIO.Robotics.Dcl.Controller.OperatingModeType.ManualFullSpeed)
					{
						ctrlOpModeIsManual = true;
					}

                    // For DeviceNet, slot 3 becomes Scan and slot 4 the configure submenu, both
                    // subject to the rule above.
                    if (dataInfo.Name == "DeviceNet")
                    {
						this.Menu.MenuItems[3].Text = _tpsRM.GetString("VIEWIO_TXT_VIEWCMDSCAN");

						if ( busStateEnablingFactor == true)
						{
							if (ctrlOpModeIsManual == true)
							{
								this.Menu.MenuItems[3].Enabled = true;
							}
						}

						// _busName is stored for AutoConfigureIOBus, which runs later from the
						// confirmation callback and needs to know which bus to configure.
						_busName = dataInfo.Name;

						this.SetCmdBarItemClickHandler(new EventHandler(_onIOBusConfigureClick), 3);  //POS 3

						this.SetUpConfigureMenu(busState, ctrlOpModeIsManual, busStateEnablingFactor);
					}
					else if (dataInfo.Name == "EtherNetIP" /*Only add menu to UI for bus EtherNetIP_xxx */ && !(dataInfo.Name.EndsWith("Anybus")) )
					{
						// The EtherNetIP bus gets an EDS scan action in slot 4 instead of a
						// submenu.
						_busName = dataInfo.Name;
						this.Menu.MenuItems[4].Text =_tpsRM.GetString("VIEWIO_TXT_VIEWCMDSCANEDS");
						this.Menu.MenuItems[4].MenuItems.Clear();
						if (busStateEnablingFactor == true)
						{
							if (ctrlOpModeIsManual == true)
							{ 
								this.Menu.MenuItems[4].Enabled = true;
							}
						}
	                    
						this.SetCmdBarItemClickHandler(new EventHandler(_onIOBusConfigureClick), 4);  //POS 4
					}
					else if (dataInfo.Name == "PROFINET" /*Only add menu to UI for bus PROFINET_xxx */ && !(dataInfo.Name.EndsWith("Anybus")))
					{
						// PROFINET gets only the configure submenu.
						_busName = dataInfo.Name;

						this.SetUpConfigureMenu(busState, ctrlOpModeIsManual, busStateEnablingFactor);
					}

					// Check if hardware adapter has been configured
					string connectionType = string.Empty;
					string cfgUrl = string.Format("{0}/CONFIG/EIO/INDUSTRIAL_NETWORK/{1}/Connection", DRAVEVIO.Robotics.Dcl.DclBase.ControllerUrl, dataInfo.Name);

					using (Cfg cfg = new Cfg())
					{
						cfg.ReadData(cfgUrl, out connectionType);
					}
					bool HWAdaptor = (connectionType == "FA");

					// By precedence this is true for every bus whose name starts with EtherNetIP,
					// and for PROFINET buses whose name ends in "Anybus". Those buses get an
					// identification list in slot 3, replacing what was set above.
					if (dataInfo.Name.ToLower().StartsWith("EtherNetIP".ToLower()) || dataInfo.Name.ToLower().StartsWith("PROFINET".ToLower())
							 && dataInfo.Name.EndsWith("Anybus"))
					{
						this.Menu.MenuItems[3].Width = 128;
						this.Menu.MenuItems[3].Text = this._tpsRM.GetString("VIEWIO_TXT_VIEWUNITSTATETITLEINDENTIFICATION");
						this.Menu.MenuItems[3].Enabled = true;

						this.SetCmdBarItemClickHandler(new EventHandler(this._onUnitIDListClick), 3);  //POS 3
					}
					else
					{
						this.SetCmdBarItemClickHandler(null, 1); // POS 1
					}
				}
				this.Invalidate();
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "_adjustCommandBar", ex);
			}
		}

		/// <summary>
		/// Turns slot 4 into a configure submenu with four entries, all routed to
		/// _onIOBusConfigureClick, which tells them apart by their text. The submenu is enabled
		/// only when the bus is not in Error and the mode is manual.
		/// </summary>
		private void SetUpConfigureMenu(IOBusPhysicalState busState, bool ctrlOpModeIsManual, bool busStateEnablingFactor)
        {
            this.Menu.MenuItems[4].Text = this._tpsRM.GetString("VIEWIO_TXT_VIEWCMDCONFFIGURE");
            this.Menu.MenuItems[4].MenuItems.Clear();
            if (busStateEnablingFactor == true)
            {
                if (ctrlOpModeIsManual == true)
                {
                    this.Menu.MenuItems[4].Enabled = true;
                }
            }

            MenuItem tmpMenuItem = new MenuItem(this._tpsRM.GetString("VIEWIO_TXT_VIEWCMDBOTHSIGNALS"));
            tmpMenuItem.Click += new EventHandler(_onIOBusConfigureClick);
            this.Menu.MenuItems[4].MenuItems.Add(tmpMenuItem);
            tmpMenuItem = new MenuItem(this._tpsRM.GetString("VIEWIO_TXT_VIEWCMDGROUPSIGNALS"));
            tmpMenuItem.Click += new EventHandler(_onIOBusConfigureClick);
            this.Menu.MenuItems[4].MenuItems.Add(tmpMenuItem);
            tmpMenuItem = new MenuItem(this._tpsRM.GetString("VIEWIO_TXT_VIEWCMDBITSIGNALS"));
            tmpMenuItem.Click += new EventHandler(_onIOBusConfigureClick);
            this.Menu.MenuItems[4].MenuItems.Add(tmpMenuItem);
            tmpMenuItem = new MenuItem(this._tpsRM.GetString("VIEWIO_TXT_VIEWCMDONLYUNITS"));
            tmpMenuItem.Click += new EventHandler(_onIOBusConfigureClick);
            this.Menu.MenuItems[4].MenuItems.Add(tmpMenuItem);
        }

        /// <summary>
        /// Maps the clicked item's text to an auto-configuration type and a confirmation text, then
        /// asks Yes/No. The actual work runs in AutoConfigure_Confirm. If the text matches none of
        /// the entries, _configType keeps its previous value and the question is empty.
        /// </summary>
        protected void _onIOBusConfigureClick(object sender, EventArgs args)
        {
			try
			{
				MenuItem item = (MenuItem)sender;
                string confirm_msg_txt = String.Empty;

				if (item != null)
				{
                    if (item.Text.Equals(this._tpsRM.GetString("VIEWIO_TXT_VIEWCMDSCAN")))
                    {
                        this._configType = RobIOBusAutoConfigurationType.ConfigureAll;
                        confirm_msg_txt = this._tpsRM.GetString("VIEWIO_TXT_AUTOCONFIG_CONFIRM_MSG_SCAN");
                    }
					else if (item.Text.Equals(this._tpsRM.GetString("VIEWIO_TXT_VIEWCMDSCANEDS")))
					{
						this._configType = RobIOBusAutoConfigurationType.ConfigureAll;
                        confirm_msg_txt = this._tpsRM.GetString("VIEWIO_TXT_AUTOCONFIG_CONFIRM_MSG_SCANEDS");
					}
                    else if (item.Text.Equals(this._tpsRM.GetString("VIEWIO_TXT_VIEWCMDBOTHSIGNALS")))
                    {
                        this._configType = RobIOBusAutoConfigurationType.ConfigureAllSignals;
                        confirm_msg_txt = this._tpsRM.GetString("VIEWIO_TXT_AUTOCONFIG_CONFIRM_MSG_CONFIGURE");
                    }
                    else if (item.Text.Equals(this._tpsRM.GetString("VIEWIO_TXT_VIEWCMDGROUPSIGNALS")))
                    {
                        this._configType = RobIOBusAutoConfigurationType.ConfigureGroupSignals;
                        confirm_msg_txt = this._tpsRM.GetString("VIEWIO_TXT_AUTOCONFIG_CONFIRM_MSG_CONFIGURE");
                    }
                    else if (item.Text.Equals(this._tpsRM.GetString("VIEWIO_TXT_VIEWCMDBITSIGNALS")))
                    {
                        this._configType = RobIOBusAutoConfigurationType.ConfigureDigitalSignals;
                        confirm_msg_txt = this._tpsRM.GetString("VIEWIO_TXT_AUTOCONFIG_CONFIRM_MSG_CONFIGURE");
                    }
                    else if (item.Text.Equals(this._tpsRM.GetString("VIEWIO_TXT_VIEWCMDONLYUNITS")))
                    {
                        this._configType = RobIOBusAutoConfigurationType.ConfigureUnitsOnly;
                        confirm_msg_txt = this._tpsRM.GetString("VIEWIO_TXT_AUTOCONFIG_CONFIRM_MSG_CONFIGURE");
                    }
				}
                // The message box reports the answer through a callback, so the chosen _configType
                // and _busName must stay unchanged until the callback runs.
                GTPUMessageBox.Show(this, new MessageBoxEventHandler(this.AutoConfigure_Confirm), confirm_msg_txt, this._tpsRM.GetString("VIEWIO_TXT_AUTOCONFIG_CONFIRM"),
                        MessageBoxIcon.Information, MessageBoxButtons.YesNo);
			}
			catch (GeneralException ex)
			{
				ExceptionHelp.HandleException(this, "_onIOBusConfigureClick", ex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.HandleException(this, "_onIOBusConfigureClick", ex);
			}
        }
        
		/// <summary>
		/// On Yes, runs the auto-configuration with a wait cursor. The cursor goes back to default
		/// in finally, even if the call fails.
		/// </summary>
		protected void AutoConfigure_Confirm(object sender, MessageBoxEventArgs e)
		{
			try
			{
                if (e.DialogResult == DialogResult.No)
                {
                    return;
                }

				Cursor.Current = Cursors.WaitCursor;

				this.AutoConfigureIOBus();
            }
			catch (DRAVEVIO.Robotics.GeneralException ex)
			{
				ExceptionHelp.HandleException(this, "AutoConfigure_Confirm", ex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.HandleException(this, "AutoConfigure_Confirm", ex);
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}

		/// <summary>
		/// Auto-configures _busName with _configType and reports the result. A success with no
		/// follow-up action shows an information box. A success that needs a controller reset asks
		/// whether to restart, and a failure shows a warning. A null result shows nothing.
		/// </summary>
		private void AutoConfigureIOBus()
		{
			try
			{
                RobIOBusAutoConfigurationResult result = this._dclIO.AutoConfigureIOBus(_busName, this._configType);
                string msg = string.Empty;
                if (result != null)
                {
                    if (result.Success == true)
                    {
                        if (result.Action == RobIOBusAutoConfigurationClientAction.None)
                        {
                            msg = string.Format(_tpsRM.GetString("VIEWIO_TXT_VIEWCMDSCAN_SUCCESS_INFORM"), _busName);
                            GTPUMessageBox.Show(this, null, msg, this._tpsRM.GetString("VIEWIO_TXT_AUTOCONFIG_RESULT"),
                                MessageBoxIcon.Information, MessageBoxButtons.OK);
                        }
                        else if (result.Action == RobIOBusAutoConfigurationClientAction.ColdResetController)
                        {
                            // The restart question appends the restart text to the success text,
                            // and its answer goes to WarmStart_Ack.
                            msg = string.Format(_tpsRM.GetString("VIEWIO_TXT_VIEWCMDSCAN_SUCCESS_INFORM") + "\n" + _tpsRM.GetString("VIEWIO_TXT_VIEWCMDSCAN_SUCCESS_RESTART"), _busName);
							// see implementation of ack method
							GTPUMessageBox.Show(this, new MessageBoxEventHandler(this.WarmStart_Ack), msg, this._tpsRM.GetString("VIEWIO_TXT_AUTOCONFIG_RESULT"),
                            MessageBoxIcon.Information, MessageBoxButtons.YesNo);                        
                        }
                    }
                    else
					{
						msg = string.Format(_tpsRM.GetString("VIEWIO_TXT_VIEWCMDSCAN_FAIL"), _busName);
						GTPUMessageBox.Show(this, null, msg, this._tpsRM.GetString("VIEWIO_TXT_AUTOCONFIG_RESULT"),
							MessageBoxIcon.Warning, MessageBoxButtons.OK);
					}

                }
            }
			catch (GeneralException ex)
			{
				ExceptionHelp.HandleException(this, "AutoConfigureIOBus", ex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.HandleException(this, "AutoConfigureIOBus", ex);
			}
        }

		/// <summary>
		/// On Yes, issues a warm start through a short-lived controller object, which the using
		/// block disposes.
		/// </summary>
		protected void WarmStart_Ack(object sender, MessageBoxEventArgs e)
		{
			try
			{
                if (e.DialogResult == DialogResult.Yes)
				{
					using (DRAVEVIO.Robotics.Dcl.Controller dclCtrl = new DRAVEVIO.Robotics.Dcl.Controller())
					{
						dclCtrl.Restart(DRAVEVIO.Robotics.Dcl.Controller.RestartModeType.WarmStart);
					}
                }	
            }
			catch (GeneralException ex)
			{
				ExceptionHelp.HandleException(this, "WarmStart_Ack", ex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.HandleException(this, "WarmStart_Ack", ex);
			}
		}

		/// <summary>
		/// Whether slot 3 may toggle for a signal: always in Normal, per the signal's auto-mode
		/// write access in ReadOnlyAuto, never otherwise. Any exception is traced and gives false.
		/// </summary>
		private bool _toggleBtnAllowed(IODataInfo info)
		{
			bool retVal = false;
			try
			{
				switch (this._internalState)
				{
					case InternalStateType.Normal:
						retVal = true;
						break;
					case InternalStateType.ReadOnlyAuto:
						retVal = this._dclIO.GetSignalAutoModeWriteAccess(info);
						break;
					case InternalStateType.ReadOnlySystemFailure:
						retVal = false;
						break;
					default:
						retVal = false;
						break;
				}
			}
			catch (Exception ex)
			{
				retVal = false;
				ExceptionHelp.TraceHandledSystemExceptions(this, "_toggleBtnAllowed", ex);
			}
			return retVal;
		}

		/// <summary>
		/// Refreshes slot 2 for a unit without touching its click handler.
		/// </summary>
		private void _updateUnitActivateButton(TpsCtrlIOUnitInfo unitInfo)
		{
			try
			{
				this._updateUnitActivateButton(unitInfo, false);
			}
			catch (GeneralException ex)
			{
				ExceptionHelp.ReThrowException(this, "_updateUnitActivateButton", ex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "_updateUnitActivateButton", ex);
			}
		}
		/// <summary>
		/// Configures slot 2 as Enable or Disable for a unit on a non-local bus. In ReadOnlyAuto it
		/// needs the Auto access flag, in Normal the User flag, and in system failure it is
		/// disabled. Units on the local bus get a blank, disabled slot. Only when addSubscription
		/// is true is the click handler bound or removed.
		/// </summary>
		private void _updateUnitActivateButton(TpsCtrlIOUnitInfo unitInfo, bool addSubscription)
		{
			try
			{
				if (!unitInfo.IsBusLocal(this._dclIO))
				{
					this.Menu.MenuItems[2].Toggle = false;

					if (this._internalState == InternalStateType.ReadOnlyAuto)
					{
						this.Menu.MenuItems[2].Enabled = (unitInfo.AccessLevel & IOAccessLevels.Auto) > 0;
					}
					else if (this._internalState == InternalStateType.Normal)
					{
						this.Menu.MenuItems[2].Enabled = (unitInfo.AccessLevel & IOAccessLevels.User) > 0;
					}
					else
					{
						this.Menu.MenuItems[2].Enabled = false;
					}

					// The label offers the opposite of the current logical state: Disable for an
					// enabled unit, Enable otherwise.
					this.Menu.MenuItems[2].Text = (this._dclIO.GetIOUnitLogicalState(unitInfo) == IOUnitLogicalState.Enabled)
						? this._tpsRM.GetString("VIEWIO_TXT_BTNDISABLE")
						: this._tpsRM.GetString("VIEWIO_TXT_BTNENABLE");

					if (addSubscription)
					{
						this.SetCmdBarItemClickHandler(new EventHandler(_onEnableDisableUnitClick), 2);
					}
				}
				else
				{
					this.Menu.MenuItems[2].Toggle = false;
					this.Menu.MenuItems[2].Enabled = false;
					this.Menu.MenuItems[2].Text = string.Empty;
					if (addSubscription)
					{
						this.SetCmdBarItemClickHandler(null, 2);
					}
				}
			}
			catch (GeneralException ex)
			{
				ExceptionHelp.ReThrowException(this, "_updateUnitActivateButton", ex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "_updateUnitActivateButton", ex);
			}
		}

		/// <summary>
		/// True only for the DeviceNet bus while it is in Error or Halted. Any other bus gives
		/// false, and a non-bus argument throws an ArgumentException that goes through the generic
		/// exception path.
		/// </summary>
		private bool EnableBusStartButton(IODataInfo bus)
		{
			bool btnEnabled = false;
			try
			{
				if (bus.Type != IODataType.IOBus)
				{
					throw new ArgumentException( " Parameter bus is not of type Bus! ");
				}

				if (bus.Name != "DeviceNet")
				{
					return btnEnabled;
				}
				else
				{
					IOBusPhysicalState state = this._dclIO.GetIOBusPhysicalState(bus);
					btnEnabled = (state == IOBusPhysicalState.Error || state == IOBusPhysicalState.Halted)? true : false;
				}
			}
			catch (GeneralException ex)
			{
				ExceptionHelp.ReThrowException(this, "EnableBusStartStop", ex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "EnableBusStartStop", ex);
			}
			return btnEnabled;
		}

		/// <summary>
		/// Reads the AutomaticBusRestartDisabled setting of the bus from configuration and returns
		/// true only when it reads exactly "FALSE". A missing configuration instance is ignored and
		/// gives false; other GeneralExceptions are rethrown.
		/// </summary>
		private bool AutomaticRecoveryEnabled(IODataInfo info)
		{
			string boolSetting = string.Empty;
			bool retVal = false; 

			try
			{
				using (DRAVEVIO.Robotics.Dcl.Controller dclCtrl = new DRAVEVIO.Robotics.Dcl.Controller())
				{
					string url = DRAVEVIO.Robotics.Dcl.DclBase.ControllerUrl + "/CONFIG/EIO/EIO_BUS/" + info.Name + "/" + "AutomaticBusRestartDisabled";

					using (DRAVEVIO.Robotics.Dcl.Cfg.Cfg cfg = new DRAVEVIO.Robotics.Dcl.Cfg.Cfg())
					{
						cfg.ReadData(url, out boolSetting);
					}
				}

				if (boolSetting == "FALSE")
				{
					retVal = true;
				}
				else
				{
					retVal = false;
				}
			}
			catch (GeneralException gex)
			{
				if (gex.HResult != -1073437691 /* ERROR_DCL_CFG_INSTANCE_NOT_FOUND */)
				{
					ExceptionHelp.ReThrowException(this, "AutomaticRecoveryEnabled", gex);
				}
			}
			catch (Exception gex)
			{
				ExceptionHelp.GenerateException(this, "AutomaticRecoveryEnabled", gex);
			}

			return retVal;
		}

		/// <summary>
		/// Resets the command bar for a freshly filled list of the given type. Slots 2 to 4 are
		/// disabled and emptied, and for units and buses the handlers of slots 1 to 4 are removed.
		/// Any other type throws.
		/// </summary>
		protected void _adjustCmdBarToIODataType(IODataType type)
		{
			try
			{
				if (type != IODataType.IOSignal && type != IODataType.IOUnit && type != IODataType.IOBus)
				{
					throw new ArgumentException(" Can not adjust commandbar to IODataType " + type);
				}

				// Clearing both selection fields makes the first row click after a refill rebind
				// handlers, because _adjustCommandBar treats a null previous selection as a filter
				// change.
				this._selIODataInfo = null;
				this._prevIODataInfo = null;

				if (type == IODataType.IOSignal)
				{
                    this.Menu.MenuItems[0].Width = 100;
                    this.Menu.MenuItems[1].Width = 28;
                    this.Menu.MenuItems[2].Enabled = false;

                    this.Menu.MenuItems[3].Text = string.Empty;
                    this.Menu.MenuItems[3].Enabled = false;

                    this.Menu.MenuItems[4].Pressed = false;
                    this.Menu.MenuItems[4].Toggle = false;
                    this.Menu.MenuItems[4].Enabled = false;
                    this.Menu.MenuItems[4].Text = string.Empty;
                    this.Menu.MenuItems[4].MenuItems.Clear();
                    this.SetCmdBarItemClickHandler(null, 4);
                }
				else if (type == IODataType.IOUnit)
				{
                    this.Menu.MenuItems[1].Width = 28;
                    this.Menu.MenuItems[2].Width = 128;
                    this.Menu.MenuItems[2].Enabled = false;

                    this.Menu.MenuItems[3].Text = string.Empty;
                    this.Menu.MenuItems[3].Enabled = false;

                    this.Menu.MenuItems[4].Pressed = false;
                    this.Menu.MenuItems[4].Toggle = false;
                    this.Menu.MenuItems[4].Enabled = false;
                    this.Menu.MenuItems[4].Text = string.Empty;
                    this.Menu.MenuItems[4].MenuItems.Clear();
                    this.SetCmdBarItemClickHandler(null, 1);
					this.SetCmdBarItemClickHandler(null, 2);
                    this.SetCmdBarItemClickHandler(null, 3);

                    this.SetCmdBarItemClickHandler(null, 4);

				}
				else if (type == IODataType.IOBus)
				{
                    this.Menu.MenuItems[1].Width = 28;
                    this.Menu.MenuItems[2].Width = 128;
                    this.Menu.MenuItems[2].Enabled = false;

                    this.Menu.MenuItems[3].Width = 128;
                    this.Menu.MenuItems[3].Enabled = false;

                    this.Menu.MenuItems[4].Pressed = false;
                    this.Menu.MenuItems[4].Toggle = false;
                    this.Menu.MenuItems[4].Enabled = false;
                    this.Menu.MenuItems[4].Text = string.Empty;
                    this.Menu.MenuItems[4].MenuItems.Clear();
                    this.SetCmdBarItemClickHandler(null, 1);
					this.SetCmdBarItemClickHandler(null, 2);
					this.SetCmdBarItemClickHandler(null, 3);

					this.SetCmdBarItemClickHandler(null, 4);

				}
				this.Invalidate();
			}
			catch (GeneralException ex)
			{
				ExceptionHelp.ReThrowException(this, "_adjustCmdBarToIODataType", ex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "_adjustCmdBarToIODataType", ex);
			}
		}

		/// <summary>
		/// Current signal name filter from the filter panel, or an empty string before the panel
		/// exists.
		/// </summary>
		protected string GetFilterString()
		{
			string filterString = string.Empty;
			try
			{
				if (null != this._ioFilterPnl)
				{
					filterString = this._ioFilterPnl.FilterString;
				}
			}
			catch (GeneralException ex)
			{
				ExceptionHelp.ReThrowException(this, "GetFilterString", ex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "GetFilterString", ex);
			}
			return filterString;
		}

		/// <summary>
		/// Opens the filter panel on tab page index 3 and presses slot 0, so the filter button
		/// matches the panel's visibility.
		/// </summary>
		protected void LaunchDefaultFilterPanel()
		{
			try
			{
				this._ioFilterPnl.SetTabPage(3);
				this._ioFilterPnl.Visible = true;
				this._ioFilterPnl.Show();
				this._ioFilterPnl.BringToFront();
				this.Menu.MenuItems[0].Pressed = true;
			}
			catch (GeneralException ex)
			{
				ExceptionHelp.ReThrowException(this, "LaunchDefaultFilterPanel", ex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "LaunchDefaultFilterPanel", ex);
			}
		}

		/// <summary>
		/// Current category filter from the filter panel, or an empty string before the panel
		/// exists.
		/// </summary>
		protected string GetCategoryString()
		{
			string filterString = string.Empty;
			try
			{
				if (null != this._ioFilterPnl)
				{
					filterString = this._ioFilterPnl.CategoryString;
				}
			}
			catch (GeneralException ex)
			{
				ExceptionHelp.ReThrowException(this, "GetCategoryString", ex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "GetCategoryString", ex);
			}
			return filterString;
		}

		/// <summary>
		/// Short type label for the Type column. The bit variants of digital filters map to the
		/// same "DI" or "DO" as the plain ones, and any unlisted filter gives "IO Signal".
		/// </summary>
		protected string GetStringOfProvidedFilter(IOFilterType filter)
		{
			try
			{
				switch (filter)
				{
					case IOFilterType.DigitalInput:
					case IOFilterType.DigitalInputBit:
						return "DI";
					case IOFilterType.DigitalOutput:
					case IOFilterType.DigitalOutputBit:
						return "DO";
					case IOFilterType.GroupInput:
						return "GI";
					case IOFilterType.AnalogInput:
						return "AI";
					case IOFilterType.AnalogOutput:
						return "AO";
					case IOFilterType.GroupOutput:
						return "GO";
					default:
						return "IO Signal";
				}
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "GetStringOfProvidedFilter", ex);
			}
			return string.Empty;
		}

		#endregion
		#region members & CostructorItems

		/// <summary>
		/// Controller connection used for operating-mode tracking. It is created in the constructor
		/// and disposed with the view.
		/// </summary>
		private DRAVEVIO.Robotics.Dcl.Controller _dclCtrl;
		/// <summary>
		/// Operating mode cached from the controller and refreshed on every mode-change event.
		/// _adjustCommandBar reads it for Auto and manual decisions.
		/// </summary>
		private DRAVEVIO.Robotics.Dcl.Controller.OperatingModeType _currentOpMode = DRAVEVIO.Robotics.Dcl.Controller.OperatingModeType.Undefined;

		/// <summary>
		/// Auto-configuration type chosen in _onIOBusConfigureClick and used later by
		/// AutoConfigureIOBus.
		/// </summary>
		private RobIOBusAutoConfigurationType _configType  = RobIOBusAutoConfigurationType.ConfigureAll;
		/// <summary>
		/// Reads the IO write grant from the controller and the UAS view level from system
		/// settings. It runs at construction and again on every UAS file change.
		/// </summary>
		private void _GetUASInfo()
		{
			try
			{
				using (DRAVEVIO.Robotics.Dcl.Controller dclCtrl = new DRAVEVIO.Robotics.Dcl.Controller())
				{
					this._grantWriteIO = dclCtrl.CheckUASRights("UAS_IO_WRITE");
				}

				{
					Settings.TpsFPSystemSettings ss = new Settings.TpsFPSystemSettings(string.Empty);
					this._uasViewLevel = ss.GetProperty("UASViewLevel", "level");
				}

			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "_GetUASInfo", ex);
			}
		}

        /// <summary>
        /// Bus chosen for auto-configuration. _adjustCommandBar sets it when a configurable bus is
        /// selected.
        /// </summary>
        private string _busName = string.Empty;
		/// <summary>
		/// Creates the filter panel once, hides it in the bottom-right corner and fills it with the
		/// filter strings stored in system settings. It also creates the regular-expression label
		/// next to the layout combo box and the active-filter label, each only once.
		/// </summary>
		private void _initFilterPanel()
		{
			try
			{
				if (null == this._ioFilterPnl)
				{
					this._ioFilterPnl = new TpsCtrlIOFilterPanel();
				}
				// The panel's right edge lines up with this control's right edge, and its bottom
				// sits one pixel below MainPanel's bottom.
				this._ioFilterPnl.Location = new Point(this.Width - this._ioFilterPnl.Width, this.MainPanel.Bottom - this._ioFilterPnl.Height + 1);
				this._ioFilterPnl.Visible = false;
				this._ioFilterPnl.SendToBack();
				this._ioFilterPnl.Hide();

				string sigFilter = string.Empty,
						unitFilter = string.Empty,
						busFilter = string.Empty,
						category = string.Empty,
						items = string.Empty;

				// This loads the persisted strings and fills the per-category name fields that are
				// copied into the panel below.
				this.GetFilterFromFPSys(out sigFilter, out unitFilter, out busFilter, out category, out items, this._SignalFilters);

				this._ioFilterPnl.FilterString = sigFilter;
				this._ioFilterPnl.IOSignalFilterString = sigFilter;

				this._ioFilterPnl.IOUnitFilterString = unitFilter;
				this._ioFilterPnl.IOBusFilterString = busFilter;
				this._ioFilterPnl.CategoryString = category;

				this._ioFilterPnl.DigInFilterString = this.digInputName;
				this._ioFilterPnl.DigOutFilterString = this.digOutputName;

				this._ioFilterPnl.AnalogInFilterString = this.analogInputName;
				this._ioFilterPnl.AnalogOutFilterString = this.analogOutName;

				this._ioFilterPnl.GrpInFilterString = this.grpInputName;
				this._ioFilterPnl.GrpOutFilterString = this.grpOutName;

				this._ioFilterPnl.MostCommonFilterString = this.mostCommonName;
				this._ioFilterPnl.SafetySigFilterString = this.safetySigName;
				this._ioFilterPnl.AliasIOFilterString = this.aliasIOName;
				this._ioFilterPnl.SimulatedIOFilterString = this.simulatedIOName;


				// The panel is added to this control rather than to MainPanel, so it can cover the
				// list area.
				this.Controls.Add(this._ioFilterPnl);


                // Reg Exp label
                if (null == this._lblRegExp)
                {
                    this._lblRegExp = new TpsLabel();
                    this._lblRegExp.Size = new Size(50, 10);
                    this._lblRegExp.Font = TpsFont.Font10b;
                    this._lblRegExp.ForeColor = Color.Blue;
                    this._lblRegExp.Location = new Point(this._cbLayout.Left-53,31);
                    this._lblRegExp.Visible = false;
                    this.Controls.Add(this._lblRegExp);
                }

				if (null == this._lbActFilter)
				{
					this._lbActFilter = new TpsLabel();
					this._lbActFilter.Size = new Size(100, 20);
					this._lbActFilter.Location = new Point(279, 1);
					this._lbActFilter.Font = TpsFont.Font10b;
					this._lbActFilter.ForeColor = Color.Blue;
					this.MainPanel.Controls.Add(this._lbActFilter);
				}
				this._lbActFilter.Text = this._tpsRM.GetString("CINSTR_ACTIVEFILTER");
				this._lbActFilter.BringToFront();

			}
			catch (GeneralException ex)
			{
				ExceptionHelp.ReThrowException(this, "_initFilterPanel", ex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "_initFilterPanel", ex);
			}
		}
		/// <summary>
		/// Makes slot 0 a toggle filter button with the filter image, pressed only while the filter
		/// panel is visible, and binds it to _onFilterMenuItemClick.
		/// </summary>
		private void _initFilterPanelMenuItem()
		{
			try
			{
				//layout the menubuttons status...with some regards to the panel state ( visible/hidden)
				if (null != this._ioFilterPnl && true == this._ioFilterPnl.Visible)
				{
					this.Menu.MenuItems[0].Pressed = true;
				}
				else
				{
					this.Menu.MenuItems[0].Pressed = false;
				}

				this.Menu.MenuItems[0].Toggle = true;
				this.Menu.MenuItems[0].Enabled = true;
				this.Menu.MenuItems[0].Text = string.Empty;
                this.Menu.MenuItems[0].Image = this._tpsRM.GetImage(@"Filter32.png");
				this.Menu.MenuItems[0].ImageSelected = this._tpsRM.GetImage(@"Filter32.png");
				this.SetCmdBarItemClickHandler(new EventHandler(this._onFilterMenuItemClick), 0);
			}
			catch (GeneralException ex)
			{
				ExceptionHelp.ReThrowException(this, "_initFilterPanelMenuItem", ex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "_initFilterPanelMenuItem", ex);
			}
		}

		#endregion

		#region this._cmbLayout Init and event handlers 

		/// <summary>
		/// Fills the layout combo box from the saved signal-view layouts, puts "Default" first and
		/// selects the saved layout by setting name. The change handler is attached last, so this
		/// initial selection does not write back into the settings.
		/// </summary>
		private void _setupLayoutComboBox()
		{
			try
			{
				this._lblLayoutInfo.Text = this._tpsRM.GetString("VIEWIO_TXT_LBL_SELLAYOUT");

				IOListViewLayout[] layouts = this._fpSettings.GetSignalViewLayouts();
				for (int i = 0; i < layouts.Length; i++)
				{
					ComboItemEx comboItem = new ComboItemEx(this.GetSignalLayoutName(layouts[i].SettingName), layouts[i]);
					// Inserting "Default" at index 0 lets ShowSignals treat index 0 as the layout
					// that needs no signal labels.
					if (layouts[i].SettingName == "Default")
					{
						this._cbLayout.Items.Insert(0, comboItem);
					}
					else
					{
						this._cbLayout.Items.Add(comboItem);
					}
				}

				for (int i = 0; i < this._cbLayout.Items.Count; i++)
				{
					if (this._fpSettings.SignalViewLayout.SettingName == ((IOListViewLayout)((ComboItemEx)this._cbLayout.Items[i]).Tag).SettingName)
					{
						this._cbLayout.SelectedIndex = i;
						break;
					}
				}

				this._cbLayout.SelectedIndexChanged += new EventHandler(this._cbLayout_SelectedIndexChanged);
			}
			catch (GeneralException ex)
			{
				ExceptionHelp.ReThrowException(this, "_setupLayoutComboBox", ex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "_setupLayoutComboBox", ex);
			}
		}

		/// <summary>
		/// Sorting by a column changes which items occupy the visible rows, so subscriptions are
		/// rebuilt for the new window.
		/// </summary>
		protected void ColumnClicked(object sender, ColumnClickEventArgs args)
		{
			this.InitSubscriptions();
		}
		
		/// <summary>
		/// Rebuilds the four list columns. The name column is fixed at 304 wide, and the other
		/// three take their property and width from the selected layout when enableLayout is true,
		/// or from the default layout otherwise. The combo box and its label are shown and enabled
		/// only with enableLayout.
		/// </summary>
		protected void ResetSignalView(ListView listView, bool enableLayout)
		{
			listView.Columns.Clear();
			int width = 304; 
			listView.Columns.Add(this._tpsRM.GetString("VIEWIO_TXT_VIEWSIGNALSCLMN1"), width, HorizontalAlignment.Left);
			listView.Columns[0].HeaderSorter = new System.Collections.CaseInsensitiveComparer();

			// Removing the handler before adding it keeps repeated resets from attaching
			// ColumnClicked more than once.
			listView.ColumnClick -= new ColumnClickEventHandler(ColumnClicked);
			listView.ColumnClick += new ColumnClickEventHandler(ColumnClicked);

			string col2Header = this._fpSettings.DefaultLayout.Column2.Property, col3Header = this._fpSettings.DefaultLayout.Column3.Property, col4Header = this._fpSettings.DefaultLayout.Column4.Property;
			int col2width = this._fpSettings.DefaultLayout.Column2.Width, col3width = this._fpSettings.DefaultLayout.Column3.Width, col4width = this._fpSettings.DefaultLayout.Column4.Width; 


			if (enableLayout)
			{
				col2Header = this._fpSettings.SignalViewLayout.Column2.Property;
				col3Header = this._fpSettings.SignalViewLayout.Column3.Property;
				col4Header = this._fpSettings.SignalViewLayout.Column4.Property;

				col2width = this._fpSettings.SignalViewLayout.Column2.Width;
				col3width = this._fpSettings.SignalViewLayout.Column3.Width;
				col4width = this._fpSettings.SignalViewLayout.Column4.Width;
			}

			listView.Columns.Add(this.GetSignalColHeaderText(col2Header), col2width, HorizontalAlignment.Left);
			listView.Columns.Add(this.GetSignalColHeaderText(col3Header), col3width, HorizontalAlignment.Left);
			listView.Columns.Add(this.GetSignalColHeaderText(col4Header), col4width, HorizontalAlignment.Left);
			listView.Columns[2].HeaderSorter = new System.Collections.CaseInsensitiveComparer();


			this._cbLayout.Enabled = this._cbLayout.Visible = enableLayout;
			this._lblLayoutInfo.Enabled = this._lblLayoutInfo.Visible = enableLayout;
		}


		/// <summary>
		/// Shows the given items without the unit mapping text.
		/// </summary>
		protected void ShowSignals(IODataInfoCollection ios, IOFilterType filter)
		{
			this.ShowSignals(ios, filter, false);
		}

		/// <summary>
		/// Refills the list from the given collection. The device map is rebuilt first, and unless
		/// the filter is a regular expression, items are sorted by name before insertion and the
		/// list is sorted afterwards. Each row gets the name plus three layout-driven cells.
		/// Afterwards the heading shows the row count, the bar is reset for signals and row clicks
		/// go to _onIOSignalItemClick.
		/// </summary>
		protected void ShowSignals(IODataInfoCollection ios, IOFilterType filter, bool showUnitMap)
		{
			try
			{
				// a warm restart may have given the devices other signals
				this.InitializeSignalDeviceMap();
				// Layout is suspended during the fill, and the capacity is raised up front to
				// avoid repeated growth for large collections.
				this._listView.SuspendLayout();
				this._listView.Items.Clear();
				if (this._listView.Items.Capacity < ios.Count)
				{
					this._listView.Items.Capacity = ios.Count;
				}

				// If we use _fpSettings.SignalViewLayout... selection dialog, that is the comboBox must be visible && enabled! 
				// We use applied regularExpression dialog (categorybased)
				if (filter != IOFilterType.RegularExpression)
				{
				    ios.SortByName();
				}

                for (int i = 0; i < ios.Count; i++)
                {

                    IODataInfo info = ios[i];

                    ListViewItem item = new ListViewItem(info.Name);

    				IOSignalState state = new IOSignalState();
                    // Items that already carry a signal state use it; the rest are read one by
                    // one.
                    if (info is IOSignalInfo)
                    {
                        IOSignalInfo sigInfo = (IOSignalInfo)info;
                        state = sigInfo.State;
                    }
                    else
                    {
                        try
                        {
						    this._dclIO.ReadSignal(info, out state);
                        }
						catch (GeneralException ex)
						{
							// this could happen due to upper/lower case issuess in aliaslists i.e. GetSignals returns alias names with lower/upper case diffs to what mandb expect during read signal!
							if (ex.HResult == -1073445866) // ERROR_TETHYS_INVALID_IO_NAME
							{
								ExceptionHelp.TraceHandledSystemExceptions(this, "ShowSignals", ex, 
									String.Format("ShowSignals: The signal '{0}' can not be found.\n", info.Url));
								// An item that cannot be read is traced and left out of the list,
								// so one bad name does not stop the fill.
								continue;
							}
							ExceptionHelp.TraceUnhandledSystemExceptions(this, "ShowSignals", ex, " Could not read signal " + info.Name);
							continue;
                        }
                    }

    				string label = string.Empty;
                    try
                    {
                        // Labels are fetched only when the combo box is enabled and a layout other
                        // than the first (Default) is selected, which saves one call per signal.
                        if(this._cbLayout.Enabled && this._cbLayout.SelectedIndex != 0)
					    {
						    label = this._dclIO.GetSignalLabel(info);
					    }
                    }
				    catch (Exception f)
				    {
					    label = string.Empty;
					    ExceptionHelp.TraceHandledSystemExceptions(this, "ShowSignals", f, " Failed to get signal configurations for signal " + info.Name);
				    }


                    string unitMap = string.Empty;
				    if (showUnitMap)
				    {
					    try
					    {
						    // When requested, the device mapping is appended to the third cell as
						    // ": mapping". A failed read leaves that cell without a suffix.
						    this._dclIO.GetRuntimeAttribute(info, "DeviceMap", out unitMap);
						    unitMap = ": " + unitMap;
					    }
                        catch (Exception)
                        {
						    unitMap = string.Empty;
					    }
				    }

				    Color valueColor = Color.Green;
				    Color otherColor;
				    item.SubItems.Add(this.ParseSignalColValue(_fpSettings.SignalViewLayout.Column2.Property, state, label, info, out valueColor));
					item.SubItems.Add(this.ParseSignalColValue(_fpSettings.SignalViewLayout.Column3.Property, state, label, info, out otherColor) + unitMap);
					item.SubItems.Add(this.ParseSignalColValue(_fpSettings.SignalViewLayout.Column4.Property, state, label, info, out otherColor));

                    // With the name plus three added cells, Count is 4 and Count - 3 is 1, so only
                    // the second column gets the value color.
                    item.SubItems[item.SubItems.Count - 3].ForeColor = valueColor;
                    item.Tag = info;

                    this._listView.Items.Add(item);

				    // On demand refresh ...
				    if (i == _maxVisibleListViewItems)
				    {
					    // After the eleventh row (index 10), the list is resumed and refreshed
					    // once, so the first screen appears before the rest is filled.
					    this._listView.ResumeLayout();
					    this._listView.Refresh();
					    this._listView.SuspendLayout();
				    }
                }

				// If we use _fpSettings.SignalViewLayout... selection dialog, that is the comboBox must be visible && enabled! 
				// We use applied regularExpression dialog (categorybased)
				if (filter != IOFilterType.RegularExpression)
				{
					// Regular-expression results keep the order in which they were returned.
					this._listView.Sort();
				}

				this._listView.ResumeLayout();

				this._tbPgHeading.SuspendLayout();
				this._tbPgHeading.Instruction = this._tpsRM.GetString("VIEWIO_TXT_VIEWSIGNALSINSTR");
				this._tbPgHeading.BottomRightCornerText = String.Format(this._tpsRM.GetString("VIEWIO_TXT_LVNOOFITEMS"), this._listView.Items.Count.ToString());
				this._tbPgHeading.ResumeLayout();

				// The bar is reset for signals and the selection is cleared, so the first click
				// rebinds handlers.
				this._adjustCmdBarToIODataType(IODataType.IOSignal);
				this.SetItemClickHandler(new EventHandler(this._onIOSignalItemClick));
			}
			catch (GeneralException ex)
			{
				ExceptionHelp.ReThrowException(this, "ShowSignals", ex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "ShowSignals", ex);
			}
		}

		/// <summary>
		/// Localized header for a layout property. Device and Simulated share one header, and
		/// unknown properties are shown by name.
		/// </summary>
		private string GetSignalColHeaderText(string name)
		{
			string text = name;
			try
			{
				switch (name)
				{
					case "Value":
						text = this._tpsRM.GetString("VIEWIO_TXT_VIEWSIGNALSCLMN2");
						break;
					case "Type":
						text = this._tpsRM.GetString("VIEWIO_TXT_VIEWSIGNALSCLMN3");
						break;
					case "Device":
					case "Simulated":
						text = this._tpsRM.GetString("VIEWIO_TXT_VIEWSIGNALSCLMN4");
						break;
					case "SignalLabel":
						text = this._tpsRM.GetString("VIEWIO_TXT_COLH_LABEL");
						break;
					default:
						text = name;
						break;
				}
			}
			catch (GeneralException ex)
			{
				ExceptionHelp.ReThrowException(this, "GetSignalColHeaderText", ex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "GetSignalColHeaderText", ex);
			}
			return text;
		}

		/// <summary>
		/// Cell text for one layout column of a signal. With good quality, Value is formatted
		/// (analog in invariant culture) with " (Sim)" in blue when blocked, Type comes from the
		/// filter, Device/Simulated/DeviceName from the device map, SignalLabel from the label, and
		/// anything else is "N/A".
		/// </summary>
		protected string ParseSignalColValue(string colName, IOSignalState state, string label, IODataInfo data, out Color colColor)
		{
			string text = string.Empty;
			colColor = Color.Green;
			try
			{
				if (state.Quality == IOData.Quality.Good)
				{
					switch (colName)
					{
						case "Value":
							if ((data.FilterType & IOFilterType.Analog) > 0)
							{
								text = state.Value.ToString(IOSettings.AnalogFormat, System.Globalization.CultureInfo.InvariantCulture);
							}
							else
								text = state.Value.ToString(IOSettings.DigitalFormat);

							if (state.Blocked)
							{
								colColor = Color.Blue;
								text += " (Sim)";
							}
							else
								colColor = Color.Green;
							break;
						case "Type":
							text = this.GetStringOfProvidedFilter(data.FilterType);
							break;
						case "Device":
						case "Simulated":
						case "DeviceName":
							text = this.GetDeviceNameFromMap(data.Name);
							colColor = Color.Green;
							break;
						case "SignalLabel":
							text = label;
							break;
						default:
							text = "N/A";
							break;
					}
				}
				else
				{
					// With quality other than good, Type and device names are still shown, Value
					// holds at most " (Sim)", and any other column is "X". _onIOSignalItemClick
					// skips rows whose second cell is "X".
					if (colName == "Type")
					{ 
						text = this.GetStringOfProvidedFilter(data.FilterType);
					}
					else if (colName == "Device" || colName == "Simulated" || colName == "DeviceName")
					{
						text = this.GetDeviceNameFromMap(data.Name);
						colColor = Color.Green;
					}
					else if (colName == "Value")
					{
						if (state.Blocked)
						{
							colColor = Color.Blue;
							text += " (Sim)";
						}
					}
					else
						text = "X";
				}
			}
			catch (GeneralException ex)
			{
				ExceptionHelp.ReThrowException(this, "ParseSignalColValue", ex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "ParseSignalColValue", ex);
			}
			return text;
		}

		/// <summary>
		/// Stores the chosen layout into the settings, where ShowSignals and _onUpdateItem read the
		/// column properties from.
		/// </summary>
		protected virtual void _cbLayout_SelectedIndexChanged(object sender, EventArgs e)
		{
			try
			{
				this._fpSettings.SignalViewLayout = (IOListViewLayout)((ComboItemEx)this._cbLayout.SelectedItem).Tag;
			}
			catch (Exception ex)
			{
				ExceptionHelp.HandleException(this, "_cbLayout_SelectedIndexChanged", ex);
			}
		}

		/// <summary>
		/// Shows or hides the layout combo box together with its label.
		/// </summary>
		protected void HideShowLayoutcomboBox(bool show)
		{
			try
			{
				if (show)
				{
					this._cbLayout.BringToFront();
					this._cbLayout.Visible = true;
					this._lblLayoutInfo.BringToFront();
					this._lblLayoutInfo.Visible = true;
				}
				else
				{
					this._cbLayout.Hide();
					this._cbLayout.Visible = false;
					this._lblLayoutInfo.Hide();
					this._lblLayoutInfo.Visible = false;
				}
			}
			catch (GeneralException ex)
			{
				ExceptionHelp.ReThrowException(this, "HideShowLayoutcomboBox", ex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "HideShowLayoutcomboBox", ex);
			}
		}
		
		/// <summary>
		/// Localized display name for the two built-in layouts; any other layout keeps its setting
		/// name.
		/// </summary>
		private string GetSignalLayoutName(string layout)
		{
			string name = string.Empty;
			try
			{
				switch (layout)
				{
					case "Default":
						name = this._tpsRM.GetString("VIEWIO_TXT_LODEFAULT");
						break;
					case "ValueLabelType":
						name = this._tpsRM.GetString("VIEWIO_TXT_LOLABEL");
						break;
					default:
						name = layout;
						break;
				}
			}
			catch (GeneralException ex)
			{
				ExceptionHelp.ReThrowException(this, "GetSignalLayoutName", ex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "GetSignalLayoutName", ex);
			}
			return name;
		}

		#endregion

		#region Command bar setup

		/// <summary>
		/// Hooks list scrolling to the subscription logic and creates the five empty, disabled
		/// command slots. Slot 0 is 100 wide, slot 1 is 28 wide, and slot 4 is docked to the right.
		/// Everything else indexes these slots by position, so their order must not change.
		/// </summary>
		private void _setupCmdBarAndListview()
		{
			try
			{
				this._listView.ScopeChange += new EventHandler(_onListviewScopeChanged);

				MenuItem tmpMenuItem = new MenuItem();
				tmpMenuItem.Text = string.Empty;
				tmpMenuItem.Width = 100;
				tmpMenuItem.Enabled = false;
				this.Menu.MenuItems.Add(tmpMenuItem);

				tmpMenuItem = new MenuItem();
				tmpMenuItem.Text = string.Empty;
				tmpMenuItem.Width = 28;
				tmpMenuItem.Enabled = false;
				this.Menu.MenuItems.Add(tmpMenuItem);

				tmpMenuItem = new MenuItem();
				tmpMenuItem.Text = string.Empty;
				tmpMenuItem.Enabled = false;
				this.Menu.MenuItems.Add(tmpMenuItem);

				tmpMenuItem = new MenuItem();
				tmpMenuItem.Text = string.Empty;
				tmpMenuItem.Enabled = false;
				this.Menu.MenuItems.Add(tmpMenuItem);

				tmpMenuItem = new MenuItem();
				tmpMenuItem.DockToRight = true;
				tmpMenuItem.Text = string.Empty;
				tmpMenuItem.Enabled = false;
				this.Menu.MenuItems.Add(tmpMenuItem);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "_setupCmdBarAndListview", ex);
			}

		}

		#endregion

		#region Create IO Unit Functionality

		/// <summary>
		/// Builds the light-gray unit panel to the right of the list with a 2x2 grid of 130x36
		/// buttons, adds it to MainPanel and shows it. Example with margins 6 and 3: Enable at (6,
		/// 3), Disable at (142, 3), Start at (6, 42), Stop at (142, 42). The buttons start
		/// disabled.
		/// </summary>
		private void _init_ioUnitFuncPnl()
		{
			try
			{
				int firstMarginX = 6;

				int firstMarginY = 3;

				this._ioUnitFuncPnl = new Panel();
				this._ioUnitFuncPnl.BackColor = Color.LightGray;
				this._ioUnitFuncPnl.Size = new Size(278, this.MainPanel.Height - this._listView.Top - 2);

				this._ioUnitFuncPnl.Location = new Point(361, this._listView.Top + 1);


				this._enableIOUnitBtn = new Button();
				this._enableIOUnitBtn.Size = new Size(130, 36);
				this._enableIOUnitBtn.Location = new Point(firstMarginX, firstMarginY);
				this._enableIOUnitBtn.Text = this._tpsRM.GetString("VIEWIO_TXT_BTNENABLE");
				this._enableIOUnitBtn.Enabled = false;
				this._enableIOUnitBtn.Click += new EventHandler(this._enableIOUnitBtn_Click);

				this._disableIOUnitBtn = new Button();
				this._disableIOUnitBtn.Size = new Size(130, 36);
				this._disableIOUnitBtn.Location = new Point(this._enableIOUnitBtn.Right + firstMarginX, this._enableIOUnitBtn.Location.Y);
				this._disableIOUnitBtn.Text = this._tpsRM.GetString("VIEWIO_TXT_BTNDISABLE");
				this._disableIOUnitBtn.Enabled = false;
				this._disableIOUnitBtn.Click += new EventHandler(this._disableIOUnitBtn_Click);

				this._startIOUnitBtn = new Button();
				this._startIOUnitBtn.Size = new Size(130, 36);
				this._startIOUnitBtn.Location = new Point(this._enableIOUnitBtn.Left, this._enableIOUnitBtn.Bottom + firstMarginY);
				this._startIOUnitBtn.Text = this._tpsRM.GetString("VIEWIO_TXT_BTNSTART");
				this._startIOUnitBtn.Enabled = false;
				this._startIOUnitBtn.Click += new EventHandler(this._startIOUnitBtn_Click);

				this._stopIOUnitBtn = new Button();
				this._stopIOUnitBtn.Size = new Size(130, 36);
				this._stopIOUnitBtn.Location = new Point(this._startIOUnitBtn.Right + firstMarginX, this._startIOUnitBtn.Location.Y);
				this._stopIOUnitBtn.Text = this._tpsRM.GetString("VIEWIO_TXT_BTNSTOP");
				this._stopIOUnitBtn.Enabled = false;
				this._stopIOUnitBtn.Click += new EventHandler(this._stopIOUnitBtn_Click);

				this._ioUnitFuncPnl.Controls.Add(this._enableIOUnitBtn);
				this._ioUnitFuncPnl.Controls.Add(this._disableIOUnitBtn);
				this._ioUnitFuncPnl.Controls.Add(this._startIOUnitBtn);
				this._ioUnitFuncPnl.Controls.Add(this._stopIOUnitBtn);


				MainPanel.Controls.Add(this._ioUnitFuncPnl);
				this._ioUnitFuncPnl.Visible = true;
				this._ioUnitFuncPnl.BringToFront();
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "_init_ioUnitFuncPnl", ex);
			}
		}
		#endregion

		#region Settings members

		const int _NO_LV_ROWS = 10;

		/// <summary>
		/// Section and property keys under which the filter strings are stored in the front-panel
		/// system settings.
		/// </summary>
		private const string _IOFILTER			= "IO Filter";
		private const string _IONAMEFILTER		= "IO Name filter";
		private const string _IOCATEGORYFILTER	= "IO Category filter";
		private const string _IOFILTERVALUE		= "IOFilterValue";
		private const string _IOUNITNAMEFILTER	= "IOUnit Name Filter";
		private const string _IOBUSNAMEFILTER		= "IOBus Name Filter";

		/// <summary>
		/// Prefix joined to the unit name to form the stream device name in _onUnitIDClick.
		/// </summary>
		private const string _STREAMCHANNEL       = "/FCI1:/";
		private const string _ENIPBUSTYPE		    = "ENIP";
		private const string _PNETBUSTYPE		    = "PNET";
		private const string _ICIBUSTYPE			= "PIO";

		/// <summary>
		/// Property keys for the per-category filter strings. Their field names are the strings
		/// listed in _SignalFilters.
		/// </summary>
		private const string _DIFILTER			= "Digital Input Filter";
		private const string _DOFILTER			= "Digital Output Filter";
		private const string _AIFILTER			= "Analog Input Filter";	
		private const string _AOFILTER			= "Analog Output Filter";
		private const string _GRPIFILTER			= "Group Input Filter";
		private const string _GRPOFILTER			= "Group Output Filter";
		private const string _MOSTCOMMONFILTER	= "Most Common Filter";
		private const string _SAFETYFILTER		= "Safety Signal Filter";
		private const string _ALIASFILTER			= "Alias IO Filter";
		private const string _SIMULATEDFILTER		= "Simulated IO FIlter";

		/// <summary>
		/// System settings store for the filter strings, created on first use by the load or store
		/// methods.
		/// </summary>
		private Settings.TpsFPSystemSettings _fpSys;

		protected TpsCtrlIOFPSettings _fpSettings;
		private FPIOFilterSettings _fpSysSettings;
		protected VirtualFilter _virtualSignalFilter;

		/// <summary>
		/// en-US number format set in the constructor, used to parse cell values for the numeric
		/// editor.
		/// </summary>
		private System.Globalization.NumberFormatInfo _nfiUS = null;

		#endregion

		/// <summary>
		/// Get filter from file (FP-System settings). If there are no filter set in one or all of these files, create it
		/// in the files and set it to empty.
		/// </summary>
		internal void GetFilterFromFPSys(out string name, out string unitName, out string busName, out string category, out string items, string[] signalFiltars)
		{
			// All outputs start as empty strings, so a failure part way through still leaves
			// defined values.
			name = string.Empty;
			unitName = string.Empty;
			busName = string.Empty;
			category = string.Empty;
			items = string.Empty;

			// Set when any property was missing and written with a default, so the settings are
			// saved at most once, at the end.
			bool store = false;

			try
			{
				if(null == this._fpSys)
				{
					this._fpSys = new DRAVEVIO.Robotics.Tps.Settings.TpsFPSystemSettings(string.Empty);
				}

				// Each missing property (null) is created with an empty default. Example: on a
				// first run all five come back null, are written, and a single StoreSettings call
				// persists them.
				name = this._fpSys.GetProperty(_IOFILTER, _IONAMEFILTER);
				if (name == null)
				{
					name = string.Empty;
					this._fpSys.SetProperty(_IOFILTER, _IONAMEFILTER, name);
					store = true;
				}

				unitName = this._fpSys.GetProperty(_IOFILTER, _IOUNITNAMEFILTER);
				if (unitName == null)
				{
					unitName = string.Empty;
					this._fpSys.SetProperty(_IOFILTER, _IOUNITNAMEFILTER, unitName);
					store = true;
				}

				busName = this._fpSys.GetProperty(_IOFILTER, _IOBUSNAMEFILTER);
				if (busName == null)
				{
					busName = string.Empty;
					this._fpSys.SetProperty(_IOFILTER, _IOBUSNAMEFILTER, busName);
					store = true;
				}

				category = this._fpSys.GetProperty(_IOFILTER, _IOCATEGORYFILTER);
				if (category == null)
				{
					category = string.Empty;
					this._fpSys.SetProperty(_IOFILTER, _IOCATEGORYFILTER, category);
					store = true;
				}

				// The item-count property defaults to "100" instead of empty.
				items = this._fpSys.GetProperty(_IOFILTER, _IOFILTERVALUE);
				if (items == null)
				{
					items = "100";
					this._fpSys.SetProperty(_IOFILTER, _IOFILTERVALUE, items);
					store = true;
				}

				// Each requested key fills its matching field. A key repeated in the array is
				// simply read again, and an unknown key matches no case.
				foreach (string singalfilter in signalFiltars)
				{
					switch (singalfilter)
					{
						case "_DIFILTER":
							this.digInputName = this._fpSys.GetProperty(_IOFILTER, _DIFILTER);
							if (digInputName == null)
							{
								this.digInputName = string.Empty;
								this._fpSys.SetProperty(_IOFILTER, _DIFILTER, this.digInputName);
								store = true;
							}
							break;
						case "_DOFILTER":
							this.digOutputName = this._fpSys.GetProperty(_IOFILTER, _DOFILTER);
							if (digOutputName == null)
							{
								digOutputName = string.Empty;
								this._fpSys.SetProperty(_IOFILTER, _DOFILTER, digOutputName);
								store = true;
							}
							break;
						case "_AIFILTER":
							this.analogInputName = this._fpSys.GetProperty(_IOFILTER, _AIFILTER);
							if (analogInputName == null)
							{
								analogInputName = string.Empty;
								this._fpSys.SetProperty(_IOFILTER, _AIFILTER, analogInputName);
								store = true;
							}
							break;
						case "_AOFILTER":
							analogOutName = this._fpSys.GetProperty(_IOFILTER, _AOFILTER);
							if (analogOutName == null)
							{
								analogOutName = string.Empty;
								this._fpSys.SetProperty(_IOFILTER, _AOFILTER, analogOutName);
								store = true;
							}
							break;
						case "_GRPIFILTER":
							grpInputName = this._fpSys.GetProperty(_IOFILTER, _GRPIFILTER);
							if (grpInputName == null)
							{
								grpInputName = string.Empty;
								this._fpSys.SetProperty(_IOFILTER, _GRPIFILTER, grpInputName);
								store = true;
							}
							break;
						case "_GRPOFILTER":
							grpOutName = this._fpSys.GetProperty(_IOFILTER, _GRPOFILTER);
							if (grpOutName == null)
							{
								grpOutName = string.Empty;
								this._fpSys.SetProperty(_IOFILTER, _GRPOFILTER, grpOutName);
								store = true;
							}
							break;
						case "_MOSTCOMMONFILTER":
							mostCommonName = this._fpSys.GetProperty(_IOFILTER, _MOSTCOMMONFILTER);
							if (mostCommonName == null)
							{
								mostCommonName = string.Empty;
								this._fpSys.SetProperty(_IOFILTER, _MOSTCOMMONFILTER, mostCommonName);
								store = true;
							}
							break;
						case "_SAFETYFILTER":
							safetySigName = this._fpSys.GetProperty(_IOFILTER, _SAFETYFILTER);
							if (safetySigName == null)
							{
								safetySigName = string.Empty;
								this._fpSys.SetProperty(_IOFILTER, _SAFETYFILTER, safetySigName);
								store = true;
							}
							break;
						case "_ALIASFILTER":
							aliasIOName = this._fpSys.GetProperty(_IOFILTER, _ALIASFILTER);
							if (aliasIOName == null)
							{
								aliasIOName = string.Empty;
								this._fpSys.SetProperty(_IOFILTER, _ALIASFILTER, aliasIOName);
								store = true;
							}
							break;
						case "_SIMULATEDFILTER":
							simulatedIOName = this._fpSys.GetProperty(_IOFILTER, _SIMULATEDFILTER);
							if (simulatedIOName == null)
							{
								simulatedIOName = string.Empty;
								this._fpSys.SetProperty(_IOFILTER, _SIMULATEDFILTER, simulatedIOName);
								store = true;
							}
							break;
					}
				}

				if (store)
				{
					this._fpSys.StoreSettings();
				}
			}
			catch (GeneralException ex)
			{
				ExceptionHelp.ReThrowException(this, "GetFilterFromFPSys", ex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "GetFilterFromFPSys", ex);
			}
		}

		/// <summary>
		/// Writes every filter string from the filter panel back to system settings and saves them.
		/// The filter panel must exist, since it is read without a null check.
		/// </summary>
		internal void StoreFilterStrings()
		{
			try
			{
				if (null == this._fpSys)
				{
					this._fpSys = new TpsFPSystemSettings(string.Empty);
				}

				this._fpSys.SetProperty(_IOFILTER, _IONAMEFILTER, this._ioFilterPnl.IOSignalFilterString);
				this._fpSys.SetProperty(_IOFILTER, _IOUNITNAMEFILTER, this._ioFilterPnl.IOUnitFilterString);
				this._fpSys.SetProperty(_IOFILTER, _IOBUSNAMEFILTER, this._ioFilterPnl.IOBusFilterString);
				this._fpSys.SetProperty(_IOFILTER, _IOCATEGORYFILTER, this._ioFilterPnl.CategoryString);

				this._fpSys.SetProperty(_IOFILTER, _DIFILTER, this._ioFilterPnl.DigInFilterString);
				this._fpSys.SetProperty(_IOFILTER, _DOFILTER, this._ioFilterPnl.DigOutFilterString);

				this._fpSys.SetProperty(_IOFILTER, _AIFILTER, this._ioFilterPnl.AnalogInFilterString);
				this._fpSys.SetProperty(_IOFILTER, _AOFILTER, this._ioFilterPnl.AnalogOutFilterString);

				this._fpSys.SetProperty(_IOFILTER, _GRPIFILTER, this._ioFilterPnl.GrpInFilterString);
				this._fpSys.SetProperty(_IOFILTER, _GRPOFILTER, this._ioFilterPnl.GrpOutFilterString);

				this._fpSys.SetProperty(_IOFILTER, _MOSTCOMMONFILTER, this._ioFilterPnl.MostCommonFilterString);
				this._fpSys.SetProperty(_IOFILTER, _SAFETYFILTER, this._ioFilterPnl.SafetySigFilterString);
				this._fpSys.SetProperty(_IOFILTER, _ALIASFILTER, this._ioFilterPnl.AliasIOFilterString);
				this._fpSys.SetProperty(_IOFILTER, _SIMULATEDFILTER, this._ioFilterPnl.SimulatedIOFilterString);

				this._fpSys.StoreSettings();
			}
			catch (GeneralException ex)
			{
				ExceptionHelp.ReThrowException(this, "StoreFilterStrings", ex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "StoreFilterStrings", ex);
			}
		}

		/// <summary>
		/// Runs when the UAS file changes. It re-reads rights and view level, and only when there
		/// is no write grant it adjusts the slots: Watch blanks slots 1 to 3 and detaches the
		/// simulate handler, while User restores "0", "1" and Block.
		/// </summary>
		private void UpdateMenuItemOnUASChange(object sender, TafReflectionMessage msg)
		{
			try
			{
				this._GetUASInfo();

				if (null == this._grantWriteIO)
				{
					if (UASViewLevelTypes.Watch.ToString().Equals(this._uasViewLevel))
					{
						this.Menu.MenuItems[3].Click -= new EventHandler(this._onSimulateClick);
						this.Menu.MenuItems[1].Text = "";
						this.Menu.MenuItems[2].Text = "";
						this.Menu.MenuItems[3].Text = "";
						this.Menu.MenuItems[3].Toggle = false;
					}
					else if (UASViewLevelTypes.User.ToString().Equals(this._uasViewLevel))
					{
						this.Menu.MenuItems[1].Text = "0";
						this.Menu.MenuItems[2].Text = "1";
						this.Menu.MenuItems[3].Toggle = true;

						this.Menu.MenuItems[3].Text = this._tpsRM.GetString("VIEWIO_TXT_VIEWCMDBLOCK");
						this.SetCmdBarItemClickHandler(new EventHandler(this._onSimulateClick), 3);
					}
				}

			}
			catch (GeneralException ex)
			{
				ExceptionHelp.ReThrowException(this, "UpdateMenuItemOnUASChange", ex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "UpdateMenuItemOnUASChange", ex);
			}

		}

		/// <summary>
		/// Used in combobox to maintain IOListViewLayout tag for specific item
		/// </summary>
		private class ComboItemEx
		{
			private object _tag;
			private string _text;

			public ComboItemEx(string text)
			{
				this._text = text;
			}
			public ComboItemEx(string text, object tag)
			{
				this._text = text;
				this._tag = tag;
			}
			public object Tag
			{
				get { return this._tag; }
				set { this._tag = value; }
			}
			public string Text
			{
				get { return this._text; }
				set { this._text = value; }
			}
			/// <summary>
			/// The combo box shows the text returned here, while Tag carries the layout object that
			/// _cbLayout_SelectedIndexChanged stores.
			/// </summary>
			public override string ToString()
			{
				return this._text;
			}
		}
	}
}
