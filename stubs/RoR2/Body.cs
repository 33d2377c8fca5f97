// Plain stand-in for the host (game/engine/loader/modding library), written for this project.
using System.Collections.Generic;
using EntityStates;
using RoR2.Skills;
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
    // Each level past the first adds the per-level values.
    public float level = 1f, baseMaxHealth = 100f, levelMaxHealth, baseRegen, levelRegen, baseMoveSpeed = 7f, levelMoveSpeed, baseAcceleration = 80f,
        baseArmor, levelArmor, baseDamage = 12f, levelDamage, baseCrit = 1f, radius = 1f, maxHealth, regen, moveSpeed, armor, damage, attackSpeed, crit;
    public int baseJumpCount = 1, maxJumpCount;
    public CharacterMaster master;
    readonly Dictionary<BuffDef, int> buffs = new();
    readonly List<(BuffDef def, float left)> timedBuffs = new();
    static readonly List<CharacterBody> instances = new();
    public static IReadOnlyList<CharacterBody> readOnlyInstancesList { get { instances.RemoveAll(b => !b); return instances; } }
    public HealthComponent healthComponent => GetComponent<HealthComponent>();
    public TeamComponent teamComponent => GetComponent<TeamComponent>();
    public InputBankTest inputBank => GetComponent<InputBankTest>();
    public CharacterMotor characterMotor => GetComponent<CharacterMotor>();
    public SkillLocator skillLocator => GetComponent<SkillLocator>();
    public Inventory inventory => master ? master.inventory : null;
    /// <summary>
    /// Always true here; in the game only the side with authority over the body sees true.
    /// </summary>
    public bool hasEffectiveAuthority => true;
    public Vector3 footPosition => transform.position;
    /// <summary>
    /// corePosition sits a fixed radius above the transform and aimOrigin equals it, where the game
    /// reads them from the body's core and aim-origin transforms.
    /// </summary>
    public Vector3 corePosition => transform.position + Vector3.up * radius;
    public Vector3 aimOrigin => corePosition;
    /// <summary>
    /// Crit is rolled without luck here; the game rolls through Util.CheckRoll with the master's
    /// luck.
    /// </summary>
    public bool RollCrit() => Random.value * 100f < crit;
    void Awake() { instances.Add(this); RecalculateStats(); }
    void Start() => RecalculateStats();
    void OnDestroy() => instances.Remove(this);
    /// <summary>
    /// Only Syringe and Hoof count among items, crit stays at baseCrit, and health and regen ignore
    /// the hook; the game's RecalculateStats reads many more items, buffs and hook fields.
    /// </summary>
    public void RecalculateStats()
    {
        float oldMax = maxHealth;
        var a = R2API.RecalculateStatsAPI.Collect(this);
        var inv = inventory;
        int syringes = inv ? inv.GetItemCount(RoR2Content.Items.Syringe.itemIndex) : 0, hooves = inv ? inv.GetItemCount(RoR2Content.Items.Hoof.itemIndex) : 0;
        float up = level - 1f;
        (maxHealth, regen, armor, damage, crit, maxJumpCount) = (baseMaxHealth + levelMaxHealth * up, baseRegen + levelRegen * up, baseArmor + levelArmor * up + a.armorAdd,
            (baseDamage + levelDamage * up) * (1f + a.damageMultAdd), baseCrit, baseJumpCount);
        attackSpeed = 1f + a.attackSpeedMultAdd + 0.15f * syringes;
        moveSpeed = (baseMoveSpeed + levelMoveSpeed * up) * (1f + a.moveSpeedMultAdd + 0.14f * hooves) / (1f + a.moveSpeedReductionMultAdd);
        var hc = healthComponent;
        if (!hc || !hc.alive) return;
        // a fresh body starts full; a higher max later adds the difference
        hc.health = hc.filled ? Mathf.Min(hc.health + Mathf.Max(0f, maxHealth - oldMax), maxHealth) : maxHealth;
        hc.filled = true;
    }
    public int GetBuffCount(BuffDef d) => d && buffs.TryGetValue(d, out var n) ? n : 0;
    public bool HasBuff(BuffDef d) => GetBuffCount(d) > 0;
    public IEnumerable<BuffDef> Buffs => new List<BuffDef>(buffs.Keys);
    void AddBuff(BuffDef d) { buffs[d] = d.canStack ? GetBuffCount(d) + 1 : 1; RecalculateStats(); }
    void RemoveBuff(BuffDef d)
    {
        if (GetBuffCount(d) is var n && n == 1) buffs.Remove(d); else buffs[d] = n - 1;
        RecalculateStats();
    }
    public void AddTimedBuff(BuffDef d, float duration)
    {
        if (!d) return;
        int i = d.canStack ? -1 : timedBuffs.FindIndex(x => x.def == d);
        if (i >= 0) timedBuffs[i] = (d, Mathf.Max(timedBuffs[i].left, duration));
        else { timedBuffs.Add((d, duration)); AddBuff(d); }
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
        if (healthComponent && regen > 0f) healthComponent.Heal(regen * Time.fixedDeltaTime, default, false);
    }
}
public class SetStateOnHurt : MonoBehaviour
{
    public bool canBeStunned = true, canBeHitStunned = true;
    public void SetStun(float duration)
    {
        var h = GetComponent<HealthComponent>();
        if (!h || h.alive) EntityStateMachine.FindByCustomName(gameObject, "Body")?.SetInterruptState(new StunState { stunDuration = duration }, InterruptPriority.Stun);
    }
}
public class CharacterDeathBehavior : MonoBehaviour
{
    public SerializableEntityStateType deathState;
    internal void OnDeath() => EntityStateMachine.FindByCustomName(gameObject, "Body")?.SetInterruptState(EntityStateCatalog.InstantiateState(deathState, typeof(GenericCharacterDeath)), InterruptPriority.Death);
}
public class SfxLocator : MonoBehaviour { public string deathSound, barkSound, landingSound, aliveLoopStart, aliveLoopStop; }
public class FootstepHandler : MonoBehaviour { }
public class ModelLocator : MonoBehaviour { public Transform modelTransform, modelBaseTransform; }
public class ItemDisplayRuleSet : ScriptableObject { }
public class CharacterModel : MonoBehaviour
{
    public struct RendererInfo { public Renderer renderer; public Material defaultMaterial; public ShadowCastingMode defaultShadowCastingMode; public bool ignoreOverlays; }
    public RendererInfo[] baseRendererInfos = new RendererInfo[0];
    public ItemDisplayRuleSet itemDisplayRuleSet;
    public CharacterBody body;
}
public class ChildLocator : MonoBehaviour
{
    public struct NameTransformPair { public string name; public Transform transform; }
    public NameTransformPair[] transformPairs = new NameTransformPair[0];
    public Transform FindChild(string childName) => System.Array.Find(transformPairs, p => p.name == childName).transform;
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
public enum SkillSlot { None = -1, Primary, Secondary, Utility, Special }
public class GenericSkill : MonoBehaviour
{
    public string skillName;
    public SkillFamily _skillFamily;
    public SkillFamily skillFamily => _skillFamily;
    public SkillDef skillDef { get; private set; }
    public SkillDef.BaseSkillInstanceData skillInstanceData;
    public int stock, maxStock;
    public float rechargeStopwatch;
    EntityStateMachine machine;
    CharacterBody body;
    public CharacterBody characterBody => body ? body : body = GetComponent<CharacterBody>();
    public EntityStateMachine stateMachine => machine || !skillDef ? machine : machine = EntityStateMachine.FindByCustomName(gameObject, skillDef.activationStateMachineName);
    /// <summary>
    /// No cooldown reduction applies here; the game scales the interval by the skill's cooldown
    /// scale and flat reduction.
    /// </summary>
    float finalRechargeInterval => Mathf.Max(0f, skillDef.baseRechargeInterval);
    public float cooldownRemaining => stock >= maxStock ? 0f : Mathf.Max(0f, finalRechargeInterval - rechargeStopwatch);
    void Awake()
    {
        // Always the family's first variant here; the game assigns the variant picked in the
        // loadout.
        if (!(skillDef = _skillFamily && _skillFamily.variants is { Length: > 0 } v ? v[0].skillDef : null)) return;
        rechargeStopwatch = 0f;
        maxStock = skillDef.baseMaxStock;
        if (skillDef.fullRestockOnAssign) stock = maxStock;
        skillInstanceData = skillDef.OnAssigned(this);
    }
    void FixedUpdate()
    {
        if (!skillDef) return;
        skillDef.OnFixedUpdate(this);
        if (stock >= maxStock) { rechargeStopwatch = 0f; return; }
        if ((rechargeStopwatch += Time.fixedDeltaTime) < finalRechargeInterval) return;
        rechargeStopwatch -= finalRechargeInterval;
        stock = System.Math.Min(maxStock, stock + skillDef.rechargeStock);
    }
    public bool IsReady() => skillDef && skillDef.IsReady(this);
    public bool ExecuteIfReady() => skillDef && skillDef.CanExecute(this) && Execute();
    bool Execute() { skillDef.OnExecute(this); return true; }
    public void DeductStock(int count) => stock = System.Math.Max(0, stock - count);
    public void AddOneStock() => stock = System.Math.Min(maxStock, stock + 1);
}
public class SkillLocator : MonoBehaviour
{
    public struct PassiveSkill { public bool enabled; public string skillNameToken, skillDescriptionToken, keywordToken; public Sprite icon; }
    public GenericSkill primary, secondary, utility, special;
    public PassiveSkill passiveSkill;
}
public class EntityStateMachine : MonoBehaviour
{
    public string customName;
    public SerializableEntityStateType initialStateType, mainStateType;
    public EntityState state { get; private set; }
    EntityState nextState;
    // Found once, like the game's common components, so a state that exits while the body is destroyed still reaches them.
    readonly Dictionary<System.Type, Component> common = new();
    internal T Common<T>() where T : Component
    {
        if (common.TryGetValue(typeof(T), out var found)) return (T)found;
        var component = GetComponent<T>();
        if (component) common[typeof(T)] = component;
        return component;
    }
    void Awake()
    {
        Common<CharacterBody>(); Common<HealthComponent>(); Common<ModelLocator>(); Common<InputBankTest>();
        Common<CharacterMotor>(); Common<CharacterDirection>(); Common<CameraTargetParams>(); Common<SkillLocator>();
    }
    public static EntityStateMachine FindByCustomName(GameObject gameObject, string customName)
        => System.Array.Find(gameObject.GetComponents<EntityStateMachine>(), m => m.customName == customName);
    void Start() { if (state == null && nextState == null) SetState(EntityStateCatalog.InstantiateState(initialStateType.stateType != null ? initialStateType : mainStateType)); }
    void FixedUpdate()
    {
        if (nextState != null) SetState(nextState);
        state?.FixedUpdate();
    }
    void OnDestroy() { var last = state; state = null; last?.OnExit(); }
    // outer is set before OnEnter, so a state may use the body's components before base.OnEnter.
    void SetState(EntityState newState)
    {
        var old = state;
        nextState = state = null;
        old?.OnExit();
        (state = newState).outer = this;
        newState.OnEnter();
    }
    public void SetNextState(EntityState newState) => nextState = newState;
    public void SetNextStateToMain() => SetNextState(EntityStateCatalog.InstantiateState(mainStateType));
    internal bool HasPendingState() => nextState != null;
    internal bool CanInterruptState(InterruptPriority priority) => (nextState ?? state) is not { } s || s.GetMinimumInterruptPriority() <= priority;
    public bool SetInterruptState(EntityState newState, InterruptPriority priority) => CanInterruptState(priority) && (nextState = newState) != null;
    public bool IsInMainState() => state != null && state.GetType() == (mainStateType.stateType ?? typeof(Idle));
}
public static class EntityStateCatalog
{
    public static EntityState InstantiateState(SerializableEntityStateType type, System.Type fallback = null) => (EntityState)System.Activator.CreateInstance(type.stateType ?? fallback ?? typeof(Idle));
}
