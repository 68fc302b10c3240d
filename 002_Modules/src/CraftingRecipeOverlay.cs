/*
 * Shows what crafting an armory item costs: one slot per recipe requirement with its icon, the
 * quantity needed and how many the player's inventory holds, plus the gold cost. SetModel stores
 * the model and rebuilds everything at once; nothing refreshes later unless SetModel is called
 * again. Slots turn grey and the stock text turns red when the player holds fewer than required.
 * When the model has no recipe, Update deactivates the overlay on the next frame and keeps it off.
 */
using Core.Interface;
using Modules.Inventory;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CraftingRecipeOverlay : MonoBehaviour
{
    private ArmoryEquipmentModel model;

    [SerializeField]
    private System.Collections.Generic.List<RecipeNeededVisual> recipeNeededVisual;

    [SerializeField]
    private TextMeshProUGUI goldNeeded;

    /// <summary>
    /// Stock text colors: green when the player holds enough, red when not.
    /// </summary>
    private static Color inStockTextColor = new Color(0.3647059f, 0.90588236f, 0f);

    private static Color notInStockTextColor = new Color(0.9843137f, 0f, 0f);

    /// <summary>
    /// Icon and frame tint: plain white when enough, half grey when not.
    /// </summary>
    private static Color hasEnoughColor = new Color(1f, 1f, 1f, 1f);

    private static Color hasNotEnoughColor = new Color(0.5f, 0.5f, 0.5f);

    /// <summary>
    /// Set from whether the model has a recipe, and read every frame by Update.
    /// </summary>
    private bool canBeShown;

    public void SetModel(ArmoryEquipmentModel model)
    {
        this.model = model;
        UpdateVisual();
    }

    /// <summary>
    /// Slot i shows requirement i; slots past the requirement count are hidden. With no recipe,
    /// canBeShown is cleared and Update hides the overlay.
    /// </summary>
    private void UpdateVisual()
    {
        var recipe = model.recipe;
        canBeShown = recipe != null;

        if (recipe != null)
        {
            var inventoryModule = GameEngine.Module<IInventoryModule>();
            for (int i = 0; i < recipeNeededVisual.Count; i++)
            {
                RecipeNeededVisual visual = recipeNeededVisual[i];

                if (i < recipe.Requirements.Count)
                {
                    Modules.Armory.RecipeRequirement requirement = recipe.Requirements[i];
                    
                    CraftingItemData craftingItemData = inventoryModule.GetItemData(requirement.CraftItemId) as CraftingItemData;

                    // If the item isn't crafting data, the slot is left as it was, neither
                    // refreshed nor hidden.
                    if (craftingItemData != null)
                    {
                        visual.IconItem.gameObject.SetActive(true);
                        visual.QntNeeded.gameObject.SetActive(true);
                        visual.QntInStock.gameObject.SetActive(true);
                        
                        int currentCraft = inventoryModule.GetQuantity(craftingItemData.Id, inventoryModule.GetPlayerInventoryId());

                        visual.IconItem.UpdateIcon(craftingItemData.IconId);

                        // Example: a requirement quantity of 3 with 5 in the player inventory
                        // gives hasEnough true, the text "x3", and a green stock text of "5" above
                        // the localized in-stock term.
                        bool hasEnough = currentCraft >= requirement.Quantity;
                        Color enoughColor = hasEnough ? hasEnoughColor : hasNotEnoughColor;
                        Color enoughColorText = hasEnough ? inStockTextColor : notInStockTextColor;
                        visual.QntInStock.color = enoughColorText;
                        visual.Icon.color = enoughColor;
                        visual.Frame.color = enoughColor;
                        visual.QntNeeded.text = "x" + requirement.Quantity;
                        visual.QntInStock.text = currentCraft + "\n" + I2.Loc.LocalizationManager.GetTermTranslation("Armory/RecipeOverlay/InStockDescription_ID");
                    }    
                }
                else
                {
                    visual.IconItem.gameObject.SetActive(false);
                    visual.QntNeeded.gameObject.SetActive(false);
                    visual.QntInStock.gameObject.SetActive(false);
                }
            }
        }

        // Runs even when there is no recipe, so the model's item must still resolve in the
        // inventory.
        UpdateRequiredGold();
    }

    private void UpdateRequiredGold()
    {
        var item = GameEngine.Module<IInventoryModule>().GetItemData(model.itemId);
        var armoryModule = GameEngine.Module<IArmoryModule>();
        // The gold shown is the cost for the item's rarity at the crafting config's
        // automatic-success percentage.
        var cost = armoryModule.CraftingConfig.GetCostForPercent(item.Rarity, armoryModule.CraftingConfig.AutoSuccesPercent);
        goldNeeded.text = cost.Cost.ToString();
    }

    /// <summary>
    /// Checked every frame, so activating the overlay while it has no recipe is undone on the next
    /// Update.
    /// </summary>
    private void Update()
    {
        if (!canBeShown && gameObject.activeSelf)
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// References for one requirement slot; Frame and Icon may be left unassigned and are then
    /// looked up by name.
    /// </summary>
    [System.Serializable]
    public class RecipeNeededVisual
    {
        [SerializeField]
        private IconItem iconItem;

        [SerializeField]
        private TextMeshProUGUI qntNeeded;

        [SerializeField]
        private TextMeshProUGUI qntInStock;

        [SerializeField]
        private TextMeshProUGUI inStockTxt;

        [SerializeField]
        private Image frame;

        [SerializeField]
        private Image icon;

        public Image Frame
        {
            get
            {
                // Looks for a sibling named "Frame" under the icon item's parent and caches it for
                // later calls.
                if (frame == null)
                {
                    frame = iconItem.gameObject.transform.parent.Find("Frame").GetComponent<Image>();
                }
                return frame;
            }
        }

        public IconItem IconItem
        {
            get
            {
                return iconItem;
            }
        }

        public Image Icon
        {
            get
            {
                // Same lookup as Frame, using a sibling named "ImgPower".
                if (icon == null)
                {
                    icon = iconItem.gameObject.transform.parent.Find("ImgPower").GetComponent<Image>();
                }
                return icon;
            }
        }

        public TextMeshProUGUI QntNeeded
        {
            get
            {
                return qntNeeded;
            }
        }

        public TextMeshProUGUI QntInStock
        {
            get
            {
                return qntInStock;
            }
        }

        public TextMeshProUGUI InStockTxt
        {
            get
            {
                return inStockTxt;
            }
        }

    }
}
