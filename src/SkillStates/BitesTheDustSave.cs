/*
 * Skill state that asks a KiraBitesTheDust component on the same object to save, plays the save
 * animation and sound, and brings the stand out for a short zero-cost action before returning to
 * the main state.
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
    public class BitesTheDustSave : BaseSkillState
    {
        /// <summary>
        /// Fixed length in seconds that is not divided by attack speed, unlike the other timed Kira
        /// states.
        /// </summary>
        public static float baseDuration = 0.6f;

        private float duration;

        public override void OnEnter()
        {
            base.OnEnter();
            duration = baseDuration;

            var bitesTheDust = this.GetComponent<KiraBitesTheDust>();
            if (bitesTheDust)
            {
                // When the component is missing this step is skipped, and the animation, sound and
                // stand action still play.
                bitesTheDust.Save();
            }

            this.PlayAnimation("Gesture, Override", "BitesTheDustSave", "ShootGun.playbackRate", duration, 0);
            Util.PlaySound(KiraSounds.bitesTheDustSave, this.gameObject);

            var standUser = this.GetComponent<StandUser>();
            if (standUser)
            {
                standUser.UseStand(0f);
                standUser.BeginAction(this.GetAimRay().direction, reach: 1f, duration: duration);
                standUser.PlayStandAnimation("BitesTheDustStart");
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            // Only the authority leaves the state once the full duration has passed.
            if (this.isAuthority && this.fixedAge >= this.duration)
            {
                this.outer.SetNextStateToMain();
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Skill;
        }
    }
}
