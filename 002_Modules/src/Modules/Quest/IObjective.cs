/*
 * Splits an objective into one entry per difficulty. Each entry tracks a current progression
 * against a maximum, with a description and its localisation id, a completion check and an
 * OnObjectiveComplete event.
 */
using Core.Enum;

namespace Modules.Quest
{

	public interface IObjective
	{
		ObjectivePerDifficulty GetObjectiveByDifficulty(EDifficulty difficulty);

	}

	public interface IObjectivePerDifficulty
	{
		event System.Action OnObjectiveComplete;

		void ValidateCompletion();

		int MaxProgression { get; }
		/// <summary>
		/// Unlike MaxProgression, this one has a setter, so callers can write progress directly.
		/// </summary>
		int CurrentProgression { get; set; }
		string DescriptionLocId { get; }
		string Description { get; }
	}
}
