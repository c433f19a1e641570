// Stand-in for the robot controller's configuration database API (DRAVEVIO.Robotics.Dcl.Cfg).
// One domain, EIO, whose types (INDUSTRIAL_NETWORK, the device types, EIO_SIGNAL, EIO_ACCESS, ...)
// hold named instances with string parameters, loaded from the controller file. A parameter an
// instance does not set reads as the type's default, else as "". Changes stay in memory; a warm
// start (Controller.Restart) builds the I/O system from them.
using System;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Dcl.Cfg
{
    public enum CfgDomainType
    {
        EIO
    }

    public class CfgDomainInfo
    {
        internal CfgDomainInfo(CfgDomainType type)
        {
            Type = type;
        }

        public CfgDomainType Type { get; private set; }
    }

    public class CfgInstanceInfo
    {
        internal CfgInstanceInfo(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class CfgParameterInfo
    {
    }

    public struct CfgTypeInfo
    {
        // A struct cannot hold a field of its own type, so the parent is kept boxed.
        private object _parent;

        public string Name { get; set; }

        public string Url { get; set; }

        public CfgTypeInfo ParentTypeOfDevice
        {
            get { return _parent == null ? new CfgTypeInfo() : (CfgTypeInfo)_parent; }
            set { _parent = value; }
        }
    }

    public class Cfg : IDisposable
    {
        public Cfg()
        {
            SimulatedController.EnsureLoaded();
        }

        public CfgDomainInfo[] Domains
        {
            get { return new[] { new CfgDomainInfo(CfgDomainType.EIO) }; }
        }

        /// <summary>Reads "(ControllerUrl)/CONFIG/EIO/(type)/(instance)/(parameter)".</summary>
        public void ReadData(string url, out string value)
        {
            string prefix = DclBase.ControllerUrl + "/CONFIG/";
            string[] parts = url.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)
                ? url.Substring(prefix.Length).Split('/') : new string[0];
            if (parts.Length != 4 || !parts[0].Equals("EIO", StringComparison.OrdinalIgnoreCase))
            {
                throw ReturnCodes.Fail(ReturnCodes.CfgBadUrl, "Not a configuration parameter URL: {0}", url);
            }
            CfgTypeData type = SimulatedController.Database.FindType(parts[1]);
            CfgInstanceData instance = type == null ? null : type.Find(parts[2]);
            if (instance == null)
            {
                throw ReturnCodes.Fail(ReturnCodes.CfgInstanceNotFound, "No instance {0} of type {1}", parts[2], parts[1]);
            }
            value = type.Get(instance, parts[3]);
        }

        public void Dispose()
        {
        }
    }

    public class CfgDomain
    {
        /// <summary>Device type name to "family,template" (from the Template attribute of the type in the file).</summary>
        public static Dictionary<string, string> _dictTemplateType = new Dictionary<string, string>();

        public CfgDomain(CfgDomainInfo info)
        {
            SimulatedController.EnsureLoaded();
        }

        public CfgTypeInfo[] Types
        {
            get
            {
                List<CfgTypeInfo> types = new List<CfgTypeInfo>();
                foreach (CfgTypeData type in SimulatedController.Database.Types)
                {
                    types.Add(new CfgTypeInfo { Name = type.Name, Url = DclBase.ControllerUrl + "/CONFIG/EIO/" + type.Name });
                }
                return types.ToArray();
            }
        }
    }

    public class CfgType
    {
        private readonly string _name;

        public CfgType(CfgTypeInfo info)
        {
            SimulatedController.EnsureLoaded();
            _name = info.Name;
        }

        public CfgInstanceInfo[] Instances
        {
            get
            {
                List<CfgInstanceInfo> list = new List<CfgInstanceInfo>();
                if (Data != null)
                {
                    foreach (CfgInstanceData instance in Data.Instances)
                    {
                        list.Add(new CfgInstanceInfo(instance.Name));
                    }
                }
                return list.ToArray();
            }
        }

        private CfgTypeData Data
        {
            get { return SimulatedController.Database.FindType(_name); }
        }

        /// <summary>A missing instance reads as ""; a parameter the instance does not set, as the type's default or "".</summary>
        public void GetParameter(string instance, string parameter, out string value)
        {
            CfgInstanceData data = Data == null ? null : Data.Find(instance);
            value = data == null ? string.Empty : Data.Get(data, parameter);
        }

        public void SetParameter(string instance, string parameter, string value)
        {
            CfgInstanceData data = Data == null ? null : Data.Find(instance);
            if (data == null)
            {
                throw ReturnCodes.Fail(ReturnCodes.CfgInstanceNotFound, "No instance {0} of type {1}", instance, _name);
            }
            data.Parameters[parameter] = value;
        }

        /// <summary>Adds an instance that sets only its Name; all else reads as the type's defaults.</summary>
        public void CreateDefaultInstance(string instance)
        {
            if (Data == null)
            {
                throw ReturnCodes.Fail(ReturnCodes.CfgInstanceNotFound, "No configuration type {0}", _name);
            }
            if (Data.Find(instance) != null)
            {
                throw ReturnCodes.Fail(ReturnCodes.CfgInstanceExists, "Instance {0} of type {1} exists", instance, _name);
            }
            CfgInstanceData data = new CfgInstanceData(instance);
            data.Parameters["Name"] = instance;
            Data.Instances.Add(data);
        }
    }

    /// <summary>One type of the configuration database.</summary>
    internal sealed class CfgTypeData
    {
        public readonly List<CfgInstanceData> Instances = new List<CfgInstanceData>();
        public readonly Dictionary<string, string> Defaults = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public CfgTypeData(string name, string template)
        {
            Name = name;
            Template = template;
        }

        public string Name { get; private set; }

        /// <summary>"family,template" for device types (whose instances are I/O units), else null.</summary>
        public string Template { get; private set; }

        public CfgInstanceData Find(string name)
        {
            return Instances.Find(i => string.Equals(i.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The instance's value, else the type's default, else "".</summary>
        public string Get(CfgInstanceData instance, string parameter)
        {
            string value;
            if (instance != null && instance.Parameters.TryGetValue(parameter, out value))
            {
                return value;
            }
            return Defaults.TryGetValue(parameter, out value) ? value : string.Empty;
        }

        /// <summary>The type's defaults overlaid with the instance's own parameters.</summary>
        public Dictionary<string, string> Merged(CfgInstanceData instance)
        {
            Dictionary<string, string> all = new Dictionary<string, string>(Defaults, StringComparer.OrdinalIgnoreCase);
            foreach (KeyValuePair<string, string> p in instance.Parameters)
            {
                all[p.Key] = p.Value;
            }
            return all;
        }
    }

    internal sealed class CfgInstanceData
    {
        public readonly Dictionary<string, string> Parameters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public CfgInstanceData(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    internal sealed class CfgData
    {
        public readonly List<CfgTypeData> Types = new List<CfgTypeData>();

        public CfgTypeData FindType(string name)
        {
            return Types.Find(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
