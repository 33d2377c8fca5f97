// Plain stand-in for the host (game/engine/loader/modding library), written for this project.
using System;
using System.Collections.Generic;
using EntityStates;
using RoR2.Skills;
using UnityEngine;
namespace RoR2.Skills
{
    public class SkillDef : ScriptableObject
    {
        public class BaseSkillInstanceData { }
        public string skillName, skillNameToken, skillDescriptionToken;
        public string[] keywordTokens;
        public Sprite icon;
        public SerializableEntityStateType activationState;
        public string activationStateMachineName;
        public InterruptPriority interruptPriority = InterruptPriority.Any;
        public float baseRechargeInterval = 1f;
        public int baseMaxStock = 1, rechargeStock = 1, requiredStock = 1, stockToConsume = 1;
        public bool resetCooldownTimerOnUse, fullRestockOnAssign = true, dontAllowPastMaxStocks, mustKeyPress, beginSkillCooldownOnSkillEnd;
        public bool isCombatSkill = true, canceledFromSprinting, cancelSprintingOnActivation = true, forceSprintDuringState;
        public virtual BaseSkillInstanceData OnAssigned(GenericSkill skillSlot) => null;
        public virtual bool IsReady(GenericSkill skillSlot) => skillSlot.stock >= requiredStock;
        public virtual bool CanExecute(GenericSkill skillSlot)
        {
            var machine = skillSlot.stateMachine;
            return IsReady(skillSlot) && machine && !machine.HasPendingState() && machine.CanInterruptState(interruptPriority);
        }
        public virtual EntityState InstantiateNextState(GenericSkill skillSlot)
        {
            var state = EntityStateCatalog.InstantiateState(activationState);
            if (state is BaseSkillState skillState) skillState.activatorSkillSlot = skillSlot;
            return state;
        }
        public virtual void OnExecute(GenericSkill skillSlot)
        {
            skillSlot.stateMachine.SetInterruptState(InstantiateNextState(skillSlot), interruptPriority);
            skillSlot.stock -= stockToConsume;
            if (resetCooldownTimerOnUse) skillSlot.rechargeStopwatch = 0f;
        }
        public virtual void OnFixedUpdate(GenericSkill skillSlot) { }
    }
    public class SteppedSkillDef : SkillDef
    {
        public interface IStepSetter { void SetStep(int i); }
        public class InstanceData : BaseSkillInstanceData { public int step; public float sinceStateEnd; }
        public int stepCount = 2;
        public float stepGraceDuration = 0.1f;
        public override BaseSkillInstanceData OnAssigned(GenericSkill skillSlot) => new InstanceData();
        public override EntityState InstantiateNextState(GenericSkill skillSlot)
        {
            var state = base.InstantiateNextState(skillSlot);
            if (state is IStepSetter setter && skillSlot.skillInstanceData is InstanceData data) setter.SetStep(data.step);
            return state;
        }
        public override void OnExecute(GenericSkill skillSlot)
        {
            base.OnExecute(skillSlot);
            var data = (InstanceData)skillSlot.skillInstanceData;
            data.step = (data.step + 1) % Math.Max(1, stepCount);
            data.sinceStateEnd = 0f;
        }
        // Past the grace time after the step's state has ended, the combo starts over.
        public override void OnFixedUpdate(GenericSkill skillSlot)
        {
            if (!(skillSlot.skillInstanceData is InstanceData data)) return;
            var machine = skillSlot.stateMachine;
            bool running = machine && (machine.HasPendingState() || machine.state?.GetType() == activationState.stateType);
            if (running) { data.sinceStateEnd = 0f; return; }
            data.sinceStateEnd += Time.fixedDeltaTime;
            if (data.sinceStateEnd > stepGraceDuration) data.step = 0;
        }
    }
    public class SkillFamily : ScriptableObject
    {
        [Serializable]
        public struct Variant
        {
            public SkillDef skillDef;
            public UnlockableDef unlockableDef;
        }
        public Variant[] variants = new Variant[0];
        public SkillDef defaultSkillDef => variants != null && variants.Length > 0 ? variants[0].skillDef : null;
    }
    public static class SkillCatalog
    {
        static readonly List<SkillDef> defs = new List<SkillDef>();
        static readonly List<SkillFamily> families = new List<SkillFamily>();
        public static IEnumerable<SkillDef> allSkillDefs => defs;
        public static IEnumerable<SkillFamily> allSkillFamilies => families;
        internal static void Set(IEnumerable<SkillDef> skillDefs, IEnumerable<SkillFamily> skillFamilies)
        {
            defs.Clear(); defs.AddRange(skillDefs);
            families.Clear(); families.AddRange(skillFamilies);
        }
    }
}
namespace RoR2
{
    public enum SkillSlot { None = -1, Primary, Secondary, Utility, Special }
    public class GenericSkill : MonoBehaviour
    {
        public string skillName;
        public SkillFamily _skillFamily;
        public SkillFamily skillFamily => _skillFamily;
        public SkillDef baseSkill => _skillFamily ? _skillFamily.defaultSkillDef : null;
        public SkillDef skillDef { get; private set; }
        public SkillDef.BaseSkillInstanceData skillInstanceData;
        public int stock, maxStock;
        public float rechargeStopwatch;
        EntityStateMachine machine;
        CharacterBody body;
        public CharacterBody characterBody => body ? body : body = GetComponent<CharacterBody>();
        public EntityStateMachine stateMachine
        {
            get
            {
                if (!machine && skillDef) machine = EntityStateMachine.FindByCustomName(gameObject, skillDef.activationStateMachineName);
                return machine;
            }
        }
        float finalRechargeInterval => skillDef ? Mathf.Max(0f, skillDef.baseRechargeInterval) : 0f;
        public float cooldownRemaining => stock >= maxStock ? 0f : Mathf.Max(0f, finalRechargeInterval - rechargeStopwatch);
        void Awake()
        {
            if (baseSkill) Assign(baseSkill);
        }
        void Assign(SkillDef def)
        {
            skillDef = def;
            machine = null;
            maxStock = def.baseMaxStock;
            if (def.fullRestockOnAssign) stock = maxStock;
            rechargeStopwatch = 0f;
            skillInstanceData = def.OnAssigned(this);
        }
        void FixedUpdate()
        {
            if (!skillDef) return;
            skillDef.OnFixedUpdate(this);
            if (stock >= maxStock) { rechargeStopwatch = 0f; return; }
            rechargeStopwatch += Time.fixedDeltaTime;
            if (rechargeStopwatch < finalRechargeInterval) return;
            rechargeStopwatch -= finalRechargeInterval;
            stock = Math.Min(maxStock, stock + skillDef.rechargeStock);
        }
        public bool IsReady() => skillDef && skillDef.IsReady(this);
        public bool CanExecute() => skillDef && skillDef.CanExecute(this);
        public bool ExecuteIfReady()
        {
            if (!CanExecute()) return false;
            skillDef.OnExecute(this);
            return true;
        }
        public void DeductStock(int count) => stock = Math.Max(0, stock - count);
        public void AddOneStock() => stock = Math.Min(maxStock, stock + 1);
    }
    public class SkillLocator : MonoBehaviour
    {
        [Serializable]
        public struct PassiveSkill
        {
            public bool enabled;
            public string skillNameToken, skillDescriptionToken, keywordToken;
            public Sprite icon;
        }
        public GenericSkill primary, secondary, utility, special;
        public PassiveSkill passiveSkill;
        public GenericSkill GetSkill(SkillSlot slot) => slot == SkillSlot.Primary ? primary : slot == SkillSlot.Secondary ? secondary : slot == SkillSlot.Utility ? utility : slot == SkillSlot.Special ? special : null;
        public SkillSlot FindSkillSlot(GenericSkill skill)
        {
            for (var slot = SkillSlot.Primary; slot <= SkillSlot.Special; slot++) if (skill && GetSkill(slot) == skill) return slot;
            return SkillSlot.None;
        }
    }
}
