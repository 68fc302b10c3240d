using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using System.Collections.Generic;

/// <summary>
/// The items a hero carries, for the armory's inventory tab.
/// </summary>
public class ArmoryInventoryPanelModel
{
    public InventoryId inventoryId;
    public EHero hero;
    public IEntity heroEntity;
    public List<ArmoryItemModel> itemModels;
}
