/*
 * Contract for tracking a quest in progress: a timer started with a reset flag and later stopped,
 * counters per ECounterType and source entity, and the choice of a best hero from a list. Statics
 * of CurrentQuestProgression are imported for use by name.
 */
using System.Collections.Generic;
using Core.DataTypes;
using Core.Enum;
using UnityEngine;
using static Modules.Progression.CurrentQuestProgression;

namespace Modules.Progression
{
	public interface ICurrentQuestProgression
	{
		float Timer { get; }

		void Reset();

		void StartTimer(bool reset);

		void StopTimer();

		void AddCounter(ECounterType counterType, EntityId source, int count);

		int GetCounterValue(ECounterType counterType, EntityId source);
		EntityId GetBestHero(List<EntityId> heroes);
	}
}
