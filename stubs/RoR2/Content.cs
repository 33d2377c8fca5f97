// Plain stand-in for the host (game/engine/loader/modding library), written for this project.
using System;
using System.Collections.Generic;
using System.Linq;
using RoR2.Skills;
using UnityEngine;
namespace RoR2.ContentManagement
{
    public class ContentPack
    {
        public string identifier;
        public List<GameObject> bodyPrefabs = new List<GameObject>(), masterPrefabs = new List<GameObject>(), projectilePrefabs = new List<GameObject>();
        public List<EffectDef> effectDefs = new List<EffectDef>();
        public List<SurvivorDef> survivorDefs = new List<SurvivorDef>();
        public List<SkillDef> skillDefs = new List<SkillDef>();
        public List<SkillFamily> skillFamilies = new List<SkillFamily>();
        public List<BuffDef> buffDefs = new List<BuffDef>();
        public List<UnlockableDef> unlockableDefs = new List<UnlockableDef>();
        public List<Type> entityStateTypes = new List<Type>();
        public List<NetworkSoundEventDef> networkSoundEventDefs = new List<NetworkSoundEventDef>();
    }
    public static class ContentManager
    {
        public static event Action<Action<ContentPack>> collectContentPackProviders;
        // The game's own pack first, then every pack the mods hand over; each call rebuilds the catalogs.
        public static void LoadContent()
        {
            var packs = new List<ContentPack> { LegacyResourcesAPI.GamePack() };
            collectContentPackProviders?.Invoke(packs.Add);
            List<T> All<T>(Func<ContentPack, IEnumerable<T>> pick) => packs.SelectMany(pick).Where(x => x != null).Distinct().ToList();
            BodyCatalog.Set(All(p => p.bodyPrefabs));
            MasterCatalog.Set(All(p => p.masterPrefabs));
            ProjectileCatalog.Set(All(p => p.projectilePrefabs));
            SurvivorCatalog.Set(All(p => p.survivorDefs));
            UnlockableCatalog.Set(All(p => p.unlockableDefs));
            SkillCatalog.Set(All(p => p.skillDefs), All(p => p.skillFamilies));
            EntityStateCatalog.SetStateTypes(All(p => p.entityStateTypes));
            BuffCatalog.SetBuffDefs(All(p => p.buffDefs).ToArray());
            EffectCatalog.SetEntries(All(p => p.effectDefs).ToArray());
            NetworkSoundEventCatalog.SetNetworkSoundEvents(All(p => p.networkSoundEventDefs).ToArray());
        }
    }
}
namespace RoR2
{
    public enum BodyIndex { None = -1 }
    public static class BodyCatalog
    {
        static List<GameObject> bodies = new List<GameObject>();
        internal static void Set(List<GameObject> list)
        {
            bodies = list;
            for (int i = 0; i < list.Count; i++) list[i].GetComponent<CharacterBody>().bodyIndex = (BodyIndex)i;
        }
        public static BodyIndex FindBodyIndex(string bodyName) => (BodyIndex)bodies.FindIndex(b => b.name == bodyName);
        public static GameObject GetBodyPrefab(BodyIndex index) => (int)index >= 0 && (int)index < bodies.Count ? bodies[(int)index] : null;
        public static GameObject FindBodyPrefab(string bodyName) => GetBodyPrefab(FindBodyIndex(bodyName));
        public static string GetBodyName(BodyIndex index) => GetBodyPrefab(index)?.name;
    }
    public static class MasterCatalog
    {
        [Serializable]
        public struct MasterIndex
        {
            public static readonly MasterIndex none = new MasterIndex(-1);
            public int i;
            public MasterIndex(int i) { this.i = i; }
            public static bool operator ==(MasterIndex a, MasterIndex b) => a.i == b.i;
            public static bool operator !=(MasterIndex a, MasterIndex b) => a.i != b.i;
            public override bool Equals(object o) => o is MasterIndex m && m.i == i;
            public override int GetHashCode() => i;
        }
        static List<GameObject> masters = new List<GameObject>();
        internal static void Set(List<GameObject> list)
        {
            masters = list;
            for (int i = 0; i < list.Count; i++) list[i].GetComponent<CharacterMaster>().masterIndex = new MasterIndex(i);
        }
        public static MasterIndex FindMasterIndex(string masterName) => new MasterIndex(masters.FindIndex(m => m.name == masterName));
        public static MasterIndex FindMasterIndex(GameObject masterObject)
        {
            int i = masters.IndexOf(masterObject);
            return i >= 0 ? new MasterIndex(i) : masterObject ? FindMasterIndex(masterObject.name) : MasterIndex.none;
        }
        public static GameObject GetMasterPrefab(MasterIndex index) => index.i >= 0 && index.i < masters.Count ? masters[index.i] : null;
        public static GameObject FindMasterPrefab(string masterName) => GetMasterPrefab(FindMasterIndex(masterName));
    }
    public static class ProjectileCatalog
    {
        static List<GameObject> projectiles = new List<GameObject>();
        internal static void Set(List<GameObject> list) => projectiles = list;
        public static GameObject GetProjectilePrefab(int index) => index >= 0 && index < projectiles.Count ? projectiles[index] : null;
    }
    public class SurvivorDef : ScriptableObject
    {
        public string cachedName, displayNameToken, descriptionToken, outroFlavorToken, mainEndingEscapeFailureFlavorToken;
        public GameObject bodyPrefab, displayPrefab;
        public Color primaryColor;
        public float desiredSortPosition;
        public UnlockableDef unlockableDef;
        public bool hidden;
    }
    public static class SurvivorCatalog
    {
        static List<SurvivorDef> survivors = new List<SurvivorDef>();
        public static IEnumerable<SurvivorDef> orderedSurvivorDefs => survivors;
        internal static void Set(List<SurvivorDef> list) => survivors = list.OrderBy(s => s.desiredSortPosition).ToList();
    }
    public class UnlockableDef : ScriptableObject
    {
        public string cachedName, nameToken;
        public Sprite achievementIcon;
    }
    public static class UnlockableCatalog
    {
        static List<UnlockableDef> unlockables = new List<UnlockableDef>();
        internal static void Set(List<UnlockableDef> list) => unlockables = list;
        public static UnlockableDef GetUnlockableDef(string name) => unlockables.Find(u => u.cachedName == name);
    }
}
