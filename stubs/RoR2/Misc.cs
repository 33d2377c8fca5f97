// Plain stand-in for the host (game/engine/loader/modding library), written for this project.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
namespace RoR2;
public static class Util
{
    public static void PlaySound(string soundString, GameObject gameObject) { if (!string.IsNullOrEmpty(soundString)) AkSoundEngine.PostEvent(soundString, gameObject); }
    public static void CleanseBody(CharacterBody body, bool removeDebuffs, bool removeBuffs, bool removeCooldownBuffs, bool removeDots, bool removeStun, bool removeNearbyProjectiles)
    {
        // Only the debuff and buff flags reach the body in this stub. The cooldown-buff,
        // damage-over-time, stun and nearby-projectile flags are ignored, unlike the game, which
        // clears each of those when its flag is set.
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
    List<HurtBox> candidates = new();
    public SphereSearch RefreshCandidates()
    {
        candidates = Physics.OverlapSphere(origin, radius, mask, queryTriggerInteraction).Select(c => c.GetComponent<HurtBox>()).Where(h => h).ToList();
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
        if (body.characterMotor) body.characterMotor.velocity = Vector3.zero;
    }
}
/// <summary>
/// In this stub the component is empty. The game's version applies a torque to the object's
/// rigidbody when it starts.
/// </summary>
public class ApplyTorqueOnStart : MonoBehaviour { }
public struct Wave { public float amplitude, frequency, cycleOffset; }
/// <summary>
/// In this stub the emitter only holds settings and shakes nothing. The game's emitter shakes
/// cameras within its radius for its duration.
/// </summary>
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
            (d.name, d.isDebuff) = (name, debuff);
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
public class EffectComponent : MonoBehaviour
{
    public string soundName;
    public bool parentToReferencedTransform, applyScale;
    void Start() => Destroy(gameObject, 2f); // effects clean themselves up
}
public class EffectDef { public EffectDef(GameObject prefab) { } }
public class EffectData
{
    public Vector3 origin;
    public float scale = 1f;
    public Quaternion rotation = Quaternion.identity;
    public GameObject rootObject;
}
public static class EffectManager
{
    /// <summary>
    /// The transmit flag is ignored here and the effect is only created locally. The game also
    /// sends the effect to the other clients when transmit is true.
    /// </summary>
    public static void SpawnEffect(GameObject prefab, EffectData data, bool transmit)
    {
        if (!prefab) return;
        var go = Object.Instantiate(prefab, data.origin, data.rotation);
        var ec = go.GetComponent<EffectComponent>() ?? go.AddComponent<EffectComponent>();
        if (ec.applyScale) go.transform.localScale = Vector3.one * data.scale;
        if (ec.parentToReferencedTransform && data.rootObject) go.transform.SetParent(data.rootObject.transform, true);
        Util.PlaySound(ec.soundName, go);
    }
    // Sound events are numbered in the order the content loading found them.
    internal static NetworkSoundEventDef[] sounds = new NetworkSoundEventDef[0];
    public static void SimpleSoundEffect(NetworkSoundEventIndex index, Vector3 position, bool transmit)
    {
        if (index >= 0 && (int)index < sounds.Length) Util.PlaySound(sounds[(int)index].eventName, null);
    }
}
public enum BodyIndex { None = -1 }
public static class BodyCatalog
{
    internal static List<GameObject> bodies = new();
    public static GameObject FindBodyPrefab(string bodyName) => bodies.Find(b => b.name == bodyName);
    public static string GetBodyName(BodyIndex index) => index >= 0 && (int)index < bodies.Count ? bodies[(int)index].name : null;
}
public static class MasterCatalog
{
    public struct MasterIndex
    {
        public int i;
        public static bool operator ==(MasterIndex a, MasterIndex b) => a.i == b.i;
        public static bool operator !=(MasterIndex a, MasterIndex b) => a.i != b.i;
    }
    internal static List<GameObject> masters = new();
    public static MasterIndex FindMasterIndex(GameObject masterObject)
        => new() { i = masterObject ? masters.FindIndex(m => m == masterObject || m.name == masterObject.name) : -1 };
    public static GameObject FindMasterPrefab(string masterName) => masters.Find(m => m.name == masterName);
}
public class SurvivorDef : ScriptableObject
{
    public string cachedName, displayNameToken, descriptionToken, loreToken, outroFlavorToken, mainEndingEscapeFailureFlavorToken;
    public GameObject bodyPrefab, displayPrefab;
    public Color primaryColor;
    public float desiredSortPosition;
    public UnlockableDef unlockableDef;
}
public static class SurvivorCatalog { public static IEnumerable<SurvivorDef> orderedSurvivorDefs { get; internal set; } = new SurvivorDef[0]; }
public class UnlockableDef : ScriptableObject
{
    public string cachedName, nameToken;
    public Sprite achievementIcon;
}
