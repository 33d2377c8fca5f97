/*
 * Summons a Sheer Heart Attack minion while the stand reaches along the aim. Partway through the
 * state, the server kills any earlier summon of the same prefab owned by this master and spawns a
 * new one near the stand's action point. The authority records the aim direction and serializes it
 * so every peer uses it. hasSpawned makes the spawn step run once, and the authority leaves the
 * state when the duration ends.
 */
using System.Linq;
using EntityStates;
using JJBAMod.Modules.Stands;
using JJBAMod.Survivors.Kira.Components;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace JJBAMod.Survivors.Kira.SkillStates
{
    public class SheerHeartAttack : BaseSkillState
    {
        public static float standReach = 1.2f;
        public static float BaseDuration = 0.65f;
        /// <summary>
        /// Fraction of the duration at which the summon appears; at attack speed 1 that is 0.65 ×
        /// 0.3 = 0.195 s.
        /// </summary>
        public static float spawnFraction = 0.3f;

        private Vector3 launchDirection;
        private StandUser standUser;

        private float duration;
        private bool hasSpawned;

        public override void OnEnter()
        {
            base.OnEnter();
            this.duration = BaseDuration / this.attackSpeedStat;
            Util.PlaySound(KiraSounds.sheerHeartAttackLine, this.gameObject);
            Util.PlaySound(KiraSounds.sheerHeartAttackLaunch, this.gameObject);

            this.standUser = this.GetComponent<StandUser>();
            if (this.isAuthority)
            {
                this.launchDirection = this.GetAimRay().direction;
            }

            if (this.standUser)
            {
                this.standUser.UseStand(30f);
                this.standUser.BeginAction(this.launchDirection, standReach, this.duration);
                this.standUser.PlayStandAnimation("SheerHeartAttack");
            }

            this.PlayAnimation("Gesture, Override", "SummonSheerHeartAttack", "ThrowBomb.playbackRate", this.duration, 0f);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            if (!this.hasSpawned && this.fixedAge >= this.duration * spawnFraction)
            {
                // Set on every peer so the check passes only once, while only the server performs
                // the summon.
                this.hasSpawned = true;
                if (NetworkServer.active)
                {
                    this.SpawnSheerHeartAttack();
                }
            }

            if (this.isAuthority && this.fixedAge >= this.duration)
            {
                this.outer.SetNextStateToMain();
            }
        }

        private void SpawnSheerHeartAttack()
        {
            var master = this.characterBody.master;
            if (!master || !KiraAssets.sheerHeartAttackMasterPrefab)
            {
                return;
            }

            var masterIndex = MasterCatalog.FindMasterIndex(KiraAssets.sheerHeartAttackMasterPrefab);
            // Iterates a snapshot array, so changes to the instance list during the loop do not
            // affect the iteration.
            foreach (var existing in CharacterMaster.readOnlyInstancesList.ToArray())
            {
                // Only masters of the same prefab whose owner is this character's master are
                // killed.
                if (!existing || existing.masterIndex != masterIndex || !existing.minionOwnership || existing.minionOwnership.ownerMaster != master)
                {
                    continue;
                }

                var existingBody = existing.GetBody();
                if (existingBody && existingBody.healthComponent)
                {
                    existingBody.healthComponent.Suicide();
                }
            }

            var direction = this.launchDirection;
            direction.y = 0f;
            // The direction is flattened to horizontal. If the aim was nearly straight up or down
            // (horizontal length under 0.1), the facing direction is used instead.
            if (direction.sqrMagnitude < 0.01f)
            {
                direction = this.characterDirection ? this.characterDirection.forward : this.transform.forward;
            }
            direction.Normalize();

            var spawnPosition = this.characterBody.footPosition + direction * 2f + Vector3.up;
            if (this.standUser)
            {
                // With a stand, the summon appears under the stand's action point, one unit above
                // the character's feet.
                spawnPosition = new Vector3(this.standUser.ActionPoint.x, this.characterBody.footPosition.y + 1f, this.standUser.ActionPoint.z);
            }

            // The summon joins the caster's team, ignoring the team member limit, and copies the
            // caster's items through CanCopyItem.
            new MasterSummon
            {
                masterPrefab = KiraAssets.sheerHeartAttackMasterPrefab,
                position = spawnPosition,
                rotation = Quaternion.LookRotation(direction),
                summonerBodyObject = this.gameObject,
                ignoreTeamMemberLimit = true,
                teamIndexOverride = this.GetTeam(),
                inventoryToCopy = this.characterBody.inventory,
                inventoryItemCopyFilter = CanCopyItem
            }.Perform();
        }

        private static bool CanCopyItem(ItemIndex itemIndex)
        {
            // Rejects unknown items, items tagged CannotSteal and both ExtraLife variants; any
            // other item is copied.
            var itemDef = ItemCatalog.GetItemDef(itemIndex);
            if (!itemDef || itemDef.ContainsTag(ItemTag.CannotSteal))
            {
                return false;
            }

            return itemIndex != RoR2Content.Items.ExtraLife.itemIndex && itemIndex != DLC1Content.Items.ExtraLifeVoid.itemIndex;
        }

        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            writer.Write(this.launchDirection);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            this.launchDirection = reader.ReadVector3();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Skill;
        }
    }
}
