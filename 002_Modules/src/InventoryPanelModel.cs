/*
 * Carries the data the inventory panel draws: the hero, the inventory id, and the item models
 * shown slot by slot.
 */
using Core.Enum;
using Core.DataTypes;
using System.Collections.Generic;

public class InventoryPanelModel {
    public EHero hero;
    public InventoryId inventoryId;
    public List<ArmoryItemModel> itemModels;
}
