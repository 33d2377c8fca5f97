/*
 * Short melee touch made by the stand that places a bomb mark: its hits carry the
 * bombMarkDamageType tag and use the stand's hitbox group when one exists. The authority locks in
 * the aim direction and the stand tracker's current target, and both are serialized so every peer
 * aims the stand the same way. With a locked target the stand moves onto it; otherwise it reaches
 * out along the aim.
 */
using EntityStates;
using JJBAMod.Modules.BaseStates;
using JJBAMod.Modules.Stands;
using JJBAMod.Survivors.Kira.Components;
using R2API;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.Networking;

namespace JJBAMod.Survivors.Kira.SkillStates
{
    public class FirstBombTouch : BaseMeleeAttack
    {
        public static float standReach = 4f;

        private Vector3 touchDirection;
        /// <summary>
        /// Stored as a reference rather than a HurtBox so it can be written to and read from the
        /// network.
        /// </summary>
        private HurtBoxReference lockedTarget;
        private StandUser standUser;

        public override void OnEnter()
        {
            this.standUser = this.GetComponent<StandUser>();
            if (this.isAuthority)
            {
                this.touchDirection = this.GetAimRay().direction;
                var tracker = StandTracker.Of(this.gameObject);
                this.lockedTarget = HurtBoxReference.FromHurtBox(tracker ? tracker.GetTrackingTarget() : null);
            }

            // All melee settings are assigned before base.OnEnter so the base setup starts from
            // them; this.duration is only read after that call.
            this.hitboxGroupName = "SwordGroup";
            this.damageType = DamageTypeCombo.GenericSecondary;
            this.damageCoefficient = 1.5f;
            this.procCoefficient = 1f;
            this.pushForce = 0f;
            this.bonusForce = Vector3.zero;
            this.baseDuration = 0.5f;
            // The hit window runs from 30% to 55% of the swing, and early exit is allowed from
            // 60%.
            this.attackStartPercentTime = 0.3f;
            this.attackEndPercentTime = 0.55f;
            this.earlyExitPercentTime = 0.6f;
            this.hitStopDuration = 0f;
            this.aimUser = false;
            this.attackRecoil = 0.3f;
            this.hitHopVelocity = 0f;
            this.swingSoundString = KiraSounds.touchSwing;
            this.muzzleString = "SwingRight";
            this.playbackRateParam = "Slash.playbackRate";
            this.swingEffectPrefab = KiraAssets.punchSwingEffect;
            this.hitEffectPrefab = KiraAssets.punchHitImpactEffect;
            this.impactSound = KiraAssets.touchHitSoundEvent.index;

            if (this.standUser)
            {
                this.standUser.UseStand(15f);
            }

            if (this.standUser)
            {
                // The swing sound plays from the stand object instead of from the character.
                this.swingSoundSource = this.standUser.StandObject;
            }

            base.OnEnter();

            if (this.standUser)
            {
                var target = this.lockedTarget.ResolveHurtBox();
                if (target)
                {
                    // The third argument is the moment the hit window opens,
                    // attackStartPercentTime times duration; for a 0.5 s swing that is 0.15 s.
                    this.standUser.BeginTargetedAction(target, this.duration, this.attackStartPercentTime * this.duration);
                }
                else
                {
                    this.standUser.BeginAction(this.touchDirection, standReach, this.duration);
                }
                this.standUser.PlayStandAnimation("Touch");
            }
        }

        protected override void ModifyOverlapAttack(OverlapAttack attack)
        {
            base.ModifyOverlapAttack(attack);
            DamageAPI.AddModdedDamageType(attack, KiraAssets.bombMarkDamageType);

            if (this.standUser && this.standUser.hitBoxGroup)
            {
                attack.hitBoxGroup = this.standUser.hitBoxGroup;
            }
        }

        /// <summary>
        /// Left empty so no swing effect spawns for the touch.
        /// </summary>
        protected override void PlaySwingEffect()
        {
        }

        protected override void PlayAttackAnimation()
        {
            this.PlayCrossfade("Gesture, Override", "StandTouch", this.playbackRateParam, this.duration, 0.1f * this.duration);
        }

        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            writer.Write(this.touchDirection);
            writer.Write(this.lockedTarget);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            this.touchDirection = reader.ReadVector3();
            this.lockedTarget = reader.ReadHurtBoxReference();
        }
    }
}
