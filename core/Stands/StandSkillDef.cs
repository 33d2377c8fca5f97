using RoR2;
using RoR2.Skills;

namespace JJBAMod.Modules.Stands
{
    // A skill that needs the stand. The states spend standCost themselves, so the def only checks it.
    public class StandSkillDef : SkillDef
    {
        public float standCost;

        // Stock and cooldown still count: the stand check is added to the game's own.
        public override bool IsReady(GenericSkill skillSlot)
        {
            return base.IsReady(skillSlot) && StandAvailable(skillSlot);
        }

        protected virtual bool StandAvailable(GenericSkill skillSlot)
        {
            CharacterBody body = skillSlot.characterBody;
            StandUser standUser = body ? body.GetComponent<StandUser>() : null;
            return !standUser || standUser.CanUseStand(standCost);
        }
    }
}
