/*
 * Contract for an encounter played as a coroutine. It exposes display strings, an entity, whether
 * it may be cancelled and the attack spell id it uses, and is released through Dispose.
 */
using System.Collections;
using Core.DataTypes;
using Core.Interface;
using Modules.Screen;
using Modules.SpellCard;
using Util;

namespace Modules.Encounter
{
	public interface IEncounter
	{
		IEnumerator PlayEncounter();

		string EncounterName { get; }
		string EncounterDescription { get; }
		string EncounterEffect { get; }
		IEntity FakeEntity { get; }
		bool AllowCancel { get; }

		AttackSpellId GetAttackSpellId();

		void Dispose();
	}
}
