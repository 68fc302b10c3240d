/*
 * Serializes the progression of every hero into a slot save as a flat list of HeroProgressionSave
 * records. SaveProgression rebuilds the whole list from the live dictionary.
 * GetHeroProgressionSave finds a hero's record by id, so HeroesProgression can restore each hero
 * or fall back to defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.DataTypes;
using Core.Enum;
using UnityEngine;

namespace Modules.Progression
{
    [Serializable]
    public class HeroesProgressionSave : SaveData
    {
        [SerializeField] private List<HeroProgressionSave> heroProgressions = new List<HeroProgressionSave>();

        public void SaveProgression(Dictionary<EntityId, HeroProgression> progressions)
        {
            // Clearing first makes the list an exact snapshot, so heroes no longer in the
            // dictionary drop out of the save.
            heroProgressions.Clear();
            foreach (var progression in progressions)
            {
                var heroId = progression.Key;
                var unlocked = progression.Value.IsUnlocked;
                var selected = progression.Value.IsSelected;
                // ToList copies the live selection, so later spell switches do not change this
                // record until the next save.
                var selectedSpells = progression.Value.HeroPowerConfiguration.GetSelectedSpellList().ToList();
                heroProgressions.Add(new HeroProgressionSave(heroId, unlocked, selected, selectedSpells));
            }
            DataHasChanged();
        }

        public HeroProgressionSave GetHeroProgressionSave(EntityId heroId)
        {
            // Returns null when the hero has no record, which HeroesProgression treats as "apply
            // defaults"; if ids repeat, the first record wins.
            return heroProgressions.FirstOrDefault(hp => hp.HeroId == heroId);
        }
    }

    [Serializable]
    public class HeroProgressionSave
    {
        [SerializeField] private EntityId heroId = default;
        [SerializeField] private bool unlocked = default;
        [SerializeField] private bool selected = default;
        [SerializeField] private List<AttackSpellId> selectedSpells = default;

        public HeroProgressionSave(EntityId heroId, bool unlocked, bool selected, List<AttackSpellId> selectedSpells)
        {
            this.heroId = heroId;
            this.unlocked = unlocked;
            this.selected = selected;
            // Stores the list reference as given; SaveProgression passes a fresh copy.
            this.selectedSpells = selectedSpells;
        }

        public EntityId HeroId => heroId;
        public bool Unlocked => unlocked;
        public bool Selected => selected;
        public List<AttackSpellId> SelectedSpells => selectedSpells;
    }
}
