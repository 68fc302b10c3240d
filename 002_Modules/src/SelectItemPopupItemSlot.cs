/*
 * One selectable item entry in the selection popup. SetItem looks up the item data, shows its icon
 * and quantity and sets up a tooltip, adding the tooltip component on first use. Items marked for
 * power tooltips get an emptied tooltip at once and the attack spell tooltip after it loads.
 * Clicks raise OnSelected, and the popup decides whether to call Select or Unselect, which swap
 * the frame sprite.
 */
using System;
using Core.DataTypes;
using Core.Interface;
using Modules.Inventory;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SelectItemPopupItemSlot : MonoBehaviour
{
    [SerializeField]
    private Sprite normalState;
    [SerializeField]
    private Sprite selectedState;
    [SerializeField]
    private GameObject frame;
    [SerializeField]
    private IconItem iconItem;
    [SerializeField]
    private TextMeshProUGUI qntTxt;
    private bool isSelected = false;

    private ItemData itemData;
    private int quantity;

    private ToolTipDisplayer tooltipDisplayer;

    /// <summary>
    /// Starts with an empty handler so OnClick can raise it with no subscriber.
    /// </summary>
    public event Action<SelectItemPopupItemSlot> OnSelected = (a) => { };

    #region Properties

    public bool IsSelected
    {
        get { return isSelected; }
    }

    public ItemData ItemData
    {
        get { return itemData; }
    }
    
    public int Quantity
    {
        get { return quantity; }
    }

    #endregion


    public void SetItem(ItemId itemId, int quantity)
    {
        if (tooltipDisplayer == null)
        {
            // Added once per slot; later SetItem calls reuse it.
            tooltipDisplayer = gameObject.AddComponent<ToolTipDisplayer>();
            tooltipDisplayer.DisplayDirection = Modules.Board.EDirection.Bottom;
        }

        IInventoryModule inventory = GameEngine.Module<IInventoryModule>();
        itemData = inventory.GetItemData(itemId);
        
        this.quantity = quantity;
        iconItem.UpdateIcon(itemData.IconId);
        qntTxt.text = "x" + quantity;
        
        if (itemData.UsePowerTooltip)
        {
            // Cleared first so no earlier item's tooltip shows while the spell loads.
            tooltipDisplayer.InitWithItemDetail(null, null);
            GameEngine.CoroutineRunner.Invoke(UpdateVisualAsynch(itemData));
        }
        else
        {
            tooltipDisplayer.InitWithItemDetail(itemData, GameEngine.Module<IGamePhasesModule>().CurrentHero);
        }
    }

    private System.Collections.IEnumerator UpdateVisualAsynch(ItemData itemData)
    {
        IDatabasesHolder dbHolder = GameEngine.Module<IDatabasesHolder>();
        IGamePhasesModule gamePhasesModule = GameEngine.Module<IGamePhasesModule>();
        
        var attackspellRequest = dbHolder.GetAttackSpellRequest(itemData.AttackSpellId);
        // Waits for the attack spell request before reading its result.
        yield return attackspellRequest;
        var attackSpell = attackspellRequest.attackSpell;
        
        // The current hero is read once the load finishes, not when SetItem was called.
        tooltipDisplayer.InitWithSpell(attackSpell as Modules.AttackSpell.AttackSpell, gamePhasesModule.CurrentHero);
    }
    
    public void Select()
    {
        isSelected = true;
        UpdateFrame();
    }

    public void Unselect()
    {
        isSelected = false;
        UpdateFrame();
    }

    private void UpdateFrame()
    {
        Sprite s = isSelected ? selectedState : normalState;
        frame.GetComponent<Image>().sprite = s;
    }

    public void OnClick()
    {
        OnSelected(this);
    }
}
