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
        var team = bodyObject.GetComponent<TeamComponent>();
        if (team) team.teamIndex = teamIndex;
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
    public CharacterMaster Perform()
    {
        var master = Object.Instantiate(masterPrefab).GetComponent<CharacterMaster>();
        var summoner = summonerBodyObject ? summonerBodyObject.GetComponent<CharacterBody>() : null;
        master.teamIndex = teamIndexOverride ?? (summonerBodyObject ? TeamComponent.GetObjectTeam(summonerBodyObject) : master.teamIndex);
        if (inventoryToCopy)
        {
            var inv = master.inventory ? master.inventory : master.gameObject.AddComponent<Inventory>();
            inv.CopyItemsFrom(inventoryToCopy, inventoryItemCopyFilter ?? (i => true));
        }
        if (summoner && summoner.master)
        {
            var owner = master.minionOwnership ? master.minionOwnership : master.gameObject.AddComponent<MinionOwnership>();
            owner.ownerMaster = summoner.master;
        }
        master.SpawnBody(position, rotation);
        return master;
    }
}
public enum ItemIndex { None = -1 }
public enum ItemTag { CannotSteal }
public class ItemDef : ScriptableObject
{
    public ItemTag[] tags = new ItemTag[0];
    public ItemIndex itemIndex = ItemIndex.None;
    public bool ContainsTag(ItemTag t) => System.Array.IndexOf(tags, t) >= 0;
}
public static class ItemCatalog
{
    static int count;
    public static readonly ItemDef[] allItemDefs =
    {
        Make("ExtraLife"), Make("ExtraLifeVoid"), Make("Syringe"), Make("Hoof"), Make("CaptainDefenseMatrix", ItemTag.CannotSteal),
    };
    static ItemDef Make(string name, params ItemTag[] tags)
    {
        var d = ScriptableObject.CreateInstance<ItemDef>();
        d.name = name; d.tags = tags; d.itemIndex = (ItemIndex)count++;
        return d;
    }
    public static ItemDef GetItemDef(ItemIndex i) => i >= 0 && (int)i < allItemDefs.Length ? allItemDefs[(int)i] : null;
    public static ItemIndex FindItemIndex(string name) => System.Array.Find(allItemDefs, d => d.name == name)?.itemIndex ?? ItemIndex.None;
}
public static partial class RoR2Content
{
    public static class Items
    {
        public static ItemDef ExtraLife => ItemCatalog.allItemDefs[0];
        public static ItemDef Syringe => ItemCatalog.allItemDefs[2];
        public static ItemDef Hoof => ItemCatalog.allItemDefs[3];
        public static ItemDef CaptainDefenseMatrix => ItemCatalog.allItemDefs[4];
    }
}
public static class DLC1Content
{
    public static class Items { public static ItemDef ExtraLifeVoid => ItemCatalog.allItemDefs[1]; }
}
public class Inventory : MonoBehaviour
{
    public List<ItemIndex> itemAcquisitionOrder { get; } = new();
    readonly Dictionary<ItemIndex, int> stacks = new();
    public int GetItemCount(ItemIndex i) => stacks.TryGetValue(i, out var n) ? n : 0;
    public void GiveItem(ItemIndex i, int count = 1)
    {
        if (i < 0 || count <= 0) return;
        if (!stacks.ContainsKey(i)) itemAcquisitionOrder.Add(i);
        stacks[i] = GetItemCount(i) + count;
        var m = GetComponent<CharacterMaster>();
        var b = m ? m.GetBody() : null;
        if (b) b.RecalculateStats();
    }
    public void CopyItemsFrom(Inventory other, System.Func<ItemIndex, bool> filter)
    {
        foreach (var i in other.itemAcquisitionOrder) if (filter(i)) GiveItem(i, other.GetItemCount(i));
    }
}
