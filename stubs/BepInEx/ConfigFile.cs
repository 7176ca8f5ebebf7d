// Stand-in for the BepInEx mod loader's configuration (BepInEx.Configuration): a config file of
// "[Section]" and "Key = Value" lines with each description as a comment, its bound entries,
// and the acceptable range of a value.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace BepInEx.Configuration
{
    public class ConfigFile
    {
        private readonly Dictionary<(string, string), string> _fileValues = new Dictionary<(string, string), string>();
        private readonly List<ConfigEntryBase> _entries = new List<ConfigEntryBase>();

        public ConfigFile(string configPath)
        {
            ConfigFilePath = configPath;
            if (!File.Exists(configPath))
            {
                return;
            }
            string section = string.Empty;
            foreach (string raw in File.ReadAllLines(configPath))
            {
                string line = raw.Trim();
                int equals = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2);
                }
                else if (!line.StartsWith("#") && equals > 0)
                {
                    _fileValues[(section, line.Substring(0, equals).Trim())] = line.Substring(equals + 1).Trim();
                }
            }
        }

        public string ConfigFilePath { get; }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            return Bind(section, key, defaultValue, new ConfigDescription(description));
        }

        /// <summary>
        /// Returns the entry already bound to the section and key, else a new one valued from the
        /// file where it holds the key, else the default. The file is then written.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription)
        {
            ConfigEntryBase existing = _entries.FirstOrDefault(e => e.Section == section && e.Key == key);
            if (existing != null)
            {
                return (ConfigEntry<T>)existing;
            }
            ConfigEntry<T> entry = new ConfigEntry<T>(section, key, defaultValue, configDescription);
            if (_fileValues.TryGetValue((section, key), out string text))
            {
                entry.SetSerializedValue(text);
            }
            _entries.Add(entry);
            Save();
            return entry;
        }

        /// <summary>
        /// Writes only each bound entry's description and value. BepInEx's Save also writes type,
        /// default and range comment lines and keeps file values no entry was bound to, which this
        /// stub drops.
        /// </summary>
        public void Save()
        {
            List<string> lines = new List<string>();
            foreach (IGrouping<string, ConfigEntryBase> section in _entries.GroupBy(e => e.Section))
            {
                lines.Add($"[{section.Key}]");
                lines.Add(string.Empty);
                foreach (ConfigEntryBase entry in section)
                {
                    lines.Add($"## {entry.Description.Description}");
                    lines.Add($"{entry.Key} = {entry.GetSerializedValue()}");
                    lines.Add(string.Empty);
                }
            }
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigFilePath));
            File.WriteAllLines(ConfigFilePath, lines);
        }
    }

    public abstract class ConfigEntryBase
    {
        protected ConfigEntryBase(string section, string key, ConfigDescription description)
        {
            Section = section;
            Key = key;
            Description = description ?? new ConfigDescription(string.Empty);
        }

        public string Section { get; }
        public string Key { get; }
        public ConfigDescription Description { get; }

        /// <summary>
        /// The value as the file holds it: enums by name, numbers and bools in the invariant
        /// culture.
        /// </summary>
        public abstract string GetSerializedValue();

        public abstract void SetSerializedValue(string value);
    }

    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        private T _value;

        internal ConfigEntry(string section, string key, T defaultValue, ConfigDescription description)
            : base(section, key, description)
        {
            Value = defaultValue;
        }

        public event EventHandler SettingChanged;

        /// <summary>
        /// Clamped to the acceptable range; SettingChanged is raised only when the value changes.
        /// </summary>
        public T Value
        {
            get { return _value; }
            // Setting a value here never writes the file. In BepInEx a changed value also saves
            // the config file when SaveOnConfigSet is on, as it is by default.
            set
            {
                if (Description.AcceptableValues != null)
                {
                    value = (T)Description.AcceptableValues.Clamp(value);
                }
                if (EqualityComparer<T>.Default.Equals(_value, value))
                {
                    return;
                }
                _value = value;
                SettingChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public override string GetSerializedValue()
        {
            return Convert.ToString(_value, CultureInfo.InvariantCulture);
        }

        public override void SetSerializedValue(string value)
        {
            Value = typeof(T).IsEnum
                ? (T)Enum.Parse(typeof(T), value)
                : (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }
    }

    public class ConfigDescription
    {
        public ConfigDescription(string description, AcceptableValueBase acceptableValues = null)
        {
            Description = description;
            AcceptableValues = acceptableValues;
        }

        public string Description { get; }
        public AcceptableValueBase AcceptableValues { get; }
    }

    public abstract class AcceptableValueBase
    {
        public abstract object Clamp(object value);
    }

    public class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable
    {
        /// <summary>
        /// Has no check that the minimum is not above the maximum, whereas BepInEx throws an
        /// ArgumentException in that case.
        /// </summary>
        public AcceptableValueRange(T minValue, T maxValue)
        {
            MinValue = minValue;
            MaxValue = maxValue;
        }

        public T MinValue { get; }
        public T MaxValue { get; }

        public override object Clamp(object value)
        {
            if (MinValue.CompareTo(value) > 0)
            {
                return MinValue;
            }
            if (MaxValue.CompareTo(value) < 0)
            {
                return MaxValue;
            }
            return value;
        }
    }
}
