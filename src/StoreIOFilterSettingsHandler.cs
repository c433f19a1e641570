#region Using directives

using System.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
#endregion

namespace DRAVEVIO.Robotics.Tps.Controls
{
    /// <summary>The method that handles the delegate for storing the IO filter settings</summary>
    public delegate void StoreIOFilterSettingsHandler(TpsIoMenuItemEx menuItem);

    /// <summary>The method that handles the delegate for getting the IO objects</summary>
    public delegate void GetIOObjectsHandler(TpsIoMenuItemEx menuItem);
}
