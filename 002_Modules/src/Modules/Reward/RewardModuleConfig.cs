/*
 * Holds the reward module's data as a ScriptableObject asset: chest probability tables, per-rarity
 * item tables, dungeon chest visuals, crafting material loot settings, and links from chest
 * rarities to item ids. Normal and dungeon variants sit side by side, and the lookup methods
 * choose between them by a flag. The small serializable classes below are the rows of those lists,
 * each pairing a rarity with its data.
 */
using System.Collections.Generic;
using Torrotor.Framework.AssetBundle;
using Core.DataTypes;
using Core.Enum;
using UnityEngine;

namespace Modules.Reward
{
    public class RewardModuleConfig : ScriptableObject
    {
        [SerializeField]
        private ChestProbabilityTable chestProbabilityTable;

        /// <summary>
        /// Replaces the normal table when a chest is flagged as a dungeon chest.
        /// </summary>
        [SerializeField]
        private ChestProbabilityTable dungeonChestProbabilityTable;

        [SerializeField]
        private List<RarityLootTable> rarityLootTables;

        /// <summary>
        /// Dungeon counterpart of rarityLootTables, chosen in GetItemProbabilityTableForRarity.
        /// </summary>
        [SerializeField]
        private List<RarityLootTable> dungeonRarityLootTables;

        [SerializeField]
        private List<ChestVisual> dungeonChestVisuals;

        /// <summary>
        /// Feeds scrapping, while chestItemLootConfig feeds chest reward loot.
        /// </summary>
        [SerializeField]
        private CraftingMatsLootConfig scrapItemLootConfig;

        [SerializeField]
        private CraftingMatsLootConfig chestItemLootConfig;

        /// <summary>
        /// Per-rarity tables from which single crafting materials are drawn.
        /// </summary>
        [SerializeField]
        private List<RarityLootTable> craftingMatsLootTables;

        [SerializeField]
        private ChestVisualConfig chestVisualConfig;

        /// <summary>
        /// Maps each chest rarity to the item id under which chests are stored in an inventory.
        /// </summary>
        [SerializeField]
        private List<ChestItemLink> chestItemIdLinks;

        /// <summary>
        /// Always the normal table; the dungeon table is only reachable through
        /// GetChestProbabilityTable.
        /// </summary>
        public ChestProbabilityTable ChestProbabilityTable { get { return chestProbabilityTable; } }
        public CraftingMatsLootConfig ScrapItemLootConfig { get { return scrapItemLootConfig; } }
        public CraftingMatsLootConfig ChestItemLootConfig { get { return chestItemLootConfig; } }
        public List<RarityLootTable> CraftingMatsLootTables { get { return craftingMatsLootTables; } }
        public ChestVisualConfig ChestVisualConfig { get { return chestVisualConfig; } }
        public List<ChestItemLink> ChestItemIdLinks { get { return chestItemIdLinks; } }

        public ChestProbabilityTable GetChestProbabilityTable(bool isDungeonChest)
        {
            if (isDungeonChest)
            {
                return dungeonChestProbabilityTable;
            }
            else
            {
                return chestProbabilityTable;
            }
        }

        public ItemProbabilityTable GetItemProbabilityTableForRarity(ERarity rarity, bool isDungeonChest)
        {
            List<RarityLootTable> tables = isDungeonChest ? dungeonRarityLootTables : rarityLootTables;
            // Takes the first table whose rarity matches, from the list for the chest kind; null
            // when none matches.
            RarityLootTable rarityLootTable = tables.Find(x => x.Rarity == rarity);

            if (rarityLootTable != null)
            {
                return rarityLootTable.ItemProbabilityTable;
            }

            return null;
        }

        public AssetPath GetDungeonChestVisualAssetPath(ERarity rarity)
        {
            // The first matching visual wins; null comes back when no entry has this rarity.
            ChestVisual chestVisual = dungeonChestVisuals.Find(x => x.Rarity == rarity);
            if (chestVisual != null)
            {
                return chestVisual.VisualAssetPath;
            }

            return null;
        }
    }

    [System.Serializable]
    public class RarityLootTable
    {
        [SerializeField]
        private ERarity rarity;

        [SerializeField]
        private ItemProbabilityTable itemProbabilityTable;

        public ERarity Rarity { get { return rarity; } }
        public ItemProbabilityTable ItemProbabilityTable { get { return itemProbabilityTable; } }
    }

    [System.Serializable]
    public class ChestVisual
    {
        [SerializeField]
        private ERarity rarity;

        [SerializeField]
        private AssetPath visualAssetPath;

        public ERarity Rarity { get { return rarity; } }
        public AssetPath VisualAssetPath { get { return visualAssetPath; } }
    }

    [System.Serializable]
    public class ChestItemLink
    {
        [SerializeField]
        private ERarity rarity;

        [SerializeField]
        [IdFromDatabase(typeof(ItemId))]
        private ItemId id;

        public ERarity Rarity { get { return rarity; } }
        public ItemId Id { get { return id; } }
    }
}
