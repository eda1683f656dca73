/*
 * Stand-in for the BepInEx 5 config file: a .cfg of [Section] headers and "Key = Value" lines.
 * Bind returns the stored value when the file has one, else the default, and saves every bound
 * entry with its description.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace BepInEx.Configuration
{
    public abstract class ConfigEntryBase
    {
        internal string Section;
        internal string Key;
        internal string Description;

        internal abstract object BoxedValue { get; }
    }

    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        public T Value { get; set; }

        internal override object BoxedValue { get { return Value; } }
    }

    public class ConfigFile
    {
        private readonly string path;
        private readonly Dictionary<string, string> stored = new Dictionary<string, string>();
        private readonly List<ConfigEntryBase> entries = new List<ConfigEntryBase>();

        public ConfigFile(string configPath, bool saveOnInit)
        {
            path = configPath;
            if (File.Exists(path)) Read();
            else if (saveOnInit) Save();
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            var entry = new ConfigEntry<T> { Section = section, Key = key, Description = description, Value = defaultValue };
            string raw;
            if (stored.TryGetValue(section + "\n" + key, out raw))
            {
                try { entry.Value = (T)Convert.ChangeType(raw, typeof(T), CultureInfo.InvariantCulture); }
                catch (FormatException) { }
            }
            entries.Add(entry);
            Save();
            return entry;
        }

        private void Read()
        {
            var section = "";
            foreach (var line in File.ReadAllLines(path))
            {
                var text = line.Trim();
                if (text.Length == 0 || text.StartsWith("#")) continue;
                if (text.StartsWith("[") && text.EndsWith("]")) { section = text.Substring(1, text.Length - 2); continue; }
                var eq = text.IndexOf('=');
                if (eq > 0) stored[section + "\n" + text.Substring(0, eq).Trim()] = text.Substring(eq + 1).Trim();
            }
        }

        public void Save()
        {
            var text = new StringBuilder();
            string section = null;
            foreach (var entry in entries)
            {
                if (entry.Section != section)
                {
                    section = entry.Section;
                    text.Append("[").Append(section).Append("]\n\n");
                }
                var value = Convert.ToString(entry.BoxedValue, CultureInfo.InvariantCulture);
                if (entry.BoxedValue is bool) value = value.ToLowerInvariant();
                text.Append("## ").Append(entry.Description).Append("\n")
                    .Append(entry.Key).Append(" = ").Append(value).Append("\n\n");
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text.ToString());
        }
    }
}
