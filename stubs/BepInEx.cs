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
        /// <summary>
        /// The arguments are dropped here, unlike BepInEx, where the attribute keeps them as
        /// DependencyGUID and Flags; this enum also lacks SoftDependency.
        /// </summary>
        public BepInDependency(string guid, DependencyFlags flags) { }
    }
    public class PluginInfo { public BepInPlugin Metadata; public string Location; }
    // Stand-in: where plugins' config files go; the loader sets it.
    public static class Paths { public static string ConfigPath; }
    public class BaseUnityPlugin : UnityEngine.MonoBehaviour
    {
        ConfigFile config;
        ManualLogSource logger;
        // Stand-in: the loader sets Info before Awake runs.
        public PluginInfo Info { get; set; }
        public ConfigFile Config => config ??= new ConfigFile(Path.Combine(Paths.ConfigPath, Info.Metadata.GUID + ".cfg"), true);
        public ManualLogSource Logger => logger ??= new ManualLogSource(Info.Metadata.Name);
    }
}
namespace BepInEx.Logging
{
    public class ManualLogSource(string name)
    {
        /// <summary>
        /// Writes straight to the console here, while BepInEx's ManualLogSource passes entries to
        /// its registered log listeners.
        /// </summary>
        public void LogWarning(object data) => Console.WriteLine($"[Warning:{name}] {data}");
        public void LogError(object data) => Console.WriteLine($"[Error:{name}] {data}");
    }
}
namespace BepInEx.Configuration
{
    public class ConfigEntry<T> { public T Value { get; internal set; } }
    // Saved as "[Section]" lines, each followed by its entries: "# description", then "key = value".
    public class ConfigFile
    {
        readonly string path;
        readonly Dictionary<(string, string), string> read = new();
        readonly List<(string section, string key, string description, object value)> entries = new();
        public ConfigFile(string configPath, bool saveOnInit)
        {
            path = configPath;
            string section = "";
            if (File.Exists(configPath))
                foreach (var line in File.ReadAllLines(configPath).Select(l => l.Trim()).Where(l => !l.StartsWith("#")))
                    if (line.StartsWith("[")) section = line.Trim('[', ']');
                    else if (line.Contains('=')) read[(section, line.Split('=')[0].Trim())] = line.Substring(line.IndexOf('=') + 1).Trim();
        }
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            var entry = new ConfigEntry<T> { Value = defaultValue };
            if (read.TryGetValue((section, key), out var text))
                try { entry.Value = (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(text); } catch (Exception) { }
            entries.Add((section, key, description, entry.Value));
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllLines(path, entries.GroupBy(e => e.section).SelectMany(g => new[] { $"[{g.Key}]" }
                .Concat(g.SelectMany(e => new[] { "# " + e.description.Replace('\n', ' '), $"{e.key} = {TypeDescriptor.GetConverter(e.value).ConvertToInvariantString(e.value)}" }))));
            return entry;
        }
    }
}
