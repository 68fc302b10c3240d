/*
 * Fills one loot row with an item's icon, its localized name followed by the localized rarity in
 * parentheses, and its quantity as "x" plus the number. Rarity lets YourLootPanel pick the row
 * prefab that matches the item's rarity.
 */
using Core.Enum;
using I2.Loc;
using Modules.Inventory;
using Modules.Reward;
using TMPro;
using UnityEngine;

public class YourLootItem : MonoBehaviour
{
    [SerializeField] private ERarity                rarity;
    [SerializeField] private IconItem               icon;
    [SerializeField] private TextMeshProUGUI        nameTxt;
    [SerializeField] private TextMeshProUGUI        quantityTxt;
    
    public ERarity Rarity
    {
        get { return rarity; }
    }
    
    public void Init(ItemData itemData, int quantity)
    {
        icon.UpdateIcon(itemData.IconId);
        
        string rarityText = LocalizationManager.GetTermTranslation(ItemUtil.GetRarityLoc(itemData.Rarity));
        // A name "Iron" with rarity text "Rare" shows "Iron (Rare)"; a quantity of 5 shows "x5".
        nameTxt.text = LocalizationManager.GetTermTranslation(itemData.NameLocId) + " (" + rarityText + ")";
        quantityTxt.text = "x" + quantity;
    }
}
