/*
 * Item behaviour that, when used, grants a configured quantity of another item to the given
 * inventory through the inventory module, then runs the base use logic.
 */
using Core.DataTypes;
using Core.Interface;
using UnityEngine;

namespace Modules.Inventory
{
    public class ItemBundle : BaseItemBehaviour
    {
        /// <summary>
        /// Number of copies of itemId granted on each use, set in the inspector.
        /// </summary>
        [SerializeField] private int quantity = default;

        [SerializeField] [IdFromDatabase(typeof(ItemId))]
        private ItemId itemId = default;

        public int Quantity => quantity;
        public ItemId ItemId => itemId;

        public override void Use(InventoryId inventoryId)
        {
            IInventoryModule inventoryModule = GameEngine.Module<IInventoryModule>();
            
            inventoryModule.AddItemToInventory(itemId, inventoryId, quantity);
            
            base.Use(inventoryId);
        }
    }
}
