/*
 * Runtime inventory service: keeps every inventory by InventoryId, a hero-to-inventory map over
 * the same objects, and the unlocked item ids. Initialization loads the config asset, creates the
 * player and quest inventories and starts a coroutine that each frame raises OnInventoryChange
 * once per id queued by CallOnInventoryChange. A handler on that event writes hero, player and
 * unlocked-item data to the selected save slot. Loading a slot discards all inventories, rebuilds
 * and refills them, then opens bundle items. Moving equipment also updates the hero's stat
 * modifiers in the armory module.
 */
using Torrotor.Framework.AssetBundle;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Armory;
using Core;
using Modules.Inventory;
using Modules.Reward;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;

namespace Modules.Inventory
{
    public class InventoryModule : BaseModule, IInventoryModule
    {
        #region Public Event
        /// <summary>
        /// Both events start with an empty delegate, so they can be invoked without a null check
        /// even when nobody subscribed.
        /// </summary>
        public event Action<InventoryId> OnInventoryChange = delegate { };
        public event Action<InventoryId, ItemData, bool> OnItemRemoved = delegate { };
        #endregion

        private IHeroPackSystem heroPackSystem;
        /// <summary>
        /// Holds every inventory, hero ones included; heroesInventory values are the same Inventory
        /// objects, so clearing one is seen through both maps.
        /// </summary>
        private Dictionary<InventoryId, Inventory> inventories = new Dictionary<InventoryId, Inventory>();
        private Dictionary<EHero, Inventory> heroesInventory = new Dictionary<EHero, Inventory>();
        private List<ItemId> unlockedItems = new List<ItemId>();

        private ISaveModule saveModule;
        private InventoryModuleConfig moduleConfig;
        private ItemDatabase itemDatabase;
        private GameObject inventoryContainer;
        /// <summary>
        /// Suffix for generated ids: Inventory_0, Inventory_1 and so on; it is never reset, so ids
        /// keep growing across slot loads.
        /// </summary>
        private int inventoryIdIterator;

        /// <summary>
        /// Ids waiting for OnInventoryChange; filled by CallOnInventoryChange without duplicates
        /// and emptied by Update_Internal once a frame.
        /// </summary>
        private List<InventoryId> callToInventoryUpdateEvent = new List<InventoryId>();


        public InventoryModule(AssetPath moduleConfigPath) : base(moduleConfigPath) { }

        #region Property
        public IHeroPackSystem PackSystem { get { return heroPackSystem; } }
        #endregion

        #region Public Methods

        public void RegisterAddItemListener(InventoryId inventoryId, Action<ItemData, int> callback)
        {
            // The dictionary indexer throws KeyNotFoundException for an id that was never created.
            var inventory = inventories[inventoryId];
            inventory.OnItemAdded += callback;
        }

        public void UnregisterAddItemListener(InventoryId inventoryId, Action<ItemData, int> callback)
        {
            var inventory = inventories[inventoryId];
            inventory.OnItemAdded -= callback;
        }

        public void AddItemToInventory(ItemId itemId, InventoryId inventoryId, int quantity = 1)
        {
            var item = GetItemData(itemId);

            if (item == null)
                return;

            // The requested inventory is looked up first, so an unknown id throws even when the
            // item's target type then redirects to the quest or player inventory.
            var inventory = inventories[inventoryId];
            // Items whose target type is QUEST or PLAYER land in that inventory whatever
            // inventoryId was passed; other types stay in the requested one.
            switch (item.InventoryTargetType)
            {
                case EInventoryType.QUEST:
                    inventory = inventories[GetQuestInventoryId()];
                    break;
                case EInventoryType.PLAYER:
                    inventory = inventories[GetPlayerInventoryId()];
                    break;
            }

            if (inventory == null)
                return;

            inventory.AddItem(item, quantity);
            Debug.Log("Add item " + itemId);

            //if its an equipement, then apply stat modifier
            if (item is EquipmentData)
            {
                // The hero comes from the requested inventoryId, not the redirected one; for a
                // non-hero inventory this yields EHero.None.
                EHero hero = GetHeroByInventoryId(inventoryId);
                var armoryModule = GameEngine.Module<IArmoryModule>();
                armoryModule.AddStatModifier(hero, itemId);
            }

            // Queues the inventory that actually received the item; the event and the save follow
            // on the next coroutine step.
            CallOnInventoryChange(inventory.Id);
        }

        public void RemoveItemFromInventory(ItemId itemId, InventoryId inventoryId, int quantity = 1, bool displayFloatingText = false)
        {
            var inventory = inventories[inventoryId];

            if (inventory == null)
                return;

            var item = GetItemData(itemId);
            inventory.RemoveItem(item, quantity);

            //if its an equipement, then remove stat modifier
            if (item is EquipmentData)
            {
                EHero hero = GetHeroByInventoryId(inventoryId);
                var armoryModule = GameEngine.Module<IArmoryModule>();
                armoryModule.RemoveStatModifier(hero, itemId);
            }

            CallOnInventoryChange(inventory.Id);

            // A remaining count of zero means this call emptied the stack or it was already
            // absent; OnItemRemoved then fires immediately, while OnInventoryChange for the same
            // change waits for the next frame.
            if (GetQuantity(itemId, inventoryId) == 0)
            {
                OnItemRemoved(inventoryId, item, displayFloatingText);
            }
        }

        public ItemData GetItemData(ItemId itemId)
        {
            return itemDatabase.GetItemDataById(itemId);
        }

        /// <summary>
        /// Adds straight to the configured quest inventory, ignoring the item's target type and
        /// queuing no change event, so nothing is saved by this call.
        /// </summary>
        public void AddItemToQuestInventory(ItemId id, int quantity = 1)
        {
            var inventory = inventories[moduleConfig.QuestInventoryId];

            if (inventory == null)
                return;

            ItemData item = itemDatabase.GetItemDataById(id);
            if (item != null)
                inventory.AddItem(item, quantity);
        }

        public void CreateInventory(InventoryId inventoryId, bool isPersistant)
        {
            // An existing id is left untouched; inventories made here use -1 for the slot count,
            // as the player and quest ones do.
            if (inventories.ContainsKey(inventoryId))
                return;

            Inventory inventory = new Inventory(inventoryId.ToString(), inventoryId, isPersistant, -1);
            inventory.SetItemInventoryContainerParent(inventoryContainer);
            inventories.Add(inventoryId, inventory);
        }

        public InventoryId CreateInventory(bool isPersistant, int nbSlot = -1)
        {
            // Each call takes the current counter value and advances it, e.g. counter 7 yields
            // Inventory_7 and leaves 8 for the next call.
            var inventoryId = new InventoryId("Inventory_" + inventoryIdIterator);
            inventoryIdIterator++;

            Inventory inventory = new Inventory(inventoryId.ToString(), inventoryId, isPersistant, nbSlot);
            inventory.SetItemInventoryContainerParent(inventoryContainer);
            inventories.Add(inventoryId, inventory);

            return inventoryId;
        }

        public void DisposeNonPersistentInventories()
        {
            // Keys are collected first and removed afterwards, because removing from a Dictionary
            // while enumerating it throws.
            var toBeRemovedFromInventory = new List<InventoryId>();
            foreach (KeyValuePair<InventoryId, Inventory> pair in inventories)
            {
                // The quest inventory is created non-persistent, so it is cleared and unregistered
                // here too; hero and player inventories are persistent and stay.
                if (!pair.Value.IsPersistant)
                {
                    pair.Value.Clear();
                    toBeRemovedFromInventory.Add(pair.Key);
                }
            }

            foreach (InventoryId toBeRemovedId in toBeRemovedFromInventory)
            {
                inventories.Remove(toBeRemovedId);
            }
        }

        public void RemoveAllItemFromInventory(InventoryId inventoryId)
        {
            // Clears contents only: the inventory stays registered and no change event is queued.
            var inventory = inventories[inventoryId];
            if (inventory == null)
                return;
            inventory.Clear();
        }

        public void ClearPersistentInventories()
        {
            // Empties every persistent inventory, such as the player and hero ones, but keeps them
            // registered; no change event or save follows.
            foreach (KeyValuePair<InventoryId, Inventory> pair in inventories)
            {
                if (pair.Value.IsPersistant)
                {
                    pair.Value.Clear();
                }
            }
        }

        public List<ItemId> GetStealableItemsFromInventory(InventoryId from)
        {
            var itemsToSteal = new List<ItemId>();
            // A null or unknown id gives an empty list rather than throwing.
            if (from != null && inventories.ContainsKey(from))
            {
                var inventory = inventories[from];
                var allItems = inventory.GetItems();
                foreach (var item in allItems)
                {
                    // Currency and quest items are never stealable, nor anything ranked above Rare
                    // in ERarity's declared order.
                    if (item.ItemData.Type != EItemType.Currency && item.ItemData.Type != EItemType.Quest && item.ItemData.Rarity <= ERarity.Rare)
                        itemsToSteal.Add(item.ItemData.Id);
                }
            }
            return itemsToSteal;
        }

        public List<EHero> GetValidTransferDestination(EHero from, ItemId itemId, int quantity = 1)
        {
            var validDestinationToCarry = new List<EHero>();
            var itemToTransfer = GetItemData(itemId);
            foreach (var pair in heroesInventory)
            {
                // The None entry and the source hero are never offered as destinations.
                if (pair.Key == EHero.None || pair.Key == from)
                    continue;

                if (pair.Value.HasSpaceForItem(itemToTransfer, quantity))
                    validDestinationToCarry.Add(pair.Key);
            }
            return validDestinationToCarry;
        }

        public void TradeItemInventory(ItemId itemId, InventoryId from, InventoryId to, int quantity = 1)
        {
            var fromInventory = inventories[from];
            var toInventory = inventories[to];
            
            var fromItem = fromInventory.GetItem(itemId);
            if(fromItem != null)
            {
                // Quantity is capped at the source stack, e.g. asking for 100 when 30 are held
                // moves 30.
                if (quantity > fromItem.Quantity)
                    quantity = fromItem.Quantity;
                // Adds to the target before removing from the source, using the item data taken
                // from the source stack.
                toInventory.AddItem(fromItem.ItemData, quantity);
                fromInventory.RemoveItem(fromItem.ItemData, quantity);

                //if its an equipement, then move the stat modifier to the receiving hero
                if (GetItemData(itemId) is EquipmentData)
                {
                    var armoryModule = GameEngine.Module<IArmoryModule>();
                    // Moves the stat modifier from the source hero to the destination hero; either
                    // may be EHero.None when the inventory is not a hero's.
                    armoryModule.RemoveStatModifier(GetHeroByInventoryId(from), itemId);
                    armoryModule.AddStatModifier(GetHeroByInventoryId(to), itemId);
                }

                // Both sides are queued, so two different ids raise two events and two save
                // attempts on the next frame.
                CallOnInventoryChange(fromInventory.Id);
                CallOnInventoryChange(toInventory.Id);
            }
        }
        #endregion

        #region Initialization

        protected override IEnumerator Initialize_Internal()
        {
            // The config must load first: every later step reads moduleConfig, including the
            // player and quest inventory ids.
            var configRequest = AssetBundleModule.GetAsset<InventoryModuleConfig>(moduleConfigPath);
            yield return configRequest;
            moduleConfig = configRequest.Asset;
            itemDatabase = configRequest.Asset.ItemDatabase;

            itemDatabase.Initialize();

            // Parent object handed to every inventory; DontDestroyOnLoad keeps it alive across
            // scene loads.
            inventoryContainer = new GameObject("InventoryContainer");
            GameObject.DontDestroyOnLoad(inventoryContainer);
            // Hero inventories are not created here; they only appear when a save slot is loaded,
            // so indexed hero lookups such as GetHeroInventoryId throw before that.
            CreatePlayerAndQuestInventory();

            saveModule = GameEngine.Module<ISaveModule>();
            saveModule.OnSlotLoadedEvent += OnSlotSaveLoaded;

            heroPackSystem = new HeroPackSystem(moduleConfig.HeroPackSystemConfig, this);

            // Every flushed change triggers a full save of heroes, player and unlocked items.
            OnInventoryChange += SaveOnInventoryChange;

            // Starts the endless flush loop below.
            CoroutineRunner.Invoke(Update_Internal());
        }

        IEnumerator Update_Internal()
        {
            while (true)
            {
                // Runs once per frame; ids queued during a frame are announced together, e.g.
                // three adds to the player inventory in one frame raise one event and one save.
                if (this.callToInventoryUpdateEvent.Count > 0)
                {
                    foreach(var id in this.callToInventoryUpdateEvent)
                    {
                        this.OnInventoryChange(id);
                    }
                    this.callToInventoryUpdateEvent.Clear();
                }

                yield return null;
            }
        }

        /// <summary>
        /// The id is ignored; any change saves every saved section.
        /// </summary>
        private void SaveOnInventoryChange(InventoryId obj)
        {
            SaveInventory();
        }

        private void CreatePlayerAndQuestInventory()
        {
            // The player inventory is persistent and the quest inventory is not, both with slot
            // count -1; entries already present are kept.
            if (!inventories.ContainsKey(GetPlayerInventoryId()))
            {
                Inventory playerIventory = new Inventory(moduleConfig.PlayerInventoryId.ToString(), moduleConfig.PlayerInventoryId, true, -1);
                playerIventory.SetItemInventoryContainerParent(inventoryContainer);
                inventories.Add(moduleConfig.PlayerInventoryId, playerIventory);
            }

            if (!inventories.ContainsKey(GetQuestInventoryId()))
            {
                Inventory questInventory = new Inventory(moduleConfig.QuestInventoryId.ToString(), moduleConfig.QuestInventoryId, false, -1);
                questInventory.SetItemInventoryContainerParent(inventoryContainer);
                inventories.Add(moduleConfig.QuestInventoryId, questInventory);
            }
        }

        void CreateHeroesInventory()
        {
            // One persistent five-slot inventory per EHero value, EHero.None included, each under
            // a generated id.
            foreach(EHero hero in Enum.GetValues(typeof(EHero)))
            {
                var id = this.CreateInventory(true, 5);
                heroesInventory[hero] = inventories[id];
            }            
        }

        private void OnSlotSaveLoaded(ESlots slot, SlotSave slotSave)
        {
            // Order matters: everything is discarded, rebuilt empty, then refilled, so data from
            // the previous slot never remains.
            DestroyAllInventories();
            CreatePlayerAndQuestInventory();
            CreateHeroesInventory();

            var inventorySave = slotSave.InventorySave;

            var heroesInventorySave = inventorySave.HeroesInventory;
            foreach(var heroInventorySave in heroesInventorySave)
            {
                EHero hero = heroInventorySave.Hero;
                // Saved entries for EHero.None are skipped, and hero items missing from the
                // database are dropped.
                if (hero == EHero.None)
                    continue;

                var inventory = heroesInventory[hero];

                foreach(var itemSave in heroInventorySave.Items)
                {
                    var item = GetItemData(itemSave.ItemId);
                    if(item != null)
                    {
                        // Items go straight into the Inventory, so none of AddItemToInventory's
                        // stat-modifier calls to the armory module run here.
                        inventory.AddItem(item, itemSave.Quantity);
                    }
                }
            }

            var playerInventory = inventorySave.PlayerInventory;
            foreach(var itemSave in playerInventory)
            {
                // Saved stacks are added directly, so no change event or save runs while loading.
                inventories[GetPlayerInventoryId()].AddItem(GetItemData(itemSave.ItemId), itemSave.Quantity);
            }

            // The save property returns a copy, so later unlocks do not alter the loaded save
            // until SaveInventory writes them.
            unlockedItems = inventorySave.UnlockedItems;
            // Runs last, after every inventory is filled, so bundles in any inventory are found.
            InvalidateItemBundles();
        }

        void InvalidateItemBundles()
        {
            foreach (KeyValuePair<InventoryId, Inventory> pair in inventories)
            {
                var inventory = pair.Value;
                var allItems = inventory.GetItems();

                foreach (var item in allItems)
                {
                    // Each bundle found adds its contents to the player inventory through
                    // AddItemToInventory, then one unit of the bundle is removed; both paths queue
                    // change events, so the next frame saves the result.
                    if (item.ItemData.IsBundle)
                    {
                        OpenBundle(item.ItemData);
                        RemoveItemFromInventory(item.ItemData.Id, pair.Key);
                    }
                }
            }
        }

        private void DestroyAllInventories()
        {
            foreach(KeyValuePair<InventoryId, Inventory> pair in inventories)
            {
                // Contents are cleared before both maps are emptied; unlockedItems is left for the
                // load to replace.
                pair.Value.Clear();
            }
            inventories.Clear();
            heroesInventory.Clear();
        }
        #endregion

        #region Base Inventory
        public void AddItemToPlayerInventory(ItemId itemId, int quantity = 1)
        {
            var playerInventory = inventories[moduleConfig.PlayerInventoryId];

            if (playerInventory == null)
                return;

            ItemData item = GetItemData(itemId);
            playerInventory.AddItem(item, quantity);
            // Raises OnInventoryChange at once instead of queuing, so the save runs synchronously;
            // this path also skips target-type redirection and stat modifiers.
            OnInventoryChange(playerInventory.Id);
        }

        public int GetQuantity(ItemId itemId, InventoryId inventoryId)
        {
            // Returns 0 for an unknown inventory or an item not held.
            if (inventories.ContainsKey(inventoryId))
            {
                Inventory inventory = inventories[inventoryId];
                InventoryItem item = inventory.GetItem(itemId);
                if (item != null)
                    return item.Quantity;
            }

            return 0;
        }

        public List<ItemId> GetCraftItemId(ECraftingItemType type, ERarity rarity)
        {
            // Matches crafting items by both crafting type and rarity, returning their ids in
            // database order.
            return moduleConfig.ItemDatabase.Items.Where(x => (x is CraftingItemData) && ((x as CraftingItemData)).CraftingItemType == type && x.Rarity == rarity).Select(y => y.Id).ToList();
        }

        public List<ItemId> GetAllCraftItemId()
        {
            List<ItemId> itemIdsToReturn = new List<ItemId>();
            var craftingItemTypeValues = Enum.GetValues(typeof(ECraftingItemType));
            var rarityValues = Enum.GetValues(typeof(ERarity));
            // Concatenates the results of every type and rarity pair, grouped by type then rarity;
            // crafting items whose type or rarity is not a declared enum value are not returned.
            foreach (ECraftingItemType craftType in craftingItemTypeValues)
            {
                foreach (ERarity rarity in rarityValues)
                {
                    itemIdsToReturn.AddRange(GetCraftItemId(craftType, rarity));
                }
            }

            return itemIdsToReturn;
        }

        public InventoryId GetPlayerInventoryId()
        {
            return moduleConfig.PlayerInventoryId;
        }

        public InventoryId GetQuestInventoryId()
        {
            return moduleConfig.QuestInventoryId;
        }

        public void AddUnlockItem(ItemId itemId)
        {
            // Duplicates are ignored; nothing is queued, so the unlock is only written at the next
            // save.
            if (!unlockedItems.Contains(itemId))
            {
                unlockedItems.Add(itemId);
            }
        }

        public bool IsUnlocked(ItemId itemId)
        {
            return unlockedItems.Contains(itemId);
        }

        #endregion

        #region Save and Load Inventories

        public void SaveInventory()
        {
            // With no selected slot nothing is written.
            var slotSave = saveModule.GetSelectedSlotSave();

            if (slotSave == null)
                return;

            var inventorySave = slotSave.InventorySave;
            // Only hero inventories, the player inventory and unlocked items are written; quest
            // and other inventories are not saved.
            SaveHeroesInventory(inventorySave);
            SavePlayerInventory(inventorySave);
            SaveUnlockedItems(inventorySave);

            // The slot save is persisted only after all three sections are updated.
            saveModule.SaveSelectedSlotSave();
        }

        private void SaveUnlockedItems(InventorySave inventorySave)
        {
            inventorySave.SaveUnlockedItems(unlockedItems);
        }

        private void SaveHeroesInventory(InventorySave inventorySave)
        {
            // Cleared first so heroes no longer in the map leave no stale entry; the EHero.None
            // inventory is written too and skipped again on load.
            inventorySave.ClearHeroesInventory();
            foreach(var pair in heroesInventory)
            {
                inventorySave.SaveHeroInventory(pair.Key, pair.Value.GetItems());
            }            
        }

        private void SavePlayerInventory(InventorySave inventorySave)
        {
            var playerInventory = inventories[GetPlayerInventoryId()];
            inventorySave.SavePlayerInventory(playerInventory.GetItems());
        }
        #endregion

        #region Validation methods
        public bool HasSpaceForItem(ItemLoot item, InventoryId inventoryId)
        {
            return HasSpaceForItem(item.ItemId, item.Quantity, inventoryId);
        }

        private bool HasSpaceForItem(ItemId itemId, int quantity, InventoryId inventoryId)
        {
            // An unknown inventory has no space.
            if(inventories.ContainsKey(inventoryId))
            {
                var item = GetItemData(itemId);
                return inventories[inventoryId].HasSpaceForItem(item, quantity);
            }
            return false;
        }

        public bool IsTradePossible(ItemId fromItem, ItemId toItem, int fromQty, InventoryId fromInventory, InventoryId toInventory)
        {
            bool isStackable = GetItemData(toItem).IsStackable;
            // True when merging the same stackable item, or when a swap fits both ways: the
            // destination takes fromQty of fromItem and the source takes one toItem.
            return (fromItem == toItem && isStackable) || (HasSpaceForItem(fromItem, fromQty, toInventory) && HasSpaceForItem(toItem, 1, fromInventory));
        }

        public InventoryId GetHeroInventoryId(EHero hero)
        {
            // Throws for a hero with no inventory, e.g. before any slot is loaded; null is only
            // returned if a null was stored.
            var inventory = heroesInventory[hero];
            if (inventory != null)
                return inventory.Id;
            return null;
        }

        public EHero GetHeroByInventoryId(InventoryId inventoryId)
        {
            // Linear search over hero inventories; any other inventory maps to EHero.None.
            foreach (var pair in heroesInventory)
            {
                if (pair.Value.Id == inventoryId)
                    return pair.Key;
            }
            return EHero.None;
        }

        public void RemoveInventory(InventoryId inventoryId)
        {
            if(inventories.ContainsKey(inventoryId))
            {
                Inventory inv = inventories[inventoryId];
                if (inv != null)
                {
                    // Hero, player and quest inventories are never disposed here; other registered
                    // ones are disposed and unregistered.
                    if (heroesInventory.ContainsValue(inv) || inventoryId == this.GetPlayerInventoryId() || inventoryId == this.GetQuestInventoryId())
                        return;

                    inv.Dispose();
                    inventories.Remove(inventoryId);
                }
            }
        }

        public List<InventoryItem> GetItemsInInventory(InventoryId inventoryId)
        {
            if(inventories.ContainsKey(inventoryId))
            {
                return inventories[inventoryId].GetItems();
            }
            // Unknown ids give an empty list.
            return new List<InventoryItem>();
        }

        public void OpenBundle(ItemData item)
        {
            // The bundle's contents come from an ItemBundle component on the item prefab and go to
            // the player inventory, subject to AddItemToInventory's target-type redirect.
            var bundle = item.ItemPrefab.GetComponent<ItemBundle>();
            AddItemToInventory(bundle.ItemId, GetPlayerInventoryId(), bundle.Quantity);
        }

        public List<ItemId> GetEquipped(EHero hero)
        {
            var id = GetHeroInventoryId(hero);
            var inv = inventories[id];
            var list = inv.GetItems();

            List<ItemId> equipedItemIdList = new List<ItemId>();

            foreach(var item in list)
            {
                // Any equipment held in the hero's inventory counts as equipped.
                if (item.ItemData is EquipmentData)
                    equipedItemIdList.Add(item.ItemData.Id);
            }

            return equipedItemIdList;
        }

        public List<ItemId> GetAllUniqueInInventory()
        {
            var itemsId = new List<ItemId>();
            // Only hero inventories are searched, so unique items in the player or quest inventory
            // are not listed.
            foreach (var pair in heroesInventory)
            {
                var invs = pair.Value.GetItems();
                foreach(var item in invs)
                {
                    if (item.ItemData.IsUnique)
                        itemsId.Add(item.ItemData.Id);
                }
            }
            return itemsId;
        }

        public ReadOnlyCollection<AttackSpellId> GetItemSpellsForHero(EHero hero)
        {
            List<AttackSpellId> spellList = new List<AttackSpellId>();
            var inv = heroesInventory[hero];
            var invs = inv.GetItems();
            foreach(var i in invs)
            {
                // Only items with a valid attack spell contribute; the result is wrapped
                // read-only.
                if (i.ItemData.AttackSpellId.IsValid)
                    spellList.Add(i.ItemData.AttackSpellId);
            }
            return new ReadOnlyCollection<AttackSpellId>(spellList);
        }

        public void CallOnInventoryChange(InventoryId inventoryId)
        {
            // Deduplicates within a frame, e.g. two adds to the same inventory before the flush
            // give one entry.
            if (!callToInventoryUpdateEvent.Contains(inventoryId))
            {
                callToInventoryUpdateEvent.Add(inventoryId);                
            }
        }

        public void SetDefaultInventories()
        {
            foreach(EHero hero in Enum.GetValues(typeof(EHero)))
            {
                // Every EHero value, None included, is emptied and given the same configured
                // default items, added directly without stat modifiers.
                heroesInventory[hero].Clear();
                foreach(var entry in moduleConfig.DefaultInventory)
                {
                    heroesInventory[hero].AddItem(GetItemData(entry.ItemId), entry.Quantity);
                }
            }
            // Saves explicitly because direct Inventory calls queue no change events.
            SaveInventory();
        }

        #endregion
    }
}
