// Plain stand-in for the host (game/engine/loader/modding library), written for this project.
using System;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;
namespace EntityStates;
public enum InterruptPriority { Any, Skill, PrioritySkill, Stun, Frozen, Death }
public struct SerializableEntityStateType
{
    public Type stateType;
    public SerializableEntityStateType(Type stateType) => this.stateType = stateType;
}
public class EntityState
{
    public EntityStateMachine outer;
    public float fixedAge;
    public GameObject gameObject => outer is null ? null : outer.gameObject;
    public Transform transform => outer is null ? null : outer.transform;
    /// <summary>
    /// This is always true in this stub. In the game it is true only on the instance that has
    /// network authority over the object.
    /// </summary>
    public bool isAuthority => true;
    public CharacterBody characterBody => Common<CharacterBody>();
    public HealthComponent healthComponent => Common<HealthComponent>();
    public ModelLocator modelLocator => Common<ModelLocator>();
    public InputBankTest inputBank => Common<InputBankTest>();
    public CharacterMotor characterMotor => Common<CharacterMotor>();
    public CharacterDirection characterDirection => Common<CharacterDirection>();
    public CameraTargetParams cameraTargetParams => Common<CameraTargetParams>();
    public SkillLocator skillLocator => Common<SkillLocator>();
    T Common<T>() where T : Component => outer?.Common<T>();
    public T GetComponent<T>() where T : Component => outer ? outer.GetComponent<T>() : null;
    public virtual void OnEnter() { }
    public virtual void OnExit() { }
    public virtual void FixedUpdate() => fixedAge += Time.fixedDeltaTime;
    public virtual void OnSerialize(NetworkWriter writer) { }
    public virtual void OnDeserialize(NetworkReader reader) { }
    public virtual InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Any;
    protected static void Destroy(UnityEngine.Object obj) => UnityEngine.Object.Destroy(obj);
    public Ray GetAimRay() => inputBank ? new Ray(inputBank.aimOrigin, inputBank.aimDirection) : new Ray(transform.position, transform.forward);
    public TeamIndex GetTeam() => TeamComponent.GetObjectTeam(gameObject);
    protected Animator GetModelAnimator() => modelLocator && modelLocator.modelTransform ? modelLocator.modelTransform.GetComponent<Animator>() : null;
    /// <summary>
    /// Only the state name is used. The layer, the playback-rate parameter and the durations are
    /// ignored, whereas the game plays on the named layer and sets the rate parameter from the
    /// duration.
    /// </summary>
    protected void PlayAnimation(string layerName, string stateName, string playbackRateParam, float duration, float transitionTime)
    {
        if (GetModelAnimator() is var animator && animator) animator.Play(stateName);
    }
    /// <summary>
    /// This plays the state at once with no blend, unlike the game, which crossfades into it over
    /// the given time.
    /// </summary>
    protected void PlayCrossfade(string layerName, string stateName, string playbackRateParam, float duration, float crossfadeDuration)
        => PlayAnimation(layerName, stateName, playbackRateParam, duration, crossfadeDuration);
    protected void StopMoving() { if (characterMotor) characterMotor.moveDirection = Vector3.zero; }
}
public class BaseState : EntityState
{
    protected float attackSpeedStat = 1f, damageStat, moveSpeedStat;
    public override void OnEnter()
    {
        if (characterBody is var b && b) (attackSpeedStat, damageStat, moveSpeedStat) = (b.attackSpeed, b.damage, b.moveSpeed);
    }
    protected bool RollCrit() => characterBody && characterBody.RollCrit();
    protected void AddRecoil(float verticalMin, float verticalMax, float horizontalMin, float horizontalMax)
    {
        if (cameraTargetParams) cameraTargetParams.AddRecoil(verticalMin, verticalMax, horizontalMin, horizontalMax);
    }
    /// <summary>
    /// Duration and snap are ignored here. The body turns to the flat aim direction once, while the
    /// game keeps it aiming for the duration.
    /// </summary>
    protected void StartAimMode(float duration, bool snap)
    {
        if (!inputBank || !characterDirection) return;
        var aim = inputBank.aimDirection;
        aim.y = 0f;
        if (aim != Vector3.zero) characterDirection.forward = aim;
    }
}
public class BaseSkillState : BaseState { public GenericSkill activatorSkillSlot; }
public class Idle : EntityState { }
// Moves from the input bank, and fires the four skills from its buttons.
public class GenericCharacterMain : BaseState
{
    public override void FixedUpdate()
    {
        base.FixedUpdate();
        var bank = inputBank;
        if (!bank) return;
        if (characterMotor) characterMotor.moveDirection = bank.moveVector;
        if (characterDirection) characterDirection.moveVector = bank.moveVector;
        if (!skillLocator) return;
        Fire(skillLocator.primary, ref bank.skill1);
        Fire(skillLocator.secondary, ref bank.skill2);
        Fire(skillLocator.utility, ref bank.skill3);
        Fire(skillLocator.special, ref bank.skill4);
    }
    // A skill that must be key-pressed fires once a press, as soon as it can; others fire while the button is down.
    static void Fire(GenericSkill skill, ref InputBankTest.ButtonState button)
    {
        if (skill && skill.skillDef && button.down && !(skill.skillDef.mustKeyPress && button.hasPressBeenClaimed) && skill.ExecuteIfReady())
            button.hasPressBeenClaimed = true;
    }
    public override void OnExit() => StopMoving();
}
public class SpawnTeleporterState : BaseState
{
    public override void FixedUpdate()
    {
        base.FixedUpdate();
        if (fixedAge >= 0.2f) outer.SetNextStateToMain();
    }
    public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Death;
}
// The health component removes the body after its corpse time.
public class GenericCharacterDeath : BaseState
{
    public override void OnEnter() => StopMoving();
    public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Death;
}
public class StunState : BaseState
{
    public float stunDuration = 1f;
    public override void OnEnter() => StopMoving();
    public override void FixedUpdate()
    {
        base.FixedUpdate();
        if (fixedAge >= stunDuration) outer.SetNextStateToMain();
    }
    public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Frozen;
}
