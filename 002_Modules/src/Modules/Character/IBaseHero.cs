/*
 * Contract for a hero character. It exposes its attack spells and current spell, recharges powers,
 * and keeps a read-only list of attached monster entities. It looks up targets for the current or
 * a given spell and computes default power target squares. It also adds, removes and loads spells,
 * the adding and loading as coroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Core.DataTypes;
using Core.Interface;
using Modules.AttackSpell;
using Core.Enum;

namespace Modules.Character
{
	public interface IBaseHero
	{
		UsableHeroAttackSpell CurrentAttackSpell { get; }
		ReadOnlyCollection<UsableHeroAttackSpell> Spells { get; }

		bool RechargePower(AttackSpellId id);
		List<UsableHeroAttackSpell> GetRechargeablePowers(EPowerType type);

		ReadOnlyCollection<IEntity> Monsters { get; }
		void AddMonster(IEntity monsterEntity, int index);
		void AddMonsters(List<IEntity> monstersEntity, int index);
		void RemoveMonster(IEntity monsterEntity);

		/// <summary>
		/// Three overloads pick targets: for the current spell with or without a line-of-sight
		/// check, or for a given spell.
		/// </summary>
		List<IEntity> GetCurrentSpellTargets(bool useLineOfSight);
		List<IEntity> GetCurrentSpellTargets();
		List<IEntity> GetCurrentSpellTargets(UsableHeroAttackSpell attackSpell);

		List<SquareId> ComputeDefaultPowerTargetSquares();

		//AttackSpell -------------
		bool CanUseSpell(AttackSpellId id);

		IEnumerator AddAttackSpell(AttackSpellId id);
		void RemoveAttackSpell(AttackSpellId id);
		IEnumerator LoadSpells(ReadOnlyCollection<AttackSpellId> attackSpells);
		/// <summary>
		/// Filters spells by an effect Type given at run time, with onlyAvailable as an extra
		/// condition.
		/// </summary>
		List<UsableHeroAttackSpell> GetSpellWithEffect(Type effecType, bool onlyAvailable);

		void PlayTrapDodgeVfx();
	}
}
