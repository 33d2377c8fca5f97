/*
 * Dispatches the bomb skill on the authority. If the tracker already holds a marked target, it
 * moves to detonation; otherwise it gives back the stock just spent and moves to the touch that
 * places a mark.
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
    public class FirstBomb : BaseSkillState
    {
        public override void OnEnter()
        {
            base.OnEnter();
            if (!this.isAuthority)
            {
                return;
            }

            var tracker = this.GetComponent<KiraBombTracker>();
            if (tracker && tracker.HasTarget)
            {
                this.outer.SetNextState(new FirstBombDetonate());
                return;
            }

            if (this.activatorSkillSlot)
            {
                // Returning the stock means placing a mark does not use up a charge.
                this.activatorSkillSlot.AddOneStock();
            }

            this.outer.SetNextState(new FirstBombTouch());
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Skill;
        }
    }
}
