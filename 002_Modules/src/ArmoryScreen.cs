/*
 * Drives the armory screen for one hero at a time. Show optionally takes the hero from its
 * argument, then Show_Routine loads that hero's entity, registers one handler per tab on
 * ArmoryTabSelector and opens the main-weapon tab. Each tab handler hides the open panel and fills
 * one panel from the IArmoryModule model for the current hero. OnCharacterClick swaps the hero,
 * reloads the entity and re-selects the current tab so the open panel rebuilds for the new hero.
 * heroIds, heroIcons and heroButtons are indexed in step, so index i means the same hero in each
 * array.
 */
using System;
using System.Collections;
using System.Linq;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Character;
using Modules.Inventory;
using UnityEngine;


public class ArmoryScreen : AnimateScreenBehaviour, IScreen
{
    public event Action OnCloseRequest = () => { };


    /// <summary>
    /// Alpha set on a hero button's CanvasGroup when that hero is selected; unselectedHeroAlpha is
    /// used for the others.
    /// </summary>
    [SerializeField] private float selectedHeroAlpha = 1;
    [SerializeField] private float unselectedHeroAlpha = 0.6f;
    [Header("Items")]
    [SerializeField] private ArmoryEquipmentPanel armoryEquipmentPanel;
    [SerializeField] private ArmoryInventoryPanel armoryInventoryPanel;
    [SerializeField] private ArmoryGeneralInfoPanel armoryGeneralInfoPanel;
    [SerializeField] private ArmoryTabSelector armoryTabSelector;
    [SerializeField] private HeroDisplayer heroDisplayer;
    [SerializeField] private GameObject tradePopup;
    [SerializeField] private EHero[] heroIds;
    [SerializeField] private HeroIcon[] heroIcons;
    [SerializeField] private Modules.Armory.ArmoryCraftHint[] armoryTabHints = null;
    [SerializeField] private CanvasGroup[] heroButtons = null;
    [SerializeField] private ArmoryCollectionPanel armoryCollectionPanel;
    [SerializeField] private CraftingPopup craftingPopup = null;

    /// <summary>
    /// Hero shown until Show receives an EHero or a hero button is clicked.
    /// </summary>
    private EHero currentHero = EHero.ArtusCimber;
    /// <summary>
    /// The one panel now visible; null until the first tab opens, and hidden before another panel
    /// is shown.
    /// </summary>
    private GameObject currentPanel;
    /// <summary>
    /// Latest entity request; LoadNewHero compares against it to drop the results of superseded
    /// requests.
    /// </summary>
    private IEntityRequest heroRequest;
    private BaseHero heroEntity;
    private int currentHeroIndex;
    /// <summary>
    /// Equipment type of the last equipment tab opened; it stays set while the inventory or
    /// general-info tab is showing and is passed to the crafting popup.
    /// </summary>
    private EEquipmentType currentEquipmentType;

    public GameObject GameObject
    {
        get { return gameObject; }
    }

    public Coroutine Hide()
    {
        return null;
    }

    public void HideImmediate()
    {  }

    public Coroutine Show(params object[] param)
    {
        AnimateIn();
        // Only a single EHero argument changes the hero, otherwise the previous hero stays. A hero
        // missing from heroIds gives IndexOf -1, so no button is highlighted.
        if (param.Length == 1 && param[0] is EHero)
        {
            currentHero = (EHero)param[0];
            currentHeroIndex = heroIds.ToList().IndexOf(currentHero);

            for (int i = 0; i < heroButtons.Count();i++)
            {
                SelectHeroButton(i, i == currentHeroIndex);
            }
            AnalyticsManager.HeroArmory(currentHero);
        }
        return StartCoroutine(Show_Routine());
    }

    public Coroutine ShowImmediate(params object[] param)
    {
        return Show(param);
    }

    private IEnumerator Show_Routine()
    {
        yield return LoadNewHero(currentHero);
        UpdateTabHints();
        armoryCollectionPanel.Hide(true);
        // Handlers are added only after the hero entity has loaded, because the inventory tab
        // reads heroEntity. ArmoryTabSelector must have run Awake by now, or no selector is found
        // and the listeners are dropped.
        armoryTabSelector.AddTabSelectedListener(ArmoryTabSelector.ETab.MAIN_WEAPON, OnTabMainWeapon);
        armoryTabSelector.AddTabSelectedListener(ArmoryTabSelector.ETab.SECONDARY_WEAPON, OnTabSecondaryWeapon);
        armoryTabSelector.AddTabSelectedListener(ArmoryTabSelector.ETab.ARMORS, OnTabArmors);
        armoryTabSelector.AddTabSelectedListener(ArmoryTabSelector.ETab.ACCESSORIES, OnTabAccessories);
        armoryTabSelector.AddTabSelectedListener(ArmoryTabSelector.ETab.INVENTORY, OnTabInventory);
        armoryTabSelector.AddTabSelectedListener(ArmoryTabSelector.ETab.GENERAL_INFO, OnTabGeneralInfo);

        // Fires OnTabMainWeapon through the listener just added, which opens the main-weapon
        // panel.
        armoryTabSelector.SelectTab(ArmoryTabSelector.ETab.MAIN_WEAPON);

        // heroIcons must hold at least as many entries as heroIds.
        for(int i =0;i<heroIds.Length;i++)
        {
            heroIcons[i].UpdateIcon(heroIds[i]);
        }
        var screenModule = GameEngine.Module<IScreenModule>();
        // The camera is perspective while the armory is open; OnDestroy switches it back to
        // orthographic.
        screenModule.SetCameraOrtho(false);
    }

    private void OnTabGeneralInfo(ArmoryTabSelector.ETab tab)
    {
        HideCurrentPanel();
        armoryGeneralInfoPanel.gameObject.SetActive(true);
        currentPanel = armoryGeneralInfoPanel.gameObject;
    }

    private void OnTabInventory(ArmoryTabSelector.ETab tab)
    {
        HideCurrentPanel();
        var model = GameEngine.Module<IArmoryModule>().GetArmoryInventoryPanelModel(currentHero, heroEntity);
        armoryInventoryPanel.SetModel(model);
        armoryInventoryPanel.gameObject.SetActive(true);
        currentPanel = armoryInventoryPanel.gameObject;
    }

    private void OnTabAccessories(ArmoryTabSelector.ETab tab)
    {
        ShowEquipmentPanel(EEquipmentType.ACCESSORY);
    }

    /// <summary>
    /// Shared by the four equipment tabs: it records the type for ShowCraftingPopup, then replaces
    /// the visible panel with the equipment panel built for the current hero and type.
    /// </summary>
    private void ShowEquipmentPanel(EEquipmentType type)
    {
        currentEquipmentType = type;
        HideCurrentPanel();
        ArmoryEquipmentPanelModel model = GameEngine.Module<IArmoryModule>().GetArmoryEquipmentPanelModel(currentHero, type);
        armoryEquipmentPanel.SetModel(model);
        armoryEquipmentPanel.gameObject.SetActive(true);
        currentPanel = armoryEquipmentPanel.gameObject;
    }

    private void HideCurrentPanel()
    {
        if (currentPanel != null)
        {
            currentPanel.SetActive(false);
        }
    }

    private void OnTabArmors(ArmoryTabSelector.ETab tab)
    {
        ShowEquipmentPanel(EEquipmentType.ARMOR);
    }

    private void OnTabSecondaryWeapon(ArmoryTabSelector.ETab tab)
    {
        ShowEquipmentPanel(EEquipmentType.SECONDARY_WEAPON);
    }

    private void OnTabMainWeapon(ArmoryTabSelector.ETab tab)
    {
        ShowEquipmentPanel(EEquipmentType.MAIN_WEAPON);
    }

    public void OnBackClick()
    {
        AnimateOut(new Action(() => 
        {
            OnCloseRequest();
        }));
    }

    public void OnCollectionClick()
    {
        // Skipped while the panel is already active, so repeated clicks neither log the view again
        // nor rebuild the panel.
        if (!armoryCollectionPanel.gameObject.activeInHierarchy)
        {
            AnalyticsManager.InventoryView();
            armoryCollectionPanel.SetModel();
            armoryCollectionPanel.Show();
        }
    }

    public void OnCollectionCloseClick()
    {
        armoryCollectionPanel.Hide(false);
    }


    #region CHARACTER_DISPLAY
    private IEnumerator LoadNewHero(EHero hero)
    {
        var heroId = HeroUtil.GetEntityId(hero);
        // Frees the displayed entity before the next request, but only if the latest request is
        // the one that produced it; before any hero is shown heroEntity is null and nothing is
        // freed.
        if (heroEntity != null && heroRequest.entity == heroEntity)
        {
            heroRequest.entity.Dispose();
        }
        var request = GameEngine.Module<IEntityModule>().GetEntityRequest(heroId);
        heroRequest = request;
        yield return request;

        // A request replaced by a newer one while loading frees its own entity and is not shown.
        if (heroRequest != request)
        {
            request.entity.Dispose();
            yield break;
        }

        // Only the latest request reaches this point, so the displayer and the general-info panel
        // show the newest hero.
        heroEntity = (BaseHero)request.entity;
        heroDisplayer.DisplayHero(heroEntity);
        armoryGeneralInfoPanel.SetHero(heroEntity);
    }

    public void OnCharacterClick(int index)
    {
        // Clicking the hero already shown does nothing and avoids a reload.
        if (currentHero == heroIds[index])
        {
            return;
        }

        // The old button is found by hero rather than by currentHeroIndex; -1, for a hero not in
        // the list, skips the reset.
        int lastHeroIndex = heroIds.ToList().IndexOf(currentHero);
        if (lastHeroIndex >= 0)
        {
            SelectHeroButton(lastHeroIndex, false);
        }

        currentHero = heroIds[index];
        SelectHeroButton(index, true);
        currentHeroIndex = index;

        // Tab hints switch at once, while the open panel refreshes only after the new entity has
        // loaded in CharacterClick_Routine.
        StartCoroutine(CharacterClick_Routine());
        UpdateTabHints();
        AnalyticsManager.HeroArmory(currentHero);
    }

    private void UpdateTabHints()
    {
        foreach (var tab in armoryTabHints)
        {
            tab.SwitchHero(currentHero);
        }
    }

    private void SelectHeroButton(int index, bool selected)
    {
        heroButtons[index].alpha = selected ? selectedHeroAlpha : unselectedHeroAlpha;
    }

    private IEnumerator CharacterClick_Routine()
    {
        yield return LoadNewHero(currentHero);
        UpdateCurrentTab();
    }

    private void UpdateCurrentTab()
    {
        // Re-selecting the same tab raises its handlers again, so the visible panel is rebuilt
        // with the new hero's model.
        armoryTabSelector.SelectTab(armoryTabSelector.SelectedTab);
    }
    #endregion

    public void OnTradeClick()
    {
        tradePopup.SetActive(true);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        armoryTabSelector.RemoveTabSelectedListener(ArmoryTabSelector.ETab.MAIN_WEAPON, OnTabMainWeapon);
        armoryTabSelector.RemoveTabSelectedListener(ArmoryTabSelector.ETab.SECONDARY_WEAPON, OnTabSecondaryWeapon);
        armoryTabSelector.RemoveTabSelectedListener(ArmoryTabSelector.ETab.ARMORS, OnTabArmors);
        armoryTabSelector.RemoveTabSelectedListener(ArmoryTabSelector.ETab.ACCESSORIES, OnTabAccessories);
        armoryTabSelector.RemoveTabSelectedListener(ArmoryTabSelector.ETab.INVENTORY, OnTabInventory);
        armoryTabSelector.RemoveTabSelectedListener(ArmoryTabSelector.ETab.GENERAL_INFO, OnTabGeneralInfo);

        // Disposes the entity of the latest request, whether or not it was ever displayed.
        if (heroRequest != null && heroRequest.entity != null)
        {
            heroRequest.entity.Dispose();
        }
        var screenModule = GameEngine.Module<IScreenModule>();
        screenModule.SetCameraOrtho(true);
    }

    public void ShowCraftingPopup(ItemId itemId)
    {
        // The popup is activated before Init and gets the last equipment type opened, which need
        // not be the visible tab.
        craftingPopup.gameObject.SetActive(true);
        craftingPopup.Init(currentHero, currentEquipmentType, itemId);
    }


}
