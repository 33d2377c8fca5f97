/*
 * Builds the Kira survivor on top of the SurvivorBase template. It supplies names, stats, a
 * renderer list and asset lookups that fall back to Henry assets when the bundle lacks Kira's.
 * InitializeCharacter runs the setup chain in a fixed order: unlockables, base prefab building,
 * config, states, tokens, assets, buffs, then state machines, skills, skin, AI master, extra body
 * components and the stand. Two global hooks are subscribed at the end. The server damage hook
 * feeds hits to the rewind component and keeps one bomb mark per attacker in a static dictionary
 * that every Kira instance shares.
 */
using BepInEx.Configuration;
using JJBAMod.Survivors.Kira.Components;
using JJBAMod.Survivors.Kira.SkillStates;
using JJBAMod.Modules;
using JJBAMod.Modules.Characters;
using JJBAMod.Modules.Stands;
using R2API;
using RoR2;
using RoR2.Skills;
using RoR2.WwiseUtils;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using SkillDef = RoR2.Skills.SkillDef;

namespace JJBAMod.Survivors.Kira
{

    public class KiraSurvivor : SurvivorBase<KiraSurvivor>
    {
        //used when building the character prefab and the character master
        public override string assetBundleName => "jjbakira";

        //the name of the prefab we will create. conventionally ending in "Body". formatted as CHARACTERNAME + BODY
        public override string bodyName => "TeltelixKiraBody";

        //name of the ai master for our body
        public override string masterName => "TeltelixKiraMonsterMaster";

        //the names for the prefabs for your character model and displayModel. this template will look in the bundle for a prefab with this exact name
        //if the bundle has no Kira model, the Henry model is used instead
        public override string modelPrefabName => HasKiraModel ? "mdlKira" : "mdlHenry";
        /// <summary>
        /// Uses the same HasKiraModel test as modelPrefabName, so the in-game model and the
        /// character-select display always come from the same set of assets.
        /// </summary>
        public override string displayPrefabName => HasKiraModel ? "KiraDisplay" : "HenryDisplay";

        //tokens for your character. formatted as CHARACTERNAME_DESCRIPTIONTOKEN
        public const string KIRA_PREFIX = "TELTELIX_KIRA_";
        public override string survivorTokenPrefix => KIRA_PREFIX;

        //information used to build the body prefab & the character select panel
        public override BodyInfo bodyInfo => new BodyInfo
        {
            bodyName = bodyName,
            bodyNameToken = KIRA_PREFIX + "NAME",

            subtitleNameToken = KIRA_PREFIX + "SUBTITLE",

            characterPortrait = Icon<Texture>("texKiraIcon", "texHenryIcon"),
            bodyColor = new Color(0.6f, 0.35f, 0.65f),

            sortPosition = 100,

            crosshair = Asset.LoadCrosshair("Standard"),
            podPrefab = RoR2.LegacyResourcesAPI.Load<GameObject>("Prefabs/NetworkedObjects/SurvivorPod"),

            maxHealth = 110,
            healthRegen = 1.5f,
            armor = 0f,

            moveSpeed = 7.5f,

            jumpCount = 1,

            cameraParamsVerticalOffset = 1.75f,
            cameraParamsDepth = -12f,
        };

        /// <summary>
        /// AdditionalBodySetup multiplies the prefabs' existing scale by this factor rather than
        /// setting it outright, so a model imported at scale 1 ends up at 1.34.
        /// </summary>
        public const float modelScale = 1.34f;

        //set in base classes
        public override AssetBundle assetBundle { get; protected set; }

        public override GameObject bodyPrefab { get; protected set; }
        public override CharacterBody prefabCharacterBody { get; protected set; }
        public override GameObject characterModelObject { get; protected set; }
        public override CharacterModel prefabCharacterModel { get; protected set; }
        public override GameObject displayPrefab { get; protected set; }

        /// <summary>
        /// With the Henry fallback, this returns three fixed child names. With Kira's model, the
        /// list is built from the model's ChildLocator instead.
        /// </summary>
        public override CustomRendererInfo[] customRendererInfos
        {
            get
            {
                if (!HasKiraModel)
                {
                    return new CustomRendererInfo[]
                {
                    new CustomRendererInfo
                    {
                        // Only the sword entry names a material here; the other two set just a
                        // child name.
                        childName = "SwordModel",
                        material = JJBAMod.Modules.Materials.LoadMaterial(assetBundle, "matHenry"),
                    },
                    new CustomRendererInfo
                    {
                        childName = "GunModel",
                    },
                    new CustomRendererInfo
                    {
                        childName = "Model",
                    }
                };
                }

                // Unity's overloaded bool test treats a missing or destroyed model object as
                // false, which gives a null locator.
                ChildLocator customChildLocator = characterModelObject ? characterModelObject.GetComponent<ChildLocator>() : null;
                // With no locator the getter returns an empty array, not null, so callers can
                // still iterate it.
                if (!customChildLocator) return new CustomRendererInfo[0];

                var rendererInfos = new List<CustomRendererInfo>();
                foreach (var pair in customChildLocator.transformPairs)
                {
                    // Both tests are case-sensitive. "MeshBody" is kept and "Mesh_necktie" is
                    // skipped, matching the necktie renderers that AdditionalBodySetup hides.
                    if (pair.name.StartsWith("Mesh") && !pair.name.Contains("necktie"))
                    {
                        rendererInfos.Add(new CustomRendererInfo { childName = pair.name });
                    }
                } return rendererInfos.ToArray();
            }
        }

        /// <summary>
        /// KiraUnlockables.Init runs before base.InitializeCharacter, so this def already exists
        /// when the base setup starts.
        /// </summary>
        public override UnlockableDef characterUnlockableDef => KiraUnlockables.characterUnlockableDef;

        /// <summary>
        /// Kira has no item display rules.
        /// </summary>
        public override ItemDisplaysBase itemDisplays => null;

        /// <summary>
        /// Loads the named asset and, if it is absent, loads the fallback name instead; if neither
        /// exists, the result is null. It dereferences assetBundle, so bodyInfo and the skill
        /// builders that call it must only run after the bundle is loaded.
        /// </summary>
        private T Icon<T>(string name, string fallback) where T : Object
        {
            T icon = assetBundle.LoadAsset<T>(name);
            return icon ? icon : assetBundle.LoadAsset<T>(fallback);
        }
        /// <summary>
        /// Stays false until the bundle is loaded, so any name property read before that picks the
        /// Henry prefab names.
        /// </summary>
        private bool HasKiraModel => assetBundle && assetBundle.Contains("mdlKira");

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void InitializeCharacter()
        {
            // Runs before the base call so the unlockable def returned by characterUnlockableDef
            // is ready before the prefab is built.
            KiraUnlockables.Init();

            // The base creates bodyPrefab, characterModelObject, prefabCharacterModel and
            // displayPrefab; every step below reads them.
            base.InitializeCharacter();

            KiraConfig.Init();
            KiraStates.Init();
            KiraTokens.Init();
            // KiraAssets must be initialized before AddStand reads killerQueenModel and before the
            // damage hook tests the bomb damage types.
            KiraAssets.Init(assetBundle);

            StrayCat.CreateProjectile();
            KiraBuffs.Init(assetBundle);

            // The state machines come first because the skill defs refer to "Body", "Weapon" and
            // "Weapon2" by name. Skills must also precede AdditionalBodySetup, which reads the
            // ExtraSkillSlot skill assigned in AddSpecialSkills.
            InitializeEntityStateMachines();
            InitializeSkills();
            InitializeSkins();
            InitializeCharacterMaster();

            AdditionalBodySetup();
            // Hooks are attached last, once the buffs and damage types they test have been
            // initialized.
            AddHooks();
        }

        /// <summary>
        /// Maps each attacker object to the single body it has bomb-marked. Being static, it is
        /// shared by all Kira players. An entry is replaced on a new mark and removed only by a
        /// detonation hit.
        /// </summary>
        private static readonly Dictionary<GameObject, CharacterBody> bombMarkedTargets = new Dictionary<GameObject, CharacterBody>();

        private void AdditionalBodySetup()
        {
            // Scale the model and the display up to Kira's size.
            characterModelObject.transform.localScale *= modelScale;
            // The display prefab can be absent and is guarded here; characterModelObject is
            // assumed present.
            if (displayPrefab) displayPrefab.transform.localScale *= modelScale;

            // Passing true also reaches inactive children, so every necktie mesh is switched off
            // on both the in-game model and the display.
            foreach (GameObject model in new[] { characterModelObject, displayPrefab })
            {
                if (!model) continue;
                foreach (SkinnedMeshRenderer renderer in model.GetComponentsInChildren<SkinnedMeshRenderer>(true))
                {
                    if (renderer.name.Contains("necktie"))
                        renderer.gameObject.SetActive(false);
                }
            }

            AddHitboxes();

            // The bomb tracker added here is the component the damage hook later drives through
            // ServerSetTarget and ServerClearTarget.
            bodyPrefab.AddComponent<KiraBombTracker>();
            // AkGameObj is added only if missing, so the prefab never carries two.
            if (!bodyPrefab.GetComponent<AkGameObj>()) bodyPrefab.AddComponent<AkGameObj>();
            // Gives the rewind component the GenericSkill placed in the extra slot at the end of
            // AddSpecialSkills. This throws if the body has no ExtraSkillSlot component.
            bodyPrefab.AddComponent<KiraBitesTheDust>().skill = bodyPrefab.GetComponent<ExtraSkillSlot>().skill;
            AddStand();
            // Added after AddStand, and stops tracking targets beyond 14 units.
            bodyPrefab.AddComponent<StandTracker>().maxTrackingDistance = 14f;

            foreach (GameObject model in new[] { bodyPrefab, displayPrefab })
            {
                // Both the body and the display load Kira's soundbanks; a null display is skipped.
                if (model) model.AddComponent<SoundbankLoader>().soundbankStrings = KiraSounds.soundbanks;
            }
        }

        private void AddStand()
        {
            // Registers Killer Queen as the stand for this body. The stand skills' standCost
            // values are drawn from the 130-point gauge set here.
            Stands.AddStandUser(bodyPrefab, bodyName, new StandDefinition
            {
                // Killer Queen
                standNameToken = KIRA_PREFIX + "STAND_NAME",
                color = new Color(0.86f, 0.45f, 0.72f),
                standModelPrefab = KiraAssets.killerQueenModel,
                modelScale = 1.29f,
                actionModelScale = 1.5f,
                standOffset = new Vector3(0.7f, 0f, -1f),   // hovers to Kira's right and slightly behind
                standoffFromTarget = 1.3f,
                hitboxCenter = new Vector3(0f, 0f, 1.2f),
                hitboxSize = new Vector3(3.3f, 3.3f, 3.5f),
                maxGauge = 130f,
            });
        }

        public void AddHitboxes()
        {
            // Builds the "SwordGroup" hitbox group from the model's "SwordHitbox" child.
            Prefabs.SetupHitBoxGroup(characterModelObject, "SwordGroup", "SwordHitbox");
        }

        public override void InitializeEntityStateMachines()
        {
            //clear existing state machines from your cloned body (probably commando)
            //remove the existing state machine(s) before replacing them, otherwise you'll have two state machines
            Prefabs.ClearEntityStateMachines(bodyPrefab);

            //the main state machine controls movement and primary abilities
            Prefabs.AddMainEntityStateMachine(bodyPrefab, "Body", typeof(EntityStates.GenericCharacterMain), typeof(EntityStates.SpawnTeleporterState));

            // The primary punch runs on "Weapon", while First Bomb, Sheer Heart Attack, Stray Cat
            // and Bites the Dust use "Weapon2" and Bomb Dash uses "Body". This lets punching
            // overlap with the other skills.
            Prefabs.AddEntityStateMachine(bodyPrefab, "Weapon");
            Prefabs.AddEntityStateMachine(bodyPrefab, "Weapon2");
        }

        public override void InitializeSkills()
        {
            //remove placeholder commando skills
            Skills.ClearGenericSkills(bodyPrefab);

            // Each Add method creates its slot's family first and then fills it.
            AddPassiveSkill();
            AddPrimarySkills();
            AddSecondarySkills();
            AddUtilitySkills();
            AddSpecialSkills();
        }

        private void AddPassiveSkill()
        {
            // Assumes the cloned body already has a SkillLocator.
            bodyPrefab.GetComponent<SkillLocator>().passiveSkill = new SkillLocator.PassiveSkill
            {
                enabled = true,
                skillNameToken = KIRA_PREFIX + "PASSIVE_NAME",
                skillDescriptionToken = KIRA_PREFIX + "PASSIVE_DESCRIPTION",
                keywordToken = "KEYWORD_JJBA_STAND",
                icon = Icon<Sprite>("texKiraPassive", "texPassiveIcon"),
            };
        }

        private void AddPrimarySkills()
        {
            // Non-unique state machine: the skill runs on the machine named in its def ("Weapon").
            Skills.CreateGenericSkillWithSkillFamily(bodyPrefab, SkillSlot.Primary, usesUniqueEntityStateMachine: false);

            // Killer Queen combo: three steps, advancing within the grace window.
            SteppedSkillDef punch = Skills.CreateSkillDef<SteppedSkillDef>(new SkillDefInfo(
                "KiraKillerQueen",
                KIRA_PREFIX + "PRIMARY_PUNCH_NAME",
                KIRA_PREFIX + "PRIMARY_PUNCH_DESCRIPTION",
                Icon<Sprite>("texKiraPrimary", "texPrimaryIcon"),
                new EntityStates.SerializableEntityStateType(typeof(KillerQueenPunch)),
                "Weapon",
                true)); //'true' makes the skill Agile: it can be used while sprinting
            // As a SteppedSkillDef, the step index cycles 0, 1, 2 and back to 0. If the next press
            // doesn't come within 0.5 s, the combo restarts at step 0.
            punch.stepCount = 3;
            punch.stepGraceDuration = 0.5f;

            Skills.AddPrimarySkills(bodyPrefab, punch);
        }

        private void AddSecondarySkills()
        {
            Skills.CreateGenericSkillWithSkillFamily(bodyPrefab, SkillSlot.Secondary, usesUniqueEntityStateMachine: false);

            // First Bomb: costs 15 stand gauge.
            FirstBombSkillDef bomb = Skills.CreateSkillDef<FirstBombSkillDef>(new SkillDefInfo()
            {
                skillName = "KiraFirstBomb",
                skillNameToken = KIRA_PREFIX + "SECONDARY_FIRSTBOMB_NAME",
                skillDescriptionToken = KIRA_PREFIX + "SECONDARY_FIRSTBOMB_DESCRIPTION",
                keywordTokens = new[] { "KEYWORD_JJBA_STAND" },
                skillIcon = Icon<Sprite>("texKiraSecondary", "texSecondaryIcon"),

                activationState = new EntityStates.SerializableEntityStateType(typeof(FirstBomb)),
                activationStateMachineName = "Weapon2",
                interruptPriority = EntityStates.InterruptPriority.Skill,

                baseRechargeInterval = 6f,
                baseMaxStock = 1,
                rechargeStock = 1,
                requiredStock = 1,
                stockToConsume = 1,

                resetCooldownTimerOnUse = false,
                fullRestockOnAssign = true,
                dontAllowPastMaxStocks = false,
                mustKeyPress = true,
                beginSkillCooldownOnSkillEnd = false,

                isCombatSkill = true,
                canceledFromSprinting = false,
                cancelSprintingOnActivation = true,
                forceSprintDuringState = false,
            });
            // standCost is not part of SkillDefInfo, so it is set on the created def afterwards.
            bomb.standCost = 15f;

            Skills.AddSecondarySkills(bodyPrefab, bomb);
        }

        private void AddUtilitySkills()
        {
            Skills.CreateGenericSkillWithSkillFamily(bodyPrefab, SkillSlot.Utility, usesUniqueEntityStateMachine: false);

            // Bomb Dash: movement skill on the body state machine, costs 20 stand gauge.
            StandSkillDef dash = Skills.CreateSkillDef<StandSkillDef>(new SkillDefInfo()
            {
                skillName = "KiraBombDash",
                skillNameToken = KIRA_PREFIX + "UTILITY_BOMBDASH_NAME",
                skillDescriptionToken = KIRA_PREFIX + "UTILITY_BOMBDASH_DESCRIPTION",
                keywordTokens = new[] { "KEYWORD_JJBA_STAND" },
                skillIcon = Icon<Sprite>("texKiraUtility", "texUtilityIcon"),

                activationState = new EntityStates.SerializableEntityStateType(typeof(BombDash)),
                activationStateMachineName = "Body",
                interruptPriority = EntityStates.InterruptPriority.PrioritySkill,

                baseRechargeInterval = 5f,
                baseMaxStock = 1,
                rechargeStock = 1,
                requiredStock = 1,
                stockToConsume = 1,

                resetCooldownTimerOnUse = false,
                fullRestockOnAssign = true,
                dontAllowPastMaxStocks = false,
                mustKeyPress = false,
                beginSkillCooldownOnSkillEnd = false,

                isCombatSkill = true,
                canceledFromSprinting = false,
                cancelSprintingOnActivation = false,
                forceSprintDuringState = true,
            });
            // 20 of the stand gauge. The def forces sprinting while the dash state runs on the
            // body machine.
            dash.standCost = 20f;

            Skills.AddUtilitySkills(bodyPrefab, dash);
        }

        private void AddSpecialSkills()
        {
            Skills.CreateGenericSkillWithSkillFamily(bodyPrefab, SkillSlot.Special, usesUniqueEntityStateMachine: false);
            // Sheer Heart Attack: costs 30 stand gauge.
            StandSkillDef sheerHeartAttack = Skills.CreateSkillDef<StandSkillDef>(new SkillDefInfo()
            {
                skillName = "KiraSheerHeartAttack",
                skillNameToken = KIRA_PREFIX + "SPECIAL_SHEERHEARTATTACK_NAME",
                skillDescriptionToken = KIRA_PREFIX + "SPECIAL_SHEERHEARTATTACK_DESCRIPTION",
                keywordTokens = new[] { "KEYWORD_JJBA_STAND" },
                skillIcon = Icon<Sprite>("texKiraSpecial", "texSpecialIcon"),

                activationState = new EntityStates.SerializableEntityStateType(typeof(SheerHeartAttack)),
                activationStateMachineName = "Weapon2",
                interruptPriority = EntityStates.InterruptPriority.Skill,

                baseMaxStock = 1,
                baseRechargeInterval = 12f,

                isCombatSkill = true,
                mustKeyPress = false,
            });
            // 30 of the stand gauge, with a 12 s recharge.
            sheerHeartAttack.standCost = 30f;

            // Bites the Dust: saves a point in time and rolls back to it.
            BitesTheDustSkillDef bitesTheDust = Skills.CreateSkillDef<BitesTheDustSkillDef>(new SkillDefInfo()
            {
                skillName = "KiraBitesTheDust",
                skillNameToken = KIRA_PREFIX + "SPECIAL_BITESTHEDUST_NAME",
                skillDescriptionToken = KIRA_PREFIX + "SPECIAL_BITESTHEDUST_DESCRIPTION",
                keywordTokens = new[] { "KEYWORD_JJBA_STAND" },
                skillIcon = Icon<Sprite>("texKiraUltimate", "texSpecialIcon"),

                activationState = new EntityStates.SerializableEntityStateType(typeof(BitesTheDust)),
                activationStateMachineName = "Weapon2",
                interruptPriority = EntityStates.InterruptPriority.Skill,

                baseRechargeInterval = 45f,
                baseMaxStock = 1,
                rechargeStock = 1,
                requiredStock = 1,
                stockToConsume = 1,
                fullRestockOnAssign = true,

                mustKeyPress = true,
                beginSkillCooldownOnSkillEnd = false,
                isCombatSkill = true,
                cancelSprintingOnActivation = false,
            });

            // Only Sheer Heart Attack goes into the special family. Bites the Dust is built above
            // but is added to its own family further down.
            Skills.AddSpecialSkills(bodyPrefab, sheerHeartAttack);
            // Stray Cat: summons the cat, costs 25 stand gauge.
            StandSkillDef strayCat = Skills.CreateSkillDef<StandSkillDef>(new SkillDefInfo()
            {
                skillName = "KiraStrayCat",
                skillNameToken = KIRA_PREFIX + "STANDSPECIAL_NAME",
                skillDescriptionToken = KIRA_PREFIX + "STANDSPECIAL_DESCRIPTION",
                keywordTokens = new[] { "KEYWORD_JJBA_STAND" },
                skillIcon = Icon<Sprite>("texKiraStandSpecial", "texKiraSpecial"),

                activationState = new EntityStates.SerializableEntityStateType(typeof(StrayCat)),
                activationStateMachineName = "Weapon2",
                interruptPriority = EntityStates.InterruptPriority.Skill,

                baseRechargeInterval = 10f,
                baseMaxStock = 1,
                fullRestockOnAssign = true,

                mustKeyPress = true,
                isCombatSkill = true,
                cancelSprintingOnActivation = true,
            });
            // Taken from the state class's static field, so the skill def and the Stray Cat state
            // share one cost value.
            strayCat.standCost = StrayCat.standCost;

            // Stray Cat fills the stand special slot rather than a standard skill slot.
            ExtraSkills.AddStandSpecial(bodyPrefab, strayCat);

            // Bites the Dust gets its own family in the extra slot.
            GenericSkill rewindFamily = Skills.CreateGenericSkillWithSkillFamily(bodyPrefab, "BitesTheDust", "Ultimate", usesUniqueEntityStateMachine: false);
            // The rewind family holds only Bites the Dust.
            Skills.AddSkillToFamily(rewindFamily.skillFamily, bitesTheDust);
            // This family becomes the skill that AdditionalBodySetup later hands to
            // KiraBitesTheDust.
            ExtraSkills.Slots(bodyPrefab).skill = rewindFamily;
        }

        public override void InitializeSkins()
        {
            // The skin controller goes on the model object that prefabCharacterModel lives on.
            ModelSkinController skinController = prefabCharacterModel.gameObject.AddComponent<ModelSkinController>();
            ChildLocator childLocator = prefabCharacterModel.GetComponent<ChildLocator>();

            // The default skin reuses the renderer infos the base already set up from
            // customRendererInfos.
            CharacterModel.RendererInfo[] baseRenderInfos = prefabCharacterModel.baseRendererInfos;

            List<SkinDef> skins = new List<SkinDef>();

            //this creates a SkinDef with all default fields
            SkinDef defaultSkin = Skins.CreateSkinDef("DEFAULT_SKIN",
                Icon<Sprite>("texKiraSkin", "texMainSkin"),
                baseRenderInfos,
                prefabCharacterModel.gameObject,
                null);
            //add new skindef to our list of skindefs. this is what we'll be passing to the SkinController

            skins.Add(defaultSkin);

            // Kira ships with exactly one skin.
            skinController.skins = skins.ToArray();
        }

        public override void InitializeCharacterMaster()
        {
            // Builds the AI master named masterName for this body.
            KiraAI.Init(bodyPrefab, masterName);
        }

        private void AddHooks()
        {
            // Both events are global and fire for every body, so the handlers filter by buff and
            // by attacker components.
            RecalculateStatsAPI.GetStatCoefficients += RecalculateStatsAPI_GetStatCoefficients;
            GlobalEventManager.onServerDamageDealt += GlobalEventManager_onServerDamageDealt;
        }

        private void RecalculateStatsAPI_GetStatCoefficients(CharacterBody sender, RecalculateStatsAPI.StatHookEventArgs args)
        {
            // Flat +300 armor while the buff is active. Under RoR2's armor formula, base armor 0
            // becomes 300, so incoming damage is scaled by 100/400, or 25%.
            if (sender.HasBuff(KiraBuffs.armorBuff))
                args.armorAdd += 300f;
        }

        private void GlobalEventManager_onServerDamageDealt(DamageReport report)
        {
            CharacterBody victim = report.victimBody;
            GameObject attacker = report.attacker;
            // Damage with no attacker or no victim body is ignored, so neither recording nor bomb
            // handling happens.
            if (!victim || !attacker) return;

            // Bites the Dust records every hit its owner deals
            KiraBitesTheDust recorder = attacker.GetComponent<KiraBitesTheDust>();
            // Only attackers carrying the rewind component record hits; the recorder receives the
            // victim's HealthComponent.
            if (recorder && report.victim) recorder.ServerRecordHit(report.victim);

            // Bomb mark: one marked target per attacker, marked for 15s
            if (DamageAPI.HasModdedDamageType(report.damageInfo, KiraAssets.bombMarkDamageType) && report.victim.alive)
            {
                // One mark per attacker: marking B after A clears A's debuff, as long as A still
                // exists and is a different body.
                if (bombMarkedTargets.TryGetValue(attacker, out CharacterBody previous) && previous && previous != victim)
                    previous.ClearTimedBuffs(KiraBuffs.bombMarkDebuff);

                // Clearing before adding refreshes the mark to a full 15 s instead of stacking a
                // second timed debuff.
                victim.ClearTimedBuffs(KiraBuffs.bombMarkDebuff);
                victim.AddTimedBuff(KiraBuffs.bombMarkDebuff, 15f);
                // Overwrites any earlier entry for this attacker.
                bombMarkedTargets[attacker] = victim;

                KiraBombTracker tracker = attacker.GetComponent<KiraBombTracker>();
                // Points the attacker's tracker at the newly marked victim.
                if (tracker) tracker.ServerSetTarget(report.victim);
            }

            // Detonation clears the mark
            if (DamageAPI.HasModdedDamageType(report.damageInfo, KiraAssets.bombDetonateDamageType))
            {
                // Clears the mark on the stored target, which need not be the body this detonation
                // hit.
                if (bombMarkedTargets.TryGetValue(attacker, out CharacterBody target) && target)
                    target.ClearTimedBuffs(KiraBuffs.bombMarkDebuff);
                // The entry is removed even when the stored target no longer exists.
                bombMarkedTargets.Remove(attacker);

                KiraBombTracker tracker = attacker.GetComponent<KiraBombTracker>();
                // The tracker is cleared together with the dictionary entry.
                if (tracker) tracker.ServerClearTarget();
            }
        }
    }
}
