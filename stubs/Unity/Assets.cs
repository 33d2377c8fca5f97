// Plain stand-in for the host (game/engine/loader/modding library), written for this project.
// A bundle is a text file, one entry a line ('#' starts a comment); a line refers only to lines above it:
//   texture <name>               a blank Texture2D and a Sprite, both named <name>
//   material <name>              a blank Material
//   text <name> <file>           a TextAsset holding <file>, a file beside the bundle
//   prefab <name>                a GameObject asset (a prefab), which the lines up to the next prefab build:
//   child <name> [pos=x,y,z] [scale=x,y,z]       a child of the root, with its local values
//   component <object> <Type> [field=value ...]  a component on a child ('.': the root); Type: a full name, or short for
//       UnityEngine.<Type> or RoR2.<Type>; value: a number, true/false, x,y,z, a child's name (component field), an asset's
//       name (other engine-object field), a;b;c (array)
//   locator                      a RoR2.ChildLocator on the root listing every child by name
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
namespace UnityEngine;
public class Shader : Object
{
    static readonly Dictionary<string, Shader> found = new();
    public static Shader Find(string name) => found.TryGetValue(name, out var s) ? s : found[name] = new Shader { name = name };
}
public class Material : Object
{
    public Shader shader;
    readonly Dictionary<string, Color> props = new();
    internal Material() { }
    public Material(Material source) { name = source.name; shader = source.shader; props = new(source.props); }
    public bool HasProperty(string p) => props.ContainsKey(p);
    public void SetColor(string p, Color c) => props[p] = c;
}
public class Texture : Object { }
public class Texture2D : Texture { }
public class Sprite : Object { }
public class TextAsset : Object { public string text { get; } public TextAsset(string text) => this.text = text; }
public class AssetBundle : Object
{
    readonly List<Object> assets = new();
    public static AssetBundle LoadFromFile(string path)
    {
        var b = new AssetBundle { name = Path.GetFileName(path) };
        b.Read(File.ReadAllLines(path), Path.GetDirectoryName(Path.GetFullPath(path))); return b;
    }
    public T LoadAsset<T>(string name) where T : Object => (T)Asset(name, typeof(T));
    Object Asset(string name, Type type) => assets.FirstOrDefault(a => a.name == name && type.IsInstanceOfType(a));
    public bool Contains(string name) => assets.Any(a => a.name == name);
    void Read(string[] lines, string dir)
    {
        GameObject r = null;
        foreach (var line in lines)
        {
            var w = line.Split('#')[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) continue;
            var kv = w.Where(x => x.Contains('=')).ToDictionary(x => x.Split('=')[0], x => x.Substring(x.IndexOf('=') + 1));
            Vector3 V(string k, Vector3 d) => kv.TryGetValue(k, out var v) ? (Vector3)Parse(v, typeof(Vector3), r) : d;
            switch (w[0])
            {
                case "texture": assets.Add(new Texture2D { name = w[1] }); assets.Add(new Sprite { name = w[1] }); break;
                case "material": assets.Add(new Material { name = w[1] }); break;
                case "text": assets.Add(new TextAsset(File.ReadAllText(Path.Combine(dir, w[2]))) { name = w[1] }); break;
                case "prefab": assets.Add(r = new GameObject(w[1], typeof(Transform), false) { isPrefab = true }); break;
                case "child":
                    var t = new GameObject(w[1], typeof(Transform), false).tf;
                    t.SetParent(r.tf, false);
                    (t.lp, t.ls) = (V("pos", Vector3.zero), V("scale", Vector3.one));
                    break;
                case "component":
                    var c = Find(r, w[1]).AddComponent(TypeOf(w[2]));
                    foreach (var f in kv) { var fi = c.GetType().GetField(f.Key); fi.SetValue(c, Parse(f.Value, fi.FieldType, r)); }
                    break;
                case "locator":
                    r.AddComponent<RoR2.ChildLocator>().transformPairs = r.GetComponentsInChildren<Transform>(true).Skip(1)
                        .Select(x => new RoR2.ChildLocator.NameTransformPair { name = x.name, transform = x }).ToArray();
                    break;
                default: throw new FormatException("bundle line: " + line);
            }
        }
    }
    static GameObject Find(GameObject root, string n) => n == "." ? root : root.GetComponentsInChildren<Transform>(true).First(t => t.name == n).go;
    static Type TypeOf(string n) => new[] { n, "UnityEngine." + n, "RoR2." + n }.Select(typeof(Object).Assembly.GetType).FirstOrDefault(t => t != null)
        ?? throw new FormatException("bundle type: " + n);
    object Parse(string v, Type t, GameObject root)
    {
        if (t.IsArray)
        {
            var p = v.Split(';').Select(x => Parse(x, t.GetElementType(), root)).ToArray();
            var a = Array.CreateInstance(t.GetElementType(), p.Length); p.CopyTo(a, 0); return a;
        }
        if (t == typeof(Vector3)) { var n = v.Split(',').Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray(); return new Vector3(n[0], n[1], n[2]); }
        if (typeof(Component).IsAssignableFrom(t)) return Find(root, v).GetComponent(t);
        if (typeof(Object).IsAssignableFrom(t)) return Asset(v, t);
        return Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
    }
}
