/*
 * Entry state for the Bites the Dust skill, and on the authority it branches on whether
 * KiraBitesTheDust holds a save. With a save it rolls back and returns the machine to its main
 * state. Without one it refunds the consumed stock and moves into BitesTheDustSave.
 */
using EntityStates;
using JJBAMod.Survivors.Kira.Components;
using JJBAMod.Survivors.Kira.SkillStates;
using JJBAMod.Modules.Stands;
using UnityEngine;
using UnityEngine.Networking;

namespace JJBAMod.Survivors.Kira.SkillStates
{
    public class BitesTheDust : BaseSkillState
    {
        public override void OnEnter()
        {
            base.OnEnter();
            // Only the authority picks the branch; other copies just run base.OnEnter.
            if (!isAuthority) return;

            KiraBitesTheDust rewind = GetComponent<KiraBitesTheDust>();
            if (rewind && rewind.HasSave)
            {
                // A save exists: roll back to it
                rewind.AuthorityRollBack(true);
                // Leaves the state right away, so the weapon machine is free once the rollback
                // starts.
                outer.SetNextStateToMain();
            }
            else
            {
                // Activation already spent the stock, so this returns it: 1 → 0 → 1. The next
                // press can then spend it on the rollback.
                if (activatorSkillSlot) activatorSkillSlot.AddOneStock(); // saving doesn't use up the charge
                outer.SetNextState(new BitesTheDustSave());
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // Skill priority: higher-priority states can interrupt it.
            return InterruptPriority.Skill;
        }
    }
}
