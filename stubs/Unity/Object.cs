// Plain stand-in for the host (game/engine/loader/modding library), written for this project.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
namespace UnityEngine;
[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public class RequireComponent : Attribute { public Type type; public RequireComponent(Type t) => type = t; }
public class Object
{
    string _name = "";
    internal bool destroyed;
    public virtual string name { get => _name; set => _name = value; }
    public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
    public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (!a && !b);
    public static bool operator !=(Object a, Object b) => !(a == b);
    public override bool Equals(object o) => o is Object x ? this == x : o == null && destroyed;
    public override int GetHashCode() => base.GetHashCode();
    public override string ToString() => name;
    public static void Destroy(Object o, float t = 0f) { if (o) World.pending.Add((o, Time.time + t)); }
    public static void DestroyImmediate(Object o) { if (o) World.Kill(o); }
    public static T Instantiate<T>(T original) where T : Object => (T)Clone.Copy(original, null);
    public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone.Copy(original, parent);
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        => (T)Clone.Copy(original, null, t => { t.position = position; t.rotation = rotation; });
}
public class ScriptableObject : Object
{
    public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
    public static ScriptableObject CreateInstance(Type t) { var so = (ScriptableObject)Activator.CreateInstance(t, true); World.Send(so, "Awake"); return so; }
}
public class Component : Object
{
    internal GameObject go;
    internal bool awoken, started, live;
    public GameObject gameObject => go;
    public Transform transform => go.tf;
    public override string name { get => go.name; set => go.name = value; }
    public T GetComponent<T>() => go.GetComponent<T>();
    public T[] GetComponents<T>() => go.GetComponents<T>();
    public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
}
public class Behaviour : Component
{
    [SerializeField] internal bool _enabled = true;
    public bool enabled { get => _enabled; set { if (_enabled != value) { _enabled = value; World.Refresh(this); } } }
}
public class MonoBehaviour : Behaviour
{
    public Coroutine StartCoroutine(IEnumerator routine)
    {
        var co = new Coroutine { owner = this };
        co.stack.Push(routine); World.coroutines.Add(co); World.Advance(co);
        return co;
    }
}
public class WaitForSeconds { internal float seconds; public WaitForSeconds(float seconds) => this.seconds = seconds; }
public class Coroutine { internal MonoBehaviour owner; internal Stack<IEnumerator> stack = new(); internal float until; internal bool done; }
public enum PrimitiveType { Sphere, Capsule, Cube }
public class GameObject : Object
{
    internal List<Component> comps = new();
    internal Transform tf;
    bool _active = true, _prefab;
    internal bool inWorld;
    public int layer;
    public GameObject(string name = "New Game Object", params Type[] components) : this(name, components.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform), true)
        { foreach (var t in components) AddComponent(t); }
    internal GameObject(string name, Type transformType, bool register)
    {
        (this.name, tf) = (name, (Transform)Attach((Component)Activator.CreateInstance(transformType, true)));
        if (register) World.Add(this);
    }
    public Transform transform => tf;
    public bool activeSelf => _active;
    public bool activeInHierarchy => _active && !destroyed && (tf.parent ? tf.parent.gameObject.activeInHierarchy : !_prefab && inWorld);
    // Stand-in: a prefab root and its children get no messages and outlive World.Reset.
    public bool isPrefab { get => tf.root.gameObject._prefab; set { tf.root.gameObject._prefab = value; World.Refresh(tf.root.gameObject); } }
    public void SetActive(bool value) { if (_active != value) { _active = value; World.Refresh(this); } }
    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
    public Component AddComponent(Type t)
    {
        foreach (RequireComponent r in t.GetCustomAttributes(typeof(RequireComponent), true))
            if (!GetComponent(r.type)) AddComponent(r.type);
        if (typeof(Transform).IsAssignableFrom(t)) return t.IsInstanceOfType(tf) ? tf : tf = tf.Retype(t);
        var c = Attach((Component)Activator.CreateInstance(t, true));
        World.Refresh(c); return c;
    }
    internal Component Attach(Component c) { c.go = this; comps.Add(c); return c; }
    public T GetComponent<T>() => GetComponents<T>().FirstOrDefault();
    public Component GetComponent(Type t) => comps.FirstOrDefault(c => c && t.IsInstanceOfType(c));
    public T[] GetComponents<T>() => comps.Where(c => c).OfType<T>().ToArray();
    public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
    public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        => !includeInactive && !_active ? new T[0] : GetComponents<T>().Concat(tf.children.SelectMany(c => c.go.GetComponentsInChildren<T>(includeInactive))).ToArray();
    public static GameObject CreatePrimitive(PrimitiveType type)
        => new GameObject(type.ToString(), typeof(MeshRenderer), type == PrimitiveType.Sphere ? typeof(SphereCollider) : type == PrimitiveType.Capsule ? typeof(CapsuleCollider) : typeof(BoxCollider));
}
public class Transform : Component
{
    [SerializeField] internal Vector3 lp;
    [SerializeField] internal Quaternion lr = Quaternion.identity;
    [SerializeField] internal Vector3 ls = Vector3.one;
    Transform _parent;
    internal List<Transform> children = new();
    public Transform parent { get => _parent; set => SetParent(value, true); }
    public Transform root => _parent ? _parent.root : this;
    public Vector3 localPosition { get => lp; set => lp = value; }
    public Quaternion localRotation { get => lr; set => lr = value; }
    public Vector3 localScale { get => ls; set => ls = value; }
    public Vector3 position { get => _parent ? _parent.TransformPoint(lp) : lp; set => lp = _parent ? _parent.InverseTransformPoint(value) : value; }
    public Quaternion rotation { get => _parent ? _parent.rotation * lr : lr; set => lr = _parent ? Quaternion.Inverse(_parent.rotation) * value : value; }
    public Vector3 lossyScale => _parent ? Vector3.Scale(_parent.lossyScale, ls) : ls;
    public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
    public Vector3 TransformPoint(Vector3 p) { var v = lp + lr * Vector3.Scale(ls, p); return _parent ? _parent.TransformPoint(v) : v; }
    public Vector3 InverseTransformPoint(Vector3 p) => Vector3.Scale(Quaternion.Inverse(lr) * ((_parent ? _parent.InverseTransformPoint(p) : p) - lp), Inv(ls));
    static Vector3 Inv(Vector3 s) => new(1 / s.x, 1 / s.y, 1 / s.z);
    public void SetParent(Transform p, bool worldPositionStays = true)
    {
        Vector3 wp = position, sc = lossyScale; Quaternion wr = rotation;
        _parent?.children.Remove(this); _parent = p; p?.children.Add(this);
        if (worldPositionStays) { position = wp; rotation = wr; ls = p ? Vector3.Scale(sc, Inv(p.lossyScale)) : sc; }
        World.Refresh(go);
    }
    internal Transform Retype(Type t)
    {
        var n = (Transform)Activator.CreateInstance(t, true);
        (n.go, n.lp, n.lr, n.ls, n._parent, n.children) = (go, lp, lr, ls, _parent, children);
        foreach (var c in children) c._parent = n;
        if (_parent) _parent.children[_parent.children.IndexOf(this)] = n;
        go.comps[go.comps.IndexOf(this)] = n;
        destroyed = true; return n;
    }
}
public class RectTransform : Transform { public Vector2 anchorMin, anchorMax, sizeDelta, offsetMin, offsetMax; }
public enum RenderMode { ScreenSpaceOverlay, WorldSpace }
[RequireComponent(typeof(RectTransform))]
public class Canvas : Behaviour { public RenderMode renderMode; public int sortingOrder; }
public static class Time { public static float time, fixedTime, deltaTime, fixedDeltaTime = 0.02f; public static int frameCount; }
// Stand-in for the engine's player loop.
public static class World
{
    internal static List<GameObject> all = new();
    internal static List<Coroutine> coroutines = new();
    internal static List<(Object o, float at)> pending = new();
    static readonly Dictionary<(Type, string), MethodInfo> methods = new();
    static double clock;
    // Exceptions thrown by messages and coroutines: logged and kept here, as the engine goes on.
    public static List<Exception> errors = new();
    public static IEnumerable<GameObject> Objects => all.Where(g => !g.destroyed && !g.isPrefab).ToList();
    internal static void Add(GameObject g) { g.inWorld = true; all.Add(g); }
    // A copy of original that is a prefab (no messages), as the modding library's clone.
    public static GameObject ClonePrefab(GameObject original, string name) { var g = (GameObject)Clone.Copy(original, null, t => t.go.isPrefab = true); g.name = name; return g; }
    public static void Step(float seconds) { for (int i = Math.Max(1, (int)Math.Round(seconds / Time.fixedDeltaTime)); i > 0; i--) Tick(); }
    static void Tick()
    {
        clock += Time.fixedDeltaTime;
        Time.fixedTime = Time.time = (float)clock; Time.deltaTime = Time.fixedDeltaTime; Time.frameCount++;
        var gos = all.ToArray();
        foreach (var c in Live(gos)) if (!c.started) { c.started = true; if (Send(c, "Start") is IEnumerator e) ((MonoBehaviour)c).StartCoroutine(e); }
        foreach (var m in new[] { "FixedUpdate", "Update", "LateUpdate" })
            foreach (var c in Live(gos)) if (c.started && c.live) Send(c, m);
        foreach (var co in coroutines.ToArray())
            if (!co.owner || !co.owner.go.activeInHierarchy) co.done = true;
            else if (!co.done && Time.time >= co.until - 1e-4f && !(co.stack.Peek().Current is Coroutine w && !w.done)) Advance(co);
        coroutines.RemoveAll(co => co.done);
        foreach (var p in pending.ToArray()) if (p.at <= Time.time + 1e-4f) { pending.Remove(p); if (p.o) Kill(p.o); }
        all.RemoveAll(g => g.destroyed);
    }
    static IEnumerable<Component> Live(GameObject[] gos) => gos.Where(g => g.activeInHierarchy).SelectMany(g => g.comps.ToArray()).Where(c => c.live);
    public static void Reset()
    {
        foreach (var g in Objects) if (!g.tf.parent) Kill(g);
        all.RemoveAll(g => g.destroyed);
        coroutines.Clear(); pending.Clear(); errors.Clear(); Input.held.Clear(); AkSoundEngine.posted.Clear();
        clock = 0; Time.time = Time.fixedTime = Time.deltaTime = 0f; Time.frameCount = 0;
    }
    internal static void Kill(Object o)
    {
        if (o is GameObject g)
        {
            if (g.destroyed) return;
            foreach (var ch in g.tf.children.ToArray()) Kill(ch.go);
            foreach (var c in g.comps.ToArray()) if (c != g.tf) Kill(c);
            g.destroyed = g.tf.destroyed = true;
            g.tf.parent?.children.Remove(g.tf);
            return;
        }
        if (o is Transform t) { Kill(t.go); return; }
        if (o is Component c2)
        {
            if (c2.live) { c2.live = false; Send(c2, "OnDisable"); }
            if (c2.awoken) Send(c2, "OnDestroy");
            c2.go.comps.Remove(c2);
        }
        o.destroyed = true;
    }
    internal static void Refresh(GameObject g)
    {
        foreach (var c in g.comps.ToArray()) Refresh(c);
        foreach (var ch in g.tf.children.ToArray()) Refresh(ch.go);
    }
    // Awake once the object is active in the scene, then OnEnable/OnDisable as that and enabled change.
    internal static void Refresh(Component c)
    {
        if (c.destroyed) return;
        if (c.go.activeInHierarchy && !c.awoken) { c.awoken = true; Send(c, "Awake"); }
        bool want = c is Behaviour b && b.enabled && c.go.activeInHierarchy && !c.destroyed;
        if (want != c.live) { c.live = want; Send(c, want ? "OnEnable" : "OnDisable"); }
    }
    // Calls a message method of any access, as the engine does.
    internal static object Send(object target, string name)
    {
        var type = target.GetType();
        if (!methods.TryGetValue((type, name), out var m))
        {
            for (var t = type; m == null && t != null; t = t.BaseType)
                m = t.GetMethod(name, Clone.All | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            methods[(type, name)] = m;
        }
        try { return m?.Invoke(target, null); }
        catch (TargetInvocationException e) { Error(e.InnerException); return null; }
    }
    static void Error(Exception e) { errors.Add(e); Console.WriteLine("[Error] " + e); }
    // Runs a coroutine to its next yield: null waits a step, WaitForSeconds its time (at least a step), a Coroutine its end; an IEnumerator runs nested.
    internal static void Advance(Coroutine co)
    {
        while (!co.done)
        {
            if (co.stack.Count == 0) { co.done = true; return; }
            var top = co.stack.Peek();
            try { if (!top.MoveNext()) { co.stack.Pop(); continue; } }
            catch (Exception e) { Error(e); co.done = true; return; }
            if (top.Current is IEnumerator inner) { co.stack.Push(inner); continue; }
            co.until = Time.time + Math.Max(top.Current is WaitForSeconds w ? w.seconds : 0f, 1e-3f);
            return;
        }
    }
}
// Instantiate: a serialized deep copy, as the engine makes it.
static class Clone
{
    internal const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    static readonly Dictionary<Type, FieldInfo[]> fields = new();
    internal static Object Copy(Object original, Transform parent, Action<Transform> place = null)
    {
        var map = new Dictionary<object, object>();
        if (!(original is GameObject || original is Component))
        {
            var o = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, o, map); o.name = original.name + "(Clone)"; return o;
        }
        var src = original as GameObject ?? ((Component)original).go;
        var copy = CopyTree(src, map);
        copy.name = src.name + "(Clone)";
        foreach (var kv in map) if (kv.Key is Component c) CopyFields(c, kv.Value, map);
        if (parent) copy.tf.SetParent(parent, false);
        place?.Invoke(copy.tf);
        foreach (var v in map.Values) if (v is GameObject g) World.Add(g);
        World.Refresh(copy);
        return (Object)map[original];
    }
    static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
    {
        var g = new GameObject(src.name, src.tf.GetType(), false) { layer = src.layer };
        g.SetActive(src.activeSelf); map[src] = g; map[src.tf] = g.tf;
        foreach (var c in src.comps) if (c != src.tf) map[c] = g.Attach((Component)Activator.CreateInstance(c.GetType(), true));
        foreach (var ch in src.tf.children) CopyTree(ch.go, map).tf.SetParent(g.tf, false);
        return g;
    }
    // Public and [SerializeField] fields of serializable types; the rest starts fresh.
    static FieldInfo[] Fields(Type type)
    {
        if (fields.TryGetValue(type, out var f)) return f;
        var list = new List<FieldInfo>();
        for (var t = type; t != null && t != typeof(Object) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            list.AddRange(t.GetFields(All | BindingFlags.DeclaredOnly)
                .Where(fi => (fi.IsPublic || fi.IsDefined(typeof(SerializeField))) && !fi.IsNotSerialized && !fi.IsInitOnly && Serialized(fi.FieldType)));
        return fields[type] = list.ToArray();
    }
    static bool Serialized(Type t) => t.IsArray ? Serialized(t.GetElementType())
        : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? Serialized(t.GetGenericArguments()[0])
        : t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(Type).IsAssignableFrom(t)
            || t.IsClass && t != typeof(object) && t.IsSerializable && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t);
    static void CopyFields(object from, object to, Dictionary<object, object> map) { foreach (var f in Fields(from.GetType())) f.SetValue(to, Value(f.GetValue(from), map)); }
    // References into the copied hierarchy go to the copy; other engine objects are shared.
    static object Value(object v, Dictionary<object, object> map)
    {
        var t = v?.GetType();
        if (v == null || v is string || v is Type || t.IsPrimitive || t.IsEnum) return v;
        if (v is Object o) return map.TryGetValue(o, out var c) ? c : o;
        if (v is Array a)
        {
            var na = Array.CreateInstance(t.GetElementType(), a.Length);
            for (int i = 0; i < a.Length; i++) na.SetValue(Value(a.GetValue(i), map), i);
            return na;
        }
        if (v is IList l) { var nl = (IList)Activator.CreateInstance(t); foreach (var e in l) nl.Add(Value(e, map)); return nl; }
        var n = t.IsValueType ? v : t.GetConstructor(All, null, Type.EmptyTypes, null) != null
            ? Activator.CreateInstance(t, true) : FormatterServices.GetUninitializedObject(t);
        CopyFields(v, n, map); return n;
    }
}
