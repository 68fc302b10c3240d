using Core.DataTypes;
using UnityEngine;

namespace Modules.Armory
{
    /// <summary>
    /// One material of a recipe and how many of it are taken from the player inventory.
    /// </summary>
    [System.Serializable]
    public class RecipeRequirement
    {
        [SerializeField] [IdFromDatabase(typeof(ItemId))] private ItemId craftItemId;

        [SerializeField] private int quantity = 1;

        public ItemId CraftItemId { get { return craftItemId; } }

        public int Quantity { get { return quantity; } }
    }
}
