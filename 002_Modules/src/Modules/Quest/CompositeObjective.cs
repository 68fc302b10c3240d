/*
 * Objective whose progress is the number of nested objectives that are complete, recounted
 * whenever any of them reports progress.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Modules.Quest
{
	public class CompositeObjective : ProgressionObjective
	{
		[SerializeField]
		List<ObjectivePerDifficulty> nestedObjectives;
		public List<ObjectivePerDifficulty> NestedObjectives => nestedObjectives;

		public CompositeObjective()
		{
			
		}

		/// <summary>
		/// Subscribes to every nested objective; each Activate adds one more subscription, so pair
		/// it with a single Deactivate.
		/// </summary>
		public void Activate()
		{
			foreach (ObjectivePerDifficulty objective in nestedObjectives)
				objective.OnUpdateProgression += OnNestedObjectiveProgressionUpdate;
		}

		void OnNestedObjectiveProgressionUpdate()
		{
			int completedObjective = 0;

			foreach (ObjectivePerDifficulty objective in nestedObjectives)
			{
				if (objective.CurrentProgression >= objective.MaxProgression)
					completedObjective++;
			}

			// With three nested objectives and two at their maximum, progress becomes 2.
			CurrentProgression = completedObjective;
			ValidateCompletion();
		}

		public void Deactivate()
		{
			foreach (ObjectivePerDifficulty objective in nestedObjectives)
				objective.OnUpdateProgression -= OnNestedObjectiveProgressionUpdate;
		}
	}
}
