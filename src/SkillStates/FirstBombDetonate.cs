/*
 * Detonates the bomb on the marked target. It plays the click, the voice line and the stand
 * gesture, then on the authority reads the tracker's target, clears it and fires a large blast
 * there. The state gets shorter with higher attack speed, and the authority returns to the main
 * state when it ends.
 */
using EntityStates;
using JJBAMod.Modules.Stands;
using JJBAMod.Survivors.Kira.Components;
using R2API;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.Networking;

namespace JJBAMod.Survivors.Kira.SkillStates
{
    public class FirstBombDetonate : BaseSkillState
    {
        public static float baseDuration = 0.35f;

        private float duration;

        public override void OnEnter()
        {
            base.OnEnter();

            // At attack speed 1.5 the state lasts 0.35 / 1.5 ≈ 0.233 s.
            this.duration = baseDuration / this.attackSpeedStat;
            this.PlayAnimation("Gesture, Override", "Detonate", "ShootGun.playbackRate", this.duration, 0f);
            Util.PlaySound(KiraSounds.detonateClick, this.gameObject);
            Util.PlaySound(KiraSounds.DetonateLine(), this.gameObject);

            var standUser = this.GetComponent<StandUser>();
            if (standUser)
            {
                standUser.UseStand(0f);
                standUser.BeginAction(this.GetAimRay().direction, reach: 0.8f, duration: this.duration);
                standUser.PlayStandAnimation("Detonate");
            }

            if (this.isAuthority)
            {
                // The target is read before ClearTarget. The mark is cleared even when no live
                // target remains, and in that case no blast fires.
                HealthComponent healthComponent = this.GetComponent<KiraBombTracker>() ? this.GetComponent<KiraBombTracker>().Target : null;
                var tracker = this.GetComponent<KiraBombTracker>();
                if (tracker)
                {
                    tracker.ClearTarget();
                }

                if (healthComponent)
                {
                    this.Detonate(healthComponent);
                }
            }
        }

        private void Detonate(HealthComponent target)
        {
            // Falls back to the object's transform when the target has no body.
            Vector3 position = target.body ? target.body.corePosition : target.transform.position;

            var blastAttack = new BlastAttack();
            blastAttack.attacker = this.gameObject;
            blastAttack.inflictor = this.gameObject;
            blastAttack.teamIndex = this.GetTeam();
            blastAttack.position = position;
            // Radius 9 and nine times damage with no falloff, and an upward push of 600 is added
            // on top of the base force.
            blastAttack.radius = 9f;
            blastAttack.baseDamage = 9f * this.damageStat;
            blastAttack.baseForce = 1000f;
            blastAttack.bonusForce = Vector3.up * 600f;
            blastAttack.crit = this.RollCrit();
            blastAttack.procCoefficient = 1f;
            blastAttack.falloffModel = RoR2.BlastAttack.FalloffModel.None;
            blastAttack.damageType = DamageTypeCombo.GenericSecondary;
            blastAttack.damageColorIndex = DamageColorIndex.Default;
            blastAttack.attackerFiltering = AttackerFiltering.NeverHitSelf;
            DamageAPI.AddModdedDamageType(blastAttack, KiraAssets.bombDetonateDamageType);
            blastAttack.Fire();

            if (KiraAssets.bombExplosionEffect)
            {
                var effectData = new EffectData();
                effectData.origin = position;
                effectData.scale = 9f;
                EffectManager.SpawnEffect(KiraAssets.bombExplosionEffect, effectData, true);
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            if (this.isAuthority && this.fixedAge >= this.duration)
            {
                this.outer.SetNextStateToMain();
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // PrioritySkill keeps ordinary skill inputs from cutting the detonation short.
            return InterruptPriority.PrioritySkill;
        }
    }
}
