/*
 * Contract for a hero's power setup: switching the spell at a slot index, reading available
 * spells, slot configuration and selected spells as read-only collections, and loading a list of
 * spell ids.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Core.DataTypes;
using Core.Enum;
using Modules.AttackSpell;
using Modules.Character;
using Modules.Database;

namespace Modules.Progression
{
	public interface IHeroPowerConfiguration
	{ 
		bool SwitchSpell(int index, AttackSpell.AttackSpell spell);

		ReadOnlyCollection<AttackSpellId> GetAvailableSpells();

		ReadOnlyCollection<HeroAttackSpellEntry> GetSpellSlotConfig();

		ReadOnlyCollection<AttackSpellId> GetSelectedSpellList(); 
		
		void LoadSpellSet(List<AttackSpellId> loadedSet);
	}
}
