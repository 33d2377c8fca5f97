// Plain stand-in for the host (game/engine/loader/modding library), written for this project.
using System;
using EntityStates;
using UnityEngine;
namespace RoR2.Skills;
public class SkillDef : ScriptableObject
{
    public class BaseSkillInstanceData { }
    public string skillName, skillNameToken, skillDescriptionToken, activationStateMachineName;
    public string[] keywordTokens;
    public Sprite icon;
    public SerializableEntityStateType activationState;
    public InterruptPriority interruptPriority = InterruptPriority.Any;
    public float baseRechargeInterval = 1f;
    public int baseMaxStock = 1, rechargeStock = 1, requiredStock = 1, stockToConsume = 1;
    public bool resetCooldownTimerOnUse, fullRestockOnAssign = true, dontAllowPastMaxStocks, mustKeyPress, beginSkillCooldownOnSkillEnd,
        isCombatSkill = true, canceledFromSprinting, cancelSprintingOnActivation = true, forceSprintDuringState;
    public virtual BaseSkillInstanceData OnAssigned(GenericSkill skillSlot) => null;
    public virtual bool IsReady(GenericSkill skillSlot) => skillSlot.stock >= requiredStock;
    internal bool CanExecute(GenericSkill skillSlot) => IsReady(skillSlot) && skillSlot.stateMachine is var m && m && !m.HasPendingState() && m.CanInterruptState(interruptPriority);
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
        (data.step, data.sinceStateEnd) = ((data.step + 1) % Math.Max(1, stepCount), 0f);
    }
    // Past the grace time after the step's state has ended, the combo starts over.
    public override void OnFixedUpdate(GenericSkill skillSlot)
    {
        if (skillSlot.skillInstanceData is not InstanceData data) return;
        var machine = skillSlot.stateMachine;
        if (machine && (machine.HasPendingState() || machine.state?.GetType() == activationState.stateType)) data.sinceStateEnd = 0f;
        else if ((data.sinceStateEnd += Time.fixedDeltaTime) > stepGraceDuration) data.step = 0;
    }
}
public class SkillFamily : ScriptableObject
{
    public struct Variant { public SkillDef skillDef; public UnlockableDef unlockableDef; }
    public Variant[] variants = new Variant[0];
}
