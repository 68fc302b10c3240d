/*
 * Plays one loot reveal. It shows the item and/or gold, triggers the ShowLoot animation, waits for
 * the appear event, holds for one second, triggers CloseLoot, waits for the close event and then
 * hides. The returned Coroutine lets callers yield until the whole sequence is done.
 */
using Core.Interface;
using Modules.Inventory;
using Modules.Reward;
using System.Collections;
using UnityEngine;
using TMPro;
using Core.DataTypes;

public class LootPanel : MonoBehaviour {
    [SerializeField] private Animator animator;
    [SerializeField] private GameObject itemContainer;
    [SerializeField] private IconItem itemIcon;
    [SerializeField] private TextMeshProUGUI itemTxt;
    [SerializeField] private TextMeshProUGUI itemQntTxt;

    [SerializeField] private GameObject goldContainer;
    [SerializeField] private TextMeshProUGUI goldQntTxt;
    
    private bool lootDone = false;
    private bool lootClose = false;

    public Coroutine ShowLoot(ItemLoot itemLoot, int goldQnt = 0) {
        // The object is activated first because coroutines cannot start on an inactive GameObject.
        gameObject.SetActive(true);
        itemContainer.SetActive(false);
        goldContainer.SetActive(false);
        return StartCoroutine(ShowLoot_Internal(itemLoot.ItemId, itemLoot.Quantity, goldQnt));
    }

    public IEnumerator ShowLoot_Internal(ItemId itemId, int itemQnt, int goldQnt) {
        lootDone = false;
        lootClose = false;

        // A null id shows only gold, and a gold amount of zero or less shows only the item.
        if (itemId != null) {
            itemContainer.SetActive(true);

            var inventoryModule = GameEngine.Module<IInventoryModule>();
            var data = inventoryModule.GetItemData(itemId);

            itemIcon.UpdateIcon(data.IconId);
            itemTxt.text = I2.Loc.LocalizationManager.GetTermTranslation(data.NameLocId);
            // A quantity of 3 displays as "x3".
            itemQntTxt.text = "x" + itemQnt;
        }

        if (goldQnt > 0) {
            goldContainer.SetActive(true);
            goldQntTxt.text = goldQnt.ToString();
        }

        var evt = animator.GetComponent<TriggerAnimationEvent>();
        // Subscribing per call and unsubscribing at the end keeps handlers from piling up across
        // repeated reveals.
        evt.AnimationStepReached += OnLootAnimStepReached;
        animator.SetTrigger("ShowLoot");

        while (!lootDone) {
            yield return null;
        }

        // This is a one-second wait in scaled time, so it pauses while the time scale is zero.
        yield return new WaitForSeconds(1);

        animator.SetTrigger("CloseLoot");

        while (!lootClose) {
            yield return null;
        }

        evt.AnimationStepReached -= OnLootAnimStepReached;

        gameObject.SetActive(false);
    }

    /// <summary>
    /// The event flags are reset at the start of each reveal and set here to release the waiting
    /// loops.
    /// </summary>
    void OnLootAnimStepReached(object sender, string trigger) {
        if (trigger == "OnLootAppearDone") {
            lootDone = true;
        }
        if (trigger == "OnLootClose") {
            lootClose = true;
        }
    }
}
