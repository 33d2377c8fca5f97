/*
 * Utility dash that sets off a blast just behind the character at the start, then drives
 * horizontal velocity along a fixed direction at a speed that eases down over half a second.
 * OnEnter picks the direction on the authority, applies the starting velocity and fires the blast,
 * and the server grants short armor and invincibility buffs. FixedUpdate recomputes the speed,
 * keeps the character facing the dash and moves the field of view back toward normal, and OnExit
 * clears the override. The direction is serialized so other peers dash the same way.
 */
using System.Linq;
using EntityStates;
using EntityStates.Commando;
using JJBAMod.Modules.BaseStates;
using JJBAMod.Modules.Stands;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.Networking;

namespace JJBAMod.Survivors.Kira.SkillStates
{
    public class BombDash : BaseSkillState
    {
        public static float duration = 0.5f;

        public static float initialSpeedCoefficient = 6f;
        public static float finalSpeedCoefficient = 2.5f;

        public static string dodgeSoundString = KiraSounds.bombDashLaunch;

        public static float dodgeFOV = DodgeState.dodgeFOV;

        private float dashSpeed;
        private Vector3 forwardDirection;
        /// <summary>
        /// Position from the previous tick; subtracting it from the current position gives the
        /// actual direction of travel.
        /// </summary>
        private Vector3 previousPosition;

        public override void OnEnter()
        {
            base.OnEnter();

            if (this.isAuthority && this.inputBank && this.characterDirection)
            {
                // With no movement input the character dashes the way it faces; the chosen vector
                // is normalized so the speed comes only from dashSpeed.
                this.forwardDirection = ((this.inputBank.moveVector == Vector3.zero) ? this.characterDirection.forward : this.inputBank.moveVector).normalized;
            }

            RecalculateDashSpeed();

            if (this.characterMotor && this.characterDirection)
            {
                this.characterMotor.velocity.y = 0f;
                this.characterMotor.velocity = forwardDirection * dashSpeed;
            }

            Vector3 startVelocity = this.characterMotor ? this.characterMotor.velocity : Vector3.zero;
            // Seeded one velocity step behind the start, so the first FixedUpdate already sees a
            // travel direction that matches the launch velocity.
            this.previousPosition = this.transform.position - startVelocity;

            PlayAnimation("FullBody, Override", "Roll", "Roll.playbackRate", duration, 0f);
            Util.PlaySound(dodgeSoundString, this.gameObject);
            Util.PlaySound(KiraSounds.bombDashExplosion, this.gameObject);

            var standUser = this.GetComponent<StandUser>();
            if (standUser)
            {
                standUser.EndAction();
                standUser.UseStand(20f);
                standUser.PlayStandAnimation("Detonate");
            }

            if (this.isAuthority)
            {
                this.Explode();
            }

            if (NetworkServer.active)
            {
                // These buffs are applied only on the server; with duration 0.5 the armor lasts
                // 1.5 s and the invincibility 0.25 s.
                this.characterBody.AddTimedBuff(KiraBuffs.armorBuff, 3f * duration);
                this.characterBody.AddTimedBuff(RoR2Content.Buffs.HiddenInvincibility, 0.5f * duration);
            }
        }

        private void Explode()
        {
            // Centred 1.5 units behind the feet along the dash direction, with radius 7, three
            // times damage and no falloff, so every hit in range takes the same damage.
            Vector3 position = this.characterBody.footPosition - forwardDirection * 1.5f;

            var blastAttack = new BlastAttack();
            blastAttack.attacker = this.gameObject;
            blastAttack.inflictor = this.gameObject;
            blastAttack.teamIndex = this.GetTeam();
            blastAttack.position = position;
            blastAttack.radius = 7f;
            blastAttack.baseDamage = 3f * this.damageStat;
            blastAttack.baseForce = 800f;
            blastAttack.crit = this.RollCrit();
            blastAttack.procCoefficient = 1f;
            blastAttack.falloffModel = RoR2.BlastAttack.FalloffModel.None;
            blastAttack.damageType = DamageTypeCombo.GenericUtility;
            blastAttack.attackerFiltering = AttackerFiltering.NeverHitSelf;
            blastAttack.Fire();

            if (KiraAssets.bombExplosionEffect)
            {
                var effectData = new EffectData();
                effectData.origin = position;
                effectData.scale = 7f;
                EffectManager.SpawnEffect(KiraAssets.bombExplosionEffect, effectData, true);
            }
        }

        private void RecalculateDashSpeed()
        {
            // Eases the multiplier from 6 at the start to 2.5 at the end. For example, at fixedAge
            // 0.25 it is 4.25, which with a move speed of 7 gives 29.75. Mathf.Lerp clamps its
            // input, so past the end the multiplier stays at 2.5.
            this.dashSpeed = this.moveSpeedStat * Mathf.Lerp(initialSpeedCoefficient, finalSpeedCoefficient, this.fixedAge / duration);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            RecalculateDashSpeed();

            if (this.characterDirection)
            {
                this.characterDirection.forward = this.forwardDirection;
            }

            if (this.cameraTargetParams)
            {
                // The field of view moves from the dodge value back to 60 over the course of the
                // dash.
                this.cameraTargetParams.fovOverride = Mathf.Lerp(dodgeFOV, 60f, this.fixedAge / duration);
            }

            Vector3 moveDirection = (this.transform.position - this.previousPosition).normalized;
            if (this.characterMotor && this.characterDirection && moveDirection != Vector3.zero)
            {
                Vector3 dashVelocity = moveDirection * this.dashSpeed;
                // Only the part of the actual travel that lies along the dash direction counts,
                // and backward motion is clamped to zero. A collision can therefore slow the dash
                // but cannot reverse it, and the vertical part is then removed.
                float forwardSpeed = Mathf.Max(Vector3.Dot(dashVelocity, this.forwardDirection), 0f);
                dashVelocity = this.forwardDirection * forwardSpeed;
                dashVelocity.y = 0f;
                this.characterMotor.velocity = dashVelocity;
            }
            this.previousPosition = base.transform.position;

            if (this.isAuthority && this.fixedAge >= duration)
            {
                this.outer.SetNextStateToMain();
                return;
            }
        }

        public override void OnExit()
        {
            if (this.cameraTargetParams)
            {
                this.cameraTargetParams.fovOverride = -1f;
            }

            base.OnExit();
            this.characterMotor.disableAirControlUntilCollision = false;
        }

        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            writer.Write(this.forwardDirection);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            this.forwardDirection = reader.ReadVector3();
        }
    }
}
