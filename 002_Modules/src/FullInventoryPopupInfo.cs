/*
 * Carries a newly found item, the items offered for scrapping, and a callback that gets the chosen
 * item; the callback starts as a no-op, so SelectIem works even if none is assigned.
 */
using System;
using System.Collections.Generic;

using Modules.Inventory;

public class FullInventoryPopupInfo
{
	public ItemData newItem;
	public List<ItemData> itemChoices = new List<ItemData>();

	public Action<ItemData> OnItemToScrapSelected = (a) => { };

	public void SelectIem(ItemData itemData)
	{
		OnItemToScrapSelected(itemData);
	}
}
