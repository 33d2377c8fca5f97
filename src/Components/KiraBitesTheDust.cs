/*
 * Holds one saved foot position, health and shield value for the owner, and later restores them.
 * Save records that state, seals the stand for 10 s and shows an aura; on the server it also
 * resets the hit set and applies a 12 s save buff. AuthorityRollBack can be started by the skill
 * or automatically 10 s after a save, and it interrupts the Body state machine with
 * BitesTheDustCutscene. The server methods share hitSinceSave and the saved values, and Targets
 * merges recorded victims with nearby enemies for both freezing and detonation.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EntityStates;
using JJBAMod.Modules;
using JJBAMod.Modules.Stands;
using JJBAMod.Survivors.Kira.SkillStates;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace JJBAMod.Survivors.Kira.Components
{
    public class KiraBitesTheDust : MonoBehaviour
    {
        public GenericSkill skill;

        private CharacterBody body;
        private StandUser standUser;
        private bool saved;
        private float saveTime;
        private bool rollBackStarted;
        /// <summary>
        /// Victims recorded by ServerRecordHit since the last save; it is only filled on the
        /// server, and both Save and ServerDetonate clear it.
        /// </summary>
        private HashSet<HealthComponent> hitSinceSave = new HashSet<HealthComponent>();
        private GameObject aura;
        private float savedHealth;
        private float savedShield;

        /// <summary>
        /// Set on every machine that calls Save, unlike savedHealth and savedShield, which are only
        /// written while the server is active.
        /// </summary>
        public Vector3 savedFootPosition { get; private set; }
        public bool HasSave => saved;

        private void Awake()
        {
            body = GetComponent<CharacterBody>();
            standUser = GetComponent<StandUser>();
        }

        public void Save()
        {
            savedFootPosition = body.footPosition;
            saved = true;
            // Resetting this lets a new save be rolled back even after an earlier rollback has
            // run.
            rollBackStarted = false;
            // FixedUpdate compares against this stamp to trigger the rollback on its own 10 s
            // later.
            saveTime = Time.fixedTime;

            if (standUser)
                standUser.Seal(10f, "TELTELIX_KIRA_BITESTHEDUST_SEAL");

            ShowAura(true);

            // Health, shield, the hit set and the buff are server-side; clients stop here after
            // the seal and the aura.
            if (!NetworkServer.active)
                return;

            // Both values are stored as 0 when the body has no HealthComponent.
            savedHealth = body.healthComponent ? body.healthComponent.health : 0f;
            savedShield = body.healthComponent ? body.healthComponent.shield : 0f;

            hitSinceSave.Clear();

            // Clearing before adding restarts the 12 s timer, so a repeat Save does not leave a
            // second copy of the buff.
            body.ClearTimedBuffs(KiraBuffs.bitesTheDustSaveBuff);
            body.AddTimedBuff(KiraBuffs.bitesTheDustSaveBuff, 12f);
        }

        // Runs on the owner's machine; both the manual skill and the auto timer land here.
        public void AuthorityRollBack(bool fromSkill)
        {
            // The rollBackStarted check keeps the skill and the timer from both starting a
            // rollback for the same save.
            if (!saved || rollBackStarted || !body.hasEffectiveAuthority)
                return;

            EntityStateMachine machine = EntityStateMachine.FindByCustomName(gameObject, "Body");
            if (!machine)
                return;

            rollBackStarted = true;
            machine.SetInterruptState(new BitesTheDustCutscene(), InterruptPriority.Death);

            // When the timer starts the rollback instead of the skill, one stock of the linked
            // skill is still spent; nothing is deducted when no stock is left.
            if (!fromSkill && skill && skill.stock > 0)
                skill.DeductStock(1);
        }

        public void OnRollBackStarted()
        {
            // Clearing saved ends HasSave, so ServerRecordHit stops recording and FixedUpdate
            // stops checking the timer.
            saved = false;

            ShowAura(false);

            if (standUser)
                standUser.Unseal();
        }

        private void FixedUpdate()
        {
            // Example: a save made at fixedTime 50 rolls back on its own at fixedTime 60.
            if (saved && !rollBackStarted && body.hasEffectiveAuthority && Time.fixedTime - saveTime >= 10f)
                AuthorityRollBack(false);
        }

        public void ServerRecordHit(HealthComponent victim)
        {
            // Ignores hits with no save held, hits on the owner and hits on dead victims; the
            // HashSet drops duplicate victims.
            if (!HasSave || !victim || victim.body == body || !victim.alive)
                return;

            hitSinceSave.Add(victim);

            // The 22 s mark is only added when it is absent, so repeated hits do not refresh its
            // timer.
            if (victim.body && !victim.body.HasBuff(KiraBuffs.bitesTheDustMarkDebuff))
                victim.body.AddTimedBuff(KiraBuffs.bitesTheDustMarkDebuff, 22f);
        }

        // Everyone hit since the save plus any enemy within range of the center, nearest first,
        // capped at 40.
        private List<HealthComponent> Targets(Vector3 center)
        {
            // Recorded victims that have died or been destroyed are left out here.
            List<HealthComponent> result = new List<HealthComponent>(hitSinceSave.Where(h => h && h.alive));

            // Falls back to the Player team when there is no team component.
            TeamIndex myTeam = body.teamComponent ? body.teamComponent.teamIndex : TeamIndex.Player;
            SphereSearch search = new SphereSearch { origin = center, radius = 35f, mask = LayerIndex.entityPrecise.mask, queryTriggerInteraction = QueryTriggerInteraction.UseGlobal };
            foreach (HurtBox hurtBox in search.RefreshCandidates().FilterCandidatesByHurtBoxTeam(TeamMask.GetEnemyTeams(myTeam)).FilterCandidatesByDistinctHurtBoxEntities().GetHurtBoxes())
            {
                // The Contains check stops a recorded victim that is also in the sphere from being
                // listed twice.
                if (hurtBox.healthComponent && !result.Contains(hurtBox.healthComponent))
                    result.Add(hurtBox.healthComponent);
            }

            // Sorts by squared distance from the center. Recorded victims farther than 35 m stay
            // in the list but sort last, so they are the first to be cut.
            result.Sort((a, b) => (a.transform.position - center).sqrMagnitude.CompareTo((b.transform.position - center).sqrMagnitude));
            // Example: with 52 candidates, the 12 farthest are removed.
            if (result.Count > 40)
                result.RemoveRange(40, result.Count - 40);

            return result;
        }

        public void ServerFreeze(Vector3 center, float duration)
        {
            foreach (HealthComponent health in Targets(center))
            {
                SetStateOnHurt setState = health.body ? health.body.GetComponent<SetStateOnHurt>() : null;
                // Only bodies that can be stunned are frozen; all others are skipped.
                if (setState && setState.canBeStunned)
                    setState.SetStun(duration);
            }
        }

        // Three overlapping flipbook sheets above the body while a save is held.
        private void ShowAura(bool show)
        {
            if (!show)
            {
                if (aura)
                    Destroy(aura);
                return;
            }

            // Only one aura exists at a time, and none is created when the texture is missing.
            if (aura || !KiraAssets.bitesTheDustAuraTexture)
                return;

            aura = new GameObject("BitesTheDustAura");
            aura.transform.SetParent(transform, false);
            // Placed 1.4 m above the feet at save time and parented to the body, so it follows the
            // body.
            aura.transform.position = body.footPosition + Vector3.up * 1.4f;

            for (int i = 0; i < 3; i++)
            {
                GameObject sheet = new GameObject("Sheet" + i);
                sheet.transform.SetParent(aura.transform, false);
                // With i from 0 to 2, the x offsets are -0.35, 0 and 0.35.
                sheet.transform.localPosition = new Vector3((i - 1) * 0.35f, 0f, 0f);

                SpriteFlipbook flipbook = sheet.AddComponent<SpriteFlipbook>();
                flipbook.texture = KiraAssets.bitesTheDustAuraTexture;
                flipbook.columns = 8;
                flipbook.rows = 4;
                flipbook.framesPerSecond = 20f;
                flipbook.loop = true;
                flipbook.randomStart = true;
                flipbook.size = 3.2f;
                flipbook.color = new Color(1f, 0.4f, 0.85f, 0.65f);
            }
        }

        private void OnDestroy()
        {
            // Stops the aura from outliving the component.
            ShowAura(false);
        }

        public void ServerRollBack()
        {
            body.ClearTimedBuffs(KiraBuffs.bitesTheDustSaveBuff);

            HealthComponent health = body.healthComponent;
            if (health && health.alive)
            {
                // Only lost health is restored. Example: saved 300 and now at 180 heals 120;
                // health above 300 is never lowered.
                float lost = savedHealth - health.health;
                if (lost > 0f)
                    health.Heal(lost, default(ProcChainMask), false);

                // Shield is only raised back to the saved value, set directly instead of healed.
                if (savedShield > health.shield)
                    health.Networkshield = savedShield;
            }

            Util.CleanseBody(body, true, false, false, true, true, false);
        }

        public void ServerDetonate(Vector3 center, float damageCoefficient, bool crit)
        {
            List<HealthComponent> targets = Targets(center);
            // The targets are taken before clearing, because clearing first would drop the
            // recorded victims from the list.
            hitSinceSave.Clear();

            // Damage is fixed from body.damage at the moment of detonation, not at each blast.
            StartCoroutine(DetonateInTurn(targets, damageCoefficient * body.damage, crit));
        }

        private IEnumerator DetonateInTurn(List<HealthComponent> targets, float damage, bool crit)
        {
            foreach (HealthComponent health in targets)
            {
                // A target may have died in an earlier blast of the same chain.
                if (health && health.alive)
                {
                    Vector3 position = health.body ? health.body.corePosition : health.transform.position;

                    new BlastAttack
                    {
                        attacker = gameObject,
                        inflictor = gameObject,
                        teamIndex = body.teamComponent ? body.teamComponent.teamIndex : TeamIndex.Player,
                        position = position,
                        radius = 7f,
                        baseDamage = damage,
                        baseForce = 1500f,
                        bonusForce = Vector3.up * 800f,
                        crit = crit,
                        procCoefficient = 1f,
                        falloffModel = BlastAttack.FalloffModel.None,
                        damageType = DamageTypeCombo.GenericSpecial,
                        damageColorIndex = DamageColorIndex.Default,
                        attackerFiltering = AttackerFiltering.NeverHitSelf
                    }.Fire();

                    if (health.body)
                        health.body.ClearTimedBuffs(KiraBuffs.bitesTheDustMarkDebuff);

                    // Falls back to the bomb explosion effect when the specific effect is missing.
                    GameObject explosion = KiraAssets.bitesTheDustExplosionEffect ? KiraAssets.bitesTheDustExplosionEffect : KiraAssets.bombExplosionEffect;
                    if (explosion)
                        EffectManager.SpawnEffect(explosion, new EffectData { origin = position, scale = 7f }, true);
                }

                // The 0.06 s wait also runs for skipped dead targets; 40 targets take about 2.4 s.
                yield return new WaitForSeconds(0.06f);
            }
        }
    }
}
