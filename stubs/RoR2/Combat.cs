// Plain stand-in for the host (game/engine/loader/modding library), written for this project.
using System.Collections.Generic;
using UnityEngine;
namespace RoR2;
public enum TeamIndex { None = -1, Neutral, Player, Monster }
public class TeamComponent : MonoBehaviour
{
    public TeamIndex teamIndex;
    public static TeamIndex GetObjectTeam(GameObject o) => o && o.GetComponent<TeamComponent>() is var t && t ? t.teamIndex : TeamIndex.None;
}
public struct TeamMask
{
    int bits;
    public static TeamMask GetEnemyTeams(TeamIndex t) => new TeamMask { bits = ~(1 << (int)t) };
    internal bool HasTeam(TeamIndex t) => t >= 0 && (bits & 1 << (int)t) != 0;
}
public static class FriendlyFireManager
{
    public static bool ShouldDirectHitProceed(HealthComponent victim, TeamIndex attackerTeam)
        => TeamComponent.GetObjectTeam(victim ? victim.gameObject : null) is var t && (t != attackerTeam || t == TeamIndex.None);
}
public interface IOnIncomingDamageServerReceiver { void OnIncomingDamageServer(DamageInfo damageInfo); }
public struct ProcChainMask { }
public enum DamageColorIndex { Default }
// The stand-in keeps no damage source: nothing reads it.
public struct DamageTypeCombo
{
    internal ulong modded; // R2API DamageAPI bits, carried from the attack to its DamageInfo
    public static readonly DamageTypeCombo GenericPrimary, GenericSecondary, GenericUtility, GenericSpecial;
}
public class DamageInfo
{
    public float damage, procCoefficient = 1f;
    public bool crit, rejected;
    public GameObject attacker, inflictor;
    public Vector3 position, force;
    public DamageTypeCombo damageType;
    public DamageColorIndex damageColorIndex;
}
public class DamageReport
{
    public DamageInfo damageInfo;
    public GameObject attacker;
    public CharacterBody victimBody;
    public HealthComponent victim;
    public float damageDealt;
    public DamageReport(DamageInfo damageInfo, HealthComponent victim, float damageDealt)
        => (this.damageInfo, this.victim, this.damageDealt, attacker, victimBody) = (damageInfo, victim, damageDealt, damageInfo.attacker, victim.body);
}
public static class GlobalEventManager
{
    public static event System.Action<DamageReport> onServerDamageDealt, onCharacterDeathGlobal;
    internal static void Raise(DamageReport r, bool death) => (death ? onCharacterDeathGlobal : onServerDamageDealt)?.Invoke(r);
}
public class HealthComponent : MonoBehaviour
{
    public float health, shield;
    internal bool filled, dead;
    public CharacterBody body => GetComponent<CharacterBody>();
    public bool alive => !dead && (health > 0f || !filled);
    public float fullHealth => body ? body.maxHealth : health;
    public float Networkshield { get => shield; set => shield = value; }
    // invincibility, then the victim's receivers, then crit, armor, shield and health
    public void TakeDamage(DamageInfo di)
    {
        var b = body;
        di.rejected |= !alive || b && b.HasBuff(RoR2Content.Buffs.HiddenInvincibility);
        foreach (var c in GetComponents<MonoBehaviour>())
            if (c is IOnIncomingDamageServerReceiver r && !di.rejected) r.OnIncomingDamageServer(di);
        if (di.rejected) return;
        float armor = b ? b.armor : 0f;
        float d = di.damage * (di.crit ? 2f : 1f) * (armor >= 0f ? 100f / (100f + armor) : 2f - 100f / (100f - armor));
        // This stub has no barrier, so damage goes straight to shield and then to health, while
        // the game's TakeDamage uses up barrier before shield.
        float s = Mathf.Min(shield, d);
        shield -= s;
        health = Mathf.Max(0f, health - (d - s));
        var report = new DamageReport(di, this, d);
        GlobalEventManager.Raise(report, false);
        if (health <= 0f && !dead) Die(report);
    }
    public float Heal(float amount, ProcChainMask procChainMask, bool nonRegen)
    {
        float before = health;
        if (alive && amount > 0f) health = Mathf.Max(health, Mathf.Min(health + amount, fullHealth));
        return health - before;
    }
    public void Suicide()
    {
        if (!alive) return;
        var di = new DamageInfo { damage = health + shield, position = transform.position };
        health = shield = 0f;
        Die(new DamageReport(di, this, di.damage));
    }
    void Die(DamageReport report)
    {
        dead = true;
        Destroy(gameObject, 2f); // a corpse lingers for 2 s
        GlobalEventManager.Raise(report, true);
        var deathBehavior = GetComponent<CharacterDeathBehavior>();
        if (deathBehavior) deathBehavior.OnDeath();
        var b = body;
        if (b && b.master && b.master.destroyOnBodyDeath) Destroy(b.master.gameObject);
    }
}
public enum AttackerFiltering { NeverHitSelf }
// Neither attack hits its attacker; the stand-in's blast has no falloff.
public class BlastAttack
{
    public enum FalloffModel { None }
    public GameObject attacker, inflictor;
    public TeamIndex teamIndex;
    public float baseDamage, baseForce, radius, procCoefficient = 1f;
    public Vector3 position, bonusForce;
    public bool crit;
    public DamageTypeCombo damageType;
    public DamageColorIndex damageColorIndex;
    public AttackerFiltering attackerFiltering;
    public FalloffModel falloffModel;
    public void Fire()
    {
        var hit = new HashSet<HealthComponent>();
        foreach (var c in Physics.OverlapSphere(position, radius, LayerIndex.entityPrecise.mask, QueryTriggerInteraction.Collide))
            if (HurtBox.Victim(c, attacker, teamIndex) is var hc && hc && hit.Add(hc))
            {
                var p = c.ClosestPoint(position);
                hc.TakeDamage(new DamageInfo { attacker = attacker, inflictor = inflictor, damage = baseDamage, crit = crit, position = p,
                    force = (p - position).normalized * baseForce + bonusForce, procCoefficient = procCoefficient, damageType = damageType, damageColorIndex = damageColorIndex });
            }
    }
}
// hits other teams' hurtboxes inside the group's boxes (a box is its transform: position, rotation, lossyScale), each victim once
public class OverlapAttack
{
    public GameObject attacker, inflictor, hitEffectPrefab;
    public TeamIndex teamIndex;
    public float damage, procCoefficient = 1f, pushAwayForce;
    public Vector3 forceVector;
    public HitBoxGroup hitBoxGroup;
    public bool isCrit;
    public DamageTypeCombo damageType;
    public DamageColorIndex damageColorIndex;
    public NetworkSoundEventIndex impactSound = NetworkSoundEventIndex.Invalid;
    readonly HashSet<HealthComponent> ignored = new();
    public bool Fire()
    {
        bool any = false;
        foreach (var box in hitBoxGroup ? hitBoxGroup.hitBoxes : new HitBox[0])
        {
            var t = box.transform;
            foreach (var c in Physics.OverlapSphere(t.position, t.lossyScale.magnitude / 2f, LayerIndex.entityPrecise.mask, QueryTriggerInteraction.Collide))
            {
                var hc = HurtBox.Victim(c, attacker, teamIndex);
                if (!hc || ignored.Contains(hc)) continue;
                var p = c.ClosestPoint(t.position);
                var l = t.InverseTransformPoint(p);
                if (Mathf.Abs(l.x) > 0.5f || Mathf.Abs(l.y) > 0.5f || Mathf.Abs(l.z) > 0.5f) continue;
                ignored.Add(hc);
                any = true;
                var away = attacker ? (hc.transform.position - attacker.transform.position).normalized : Vector3.zero;
                hc.TakeDamage(new DamageInfo { attacker = attacker, inflictor = inflictor, damage = damage, crit = isCrit, position = p, force = forceVector + away * pushAwayForce,
                    procCoefficient = procCoefficient, damageType = damageType, damageColorIndex = damageColorIndex });
                if (hitEffectPrefab) EffectManager.SpawnEffect(hitEffectPrefab, new EffectData { origin = p }, true);
                EffectManager.SimpleSoundEffect(impactSound, p, true);
            }
        }
        return any;
    }
}
public class HitBox : MonoBehaviour { }
public class HitBoxGroup : MonoBehaviour { public string groupName; public HitBox[] hitBoxes = new HitBox[0]; }
public class HurtBox : MonoBehaviour
{
    public HealthComponent healthComponent;
    public HurtBoxGroup hurtBoxGroup;
    public bool isBullseye;
    void Awake()
    {
        gameObject.layer = LayerIndex.entityPrecise.intVal;
        for (var t = transform; t && !healthComponent; t = t.parent) healthComponent = t.GetComponent<HealthComponent>();
    }
    // The living entity behind a collider's hurtbox that an attacker of the team may hit (never the attacker itself).
    internal static HealthComponent Victim(Collider c, GameObject attacker, TeamIndex team)
        => c.GetComponent<HurtBox>() is var hb && hb && hb.healthComponent is var hc && hc && hc.alive && hc.gameObject != attacker && FriendlyFireManager.ShouldDirectHitProceed(hc, team) ? hc : null;
}
public class HurtBoxGroup : MonoBehaviour { public HurtBox[] hurtBoxes = new HurtBox[0]; public HurtBox mainHurtBox; }
// a hurtbox as its entity's networked root plus its index among the root's hurtboxes
public struct HurtBoxReference
{
    public GameObject rootObject;
    public byte hurtBoxIndexPlusOne;
    public static HurtBoxReference FromHurtBox(HurtBox h) => h && h.healthComponent ? new HurtBoxReference { rootObject = h.healthComponent.gameObject,
        hurtBoxIndexPlusOne = (byte)(System.Array.IndexOf(h.healthComponent.GetComponentsInChildren<HurtBox>(true), h) + 1) } : default;
    public HurtBox ResolveHurtBox()
    {
        var all = rootObject ? rootObject.GetComponentsInChildren<HurtBox>(true) : new HurtBox[0];
        return hurtBoxIndexPlusOne > 0 && hurtBoxIndexPlusOne <= all.Length ? all[hurtBoxIndexPlusOne - 1] : null;
    }
}
public static class NetworkExtensions
{
    public static void Write(this UnityEngine.Networking.NetworkWriter w, HurtBoxReference r) { w.Write(r.rootObject); w.WritePackedUInt32(r.hurtBoxIndexPlusOne); }
    public static HurtBoxReference ReadHurtBoxReference(this UnityEngine.Networking.NetworkReader r) =>
        new HurtBoxReference { rootObject = r.ReadGameObject(), hurtBoxIndexPlusOne = (byte)r.ReadPackedUInt32() };
}
