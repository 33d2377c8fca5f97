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
            BodyCatalog.Set(All(p => p.bodyPrefabs));
            MasterCatalog.Set(All(p => p.masterPrefabs));
            SurvivorCatalog.Set(All(p => p.survivorDefs));
            UnlockableCatalog.Set(All(p => p.unlockableDefs));
            NetworkSoundEventCatalog.SetNetworkSoundEvents(All(p => p.networkSoundEventDefs).ToArray());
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
        void Start()
        {
            foreach (var bank in soundbankStrings ?? new string[0]) AkSoundEngine.LoadBank(bank);
        }
    }
}
namespace EntityStates.Commando { public class DodgeState : BaseState { public static float dodgeFOV = 80f; } }
namespace EntityStates.Loader { internal static class LoaderStates { } }
