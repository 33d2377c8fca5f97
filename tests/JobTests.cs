/*
 * Drives each of the character's skills and systems end to end through the scripted host:
 * console-like commands go in through Game.Do, and the log, components and buffs are read back.
 * Damage is checked through the log's "damage: A -> B amount" lines, where splitting on spaces
 * puts the amount fifth, at index 4, and invariant parsing keeps the decimal point fixed. The
 * results stay in log order, so the tests compare them as arrays. Every test builds its own Game
 * in a using block, so the world is reset and a run started before each check. Body names are
 * numbered in creation order in that fresh world: Kira is #1, then each spawned body takes the
 * next number.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using EntityStates;
using JJBAMod.Modules.Stands;
using JJBAMod.Survivors.Kira;
using JJBAMod.Survivors.Kira.Components;
using RoR2;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class JobTests
    {
        // The amounts of the log's "damage: A -> B amount" lines.
        static float[] Dealt(Game game, string attacker, string victim) => game.Log.Split('\n')
            .Where(l => l.StartsWith($"damage: {attacker} -> {victim}"))
            .Select(l => float.Parse(l.Split(' ')[4], CultureInfo.InvariantCulture)).ToArray();

        /// <summary>
        /// The stand gauge, its seal and its break state are all read from this component on Kira's
        /// body.
        /// </summary>
        static StandUser Stand(Game game) => game.Kira.GetComponent<StandUser>();

        [Fact]
        public void Load_PutsKiraInTheSurvivorList()
        {
            // A fresh process: the plugins load once per process, and the example prints their order.
            var run = Process.Start(new ProcessStartInfo("dotnet", "Example.dll")
                { WorkingDirectory = AppContext.BaseDirectory, RedirectStandardInput = true, RedirectStandardOutput = true });
            // The example host runs as a child process from the test output folder; quit is
            // written and its input closed before reading, so reading to the end gets the whole
            // output once the process stops.
            run.StandardInput.WriteLine("quit");
            run.StandardInput.Close();
            string log = run.StandardOutput.ReadToEnd();
            run.WaitForExit();
            // IndexOf gives -1 when the text is absent, so core >= 0 together with kira > core
            // requires both lines, with the core plugin loaded first; the whole log is the failure
            // message.
            int core = log.IndexOf("plugin JJBACore 1.0.0 loaded"), kira = log.IndexOf("plugin JJBAKira 1.2.11 loaded");
            Assert.True(core >= 0 && kira > core, log);
            Assert.Contains("survivor 100: Yoshikage Kira, Killer Queen", log);
            // Dropping carriage returns lets the expected multi-line skill listing match whatever
            // line endings the process printed.
            Assert.Contains("primary: Killer Queen\n  secondary: First Bomb\n  utility: Bomb Dash\n  special: Sheer Heart Attack\n"
                + "  standspecial: Stray Cat\n  ultimate: Bites the Dust", log.Replace("\r", ""));
            // An in-process run checks the body's base stats and that the monster master prefab is
            // registered in the master catalog.
            using (var game = new Game())
            {
                CharacterBody kiraBody = game.Kira;
                Assert.Equal((110f, 1.5f, 0f, 7.5f, 1), (kiraBody.maxHealth, kiraBody.regen, kiraBody.armor, kiraBody.moveSpeed, kiraBody.maxJumpCount));
                Assert.NotNull(MasterCatalog.FindMasterPrefab("TeltelixKiraMonsterMaster"));
            }
        }

        [Fact]
        public void Stand_SpendsRefillsAndTakesHalfTheDamage()
        {
            using (var game = new Game())
            {
                // Worked numbers: the press at a beetle 5 m ahead spends 4, and the 20-damage hit
                // while the stand is out is split, 10 to the gauge and 10 to health, so the gauge
                // is 130 - 4 - 10 = 116 and health 110 - 10 = 100.
                game.Do("spawn Beetle monster 0 0 5", "press primary", "wait 0.1", "hit 20");
                Assert.Equal(130f - 4f - 10f, Stand(game).Gauge, 2);
                Assert.Equal(100f, game.Kira.healthComponent.health, 1);
                game.Do("status");
                Assert.Contains("hud: KILLER QUEEN 116/130", game.Log);
                // Four seconds of rest refill the gauge to its maximum.
                game.Do("wait 4");
                Assert.Equal(130f, Stand(game).Gauge);
            }
        }

        [Fact]
        public void Primary_StandPunchesALockedEnemyFor240PercentInACombo()
        {
            using (var game = new Game())
            {
                // The single 28.8 hit is 2.4 times a damage of 12, and the press costs 4, leaving
                // 126.
                game.Do("spawn Beetle monster 0 0 5", "press primary", "wait 0.3");
                Assert.Equal(new[] { 28.8f }, Dealt(game, "TeltelixKiraBody#1", "BeetleBody#2"));
                Assert.Equal(126f, Stand(game).Gauge, 2);
                Assert.InRange(Stand(game).StandPosition.z, 3f, 5f); // out at the beetle, not hovering behind Kira
                // a step lasts 0.75 s (stand) or 0.9 s (fists): a press 1.2 s after the last goes on, 1.9 s after starts over
                game.Do("wait 0.9", "press primary", "wait 1.9", "press primary", "wait 1.2", "press primary", "wait 1.2", "press primary", "wait 0.1");
                // Traced: the press at 0 s is step 1, the press at 1.2 s continues to 2, the press
                // 1.9 s later restarts at 1, and two more presses 1.2 s apart give 2 and 3. Only
                // punch states are kept, stand or fists, and each name's last character is its
                // step, which gives 12123.
                Animator model = game.Kira.GetComponent<ModelLocator>().modelTransform.GetComponent<Animator>();
                Assert.Equal("12123", string.Concat(model.played.Where(s => s.StartsWith("StandPunch") || s.StartsWith("Slash")).Select(s => s[^1])));
            }
        }

        [Fact]
        public void FirstBomb_TouchMarksThenDetonates()
        {
            using (var game = new Game())
            {
                // The beetle 12 m ahead takes the touch first: the 18 hit marks it and leaves one
                // secondary stock for the second press.
                game.Do("spawn Beetle monster 0 0 12", "aim nearest", "press secondary", "wait 1");
                CharacterBody beetle = CharacterBody.readOnlyInstancesList.First(b => b.name.StartsWith("Beetle"));
                GenericSkill secondary = game.Kira.GetComponent<SkillLocator>().secondary;
                Assert.Equal(new[] { 18f }, Dealt(game, "TeltelixKiraBody#1", "BeetleBody#2"));
                Assert.True(beetle.HasBuff(KiraBuffs.bombMarkDebuff));
                Assert.Equal(1, secondary.stock);
                // The second press on the marked beetle detonates it for 108, six times the touch,
                // and clears both the debuff and the tracker's target; a second later about 5 s of
                // cooldown remain.
                game.Do("press secondary", "wait 1");
                Assert.Equal(new[] { 18f, 108f }, Dealt(game, "TeltelixKiraBody#1", "BeetleBody#2"));
                Assert.False(beetle.HasBuff(KiraBuffs.bombMarkDebuff));
                Assert.False(game.Kira.GetComponent<KiraBombTracker>().HasTarget);
                Assert.Equal(5f, secondary.cooldownRemaining, 1);
            }
        }

        [Fact]
        public void BombDash_BlastsBehindDashesAndArmors()
        {
            using (var game = new Game())
            {
                // The beetle is 2 m behind Kira while the aim points ahead, so only a blast left
                // behind at the start can reach it, for 36. While dashing Kira holds the armor
                // buff, with armor at 300, and hidden invincibility, and the dash costs 20 gauge.
                game.Do("spawn Beetle monster 0 0 -2", "aim 0 1 10", "press utility", "wait 0.1");
                Assert.Equal(new[] { 36f }, Dealt(game, "TeltelixKiraBody#1", "BeetleBody#2"));
                Assert.True(game.Kira.HasBuff(KiraBuffs.armorBuff) && game.Kira.HasBuff(RoR2Content.Buffs.HiddenInvincibility));
                Assert.Equal(300f, game.Kira.armor);
                Assert.Equal(110f, Stand(game).Gauge, 0);
                // After 2 s Kira has moved about 16 m forward and the armor buff has lapsed.
                game.Do("wait 2");
                Assert.InRange(game.Kira.transform.position.z, 14f, 18f);
                Assert.False(game.Kira.HasBuff(KiraBuffs.armorBuff));
            }
        }

        [Fact]
        public void SheerHeartAttack_ChasesBlastsAndEnds()
        {
            using (var game = new Game())
            {
                // The bomb copies Kira's three Syringes but not the defense matrix item, and
                // within 3 s its contact blasts hit the beetle at (10, 0, 15) twice for 48.
                game.Do("give Syringe 3", "give CaptainDefenseMatrix", "spawn Beetle monster 10 0 15", "press special", "wait 3");
                Assert.Contains("summon: KiraSheerHeartAttackBody#3 by TeltelixKiraBody#1", game.Log);
                CharacterBody bomb = CharacterBody.readOnlyInstancesList.First(b => b.name.StartsWith("KiraSheer"));
                Assert.Equal(3, bomb.inventory.GetItemCount(RoR2Content.Items.Syringe.itemIndex));
                Assert.Equal(0, bomb.inventory.GetItemCount(RoR2Content.Items.CaptainDefenseMatrix.itemIndex));
                Assert.Equal(new[] { 48f, 48f }, Dealt(game, "KiraSheerHeartAttackBody#3", "BeetleBody#2"));
                // At about 11.5 s a new beetle is placed on the bomb's own position, so after one
                // contact hit it takes the end-of-life blast of 168, and the bomb object is then
                // destroyed, which makes it compare false.
                game.Do("wait 8.5");
                game.Do(FormattableString.Invariant($"spawn Beetle monster {bomb.transform.position.x} 0 {bomb.transform.position.z}"), "wait 1");
                Assert.Equal(new[] { 48f, 168f }, Dealt(game, "KiraSheerHeartAttackBody#3", "BeetleBody#4"));
                Assert.False(bomb);
            }
        }

        [Fact]
        public void StrayCat_BubblesExplodeFor400Percent()
        {
            using (var game = new Game())
            {
                // Five bubble projectiles are out 0.4 s after the press, which costs 25 gauge, and
                // every bubble that reaches the beetle deals the same 48, as Distinct().Single()
                // checks.
                game.Do("spawn Beetle monster 0 0 10", "aim nearest", "press standspecial", "wait 0.4");
                Assert.Equal(5, World.Objects.Count(o => o.GetComponent<RoR2.Projectile.ProjectileController>()));
                Assert.Equal(105f, Stand(game).Gauge, 0);
                game.Do("wait 2");
                Assert.Equal(48f, Dealt(game, "TeltelixKiraBody#1", "BeetleBody#2").Distinct().Single());
            }
        }

        [Fact]
        public void BitesTheDust_SavesThenRollsBackAndDetonates()
        {
            using (var game = new Game())
            {
                StandUser stand = Stand(game);
                GenericSkill ultimate = game.Kira.GetComponent<ExtraSkillSlot>().skill;
                // Stray Cat is fired away from the beetle, so it spends gauge without touching it.
                // The first ultimate press then saves: the stand is sealed, the save buff is
                // applied and one stock is left for the release.
                game.Do("spawn Beetle monster 0 0 2", "aim 0 1 -10", "press standspecial", "wait 0.8", "aim 0 1 2", "press ultimate", "wait 0.1");
                Assert.True(stand.IsSealed && game.Kira.HasBuff(KiraBuffs.bitesTheDustSaveBuff));
                Assert.Equal(1, ultimate.stock);
                // With the stand sealed, primary falls back to fists and records the beetle; the
                // 60-damage hit and a second of walking back are the changes the release must
                // undo.
                game.Do("status", "press primary", "wait 0.5", "hit 60", "move 0 -1", "wait 1", "move 0 0");
                Assert.Contains("hud: BITES THE DUST", game.Log);
                CharacterBody recorded = CharacterBody.readOnlyInstancesList.First(b => b.name.StartsWith("Beetle"));
                Assert.True(recorded.HasBuff(KiraBuffs.bitesTheDustMarkDebuff));
                // the recorded enemy out of the 35 m reach; a new one far from the save, within 35 m of Kira
                TeleportHelper.TeleportBody(recorded, new Vector3(0f, 0f, 60f));
                game.Do("spawn Beetle monster 0 0 -40", "wait 0.3"); // past its spawn state, which no stun interrupts
                // The gauge fraction just before the release sets the detonation's strength: each
                // detonation deals 300 times it, as the final asserts check.
                float fraction = stand.GaugeFraction;
                Assert.InRange(fraction, 0.4f, 0.9f);
                // The release takes over the camera with the cinematic, shows the title overlay,
                // spends the whole gauge and leaves every beetle's body state machine stunned.
                game.Do("press ultimate", "wait 0.5");
                Assert.IsType<StandCinematic>(game.Host.Rig.overrideCam);
                Assert.Contains("overlay title: KILLER QUEEN · DAISAN NO BAKUDAN · BITES THE DUST", game.Log);
                Assert.Equal(0f, stand.Gauge, 1);
                Assert.All(CharacterBody.readOnlyInstancesList.Where(b => b.name.StartsWith("Beetle")),
                    b => Assert.IsType<StunState>(EntityStateMachine.FindByCustomName(b.gameObject, "Body").state));
                // Ninety steps of 0.1 s, 9 s in all, sample the camera at each step, so no moment
                // of the cinematic drops below the minimum field of view.
                for (int i = 0; i < 90; i++)
                {
                    game.Do("wait 0.1");
                    Assert.True(game.Host.Rig.currentCameraState.fov >= KiraAssets.bitesTheDustMinFov, $"fov {game.Host.Rig.currentCameraState.fov}");
                }
                // Afterwards the camera is released, Kira stands at the save point with the saved
                // 110 health, the save buff is gone and about 35 s of cooldown have begun.
                Assert.Null(game.Host.Rig.overrideCam);
                Assert.True(Vector3.Distance(game.Kira.footPosition, Vector3.zero) < 0.5f);
                Assert.Equal(110f, game.Kira.healthComponent.health, 1);
                Assert.False(game.Kira.HasBuff(KiraBuffs.bitesTheDustSaveBuff));
                Assert.InRange(ultimate.cooldownRemaining, 35f, 36f);
                // The recorded beetle, moved beyond the reach, and the new one, never hit but
                // within it, both take 300 times the fraction.
                float[] onRecorded = Dealt(game, "TeltelixKiraBody#1", "BeetleBody#2");
                Assert.Equal(14.4f, onRecorded[0], 2); // sealed: Kira's own fists, 120%
                Assert.Equal(300f * fraction, onRecorded[1], 0);
                Assert.Equal(300f * fraction, Dealt(game, "TeltelixKiraBody#1", "BeetleBody#3").Single(), 0);
            }
        }

        [Fact]
        public void MonsterKira_BombsPunchesDashesAndSummons()
        {
            using (var game = new Game())
            {
                game.Kira.baseMaxHealth = 1000f; // lives through the touch, the blast and the punches
                game.Kira.RecalculateStats();
                // The monster spawned 7 m away opens with First Bomb's touch, then detonates, and
                // punches while that skill cools; at this range it summons nothing.
                game.Do("spawn TeltelixKiraMonsterMaster monster 0 0 7", "wait 1.2");
                float[] dealt = Dealt(game, "TeltelixKiraBody#2", "TeltelixKiraBody#1");
                Assert.Equal(18f, dealt[0]); // within 8 m First Bomb's touch comes first
                Assert.Contains(108f, dealt); // then it detonates
                Assert.Contains(28.8f, dealt); // and punches while First Bomb cools down
                Assert.DoesNotContain("summon", game.Log);
                CharacterBody monster = CharacterBody.readOnlyInstancesList.First(b => b != game.Kira);
                // Moved to 15 m, the monster uses Bomb Dash, gaining the armor buff and closing to
                // under 10 m; moved back once more while the dash cools, it summons Sheer Heart
                // Attack instead.
                TeleportHelper.TeleportBody(monster, new Vector3(0f, 0f, 15f));
                game.Do("wait 0.5");
                Assert.True(monster.HasBuff(KiraBuffs.armorBuff) && monster.transform.position.z < 10f); // Bomb Dash at 8-20 m
                TeleportHelper.TeleportBody(monster, new Vector3(0f, 0f, 15f));
                game.Do("wait 0.5");
                Assert.Contains("summon: KiraSheerHeartAttackBody#3 by TeltelixKiraBody#2", game.Log); // dash cooling down
            }
        }

        [Fact]
        public void Mastery_WinOrObliterationAtMonsoonGrantsIt()
        {
            using (var game = new Game())
            {
                // Neither a win on rainstorm nor a loss on monsoon grants the mastery; an
                // obliteration on monsoon both unlocks and grants it.
                game.Do("end win rainstorm", "end lose monsoon");
                Assert.DoesNotContain("granted", game.Log);
                game.Do("end obliterate monsoon");
                Assert.Contains("unlockable unlocked: TELTELIX_KIRA_masteryUnlockable", game.Log);
                Assert.Contains("achievement granted: TELTELIX_KIRA_masteryAchievement", game.Log);
                game.Host.User.userProfile.achievementsList.Clear(); // forgotten, so a win can grant it again
                AchievementManager.Install(game.Host.User);
                game.Do("end win monsoon");
                // Splitting on the grant text gives one more piece than there are matches, so
                // Length - 1 counts the grants: one from the obliteration and one from the win
                // after the reset.
                Assert.Equal(2, game.Log.Split("achievement granted: TELTELIX_KIRA_masteryAchievement").Length - 1);
            }
        }
    }
}
