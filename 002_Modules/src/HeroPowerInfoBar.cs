/*
 * Shows the spell slots of a hero's power configuration. SwitchHero stores the hero, loads each
 * available attack spell one request at a time, and then UpdateDisplayedSlots turns each slot on
 * or off and fills its icon and tooltip. Only Dispose releases the loaded spells and their
 * requests, so a caller that switches heroes disposes the bar first.
 */
using Core.DataTypes;
using Core.Interface;
using Modules.AttackSpell;
using Modules.Character;
using Modules.Database;
using Modules.Progression;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

public class HeroPowerInfoBar : MonoBehaviour
{
    [SerializeField]
    private IconItem[] slotIcons;
    [SerializeField]
    private GameObject[] slots;
    [SerializeField]
    private ToolTipDisplayer[] tooltipDisplayers;

    private ReadOnlyCollection<HeroAttackSpellEntry> heroSpellSlots;
    private IHeroPowerConfiguration heroPowerConfiguration;
    private BaseHero currentHero;

    private List<AttackSpell> spells = new List<AttackSpell>();
    private List<IAttackSpellRequest> spellRequests = new List<IAttackSpellRequest>();
    private List<RectTransform> slotsTransform = new List<RectTransform>();

    public void Awake()
    {
        foreach (var slot in slots)
        {
            slotsTransform.Add(slot.GetComponent<RectTransform>());
        }
    }

    public IEnumerator SwitchHero(BaseHero hero)
    {
        currentHero = hero;
        // The configuration must be set before GetHeroAttackSpells and UpdateDisplayedSlots run,
        // because both read it.
        heroPowerConfiguration = GameEngine.Module<IProgressionModule>().HeroesProgression.GetHeroPowerConfiguration(currentHero.Id);

        // Get Datas
        yield return GetHeroAttackSpells();

        UpdateDisplayedSlots();
    }

    private IEnumerator GetHeroAttackSpells()
    {
        ReadOnlyCollection<AttackSpellId> spellIds = heroPowerConfiguration.GetAvailableSpells();

        foreach (AttackSpellId id in spellIds)
        {
            IAttackSpellRequest request = GameEngine.Module<IDatabasesHolder>().GetAttackSpellRequest(id);
            // The request is added before the wait, so Dispose can release it even while it is
            // still loading.
            spellRequests.Add(request);
            yield return request;
            spells.Add((AttackSpell)request.attackSpell);
        }
    }

    public void UpdateDisplayedSlots()
    {
        heroSpellSlots = heroPowerConfiguration.GetSpellSlotConfig();

        ReadOnlyCollection<AttackSpellId> usedSpells = heroPowerConfiguration.GetSelectedSpellList();

        // Slot i shows only when the configuration has an entry i and a loaded spell matches that
        // entry's power type and subtype. For example, with four slots and three entries, slot 3
        // is always hidden.
        for (int i = 0; i < slots.Length; ++i)
        {
            bool active = i < heroSpellSlots.Count && IsSpellTypeAvailable(heroSpellSlots[i].PowerType, heroSpellSlots[i].PowerSubType);
            slots[i].SetActive(active);

            if (!active)
            {
                continue;
            }

            // The spell shown is the selected spell at the same index i, not the spell that
            // matched the slot's type.
            AttackSpell spell = spells.Find(s => s.Id == usedSpells[i]);

            slotIcons[i].UpdateIcon(spell.Icon);
            tooltipDisplayers[i].InitWithSpell(spell, currentHero);
        }
    }

    private bool IsSpellTypeAvailable(Core.Enum.EPowerType type, Core.Enum.EPowerSubType subType)
    {
        return spells.Find(s => s.PowerType == type && s.PowerSubType == subType) != null;
    }

    public void Dispose()
    {
        ClearSpellDatabase();
    }

    /// <summary>
    /// Releases the loaded spells, their requests and the slot icons, then empties the lists so the
    /// next SwitchHero starts from nothing.
    /// </summary>
    private void ClearSpellDatabase()
    {
        spells.Clear();
        foreach (IAttackSpellRequest spellRequest in spellRequests)
        {
            spellRequest.Dispose();
        }
        foreach (IconItem icon in slotIcons)
        {
            icon.Dispose();
        }
        spellRequests.Clear();
    }
}
