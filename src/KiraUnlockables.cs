/*
 * Creates and registers the mastery skin unlockable, titled with the mastery achievement's name
 * token and given a sprite from the survivor's asset bundle as its icon.
 */
using RoR2;
using UnityEngine;
using JJBAMod.Modules.Characters;
using JJBAMod.Modules;
using static RoR2.UI.LogBook.LogBookController;

namespace JJBAMod.Survivors.Kira
{
    public static class KiraUnlockables
	{
		public static UnlockableDef characterUnlockableDef;
        public static UnlockableDef masterySkinUnlockableDef;

		public static void Init()
        {
			// Needs CharacterBase<KiraSurvivor>.instance set before Init runs.
			masterySkinUnlockableDef = Content.CreateAndAddUnlockableDef("TELTELIX_KIRA_masteryUnlockable", Tokens.GetAchievementNameToken("TELTELIX_KIRA_masteryAchievement"), CharacterBase<KiraSurvivor>.instance.assetBundle.LoadAsset<Sprite>("texMasteryAchievement"));
		}
	}
}
