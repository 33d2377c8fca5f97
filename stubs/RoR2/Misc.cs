// Plain stand-in for the host (game/engine/loader/modding library), written for this project.
using System.Collections.Generic;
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
    readonly List<HurtBox> candidates = new List<HurtBox>();
    public SphereSearch RefreshCandidates()
    {
        candidates.Clear();
        foreach (var c in Physics.OverlapSphere(origin, radius, mask, queryTriggerInteraction))
        {
            var h = c.GetComponent<HurtBox>();
            if (h) candidates.Add(h);
        }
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
public enum BuffIndex { None = -1 }
public class BuffDef : ScriptableObject
{
    public Color buffColor = Color.white;
    public bool canStack, isDebuff;
    public Sprite iconSprite;
    public BuffIndex buffIndex = BuffIndex.None;
}
public static class BuffCatalog
{
    public static void SetBuffDefs(BuffDef[] defs)
    {
        for (int i = 0; i < defs.Length; i++) defs[i].buffIndex = (BuffIndex)i;
    }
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
    public EffectDef(GameObject prefab) { this.prefab = prefab; }
}
public static class EffectCatalog
{
    public static EffectDef[] entries { get; private set; } = new EffectDef[0];
    public static void SetEntries(EffectDef[] defs) => entries = defs;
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
    public static readonly List<string> spawned = new List<string>();
    public static void SpawnEffect(GameObject prefab, EffectData data, bool transmit)
    {
        if (!prefab) return;
        spawned.Add(prefab.name);
        var go = Object.Instantiate(prefab, data.origin, data.rotation);
        var ec = go.GetComponent<EffectComponent>();
        if (!ec) ec = go.AddComponent<EffectComponent>();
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
