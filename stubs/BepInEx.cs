// Plain stand-in for the host (game/engine/loader/modding library), written for this project.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using BepInEx.Configuration;
using BepInEx.Logging;
namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public string GUID, Name;
        public Version Version;
        public BepInPlugin(string guid, string name, string version) => (GUID, Name, Version) = (guid, name, new Version(version));
    }
    // The loader reads the arguments.
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        public enum DependencyFlags { HardDependency = 1 }
        public BepInDependency(string guid, DependencyFlags flags = DependencyFlags.HardDependency) { }
    }
    public class PluginInfo { public BepInPlugin Metadata; public string Location; }
    // Stand-in: where plugins' config files go; the loader may change it.
    public static class Paths { public static string ConfigPath = Path.Combine(Directory.GetCurrentDirectory(), "config"); }
    public class BaseUnityPlugin : UnityEngine.MonoBehaviour
    {
        ConfigFile config;
        ManualLogSource logger;
        // Stand-in: the loader sets Info before Awake runs.
        public PluginInfo Info { get; set; }
        BepInPlugin Meta => Info?.Metadata ?? (BepInPlugin)Attribute.GetCustomAttribute(GetType(), typeof(BepInPlugin));
        public ConfigFile Config => config ??= new ConfigFile(Path.Combine(Paths.ConfigPath, (Meta?.GUID ?? GetType().Name) + ".cfg"), true);
        public ManualLogSource Logger => logger ??= new ManualLogSource(Meta?.Name ?? GetType().Name);
    }
}
namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        public string SourceName;
        public ManualLogSource(string name) => SourceName = name;
        public void LogWarning(object data) => Console.WriteLine($"[Warning:{SourceName}] {data}");
        public void LogError(object data) => Console.WriteLine($"[Error:{SourceName}] {data}");
    }
}
namespace BepInEx.Configuration
{
    public class ConfigEntryBase { internal string section, key, description; internal object boxed; }
    public class ConfigEntry<T> : ConfigEntryBase
    {
        internal ConfigFile file;
        public T Value { get => (T)boxed; set { boxed = value; file.Save(); } }
    }
    // Saved as "[Section]" lines, each followed by its "key = value" lines.
    public class ConfigFile
    {
        public string ConfigFilePath;
        readonly Dictionary<(string, string), string> read = new();
        readonly List<ConfigEntryBase> entries = new();
        public ConfigFile(string configPath, bool saveOnInit)
        {
            ConfigFilePath = configPath;
            string section = "";
            if (File.Exists(configPath))
                foreach (var line in File.ReadAllLines(configPath).Select(l => l.Trim()).Where(l => !l.StartsWith("#")))
                    if (line.StartsWith("[")) section = line.Trim('[', ']');
                    else if (line.Contains('=')) read[(section, line.Split('=')[0].Trim())] = line.Substring(line.IndexOf('=') + 1).Trim();
        }
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description = null)
        {
            if (entries.FirstOrDefault(e => e.section == section && e.key == key) is ConfigEntry<T> old) return old;
            var entry = new ConfigEntry<T> { file = this, section = section, key = key, description = description, boxed = defaultValue };
            if (read.TryGetValue((section, key), out var text))
                try { entry.boxed = (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(text); } catch (Exception) { }
            entries.Add(entry);
            Save();
            return entry;
        }
        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(ConfigFilePath)));
            File.WriteAllLines(ConfigFilePath, entries.GroupBy(e => e.section).SelectMany(g => new[] { $"[{g.Key}]" }
                .Concat(g.SelectMany(e => new[] { "# " + e.description?.Replace('\n', ' '), $"{e.key} = {TypeDescriptor.GetConverter(e.boxed).ConvertToInvariantString(e.boxed)}" }))));
        }
    }
}
