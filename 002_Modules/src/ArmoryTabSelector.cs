/*
 * Keeps one highlighted tab among the ArmoryTab buttons and routes tab selection to per-tab
 * listeners. Awake builds one TabSelector per ETab value. Each selector forwards its ArmoryTab's
 * click, or a SelectTab call, to OnTabSelected and to listeners added through
 * AddTabSelectedListener. OnTabSelected moves the highlight by sending a pointer-exit to the old
 * tab's Button and selecting the new one. Update re-selects that Button every frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ArmoryTabSelector : MonoBehaviour
{
    public enum ETab
    {
        MAIN_WEAPON,
        SECONDARY_WEAPON,
        ARMORS,
        ACCESSORIES,
        INVENTORY,
        GENERAL_INFO
    }

    [SerializeField]
    private List<ArmoryTab> tabs = new List<ArmoryTab>();

    /// <summary>
    /// Starts as MAIN_WEAPON, the enum's default value, before any tab is chosen.
    /// </summary>
    private ETab selectedTab;

    private class TabSelector
    {
        /// <summary>
        /// Starts with a no-op handler, so raising it never throws on null.
        /// </summary>
        private event Action<ETab> onTabSelected = a => {  };
        public ArmoryTab Tab { get; private set; }


        public TabSelector(ArmoryTab tab)
        {
            Tab = tab;
            if (tab != null)
            {
                tab.OnTabClickEvent += OnTabClick;
            }
        }

        private void OnTabClick()
        {
            onTabSelected(Tab.Tab);
        }

        public void AddListener(Action<ETab> callback)
        {
            onTabSelected += callback;
        }

        public void RemoveListener(Action<ETab> callback)
        {
            onTabSelected -= callback;
        }

        public void SelectTab()
        {
            onTabSelected(Tab.Tab);
        }

        public void Dispose()
        {
            if (Tab != null)
            {
                Tab.OnTabClickEvent -= OnTabClick;
            }
        }
    }
    private List<TabSelector> tabSelectors = new List<TabSelector>();

    /// <summary>
    /// Registered first in Awake, so on each selector it runs before listeners added later, such as
    /// ArmoryScreen's panel handlers; SelectedTab already holds the new tab when they run.
    /// </summary>
    private void OnTabSelected(ETab tab)
    {
        SelectTab(selectedTab, false);
        selectedTab = tab;
        SelectTab(selectedTab, true);
    }

    private void OnDestroy()
    {
        foreach (var tabSelector in tabSelectors)
        {
            tabSelector.RemoveListener(OnTabSelected);
        }
    }

    public void SelectTab(ETab tab)
    {
        // Skips selectors with a null Tab, i.e. an ETab value that has no ArmoryTab in the list.
        var selector = tabSelectors.Find(x => x.Tab != null && x.Tab.Tab == tab);
        if (selector != null)
        {
            selector.SelectTab();
        }
    }

    public ETab SelectedTab
    {
        get { return selectedTab; }
    }

    /// <summary>
    /// Re-selecting every frame gives the selection back to the current tab's Button whenever
    /// another object takes it.
    /// </summary>
    public void Update()
    {
        SelectTab(selectedTab, true);
    }
    


    private void SelectTab(ETab tab, bool selected)
    {
        // Skipped when no ArmoryTab in the list has this ETab; throws when it has no Button.
        var armoryTab = tabs.FirstOrDefault(x => x.Tab == tab);
        if (armoryTab == null)
        {
            return;
        }
        var button = armoryTab.GetComponent<Button>();
        if (selected)
        {
            button.Select();
        }
        else
        {
            // A synthetic pointer-exit clears the old button's hover state.
            PointerEventData pointerEventData = new PointerEventData(EventSystem.current);
            ExecuteEvents.Execute(button.gameObject, pointerEventData, ExecuteEvents.pointerExitHandler);
        }
    }

    private void Awake()
    {
        foreach (var tab in Enum.GetValues(typeof(ETab)))
        {
            // Tab is null for an ETab with no ArmoryTab in the list; such selectors exist, but
            // GetTabSelector never returns them.
            tabSelectors.Add(new TabSelector(tabs.Find(x => x.Tab == (ETab)tab)));
        }

        foreach (var tabSelector in tabSelectors)
        {
            tabSelector.AddListener(OnTabSelected);
        }
    }

    private TabSelector GetTabSelector(ETab tab)
    {
        return tabSelectors.Find(x => x.Tab != null && x.Tab.Tab == tab);
    }

    public void AddTabSelectedListener(ETab tab, Action<ETab> callback)
    {
        var tabSelector = GetTabSelector(tab);
        if (tabSelector != null)
        {
            tabSelector.AddListener(callback);
        }
    }

    public void RemoveTabSelectedListener(ETab tab, Action<ETab> callback)
    {
        
        var tabSelector = GetTabSelector(tab);
        if (tabSelector != null)
        {
            
            tabSelector.RemoveListener(callback);
        }
    }

}
