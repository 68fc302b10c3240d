/*
 * Keeps a list of item entries for one inventory. Each entry is backed by an instance of the
 * item's prefab, parented under a GameObject that the inventory creates. Stackable items share one
 * entry whose quantity grows, while each unit of a non-stackable item gets its own entry, so the
 * entry count is what the optional slot limit measures. AddItem adds entries and raises
 * OnItemAdded. RemoveItem and Clear dispose entries, while UseItem takes non-stackable entries out
 * without disposing them and keeps those not flagged discard-after-use in a separate used list.
 * Dispose clears the entries and then destroys the container.
 */
using Core.DataTypes;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Modules.Inventory
{
    [Serializable]
    class Inventory : IInventory
    {
        /// <summary>
        /// Starts with an empty handler so AddItem can raise the event without a null check even
        /// when nobody has subscribed.
        /// </summary>
        public event Action<ItemData, int> OnItemAdded = delegate { };
        private InventoryId id;
        private bool isPersistant;

        /// <summary>
        /// Creates a scene GameObject named inventoryName at once to hold item instances. The
        /// nbSlot default of -1 is treated by HasSpaceForItem as no slot limit.
        /// </summary>
        internal Inventory(string inventoryName, InventoryId inventoryId, bool isPersistant, int nbSlot = -1)
        {
            this.itemInventoryContainer = new GameObject(inventoryName);
            this.id = inventoryId;
            this.isPersistant = isPersistant;
            this.nbSlot = nbSlot;
        }

        public int nbSlot = -1;

        public InventoryId Id { get { return id; } }

        private List<InventoryItem> items = new List<InventoryItem>();
        private List<InventoryItem> usedItems = new List<InventoryItem>();
        private GameObject itemInventoryContainer = null;

        /// <summary>
        /// Does nothing when either the container or the new parent is null.
        /// </summary>
        public void SetItemInventoryContainerParent(GameObject parent)
        {
            if (itemInventoryContainer != null && parent != null)
            {
                itemInventoryContainer.transform.SetParent(parent.transform);
            }
        }

        /// <summary>
        /// Returns the first entry with a matching id, or null. Non-stackable items can have
        /// several entries with the same id, and only the first is returned.
        /// </summary>
        public InventoryItem GetItem(ItemId itemId)
        {
            return items.Find(x => x.ItemData.Id == itemId);
        }

        /// <summary>
        /// Returns a new list so callers can add or remove without changing the inventory, though
        /// the entries themselves are shared.
        /// </summary>
        public List<InventoryItem> GetItems()
        {
            return new List<InventoryItem>(items);

        }

        public bool HasSpaceForItem(ItemData itemData, int quantity = 1)
        {
            if (itemData == null)
            {
                return false;
            }
            // -1 means no slot limit, so any item fits.
            if (nbSlot == -1)
            {
                return true;
            }
            bool isStackable = itemData.IsStackable;
            bool hasItem = items.Find(x => x.ItemData.Id == itemData.Id) != null;
            // An existing stack absorbs more without using a new slot; a new stack needs one free
            // slot and each non-stackable unit needs its own.
            if (hasItem && isStackable)
            {
                return true;
            }
            int nb = items.Count;
            // Example with nbSlot 5 and 3 entries: a new stack needs 3 + 1 = 4, which is at most
            // 5, so it fits. Three non-stackable units need 3 + 3 = 6, so they do not. A quantity
            // below 1 is counted as one slot.
            return nb + (isStackable ? 1 : Math.Max(quantity, 1)) <= nbSlot;
        }

        public void AddItem(ItemData itemData, int quantity = 1)
        {
            if (itemData == null)
            {
                return;
            }
            bool isStackable = false;
            // Stackability is read from a Stackable component on the prefab instance, not from
            // ItemData. When no entry exists yet, a throwaway InventoryItem is built only to check
            // this and is disposed at once, so a new stack instantiates the prefab twice.
            InventoryItem inventoryItem = items.Find(x => x.ItemData.Id == itemData.Id);
            if (inventoryItem == null)
            {
                inventoryItem = new InventoryItem(itemData);
                isStackable = inventoryItem.IsStackable();
                inventoryItem.Dispose();
                inventoryItem = null;
            }
            else
            {
                isStackable = inventoryItem.IsStackable();
            }
            if (isStackable)
            {
                if (inventoryItem == null)
                {
                    inventoryItem = new InventoryItem(itemData);
                    inventoryItem.SetContainer(itemInventoryContainer);
                    items.Add(inventoryItem);
                }
                inventoryItem.AddQuantity(quantity);
            }
            else
            {
                // A quantity of zero or less adds no entries, yet the event below still fires with
                // that quantity.
                for (int i = quantity; i > 0; i--)
                {
                    inventoryItem = new InventoryItem(itemData);
                    inventoryItem.SetContainer(itemInventoryContainer);
                    items.Add(inventoryItem);
                }
            }
            OnItemAdded(itemData, quantity);
        }
        public void UseItem(ItemData itemData)
        {
            InventoryItem inventoryItem = items.Find(x => x.ItemData.Id == itemData.Id);
            if (inventoryItem != null)
            {
                if (inventoryItem.IsStackable())
                {
                    inventoryItem.RemoveQuantity(1);
                }
                else
                {
                    // Non-stackable entries leave items here without being disposed. Those not
                    // flagged discard-after-use are kept in usedItems.
                    if (!inventoryItem.IsDiscardAfterUse())
                    {
                        usedItems.Add(inventoryItem);
                    }
                    items.Remove(inventoryItem);
                }
            }
        }

        public void RemoveItem(ItemData itemData, int quantity)
        {
            if (itemData == null)
            {
                return;
            }
            InventoryItem inventoryItem = items.Find(x => x.ItemData.Id == itemData.Id);
            if (inventoryItem != null)
            {
                // A stack is disposed and dropped only once its count reaches zero or below. For a
                // non-stackable item, a single entry is removed whatever quantity is passed.
                if (inventoryItem.IsStackable())
                {
                    inventoryItem.RemoveQuantity(quantity);
                    if (inventoryItem.Quantity <= 0)
                    {
                        inventoryItem.Dispose();
                        items.Remove(inventoryItem);
                    }
                }
                else
                {
                    inventoryItem.Dispose();
                    items.Remove(inventoryItem);
                }
            }

        }

        /// <summary>
        /// Disposes every entry, which destroys its prefab instance, before emptying the list.
        /// usedItems is left as it is.
        /// </summary>
        public void Clear()
        {
            foreach (InventoryItem inventoryItem in items)
            {
                inventoryItem.Dispose();
            }
            items.Clear();
        }

        public void Dispose()
        {
            // Clear runs first so entries are disposed before their container is destroyed.
            Clear();
            GameObject.Destroy(itemInventoryContainer);
        }
        public bool IsPersistant { get { return isPersistant; } }

    }
}
