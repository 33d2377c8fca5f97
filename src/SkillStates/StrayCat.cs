/*
 * CreateProjectile, meant to run once at setup, turns a cloned grenade prefab into a gravity-free
 * bubble with a sphere ghost and registers it. The skill state spends stand resource, plays
 * animations and fires the volley once at 45% of its duration on the authority, then returns to
 * the main state when the duration ends. Fire spreads the bubbles across a horizontal fan, with a
 * small random vertical tilt and speed jitter.
 */
using EntityStates;
using JJBAMod.Modules.Stands;
using RoR2;
using RoR2.Projectile;
using UnityEngine;

namespace JJBAMod.Survivors.Kira.SkillStates
{
    // Stand skill 2 — "Stray Cat". The stand looses five drifting bubbles that explode
    // on contact with an enemy or the world.
    public class StrayCat : BaseSkillState
    {
        public const int bubbles = 5;
        public const float damageCoefficient = 4f;
        public const float speed = 16f;
        public const float blastRadius = 7f;
        public const float standCost = 25f;
        /// <summary>
        /// Unlike the constants, this static can be changed at runtime and affects every later use.
        /// </summary>
        public static float baseDuration = 0.7f;

        /// <summary>
        /// Stays null until CreateProjectile runs; FixedUpdate skips firing while it is null.
        /// </summary>
        public static GameObject bubblePrefab;

        private float duration;
        private bool fired;

        public static void CreateProjectile()
        {
            bubblePrefab = Modules.Asset.CloneProjectilePrefab("CommandoGrenadeProjectile", "KiraStrayCatBubble");

            // The torque component is removed so the bubble does not spin.
            ApplyTorqueOnStart torque = bubblePrefab.GetComponent<ApplyTorqueOnStart>();
            if (torque)
                Object.DestroyImmediate(torque);

            Rigidbody rigidbody = bubblePrefab.GetComponent<Rigidbody>();
            if (rigidbody)
            {
                // Without gravity the bubbles fly straight; continuous collision stops them
                // passing through thin geometry.
                rigidbody.useGravity = false;
                rigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
            }

            ProjectileSimple simple = bubblePrefab.GetComponent<ProjectileSimple>();
            // Added if the source prefab lacks one, so the speed settings always apply.
            if (!simple)
                simple = bubblePrefab.AddComponent<ProjectileSimple>();

            simple.desiredForwardSpeed = speed;
            simple.updateAfterFiring = true;
            simple.lifetime = 6f;

            ProjectileImpactExplosion explosion = bubblePrefab.GetComponent<ProjectileImpactExplosion>();
            if (explosion)
            {
                explosion.blastRadius = blastRadius;
                // A coefficient of 1 means the blast deals the full projectile damage, 4 times the
                // damage stat.
                explosion.blastDamageCoefficient = 1f;
                explosion.destroyOnEnemy = true;
                explosion.destroyOnWorld = true;
                explosion.lifetime = 6f;
                // The 6 s lifetime counts from firing, not from the first impact.
                explosion.timerAfterImpact = false;
                // Keeps the prefab's own impact effect when the bomb effect is missing.
                explosion.impactEffect = KiraAssets.bombExplosionEffect ? KiraAssets.bombExplosionEffect : explosion.impactEffect;
            }

            bubblePrefab.AddComponent<Modules.KnifeCollisionGuard>();

            ProjectileController controller = bubblePrefab.GetComponent<ProjectileController>();
            // An empty start sound silences the grenade's launch sound.
            controller.startSound = "";
            controller.procCoefficient = 1f;
            controller.ghostPrefab = CreateBubbleGhost();

            Modules.Content.AddProjectilePrefab(bubblePrefab);
        }

        // Builds the bubble from a primitive sphere using a copy of the game's time-stop sphere
        // material tinted a translucent light blue, plus a light wobble.
        private static GameObject CreateBubbleGhost()
        {
            GameObject root = new GameObject("KiraStrayCatBubbleGhost");

            GameObject sphere = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            // The collider is removed so the ghost does not collide; collision is left to the
            // projectile itself.
            Object.DestroyImmediate(sphere.GetComponent<Collider>());
            sphere.transform.SetParent(root.transform, false);
            sphere.transform.localScale = Vector3.one * 1.3f;

            MeshRenderer renderer = sphere.GetComponent<MeshRenderer>();
            renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            renderer.receiveShadows = false;

            Material source = FindBubbleMaterial();
            if (source)
            {
                Material bubbleMaterial = new Material(source);
                // Tints only when the property exists. When no source material is found, the
                // primitive keeps its default material.
                if (bubbleMaterial.HasProperty("_TintColor"))
                    bubbleMaterial.SetColor("_TintColor", new Color(0.75f, 0.9f, 1f, 0.35f));
                renderer.sharedMaterial = bubbleMaterial;
            }

            sphere.AddComponent<BubbleWobble>();
            root.AddComponent<ProjectileGhostController>();

            // Cloned without network registration, and the temporary root is destroyed afterward.
            GameObject ghost = R2API.PrefabAPI.InstantiateClone(root, "KiraStrayCatBubbleGhost", false);
            Object.Destroy(root);
            return ghost;
        }

        private static Material FindBubbleMaterial()
        {
            // Looks for the time-stop sphere material in the slow-down item prefabs; the first
            // non-particle renderer's material serves as a fallback.
            Material fallback = null;
            string[] sourcePrefabs =
            {
                "RoR2/Base/Items/SlowOnHit/SlowDownTime.prefab",
                "RoR2/Base/Items/SlowOnHit/TimeBubbleWard.prefab"
            };

            foreach (string sourcePrefab in sourcePrefabs)
            {
                GameObject source = null;
                // Blocks until loaded; a failed load is logged and the next path is tried.
                try { source = UnityEngine.AddressableAssets.Addressables.LoadAssetAsync<GameObject>(sourcePrefab).WaitForCompletion(); }
                catch (System.Exception e) { Log.Warning("Stray Cat bubble: couldn't load " + sourcePrefab + ": " + e.Message); }

                if (!source)
                    continue;

                foreach (Renderer candidate in source.GetComponentsInChildren<Renderer>(true))
                {
                    Material material = candidate.sharedMaterial;
                    if (!material)
                        continue;

                    // A name match returns at once, even from the second prefab after a fallback
                    // was taken from the first.
                    if (material.name.Contains("TimestopSphere"))
                        return material;

                    // The fallback is the first non-particle material found across both prefabs.
                    if (!fallback && !(candidate is ParticleSystemRenderer))
                        fallback = material;
                }
            }

            if (!fallback)
                Log.Warning("Stray Cat bubble: no bubble material found");

            return fallback;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            // Example: 0.7 s at attack speed 1.4 gives 0.5 s.
            duration = baseDuration / attackSpeedStat;

            // Aim mode lasts 1 s past the end of the skill.
            StartAimMode(duration + 1f, false);
            PlayAnimation("Gesture, Override", "ThrowBomb", "ThrowBomb.playbackRate", duration, 0f);

            StandUser standUser = GetComponent<StandUser>();
            if (standUser)
            {
                standUser.UseStand(standCost);
                standUser.BeginAction(GetAimRay().direction, 1.5f, duration);
                standUser.PlayStandAnimation("StrayCat", 0.05f);
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            // At attack speed 1, the bubbles leave at 0.315 s.
            if (!fired && fixedAge >= duration * 0.45f)
            {
                fired = true;

                // The sound plays on every machine, but only the authority spawns projectiles.
                Util.PlaySound("Play_Kira_Swing2", gameObject);

                if (isAuthority && bubblePrefab)
                    Fire();
            }

            if (isAuthority && fixedAge >= duration)
                outer.SetNextStateToMain();
        }

        private void Fire()
        {
            StandUser standUser = GetComponent<StandUser>();
            Ray aimRay = GetAimRay();
            // Spawns from the stand when there is one, otherwise from the body's core.
            Vector3 origin = standUser ? standUser.StandPosition : characterBody.corePosition;

            for (int i = 0; i < bubbles; i++)
            {
                // Stagger around the aim line so they don't all pile up in one spot.
                float spread = Mathf.Lerp(-22f, 22f, i / (float)(bubbles - 1));
                // The inner rotation tilts each bubble by up to 6 degrees about the axis to the
                // side of the aim, before the fan rotation is applied.
                Vector3 direction = Quaternion.AngleAxis(spread, Vector3.up) *
                                    Quaternion.AngleAxis(Random.Range(-6f, 6f), Vector3.Cross(aimRay.direction, Vector3.up)) *
                                    aimRay.direction;

                FireProjectileInfo projectileInfo = new FireProjectileInfo
                {
                    projectilePrefab = bubblePrefab,
                    position = origin + direction * 1.2f,
                    rotation = Util.QuaternionSafeLookRotation(direction),
                    owner = gameObject,
                    damage = damageCoefficient * damageStat,
                    force = 600f,
                    crit = RollCrit(),
                    damageTypeOverride = DamageTypeCombo.GenericSpecial,
                    speedOverride = speed * Random.Range(0.8f, 1.2f)
                };

                ProjectileManager.instance.FireProjectile(projectileInfo);
            }
        }

        // A soft, constant wobble so the bubbles read as alive without needing an animated model.
        public class BubbleWobble : MonoBehaviour
        {
            private Vector3 baseScale;
            private float offset;

            private void Awake()
            {
                // Captures the scale at Awake, which is 1.3 on the bubble ghost.
                baseScale = transform.localScale;
                offset = Random.value * 10f;
            }

            private void Update()
            {
                // Phase offsets of 2.1 and 4.2 radians keep the axes pulsing out of step, each by
                // 6%; the random offset desyncs the bubbles.
                float t = Time.time * 6f + offset;
                transform.localScale = new Vector3(
                    baseScale.x * (1f + 0.06f * Mathf.Sin(t)),
                    baseScale.y * (1f + 0.06f * Mathf.Sin(t + 2.1f)),
                    baseScale.z * (1f + 0.06f * Mathf.Sin(t + 4.2f)));
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // Only Skill priority or higher can interrupt the throw.
            return InterruptPriority.Skill;
        }
    }
}
