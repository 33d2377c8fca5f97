// Plain stand-in for the host (game/engine/loader/modding library), written for this project.
using RoR2;
using UnityEngine;
namespace R2API
{
    public static class PrefabAPI
    {
        /// <summary>
        /// registerNetwork is ignored here; in R2API, true also registers the clone as a network
        /// prefab.
        /// </summary>
        public static GameObject InstantiateClone(GameObject g, string name, bool registerNetwork) => World.ClonePrefab(g, name);
    }
    public static class DamageAPI
    {
        public enum ModdedDamageType { }
        static int reserved;
        public static ModdedDamageType ReserveDamageType() => (ModdedDamageType)reserved++;
        static ulong Bit(ModdedDamageType t) => 1UL << (int)t;
        public static void AddModdedDamageType(this OverlapAttack a, ModdedDamageType t) => a.damageType.modded |= Bit(t);
        public static void AddModdedDamageType(this BlastAttack a, ModdedDamageType t) => a.damageType.modded |= Bit(t);
        public static void AddModdedDamageType(this DamageInfo d, ModdedDamageType t) => d.damageType.modded |= Bit(t);
        public static bool HasModdedDamageType(this DamageInfo d, ModdedDamageType t) => (d.damageType.modded & Bit(t)) != 0;
    }
    public static class RecalculateStatsAPI
    {
        /// <summary>
        /// R2API's args carry many more fields; only these five exist here.
        /// </summary>
        public class StatHookEventArgs { public float armorAdd, moveSpeedReductionMultAdd, damageMultAdd, attackSpeedMultAdd, moveSpeedMultAdd; }
        public static event System.Action<CharacterBody, StatHookEventArgs> GetStatCoefficients;
        internal static StatHookEventArgs Collect(CharacterBody body) { var a = new StatHookEventArgs(); GetStatCoefficients?.Invoke(body, a); return a; }
    }
}
namespace R2API.Utils
{
    public enum CompatibilityLevel { EveryoneMustHaveMod }
    public enum VersionStrictness { EveryoneNeedSameModVersion }
    [System.AttributeUsage(System.AttributeTargets.Class)]
    public class NetworkCompatibility : System.Attribute { public NetworkCompatibility(CompatibilityLevel compatibility, VersionStrictness versionStrictness) { } }
}
