// Plain stand-in for the host (game/engine/loader/modding library), written for this project.
using System;
using System.Collections.Generic;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace EntityStates
{
    public enum InterruptPriority { Any, Skill, PrioritySkill, Pain, Stun, Frozen, Vehicle, Death }
    public struct SerializableEntityStateType
    {
        public Type stateType;
        public SerializableEntityStateType(Type stateType) { this.stateType = stateType; }
    }
    public class EntityState
    {
        public EntityStateMachine outer;
        public float fixedAge, age;
        public GameObject gameObject => outer is null ? null : outer.gameObject;
        public Transform transform => outer is null ? null : outer.transform;
        public bool isAuthority => true;
        public CharacterBody characterBody => Common<CharacterBody>();
        public HealthComponent healthComponent => Common<HealthComponent>();
        public ModelLocator modelLocator => Common<ModelLocator>();
        public InputBankTest inputBank => Common<InputBankTest>();
        public CharacterMotor characterMotor => Common<CharacterMotor>();
        public CharacterDirection characterDirection => Common<CharacterDirection>();
        public CameraTargetParams cameraTargetParams => Common<CameraTargetParams>();
        public SkillLocator skillLocator => Common<SkillLocator>();
        T Common<T>() where T : Component => outer is null ? null : outer.Common<T>();
        public T GetComponent<T>() where T : Component => outer ? outer.GetComponent<T>() : null;
        public virtual void OnEnter() { }
        public virtual void OnExit() { }
        public virtual void FixedUpdate() => fixedAge += Time.fixedDeltaTime;
        public virtual void Update() => age += Time.deltaTime;
        public virtual void OnSerialize(NetworkWriter writer) { }
        public virtual void OnDeserialize(NetworkReader reader) { }
        public virtual InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Any;
        protected static void Destroy(UnityEngine.Object obj) => UnityEngine.Object.Destroy(obj);
        public Ray GetAimRay() => inputBank ? new Ray(inputBank.aimOrigin, inputBank.aimDirection) : new Ray(transform.position, transform.forward);
        public TeamIndex GetTeam() => TeamComponent.GetObjectTeam(gameObject);
        protected Animator GetModelAnimator() => modelLocator && modelLocator.modelTransform ? modelLocator.modelTransform.GetComponent<Animator>() : null;
        protected void PlayAnimation(string layerName, string stateName, string playbackRateParam, float duration, float transitionTime)
        {
            var animator = GetModelAnimator();
            if (animator) animator.Play(stateName);
        }
        protected void PlayCrossfade(string layerName, string stateName, string playbackRateParam, float duration, float crossfadeDuration)
            => PlayAnimation(layerName, stateName, playbackRateParam, duration, crossfadeDuration);
        protected void StopMoving()
        {
            if (characterMotor) characterMotor.moveDirection = Vector3.zero;
        }
    }
    public class BaseState : EntityState
    {
        protected float attackSpeedStat = 1f, damageStat, moveSpeedStat;
        public override void OnEnter()
        {
            var body = characterBody;
            if (!body) return;
            attackSpeedStat = body.attackSpeed;
            damageStat = body.damage;
            moveSpeedStat = body.moveSpeed;
        }
        protected bool RollCrit() => characterBody && characterBody.RollCrit();
        protected void StartAimMode(float duration = 2f, bool snap = false)
        {
            if (!inputBank || !characterDirection) return;
            var aim = inputBank.aimDirection;
            aim.y = 0f;
            if (aim != Vector3.zero) characterDirection.forward = aim;
        }
    }
    public class BaseSkillState : BaseState
    {
        public GenericSkill activatorSkillSlot;
        protected bool IsKeyDownAuthority() => skillLocator && inputBank && inputBank.Button(skillLocator.FindSkillSlot(activatorSkillSlot)).down;
    }
    public class Idle : EntityState { }
    // Moves and jumps from the input bank, and fires the four skills from its buttons.
    public class GenericCharacterMain : BaseState
    {
        public static float jumpSpeed = 16f;
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            var bank = inputBank;
            if (!bank) return;
            if (characterMotor)
            {
                characterMotor.moveDirection = bank.moveVector;
                if (bank.jump.justPressed && characterMotor.isGrounded) characterMotor.velocity.y = jumpSpeed;
            }
            if (characterDirection) characterDirection.moveVector = bank.moveVector;
            if (!skillLocator) return;
            Fire(skillLocator.primary, bank.skill1);
            Fire(skillLocator.secondary, bank.skill2);
            Fire(skillLocator.utility, bank.skill3);
            Fire(skillLocator.special, bank.skill4);
        }
        static void Fire(GenericSkill skill, InputBankTest.ButtonState button)
        {
            if (skill && skill.skillDef && (skill.skillDef.mustKeyPress ? button.justPressed : button.down)) skill.ExecuteIfReady();
        }
        public override void OnExit() => StopMoving();
    }
    public class SpawnTeleporterState : BaseState
    {
        public static float duration = 0.2f;
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (fixedAge >= duration) outer.SetNextStateToMain();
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
}
namespace EntityStates.Commando
{
    public class DodgeState : BaseState { public static float dodgeFOV = 80f; }
}
namespace EntityStates.Loader
{
    internal static class LoaderStates { }
}
namespace RoR2
{
    using EntityStates;
    public class EntityStateMachine : MonoBehaviour
    {
        public string customName;
        public SerializableEntityStateType initialStateType, mainStateType;
        public EntityState state { get; private set; }
        EntityState nextState;
        // Found once, like the game's common components, so a state that exits while the body is destroyed still reaches them.
        readonly Dictionary<Type, Component> common = new Dictionary<Type, Component>();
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
            => Array.Find(gameObject.GetComponents<EntityStateMachine>(), m => m.customName == customName);
        void Start()
        {
            if (state == null && nextState == null) SetState(EntityStateCatalog.InstantiateState(initialStateType.stateType != null ? initialStateType : mainStateType));
        }
        void FixedUpdate()
        {
            if (nextState != null) SetState(nextState);
            state?.FixedUpdate();
        }
        void Update() => state?.Update();
        void OnDestroy()
        {
            var last = state;
            state = null;
            last?.OnExit();
        }
        // outer is set before OnEnter, so a state may use the body's components before base.OnEnter.
        public void SetState(EntityState newState)
        {
            var old = state;
            nextState = state = null;
            old?.OnExit();
            newState.outer = this;
            state = newState;
            newState.OnEnter();
        }
        public void SetNextState(EntityState newState) => nextState = newState;
        public void SetNextStateToMain() => SetNextState(EntityStateCatalog.InstantiateState(mainStateType));
        public bool HasPendingState() => nextState != null;
        public bool CanInterruptState(InterruptPriority priority) => (nextState ?? state) == null || (nextState ?? state).GetMinimumInterruptPriority() <= priority;
        public bool SetInterruptState(EntityState newState, InterruptPriority priority)
        {
            if (!CanInterruptState(priority)) return false;
            SetNextState(newState);
            return true;
        }
        public bool IsInMainState() => state != null && state.GetType() == (mainStateType.stateType ?? typeof(Idle));
    }
    public static class EntityStateCatalog
    {
        static readonly HashSet<Type> types = new HashSet<Type>();
        public static IEnumerable<Type> stateTypes => types;
        internal static void SetStateTypes(IEnumerable<Type> list)
        {
            types.Clear();
            types.UnionWith(list);
        }
        public static EntityState InstantiateState(SerializableEntityStateType type) => (EntityState)Activator.CreateInstance(type.stateType ?? typeof(Idle));
    }
}
