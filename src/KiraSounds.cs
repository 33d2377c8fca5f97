/*
 * Holds Kira's sound event names: single events as constants and variants as arrays. Two helpers
 * pick a random variant. PunchShout chooses one of three shout groups by combo step, then one of
 * the two lines in that group; DetonateLine picks one of three lines.
 */
using JJBAMod.Modules;
using UnityEngine;

namespace JJBAMod.Survivors.Kira
{
    public static class KiraSounds
    {
        public static string PunchShout(int step)
        {
            // Example: step 4 gives 4 % 3 = 1, the second group, then one of its two lines. Step
            // must be zero or more, because a negative remainder is not a valid index.
            return Pick(punchShouts[step % punchShouts.Length]);
        }

        public static string DetonateLine()
        {
            return Pick(detonateLines);
        }

        private static string Pick(string[] options)
        {
            // The integer overload of UnityEngine.Random.Range excludes its upper bound, so every
            // index from 0 to Length − 1 can come up; an empty array would throw.
            return options[Random.Range(0, options.Length)];
        }

        public const string kiraPunchHit = "Play_bandit2_m2_impact";
        public const string touchSwing = "Play_JJBA_TouchSwing";
        public const string touchHit = "Play_JJBA_TouchHit";
        public const string detonateClick = "Play_JJBA_DetonateClick";
        public const string explosion = "Play_engi_M2_explo";
        public const string bombDashLaunch = "Play_Kira_BombDash";
        public const string bombDashExplosion = "Play_commando_M2_grenade_explo";
        public const string sheerHeartAttackLaunch = "Play_JJBA_SheerHeartAttack";
        public const string sheerHeartAttackLine = "Play_Kira_SheerHeartAttack";
        public const string bitesTheDustSave = "Play_Kira_StandOff";
        public const string bitesTheDustCutIn = "Play_JJBA_BitesTheDustCutIn";
        public const string bitesTheDustPose = "Play_JJBA_BitesTheDustPose";
        public const string bitesTheDustRollBack = "Play_JJBA_BitesTheDustRollBack";

        public static readonly string[] soundbanks = new[]
        {
            "char_loader",
            "char_Commando",
            "char_Engi",
            "char_bandit2",
            "char_Merc",
        };

        public static readonly string[] standPunchSwings = new[]
        {
            "Play_JJBA_StandSwing1",
            "Play_JJBA_StandSwing2",
            "Play_JJBA_StandSwing3",
        };

        /// <summary>
        /// KiraAssets builds one network sound event per entry here in this order, so an index into
        /// this array matches one into KiraAssets.standPunchHitSoundEvents.
        /// </summary>
        public static readonly string[] standPunchHits = new[]
        {
            "Play_JJBA_StandHit1",
            "Play_JJBA_StandHit2",
            "Play_JJBA_StandHit3",
        };

        public static readonly string[] kiraPunchSwings = new[]
        {
            "Play_Kira_Swing1",
            "Play_Kira_Swing2",
            "Play_Kira_Swing3",
        };

        private static readonly string[][] punchShouts = new[]
        {
            new[] { "Play_Kira_Shout1_1", "Play_Kira_Shout1_2" },
            new[] { "Play_Kira_Shout2_1", "Play_Kira_Shout2_2" },
            new[] { "Play_Kira_Shout3_1", "Play_Kira_Shout3_2" },
        };

        private static readonly string[] detonateLines = new[]
        {
            "Play_Kira_Detonate1",
            "Play_Kira_Detonate2",
            "Play_Kira_Detonate3",
        };
    }
}
