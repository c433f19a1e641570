// Stand-in for the pendant's resources and language (DRAVEVIO.Robotics.Tps.Resources.TpsResourceManager,
// DRAVEVIO.Robotics.Tps.Globalization.TpsCultureInfo). The texts come from the view's strings
// file: by default IOViewStrings.txt beside the executable, or the file named by the environment
// variable TPS_STRINGS. One line per resource, ID=text, where \n in the text is a line break;
// blank lines and lines starting with # are skipped. An unknown ID gives the ID itself.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace DRAVEVIO.Robotics.Tps.Resources
{
    public class TpsResourceManager
    {
        private readonly Dictionary<string, string> _texts = new Dictionary<string, string>();

        /// <summary>Reads the strings file; a missing file gives no texts.</summary>
        public TpsResourceManager()
        {
            string path = Environment.GetEnvironmentVariable("TPS_STRINGS");
            if (string.IsNullOrEmpty(path))
            {
                path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "IOViewStrings.txt");
            }
            if (!File.Exists(path))
            {
                return;
            }
            foreach (string line in File.ReadAllLines(path))
            {
                int split = line.IndexOf('=');
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#") || split < 0)
                {
                    continue;
                }
                _texts[line.Substring(0, split).Trim()] = line.Substring(split + 1).Replace("\\n", "\n");
            }
        }

        /// <summary>The text of the resource id, or id itself when there is none.</summary>
        public string GetString(string id)
        {
            string text;
            return id != null && _texts.TryGetValue(id, out text) ? text : id;
        }

        /// <summary>A blank 32x32 placeholder: the stand-in has no images.</summary>
        public Image GetImage(string name)
        {
            return new Bitmap(32, 32);
        }
    }
}

namespace DRAVEVIO.Robotics.Tps.Globalization
{
    public static class TpsCultureInfo
    {
        /// <summary>The pendant's language directory name; the stand-in pendant runs in English.</summary>
        public static string GetLanguage()
        {
            return "en";
        }
    }
}
