/*
 * Reports whether the stand allows First Bomb. While the bomb tracker has a target, the skill is
 * blocked only by a broken or sealed stand and the base rule is not consulted; otherwise the base
 * rule decides.
 */
using JJBAMod.Modules.Stands;
using JJBAMod.Survivors.Kira.Components;
using RoR2;
using UnityEngine;

namespace JJBAMod.Survivors.Kira
{
    public class FirstBombSkillDef : StandSkillDef
    {
        protected override bool StandAvailable(GenericSkill skillSlot)
        {
            CharacterBody body = skillSlot.characterBody;
            StandUser standUser = body ? body.GetComponent<StandUser>() : null;
            KiraBombTracker tracker = body ? body.GetComponent<KiraBombTracker>() : null;
            // All three must be present, so a body missing either component falls through to the
            // base rule.
            if (standUser && tracker && tracker.HasTarget)
            {
                return !standUser.IsBroken && !standUser.IsSealed;
            }

            return base.StandAvailable(skillSlot);
        }
    }
}
