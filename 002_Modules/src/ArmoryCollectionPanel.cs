using System.Collections.Generic;
using Core.DataTypes;
using Modules.Inventory;
using UnityEngine;

/// <summary>
/// The armory's collection: every crafting material of the game with the quantity the player
/// holds, those not held drawn dimmed.
/// </summary>
public class ArmoryCollectionPanel : AnimateScreenBehaviour
{
    /// <summary>
    /// Icon i shows the i-th crafting material; icons past the material count stay empty.
    /// </summary>
    [SerializeField] private List<ArmoryItemIcon> items;

    public void SetModel()
    {
        IInventoryModule inventoryModule = GameEngine.Module<IInventoryModule>();
        InventoryId playerInventoryId = inventoryModule.GetPlayerInventoryId();
        List<ItemId> craftItemIds = inventoryModule.GetAllCraftItemId();
        for (int i = 0; i < items.Count; i++)
        {
            if (i < craftItemIds.Count)
            {
                int quantity = inventoryModule.GetQuantity(craftItemIds[i], playerInventoryId);
                items[i].SetModel(new ArmoryItemModel()
                {
                    inventoryId = playerInventoryId,
                    itemData = inventoryModule.GetItemData(craftItemIds[i]),
                    quantity = quantity
                });
                items[i].Active(quantity > 0);
            }
            else
            {
                items[i].SetModel(null);
            }
        }
    }

    public void Show()
    {
        gameObject.SetActive(true);
        AnimateIn();
    }

    /// <summary>
    /// Without an animator there is no outro to wait for, so the panel closes at once either way.
    /// </summary>
    public void Hide(bool immediate)
    {
        if (immediate || animator == null)
        {
            gameObject.SetActive(false);
            return;
        }
        AnimateOut(() => gameObject.SetActive(false));
    }
}
