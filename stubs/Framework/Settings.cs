// Stand-in for the pendant's settings files (DRAVEVIO.Robotics.Tps.Settings TpsFPSystemSettings,
// TpsFPConfigurationsXML, ITpsFPConfigXML).
// System settings: an XML file, by default SystemSettings.xml beside the executable, or the file
// named by the environment variable TPS_SYSTEM_SETTINGS:
//   <SystemSettings><Section name="IO Filter"><Property name="IOFilterValue" value="100" /></Section></SystemSettings>
// An instance reads the file when constructed; StoreSettings writes its changes into the file as
// it is then, so instances holding older copies do not undo each other's changes.
// Configurations: an XML file, by default Configurations.xml beside the executable, or the file
// named by TPS_CONFIGURATIONS: a <Configurations> root holding one element per configuration,
// written indented. A missing file of either kind reads as empty and is created when written.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace DRAVEVIO.Robotics.Tps.Settings
{
    /// <summary>Implemented by whoever owns configurations in the configurations file.</summary>
    public interface ITpsFPConfigXML
    {
        /// <summary>Reads the entity config; r stands on the configuration's start element.</summary>
        object ReadConfiguration(XmlTextReader r, string config);

        /// <summary>Writes the content of a configuration element.</summary>
        void WriteConfigurations(XmlTextWriter w);
    }

    public class TpsFPSystemSettings
    {
        private const string Root = "SystemSettings";
        private const string SectionElement = "Section";
        private const string PropertyElement = "Property";

        private readonly string _path;
        private Dictionary<string, Dictionary<string, string>> _sections;
        private readonly List<string[]> _changes = new List<string[]>();

        /// <summary>Reads the system settings file. The argument is not used: there is one file.</summary>
        public TpsFPSystemSettings(string name)
        {
            _path = PathOf("TPS_SYSTEM_SETTINGS", "SystemSettings.xml");
            _sections = Read(_path);
        }

        /// <summary>The value of key in section, or null when there is none.</summary>
        public string GetProperty(string section, string key)
        {
            Dictionary<string, string> keys;
            string value;
            if (_sections.TryGetValue(section, out keys) && keys.TryGetValue(key, out value))
            {
                return value;
            }
            return null;
        }

        /// <summary>Sets a value in this instance; StoreSettings writes it.</summary>
        public void SetProperty(string section, string key, string value)
        {
            Apply(_sections, section, key, value);
            _changes.Add(new[] { section, key, value });
        }

        /// <summary>Writes this instance's changes into the settings file.</summary>
        public void StoreSettings()
        {
            Dictionary<string, Dictionary<string, string>> sections = Read(_path);
            foreach (string[] change in _changes)
            {
                Apply(sections, change[0], change[1], change[2]);
            }
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement(Root);
            doc.AppendChild(root);
            foreach (KeyValuePair<string, Dictionary<string, string>> section in sections)
            {
                XmlElement sectionElement = doc.CreateElement(SectionElement);
                sectionElement.SetAttribute("name", section.Key);
                root.AppendChild(sectionElement);
                foreach (KeyValuePair<string, string> property in section.Value)
                {
                    XmlElement propertyElement = doc.CreateElement(PropertyElement);
                    propertyElement.SetAttribute("name", property.Key);
                    propertyElement.SetAttribute("value", property.Value ?? string.Empty);
                    sectionElement.AppendChild(propertyElement);
                }
            }
            Save(doc, _path);
            _sections = sections;
            _changes.Clear();
        }

        private static void Apply(Dictionary<string, Dictionary<string, string>> sections, string section, string key, string value)
        {
            Dictionary<string, string> keys;
            if (!sections.TryGetValue(section, out keys))
            {
                keys = new Dictionary<string, string>();
                sections.Add(section, keys);
            }
            keys[key] = value;
        }

        private static Dictionary<string, Dictionary<string, string>> Read(string path)
        {
            Dictionary<string, Dictionary<string, string>> sections = new Dictionary<string, Dictionary<string, string>>();
            if (!File.Exists(path))
            {
                return sections;
            }
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            foreach (XmlElement section in doc.DocumentElement.GetElementsByTagName(SectionElement))
            {
                foreach (XmlElement property in section.GetElementsByTagName(PropertyElement))
                {
                    Apply(sections, section.GetAttribute("name"), property.GetAttribute("name"), property.GetAttribute("value"));
                }
            }
            return sections;
        }

        internal static string PathOf(string variable, string fileName)
        {
            string path = Environment.GetEnvironmentVariable(variable);
            return string.IsNullOrEmpty(path) ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName) : path;
        }

        /// <summary>Writes doc indented, creating the folder if needed.</summary>
        internal static void Save(XmlDocument doc, string path)
        {
            string folder = Path.GetDirectoryName(Path.GetFullPath(path));
            Directory.CreateDirectory(folder);
            using (XmlTextWriter w = new XmlTextWriter(path, new UTF8Encoding(false)))
            {
                w.Formatting = Formatting.Indented;
                doc.Save(w);
            }
        }
    }

    public class TpsFPConfigurationsXML : IDisposable
    {
        private const string Root = "Configurations";

        private readonly ITpsFPConfigXML _owner;
        private readonly string _url;

        public TpsFPConfigurationsXML(ITpsFPConfigXML owner)
        {
            _owner = owner;
            _url = TpsFPSystemSettings.PathOf("TPS_CONFIGURATIONS", "Configurations.xml");
        }

        /// <summary>The path of the configurations file.</summary>
        public string Url
        {
            get { return _url; }
        }

        /// <summary>
        /// Null when the file has no element name; otherwise what the owner's ReadConfiguration
        /// returns for entity, given a reader that stands on that element's start tag.
        /// </summary>
        public object GetConfiguration(string name, string entity)
        {
            if (!File.Exists(_url))
            {
                return null;
            }
            using (FileStream file = File.OpenRead(_url))
            using (XmlTextReader r = new XmlTextReader(file))
            {
                while (r.Read())
                {
                    if (r.NodeType == XmlNodeType.Element && r.Depth == 1 && r.Name == name)
                    {
                        return _owner.ReadConfiguration(r, entity);
                    }
                }
            }
            return null;
        }

        /// <summary>Writes the element name around what the owner writes, replacing any earlier one.</summary>
        public void WriteConfiguration(string name)
        {
            StringWriter text = new StringWriter();
            using (XmlTextWriter w = new XmlTextWriter(text))
            {
                w.WriteStartElement(name);
                _owner.WriteConfigurations(w);
                w.WriteEndElement();
            }
            XmlDocument written = new XmlDocument();
            written.LoadXml(text.ToString());

            XmlDocument doc = new XmlDocument();
            if (File.Exists(_url))
            {
                doc.Load(_url);
            }
            else
            {
                doc.AppendChild(doc.CreateElement(Root));
            }
            foreach (XmlNode old in new List<XmlNode>(ElementsNamed(doc.DocumentElement, name)))
            {
                doc.DocumentElement.RemoveChild(old);
            }
            doc.DocumentElement.AppendChild(doc.ImportNode(written.DocumentElement, true));
            TpsFPSystemSettings.Save(doc, _url);
        }

        public void Dispose()
        {
        }

        private static IEnumerable<XmlNode> ElementsNamed(XmlElement parent, string name)
        {
            foreach (XmlNode child in parent.ChildNodes)
            {
                if (child.NodeType == XmlNodeType.Element && child.Name == name)
                {
                    yield return child;
                }
            }
        }
    }
}
