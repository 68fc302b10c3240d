/*
 * Draws chests and loot from a RewardModuleConfig asset that is loaded during initialization. The
 * weighted draw works on GenericId, so every ERarity is paired with an id built from its name, and
 * drawn ids are mapped back through that pairing. A chest draw picks a rarity from a probability
 * table, and chest loot draws a single item from that rarity's table. Scrap and chest-reward loot
 * instead draw several crafting materials by rarity. Chests can also be held as inventory items
 * through the config's chest item links, and AddItem routes loot to the matching inventory. Every
 * method that reads config needs initialization to have finished.
 */
using System.Collections;
using System.Collections.Generic;
using Torrotor.Framework.AssetBundle;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Inventory;
using Modules.Quest;
using UnityEngine;
using Util.Weight;

namespace Modules.Reward
{
    public class RewardModule : BaseModule, IRewardModule
    {
        /// <summary>
        /// Pairs an ERarity with a GenericId, so rarities can go through the GenericId-keyed weight
        /// system and be recovered after a draw.
        /// </summary>
        private class RarityIdLink
        {
            private GenericId id;
            private ERarity rarity;

            public RarityIdLink(GenericId id, ERarity rarity)
            {
                this.id = id;
                this.rarity = rarity;
            }

            public GenericId Id { get { return id; } }
            public ERarity Rarity { get { return rarity; } }
        }

        public class LootData
        {
            private ItemId itemId;
            private int quantity;

            public LootData(ItemId itemId, int quantity)
            {
                this.itemId = itemId;
                this.quantity = quantity;
            }
        }

        /// <summary>
        /// Kept as a field so initialization can yield on the asset request.
        /// </summary>
        private IAssetRequest<RewardModuleConfig> configRequest;
        /// <summary>
        /// Null until Initialize_Internal has completed.
        /// </summary>
        private RewardModuleConfig config;

        /// <summary>
        /// Holds one entry per ERarity value and is rebuilt at each initialization.
        /// </summary>
        private List<RarityIdLink> rarityIdLink = new List<RarityIdLink>();

        public RewardModule(AssetPath moduleConfigPath) : base(moduleConfigPath)
        {
        }

        protected override IEnumerator Initialize_Internal()
        {
            // Clearing first keeps a second initialization from adding duplicate links.
            rarityIdLink.Clear();
            foreach (ERarity rarity in System.Enum.GetValues(typeof(ERarity)))
            {
                // The id is the enum name; for example ERarity.Rare becomes a GenericId built from
                // "Rare".
                rarityIdLink.Add(new RarityIdLink(new GenericId(rarity.ToString()), rarity));
            }

            configRequest = AssetBundleModule.GetAsset<RewardModuleConfig>(moduleConfigPath);

            // Initialization stays suspended here until the config asset has loaded.
            yield return configRequest;

            config = configRequest.Asset;
        }

        /// <summary>
        /// Logs a dungeon chest drawn from all rarities and a normal chest limited to Rare and
        /// Legendary, along with each chest's loot; getting that loot opens each chest.
        /// </summary>
        private void CheatGetChest()
        {
            Chest chest = GetRandomChest(true);
            if (chest != null)
            {
                Debug.Log("Chest rarity : " + chest.Rarity);
                LootInfo chestLootInfo = GetLootFromChest(chest);
                foreach (ItemLoot itemLoot in chestLootInfo.Items)
                {
                    Debug.Log("Item looted : " + itemLoot.ToString());
                }
            }
            else
            {
                Debug.Log("No chest...");
            }

            Chest chest2;
            List<ERarity> req = new List<ERarity>();
            req.Add(ERarity.Rare);
            req.Add(ERarity.Legendary);
            chest2 = GetRandomChest(req);
            if (chest2 != null)
            {
                Debug.Log("Chest2 rarity : " + chest2.Rarity);
                LootInfo chestLootInfo2 = GetLootFromChest(chest2);
                foreach (ItemLoot itemLoot in chestLootInfo2.Items)
                {
                    Debug.Log("Item looted : " + itemLoot.ToString());
                }
            }
            else
            {
                Debug.Log("No chest...");
            }
        }

        public Chest CreateChest(ERarity rarity, bool isDungeonChest = false)
        {
            return new Chest(rarity, isDungeonChest);
        }

        /// <summary>
        /// Builds one weight per table row from the row's rarity and probability, skipping rows
        /// whose rarity has no link, then draws a single rarity; returns null when no row yields a
        /// weight.
        /// </summary>
        public Chest GetRandomChest(bool isDungeonChest = false)
        {
            IWeightSystem<GenericId> weightSystem = new WeightSystem<GenericId>();
            List<WeightSystem<GenericId>.WeightData> weights = new List<WeightSystem<GenericId>.WeightData>();

            // The dungeon flag chooses between the config's two probability tables.
            foreach (ChestProbability chestProb in config.GetChestProbabilityTable(isDungeonChest).ChestProbabilities)
            {
                RarityIdLink rarityIdLink = GetRarityIdLink(chestProb.ChestRarity);
                if (rarityIdLink != null)
                {
                    weights.Add(new WeightSystem<GenericId>.WeightData(rarityIdLink.Id, chestProb.Probability));
                }
            }

            // Returning early here keeps Init and DrawElement from running on an empty set.
            if (weights.Count == 0)
            {
                return null;
            }

            weightSystem.Init(weights.ToArray());
            GenericId rarityId = weightSystem.DrawElement();
            // Maps the drawn id back through the same link list to get the chest rarity.
            RarityIdLink drawnLink = GetRarityIdLink(rarityId);
            return new Chest(drawnLink.Rarity, isDungeonChest);
        }

        /// <summary>
        /// Reads the normal table only and keeps the rows whose rarity is in the given list, so the
        /// chest is always a non-dungeon chest. For example, a list of Rare and Legendary against
        /// rows Common, Rare and Legendary yields two weights. A rarity listed twice adds its row
        /// twice.
        /// </summary>
        public Chest GetRandomChest(List<ERarity> rarities)
        {
            IWeightSystem<GenericId> weightSystem = new WeightSystem<GenericId>();
            List<WeightSystem<GenericId>.WeightData> weights = new List<WeightSystem<GenericId>.WeightData>();

            ChestProbabilityTable chestProbabilityTable = config.ChestProbabilityTable;

            foreach (ChestProbability chestProb in chestProbabilityTable.ChestProbabilities)
            {
                foreach (ERarity rarity in rarities)
                {
                    if (chestProb.ChestRarity == rarity)
                    {
                        RarityIdLink rarityIdLinkFound = GetRarityIdLink(chestProb.ChestRarity);
                        if (rarityIdLinkFound != null)
                        {
                            weights.Add(new WeightSystem<GenericId>.WeightData(rarityIdLinkFound.Id, chestProb.Probability));
                        }
                    }
                }
            }

            if (weights.Count == 0)
            {
                return null;
            }

            weightSystem.Init(weights.ToArray());
            GenericId rarityId = weightSystem.DrawElement();
            RarityIdLink rarityIdLink = GetRarityIdLink(rarityId);
            return new Chest(rarityIdLink.Rarity, false);
        }

        /// <summary>
        /// List.Find returns null when no link matches.
        /// </summary>
        private RarityIdLink GetRarityIdLink(ERarity rarity)
        {
            return rarityIdLink.Find(x => x.Rarity == rarity);
        }

        private RarityIdLink GetRarityIdLink(GenericId rarityId)
        {
            return rarityIdLink.Find(x => x.Id == rarityId);
        }

        public List<Chest> GetChests(AdventureSetup adventureSetup)
        {
            List<Chest> chests = new List<Chest>();
            return chests;
        }

        /// <summary>
        /// An already opened chest gives an empty LootInfo. Otherwise the chest is opened before
        /// the draw, and its rarity and dungeon flag choose the item table.
        /// </summary>
        public LootInfo GetLootFromChest(Chest chest)
        {
            if (chest.IsOpened)
            {
                return new LootInfo();
            }

            ERarity rarity = chest.Rarity;
            bool isDungeonChest = chest.IsDungeonChest;

            chest.Open();

            // Null when the config has no table for this rarity and chest kind, which makes the
            // returned loot null.
            ItemProbabilityTable lootTable = config.GetItemProbabilityTableForRarity(rarity, isDungeonChest);

            return GetLootFromLootTable(lootTable);
        }

        /// <summary>
        /// One weighted draw yields exactly one item, with the quantity set on its table row; a
        /// null table yields null rather than an empty LootInfo.
        /// </summary>
        public LootInfo GetLootFromLootTable(ItemProbabilityTable lootTable)
        {
            if (lootTable == null)
            {
                return null;
            }

            IWeightSystem<GenericId> weightSystem = new WeightSystem<GenericId>();
            // The table's own weight list, keyed by item ids, is used as it stands.
            List<WeightSystem<GenericId>.WeightData> weights = lootTable.Weights;

            weightSystem.Init(weights.ToArray());

            // Draw the item
            GenericId itemId = weightSystem.DrawElement();

            ItemProbability itemProb = lootTable.GetItemProbability(itemId);
            LootInfo lootInfo = new LootInfo();
            lootInfo.AddItem(itemProb.ItemId, itemProb.Quantity);

            return lootInfo;
        }

        /// <summary>
        /// Null when the config has no visual for this rarity.
        /// </summary>
        public AssetPath GetDungeonChestVisualAssetPath(ERarity rarity)
        {
            return config.GetDungeonChestVisualAssetPath(rarity);
        }

        /// <summary>
        /// Quest items go to the quest inventory, and crafting materials or currency go to the
        /// player inventory without a space check. Only other items go to the given inventory, and
        /// NoSpace comes back when it has no room.
        /// </summary>
        public ITEM_ADD_RESULT AddItem(ItemLoot itemLoot, InventoryId inventoryId)
        {
            IInventoryModule inventoryModule = GameEngine.Module<IInventoryModule>();

            ItemData itemData = inventoryModule.GetItemData(itemLoot.ItemId);
            if (itemData.IsQuestItem)
            {
                inventoryModule.AddItemToQuestInventory(itemLoot.ItemId, itemLoot.Quantity);
                return ITEM_ADD_RESULT.ItemAdded;
            }
            else if (itemData.IsCraftingMaterial || itemData.IsCurrency)
            {
                inventoryModule.AddItemToPlayerInventory(itemLoot.ItemId, itemLoot.Quantity);
                return ITEM_ADD_RESULT.ItemAdded;
            }
            else
            {
                if (inventoryModule.HasSpaceForItem(itemLoot, inventoryId))
                {
                    inventoryModule.AddItemToInventory(itemLoot.ItemId, inventoryId, itemLoot.Quantity);
                }
                else
                {
                    return ITEM_ADD_RESULT.NoSpace;
                }
            }

            return ITEM_ADD_RESULT.ItemAdded;
        }

        /// <summary>
        /// Looks up the chest loot settings for this rarity and draws crafting materials from them;
        /// the config needs an entry for the rarity.
        /// </summary>
        public LootInfo GetChestRewardLoot(ERarity chestRarity)
        {
            //1 - obtenir le loot table
            CraftingMatsLootConfig.RarityLootConfig rarityLootConfig =
                config.ChestItemLootConfig.RarityLootConfigs.Find(x => x.ItemRarity == chestRarity);

            LootInfo loot = GetLootFromRarityLootConfig(rarityLootConfig);

            return loot;
        }

        /// <summary>
        /// Chests are stored as ordinary items whose id comes from the link for the rarity, so the
        /// config needs a link for it.
        /// </summary>
        public void AddChestToInventory(ERarity chestRarity, int quantity)
        {
            ChestItemLink chestLink = config.ChestItemIdLinks.Find(c => c.Rarity == chestRarity);
            IInventoryModule inventoryModule = GameEngine.Module<IInventoryModule>();
            inventoryModule.AddItemToPlayerInventory(chestLink.Id, quantity);
        }

        /// <summary>
        /// Expands stacked chest items into one rarity per chest, in the order of ChestItemIdLinks;
        /// for example, two Rare chests and one Legendary chest give Rare, Rare, Legendary.
        /// </summary>
        public List<ERarity> GetChestsInInventory()
        {
            List<ERarity> chests = new List<ERarity>();
            IInventoryModule inventoryModule = GameEngine.Module<IInventoryModule>();

            foreach (ChestItemLink chestLink in config.ChestItemIdLinks)
            {
                int quantity = inventoryModule.GetQuantity(chestLink.Id, inventoryModule.GetPlayerInventoryId());

                for (int i = 0; i < quantity; i++)
                {
                    chests.Add(chestLink.Rarity);
                }
            }

            return chests;
        }

        /// <summary>
        /// Removes the whole stack of every linked chest item from the player inventory and skips
        /// items with a quantity of zero.
        /// </summary>
        public void ClearChestInInventory()
        {
            IInventoryModule inventoryModule = GameEngine.Module<IInventoryModule>();
            foreach (ChestItemLink chestLink in config.ChestItemIdLinks)
            {
                int quantity = inventoryModule.GetQuantity(chestLink.Id, inventoryModule.GetPlayerInventoryId());
                if (quantity > 0)
                {
                    inventoryModule.RemoveItemFromInventory(chestLink.Id, inventoryModule.GetPlayerInventoryId(), quantity);
                }
            }
        }

        /// <summary>
        /// Draws crafting materials from the scrap settings for the scrapped item's rarity and
        /// reports each one to analytics; it returns the loot without changing any inventory.
        /// </summary>
        public LootInfo Scrap(ItemId itemId, InventoryId inventoryId)
        {
            IInventoryModule inventoryModule = GameEngine.Module<IInventoryModule>();
            ItemData itemData = inventoryModule.GetItemData(itemId);

            ERarity itemRarity = itemData.Rarity;

            //Get loot configuration
            CraftingMatsLootConfig.RarityLootConfig rarityLootConfig =
                config.ScrapItemLootConfig.RarityLootConfigs.Find(x => x.ItemRarity == itemRarity);

            LootInfo loot = GetLootFromRarityLootConfig(rarityLootConfig);

            foreach (ItemLoot item in loot.Items)
            {
                ItemData itemDealt = inventoryModule.GetItemData(item.ItemId);
                // The cast expects every drawn item to carry crafting item data.
                AnalyticsManager.MatsCollectedFromScrap(itemDealt.Rarity, (itemDealt as CraftingItemData).CraftingItemType, item.Quantity);
            }

            return loot;
        }

        /// <summary>
        /// Each pass of the loop picks a material rarity by weight, then a count between one and
        /// what is left of the total, then one item from that rarity's crafting table. Passes
        /// continue until the total is dealt or MaxDifferentItemNb passes have run.
        /// </summary>
        private LootInfo GetLootFromRarityLootConfig(CraftingMatsLootConfig.RarityLootConfig rarityLootConfig)
        {
            // The total is drawn at random between Min and Max inclusive, for example Min 2 and
            // Max 5 give 2 to 5.
            int totalLootItemNb = UnityEngine.Random.Range(rarityLootConfig.MinItemNb, Mathf.Max(rarityLootConfig.MinItemNb, rarityLootConfig.MaxItemNb) + 1);
            // Caps the number of passes: with a cap of 2 and a total of 5, draws of 1 and then 1
            // stop with only 2 items dealt. When Max is below Min, the Mathf.Max above makes the
            // total exactly Min.
            int maxDifferentItem = rarityLootConfig.MaxDifferentItemNb;
            IWeightSystem<GenericId> weightSystem = new WeightSystem<GenericId>();
            List<WeightSystem<GenericId>.WeightData> weights = new List<WeightSystem<GenericId>.WeightData>();

            int itemNbDealt = 0;
            int drawItemKindNb = 0;
            // Rarities that have no link are left out of the weights.
            foreach (CraftingMatsLootConfig.RarityLootConfig.CraftingItemRarityProbability rarityProb in rarityLootConfig.RarityProbability)
            {
                RarityIdLink rarityIdLink = GetRarityIdLink(rarityProb.ItemRarity);
                if (rarityIdLink != null)
                {
                    weights.Add(new WeightSystem<GenericId>.WeightData(rarityIdLink.Id, rarityProb.Weight));
                }
            }
            weightSystem.Init(weights.ToArray());

            LootInfo finalLoot = new LootInfo();

            // A total of zero or a cap of zero leaves the loot empty.
            while (itemNbDealt < totalLootItemNb && drawItemKindNb < maxDifferentItem)
            {
                ERarity itemRarity = GetRarityIdLink(weightSystem.DrawElement()).Rarity;
                // For example, a total of 5 with 2 already dealt gives Range(1, 4), which is a
                // count of 1 to 3, so the sum never goes past the total.
                int range = UnityEngine.Random.Range(1, totalLootItemNb - itemNbDealt + 1);
                LootInfo loot = GetLootFromLootTable(GetCraftingMatsLootTable(itemRarity));
                // A table that yields no item still uses up its count and a pass below.
                if (loot.Items.Count > 0)
                {
                    ItemId itemId = loot.Items[0].ItemId;
                    // The same item can be drawn in two different passes; how the two entries
                    // combine is up to LootInfo.AddItem.
                    finalLoot.AddItem(itemId, range);
                }

                itemNbDealt += range;
                drawItemKindNb++;
            }

            return finalLoot;

        }

        /// <summary>
        /// The config needs a crafting table for every rarity the weights can draw.
        /// </summary>
        private ItemProbabilityTable GetCraftingMatsLootTable(ERarity rarity)
        {
            RarityLootTable rarityLootTable = config.CraftingMatsLootTables.Find(x => x.Rarity == rarity);
            return rarityLootTable.ItemProbabilityTable;
        }

        public ChestVisualConfig GetChestVisualConfig()
        {
            return config.ChestVisualConfig;
        }

    }
}
