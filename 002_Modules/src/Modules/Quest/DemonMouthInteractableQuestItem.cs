/*
 * Quest item that can only be activated by spending one copy of a configured item from the quest
 * inventory; it reports activation through the base class event.
 */
using System.Collections;
using System.Collections.Generic;
using Core.DataTypes;
using Core.Interface;
using Modules.Inventory;
using UnityEngine;

namespace Modules.Quest
{
	public class DemonMouthInteractableQuestItem : InteractableQuestItem
	{
		[SerializeField, IdFromDatabase(typeof(ItemId))]
		ItemId requiredQuestItem;

		/// <summary>
		/// Unlike the base class, availability ignores the activated flag, so the action is offered
		/// again whenever the source is in range and still holds the item.
		/// </summary>
		public override List<InteractableAction> GetAvailableActions(IEntity source)
		{
			List<InteractableAction> actions = new List<InteractableAction>();
			if (IsSourceInRange(source) && HasRequiredItem())
				actions.Add(new InteractableAction("Activate", EInteractableActionType.ACTIVATE_QUEST_ITEM));
			return actions;
		}

		public override IEnumerator ApplyInteraction(InteractableAction action, IEntity source)
		{
			// Range is rechecked here, but item possession is not.
			if (IsSourceInRange(source) && action.Type == EInteractableActionType.ACTIVATE_QUEST_ITEM)
			{
				RemoveRequiredItem();
				QuestItemActivated();
			}
			yield break;
		}

		bool HasRequiredItem()
		{
			IInventoryModule inventory = GameEngine.Module<IInventoryModule>();
			return inventory.GetQuantity(requiredQuestItem, inventory.GetQuestInventoryId()) > 0;
		}

		void RemoveRequiredItem()
		{
			IInventoryModule inventory = GameEngine.Module<IInventoryModule>();
			inventory.RemoveItemFromInventory(requiredQuestItem, inventory.GetQuestInventoryId(), 1, false);
		}
	}
}
