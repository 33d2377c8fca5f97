// Plain stand-in for the host (game/engine/loader/modding library), written for this project.
using System.Collections.Generic;
using UnityEngine;
namespace RoR2;
public class CharacterMaster : MonoBehaviour
{
    public GameObject bodyPrefab;
    public bool destroyOnBodyDeath;
    public TeamIndex teamIndex = TeamIndex.Monster;
    public MasterCatalog.MasterIndex masterIndex;
    GameObject bodyObject;
    static readonly List<CharacterMaster> instances = new();
    public static IReadOnlyList<CharacterMaster> readOnlyInstancesList { get { instances.RemoveAll(m => !m); return instances; } }
    public MinionOwnership minionOwnership => GetComponent<MinionOwnership>();
    public Inventory inventory => GetComponent<Inventory>();
    void Awake() => instances.Add(this);
    void OnDestroy() => instances.Remove(this);
    public CharacterBody GetBody() => bodyObject ? bodyObject.GetComponent<CharacterBody>() : null;
    public CharacterBody SpawnBody(Vector3 position, Quaternion rotation)
    {
        bodyObject = Object.Instantiate(bodyPrefab, position, rotation);
        var body = bodyObject.GetComponent<CharacterBody>();
        if (bodyObject.GetComponent<TeamComponent>() is var team && team) team.teamIndex = teamIndex;
        if (body) { body.master = this; body.RecalculateStats(); }
        return body;
    }
}
public class PlayerCharacterMasterController : MonoBehaviour { }
public class MinionOwnership : MonoBehaviour { public CharacterMaster ownerMaster; }
public class MasterSummon
{
    public GameObject masterPrefab, summonerBodyObject;
    public Vector3 position;
    public Quaternion rotation = Quaternion.identity;
    public bool ignoreTeamMemberLimit;
    public TeamIndex? teamIndexOverride;
    public Inventory inventoryToCopy;
    public System.Func<ItemIndex, bool> inventoryItemCopyFilter;
    /// <summary>
    /// ignoreTeamMemberLimit is never read in this stub, so a summon always succeeds; the game
    /// refuses a summon past the team's member limit unless the flag is set.
    /// </summary>
    public CharacterMaster Perform()
    {
        var master = Object.Instantiate(masterPrefab).GetComponent<CharacterMaster>();
        var summoner = summonerBodyObject ? summonerBodyObject.GetComponent<CharacterBody>() : null;
        master.teamIndex = teamIndexOverride ?? (summonerBodyObject ? TeamComponent.GetObjectTeam(summonerBodyObject) : master.teamIndex);
        if (inventoryToCopy)
        {
            var inv = master.inventory ? master.inventory : master.gameObject.AddComponent<Inventory>();
            foreach (var (i, n) in inventoryToCopy.stacks) if (inventoryItemCopyFilter?.Invoke(i) ?? true) inv.GiveItem(i, n);
        }
        if (summoner && summoner.master) (master.minionOwnership ? master.minionOwnership : master.gameObject.AddComponent<MinionOwnership>()).ownerMaster = summoner.master;
        master.SpawnBody(position, rotation);
        return master;
    }
}
public enum ItemIndex { None = -1 }
public enum ItemTag { CannotSteal }
public class ItemDef : ScriptableObject
{
    internal ItemTag[] tags;
    public ItemIndex itemIndex = ItemIndex.None;
    public bool ContainsTag(ItemTag t) => System.Array.IndexOf(tags, t) >= 0;
}
// Only the items the project and the example's give name.
public static class ItemCatalog
{
    static readonly ItemDef[] all = { Make("ExtraLife"), Make("ExtraLifeVoid"), Make("Syringe"), Make("Hoof"), Make("CaptainDefenseMatrix", ItemTag.CannotSteal) };
    static int count;
    static ItemDef Make(string name, params ItemTag[] tags)
    {
        var d = ScriptableObject.CreateInstance<ItemDef>();
        (d.name, d.tags, d.itemIndex) = (name, tags, (ItemIndex)count++);
        return d;
    }
    public static ItemDef GetItemDef(ItemIndex i) => i >= 0 && (int)i < all.Length ? all[(int)i] : null;
    public static ItemIndex FindItemIndex(string name) => System.Array.Find(all, d => d.name == name)?.itemIndex ?? ItemIndex.None;
}
public static partial class RoR2Content
{
    public static class Items { public static readonly ItemDef ExtraLife = ItemCatalog.GetItemDef(0), Syringe = ItemCatalog.GetItemDef((ItemIndex)2), Hoof = ItemCatalog.GetItemDef((ItemIndex)3), CaptainDefenseMatrix = ItemCatalog.GetItemDef((ItemIndex)4); }
}
public static class DLC1Content
{
    public static class Items { public static readonly ItemDef ExtraLifeVoid = ItemCatalog.GetItemDef((ItemIndex)1); }
}
public class Inventory : MonoBehaviour
{
    // A dictionary with no removals lists its items in the order they were first given.
    internal readonly Dictionary<ItemIndex, int> stacks = new();
    public int GetItemCount(ItemIndex i) => stacks.TryGetValue(i, out var n) ? n : 0;
    public void GiveItem(ItemIndex i, int count = 1)
    {
        if (i < 0 || count <= 0) return;
        stacks[i] = GetItemCount(i) + count;
        if (GetComponent<CharacterMaster>() is var m && m && m.GetBody() is var b && b) b.RecalculateStats();
    }
}
