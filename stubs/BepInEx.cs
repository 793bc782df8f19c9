// Stand-in for BepInEx, the game's plugin loader: plugin base, attributes, config and logging.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    public class BepInPlugin : Attribute
    {
        public readonly string Name;

        /// <summary>
        /// The guid and version are dropped here and only the name is kept; BepInEx's attribute
        /// exposes all three.
        /// </summary>
        public BepInPlugin(string guid, string name, string version)
        {
            Name = name;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        public enum DependencyFlags
        {
            HardDependency,
        }

        public BepInDependency(string guid, DependencyFlags flags)
        {
        }
    }

    public class PluginInfo
    {
        public string Location { get; internal set; }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        public PluginInfo Info { get; }
        public ConfigFile Config { get; } = new ConfigFile();
        protected ManualLogSource Logger { get; }

        protected BaseUnityPlugin()
        {
            Info = new PluginInfo { Location = GetType().Assembly.Location };
            Logger = new ManualLogSource(GetType().GetCustomAttribute<BepInPlugin>().Name);
        }
    }
}

namespace BepInEx.Configuration
{
    public class ConfigFile : Dictionary<string, ConfigEntryBase>
    {
        /// <summary>
        /// Section and description are ignored, entries are keyed by key alone and nothing is
        /// saved; BepInEx keys entries by section and key and writes them to a config file.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            var entry = new ConfigEntry<T>(key, defaultValue);
            this[key] = entry;
            return entry;
        }
    }

    public abstract class ConfigEntryBase
    {
        public readonly string Key;

        protected ConfigEntryBase(string key)
        {
            Key = key;
        }

        public abstract void SetSerializedValue(string value);
    }

    public class ConfigEntry<T> : ConfigEntryBase
    {
        private T value;

        public event EventHandler SettingChanged;

        internal ConfigEntry(string key, T defaultValue) : base(key)
        {
            value = defaultValue;
        }

        public T Value
        {
            get => value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(this.value, value))
                {
                    return;
                }
                this.value = value;
                SettingChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public override void SetSerializedValue(string value)
        {
            Value = (T)(typeof(T).IsEnum ? Enum.Parse(typeof(T), value, true) : Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture));
        }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        private readonly string sourceName;

        public ManualLogSource(string sourceName)
        {
            this.sourceName = sourceName;
        }

        private void Log(string level, object data) => Console.WriteLine($"[{level}:{sourceName}] {data}");

        public void LogDebug(object data) => Log("Debug", data);
        public void LogError(object data) => Log("Error", data);
        public void LogFatal(object data) => Log("Fatal", data);
        public void LogInfo(object data) => Log("Info", data);
        public void LogMessage(object data) => Log("Message", data);
        public void LogWarning(object data) => Log("Warning", data);
    }
}
