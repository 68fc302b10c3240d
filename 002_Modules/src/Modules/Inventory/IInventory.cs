/*
 * Internal contract for a single inventory of items: parenting its container under a GameObject,
 * reading items by id or as a list, adding, using, removing, clearing and disposal.
 */
using UnityEngine;
using System.Collections.Generic;
using Core.DataTypes;

namespace Modules.Inventory
{
	interface IInventory
	{
		void SetItemInventoryContainerParent(GameObject parent);
		InventoryItem GetItem(ItemId itemId);
		List<InventoryItem> GetItems();
		/// <summary>
		/// quantity defaults to 1 here, whereas RemoveItem needs an explicit quantity.
		/// </summary>
		void AddItem(ItemData itemData, int quantity = 1);
		void UseItem(ItemData itemData);
		void RemoveItem(ItemData itemData, int quantity);
		void Clear();
		void Dispose();
	}
}
