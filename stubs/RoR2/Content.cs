// Plain stand-in for the host (game/engine/loader/modding library), written for this project.
// The types that live in namespaces of their own; the rest of the game is in RoR2 and EntityStates.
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
        public List<GameObject> bodyPrefabs = new(), masterPrefabs = new(), projectilePrefabs = new();
        public List<EffectDef> effectDefs = new();
        public List<SurvivorDef> survivorDefs = new();
        public List<SkillDef> skillDefs = new();
        public List<SkillFamily> skillFamilies = new();
        public List<BuffDef> buffDefs = new();
        public List<UnlockableDef> unlockableDefs = new();
        public List<Type> entityStateTypes = new();
        public List<NetworkSoundEventDef> networkSoundEventDefs = new();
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
            BodyCatalog.bodies = All(p => p.bodyPrefabs);
            MasterCatalog.masters = All(p => p.masterPrefabs);
            SurvivorCatalog.orderedSurvivorDefs = All(p => p.survivorDefs).OrderBy(s => s.desiredSortPosition).ToList();
            AchievementManager.unlockables = All(p => p.unlockableDefs);
            EffectManager.sounds = All(p => p.networkSoundEventDefs).ToArray();
            for (int i = 0; i < BodyCatalog.bodies.Count; i++) BodyCatalog.bodies[i].GetComponent<CharacterBody>().bodyIndex = (BodyIndex)i;
            for (int i = 0; i < MasterCatalog.masters.Count; i++) MasterCatalog.masters[i].GetComponent<CharacterMaster>().masterIndex = new() { i = i };
            for (int i = 0; i < EffectManager.sounds.Length; i++) EffectManager.sounds[i].index = (NetworkSoundEventIndex)i;
        }
    }
}
namespace RoR2.UI { public class HUD : MonoBehaviour { public GameObject mainContainer; } }
namespace RoR2.UI.LogBook { public class LogBookController : MonoBehaviour { } }
namespace RoR2.Achievements
{
    public abstract class BaseAchievement
    {
        public LocalUser localUser;
        public UserProfile userProfile;
        internal RegisterAchievementAttribute registration;
        public virtual void OnInstall() { }
        public virtual void OnUninstall() { }
        public void Grant() => AchievementManager.Grant(this);
    }
}
namespace RoR2.WwiseUtils
{
    public class SoundbankLoader : MonoBehaviour
    {
        public string[] soundbankStrings;
        void Start() => System.Array.ForEach(soundbankStrings ?? new string[0], b => AkSoundEngine.LoadBank(b));
    }
}
namespace EntityStates.Commando { public class DodgeState : BaseState { public static float dodgeFOV = 80f; } }
namespace EntityStates.Loader { internal static class LoaderStates { } }
