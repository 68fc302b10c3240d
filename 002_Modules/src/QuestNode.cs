/*
 * Represents one quest on the map. Init reads the best difficulty completed from quest
 * progression, chooses which selection visual to use, applies the difficulty sprites and sets
 * whether the button can be clicked. A click shows the selection visual and reports the node to
 * the callback given by MapScreen. A node can be held locked while its incoming path line
 * animates, and it selects itself when that animation finishes.
 */
using System;
using I2.Loc;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Core.Interface;
using Core.Enum;
using Modules.Inventory;
using Core;
using Core.DataTypes;
using Modules.Progression;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class QuestNodeWrapper
{
    #region FIELDS

    [SerializeField]
    private GameObject mainParent;

    [SerializeField]
    private GameObject normalNode;

    [SerializeField]
    private GameObject HardNode;

    [SerializeField]
    private GameObject horrificNode;

    #endregion

    #region PROPERTIES

    public GameObject MainParent { get { return mainParent; } }

    #endregion

    #region METHODS

    /// <summary>
    /// The checks use the enum's ordering, so a higher difficulty also switches on every lower
    /// tier. For example, Hard shows the normal and hard visuals but not the horrific one.
    /// </summary>
    public void SetDifficultyVisual(EDifficulty maxDifficultyCompleted)
    {
        normalNode.SetActive(maxDifficultyCompleted >= EDifficulty.Normal);
        HardNode.SetActive(maxDifficultyCompleted >= EDifficulty.Hard);
        horrificNode.SetActive(maxDifficultyCompleted >= EDifficulty.Horrific);
    }

    #endregion
}

public class QuestNode : MonoBehaviour
{
    #region FIELDS

    [SerializeField]
    [IdFromDatabase(typeof(QuestId))]
    private QuestId questId;

    [SerializeField]
    private QuestNodeWrapper selectedNodeWrapper;

    [SerializeField]
    private QuestNodeWrapper completedNodeWrapper;

    [SerializeField]
    private Button questButton;

    [SerializeField]
    private bool isSideQuest;

    [SerializeField]
    private Image supportImage;

    [SerializeField]
    private Image iconImage;

    /// <summary>
    /// The selection visual chosen in Init; nodes cleared on Horrific use the completed variant.
    /// </summary>
    private QuestNodeWrapper wrapper;
    private EDifficulty bestDifficulty;

    private Action<QuestNode> onQuestSelected;
    private bool waitForPathAnimation;

    private MapScreen.QuestNodeDifficultyInfo difficultyInfo;

    #endregion

    #region PROPERTIES

    public QuestId QuestId { get { return questId; } }

    public bool WaitForPathAnimation { get { return waitForPathAnimation; } set { waitForPathAnimation = value; } }

    public bool IsSideQuest { get { return isSideQuest; } }

    #endregion

    #region METHODS

    public void Init(Action<QuestNode> onQuestSelected, List<MapScreen.QuestNodeDifficultyInfo> questNodeDifficultyInfos)
    {
        this.onQuestSelected = onQuestSelected;

        IQuestProgression questProgression = GameEngine.Module<IProgressionModule>().QuestProgression;
        bestDifficulty = questProgression.GetProgression(questId).BestDifficulty;
        // Both parents start hidden; the chosen one appears only when the node is clicked.
        wrapper = bestDifficulty == EDifficulty.Horrific ? completedNodeWrapper : selectedNodeWrapper;

        selectedNodeWrapper.MainParent.SetActive(false);
        completedNodeWrapper.MainParent.SetActive(false);

        // When the best difficulty has no entry, this is null, and UpdateVisual then keeps the
        // current sprites.
        difficultyInfo = questNodeDifficultyInfos.FirstOrDefault(x => x.difficulty == bestDifficulty);

        // While a path animation is pending, the node counts as locked even if progression has
        // unlocked it.
        var questUnlocked = IsQuestUnlocked() && !waitForPathAnimation;

        UpdateVisual(questUnlocked);

        // Init runs on every map Show, so old listeners are cleared to avoid duplicate clicks.
        questButton.onClick.RemoveAllListeners();
        questButton.onClick.AddListener(OnQuestClicked);
    }

    private void UpdateVisual(bool isQuestUnlocked)
    {
        questButton.interactable = isQuestUnlocked;
        // Main quest buttons are always visible, and locked ones are only made non-interactable;
        // side quest buttons appear only once unlocked.
        questButton.gameObject.SetActive(!IsSideQuest || IsSideQuest && isQuestUnlocked);

        if (difficultyInfo != null)
        {
            // Each sprite is replaced only when the entry provides one, so unset sprites keep the
            // prefab's image.
            if (difficultyInfo.supportSprite != null)
            {
                supportImage.sprite = difficultyInfo.supportSprite;
            }

            if (difficultyInfo.iconSprite != null)
            {
                iconImage.sprite = difficultyInfo.iconSprite;
            }
        }
    }

    public bool IsQuestUnlocked()
    {
        IQuestProgression questProgression = GameEngine.Module<IProgressionModule>().QuestProgression;
        bool isUnlocked = false;

        // If the progression lookup throws, the button is hidden and the quest is reported as
        // locked.
        try
        {
            isUnlocked = questProgression.IsQuestUnlocked(questId);
        }
        catch
        {
            questButton.gameObject.SetActive(false);
        }

        return isUnlocked;
    }

    public void OnQuestClicked()
    {
        wrapper.MainParent.SetActive(true);
        wrapper.SetDifficultyVisual(bestDifficulty);
        onQuestSelected(this);
    }

    public void Unselect()
    {
        wrapper.MainParent.SetActive(false);
    }

    public void OnPathAnimationFinish(MapPathLine line)
    {
        // The handler detaches itself so that it runs only once per line.
        line.OnAnimationFinish -= OnPathAnimationFinish;
        waitForPathAnimation = false;

        bool isQuestUnlocked = IsQuestUnlocked();
        UpdateVisual(isQuestUnlocked);

        // After the path finishes drawing, the node selects itself, which opens its quest details
        // through MapScreen.
        OnQuestClicked();
    }

    #endregion
}
