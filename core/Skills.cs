/*
 * Creates the skill parts of a body: GenericSkill slots, each with its own empty SkillFamily,
 * SkillDefs copied from a SkillDefInfo, and variants added to the families, plus SkinDefs. A slot
 * must be created first, which also sets its SkillLocator field. Only then can the Add…Skills
 * helpers find its family. Families and skill defs are registered through Content as they are
 * made; skins are not.
 */
using EntityStates;
using RoR2;
using RoR2.Skills;
using UnityEngine;
using Object = UnityEngine.Object;

namespace JJBAMod.Modules
{
    public static class Skills
    {
        /// <summary>
        /// Removes the GenericSkills already on the body. It must run before the slots are created,
        /// or it would remove them as well.
        /// </summary>
        public static void ClearGenericSkills(GameObject bodyPrefab)
        {
            foreach (GenericSkill skill in bodyPrefab.GetComponents<GenericSkill>())
                Object.DestroyImmediate(skill);
        }

        // The slot's GenericSkill, with an empty family, put into the SkillLocator.
        public static GenericSkill CreateGenericSkillWithSkillFamily(GameObject bodyPrefab, SkillSlot skillSlot, bool usesUniqueEntityStateMachine = false)
        {
            // The slot's name is used as both the family name and the skill name. For a body named
            // "XBody", the Primary slot gets the family "XBodyPrimaryFamily" and, if asked, a
            // machine named "Primary".
            GenericSkill skill = CreateGenericSkillWithSkillFamily(bodyPrefab, skillSlot.ToString(), skillSlot.ToString(), usesUniqueEntityStateMachine);
            SkillLocator skillLocator = bodyPrefab.GetComponent<SkillLocator>();
            // The body must have a SkillLocator. Any slot other than these four still gets its
            // GenericSkill, but no SkillLocator field is set.
            switch (skillSlot)
            {
                case SkillSlot.Primary: skillLocator.primary = skill; break;
                case SkillSlot.Secondary: skillLocator.secondary = skill; break;
                case SkillSlot.Utility: skillLocator.utility = skill; break;
                case SkillSlot.Special: skillLocator.special = skill; break;
            }
            return skill;
        }

        // An extra GenericSkill outside the four slots. With usesUniqueEntityStateMachine the body
        // also gets a machine named after the skill, for defs that run there.
        public static GenericSkill CreateGenericSkillWithSkillFamily(GameObject bodyPrefab, string familyName, string genericSkillName, bool usesUniqueEntityStateMachine = false)
        {
            SkillFamily family = ScriptableObject.CreateInstance<SkillFamily>();
            // The name joins the body name, familyName and "Family". Two families made with the
            // same familyName on one body therefore get the same name.
            family.name = bodyPrefab.name + familyName + "Family";
            // The family starts with no variants; AddSkillToFamily adds them one at a time.
            family.variants = new SkillFamily.Variant[0];
            Content.AddSkillFamily(family);

            GenericSkill skill = bodyPrefab.AddComponent<GenericSkill>();
            skill.skillName = genericSkillName;
            skill._skillFamily = family;
            // A def runs on this machine only if its activationStateMachineName matches
            // genericSkillName.
            if (usesUniqueEntityStateMachine) Prefabs.AddEntityStateMachine(bodyPrefab, genericSkillName);
            return skill;
        }

        /// <summary>
        /// Copies every field of info onto a new def of type T and registers it. Using T lets
        /// subclasses such as StandSkillDef be built here; the caller sets their own fields
        /// afterwards.
        /// </summary>
        public static T CreateSkillDef<T>(SkillDefInfo info) where T : SkillDef
        {
            T skillDef = ScriptableObject.CreateInstance<T>();
            skillDef.name = info.skillName;
            skillDef.skillName = info.skillName;
            skillDef.skillNameToken = info.skillNameToken;
            skillDef.skillDescriptionToken = info.skillDescriptionToken;
            skillDef.keywordTokens = info.keywordTokens;
            skillDef.icon = info.skillIcon;
            skillDef.activationState = info.activationState;
            skillDef.activationStateMachineName = info.activationStateMachineName;
            skillDef.interruptPriority = info.interruptPriority;
            skillDef.baseRechargeInterval = info.baseRechargeInterval;
            skillDef.baseMaxStock = info.baseMaxStock;
            skillDef.rechargeStock = info.rechargeStock;
            skillDef.requiredStock = info.requiredStock;
            skillDef.stockToConsume = info.stockToConsume;
            skillDef.resetCooldownTimerOnUse = info.resetCooldownTimerOnUse;
            skillDef.fullRestockOnAssign = info.fullRestockOnAssign;
            skillDef.dontAllowPastMaxStocks = info.dontAllowPastMaxStocks;
            skillDef.mustKeyPress = info.mustKeyPress;
            skillDef.beginSkillCooldownOnSkillEnd = info.beginSkillCooldownOnSkillEnd;
            skillDef.isCombatSkill = info.isCombatSkill;
            skillDef.canceledFromSprinting = info.canceledFromSprinting;
            skillDef.cancelSprintingOnActivation = info.cancelSprintingOnActivation;
            skillDef.forceSprintDuringState = info.forceSprintDuringState;
            Content.AddSkillDef(skillDef);
            return skillDef;
        }

        /// <summary>
        /// Each helper reads the slot's GenericSkill from the SkillLocator, so the slot must have
        /// been created first or the call fails on null.
        /// </summary>
        public static void AddPrimarySkills(GameObject bodyPrefab, SkillDef skillDef) => AddSkillToFamily(bodyPrefab.GetComponent<SkillLocator>().primary.skillFamily, skillDef);
        public static void AddSecondarySkills(GameObject bodyPrefab, SkillDef skillDef) => AddSkillToFamily(bodyPrefab.GetComponent<SkillLocator>().secondary.skillFamily, skillDef);
        public static void AddUtilitySkills(GameObject bodyPrefab, SkillDef skillDef) => AddSkillToFamily(bodyPrefab.GetComponent<SkillLocator>().utility.skillFamily, skillDef);
        public static void AddSpecialSkills(GameObject bodyPrefab, SkillDef skillDef) => AddSkillToFamily(bodyPrefab.GetComponent<SkillLocator>().special.skillFamily, skillDef);

        // Appended as a new variant; the first variant is the slot's default skill.
        public static void AddSkillToFamily(SkillFamily family, SkillDef skillDef)
        {
            // Replaces the array with a copy one entry longer. With 2 variants, a 3-entry array is
            // made and the def goes at index 2. Adding the same def twice lists it twice.
            SkillFamily.Variant[] variants = new SkillFamily.Variant[family.variants.Length + 1];
            family.variants.CopyTo(variants, 0);
            variants[variants.Length - 1] = new SkillFamily.Variant { skillDef = skillDef };
            family.variants = variants;
        }
    }

    // What a skill def is built from. The defaults make a def that sets only some fields work:
    // one stock, recharged, required and spent one at a time.
    public class SkillDefInfo
    {
        public string skillName, skillNameToken, skillDescriptionToken, activationStateMachineName;
        /// <summary>
        /// An empty array rather than null, so a def built without keywords still gets a usable
        /// array.
        /// </summary>
        public string[] keywordTokens = new string[0];
        public Sprite skillIcon;
        public SerializableEntityStateType activationState;
        public InterruptPriority interruptPriority;
        public float baseRechargeInterval;
        public int baseMaxStock = 1, rechargeStock = 1, requiredStock = 1, stockToConsume = 1;
        /// <summary>
        /// Because fullRestockOnAssign defaults to true, a newly assigned skill starts with full
        /// stock.
        /// </summary>
        public bool resetCooldownTimerOnUse, fullRestockOnAssign = true, dontAllowPastMaxStocks, mustKeyPress, beginSkillCooldownOnSkillEnd;
        /// <summary>
        /// By default a skill counts as combat and stops sprinting when used, but sprinting does
        /// not cancel it.
        /// </summary>
        public bool isCombatSkill = true, canceledFromSprinting, cancelSprintingOnActivation = true, forceSprintDuringState;

        /// <summary>
        /// Leaves every default in place; callers set the fields they need with an object
        /// initializer.
        /// </summary>
        public SkillDefInfo() { }

        // A skill with no cooldown that anything may interrupt, such as a primary. Agile skills can
        // be used while sprinting.
        public SkillDefInfo(string skillName, string skillNameToken, string skillDescriptionToken, Sprite skillIcon,
            SerializableEntityStateType activationState, string activationStateMachineName, bool agile)
        {
            this.skillName = skillName;
            this.skillNameToken = skillNameToken;
            this.skillDescriptionToken = skillDescriptionToken;
            this.skillIcon = skillIcon;
            this.activationState = activationState;
            this.activationStateMachineName = activationStateMachineName;
            // baseRechargeInterval stays 0, so such a skill has no cooldown.
            interruptPriority = InterruptPriority.Any;
            // An agile skill does not stop sprinting and gets the agile keyword.
            // canceledFromSprinting stays false either way.
            cancelSprintingOnActivation = !agile;
            if (agile) keywordTokens = new[] { "KEYWORD_AGILE" };
        }
    }

    public static class Skins
    {
        /// <summary>
        /// The skin's name and nameToken are both the given token. Unlike families and skill defs,
        /// the skin is not registered with Content here.
        /// </summary>
        public static SkinDef CreateSkinDef(string skinNameToken, Sprite skinIcon, CharacterModel.RendererInfo[] rendererInfos, GameObject root, UnlockableDef unlockableDef)
        {
            SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();
            skin.name = skinNameToken;
            skin.nameToken = skinNameToken;
            skin.icon = skinIcon;
            skin.rendererInfos = rendererInfos;
            skin.rootObject = root;
            skin.unlockableDef = unlockableDef;
            return skin;
        }
    }
}
