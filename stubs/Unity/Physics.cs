// Plain stand-in for the host (game/engine/loader/modding library), written for this project.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;
namespace UnityEngine;
public class Collider : Component
{
    public bool enabled = true, isTrigger;
    // The world point of the collider nearest to p (p itself when inside).
    public virtual Vector3 ClosestPoint(Vector3 p) => transform.position;
    protected Vector3 Ball(Vector3 center, float radius, Vector3 p)
    {
        var s = transform.lossyScale;
        center = transform.TransformPoint(center);
        radius *= Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
        return (p - center).sqrMagnitude <= radius * radius ? p : center + (p - center).normalized * radius;
    }
}
public class SphereCollider : Collider
{
    public Vector3 center;
    public float radius = 0.5f;
    public override Vector3 ClosestPoint(Vector3 p) => Ball(center, radius, p);
}
public class BoxCollider : Collider
{
    public Vector3 center, size = Vector3.one;
    public override Vector3 ClosestPoint(Vector3 p)
    {
        Vector3 l = transform.InverseTransformPoint(p) - center, h = size * 0.5f;
        return transform.TransformPoint(center + new Vector3(Mathf.Clamp(l.x, -h.x, h.x), Mathf.Clamp(l.y, -h.y, h.y), Mathf.Clamp(l.z, -h.z, h.z)));
    }
}
// Upright (along local y).
public class CapsuleCollider : Collider
{
    public Vector3 center;
    public float radius = 0.5f, height = 2f;
    public override Vector3 ClosestPoint(Vector3 p)
    {
        var y = transform.InverseTransformPoint(p).y - center.y;
        float half = Mathf.Max(0f, height / 2 - radius);
        return Ball(center + Vector3.up * Mathf.Clamp(y, -half, half), radius, p);
    }
}
public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic, ContinuousSpeculative }
// Not simulated: whatever moves an object moves its transform.
public class Rigidbody : Component
{
    public Vector3 velocity;
    public bool useGravity = true;
    public CollisionDetectionMode collisionDetectionMode;
}
public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
public struct LayerMask
{
    public int value;
    public static implicit operator int(LayerMask m) => m.value;
    public static implicit operator LayerMask(int v) => new() { value = v };
}
public struct RaycastHit
{
    public Vector3 point, normal;
    public float distance;
    public Collider collider;
}
public static class Physics
{
    static BoxCollider _ground;
    // Stand-in: the floor, the plane y = 0 (the top of a huge box), in no scene; it meets every layer mask unless its layer is changed.
    public static BoxCollider ground => _ground ? _ground : _ground = (BoxCollider)new GameObject("Ground", typeof(Transform), false) { inWorld = true }
        .Attach(new BoxCollider { center = new Vector3(0, -50f, 0), size = new Vector3(1e6f, 100f, 1e6f) });
    static IEnumerable<Collider> Colliders(int mask, QueryTriggerInteraction q) => World.Objects.Where(g => g.activeInHierarchy)
        .SelectMany(g => g.GetComponents<Collider>()).Append(ground)
        .Where(c => c.enabled && (mask & (1 << c.gameObject.layer)) != 0 && !(c.isTrigger && q == QueryTriggerInteraction.Ignore));
    public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        => Colliders(layerMask, q).Where(c => (c.ClosestPoint(position) - position).sqrMagnitude <= radius * radius).ToArray();
    // Marches along the ray by each collider's distance; the nearest hit wins.
    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance = Mathf.Infinity, int layerMask = -1, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
    {
        hit = default;
        var d = direction.normalized;
        float best = Mathf.Min(maxDistance, 1e5f);
        foreach (var c in Colliders(layerMask, q))
            for (float t = 0f, i = 0; i < 100 && t <= best; i++)
            {
                var p = origin + d * t;
                float dist = (c.ClosestPoint(p) - p).magnitude;
                if (dist < 1e-3f)
                {
                    var back = p - d * 0.01f;
                    hit = new RaycastHit { point = p, distance = best = t, collider = c, normal = (back - c.ClosestPoint(back)).normalized };
                    break;
                }
                t += dist;
            }
        return hit.collider;
    }
}
public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }
public class Animator : Behaviour
{
    public bool applyRootMotion;
    public AnimatorCullingMode cullingMode;
    // Stand-in: every state played or crossfaded to, in order.
    public List<string> played = new();
    readonly Dictionary<string, object> parameters = new();
    public void Play(string stateName, int layer = -1, float normalizedTime = 0f) => played.Add(stateName);
    public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1) => played.Add(stateName);
    public int GetLayerIndex(string layerName) => 0;
    public void SetFloat(string name, float v) => parameters[name] = v;
    public void SetBool(string name, bool v) => parameters[name] = v;
    public float GetFloat(string name) => parameters.TryGetValue(name, out var v) && v is float f ? f : 0f;
}
public class Renderer : Component
{
    public bool enabled = true, receiveShadows = true;
    public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
    public Material sharedMaterial;
    public Material material { get => sharedMaterial; set => sharedMaterial = value; }
}
public class MeshRenderer : Renderer { }
public class SkinnedMeshRenderer : Renderer { }
public class ParticleSystemRenderer : Renderer { }
