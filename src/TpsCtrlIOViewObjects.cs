/*
 * A Windows Forms IO view that fills one list view with aliases, buses, units or a chosen kind of
 * signal, depending on which item of its "View" command-bar menu is selected. _setupMenu creates
 * thirteen menu items, and each one is paired with a loader method and a method that stores the
 * filter string. Every click, filter-button press, layout change, refresh and background load goes
 * through _onMenuItemPressed. That call marshals onto the control's thread, where
 * _invokedMenuItemPressed saves the outgoing item's filter, runs the new item's loader and
 * restores subscriptions. _curMenuItem and _checkIntelligence carry state between these calls. A
 * reflection message only sets _mostCommonChanged, and TabPageActivate later reacts to that flag.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Resources;

using DRAVEVIO.Robotics.WinCore.TPAppFwkRuntime;
using DRAVEVIO.Robotics.Dcl.IOSystem;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Tps.Settings;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Windows.Forms;

using ListViewItem = DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem;

namespace DRAVEVIO.Robotics.Tps.Controls {
  /// <summary>
  /// The list view, the DCL IO access object (_dclIO), the filter panel, the heading and the
  /// resource manager are all used here but not declared here, so they come from the
  /// TpsCtrlIOSignals base. A separate lock guards the pending-object list, which may be touched
  /// from other threads.
  /// </summary>
  internal class TpsCtrlIOViewObjects : TpsCtrlIOSignals, ITpsViewIoBackgroundLoading, IPendingEventHandlerObjects {
    #region Constants - Unit bus types

    private const int _DEFAULT_MENU_INDEX = 10;

    private const string _ETHERNETIP = "EtherNet/IP";
    private const string _DEVICENET = "DeviceNet";
    private const string _PROFINET = "Profinet";

    #endregion

    #region Class members

    /// <summary>
    /// The item whose list is on screen. It stays null until the first selection. The filter
    /// button, layout change, alias refresh and tab activation all pass it back into
    /// _onMenuItemPressed to reload the same view.
    /// </summary>
    private TpsIoMenuItemEx _curMenuItem;
    /// <summary>
    /// Kept in a field so BackgroundLoad can select the Most Common view as the first one shown.
    /// </summary>
    private TpsIoMenuItemEx _mostCommonMenuItem;
    /// <summary>
    /// Set by _onTafReflectionMsg and cleared by TabPageActivate after it reloads the Most Common
    /// list.
    /// </summary>
    private bool _mostCommonChanged;

    /// <summary>
    /// When true, the signal loaders first ask the filter panel, through UseInteligence, whether
    /// the signal count is too large to list. If so, they open the filter panel instead of filling
    /// the list. _invokedMenuItemPressed sets it to false whenever the same item is selected again.
    /// </summary>
    private bool _checkIntelligence = true;
    /// <summary>
    /// A lazily built cache that InitializeUnitNonVirtSignals fills once. After that it stays as
    /// built, because that method only rebuilds it while it is null.
    /// </summary>
    private IODataInfoCollection _unitNonVirtSignals;

    /// <summary>
    /// Created on the first AddPendingObject. Every access happens inside a lock on
    /// _lockPendingObjects.
    /// </summary>
    private ArrayList _pendingObjects;
    private Object _lockPendingObjects = new Object();
    #endregion

    #region Class Constructors

    /// <summary>
    /// The menu is built before the reflection subscription, so _mostCommonMenuItem exists before
    /// any "IO_MOST_COMMON" message can arrive. Exceptions are passed to
    /// ExceptionHelp.GenerateException rather than returned to the caller.
    /// </summary>
    public TpsCtrlIOViewObjects(IOSystem ioSystemRef) : base(ioSystemRef) {       
      try {
        InitializeComponent();
        _setupCmdBar();

        // Subscribe to Tps Reflection messages
        TafReflector.SubscribeCategory(this, _onTafReflectionMsg, "IO_MOST_COMMON");

        _listView.BorderStyle = BorderStyle.None;
      } catch (Exception exp) {
        ExceptionHelp.GenerateException(this, "TpsCtrlIOViewObjects", exp);
      }
    } // end TpsCtrlIOViewObjects

    #endregion

    #region Class properties

    /// <summary>
    /// The setter passes the state to the base first; the filter panel checked below is only tested
    /// after that call.
    /// </summary>
    public override InternalStateType InternalState {
      get {
        return base.InternalState;
      }
      set {
        try {
          base.InternalState = value;
          if (_ioFilterPnl != null) {
            // After this hookup, the panel's filter button reloads the current view through
            // _onFilterPnl_FilterButtonClick.
            _ioFilterPnl.FilterButtonClick += new EventHandler(_onFilterPnl_FilterButtonClick);
          }
        } catch (Exception ex) {
          ExceptionHelp.GenerateException(this, "set TpsCtrlIOViewObjects.InternalState", ex);
        }
      }
    } // end InternalState

    #endregion

    #region Interface ITpsViewIoBackgroundLoading

    /// <summary>
    /// This method is called as a complement to TpsCtrlIOViewObject constructor. 
    /// This method must be handeled if the IO View Panel should be avialable in the TpsViewIOFactory
    /// 
    /// Description of problem: 
    /// So far (T3.5) the IO View panel has been located in its own tabPage within TPS, this
    /// means that all the objects needed to load the panel has ben loaded already during the 
    /// intitial loading of the entire TPS application. These property caches that the IO View 
    /// loader is using has therefor been filled. In addition the DCL (TpsCtrlIO class) already 
    /// started to fill the system infra and therefore this view has been aware of the existance 
    /// of all possible existing IO blocks.
    /// 
    /// When loading the TPS IO View panel in a seperate common tabPage, all property caches will
    /// be cold and first have to be filled before the view panel can instanciate its viewing 
    /// objects, and it (the IO View) also (and more importantly) has to await the system infra
    /// beeing started.
    /// 
    /// This method was designed to postpone any loading issues into the original context within
    /// the IO View class in which all filtering mechanisms and presentation of IO objects has to 
    /// defined.
    /// 
    /// </summary>
    void ITpsViewIoBackgroundLoading.BackgroundLoad() {
      try {
        // The Most Common item goes through the same Invoke path as a user click. Because
        // _curMenuItem is still null on the first call, _checkIntelligence becomes true for this
        // load.
        _onMenuItemPressed(_mostCommonMenuItem, null);
      } catch (Exception exp) {
        ExceptionHelp.GenerateException(this, "ITpsViewIoBackgroundLoading.BackgroundLoad", exp);
      }
    }

    private void _onTafReflectionMsg(Object sender, TafReflectionMessage msg) {
      try {
        // Both the category and the message text must match exactly. Nothing is reloaded here; the
        // reload waits until the next TabPageActivate finds the flag set.
        if (msg.Category == "IO_MOST_COMMON" && msg.Message == "CHANGED") {
          _mostCommonChanged = true;
        }
      } catch (Exception exp) {
        ExceptionHelp.HandleException(this, "_onTafReflectionMsg", exp);
      }
    } // end _onTafReflectionMsg

    #endregion

    #region Event handlers

    private void _onFilterPnl_FilterButtonClick(Object sender, EventArgs e) {
      // The wait cursor is restored in the finally block, so it is reset even when the reload
      // fails.
      Cursor oldCursor = Cursor.Current;
      try {
        Cursor.Current = Cursors.WaitCursor;
        // Reloading with the same item makes _invokedMenuItemPressed store the panel's edited
        // FilterString for that item, then reload with it. The repeat selection also clears
        // _checkIntelligence, so the list is filled instead of the filter panel reopening.
        // StoreFilterStrings runs only after the reload.
        _onMenuItemPressed(_curMenuItem, null);
        this.StoreFilterStrings();
      } catch (Exception exp) {
        ExceptionHelp.HandleException(this, "_onFilterPnl_FilterButtonClick", exp);
      } finally {
        Cursor.Current = oldCursor;
      }
    } // end _onFilterPnl_FilterButtonClick

    /// <summary>
    /// Called when a menu Item is activated. Executes the same way as
    /// it were the Widows Forms, the manipulation of Widows, is only
    /// done it the original thread of this TpsCtrlIOViewObjects 
    /// instantiation. This solves RobTools issue that the Tps objects 
    /// and Windows Messages are generated from diffrent treds of 
    /// corse this reduces the Windwos responese time a lot. The implementation
    /// of invoking is done according to the "rules" of the Win Forms.
    /// </summary>
    private void _onMenuItemPressed(Object sender, EventArgs e) {
      try {
        // Invoke is synchronous: the caller waits until _invokedMenuItemPressed has finished on
        // the control's thread. A GeneralException is rethrown to the caller; any other exception
        // is handled here.
        this.Invoke(new EventHandler(_invokedMenuItemPressed), new Object[] { sender, e });
      } catch (GeneralException gexp) {
        ExceptionHelp.ReThrowException(this, "_onMenuItemPressed", gexp);
      } catch (Exception exp) {
        ExceptionHelp.HandleException(this, "_onMenuItemPressed", exp);
      }
    } // end _onMenuItemPressed

    private void _invokedMenuItemPressed(Object sender, EventArgs e) {
      try {
        // Uncheck the current menu item
        if (_curMenuItem != null) {
          // The outgoing item's filter must be stored before the new loader overwrites
          // _ioFilterPnl.FilterString with its own per-type string. The _store methods copy that
          // FilterString into the matching per-type field. For example, leaving Digital Input
          // saves the text the user typed into DigInFilterString.
          _curMenuItem.Checked = false;
          _curMenuItem.StoreFilterSettings();
        }

        // Check if the user has made a manually response above the
        // the intelligence limit. The user made the session to Unknown
        // Although the flag has been set before the current event operation
        // will be completed, since the check here is done from a later
        // thread.
        this._checkIntelligence = !(this._curMenuItem == (TpsIoMenuItemEx) sender);

        // Update with the new selection from the user
        _curMenuItem = (TpsIoMenuItemEx) sender;

        // Sign that current is clicked
        _curMenuItem.Checked = true;

        // Hide the refresh menu item
        EnableRefreshCommand(false);

        // Units and buses are recognized by comparing the item's text with the resource strings,
        // so those texts must stay unique among the menu items.
        if (_curMenuItem.Text == _tpsRM.GetString("VIEWIO_TXT_MUNIT") ||
            _curMenuItem.Text == _tpsRM.GetString("VIEWIO_TXT_MBUS")) {
          // Hide the active filter when listing Unist and Buses
          _hideActiveFilter();
        } else {
          _showActiveFilter();
        }

        // Set the new menu item IO's objects
        _curMenuItem.GetIOObjects();

        //restore subscription
        this.InitSubscriptions();

        // Update the filter string
        _lblRegExp.Text = _ioFilterPnl.FilterString;
        // The filter label is shown, and brought in front of the list, only when the loader left a
        // non-empty FilterString.
        if (_lblRegExp.Text.Length > 0) {
          _lblRegExp.Visible = true;
          _lblRegExp.BringToFront();
        } else {
          _lblRegExp.Visible = false;
        }

        // Run last, after the loader has adjusted the command bar.
        ResetCmdBar();
      } catch (Exception exp) {
        ExceptionHelp.HandleException(this, "_invokedMenuItemPressed", exp);
      }
    } // end _invokedMenuItemPressed

    #endregion

    #region Support methods
    /// <summary>
    /// Only units whose name appears among the units found by searching with "Virtual" as the bus
    /// contribute signals. For each IOUnits entry, the loop scans that search result and stops at
    /// the first name match, so each unit's signals are added at most once. The whole body is
    /// skipped once the cache exists.
    /// </summary>
    private void InitializeUnitNonVirtSignals() {
      try {
        if (_unitNonVirtSignals == null) {
          _unitNonVirtSignals = new IODataInfoCollection();
          IODataInfoCollection signals;
          IOUnit[] unitVirt;
          _dclIO.SearchUnits(UnitSearchMethod.ByBus, string.Empty, "Virtual", string.Empty, false, true, out unitVirt);

          foreach (IODataInfo unit in _dclIO.IOUnits) {
            // virt unit found so search for its signals
            // loop and list all found virt units signals
            for (int unitIdx = 0; unitIdx < unitVirt.Length; unitIdx++) {
              if (unitVirt[unitIdx].Name == unit.Name) {
                signals = _dclIO.GetSignals(unit, IOFilterType.None, true);
                _unitNonVirtSignals.AddRange(signals);
                signals.Clear();
                break;
              }
            }
          }
        }
      } catch (GeneralException gexp) {
        ExceptionHelp.ReThrowException(this, "InitializeUnitNonVirtSignals", gexp);
      } catch (Exception exp) {
        ExceptionHelp.GenerateException(this, "InitializeUnitNonVirtSignals", exp);
      }
    } // end InitializeUnitNonVirtSignals

    /// <summary>
    /// Builds a new collection holding only the input signals found in _unitNonVirtSignals, in
    /// input order, clears the caller's collection and hands back the new one through ref. For
    /// example, input {A, B, C} with cache {B} becomes {B}. If the cache is empty, the result is
    /// empty.
    /// </summary>
    private void RemoveVirtualSignalsFromSet(ref IODataInfoCollection signals) {
      try {
        if (_unitNonVirtSignals == null) {
          InitializeUnitNonVirtSignals();
        }

        IODataInfoCollection sigSet = new IODataInfoCollection();
        foreach (IODataInfo item in signals) {
          if (_unitNonVirtSignals.Contains(item)) {
            sigSet.Add(item);
          }
        }
        signals.Clear();

        signals = sigSet;
      } catch (GeneralException gexp) {
        ExceptionHelp.ReThrowException(this, "RemoveVirtualSignalsFromSet", gexp);
      } catch (Exception exp) {
        ExceptionHelp.GenerateException(this, "RemoveVirtualSignalsFromSet", exp);
      }
    } // end RemoveVirtualSignalsFromSet

    /// <summary>
    /// Retrieves IO Signals and fills listview with them.
    /// </summary>
    private void _getIOSignals(TpsIoMenuItemEx menuItem) {
      try {
        _enableCategoryTab(true);

        switch (menuItem.IOFilter) {
          case IOFilterType.DigitalInput:
            _ioFilterPnl.FilterString = _ioFilterPnl.DigInFilterString;
            break;
          case IOFilterType.DigitalOutput:
            _ioFilterPnl.FilterString = _ioFilterPnl.DigOutFilterString;
            break;
          case IOFilterType.AnalogInput:
            _ioFilterPnl.FilterString = _ioFilterPnl.AnalogInFilterString;
            break;
          case IOFilterType.AnalogOutput:
            _ioFilterPnl.FilterString = _ioFilterPnl.AnalogOutFilterString;
            break;
          case IOFilterType.GroupInput:
            _ioFilterPnl.FilterString = _ioFilterPnl.GrpInFilterString;
            break;
          case IOFilterType.GroupOutput:
            _ioFilterPnl.FilterString = _ioFilterPnl.GrpOutFilterString;
            break;
          case IOFilterType.MostCommon:
            _ioFilterPnl.FilterString = _ioFilterPnl.MostCommonFilterString;
            break;
          case IOFilterType.SafetySignal:
            _ioFilterPnl.FilterString = _ioFilterPnl.SafetySigFilterString;
            break;
          case IOFilterType.All:
            _ioFilterPnl.FilterString = _ioFilterPnl.IOSignalFilterString;
            break;
          default:
            _ioFilterPnl.FilterString = _ioFilterPnl.IOSignalFilterString;
            break;
        } // switch
        // Resets the list view and its columns for signal display before either branch below.
        ResetSignalView(_listView, true);

        // Check if the intelligence shoudl be used
        if (_checkIntelligence && _virtualSignalFilter == VirtualFilter.Unknown) {
          int noOfSignals = _dclIO.GetNumberOfSignals(menuItem.IOFilter, GetFilterString(), GetCategoryString(), false);
          if (_ioFilterPnl.UseInteligence(noOfSignals)) {
            _listView.Items.Clear();
            _tbPgHeading.VisibleUpperBorder = true;
            _tbPgHeading.TitleLabel = string.Empty;
            _tbPgHeading.TitleText = menuItem.Text;
            _tbPgHeading.Instruction = _tpsRM.GetString("VIEWIO_TXT_VIEWSIGNALSINSTR");
            _adjustCmdBarToIODataType(IODataType.Signal);
            HideShowLayoutcomboBox(true);
            LaunchDefaultFilterPanel();
            return;
          }
        }

        IODataInfoCollection signals = null;
        // When no count check applies, the signals are fetched with the current filter and
        // category strings and shown for _curMenuItem's filter type.
        signals = _dclIO.GetSignals(menuItem.IOFilter, GetFilterString(), GetCategoryString(), true);
        ShowSignals(signals, this._curMenuItem.IOFilter);
        _curMenuItem.Checked = true;

        // The heading is updated between SuspendLayout and ResumeLayout so it is laid out only
        // once.
        _tbPgHeading.SuspendLayout();
        _tbPgHeading.VisibleUpperBorder = true;
        _tbPgHeading.TitleLabel = string.Empty;
        _tbPgHeading.TitleText = menuItem.Text;
        _tbPgHeading.ResumeLayout();

        HideShowLayoutcomboBox(true);
      } catch (GeneralException gexp) {
        // A GeneralException is rethrown. Any other exception is only traced, so the view may stay
        // partly filled without any message.
        ExceptionHelp.ReThrowException(this, "_getIOSignals", gexp);
      } catch (Exception exp) {
        // Throw away any exceptions that may occure, handled by TpsSession
        ExceptionHelp.TraceUnhandledSystemExceptions(this, "_getIOSignals", exp);
      }
    } // end _getIOSignals

    /// <summary>
    /// Lists units matching the unit filter in four columns: name, bus, address and physical state.
    /// </summary>
    private void _getIOUnits(TpsIoMenuItemEx menuItem) {
      try {
        _enableCategoryTab(false);
        _enableVirtualSignalCmdBarItem(false);
        _ioFilterPnl.FilterString = _ioFilterPnl.IOUnitFilterString;

        //Clear list items, columns and related items.
        _listView.Columns.Clear();

        // The column widths come from the list width. For a width of 640, columnWidth is 147
        // (147.2 rounded), giving columns of 147, 160, 162 and 147.
        int columnWidth = Convert.ToInt32(_listView.Width * 0.23);
        _listView.Columns.Add(_tpsRM.GetString("VIEWIO_TXT_VIEWUNITSCLMN1"), columnWidth, HorizontalAlignment.Left);
        _listView.Columns.Add(_tpsRM.GetString("VIEWIO_TXT_VIEWUNITSCLMN3"), columnWidth+13, HorizontalAlignment.Left);
        _listView.Columns.Add(_tpsRM.GetString("VIEWIO_TXT_VIEWUNITSCLMN4"), (columnWidth+15), HorizontalAlignment.Left);
        _listView.Columns.Add(_tpsRM.GetString("VIEWIO_TXT_VIEWUNITSCLMN5"), columnWidth, HorizontalAlignment.Left);

        IOUnit[] ioUnitsInfo;
        // The name search with the filter string decides which rows appear. IOUnits is read only
        // to find the IODataInfo to store in each row's Tag.
        _dclIO.SearchUnits(UnitSearchMethod.ByName, GetFilterString(), string.Empty, string.Empty, false, false, out ioUnitsInfo);
        IODataInfoCollection unitInfo = _dclIO.IOUnits;

        _listView.SuspendLayout();
        _listView.Items.Clear();
        // The list capacity only grows here, so a later, shorter result keeps the larger capacity.
        if (_listView.Items.Capacity < ioUnitsInfo.Length) {
          _listView.Items.Capacity = ioUnitsInfo.Length;
        }

        // Add list items
        foreach (IOUnit ioUnit in ioUnitsInfo) {
          ListViewItem item = new ListViewItem(ioUnit.Name);
          item.SubItems.Add(ioUnit.Bus);
          // Internal-slave units show the address of the bus whose name equals the unit's bus,
          // read through GetBusAddress. If no bus matches, that row gets no address subitem.
          if (ioUnit.Type == "EN_INTERNAL_SLAVE") {
            IODataInfoCollection ioBuses = _dclIO.IOBuses;
            foreach (IODataInfo ioBus in ioBuses) {
              if (ioBus.Name.Equals(ioUnit.Bus)) {
                item.SubItems.Add(_dclIO.GetBusAddress(ioBus));
                break;
              }
            }
          } else if (ioUnit.Address == null) {
            // A unit with a null address shows "N/A". An empty but non-null address is shown as it
            // is.
            item.SubItems.Add("N/A");
          } else {
            item.SubItems.Add(ioUnit.Address);
          }
          item.SubItems.Add(_getPhysicalStateString(ioUnit.PhysicalState));

          // Store reference info
          foreach (IODataInfo unit in unitInfo) {
            // Rows whose name has no match in IOUnits keep a null Tag.
            if (unit.Name.Equals(ioUnit.Name)) {
              item.Tag = new TpsCtrlIOSignals.TpsCtrlIOUnitInfo(unit, ioUnit.Bus, ioUnit.AccessLevel);
              break;
            }
          }
          _listView.Items.Add(item);
        }

        // The Units item is registered with IOFilterType.All, so when reached from it this sort
        // always runs.
        if (_curMenuItem.IOFilter != IOFilterType.MostCommon) {
          // Sort the previously sorted items
          this._listView.Sort();
        }

        _listView.ResumeLayout();

        _tbPgHeading.SuspendLayout();
        _tbPgHeading.TitleLabel = string.Empty;
        _tbPgHeading.TitleText = menuItem.Text;
        _tbPgHeading.Instruction = _tpsRM.GetString("VIEWIO_TXT_VIEWUNITSINSTR");
        // The bottom-right corner shows the number of rows that were actually added.
        _tbPgHeading.BottomRightCornerText = String.Format(_tpsRM.GetString("VIEWIO_TXT_LVNOOFITEMS"), _listView.Items.Count.ToString());
        _tbPgHeading.ResumeLayout();

        // Set the event handler for the item doble clicked
        SetItemClickHandler(new EventHandler(_onIOUnitItemClick));
        _adjustCmdBarToIODataType(IODataType.Unit);
        HideShowLayoutcomboBox(false);
      } catch (GeneralException gexp) {
        ExceptionHelp.ReThrowException(this, "_getIOUnits", gexp);
      } catch (Exception exp) {
        ExceptionHelp.GenerateException(this, "_getIOUnits", exp);
      }
    } // end _getIOUnits

    /// <summary>
    /// Lists buses matching the bus filter, with name, address or simulation text, and physical
    /// state.
    /// </summary>
    private void _getIOBuses(TpsIoMenuItemEx menuItem) {
      try {
        _enableCategoryTab(false);
        _enableVirtualSignalCmdBarItem(false);
        _ioFilterPnl.FilterString = _ioFilterPnl.IOBusFilterString;

        //Clear list items, columns and related items.
        _listView.Columns.Clear();

        // For a width of 640, columnWidth is 224 and columnWidth2 is (640 - 224) / 3 = 138, using
        // integer division. The columns are therefore 224, 173 and 224 wide.
        int columnWidth = Convert.ToInt32(_listView.Width * 0.35);
        int columnWidth2 = (_listView.Width - columnWidth) / 3;
        _listView.Columns.Add(_tpsRM.GetString("VIEWIO_TXT_VIEWBUSESCLMN1"), columnWidth, HorizontalAlignment.Left);
        _listView.Columns.Add(_tpsRM.GetString("VIEWIO_TXT_VIEWBUSESCLMN2"), columnWidth2+35, HorizontalAlignment.Left);
        _listView.Columns.Add(_tpsRM.GetString("VIEWIO_TXT_VIEWBUSESCLMN3"), columnWidth, HorizontalAlignment.Left);

        _listView.SuspendLayout();
        _listView.Items.Clear();

        IOBus[] ioBusesInfo;
        _dclIO.SearchBuses(BusSearchMethod.ByName, GetFilterString(), string.Empty, false, false, out ioBusesInfo);
        IODataInfoCollection busInfo = _dclIO.IOBuses;

        if (_listView.Items.Capacity < ioBusesInfo.Length) {
          _listView.Items.Capacity = ioBusesInfo.Length;
        }

        // Add list items
        foreach (IOBus ioBus in ioBusesInfo) {
          // The bus named "Virtual" is never listed. It is the same name
          // InitializeUnitNonVirtSignals searches by.
          if (ioBus.Name == "Virtual") {
            continue;
          }
          ListViewItem item = new ListViewItem(ioBus.Name);

          // Store reference to unit info
          foreach (IODataInfo bus in busInfo) {
            // The row's Tag is the matching IODataInfo. A simulated bus shows the localized
            // "simulated" text in place of its address. If no IOBuses entry matches, the row has
            // no second subitem.
            if (bus.Name.Equals(ioBus.Name)) {
              // Store the bus to the tag
              item.Tag = bus;

              // Check if Simulated
              bool simulated = _dclIO.IsBusSimulated(bus);
              if (simulated) {
                item.SubItems.Add(_tpsRM.GetString("VIEWIO_TXT_SIMULATED"));
              } else {
                string address = _dclIO.GetBusAddress(bus);
                item.SubItems.Add(address);
              }
              break;
            }
          }
          item.SubItems.Add(_getPhysicalStateString(ioBus.PhysicalState));

          this._listView.Items.Add(item);
        }

        // The Buses item is registered with IOFilterType.All, so this sort runs when the view is
        // reached from it.
        if (_curMenuItem.IOFilter != IOFilterType.MostCommon) {
          // Sort the previously sorted items
          this._listView.Sort();
        }

        _listView.ResumeLayout();

        _tbPgHeading.SuspendLayout();
        _tbPgHeading.TitleLabel = string.Empty;
        _tbPgHeading.TitleText = menuItem.Text;
        // Buses get no instruction line, unlike units and signals.
        _tbPgHeading.Instruction = string.Empty;
        _tbPgHeading.BottomRightCornerText = String.Format(_tpsRM.GetString("VIEWIO_TXT_LVNOOFITEMS"), _listView.Items.Count.ToString());
        _tbPgHeading.ResumeLayout();

        // Set the event handler for the item doble clicked
        SetItemClickHandler(new EventHandler(_onIOBusItemClick));
        _adjustCmdBarToIODataType(IODataType.Bus);
        HideShowLayoutcomboBox(false);
      } catch (GeneralException gexp) {
        ExceptionHelp.ReThrowException(this, "_getIOBuses", gexp);
      } catch (Exception exp) {
        ExceptionHelp.GenerateException(this, "_getIOBuses", exp);
      }
    } // end _getIOBuses

    /// <summary>
    /// Lists digital aliases with their value, type and simulation state. Double-clicking a row
    /// goes to the signal item handler.
    /// </summary>
    private void _getIOAlias(TpsIoMenuItemEx menuItem) {
      try {
        _enableCategoryTab(false);
        _listView.Items.Clear();
        _ioFilterPnl.FilterString = _ioFilterPnl.AliasIOFilterString;

        // Passing false here, unlike the signal loaders, sets up the signal columns for the alias
        // list.
        ResetSignalView(_listView, false);

        _tbPgHeading.SuspendLayout();
        _tbPgHeading.TitleLabel = string.Empty;
        _tbPgHeading.TitleText = menuItem.Text;
        _tbPgHeading.Instruction = _tpsRM.GetString("VIEWIO_TXT_VIEWSIGNALSINSTR");
        _tbPgHeading.ResumeLayout();

        // Set the event handler for the item doble clicked
        SetItemClickHandler(new EventHandler(_onIOSignalItemClick));

        // Must run after ResetSignalView, because ShowAlias only appends rows to the list.
        ShowAlias();

        // Slot 4 is disabled first and then reconfigured by EnableRefreshCommand(true), which sets
        // Enabled back to true. In the opposite order the Refresh button would stay disabled.
        _enableVirtualSignalCmdBarItem(false);

        // Enable the refresh cmd for alias
        this.EnableRefreshCommand(true);
      } catch (Exception exp) {
        ExceptionHelp.HandleException(this, "_getIOAlias", exp);
      }
    } // end _getIOAlias

    /// <summary>
    /// Slot 4 is only touched when the command bar has more than four items. Each call removes its
    /// click handler and submenu. Only when show is true does it become a plain "Refresh" button
    /// wired to AliasIORefresh; otherwise it is left without a handler.
    /// </summary>
    private void EnableRefreshCommand(bool show) {
      if (base.Menu.MenuItems.Count > 4) {
        SetCmdBarItemClickHandler(null, 4);
        base.Menu.MenuItems[4].MenuItems.Clear();
        if (show) {
          base.Menu.MenuItems[4].Toggle = false;
          base.Menu.MenuItems[4].Text = _tpsRM.GetString("COMMON_TXT_REFRESH");
          base.Menu.MenuItems[4].Enabled = true;
          base.Menu.MenuItems[4].Pressed = false;
          SetCmdBarItemClickHandler(new EventHandler(this.AliasIORefresh), 4);
        }
      }
    } // end EnableRefreshCommand

    /// <summary>
    /// Reloads the alias list and restores the selection by text, because the reload replaces every
    /// ListViewItem. For example, if "alias3" was selected and ends up at index 2 after the reload,
    /// index 2 is selected and scrolled into view. The reload uses the same item, so no count check
    /// runs.
    /// </summary>
    private void AliasIORefresh(object sender, EventArgs e) {
      try {
        ListViewItem selected = null;
        if (this._listView != null) {
          selected = this._listView.SelectedItem;
        }
        // Slot 4 is cleared before the reload; _getIOAlias turns it back into Refresh.
        this.EnableRefreshCommand(false);
        this._onMenuItemPressed(this._curMenuItem, null);

        if (selected != null) {
          int indx = 0;
          foreach (ListViewItem itm in _listView.Items) {
            if (itm.Text == selected.Text) {
              this._listView.SelectedIndex = indx;
              this._listView.EnsureVisible(indx);
              break;
            }
            indx++;
          }
        }
      } catch (Exception exp) {
        ExceptionHelp.HandleException(this, "AliasIORefresh", exp);
      }
    } // end AliasIORefresh

    /// <summary>
    /// Maps the lowercase type names listed here to two-letter codes, such as "signalgo" to "GO".
    /// Null or empty input returns an empty string. Any other text, including a different letter
    /// case such as "SignalDI", is returned unchanged.
    /// </summary>
    private string GetSignalType(string data) {
      if ((data != null) && (data.Length > 0)) {
        switch (data) {
          case "signaldi":
            return "DI";
          case "signalai":
            return "AI";
          case "signaldo":
            return "DO";
          case "signalao":
            return "AO";
          case "signalgi":
            return "GI";
          case "signalgo":
            return "GO";
          default:
            return data;
        }
      }
      return string.Empty;
    } // end GetSignalType

    private List<AliasIOInfo> GetAliasIO() {
      return _dclIO.GetAliasIO();
    } // end GetAliasIO

    /// <summary>
    /// If the alias list is empty, nothing is added and no sort is done.
    /// </summary>
    private void ShowAlias() {
      List<AliasIOInfo> alias = GetAliasIO();
      int noOfItems = alias.Count;

      if (noOfItems > 0) {
        if (_listView.Items.Capacity < noOfItems) {
          _listView.Items.Capacity = noOfItems;
        }
        _listView.SuspendLayout();

        // Add list items
        foreach (AliasIOInfo sig in alias) {
          // Only add the signal if the filter agrees otherwise skip it
          if (((sig.FilterType & IOFilterType.Digital) > 0) && (!_dclIO.IsInternal(sig))) {
            Color color = Color.Green;
            ListViewItem item = new ListViewItem(sig.AliasName);
            IOSignalState signalState = new IOSignalState();
            // If reading the value fails, the row keeps "X" in the value column and a trace line
            // is written. The row is still added, with Type and Simulated built from the unread
            // signal state. The colour output is not used.
            try {
              item.SubItems.Add("X");
              _dclIO.ReadSignal(sig, out signalState);
              item.SubItems[1].Text = ParseSignalColValue("Value", signalState, String.Empty, sig, out color);
            } catch (Exception) {
              NetTrace.Write("Failed to read signal value of: '{0}' [{1}]\n", sig.Url, Environment.TickCount);
            }
            item.SubItems.Add(ParseSignalColValue("Type", signalState, String.Empty, sig, out color));
            item.SubItems.Add(ParseSignalColValue("Simulated", signalState, String.Empty, sig, out color));
            item.Tag = sig;
            _listView.Items.Add(item);
          }
        }
        _listView.Sort();
        _listView.ResumeLayout();
      }
    } // end ShowAlias

    /// <summary>
    /// Loads the Blocked view. Unlike _getIOSignals, it enables the virtual-signal slot, and its
    /// count check depends only on _checkIntelligence, not on _virtualSignalFilter. When
    /// UseInteligence approves, it opens the filter panel and returns without loading.
    /// </summary>
    private void _getIOBlocked(TpsIoMenuItemEx menuItem) {
      try {
        _enableCategoryTab(true);
        _enableVirtualSignalCmdBarItem(true);
        _ioFilterPnl.FilterString = _ioFilterPnl.SimulatedIOFilterString;
        ResetSignalView(_listView, true);

        // Check if the intelligence shoudl be used
        if (_checkIntelligence) {
          int noOfSignals = _dclIO.GetNumberOfSignals(menuItem.IOFilter, GetFilterString(), GetCategoryString(), true);
          if (_ioFilterPnl.UseInteligence(noOfSignals)) {
            _listView.Items.Clear();
            _tbPgHeading.TitleLabel = string.Empty;
            _tbPgHeading.TitleText = menuItem.Text;
            _tbPgHeading.Instruction = _tpsRM.GetString("VIEWIO_TXT_VIEWSIGNALSINSTR");
            LaunchDefaultFilterPanel();
            return;
          }
        }

        IODataInfoCollection signals = null;
        // Read signals connected to virtual units only
        signals = _dclIO.GetSignals(menuItem.IOFilter, GetFilterString(), GetCategoryString(), true, true);
        this.HideShowLayoutcomboBox(true);
        ShowSignals(signals, this._curMenuItem.IOFilter);

        _tbPgHeading.SuspendLayout();
        _tbPgHeading.TitleLabel = string.Empty;
        _tbPgHeading.TitleText = menuItem.Text;
        _tbPgHeading.ResumeLayout();

      } catch (GeneralException gexp) {
        ExceptionHelp.ReThrowException(this, "_getIOBlocked", gexp);
      } catch (Exception exp) {
        ExceptionHelp.GenerateException(this, "_getIOBlocked", exp);
      }
    } // end _getIOBlocked

    private void _enableVirtualSignalCmdBarItem(bool enable) {
      try {
        // Slot 4 is indexed directly, without the count check that EnableRefreshCommand makes.
        base.Menu.MenuItems[4].Enabled = enable;
      } catch (GeneralException gexp) {
        ExceptionHelp.ReThrowException(this, "_enableVirtualSignalCmdBarItem", gexp);
      } catch (Exception exp) {
        ExceptionHelp.GenerateException(this, "_enableVirtualSignalCmdBarItem", exp);
      }
    } // end _enableVirtualSignalCmdBarItem

    private void _enableCategoryTab(bool enable) {
      try {
        if (_ioFilterPnl != null) {
          // Does nothing while the filter panel does not exist yet.
          _ioFilterPnl.EnableCategoryTab = enable;
        }
      } catch (GeneralException gexp) {
        ExceptionHelp.ReThrowException(this, "_enableCategoryTab", gexp);
      } catch (Exception exp) {
        ExceptionHelp.GenerateException(this, "_enableCategoryTab", exp);
      }
    } // end _enableCategoryTab

    /// <summary>
    /// Every _store method below copies the panel's current FilterString into its own per-type
    /// field, which the matching loader reads back on the next selection. If the copy throws, the
    /// field is set to empty and the exception is only traced. The menuItem argument is only there
    /// to match the StoreIOFilterSettingsHandler delegate.
    /// </summary>
    private void _storeSignalFilterSettings(TpsIoMenuItemEx menuItem) {
      try {
        _ioFilterPnl.IOSignalFilterString = this._ioFilterPnl.FilterString;
      } catch (Exception exp) {
        _ioFilterPnl.IOSignalFilterString = string.Empty;
        ExceptionHelp.TraceHandledSystemExceptions(this, "", exp);
      }
    } // end _storeSignalFilterSettings

    /// <summary>
    /// Read back by _getIOAlias.
    /// </summary>
    private void _storeAliasIOFilterSettings(TpsIoMenuItemEx menuItem) {
      try {
        _ioFilterPnl.AliasIOFilterString = this._ioFilterPnl.FilterString;
      } catch (Exception exp) {
        _ioFilterPnl.AliasIOFilterString = string.Empty;
        ExceptionHelp.TraceHandledSystemExceptions(this, "", exp);
      }
    } // end _storeAliasIOFilterSettings

    private void _storeDigInputFilterSettings(TpsIoMenuItemEx menuItem) {
      try {
        _ioFilterPnl.DigInFilterString = this._ioFilterPnl.FilterString;
      } catch (Exception exp) {
        _ioFilterPnl.DigInFilterString = string.Empty;
        ExceptionHelp.TraceHandledSystemExceptions(this, "", exp);
      }
    } // end _storeDigInputFilterSettings

    private void _storeDigOutFilterSettings(TpsIoMenuItemEx menuItem) {
      try {
        _ioFilterPnl.DigOutFilterString = this._ioFilterPnl.FilterString;
      } catch (Exception exp) {
        _ioFilterPnl.DigOutFilterString = string.Empty;
        ExceptionHelp.TraceHandledSystemExceptions(this, "", exp);
      }
    } // _storeDigOutFilterSettings

    private void _storeAnalogInFilterSettings(TpsIoMenuItemEx menuItem) {
      try {
        _ioFilterPnl.AnalogInFilterString = this._ioFilterPnl.FilterString;
      } catch (Exception exp) {
        _ioFilterPnl.AnalogInFilterString = string.Empty;
        ExceptionHelp.TraceHandledSystemExceptions(this, "", exp);
      }
    } // end _storeAnalogInFilterSettings

    private void _storeAnalogOutFilterSettings(TpsIoMenuItemEx menuItem) {
      try {
        _ioFilterPnl.AnalogOutFilterString = this._ioFilterPnl.FilterString;
      } catch (Exception exp) {
        _ioFilterPnl.AnalogOutFilterString = string.Empty;
        ExceptionHelp.TraceHandledSystemExceptions(this, "", exp);
      }
    } // end _storeAnalogOutFilterSettings

    private void _storeGrouppInFilterSettings(TpsIoMenuItemEx menuItem) {
      try {
        _ioFilterPnl.GrpInFilterString = this._ioFilterPnl.FilterString;
      } catch (Exception exp) {
        _ioFilterPnl.GrpInFilterString = string.Empty;
        ExceptionHelp.TraceHandledSystemExceptions(this, "", exp);
      }
    } // end _storeGrouppInFilterSettings

    private void _storeGroupOutFilterSettings(TpsIoMenuItemEx menuItem) {
      try {
        _ioFilterPnl.GrpOutFilterString = this._ioFilterPnl.FilterString;
      } catch (Exception exp) {
        _ioFilterPnl.GrpOutFilterString = string.Empty;
        ExceptionHelp.TraceHandledSystemExceptions(this, "", exp);
      }
    } // end _storeGroupOutFilterSettings

    private void _storeMostCommonFilterSettings(TpsIoMenuItemEx menuItem) {
      try {
        _ioFilterPnl.MostCommonFilterString = this._ioFilterPnl.FilterString;
      } catch (Exception exp) {
        _ioFilterPnl.MostCommonFilterString = string.Empty;
        ExceptionHelp.TraceHandledSystemExceptions(this, "", exp);
      }
    } // end _storeMostCommonFilterSettings

    private void _storeSafetySigFilterSettings(TpsIoMenuItemEx menuItem) {
      try {
        _ioFilterPnl.SafetySigFilterString = this._ioFilterPnl.FilterString;
      } catch (Exception exp) {
        _ioFilterPnl.SafetySigFilterString = string.Empty;
        ExceptionHelp.TraceHandledSystemExceptions(this, "", exp);
      }
    } // end _storeSafetySigFilterSettings

    /// <summary>
    /// Registered for the Blocked item; _getIOBlocked reads SimulatedIOFilterString back.
    /// </summary>
    private void _storeSimulatedIOFilterSettings(TpsIoMenuItemEx menuItem) {
      try {
        _ioFilterPnl.SimulatedIOFilterString = this._ioFilterPnl.FilterString;
      } catch (Exception exp) {
        _ioFilterPnl.SimulatedIOFilterString = string.Empty;
        ExceptionHelp.TraceHandledSystemExceptions(this, "", exp);
      }
    } // end _storeSimulatedIOFilterSettings

    /// <summary>
    /// Read back by _getIOUnits.
    /// </summary>
    private void _storeUnitFilterSettings(TpsIoMenuItemEx menuItem) {
      try {
        _ioFilterPnl.IOUnitFilterString = this._ioFilterPnl.FilterString;
      } catch (Exception exp) {
        _ioFilterPnl.IOUnitFilterString = string.Empty;
        ExceptionHelp.TraceHandledSystemExceptions(this, "", exp);
      }
    } // end _storeUnitFilterSettings

    /// <summary>
    /// Read back by _getIOBuses.
    /// </summary>
    private void _storeBusFilterSettings(TpsIoMenuItemEx menuItem) {
      try {
        _ioFilterPnl.IOBusFilterString = this._ioFilterPnl.FilterString;
      } catch (Exception exp) {
        _ioFilterPnl.IOBusFilterString = string.Empty;
        ExceptionHelp.TraceHandledSystemExceptions(this, "", exp);
      }
    } // end _storeBusFilterSettings
    #endregion

    #region Setup Menu
    private void _setupCmdBar() {
      try {
        // Adds one top-level "View" entry to the base menu, after any items the base has already
        // added. Its submenu holds all the view choices.
        DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem cmdItem = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
        cmdItem.Text = _tpsRM.GetString("VIEWIO_TXT_CMDVIEW");
        cmdItem.Enabled = true;
        base.Menu.MenuItems.Add(cmdItem);
        _setupMenu(cmdItem);
      } catch (Exception exp) {
        ExceptionHelp.GenerateException(this, "_setupCmdBar", exp);
      }
    } // end _setupCmdBar

    private void _setupMenu(DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem cmdItem) {
      try {
        // The order of these calls is the order of the submenu. Alias, Buses and Units use
        // IOFilterType.All; their own loaders decide what is listed.
        cmdItem.MenuItems.Add(new TpsIoMenuItemEx(_tpsRM.GetString("VIEWIO_TXT_MALIAS"),           IOFilterType.All, new GetIOObjectsHandler(_getIOAlias),    new StoreIOFilterSettingsHandler(_storeAliasIOFilterSettings)));
        cmdItem.MenuItems.Add(new TpsIoMenuItemEx(_tpsRM.GetString("VIEWIO_TXT_MBUS"),            IOFilterType.All, new GetIOObjectsHandler(_getIOBuses),    new StoreIOFilterSettingsHandler(_storeBusFilterSettings)));
        cmdItem.MenuItems.Add(new TpsIoMenuItemEx(_tpsRM.GetString("VIEWIO_TXT_MUNIT"),           IOFilterType.All, new GetIOObjectsHandler(_getIOUnits),    new StoreIOFilterSettingsHandler(_storeUnitFilterSettings)));
        cmdItem.MenuItems.Add(new TpsIoMenuItemEx(_tpsRM.GetString("VIEWIO_TXT_MALL"),            IOFilterType.None, new GetIOObjectsHandler(_getIOSignals),  new StoreIOFilterSettingsHandler(_storeSignalFilterSettings)));
        cmdItem.MenuItems.Add(new TpsIoMenuItemEx(_tpsRM.GetString("VIEWIO_TXT_MDIGIN"),          IOFilterType.DigitalInput, new GetIOObjectsHandler(_getIOSignals),  new StoreIOFilterSettingsHandler(_storeDigInputFilterSettings)));
        cmdItem.MenuItems.Add(new TpsIoMenuItemEx(_tpsRM.GetString("VIEWIO_TXT_MDIGOUT"),         IOFilterType.DigitalOutput, new GetIOObjectsHandler(_getIOSignals), new StoreIOFilterSettingsHandler(_storeDigOutFilterSettings)));
        cmdItem.MenuItems.Add(new TpsIoMenuItemEx(_tpsRM.GetString("VIEWIO_TXT_MANAINPUT"),       IOFilterType.AnalogInput, new GetIOObjectsHandler(_getIOSignals),   new StoreIOFilterSettingsHandler(_storeAnalogInFilterSettings)));
        cmdItem.MenuItems.Add(new TpsIoMenuItemEx(_tpsRM.GetString("VIEWIO_TXT_MANAOUTPUT"),      IOFilterType.AnalogOutput, new GetIOObjectsHandler(_getIOSignals),  new StoreIOFilterSettingsHandler(_storeAnalogOutFilterSettings)));
        cmdItem.MenuItems.Add(new TpsIoMenuItemEx(_tpsRM.GetString("VIEWIO_TXT_MGROUPINPUT"),     IOFilterType.GroupInput, new GetIOObjectsHandler(_getIOSignals),    new StoreIOFilterSettingsHandler(_storeGrouppInFilterSettings)));
        cmdItem.MenuItems.Add(new TpsIoMenuItemEx(_tpsRM.GetString("VIEWIO_TXT_MGROUPOUTPUT"),    IOFilterType.GroupOutput, new GetIOObjectsHandler(_getIOSignals),   new StoreIOFilterSettingsHandler(_storeGroupOutFilterSettings)));
        // Kept in a field as well as added to the menu, for BackgroundLoad and the Most Common
        // refresh in TabPageActivate.
        _mostCommonMenuItem = new TpsIoMenuItemEx(_tpsRM.GetString("VIEWIO_TXT_MCOM"),                  IOFilterType.MostCommon, new GetIOObjectsHandler(_getIOSignals), new StoreIOFilterSettingsHandler(_storeMostCommonFilterSettings));
        cmdItem.MenuItems.Add(_mostCommonMenuItem);
        cmdItem.MenuItems.Add(new TpsIoMenuItemEx(_tpsRM.GetString("VIEWIO_TXT_MSAFE"),           IOFilterType.SafetySignal, new GetIOObjectsHandler(_getIOSignals),  new StoreIOFilterSettingsHandler(_storeSafetySigFilterSettings)));
        cmdItem.MenuItems.Add(new TpsIoMenuItemEx(_tpsRM.GetString("VIEWIO_TXT_MBLOCKED"),        IOFilterType.None, new GetIOObjectsHandler(_getIOBlocked),            new StoreIOFilterSettingsHandler(_storeSimulatedIOFilterSettings)));
        // The handler is attached only after all items are added. Every item shares
        // _onMenuItemPressed, which passes the item as sender.
        foreach (DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem menuItem in cmdItem.MenuItems) {
          menuItem.Click += new System.EventHandler(this._onMenuItemPressed);
        }
      } catch (Exception exp) {
        ExceptionHelp.GenerateException(this, "_setupMenu", exp);
      }
    } // end _setupMenu
    #endregion

    #region SEARCH FILTER
    protected override void _cbLayout_SelectedIndexChanged(object sender, EventArgs e) {
      try {
        // The base handler runs first. The current item is then reloaded with the new layout, and
        // since it is the same item, no count check runs.
        base._cbLayout_SelectedIndexChanged(sender, e);
        _onMenuItemPressed(_curMenuItem, EventArgs.Empty);
      } catch (Exception exp) {
        ExceptionHelp.HandleException(this, "_cbLayout_SelectedIndexChanged", exp);
      }
    } // end _cbLayout_SelectedIndexChanged

    #endregion

    /// <summary>
    /// Hides the filter button in slot 0 by setting its width to 0, removing its image and
    /// un-pressing it. The base's filter click handler is then called with null arguments.
    /// </summary>
    private void _hideActiveFilter() {
      _lbActFilter.Text = string.Empty;
      base.Menu.MenuItems[0].Width = 0;
      base.Menu.MenuItems[0].Image = null;
      base.Menu.MenuItems[0].Pressed = false;
      _onFilterMenuItemClick(null, null);
    } // end _hideActiveFilter

    private void _showActiveFilter() {
      _lbActFilter.Text = _tpsRM.GetString("CINSTR_ACTIVEFILTER");
      // Gives slot 0 a width of 100 and the filter image in both states. The base filter click
      // handler is then called with null arguments.
      base.Menu.MenuItems[0].Width = 100;
      base.Menu.MenuItems[0].Image = _tpsRM.GetImage("Filter32.png");
      base.Menu.MenuItems[0].ImageSelected = _tpsRM.GetImage("Filter32.png");
      _onFilterMenuItemClick(null, null);
    } // end _showActiveFilter

    public override void TabPageDeActivate() {
      try {
        // Do not use the RobAPI while inactive - fix for race conditions
        _dclIO.UnSubscribeAll();
      } catch (GeneralException gexp) {
        ExceptionHelp.ReThrowException(this, "TabPageDeActivate", gexp);
      } catch (Exception exp) {
        ExceptionHelp.GenerateException(this, "TabPageDeActivate", exp);
      }
    } // end TabPageDeActivate

    public override void TabPageActivate() {
      try {
        // ListSignalsView may have been called when this view was deactivated
        // In such a case activate the list view and ignore further activations
        if (_ctrlViewIOUnitSignals != null && _ctrlViewIOUnitSignals.IsActive) {
          _ctrlViewIOUnitSignals.Activate();
        } else if (_curMenuItem.IOFilter == IOFilterType.MostCommon && _mostCommonChanged) {
          _onMenuItemPressed(this._curMenuItem, null);
          // Cleared only after the reload call returns.
          _mostCommonChanged = false;
        } else if (_curMenuItem.Text == _tpsRM.GetString("VIEWIO_TXT_MALIAS")) {
          // Refresh alias list
          this.AliasIORefresh(this, EventArgs.Empty);
        } else {
          this.InitSubscriptions();
        }
      } catch (GeneralException gexp) {
        ExceptionHelp.ReThrowException(this, "TabPageActivate", gexp);
      } catch (Exception exp) {
        ExceptionHelp.GenerateException(this, "TabPageActivate", exp);
      }
    } // end TabPageActivate

    /// <summary>
    /// Repeated calls do nothing once IsDisposed is true. The reflection subscription is removed
    /// only on explicit disposal, while the base is disposed in both cases.
    /// </summary>
    protected override void Dispose(bool disposing) {
      try {
        if (!IsDisposed) {
          if (disposing) {
            TafReflector.UnsubscribeCategory(this, _onTafReflectionMsg, "IO_MOST_COMMON");
          }
          base.Dispose(disposing);
        }
      } catch (Exception e) {
        ExceptionHelp.GenerateException(this, "Dispose", e);
      }
    } // end Dispose

    private void InitializeComponent() {
    } // end InitializeComponent

    #region IPendingEventHandlerObjects Members

    /// <summary>
    /// Stores object to be weak referenced.
    /// </summary>
    /// <param name="obj">The object to store.</param>
    void IPendingEventHandlerObjects.AddPendingObject(object obj) {
      // The list is created on first use. The same object can be added more than once.
      lock (_lockPendingObjects) {
        if (_pendingObjects == null) {
          _pendingObjects = new ArrayList();
        }
        _pendingObjects.Add(obj);
      }
    } // end AddPendingObject

    /// <summary>
    /// Removes the object from storage.
    /// </summary>
    /// <param name="obj">The object to remove.</param>
    void IPendingEventHandlerObjects.RemovePendingObject(object obj) {
      // Does nothing if the list was never created. If the object appears more than once,
      // ArrayList.Remove takes out only the first occurrence.
      lock (_lockPendingObjects) {
        if (_pendingObjects != null) {
          _pendingObjects.Remove(obj);
        }
      }
    } // end RemovePendingObject

    #endregion

  } // end class TpsCtrlIOViewObjects 
} // end namespace DRAVEVIO.Robotics.Tps.Controls
