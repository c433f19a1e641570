/*
 * Holds a signal name together with its device name and a flag saying whether that device is
 * virtual.
 */
namespace DRAVEVIO.Robotics.Tps.Controls
{
    internal struct SignalDevice
    {
        internal string signal;
        internal string device;
        internal bool isVirtual;
		
		internal SignalDevice(string sname, string dname, bool isVirtualDevice)
        {
            this.signal = sname;
            this.device = dname;
            this.isVirtual = isVirtualDevice;
        }
    }
}
