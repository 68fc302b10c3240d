/*
 * Contract for a spell card with an id, played as a coroutine, with display strings, a source
 * entity, a cancel flag, the attack spell id it uses, and Dispose for release.
 */
using System.Collections;
using Core.DataTypes;
using Core.Interface;
using Modules.Encounter;
using Modules.Screen;
using Util;

namespace Modules.SpellCard
{
	public interface ISpellCard
	{
		SpellCardId Id { get; }

		IEnumerator PlaySpell();

		string SpellName { get; }
		string SpellDescription { get; }
		string SpellEffect { get; }
		/// <summary>
		/// This Source has a setter, unlike the read-only FakeEntity of IEncounter.
		/// </summary>
		IEntity Source { get; set; }
		bool AllowCancel { get; }

		AttackSpellId GetAttackSpellId();

		void Dispose();
	}
}
