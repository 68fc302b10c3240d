/*
 * Rewards: picking random chests by type or rarity, listing chests for an adventure, rolling loot
 * from chests or loot tables, adding and scrapping items, and keeping chests in an inventory.
 */
using System.Collections.Generic;
using Core.Enum;
using Modules.Quest;
using Modules.Reward;
using Core.DataTypes;
using Torrotor.Framework.AssetBundle;

namespace Core.Interface
{
    public interface IRewardModule : IBaseModule, System.IDisposable
    {
        /// <summary>
        /// Chosen either by the dungeon chest flag or from a list of allowed rarities.
        /// </summary>
        Chest GetRandomChest(bool isDungeonChest);

        Chest GetRandomChest(List<ERarity> rarities);

        List<Chest> GetChests(AdventureSetup adventureSetup);

        LootInfo GetLootFromChest(Chest chest);

        LootInfo GetLootFromLootTable(ItemProbabilityTable lootTable);

        AssetPath GetDungeonChestVisualAssetPath(ERarity rarity);

        /// <summary>
        /// Returns an ITEM_ADD_RESULT value rather than throwing or returning bool.
        /// </summary>
        ITEM_ADD_RESULT AddItem(ItemLoot itemLoot, InventoryId inventoryId);

        LootInfo GetChestRewardLoot(ERarity chestRarity);

        LootInfo Scrap(ItemId itemId, InventoryId inventoryId);
        ChestVisualConfig GetChestVisualConfig();

        void AddChestToInventory(ERarity chestRarity, int quantity);
        List<ERarity> GetChestsInInventory();
        void ClearChestInInventory();
    }
}
