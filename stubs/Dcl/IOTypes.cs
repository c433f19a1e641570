// Stand-in for the robot controller's I/O system data types (DRAVEVIO.Robotics.Dcl.IOSystem):
// references to signals, units and buses (IODataInfo and kin), their states, change event
// arguments, search results, unit byte data and the enums the I/O view passes. The simulated I/O
// system behind them is in IORuntime.cs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Dcl.IOSystem
{
    public enum IODataType
    {
        Signal = 1,
        IOSignal = Signal,
        Unit = 2,
        UNIT = Unit,
        Data = Unit,
        IOUnit = Unit,
        Bus = 3,
        IOBus = Bus,
        PNETMODULEUNIT = 4
    }

    /// <summary>
    /// Flags. A signal's FilterType is one kind (Digital, Analog, Group) plus one direction (Input,
    /// Output). As a selection, the kind and direction bits given narrow the signals; MostCommon and
    /// SafetySignal narrow them further; None, All and the other flags select no type.
    /// </summary>
    [Flags]
    public enum IOFilterType
    {
        None = 0,
        NONE = None,
        Digital = 0x1,
        Analog = 0x2,
        Group = 0x4,
        Input = 0x8,
        Output = 0x10,
        DigitalInput = Digital | Input,
        DigitalOutput = Digital | Output,
        AnalogInput = Analog | Input,
        AnalogOutput = Analog | Output,
        GroupInput = Group | Input,
        GroupOutput = Group | Output,
        // One extra flag (0x20) keeps them apart from DigitalInput/DigitalOutput: a caller's switch names both.
        DigitalInputBit = DigitalInput | 0x20,
        DigitalOutputBit = DigitalOutput | 0x20,
        SendMessage = 0x40,
        ExcludeDeviceNetParams = 0x80,
        RegularExpression = 0x100,
        MostCommon = 0x200,
        SafetySignal = 0x400,
        All = 0x800
    }

    public enum IOUnitLogicalState
    {
        Unknown,
        Enabled,
        Disabled,
        UnitDisabled = Disabled
    }

    public enum IOUnitPhysicalState
    {
        Unknown,
        Unconfigured,
        Unconnected,
        Deactivated,
        Error,
        Initializing,
        Starting,
        Running,
        Active = Running
    }

    public enum IOBusPhysicalState
    {
        Unknown,
        Error,
        Halted,
        Initializing,
        Starting,
        Running
    }

    [Flags]
    public enum IOAccessLevels
    {
        User = 1,
        Auto = 2
    }

    public enum UnitSearchMethod
    {
        ByName,
        ByBus,
        BusName,
        Profinet
    }

    public enum BusSearchMethod
    {
        ByName
    }

    public enum RobIOBusAutoConfigurationType
    {
        ConfigureAll,
        ConfigureAllSignals,
        ConfigureGroupSignals,
        ConfigureDigitalSignals,
        ConfigureUnitsOnly
    }

    public enum RobIOBusAutoConfigurationClientAction
    {
        None,
        ColdResetController
    }

    public delegate void IOSignalChangeHandler(object sender, IOSignalChangeEventArgs e);

    public delegate void IOUnitChangeHandler(object sender, IOSUnitChangeEventArgs e);

    public delegate void IOBusChangeHandler(object sender, IOBusChangeEventArgs e);

    public static class IOData
    {
        public enum Quality
        {
            Good
        }
    }

    /// <summary>A reference to a signal, unit or bus. Two references are equal when their Urls are.</summary>
    public class IODataInfo
    {
        public IODataInfo()
            : this(string.Empty, string.Empty, 0, IOFilterType.None)
        {
        }

        public IODataInfo(string url, string name, IODataType type, IOFilterType filterType)
        {
            Url = url;
            Name = name;
            Type = type;
            FilterType = filterType;
        }

        public string Url { get; private set; }

        public string Name { get; private set; }

        public IODataType Type { get; private set; }

        public IOFilterType FilterType { get; private set; }

        public override bool Equals(object obj)
        {
            IODataInfo other = obj as IODataInfo;
            return other != null && string.Equals(Url, other.Url, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(Url ?? string.Empty);
        }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>A signal reference that carries the signal's state when it was read.</summary>
    public class IOSignalInfo : IODataInfo
    {
        internal IOSignalInfo(IODataInfo info, IOSignalState state)
            : base(info.Url, info.Name, info.Type, info.FilterType)
        {
            State = state;
        }

        public IOSignalState State { get; private set; }
    }

    /// <summary>An alias name for a signal; everything else (Url, Name, types) is the signal's.</summary>
    public class AliasIOInfo : IODataInfo
    {
        internal AliasIOInfo(IODataInfo signal, string aliasName)
            : base(signal.Url, signal.Name, signal.Type, signal.FilterType)
        {
            AliasName = aliasName;
        }

        public string AliasName { get; private set; }
    }

    public class IODataInfoCollection : IEnumerable
    {
        private readonly List<IODataInfo> _items = new List<IODataInfo>();

        public int Count
        {
            get { return _items.Count; }
        }

        public IODataInfo this[int index]
        {
            get { return _items[index]; }
        }

        public void Add(IODataInfo info)
        {
            _items.Add(info);
        }

        public void AddRange(IODataInfoCollection infos)
        {
            _items.AddRange(infos._items);
        }

        public void Clear()
        {
            _items.Clear();
        }

        public bool Contains(IODataInfo info)
        {
            return _items.Contains(info);
        }

        public void SortByName()
        {
            _items.Sort((a, b) => StringComparer.OrdinalIgnoreCase.Compare(a.Name, b.Name));
        }

        public IEnumerator GetEnumerator()
        {
            return _items.GetEnumerator();
        }
    }

    public class IOSignalState
    {
        public IOSignalState()
        {
            Quality = IOData.Quality.Good;
        }

        internal IOSignalState(double value, bool blocked)
            : this()
        {
            Value = value;
            Blocked = blocked;
        }

        public IOData.Quality Quality { get; private set; }

        public double Value { get; private set; }

        /// <summary>True while the signal is simulated (blocked from its device).</summary>
        public bool Blocked { get; private set; }
    }

    public class IOUnitState
    {
        internal IOUnitState(IOUnitPhysicalState state)
        {
            PhysicalState = state;
        }

        public IOUnitPhysicalState PhysicalState { get; private set; }
    }

    public class IOBusState
    {
        internal IOBusState(IOBusPhysicalState state)
        {
            PhysicalState = state;
        }

        public IOBusPhysicalState PhysicalState { get; private set; }
    }

    public class IOSignalChangeEventArgs : EventArgs
    {
        internal IOSignalChangeEventArgs(IODataInfo signal, IOSignalState state)
        {
            SignalInfo = signal;
            NewSignalState = state;
        }

        public IODataInfo SignalInfo { get; private set; }

        public IOSignalState NewSignalState { get; private set; }
    }

    public class IOSUnitChangeEventArgs : EventArgs
    {
        internal IOSUnitChangeEventArgs(IODataInfo unit, IOUnitState state)
        {
            IOUnitInfo = unit;
            NewIOUnitState = state;
        }

        public IODataInfo IOUnitInfo { get; private set; }

        public IOUnitState NewIOUnitState { get; private set; }
    }

    public class IOBusChangeEventArgs : EventArgs
    {
        internal IOBusChangeEventArgs(IODataInfo bus, IOBusState state)
        {
            IOBusInfo = bus;
            NewIOBusState = state;
        }

        public IODataInfo IOBusInfo { get; private set; }

        public IOBusState NewIOBusState { get; private set; }
    }

    /// <summary>A unit as found by IOSystem.SearchUnits, at the time of the search.</summary>
    public class IOUnit
    {
        internal IOUnit(SimUnit unit)
        {
            Name = unit.Name;
            Bus = unit.Bus;
            Type = unit.Type;
            Address = unit.Address;
            PhysicalState = unit.PhysicalState;
            AccessLevel = unit.Access;
        }

        public string Name { get; private set; }

        public string Bus { get; private set; }

        /// <summary>The unit type (the unit's UnitType parameter), e.g. "Virtual" or "EN_INTERNAL_SLAVE".</summary>
        public string Type { get; private set; }

        /// <summary>null when the unit has no address.</summary>
        public string Address { get; private set; }

        public IOUnitPhysicalState PhysicalState { get; private set; }

        public IOAccessLevels AccessLevel { get; private set; }
    }

    /// <summary>A bus as found by IOSystem.SearchBuses, at the time of the search.</summary>
    public class IOBus
    {
        internal IOBus(SimBus bus)
        {
            Name = bus.Name;
            PhysicalState = bus.State;
        }

        public string Name { get; private set; }

        public IOBusPhysicalState PhysicalState { get; private set; }
    }

    public class RobIOBusAutoConfigurationResult
    {
        internal RobIOBusAutoConfigurationResult(bool success, RobIOBusAutoConfigurationClientAction action)
        {
            Success = success;
            Action = action;
        }

        public bool Success { get; private set; }

        public RobIOBusAutoConfigurationClientAction Action { get; private set; }
    }

    /// <summary>Reads a unit's input and output bytes, computed from the values of the signals mapped there.</summary>
    public class IOUnitData : IDisposable
    {
        private readonly IODataInfo _unit;

        public class UnitByteData
        {
            internal UnitByteData(byte value)
            {
                Value = value;
            }

            internal byte Value { get; private set; }
        }

        public IOUnitData(IODataInfo unit)
        {
            _unit = unit;
        }

        public void ReadInputData(out UnitByteData[] data)
        {
            data = Read(true);
        }

        public void ReadOutputData(out UnitByteData[] data)
        {
            data = Read(false);
        }

        /// <summary>The byte's 8 bits, bit 0 first.</summary>
        public int[] UnpackUnitByteData(UnitByteData data)
        {
            int[] bits = new int[8];
            for (int i = 0; i < 8; i++)
            {
                bits[i] = (data.Value >> i) & 1;
            }
            return bits;
        }

        public void Dispose()
        {
        }

        private UnitByteData[] Read(bool input)
        {
            IORuntime io = SimulatedController.IO;
            byte[] bytes = io.UnitBytes(io.Unit(_unit), input);
            return Array.ConvertAll(bytes, b => new UnitByteData(b));
        }
    }
}
