// Stand-in for the robot controller itself: the one simulated controller of the process, loaded
// (lazily, on first use) from the controller file named by IO_CONTROLLER_FILE, by default
// controller/Controller.xml beside the executable. Its public members are host side: they stand
// for outside events (a reload, the operating-mode key, the most-common list, a device or network
// changing state) so tests and the example can drive the I/O view.
//
// The controller file:
//   <Controller OperatingMode="ManualReducedSpeed" SystemPath="system">   (SystemPath: relative to the file's folder)
//     <Grant Right="UAS_IO_WRITE"/>                                        (rights the current user holds)
//     <Cfg Domain="EIO">                                                   (the configuration database)
//       <Type Name="EIO_SIGNAL" [Template="family,template" for device types, whose instances are units]>
//         <Default Parameter="value" .../>                                 (what an unset parameter reads as)
//         <Instance Name="di1" Parameter="value" .../>
//     <Physical>                                                           (what is on the networks)
//       <Bus Name="DeviceNet" State="Running"/>                           (a bus without an entry is Running)
//       <Device Bus="EtherNetIP" Address="192.0.2.20" State="Running" Mac="02:00:00:00:00:14">
//         <Description> the device's own description XML </Description>
//     <MostCommon Signal="di1"/>
//     <Alias Name="gripOpen" Signal="do1" Internal="false"/>
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using DRAVEVIO.Robotics.Dcl.Cfg;
using DRAVEVIO.Robotics.Dcl.IOSystem;

namespace DRAVEVIO.Robotics.Dcl
{
    public static class SimulatedController
    {
        /// <summary>The environment variable that names the controller file.</summary>
        public const string FileVariable = "IO_CONTROLLER_FILE";

        private static readonly object _lock = new object();
        private static readonly List<Controller> _controllers = new List<Controller>();
        private static readonly HashSet<string> _rights = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private static readonly HashSet<string> _mostCommon = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private static readonly List<AliasEntry> _aliases = new List<AliasEntry>();
        private static readonly List<PhysicalDevice> _devices = new List<PhysicalDevice>();
        private static readonly Dictionary<string, IOBusPhysicalState> _busStates =
            new Dictionary<string, IOBusPhysicalState>(StringComparer.OrdinalIgnoreCase);
        private static string _file;
        private static string _systemPath;
        private static Controller.OperatingModeType _mode;
        private static CfgData _database;
        private static IORuntime _io;

        // ---- host side ----

        /// <summary>
        /// Reloads everything from the controller file at path: configuration, physical side, mode,
        /// rights, values. Drops all I/O subscriptions and forgets the Controller objects made so far.
        /// </summary>
        public static void Load(string path)
        {
            lock (_lock)
            {
                XmlDocument doc = new XmlDocument();
                try
                {
                    doc.Load(path);
                }
                catch (Exception ex)
                {
                    throw new GeneralException("Cannot read the controller file " + path + ": " + ex.Message, ex);
                }
                XmlElement root = doc.DocumentElement;
                _file = Path.GetFullPath(path).Replace('\\', '/');
                _systemPath = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(_file), Attr(root, "SystemPath", "."))).Replace('\\', '/');
                _mode = Parse<Controller.OperatingModeType>(Attr(root, "OperatingMode", "ManualReducedSpeed"));
                _controllers.Clear();
                _rights.Clear();
                _mostCommon.Clear();
                _aliases.Clear();
                _devices.Clear();
                _busStates.Clear();
                CfgDomain._dictTemplateType.Clear();
                _database = new CfgData();
                foreach (XmlElement e in root.SelectNodes("Grant"))
                {
                    _rights.Add(Attr(e, "Right", string.Empty));
                }
                foreach (XmlElement e in root.SelectNodes("MostCommon"))
                {
                    _mostCommon.Add(Attr(e, "Signal", string.Empty));
                }
                foreach (XmlElement e in root.SelectNodes("Alias"))
                {
                    _aliases.Add(new AliasEntry
                    {
                        Name = Attr(e, "Name", null),
                        Signal = Attr(e, "Signal", null),
                        Internal = IORuntime.IsYes(Attr(e, "Internal", null))
                    });
                }
                foreach (XmlElement e in root.SelectNodes("Cfg[@Domain='EIO']/Type"))
                {
                    LoadType(e);
                }
                foreach (XmlElement e in root.SelectNodes("Physical/Bus"))
                {
                    _busStates[Attr(e, "Name", string.Empty)] = Parse<IOBusPhysicalState>(Attr(e, "State", "Running"));
                }
                foreach (XmlElement e in root.SelectNodes("Physical/Device"))
                {
                    XmlNode description = e.SelectSingleNode("Description/*");
                    _devices.Add(new PhysicalDevice
                    {
                        Bus = Attr(e, "Bus", string.Empty),
                        Address = Attr(e, "Address", string.Empty),
                        State = Parse<IOUnitPhysicalState>(Attr(e, "State", "Running")),
                        Mac = ParseMac(Attr(e, "Mac", null)),
                        Description = description == null ? null : description.OuterXml
                    });
                }
                _io = IORuntime.Build(_database, _busStates, _devices, null);
            }
        }

        /// <summary>Turns the operating-mode key: raises OperatingModeChange on every live Controller.</summary>
        public static void TurnKey(Controller.OperatingModeType mode)
        {
            EnsureLoaded();
            _mode = mode;
            foreach (Controller controller in _controllers.ToArray())
            {
                controller.RaiseOperatingModeChange();
            }
        }

        /// <summary>Adds a signal to the most-common list or takes it off.</summary>
        public static void SetMostCommon(string signal, bool mostCommon)
        {
            EnsureLoaded();
            if (mostCommon)
            {
                _mostCommon.Add(signal);
            }
            else
            {
                _mostCommon.Remove(signal);
            }
        }

        /// <summary>The signal's device reports a new value (a simulated signal keeps its simulated value).</summary>
        public static void SetSignalValue(string signal, double value)
        {
            SimSignal found = IO.Find<SimSignal>(IORuntime.UrlOf("SIGNALS", signal));
            if (found == null)
            {
                throw ReturnCodes.Fail(ReturnCodes.InvalidIOName, "No signal {0}", signal);
            }
            IO.Store(found, value, false);
        }

        /// <summary>The unit's device changes state (e.g. Unconnected when unplugged, Running when back).</summary>
        public static void SetUnitPhysicalState(string unit, IOUnitPhysicalState state)
        {
            SimUnit found = IO.Find<SimUnit>(IORuntime.UrlOf("UNITS", unit));
            if (found == null)
            {
                throw ReturnCodes.Fail(ReturnCodes.UnknownUnit, "No I/O unit {0}", unit);
            }
            IO.SetUnitState(found, state);
        }

        /// <summary>The bus changes state (e.g. Error after a cable fault, Halted).</summary>
        public static void SetBusPhysicalState(string bus, IOBusPhysicalState state)
        {
            SimBus found = IO.Find<SimBus>(IORuntime.UrlOf("BUSES", bus));
            if (found == null)
            {
                throw ReturnCodes.Fail(ReturnCodes.UnknownBus, "No I/O bus {0}", bus);
            }
            IO.SetBusState(found, state);
        }

        // ---- for the stand-ins ----

        internal static void EnsureLoaded()
        {
            lock (_lock)
            {
                if (_io == null)
                {
                    string path = Environment.GetEnvironmentVariable(FileVariable);
                    if (string.IsNullOrEmpty(path))
                    {
                        path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "controller/Controller.xml");
                    }
                    Load(path);
                }
            }
        }

        internal static IORuntime IO
        {
            get
            {
                EnsureLoaded();
                return _io;
            }
        }

        internal static CfgData Database
        {
            get
            {
                EnsureLoaded();
                return _database;
            }
        }

        internal static Dictionary<string, IOBusPhysicalState> BusStates
        {
            get { return _busStates; }
        }

        internal static List<AliasEntry> Aliases
        {
            get
            {
                EnsureLoaded();
                return _aliases;
            }
        }

        internal static Controller.OperatingModeType Mode
        {
            get
            {
                EnsureLoaded();
                return _mode;
            }
        }

        internal static string HomePath
        {
            get
            {
                EnsureLoaded();
                return Path.GetDirectoryName(_file).Replace('\\', '/');
            }
        }

        internal static string SystemPath
        {
            get
            {
                EnsureLoaded();
                return _systemPath;
            }
        }

        internal static bool HasRight(string right)
        {
            EnsureLoaded();
            return _rights.Contains(right);
        }

        internal static bool IsMostCommon(string signal)
        {
            return _mostCommon.Contains(signal);
        }

        internal static void Register(Controller controller)
        {
            EnsureLoaded();
            _controllers.Add(controller);
        }

        internal static void Unregister(Controller controller)
        {
            _controllers.Remove(controller);
        }

        /// <summary>Warm start: a new I/O system from the configuration database, keeping runtime state by name.</summary>
        internal static void Restart()
        {
            _io = IORuntime.Build(Database, _busStates, _devices, _io);
        }

        private static void LoadType(XmlElement e)
        {
            CfgTypeData type = new CfgTypeData(Attr(e, "Name", string.Empty), Attr(e, "Template", null));
            _database.Types.Add(type);
            if (type.Template != null)
            {
                CfgDomain._dictTemplateType[type.Name] = type.Template;
            }
            foreach (XmlElement d in e.SelectNodes("Default"))
            {
                foreach (XmlAttribute a in d.Attributes)
                {
                    type.Defaults[a.Name] = a.Value;
                }
            }
            foreach (XmlElement i in e.SelectNodes("Instance"))
            {
                CfgInstanceData instance = new CfgInstanceData(Attr(i, "Name", string.Empty));
                foreach (XmlAttribute a in i.Attributes)
                {
                    instance.Parameters[a.Name] = a.Value;
                }
                type.Instances.Add(instance);
            }
        }

        private static string Attr(XmlElement e, string name, string fallback)
        {
            return e.HasAttribute(name) ? e.GetAttribute(name) : fallback;
        }

        private static T Parse<T>(string text)
        {
            return (T)Enum.Parse(typeof(T), text);
        }

        /// <summary>"02:00:00:00:00:14" (or with '-' or ' ') to 6 bytes; null when absent.</summary>
        private static byte[] ParseMac(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            string[] parts = text.Split(':', '-', ' ');
            return Array.ConvertAll(parts, p => byte.Parse(p, NumberStyles.HexNumber, CultureInfo.InvariantCulture));
        }
    }
}
