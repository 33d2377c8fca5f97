// Plain stand-in for the host (game/engine/loader/modding library), written for this project.
using System.Collections.Generic;
using EntityStates;
using UnityEngine;
using UnityEngine.Rendering;
namespace RoR2;
public class CharacterBody : MonoBehaviour
{
    [System.Flags] public enum BodyFlags { None = 0, IgnoreFallDamage = 1, ImmuneToExecutes = 2 }
    public string baseNameToken, subtitleNameToken;
    public Texture portraitIcon;
    public Color bodyColor;
    public GameObject _defaultCrosshairPrefab, preferredPodPrefab;
    public BodyFlags bodyFlags;
    public BodyIndex bodyIndex = BodyIndex.None;
    public bool rootMotionInMainState;
    public float baseMaxHealth = 100f, levelMaxHealth, baseRegen, levelRegen, baseMoveSpeed = 7f, levelMoveSpeed, baseAcceleration = 80f,
        baseArmor, levelArmor, baseDamage = 12f, levelDamage, baseAttackSpeed = 1f, levelAttackSpeed, baseCrit = 1f, levelCrit;
    public int baseJumpCount = 1;
    public float level = 1f, radius = 1f;
    public float maxHealth, maxShield, regen, moveSpeed, armor, damage, attackSpeed, crit;
    public int maxJumpCount;
    public CharacterMaster master;
    readonly Dictionary<BuffDef, int> buffs = new Dictionary<BuffDef, int>();
    readonly List<(BuffDef def, float left)> timedBuffs = new List<(BuffDef, float)>();
    static readonly List<CharacterBody> instances = new List<CharacterBody>();
    public static IReadOnlyList<CharacterBody> readOnlyInstancesList { get { instances.RemoveAll(b => !b); return instances; } }
    public HealthComponent healthComponent => GetComponent<HealthComponent>();
    public TeamComponent teamComponent => GetComponent<TeamComponent>();
    public InputBankTest inputBank => GetComponent<InputBankTest>();
    public CharacterMotor characterMotor => GetComponent<CharacterMotor>();
    public SkillLocator skillLocator => GetComponent<SkillLocator>();
    public Inventory inventory => master ? master.inventory : null;
    public bool hasEffectiveAuthority => true;
    public bool isPlayerControlled => master && master.playerCharacterMasterController;
    public Vector3 footPosition => transform.position;
    public Vector3 corePosition => transform.position + Vector3.up * radius;
    public Vector3 aimOrigin => corePosition;
    public string GetDisplayName() => Language.GetString(baseNameToken);
    public bool RollCrit() => Random.value * 100f < crit;
    void Awake() { instances.Add(this); RecalculateStats(); }
    void Start() => RecalculateStats();
    void OnDestroy() => instances.Remove(this);
    public void RecalculateStats()
    {
        float lf = level - 1f, oldMax = maxHealth;
        var a = R2API.RecalculateStatsAPI.Collect(this);
        var inv = inventory;
        int syringes = inv ? inv.GetItemCount(RoR2Content.Items.Syringe.itemIndex) : 0, hooves = inv ? inv.GetItemCount(RoR2Content.Items.Hoof.itemIndex) : 0;
        maxHealth = baseMaxHealth + levelMaxHealth * lf;
        regen = baseRegen + levelRegen * lf;
        armor = baseArmor + levelArmor * lf + a.armorAdd;
        damage = (baseDamage + levelDamage * lf) * (1f + a.damageMultAdd);
        attackSpeed = (baseAttackSpeed + levelAttackSpeed * lf) * (1f + a.attackSpeedMultAdd + 0.15f * syringes);
        moveSpeed = (baseMoveSpeed + levelMoveSpeed * lf) * (1f + a.moveSpeedMultAdd + 0.14f * hooves) / (1f + a.moveSpeedReductionMultAdd);
        crit = baseCrit + levelCrit * lf;
        maxJumpCount = baseJumpCount;
        var hc = healthComponent;
        if (!hc || !hc.alive) return;
        // a fresh body starts full; a higher max later adds the difference
        hc.health = hc.filled ? Mathf.Min(hc.health + Mathf.Max(0f, maxHealth - oldMax), maxHealth) : maxHealth;
        hc.filled = true;
    }
    public int GetBuffCount(BuffDef d) => d && buffs.TryGetValue(d, out var n) ? n : 0;
    public bool HasBuff(BuffDef d) => GetBuffCount(d) > 0;
    public IEnumerable<BuffDef> Buffs => new List<BuffDef>(buffs.Keys);
    public void AddBuff(BuffDef d)
    {
        if (!d) return;
        buffs[d] = d.canStack ? GetBuffCount(d) + 1 : 1;
        RecalculateStats();
    }
    public void RemoveBuff(BuffDef d)
    {
        int n = GetBuffCount(d);
        if (n == 0) return;
        if (n == 1) buffs.Remove(d); else buffs[d] = n - 1;
        RecalculateStats();
    }
    public void AddTimedBuff(BuffDef d, float duration)
    {
        if (!d) return;
        int i = d.canStack ? -1 : timedBuffs.FindIndex(x => x.def == d);
        if (i >= 0) { timedBuffs[i] = (d, Mathf.Max(timedBuffs[i].left, duration)); return; }
        timedBuffs.Add((d, duration));
        AddBuff(d);
    }
    public void ClearTimedBuffs(BuffDef d)
    {
        for (int i = timedBuffs.Count - 1; i >= 0; i--)
            if (timedBuffs[i].def == d) { timedBuffs.RemoveAt(i); RemoveBuff(d); }
    }
    internal void Cleanse(bool debuffs, bool others)
    {
        foreach (var d in Buffs)
            if (d.isDebuff ? debuffs : others) { timedBuffs.RemoveAll(x => x.def == d); buffs.Remove(d); }
        RecalculateStats();
    }
    void FixedUpdate()
    {
        for (int i = timedBuffs.Count - 1; i >= 0; i--)
        {
            var (d, left) = timedBuffs[i];
            if ((left -= Time.fixedDeltaTime) > 0f) timedBuffs[i] = (d, left);
            else { timedBuffs.RemoveAt(i); RemoveBuff(d); }
        }
        var hc = healthComponent;
        if (hc && regen > 0f) hc.Heal(regen * Time.fixedDeltaTime, default, false);
    }
}
public class SetStateOnHurt : MonoBehaviour
{
    public bool canBeStunned = true, canBeHitStunned = true;
    public void SetStun(float duration)
    {
        var m = EntityStateMachine.FindByCustomName(gameObject, "Body");
        var h = GetComponent<HealthComponent>();
        if (m && (!h || h.alive)) m.SetInterruptState(new StunState { stunDuration = duration }, InterruptPriority.Stun);
    }
}
public class CharacterDeathBehavior : MonoBehaviour
{
    public SerializableEntityStateType deathState;
    internal void OnDeath()
    {
        var m = EntityStateMachine.FindByCustomName(gameObject, "Body");
        var type = deathState.stateType ?? typeof(GenericCharacterDeath);
        if (m) m.SetInterruptState((EntityState)System.Activator.CreateInstance(type), InterruptPriority.Death);
    }
}
public class SfxLocator : MonoBehaviour { public string deathSound, barkSound, landingSound, aliveLoopStart, aliveLoopStop; }
public class FootstepHandler : MonoBehaviour { }
public class ModelLocator : MonoBehaviour { public Transform modelTransform, modelBaseTransform; }
public class ItemDisplayRuleSet : ScriptableObject { }
public class CharacterModel : MonoBehaviour
{
    public struct RendererInfo
    {
        public Renderer renderer;
        public Material defaultMaterial;
        public ShadowCastingMode defaultShadowCastingMode;
        public bool ignoreOverlays;
    }
    public RendererInfo[] baseRendererInfos = new RendererInfo[0];
    public ItemDisplayRuleSet itemDisplayRuleSet;
    public CharacterBody body;
}
public class ChildLocator : MonoBehaviour
{
    public struct NameTransformPair { public string name; public Transform transform; }
    public NameTransformPair[] transformPairs = new NameTransformPair[0];
    public Transform FindChild(string childName)
    {
        foreach (var p in transformPairs) if (p.name == childName) return p.transform;
        return null;
    }
}
public class SkinDef : ScriptableObject
{
    public string nameToken;
    public Sprite icon;
    public GameObject rootObject;
    public CharacterModel.RendererInfo[] rendererInfos = new CharacterModel.RendererInfo[0];
    public UnlockableDef unlockableDef;
}
public class ModelSkinController : MonoBehaviour { public SkinDef[] skins = new SkinDef[0]; }
