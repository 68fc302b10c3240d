/*
 * ScriptableObject asset that InventoryModule loads at startup: it supplies the item database, the
 * ids of the player and quest inventories, the default items given to each hero by
 * SetDefaultInventories, and the hero pack system config.
 */
using Core.DataTypes;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace Modules.Inventory
{
    public class InventoryModuleConfig : ScriptableObject
    {
        [SerializeField]
        private ItemDatabase itemDatabase;
        [SerializeField]
        private InventoryId playerInventoryId;
        [SerializeField]
        private InventoryId questInventoryId;
        [SerializeField]
        private List<InventoryEntry> defaultInventory;
        [SerializeField]
        private HeroPackSystemConfig heroPackSystemConfig;

        public ItemDatabase ItemDatabase { get { return itemDatabase; } }
        public InventoryId PlayerInventoryId { get { return playerInventoryId; } }
        public InventoryId QuestInventoryId { get { return questInventoryId; } }
        /// <summary>
        /// Wraps the serialized list read-only on each call rather than copying it, so callers
        /// cannot add or remove entries.
        /// </summary>
        public ReadOnlyCollection<InventoryEntry> DefaultInventory { get { return new ReadOnlyCollection<InventoryEntry>(this.defaultInventory); } }
        public HeroPackSystemConfig HeroPackSystemConfig { get { return this.heroPackSystemConfig; } }
    }

    /// <summary>
    /// One serialized item id and quantity pair, used for the default hero items; both values are
    /// set in the inspector and read-only at runtime.
    /// </summary>
    [System.Serializable]
    public class InventoryEntry
    {
        [SerializeField]
        [IdFromDatabase(typeof(ItemId))]
        private ItemId itemId;
        [SerializeField]
        private int quantity;

        public int Quantity { get { return quantity; } }
        public ItemId ItemId { get { return itemId; } }
    }
}
