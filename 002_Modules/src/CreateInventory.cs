/*
 * On Awake, asks the inventory module for a new inventory and stores the returned id on this
 * GameObject's BaseMonster.
 */
using UnityEngine;
using Modules.Character;
using Modules.Inventory;
using Core.DataTypes;

public class CreateInventory : MonoBehaviour {

	IInventoryModule inventoryModule;
	BaseMonster monster;

	public void Awake()
	{
		inventoryModule = GameEngine.Module<IInventoryModule>();
		monster = GetComponent<BaseMonster>();

		monster.InventoryId = inventoryModule.CreateInventory(false);
	}
}
