/*
 * Crafts an item for one hero's equipment slot and shows the result. Init looks up the item and
 * its rarity, links the result view's callback, then switches to the cost tier for the config's
 * auto-success percent and confirms at once. OnConfirmClick sets isSuccess, plays a sound, starts
 * CraftingResult and hides the controls. When the result finishes, OnResultDone equips or consumes
 * the item, deducts the tier's gold and shows the close button after two seconds. The plus and
 * minus handlers step through the rarity's cost tiers and redraw the popup.
 */
using System.Collections;
using System.Collections.Generic;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Armory;
using Modules.Inventory;
using Modules.Sound;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CraftingPopup : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI titleTxt;
    [SerializeField] private TextMeshProUGUI successChanceTitleTxt;
    [SerializeField] private TextMeshProUGUI successChanceDescTxt;
    [SerializeField] private Button minusChanceButton;
    [SerializeField] private TextMeshProUGUI chancePercentTxt;
    [SerializeField] private Button plusChanceButton;
    [SerializeField] private GameObject goldIcon;
    [SerializeField] private TextMeshProUGUI goldCostTxt;
    [SerializeField] private Button confirmButton;
    [SerializeField] private Button closeButton;
    
    [SerializeField] private CraftingResult craftingResult;
    
    [SerializeField] private GameObject mask;

    private ItemId itemIdToCraft;
    private ItemData itemDataToCraft;
    /// <summary>
    /// Gold is an ordinary inventory item under this id, used both for the affordability check and
    /// the deduction.
    /// </summary>
    private ItemId goldItemId = new ItemId("Gold");

    private IArmoryModule armoryModule;
    private IInventoryModule inventoryModule;
    private CraftingCost craftingCost;

    private EHero currentHero;
    private EEquipmentType equipmentType;

    /// <summary>
    /// Controls hidden while the result plays and shown again by UpdateVisual.
    /// </summary>
    private List<GameObject> visualToHide = new List<GameObject>();

    /// <summary>
    /// Set by OnConfirmClick and read later by OnResultDone to choose between equipping and
    /// consuming.
    /// </summary>
    private bool isSuccess;

    public void Init(EHero hero, EEquipmentType equipmentType, ItemId itemId)
    {
        armoryModule = GameEngine.Module<IArmoryModule>();
        inventoryModule = GameEngine.Module<IInventoryModule>();
        currentHero = hero;
        this.equipmentType = equipmentType;
        itemIdToCraft = itemId;
        itemDataToCraft = inventoryModule.GetItemData(itemId);
        craftingCost = armoryModule.CraftingConfig.GetFirstCost(itemDataToCraft.Rarity);

        // Must be set before confirming, since the result view calls back here when it finishes.
        craftingResult.OnDone = OnResultDone;
        visualToHide = new List<GameObject>()
        {
            mask,
            goldIcon.gameObject,
            successChanceTitleTxt.gameObject,
            successChanceDescTxt.gameObject,
            minusChanceButton.gameObject,
            chancePercentTxt.gameObject,
            plusChanceButton.gameObject,
            goldCostTxt.gameObject,
            confirmButton.gameObject,
            closeButton.gameObject
        };
        
        UpdateVisual();

        // Replaces the first tier, so the gold later deducted is the auto-success tier's cost.
        craftingCost = armoryModule.CraftingConfig.GetCostForPercent(itemDataToCraft.Rarity, armoryModule.CraftingConfig.AutoSuccesPercent);
        OnConfirmClick();
    }

    private void OnResultDone()
    {
        RateGameManager.IncrementCraftingCount();
        if (isSuccess)
        {
            armoryModule.CraftAndEquip(currentHero, equipmentType, itemIdToCraft);
            AnalyticsManager.CraftSuccess();
        }
        else
        {
            armoryModule.ConsumeCraftingItemToCraftItem(itemIdToCraft);
            AnalyticsManager.CraftFailed();

        }
        // Gold is deducted on both outcomes, using whatever tier craftingCost holds when the
        // result finishes.
        inventoryModule.RemoveItemFromInventory(goldItemId, inventoryModule.GetPlayerInventoryId(), craftingCost.Cost, false);
        AnalyticsManager.GoldUseForCrafting(craftingCost.Cost);
        // The close button was hidden with the other controls, so it comes back only after the
        // delay.
        StartCoroutine(ShowCloseAfterDelay());
    }

    private IEnumerator ShowCloseAfterDelay()
    {
        yield return new WaitForSeconds(2f);
        closeButton.gameObject.SetActive(true);
    }

    private void ShowVisual(bool show)
    {
        foreach (GameObject visual in visualToHide)
        {
            visual.SetActive(show);
        }
    }

    private void UpdateVisual()
    {
        craftingResult.gameObject.SetActive(false);
       // A null neighbour means craftingCost is at that end of the tier range, which disables the
       // matching step button.
       CraftingCost previousCost = armoryModule.CraftingConfig.GetPreviousCost(itemDataToCraft.Rarity, craftingCost);
       CraftingCost nextCost = armoryModule.CraftingConfig.GetNextCost(itemDataToCraft.Rarity, craftingCost);

       minusChanceButton.interactable = previousCost != null;
       plusChanceButton.interactable = nextCost != null;
       chancePercentTxt.text = craftingCost.Percent + "%";
       goldCostTxt.text = craftingCost.Cost.ToString();
       int goldQuantity = inventoryModule.GetQuantity(goldItemId, inventoryModule.GetPlayerInventoryId());
       // For example, holding 500 gold against a 600 cost leaves confirm disabled.
       confirmButton.interactable = goldQuantity >= craftingCost.Cost;
       
       ShowVisual(true);
    }

    public void OnMinusButtonClick()
    {
        CraftingCost previousCost = armoryModule.CraftingConfig.GetPreviousCost(itemDataToCraft.Rarity, craftingCost);
        // Null means the lowest tier is already selected, so nothing changes.
        if (previousCost != null)
        {
            craftingCost = previousCost;
            UpdateVisual();
        }
    }

    public void OnPlusButtonClick()
    {
        CraftingCost nextCost = armoryModule.CraftingConfig.GetNextCost(itemDataToCraft.Rarity, craftingCost);
        if (nextCost != null)
        {
            craftingCost = nextCost;
            UpdateVisual();
        }
    }

    public void OnCancelClick()
    {
        // Only hides the popup; no gold or item is spent here.
        gameObject.SetActive(false);
        
    }

    public void OnConfirmClick()
    {
        // Success is fixed here, so the sound, result view and later equip all take the success
        // path.
        isSuccess = true;
        AnalyticsManager.CraftAdditionalChance(100);
        
        GameEngine.Module<ISoundModule>().PlaySound(new SoundId($"SFX_Crafting_{(isSuccess ?  "Success" : "Fail")}"));
        
        craftingResult.gameObject.SetActive(true);
        craftingResult.Init(itemIdToCraft, isSuccess);
        // Hides the mask and close button as well, until OnResultDone brings the close button
        // back.
        ShowVisual(false);
    }
}
