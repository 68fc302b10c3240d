/*
 * Lets the player pick exactly lootToKeep items out of a loot. Show stores the info, rebuilds one
 * slot per unit of each loot item and hides the confirm button. Slot clicks come back through
 * OnItemSelected, which toggles the selection within the limit and shows confirm only when the
 * count matches. OnConfirmClick then builds a new LootInfo from the selected slots and passes it
 * to the caller's callback.
 */
using System;
using System.Collections.Generic;
using Core.Interface;
using Modules.Inventory;
using Modules.Reward;
using UnityEngine;

public class SelectItemPopup : MonoBehaviour, IScreen
{
    [SerializeField]
    private GameObject itemIconPrefab;
    [SerializeField]
    private GameObject confirmBtn;

    private SelectItemPopupInfo popupInfo;
    
    [SerializeField]
    private GameObject layout;

    private List<SelectItemPopupItemSlot> itemSlots = new List<SelectItemPopupItemSlot>();
    private List<SelectItemPopupItemSlot> itemSlotSelected = new List<SelectItemPopupItemSlot>();
    //-------------------- IScreen --------------------
    public GameObject GameObject
    {
        get { return gameObject; }
    }

    public Coroutine Hide()
    {
        return null;
    }

    public void HideImmediate()
    {

    }

    public Coroutine Show(params object[] param)
    {
        confirmBtn.SetActive(false);
        
        // With any other parameter count the previous info is kept and its slots are rebuilt.
        if (param.Length == 1)
        {
            popupInfo = param[0] as SelectItemPopupInfo;
        }

        if (popupInfo != null)
        {
            // Slots and selections from an earlier showing are removed before the items are listed again.
            foreach (SelectItemPopupItemSlot oldSlot in itemSlots)
            {
                Destroy(oldSlot.gameObject);
            }
            itemSlots.Clear();
            itemSlotSelected.Clear();
            CreateItemSlots();
        }

        return null;
    }

    public Coroutine ShowImmediate(params object[] param)
    {
        return Show(param);
    }
    
    private void CreateItemSlots()
    {
        if (popupInfo != null)
        {
            // An item with quantity 3 yields three slots of quantity 1 each, so units of one item
            // are chosen separately; quantity 0 yields none.
            foreach (ItemLoot item in popupInfo.lootInfo.Items)
            {
                // create n slots based on quantity
                for (int i = item.Quantity; i > 0; i--)
                {

                    GameObject itemSlotGo = Instantiate(itemIconPrefab);
                    itemSlotGo.transform.SetParent(layout.transform);
                    itemSlotGo.transform.localPosition = Vector3.zero;
                    itemSlotGo.transform.localScale = Vector3.one;
                    itemSlotGo.SetActive(true);
                
                    SelectItemPopupItemSlot itemSlot = itemSlotGo.GetComponent<SelectItemPopupItemSlot>();
                    
                    itemSlot.SetItem(item.ItemId, 1);
                    // Only new slots are subscribed, because Show destroys the old ones before
                    // this runs.
                    itemSlot.OnSelected += OnItemSelected;
                    
                    itemSlots.Add(itemSlot);
                }
            }
        }
    }

    private void OnItemSelected(SelectItemPopupItemSlot selected)
    {
        if (selected.IsSelected)
        {
            selected.Unselect();
            // selected is already selected so unselect
            itemSlotSelected.Remove(selected);
        }
        else
        {
            // At the limit a click on an unselected slot is ignored until another is unselected:
            // with lootToKeep 2 and two chosen, a third click does nothing.
            if (itemSlotSelected.Count < popupInfo.lootToKeep)
            {
                // select only if it is not past the loot limit
                selected.Select();
                itemSlotSelected.Add(selected);
            }
        }

        UpdateConfirmButton();
    }

    private void UpdateConfirmButton()
    {
        // Shown only on an exact match with lootToKeep.
        confirmBtn.SetActive(itemSlotSelected.Count == popupInfo.lootToKeep);
    }

    public void OnConfirmClick()
    {
        // Nothing happens unless the selection count matches lootToKeep.
        if (itemSlotSelected.Count == popupInfo.lootToKeep)
        {
            LootInfo retvalLoot = new LootInfo();
            foreach (SelectItemPopupItemSlot slot in itemSlotSelected)
            {
                // Each selected slot adds its item with quantity 1, so two slots of one item add
                // it twice.
                retvalLoot.AddItem(slot.ItemData.Id, slot.Quantity);
            }
            
            popupInfo.OnLootSelected(retvalLoot);
        }
    }
}

public class SelectItemPopupInfo
{
    public LootInfo lootInfo;
    public Action<LootInfo> OnLootSelected;
    public int lootToKeep = 1;
}
