/*
 * Drives the in-game HUD: Show pulls the game-phase, session and entity modules from GameEngine,
 * subscribes to their events and to the power selector and inventory, and fills the initial
 * counters. Player clicks and input reach outside code only through the public Action fields,
 * which callers subscribe to. Update polls input every frame and uses the module references that
 * Show stores, so Show must run first. OnDestroy removes the event subscriptions. Life bars come
 * from a LifeBarSystem created on first need. The tutorial methods expose button rects, focus
 * animations, input blocking and per-panel CanvasGroup alphas.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Torrotor.Framework.AssetBundle;
using Core;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using I2.Loc;
using Modules;
using Modules.Character;
using Modules.Encounter;
using Modules.Entity;
using Modules.GamePhases;
using Modules.Quest;
using Modules.Reward;
using Modules.Sound;
using Modules.Tutorial;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Default in game screen
/// </summary>
public class HudScreen : AnimateScreenBehaviour, IScreen {
    [Header("Generic")] [SerializeField] private HeroIcon heroIcon;
    [SerializeField] private RectTransform lifeBarContainer;
    [SerializeField] private TextMeshProUGUI healingSurgeNbTxt;
    /// <summary>
    /// Receives the "Used" or "Empty" trigger from UpdateHealingSurgeNb, but only while it is
    /// active in the hierarchy.
    /// </summary>
    [SerializeField] private Animator healingSurgeAnimator;

    [SerializeField] private TextMeshProUGUI goldNbTxt;
    /// <summary>
    /// FadeHud writes its alpha each frame, so every element under it fades together during
    /// cinematic transitions.
    /// </summary>
    [SerializeField] private CanvasGroup fadeGroup;

    [Header("Phase")]
    [SerializeField] private GameObject phaseBannerContainer;
    [SerializeField] private TextMeshProUGUI phaseBannerText;

    [Header("Powers")]
    [SerializeField] private PowerSelector powerSelector;
    [SerializeField] private SecondaryPowerBar secondaryPowerBar;

    [Header("Game Over")]
    [SerializeField] private GameObject gameOverVictory;
    [SerializeField] private GameObject gameOverDefeat;

    [Header("Loot")]
    [SerializeField] private LootPanel lootPanel;
    [SerializeField] private Image lootIcon;
    [SerializeField] private TextMeshProUGUI lootNameTxt;
    [SerializeField] private GameObject lootContainer;
    [SerializeField] private Animator lootAnimator;


    [Header("Panels")]
    [SerializeField] private GameObject playerHud;
    [SerializeField] private GameObject generalHud;
    [SerializeField] private GameObject characterHud;

    [SerializeField] private ObjectivePanel objectivePanel;
    [SerializeField] private InventoryPanel inventoryPanel;
    [SerializeField] private GameObject enemyOverlay;
    [SerializeField] private AdrenalinePanel adrenalinePanel;
    [SerializeField] private FloatingTextSystem floatingTextSystem;
    [SerializeField] private PhasePanel phasePanel;
    [SerializeField] private HudConsole console;
    [SerializeField] private VilainNameDisplayer vilainNameDisplayer;
    [SerializeField] private AnchoredUiSystem anchoredUiSystem;

    [Header("Tutorial")]
    [SerializeField] private CanvasGroup initiativeTimelineCG;
    [SerializeField] private CanvasGroup powerSelectorCG;
    [SerializeField] private CanvasGroup statsCG;
    [SerializeField] private CanvasGroup adrenalineCG;
    [SerializeField] private CanvasGroup combatLogCG;
    [SerializeField] private CanvasGroup objectiveCG;
    /// <summary>
    /// ToggleFocusAnimOnButton switches this on and off for the SkipTurn tutorial button.
    /// </summary>
    [SerializeField] private GameObject skipTurnAnimParent;

    [SerializeField] private TutorialToolTipDisplayer healingSurgeHint;


    /// <summary>
    /// Each event starts as an empty lambda, so invoking it with no subscriber does nothing instead
    /// of throwing, as long as nobody assigns null.
    /// </summary>
    public Action OnEndTurnButtonClickEvent = () => { };
    public Action OnCancelActionSpellEvent = () => { };

    public Action OnIntroAnimationDone = () => { };
    public Action OnDefaultPowerButtonClickEvent = () => { };
    public Action<AttackSpellId> OnPowerClickEvent = a => { };
    public Action<ItemId> OnItemClickEvent = a => { };

    public GameObject GameObject { get { return gameObject; } }
    public HudConsole Console { get { return console; } }
    public AnchoredUiSystem AnchoredUi { get { return anchoredUiSystem; } }
    /// <summary>
    /// SetActionMode stores it; Update reads it so the cancel input only fires
    /// OnCancelActionSpellEvent in POWER mode.
    /// </summary>
    private ActionMode currentActionMode;
    private IGamePhasesModule gamePhasesModule;
    private IGameSessionModule gameSessionModule;
    private IEntityModule entityModule;
    private LifeBarSystem lifeBarSystem;

    /// <summary>
    /// Only OnEndTurnClick reads this flag; ToggleUIBlock also passes the same state to the
    /// inventory, power selector and phase panel.
    /// </summary>
    private bool uiBlocked;

    #region IScreen CallBack
    /// <summary>
    /// Disposes the life bar, floating text and anchored UI systems and returns null, so a caller
    /// that yields on it continues at once with no hide animation to wait for.
    /// </summary>
    public Coroutine Hide() {
        lifeBarSystem.Dispose();
        floatingTextSystem.Dispose();
        anchoredUiSystem.Dispose();

        return null;
    }

    public void HideImmediate() { }

    protected override void OnIntroDone(){
        base.OnIntroDone();
        if(OnIntroAnimationDone != null) {
            OnIntroAnimationDone();
        }
    }
    #endregion

    /// <summary>
    /// The callback runs when the out animation completes, not immediately.
    /// </summary>
    public void HideHud(Action callback) {
        AnimateOut(callback);
    }

    /// <summary>
    /// Returns null, so the whole setup happens synchronously within this call.
    /// </summary>
    public Coroutine Show(params object[] param) {
        AnimateIn();
        HidePanels();

        if(phaseBannerContainer != null) {
            phaseBannerContainer.SetActive(false);
        }

        if(phaseBannerText != null) {
            phaseBannerText.text = string.Empty;
        }

        #region Setting Action mode
        // Reapplies the stored mode, which also reactivates every power and item slot.
        SetActionMode(currentActionMode);
        #endregion

        #region Healing Surge

        gamePhasesModule = GameEngine.Module<IGamePhasesModule>();
        gamePhasesModule.OnHealingSurgeQuantityChanged += OnHealingSurgeQuantityChanged;
        gamePhasesModule.OnPhaseStart += OnTurnBegin;
        // Shows the starting surge count; if the animator is already active this also fires its
        // trigger and plays the use sound.
        UpdateHealingSurgeNb();
        #endregion

        #region Gold
        gameSessionModule = GameEngine.Module<IGameSessionModule>();
        // No initial gold refresh happens here; the gold text first changes when the session
        // raises this event.
        gameSessionModule.OnGoldQuantityChangedEvent += OnGoldUpdate;
        #endregion

        #region Adrenaline
        entityModule = GameEngine.Module<IEntityModule>();
        // Must follow the session lookup above, because UpdateAdrenalinePanel reads
        // gameSessionModule.
        UpdateAdrenalinePanel();
        #endregion

        #region Power Selection
        powerSelector.OnPowerSelected += OnPowerSelected;
        #endregion

        #region Inventory
        inventoryPanel.OnItemClickEvent += OnItemSelected;
        #endregion

        // Creates the life bar system if it does not exist yet, so Update starts ticking it.
        CheckLifeBarSystem();

        // Each toggle also calls HidePanels, which hides the enemy overlay and clears tooltips
        // again.
        ToggleCharacterHud(false);
        TogglePlayerHud(false);

        gameObject.AddComponent<CanvasGroup>();
        return null;
    }

    public Coroutine ShowImmediate(params object[] param) {
        return Show(param);
    }

    /// <summary>
    /// Lazy creation point for lifeBarSystem; the public life bar methods call it first so they
    /// work even before Show.
    /// </summary>
    private void CheckLifeBarSystem() {
        if(lifeBarSystem == null) {
            lifeBarSystem = new LifeBarSystem(lifeBarContainer);
        }
    }

    /// <summary>
    /// Uses its own local lookup of the session module, so it does not depend on Show having set
    /// the field.
    /// </summary>
    public void InitObjectives() {
        IGameSessionModule gameSessionModule = GameEngine.Module<IGameSessionModule>();
        QuestData currentQuestData = gameSessionModule.CurrentQuestData;
        EDifficulty currentDifficulty = gameSessionModule.Difficulty;

        ObjectivePanelModel objectivePanelModel = new ObjectivePanelModel(currentQuestData.TitleLocId);

        List<Objective> questObjectives = gameSessionModule.GetQuestObjectives();
        foreach(Objective objective in questObjectives) {
            // Each objective contributes only its variant for the current difficulty, keyed by the
            // objective's Id.
            ObjectivePerDifficulty objectiveByDifficulty = objective.GetObjectiveByDifficulty(currentDifficulty);
            ObjectiveItemModel objectiveItemModel = new ObjectiveItemModel(objective.Id, objectiveByDifficulty);
            objectivePanelModel.AddObjectiveItemModel(objectiveItemModel);
        }

        objectivePanel.Init(objectivePanelModel);
    }

    private void OnPowerSelected(AttackSpellId spellId) {
        OnPowerClickEvent(spellId);
    }

    private void OnItemSelected(ItemId itemId) {
        OnItemClickEvent(itemId);
    }

    /// <summary>
    /// Every panel toggle runs this first, so switching any HUD section hides the enemy overlay and
    /// removes all open tooltips.
    /// </summary>
    private void HidePanels() {
        if(enemyOverlay != null) {
            enemyOverlay.SetActive(false);
        }

        GameEngine.Module<IScreenModule>().ToolTipSystem.RemoveAllTooltips();
    }

    private void OnGoldUpdate() {
        if(goldNbTxt != null) {
            goldNbTxt.text = gameSessionModule.GetGoldQuantity().ToString();
        }
    }

    private void OnHealingSurgeQuantityChanged(BaseHero hero, int quantity) {
        UpdateHealingSurgeNb();
    }

    /// <summary>
    /// For example, 2 surges left shows "x2" and fires "Used"; 0 left shows "x0" and fires "Empty".
    /// The sound plays in both cases.
    /// </summary>
    private void UpdateHealingSurgeNb() {
        int healingSurgeNb = gamePhasesModule.HealingSurgeNb;
        if(healingSurgeNbTxt != null) {
            healingSurgeNbTxt.text = "x" + healingSurgeNb;
        }

        // A hidden animator gets no trigger and no sound, so the silent initial refresh in Show
        // depends on this check.
        if(healingSurgeAnimator != null && healingSurgeAnimator.gameObject.activeInHierarchy) {
            healingSurgeAnimator.SetTrigger(healingSurgeNb > 0 ? "Used" : "Empty");

            // Play sound
            GameEngine.Module<ISoundModule>().PlaySound(new SoundId("SFX_HealingSurge_Use"));
        }
    }

    /// <summary>
    /// The session's ReturnToMap runs only after the HUD's out animation finishes, while analytics
    /// and tooltip removal happen at once.
    /// </summary>
    public void ReturnToMap() {
        AnalyticsManager.QuestFailedBackToMap();
        GameEngine.Module<IScreenModule>().ToolTipSystem.RemoveAllTooltips();

        AnimateOut(() => {
            GameEngine.Module<IGameSessionModule>().ReturnToMap();
        });
    }

    /// <summary>
    /// Unlike ReturnToMap, this restarts right away without animating the HUD out.
    /// </summary>
    public void RestartQuest() {
        AnalyticsManager.QuestFailedRestart();
        GameEngine.Module<IGameSessionModule>().RestartQuest();
    }

    /// <summary>
    /// An active banner replays its "Show" animation; an inactive one is simply activated. The
    /// caller is held for a fixed 1.5 seconds either way.
    /// </summary>
    public IEnumerator ShowPhaseDescription(string description) {
        if(phaseBannerContainer != null) {
            if(phaseBannerContainer.activeInHierarchy) {
                phaseBannerContainer.GetComponent<Animator>().SetTrigger("Show");
            } else {
                phaseBannerContainer.SetActive(true);
            }
        }

        phaseBannerText.text = description;
        yield return new WaitForSeconds(1.5f);
    }

    public void ShowEndTurnButton() {
        Button endTurnButton = phasePanel.HeroPhaseEndOfTurnButton;
        if(endTurnButton != null) {
            endTurnButton.gameObject.SetActive(true);
        }
    }

    public void HideEndTurnButton() {
        Button endTurnButton = phasePanel.HeroPhaseEndOfTurnButton;
        if(endTurnButton != null) {
            endTurnButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Returns before notifying anyone while the tutorial blocks the UI. Otherwise it fires the end
    /// turn event and then reports a ButtonClick tutorial event through the coroutine runner.
    /// </summary>
    public void OnEndTurnClick() {
        if(uiBlocked) {
            return;
        }

        if(OnEndTurnButtonClickEvent != null) {
            OnEndTurnButtonClickEvent();
        }

        GameEngine.CoroutineRunner.Invoke(GameEngine.Module<ITutorialModule>().NotifyTutorialEvent(ETutorialEvent.ButtonClick));
    }

    public void OnDefaultPowerClick() {
        OnDefaultPowerButtonClickEvent();
    }

    /// <summary>
    /// The mode is stored for the cancel check in Update; whatever the mode, all powers and items
    /// become active again.
    /// </summary>
    public void SetActionMode(ActionMode actionMode) {
        currentActionMode = actionMode;
        powerSelector.ActivateAllPower();
        inventoryPanel.ActivateAllItems();
    }

    public void Update() {
        if(lifeBarSystem != null)
            lifeBarSystem.Update();

        // The end phase key is honoured only during the hero phase, with no loot selection open
        // and the game not paused.
        if(phasePanel.CurrentPhase == EPhase.Hero_Phase
            && !phasePanel.IsLootSelectionShowing()
            && !gamePhasesModule.IsPaused
            && GameEngine.Module<IInputModule>().IsInputUsed(Modules.AlbeTiaInput.InputRef.EndPhase)) {
            // Sends a submit event to the end turn button, so the key goes through the same
            // handler the button uses for a click.
            PointerEventData ped = new PointerEventData(EventSystem.current);
            ExecuteEvents.Execute(phasePanel.HeroPhaseEndOfTurnButton.gameObject, ped, ExecuteEvents.submitHandler);
        }

        if(currentActionMode == ActionMode.POWER &&
            GameEngine.Module<IInputModule>().IsInputUsed(Modules.AlbeTiaInput.InputRef.CancelSpell)) {
            OnCancelActionSpellEvent();
        }

        // CanQuit gates the pause key; when it is false the pause menu cannot be toggled from
        // here.
        if(gamePhasesModule.CanQuit && GameEngine.Module<IInputModule>().IsInputUsed(Modules.AlbeTiaInput.InputRef.Pause)) {
            gamePhasesModule.TogglePauseMenu();
        }
    }

    /// <summary>
    /// Exactly one of the victory and defeat objects ends up active, and all three HUD sections are
    /// hidden.
    /// </summary>
    public void ShowGameOver(bool win) {
        gameOverVictory.SetActive(win);
        gameOverDefeat.SetActive(!win);

        ToggleGeneralHud(false);
        TogglePlayerHud(false);
        ToggleCharacterHud(false);
    }

    /// <summary>
    /// The null checks cover an object destroyed before Show ever fetched the modules.
    /// </summary>
    public override void OnDestroy() {
        base.OnDestroy();
        if(gamePhasesModule != null) {
            gamePhasesModule.OnHealingSurgeQuantityChanged -= OnHealingSurgeQuantityChanged;
            gamePhasesModule.OnPhaseStart -= OnTurnBegin;
        }

        if(gameSessionModule != null) {
            gameSessionModule.OnGoldQuantityChangedEvent -= OnGoldUpdate;
        }

        powerSelector.OnPowerSelected -= OnPowerSelected;
    }

    #region Item Behaviour
    /// <summary>
    /// Waits one second and then yields the loot panel's own coroutine, so the caller resumes only
    /// after the panel's display finishes.
    /// </summary>
    public IEnumerator ShowLoot(ItemLoot item) {
        yield return new WaitForSeconds(1f);

        yield return lootPanel.ShowLoot(item);
    }

    private bool lootDone = false;
    private bool lootClose = false;

    /// <summary>
    /// Matches the animation trigger names exactly; any other trigger string leaves both flags
    /// unchanged.
    /// </summary>
    private void OnLootAnimStepReached(object sender, string trigger) {
        if(trigger == "OnLootAppearDone") {
            lootDone = true;
        }

        if(trigger == "OnLootClose") {
            lootClose = true;
        }
    }
    #endregion

    #region Hero Display
    /// <summary>
    /// Looks up the hero's config by Id to get the icon data, then points the power bars and
    /// inventory at this hero.
    /// </summary>
    public void SelectHero(BaseHero hero) {
        HeroConfigEntry heroEntry = entityModule.GetHeroConfig(hero.Id);

        // Update hero icon
        heroIcon.UpdateIcon(heroEntry.Hero);

        // Update power bar
        if(powerSelector != null) {
            // Runs as a coroutine on this MonoBehaviour, so the switch can take several frames and
            // stops if this object is deactivated or destroyed.
            StartCoroutine(powerSelector.SwitchHero(hero));
        }

        if(secondaryPowerBar != null) {
            // Passing OnPowerSelected makes secondary bar clicks raise OnPowerClickEvent just like
            // the main selector.
            secondaryPowerBar.SwitchHero(hero, OnPowerSelected);
        }

        // Update inventory panel
        inventoryPanel.SetHero(hero);
    }
    #endregion

    #region LifeBar Behaviour
    /// <summary>
    /// The caller gets the LifeBarItem through onLifeBarReady once the life bar system has finished
    /// adding it.
    /// </summary>
    public IEnumerator AddLifeBar(IEntity owner, AssetPath lifeBarAsset, Transform anchor, Action<LifeBarItem> onLifeBarReady) {
        CheckLifeBarSystem();
        yield return lifeBarSystem.AddLifeBar(owner, lifeBarAsset, anchor, onLifeBarReady);
    }

    public void RemoveLifeBar(LifeBarItem lifeBar) {
        CheckLifeBarSystem();
        lifeBarSystem.RemoveLifeBar(lifeBar);
    }

    public void EnableLifeBar(IEntity owner, bool active) {
        CheckLifeBarSystem();
        lifeBarSystem.EnableLifeBar(owner, active);
    }
    #endregion

    #region Adrenaline
    /// <summary>
    /// Adrenaline is refreshed at the start of hero phases only; every other phase type returns
    /// early.
    /// </summary>
    void OnTurnBegin(IPhase phase) {
        if(!(phase is HeroPhase)) {
            return;
        }

        UpdateAdrenalinePanel();
    }

    public void UpdateAdrenalinePanel() {
        adrenalinePanel.UpdatePanel(gameSessionModule.GetReservedAdrenaline(), gameSessionModule.GetAdrenalineInfo());
    }
    #endregion

    #region Floating text
    public void AddFloatingText(Vector3 origin, string textToDisplay, FloatingTextItem.FloatingTextType type) {
        floatingTextSystem.AddFloatingText(origin, textToDisplay, type);
    }
    #endregion

    #region Encounter
    public void SetEncounterPanel(IEncounter encounter, BaseHero hero) {
        phasePanel.InitEncounter(encounter, hero);
    }

    public void SetEncounterCallback(Action<bool> onEncounterResolved) {
        phasePanel.SetEncounterCallback(onEncounterResolved);
    }
    #endregion

    #region Panel toggle
    public void TogglePlayerHud(bool isVisible) {
        HidePanels();
        playerHud.SetActive(isVisible);
    }

    public void ToggleCharacterHud(bool isVisible) {
        HidePanels();
        characterHud.SetActive(isVisible);
    }

    public void ToggleGeneralHud(bool isVisible) {
        HidePanels();
        generalHud.SetActive(isVisible);
    }
    #endregion

    #region Phase panel
    /// <summary>
    /// Maps the phase to a localization term, translates it, and yields the banner coroutine
    /// through the coroutine runner, so the caller waits the banner's 1.5 seconds.
    /// </summary>
    public IEnumerator SetPhase(EPhase phase) {
        phasePanel.SetPhase(phase);
        string message = string.Empty;
        switch(phase) {
            case EPhase.Hero_Phase:
                message = "InGame/HUD/Banner/HeroPhase_ID";
                break;
            case EPhase.Encounter_Phase:
                message = "InGame/HUD/Banner/Encounter_ID";
                break;
            case EPhase.Villain_Phase:
                message = "InGame/HUD/Banner/VillainPhase_ID";
                break;
            case EPhase.Exploration_Phase:
                message = "InGame/HUD/Banner/ExplorationPhase_ID";
                break;
        }
        yield return GameEngine.CoroutineRunner.Invoke(ShowPhaseDescription(LocalizationManager.GetTermTranslation(message)));
    }

    public void RegisterHeroPhaseToActionsDisplay(HeroPhase heroPhase) {
        phasePanel.RegisterHeroPhaseToActionsDisplay(heroPhase);
    }

    public void UnregisterHeroPhaseToActionsDisplay(HeroPhase heroPhase) {
        phasePanel.UnregisterHeroPhaseToActionsDisplay(heroPhase);
    }

    public void RegisterExplorationPhaseTileCreated(ExplorationPhase explorationPhase) {
        phasePanel.RegisterExplorationPhaseTileCreated(explorationPhase);
    }

    public void UnregisterExplorationPhaseTileCreated(ExplorationPhase explorationPhase) {
        phasePanel.UnregisterExplorationPhaseTileCreated(explorationPhase);
    }

    public void ShowLootSelection(SelectItemPopupInfo info) {
        phasePanel.ShowLootSelection(info);
    }

    public void HideLootSelection() {
        phasePanel.HideLootSelection();
    }
    #endregion

    #region Objective panel
    public RectTransform GetObjectivePanel() {
        return objectivePanel.Layout;
    }
    #endregion

    #region Cinematics

    /// <summary>
    /// Fades all UI
    /// </summary>
    /// <param name="fadeIn">In is from visible to invisible, Out goes from invisible to visible</param>
    /// <param name="speed">Speed of fade, a speed of 1 makes the entire fade last 1 second</param>
    /// <returns>Fade enumerator</returns>
    public IEnumerator FadeHud(bool fadeIn, float speed) {
        // multiplier sets the direction: fadeIn goes from alpha 1 down to 0, otherwise from 0 up
        // to 1.
        float multiplier = fadeIn ? -1f : 1f;
        float target = fadeIn ? 0f : 1f;

        float alpha = fadeIn ? 1f : 0f;
        while(fadeIn ? alpha > target : alpha < target) {
            // At speed 2 and 60 frames per second, each frame moves alpha by about 0.033, so the
            // fade takes about 30 frames, or half a second.
            alpha += Time.deltaTime * speed * multiplier;
            fadeGroup.alpha = alpha;

            yield return null;
        }

        // The loop can overshoot below 0 or above 1 on its last frame, so the final value is set
        // exactly.
        fadeGroup.alpha = fadeIn ? 0f : 1f;
    }

    /// <summary>
    /// Enables or disable cinematic mode.
    /// 
    /// Cinematic mode hides all HUD panels
    /// </summary>
    /// <param name="isCinematic">Is cinematic mode activated</param>
    public IEnumerator ToggleCinematicMode(bool isCinematic, Action middleSteps = null) {
        // Fade out all ui
        yield return FadeHud(true, 2f);

        // Panels are switched while the HUD is fully transparent, so the change is never seen
        // mid-fade. Character HUD returns outside the villain phase, player HUD only in the hero
        // phase.
        ToggleGeneralHud(!isCinematic);
        ToggleCharacterHud(!isCinematic && phasePanel.CurrentPhase != EPhase.Villain_Phase);
        TogglePlayerHud(!isCinematic && phasePanel.CurrentPhase == EPhase.Hero_Phase);

        if(middleSteps != null) {
            // Runs while the HUD is invisible, between the two fades.
            middleSteps();
        }

        // Fade in ui
        yield return FadeHud(false, 2f);
    }
    #endregion

    public void ToggleVilainName(bool isActive, string nameLocId) {
        if(isActive) {
            vilainNameDisplayer.DisplayVilainName(nameLocId);
        } else {
            vilainNameDisplayer.Hide();
        }
    }

    #region TutoralScreen
    /// <summary>
    /// The first spell and interrupt entries always use slot 0. Other button types return null,
    /// which callers must handle.
    /// </summary>
    public RectTransform GetButtonRectTransform(ButtonClickTutorialStep.ETutorialButton buttonType) {
        switch(buttonType) {
            case ButtonClickTutorialStep.ETutorialButton.SkipTurn:
                return phasePanel.HeroPhaseEndOfTurnButton.GetComponent<RectTransform>();
            case ButtonClickTutorialStep.ETutorialButton.FirstSpell:
                return powerSelector.GetSlotRectTransform(0);
            case ButtonClickTutorialStep.ETutorialButton.InterruptEncounter:
                return phasePanel.GetEncounterInteruptSlot(0);
            case ButtonClickTutorialStep.ETutorialButton.Adrenaline:
                return adrenalinePanel.ButtonRectT;
            default:
                return null;
        }
    }

    /// <summary>
    /// Button types not listed leave every focus animation unchanged.
    /// </summary>
    public void ToggleFocusAnimOnButton(ButtonClickTutorialStep.ETutorialButton buttonType, bool isActive) {
        switch(buttonType) {
            case ButtonClickTutorialStep.ETutorialButton.SkipTurn:
                skipTurnAnimParent.SetActive(isActive);
                break;
            case ButtonClickTutorialStep.ETutorialButton.FirstSpell:
                powerSelector.TogglePowerSlotFocusAnim(isActive, 0);
                break;
            case ButtonClickTutorialStep.ETutorialButton.InterruptEncounter:
                phasePanel.ToggleEncounterSlotFocusAnim(isActive, 0);
                break;
            case ButtonClickTutorialStep.ETutorialButton.Adrenaline:
                adrenalinePanel.ToggleFocusAnim(isActive);
                break;
        }
    }

    /// <summary>
    /// Stores the flag for OnEndTurnClick and applies the same block to the inventory, power
    /// selector and phase panel.
    /// </summary>
    public void ToggleUIBlock(bool isBlocked) {
        uiBlocked = isBlocked;

        inventoryPanel.ToggleUIBlock(isBlocked);
        powerSelector.ToggleUIBlock(isBlocked);
        phasePanel.ToggleUIBlock(isBlocked);

    }

    /// <summary>
    /// None sets all six groups to alpha 0. Every other value reveals just its own group, so a
    /// tutorial can uncover panels one at a time and earlier ones stay visible.
    /// </summary>
    public void ToggleUiElement(ToggleUiElementTutorialStep.HudPanel panel) {
        switch(panel) {
            case ToggleUiElementTutorialStep.HudPanel.None:
                initiativeTimelineCG.alpha = 0;
                powerSelectorCG.alpha = 0;
                statsCG.alpha = 0;
                combatLogCG.alpha = 0;
                adrenalineCG.alpha = 0;
                objectiveCG.alpha = 0;
                break;
            case ToggleUiElementTutorialStep.HudPanel.InitiativeTimeline:
                initiativeTimelineCG.alpha = 1;
                break;
            case ToggleUiElementTutorialStep.HudPanel.PowerSelector:
                powerSelectorCG.alpha = 1;
                break;
            case ToggleUiElementTutorialStep.HudPanel.Stats:
                statsCG.alpha = 1;
                break;
            case ToggleUiElementTutorialStep.HudPanel.CombatLog:
                combatLogCG.alpha = 1;
                break;
            case ToggleUiElementTutorialStep.HudPanel.Adrenaline:
                adrenalineCG.alpha = 1;
                break;
            case ToggleUiElementTutorialStep.HudPanel.Objective:
                objectiveCG.alpha = 1;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Shows the hint attached to the healing surge display, passing false to DisplayToolTip.
    /// </summary>
    public void DisplayHealingSurgeTutorialHint() {
        healingSurgeHint.DisplayToolTip(false);
    }

    public void DisplayHealingPotionTutorialTooltip() {
        inventoryPanel.DisplayHealingPotionTutorialTooltip();
    }

    #endregion

    #region Demon Mouth/Door
    [Header("Demon Mouth/Door")]
    public GameObject demonMouthPanel;
    #endregion
}
