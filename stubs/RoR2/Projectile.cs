// Plain stand-in for the host (game/engine/loader/modding library), written for this project.
using UnityEngine;
namespace RoR2.Projectile;
public class ProjectileController : MonoBehaviour
{
    public GameObject owner, ghostPrefab;
    public float procCoefficient = 1f;
    public string startSound;
    public TeamIndex teamIndex => TeamComponent.GetObjectTeam(owner);
    void Start()
    {
        Util.PlaySound(startSound, gameObject);
        if (ghostPrefab && Object.Instantiate(ghostPrefab, transform.position, transform.rotation).GetComponent<ProjectileGhostController>() is var ghost && ghost) ghost.authorityTransform = transform;
    }
}
public class ProjectileGhostController : MonoBehaviour
{
    public Transform authorityTransform;
    void Update()
    {
        if (!authorityTransform) Destroy(gameObject);
        else (transform.position, transform.rotation) = (authorityTransform.position, authorityTransform.rotation);
    }
}
public class ProjectileDamage : MonoBehaviour
{
    public float damage, force;
    public bool crit;
    public DamageTypeCombo damageType;
}
public class ProjectileSimple : MonoBehaviour
{
    public float desiredForwardSpeed, lifetime = 5f;
    public bool updateAfterFiring;
    float age;
    void FixedUpdate()
    {
        transform.position += transform.forward * desiredForwardSpeed * Time.fixedDeltaTime;
        if ((age += Time.fixedDeltaTime) >= lifetime) Destroy(gameObject);
    }
}
// Explodes on an enemy hurtbox, on the world (ground or a world-layer collider) or at its lifetime.
public class ProjectileImpactExplosion : MonoBehaviour
{
    public float blastRadius, blastDamageCoefficient = 1f, lifetime = 5f;
    /// <summary>
    /// In this stub timerAfterImpact is never read. In the game it makes the lifetime count from
    /// the first impact instead of from spawn.
    /// </summary>
    public bool destroyOnEnemy = true, destroyOnWorld, timerAfterImpact;
    public GameObject impactEffect;
    float age;
    bool done;
    void FixedUpdate()
    {
        if (done) return;
        var pc = GetComponent<ProjectileController>();
        var (owner, team) = pc ? (pc.owner, pc.teamIndex) : (null, TeamIndex.None);
        var sphere = GetComponent<SphereCollider>();
        float r = sphere ? sphere.radius * transform.lossyScale.x : 0.5f;
        var pos = transform.position;
        bool enemy = false, world = pos.y <= r;
        foreach (var c in Physics.OverlapSphere(pos, r, LayerIndex.entityPrecise.mask | LayerIndex.world.mask, QueryTriggerInteraction.Collide))
            if (!c.GetComponent<HurtBox>()) world = true;
            else enemy |= HurtBox.Victim(c, owner, team);
        if ((age += Time.fixedDeltaTime) < lifetime && !(enemy && destroyOnEnemy) && !(world && destroyOnWorld)) return;
        done = true;
        var pd = GetComponent<ProjectileDamage>();
        new BlastAttack
        {
            attacker = owner, inflictor = gameObject, teamIndex = team, position = pos, radius = blastRadius,
            baseDamage = (pd ? pd.damage : 0f) * blastDamageCoefficient, baseForce = pd ? pd.force : 0f, crit = pd && pd.crit,
            procCoefficient = pc ? pc.procCoefficient : 1f, damageType = pd ? pd.damageType : default
        }.Fire();
        if (impactEffect) EffectManager.SpawnEffect(impactEffect, new EffectData { origin = pos, scale = blastRadius }, true);
        Destroy(gameObject);
    }
}
public class FireProjectileInfo
{
    public GameObject projectilePrefab, owner;
    public Vector3 position;
    public Quaternion rotation = Quaternion.identity;
    public float damage, force, speedOverride = -1f;
    public bool crit;
    public DamageTypeCombo? damageTypeOverride;
}
public class ProjectileManager
{
    public static ProjectileManager instance = new();
    /// <summary>
    /// In this stub the projectile is only instantiated locally. The game's manager spawns it on
    /// the network so that every client sees it.
    /// </summary>
    public void FireProjectile(FireProjectileInfo info)
    {
        var go = Object.Instantiate(info.projectilePrefab, info.position, info.rotation);
        var pc = go.GetComponent<ProjectileController>();
        if (pc) pc.owner = info.owner;
        var pd = go.GetComponent<ProjectileDamage>();
        if (pd) (pd.damage, pd.force, pd.crit, pd.damageType) = (info.damage, info.force, info.crit, info.damageTypeOverride ?? pd.damageType);
        var ps = go.GetComponent<ProjectileSimple>();
        if (ps && info.speedOverride >= 0f) ps.desiredForwardSpeed = info.speedOverride;
    }
}
