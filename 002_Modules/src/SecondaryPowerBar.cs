/*
 * Bar of secondary spell slots for the current hero. SwitchHero rebuilds one slot from each of the
 * hero's secondary spells and subscribes to the hero's spell added and removed events, which later
 * add or dispose single slots. Slots are keyed by spell id, and the parent object is shown only
 * while at least one slot exists.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using Core.DataTypes;
using Modules.AttackSpell;
using Modules.Character;
using Modules.Board;

public class SecondaryPowerBar : MonoBehaviour {

    [SerializeField] private GameObject slotPrefab;
    [SerializeField] private RectTransform container;
    [SerializeField] private GameObject mainParent;

    private Action<AttackSpellId> onSpellUsed;

    private BaseHero currentHero;
    private Dictionary<AttackSpellId, DynamicSlot> slots = new Dictionary<AttackSpellId, DynamicSlot>();

   public void SwitchHero(BaseHero hero, Action<AttackSpellId> onSpellUsed) {
        this.onSpellUsed = onSpellUsed;
        RemoveAllAttackSpells();
        var spells = hero.SecondarySpells;
        foreach (var spell in spells) {
            CreateNewSlot(spell);
        }
        mainParent.SetActive(slots.Count > 0);
        RegisterToHero(hero);
    }

    private void RegisterToHero(BaseHero hero) {
        // Drop the old hero's handlers so its spell changes no longer reach this bar.
        if (currentHero != null) {
            currentHero.OnSpellAdded -= AddAttackSpell;
            currentHero.OnSpellRemoved -= RemoveAttackSpell;
        }
        currentHero = hero;
        currentHero.OnSpellAdded += AddAttackSpell;
        currentHero.OnSpellRemoved += RemoveAttackSpell;
    }

    public void AddAttackSpell(UsableHeroAttackSpell spell) {
        mainParent.SetActive(true);
        CreateNewSlot(spell);
    }

    private void CreateNewSlot(UsableHeroAttackSpell spell) {
        var attackSlot = Instantiate(slotPrefab);
        var slotTransform = attackSlot.GetComponent<RectTransform>();
        // The slot keeps its world transform when parented, so z and scale are reset to fit the
        // container.
        slotTransform.SetParent(container);
        var pos = slotTransform.anchoredPosition3D;
        pos.z = 0;
        slotTransform.anchoredPosition3D = pos;
        slotTransform.localScale = Vector3.one;

        var dynamicSlot = attackSlot.GetComponent<DynamicSlot>();
        dynamicSlot.SetTooltipDirection(EDirection.Top);
        // The lambda reads the onSpellUsed field at click time, so the latest callback from
        // SwitchHero is used.
        dynamicSlot.Init(spell.AttackSpell, currentHero, () => onSpellUsed(spell.AttackSpell.Id), -1, InputActionId.Invalid, forceAvailable: true);
        // Each spell id can have only one slot; Add throws on a duplicate id.
        slots.Add(spell.AttackSpell.Id, dynamicSlot);
    }

    public void RemoveAttackSpell(AttackSpellId spellId) {
        // The indexer throws if the id has no slot.
        slots[spellId].Dispose();
        slots.Remove(spellId);
        mainParent.SetActive(slots.Count > 0);
    }

    private void RemoveAllAttackSpells() {
        mainParent.SetActive(false);
        foreach (var attackSpellPair in slots) {
            attackSpellPair.Value.Dispose();
        }
        slots.Clear();
    }
}
