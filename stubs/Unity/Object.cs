// Plain stand-in for the host (game/engine/loader/modding library), written for this project.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
namespace UnityEngine;
public class Object
{
    internal bool destroyed;
    public virtual string name { get; set; } = "";
    public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
    public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (!a && !b);
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static void Destroy(Object o, float t = 0f) { if (o) World.pending.Add((o, Time.time + t)); }
    public static void DestroyImmediate(Object o) { if (o) World.Kill(o); }
    // Instantiate: a GameObject's serialized deep copy, as the engine makes it.
    public static T Instantiate<T>(T original, Transform parent = null) where T : Object => (T)(Object)Clone.Copy((GameObject)(Object)original, parent);
    /// <summary>
    /// Both Instantiate overloads cast the original to GameObject, so passing a component or
    /// another asset fails the cast in this stub; Unity clones those too, and a component is copied
    /// together with its whole GameObject.
    /// </summary>
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        => (T)(Object)Clone.Copy((GameObject)(Object)original, null, t => (t.position, t.rotation) = (position, rotation));
}
public class ScriptableObject : Object
{
    /// <summary>
    /// No Awake or OnEnable is sent to the new instance here, unlike Unity, which calls them when
    /// CreateInstance makes a ScriptableObject.
    /// </summary>
    public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
}
public class Component : Object
{
    internal GameObject go;
    internal bool awoken, started;
    public GameObject gameObject => go;
    public Transform transform => go.tf;
    public override string name { get => go.name; set => go.name = value; }
    public T GetComponent<T>() => go.GetComponent<T>();
    public T[] GetComponents<T>() => go.GetComponents<T>();
    public T GetComponentInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
    public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
}
/// <summary>
/// No OnEnable or OnDisable message is ever sent in this stub, whether through enabled, SetActive,
/// AddComponent or Destroy; Unity sends them each time a behaviour becomes active and enabled or
/// stops being so.
/// </summary>
public class Behaviour : Component { public bool enabled = true; }
public class MonoBehaviour : Behaviour
{
    public Coroutine StartCoroutine(IEnumerator routine) { var co = new Coroutine { owner = this, e = routine }; World.coroutines.Add(co); World.Advance(co); return co; }
}
public class WaitForSeconds { internal float seconds; public WaitForSeconds(float seconds) => this.seconds = seconds; }
public class Coroutine { internal MonoBehaviour owner; internal IEnumerator e; internal float until; internal bool done; }
public enum PrimitiveType { Sphere }
public class GameObject : Object
{
    internal List<Component> comps = new();
    internal Transform tf;
    internal bool active = true, inWorld;
    bool _prefab;
    public int layer;
    public GameObject(string name, params Type[] components) : this(name, components.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform), true)
        { foreach (var t in components) if (t != typeof(RectTransform)) AddComponent(t); }
    internal GameObject(string name, Type transformType, bool register)
    {
        (this.name, tf) = (name, (Transform)Attach((Component)Activator.CreateInstance(transformType, true)));
        if (register) World.Add(this);
    }
    public Transform transform => tf;
    public bool activeInHierarchy => active && !destroyed && (tf.parent ? tf.parent.gameObject.activeInHierarchy : !_prefab && inWorld);
    // Stand-in: a prefab root and its children get no messages and outlive World.Reset.
    public bool isPrefab { get => tf.root.gameObject._prefab; set { tf.root.gameObject._prefab = value; World.Refresh(tf.root.gameObject); } }
    public void SetActive(bool value) { if (active != value) { active = value; World.Refresh(this); } }
    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
    public Component AddComponent(Type t) { var c = Attach((Component)Activator.CreateInstance(t, true)); World.Refresh(c); return c; }
    internal Component Attach(Component c) { c.go = this; comps.Add(c); return c; }
    public T GetComponent<T>() => GetComponents<T>().FirstOrDefault();
    public Component GetComponent(Type t) => comps.FirstOrDefault(c => c && t.IsInstanceOfType(c));
    public T[] GetComponents<T>() => comps.Where(c => c).OfType<T>().ToArray();
    public T[] GetComponentsInChildren<T>(bool includeInactive)
        => !includeInactive && !active ? new T[0] : GetComponents<T>().Concat(tf.children.SelectMany(c => c.go.GetComponentsInChildren<T>(includeInactive))).ToArray();
    /// <summary>
    /// The sphere gets a MeshRenderer and a SphereCollider only, without the MeshFilter that
    /// Unity's primitive also has.
    /// </summary>
    public static GameObject CreatePrimitive(PrimitiveType type) => new(type.ToString(), typeof(MeshRenderer), typeof(SphereCollider));
}
public class Transform : Component
{
    internal Vector3 lp, ls = Vector3.one;
    internal Quaternion lr = Quaternion.identity;
    internal List<Transform> children = new();
    public Transform parent { get; private set; }
    public Transform root => parent ? parent.root : this;
    public Vector3 localPosition { get => lp; set => lp = value; }
    public Quaternion localRotation { get => lr; set => lr = value; }
    public Vector3 localScale { get => ls; set => ls = value; }
    public Vector3 position { get => parent ? parent.TransformPoint(lp) : lp; set => lp = parent ? parent.InverseTransformPoint(value) : value; }
    public Quaternion rotation { get => parent ? parent.rotation * lr : lr; set => lr = parent ? Quaternion.Inverse(parent.rotation) * value : value; }
    public Vector3 lossyScale => parent ? Vector3.Scale(parent.lossyScale, ls) : ls;
    public Vector3 forward => rotation * Vector3.forward;
    public Vector3 TransformPoint(Vector3 p) { var v = lp + lr * Vector3.Scale(ls, p); return parent ? parent.TransformPoint(v) : v; }
    public Vector3 InverseTransformPoint(Vector3 p) => Vector3.Scale(Quaternion.Inverse(lr) * ((parent ? parent.InverseTransformPoint(p) : p) - lp), Inv(ls));
    static Vector3 Inv(Vector3 s) => new(1 / s.x, 1 / s.y, 1 / s.z);
    public void SetParent(Transform p, bool worldPositionStays)
    {
        Vector3 wp = position, sc = lossyScale; Quaternion wr = rotation;
        parent?.children.Remove(this); parent = p; p?.children.Add(this);
        if (worldPositionStays) { position = wp; rotation = wr; ls = p ? Vector3.Scale(sc, Inv(p.lossyScale)) : sc; }
        World.Refresh(go);
    }
}
public class RectTransform : Transform { public Vector2 anchorMin, anchorMax, sizeDelta, offsetMin, offsetMax; }
public enum RenderMode { ScreenSpaceOverlay, WorldSpace }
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
    public static IEnumerable<GameObject> Objects => all.Where(g => !g.destroyed && !g.isPrefab).ToList();
    internal static void Add(GameObject g) { g.inWorld = true; all.Add(g); }
    // A copy of original that is a prefab (no messages), as the modding library's clone.
    public static GameObject ClonePrefab(GameObject original, string name) { var g = Clone.Copy(original, null, t => t.go.isPrefab = true); g.name = name; return g; }
    public static void Step(float seconds) { for (int i = Math.Max(1, (int)Math.Round(seconds / Time.fixedDeltaTime)); i > 0; i--) Tick(); }
    static void Tick()
    {
        clock += Time.fixedDeltaTime;
        Time.fixedTime = Time.time = (float)clock; Time.deltaTime = Time.fixedDeltaTime; Time.frameCount++;
        var gos = all.ToArray();
        foreach (var c in Live(gos)) if (!c.started) { c.started = true; Send(c, "Start"); }
        // Each step sends FixedUpdate and then Update exactly once, so Update runs at the fixed
        // rate and LateUpdate is never sent; in Unity, Update and LateUpdate run once per rendered
        // frame, separately from the fixed steps.
        foreach (var m in new[] { "FixedUpdate", "Update" })
            foreach (var c in Live(gos)) if (c.started) Send(c, m);
        foreach (var co in coroutines.ToArray())
            if (!co.owner || !co.owner.go.activeInHierarchy) co.done = true;
            else if (!co.done && Time.time >= co.until - 1e-4f) Advance(co);
        coroutines.RemoveAll(co => co.done);
        foreach (var p in pending.ToArray()) if (p.at <= Time.time + 1e-4f) { pending.Remove(p); if (p.o) Kill(p.o); }
        all.RemoveAll(g => g.destroyed);
    }
    // Enabled behaviours of active objects; a step's messages go to the objects there were at its start.
    static IEnumerable<Component> Live(GameObject[] gos) => gos.Where(g => g.activeInHierarchy).SelectMany(g => g.comps.ToArray()).Where(c => c is Behaviour b && b.enabled && !c.destroyed);
    public static void Reset()
    {
        foreach (var g in Objects) if (!g.tf.parent) Kill(g);
        all.RemoveAll(g => g.destroyed);
        coroutines.Clear(); pending.Clear(); Input.held.Clear(); AkSoundEngine.posted.Clear();
        clock = 0; Time.time = Time.fixedTime = Time.deltaTime = 0f; Time.frameCount = 0;
    }
    internal static void Kill(Object o)
    {
        // Destroying a Transform kills its whole GameObject here, whereas Unity refuses to destroy
        // a Transform and logs an error instead.
        if (o is Transform t) o = t.go;
        if (o is GameObject g)
        {
            if (g.destroyed) return;
            foreach (var ch in g.tf.children.ToArray()) Kill(ch.go);
            foreach (var c in g.comps.ToArray()) if (c != g.tf) Kill(c);
            g.tf.destroyed = true;
            g.tf.parent?.children.Remove(g.tf);
        }
        else if (o is Component c2) { if (c2.awoken) Send(c2, "OnDestroy"); c2.go.comps.Remove(c2); }
        o.destroyed = true;
    }
    internal static void Refresh(GameObject g) { foreach (var c in g.comps.ToArray()) Refresh(c); foreach (var ch in g.tf.children.ToArray()) Refresh(ch.go); }
    // Awake once the object is active in the scene.
    internal static void Refresh(Component c) { if (!c.destroyed && c.go.activeInHierarchy && !c.awoken) { c.awoken = true; Send(c, "Awake"); } }
    // Calls a message method of any access, as the engine does; what it throws is logged, and the engine goes on.
    internal static void Send(object target, string name)
    {
        var type = target.GetType();
        if (!methods.TryGetValue((type, name), out var m))
        {
            for (var t = type; m == null && t != null; t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            methods[(type, name)] = m;
        }
        try { m?.Invoke(target, null); } catch (TargetInvocationException e) { Error(e.InnerException); }
    }
    static void Error(Exception e) => Console.WriteLine("[Error] " + e);
    // Runs a coroutine to its next yield: null waits a step, WaitForSeconds its time (at least a step).
    internal static void Advance(Coroutine co)
    {
        try { co.done = !co.e.MoveNext(); } catch (Exception e) { Error(e); co.done = true; }
        co.until = Time.time + Math.Max(co.e.Current is WaitForSeconds w ? w.seconds : 0f, 1e-3f);
    }
}
static class Clone
{
    static readonly Dictionary<Type, FieldInfo[]> fields = new();
    internal static GameObject Copy(GameObject src, Transform parent, Action<Transform> place = null)
    {
        var map = new Dictionary<object, object>();
        var copy = CopyTree(src, map);
        copy.name = src.name + "(Clone)";
        foreach (var kv in map) if (kv.Key is Component c) CopyFields(c, kv.Value, map);
        if (parent) copy.tf.SetParent(parent, false);
        place?.Invoke(copy.tf);
        foreach (var v in map.Values) if (v is GameObject g) World.Add(g);
        World.Refresh(copy);
        return copy;
    }
    static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
    {
        var g = new GameObject(src.name, src.tf.GetType(), false) { layer = src.layer, active = src.active };
        (g.tf.lp, g.tf.lr, g.tf.ls) = (src.tf.lp, src.tf.lr, src.tf.ls);
        map[src] = g; map[src.tf] = g.tf;
        foreach (var c in src.comps) if (c != src.tf) map[c] = g.Attach((Component)Activator.CreateInstance(c.GetType(), true));
        foreach (var ch in src.tf.children) CopyTree(ch.go, map).tf.SetParent(g.tf, false);
        return g;
    }
    // Public fields of serializable types; the rest starts fresh.
    static FieldInfo[] Fields(Type type) => fields.TryGetValue(type, out var f) ? f
        : fields[type] = type.GetFields(BindingFlags.Instance | BindingFlags.Public).Where(fi => !fi.IsInitOnly && Serialized(fi.FieldType)).ToArray();
    /// <summary>
    /// Only public fields are copied here, and any value type or System.Type counts as serialized;
    /// Unity also copies private fields marked SerializeField, and skips Type fields and structs
    /// without Serializable.
    /// </summary>
    static bool Serialized(Type t) => t.IsArray ? Serialized(t.GetElementType()) : t.IsValueType || t == typeof(string) || t == typeof(Type) || typeof(Object).IsAssignableFrom(t)
        || (t.IsGenericType ? t.GetGenericTypeDefinition() == typeof(List<>) && Serialized(t.GetGenericArguments()[0]) : t.IsSerializable && t != typeof(object) && !typeof(Delegate).IsAssignableFrom(t));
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
        var n = t.IsValueType ? v : Activator.CreateInstance(t, true);
        CopyFields(v, n, map); return n;
    }
}
