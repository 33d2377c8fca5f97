/*
 * Runs one timed melee swing as an entity state. OnEnter scales the duration by attack speed and
 * builds an OverlapAttack from the subclass's fields. FixedUpdate then advances a stopwatch, opens
 * the hit window, fires the attack on the authority each tick inside the window, and returns to
 * the main state once the duration is reached. A hit can play a sound, give an airborne hop and
 * start a hit stop. The hit stop zeroes the motor and holds the stopwatch, and the saved velocity
 * comes back when the pause ends or the state exits.
 */
using EntityStates;
using RoR2;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.Networking;

namespace JJBAMod.Modules.BaseStates
{
    // One swing of a melee combo. The subclass sets the fields, then calls base.OnEnter, which builds
    // the attack from them and sets duration. swingIndex is the combo step the SteppedSkillDef hands in.
    public abstract class BaseMeleeAttack : BaseSkillState, SteppedSkillDef.IStepSetter
    {
        /// <summary>
        /// SetStep writes it, and OnSerialize and OnDeserialize carry it, so each copy of the state
        /// sees the same combo step.
        /// </summary>
        public int swingIndex;

        protected string hitboxGroupName, swingSoundString, hitSoundString, muzzleString, playbackRateParam;
        protected DamageTypeCombo damageType;
        protected float damageCoefficient, procCoefficient, pushForce, baseDuration, hitStopDuration, hitHopVelocity;
        protected float attackStartPercentTime, attackEndPercentTime, earlyExitPercentTime;
        // Camera kick of a swing, mostly upward.
        protected float attackRecoil;
        protected Vector3 bonusForce;
        protected bool aimUser = true;
        protected GameObject swingSoundSource, swingEffectPrefab, hitEffectPrefab;
        protected NetworkSoundEventIndex impactSound;

        protected float duration;
        private OverlapAttack attack;
        private float stopwatch, hitPauseTimer;
        private bool swung, hopped;
        private Vector3 storedVelocity;

        public void SetStep(int i) => swingIndex = i;

        public override void OnEnter()
        {
            base.OnEnter();
            // For example, a baseDuration of 1.2 at attack speed 1.5 gives 0.8 s; every
            // percent-time field is a fraction of this scaled value.
            duration = baseDuration / attackSpeedStat;
            PlayAttackAnimation();

            // Damage and the crit roll are fixed here once, so every target this swing hits gets
            // the same damage and the same crit.
            attack = new OverlapAttack
            {
                attacker = gameObject,
                inflictor = gameObject,
                teamIndex = GetTeam(),
                damage = damageCoefficient * damageStat,
                procCoefficient = procCoefficient,
                damageType = damageType,
                hitEffectPrefab = hitEffectPrefab,
                forceVector = bonusForce,
                pushAwayForce = pushForce,
                hitBoxGroup = FindHitBoxGroup(hitboxGroupName),
                isCrit = RollCrit(),
                impactSound = impactSound,
            };
            // Subclasses can change the attack here after the base fields are set and before its
            // first Fire.
            ModifyOverlapAttack(attack);
        }

        protected virtual void ModifyOverlapAttack(OverlapAttack attack) { }

        protected abstract void PlayAttackAnimation();

        protected virtual void PlaySwingEffect()
        {
            if (!swingEffectPrefab) return;
            Transform muzzle = FindModelChild(muzzleString);
            if (!muzzle) muzzle = transform;
            EffectManager.SpawnEffect(swingEffectPrefab, new EffectData { origin = muzzle.position, rotation = muzzle.rotation, rootObject = gameObject }, false);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            // Hit stop holds the swing and the user in place for a moment after a hit.
            if (hitPauseTimer > 0f)
            {
                hitPauseTimer -= Time.fixedDeltaTime;
                // Velocity stays zero while the pause lasts and the stored velocity returns on the
                // tick it runs out; the early return keeps the stopwatch still, so a hit stop
                // lengthens the swing in real time.
                if (characterMotor) characterMotor.velocity = hitPauseTimer > 0f ? Vector3.zero : storedVelocity;
                return;
            }
            stopwatch += Time.fixedDeltaTime;

            if (aimUser && characterDirection)
            {
                Vector3 aim = GetAimRay().direction;
                // Flattened so the user turns only about the vertical axis; an aim straight up or
                // down leaves the facing as it was.
                aim.y = 0f;
                if (aim != Vector3.zero) characterDirection.forward = aim.normalized;
            }

            // The window opens at attackStartPercentTime; even a window shorter than a step fires once.
            if (stopwatch >= duration * attackStartPercentTime && (!swung || stopwatch <= duration * attackEndPercentTime))
            {
                // For example, with duration 0.8, start 0.2 and end 0.4, the swing begins at 0.16
                // s and fires every tick up to 0.32 s.
                if (!swung) BeginSwing();
                // Fire returns true when it hit something on this tick, which starts the hit
                // response.
                if (isAuthority && attack.Fire()) OnHitEnemyAuthority();
            }

            // Only the authority moves the state machine on, after duration measured without
            // hit-stop time.
            if (isAuthority && stopwatch >= duration) outer.SetNextStateToMain();
        }

        private void BeginSwing()
        {
            swung = true;
            if (!string.IsNullOrEmpty(swingSoundString)) Util.PlaySound(swingSoundString, swingSoundSource ? swingSoundSource : gameObject);
            PlaySwingEffect();
            // For example, an attackRecoil of 2 passes -2 to -4 as the vertical range and -1 to 1
            // as the sideways range.
            AddRecoil(-attackRecoil, -2f * attackRecoil, -0.5f * attackRecoil, 0.5f * attackRecoil);
        }

        private void OnHitEnemyAuthority()
        {
            if (!string.IsNullOrEmpty(hitSoundString)) Util.PlaySound(hitSoundString, gameObject);

            // The hop keeps an airborne user up while hitting; once per swing.
            if (!hopped && hitHopVelocity > 0f && characterMotor && !characterMotor.isGrounded)
            {
                hopped = true;
                // Ungrounding first keeps the upward velocity from being cancelled by ground
                // snapping.
                characterMotor.Motor.ForceUnground(0.1f);
                characterMotor.velocity.y = hitHopVelocity;
            }

            if (hitStopDuration > 0f && characterMotor)
            {
                storedVelocity = characterMotor.velocity;
                // The pause shrinks with attack speed, so 0.1 s at speed 2 lasts 0.05 s; no Fire
                // runs during a pause, so one pause never restarts another.
                hitPauseTimer = hitStopDuration / attackSpeedStat;
            }
        }

        public override void OnExit()
        {
            // Leaving mid-pause would otherwise keep the velocity at the zero set during the hit
            // stop.
            if (hitPauseTimer > 0f && characterMotor) characterMotor.velocity = storedVelocity;
            base.OnExit();
        }

        // The next combo step may cut in after earlyExitPercentTime.
        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // Before this point only Skill priority or higher can interrupt; for example, with
            // duration 0.8 and an early exit of 0.6, anything may take over after 0.48 s.
            return stopwatch >= duration * earlyExitPercentTime ? InterruptPriority.Any : InterruptPriority.Skill;
        }

        /// <summary>
        /// Returns the first group on the model with a matching name, or null when the model or a
        /// match is missing.
        /// </summary>
        private HitBoxGroup FindHitBoxGroup(string groupName)
        {
            Transform model = modelLocator ? modelLocator.modelTransform : null;
            if (!model) return null;
            foreach (HitBoxGroup group in model.GetComponents<HitBoxGroup>())
            {
                if (group.groupName == groupName) return group;
            }
            return null;
        }

        /// <summary>
        /// Returns null without a model or ChildLocator; PlaySwingEffect then falls back to the
        /// body's own transform.
        /// </summary>
        private Transform FindModelChild(string childName)
        {
            Transform model = modelLocator ? modelLocator.modelTransform : null;
            ChildLocator childLocator = model ? model.GetComponent<ChildLocator>() : null;
            return childLocator ? childLocator.FindChild(childName) : null;
        }

        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            // Written after the base data, in the same order OnDeserialize reads it back.
            writer.WritePackedUInt32((uint)swingIndex);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            swingIndex = (int)reader.ReadPackedUInt32();
        }
    }
}
