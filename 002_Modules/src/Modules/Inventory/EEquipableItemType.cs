/*
 * Lists equipable item types with explicit values; None is 0, so default(EEquipableItemType) is
 * None.
 */
namespace Modules.Inventory
{
		public enum EEquipableItemType
		{
			None = 0,
			AC_Modifier = 1,
			Attack_Modifier = 2
		}
}
