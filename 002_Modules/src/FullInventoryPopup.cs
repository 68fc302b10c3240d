/*
 * Popup screen that offers a choice of item to keep. Show reads a FullInventoryPopupInfo, fills
 * one slot with the new item and adds one selector slot per existing choice, all for the current
 * hero. Every click passes the chosen item to info.SelectIem. Hide, ShowImmediate and
 * HideImmediate do nothing and return null.
 */
using Torrotor.Framework.AssetBundle;
using Core.Interface;
using Modules.AttackSpell;
using Modules.AlbeTiaInput;
using Modules.GamePhases;
using Modules.Inventory;
using TMPro;
using UnityEngine;

public class FullInventoryPopup : MonoBehaviour, IScreen
{
	[SerializeField] private DynamicSlot newItemSlot;

	[SerializeField] private EncounterPowerSelector selector;

	private FullInventoryPopupInfo info;

	public GameObject GameObject => gameObject;

	public Coroutine Hide()
	{
		return null;
	}

	public void HideImmediate()
	{
	}

	public Coroutine Show(params object[] param)
	{
		// Any argument list other than exactly one FullInventoryPopupInfo leaves the popup
		// unfilled.
		if (param.Length == 1 && param[0] is FullInventoryPopupInfo)
		{
			info = param[0] as FullInventoryPopupInfo;
			
			newItemSlot.Init(info.newItem, GameEngine.Module<IGamePhasesModule>().CurrentHero, OnNewItemClick, 0, InputRef.Action1,true);

			for (int i = 0; i < info.itemChoices.Count; i++)
			{
				// Copies the loop index so each callback keeps its own index instead of the shared
				// loop variable's final value.
				int i1 = i;
				selector.AddDynamicSlot(info.itemChoices[i],GameEngine.Module<IGamePhasesModule>().CurrentHero,() => OnItemClick(i1), true);
			}
		}
		return null;
	}

	private void OnItemClick(int index)
	{
		ItemData item = info.itemChoices[index];

		info.SelectIem(item);
	}

	private void OnNewItemClick()
	{
		info.SelectIem(info.newItem);
	}


	public Coroutine ShowImmediate(params object[] param)
	{
		return null;
	}


}
