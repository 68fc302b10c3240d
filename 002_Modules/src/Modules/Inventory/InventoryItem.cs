/*
 * Wraps an ItemData together with a live instance of its prefab, and reads the item's abilities
 * from the BaseItemBehaviour components on that instance. Whether an item stacks, is consumable or
 * is discarded after use depends only on whether a Stackable, Consumable or DiscardAfterUse
 * component is present. Quantity changes are forwarded to the Stackable component. After Dispose
 * the instance is destroyed and ItemData returns null.
 */
using Core;
using Core.DataTypes;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Modules.Inventory
{
    [Serializable]
    public class InventoryItem
    {
        private ItemData itemData;
        private GameObject itemGoInstance;
        private List<BaseItemBehaviour> itemComponents = new List<BaseItemBehaviour>();

        /// <summary>
        /// itemData must not be null, since its prefab is read at once. With needLogic false or no
        /// prefab, no instance is created and the component list stays empty. Such an item then
        /// reports as non-stackable with quantity 1.
        /// </summary>
        public InventoryItem(ItemData itemData, bool needLogic = true)
        {
            this.itemData = itemData;
            if (itemData.ItemPrefab != null && needLogic)
            {
                itemGoInstance = GameObject.Instantiate(itemData.ItemPrefab);
                BaseItemBehaviour[] components = itemGoInstance.GetComponents<BaseItemBehaviour>();
                if (components.Length > 0)
                {
                    itemComponents.AddRange(components);
                }
            }
        }

        /// <summary>
        /// Does nothing for items without a Stackable component.
        /// </summary>
        public void AddQuantity(int quantity)
        {
            Stackable stackable = (Stackable)itemComponents.Find(x => x is Stackable);
            if (stackable != null)
            {
                stackable.AddQuantity(quantity);
            }
        }

        public void RemoveQuantity(int quantity)
        {
            Stackable stackable = (Stackable)itemComponents.Find(x => x is Stackable);
            if (stackable != null)
            {
                stackable.RemoveQuantity(quantity);
            }
        }

        /// <summary>
        /// An item without a Stackable component counts as a single unit.
        /// </summary>
        public int Quantity
        {
            get
            {
                Stackable stackable = (Stackable)itemComponents.Find(x => x is Stackable);
                if (stackable != null)
                {
                    return stackable.Quantity;
                }
                return 1;
            }
        }

        public ItemData ItemData
        {
            get
            {
                return itemData;
            }
        }

        public bool IsStackable()
        {
            return itemComponents.Find(x => x is Stackable) != null;
        }

        public bool IsConsumable()
        {
            return itemComponents.Find(x => x is Consumable) != null;
        }

        public bool IsDiscardAfterUse()
        {
            return itemComponents.Find(x => x is DiscardAfterUse) != null;
        }

        public void Dispose()
        {
            itemComponents.Clear();
            if (itemGoInstance != null)
            {
                GameObject.Destroy(itemGoInstance);
            }
            itemData = null;
        }

        /// <summary>
        /// Parents the prefab instance under the container, and does nothing when either is
        /// missing.
        /// </summary>
        public void SetContainer(GameObject container)
        {
            if (container != null && itemGoInstance != null)
            {
                itemGoInstance.transform.SetParent(container.transform);
            }
        }
    }
}
