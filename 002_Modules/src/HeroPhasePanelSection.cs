/*
 * Hero phase section of the phase panel, showing action tokens and, in place of the action panel,
 * a loot picker. RegisterHeroPhaseToActionsDisplay subscribes to a HeroPhase's token events: init
 * rebuilds one PhaseIcon per token, each use lights the next icon in order, and updates dim the
 * move and action visuals. ShowLootSelection builds one clickable slot per unit of each loot item.
 * It reports the chosen set through the info's callback once lootToKeep slots are selected.
 */
using Core;
using Core.Interface;
using Modules.GamePhases;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HeroPhasePanelSection : PhasePanelSection
{
    #region Editor

    [SerializeField] private GameObject tokenLayout;
    [SerializeField] private GameObject tokenPrefab;

    [SerializeField] private PhaseActionVisual moveVisual;
    [SerializeField] private PhaseActionVisual actionVisual;

    [SerializeField] private Button endOfTurnButton;

    [Header("Loot selection")]

    [SerializeField] private GameObject actionSelectionPanel;
    [SerializeField] private GameObject lootSelectionPanel;
    [SerializeField] private GameObject itemIconPrefab;
    [SerializeField] private GameObject lootLayout;

    #endregion

    #region Var

    /// <summary>
    /// Every loot slot spawned for the current selection, one per unit of quantity; emptied
    /// together with the loot layout.
    /// </summary>
    private List<SelectItemPopupItemSlot> itemSlots = new List<SelectItemPopupItemSlot>();
    /// <summary>
    /// Slots currently chosen, in click order; its count never goes above
    /// lootSelectionInfo.lootToKeep.
    /// </summary>
    private List<SelectItemPopupItemSlot> itemSlotSelected = new List<SelectItemPopupItemSlot>();
    private SelectItemPopupInfo lootSelectionInfo;
    
    /// <summary>
    /// Index into tokens of the next icon to light; reset to 0 whenever the tokens are rebuilt on
    /// init.
    /// </summary>
    private int currentTokenIndex;

    private List<PhaseIcon> tokens = new List<PhaseIcon>();

    private bool isLootSelectionShowing;
    public bool IsLootSelectionShowing
    {
        get => isLootSelectionShowing;
    }

    #endregion

    protected override void Awake()
    {
        base.Awake();

        // Starts in the action view with an empty loot panel, so IsLootSelectionShowing stays
        // false until ShowLootSelection.
        HideLootSelection();
    }

    public void RegisterHeroPhaseToActionsDisplay(HeroPhase heroPhase)
    {
        heroPhase.OnActionTokensInitEvent += OnActionsInit;
        heroPhase.OnActionTokenAddedEvent += OnActionTokenAdded;
        heroPhase.OnActionTokenUsedEvent += OnActionTokenUsed;
        heroPhase.OnActionTokensUpdateEvent += OnActionTokenUpdated;
    }

    public void UnregisterHeroPhaseToActionsDisplay(HeroPhase heroPhase)
    {
        heroPhase.OnActionTokensInitEvent -= OnActionsInit;
        heroPhase.OnActionTokenAddedEvent -= OnActionTokenAdded;
        heroPhase.OnActionTokenUsedEvent -= OnActionTokenUsed;
        heroPhase.OnActionTokensUpdateEvent -= OnActionTokenUpdated;
    }

    public Button GetEndOfTurnButton()
    {
        return endOfTurnButton;
    }

    protected override void Clear()
    {
        // Runs when the section's outro raises OutroEnd, so the token icons disappear only after
        // the hide animation.
        ClearTokens();

        base.Clear();
    }

    #region Token logic

    /// <summary>
    /// Builds one unlit icon per token whatever its type, puts both visuals back on the default
    /// sprite and restarts counting at the first icon.
    /// </summary>
    private void OnActionsInit(List<ActionToken> actions)
    {
        ClearTokens();

        foreach (ActionToken a in actions)
        {
            AddToken();
        }

        moveVisual.Init(false);
        actionVisual.Init(false);

        currentTokenIndex = 0;
    }

    /// <summary>
    /// Ignores which token or type was used, because icons are lit strictly in order; e.g. after
    /// three uses, icons 0, 1 and 2 are lit and currentTokenIndex is 3.
    /// </summary>
    private void OnActionTokenUsed(ActionToken actionToken, ActionTokenType actionType)
    {
        tokens[currentTokenIndex].ToggleActivation(true);
        currentTokenIndex++;
    }

    /// <summary>
    /// A MoveOrAction token counts for both visuals, so with only that one left neither is dimmed.
    /// With only a Move token left, the action visual shows the used sprite and the move visual
    /// stays default.
    /// </summary>
    private void OnActionTokenUpdated(List<ActionToken> availableActions)
    {
        bool hasAction = availableActions.Find(x => x.Type == ActionTokenType.MoveOrAction || x.Type == ActionTokenType.Action) != null;

        if (!hasAction)
            actionVisual.UseAction();
        else
            actionVisual.Init(false);

        bool hasMove = availableActions.Find(x => x.Type == ActionTokenType.Move || x.Type == ActionTokenType.MoveOrAction) != null;

        if(!hasMove)
            moveVisual.UseAction();
        else
            moveVisual.Init(false);
    }

    private void OnActionTokenAdded(ActionToken action)
    {
        AddToken();
    }

    /// <summary>
    /// Added tokens go to the end of both the layout and the list, after the init tokens, so they
    /// are lit last.
    /// </summary>
    private void AddToken()
    {
        GameObject token = Instantiate(tokenPrefab);
        token.transform.SetParent(tokenLayout.transform);
        token.transform.localScale = Vector3.one;
        token.transform.localPosition = Vector3.zero;

        PhaseIcon phaseIcon = token.GetComponent<PhaseIcon>();
        phaseIcon.ToggleActivation(false);

        tokens.Add(phaseIcon);
    }

    /// <summary>
    /// Destroys every child under the layout, not only tracked icons. Destroy takes effect later in
    /// the frame, but the list is emptied at once so new icons start at index 0.
    /// </summary>
    private void ClearTokens()
    {
        foreach (Transform child in tokenLayout.transform)
        {
            if (child != null)
                Destroy(child.gameObject);
        }

        tokens.Clear();
    }

    #endregion

    #region Loot selection

    public void ShowLootSelection(SelectItemPopupInfo info)
    {
        isLootSelectionShowing = true;

        lootSelectionInfo = info;

        CreateLootItemsSlots();
        
        actionSelectionPanel.SetActive(false);
        lootSelectionPanel.SetActive(true);
    }

    public void HideLootSelection()
    {
        isLootSelectionShowing = false;

        actionSelectionPanel.SetActive(true);
        lootSelectionPanel.SetActive(false);

        ClearLootPanel();

        // Dropped after the panel is cleared, so CreateLootItemsSlots builds nothing until new
        // info arrives.
        lootSelectionInfo = null;
    }

    private void CreateLootItemsSlots()
    {
        ClearLootPanel();

        if (lootSelectionInfo != null)
        {
            foreach (var item in lootSelectionInfo.lootInfo.Items)
            {
                // Splits each stack into single units; e.g. an item with Quantity 3 gives three
                // slots, each set to quantity 1.
                for (int i = item.Quantity; i > 0; i--)
                {
                    GameObject itemIcon = GameObject.Instantiate(itemIconPrefab);
                    itemIcon.transform.SetParent(lootLayout.transform);
                    itemIcon.transform.localPosition = Vector3.zero;
                    itemIcon.transform.localScale = Vector3.one;
                    itemIcon.SetActive(true);

                    SelectItemPopupItemSlot popupItem = itemIcon.GetComponent<SelectItemPopupItemSlot>();
                    popupItem.SetItem(item.ItemId, 1);
                    popupItem.OnSelected += OnLootItemSelected;

                    itemSlots.Add(popupItem);
                }
            }
        }
    }

    /// <summary>
    /// Toggles the clicked slot and refuses new picks once lootToKeep are chosen. The completion
    /// check runs after every click: with lootToKeep 2, the second pick fires OnLootSelected with
    /// both items. A click on a third, unselected slot then changes nothing but fires it again with
    /// the same two.
    /// </summary>
    private void OnLootItemSelected(SelectItemPopupItemSlot selected)
    {
        if (selected.IsSelected)
        {
            selected.Unselect();
            itemSlotSelected.Remove(selected);
        }
        else
        {
            if (itemSlotSelected.Count < lootSelectionInfo.lootToKeep)
            {
                selected.Select();
                itemSlotSelected.Add(selected);
            }
        }

        if (itemSlotSelected.Count == lootSelectionInfo.lootToKeep)
        {
            Modules.Reward.LootInfo results = new Modules.Reward.LootInfo();
            foreach (var item in itemSlotSelected)
            {
                // Each kept slot adds its own item id and quantity to the result.
                results.AddItem(item.ItemData.Id, item.Quantity);
            }
            
            lootSelectionInfo.OnLootSelected.Invoke(results);
        }
    }

    /// <summary>
    /// Also empties the selection, so a rebuilt panel starts with nothing chosen.
    /// </summary>
    private void ClearLootPanel()
    {
        foreach (Transform child in lootLayout.transform)
        {
            if (child != null)
                Destroy(child.gameObject);
        }

        itemSlots.Clear();
        itemSlotSelected.Clear();
    }
    

    #endregion
}
