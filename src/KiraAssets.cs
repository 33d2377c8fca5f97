/*
 * Loads and builds Kira's shared assets in one Init call. These are two reserved damage types,
 * networked hit sounds, the Bites the Dust camera track, the Killer Queen model, explosion and
 * cutscene effects, and the Sheer Heart Attack ally body and master. Results go into public static
 * fields that other code reads, so Init must run before any of them is used. The bundle is kept in
 * a private field read by the private builders, which run in a fixed order: effects, then the ally
 * prefabs. Some effects are copied from SharedEffects when Init runs, so those must already be set
 * by then.
 */
using System.Collections.Generic;
using EntityStates;
using JJBAMod.Modules;
using JJBAMod.Modules.Stands;
using JJBAMod.Survivors.Kira.Components;
using JJBAMod.Survivors.Kira.SkillStates;
using R2API;
using RoR2;
using RoR2.CharacterAI;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.Networking;

namespace JJBAMod.Survivors.Kira
{
    public static class KiraAssets
    {
        public static GameObject punchSwingEffect;
        public static GameObject punchHitImpactEffect;
        public static GameObject bombExplosionEffect;
        public static GameObject bitesTheDustExplosionEffect;
        public static Texture2D bitesTheDustAuraTexture;
        public static Texture2D bitesTheDustSwirlTexture;
        /// <summary>
        /// Holds one sound event per entry of KiraSounds.standPunchHits, at the same index.
        /// </summary>
        public static NetworkSoundEventDef[] standPunchHitSoundEvents;
        public static NetworkSoundEventDef kiraPunchHitSoundEvent;
        public static NetworkSoundEventDef touchHitSoundEvent;
        public static GameObject killerQueenModel;
        public static GameObject sheerHeartAttackBodyPrefab;
        public static GameObject sheerHeartAttackMasterPrefab;
        public static NetworkSoundEventDef sheerHeartAttackExplosionSound;
        /// <summary>
        /// Both damage types are assigned in Init, so they hold their default value until then.
        /// </summary>
        public static DamageAPI.ModdedDamageType bombMarkDamageType;
        public static DamageAPI.ModdedDamageType bombDetonateDamageType;

        private static AssetBundle _assetBundle;
        /// <summary>
        /// This is the lowest FOV allowed for any Bites the Dust camera key. It is applied only
        /// while Init loads the track, so changing it afterwards does not re-clamp the loaded keys.
        /// </summary>
        public static float bitesTheDustMinFov = 32f;

        public static void Init(AssetBundle assetBundle)
        {
            // The bundle is kept in a field for the builder methods called below.
            _assetBundle = assetBundle;

            bombMarkDamageType = DamageAPI.ReserveDamageType();
            bombDetonateDamageType = DamageAPI.ReserveDamageType();

            // The array is sized from the name list, so adding a name there adds an event here.
            standPunchHitSoundEvents = new NetworkSoundEventDef[KiraSounds.standPunchHits.Length];
            for (int i = 0; i < standPunchHitSoundEvents.Length; i++)
            {
                standPunchHitSoundEvents[i] = Content.CreateAndAddNetworkSoundEventDef(KiraSounds.standPunchHits[i]);
            }
            kiraPunchHitSoundEvent = Content.CreateAndAddNetworkSoundEventDef(KiraSounds.kiraPunchHit);
            touchHitSoundEvent = Content.CreateAndAddNetworkSoundEventDef(KiraSounds.touchHit);

            // The track is stored on the cutscene state's static field, so the cutscene reads the
            // clamped keys.
            BitesTheDustCutscene.track = StandCinematic.LoadTrack(_assetBundle.LoadAsset<TextAsset>("KiraBitesTheDustCamera"));
            // Clamp each authored camera key's FOV to a minimum.
            foreach (List<StandCinematic.CameraKey> keys in BitesTheDustCutscene.track.segments.Values)
            {
                for (int i = 0; i < keys.Count; i++)
                {
                    // The key is read out, changed and written back into the list, which keeps the
                    // change whether CameraKey is a value type or a reference type. Example: a key
                    // at 20 becomes 32, while one at 50 stays 50.
                    StandCinematic.CameraKey key = keys[i];
                    key.fov = Mathf.Max(key.fov, bitesTheDustMinFov);
                    keys[i] = key;
                }
            }

            killerQueenModel = _assetBundle.LoadAsset<GameObject>("mdlKillerQueen");
            Asset.ConvertAllRenderersToHopooShader(killerQueenModel);

            CreateEffects();
            CreateProjectiles();
        }

        private static void CreateEffects()
        {
            CreateBombExplosionEffect();
            CreateBitesTheDustEffects();

            // These hold references taken from SharedEffects at this moment; later changes to
            // SharedEffects are not seen here.
            punchSwingEffect = SharedEffects.punchSwingEffect;
            punchHitImpactEffect = SharedEffects.punchHitImpactEffect;
        }

        private static void CreateBitesTheDustEffects()
        {
            bitesTheDustAuraTexture = _assetBundle.LoadAsset<Texture2D>("texBitesTheDustAura");
            bitesTheDustSwirlTexture = _assetBundle.LoadAsset<Texture2D>("texBitesTheDustSwirl");

            bitesTheDustExplosionEffect = SharedEffects.bitesTheDustExplosionEffect;
        }

        private static void CreateBombExplosionEffect()
        {
            bombExplosionEffect = Asset.LoadEffect(_assetBundle, "BombExplosionEffect", KiraSounds.explosion, false);
            // If loading gives no effect, the shake is skipped and the field stays null, so
            // readers must check it.
            if (!bombExplosionEffect)
            {
                return;
            }

            // Adds a camera shake that fades over 0.5 s and reaches out to 200 m; the radius does
            // not grow with the effect's scale.
            ShakeEmitter shake = bombExplosionEffect.AddComponent<ShakeEmitter>();
            shake.amplitudeTimeDecay = true;
            shake.duration = 0.5f;
            shake.radius = 200f;
            shake.scaleShakeRadiusWithLocalScale = false;
            shake.wave = new Wave
            {
                amplitude = 1f,
                frequency = 40f,
                cycleOffset = 0f,
            };
        }

        private static void CreateProjectiles()
        {
            // The ally's explosion uses the same explosion event name as the bomb effect,
            // registered as its own network sound event.
            sheerHeartAttackExplosionSound = Content.CreateAndAddNetworkSoundEventDef(KiraSounds.explosion);
            CreateSheerHeartAttackAlly();
        }

        // Sheer Heart Attack: an ally beetle that chases the nearest enemy.
        private static void CreateSheerHeartAttackAlly()
        {
            // The stock beetle body is cloned with network registration (the true flag). The clone
            // keeps the beetle's components, which the rest of this method edits one by one.
            sheerHeartAttackBodyPrefab = PrefabAPI.InstantiateClone(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/BeetleBody"), "KiraSheerHeartAttackBody", true);

            CharacterBody body = sheerHeartAttackBodyPrefab.GetComponent<CharacterBody>();
            body.baseNameToken = "TELTELIX_KIRA_SHEERHEARTATTACK_BODY_NAME";
            // An empty subtitle token clears the beetle's subtitle.
            body.subtitleNameToken = "";

            // Each level adds the level value to the base. Example: health is 320 at level 1 and
            // 320 + 96 = 416 at level 2, while speed stays 15 because its per-level gain is 0.
            body.baseMoveSpeed = 15f;
            body.levelMoveSpeed = 0f;
            body.baseMaxHealth = 320f;
            body.levelMaxHealth = 96f;
            body.baseRegen = 5f;
            body.levelRegen = 1f;
            body.baseArmor = 40f;
            body.levelArmor = 0f;
            body.baseDamage = 12f;
            body.levelDamage = 2.4f;
            body.baseAcceleration = 120f;
            // The flags are OR'd in so the beetle's existing flags are kept.
            body.bodyFlags |= CharacterBody.BodyFlags.ImmuneToExecutes | CharacterBody.BodyFlags.IgnoreFallDamage;
            body.rootMotionInMainState = false;

            // Only the machine named Body switches to the generic main state; any other machine
            // keeps the beetle's states.
            foreach (EntityStateMachine stateMachine in sheerHeartAttackBodyPrefab.GetComponents<EntityStateMachine>())
            {
                if (stateMachine.customName != "Body")
                {
                    continue;
                }
                stateMachine.initialStateType = new SerializableEntityStateType(typeof(GenericCharacterMain));
                stateMachine.mainStateType = new SerializableEntityStateType(typeof(GenericCharacterMain));
            }

            // The death state is swapped only when the cloned body has a death behavior.
            CharacterDeathBehavior deathBehavior = sheerHeartAttackBodyPrefab.GetComponent<CharacterDeathBehavior>();
            if (deathBehavior)
            {
                deathBehavior.deathState = new SerializableEntityStateType(typeof(SheerHeartAttackDeath));
            }

            // Cannot be hit-stunned.
            SetStateOnHurt setStateOnHurt = sheerHeartAttackBodyPrefab.GetComponent<SetStateOnHurt>();
            if (setStateOnHurt)
            {
                setStateOnHurt.canBeHitStunned = false;
            }

            SfxLocator sfxLocator = sheerHeartAttackBodyPrefab.GetComponent<SfxLocator>();
            if (sfxLocator)
            {
                // Empty strings silence the beetle's own death, bark, landing and loop sounds.
                sfxLocator.deathSound = "";
                sfxLocator.barkSound = "";
                sfxLocator.landingSound = "";
                sfxLocator.aliveLoopStart = "";
                sfxLocator.aliveLoopStop = "";
            }

            sheerHeartAttackBodyPrefab.AddComponent<SheerHeartAttackController>();

            // Hide the beetle model.
            Transform beetleModel = sheerHeartAttackBodyPrefab.GetComponent<ModelLocator>().modelTransform;
            // Skin controllers and footstep handlers are destroyed, and every beetle renderer and
            // its shadow is switched off. This leaves the beetle's skeleton and animators working
            // but unseen.
            foreach (ModelSkinController skinController in beetleModel.GetComponentsInChildren<ModelSkinController>(true))
            {
                Object.DestroyImmediate(skinController);
            }
            foreach (FootstepHandler footstep in beetleModel.GetComponentsInChildren<FootstepHandler>(true))
            {
                Object.DestroyImmediate(footstep);
            }
            foreach (Renderer renderer in beetleModel.GetComponentsInChildren<Renderer>(true))
            {
                renderer.enabled = false;
                renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            }
            // The ghost added below is a child of this transform, so its local scale of 5 comes
            // out at 5 × 0.6 = 3 times the beetle model's original scale.
            beetleModel.localScale *= 0.6f;
            // Root motion is off to match rootMotionInMainState above. AlwaysAnimate keeps the
            // animators running even though no beetle renderer is visible.
            foreach (Animator animator in beetleModel.GetComponentsInChildren<Animator>(true))
            {
                animator.applyRootMotion = false;
                animator.cullingMode = UnityEngine.AnimatorCullingMode.AlwaysAnimate;
            }

            // If the dedicated ghost is missing, a second bundle asset is tried; if both are
            // missing, the ally has no visible model.
            GameObject ghostPrefab = _assetBundle.LoadAsset<GameObject>("KiraSheerHeartAttackGhost");
            if (!ghostPrefab)
            {
                ghostPrefab = _assetBundle.LoadAsset<GameObject>("HenryBombGhost");
            }
            CharacterModel beetleCharModel = beetleModel.GetComponent<CharacterModel>();
            if (ghostPrefab)
            {
                // The ghost is parented to the beetle model, raised 0.6 units and scaled by 5.
                GameObject ghostModel = Object.Instantiate(ghostPrefab, beetleModel);
                ghostModel.name = "SheerHeartAttackModel";
                ghostModel.transform.localPosition = new Vector3(0f, 0.6f, 0f);
                ghostModel.transform.localRotation = Quaternion.identity;
                ghostModel.transform.localScale = Vector3.one * 5f;
                // Projectile ghost controllers and network identities are stripped, so the copy
                // carries no projectile-ghost behavior and no nested network identity of its own.
                foreach (ProjectileGhostController ghostController in ghostModel.GetComponentsInChildren<ProjectileGhostController>(true))
                {
                    Object.DestroyImmediate(ghostController);
                }
                foreach (NetworkIdentity networkIdentity in ghostModel.GetComponentsInChildren<NetworkIdentity>(true))
                {
                    Object.DestroyImmediate(networkIdentity);
                }
                // Register the ghost's renderers with the beetle's CharacterModel.
                Asset.ConvertAllRenderersToHopooShader(ghostModel);
                if (beetleCharModel)
                {
                    // This list replaces the beetle's renderer list rather than adding to it, and
                    // each ghost renderer casts shadows by default even though the beetle's were
                    // switched off.
                    Renderer[] ghostRenderers = ghostModel.GetComponentsInChildren<Renderer>(true);
                    CharacterModel.RendererInfo[] rendererInfos = new CharacterModel.RendererInfo[ghostRenderers.Length];
                    for (int i = 0; i < ghostRenderers.Length; i++)
                    {
                        rendererInfos[i] = new CharacterModel.RendererInfo
                        {
                            renderer = ghostRenderers[i],
                            defaultMaterial = ghostRenderers[i].sharedMaterial,
                            defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                            ignoreOverlays = false,
                        };
                    }
                    beetleCharModel.baseRendererInfos = rendererInfos;
                }
            }

            // No item displays.
            if (beetleCharModel)
            {
                beetleCharModel.itemDisplayRuleSet = null;
            }

            Content.AddCharacterBodyPrefab(sheerHeartAttackBodyPrefab);

            sheerHeartAttackMasterPrefab = PrefabAPI.InstantiateClone(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterMasters/BeetleMaster"), "KiraSheerHeartAttackMaster", true);

            CharacterMaster master = sheerHeartAttackMasterPrefab.GetComponent<CharacterMaster>();
            master.bodyPrefab = sheerHeartAttackBodyPrefab;
            // The master object is destroyed along with its body, so no master outlives the ally.
            master.destroyOnBodyDeath = true;

            // The beetle's stock drivers are destroyed, leaving the three below in their order of
            // addition. The ally chases an enemy within 120 m; failing that, it follows the leader
            // when at least 8 m away; failing that, it stops.
            foreach (AISkillDriver existingDriver in sheerHeartAttackMasterPrefab.GetComponents<AISkillDriver>())
            {
                Object.DestroyImmediate(existingDriver);
            }

            BaseAI baseAI = sheerHeartAttackMasterPrefab.GetComponent<BaseAI>();
            if (baseAI)
            {
                // Full vision lets the ally notice enemies without needing to see them.
                baseAI.fullVision = true;
            }

            AISkillDriver chaseDriver = sheerHeartAttackMasterPrefab.AddComponent<AISkillDriver>();
            chaseDriver.customName = "ChaseEnemy";
            chaseDriver.skillSlot = SkillSlot.None;
            chaseDriver.requireSkillReady = false;
            chaseDriver.moveTargetType = AISkillDriver.TargetType.CurrentEnemy;
            chaseDriver.movementType = AISkillDriver.MovementType.ChaseMoveTarget;
            chaseDriver.aimType = AISkillDriver.AimType.AtMoveTarget;
            chaseDriver.minDistance = 0f;
            // Example: an enemy at 50 m selects this driver, while one at 150 m leaves the choice
            // to the follow driver.
            chaseDriver.maxDistance = 120f;
            chaseDriver.selectionRequiresTargetLoS = false;
            chaseDriver.shouldSprint = true;
            chaseDriver.moveInputScale = 1f;

            AISkillDriver followDriver = sheerHeartAttackMasterPrefab.AddComponent<AISkillDriver>();
            followDriver.customName = "FollowLeader";
            followDriver.skillSlot = SkillSlot.None;
            followDriver.requireSkillReady = false;
            followDriver.moveTargetType = AISkillDriver.TargetType.CurrentLeader;
            followDriver.movementType = AISkillDriver.MovementType.ChaseMoveTarget;
            followDriver.aimType = AISkillDriver.AimType.AtMoveTarget;
            // Example: 5 m from the leader this driver is skipped and Idle stops the ally in
            // place.
            followDriver.minDistance = 8f;
            followDriver.maxDistance = float.PositiveInfinity;
            followDriver.shouldSprint = true;
            followDriver.moveInputScale = 1f;

            AISkillDriver idleDriver = sheerHeartAttackMasterPrefab.AddComponent<AISkillDriver>();
            idleDriver.customName = "Idle";
            idleDriver.skillSlot = SkillSlot.None;
            idleDriver.requireSkillReady = false;
            idleDriver.moveTargetType = AISkillDriver.TargetType.CurrentLeader;
            idleDriver.movementType = AISkillDriver.MovementType.Stop;
            // While idle, the ally aims along its movement direction rather than at the leader.
            idleDriver.aimType = AISkillDriver.AimType.MoveDirection;
            idleDriver.minDistance = 0f;
            idleDriver.maxDistance = float.PositiveInfinity;

            Content.AddMasterPrefab(sheerHeartAttackMasterPrefab);
        }
    }
}
