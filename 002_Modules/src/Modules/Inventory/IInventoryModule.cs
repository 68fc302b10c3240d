/*
 * Contract for the module that owns every inventory, each keyed by InventoryId. Persistent and
 * non-persistent inventories are created, cleared, disposed or removed, and items move in, out and
 * between them by ItemId. Observers learn of changes through two events and per-inventory add
 * listeners. It also answers item data, quantities, stealable, equipped, unique and craft item
 * queries, space and trade checks, per-hero inventory ids and spells from items, and it saves
 * inventories. It extends IBaseModule and IDisposable.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Core.DataTypes;
using Core.Enum;

namespace Modules.Inventory
{
	public interface IInventoryModule : IBaseModule, IDisposable
	{
		IHeroPackSystem PackSystem { get; }
		event Action<InventoryId> OnInventoryChange;
		/// <summary>
		/// The handlers get the inventory id, the item data and a bool flag.
		/// </summary>
		event Action<InventoryId, ItemData, bool> OnItemRemoved;

		/// <summary>
		/// Player and quest inventories have their own add calls and id getters; this general call
		/// needs an explicit InventoryId.
		/// </summary>
		void AddItemToInventory(ItemId itemId, InventoryId inventoryId, int quantity = 1);

		void AddItemToPlayerInventory(ItemId itemId, int quantity = 1);

		void AddItemToQuestInventory(ItemId id, int quantity = 1);

		void ClearPersistentInventories();

		/// <summary>
		/// Of the two overloads, this one takes an id from the caller; the other returns an id and
		/// takes nbSlot, which defaults to -1.
		/// </summary>
		void CreateInventory(InventoryId inventoryId, bool isPersistant);

		InventoryId CreateInventory(bool isPersistant, int nbSlot = -1);

		void DisposeNonPersistentInventories();

		ItemData GetItemData(ItemId itemId);

		InventoryId GetPlayerInventoryId();

		InventoryId GetQuestInventoryId();

		List<ItemId> GetStealableItemsFromInventory(InventoryId from);

		/// <summary>
		/// quantity defaults to 1 and displayFloatingText to false, so a bare call passes a single
		/// item with the flag off.
		/// </summary>
		void RemoveItemFromInventory(
			ItemId itemId, InventoryId inventoryId, int quantity = 1, bool displayFloatingText = false);

		void RemoveAllItemFromInventory(InventoryId inventoryId);

		List<EHero> GetValidTransferDestination(EHero from, ItemId itemId, int quantity = 1);

		void TradeItemInventory(ItemId itemId, InventoryId from, InventoryId to, int quantity = 1);

		int GetQuantity(ItemId itemId, InventoryId inventoryId);

		/// <summary>
		/// Listeners are kept per inventory and get the item data and an int quantity.
		/// </summary>
		void RegisterAddItemListener(InventoryId inventoryId, Action<ItemData, int> callback);
		void UnregisterAddItemListener(InventoryId inventoryId, Action<ItemData, int> callback);


		List<ItemId> GetCraftItemId(ECraftingItemType type, ERarity rarity);

		List<ItemId> GetAllCraftItemId();

		void SaveInventory();

		bool HasSpaceForItem(Reward.ItemLoot item, InventoryId inventoryId);

		bool IsTradePossible(
			ItemId fromItem, ItemId toItem, int fromQty, InventoryId fromInventory, InventoryId toInventory);

		InventoryId GetHeroInventoryId(EHero hero);

		void RemoveInventory(InventoryId inventoryId);

		List<InventoryItem> GetItemsInInventory(InventoryId inventoryId);

		void OpenBundle(ItemData item);

		List<ItemId> GetEquipped(EHero hero);

		List<ItemId> GetAllUniqueInInventory();

		ReadOnlyCollection<AttackSpellId> GetItemSpellsForHero(EHero hero);

		/// <summary>
		/// Lets outside code raise OnInventoryChange for an inventory, since C# allows only the
		/// declaring type to invoke an event.
		/// </summary>
		void CallOnInventoryChange(InventoryId inventoryId);
		void SetDefaultInventories();
	}
}
