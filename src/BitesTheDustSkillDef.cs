/*
 * Reports whether the stand allows Bites the Dust. A stored save always allows it, as does a body
 * with no StandUser; otherwise the stand must be neither broken nor sealed and must hold at least
 * 40% gauge.
 */
using JJBAMod.Modules.Stands;
using JJBAMod.Survivors.Kira.Components;
using RoR2;
using UnityEngine;

namespace JJBAMod.Survivors.Kira
{
    public class BitesTheDustSkillDef : StandSkillDef
    {
        protected override bool StandAvailable(GenericSkill skillSlot)
        {
            CharacterBody body = skillSlot.characterBody;
            StandUser standUser = body ? body.GetComponent<StandUser>() : null;
            KiraBitesTheDust bitesTheDust = body ? body.GetComponent<KiraBitesTheDust>() : null;
            // The save check comes first, so triggering a stored save works even when the stand is
            // broken, sealed or low on gauge.
            if (bitesTheDust && bitesTheDust.HasSave)
            {
                return true;
            }

            if (!standUser)
            {
                return true;
            }

            // Example: a GaugeFraction of 0.39 fails and 0.4 passes.
            return !standUser.IsBroken && !standUser.IsSealed && standUser.GaugeFraction >= 0.4f;
        }
    }
}
