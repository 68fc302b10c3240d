/*
 * Contract for a monster: its subtype, three lists of conditional behaviours (pre, main and post),
 * the hero assigned to it, a coroutine for its action phase and a toggle for line-of-sight icons.
 */
using System.Collections;
using System.Collections.Generic;
using Core.Enum;
using Modules.Behaviours;

namespace Modules.Character
{
	public interface IBaseMonster
	{
		EMonsterSubType MonsterType { get; }
		List<ConditionalBehaviour> PreBehaviours { get; }
		List<ConditionalBehaviour> Behaviours { get; }
		List<ConditionalBehaviour> PostBehaviours { get; }
		EHero AssignedHero { get; }

		void AssignHero(EHero hero);

		IEnumerator PlayActionPhase();

		void ToggleLineOfSightIcons(bool isEnabled);
	}
}
