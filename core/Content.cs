/*
 * Gathers everything the core and the survivors register into one ContentPack. Each factory
 * creates a ScriptableObject def, names it, adds it to the pack and returns that same instance, so
 * the caller's later changes are what the game receives. Entity state types are checked for
 * duplicates, while the other adders append whatever they get. Language writes text straight into
 * the game's table, and Tokens builds achievement token names.
 */
using System;
using RoR2;
using RoR2.ContentManagement;
using RoR2.Skills;
using UnityEngine;

namespace JJBAMod.Modules
{
    // The core's content pack: whatever the core and the survivors register, handed to the game by JJBAPlugin.
    public static class Content
    {
        /// <summary>
        /// A single pack shared by every survivor plugin, identified by the core plugin's GUID.
        /// </summary>
        public static readonly ContentPack pack = new ContentPack { identifier = JJBAPlugin.GUID };

        public static void AddCharacterBodyPrefab(GameObject bodyPrefab) => pack.bodyPrefabs.Add(bodyPrefab);
        public static void AddMasterPrefab(GameObject masterPrefab) => pack.masterPrefabs.Add(masterPrefab);
        public static void AddProjectilePrefab(GameObject projectilePrefab) => pack.projectilePrefabs.Add(projectilePrefab);
        public static void AddSurvivorDef(SurvivorDef survivorDef) => pack.survivorDefs.Add(survivorDef);
        public static void AddSkillDef(SkillDef skillDef) => pack.skillDefs.Add(skillDef);
        public static void AddSkillFamily(SkillFamily skillFamily) => pack.skillFamilies.Add(skillFamily);
        public static void AddEffectDef(EffectDef effectDef) => pack.effectDefs.Add(effectDef);

        public static void AddEntityState(Type entityState)
        {
            // The same state type can come from several skills, so each type is added only once.
            if (!pack.entityStateTypes.Contains(entityState)) pack.entityStateTypes.Add(entityState);
        }

        public static BuffDef CreateAndAddBuff(string buffName, Sprite buffIcon, Color buffColor, bool canStack, bool isDebuff)
        {
            BuffDef buffDef = ScriptableObject.CreateInstance<BuffDef>();
            buffDef.name = buffName;
            buffDef.buffColor = buffColor;
            buffDef.canStack = canStack;
            buffDef.isDebuff = isDebuff;
            buffDef.iconSprite = buffIcon;
            // The def is returned after it is added, so settings the caller fills in later still
            // end up in the pack.
            pack.buffDefs.Add(buffDef);
            return buffDef;
        }

        public static NetworkSoundEventDef CreateAndAddNetworkSoundEventDef(string eventName)
        {
            NetworkSoundEventDef soundDef = ScriptableObject.CreateInstance<NetworkSoundEventDef>();
            soundDef.name = eventName;
            soundDef.eventName = eventName;
            pack.networkSoundEventDefs.Add(soundDef);
            return soundDef;
        }

        public static UnlockableDef CreateAndAddUnlockableDef(string identifier, string nameToken, Sprite achievementIcon)
        {
            UnlockableDef unlockableDef = ScriptableObject.CreateInstance<UnlockableDef>();
            unlockableDef.cachedName = identifier;
            unlockableDef.nameToken = nameToken;
            unlockableDef.achievementIcon = achievementIcon;
            pack.unlockableDefs.Add(unlockableDef);
            return unlockableDef;
        }
    }

    public static class Language
    {
        /// <summary>
        /// Sets the text at call time, with no content pack involved.
        /// </summary>
        public static void Add(string token, string text) => RoR2.Language.SetString(token, text);
    }

    // The token names the game gives an achievement's name and description.
    public static class Tokens
    {
        /// <summary>
        /// For example, the identifier "stardust" gives "ACHIEVEMENT_STARDUST_NAME", and the
        /// description token ends in "_DESCRIPTION" instead.
        /// </summary>
        public static string GetAchievementNameToken(string identifier) => "ACHIEVEMENT_" + identifier.ToUpperInvariant() + "_NAME";
        public static string GetAchievementDescriptionToken(string identifier) => "ACHIEVEMENT_" + identifier.ToUpperInvariant() + "_DESCRIPTION";
    }
}
