/*
 * Runs one quest session from character selection through loading the board game, tracking its
 * objectives one after another, and leaving back to the map, restarting, or going to the main
 * menu. EnterCharacterSelection stores the quest template and difficulty. EnterQuest clones the
 * template and starts a BoardGameLoader, whose completion leads through InitGame to
 * HideLoadingScreen, which marks the game active and wires narrative and objective listeners. The
 * isBoardgameLoading and isBoardgameActive flags are shared by every entry and exit path: exits
 * are dropped while loading, and entry is refused while either flag is set. Gold, experience and
 * adrenaline requests are passed on to the inventory, progression and adrenaline systems, with
 * hero-pack bonuses added.
 */
using Torrotor.Framework.AssetBundle;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Adrenaline;
using Modules.Board;
using Modules.Character;
using Modules.Inventory;
using Modules.Quest;
using Modules.Reward;
using Modules.Sound;
using Modules.Traps;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Util.Weight;

namespace Modules.GameSession
{
    /// <summary>
    /// Holds the state of one quest at a time: the template and its working copy, the difficulty,
    /// the index of the objective in progress, and the active loader.
    /// </summary>
    public class GameSessionModule : BaseModule, IGameSessionModule
    {
        /// <summary>
        /// True only between HideLoadingScreen and the next teardown by ReturnToMap, RestartQuest
        /// or OnMainMenuLoaderComplete.
        /// </summary>
        public bool IsGameActive { get { return isBoardgameActive;} }
        /// <summary>
        /// Reads currentQuestData, so it is only meaningful once EnterCharacterSelection has stored
        /// a quest.
        /// </summary>
        public bool IsCurrentQuestTutorial { get { return currentQuestData.QuestId == GameEngine.Module<ITutorialModule>().TutorialQuestId; } }
        private IAssetRequest<GameSessionModuleConfig> configRequest;
        private GameSessionModuleConfig config;
        private int currentObjectiveIndex;
        private ObjectivePerDifficulty currentObjective;
        /// <summary>
        /// Starts with an empty handler, so Invoke needs no null check even when no one has
        /// subscribed.
        /// </summary>
        public event Action OnGoldQuantityChangedEvent = () => { };
        /// <summary>
        /// Also starts with an empty handler, so ListenForObjective can raise it directly;
        /// ObjectiveCompleteNarrative instances subscribe here while a game is active.
        /// </summary>
        public event Action<Objective> OnObjectiveComplete = (Objective a) => { };
        private EDifficulty currentDifficulty;
        public EDifficulty Difficulty { get { return currentDifficulty; } }
        /// <summary>
        /// Set in HideLoadingScreen once the board is playable; cleared by the return, restart and
        /// main-menu paths.
        /// </summary>
        private bool isBoardgameActive;
        /// <summary>
        /// Set by EnterQuest before the loader starts; while it is true, ReturnToMap, RestartQuest
        /// and EnterMainMenu return without doing anything.
        /// </summary>
        private bool isBoardgameLoading;
        /// <summary>
        /// Holds either the BoardGameLoader or the MainMenuLoader, whichever was created last;
        /// SceneRootGameObjects and the teardown paths read it.
        /// </summary>
        private ILoader loader;
        private IInventoryModule inventoryModule;
        private InventoryId playerInventory;
        /// <summary>
        /// The quest as passed in by the caller; each EnterQuest makes a fresh copy from it.
        /// </summary>
        private QuestData currentQuestDataTemplate;
        /// <summary>
        /// Equals the template between EnterCharacterSelection and EnterQuest, then points at the
        /// instantiated copy that the session runs on.
        /// </summary>
        private QuestData currentQuestData;
        /// <summary>
        /// Created anew in InitGame for each board game, so the adrenaline methods below need a
        /// game to have been initialized first.
        /// </summary>
        private IAdrenalineSystem adrenaline;

        public GameSessionModule(AssetPath moduleConfigPath) : base(moduleConfigPath) { }

        /// <summary>
        /// Waits for the config asset before reading it, then subscribes OnItemAdded to the player
        /// inventory for gold changes.
        /// </summary>
        protected override IEnumerator Initialize_Internal()
        {
            configRequest = AssetBundleModule.GetAsset<GameSessionModuleConfig>(moduleConfigPath);
            yield return configRequest;
            config = configRequest.Asset;

            inventoryModule = GameEngine.Module<IInventoryModule>();
            playerInventory = inventoryModule.GetPlayerInventoryId();
            inventoryModule.RegisterAddItemListener(playerInventory, OnItemAdded);
            // Registers the same listener again each time a save slot is loaded, using the
            // inventory id read above.
            GameEngine.Module<ISaveModule>().OnSlotLoadedEvent += (slot, slotSave) => inventoryModule.RegisterAddItemListener(playerInventory, OnItemAdded);

        }

        /// <summary>
        /// Only the Gold item raises the event; the quantity is ignored, and listeners read the new
        /// total through GetGoldQuantity.
        /// </summary>
        private void OnItemAdded(ItemData itemData, int quantity)
        {
            if (itemData.Id == new ItemId("Gold"))
            {
                OnGoldQuantityChangedEvent.Invoke();
            }
        }

        private void OnItemRemoved(ItemData itemData, int quantity)
        {

        }

        /// <summary>
        /// Leaves the HUD and result screens and switches to the map state; EnterState is called
        /// without waiting on it here.
        /// </summary>
        public void EnterMap()
        {
            GameEngine.Module<IScreenModule>().UnloadScreen(EScreen.Hud);
            GameEngine.Module<IScreenModule>().UnloadScreen(EScreen.Result);
            GameEngine.Module<IScreenModule>().EnterState(EScreenState.Map);
            GameEngine.Module<IScreenModule>().UnloadScreen(EScreen.NoScreen);
            // Switches back on the main camera that ReturnToMap_Internal turned off after loading
            // the MainMenu scene.
            if (UnityEngine.Camera.main != null)
                UnityEngine.Camera.main.enabled = true;
        }

        /// <summary>
        /// Stops the group of the last board ambience, if one was recorded, and starts the menu
        /// loop, keeping its handle in music so StopMainMenuMusic can clear it.
        /// </summary>
        private void PlayMapMusic()
        {
            ISoundModule soundModule = GameEngine.Module<ISoundModule>();
            IGamePhasesModule gamePhasesModule = GameEngine.Module<IGamePhasesModule>();
            string lastAmbience = gamePhasesModule.LastPlayedAmbience;
            if (!string.IsNullOrEmpty(lastAmbience))
            {
                soundModule.StopSoundGroup(new SoundId(lastAmbience));
            }
            music = soundModule.PlaySound(new SoundId("MUSIC_Menu_Loop"), new SoundArguments() { delayBeforeActivation = 0.2f, fadeDuration = 0.8f, fadeOutDuration = 1.5f }, null);
        }

        public void ReturnToMap()
        {
            StartCoroutine(ReturnToMap_Internal());
        }

        /// <summary>
        /// Tears down in order: wait for the empty screen state, unload the game if it was active,
        /// unload the loader, reset flags, replace the scene with MainMenu, then start map music
        /// and the map screen.
        /// </summary>
        private IEnumerator ReturnToMap_Internal()
        {

            // A request made while a board game is loading is dropped, not queued.
            if (isBoardgameLoading) { yield break; }

            IScreenModule screenModule = GameEngine.Module<IScreenModule>();
            yield return screenModule.EnterState(EScreenState.No_Screen);

            if (isBoardgameActive)
            {
                yield return GameEngine.Module<IGamePhasesModule>().UnloadGame();
            }

            if(loader != null)
            {
                loader.Unload();
            }
           
            // Both flags are cleared before the scene load, so a new EnterQuest is accepted from
            // here on.
            isBoardgameActive = false;
            isBoardgameLoading = false;

            // Single mode replaces every loaded scene; the quest copy survives only because
            // EnterQuest marked it DontDestroyOnLoad.
            yield return SceneManager.LoadSceneAsync("MainMenu", LoadSceneMode.Single);

            if (UnityEngine.Camera.main != null)
                UnityEngine.Camera.main.enabled = false;

            PlayMapMusic();
            EnterMap();
        }

        /// <summary>
        /// The three teardown calls read the previous quest and difficulty, so they must run before
        /// currentQuestData and currentDifficulty are overwritten below.
        /// </summary>
        public void EnterCharacterSelection(QuestData questData, EDifficulty difficulty)
        {
            GameEngine.Module<IProgressionModule>().HeroesProgression.ValidateHeroSelection();

            RemoveObjectiveListener(currentObjective);
            ClearCurrentQuestObjectiveEvents();
            RemoveNarrativeListeners();
            DestroyQuestClone();

            currentQuestDataTemplate = questData;
            // Points at the template itself until EnterQuest replaces it with a copy;
            // DestroyQuestClone skips this case.
            currentQuestData = questData;
            currentDifficulty = difficulty;

            // The tutorial quest skips the selection screen and starts straight away.
            if (IsCurrentQuestTutorial)
            {
                EnterQuest();
                return;
            }

            GameEngine.Module<IScreenModule>().EnterState(EScreenState.CharacterSelection);
        }

        /// <summary>
        /// Tutorial notifications come before the active/loading guard, so they run even when the
        /// call then returns early.
        /// </summary>
        public void EnterQuest()
        {
            ITutorialModule tutoModule = GameEngine.Module<ITutorialModule>();
            if (IsCurrentQuestTutorial)
            {
                tutoModule.NotifyTutorialCompleted(ETutorialSteps.TutorialQuestComplete);
                tutoModule.PlayTutorialQuestSteps();
                AnalyticsManager.FTUETutorialQuestStart();
            }

            if (isBoardgameActive || isBoardgameLoading) { return; }

            DestroyQuestClone();
            // The session runs on an instantiated copy, which DontDestroyOnLoad keeps across the
            // single-mode scene loads; any previous copy was destroyed just above.
            currentQuestData = GameObject.Instantiate(currentQuestDataTemplate.gameObject).GetComponent<QuestData>();
            GameObject.DontDestroyOnLoad(currentQuestData.gameObject);

            // With currentObjective null, the first ListenForObjective call skips its completion
            // branch and starts at objective 0.
            currentObjectiveIndex = 0;
            currentObjective = null;

            // Set before the loader starts, so a second EnterQuest or any exit request made during
            // loading is refused.
            isBoardgameLoading = true;


            // Quest-start analytics and the selected heroes are reported only for non-tutorial
            // quests.
            if (!IsCurrentQuestTutorial)
            {
                AnalyticsManager.QuestStarted(currentQuestData.AnalyticId, currentDifficulty);
                AnalyticsManager.QuestStarted(currentDifficulty);
                List<EHero> heroNames = GameEngine.Module<IProgressionModule>().HeroesProgression.GetSelectedHero();
                foreach (EHero name in heroNames)
                {
                    AnalyticsManager.SelectedHeroesForQuest(name);
                }
                
            }
            
            
            StartCoroutine(SwitchToBoardgamePlay());
        }

        /// <summary>
        /// Disposes the completion events of every objective at the current difficulty; it must run
        /// while currentDifficulty still matches the quest being cleared.
        /// </summary>
        private void ClearCurrentQuestObjectiveEvents()
        {
            if (currentQuestData != null)
            {
                foreach (Objective currentQuest in currentQuestData.Objectives)
                {
                    var objective = currentQuest.GetObjectiveByDifficulty(currentDifficulty);
                    if (objective.EventToActivateAtCompletion.Count > 0)
                    {
                        foreach (QuestSpecialEvent questEvent in objective.EventToActivateAtCompletion)
                        {
                            questEvent.Dispose();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Destroys only an instantiated copy, never the template that currentQuestData points to
        /// right after EnterCharacterSelection.
        /// </summary>
        private void DestroyQuestClone()
        {
            if (currentQuestData != null && currentQuestData != currentQuestDataTemplate)
            {
                GameObject.Destroy(currentQuestData.gameObject);
            }
        }

        /// <summary>
        /// Waits for the loading screen state, hands a new BoardGameLoader to that screen, and
        /// subscribes to completion before Load, so a completion raised during Load is not missed.
        /// </summary>
        private IEnumerator SwitchToBoardgamePlay()
        {
            GameEngine.Module<IScreenModule>().UnloadScreen(EScreen.Hud);
            GameEngine.Module<IScreenModule>().UnloadScreen(EScreen.Result);
            yield return GameEngine.Module<IScreenModule>().EnterState(EScreenState.GameLoading);
            GameEngine.Module<IScreenModule>().UnloadScreen(EScreen.NoScreen);
            GameLoadingScreen loadingScreen = GameEngine.Module<IScreenModule>().GetScreen<GameLoadingScreen>(EScreen.GameLoading);

            loader = new BoardGameLoader();
            loadingScreen.InitLoader(loader);

            loader.OnLoadComplete += OnBoardgameLoaderComplete;
            loader.Load();

            yield break;
        }

        /// <summary>
        /// Unsubscribes first so this handler runs once for this loader, then starts the game
        /// setup.
        /// </summary>
        private void OnBoardgameLoaderComplete()
        {
            loader.OnLoadComplete -= OnBoardgameLoaderComplete;
            StartCoroutine(InitGame());
        }

        /// <summary>
        /// Builds a fresh adrenaline system for the chosen difficulty, loads the HUD, lets the game
        /// phases module set up the adventure, then starts hiding the loading screen.
        /// </summary>
        private IEnumerator InitGame()
        {
            AdventureSetup adventureSetup = GetAdventureSetup();
            adrenaline = new AdrenalineSystem(config.AdrenalineConfig, Difficulty);

            GameObject root = null;
            // With no scene roots, root stays null and is passed on as such.
            if (SceneRootGameObjects.Count > 0)
            {
                root = SceneRootGameObjects[0];
            }

            IScreenModule screenModule = GameEngine.Module<IScreenModule>();

            yield return screenModule.LoadScreen(EScreen.Hud);
            yield return GameEngine.Module<IGamePhasesModule>().InitGame(adventureSetup, root);

            GameLoadingScreen loadingScreen = screenModule.GetScreen<GameLoadingScreen>(EScreen.GameLoading);
            HudScreen hudScreen = screenModule.GetScreen<HudScreen>(EScreen.Hud);

            // The first hero phase starts only once the HUD intro animation has finished.
            hudScreen.OnIntroAnimationDone += OnHudIntroAnimationDone;
            // HideLoadingScreen runs as the callback once the loading screen finishes hiding.
            loadingScreen.HideLoading(() => { GameEngine.CoroutineRunner.Invoke(HideLoadingScreen()); });
        }

        private void OnHudIntroAnimationDone()
        {
            GameEngine.CoroutineRunner.Invoke(GameEngine.Module<IGamePhasesModule>().StartFirstHeroPhase());
        }

        /// <summary>
        /// Shows the HUD, waits one frame, then unloads the loading screen before switching the
        /// flags and starting the game.
        /// </summary>
        private IEnumerator HideLoadingScreen()
        {
            GameEngine.Module<IScreenModule>().ShowScreen(EScreen.Hud);
            yield return null;
            GameEngine.Module<IScreenModule>().UnloadScreen(EScreen.GameLoading);

            // From here on, exit requests are accepted, because the loading flag is cleared.
            isBoardgameLoading = false;
            isBoardgameActive = true;
            AddNarrativeListeners();
            // Starts objective tracking at index 0, because EnterQuest left currentObjective null.
            ListenForObjective();
            GameEngine.Module<IGamePhasesModule>().StartGame();
        }

        private AdventureSetup GetAdventureSetup()
        {
            return currentQuestData.AdventureSetup;
        }

        /// <summary>
        /// Returns a new list, so callers can change it without touching the quest's own Objectives
        /// list; the Objective elements are shared.
        /// </summary>
        public List<Objective> GetQuestObjectives()
        {
            QuestData questData = currentQuestData;
            List<Objective> listOfObjective = new List<Objective>();
            foreach (Objective objective in questData.Objectives)
            {
                listOfObjective.Add(objective);
            }
            return listOfObjective;
        }

        /// <summary>
        /// Subscribes each narrative of the quest to one event matching its type; because this is
        /// an if-else chain, a narrative hooks only its first matching type.
        /// </summary>
        private void AddNarrativeListeners()
        {
            if (currentQuestData == null) { return; }

            foreach(Narrative action in currentQuestData.Narratives)
            {
                if(action is TileSpawnedNarrative)
                {
                    GameEngine.Module<IGamePhasesModule>().OnTileDiscovered += (action as TileSpawnedNarrative).UpdateNarrative;
                }
                else if(action is QuestBeginNarrative)
                {
                    GameEngine.Module<IGamePhasesModule>().OnHeroesPositioningOver += (action as QuestBeginNarrative).UpdateNarrative;
                }
                else if(action is QuestEndNarrative)
                {
                    GameEngine.Module<IGamePhasesModule>().OnGameOverOccured += (action as QuestEndNarrative).UpdateNarrative;
                }
                else if(action is VillainSpawnNarrative)
                {
                    // Boss villains update when their intro animation finishes, and other villains
                    // update on monster spawn.
                    if ((action as VillainSpawnNarrative).IsEntityBoss)
                    {
                        BaseCharacter.OnCharacterIntroAnimFinish += (action as VillainSpawnNarrative).UpdateNarrative;
                    }
                    else
                    {
                        GameEngine.Module<IGamePhasesModule>().OnMonsterSpawn += (action as VillainSpawnNarrative).UpdateNarrative;
                    }
                }
                else if(action is ObjectiveCompleteNarrative)
                {
                    OnObjectiveComplete += (action as ObjectiveCompleteNarrative).UpdateNarrative;
                }
                else if(action is BackToMapNarrative)
                {
                    GameEngine.Module<IScreenModule>().OnScreenShowed += (action as BackToMapNarrative).UpdateNarrative;
                }
                else if (action is VillainDieNarrative)
                {
                    BaseCharacter.OnCharacterDie += (action as VillainDieNarrative).UpdateNarrative;
                }
                else if (action is CharacterReceiveDamageNarrative)
                {
                    BaseCharacter.OnDamageGivenToCharacter += (action as CharacterReceiveDamageNarrative).UpdateNarrative;
                }
            }
        }

        /// <summary>
        /// Mirrors AddNarrativeListeners branch for branch; method-group delegates compare by
        /// target and method, so each -= removes the handler added there, as long as
        /// currentQuestData is the same quest.
        /// </summary>
        private void RemoveNarrativeListeners()
        {
            if (currentQuestData == null) { return; }

            foreach (Narrative action in currentQuestData.Narratives)
            {
                if (action is TileSpawnedNarrative)
                {
                    GameEngine.Module<IGamePhasesModule>().OnTileDiscovered -= (action as TileSpawnedNarrative).UpdateNarrative;
                }
                else if (action is QuestBeginNarrative)
                {
                    GameEngine.Module<IGamePhasesModule>().OnHeroesPositioningOver -= (action as QuestBeginNarrative).UpdateNarrative;
                }
                else if (action is QuestEndNarrative)
                {
                    GameEngine.Module<IGamePhasesModule>().OnGameOverOccured -= (action as QuestEndNarrative).UpdateNarrative;
                }
                else if (action is VillainSpawnNarrative)
                {
                    if ((action as VillainSpawnNarrative).IsEntityBoss)
                    {
                        BaseCharacter.OnCharacterIntroAnimFinish -= (action as VillainSpawnNarrative).UpdateNarrative;
                    }
                    else
                    {
                        GameEngine.Module<IGamePhasesModule>().OnMonsterSpawn -= (action as VillainSpawnNarrative).UpdateNarrative;
                    }
                }
                else if (action is ObjectiveCompleteNarrative)
                {
                    OnObjectiveComplete -= (action as ObjectiveCompleteNarrative).UpdateNarrative;
                }
                else if (action is BackToMapNarrative)
                {
                    GameEngine.Module<IScreenModule>().OnScreenShowed -= (action as BackToMapNarrative).UpdateNarrative;
                }
                else if (action is VillainDieNarrative)
                {
                    BaseCharacter.OnCharacterDie -= (action as VillainDieNarrative).UpdateNarrative;
                }
                else if (action is CharacterReceiveDamageNarrative)
                {
                    BaseCharacter.OnDamageGivenToCharacter -= (action as CharacterReceiveDamageNarrative).UpdateNarrative;
                }
            }
        }

        /// <summary>
        /// Serves both as the first call and as the completion handler of each objective. With 3
        /// objectives: start subscribes to 0; when 0 completes it applies 0's rules and events,
        /// raises OnObjectiveComplete for 0, and moves to 1; after 2 completes the index is 3 and
        /// the quest is won. A quest with no objectives is won at once.
        /// </summary>
        private void ListenForObjective()
        {
            if (currentObjective != null)
            {
                // Unsubscribes before anything else, so a later completion raised by this
                // objective no longer advances the index.
                currentObjective.OnObjectiveComplete -= ListenForObjective;
                RemoveObjectiveListener(currentObjective);

                if(currentObjective.RuleToActivateAtCompletion.Count > 0)
                {
                    IBoardModule boardModule = GameEngine.Module<IBoardModule>();
                    // Rules are split by type: tile draw rules go to the board, entity draw rules
                    // go to the game phases module, and rules of other types are not passed on.
                    boardModule.AddRules(currentObjective.RuleToActivateAtCompletion.OfType<IDrawRule<TileDesignId>>().ToList());

                    IGamePhasesModule gamePhaseModule = GameEngine.Module<IGamePhasesModule>();
                    gamePhaseModule.AddRules(currentObjective.RuleToActivateAtCompletion.OfType<IDrawRule<EntityId>>().ToList());
                }

                if(currentObjective.EventToActivateAtCompletion.Count > 0)
                {
                    foreach (QuestSpecialEvent questEvent in currentObjective.EventToActivateAtCompletion)
                    {
                        questEvent.ActivateEvent();
                    }
                }
                                    
                // Raises the event with the difficulty-independent Objective at the current index,
                // before the index moves on.
                OnObjectiveComplete(currentQuestData.Objectives[currentObjectiveIndex]);

                currentObjectiveIndex++;
            }

            if (currentQuestData.Objectives.Count > currentObjectiveIndex)
            {
                currentObjective = currentQuestData.Objectives[currentObjectiveIndex].GetObjectiveByDifficulty(currentDifficulty);
                //Register event here, if we want to still handle it all from the same place.
                currentObjective.OnObjectiveComplete += ListenForObjective;

                // A composite gets listeners on each nested objective rather than on itself, then
                // is activated.
                if(currentObjective is CompositeObjective)
                {
                    //We want to listen for impact on all of all the objectives that are part of the composite
                    CompositeObjective composite = currentObjective as CompositeObjective;
                    foreach(ObjectivePerDifficulty nested in composite.NestedObjectives)
                    {
                        AddObjectiveListener(nested);
                    }
                    composite.Activate();
                }
                else
                {
                    AddObjectiveListener(currentObjective);
                }

            }
            else
            {
                // When no objectives remain, the session is marked as won and over.
                Debug.Log("GAME OVER!");
                IGamePhasesModule module = GameEngine.Module<IGamePhasesModule>();
                module.Win = true;
                module.GameOver = true;
            }
        }
     
        /// <summary>
        /// Uses independent ifs, not else-if, so an objective matching several types subscribes to
        /// each matching event; FindExitObjective listens to two events.
        /// </summary>
        private void AddObjectiveListener(Modules.Quest.ObjectivePerDifficulty objective)
        {
            if (objective is DefeatEnemyObjective)
            {
                GameEngine.Module<IGamePhasesModule>().OnMonsterDefeated += (objective as DefeatEnemyObjective).UpdateObjective;
            }
            if (objective is FindTileObjective)
            {
                GameEngine.Module<IGamePhasesModule>().OnTileDiscovered += (objective as FindTileObjective).UpdateObjective;
            }
            if (objective is FindExitObjective)
            {
                GameEngine.Module<IGamePhasesModule>().OnTileDiscovered += (objective as FindExitObjective).UpdateObjective;
                GameEngine.Module<IGamePhasesModule>().OnPhaseEnd += (objective as FindExitObjective).UpdateObjective;
            }
            if (objective is ActivateQuestItemObjective)
            {
                InteractableQuestItem.OnQuestItemActivated += (objective as ActivateQuestItemObjective).UpdateObjective;
            }
            if(objective is CollectObjective)
            {
                // Collect objectives watch the quest inventory, not the player inventory used for
                // gold.
                GameEngine.Module<IInventoryModule>().RegisterAddItemListener(inventoryModule.GetQuestInventoryId(), (objective as CollectObjective).UpdateObjective);
            }
            if(objective is DiscoverTileCountObjective)
            {
                GameEngine.Module<IGamePhasesModule>().OnTileDiscovered += (objective as DiscoverTileCountObjective).UpdateObjective;
            }
            if(objective is SurviveNumberOfTurnObjective)
            {
                GameEngine.Module<IGamePhasesModule>().OnPhaseEnd += (objective as SurviveNumberOfTurnObjective).UpdateObjective;
            }
            if(objective is DisarmTrapObjective)
            {
                TrapEntity.OnTrapDisarm += (objective as DisarmTrapObjective).UpdateObjective;
            }
            if (objective is OpenChestObjective)
            {
                RandomChestEntity.OnOpenChest += (objective as OpenChestObjective).UpdateObjective;
            }

        }

        /// <summary>
        /// Null is ignored. Composites unhook their nested objectives recursively and are
        /// deactivated, then the same type checks as AddObjectiveListener remove each subscription.
        /// </summary>
        private void RemoveObjectiveListener(Modules.Quest.ObjectivePerDifficulty objective)
        {
            if (objective == null) { return; }

            if(objective is CompositeObjective)
            {
                CompositeObjective composite = objective as CompositeObjective;
                foreach (ObjectivePerDifficulty nested in composite.NestedObjectives)
                {
                    RemoveObjectiveListener(nested);
                }
                composite.Deactivate();
            }
            if (objective is DefeatEnemyObjective)
            {
                GameEngine.Module<IGamePhasesModule>().OnMonsterDefeated -= (objective as DefeatEnemyObjective).UpdateObjective;
            }
            if (objective is FindTileObjective)
            {
                GameEngine.Module<IGamePhasesModule>().OnTileDiscovered -= (objective as FindTileObjective).UpdateObjective;
            }
            if (objective is FindExitObjective)
            {
                GameEngine.Module<IGamePhasesModule>().OnTileDiscovered -= (objective as FindExitObjective).UpdateObjective;
                GameEngine.Module<IGamePhasesModule>().OnPhaseEnd -= (objective as FindExitObjective).UpdateObjective;
            }
            if (objective is ActivateQuestItemObjective)
            {
                InteractableQuestItem.OnQuestItemActivated -= (objective as ActivateQuestItemObjective).UpdateObjective;
            }
            if (objective is CollectObjective)
            {
                GameEngine.Module<IInventoryModule>().UnregisterAddItemListener(inventoryModule.GetQuestInventoryId(), (objective as CollectObjective).UpdateObjective);
            }
            if (objective is DiscoverTileCountObjective)
            {
                GameEngine.Module<IGamePhasesModule>().OnTileDiscovered -= (objective as DiscoverTileCountObjective).UpdateObjective;
            }
            if (objective is SurviveNumberOfTurnObjective)
            {
                GameEngine.Module<IGamePhasesModule>().OnPhaseEnd -= (objective as SurviveNumberOfTurnObjective).UpdateObjective;
            }
            if (objective is DisarmTrapObjective)
            {
                TrapEntity.OnTrapDisarm -= (objective as DisarmTrapObjective).UpdateObjective;
            }
            if (objective is OpenChestObjective)
            {
                RandomChestEntity.OnOpenChest -= (objective as OpenChestObjective).UpdateObjective;
            }
        }

        public void EnterMainMenu()
        {
            StartCoroutine(EnterMainMenu_Internal());
            
        }
       

        public void RestartQuest()
        {
            StartCoroutine(RestartQuest_Internal());
        }

        /// <summary>
        /// Same teardown as ReturnToMap_Internal without the scene change, then removes objective
        /// and narrative listeners and disposes events on the old copy before EnterQuest destroys
        /// it and clones the template again.
        /// </summary>
        private IEnumerator RestartQuest_Internal()
        {
            if (isBoardgameLoading) { yield break; }

            IScreenModule screenModule = GameEngine.Module<IScreenModule>();
            yield return screenModule.EnterState(EScreenState.No_Screen);

            if (isBoardgameActive)
            {
                yield return GameEngine.Module<IGamePhasesModule>().UnloadGame();
            }

            if (loader != null)
            {
                loader.Unload();
            }

            isBoardgameActive = false;
            isBoardgameLoading = false;
            RemoveObjectiveListener(currentObjective);
            RemoveNarrativeListeners();
            ClearCurrentQuestObjectiveEvents();
            EnterQuest();
        }

        /// <summary>
        /// Unlike the other exit paths, this one does not wait for the empty screen state first; it
        /// loads MainMenu only when another scene is active.
        /// </summary>
        private IEnumerator EnterMainMenu_Internal()
        {
            if (isBoardgameLoading) { yield break; }

            if (isBoardgameActive)
            {
                yield return GameEngine.Module<IGamePhasesModule>().UnloadGame();
            }

            if(loader != null)
            {
                loader.Unload();
            }

            if(SceneManager.GetActiveScene().name != "MainMenu")
            {
                yield return SceneManager.LoadSceneAsync("MainMenu", LoadSceneMode.Single);
            }

            if (UnityEngine.Camera.main != null)
                UnityEngine.Camera.main.enabled = false;

            ISoundModule soundModule = GameEngine.Module<ISoundModule>();
            // The two sound banks are preloaded once for the life of this module, tracked by
            // mainMenuSoundBankLoaded.
            if (!mainMenuSoundBankLoaded)
            {
                yield return soundModule.PreloadSoundBank(new SoundBankId("MainMenu"));
                yield return soundModule.PreloadSoundBank(new SoundBankId("Ambiance"));
                mainMenuSoundBankLoaded = true;
            }

            // Clears any stinger or loop already playing before starting a new stinger.
            StopMainMenuMusic();
            stinger = soundModule.PlaySound(new SoundId("MUSIC_Menu_Stinger"), new SoundArguments() { delayBeforeActivation = 1.0f, fadeDuration = 0.2f }, null);
            // When the stinger finishes, OnStingerComplete starts the menu loop.
            stinger.OnSoundComplete = OnStingerComplete;

            // Runs as a separate coroutine; this method does not wait for it.
            StartCoroutine(SwitchToMainMenu());
        }

        /// <summary>
        /// Drops the stinger handle and its callback, then starts the menu loop and keeps its
        /// handle in music.
        /// </summary>
        void OnStingerComplete()
        {
            if(stinger != null)
            {
                stinger.OnSoundComplete = null;
                stinger = null;
            }

            ISoundModule soundModule = GameEngine.Module<ISoundModule>();
            music = soundModule.PlaySound(new SoundId("MUSIC_Menu_Loop"), new SoundArguments() { delayBeforeActivation = 1.0f, fadeDuration = 0.2f, fadeOutDuration = 1.5f }, null);
        }

        /// <summary>
        /// Same screen steps as SwitchToBoardgamePlay, but with a MainMenuLoader; completion is
        /// subscribed before InitLoader and Load.
        /// </summary>
        private IEnumerator SwitchToMainMenu()
        {           
            GameEngine.Module<IScreenModule>().UnloadScreen(EScreen.Hud);
            GameEngine.Module<IScreenModule>().UnloadScreen(EScreen.Result);
            yield return GameEngine.Module<IScreenModule>().EnterState(EScreenState.MainMenu);
            GameEngine.Module<IScreenModule>().UnloadScreen(EScreen.NoScreen);

            MainMenuScreen mainMenu = GameEngine.Module<IScreenModule>().GetScreen<MainMenuScreen>(EScreen.MainMenu);

            loader = new MainMenuLoader();
            loader.OnLoadComplete += OnMainMenuLoaderComplete;

            mainMenu.InitLoader(loader);
            loader.Load();
        }

        /// <summary>
        /// Unsubscribes so the handler runs once, clears both flags and switches the main camera
        /// back on.
        /// </summary>
        private void OnMainMenuLoaderComplete()
        {
            loader.OnLoadComplete -= OnMainMenuLoaderComplete;
            isBoardgameActive = false;
            isBoardgameLoading = false;

            if (UnityEngine.Camera.main != null)
                UnityEngine.Camera.main.enabled = true;
        }

        /// <summary>
        /// The stinger callback is cleared first, so OnStingerComplete will not be run by that
        /// object afterwards and start the loop.
        /// </summary>
        public void StopMainMenuMusic()
        {
            ISoundModule soundModule = GameEngine.Module<ISoundModule>();

            if (stinger != null)
            {
                stinger.OnSoundComplete = null;
                stinger = null;
            }

            if (music != null)
            {
                music = null;
            }
            //StopSoundGroup will stop ALL sounds from that group which may stop music later assigned
            soundModule.StopSoundGroup(new SoundId("MUSIC_Menu_Stinger"));
            soundModule.StopSoundGroup(new SoundId("MUSIC_Menu_Loop"));
        }

        /// <summary>
        /// Returns the current loader's scene roots, or a new empty list when no loader exists yet.
        /// </summary>
        public List<GameObject> SceneRootGameObjects
        {
            get
            {
                if (loader != null)
                {
                    return loader.SceneRootGameObjects;
                }
                return new List<GameObject>();
            }
        }

        /// <summary>
        /// A monster table on the quest's adventure setup takes priority over the default one in
        /// the module config.
        /// </summary>
        public ReadOnlyCollection<EntityProbabilityTable.EntityProbability> GetMonsterEntityProbability()
        {
            if(currentQuestData != null && currentQuestData.AdventureSetup.MonsterProbabilityTable != null)
            {
                return currentQuestData.AdventureSetup.MonsterProbabilityTable.EntitiesProbability;
            }
            return config.MonsterProbability.EntitiesProbability;
        }

        /// <summary>
        /// Reads the gold count from the player inventory id cached during initialization.
        /// </summary>
        public int GetGoldQuantity()
        {
            IInventoryModule inventoryModule = GameEngine.Module<IInventoryModule>();
            return inventoryModule.GetQuantity(new ItemId("Gold"), playerInventory);
        }

        /// <summary>
        /// Only enemies with positive Exp give rewards. With Exp 10 and an active Diplomat pack
        /// value of 15, the bonus is 2 and the hero gets 12 XP; adrenaline receives the base 10,
        /// before its own pack bonus.
        /// </summary>
        public void OnEnemyDeath(BaseCharacter source)
        {
            if (source.KillReward.Exp > 0)
            {
                int xpGain = source.KillReward.Exp;
                xpGain += GetPackBonusXp(xpGain);
                source.ShowFloatingText(string.Format(I2.Loc.ScriptLocalization.Get("InGame/HUD/Combat/Xp_ID"), xpGain), FloatingTextItem.FloatingTextType.Xp );

                GameEngine.Module<IProgressionModule>().PlayerProgression.AddExperience(xpGain);
                AddAdrenaline(source.KillReward.Exp);
            }
        }

        /// <summary>
        /// Percentage bonus, rounded by Mathf.RoundToInt and at least 1 when the pack is active:
        /// base 3 with value 10 gives 0.3, which rounds to 0 and is raised to 1.
        /// </summary>
        private int GetPackBonusXp(int baseXp)
        {
            GenericId packId = new GenericId("DiplomatPack");
            IHeroPackSystem packSystem = GameEngine.Module<IInventoryModule>().PackSystem;
            if (packSystem.IsPackBonusActive(packId))
            {
                int bonus = Mathf.RoundToInt(baseXp * (packSystem.GetPackEntry(packId).PackBonusValue / 100.0f));
                return Mathf.Max(1, bonus);
            }

            return 0;
        }

        public int GetReservedAdrenaline()
        {
            return adrenaline.GetReservedAdrenaline();
        }

        public AdrenalineSystem.AdrenalineInfo GetAdrenalineInfo()
        {
            return adrenaline.GetAdrenalineInfo();
        }

        /// <summary>
        /// The Explorer pack value is added as a flat amount on every call, not scaled by quantity;
        /// the HUD gauge is refreshed afterwards.
        /// </summary>
        public void AddAdrenaline(int quantity)
        {
            adrenaline.AddAdrenaline(quantity + GetPackBonusAdrenaline());
            UpdateAdrenalineGauge();
        }

        private int GetPackBonusAdrenaline()
        {
            GenericId packId = new GenericId("ExplorerPack");
            IHeroPackSystem packSystem = GameEngine.Module<IInventoryModule>().PackSystem;
            if (packSystem.IsPackBonusActive(packId))
            {
                return packSystem.GetPackEntry(packId).PackBonusValue;
            }

            return 0;
        }

        /// <summary>
        /// Does nothing while adrenaline is reserved or the level is negative; a level of 0 passes
        /// this check.
        /// </summary>
        public IEnumerator ActivateAdrenaline()
        {
            if(GetReservedAdrenaline() > 0 || adrenaline.GetAdrenalineInfo().adrenalineLevel < 0)
            {
                yield break;
            }

            AdrenalineSystem.AdrenalineInfo info = adrenaline.GetAdrenalineInfo();
            AnalyticsManager.QuestAdrenalineRushUse(info.adrenalineLevel);

            BaseHero currentHero = GameEngine.Module<IGamePhasesModule >().CurrentHero;

            currentHero.ShowFloatingText(I2.Loc.LocalizationManager.GetTermTranslation("Tutorial/Adrenaline/Popup/Title_ID"), FloatingTextItem.FloatingTextType.Adrenaline);
            yield return adrenaline.ActivateAdrenaline(currentHero);
            UpdateAdrenalineGauge();
        }

        public void PreventEncounter()
        {
            adrenaline.PreventEncounter();
            UpdateAdrenalineGauge();
        }

        /// <summary>
        /// Needs the HUD screen to be loaded, as it is once InitGame has run.
        /// </summary>
        private void UpdateAdrenalineGauge()
        {
            HudScreen screen = GameEngine.Module<IScreenModule>().GetScreen<HudScreen>(EScreen.Hud);
            screen.UpdateAdrenalinePanel();
        }

        public QuestData CurrentQuestData
        {
            get => currentQuestData;
        }

        /// <summary>
        /// Returns the first reward whose difficulty matches the current one, or null when there is
        /// no quest or no reward matches.
        /// </summary>
        public QuestReward CurrentQuestReward
        {
            get
            {
                if (currentQuestData != null)
                {
                    QuestReward reward = currentQuestData.Rewards.FirstOrDefault(o => o.Difficulty == currentDifficulty);
                    return reward;
                }

                return null;
            }
        }

        /// <summary>
        /// Returns 0 when no quest is set.
        /// </summary>
        public int QuestScalingMultiplier
        {
            get => currentQuestData != null ? CurrentQuestData.ScalingMultiplier : 0;
        }

        /// <summary>
        /// Compares the current quest id with the endless quest id in the config, so a quest must
        /// be set.
        /// </summary>
        public bool IsEndlessMode
        {
            get
            {
                return config.EndlessQuest == CurrentQuestData.QuestId;
            }
        }

        /// <summary>
        /// Set once the MainMenu and Ambiance banks are preloaded; it is never reset.
        /// </summary>
        private bool mainMenuSoundBankLoaded = false;

        /// <summary>
        /// Handle of the stinger that is playing; cleared by OnStingerComplete and
        /// StopMainMenuMusic.
        /// </summary>
        SoundObject stinger;
        SoundObject music;
    }
}
