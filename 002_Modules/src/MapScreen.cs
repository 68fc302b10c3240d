/*
 * Runs the quest map screen. Each Show rebuilds the quest nodes and the path lines between them,
 * and refreshes the hero icons and armory hints. It then runs a coroutine that settles the
 * tutorial state and shows any pending hero pack unlocks one at a time. Clicks on nodes, heroes,
 * endless mode, options and the armory are routed here. The screen keeps at most one selected node
 * and hands quest details to QuestInfoDisplayer, which calls back into UnselectNode and
 * OpenCharacterSelection. Going to the main menu, character selection or the armory runs
 * AnimateOut first and continues in its callback, while options and armory are screens loaded and
 * unloaded through the screen module.
 */
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core.Interface;
using Core.Enum;
using Core.DataTypes;
using Modules.Inventory;
using Modules.Armory;
using UnityEngine;
using Core;
using UnityEngine.UI;
using Modules.Tutorial;
using Modules.Progression;

public class MapScreen : AnimateScreenBehaviour, IScreen
{
    #region FIELDS

    [SerializeField]
    private RectTransform scrollContentPanel;

    [SerializeField]
    private RectTransform scrollRect;

    [SerializeField]
    private GameObject characterDetailPanel;

    [SerializeField]
    private GameObject questDetailPanel;

    [SerializeField]
    private GameObject gameNodeContainer;

    [SerializeField]
    private Animator nodeAnimator;

    [SerializeField]
    private QuestInfoDisplayer questInfoDisplayer;

    [SerializeField]
    private MapHeroPanel heroPanel;

    /// <summary>
    /// Paired by index with heroIcons and armoryHints, so it must hold at least as many entries as
    /// either of those arrays.
    /// </summary>
    [SerializeField]
    private EHero[] heroIds;

    [SerializeField]
    private HeroIcon[] heroIcons;

    [SerializeField]
    private ArmoryCraftHint[] armoryHints;

    /// <summary>
    /// InitQuestNodes links each node to the next one in this order, so the array order defines the
    /// drawn path.
    /// </summary>
    [SerializeField]
    private QuestNode[] questNodes;

    [SerializeField]
    private GameObject lineCompletePrefab;

    [SerializeField]
    private GameObject lineNotCompletePrefab;

    [SerializeField]
    private List<QuestNodeDifficultyInfo> questNodeDifficultyInfos = new List<QuestNodeDifficultyInfo>();

    [SerializeField]
    private List<QuestNodeDifficultyInfo> sideQuestNodeDifficultyInfos = new List<QuestNodeDifficultyInfo>();

    [SerializeField]
    private LevelProgressionPopup progressionPopup;

    [Header("Tutorial")]

    [SerializeField]
    private TutorialToolTipDisplayer armoryTutoDisplayer;

    [SerializeField]
    private TutorialToolTipDisplayer xpBarTutoDisplayer;

    /// <summary>
    /// The only node currently showing its selection visual; null when nothing is selected.
    /// </summary>
    private QuestNode selectedQuestNode;

    /// <summary>
    /// Set while an armory open is in progress and cleared once the armory is shown or no hero was
    /// found; together with armoryShow it blocks repeated armory clicks.
    /// </summary>
    private bool loadingArmory;

    private bool armoryShow;

    /// <summary>
    /// True while a newly unlocked path is animating, which delays the rating popup until
    /// PathLine_OnAnimationFinish.
    /// </summary>
    private bool animateQuestDiscovery;

    #endregion

    #region PROPERTIES

    public GameObject GameObject { get { return gameObject; } }

    #endregion

    #region METHODS

    public Coroutine Hide()
    {
        // Returns no coroutine, so a caller that yields on it continues at once.
        return null;
    }

    public void HideImmediate()
    {
    }

    public Coroutine Show(params object[] param)
    {
        // Nodes and icons are rebuilt on every Show so that progress made since the last visit is
        // reflected.
        AnimateIn();
        InitQuestNodes();
        UpdateHeroIcons();
        UpdateArmoryHints();

        progressionPopup.gameObject.SetActive(false);
        // The returned coroutine lets the caller wait until the tutorial steps and pack unlock
        // popups have finished.
        return StartCoroutine(EntryStep());
    }

    public Coroutine ShowImmediate(params object[] param)
    {
        return Show(param);
    }

    protected override void OnIntroDone()
    {
        // The rating check is skipped while a path animation is running or the screen is already
        // leaving; PathLine_OnAnimationFinish performs the skipped check later.
        if (!animateQuestDiscovery && !IsAnimatingOut)
        {
            GameEngine.CoroutineRunner.Invoke(RateGameManager.CheckForRatingPopup());
        }
    }

    #region TUTORIAL
    private IEnumerator EntryStep()
    {
        // Tutorial handling runs first, so a skip prompt is answered before any pack unlock popup
        // appears.
        yield return CheckForTutorialState();


        yield return DisplayHeroPackUnlocks();
    }

    private IEnumerator CheckForTutorialState()
    {
        ITutorialModule tutorialModule = GameEngine.Module<ITutorialModule>();

        // The skip offer is shown once, because ProposeTutorialSkip marks SkipProposed completed
        // whatever the choice.
        if (!tutorialModule.IsTutorialCompleted(ETutorialSteps.SkipProposed))
        {
            yield return ProposeTutorialSkip();
        }

        // Three states: before the tutorial quest is done, the map nodes and hero icons stay
        // hidden; the first visit after it plays the reveal animation once; after that, tutorial
        // hints are shown.
        if (!tutorialModule.IsTutorialCompleted(ETutorialSteps.TutorialQuestComplete))
        {
            ToggleHeroIcons(false);
            gameNodeContainer.SetActive(false);
        }
        else if (!tutorialModule.IsTutorialCompleted(ETutorialSteps.MapRevealed))
        {
            ToggleHeroIcons(true);
            gameNodeContainer.SetActive(true);

            nodeAnimator.SetTrigger("reveal");
            tutorialModule.NotifyTutorialCompleted(ETutorialSteps.MapRevealed);
        }
        else
        {
            DisplayTutorialHints();
        }
    }

    private IEnumerator ProposeTutorialSkip()
    {
        // Nodes and icons are hidden while the popup is up; CheckForTutorialState decides
        // afterwards whether they return.
        ToggleHeroIcons(false);
        gameNodeContainer.SetActive(false);

        ITutorialModule tutorialModule = GameEngine.Module<ITutorialModule>();

        // -1 is a sentinel meaning the popup callback has not fired yet; the loop below polls it
        // once per frame.
        int choice = -1;
        IScreenModule screenModule = GameEngine.Module<IScreenModule>();
        TwoButtonsPopupInfo info = new TwoButtonsPopupInfo((c) => { choice = c; },
                                                           "Tutorial/Popup/SkipTutorial/Description_ID",
                                                           "Tutorial/Popup/SkipTutorial/Choice_1",
                                                           "Tutorial/Popup/SkipTutorial/Choice_2");

        yield return screenModule.LoadScreen(EScreen.TwoButtonPopup);
        screenModule.ShowScreen(EScreen.TwoButtonPopup, info);

        while (choice < 0)
        {
            yield return null;
        }

        screenModule.UnloadScreen(EScreen.TwoButtonPopup);
        tutorialModule.NotifyTutorialCompleted(ETutorialSteps.SkipProposed);

        // Choice 0 is the skip button; any other choice starts the tutorial.
        if (choice == 0)
        {
            tutorialModule.SkipTutorial();
            AnalyticsManager.FTUETutorialSkip();
        }
        else
        {
            AnalyticsManager.FTUETutorialStart();
        }
    }

    private void DisplayTutorialHints()
    {
        ITutorialModule tutorialModule = GameEngine.Module<ITutorialModule>();
        int armoryHintCount = tutorialModule.GetTutorialCompleteOccurence(ETutorialSteps.ArmoryHint);
        int xpBarHintCount = tutorialModule.GetTutorialCompleteOccurence(ETutorialSteps.XpBarHint);

        // Picks the hint shown fewer times so far, and ties go to the armory hint. For example,
        // armory 2 and xp bar 1 gives XpBarHint.
        ETutorialSteps tutorialStep = armoryHintCount <= xpBarHintCount ? ETutorialSteps.ArmoryHint : ETutorialSteps.XpBarHint;

        if (!tutorialModule.IsTutorialCompleted(tutorialStep))
        {
            TutorialToolTipDisplayer tooltip = tutorialStep == ETutorialSteps.ArmoryHint ? armoryTutoDisplayer : xpBarTutoDisplayer;
            tooltip.DisplayToolTip(false);
        }
    }
    #endregion

    private void UpdateHeroIcons()
    {
        for (int i = 0; i < heroIcons.Length; ++i)
        {
            heroIcons[i].UpdateIcon(heroIds[i]);
        }
    }

    private void UpdateArmoryHints()
    {
        for (int i = 0; i < armoryHints.Length; ++i)
        {
            armoryHints[i].SwitchHero(heroIds[i]);
        }
    }

    private void ToggleHeroIcons(bool isVisible)
    {
        for (int i = 0; i < heroIcons.Length; i++)
        {
            heroIcons[i].gameObject.SetActive(isVisible);
        }
    }

    private void InitQuestNodes()
    {
        IQuestProgression questProgression = GameEngine.Module<IProgressionModule>().QuestProgression;

        QuestNode nodeToFocus = null;

        int i = 0;
        // For nodes 0 to 10, a line is drawn to the following node, so questNodes needs at least
        // 12 entries because index i + 1 reaches 11. A completed line is used when the next node
        // is unlocked, and a not-complete line otherwise.
        foreach (QuestNode node in questNodes)
        {
            if (i >= 0 && i < 11)
            {
                QuestNode nextQuestNode = questNodes[i + 1];

                if (nextQuestNode.IsQuestUnlocked())
                {
                    // The discovery animation plays only on the line leaving the node of the last
                    // quest played, and only once, because the flag is cleared after the loop.
                    animateQuestDiscovery = questProgression.AnimateLastQuestNode && questProgression.LastQuest == node.QuestId;
                    MapPathLine nodePath = CreateNodePathLines(i, i + 1, lineCompletePrefab, animateQuestDiscovery);

                    if (animateQuestDiscovery) {
                        // The next node stays non-interactable until the line finishes drawing;
                        // both handlers then run and the node selects itself.
                        nextQuestNode.WaitForPathAnimation = true;
                        nodePath.OnAnimationFinish += nextQuestNode.OnPathAnimationFinish;
                        nodePath.OnAnimationFinish += PathLine_OnAnimationFinish;
                    }
                }
                else
                {
                    if (nodeToFocus == null)
                    {
                        // The first node whose successor is still locked is treated as the
                        // player's frontier and gets centered.
                        nodeToFocus = node;
                    }

                    CreateNodePathLines(i, i + 1, lineNotCompletePrefab, false);
                }
            }

            // Side quests and main quests take their sprites from separate difficulty lists.
            node.Init(OnQuestClicked, node.IsSideQuest ? sideQuestNodeDifficultyInfos : questNodeDifficultyInfos);
            i++;
        }

        // Reset here so the discovery animation does not replay on the next Show.
        questProgression.AnimateLastQuestNode = false;

        if (nodeToFocus != null)
        {
            CenterOnQuestNode(nodeToFocus);
        }
    }

    private void PathLine_OnAnimationFinish(MapPathLine line) {
        // The handler unsubscribes itself so that it fires only once per line.
        line.OnAnimationFinish -= PathLine_OnAnimationFinish;
        animateQuestDiscovery = false;
        if (!IsAnimatingOut) {
            GameEngine.CoroutineRunner.Invoke(RateGameManager.CheckForRatingPopup());
        }
    }

    private void CenterOnQuestNode(QuestNode questNode)
    {
        // The offset that would place the node at the viewport origin, measured in the scroll
        // rect's local space.
        Vector2 delta = scrollRect.transform.InverseTransformPoint(scrollContentPanel.transform.position) - scrollRect.transform.InverseTransformPoint(questNode.GetComponent<RectTransform>().transform.position);

        // These bounds keep the content covering the viewport. For example, viewport xMin -400 and
        // content xMin -1000 give minX 600, and viewport xMax 400 and content xMax 1000 give maxX
        // -600, so x is clamped to the range -600 to 600.
        float minX = scrollRect.rect.xMin - scrollContentPanel.rect.xMin;
        float maxX = scrollRect.rect.xMax - scrollContentPanel.rect.xMax;

        float minY = scrollRect.rect.yMin - scrollContentPanel.rect.yMin;
        float maxY = scrollRect.rect.yMax - scrollContentPanel.rect.yMax;

        // The arguments are passed as maxX then minX because maxX is the lower bound here.
        float x = Mathf.Clamp(delta.x, maxX, minX);
        float y = Mathf.Clamp(delta.y, maxY, minY);

        scrollContentPanel.anchoredPosition = new Vector2(x, y);
    }

    private MapPathLine CreateNodePathLines(int node1, int node2, GameObject prefab, bool animate)
    {
        GameObject obj = Instantiate(prefab);
        // Lines are parented to the node container, so they are hidden and revealed together with
        // the nodes.
        obj.transform.SetParent(gameNodeContainer.transform);

        MapPathLine pathLine = obj.GetComponent<MapPathLine>();
        pathLine.Init(questNodes[node1].transform, questNodes[node2].transform, animate, 1.75f);
        return pathLine;
    }

    public void OnMainMenuClick()
    {
        AnimateOut(() =>
        {
            GameEngine.Module<IGameSessionModule>().EnterMainMenu();
        });
    }

    public void OnCharacterClick(int index)
    {
        // Opening the hero panel closes the quest selection and its info panel instantly, so only
        // one side panel is open at a time.
        UnselectNode();
        questInfoDisplayer.CloseClick(true);
        EntityId id = GameEngine.Module<IEntityModule>().GetHeroConfig(heroIds[index]).HeroId;
        heroPanel.OnCustomizeHeroClick(id);
    }

    public void OnQuestClicked(QuestNode node)
    {
        // A click on the already selected node is ignored, which avoids reloading the same quest.
        if (node == selectedQuestNode)
            return;

        UnselectNode();

        selectedQuestNode = node;
        heroPanel.CloseClick(true);
        questInfoDisplayer.Init(node.QuestId);
    }

    public void UnselectNode()
    {
        if (selectedQuestNode != null)
        {
            selectedQuestNode.Unselect();
            selectedQuestNode = null;
        }
    }

    public void OnEndlessSelected()
    {
        UnselectNode();
        heroPanel.CloseClick(true);
        // Endless mode has no map node, so it is opened with a fixed quest id and no node is left
        // selected.
        questInfoDisplayer.Init(new QuestId("EndlessDungeon"));
    }

    public void OnOptionsButtonClick()
    {
        StartCoroutine(ShowOption());
    }

    private IEnumerator ShowOption()
    {
        IScreenModule screenModule = GameEngine.Module<IScreenModule>();

        yield return screenModule.LoadScreen(EScreen.Option);
        OptionScreen screen = screenModule.GetScreen<OptionScreen>(EScreen.Option);
        // The handler is attached after loading, because the screen instance is only reachable
        // through GetScreen once loaded.
        screen.OnCloseRequest += OnCloseOptionRequest;

        screenModule.ShowScreen(EScreen.Option);
    }

    private void OnCloseOptionRequest()
    {
        IScreenModule screenModule = GameEngine.Module<IScreenModule>();

        OptionScreen screen = screenModule.GetScreen<OptionScreen>(EScreen.Option);
        // The handler is detached before unloading so that no subscription outlives the screen.
        screen.OnCloseRequest -= OnCloseOptionRequest;
        screenModule.UnloadScreen(EScreen.Option);
    }

    public void OnArmoryClick(int index)
    {
        if (loadingArmory || armoryShow) {
            return;
        }

        loadingArmory = true;
        armoryShow = false;

        EntityId heroId = heroPanel.CurrentHeroId;
        // A negative index means the hero currently open in the hero panel is used instead of a
        // fixed slot.
        if (index >= 0)
        {
            heroId = GameEngine.Module<IEntityModule>().GetHeroConfig(heroIds[index]).HeroId;
        }

        // With no valid hero, nothing is opened and loadingArmory is cleared again.
        if (heroId != EntityId.Invalid)
        {
            AnimateOut(() =>
            {
                StartCoroutine(ShowArmory(heroId));
            });
        }
        else
        {
            loadingArmory = false;
        }
    }

    private IEnumerator ShowArmory(EntityId id)
    {
        IScreenModule screenModule = GameEngine.Module<IScreenModule>();

        // The armory screen is loaded only when it is not already loaded.
        if (screenModule.IsScreenLoaded(EScreen.Armory) == false)
        {
            yield return screenModule.LoadScreen(EScreen.Armory);
        }

        if (heroPanel.IsPanelOpened)
        {
            heroPanel.ToggleHeroDisplayer(false);
        }

        yield return screenModule.ShowScreen(EScreen.Armory, HeroUtil.GetHero(id));

        ArmoryScreen screen = screenModule.GetScreen<ArmoryScreen>(EScreen.Armory);
        // The flags switch only after the armory is fully shown, so clicks during the transition
        // stay blocked by loadingArmory.
        screen.OnCloseRequest += OnArmoryCloseRequest;
        loadingArmory = false;
        armoryShow = true;
    }

    private void OnArmoryCloseRequest()
    {
        IScreenModule screenModule = GameEngine.Module<IScreenModule>();

        ArmoryScreen screen = screenModule.GetScreen<ArmoryScreen>(EScreen.Armory);
        screen.OnCloseRequest -= OnArmoryCloseRequest;
        screenModule.UnloadScreen(EScreen.Armory);

        if (heroPanel.IsPanelOpened)
        {
            heroPanel.ToggleHeroDisplayer(true);
        }

        armoryShow = false;
        // The map animates back in because OnArmoryClick animated it out before opening the
        // armory.
        AnimateIn();
    }

    public void OnPointerEnterLevelUpButton()
    {
        progressionPopup.Init();
        progressionPopup.gameObject.SetActive(true);
    }

    public void OnPointerExitLevelUpButton()
    {
        progressionPopup.gameObject.SetActive(false);
    }

    public void OpenCharacterSelection(Modules.Quest.QuestData data, EDifficulty difficulty)
    {
        // QuestInfoDisplayer calls this with the loaded quest and the chosen difficulty; the
        // session change waits until the exit animation ends.
        AnimateOut(() =>
        {
            GameEngine.Module<IGameSessionModule>().EnterCharacterSelection(data, difficulty);
        });
    }
    #endregion

    private IEnumerator DisplayHeroPackUnlocks()
    {
        IScreenModule screenModule = GameEngine.Module<IScreenModule>();
        IHeroPackSystem packSystem = GameEngine.Module<Modules.Inventory.IInventoryModule>().PackSystem;

        var toUnlock = packSystem.GetPackToUnlock();
        // With nothing to unlock, the popup screen is never loaded.
        if (toUnlock.Count <= 0)
        {
            yield break;
        }

        yield return screenModule.LoadScreen(EScreen.HeroPackUnlockPopup);

        foreach (GenericId pack in toUnlock)
        {
            // Each pack is unlocked before its popup is shown, so progress is kept even if the
            // popup flow is interrupted.
            packSystem.UnlockPack(pack);

            bool done = false;
            HeroPackEntry packEntry = packSystem.GetPackEntry(pack);
            HeroPackUnlockInfo info = new HeroPackUnlockInfo(() => { done = true; }, packEntry);

            AnalyticsManager.HeroPackDisplayed(packEntry.AnalyticPackId);
            yield return screenModule.ShowScreen(EScreen.HeroPackUnlockPopup, info);

            // The done flag is set by the popup's callback; popups are shown strictly one after
            // another.
            while (!done)
            {
                yield return null;
            }

            yield return screenModule.HideScreen(EScreen.HeroPackUnlockPopup);
        }

        screenModule.UnloadScreen(EScreen.HeroPackUnlockPopup);
    }

    /// <summary>
    /// Sprites for one difficulty; a QuestNode uses the entry whose difficulty matches its best
    /// completed difficulty.
    /// </summary>
    [Serializable]
    public class QuestNodeDifficultyInfo
    {
        public EDifficulty difficulty;
        public Sprite supportSprite;
        public Sprite iconSprite;
    }
}
