/*
 * Lists item categories with explicit values 0 to 6; None is 0 and is therefore the default value.
 */
namespace Modules.Inventory
{
		public enum EItemType
		{
			None = 0,
			Currency = 1,
			Crafting = 2,
			Quest = 3,
			Fortune = 4,
			Treasure = 5,
			Chest = 6
		}
}
