/*
 * Primary combo punch with two forms, chosen on the authority. When the stand can pay the cost and
 * the stand tracker has a target, the stand throws a stronger, faster punch at that target;
 * otherwise the character swings its own fist. The choice, the aim direction and the locked target
 * are serialized so all peers play the same form. swingIndex from the base combo picks alternating
 * muzzles, cycled sounds and numbered animations.
 */
using System.Linq;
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
    public class KillerQueenPunch : BaseMeleeAttack
    {
        private bool useStand;
        private Vector3 punchDirection;
        private HurtBoxReference lockedTarget;
        private StandUser standUser;

        public override void OnEnter()
        {
            this.standUser = this.GetComponent<StandUser>();
            // The cost shrinks with attack speed: 4 at speed 1 and 2 at speed 2. The 0.1 floor
            // caps it at 40 and avoids dividing by zero.
            float standPunchCost = 4f / Mathf.Max(this.characterBody.attackSpeed, 0.1f);
            if (this.isAuthority)
            {
                this.punchDirection = this.GetAimRay().direction;
                // The tracker is only consulted when the stand can afford the punch, so a stand
                // that cannot pay falls back to the fist form.
                var tracker = this.standUser && this.standUser.CanUseStand(standPunchCost) ? StandTracker.Of(this.gameObject) : null;
                var target = tracker ? tracker.GetTrackingTarget() : null;
                // A HurtBox converts to bool, so useStand is true only when a target was found.
                this.useStand = target;
                this.lockedTarget = HurtBoxReference.FromHurtBox(target);
            }

            this.hitboxGroupName = "SwordGroup";
            this.damageType = DamageTypeCombo.GenericPrimary;
            this.procCoefficient = 1f;
            this.bonusForce = Vector3.zero;
            this.attackStartPercentTime = 0.2f;
            this.attackEndPercentTime = 0.4f;
            this.earlyExitPercentTime = 0.55f;
            this.attackRecoil = 0.5f;
            this.hitSoundString = "";
            // Even swing indices use the left muzzle and odd ones the right.
            this.muzzleString = this.swingIndex % 2 == 0 ? "SwingLeft" : "SwingRight";
            this.playbackRateParam = "Slash.playbackRate";
            this.swingEffectPrefab = KiraAssets.punchSwingEffect;
            this.hitEffectPrefab = KiraAssets.punchHitImpactEffect;

            if (this.useStand)
            {
                // Stand form: twice the fist damage, a shorter base duration, a stronger push, and
                // no hit stop or hop.
                this.damageCoefficient = 2.4f;
                this.hitStopDuration = 0f;
                this.aimUser = false;
                this.pushForce = 300f;
                this.baseDuration = 0.75f;
                this.hitHopVelocity = 0f;
                // The modulo cycles through the sound arrays; with two entries, swing 3 uses index
                // 1.
                this.swingSoundString = KiraSounds.standPunchSwings[this.swingIndex % KiraSounds.standPunchSwings.Length];
                this.swingSoundSource = this.standUser.StandObject;
                this.impactSound = KiraAssets.standPunchHitSoundEvents[this.swingIndex % KiraAssets.standPunchHitSoundEvents.Length].index;
                this.standUser.UseStand(standPunchCost);
            }
            else
            {
                this.damageCoefficient = 1.2f;
                // The fist form keeps a small hit stop and a hop of 4 on hit.
                this.hitStopDuration = 0.012f;
                this.pushForce = 150f;
                this.baseDuration = 0.9f;
                this.hitHopVelocity = 4f;
                this.swingSoundString = KiraSounds.kiraPunchSwings[this.swingIndex % KiraSounds.kiraPunchSwings.Length];
                this.impactSound = KiraAssets.kiraPunchHitSoundEvent.index;
            }

            base.OnEnter();
            Util.PlaySound(KiraSounds.PunchShout(this.swingIndex), this.gameObject);

            if (this.useStand)
            {
                var target = this.lockedTarget.ResolveHurtBox();
                if (target)
                {
                    this.standUser.BeginTargetedAction(target, this.duration, this.attackStartPercentTime * this.duration);
                }
                else
                {
                    this.standUser.BeginAction(this.punchDirection, reach: 1.6f, duration: this.duration);
                }
                // Animation names are one-based, so swing 0 plays Punch1.
                this.standUser.PlayStandAnimation("Punch" + (this.swingIndex + 1));
            }
        }

        protected override void ModifyOverlapAttack(OverlapAttack attack)
        {
            base.ModifyOverlapAttack(attack);

            if (this.useStand && this.standUser && this.standUser.hitBoxGroup)
            {
                attack.hitBoxGroup = this.standUser.hitBoxGroup;
            }
        }

        protected override void PlaySwingEffect()
        {
            // Stand punches spawn no swing effect; only the fist form uses the base one.
            if (this.useStand)
            {
                return;
            }

            base.PlaySwingEffect();
        }

        protected override void PlayAttackAnimation()
        {
            if (this.useStand)
            {
                this.PlayCrossfade("Gesture, Override", "StandPunch" + (this.swingIndex + 1), this.playbackRateParam, this.duration, 0.1f * this.duration);
                return;
            }
            this.PlayCrossfade("Gesture, Override", "Slash" + (base.swingIndex + 1), this.playbackRateParam, this.duration, 0.1f * this.duration);
        }

        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            writer.Write(this.useStand);
            writer.Write(this.punchDirection);
            writer.Write(this.lockedTarget);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            this.useStand = reader.ReadBoolean();
            this.punchDirection = reader.ReadVector3();
            this.lockedTarget = reader.ReadHurtBoxReference();
        }
    }
}
