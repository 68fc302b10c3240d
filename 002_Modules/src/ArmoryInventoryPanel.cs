using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The armory's inventory tab: the items the hero carries, one icon each.
/// </summary>
public class ArmoryInventoryPanel : MonoBehaviour
{
    /// <summary>
    /// Icon i shows itemModels[i]; icons past the item count stay empty.
    /// </summary>
    [SerializeField] private List<ArmoryItemIcon> items;

    private ArmoryInventoryPanelModel model;

    public void SetModel(ArmoryInventoryPanelModel model)
    {
        this.model = model;
        for (int i = 0; i < items.Count; i++)
        {
            items[i].SetModel(i < model.itemModels.Count ? model.itemModels[i] : null);
        }
    }
}
