/*
 * Lists inventory kinds; NONE is -1, so PLAYER, QUEST and CURRENT_HERO take 0, 1 and 2, and
 * default(EInventoryType) is PLAYER, not NONE.
 */
namespace Modules.Inventory
{
		public enum EInventoryType
		{
			NONE = -1,
			PLAYER,
			QUEST,
			CURRENT_HERO
		}
}
