/*
 * Shows a hero's inventory as a fixed row of clickable item icons with tooltips, and reports mouse
 * clicks or hotkey presses as item ids through OnItemClickEvent. SetHero stores the hero and asks
 * the armory module for a panel model. Inventory change events rebuild that model when its
 * inventory id matches. After each rebuild, ActivateAllItems enables only the usable non-equipment
 * items. ToggleUIBlock can suppress all clicks, and Awake must run before anything else because it
 * caches the modules and attaches the handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules;
using Modules.Armory;
using Modules.Character;
using Modules.AlbeTiaInput;
using Modules.Inventory;
using Modules.Tutorial;
using UnityEngine;
using UnityEngine.UI;

public class InventoryPanel : MonoBehaviour {
    /// <summary>
    /// The default no-op handler lets OnItemClick raise the event without a null check.
    /// </summary>
    public event Action<ItemId> OnItemClickEvent = a => { };

    /// <summary>
    /// Icons are paired with toolTipDisplayers and tutorialToolTip by index, so those arrays need
    /// at least as many entries as this list.
    /// </summary>
    [SerializeField] private List<ArmoryItemIcon> items;
    [SerializeField] private List<TutorialToolTipDisplayer> tutorialToolTip;

    private InventoryPanelModel model;
    private IInputModule inputModule;
    private IProgressionModule progressionModule;
    /// <summary>
    /// Hotkey slot i clicks items[i], so the Item1 action clicks the first icon and Item5 clicks
    /// the fifth.
    /// </summary>
    private List<InputActionId> hotKeySlot = new List<InputActionId> { InputRef.Item1, InputRef.Item2, InputRef.Item3, InputRef.Item4, InputRef.Item5 };
    private BaseHero source;
    /// <summary>
    /// While true, OnItemClick drops both mouse and hotkey clicks.
    /// </summary>
    private bool uiBlock;
    [SerializeField] private ToolTipDisplayer[] toolTipDisplayers;
    private bool isInit;

    public void Awake() {
        // The guard keeps the subscriptions from being added twice if Awake is called again, which
        // would otherwise raise every click twice.
        if (isInit) {
            return;
        }
        isInit = true;
        inputModule = GameEngine.Module<IInputModule>();
        progressionModule = GameEngine.Module<IProgressionModule>();

        var inventoryModule = GameEngine.Module<IInventoryModule>();
        inventoryModule.OnInventoryChange += OnInventoryChange;

        foreach (var item in items) {
            item.OnClickItemEvent += OnItemClick;
        }
    }

    private void OnItemClick(ArmoryItemIcon obj) {
        if (uiBlock) {
            return;
        }
        // Empty slots carry a null Model, so clicking them raises nothing.
        if (obj != null && obj.Model != null) {
            OnItemClickEvent(obj.Model.itemData.Id);
        }
    }

    private void SetModel(InventoryPanelModel model) {
        this.model = model;
        UpdateVisual();
    }

    private void UpdateVisual() {
        for (var i = 0; i < items.Count; i++) {
            // Slots beyond the model's item count are cleared; for example, 5 icons and 3 item
            // models fill icons 0 to 2 and empty icons 3 and 4.
            if (model != null && i < model.itemModels.Count) {
                items[i].SetModel(model.itemModels[i]);
                var itemData = model.itemModels[i].itemData;
                // Power tooltips are cleared first and filled later by a coroutine, once the hero
                // exposes the item's attack spell.
                if (itemData.UsePowerTooltip) {
                    toolTipDisplayers[i].InitWithItemDetail(null, null);
                    GameEngine.CoroutineRunner.Invoke(UpdateVisualAsynch(model, itemData, i));
                } else {
                    toolTipDisplayers[i].InitWithItemDetail(model.itemModels[i].itemData, source);
                }
            } else {
                items[i].SetModel(null);
                toolTipDisplayers[i].InitWithItemDetail(null, null);
            }
        }
    }

    private IEnumerator UpdateVisualAsynch(InventoryPanelModel model, ItemData itemData, int i) {
        var attackSpell = source.GetUsableItemAttackSpellById(itemData.AttackSpellId);
        // Polls once per frame until the hero returns the spell for this item.
        while (attackSpell == null || source == null) {
            attackSpell = source.GetUsableItemAttackSpellById(itemData.AttackSpellId);
            yield return null;
        }
        toolTipDisplayers[i].InitWithSpell(attackSpell.AttackSpell, source);
    }

    private void OnInventoryChange(InventoryId inventoryId) {
        // Changes to other inventories are ignored, and a panel with no model ignores all of them.
        if (model != null && model.inventoryId == inventoryId) {
            RefreshModel(model.hero);
            ActivateAllItems();
        }
    }

    internal void SetHero(BaseHero hero) {
        source = hero;
        // source must be set before RefreshModel, which passes it to the armory module.
        RefreshModel(HeroUtil.GetHero(hero.Id));
        ActivateAllItems();
    }

    private void RefreshModel(EHero hero) {
        var armoryModule = GameEngine.Module<IArmoryModule>();
        var model = armoryModule.GetInventoryPanelModel(hero, source);

        SetModel(model);
    }

    public void Update() {
        if (inputModule != null && progressionModule != null) {
            for (var i = 0; i < hotKeySlot.Count; i++){
                InputInfo info = inputModule.GetInputInfo(hotKeySlot[i]);
                // The first slot in list order that has a KeyDown wins, and break limits the panel
                // to one click per frame.
                if (info != null && info.Type == EInputType.KeyDown) {
                    OnItemClick(items[i]);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Unsubscribing keeps the inventory module from calling back into a destroyed panel.
    /// </summary>
    private void OnDestroy() {
        var inventoryModule = GameEngine.Module<IInventoryModule>();
        inventoryModule.OnInventoryChange -= OnInventoryChange;
    }

    public void ActivateAllItems() {
        if (source == null) {
            return;
        }
        for (var i = 0; i < items.Count; i++) {
            // Empty slots keep whatever interactable state they already had.
            if (items[i].Model == null) {
                continue;
            }
            // Equipment is always disabled whatever CanUseItem says; other items follow
            // CanUseItem.
            var isEquipment = items[i].Model.itemData is EquipmentData;
            var itemEnabled = source.CanUseItem(items[i].Model.itemData);
            if (isEquipment) {
                ActivateItem(i, false);
            } else {
                ActivateItem(i, itemEnabled);
            }
        }
    }

    private void ActivateItem(int index, bool activate) {
        if (index < 0 || index >= items.Count) {
            return;
        }

        var button = items[index];

        // Both the Button's interactable flag and the icon's own active visual are switched, so
        // the look matches the clickability.
        button.GetComponent<Button>().interactable = activate;
        button.Active(activate);
    }

    public void ToggleUIBlock(bool isBlocked) {
        uiBlock = isBlocked;
    }

    public void DisplayHealingPotionTutorialTooltip() {
        for (var i = 0; i < items.Count; i++) {
            // Only the first slot holding this item shows the tutorial tooltip.
            if (items[i].Model != null && items[i].Model.itemData.Id == new ItemId("Item_PotionOfHealing")) {
                tutorialToolTip[i].DisplayToolTip();
                break;
            }
        }
    }
}
