using System;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Dcl.IOSystem;


namespace DRAVEVIO.Robotics.Tps.Controls
{
  /// <summary>
  /// Specialised MenuItem that uses a new EventHandler.
  /// </summary>
  public class TpsIoMenuItemEx : MenuItem
  {
    /// <summary>
    /// Filter
    /// </summary>
    IOFilterType _filter;
    GetIOObjectsHandler _callback;
    StoreIOFilterSettingsHandler _storeFilterDelegate;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="text">The text displayed over the item</param>
    /// <param name="filter">The associated filter</param>
    /// <param name="callback">The handler that is called to calculate contents</param>
    /// <param name="filterHandler">The handler that is called to perform storage.</param>
    public TpsIoMenuItemEx(string text, IOFilterType filter,
      GetIOObjectsHandler callback, StoreIOFilterSettingsHandler filterHandler)
    {
      Text = text;
      _filter = filter;
      _callback = callback;
      _storeFilterDelegate = filterHandler;
    }
    /// <summary>
    /// Gets and Sets the IOFilter
    /// </summary>
    public IOFilterType IOFilter
    {
      get { return _filter; }
      set { _filter = value; }
    }
    /// <summary>
    /// Starts the fill process.
    /// </summary>
    public void GetIOObjects()
    {
      if (_callback != null)
      {
        _callback(this);
      }
    }
    /// <summary>
    /// Starts the Storage process.
    /// </summary>
    public void StoreFilterSettings()
    {
      if (_storeFilterDelegate != null)
      {
        _storeFilterDelegate(this);
      }
    }
  }
}
