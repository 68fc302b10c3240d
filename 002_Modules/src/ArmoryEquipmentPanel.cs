using System.Collections.Generic;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Armory;
using Modules.Inventory;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One equipment tab of the armory: the hero's items of one type as icons, the details of the
/// selected one, and buttons to equip it or, while locked, to craft it through the screen's
/// crafting popup. Unlocks and equips made elsewhere refresh it.
/// </summary>
public class ArmoryEquipmentPanel : MonoBehaviour
{
    [SerializeField] private ArmoryScreen armoryScreen;
    [SerializeField] private ArmoryItemIcon defaultEquipmentIcon;
    /// <summary>
    /// Icon i shows equipments[i] of the model; icons past the item count stay empty.
    /// </summary>
    [SerializeField] private List<ArmoryItemIcon> equipmentIcons;
    [SerializeField] private TextMeshProUGUI itemName;
    [SerializeField] private TextMeshProUGUI itemDescription;
    [SerializeField] private TextMeshProUGUI rarity;
    [SerializeField] private TextMeshProUGUI enhancementLvl;
    [SerializeField] private TextMeshProUGUI powerType;
    [SerializeField] private Button equipButton;
    [SerializeField] private Button craftButton;
    [SerializeField] private CraftingRecipeOverlay recipeOverlay;

    private ArmoryEquipmentPanelModel model;
    private ArmoryEquipmentModel selected;
    private EEquipmentType equipmentType;
    private IArmoryModule armoryModule;
    private IInventoryModule inventoryModule;
    private bool isInit;

    /// <summary>
    /// Also called by SetModel, as the screen sets the model before it first activates the panel;
    /// guarded by isInit so the handlers are added once.
    /// </summary>
    public void Awake()
    {
        if (isInit)
        {
            return;
        }
        isInit = true;
        armoryModule = GameEngine.Module<IArmoryModule>();
        inventoryModule = GameEngine.Module<IInventoryModule>();
        armoryModule.OnUnlockedEvent += OnArmoryChange;
        armoryModule.OnEquippedEvent += OnArmoryChange;

        defaultEquipmentIcon.OnClickItemEvent += OnItemClick;
        foreach (ArmoryItemIcon icon in equipmentIcons)
        {
            icon.OnClickItemEvent += OnItemClick;
        }
        equipButton.onClick.AddListener(OnEquipClick);
        craftButton.onClick.AddListener(OnCraftClick);
    }

    /// <summary>
    /// Selects the equipped item, or the default one when none of the list is equipped.
    /// </summary>
    public void SetModel(ArmoryEquipmentPanelModel model)
    {
        Awake();
        this.model = model;
        ArmoryEquipmentModel first = model.defaultEquipment != null ? model.defaultEquipment : model.equipments.Count > 0 ? model.equipments[0] : null;
        if (first != null)
        {
            equipmentType = (inventoryModule.GetItemData(first.itemId) as EquipmentData).EquipmentType;
        }
        selected = model.equipments.Find(x => x.isEquipped);
        if (selected == null)
        {
            selected = first;
        }
        UpdateVisual();
    }

    private void UpdateVisual()
    {
        defaultEquipmentIcon.SetModel(GetItemModel(model.defaultEquipment));
        if (model.defaultEquipment != null)
        {
            defaultEquipmentIcon.Active(true);
        }
        for (int i = 0; i < equipmentIcons.Count; i++)
        {
            ArmoryEquipmentModel equipment = i < model.equipments.Count ? model.equipments[i] : null;
            equipmentIcons[i].SetModel(GetItemModel(equipment));
            if (equipment != null)
            {
                // Locked items are drawn dimmed until crafted.
                equipmentIcons[i].Active(equipment.isUnlocked);
            }
        }
        UpdateSelected();
    }

    private void UpdateSelected()
    {
        bool hasSelection = selected != null;
        itemName.text = hasSelection ? I2.Loc.ScriptLocalization.Get(selected.itemName) : string.Empty;
        itemDescription.text = hasSelection ? I2.Loc.ScriptLocalization.Get(selected.itemDescription) : string.Empty;
        rarity.text = hasSelection ? selected.rarity : string.Empty;
        enhancementLvl.text = hasSelection ? I2.Loc.ScriptLocalization.Get(selected.enhancementLvlLocId) : string.Empty;
        powerType.text = hasSelection ? I2.Loc.ScriptLocalization.Get(selected.powerType) : string.Empty;

        equipButton.interactable = hasSelection && selected.isUnlocked && !selected.isEquipped;
        craftButton.interactable = hasSelection && !selected.isUnlocked
            && armoryModule.HasEnoughCraftingItem(selected.itemId) && armoryModule.HasEnoughGoldToCraftItem(selected.itemId);

        // The recipe is shown only for an item still to craft.
        bool showRecipe = hasSelection && !selected.isUnlocked && selected.recipe != null;
        recipeOverlay.gameObject.SetActive(showRecipe);
        if (showRecipe)
        {
            recipeOverlay.SetModel(selected);
        }
    }

    private ArmoryItemModel GetItemModel(ArmoryEquipmentModel equipment)
    {
        if (equipment == null)
        {
            return null;
        }
        return new ArmoryItemModel()
        {
            itemData = inventoryModule.GetItemData(equipment.itemId),
            quantity = 1
        };
    }

    private void OnItemClick(ArmoryItemIcon icon)
    {
        if (icon.Model == null)
        {
            return;
        }
        selected = FindEquipment(icon.Model.itemData.Id);
        UpdateSelected();
    }

    private ArmoryEquipmentModel FindEquipment(ItemId itemId)
    {
        if (model.defaultEquipment != null && model.defaultEquipment.itemId == itemId)
        {
            return model.defaultEquipment;
        }
        return model.equipments.Find(x => x.itemId == itemId);
    }

    private void OnEquipClick()
    {
        if (selected != null)
        {
            armoryModule.Equip(selected.hero, selected.itemId);
        }
    }

    private void OnCraftClick()
    {
        if (selected != null)
        {
            armoryScreen.ShowCraftingPopup(selected.itemId);
        }
    }

    /// <summary>
    /// Rebuilds the model for an unlock or equip of the shown hero, keeping the selected item.
    /// </summary>
    private void OnArmoryChange(EHero hero, ItemId itemId)
    {
        if (model == null || selected == null || selected.hero != hero)
        {
            return;
        }
        ItemId selectedId = selected.itemId;
        SetModel(armoryModule.GetArmoryEquipmentPanelModel(hero, equipmentType));
        ArmoryEquipmentModel reselected = FindEquipment(selectedId);
        if (reselected != null)
        {
            selected = reselected;
            UpdateSelected();
        }
    }

    private void OnDestroy()
    {
        armoryModule.OnUnlockedEvent -= OnArmoryChange;
        armoryModule.OnEquippedEvent -= OnArmoryChange;
    }
}
