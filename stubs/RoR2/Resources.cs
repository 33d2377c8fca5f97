// Plain stand-in for the host (game/engine/loader/modding library), written for this project.
using System;
using System.Collections.Generic;
using System.Linq;
using EntityStates;
using RoR2.CharacterAI;
using RoR2.ContentManagement;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.Networking;
using Object = UnityEngine.Object;
namespace RoR2;
// The game's own assets, built in code on first load as prefabs (no messages run on them) and cached.
public static class LegacyResourcesAPI
{
    const string Bodies = "Prefabs/CharacterBodies/", Masters = "Prefabs/CharacterMasters/";
    static readonly Dictionary<string, Object> cache = new();
    /// <summary>
    /// In this stub only the paths that Build knows give an object. The game loads its full asset
    /// set from its packed resources, so a path that works there can give null here.
    /// </summary>
    public static T Load<T>(string path) where T : Object
    {
        if (!cache.TryGetValue(path, out var asset) || !asset) cache[path] = asset = Build(path);
        return asset as T;
    }
    static Object Build(string path)
    {
        string name = path.Substring(path.LastIndexOf('/') + 1);
        switch (path)
        {
            case Bodies + "CommandoBody": return Body(name, "COMMANDO_BODY_NAME", 110f, 7f, false);
            case Bodies + "BeetleBody": return Body(name, "BEETLE_BODY_NAME", 80f, 6f, true);
            case Masters + "BeetleMaster": return Master(name, "BeetleBody");
            case Masters + "CommandoMonsterMaster": return Master(name, "CommandoBody");
            case "Prefabs/NetworkedObjects/SurvivorPod": return Prefab(name, typeof(NetworkIdentity));
            case "Prefabs/Crosshair/StandardCrosshair": return Prefab(name);
            case "Prefabs/Projectiles/CommandoGrenadeProjectile": return GrenadePrefab(name);
        }
        if (path.StartsWith("Prefabs/Effects/")) return Prefab(name, typeof(EffectComponent));
        if (path.StartsWith("BuffDefs/")) return typeof(RoR2Content.Buffs).GetField(name)?.GetValue(null) as BuffDef;
        return path.StartsWith("Shaders/") ? Shader.Find(path) : null;
    }
    static GameObject Prefab(string name, params Type[] components) => Add(new GameObject(name) { isPrefab = true }, components);
    static GameObject Add(GameObject go, Type[] components)
    {
        foreach (var type in components) go.AddComponent(type);
        return go;
    }
    // A child is parented before its components are added, so none of them sees a message.
    static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform, false);
        return Add(child, components);
    }
    static void Machine(GameObject root, string name, Type main, Type initial)
    {
        var m = root.AddComponent<EntityStateMachine>();
        (m.customName, m.mainStateType, m.initialStateType) = (name, new(main), new(initial));
    }
    static GameObject Body(string name, string token, float health, float speed, bool beetle)
    {
        var root = Prefab(name, typeof(NetworkIdentity), typeof(CharacterBody), typeof(HealthComponent), typeof(TeamComponent), typeof(InputBankTest),
            typeof(KinematicCharacterController.KinematicCharacterMotor), typeof(CharacterMotor), typeof(CharacterDirection), typeof(CameraTargetParams), typeof(SkillLocator));
        var model = Child(root, beetle ? "mdlBeetle" : "mdlCommando");
        var body = root.GetComponent<CharacterBody>();
        (body.baseNameToken, body.baseMaxHealth, body.levelMaxHealth, body.baseRegen, body.baseMoveSpeed, body.levelDamage) = (token, health, health * 0.3f, 1f, speed, 2.4f);
        body._defaultCrosshairPrefab = Load<GameObject>("Prefabs/Crosshair/StandardCrosshair");
        if (!beetle) body.preferredPodPrefab = Load<GameObject>("Prefabs/NetworkedObjects/SurvivorPod");
        root.GetComponent<CharacterDirection>().targetTransform = model.transform;
        var skills = new[] { "Primary", "Secondary", "Utility", "Special" }.Select(n => { var s = root.AddComponent<GenericSkill>(); s.skillName = n; return s; }).ToArray();
        var locator = root.GetComponent<SkillLocator>();
        (locator.primary, locator.secondary, locator.utility, locator.special) = (skills[0], skills[1], skills[2], skills[3]);
        Machine(root, "Body", typeof(GenericCharacterMain), typeof(SpawnTeleporterState));
        Machine(root, "Weapon", typeof(Idle), typeof(Idle));
        root.AddComponent<CharacterDeathBehavior>().deathState = new(typeof(GenericCharacterDeath));
        Add(root, new[] { typeof(SetStateOnHurt), typeof(SfxLocator) });
        var modelLocator = root.AddComponent<ModelLocator>();
        modelLocator.modelTransform = modelLocator.modelBaseTransform = model.transform;
        var characterModel = model.AddComponent<CharacterModel>();
        characterModel.body = body;
        Add(model, new[] { typeof(ChildLocator), typeof(Animator), typeof(HurtBoxGroup) });
        var group = model.GetComponent<HurtBoxGroup>();
        var hurtBoxObject = Child(model, "MainHurtbox", typeof(CapsuleCollider), typeof(HurtBox));
        var capsule = hurtBoxObject.GetComponent<CapsuleCollider>();
        (capsule.center, capsule.radius, capsule.height) = (new Vector3(0f, 1f, 0f), beetle ? 0.8f : 0.5f, 2f);
        var hurtBox = hurtBoxObject.GetComponent<HurtBox>();
        (hurtBox.healthComponent, hurtBox.hurtBoxGroup, hurtBox.isBullseye) = (root.GetComponent<HealthComponent>(), group, true);
        group.hurtBoxes = new[] { group.mainHurtBox = hurtBox };
        if (!beetle) return root;
        characterModel.baseRendererInfos = new[] { new CharacterModel.RendererInfo { renderer = Child(model, "BeetleMesh", typeof(SkinnedMeshRenderer)).GetComponent<SkinnedMeshRenderer>() } };
        Add(model, new[] { typeof(FootstepHandler), typeof(ModelSkinController) });
        return root;
    }
    // A monster master: its AI chases the nearest enemy.
    static GameObject Master(string name, string bodyName)
    {
        var root = Prefab(name, typeof(NetworkIdentity), typeof(Inventory), typeof(CharacterMaster), typeof(BaseAI), typeof(AISkillDriver));
        root.GetComponent<CharacterMaster>().bodyPrefab = Load<GameObject>(Bodies + bodyName);
        root.GetComponent<AISkillDriver>().customName = "ChaseEnemy";
        return root;
    }
    static GameObject GrenadePrefab(string name)
    {
        var root = Prefab(name, typeof(NetworkIdentity), typeof(Rigidbody), typeof(ProjectileController), typeof(ProjectileDamage), typeof(SphereCollider),
            typeof(ProjectileSimple), typeof(ProjectileImpactExplosion));
        root.GetComponent<SphereCollider>().radius = 0.5f;
        root.GetComponent<ProjectileSimple>().desiredForwardSpeed = 40f;
        var explosion = root.GetComponent<ProjectileImpactExplosion>();
        (explosion.blastRadius, explosion.destroyOnWorld, explosion.impactEffect) = (11f, true, Load<GameObject>("Prefabs/Effects/OmniEffect/OmniExplosionVFX"));
        return root;
    }
    // The game's own content pack: what the catalogs read.
    internal static ContentPack GamePack() => new() { bodyPrefabs = { Load<GameObject>(Bodies + "CommandoBody"), Load<GameObject>(Bodies + "BeetleBody") },
        masterPrefabs = { Load<GameObject>(Masters + "BeetleMaster"), Load<GameObject>(Masters + "CommandoMonsterMaster") } };
}
