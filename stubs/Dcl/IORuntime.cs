// Stand-in for the robot controller's I/O system itself: the buses, units and signals built from
// the configuration database (INDUSTRIAL_NETWORK, the device types, EIO_SIGNAL, EIO_ACCESS) and the
// physical side of the controller file, with their states, values, subscriptions and change events.
// A warm start builds a new one that keeps the old values, simulations, enabled states and
// subscriptions by name.
using System;
using System.Collections.Generic;
using System.Globalization;
using DRAVEVIO.Robotics.Dcl.Cfg;

namespace DRAVEVIO.Robotics.Dcl.IOSystem
{
    /// <summary>A device on a bus, from the physical side of the controller file.</summary>
    internal sealed class PhysicalDevice
    {
        public string Bus;
        public string Address;
        public IOUnitPhysicalState State;
        public byte[] Mac;
        public string Description;
    }

    internal sealed class SimBus
    {
        public string Name;
        public string Url;
        public string Address;
        public bool Simulated;
        public IOBusPhysicalState State;

        public IODataInfo Info
        {
            get { return new IODataInfo(Url, Name, IODataType.Bus, IOFilterType.None); }
        }
    }

    internal sealed class SimUnit
    {
        public string Name;
        public string Url;
        public string Bus;
        public string Type;
        public string Address;
        public IOAccessLevels Access;
        public bool Virtual;
        public bool Enabled = true;
        public IOUnitPhysicalState PhysicalState;
        public PhysicalDevice Device;
        public Dictionary<string, string> Parameters;
        public readonly List<SimSignal> Signals = new List<SimSignal>();

        public IODataInfo Info
        {
            get { return new IODataInfo(Url, Name, IODataType.Unit, IOFilterType.None); }
        }

        /// <summary>Deactivated when disabled; else Running when virtual, else its device's state or Unconnected.</summary>
        public IOUnitPhysicalState Connected
        {
            get
            {
                if (!Enabled)
                {
                    return IOUnitPhysicalState.Deactivated;
                }
                if (Virtual)
                {
                    return IOUnitPhysicalState.Running;
                }
                return Device == null ? IOUnitPhysicalState.Unconnected : Device.State;
            }
        }
    }

    internal sealed class SimSignal
    {
        public string Name;
        public string Url;
        public SimUnit Unit;
        public IOFilterType Kind;
        public List<int> Bits;
        public double Min;
        public double Max;
        public bool ManualWrite;
        public bool AutoWrite;
        public Dictionary<string, string> Parameters;
        public double Value;
        public double DeviceValue;
        public bool Blocked;

        public IODataInfo Info
        {
            get { return new IODataInfo(Url, Name, IODataType.Signal, Kind); }
        }

        public IOSignalState State
        {
            get { return new IOSignalState(Value, Blocked); }
        }

        public string Parameter(string name)
        {
            return IORuntime.Parameter(Parameters, name);
        }

        /// <summary>The value as the bits the signal occupies on its unit (bit 0 of the result goes to Bits[0]).</summary>
        public ulong Raw()
        {
            int n = Math.Min(Bits.Count, 63);
            ulong full = (1UL << n) - 1;
            if ((Kind & IOFilterType.Analog) == 0)
            {
                return (ulong)Math.Max(0, Math.Round(Value)) & full;
            }
            if (Max <= Min)
            {
                return 0;
            }
            double scaled = Math.Round((Value - Min) / (Max - Min) * full);
            return (ulong)Math.Min(full, Math.Max(0, scaled));
        }
    }

    internal sealed class AliasEntry
    {
        public string Name;
        public string Signal;
        public bool Internal;
    }

    internal sealed class Subscription
    {
        public object Owner;
        public string Url;
        public string Kind;
        public Delegate Handler;
    }

    internal sealed class IORuntime
    {
        public const string SignalKind = "signal", UnitKind = "unit", BitmapKind = "bitmap", BusKind = "bus";

        public readonly List<SimBus> Buses = new List<SimBus>();
        public readonly List<SimUnit> Units = new List<SimUnit>();
        public readonly List<SimSignal> Signals = new List<SimSignal>();
        private readonly Dictionary<string, object> _byUrl = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private readonly List<Subscription> _subscriptions;

        private IORuntime(List<Subscription> subscriptions)
        {
            _subscriptions = subscriptions;
        }

        /// <summary>Builds the I/O system from the configuration and the physical side; previous (or null) lends runtime state.</summary>
        public static IORuntime Build(CfgData cfg, Dictionary<string, IOBusPhysicalState> busStates, List<PhysicalDevice> devices,
            IORuntime previous)
        {
            IORuntime io = new IORuntime(previous == null ? new List<Subscription>() : previous._subscriptions);
            CfgTypeData networks = cfg.FindType("INDUSTRIAL_NETWORK");
            foreach (CfgInstanceData instance in networks == null ? new List<CfgInstanceData>() : networks.Instances)
            {
                IOBusPhysicalState state;
                SimBus bus = new SimBus { Name = instance.Name, Url = UrlOf("BUSES", instance.Name) };
                bus.Address = networks.Get(instance, "Address");
                bus.Simulated = IsYes(networks.Get(instance, "Simulated"));
                bus.State = busStates.TryGetValue(bus.Name, out state) ? state : IOBusPhysicalState.Running;
                io.Add(bus.Url, bus, io.Buses);
            }
            foreach (CfgTypeData type in cfg.Types)
            {
                foreach (CfgInstanceData instance in type.Template == null ? new List<CfgInstanceData>() : type.Instances)
                {
                    SimUnit unit = new SimUnit { Name = instance.Name, Url = UrlOf("UNITS", instance.Name) };
                    unit.Parameters = type.Merged(instance);
                    unit.Bus = type.Get(instance, "Network");
                    unit.Type = type.Get(instance, "UnitType");
                    unit.Address = type.Get(instance, "Address");
                    unit.Address = unit.Address.Length == 0 ? null : unit.Address;
                    bool manual, auto;
                    Access(cfg, type.Get(instance, "Access"), out manual, out auto);
                    unit.Access = (manual ? IOAccessLevels.User : 0) | (auto ? IOAccessLevels.Auto : 0);
                    SimBus bus = io.Find<SimBus>(UrlOf("BUSES", unit.Bus));
                    unit.Virtual = unit.Type == "Virtual" || (bus != null && bus.Simulated);
                    unit.Device = devices.Find(d => unit.Address != null && Same(d.Bus, unit.Bus) && Same(d.Address, unit.Address));
                    SimUnit old = previous == null ? null : previous.Find<SimUnit>(unit.Url);
                    unit.Enabled = old == null || old.Enabled;
                    unit.PhysicalState = unit.Connected;
                    io.Add(unit.Url, unit, io.Units);
                }
            }
            CfgTypeData signals = cfg.FindType("EIO_SIGNAL");
            foreach (CfgInstanceData instance in signals == null ? new List<CfgInstanceData>() : signals.Instances)
            {
                SimSignal signal = new SimSignal { Name = instance.Name, Url = UrlOf("SIGNALS", instance.Name) };
                signal.Parameters = signals.Merged(instance);
                signal.Kind = KindOf(signal.Parameter("SignalType"));
                signal.Unit = io.Find<SimUnit>(UrlOf("UNITS", signal.Parameter("Device")));
                if (signal.Kind == IOFilterType.None || signal.Unit == null)
                {
                    DclConsole.WriteLine("I/O system: signal " + signal.Name + " left out (unknown SignalType or Device)");
                    continue;
                }
                signal.Bits = ParseDeviceMap(signal.Parameter("DeviceMap"));
                Access(cfg, signal.Parameter("Access"), out signal.ManualWrite, out signal.AutoWrite);
                SetRange(signal);
                SimSignal old = previous == null ? null : previous.Find<SimSignal>(signal.Url);
                if (old != null)
                {
                    signal.Value = old.Value;
                    signal.DeviceValue = old.DeviceValue;
                    signal.Blocked = old.Blocked;
                }
                else
                {
                    signal.Value = signal.DeviceValue = ParseDouble(signal.Parameter("Default"), 0);
                }
                signal.Unit.Signals.Add(signal);
                io.Add(signal.Url, signal, io.Signals);
            }
            return io;
        }

        // ---- lookups ----

        /// <summary>The Url of a bus, unit or signal: (ControllerUrl)/IOSYSTEM/(BUSES|UNITS|SIGNALS)/(name).</summary>
        public static string UrlOf(string folder, string name)
        {
            return DclBase.ControllerUrl + "/IOSYSTEM/" + folder + "/" + name;
        }

        public T Find<T>(string url) where T : class
        {
            object found;
            return url != null && _byUrl.TryGetValue(url, out found) ? found as T : null;
        }

        public SimSignal Signal(IODataInfo info)
        {
            SimSignal signal = Find<SimSignal>(info == null ? null : info.Url);
            if (signal == null)
            {
                throw ReturnCodes.Fail(ReturnCodes.InvalidIOName, "No signal {0}", info == null ? null : info.Url);
            }
            return signal;
        }

        public SimUnit Unit(IODataInfo info)
        {
            SimUnit unit = Find<SimUnit>(info == null ? null : info.Url);
            if (unit == null)
            {
                throw ReturnCodes.Fail(ReturnCodes.UnknownUnit, "No I/O unit {0}", info == null ? null : info.Url);
            }
            return unit;
        }

        public SimBus Bus(IODataInfo info)
        {
            SimBus bus = Find<SimBus>(info == null ? null : info.Url);
            if (bus == null)
            {
                throw ReturnCodes.Fail(ReturnCodes.UnknownBus, "No I/O bus {0}", info == null ? null : info.Url);
            }
            return bus;
        }

        /// <summary>The signals of one unit (or all, unit null) that pass the type filter, name start, category and blocked-only.</summary>
        public List<SimSignal> Select(SimUnit unit, IOFilterType filter, string name, string category, bool blockedOnly)
        {
            int kinds = (int)filter & (int)(IOFilterType.Digital | IOFilterType.Analog | IOFilterType.Group);
            int directions = (int)filter & (int)(IOFilterType.Input | IOFilterType.Output);
            return (unit == null ? Signals : unit.Signals).FindAll(s =>
                (kinds == 0 || ((int)s.Kind & kinds) != 0)
                && (directions == 0 || ((int)s.Kind & directions) != 0)
                && ((filter & IOFilterType.MostCommon) == 0 || SimulatedController.IsMostCommon(s.Name))
                && ((filter & IOFilterType.SafetySignal) == 0 || Same(s.Parameter("Category"), "safety"))
                && (string.IsNullOrEmpty(name) || s.Name.StartsWith(name, StringComparison.OrdinalIgnoreCase))
                && (string.IsNullOrEmpty(category) || Same(s.Parameter("Category"), category))
                && (!blockedOnly || s.Blocked));
        }

        // ---- changes made through the API ----

        public void Write(SimSignal signal, double value)
        {
            CheckAccess(signal.ManualWrite, signal.AutoWrite, true, signal.Name);
            if ((signal.Kind & IOFilterType.Input) != 0 && !signal.Blocked && !signal.Unit.Virtual)
            {
                throw ReturnCodes.Fail(ReturnCodes.InputNotSimulated, "Input {0} is set by its device; simulate it first", signal.Name);
            }
            Store(signal, value, true);
        }

        public void Block(SimSignal signal, bool blocked)
        {
            CheckAccess(signal.ManualWrite, signal.AutoWrite, true, signal.Name);
            if (signal.Blocked != blocked)
            {
                double before = signal.Value;
                signal.Blocked = blocked;
                if (!blocked)
                {
                    signal.Value = signal.DeviceValue;
                }
                RaiseSignal(signal, before != signal.Value);
            }
        }

        public void SetEnabled(SimUnit unit, bool enabled)
        {
            CheckAccess((unit.Access & IOAccessLevels.User) != 0, (unit.Access & IOAccessLevels.Auto) != 0, false, unit.Name);
            if (unit.Enabled != enabled)
            {
                unit.Enabled = enabled;
                unit.PhysicalState = unit.Connected;
                RaiseUnit(unit, UnitKind);
            }
        }

        public void StartBus(SimBus bus)
        {
            if (bus.State == IOBusPhysicalState.Error || bus.State == IOBusPhysicalState.Halted)
            {
                SetBusState(bus, IOBusPhysicalState.Running);
            }
        }

        // ---- changes from the device side (host side) ----

        /// <summary>
        /// Stores a value within min..max (whole for digital and group signals). A value from the program
        /// shows at once; one from the device shows unless the signal is simulated, and comes back on unblock.
        /// </summary>
        public void Store(SimSignal signal, double value, bool fromProgram)
        {
            bool whole = (signal.Kind & IOFilterType.Analog) == 0;
            if (value < signal.Min || value > signal.Max || (whole && value != Math.Floor(value)))
            {
                throw ReturnCodes.Fail(ReturnCodes.ValueOutOfRange, "{0} is not a valid value of {1} ({2}..{3})",
                    value, signal.Name, signal.Min, signal.Max);
            }
            double before = signal.Value;
            if (fromProgram || !signal.Blocked)
            {
                signal.Value = value;
            }
            if (!signal.Blocked || !fromProgram)
            {
                signal.DeviceValue = value;
            }
            if (before != signal.Value)
            {
                RaiseSignal(signal, true);
            }
        }

        public void SetUnitState(SimUnit unit, IOUnitPhysicalState state)
        {
            if (unit.Device != null)
            {
                unit.Device.State = state;
            }
            foreach (SimUnit other in Units.FindAll(u => u == unit || (unit.Device != null && u.Device == unit.Device)))
            {
                IOUnitPhysicalState now = other == unit && other.Enabled ? state : other.Connected;
                if (now != other.PhysicalState)
                {
                    other.PhysicalState = now;
                    RaiseUnit(other, UnitKind);
                }
            }
        }

        public void SetBusState(SimBus bus, IOBusPhysicalState state)
        {
            SimulatedController.BusStates[bus.Name] = state;
            if (bus.State != state)
            {
                bus.State = state;
                IOBusChangeEventArgs args = new IOBusChangeEventArgs(bus.Info, new IOBusState(state));
                Raise(BusKind, bus.Url, (h, owner) => ((IOBusChangeHandler)h)(owner, args));
            }
        }

        // ---- unit bytes ----

        public byte[] UnitBytes(SimUnit unit, bool input)
        {
            if (!unit.Enabled)
            {
                throw ReturnCodes.Fail(ReturnCodes.UnitDisabled, "I/O unit {0} is disabled", unit.Name);
            }
            if (unit.PhysicalState != IOUnitPhysicalState.Running)
            {
                throw ReturnCodes.Fail(ReturnCodes.UnitUnresolved, "I/O unit {0} is not connected", unit.Name);
            }
            IOFilterType direction = input ? IOFilterType.Input : IOFilterType.Output;
            List<SimSignal> mapped = unit.Signals.FindAll(s => (s.Kind & direction) != 0);
            int size = (int)ParseDouble(Parameter(unit.Parameters, input ? "InputSize" : "OutputSize"), 0);
            foreach (SimSignal signal in mapped)
            {
                signal.Bits.ForEach(bit => size = Math.Max(size, bit / 8 + 1));
            }
            byte[] bytes = new byte[size];
            foreach (SimSignal signal in mapped)
            {
                ulong raw = signal.Raw();
                for (int i = 0; i < signal.Bits.Count && i < 63; i++)
                {
                    if (((raw >> i) & 1) != 0)
                    {
                        bytes[signal.Bits[i] / 8] |= (byte)(1 << (signal.Bits[i] % 8));
                    }
                }
            }
            return bytes;
        }

        // ---- subscriptions ----

        public void Subscribe(object owner, IODataInfo info, string kind, Delegate handler)
        {
            _subscriptions.Add(new Subscription { Owner = owner, Url = info.Url, Kind = kind, Handler = handler });
        }

        public void Unsubscribe(object owner, IODataInfo info, string kind, Delegate handler)
        {
            int index = _subscriptions.FindIndex(s => s.Owner == owner && s.Kind == kind && Same(s.Url, info.Url)
                && s.Handler.Equals(handler));
            if (index >= 0)
            {
                _subscriptions.RemoveAt(index);
            }
        }

        public void UnsubscribeAll(object owner)
        {
            _subscriptions.RemoveAll(s => s.Owner == owner);
        }

        /// <summary>A value change also raises the bitmap handlers of the signal's unit.</summary>
        private void RaiseSignal(SimSignal signal, bool valueChanged)
        {
            IOSignalChangeEventArgs args = new IOSignalChangeEventArgs(signal.Info, signal.State);
            Raise(SignalKind, signal.Url, (h, owner) => ((IOSignalChangeHandler)h)(owner, args));
            if (valueChanged)
            {
                RaiseUnit(signal.Unit, BitmapKind);
            }
        }

        private void RaiseUnit(SimUnit unit, string kind)
        {
            IOSUnitChangeEventArgs args = new IOSUnitChangeEventArgs(unit.Info, new IOUnitState(unit.PhysicalState));
            Raise(kind, unit.Url, (h, owner) => ((IOUnitChangeHandler)h)(owner, args));
        }

        /// <summary>Calls the handlers subscribed to the object, on the calling thread, each with its IOSystem as sender.</summary>
        private void Raise(string kind, string url, Action<Delegate, object> call)
        {
            foreach (Subscription s in _subscriptions.FindAll(x => x.Kind == kind && Same(x.Url, url)))
            {
                call(s.Handler, s.Owner);
            }
        }

        // ---- helpers ----

        private void CheckAccess(bool manual, bool auto, bool needsRight, string name)
        {
            if (needsRight && !SimulatedController.HasRight("UAS_IO_WRITE"))
            {
                throw ReturnCodes.Fail(ReturnCodes.AccessDenied, "The user may not write I/O ({0})", name);
            }
            if (SimulatedController.Mode == Controller.OperatingModeType.Auto && !auto)
            {
                throw ReturnCodes.Fail(ReturnCodes.AccessDeniedAutoMode, "{0} may not be changed in Auto", name);
            }
            if (SimulatedController.Mode != Controller.OperatingModeType.Auto && !manual)
            {
                throw ReturnCodes.Fail(ReturnCodes.AccessDenied, "{0} may not be changed from the pendant", name);
            }
        }

        private void Add<T>(string url, T item, List<T> list)
        {
            _byUrl[url] = item;
            list.Add(item);
        }

        /// <summary>The EIO_ACCESS instance's LocalManual / LocalAuto ("Write" allows); without the type: manual only.</summary>
        private static void Access(CfgData cfg, string accessName, out bool manual, out bool auto)
        {
            CfgTypeData access = cfg.FindType("EIO_ACCESS");
            CfgInstanceData instance = access == null ? null : access.Find(accessName);
            manual = access == null || Same(access.Get(instance, "LocalManual"), "Write");
            auto = access != null && Same(access.Get(instance, "LocalAuto"), "Write");
        }

        private static IOFilterType KindOf(string signalType)
        {
            switch ((signalType ?? string.Empty).ToUpperInvariant())
            {
                case "DI": return IOFilterType.DigitalInput;
                case "DO": return IOFilterType.DigitalOutput;
                case "AI": return IOFilterType.AnalogInput;
                case "AO": return IOFilterType.AnalogOutput;
                case "GI": return IOFilterType.GroupInput;
                case "GO": return IOFilterType.GroupOutput;
                default: return IOFilterType.None;
            }
        }

        /// <summary>MinValue/MaxValue when given; else 0..1 (digital), 0..2^bits-1 (group, analog with bits) or the float range.</summary>
        private static void SetRange(SimSignal signal)
        {
            int bits = signal.Bits.Count == 0 ? 32 : Math.Min(signal.Bits.Count, 53);
            double full = Math.Pow(2, bits) - 1;
            bool analog = (signal.Kind & IOFilterType.Analog) != 0;
            bool digital = (signal.Kind & IOFilterType.Digital) != 0;
            double min = analog && signal.Bits.Count == 0 ? float.MinValue : 0;
            double max = digital ? 1 : analog && signal.Bits.Count == 0 ? float.MaxValue : full;
            signal.Min = ParseDouble(signal.Parameter("MinValue"), min);
            signal.Max = ParseDouble(signal.Parameter("MaxValue"), max);
        }

        /// <summary>"0", "0-7", "8-15,24-31"; a range may run downward ("7-0"). The first bit listed is the lowest.</summary>
        private static List<int> ParseDeviceMap(string map)
        {
            List<int> bits = new List<int>();
            foreach (string part in map.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] ends = part.Split('-');
                int from, to;
                if (!int.TryParse(ends[0].Trim(), out from) || !int.TryParse(ends[ends.Length - 1].Trim(), out to) || from < 0 || to < 0)
                {
                    DclConsole.WriteLine("I/O system: bad DeviceMap '" + map + "'");
                    return new List<int>();
                }
                for (int bit = from; ; bit += from <= to ? 1 : -1)
                {
                    bits.Add(bit);
                    if (bit == to)
                    {
                        break;
                    }
                }
            }
            return bits;
        }

        internal static string Parameter(Dictionary<string, string> parameters, string name)
        {
            string value;
            return parameters.TryGetValue(name, out value) ? value : string.Empty;
        }

        internal static double ParseDouble(string text, double fallback)
        {
            double value;
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : fallback;
        }

        internal static bool IsYes(string text)
        {
            return Same(text, "Yes") || Same(text, "True") || text == "1";
        }

        internal static bool Same(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }
    }
}
