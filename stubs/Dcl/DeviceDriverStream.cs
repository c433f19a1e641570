// Stand-in for the robot controller's device message channel (DRAVEVIO.Robotics.Controllers.
// DeviceDriverStream) and the EtherNet/IP constants the I/O view names
// (DRAVEVIO.Controllers.Services). A stream opened on "/FCI1:/(unit)" answers one request per
// Write with the reply the next Read returns: Get Attribute Single of the Ethernet link object's
// MAC address gets status 0 and the unit's 6 MAC bytes; anything else gets one error status byte.
using System;
using System.Text;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Dcl.IOSystem;

namespace DRAVEVIO.Controllers.Services
{
    // These values make the request TpsCtrlViewIOUnitID builds from them, CreateStringPath(SrvEipBusRead,
    // ClassModuleIo, Id) packed with service CmdRRData, the same MAC address read as the one
    // TpsCtrlIOSignals builds from DeviceAccess's names: path "6,20 f6 24 01 30 03" (class 0xF6
    // Ethernet link object, instance 0x01, attribute 0x03 MAC address) with service 0x0E (Get
    // Attribute Single).
    public enum EnipServices
    {
        SrvEipBusRead = 0xF6
    }

    public enum EnipClasses
    {
        ClassModuleIo = 0x01
    }

    public enum EnipInstances
    {
        Id = 0x03
    }

    public enum EnipCommand
    {
        CmdRRData = 0x0E
    }
}

namespace DRAVEVIO.Robotics.Controllers
{
    public enum DeviceAccess
    {
        ReadWrite
    }

    public class DeviceDriverStream
    {
        private const string Channel = "/FCI1:/";
        private const byte GetAttributeSingle = 0x0E, EthernetLinkClass = 0xF6, MacAttribute = 0x03;
        private const byte Success = 0x00, ResourceUnavailable = 0x02, PathSegmentError = 0x04,
            PathDestinationUnknown = 0x05, ServiceNotSupported = 0x08, AttributeNotSupported = 0x14;

        private readonly string _unit;
        private byte[] _reply = new byte[0];
        private bool _closed;

        /// <summary>Opens the message channel of a unit: name "/FCI1:/(unit)". An unknown unit cannot be opened.</summary>
        public DeviceDriverStream(string name, DeviceAccess access)
        {
            _unit = name != null && name.StartsWith(Channel, StringComparison.OrdinalIgnoreCase) ? name.Substring(Channel.Length) : null;
            if (_unit == null || Unit() == null)
            {
                throw ReturnCodes.Fail(ReturnCodes.UnknownUnit, "Cannot open device {0}", name);
            }
        }

        public void Close()
        {
            _closed = true;
        }

        /// <summary>Takes one request packed as DeviceAccess.PackENIPHeader packs it: 1, service, path length, path text.</summary>
        public void Write(byte[] buffer, int offset, int count)
        {
            CheckOpen();
            byte status = Answer(buffer, offset, count);
            SimUnit unit = Unit();
            _reply = new byte[status == Success ? 7 : 1];
            _reply[0] = status;
            if (status == Success)
            {
                Array.Copy(unit.Device.Mac, 0, _reply, 1, 6);
            }
        }

        /// <summary>Gives the reply to the last request (0 bytes when there is none).</summary>
        public int Read(byte[] buffer, int offset, int count)
        {
            CheckOpen();
            int n = Math.Min(count, _reply.Length);
            Array.Copy(_reply, 0, buffer, offset, n);
            _reply = new byte[0];
            return n;
        }

        private byte Answer(byte[] buffer, int offset, int count)
        {
            if (count < 3 || buffer[offset] != 1 || count < 3 + buffer[offset + 2])
            {
                return PathSegmentError;
            }
            if (buffer[offset + 1] != GetAttributeSingle)
            {
                return ServiceNotSupported;
            }
            // The path: "(byte count),20 (class) 24 (instance) 30 (attribute)" in hex text.
            string path = Encoding.ASCII.GetString(buffer, offset + 3, buffer[offset + 2]);
            string[] parts = path.Split(',');
            string[] tokens = parts.Length == 2 ? parts[1].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries) : new string[0];
            if (tokens.Length != 6 || parts[0] != "6" || tokens[0] != "20" || tokens[2] != "24" || tokens[4] != "30")
            {
                return PathSegmentError;
            }
            if (Hex(tokens[1]) != EthernetLinkClass || Hex(tokens[3]) != 1)
            {
                return PathDestinationUnknown;
            }
            SimUnit unit = Unit();
            if (unit == null || unit.PhysicalState != IOUnitPhysicalState.Running)
            {
                return ResourceUnavailable;
            }
            return Hex(tokens[5]) == MacAttribute && unit.Device != null && unit.Device.Mac != null ? Success : AttributeNotSupported;
        }

        private SimUnit Unit()
        {
            return SimulatedController.IO.Find<SimUnit>(IORuntime.UrlOf("UNITS", _unit));
        }

        private static int Hex(string token)
        {
            int value;
            return int.TryParse(token, System.Globalization.NumberStyles.HexNumber, null, out value) ? value : -1;
        }

        private void CheckOpen()
        {
            if (_closed)
            {
                throw new ObjectDisposedException("DeviceDriverStream", "The stream to " + _unit + " is closed");
            }
        }
    }
}
