/*
 * Registers the survivor's display text with the language table: each key is the shared prefix
 * plus a suffix, covering character name, description, subtitle, lore, outro lines, mastery skin,
 * skill names and descriptions, and the mastery achievement. Init only forwards to AddKiraTokens,
 * so calling either registers the same keys. Numbers shown in skill descriptions are literals
 * written into these strings, so changing a skill's real values leaves its tooltip unchanged until
 * it is edited here.
 */
using System;
using UnityEngine;
using JJBAMod.Modules;

namespace JJBAMod.Survivors.Kira
{
    public static class KiraTokens
    {
        public static void Init()
        {
            AddKiraTokens();
		}

        public static void AddKiraTokens()
        {
			#region Kira
			// Every key starts with this prefix, so a lookup elsewhere must spell the full key,
			// prefix included, exactly as built here.
			string prefix = "TELTELIX_KIRA_";

			// The color tag opened at the end of this line stays open through the appended tips,
			// so all of them take that tint; each tip ends with two newlines to leave a blank line
			// before the next.
			string desc = "Yoshikage Kira wants nothing more than a quiet life, and Killer Queen will turn anything that threatens it into a bomb.<color=#CCD3E0>" + Environment.NewLine + Environment.NewLine;
			desc += "< ! > Killer Queen fights on the stand meter. Let it rest between fights: a broken stand leaves Kira slow, fragile and swinging his own fists." + Environment.NewLine + Environment.NewLine;
			desc += "< ! > While Killer Queen is out it takes half the hits meant for Kira, so keep an eye on the meter when you're being swarmed." + Environment.NewLine + Environment.NewLine;
			desc += "< ! > Plant First Bomb on the biggest threat, then detonate it when its friends gather around." + Environment.NewLine + Environment.NewLine;
			desc += "< ! > Bomb Dash damages anything Kira leaves behind, so use it to escape and punish at once." + Environment.NewLine + Environment.NewLine;
			desc += "< ! > Sheer Heart Attack chases enemies on its own. Send it out and keep fighting." + Environment.NewLine + Environment.NewLine;

			string outroFlavorText = "...and so he left, finally able to sleep soundly at night.";
            string outroFailure = "...and so he vanished, his quiet life lost forever.";

            Language.Add(prefix + "NAME", "Yoshikage Kira");
            Language.Add(prefix + "DESCRIPTION", desc);
            Language.Add(prefix + "SUBTITLE", "Killer Queen");
            Language.Add(prefix + "STAND_NAME", "KILLER QUEEN");
            Language.Add(prefix + "LORE", "My name is Yoshikage Kira. I'm 33 years old. All I want is to live a quiet life.");
            Language.Add(prefix + "OUTRO_FLAVOR", outroFlavorText);
            Language.Add(prefix + "OUTRO_FAILURE", outroFailure);
			Language.Add(prefix + "MASTERY_SKIN_NAME", "Kosaku Kawajiri");

			Language.Add(prefix + "PASSIVE_NAME", "Stand: Killer Queen");
			// The <style=...> tags mark keywords to be drawn in the named text style; only the
			// tagged words change, and the rest stays plain.
			Language.Add(prefix + "PASSIVE_DESCRIPTION", "Killer Queen's attacks spend its <style=cIsUtility>stand meter</style>. While it's out, it takes <style=cIsHealing>half the damage</style> aimed at Kira. If the meter runs dry, the stand <style=cDeath>breaks</style>.");

			Language.Add(prefix + "PRIMARY_PUNCH_NAME", "Killer Queen");
			// Interpolated values such as {14f} and {240.00002f} are constants, formatted into the
			// text once when this method runs.
			Language.Add(prefix + "PRIMARY_PUNCH_DESCRIPTION", $"<style=cIsUtility>Agile.</style>" +
				$"<style=cIsUtility>Lock on</style> to an enemy within {14f}m. Killer Queen <style=cIsUtility>dashes</style> to it and punches for <style=cIsDamage>{240.00002f}% damage</style>. Without his stand, Kira punches for <style=cIsDamage>{120.00001f}% damage</style> instead."
				);

            Language.Add(prefix + "SECONDARY_FIRSTBOMB_NAME", "First Bomb");
            // The first half ends in a space because the two parts are joined with + and would
            // otherwise run together.
            Language.Add(prefix + "SECONDARY_FIRSTBOMB_DESCRIPTION", $"Send Killer Queen flying. The first enemy he touches takes <style=cIsDamage>{150f}% damage</style> and becomes a bomb. " +
				$"Activate again to <style=cIsDamage>detonate</style> it for <style=cIsDamage>{900f}% damage</style> in a {9f}m radius. Only one bomb can be planted at a time.");

            Language.Add(prefix + "UTILITY_BOMBDASH_NAME", "Bomb Dash");
			// The 300 armor figure is typed into the text rather than interpolated, unlike the
			// damage value beside it.
			Language.Add(prefix + "UTILITY_BOMBDASH_DESCRIPTION", $"Blow up the ground behind you for <style=cIsDamage>{300f}% damage</style> and <style=cIsUtility>dash</style> forward, gaining <style=cIsUtility>300 armor</style>.");

			Language.Add(prefix + "SPECIAL_SHEERHEARTATTACK_NAME", "Sheer Heart Attack");
			Language.Add(prefix + "SPECIAL_SHEERHEARTATTACK_DESCRIPTION", $"Send out <style=cIsUtility>Sheer Heart Attack</style>, a fast ally that <style=cIsUtility>inherits your items</style> for {12f} seconds. " +
				$"It explodes on contact for <style=cIsDamage>{400f}% damage</style> and keeps going, then explodes for <style=cIsDamage>{1400f}% damage</style> when it ends.");
			Language.Add(prefix + "SHEERHEARTATTACK_BODY_NAME", "Sheer Heart Attack");

			Language.Add(prefix + "STANDSPECIAL_NAME", "Stray Cat");
			// {5} is an int literal, so the bomb count prints as a whole number.
			Language.Add(prefix + "STANDSPECIAL_DESCRIPTION", $"<style=cIsUtility>Stand special.</style> Killer Queen launches <style=cIsDamage>{5}</style> drifting <style=cIsDamage>air bombs</style>, each exploding on contact for <style=cIsDamage>{400f}% damage</style>.");

			Language.Add(prefix + "SPECIAL_BITESTHEDUST_NAME", "Bites the Dust");
			// Four parts are joined with +, and the middle ones end with a space so the sentences
			// stay separated once the string is built.
			Language.Add(prefix + "SPECIAL_BITESTHEDUST_DESCRIPTION", $"<style=cIsUtility>Ultimate.</style> <style=cIsUtility>Save</style> this moment and seal Killer Queen away: for {10f}s you can only fight on your own. " +
				$"Then time is forced to roll back (or activate again to roll it back early): return to where you saved with at least the health you had, " +
				$"and everyone you hit since, and every enemy within {35f}m, <style=cIsDamage>explodes for up to {2500f}% damage</style>. " +
				$"Burns the whole stand meter and needs at least {40f}% of it to start; the fuller it is when time rolls back, the bigger the explosions.");
			// Two extra labels for Bites the Dust, stored as plain keys apart from the skill's
			// name and description pair.
			Language.Add(prefix + "BITESTHEDUST_SEAL", "BITES THE DUST");
			Language.Add(prefix + "BITESTHEDUST_TITLE", "KILLER QUEEN · DAISAN NO BAKUDAN · BITES THE DUST");
			#endregion

			#region Achievements
			// The achievement key is formed from the prefix plus "masteryAchievement".
			// KiraUnlockables passes the same full string, "TELTELIX_KIRA_masteryAchievement", so
			// if either one changes, the other must change to match.
			Language.Add(Tokens.GetAchievementNameToken(prefix + "masteryAchievement"), "Yoshikage Kira: Mastery");
			Language.Add(Tokens.GetAchievementDescriptionToken(prefix + "masteryAchievement"), "As Yoshikage Kira, beat the game or obliterate on Monsoon.");
			#endregion
		}
    }
}
