// Stand-in for the mod loader's config file: Bind reads a value saved in the file, else takes the
// default; Save writes every bound entry by section with its description.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace BepInEx.Configuration
{
    public abstract class ConfigEntryBase
    {
        public string Section;
        public string Key;
        public string Description;

        public abstract object BoxedValue { get; }
    }

    public class ConfigEntry<T> : ConfigEntryBase
    {
        /// <summary>
        /// Setting Value only stores it here; BepInEx by default also writes the file when a value
        /// is set.
        /// </summary>
        public T Value { get; set; }

        public override object BoxedValue => Value;
    }

    public class ConfigFile
    {
        private readonly Dictionary<string, string> saved = new Dictionary<string, string>();

        public ConfigFile(string configPath)
        {
            ConfigFilePath = configPath;
            if (!File.Exists(configPath)) return;
            string section = "";
            foreach (string raw in File.ReadAllLines(configPath))
            {
                string line = raw.Trim();
                if (line.StartsWith("["))
                {
                    section = line.Trim('[', ']');
                }
                else if (line.Length > 0 && !line.StartsWith("#") && line.Contains('='))
                {
                    int eq = line.IndexOf('=');
                    saved[section + "." + line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
                }
            }
        }

        public string ConfigFilePath { get; }
        public List<ConfigEntryBase> Entries { get; } = new List<ConfigEntryBase>();

        /// <summary>
        /// A repeated section and key adds a second entry here; BepInEx returns the entry already
        /// bound.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            var entry = new ConfigEntry<T> { Section = section, Key = key, Description = description, Value = defaultValue };
            if (saved.TryGetValue(section + "." + key, out string text))
            {
                entry.Value = (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
            }
            Entries.Add(entry);
            return entry;
        }

        public void Save()
        {
            var text = new List<string>();
            foreach (var section in Entries.GroupBy(e => e.Section))
            {
                text.Add("[" + section.Key + "]");
                text.Add("");
                foreach (ConfigEntryBase entry in section)
                {
                    text.Add("## " + entry.Description);
                    text.Add(entry.Key + " = " + Convert.ToString(entry.BoxedValue, CultureInfo.InvariantCulture));
                    text.Add("");
                }
            }
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(ConfigFilePath)));
            File.WriteAllLines(ConfigFilePath, text);
        }
    }
}
