// Plain stand-in for the host (game/engine/loader/modding library), written for this project.
// A bundle is a text file, one entry a line ('#' starts a comment, words split on spaces):
//   texture <name>              a blank Texture2D and a Sprite of it, both named <name>
//   material <name> [shader]    a blank Material (shader by Shader.Find, default "Standard")
//   text <name> <file>          a TextAsset holding <file>, a file beside the bundle
//   prefab <name>               a GameObject asset (a prefab); the lines up to the next prefab describe it:
//   child <name> [parent=<child>] [pos=x,y,z] [rot=x,y,z] [scale=x,y,z]   a child object, local values (default parent: the root)
//   component <object> <Type> [field=value ...]   a component on a child ('.' is the root). Type: a full name, or a short one
//       tried as UnityEngine.<Type>, then RoR2.<Type> (SkinnedMeshRenderer, MeshRenderer, BoxCollider, HurtBox, ...). value: a number,
//       true/false, an enum member, x,y,z, r,g,b,a, a word, for an engine-object field a child's name ('.' the root) or an asset's, a;b;c for an array
//   locator [object]            a RoR2.ChildLocator (default on the root) listing every child of the prefab by name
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
    Material() { }
    public Material(Shader shader) => this.shader = shader;
    public Material(Material source) { name = source.name; shader = source.shader; props = new(source.props); }
    public bool HasProperty(string p) => props.ContainsKey(p);
    public void SetColor(string p, Color c) => props[p] = c;
}
public class Texture : Object { }
public class Texture2D : Texture { }
public class Sprite : Object { }
public class TextAsset : Object { public string text { get; } public TextAsset(string text = "") => this.text = text; }
public class AssetBundle : Object
{
    readonly List<Object> assets = new();
    public static AssetBundle LoadFromFile(string path)
    {
        if (!File.Exists(path)) return null;
        var b = new AssetBundle { name = Path.GetFileName(path) };
        b.Read(File.ReadAllLines(path), Path.GetDirectoryName(Path.GetFullPath(path))); return b;
    }
    static bool Named(Object a, string n) => string.Equals(a.name, Path.GetFileNameWithoutExtension(n), StringComparison.OrdinalIgnoreCase);
    public T LoadAsset<T>(string name) where T : Object => (T)LoadAsset(name, typeof(T));
    Object LoadAsset(string name, Type type) => assets.FirstOrDefault(a => Named(a, name) && type.IsInstanceOfType(a));
    public bool Contains(string name) => assets.Any(a => Named(a, name));
    void Read(string[] lines, string dir)
    {
        GameObject root = null;
        var late = new List<Action>();
        foreach (var line in lines)
        {
            var w = line.Split('#')[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) continue;
            var kv = w.Where(x => x.Contains('=')).ToDictionary(x => x.Split('=')[0], x => x.Substring(x.IndexOf('=') + 1));
            var r = root;
            Vector3 V(string k, Vector3 d) => kv.TryGetValue(k, out var v) ? (Vector3)Parse(v, typeof(Vector3), r) : d;
            switch (w[0])
            {
                case "texture": assets.Add(new Texture2D { name = w[1] }); assets.Add(new Sprite { name = w[1] }); break;
                case "material": assets.Add(new Material(Shader.Find(w.Length > 2 ? w[2] : "Standard")) { name = w[1] }); break;
                case "text": assets.Add(new TextAsset(File.ReadAllText(Path.Combine(dir, w[2]))) { name = w[1] }); break;
                case "prefab": assets.Add(root = new GameObject(w[1], typeof(Transform), false) { isPrefab = true }); break;
                case "child":
                    var t = new GameObject(w[1], typeof(Transform), false).tf;
                    t.SetParent(Find(r, kv.TryGetValue("parent", out var p) ? p : ".").tf, false);
                    (t.lp, t.lr, t.ls) = (V("pos", Vector3.zero), Quaternion.Euler(V("rot", Vector3.zero)), V("scale", Vector3.one));
                    break;
                case "component":
                    var c = Find(r, w[1]).AddComponent(TypeOf(w[2]));
                    foreach (var f in kv) late.Add(() => Set(c, f.Key, f.Value, r));
                    break;
                case "locator":
                    var loc = Find(r, w.Length > 1 ? w[1] : ".").AddComponent(TypeOf("RoR2.ChildLocator"));
                    late.Add(() => Set(loc, "transformPairs", string.Join(";", r.GetComponentsInChildren<Transform>(true).Skip(1).Select(x => x.name)), r));
                    break;
                default: throw new FormatException("bundle line: " + line);
            }
        }
        late.ForEach(a => a());
    }
    static GameObject Find(GameObject root, string n) => n == "." ? root : root.GetComponentsInChildren<Transform>(true).First(t => t.name == n).go;
    static Type TypeOf(string n) => (n.Contains('.') ? new[] { n } : new[] { "UnityEngine." + n, "RoR2." + n })
        .SelectMany(full => AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(full))).FirstOrDefault(t => t != null) ?? throw new FormatException("bundle type: " + n);
    void Set(Component c, string field, string value, GameObject root)
    { var f = c.GetType().GetField(field) ?? throw new FormatException("bundle field: " + field); f.SetValue(c, Parse(value, f.FieldType, root)); }
    object Parse(string v, Type t, GameObject root)
    {
        if (t.IsArray)
        {
            var parts = v.Split(';');
            var a = Array.CreateInstance(t.GetElementType(), parts.Length);
            for (int i = 0; i < parts.Length; i++) a.SetValue(Parse(parts[i], t.GetElementType(), root), i);
            return a;
        }
        var n = v.Split(',').Select(x => float.TryParse(x, NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : 0f).ToArray();
        if (t == typeof(Vector3)) return new Vector3(n[0], n[1], n[2]);
        if (t == typeof(Color)) return new Color(n[0], n[1], n[2], n.Length > 3 ? n[3] : 1f);
        if (t.IsEnum) return Enum.Parse(t, v);
        if (t == typeof(GameObject)) return Find(root, v);
        if (typeof(Component).IsAssignableFrom(t)) return Find(root, v).GetComponent(t);
        if (typeof(Object).IsAssignableFrom(t)) return LoadAsset(v, t);
        if (t.GetField("transform") is var tf && tf != null)
        {
            // A locator entry: the child's name and transform.
            var s = Activator.CreateInstance(t);
            t.GetField("name").SetValue(s, v); tf.SetValue(s, Find(root, v).tf); return s;
        }
        return Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
    }
}
