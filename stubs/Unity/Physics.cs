// Plain stand-in for the host (game/engine/loader/modding library), written for this project.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;
namespace UnityEngine;
public class Collider : Component
{
    public bool enabled = true;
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
public enum CollisionDetectionMode { Discrete, ContinuousDynamic }
// Not simulated: whatever moves an object moves its transform.
public class Rigidbody : Component { public bool useGravity = true; public CollisionDetectionMode collisionDetectionMode; }
public enum QueryTriggerInteraction { UseGlobal, Collide }
public static class Physics
{
    static BoxCollider _ground;
    // Stand-in: the floor, the plane y = 0 (the top of a huge box), in no scene; it meets every layer mask unless its layer is changed.
    public static BoxCollider ground => _ground ? _ground : _ground = (BoxCollider)new GameObject("Ground", typeof(Transform), false) { inWorld = true }
        .Attach(new BoxCollider { center = new Vector3(0, -50f, 0), size = new Vector3(1e6f, 100f, 1e6f) });
    static IEnumerable<Collider> Colliders(int mask) => World.Objects.Where(g => g.activeInHierarchy)
        .SelectMany(g => g.GetComponents<Collider>()).Append(ground).Where(c => c.enabled && (mask & (1 << c.gameObject.layer)) != 0);
    public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        => Colliders(layerMask).Where(c => (c.ClosestPoint(position) - position).sqrMagnitude <= radius * radius).ToArray();
}
public enum AnimatorCullingMode { AlwaysAnimate }
public class Animator : Behaviour
{
    public bool applyRootMotion;
    public AnimatorCullingMode cullingMode;
    // Stand-in: every state played or crossfaded to, in order.
    public List<string> played = new();
    public void Play(string stateName, int layer = -1, float normalizedTime = 0f) => played.Add(stateName);
    public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1) => played.Add(stateName);
    public int GetLayerIndex(string layerName) => 0;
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
