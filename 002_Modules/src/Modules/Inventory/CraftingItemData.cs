using UnityEngine;

namespace Modules.Inventory
{
    /// <summary>
    /// A crafting material; recipes ask for it by id, and loot and scrapping pick it by type and
    /// rarity.
    /// </summary>
    public class CraftingItemData : ItemData
    {
        [SerializeField] private ECraftingItemType craftingItemType = default;

        public ECraftingItemType CraftingItemType => craftingItemType;
    }
}
