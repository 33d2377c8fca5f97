/*
 * Declares a mastery achievement with no prerequisite. It gives the base mastery class the Kira
 * body name and a required difficulty coefficient of 3 as the condition for granting the
 * unlockable.
 */
using RoR2;

namespace JJBAMod.Survivors.Kira.Achievements
{
    [RegisterAchievement(identifier, unlockableIdentifier, null, 10, null)]
    public class KiraMasteryAchievement : Modules.Achievements.BaseMasteryAchievement
    {
        public const string identifier = "TELTELIX_KIRA_masteryAchievement";
        public const string unlockableIdentifier = "TELTELIX_KIRA_masteryUnlockable";

        public override string RequiredCharacterBody => KiraSurvivor.instance.bodyName;

        public override float RequiredDifficultyCoefficient => 3f;
    }
}
