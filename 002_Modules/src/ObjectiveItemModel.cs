/*
 * Wraps one objective for display. It exposes the objective's description and progress, returning
 * empty text and zero progress when no objective is set, and raises OnCompleteEvent when the
 * objective first becomes complete.
 */
using System;
using Core.DataTypes;

public class ObjectiveItemModel
{
	/// <summary>
	/// Starts with an empty handler, so it can be raised without a null check.
	/// </summary>
	public event Action OnCompleteEvent = () => { };

	private ObjectiveId id;
	private Modules.Quest.ObjectivePerDifficulty objective;
	private bool isComplete;

	public ObjectiveItemModel(ObjectiveId id, Modules.Quest.ObjectivePerDifficulty objective)
	{
		this.id = id;
		this.objective = objective;
	}

	public bool IsComplete
	{
		get { return this.isComplete; }
		set
		{
			// Completion is one-way. Setting false, or setting true a second time, does nothing,
			// so OnCompleteEvent fires at most once.
			if (!this.isComplete && value)
			{
				this.isComplete = true;
				this.OnCompleteEvent();
			}
		}
	}

	public bool IsFailed
	{
		get { return false; }
	}

	public string Description
	{
		get { return (this.objective != null ? this.objective.Description : string.Empty); }
	}

	public ObjectiveId Id
	{
		get { return this.id; }
	}

	public bool HideProgression()
	{
		bool isProgression = this.objective is Modules.Quest.ProgressionObjective;
		// Progress is hidden when the maximum is 0 or 1, or for progression objectives that ask to
		// hide it; && binds tighter than ||. For example, a 1-step objective always hides
		// progress, while a 5-step one hides it only if flagged.
		return this.MaxProgression <= 1 || isProgression && (this.objective as Modules.Quest.ProgressionObjective).HideProgressionObjective;
	}

	public int MaxProgression
	{
		get { return (this.objective != null ? this.objective.MaxProgression : 0); }
	}

	public int CurrentProgression
	{
		get { return (this.objective != null ? this.objective.CurrentProgression : 0); }
	}

	public Modules.Quest.ObjectivePerDifficulty Objective
	{
		get { return this.objective; }
	}

}
