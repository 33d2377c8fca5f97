// Plain stand-in for the host (game/engine/loader/modding library), written for this project.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
namespace RoR2;
public static class Util
{
    public static void PlaySound(string soundString, GameObject gameObject)
    {
        if (!string.IsNullOrEmpty(soundString)) AkSoundEngine.PostEvent(soundString, gameObject);
    }
    public static void CleanseBody(CharacterBody body, bool removeDebuffs, bool removeBuffs, bool removeCooldownBuffs, bool removeDots, bool removeStun, bool removeNearbyProjectiles)
    {
        if (body) body.Cleanse(removeDebuffs, removeBuffs);
    }
    public static Quaternion QuaternionSafeLookRotation(Vector3 forward) => forward.sqrMagnitude > 1e-6f ? Quaternion.LookRotation(forward) : Quaternion.identity;
}
public struct LayerIndex
{
    public int intVal;
    public int mask => 1 << intVal;
    public static readonly LayerIndex world = new LayerIndex { intVal = 11 }, entityPrecise = new LayerIndex { intVal = 13 };
}
public class SphereSearch
{
    public Vector3 origin;
    public float radius;
    public int mask;
    public QueryTriggerInteraction queryTriggerInteraction;
    readonly List<HurtBox> candidates = new();
    public SphereSearch RefreshCandidates()
    {
        candidates.Clear();
        candidates.AddRange(Physics.OverlapSphere(origin, radius, mask, queryTriggerInteraction).Select(c => c.GetComponent<HurtBox>()).Where(h => h));
        return this;
    }
    public SphereSearch FilterCandidatesByHurtBoxTeam(TeamMask teams)
    {
        candidates.RemoveAll(h => !teams.HasTeam(TeamComponent.GetObjectTeam(h.healthComponent ? h.healthComponent.gameObject : null)));
        return this;
    }
    public SphereSearch FilterCandidatesByDistinctHurtBoxEntities()
    {
        var seen = new HashSet<HealthComponent>();
        candidates.RemoveAll(h => !h.healthComponent || !seen.Add(h.healthComponent));
        return this;
    }
    public HurtBox[] GetHurtBoxes() => candidates.ToArray();
}
public static class TeleportHelper
{
    public static void TeleportBody(CharacterBody body, Vector3 targetFootPosition)
    {
        body.transform.position = targetFootPosition;
        var motor = body.characterMotor;
        if (motor) motor.velocity = Vector3.zero;
    }
}
public class ApplyTorqueOnStart : MonoBehaviour { }
public struct Wave { public float amplitude, frequency, cycleOffset; }
public class ShakeEmitter : MonoBehaviour
{
    public bool amplitudeTimeDecay, scaleShakeRadiusWithLocalScale;
    public float duration, radius;
    public Wave wave;
}
public class BuffDef : ScriptableObject
{
    public Color buffColor = Color.white;
    public bool canStack, isDebuff;
    public Sprite iconSprite;
}
public static partial class RoR2Content
{
    public static class Buffs
    {
        public static readonly BuffDef HiddenInvincibility = Make("bdHiddenInvincibility", false), DeathMark = Make("bdDeathMark", true), Cloak = Make("bdCloak", false);
        static BuffDef Make(string name, bool debuff)
        {
            var d = ScriptableObject.CreateInstance<BuffDef>();
            d.name = name; d.isDebuff = debuff;
            return d;
        }
    }
}
public enum NetworkSoundEventIndex { Invalid = -1 }
public class NetworkSoundEventDef : ScriptableObject
{
    public string eventName;
    public NetworkSoundEventIndex index = NetworkSoundEventIndex.Invalid;
}
public static class NetworkSoundEventCatalog
{
    static NetworkSoundEventDef[] defs = new NetworkSoundEventDef[0];
    public static void SetNetworkSoundEvents(NetworkSoundEventDef[] list)
    {
        defs = list;
        for (int i = 0; i < list.Length; i++) list[i].index = (NetworkSoundEventIndex)i;
    }
    public static NetworkSoundEventDef GetNetworkSoundEventDef(NetworkSoundEventIndex i) => i >= 0 && (int)i < defs.Length ? defs[(int)i] : null;
}
public class EffectComponent : MonoBehaviour
{
    public string soundName;
    public bool parentToReferencedTransform, applyScale;
    void Start() => Destroy(gameObject, 2f); // effects clean themselves up
}
public class EffectDef
{
    public GameObject prefab;
    public EffectDef(GameObject prefab) => this.prefab = prefab;
}
public class EffectData
{
    public Vector3 origin;
    public float scale = 1f;
    public Quaternion rotation = Quaternion.identity;
    public GameObject rootObject;
}
public static class EffectManager
{
    public static readonly List<string> spawned = new();
    public static void SpawnEffect(GameObject prefab, EffectData data, bool transmit)
    {
        if (!prefab) return;
        spawned.Add(prefab.name);
        var go = Object.Instantiate(prefab, data.origin, data.rotation);
        var ec = go.GetComponent<EffectComponent>() ?? go.AddComponent<EffectComponent>();
        if (ec.applyScale) go.transform.localScale = Vector3.one * data.scale;
        if (ec.parentToReferencedTransform && data.rootObject) go.transform.SetParent(data.rootObject.transform, true);
        Util.PlaySound(ec.soundName, go);
    }
    public static void SimpleSoundEffect(NetworkSoundEventIndex index, Vector3 position, bool transmit)
    {
        var def = NetworkSoundEventCatalog.GetNetworkSoundEventDef(index);
        if (def) Util.PlaySound(def.eventName, null);
    }
}
public enum BodyIndex { None = -1 }
public static class BodyCatalog
{
    static List<GameObject> bodies = new();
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
    public struct MasterIndex
    {
        public static readonly MasterIndex none = new(-1);
        public int i;
        public MasterIndex(int i) => this.i = i;
        public static bool operator ==(MasterIndex a, MasterIndex b) => a.i == b.i;
        public static bool operator !=(MasterIndex a, MasterIndex b) => a.i != b.i;
        public override bool Equals(object o) => o is MasterIndex m && m.i == i;
        public override int GetHashCode() => i;
    }
    static List<GameObject> masters = new();
    internal static void Set(List<GameObject> list)
    {
        masters = list;
        for (int i = 0; i < list.Count; i++) list[i].GetComponent<CharacterMaster>().masterIndex = new(i);
    }
    public static MasterIndex FindMasterIndex(string masterName) => new MasterIndex(masters.FindIndex(m => m.name == masterName));
    public static MasterIndex FindMasterIndex(GameObject masterObject)
        => masters.IndexOf(masterObject) is int i && i >= 0 ? new MasterIndex(i) : masterObject ? FindMasterIndex(masterObject.name) : MasterIndex.none;
    public static GameObject GetMasterPrefab(MasterIndex index) => index.i >= 0 && index.i < masters.Count ? masters[index.i] : null;
    public static GameObject FindMasterPrefab(string masterName) => GetMasterPrefab(FindMasterIndex(masterName));
}
public class SurvivorDef : ScriptableObject
{
    public string cachedName, displayNameToken, descriptionToken, loreToken, outroFlavorToken, mainEndingEscapeFailureFlavorToken;
    public GameObject bodyPrefab, displayPrefab;
    public Color primaryColor;
    public float desiredSortPosition;
    public UnlockableDef unlockableDef;
}
public static class SurvivorCatalog
{
    static List<SurvivorDef> survivors = new();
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
    static List<UnlockableDef> unlockables = new();
    internal static void Set(List<UnlockableDef> list) => unlockables = list;
    public static UnlockableDef GetUnlockableDef(string name) => unlockables.Find(u => u.cachedName == name);
}
