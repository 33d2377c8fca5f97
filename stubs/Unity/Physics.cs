// Plain stand-in for the host (game/engine/loader/modding library), written for this project.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;
namespace UnityEngine;
public class Collider : Component
{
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
public enum CollisionDetectionMode { ContinuousDynamic }
// Not simulated: whatever moves an object moves its transform.
public class Rigidbody : Component { public bool useGravity; public CollisionDetectionMode collisionDetectionMode; }
public enum QueryTriggerInteraction { UseGlobal, Collide }
// Colliders only; the ground (y = 0) is the game's motors' and projectiles' own test.
public static class Physics
{
    public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask, QueryTriggerInteraction q) => World.Objects.Where(g => g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0)
        .SelectMany(g => g.GetComponents<Collider>()).Where(c => (c.ClosestPoint(position) - position).sqrMagnitude <= radius * radius).ToArray();
}
public enum AnimatorCullingMode { AlwaysAnimate }
public class Animator : Behaviour
{
    public bool applyRootMotion;
    public AnimatorCullingMode cullingMode;
    // Stand-in: every state played or crossfaded to, in order.
    public List<string> played = new();
    public void Play(string stateName, int layer = -1, float normalizedTime = 0f) => played.Add(stateName);
    public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration) => played.Add(stateName);
    public int GetLayerIndex(string layerName) => 0;
}
public class Renderer : Component
{
    public bool enabled = true, receiveShadows;
    public ShadowCastingMode shadowCastingMode;
    public Material sharedMaterial;
}
public class MeshRenderer : Renderer { }
public class SkinnedMeshRenderer : Renderer { }
public class ParticleSystemRenderer : Renderer { }
