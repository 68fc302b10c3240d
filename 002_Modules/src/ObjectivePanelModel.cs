/*
 * Holds the ordered objective models for a quest and listens to the game session for completed
 * objectives. When one completes, its model is marked complete, and the next objective in the list
 * is offered to listeners through RequestShowNewObjectiveEvent. Dispose must be called to stop
 * listening to the session module.
 */
using System;
using System.Collections.Generic;
using Core.Interface;
using Modules.Encounter;
using Core.DataTypes;
using Modules.Quest;

public class ObjectivePanelModel
{
	public event Action<ObjectiveItemModel> RequestShowNewObjectiveEvent = (a) => { };

	private List<ObjectiveItemModel> objectiveItemModels = new List<ObjectiveItemModel>();
	private string questTitleLocId;
	private IGameSessionModule gameSessionModule;

	public ObjectivePanelModel(string questTitleLocId)
	{
		this.questTitleLocId = questTitleLocId;

		this.gameSessionModule = GameEngine.Module<IGameSessionModule>();
		this.gameSessionModule.OnObjectiveComplete += OnObjectiveComplete;
	}

	public string QuestTitleLocId
	{
		get { return this.questTitleLocId; }
	}

	/// <summary>
	/// Matches objectives by id. For example, completing the objective at index 1 marks it complete
	/// and requests index 2; completing the last one requests nothing, because ShowObjective checks
	/// the bound.
	/// </summary>
	private void OnObjectiveComplete(Objective obj)
	{
		for (int i = 0; i < objectiveItemModels.Count; i++)
		{
			ObjectiveItemModel itemModel = objectiveItemModels[i];
			if (itemModel.Id == obj.Id)
			{
				itemModel.IsComplete = true;
				ShowObjective(i + 1);
			}
		}
	}

	private void ShowObjective(int index)
	{
		if (objectiveItemModels.Count > index)
		{
			this.RequestShowNewObjectiveEvent(objectiveItemModels[index]);
		}
	}

	public void AddObjectiveItemModel(ObjectiveItemModel itemModel)
	{
		// List order sets the reveal order. The same instance is added only once.
		if (!this.objectiveItemModels.Contains(itemModel))
		{
			this.objectiveItemModels.Add(itemModel);
		}
	}

	public List<ObjectiveItemModel> ObjectiveItemModels
	{
		get { return this.objectiveItemModels; }
	}

	public void Dispose()
	{
		if (this.gameSessionModule != null)
		{
			this.gameSessionModule.OnObjectiveComplete -= OnObjectiveComplete;
		}
	}
}
