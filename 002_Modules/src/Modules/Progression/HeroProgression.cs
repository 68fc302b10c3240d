/*
 * Tracks one hero's runtime state: whether it is unlocked, whether it is selected, and its
 * spell-slot configuration. The callback passed to the constructor decides whether a new selection
 * is allowed. Loading a save overwrites the state, and ApplyDefaultSettings restores it to its
 * initial values.
 */
using System;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.AttackSpell;
using Modules.Database;
using Modules.Entity;

namespace Modules.Progression
{
    public class HeroProgression : IHeroProgression
    {
        private HeroPowerConfiguration heroPowerConfiguration = default;
        /// <summary>
        /// HeroesProgression supplies its CanSelectHero here, so the selection limit is checked
        /// against all heroes and not just this one.
        /// </summary>
        private Func<bool> canBeSelected = default;
        /// <summary>
        /// Kept so that ApplyDefaultSettings can restore the starting unlock state after a save has
        /// changed it.
        /// </summary>
        private bool defaultUnlocked = default;

        public HeroProgression(bool isUnlocked, HeroAttackSpellDatabase spells, Func<bool> canBeSelected)
        {
            this.canBeSelected = canBeSelected;
            defaultUnlocked = isUnlocked;
            IsUnlocked = isUnlocked;
            heroPowerConfiguration = new HeroPowerConfiguration(spells);
        }

        public bool IsUnlocked { get; private set; }
        public bool IsSelected { get; private set; }
        public IHeroPowerConfiguration HeroPowerConfiguration => heroPowerConfiguration;

        public void ApplyDefaultSettings()
        {
            IsSelected = false;
            IsUnlocked = defaultUnlocked;
        }

        public void UnlockHero()
        {
            IsUnlocked = true;
        }

        /// <summary>
        /// Without forceSelect, a locked hero can neither be selected nor deselected, and selecting
        /// also needs a free slot. forceSelect skips both checks.
        /// </summary>
        public void ToggleHeroSelection(bool isSelected, bool forceSelect = false)
        {
            if (!forceSelect)
            {
                if (isSelected && !canBeSelected())
                    return;
                if (!IsUnlocked)
                    return;
            }
            IsSelected = isSelected;
        }

        /// <summary>
        /// Save values are applied as they are, without the unlock or slot checks; spells go
        /// through LoadSpellSet, which replaces unknown ids with slot defaults.
        /// </summary>
        public void LoadProgression(HeroProgressionSave save)
        {
            IsUnlocked = save.Unlocked;
            IsSelected = save.Selected;
            heroPowerConfiguration.LoadSpellSet(save.SelectedSpells);
        }
    }
}
