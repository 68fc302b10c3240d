/*
 * Asset holding the list of all item definitions, plus two lookup indexes by id and by type that
 * Initialize rebuilds from that list. Lookups find nothing until Initialize has run. Replacing
 * Items through the setter leaves the indexes stale until Initialize runs again.
 */
using System;
using Core.DataTypes;
using UnityEngine;
using System.Collections.Generic;

namespace Modules.Inventory
{
    public class ItemDatabase : ScriptableObject
    {
        [SerializeField] private List<ItemData> items = new List<ItemData>();

        /// <summary>
        /// These runtime-only indexes are not serialized, so they start empty whenever the asset
        /// loads.
        /// </summary>
        private Dictionary<EItemType, List<ItemData>> itemsByType = new Dictionary<EItemType, List<ItemData>>();
        private Dictionary<ItemId, ItemData> itemById = new Dictionary<ItemId, ItemData>();

        public List<ItemData> Items { get => items; set => items = value; }

        public void Initialize()
        {
            itemsByType.Clear();
            itemById.Clear();

            foreach (var itemData in items)
            {
                if (itemsByType.ContainsKey(itemData.Type))
                {
                    itemsByType[itemData.Type].Add(itemData);
                }
                else
                {
                    itemsByType[itemData.Type] = new List<ItemData>();
                    itemsByType[itemData.Type].Add(itemData);
                }

                if (!itemById.ContainsKey(itemData.Id))
                {
                    itemById[itemData.Id] = itemData;
                }
                else
                {
                    // A duplicate id stops the rebuild midway, leaving both indexes holding only
                    // the entries that came before it.
                    throw new Exception("2 items with the same Id detected in ItemDatabase initization");
                }
            }
        }

        public ItemData GetItemDataById(ItemId itemId)
        {
            if (itemById.ContainsKey(itemId))
            {
                return itemById[itemId];
            }

            return null;
        }

        public List<ItemData> GetItemDataByType(EItemType itemType)
        {
            if (itemsByType.ContainsKey(itemType)) {
                // Returns a copy, so callers can add or remove entries without altering the index.
                return new List<ItemData>(itemsByType[itemType]);
            }

            return new List<ItemData>();
        }
    }
}
