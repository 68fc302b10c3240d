/*
 * Displays a quest's objectives from an ObjectivePanelModel. Init builds items for the completed
 * objectives up to and including the first incomplete one, then listens for the model's requests
 * to show the next objective as objectives complete. Composite objectives get one sub-item per
 * nested objective. The difficulty icon comes from the current session difficulty. OnDestroy
 * unsubscribes from the model.
 */
using System.Collections.Generic;
using Core.Enum;
using Core.Interface;
using Modules.Encounter;
using Modules.Quest;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Core.DataTypes;

public class ObjectivePanel : MonoBehaviour
{
	[SerializeField]
	private TextMeshProUGUI title;

	[SerializeField]
	private GameObject layout;

	[SerializeField]
	private GameObject objectiveItemPrefab;

	[SerializeField]
	private IconItem difficultyIcon;

	private ObjectivePanelModel model;
	private List<ObjectiveItem> objectiveItems = new List<ObjectiveItem>();

	public RectTransform Layout
	{
		get { return layout.GetComponent<RectTransform>(); }
	}


	public void Init(ObjectivePanelModel model)
	{
		this.model = model;
		this.model.RequestShowNewObjectiveEvent += RequestShowNewObjectiveEvent;
		CreateVisual();
		SetupIcon();
	}

	/// <summary>
	/// Adds one item for the objective the model asks to show; a null request is ignored.
	/// </summary>
	private void RequestShowNewObjectiveEvent(ObjectiveItemModel obj)
	{
		if (obj != null)
		{
			ObjectiveItem currentObjectiveItem = Instantiate(objectiveItemPrefab).GetComponent<ObjectiveItem>();
			currentObjectiveItem.transform.SetParent(layout.transform);
			currentObjectiveItem.transform.localScale = Vector3.one;
			// Parenting keeps the world transform, so scale and local position are reset to fit
			// the layout.
			currentObjectiveItem.transform.localPosition = Vector3.zero;
			currentObjectiveItem.Init(obj);
			if (obj.Objective is CompositeObjective)
			{
				CompositeObjective compositeObjective = obj.Objective as CompositeObjective;
				int idSubObjective = 0;
				foreach (ObjectivePerDifficulty nestedObjective in compositeObjective.NestedObjectives)
				{
					currentObjectiveItem.AddSubobjective(new ObjectiveItemModel(new ObjectiveId(idSubObjective.ToString()), nestedObjective));
				}
			}
		}
	}


	private void CreateVisual()
	{
		RemoveObjectivesItems();

		if (title != null)
		{
			// The title must carry an I2 Localize component. The quest title id is set as its term
			// rather than written as text.
			title.GetComponent<I2.Loc.Localize>().SetTerm(this.model.QuestTitleLocId);
		}

		foreach (ObjectiveItemModel m in model.ObjectiveItemModels)
		{
			ObjectiveItem currentObjectiveItem = Instantiate(objectiveItemPrefab).GetComponent<ObjectiveItem>();
			currentObjectiveItem.transform.SetParent(layout.transform);
			currentObjectiveItem.transform.localScale = Vector3.one;
			currentObjectiveItem.transform.localPosition = Vector3.zero;
			currentObjectiveItem.Init(m);

			if (m.Objective is CompositeObjective)
			{
				CompositeObjective compositeObjective = m.Objective as CompositeObjective;
				int idSubObjective = 0;
				foreach (ObjectivePerDifficulty nestedObjective in compositeObjective.NestedObjectives)
				{
					currentObjectiveItem.AddSubobjective(new ObjectiveItemModel(new ObjectiveId(idSubObjective.ToString()), nestedObjective));
				}
			}

			// Building stops after the first incomplete objective. For example, with objectives
			// complete, complete, open, open, three items are built, and the fourth appears later
			// through RequestShowNewObjectiveEvent.
			if (!m.IsComplete)
			{
				break;
			}
		}
	}

	private void SetupIcon()
	{
		if (this.difficultyIcon != null)
		{
			EDifficulty difficulty = GameEngine.Module<IGameSessionModule>().Difficulty;
			// The icon comes from the progression module's config for the session's current
			// difficulty.
			IconId icon = GameEngine.Module<IProgressionModule>().GetDifficultyConfig(difficulty).Icon;
			this.difficultyIcon.UpdateIcon(icon);
		}
	}

	void RemoveObjectivesItems()
	{
		foreach (ObjectiveItem item in this.objectiveItems)
		{
			if (item != null)
			{
				GameObject.Destroy(item.gameObject);
			}
		}

		objectiveItems.Clear();
	}

	private void UpdateVisual()
	{
	}

	private void OnDestroy()
	{
		if (this.model != null)
			this.model.RequestShowNewObjectiveEvent -= RequestShowNewObjectiveEvent;
	}

}
