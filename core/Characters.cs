using System.Collections.Generic;
using R2API;
using RoR2;
using UnityEngine;
using UnityEngine.Rendering;
using Object = UnityEngine.Object;

namespace JJBAMod.Modules.Characters
{
    // A character built from the game's CommandoBody around a model of its bundle. Initialize loads
    // the bundle and calls InitializeCharacter; the subclass runs its other Initialize* steps itself.
    public abstract class CharacterBase<T> where T : CharacterBase<T>
    {
        public static T instance { get; private set; }

        public abstract string assetBundleName { get; }
        public abstract string bodyName { get; }
        public abstract string masterName { get; }
        public abstract string modelPrefabName { get; }
        public abstract BodyInfo bodyInfo { get; }
        public abstract CustomRendererInfo[] customRendererInfos { get; }
        public abstract ItemDisplaysBase itemDisplays { get; }

        public abstract AssetBundle assetBundle { get; protected set; }
        public abstract GameObject bodyPrefab { get; protected set; }
        public abstract CharacterBody prefabCharacterBody { get; protected set; }
        public abstract GameObject characterModelObject { get; protected set; }
        public abstract CharacterModel prefabCharacterModel { get; protected set; }

        // Steps the subclass runs from its InitializeCharacter, in its own order; the bases never call them.
        public abstract void InitializeEntityStateMachines();
        public abstract void InitializeSkills();
        public abstract void InitializeSkins();
        public abstract void InitializeCharacterMaster();

        public virtual void Initialize()
        {
            instance = (T)this;
            assetBundle = Asset.LoadAssetBundle(assetBundleName);
            InitializeCharacter();
        }

        public virtual void InitializeCharacter()
        {
            GameObject modelPrefab = assetBundle.LoadAsset<GameObject>(modelPrefabName);
            if (!modelPrefab) throw new System.InvalidOperationException(assetBundleName + " has no model " + modelPrefabName);

            bodyPrefab = PrefabAPI.InstantiateClone(Asset.Game<GameObject>("Prefabs/CharacterBodies/CommandoBody"), bodyName, true);
            prefabCharacterBody = bodyPrefab.GetComponent<CharacterBody>();
            SetBodyStats(prefabCharacterBody, bodyInfo);

            // The game's model is replaced by the bundle's, in the same place.
            ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();
            Transform oldModel = modelLocator.modelTransform;
            GameObject model = Object.Instantiate(modelPrefab, oldModel.parent);
            model.name = modelPrefabName;
            model.transform.localPosition = oldModel.localPosition;
            model.transform.localRotation = oldModel.localRotation;
            if (modelLocator.modelBaseTransform == oldModel) modelLocator.modelBaseTransform = model.transform;
            Object.DestroyImmediate(oldModel.gameObject);
            modelLocator.modelTransform = model.transform;
            CharacterDirection direction = bodyPrefab.GetComponent<CharacterDirection>();
            if (direction) direction.targetTransform = model.transform;
            Asset.ConvertAllRenderersToHopooShader(model);

            // Set before customRendererInfos is read, since it may look at the model.
            characterModelObject = model;
            prefabCharacterModel = model.GetComponent<CharacterModel>();
            if (!prefabCharacterModel) prefabCharacterModel = model.AddComponent<CharacterModel>();
            prefabCharacterModel.body = prefabCharacterBody;
            prefabCharacterModel.baseRendererInfos = RendererInfos(model, customRendererInfos);
            SetupHurtBoxes(model, bodyPrefab.GetComponent<HealthComponent>());

            Content.AddCharacterBodyPrefab(bodyPrefab);
        }

        private static void SetBodyStats(CharacterBody body, BodyInfo info)
        {
            body.baseNameToken = info.bodyNameToken;
            body.subtitleNameToken = info.subtitleNameToken;
            body.portraitIcon = info.characterPortrait;
            body.bodyColor = info.bodyColor;
            body._defaultCrosshairPrefab = info.crosshair;
            body.preferredPodPrefab = info.podPrefab;
            body.baseMaxHealth = info.maxHealth;
            body.baseRegen = info.healthRegen;
            body.baseArmor = info.armor;
            body.baseMoveSpeed = info.moveSpeed;
            body.baseJumpCount = info.jumpCount;
            CameraTargetParams cameraParams = body.GetComponent<CameraTargetParams>();
            cameraParams.pivotVerticalOffset = info.cameraParamsVerticalOffset;
            cameraParams.cameraDepth = info.cameraParamsDepth;
        }

        // A named child without a renderer is left out; a renderer without a material keeps its own.
        private static CharacterModel.RendererInfo[] RendererInfos(GameObject model, CustomRendererInfo[] infos)
        {
            ChildLocator childLocator = model.GetComponent<ChildLocator>();
            List<CharacterModel.RendererInfo> rendererInfos = new List<CharacterModel.RendererInfo>();
            foreach (CustomRendererInfo info in infos)
            {
                Transform child = childLocator ? childLocator.FindChild(info.childName) : null;
                Renderer renderer = child ? child.GetComponent<Renderer>() : null;
                if (!renderer)
                {
                    Log.Warning(model.name + " has no renderer " + info.childName);
                    continue;
                }
                if (info.material) renderer.sharedMaterial = info.material;
                rendererInfos.Add(new CharacterModel.RendererInfo
                {
                    renderer = renderer,
                    defaultMaterial = renderer.sharedMaterial,
                    defaultShadowCastingMode = ShadowCastingMode.On,
                });
            }
            return rendererInfos.ToArray();
        }

        // The model's hurtboxes belong to the body; a model without any gets one main capsule, so
        // that enemies can hit the character.
        private static void SetupHurtBoxes(GameObject model, HealthComponent healthComponent)
        {
            HurtBoxGroup group = model.GetComponent<HurtBoxGroup>();
            if (!group) group = model.AddComponent<HurtBoxGroup>();
            if (group.hurtBoxes == null || group.hurtBoxes.Length == 0)
            {
                GameObject hurtBoxObject = new GameObject("MainHurtBox");
                hurtBoxObject.transform.SetParent(model.transform, false);
                hurtBoxObject.layer = LayerIndex.entityPrecise.intVal;
                CapsuleCollider capsule = hurtBoxObject.AddComponent<CapsuleCollider>();
                capsule.center = new Vector3(0f, 0.9f, 0f);
                capsule.radius = 0.5f;
                capsule.height = 1.8f;
                HurtBox mainHurtBox = hurtBoxObject.AddComponent<HurtBox>();
                mainHurtBox.isBullseye = true;
                group.hurtBoxes = new[] { mainHurtBox };
                group.mainHurtBox = mainHurtBox;
            }
            foreach (HurtBox hurtBox in group.hurtBoxes)
            {
                hurtBox.healthComponent = healthComponent;
                hurtBox.hurtBoxGroup = group;
            }
        }
    }

    // A playable character: the body, its display prefab and its SurvivorDef, with tokens named
    // survivorTokenPrefix + NAME, DESCRIPTION, LORE, OUTRO_FLAVOR and OUTRO_FAILURE.
    public abstract class SurvivorBase<T> : CharacterBase<T> where T : SurvivorBase<T>
    {
        public abstract string displayPrefabName { get; }
        public abstract string survivorTokenPrefix { get; }
        public abstract UnlockableDef characterUnlockableDef { get; }
        public abstract GameObject displayPrefab { get; protected set; }

        public override void InitializeCharacter()
        {
            base.InitializeCharacter();

            // The display is optional: without it the survivor shows no model on character select.
            GameObject display = assetBundle.LoadAsset<GameObject>(displayPrefabName);
            if (display)
            {
                displayPrefab = PrefabAPI.InstantiateClone(display, displayPrefabName, false);
                Asset.ConvertAllRenderersToHopooShader(displayPrefab);
            }

            SurvivorDef survivorDef = ScriptableObject.CreateInstance<SurvivorDef>();
            survivorDef.name = bodyName;
            survivorDef.cachedName = bodyName;
            survivorDef.bodyPrefab = bodyPrefab;
            survivorDef.displayPrefab = displayPrefab;
            survivorDef.primaryColor = bodyInfo.bodyColor;
            survivorDef.displayNameToken = survivorTokenPrefix + "NAME";
            survivorDef.descriptionToken = survivorTokenPrefix + "DESCRIPTION";
            survivorDef.loreToken = survivorTokenPrefix + "LORE";
            survivorDef.outroFlavorToken = survivorTokenPrefix + "OUTRO_FLAVOR";
            survivorDef.mainEndingEscapeFailureFlavorToken = survivorTokenPrefix + "OUTRO_FAILURE";
            survivorDef.desiredSortPosition = bodyInfo.sortPosition;
            // Null means unlocked from the start.
            survivorDef.unlockableDef = characterUnlockableDef;
            Content.AddSurvivorDef(survivorDef);
        }
    }

    // What the body prefab is built with.
    public class BodyInfo
    {
        public string bodyName, bodyNameToken, subtitleNameToken;
        public Texture characterPortrait;
        public Color bodyColor = Color.white;
        public GameObject crosshair, podPrefab;
        public int sortPosition = 100, jumpCount = 1;
        public float maxHealth = 100f, healthRegen = 1f, armor, moveSpeed = 7f;
        // Where the camera sits: height above the body and distance behind it.
        public float cameraParamsVerticalOffset = 1.37f, cameraParamsDepth = -10f;
    }

    // A renderer of the model, found by its child name; material replaces the renderer's own when set.
    public class CustomRendererInfo
    {
        public string childName;
        public Material material;
    }

    // A character's item displays; a character without any gives null.
    public abstract class ItemDisplaysBase
    {
    }
}
