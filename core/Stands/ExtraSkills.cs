using RoR2;
using UnityEngine;

namespace JJBAMod.Modules.Stands
{
    // Skill slots beyond the game's four, each a GenericSkill with its own family, fired by a key.
    public static class ExtraSkills
    {
        public static void AddStandSpecial(GameObject bodyPrefab, StandSkillDef skillDef)
        {
            GenericSkill skill = Skills.CreateGenericSkillWithSkillFamily(bodyPrefab, "StandSpecial", "StandSpecial", false);
            Skills.AddSkillToFamily(skill.skillFamily, skillDef);
            Slots(bodyPrefab).standSpecial = skill;
        }

        // The body's one ExtraSkillSlot, added on first use.
        public static ExtraSkillSlot Slots(GameObject bodyPrefab)
        {
            ExtraSkillSlot slots = bodyPrefab.GetComponent<ExtraSkillSlot>();
            return slots ? slots : bodyPrefab.AddComponent<ExtraSkillSlot>();
        }
    }
}
