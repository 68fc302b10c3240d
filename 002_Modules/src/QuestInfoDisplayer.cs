/*
 * Shows the details panel for one quest. Init cancels any earlier load and starts an asynchronous
 * quest request; when the request finishes, it fills in the title and lore, selects the first
 * difficulty and locks extra difficulties for the tutorial quest. Picking a difficulty refreshes
 * the objective, hero recommendation and reward texts. Closing and disposal go through
 * DisposeQuest, which stops a pending load and disposes the request. The hidePanel flag ties the
 * open and close animations together.
 */
using System.Collections;
using System.Collections.Generic;
using Core.Interface;
using Core.Enum;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using Modules.Quest;
using Modules.Reward;
using Core.DataTypes;

public class QuestInfoDisplayer : MonoBehaviour
{
	#region FIELDS

	[SerializeField]
	private List<Button> difficultyButtons;

	[SerializeField]
	private TextMeshProUGUI title;

	[SerializeField]
	private TextMeshProUGUI lore;

	[SerializeField]
	private TextMeshProUGUI objectiveDescription;

	[SerializeField]
	private TextMeshProUGUI heroRecommandation;

	[SerializeField]
	private TextMeshProUGUI chestCountText;

	[SerializeField]
	private TextMeshProUGUI xpText;

	[SerializeField]
	private TextMeshProUGUI goldText;

	private QuestData data;
	private EDifficulty currentDifficulty;
	private IDatabasesHolder dataHolder;
	private IQuestRequest request;

	private Coroutine loadRoutine;
	private Animator animator;
	/// <summary>
	/// Set when the panel closes; the next Init then replays the "in" animation, and
	/// OnCloseAnimDone only hides the panel while it is set.
	/// </summary>
	private bool hidePanel;

	#endregion

	#region METHODS

	private void Awake()
	{
		animator = GetComponent<Animator>();

		heroRecommandation.gameObject.SetActive(false);
	}

	private void Update()
	{
		// currentDifficulty holds 1 << buttonIndex, so shifting right by one gives the button
		// back. For example, value 4 gives index 2 and value 2 gives index 1. The button is
		// selected again every frame, so it stays highlighted after clicks elsewhere.
		int index = (int)currentDifficulty >> 1;
		difficultyButtons[index].Select();
	}

	public void Init(QuestId id)
	{
		// A new selection cancels the previous load so that an older quest cannot overwrite this
		// one when its request finishes.
		DisposeQuest();

		loadRoutine = GameEngine.CoroutineRunner.Invoke(Init_internal(id));

		gameObject.SetActive(true);
		if (hidePanel)
		{
			animator.SetTrigger("in");
		}
		hidePanel = false;
	}

	private IEnumerator Init_internal(QuestId id)
	{
		request = GameEngine.Module<IDatabasesHolder>().GetQuestRequest(id);
		yield return request;

		data = request.questData;
		UpdateQuestLore();

		// The first difficulty is applied only after data is set, because the text updates read
		// from it.
		OnDifficultyClick(0);
		SetupDifficultyButtons(id);
		loadRoutine = null;
	}

	public void OnAnimInDone()
	{
		animator.Play("ANIM_MenuMapIDLE");
	}

	private void UpdateQuestLore()
	{
		title.text = ScriptLocalization.Get(data.TitleLocId);
		lore.text = ScriptLocalization.Get(data.DescriptionLocId);
	}

	public void OnDifficultyClick(int difficulty)
	{
		currentDifficulty = (EDifficulty)(1 << difficulty);
		UpdateObjectiveInfo();
		UpdateRewards();
	}

	private void SetupDifficultyButtons(QuestId id)
	{
		bool isTutorialQuest = id == GameEngine.Module<ITutorialModule>().TutorialQuestId;

		for (int i = 0; i < difficultyButtons.Count; i++)
		{
			// For the tutorial quest only the first button can be used; other quests allow every
			// difficulty.
			difficultyButtons[i].interactable = i == 0 || !isTutorialQuest;
		}
	}

	private void UpdateObjectiveInfo()
	{
		string objectiveLocId = data.ObjectivesLoc.FirstOrDefault(o => o.Difficulty == currentDifficulty).ObjectiveLocId;
		objectiveDescription.text = ScriptLocalization.Get(objectiveLocId);

		string locId = data.Recommendations.FirstOrDefault(o => o.Difficulty == currentDifficulty).DescriptionLocId;
		heroRecommandation.text = ScriptLocalization.Get(locId);
	}

	private void UpdateRewards()
	{
		QuestReward reward = data.Rewards.FirstOrDefault(o => o.Difficulty == currentDifficulty);

		chestCountText.text = reward.ChestCount.ToString();
		goldText.text = reward.Gold.ToString();
		xpText.text = string.Format("{0}xp", reward.Exp);
	}

	public void OnStartQuestClick()
	{
		// The panel has no reference to the map, so it looks the map up through the screen module.
		MapScreen mapScreen = GameEngine.Module<IScreenModule>().GetScreen<MapScreen>(EScreen.Map);
		mapScreen.OpenCharacterSelection(data, currentDifficulty);
	}

	private void DisposeQuest()
	{
		if (loadRoutine != null)
		{
			GameEngine.CoroutineStopper.Invoke(loadRoutine);
		}

		if (request != null)
		{ 
			request.Dispose();
		}
	}

	public void CloseClick(bool isInstant)
	{
		if (!gameObject.activeInHierarchy)
		{
			return;
		}

		MapScreen mapScreen = GameEngine.Module<IScreenModule>().GetScreen<MapScreen>(EScreen.Map);
		// Closing the panel also clears the node highlight on the map.
		mapScreen.UnselectNode();

		hidePanel = true;
		if (isInstant)
		{
			// An instant close skips the "out" animation; otherwise hiding waits until
			// OnCloseAnimDone is called.
			OnCloseAnimDone();
		}
		else
		{
			animator.SetTrigger("out");
		}
	}

	public void OnCloseAnimDone()
	{
		if (hidePanel)
		{
			DisposeQuest();
			gameObject.SetActive(false);
		}
	}

	private void OnDestroy()
	{
		DisposeQuest();
	}

	#endregion
}
