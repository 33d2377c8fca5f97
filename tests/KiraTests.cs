/*
 * Tests Kira's mechanics in finer detail: the First Bomb mark and its tracker's network sync, the
 * Sheer Heart Attack bomb's blasts and item copy, and Bites the Dust's save, recording, roll back
 * and detonation cap. The helpers spawn a beetle and return the newest body, and Strike deals a
 * 1-damage hit straight through HealthComponent.TakeDamage, optionally with the touch's damage
 * type, so an enemy can be hit or marked without any skill. The others count log lines by regular
 * expression and list living bombs. Each test runs in its own Game.
 */
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using EntityStates;
using JJBAMod.Survivors.Kira;
using JJBAMod.Survivors.Kira.Components;
using JJBAMod.Survivors.Kira.SkillStates;
using R2API;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

namespace Tests
{
    public class KiraTests
    {
        static CharacterBody Beetle(Game game, float x, float z)
        {
            game.Do(string.Format(CultureInfo.InvariantCulture, "spawn Beetle monster {0} 0 {1}", x, z));
            // The spawned beetle is taken as the last body in the instance list, that is, the
            // newest one.
            return CharacterBody.readOnlyInstancesList.Last();
        }

        // A hit by the attacker as any of its attacks lands; mark: with the First Bomb touch's damage type.
        static void Strike(GameObject attacker, CharacterBody victim, bool mark = false)
        {
            // One point of damage kills nothing, so any later death comes from the mechanic under
            // test.
            var info = new DamageInfo { damage = 1f, attacker = attacker, inflictor = attacker, position = victim.corePosition };
            if (mark) info.AddModdedDamageType(KiraAssets.bombMarkDamageType);
            victim.healthComponent.TakeDamage(info);
        }

        static int Count(Game game, string pattern) => Regex.Matches(game.Log, pattern).Count;

        /// <summary>
        /// Only living bombs count, so a dead bomb whose object still remains is left out.
        /// </summary>
        static CharacterBody[] Bombs() => CharacterBody.readOnlyInstancesList.Where(b => b.name.StartsWith("KiraSheerHeartAttackBody") && b.healthComponent.alive).ToArray();

        [Fact]
        public void BombTracker_MarkLapsesAfter15Seconds()
        {
            using var game = new Game();
            var beetle = Beetle(game, 0, 3);
            var tracker = game.Kira.GetComponent<KiraBombTracker>();
            // The touch lands by 0.6 s and sets the tracker's target; the mark still holds at 14.6
            // s and is gone at 15.6 s, along with its debuff.
            game.Do("aim 0 1 3", "press secondary", "wait 0.6");
            Assert.Same(beetle.healthComponent, tracker.Target);
            game.Do("wait 14");
            Assert.True(tracker.HasTarget);
            game.Do("wait 1");
            Assert.False(tracker.HasTarget);
            Assert.False(beetle.HasBuff(KiraBuffs.bombMarkDebuff));
            // the next press touches (18) again rather than detonating (108)
            game.Do("press secondary", "wait 0.6");
            // The space after each amount keeps 18 from matching a longer number such as 180 or
            // 18.5.
            Assert.Equal(2, Count(game, @"-> BeetleBody#\d+ 18 "));
            Assert.Equal(0, Count(game, @"-> BeetleBody#\d+ 108 "));
        }

        [Fact]
        public void BombTracker_SyncsTheTargetInitiallyAndOnDirtyUpdates()
        {
            using var game = new Game();
            var first = Beetle(game, 0, 3);
            var second = Beetle(game, 3, 0);
            var server = game.Kira.GetComponent<KiraBombTracker>();
            var client = new GameObject("Client").AddComponent<KiraBombTracker>();
            var idle = new GameObject("Idle").AddComponent<KiraBombTracker>();

            // Serializes one tracker into a writer and applies the bytes to the client, checking
            // that OnSerialize's result says whether a change was written.
            void Send(KiraBombTracker from, bool initial, bool changed)
            {
                var writer = new NetworkWriter();
                Assert.Equal(changed, from.OnSerialize(writer, initial));
                client.OnDeserialize(new NetworkReader(writer), initial);
            }

            // The initial send carries the target without any dirty update before it.
            server.ServerSetTarget(first.healthComponent);
            Send(server, true, true);
            Assert.Same(first.healthComponent, client.Target);
            // clearing nothing sets no dirty bit: the update carries no change
            idle.ServerClearTarget();
            Send(idle, false, false);
            Assert.Same(first.healthComponent, client.Target);
            // Changing the target and then clearing it each set the dirty bit, so both updates
            // reach the client.
            server.ServerSetTarget(second.healthComponent);
            Send(server, false, true);
            Assert.Same(second.healthComponent, client.Target);
            server.ServerClearTarget();
            Send(server, false, true);
            Assert.False(client.HasTarget);
        }

        [Fact]
        public void BombMark_OneTargetPerKira_AndAHitRefreshesIt()
        {
            using var game = new Game();
            var first = Beetle(game, 0, 3);
            var second = Beetle(game, 3, 0);
            var tracker = game.Kira.GetComponent<KiraBombTracker>();
            // Two touches 10 s apart, then 10 s more: 20 s after the first touch is past the 15 s
            // lapse, so the mark stands only because the second touch refreshed it, and it still
            // counts one stack.
            Strike(game.Kira.gameObject, first, true);
            game.Do("wait 10");
            Strike(game.Kira.gameObject, first, true);
            game.Do("wait 10");
            Assert.Equal(1, first.GetBuffCount(KiraBuffs.bombMarkDebuff));
            Assert.Same(first.healthComponent, tracker.Target);

            // Touching a second enemy moves this Kira's single mark: the first loses its debuff
            // and the tracker follows the second.
            Strike(game.Kira.gameObject, second, true);
            Assert.False(first.HasBuff(KiraBuffs.bombMarkDebuff));
            Assert.True(second.HasBuff(KiraBuffs.bombMarkDebuff));
            Assert.Same(second.healthComponent, tracker.Target);

            // another Kira's mark leaves this one's alone
            game.Do("spawn TeltelixKiraBody player 5 0 5");
            // The newly spawned Kira is the last body; its touch marks the first beetle again and
            // leaves the second one's mark alone.
            Strike(CharacterBody.readOnlyInstancesList.Last().gameObject, first, true);
            Assert.True(second.HasBuff(KiraBuffs.bombMarkDebuff));
            Assert.True(first.HasBuff(KiraBuffs.bombMarkDebuff));
        }

        [Fact]
        public void SheerHeartAttack_BlastsOnContactOnceASecond_AndOnceAtTheEndOf12Seconds()
        {
            using var game = new Game();
            var dummy = Beetle(game, 0, 6);
            // With 100000 health the beetle survives every contact blast, so the bomb runs its
            // whole life.
            dummy.baseMaxHealth = 100000f;
            dummy.RecalculateStats();
            // At 11.8 s the bomb still lives and has blasted the beetle 3 to 12 times, at most
            // once a second, with no 168 end blast yet.
            game.Do("aim 0 1 6", "press special", "wait 11.8");
            Assert.Single(Bombs());
            int contacts = Count(game, @"KiraSheerHeartAttackBody#\d+ -> BeetleBody#\d+ 48 ");
            Assert.InRange(contacts, 3, 12);
            Assert.Equal(0, Count(game, @"KiraSheerHeartAttackBody#\d+ -> BeetleBody#\d+ 168 "));

            // By 12.2 s the bomb is gone after exactly one end blast, and 2 s more bring no other.
            game.Do("wait 0.4");
            Assert.Empty(Bombs());
            Assert.Equal(1, Count(game, @"KiraSheerHeartAttackBody#\d+ -> BeetleBody#\d+ 168 "));
            game.Do("wait 2");
            Assert.Equal(1, Count(game, @"KiraSheerHeartAttackBody#\d+ -> BeetleBody#\d+ 168 "));
        }

        [Fact]
        public void SheerHeartAttack_CopiesOnlyStealableItems_AndANewOneEndsTheOld()
        {
            using var game = new Game();
            // Syringe and Hoof are copied to the bomb's inventory; both extra-life items and the
            // defense matrix are not.
            game.Do("give ExtraLife", "give ExtraLifeVoid", "give CaptainDefenseMatrix", "give Syringe 2", "give Hoof");
            game.Do("press special", "wait 1");
            var first = Assert.Single(Bombs());
            var items = first.master.inventory;
            Assert.Equal(2, items.GetItemCount(RoR2Content.Items.Syringe.itemIndex));
            Assert.Equal(1, items.GetItemCount(RoR2Content.Items.Hoof.itemIndex));
            Assert.Equal(0, items.GetItemCount(RoR2Content.Items.ExtraLife.itemIndex));
            Assert.Equal(0, items.GetItemCount(DLC1Content.Items.ExtraLifeVoid.itemIndex));
            Assert.Equal(0, items.GetItemCount(ItemCatalog.FindItemIndex("CaptainDefenseMatrix")));

            // another owner's bomb stays
            game.Do("spawn TeltelixKiraMonsterMaster player 10 0 10");
            // The other Kira has no input, so its Weapon2 state machine is forced straight into
            // Sheer Heart Attack.
            var other = CharacterBody.readOnlyInstancesList.Last();
            EntityStateMachine.FindByCustomName(other.gameObject, "Weapon2").SetNextState(new SheerHeartAttack());
            game.Do("wait 1");
            var others = Bombs().Single(b => b.master.minionOwnership.ownerMaster == other.master);

            // An extra stock lets special fire again at once; the new bomb ends Kira's first one,
            // logged as one death, while the other owner's bomb stays, leaving two.
            game.Kira.skillLocator.special.AddOneStock();
            game.Do("press special", "wait 1");
            Assert.False(first && first.healthComponent.alive);
            Assert.Equal(2, Bombs().Length);
            Assert.Contains(others, Bombs());
            Assert.Equal(1, Count(game, @"death: KiraSheerHeartAttackBody#\d+"));
        }

        [Fact]
        public void BitesTheDust_RollBackOnlyRaisesHealthAndShield()
        {
            using var game = new Game();
            var health = game.Kira.healthComponent;
            Beetle(game, 0, 30);

            // Roll back raises health and shield each to the saved value, never lowering them.
            // Case one: saved at 110 health and 10 shield, then hit to 60 and shield set to 30;
            // the release gives 110 health and keeps the 30 shield.
            health.Networkshield = 10f;
            game.Do("press ultimate", "wait 0.1", "hit 50", "wait 0.6");
            health.Networkshield = 30f;
            game.Do("press ultimate", "wait 12");
            Assert.Equal(110f, health.health);
            Assert.Equal(30f, health.shield);

            // Case two, after the cooldown: saved at 60 health and 20 shield, then healed to 110
            // and shield set to 0; the release keeps 110 health and raises the shield to 20.
            game.Do("wait 45", "hit 50");
            health.Networkshield = 20f;
            game.Do("press ultimate", "wait 0.1");
            health.Heal(100f, default, false);
            health.Networkshield = 0f;
            game.Do("wait 0.6", "press ultimate", "wait 12");
            Assert.Equal(110f, health.health);
            Assert.Equal(20f, health.shield);
        }

        [Fact]
        public void BitesTheDust_RecordsHitsOnlyWhileASaveIsHeld()
        {
            using var game = new Game();
            var before = Beetle(game, 60, 0);
            var during = Beetle(game, 0, 60);
            var after = Beetle(game, -60, 0);
            // All three beetles stand 60 m away, but only the one struck while the save is held is
            // recorded and dies at the release; the beetles hit before the save or after the
            // release stay alive and unmarked.
            Strike(game.Kira.gameObject, before);
            game.Do("press ultimate", "wait 0.1");
            Strike(game.Kira.gameObject, during);
            game.Do("wait 0.6", "press ultimate", "wait 1");
            Strike(game.Kira.gameObject, after);
            game.Do("wait 11");
            Assert.False(before.HasBuff(KiraBuffs.bitesTheDustMarkDebuff));
            Assert.False(after.HasBuff(KiraBuffs.bitesTheDustMarkDebuff));
            Assert.False(during && during.healthComponent.alive);
            Assert.True(before.healthComponent.alive);
            Assert.True(after.healthComponent.alive);
        }

        [Fact]
        public void BitesTheDust_DetonatesOnlyThe40Nearest()
        {
            using var game = new Game();
            // spawned first, so only the distance sort puts them behind the near ones
            var far = Enumerable.Range(0, 5).Select(i => Beetle(game, 30f * Mathf.Cos(i * 1.25f), 30f * Mathf.Sin(i * 1.25f))).ToArray();
            // Forty beetles 3 m out, 0.157 rad apart, ring the full circle and fill every one of
            // the 40 slots.
            var near = Enumerable.Range(0, 40).Select(i => Beetle(game, 3f * Mathf.Cos(i * 0.157f), 3f * Mathf.Sin(i * 0.157f))).ToArray();
            // A save and release with no hits recorded: the 40 near beetles all die, while the 30
            // m ring keeps its 80 health untouched.
            game.Do("press ultimate", "wait 0.7", "press ultimate", "wait 12");
            Assert.All(near, b => Assert.False(b && b.healthComponent.alive));
            Assert.All(far, b => Assert.Equal(80f, b.healthComponent.health));
        }
    }
}
