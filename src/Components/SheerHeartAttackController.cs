/*
 * Runs a Sheer Heart Attack body on the server each fixed step. It ages the body and kills it at
 * 12 s; otherwise it polls an overlap sphere for an enemy hurtbox, then explodes and bounces away
 * on contact. FinalExplosion is a public one-shot larger blast that sets finished, after which
 * FixedUpdate does nothing more.
 */
using EntityStates;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace JJBAMod.Survivors.Kira.Components
{
    // Server-only: the bomb blows itself up after 12 s. Until then, whenever an enemy touches it
    // (at most once a second) it explodes and is knocked back away from that enemy.
    public class SheerHeartAttackController : MonoBehaviour
    {
        /// <summary>
        /// Static tunables shared by every instance.
        /// </summary>
        public static float contactCheckRadius = 2.5f;
        public static float knockbackHorizontal = 20f;
        public static float knockbackVertical = 14f;

        private CharacterBody body;
        private float age;
        private float contactCooldown;
        private bool finished;

        private void Awake()
        {
            body = GetComponent<CharacterBody>();
        }

        private void FixedUpdate()
        {
            // Stops for good once finished is set or the body is dead.
            if (!NetworkServer.active || finished || !body || !body.healthComponent || !body.healthComponent.alive)
                return;

            age += Time.fixedDeltaTime;

            if (age >= 12f)
            {
                // The 12 s timeout kills the body without calling Explode.
                body.healthComponent.Suicide();
                return;
            }

            // The cooldown starts at 0, so the first contact check runs at once; it keeps counting
            // below zero while nothing is touched.
            contactCooldown -= Time.fixedDeltaTime;
            if (contactCooldown > 0f)
                return;

            HurtBox touched = FindTouchedEnemy();
            if (!touched)
                return;

            // Example: touching an enemy at age 3 s blocks the next check until 4 s.
            contactCooldown = 1f;
            // A blast of 4 times the body damage with an 8 m radius.
            Explode(4f, 8f);
            KnockBack(touched.transform.position);
        }

        private HurtBox FindTouchedEnemy()
        {
            // Falls back to TeamIndex.None here, while Explode falls back to Player.
            TeamIndex myTeam = body.teamComponent ? body.teamComponent.teamIndex : TeamIndex.None;

            // The search radius includes the body radius; a body radius of 1 gives 3.5 m.
            Collider[] hits = Physics.OverlapSphere(body.corePosition, contactCheckRadius + body.radius, LayerIndex.entityPrecise.mask, QueryTriggerInteraction.Collide);
            foreach (Collider c in hits)
            {
                HurtBox hurtBox = c.GetComponent<HurtBox>();
                if (!hurtBox || !hurtBox.healthComponent || !hurtBox.healthComponent.alive || hurtBox.healthComponent == body.healthComponent)
                    continue;

                // FriendlyFireManager decides whether the hit counts, and the first collider that
                // passes is chosen.
                if (!FriendlyFireManager.ShouldDirectHitProceed(hurtBox.healthComponent, myTeam))
                    continue;

                return hurtBox;
            }

            return null;
        }

        private void KnockBack(Vector3 from)
        {
            CharacterMotor motor = body.characterMotor;
            if (!motor)
                return;

            Vector3 away = body.corePosition - from;
            away.y = 0f;
            // When the enemy is almost straight above or below, the flattened vector is near zero,
            // so the bounce goes backward instead.
            if (away.sqrMagnitude < 0.01f)
                away = -body.transform.forward;

            away.Normalize();

            // Ungrounding first lets the motor keep the upward velocity instead of staying stuck
            // to the ground.
            motor.Motor.ForceUnground(0.1f);
            // Gives 20 m/s away from the enemy plus 14 m/s upward.
            motor.velocity = away * knockbackHorizontal + Vector3.up * knockbackVertical;
        }

        private void Explode(float damageCoefficient, float radius)
        {
            Vector3 position = body.corePosition;

            new BlastAttack
            {
                attacker = gameObject,
                inflictor = gameObject,
                teamIndex = body.teamComponent ? body.teamComponent.teamIndex : TeamIndex.Player,
                baseDamage = body.damage * damageCoefficient,
                baseForce = 1200f,
                position = position,
                radius = radius,
                procCoefficient = 1f,
                falloffModel = BlastAttack.FalloffModel.None,
                damageType = DamageTypeCombo.GenericSpecial,
                crit = body.RollCrit(),
                attackerFiltering = AttackerFiltering.NeverHitSelf
            }.Fire();

            if (KiraAssets.bombExplosionEffect)
                EffectManager.SpawnEffect(KiraAssets.bombExplosionEffect, new EffectData { origin = position, scale = radius }, true);

            if (KiraAssets.sheerHeartAttackExplosionSound)
                EffectManager.SimpleSoundEffect(KiraAssets.sheerHeartAttackExplosionSound.index, position, true);
        }

        // Final, larger burst; only fires once.
        public void FinalExplosion()
        {
            if (!NetworkServer.active || finished || !body)
                return;

            finished = true;
            // The final burst does 14 times the body damage over 12 m.
            Explode(14f, 12f);
        }
    }
}
