/*
 * Keeps the spell chosen for each slot of one hero's spell database. The constructor fills every
 * slot with its default spell. After that, SwitchSpell replaces one slot only when the spell
 * passes validation, and LoadSpellSet rebuilds all slots from saved ids. The getters expose the
 * database's spell list, its slot configuration and the current selection for display and saving.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Core.DataTypes;
using Core.Enum;
using Modules.AttackSpell;
using Modules.Database;
using Modules.Entity;

namespace Modules.Progression
{
    public class HeroPowerConfiguration : IHeroPowerConfiguration
    {
        private HeroAttackSpellDatabase heroSpelldatabase = default;
        /// <summary>
        /// Holds one id per entry of heroSpelldatabase.SpellSlots, in the same order. Both
        /// InitDefaultSet and LoadSpellSet keep its count equal to the slot count, and SwitchSpell
        /// relies on this when it checks an index against spellSet and then reads SpellSlots.
        /// </summary>
        private List<AttackSpellId> spellSet = new List<AttackSpellId>();

        public HeroPowerConfiguration(HeroAttackSpellDatabase heroSpelldatabase)
        {
            this.heroSpelldatabase = heroSpelldatabase;
            // The database must be non-null here, because InitDefaultSet reads its SpellSlots
            // straight away.
            InitDefaultSet();
        }

        private void InitDefaultSet()
        {
            spellSet.Clear();
            foreach (var slotConfig in heroSpelldatabase.SpellSlots)
            {
                spellSet.Add(slotConfig.DefaultSpell);
            }
        }

        /// <summary>
        /// Returns false and leaves the selection unchanged unless three checks pass: the spell is
        /// listed in the database, the index is a valid slot, and the spell's PowerType and
        /// PowerSubType both equal the slot's.
        /// </summary>
        public bool SwitchSpell(int index, AttackSpell.AttackSpell spell)
        {
            //OutOfRange
            if (!heroSpelldatabase.Spells.Contains(spell.Id)) { return false; }
            if (index < 0 || index >= spellSet.Count) { return false; }
            if (spell.PowerType != heroSpelldatabase.SpellSlots[index].PowerType
                || spell.PowerSubType != heroSpelldatabase.SpellSlots[index].PowerSubType)
            {
                return false;
            }

            spellSet[index] = spell.Id;
            return true;
        }

        public void LoadSpellSet(List<AttackSpellId> loadedSet)
        {
            spellSet.Clear();
            // Example: with 3 slots and a save of [A, unknownId], the result is [A, default of
            // slot 1, default of slot 2].
            var maxSlots = heroSpelldatabase.SpellSlots.Count;
            // Extra saved entries are dropped; if the save holds fewer entries than there are
            // slots, the later slots get their default spell.
            for (int i = 0; i < maxSlots; i++)
            {
                //If a spell from save isn't found, replace by default
                var spellId = i < loadedSet.Count && heroSpelldatabase.Spells.Contains(loadedSet[i]) ? loadedSet[i] : heroSpelldatabase.SpellSlots[i].DefaultSpell;
                spellSet.Add(spellId);
            }
        }

        public ReadOnlyCollection<AttackSpellId> GetAvailableSpells() => heroSpelldatabase.Spells;

        public ReadOnlyCollection<HeroAttackSpellEntry> GetSpellSlotConfig() => heroSpelldatabase.SpellSlots;

        /// <summary>
        /// The wrapper is a live view over spellSet, so later SwitchSpell calls show through it;
        /// HeroesProgressionSave copies it with ToList before storing.
        /// </summary>
        public ReadOnlyCollection<AttackSpellId> GetSelectedSpellList() => spellSet.AsReadOnly();

    }
}
