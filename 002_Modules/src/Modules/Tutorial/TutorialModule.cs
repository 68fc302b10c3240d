/*
 * Runs the tutorial quest and keeps the record of completed tutorial steps. Initialization loads
 * the module config. PlayTutorialQuestSteps then starts a coroutine that loads the board arrow
 * asset, sets the hero selection, hooks the initiative draw, loads every composite step prefab
 * listed in the config and plays them in order, unloading everything at the end. Steps call back
 * into the public display, focus and indicator methods and wait for events raised through
 * NotifyTutorialEvent. Completion counts live in a dictionary that is saved to the selected slot
 * on every change and rebuilt when a slot save is loaded.
 */
#region Usings
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Torrotor.Framework.AssetBundle;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Modules.GamePhases;
using Modules.Progression;
using Modules.Save;
using Modules.Vfx;
#endregion

namespace Modules.Tutorial
{
    public class TutorialModule : BaseModule, ITutorialModule
    {
        #region Events
        /// <summary>
        /// Handlers return coroutines so that NotifyTutorialEvent can wait for each one to finish
        /// before the next.
        /// </summary>
        public delegate IEnumerator OnTutorialEvent(ETutorialEvent eventType);

        public event OnTutorialEvent OnTutorialEventReceived;
        #endregion

        #region Variables
        private TutorialModuleConfig moduleConfig;
        private IAssetRequest<TutorialModuleConfig> configRequest;
        private IScreenModule screenModule;

        private IAssetRequest<GameObject> arrowRequest;
        private VfxObject squareIndicator;
        private AnchoredUiItem arrowIndicator;

        /// <summary>
        /// Non-null only while the quest coroutine runs. IsTutorialInProgress and
        /// StopTutorialQuestSteps rely on it.
        /// </summary>
        private Coroutine stepRoutine;
        /// <summary>
        /// Maps each step to its completed count. For example, TutorialQuestComplete maps to 1
        /// after one NotifyTutorialCompleted call.
        /// </summary>
        private readonly Dictionary<ETutorialSteps, int> completedSteps = new Dictionary<ETutorialSteps, int>();
        /// <summary>
        /// Kept so UnLoadTutorial can unload every step asset. Entries line up by index with steps.
        /// </summary>
        private readonly List<IAssetRequest<GameObject>> stepsRequest = new List<IAssetRequest<GameObject>>();
        private readonly List<CompositeTutorialStep> steps = new List<CompositeTutorialStep>();
        #endregion

        #region Accessors
        /// <summary>
        /// The screen module is looked up on first use and cached afterwards.
        /// </summary>
        public IScreenModule ScreenModule => screenModule ?? (screenModule = GameEngine.Module<IScreenModule>());
        #endregion

        #region Constructor
        public TutorialModule(AssetPath moduleConfigPath)
            : base(moduleConfigPath) { }
        #endregion

        #region Methods
        /// <summary>
        /// moduleConfig stays null until this coroutine finishes, and most members below read it.
        /// </summary>
        protected override IEnumerator Initialize_Internal()
        {
            configRequest = AssetBundleModule.GetAsset<TutorialModuleConfig>(moduleConfigPath);

            yield return configRequest;


            moduleConfig = configRequest.Asset;
        }

        #region Public

        public QuestId TutorialQuestId => moduleConfig.TutorialQuestId;

        /// <summary>
        /// Both display methods start a coroutine and return at once, so the screen appears only
        /// after it has loaded.
        /// </summary>
        public void DisplayHint(TutorialHintInfo info) => GameEngine.CoroutineRunner.Invoke(DisplayScreen_internal(EScreen.TutorialHint, info));

        public void DisplayTutorialPopup(TutorialPopupInfo info) => GameEngine.CoroutineRunner.Invoke(DisplayScreen_internal(EScreen.TutorialPopup, info));

        /// <summary>
        /// Requires arrowRequest to be loaded, which PlayTutorialQuestSteps_internal does before
        /// any step runs. Existing indicators are cleared first, so at most one square is marked at
        /// a time.
        /// </summary>
        public void DisplayBoardArrowIndicator(SquareId square)
        {
            ClearBoardArrowIndicators();
            Vector3 position = GameEngine.Module<IBoardModule>().GetPositionFromSquareId(square);

            squareIndicator = GameEngine.Module<IVfxModule>().SpawnVfx(position, moduleConfig.BoardArrowIndicatorVfx);

            HudScreen hud = GameEngine.Module<IScreenModule>().GetScreen<HudScreen>(EScreen.Hud);
            if (hud != null)
            {
                // Anchors the HUD arrow one world unit above the square's position. For example, a
                // square at y 0 gets its arrow anchored at y 1.
                position.y += 1;
                var arrowAnchored = Object.Instantiate(arrowRequest.Asset).GetComponent<RectTransform>();
                arrowIndicator = hud.AnchoredUi.AddAnchoredUiItem(arrowAnchored, position, false);
            }
        }

        /// <summary>
        /// Disposes the square VFX and removes the HUD arrow when each exists. The arrow is left in
        /// place if the HUD screen is not loaded.
        /// </summary>
        public void ClearBoardArrowIndicators()
        {
            if (squareIndicator != null)
                squareIndicator.Dispose(true);

            HudScreen hud = GameEngine.Module<IScreenModule>().GetScreen<HudScreen>(EScreen.Hud);

            if (arrowIndicator != null && hud != null)
                hud.AnchoredUi.RemoveAnchoredUiItem(arrowIndicator);
        }

        public void FocusOnUiElement(RectTransform rectT, bool displayArrow)
        {
            GameEngine.CoroutineRunner.Invoke(DisplayScreen_internal(EScreen.TutorialFocus, rectT, displayArrow));
        }

        public void UnFocusOnUiElement()
        {
            ScreenModule.UnloadScreen(EScreen.TutorialFocus);
        }

        /// <summary>
        /// Snapshots the invocation list so handlers can unsubscribe while being called, then
        /// yields each handler's coroutine in turn. A handler that holds, as
        /// WaitForEventTutorialStep does until released, holds this caller as well. With no
        /// handlers, the method ends at once.
        /// </summary>
        public IEnumerator NotifyTutorialEvent(ETutorialEvent eventType)
        {
            if (OnTutorialEventReceived != null)
            {
                System.Delegate[] methods = OnTutorialEventReceived.GetInvocationList();
                foreach (var method in methods)
                    yield return method.DynamicInvoke(eventType);
            }
        }
        #endregion
        #region Private
        /// <summary>
        /// Waits for the screen to load before showing it, and passes the extra arguments through
        /// to ShowScreen.
        /// </summary>
        private IEnumerator DisplayScreen_internal(EScreen toDisplay, params object[] info)
        {
            yield return ScreenModule.LoadScreen(toDisplay);
            ScreenModule.ShowScreen(toDisplay, info);
        }

        #endregion

        #region Next Turn

        public void PlayTutorialQuestSteps()
        {
            stepRoutine = GameEngine.CoroutineRunner.Invoke(PlayTutorialQuestSteps_internal());
        }

        /// <summary>
        /// Acts only while the quest coroutine runs. It stops the coroutine, drops every event
        /// handler, unloads step assets and removes indicators. It also releases the board and
        /// input locks, turns off dice forcing, and unloads any tutorial hint, popup or focus
        /// screen still loaded.
        /// </summary>
        public void StopTutorialQuestSteps()
        {
            if (stepRoutine != null)
            {
                GameEngine.CoroutineStopper.Invoke(stepRoutine);
                stepRoutine = null;

                // Assigning null removes every subscriber, including waiting steps whose
                // coroutines stopped along with the quest.
                OnTutorialEventReceived = null;
                UnLoadTutorial();
                ClearBoardArrowIndicators();
                GameEngine.Module<IGamePhasesModule>().ToggleBoardInputLock(false);
                GameEngine.Module<IInputModule>().ToggleInputLock(false);
                DiceRoller.diceHackActive = false;

                if(ScreenModule.IsScreenLoaded(EScreen.TutorialHint))
                    ScreenModule.UnloadScreen(EScreen.TutorialHint);

                if (ScreenModule.IsScreenLoaded(EScreen.TutorialPopup))
                    ScreenModule.UnloadScreen(EScreen.TutorialPopup);

                if(ScreenModule.IsScreenLoaded(EScreen.TutorialFocus))
                    ScreenModule.UnloadScreen(EScreen.TutorialFocus);
            }
        }
        #endregion


        #region Save

        /// <summary>
        /// Compares the saved count with the count the config requires. For example, needed 2 and
        /// completed 1 gives false. First throws when the config has no entry for the step, so
        /// every queried step must be listed.
        /// </summary>
        public bool IsTutorialCompleted(ETutorialSteps step)
        {
            int neededCount = moduleConfig.TutorialStepOccurences.First(s => s.TutorialStep == step).OccurenceNeeded;
            return completedSteps.ContainsKey(step) && completedSteps[step] >= neededCount;

        }

        /// <summary>
        /// Returns 0 for a step never completed.
        /// </summary>
        public int GetTutorialCompleteOccurence(ETutorialSteps step)
        {
            return completedSteps.ContainsKey(step)
                ? completedSteps[step]
                : 0;
        }
        
        /// <summary>
        /// Adds one to the step's count, starting at 1, and saves the selected slot straight away.
        /// </summary>
        public void NotifyTutorialCompleted(ETutorialSteps step)
        {
            if (!completedSteps.ContainsKey(step))
                completedSteps.Add(step, 1);
            else
                completedSteps[step]++;

            SaveProgression();
        }

        /// <summary>
        /// Records one completion each of SkipProposed and TutorialQuestComplete, saving after
        /// each.
        /// </summary>
        public void SkipTutorial()
        {
            NotifyTutorialCompleted(ETutorialSteps.SkipProposed);
            NotifyTutorialCompleted(ETutorialSteps.TutorialQuestComplete);
        }
        #endregion

        #region Coroutines
        /// <summary>
        /// The order matters here. The arrow asset is loaded before any step can show a board
        /// indicator, the initiative hook is registered before steps play, and all step prefabs are
        /// loaded before the first one plays.
        /// </summary>
        public IEnumerator PlayTutorialQuestSteps_internal()
        {
            // Setup board arrow indicator
            arrowRequest = AssetBundleModule.GetAsset<GameObject>(moduleConfig.BoardArrowIndicatorAsset);

            yield return arrowRequest;

            // Select hero amongst the tutorial quest selection
            SetupTutorialQuestHeroSelection();

            // Register to receive turn engine's initiative result
            GameEngine.Module<IGamePhasesModule>().OnInitiativeDraw += OnInitiativeDraw;

            // Load steps
            yield return PreLoadTutorial();

            // Play steps
            yield return PlaySteps();

            // Clear steps memory
            UnLoadTutorial();

            // Marks the run as finished, so IsTutorialInProgress returns false.
            stepRoutine = null;
        }

        private void SetupTutorialQuestHeroSelection()
        {
            // Selects exactly the heroes listed in the config and deselects every other hero.
            UpdateHeroSelection(id => moduleConfig.TutorialQuestHeroes.Contains(id));
        }

        /// <summary>
        /// Walks every EHero value except None, maps it to its entity id and sets that hero's
        /// selection to the predicate's result.
        /// </summary>
        private void UpdateHeroSelection(System.Func<EntityId, bool> isSelected)
        {
            IHeroesProgression heroesProgression = GameEngine.Module<IProgressionModule>().HeroesProgression; 
            System.Array values = System.Enum.GetValues(typeof(EHero));
            foreach (object heroEnum in values)
            {
                var hero = (EHero)heroEnum;

                // None has no hero entity, so it is skipped.
                if (hero == EHero.None)
                    continue;

                EntityId heroId = HeroUtil.GetEntityId(hero);

                heroesProgression.GetHeroProgression(heroId).ToggleHeroSelection(isSelected(heroId), true);
            }
        }

        /// <summary>
        /// Loads each step prefab listed in the config one after another and keeps its
        /// CompositeTutorialStep component, along with the request for later unloading.
        /// </summary>
        private IEnumerator PreLoadTutorial()
        {
            // Load all steps
            foreach (AssetPath step in moduleConfig.TutorialQuestSteps)
            {
                IAssetRequest<GameObject> request = GameEngine.AssetBundleModule.GetAsset<GameObject>(step);

                yield return request;

                stepsRequest.Add(request);
                steps.Add(request.Asset.GetComponent<CompositeTutorialStep>());
            }
        }

        /// <summary>
        /// Plays the composites in config order, each to completion before the next starts.
        /// </summary>
        private IEnumerator PlaySteps()
        {
            foreach (CompositeTutorialStep step in steps)
                yield return step.Play();
        }

        /// <summary>
        /// Runs once, since it unsubscribes itself at the end. It swaps the configured first hero's
        /// throw with the last throw, and each slot keeps its initiative value. For example, [A 15,
        /// H 12, B 8] with H configured becomes [A 15, B 12, H 8].
        /// </summary>
        private void OnInitiativeDraw(List<InitiativeThrow> throws)
        {
            // Find tutorial's quest first hero initiative result
            int firstIndex = throws.FindIndex(t => t.Entity.Id == moduleConfig.TutorialQuestFirstHero);
            InitiativeThrow first = throws[firstIndex];

            int tempInitiative = first.Initiative;
            int lastHeroInitiative = throws[throws.Count-1].Initiative;

            // Swap result to make player hero turn first
            throws[firstIndex] = throws[throws.Count - 1];
            throws[firstIndex].SetInitiative(tempInitiative);

            throws[throws.Count - 1] = first;
            throws[throws.Count - 1].SetInitiative(lastHeroInitiative);

            GameEngine.Module<IGamePhasesModule>().OnInitiativeDraw -= OnInitiativeDraw;
        }


        /// <summary>
        /// Releases the arrow asset, the initiative hook and every step asset, and empties both
        /// step lists so a later run starts fresh.
        /// </summary>
        private void UnLoadTutorial()
        {
            if (arrowRequest != null)
            {
                arrowRequest.Unload();
                arrowRequest = null;
            }

            GameEngine.Module<IGamePhasesModule>().OnInitiativeDraw -= OnInitiativeDraw;

            foreach (IAssetRequest<GameObject> request in stepsRequest)
                request.Unload();

            stepsRequest.Clear();
            steps.Clear();
        }

        #endregion


        /// <summary>
        /// Writes all counts into the selected slot as TutorialStepOccurence entries, whose
        /// OccurenceNeeded field here holds the completed count. It then calls SaveSelectedSlotSave
        /// in every case.
        /// </summary>
        public void SaveProgression()
        {
            ISaveModule saveModule = GameEngine.Module<ISaveModule>();
            SlotSave selectedSlot = saveModule.GetSelectedSlotSave();
            if (selectedSlot != null)
            {
                List<TutorialStepOccurence> occurenceSaved = completedSteps
                    .Select(cs => new TutorialStepOccurence(cs.Key, cs.Value)).ToList();

                selectedSlot.TutorialSave.Save(occurenceSaved);
            }

            saveModule.SaveSelectedSlotSave();
        }

        /// <summary>
        /// Rebuilds the counts from the slot's saved entries, reading each completed count from
        /// OccurenceNeeded. When one step has duplicate entries, the first one wins.
        /// </summary>
        public void OnSlotSaveLoaded(ESlots slot, SlotSave slotSave)
        {
            TutorialSave save = slotSave.TutorialSave;
            completedSteps.Clear();

            foreach (TutorialStepOccurence cs in save.CompletedSteps)
            {
                if (!completedSteps.ContainsKey(cs.TutorialStep))
                    completedSteps.Add(cs.TutorialStep, cs.OccurenceNeeded);
            }
        }
        #endregion

        /// <summary>
        /// True from PlayTutorialQuestSteps until the quest coroutine ends or is stopped.
        /// </summary>
        public bool IsTutorialInProgress()
        {
            return stepRoutine != null;
        }
    }
}
