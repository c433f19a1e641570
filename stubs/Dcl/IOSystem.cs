// Stand-in for the robot controller's I/O system API (DRAVEVIO.Robotics.Dcl.IOSystem.IOSystem).
// Each instance is a handle onto the one simulated I/O system (IORuntime.cs) and owns the
// subscriptions made through it. Handlers run on the thread that makes the change.
using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Dcl.Cfg;

namespace DRAVEVIO.Robotics.Dcl.IOSystem
{
    public class IOSystem : IDisposable
    {
        public IOSystem()
        {
            SimulatedController.EnsureLoaded();
        }

        private static IORuntime IO
        {
            get { return SimulatedController.IO; }
        }

        public IODataInfoCollection IOUnits
        {
            get { return Collect(IO.Units.ConvertAll(u => u.Info)); }
        }

        public IODataInfoCollection IOBuses
        {
            get { return Collect(IO.Buses.ConvertAll(b => b.Info)); }
        }

        public void Dispose()
        {
            IO.UnsubscribeAll(this);
        }

        // ---- searching ----

        /// <summary>
        /// Units whose name starts with name (equals it when exactName); with ByBus or BusName, on the bus
        /// named bus; with Profinet, on the bus named network. Empty strings select everything.
        /// </summary>
        public void SearchUnits(UnitSearchMethod method, string name, string bus, string network, bool caseSensitive, bool exactName,
            out IOUnit[] units)
        {
            string onBus = method == UnitSearchMethod.Profinet ? network : method == UnitSearchMethod.ByName ? null : bus;
            List<SimUnit> found = IO.Units.FindAll(u => Matches(u.Name, name, caseSensitive, exactName)
                && (string.IsNullOrEmpty(onBus) || string.Equals(u.Bus, onBus, Comparison(caseSensitive))));
            units = found.ConvertAll(u => new IOUnit(u)).ToArray();
        }

        /// <summary>Buses whose name starts with name (equals it when exactName), and that hold the unit named unit if one is given.</summary>
        public void SearchBuses(BusSearchMethod method, string name, string unit, bool caseSensitive, bool exactName, out IOBus[] buses)
        {
            List<SimBus> found = IO.Buses.FindAll(b => Matches(b.Name, name, caseSensitive, exactName)
                && (string.IsNullOrEmpty(unit)
                    || IO.Units.Exists(u => u.Bus == b.Name && string.Equals(u.Name, unit, Comparison(caseSensitive)))));
            buses = found.ConvertAll(b => new IOBus(b)).ToArray();
        }

        public IODataInfoCollection GetSignals(IODataInfo unit, IOFilterType filter)
        {
            return GetSignals(unit, filter, false);
        }

        public IODataInfoCollection GetSignals(IODataInfo unit, IOFilterType filter, bool withState)
        {
            return GetSignals(unit, filter, null, null, withState);
        }

        public IODataInfoCollection GetSignals(IODataInfo unit, IOFilterType filter, string name, string category, bool withState)
        {
            return Signals(IO.Select(IO.Unit(unit), filter, name, category, false), withState);
        }

        public IODataInfoCollection GetSignals(IOFilterType filter, string name, string category, bool withState)
        {
            return GetSignals(filter, name, category, withState, false);
        }

        public IODataInfoCollection GetSignals(IOFilterType filter, string name, string category, bool withState, bool blockedOnly)
        {
            return Signals(IO.Select(null, filter, name, category, blockedOnly), withState);
        }

        public int GetNumberOfSignals(IOFilterType filter, string name, string category, bool blockedOnly)
        {
            return IO.Select(null, filter, name, category, blockedOnly).Count;
        }

        public CfgInstanceInfo[] GetCfgInstances(IODataType type)
        {
            List<CfgInstanceInfo> list = new List<CfgInstanceInfo>();
            foreach (CfgTypeData cfgType in SimulatedController.Database.Types)
            {
                bool wanted = type == IODataType.Signal ? cfgType.Name == "EIO_SIGNAL"
                    : type == IODataType.Bus ? cfgType.Name == "INDUSTRIAL_NETWORK"
                    : type == IODataType.Unit && cfgType.Template != null;
                foreach (CfgInstanceData instance in wanted ? cfgType.Instances : new List<CfgInstanceData>())
                {
                    list.Add(new CfgInstanceInfo(instance.Name));
                }
            }
            return list.ToArray();
        }

        // ---- signals ----

        public void ReadSignal(IODataInfo signal, out IOSignalState state)
        {
            state = IO.Signal(signal).State;
        }

        public void ReadSignalMinValue(IODataInfo signal, out double value)
        {
            value = IO.Signal(signal).Min;
        }

        public void ReadSignalMaxValue(IODataInfo signal, out double value)
        {
            value = IO.Signal(signal).Max;
        }

        /// <summary>
        /// Needs the UAS_IO_WRITE grant and the signal's write access in the current mode; an input must
        /// be simulated or on a virtual unit; the value must lie within min..max.
        /// </summary>
        public void WriteSignal(IODataInfo signal, double value)
        {
            IO.Write(IO.Signal(signal), value);
        }

        public void BlockSignal(IODataInfo signal, bool blocked)
        {
            IO.Block(IO.Signal(signal), blocked);
        }

        public bool GetSignalBlockedStatus(IODataInfo signal)
        {
            return IO.Signal(signal).Blocked;
        }

        public string GetSignalCategory(IODataInfo signal)
        {
            return IO.Signal(signal).Parameter("Category");
        }

        public string GetSignalLabel(IODataInfo signal)
        {
            return IO.Signal(signal).Parameter("Label");
        }

        public bool GetSignalAutoModeWriteAccess(IODataInfo signal)
        {
            return IO.Signal(signal).AutoWrite;
        }

        /// <summary>A configuration parameter of the signal as the I/O system was built with it ("" if not set).</summary>
        public void GetRuntimeAttribute(IODataInfo signal, string attribute, out string value)
        {
            value = IO.Signal(signal).Parameter(attribute);
        }

        /// <summary>Every alias of the controller file whose signal exists, internal ones included.</summary>
        public List<AliasIOInfo> GetAliasIO()
        {
            List<AliasIOInfo> list = new List<AliasIOInfo>();
            foreach (AliasEntry alias in SimulatedController.Aliases)
            {
                SimSignal signal = IO.Find<SimSignal>(IORuntime.UrlOf("SIGNALS", alias.Signal));
                if (signal != null)
                {
                    list.Add(new AliasIOInfo(signal.Info, alias.Name));
                }
            }
            return list;
        }

        public bool IsInternal(AliasIOInfo alias)
        {
            return SimulatedController.Aliases.Exists(a => a.Internal && a.Name == alias.AliasName);
        }

        // ---- units ----

        public IOUnitLogicalState GetIOUnitLogicalState(IODataInfo unit)
        {
            return IO.Unit(unit).Enabled ? IOUnitLogicalState.Enabled : IOUnitLogicalState.Disabled;
        }

        public IOUnitPhysicalState GetIOUnitPhysicalState(IODataInfo unit)
        {
            return IO.Unit(unit).PhysicalState;
        }

        public void EnableIOUnit(IODataInfo unit)
        {
            IO.SetEnabled(IO.Unit(unit), true);
        }

        public void DisableIOUnit(IODataInfo unit)
        {
            IO.SetEnabled(IO.Unit(unit), false);
        }

        /// <summary>The description XML the unit's device reports ("" if none).</summary>
        public string GetIOUnitConfigurationXmlData(IODataInfo unit)
        {
            PhysicalDevice device = IO.Unit(unit).Device;
            return device == null || device.Description == null ? string.Empty : device.Description;
        }

        /// <summary>A configuration parameter of the unit as the I/O system was built with it ("" if not set).</summary>
        public string GetIOUnitConfigurationAttribute(IODataInfo unit, string attribute)
        {
            return IORuntime.Parameter(IO.Unit(unit).Parameters, attribute);
        }

        // ---- buses ----

        public IOBusPhysicalState GetIOBusPhysicalState(IODataInfo bus)
        {
            return IO.Bus(bus).State;
        }

        public string GetBusAddress(IODataInfo bus)
        {
            return IO.Bus(bus).Address;
        }

        public bool IsBusSimulated(IODataInfo bus)
        {
            return IO.Bus(bus).Simulated;
        }

        /// <summary>Starts a bus that is in Error or Halted.</summary>
        public void StartIOBus(IODataInfo bus)
        {
            IO.StartBus(IO.Bus(bus));
        }

        /// <summary>Fails for an unknown bus or one in Error; otherwise succeeds and asks for a restart.</summary>
        public RobIOBusAutoConfigurationResult AutoConfigureIOBus(string bus, RobIOBusAutoConfigurationType type)
        {
            SimBus found = IO.Find<SimBus>(IORuntime.UrlOf("BUSES", bus));
            return found == null || found.State == IOBusPhysicalState.Error
                ? new RobIOBusAutoConfigurationResult(false, RobIOBusAutoConfigurationClientAction.None)
                : new RobIOBusAutoConfigurationResult(true, RobIOBusAutoConfigurationClientAction.ColdResetController);
        }

        // ---- subscriptions ----

        public void SubscribeSignal(IODataInfo signal, IOSignalChangeHandler handler)
        {
            IO.Subscribe(this, signal, IORuntime.SignalKind, handler);
        }

        public void UnSubscribeSignal(IODataInfo signal, IOSignalChangeHandler handler)
        {
            IO.Unsubscribe(this, signal, IORuntime.SignalKind, handler);
        }

        public void SubscribeIOUnit(IODataInfo unit, IOUnitChangeHandler handler)
        {
            IO.Subscribe(this, unit, IORuntime.UnitKind, handler);
        }

        public void UnSubscribeIOUnit(IODataInfo unit, IOUnitChangeHandler handler)
        {
            IO.Unsubscribe(this, unit, IORuntime.UnitKind, handler);
        }

        /// <summary>The handler runs whenever the value of a signal mapped on the unit changes.</summary>
        public void SubscribeIOUnitBitmap(IODataInfo unit, IOUnitChangeHandler handler)
        {
            IO.Subscribe(this, unit, IORuntime.BitmapKind, handler);
        }

        public void UnSubscribeIOUnitBitmap(IODataInfo unit, IOUnitChangeHandler handler)
        {
            IO.Unsubscribe(this, unit, IORuntime.BitmapKind, handler);
        }

        public void SubscribeIOBus(IODataInfo bus, IOBusChangeHandler handler)
        {
            IO.Subscribe(this, bus, IORuntime.BusKind, handler);
        }

        public void UnSubscribeIOBus(IODataInfo bus, IOBusChangeHandler handler)
        {
            IO.Unsubscribe(this, bus, IORuntime.BusKind, handler);
        }

        /// <summary>Drops every subscription made through this IOSystem.</summary>
        public void UnSubscribeAll()
        {
            IO.UnsubscribeAll(this);
        }

        // ---- helpers ----

        private static IODataInfoCollection Collect(List<IODataInfo> infos)
        {
            IODataInfoCollection collection = new IODataInfoCollection();
            infos.ForEach(collection.Add);
            return collection;
        }

        private static IODataInfoCollection Signals(List<SimSignal> signals, bool withState)
        {
            return Collect(signals.ConvertAll(s => withState ? new IOSignalInfo(s.Info, s.State) : s.Info));
        }

        private static bool Matches(string value, string filter, bool caseSensitive, bool exact)
        {
            return string.IsNullOrEmpty(filter) || (exact ? string.Equals(value, filter, Comparison(caseSensitive))
                : value.StartsWith(filter, Comparison(caseSensitive)));
        }

        private static StringComparison Comparison(bool caseSensitive)
        {
            return caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
        }
    }
}
