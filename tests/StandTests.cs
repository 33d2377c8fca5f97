/*
 * Pins down the stand gauge's rules and the skill checks that read it: spending, refill at rest,
 * breaking at empty until full, sealing, the split of enemy damage while the stand is out, and
 * when First Bomb, Bites the Dust and the primary may use the stand. Most tests drive StandUser
 * directly through UseStand, Seal and Unseal, then check the gauge, skill readiness and the HUD
 * text. The last two parse camera tracks for the cinematic, one from inline text and one from the
 * track the game loads.
 */
using System.Globalization;
using System.Linq;
using JJBAMod.Modules.Stands;
using JJBAMod.Survivors.Kira;
using JJBAMod.Survivors.Kira.Components;
using JJBAMod.Survivors.Kira.SkillStates;
using RoR2;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class StandTests
    {
        const string SealToken = "TELTELIX_KIRA_BITESTHEDUST_SEAL";

        static StandUser Stand(Game game) => game.Kira.GetComponent<StandUser>();

        static CharacterBody Spawn(Game game, string at)
        {
            game.Do("spawn Beetle monster " + at);
            return CharacterBody.readOnlyInstancesList.Last();
        }

        /// <summary>
        /// Searches inactive children too, and takes the text element named StandGauge.
        /// </summary>
        static string Hud(Game game) =>
            game.Host.Rig.hud.GetComponentsInChildren<TextMeshProUGUI>(true).First(t => t.name == "StandGauge").text;

        [Fact]
        public void Gauge_IsSpentRefillsAtRestAndBreaksAtEmptyUntilFull()
        {
            using (var game = new Game())
            {
                StandUser stand = Stand(game);
                // Utility spends 20, and the gauge holds at 110 for over a second before it starts
                // to refill; by 4.1 s it is full again.
                game.Do("press utility", "wait 0.1");
                Assert.Equal(110f, stand.Gauge, 3);
                game.Do("wait 1");
                Assert.Equal(110f, stand.Gauge, 3);
                game.Do("wait 1");
                Assert.InRange(stand.Gauge, 111f, 129f);
                game.Do("wait 2");
                Assert.Equal(130f, stand.Gauge);

                float speed = game.Kira.moveSpeed, armor = game.Kira.armor;
                // Spending more than is left empties the gauge and breaks the stand; one short
                // step later move speed and armor have both dropped.
                stand.UseStand(500f);
                Assert.Equal(0f, stand.Gauge);
                Assert.True(stand.IsBroken);
                game.Do("wait 0.02");
                Assert.True(game.Kira.moveSpeed < speed && game.Kira.armor < armor);
                // After 10 s the gauge has refilled most of the way but stays broken; the break
                // ends only at a full 130, which brings move speed back.
                game.Do("wait 10");
                Assert.InRange(stand.Gauge, 100f, 129f);
                Assert.True(stand.IsBroken);
                game.Do("wait 2");
                Assert.Equal(130f, stand.Gauge);
                Assert.False(stand.IsBroken);
                Assert.Equal(speed, game.Kira.moveSpeed);
            }
        }

        [Fact]
        public void Gauge_SealBlocksStandSkillsAndShowsItsTextUntilItLapses()
        {
            using (var game = new Game())
            {
                StandUser stand = Stand(game);
                GenericSkill special = game.Kira.skillLocator.special;
                Assert.StartsWith("KILLER QUEEN 130/130", Hud(game));
                // The seal makes special unready and puts the seal text in the HUD until it lapses
                // after 2 s.
                stand.Seal(2f, SealToken);
                Assert.True(stand.IsSealed);
                Assert.False(special.IsReady());
                Assert.StartsWith("BITES THE DUST", Hud(game));
                game.Do("wait 2.1");
                Assert.False(stand.IsSealed);
                Assert.True(special.IsReady());
                Assert.StartsWith("KILLER QUEEN", Hud(game));
            }
        }

        [Fact]
        public void Gauge_WhileOutTakesHalfOfAnEnemysHit()
        {
            using (var game = new Game())
            {
                StandUser stand = Stand(game);
                HealthComponent health = game.Kira.healthComponent;
                Spawn(game, "0 0 30");
                float Hit()
                {
                    float before = health.health;
                    game.Do("hit 20");
                    return before - health.health;
                }

                // Three 20-damage hits: with the stand not out all 20 go to health; out through
                // UseStand(0), which costs nothing, 10 go to health and 10 to the gauge; sealed,
                // all 20 go to health again.
                Assert.Equal(20f, Hit(), 3);
                Assert.Equal(130f, stand.Gauge);
                stand.UseStand(0f);
                Assert.Equal(10f, Hit(), 3);
                Assert.Equal(120f, stand.Gauge, 3);
                stand.Seal(1f, SealToken);
                Assert.Equal(20f, Hit(), 3);
                stand.Unseal();

                // 4 left: the gauge takes 4, the rest goes to health, and the stand breaks
                stand.UseStand(116f);
                // Worked numbers: 120 after the earlier hit, less 116, leaves 4, so the hit costs
                // health 20 - 4 = 16, checked as capped below.
                float capped = Hit();
                Assert.Equal(0f, stand.Gauge);
                Assert.True(stand.IsBroken);

                // broken, out and refilled a little: the gauge takes nothing
                game.Do("wait 3");
                // Three seconds of rest refill part of the gauge, and UseStand(0) puts the stand
                // out while it is still broken.
                stand.UseStand(0f);
                float gauge = stand.Gauge;
                Assert.True(stand.IsBroken && gauge > 0f);
                float broken = Hit();
                Assert.Equal(gauge, stand.Gauge);
                Assert.Equal(16f, capped, 3);
                Assert.True(broken > 20f); // broken: more fragile
            }
        }

        [Fact]
        public void FirstBombSkillDef_MarkedTargetSkipsTheGaugeButNotBreakOrSeal()
        {
            using (var game = new Game())
            {
                StandUser stand = Stand(game);
                GenericSkill secondary = game.Kira.skillLocator.secondary;
                CharacterBody beetle = Spawn(game, "0 0 5");
                // 130 - 125 leaves 5, too little for the touch, so secondary waits for a marked
                // target, whose detonation skips the gauge; a seal or a break still blocks it.
                stand.UseStand(125f);
                Assert.False(secondary.IsReady());
                game.Kira.GetComponent<KiraBombTracker>().ServerSetTarget(beetle.healthComponent);
                Assert.True(secondary.IsReady());
                stand.Seal(5f, SealToken);
                Assert.False(secondary.IsReady());
                stand.Unseal();
                Assert.True(secondary.IsReady());
                stand.UseStand(5f);
                Assert.True(stand.IsBroken);
                Assert.False(secondary.IsReady());
            }
        }

        [Fact]
        public void BitesTheDustSkillDef_Needs40PercentOrASave()
        {
            using (var game = new Game())
            {
                StandUser stand = Stand(game);
                GenericSkill ultimate = game.Kira.GetComponent<ExtraSkillSlot>().skill;
                // 130 - 78 = 52 is exactly 40%, so the ultimate is ready; 0.01 less and it is not.
                stand.UseStand(78f);
                Assert.True(ultimate.IsReady());
                stand.UseStand(0.01f);
                Assert.False(ultimate.IsReady());
                // Once a save is held the release is allowed even with the stand sealed, broken
                // and empty.
                game.Kira.GetComponent<KiraBitesTheDust>().Save();
                stand.UseStand(60f);
                Assert.True(stand.IsSealed && stand.IsBroken);
                Assert.True(ultimate.IsReady());
            }
        }

        [Fact]
        public void KillerQueenPunch_StandWithTargetInRangeAndGauge_FistsOtherwise()
        {
            using (var game = new Game())
            {
                StandUser stand = Stand(game);
                // With crit at zero each punch deals an exact, repeatable amount.
                game.Kira.baseCrit = 0f;
                game.Kira.RecalculateStats();
                CharacterBody beetle = Spawn(game, "0 0 5");
                float Punch(float z)
                {
                    // Moves the beetle, aims at it, presses once and sums only the damage logged
                    // after the press.
                    beetle.transform.position = new Vector3(0f, 0f, z);
                    int from = game.Log.Length;
                    game.Do("aim 0 1 " + z, "press primary", "wait 1");
                    return game.Log.Substring(from).Split('\n').Where(l => l.Contains("-> BeetleBody"))
                        .Sum(l => float.Parse(l.Split(' ')[4], CultureInfo.InvariantCulture));
                }

                // At 5 m the stand punches for 240% and spends 4; at 16 m nothing is hit and
                // nothing spent; with the gauge emptied the fists hit at 1.5 m for 120%.
                Assert.Equal(2.4f * game.Kira.damage, Punch(5f), 3);
                Assert.Equal(126f, stand.Gauge, 3);
                Assert.Equal(0f, Punch(16f));
                Assert.Equal(126f, stand.Gauge, 3);
                stand.UseStand(200f);
                Assert.Equal(1.2f * game.Kira.damage, Punch(1.5f), 3);
                Assert.Equal(0f, stand.Gauge);
            }
        }

        [Fact]
        public void StandCinematic_LoadTrackSkipsShortLinesAndANullAsset()
        {
            // Each line holds a segment name, a field these asserts leave unchecked, then
            // position, forward and up vectors and a field of view. The two-field line and the
            // blank line are skipped, and a carriage return or surrounding spaces are tolerated,
            // which gives two cut keys and one pose.
            var track = StandCinematic.LoadTrack(new TextAsset(
                "cut 0 1 2 3 0 0 1 0 1 0 50\ncut 1 2\n\npose 0 4 5 6 1 0 0 0 1 0 40\r\n cut 1 1 2 3 0 0 1 0 1 0 55 \n"));
            Assert.Equal(new[] { "cut", "pose" }, track.segments.Keys.OrderBy(k => k));
            Assert.Equal(new[] { 50f, 55f }, track.segments["cut"].Select(k => k.fov));
            StandCinematic.CameraKey pose = track.segments["pose"].Single();
            Assert.Equal(new Vector3(4f, 5f, 6f), pose.position);
            Assert.Equal(new Vector3(1f, 0f, 0f), pose.forward);
            Assert.Equal(new Vector3(0f, 1f, 0f), pose.up);
            // A null asset gives an empty track.
            Assert.Empty(StandCinematic.LoadTrack(null).segments);
        }

        [Fact]
        public void BitesTheDustTrack_EveryKeyIsClampedToTheMinimumFov()
        {
            using (new Game())
            {
                // The track the game loads has both segments, and every key's field of view is at
                // least the minimum.
                var keys = BitesTheDustCutscene.track.segments.Values.SelectMany(k => k).ToList();
                Assert.True(BitesTheDustCutscene.track.segments.ContainsKey("cut") && BitesTheDustCutscene.track.segments.ContainsKey("pose"));
                Assert.All(keys, k => Assert.True(k.fov >= KiraAssets.bitesTheDustMinFov));
                // the track has keys authored below the minimum
                Assert.Contains(keys, k => k.fov == KiraAssets.bitesTheDustMinFov);
            }
        }
    }
}
