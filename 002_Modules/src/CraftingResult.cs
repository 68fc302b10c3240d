/*
 * Plays the crafting result popup. Init fills in the localized titles, the crafted item's icon and
 * three recipe icons, activates the object and runs an animator sequence that calls OnDone four
 * seconds later.
 */
using Core.DataTypes;
using Core.Interface;
using Modules.Inventory;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class CraftingResult : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI successTxt;

    [SerializeField]
    private TextMeshProUGUI failTxt;

    [SerializeField]
    private IconItem itemIcon;

    [SerializeField]
    private List<IconItem> recipeIcons;

    [SerializeField]
    private Animator animator;

    /// <summary>
    /// Starts as an empty delegate so it can be invoked with no subscriber.
    /// </summary>
    public System.Action OnDone = delegate
    {
    };

    private bool success;

    public void Init(ItemId itemId, bool success)
    {
        this.success = success;

        successTxt.text = I2.Loc.LocalizationManager.GetTermTranslation("Armory/CraftPopup/SuccessTitle_ID");
        failTxt.text = I2.Loc.LocalizationManager.GetTermTranslation("Armory/CraftPopup/FailTitle_ID");

        var inventoryModule = GameEngine.Module<IInventoryModule>();

        var equipmentData = inventoryModule.GetItemData(itemId) as Modules.Armory.EquipmentData;

        itemIcon.UpdateIcon(equipmentData.IconId);

        // Reads requirements 0 to 2, so the recipe needs at least three requirements and
        // recipeIcons at least three entries.
        for (int i = 0; i < 3; i++)
        {
            var recipeItem = inventoryModule.GetItemData(equipmentData.Recipe.Requirements[i].CraftItemId);
            recipeIcons[i].UpdateIcon(recipeItem.IconId);
        }

        // Activated first because a coroutine cannot start on an inactive object.
        gameObject.SetActive(true);
        StartCoroutine(StartVFXFlow());
    }

    private IEnumerator StartVFXFlow()
    {
        animator.SetTrigger("Start");

        if (success)
        {
            animator.SetTrigger("Success");
        }
        else
        {
            animator.SetTrigger("Fail");
        }

        // A fixed wait: OnDone fires after four seconds whatever state the animator is in.
        yield return new WaitForSeconds(4);

        OnDone();
    }
}
