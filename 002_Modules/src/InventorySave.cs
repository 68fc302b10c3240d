/*
 * Serializable slot-save section holding unlocked item ids, the player inventory and one item list
 * per hero, each item stored as an id and quantity pair. InventoryModule writes it through the
 * Save methods, which rebuild the lists from live InventoryItem stacks and call DataHasChanged. It
 * reads the section back through the properties when a slot is loaded.
 */
using Core.DataTypes;
using Core.Enum;
using Modules.Inventory;
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class InventorySave : SaveData
{
    [SerializeField]
    private List<ItemId> unlockedItems = new List<ItemId>();
    [SerializeField]
    private List<ItemSave> playerInventory = new List<ItemSave>();
    [SerializeField]
    private List<HeroInventorySave> heroesInventory = new List<HeroInventorySave>();

    /// <summary>
    /// Each getter returns a fresh copy, so callers editing the returned list never alter the saved
    /// data; changes go through the Save methods.
    /// </summary>
    public List<ItemId> UnlockedItems { get { return new List<ItemId>(unlockedItems); } }
    public List<ItemSave> PlayerInventory { get { return new List<ItemSave>(playerInventory); } }
    public List<HeroInventorySave> HeroesInventory { get { return new List<HeroInventorySave>(heroesInventory); } }

    public void SavePlayerInventory(List<InventoryItem> items)
    {
        // Replaces rather than merges: the previous player snapshot is discarded before the
        // current stacks are written.
        playerInventory.Clear();
        foreach (var inventoryItem in items)
        {
            ItemSave item = new ItemSave(inventoryItem.ItemData.Id, inventoryItem.Quantity);

            playerInventory.Add(item);
        }
        DataHasChanged();
    }

    public void ClearHeroesInventory()
    {
        heroesInventory.Clear();
    }

    public void SaveHeroInventory(EHero hero, List<InventoryItem> items)
    {
        // Reuses the existing entry for this hero so repeated saves never create duplicates; a
        // hero seen for the first time gets a new entry.
        HeroInventorySave heroSave = heroesInventory.Find(x => x.Hero == hero);
        if (heroSave == null)
        {
            heroSave = new HeroInventorySave(hero);
            heroesInventory.Add(heroSave);
        }

        List<ItemSave> inv = new List<ItemSave>();

        foreach (var inventoryItem in items)
        {
            ItemSave item = new ItemSave(inventoryItem.ItemData.Id, inventoryItem.Quantity);

            inv.Add(item);
        }
        // The hero's whole item list is replaced by the new snapshot.
        heroSave.Items = inv;
        DataHasChanged();
    }

    public void SaveUnlockedItems(List<ItemId> unlockedItems)
    {
        // Stores a copy, so later changes to the caller's list do not leak into the save.
        this.unlockedItems = new List<ItemId>(unlockedItems);
        DataHasChanged();
    }

    [System.Serializable]
    public class HeroInventorySave
    {
        [SerializeField]
        private EHero hero;
        [SerializeField]
        private List<ItemSave> items = new List<ItemSave>();

        public HeroInventorySave(EHero hero)
        {
            this.hero = hero;
            this.items = new List<ItemSave>();
        }

        public EHero Hero { get { return hero; } }
        /// <summary>
        /// The getter copies, but the setter keeps the given list itself.
        /// </summary>
        public List<ItemSave> Items { get { return new List<ItemSave>(items); } set { items = value; } }
    }

    [System.Serializable]
    public class ItemSave
    {
        [SerializeField]
        private ItemId itemId;

        [SerializeField]
        private int quantity;

        public ItemSave(ItemId itemId, int quantity)
        {
            this.itemId = itemId;
            this.quantity = quantity;
        }

        public ItemId ItemId { get { return itemId; } }
        public int Quantity { get { return quantity; } }
    }
}
