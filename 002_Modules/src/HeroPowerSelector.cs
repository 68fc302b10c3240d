/*
 * Lets the player assign attack spells to a hero's spell slots. SwitchHero reads the hero's power
 * configuration, loads every available spell through database requests one after another, shows
 * the slots whose type has at least one spell, then opens slot 1. Opening a slot rebuilds the list
 * of AttackSpellItem entries for that slot's power type and subtype, highlights the matching
 * section and disables that slot's button. Choosing an entry asks the configuration to switch the
 * slot's spell; on success the icon, tooltip and selection marks are refreshed. ClearList and
 * OnDestroy release the entries, requests and slot icons.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.AttackSpell;
using Modules.Character;
using Modules.Database;
using Modules.GamePhases;
using Modules.Progression;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HeroPowerSelector : MonoBehaviour
{
    /// <summary>
    /// slots, slotIcons and toolTipDisplayers are indexed in parallel by slot number, and the three
    /// section arrays are indexed in parallel by section.
    /// </summary>
    [SerializeField] private GameObject[] slots;
    [SerializeField] private IconItem[] slotIcons;
    [SerializeField] private ToolTipDisplayer[] toolTipDisplayers;
    [SerializeField] private GameObject itemPrefab;
    [SerializeField] private Transform contentParent;
    [SerializeField] private ScrollRect contentScrollRect;

    [SerializeField] private EPowerType[] sectionCorrespondingPower;
    [SerializeField] private Image[] sectionLayout;
    [SerializeField] private TextMeshProUGUI[] sectionTitles;
    [SerializeField] private Color sectionSelectedColor;
    [SerializeField] private Sprite sectionSelectedSprite;
    [SerializeField] private Sprite sectionNotSelectedSprite;
    
    [SerializeField] ContentSizeFitter sizeFitter;

    private List<AttackSpellItem> spellItems = new List<AttackSpellItem>();

    /// <summary>
    /// Every request made while loading spells is kept here so ClearSpellDatabase can dispose it.
    /// </summary>
    private List<IAttackSpellRequest> spellRequests = new List<IAttackSpellRequest>();

    private ReadOnlyCollection<HeroAttackSpellEntry> heroSpellSlots;

    private BaseHero source;
    private IHeroPowerConfiguration heroPowerConfiguration;

    List<AttackSpell> spells = new List<AttackSpell>();

    /// <summary>
    /// After one frame the horizontal fit mode is set to another value and back, which marks the
    /// fitter's layout for rebuild once the content exists.
    /// </summary>
    IEnumerator Start()
    {
        yield return null;
        sizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
        sizeFitter.horizontalFit = ContentSizeFitter.FitMode.MinSize;
    }

    /// <summary>
    /// Runs as a coroutine and must run to completion, because the slot display and list are built
    /// only after all spell requests finish.
    /// </summary>
    public IEnumerator SwitchHero(BaseHero hero)
    {
        
        source = hero;

        heroPowerConfiguration = GameEngine.Module<IProgressionModule>().HeroesProgression.GetHeroPowerConfiguration(source.Id);

        yield return GetHeroAttackSpells();
        UpdateDisplayedSlots();

        if (contentParent != null)
        {
            // Slot 1 is opened by default, which requires the slot configuration to have at least
            // two entries.
            OnSlotClick(1);
        }
    }

    IEnumerator GetHeroAttackSpells()
    {
        spells.Clear();
        // Requests are awaited one at a time, so spells keeps the order of the available list.
        ReadOnlyCollection<AttackSpellId> spellIds = heroPowerConfiguration.GetAvailableSpells();

        foreach (AttackSpellId id in spellIds)
        {
            IAttackSpellRequest request = GameEngine.Module<IDatabasesHolder>().GetAttackSpellRequest(id);
            spellRequests.Add(request);
            yield return request;
            spells.Add((AttackSpell)request.attackSpell);
        }
    }

    private void UpdateDisplayedSlots()
    {
        heroSpellSlots = heroPowerConfiguration.GetSpellSlotConfig();
        ReadOnlyCollection<AttackSpellId> usedSpells = heroPowerConfiguration.GetSelectedSpellList();

        for (int i = 0; i < slots.Length; i++)
        {
            // Slot i shows only if the configuration has a slot at that index and some loaded
            // spell matches its type and subtype; its icon and tooltip then come from the selected
            // spell at the same index.
            bool active = i < heroSpellSlots.Count &&
                          IsSpellTypeAvailable(heroSpellSlots[i].PowerType, heroSpellSlots[i].PowerSubType);
            slots[i].SetActive(active);
            if (!active) continue;
            AttackSpell spell = spells.Find(s => s.Id == usedSpells[i]);
            slotIcons[i].UpdateIcon(spell.Icon);
            toolTipDisplayers[i].InitWithSpell(spell, source);
        }
    }

    private bool IsSpellTypeAvailable(EPowerType type, EPowerSubType subType)
    {
        return spells.Find(s => s.PowerType == type && s.PowerSubType == subType) != null;
    }

    List<AttackSpell> GetSpecificSpellList(EPowerType type, EPowerSubType subType)
    {
        return spells.FindAll(s => s.PowerType == type && s.PowerSubType == subType).ToList();
    }

    int currentSpellSlot;

    public void OnSlotClick(int id)
    {
        if (contentScrollRect != null)
        {
            // A normalized vertical position of 1 scrolls the list back to the top.
            contentScrollRect.verticalNormalizedPosition = 1;
        }

        currentSpellSlot = id;

        // Old entries are destroyed before the new ones are added, so the list holds only the
        // clicked slot's candidates.
        ClearListVisuals();

        List<AttackSpell> currentSpells = GetSpecificSpellList(heroSpellSlots[id].PowerType, heroSpellSlots[id].PowerSubType);
        UpdatePowerLayout(heroSpellSlots[id].PowerType);
        UpdateSpellSlots();

        UpdateList(currentSpells);

        UpdateSpellItemsSelection();
    }

    void UpdatePowerLayout(EPowerType powerType)
    {
        for (var i = 0; i < sectionCorrespondingPower.Length; i++)
        {
            if (sectionCorrespondingPower[i] == powerType)
            {
                sectionLayout[i].sprite = sectionSelectedSprite;
                sectionTitles[i].color = sectionSelectedColor;
            }
            else
            {
                sectionLayout[i].sprite = sectionNotSelectedSprite;
                sectionTitles[i].color = Color.white;
            }
        }
    }

    void UpdateSpellSlots()
    {
        for (int i = 0; i < slots.Length; i++)
        {
            // Only the open slot's button is non-interactable, so it cannot be clicked again until
            // another slot is opened.
            slots[i].GetComponent<Button>().interactable = (i != currentSpellSlot);
        }
    }

    public void UpdateList(List<AttackSpell> currentSpells)
    {
        foreach (AttackSpell spell in currentSpells)
        {
            AttackSpellItem attackSpellItem = Instantiate(itemPrefab).GetComponent<AttackSpellItem>();
            // Each entry reports its selection back through OnSpellSelected.
            attackSpellItem.Init(contentParent, spell, source, OnSpellSelected);
            spellItems.Add(attackSpellItem);
        }
    }

    void OnSpellSelected(AttackSpell spell)
    {
        // The configuration decides whether the switch is allowed; when it returns false, nothing
        // on screen changes.
        if (heroPowerConfiguration.SwitchSpell(currentSpellSlot, spell))
        {
            slotIcons[currentSpellSlot].UpdateIcon(spell.Icon);
            toolTipDisplayers[currentSpellSlot].InitWithSpell(spell, source);
            UpdateSpellItemsSelection();
        }
    }

    void UpdateSpellItemsSelection()
    {
        ReadOnlyCollection<AttackSpellId> list = heroPowerConfiguration.GetSelectedSpellList();
        foreach (AttackSpellItem item in spellItems)
        {
            // An entry is marked selected when its spell id appears anywhere in the selected list,
            // not only in the open slot.
            item.ToggleSpellSelection(
                list.FirstOrDefault(id => id == item.Spell.Id) != null);
        }
    }

    public void ClearList()
    {
        ClearListVisuals();
        ClearSpellDatabase();
    }

    public void ClearListVisuals()
    {
        // Each entry disposes itself, destroying its object, before the list is emptied.
        for (int i = spellItems.Count - 1; i >= 0; i--)
        {
            spellItems[i].Dispose();
        }

        spellItems.Clear();
    }

    /// <summary>
    /// Releases the loaded spells, their requests and the slot icon sprites; the list entries are
    /// left to ClearListVisuals.
    /// </summary>
    void ClearSpellDatabase()
    {
        spells.Clear();
        foreach (IAttackSpellRequest request in spellRequests)
        {
            request.Dispose();
        }

        foreach (IconItem iconItem in slotIcons)
        {
            iconItem.Dispose();
        }
        
        spellRequests.Clear();
    }

    private void OnDestroy()
    {
        ClearSpellDatabase();
    }
}
