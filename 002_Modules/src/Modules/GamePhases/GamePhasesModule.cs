/*
 * Runs one board game session: InitGame lays the board, encounters and starting tile,
 * CreateHeroesWithInitiative builds the hero turn order, and SetPhase drives the phase objects
 * (positioning, hero, villain, exploration, game over) one at a time. Clicks from the square
 * selector and the HUD go to whichever phase is current, and are dropped while none is set.
 * Spawned monsters are kept per hero in monsterPerHero, with villains held in bossesVillainPhase
 * and others in unlinkedMonsters; their death events feed a death-animation counter, quest
 * counters and the per-turn loot pass. Initialize_Internal must finish before a game starts,
 * because it fetches the config and the other modules every later call uses. Around the game it
 * also handles music, healing surges, level-up, pause and narrative screens, and a time-scale
 * stack shared by every pause.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Torrotor.Framework.AssetBundle;
using Core;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Board;
using Modules.Character;
using Modules.Entity;
using Modules.Inventory;
using Modules.Progression;
using Modules.Quest;
using Modules.Reward;
using Modules.Sound;
using Modules.SpellCard;
using Modules.Vfx;
using UnityEngine;
using Util.Weight;
using Debug = UnityEngine.Debug;


namespace Modules.GamePhases
{
	/// <summary>
	/// Each phase object is created with this module and calls back into it for heroes, monsters,
	/// the square selector and the HUD, so state here outlives any single phase.
	/// </summary>
	public class GamePhasesModule : BaseModule, IGamePhasesModule
	{
		/// <summary>
		/// The asset request stays in a field after Initialize_Internal, and its loaded asset is
		/// copied into config.
		/// </summary>
		[NonSerialized]
		private IAssetRequest<GamePhasesModuleConfig> configRequest;
		private GamePhasesModuleConfig config;

		/// <summary>
		/// DemonMouthSwitchFlow raises this static delegate directly, with no null check, so a
		/// listener must be attached before that flow runs.
		/// </summary>
		public static System.Action OnMonstersListReady;

		/// <summary>
		/// Most events start with an empty delegate so they can be raised without a null check;
		/// OnPreVilainPhase and OnEntitySpawn have none, because their subscribers are asked one by
		/// one and their results are used.
		/// </summary>
		public event System.Action<IEntity, int> OnInitiativeRollLog = delegate{};
		public event System.Action<SpellCardWithPosition, BaseSpellCard> OnSpellCardCast = delegate{};

		public event System.Action<IPhase> OnPhaseStart = delegate{};
		public event System.Action<IPhase> OnPhaseEnd = delegate{};

		public event System.Action OnBoardInitDone = delegate {};
		public event System.Action<BaseHero, int> OnHealingSurgeQuantityChanged = delegate {};
		public event System.Action<List<InitiativeThrow>> OnInitiativeDraw = delegate{};
		public event System.Action<BaseCharacter> OnMonsterSpawn = delegate {};
		public event System.Action<BaseMonster> OnAllMonstersSpawn = delegate {};
		public event System.Action<BaseMonster> OnMonsterDefeated = delegate{};

		public event System.Action<TileCreated, bool> OnTileDiscovered = delegate{};
		public event System.Action<BaseHero,ItemLoot> OnLootAquiredByHero = delegate{};
		public event System.Func<IEnumerator> OnPreVilainPhase;
		public event System.Func<IEntity, bool> OnEntitySpawn;

		/// <summary>
		/// Every tile set created since the board was last rebuilt; CreateTile and the
		/// LastCreatedTiles setter append to it, and DemonMouthSwitchFlow disposes each tile's
		/// entities before clearing it.
		/// </summary>
		private List<TileCreated> allTileCreated = new List<TileCreated>();

		// Temp
		private UnityEngine.Camera camera;
		private Core.Interface.IScreenModule screenModule;
		private HudScreen hudCache;
		private TileCreated lastCreatedTiles;
		private bool tileFoundInExplorationPhase = false;
		private IAlignementSystem alignementSystem;
		private ICameraModule cameraModule;
		/// <summary>
		/// StartGame resets this to 2 plus the pack bonus, UseHealingSurge lowers it, and
		/// AddHealingSurgeQuantity raises it with a floor of 0.
		/// </summary>
		private int healingSurgeNb = 2; //for dungeoneer pack
		public event System.Func<bool, bool> OnEncounterSpawn;
		/// <summary>
		/// OnMonsterDies appends to this list, LootKilledMonsters drains it, and
		/// ResetMonsterKilledInTurn clears it between turns.
		/// </summary>
		List<BaseCharacter> monstersKilledInTurn = new List<BaseCharacter>();
		/// <summary>
		/// Once one non-quest item from a kill has been shown this turn, later non-quest drops are
		/// skipped and the choose-your-loot popup is not shown again until
		/// ResetMonsterKilledInTurn.
		/// </summary>
		private bool monsterLootReceived = false;
		private List<ERarity> chestOpened = new List<ERarity>();
		private bool win;
		private bool gameOver;
		private string lastPlayedAmbience;
		private List<string> lastPlayedMusics = new List<string>();
		/// <summary>
		/// StartBossMusic plays this loop, and OnMonsterDeadAnimationOver checks for it in
		/// lastPlayedMusics to tell whether boss music is on.
		/// </summary>
		private string musicBossLoopId = "MUSIC_BossFight_Loop";
		private SoundObject bossIn;
		public event System.Action OnHeroesPositioningOver;

		private List<BaseHero> heroes = new List<BaseHero>();
		private List<IEntity> bossesVillainPhase = new List<IEntity>();

		// dictionary that contains the hero as key and a list of monsters linked (that belong) to the hero as value
		private Dictionary<BaseHero, List<IEntity>> monsterPerHero = new Dictionary<BaseHero, List<IEntity>>();

		public GridManager GridManager
		{
			get { return gridManager; }
		}
		private GridManager gridManager;

		private bool isPauseMenuShowing = false;
		private bool isNarrativeScreeenShowing = false;
		/// <summary>
		/// -1 means no hero is selected: CurrentHero and GetCurrentTurnHero return null and
		/// SetEntityRotation leaves entities as they are. SelectNextHero moves it to 0 on its first
		/// call.
		/// </summary>
		private int heroIndex = -1;
		private int monsterIndex = -1;
		/// <summary>
		/// OnMonsterDies adds one and OnMonsterDeadAnimationOver takes one away, so any value other
		/// than 0 means a death animation is still running.
		/// </summary>
		private int monsterDeathCount = 0;

		public IPhase CurrentPhase { get { return currentPhase; } }
		private IPhase currentPhase;

		private List<InitiativeThrow> heroesInitiative;

		private IBoardModule boardModule;
		private IGameSessionModule gameSessionModule;
		private IProgressionModule progressionModule;

		/// <summary>
		/// CreatePhase replaces this list with a new one on Game_Over and Hero_Positioning, so a
		/// reference taken earlier through NextMonsterSpawn stops seeing later additions.
		/// </summary>
		private List<EntityId> nextMonsterSpawn = new List<EntityId>();
		private IWeightSystem<EntityId> randomMonsterSystem;
		private Modules.Spawning.MonsterSpawner monsterSpawner;

		private SquareId currentSquareIdEntity;

		/// <summary>
		/// DemonMouthSwitchFlow sets this before rebuilding the board and waits on it; CreateTile
		/// clears it as its last step.
		/// </summary>
		private bool isTileCreationInProgress;
		private BaseHero heroToPlaceInProgress;
		private ActionMode currentActionMode;
		private List<IEntity> availableTargets;
		/// <summary>
		/// Set by CreateTile only while the starting tile is being built; AreAllHeroOnStartingTile
		/// reads its Tiles, so it must be set before that call.
		/// </summary>
		private TileCreated startingTileId;
		/// <summary>
		/// Entities collected here are disposed by DemonMouthSwitchFlow and
		/// UnloadRegisteredEntities, which then clear the list.
		/// </summary>
		private List<IEntity> registeredForDestruction = new List<IEntity>();

		public GamePhasesModule(AssetPath moduleConfigPath) : base(moduleConfigPath)
		{
		}

		private SquareRaySelector squareRaySelector;
		public SquareRaySelector SquareRaySelector { get { return squareRaySelector; } }

		public int MaxMoveActionSpentPerInstance { get { return config.MaxMoveActionSpentPerInstance; } }
		public ReadOnlyCollection<Color> MoveHighlightColor { get { return config.MoveHighlightColor; } }

		public ReadOnlyCollection<Material> MoveSquareMaterial { get { return config.MoveSquareMaterial; } }

		/// <summary>
		/// Wraps the heroes list held at the time of the call; CreateHeroesWithInitiative later
		/// swaps in a new list, and the wrapper does not follow that swap.
		/// </summary>
		public ReadOnlyCollection<BaseHero> Heroes
		{
			get { return new ReadOnlyCollection<BaseHero>(heroes); }
		}

		public ReadOnlyCollection<IEntity> Bosses
		{
			get { return new ReadOnlyCollection<IEntity>(bossesVillainPhase); }
		}

		private AdventureSetup adventureSetupCache;
		private GameObject rootCache;

		/// <summary>
		/// Turns on the cheat panel and enters the free exploration phase through the coroutine
		/// runner, without waiting for it.
		/// </summary>
		private void ActivateFreeExploreMode()
		{
			GameEngine.Module<Modules.Cheat.ICheatModule>().ToggleCheatPanel();
			GameEngine.CoroutineRunner.Invoke(SetPhase(EPhase.Free_Explore));
		}

		/// <summary>
		/// Clears chest records and quest progression, keeps the setup and root for
		/// DemonMouthSwitchFlow, then builds the board, encounters and starting tile in that order,
		/// and enters hero positioning unless a phase was set meanwhile.
		/// </summary>
		public IEnumerator InitGame(AdventureSetup adventureSetup, GameObject root = null)
		{
			chestOpened.Clear();
			adventureSetupCache = adventureSetup;
			rootCache = root;
			progressionModule.CurrentQuestProgression.Reset();

			cameraModule = GameEngine.Module<ICameraModule>();
			// The board is seen through the game camera, which the menus and the last game's
			// unload left disabled.
			cameraModule.ToggleCamera(true);
			// Cleared before the board is set up, so the check below only sees a phase set during
			// encounter setup or starting tile creation.
			currentPhase = null;
			boardModule.SetupBoard(adventureSetup, root);
			GameEngine.Module<IEntityModule>().SetupEntityContainer();

			yield return GameEngine.Module<IEncounterModule>().SetupEncounters(adventureSetup, gameSessionModule.Difficulty);
			// Returns only once CreateTile has cleared creatingStartingTile, so the starting tile,
			// its entities and startingTileId all exist before the selector and phase are set up.
			yield return CreateStartingTile();

			// The selector is built turned off; phases turn it on through ActivateSquareSelector.
			CreateAndDeactivateSquareSelector();

			if (currentPhase == null)
			{
				yield return GameEngine.CoroutineRunner.Invoke(SetPhase(EPhase.Hero_Positioning));
			}

			// The monster draw system is built only after the positioning phase has entered, so
			// until then DrawMonster and GetMonstersToSpawn rely on the previous game's systems,
			// and AddRules does nothing before the first game.
			InitializeMonsterRandomSystem(adventureSetup);
		}

		/// <summary>
		/// The entity must be a BaseMonster; each call adds another MonsterTurnOver subscription
		/// before starting the monster's action phase.
		/// </summary>
		private void PlayTurn(IEntity entity)
		{
			var monster = entity as BaseMonster;
			monster.MonsterTurnOver += OnMonsterTurnOver;
			StartCoroutine(monster.StartActionPhase(false));
		}

		private void OnMonsterTurnOver(IEntity monster)
		{
			Debug.Log("TURN IS OVER!!!");
		}

		/// <summary>
		/// Builds the weighted monster draw for this game from the session's per-monster
		/// probabilities and the setup's rules for the current difficulty.
		/// </summary>
		private void InitializeMonsterRandomSystem(AdventureSetup adventureSetup)
		{
			randomMonsterSystem = new WeightSystem<EntityId>(1f, 0f, false);
			// Setup monstersList we can draw. 
			// Only gets probability in active difficulty since the gameSessionModule has been initialised to the right difficulty based on the precedent phase.
			// ex: first encounter is hard, only hard encounter probabilities are loaded.
			var entitiesWeightData = gameSessionModule.GetMonsterEntityProbability().Select(t => new WeightSystem<EntityId>.WeightData(t.Id, t.DrawProbability)).ToArray();

			// Adding Difficulty rules to draw monster
			var gameSession = GameEngine.Module<IGameSessionModule>();
			var ruleByDifficultyList = adventureSetup.GetRuleByDifficulty(gameSession.Difficulty);
			// Only rules that are IDrawRule<EntityId> are kept; any other entries in the
			// difficulty list are dropped.
			var rules = ruleByDifficultyList.OfType<IDrawRule<EntityId>>().ToList();
			randomMonsterSystem.Init(entitiesWeightData, rules);

			// Spawner for the incrementation
			monsterSpawner = new Modules.Spawning.MonsterSpawner(adventureSetup.SpawningRuleset,
				randomMonsterSystem.Clone());
		}

		/// <summary>
		/// Instantiates the selector prefab and links its four events to the forwarders below,
		/// which hand each event to the current phase.
		/// </summary>
		private void CreateAndDeactivateSquareSelector()
		{
			GameObject squareSelectorGO = GameObject.Instantiate(config.SquareSelectorPrefab);
			squareRaySelector = squareSelectorGO.GetComponent<SquareRaySelector>();
			squareRaySelector.OnClick += OnSquareClick;
			squareRaySelector.OnClickInvalidSquare += OnInvalidSquareClick;
			squareRaySelector.OnSquareSelected += OnSquareSelected;
			squareRaySelector.OnSquareUpdate += OnSquareUpdate;
			squareRaySelector.SetActive(false);
		}

		/// <summary>
		/// Sends the same call as OnSquareSelected but with true as its second argument, so the
		/// phase can tell an update from a new selection.
		/// </summary>
		private void OnSquareUpdate(SquareId obj)
		{
			if (currentPhase != null) currentPhase.OnSquareSelected(obj, true);
		}

		private void OnInvalidSquareClick()
		{
			if (currentPhase != null) currentPhase.InvalidSquareClick();
		}

		private void OnSquareSelected(SquareId squareId)
		{
			if (currentPhase != null) currentPhase.OnSquareSelected( squareId );
		}

		private void OnSquareClick(SquareId squareId)
		{
			if (currentPhase != null) currentPhase.SquareClick( squareId );
		}

		/// <summary>
		/// Acts only once every hero has been placed; it turns off confirmation before leaving for
		/// the hero phase.
		/// </summary>
		private void OnConfirmPositionClick()
		{
			if (heroToPlace.Count == 0)
			{
				CanConfirm = false;
				GameEngine.CoroutineRunner.Invoke(SetPhase(EPhase.Hero_Phase));
			}
		}

		/// <summary>
		/// Sends the tutorial game-start event, waits one second only if something listens for the
		/// end of positioning, shows each initiative roll over its hero, then enters the hero
		/// phase.
		/// </summary>
		public IEnumerator StartFirstHeroPhase()
		{
			yield return GameEngine.Module<ITutorialModule>().NotifyTutorialEvent(Tutorial.ETutorialEvent.GameStart);
			if(OnHeroesPositioningOver != null)
			{
				OnHeroesPositioningOver();
				yield return new WaitForSeconds(1);
			}
			// heroesInitiative is sorted lowest roll first, so the floating texts and log entries
			// run from the lowest roll to the highest.
			foreach (var init in heroesInitiative)
			{
				string text = I2.Loc.LocalizationManager.GetTermTranslation("InGame/HUD/Combat/IntiativeRoll_ID");
				// The translated text carries a [ROLL_RESULT] placeholder, which is swapped for
				// the roll; a roll of 14 shows as 14 in its place.
				text = text.Replace("[ROLL_RESULT]", init.Initiative.ToString());
				init.Entity.ShowFloatingText(text, FloatingTextItem.FloatingTextType.InitiativeThrow);
				if (OnInitiativeRollLog != null)
				{
					OnInitiativeRollLog(init.Entity, init.Initiative);
				}
			}

			yield return SetPhase(EPhase.Hero_Phase);
		}

		private void OnEndTurnClick()
		{
			if (currentPhase != null) currentPhase.OnEndTurnClick();
		}

		/// <summary>
		/// Handler for the board's tile creation event; it only starts CreateTile on the coroutine
		/// runner and does not wait.
		/// </summary>
		private void OnTileCreation(TileCreated newTiles)
		{
			GameEngine.CoroutineRunner.Invoke(CreateTile(newTiles));
		}

		/// <summary>
		/// Unsubscribes itself first, so one board event causes one CreateTile. For the starting
		/// tile it records startingTileId and raises OnTileDiscovered with true once entities
		/// exist; for other tiles it hands the raise to InstantiateTileVisual as a callback, so the
		/// board module decides when it fires.
		/// </summary>
		private IEnumerator CreateTile(TileCreated newTiles)
		{
			boardModule.OnTileCreation -= OnTileCreation;
			// Copied before creatingStartingTile is reset below, because the callback lambda reads
			// this copy later.
			bool isStartingTile = creatingStartingTile;

			Action callback = null;
			if(creatingStartingTile)
			{
				startingTileId = newTiles;
			}
			else
			{
				callback = () => OnTileDiscovered(newTiles, isStartingTile);
			}

			// The camera moves to the tile before its visual is built and its entities are
			// created.
			yield return FocusCameraOnPosition(newTiles.VisualInfo.VisualPosition);
			yield return boardModule.InstantiateTileVisual(newTiles.VisualInfo, newTiles.Difficulty, callback, !creatingStartingTile);
			yield return newTiles.CreateEntitiesOnTile();

			boardModule.DisplayTileVfxs(newTiles.Tiles);

			// Clearing this ends the wait loop in CreateStartingTile.
			creatingStartingTile = false;
			lastCreatedTiles = newTiles;
			allTileCreated.Add(newTiles);

			// A null callback means the starting tile path, whose discovery event was not handed
			// to the board module and is raised here.
			if (callback == null)
			{
				OnTileDiscovered(newTiles, isStartingTile);
			}
			// Ends DemonMouthSwitchFlow's wait on this tile.
			isTileCreationInProgress = false;
		}

		public void NotifyOnTileDiscovered(TileCreated tiles)
		{
			OnTileDiscovered(tiles, false);
		}

		/// <summary>
		/// Resets per-game counters and flags, fills the HUD objectives, links the HUD's spell,
		/// power and item buttons to the phase forwarders, and starts music. Passing a null hero
		/// and 0 to OnHealingSurgeQuantityChanged lets listeners refresh to the new total.
		/// </summary>
		public void StartGame()
		{
			int healingSurgeBonus = GetHealingSurgePackBonus();
			healingSurgeNb = 2 + healingSurgeBonus;
			OnHealingSurgeQuantityChanged(null, 0);
			win = false;
			gameOver = false;
			monsterDeathCount = 0;
			Hud.InitObjectives();
			var hud = Hud;
			hud.OnCancelActionSpellEvent += CancelActionSpell;
			hud.OnDefaultPowerButtonClickEvent += OnDefaultPowerClick;
			hud.OnPowerClickEvent += OnPowerClickEvent;
			hud.OnItemClickEvent += OnItemClickEvent;

			StartMusic();

		}

		/// <summary>
		/// Returns the pack's bonus value only while its bonus is active, otherwise 0; with a bonus
		/// of 1, StartGame sets three healing surges.
		/// </summary>
		int GetHealingSurgePackBonus()
		{
			var packId = new GenericId("DungeoneerPack");
			var heroPackSystem = GameEngine.Module<IInventoryModule>().PackSystem;
			if (heroPackSystem.IsPackBonusActive(packId))
				return heroPackSystem.GetPackEntry(packId).PackBonusValue;

			return 0;
		}

		/// <summary>
		/// Picks an ambience and an out-of-combat music track by environment, with Jungle against
		/// all other environments. The ambience id goes into lastPlayedAmbience and the music id
		/// into lastPlayedMusics, which is what StopMusic uses to stop them.
		/// </summary>
		private void StartMusic()
		{
			var soundModule = GameEngine.Module<ISoundModule>();
			var gameSession = GameEngine.Module<IGameSessionModule>();
			gameSession.StopMainMenuMusic();

			if (gameSession.CurrentQuestData.AdventureSetup.Environment == EEnvironment.Jungle)
				lastPlayedAmbience = "MUSIC_Ambient_Jungle";
			else
				lastPlayedAmbience = "MUSIC_Ambient_Dungeon";
			
			soundModule.PlaySound(new SoundId(lastPlayedAmbience), new SoundArguments()
			{
				delayBeforeActivation = 0f,
				fadeDuration = 0.2f,
				fadeOutDuration = 1.5f
			});

			string musicId;
			if (gameSession.CurrentQuestData.AdventureSetup.Environment == EEnvironment.Jungle)
				musicId = "MUSIC_OOC_Jungle";
			else
				musicId = "MUSIC_OOC_Dungeon";
			lastPlayedMusics.Add(musicId);
			soundModule.PlaySound(new SoundId(musicId), new SoundArguments()
			{
				delayBeforeActivation = 0f,
				fadeDuration = 0.2f,
				fadeOutDuration = 1.5f
			});

		}

		/// <summary>
		/// Drops the boss intro's completion callback and reference, stops the ambience group and
		/// every recorded music group, then empties the list so the next StartMusic or
		/// StartBossMusic starts fresh.
		/// </summary>
		public void StopMusic()
		{
			if(bossIn != null)
			{
				bossIn.OnSoundComplete = null;
				bossIn = null;
			}

			var soundModule = GameEngine.Module<ISoundModule>();
			soundModule.StopSoundGroup(new SoundId(lastPlayedAmbience));
			foreach(string audioName in lastPlayedMusics)
			{
				soundModule.StopSoundGroup(new SoundId(audioName));
			}

			lastPlayedMusics.Clear();

		}



		private void OnPowerClickEvent(AttackSpellId spellId)
		{
			if (currentPhase != null) currentPhase.OnPowerClick( spellId );
		}

		private void OnItemClickEvent(ItemId itemId)
		{
			if (currentPhase != null) currentPhase.OnItemClick( itemId );
		}

		private void OnDefaultPowerClick()
		{
			if (currentPhase != null) currentPhase.OnDefaultPowerClick();
		}

		private void CancelActionSpell()
		{
			if (currentPhase != null) currentPhase.CancelActionSpell();
		}

		private bool isSettingPhase = false;

		/// <summary>
		/// Waits a frame at a time while another transition runs. Nothing between leaving that wait
		/// and setting isSettingPhase yields, so only one waiting call goes ahead at a time. Once
		/// GameOverPhase is current, only a Game_Over request gets past the check.
		/// </summary>
		public IEnumerator SetPhase(EPhase phase)
		{
			if (isSettingPhase)
			{
				while (isSettingPhase)
					yield return null;
			}


			if (currentPhase != null && currentPhase is GameOverPhase && phase != EPhase.Game_Over) //we don't exit game over phase
			{
				yield break;
			}

			isSettingPhase = true;
			// Every transition sets CanQuit to false; nothing in this method sets it back.
			CanQuit = false;
			bool wasOver = gameOver;
			yield return StartCoroutine(EndCurrentPhase());
			// OnPhaseEnd's listeners may end the game (a turn counted at the villain phase's end),
			// so the phase asked for then gives way to the game over.
			if (!wasOver && gameOver)
				phase = EPhase.Game_Over;
			// CreatePhase returns null for Board_Init and any unlisted value; currentPhase then
			// stays null, OnPhaseStart is not raised, and the input forwarders ignore clicks.
			currentPhase = CreatePhase(phase);
			if (currentPhase != null)
			{
				yield return StartCoroutine(currentPhase.EnterPhase());
				OnPhaseStart(currentPhase);
			}
			isSettingPhase = false;
		}

		/// <summary>
		/// Maps a phase enum to a new phase object. Game_Over and Hero_Positioning also start a
		/// fresh pending spawn list, and the villain phase is given the live bosses list and the
		/// pre-villain routine.
		/// </summary>
		private IPhase CreatePhase(EPhase phase)
		{
			switch (phase)
			{
				case EPhase.Exploration_Phase:
					return new ExplorationPhase(this);
				case EPhase.Hero_Phase:
					return new HeroPhase(this);
				case EPhase.Game_Over:
					{
						nextMonsterSpawn = new List<EntityId>();
						return new GameOverPhase(this);
					}
					
				case EPhase.Free_Explore:
					return new FreeExplorationPhase(this);
				case EPhase.Villain_Phase:
					return new VilainPhase(this, bossesVillainPhase, PreVilainPhaseRoutine);
				case EPhase.Hero_Positioning:
				{
					nextMonsterSpawn = new List<EntityId>();
					return new HeroPositioningPhase(this);
				}
				case EPhase.Board_Init:
					return null;
			}
			return null;
		}

		/// <summary>
		/// Collects every monster with this id from every hero's Monsters list; a monster listed
		/// under two heroes appears twice.
		/// </summary>
		public List<IEntity> GetMonstersEntity(EntityId entityId)
		{
			List<IEntity> monstersList = new List<IEntity>();

			foreach (var hero in heroes)
			{
				foreach (var monster in hero.Monsters)
				{
					if (monster.Id == entityId)
					{
						monstersList.Add(monster);
					}
				}
			}

			return monstersList;
		}

		/// <summary>
		/// Raises OnPhaseEnd only after the phase's ExitPhase coroutine has finished.
		/// </summary>
		private IEnumerator EndCurrentPhase()
		{
			if (currentPhase != null)
			{
				yield return StartCoroutine(currentPhase.ExitPhase());
				OnPhaseEnd(currentPhase);
			}
		}

		/// <summary>
		/// Unsubscribes both death handlers, removes the visual three seconds later, and restores
		/// the normal music if a villain finished dying while the boss loop played and the game is
		/// not won. The counter decrement pairs with the increment in OnMonsterDies.
		/// </summary>
		private void OnMonsterDeadAnimationOver(BaseCharacter monster)
		{
			monster.DeadAnimationOver -= OnMonsterDeadAnimationOver;
			monster.OnDie -= OnMonsterDies;
			StartCoroutine(RemoveVisual(monster));

			if (lastPlayedMusics.Contains(musicBossLoopId) && monster.Type == EEntityType.Villain && !Win)
			{
				StopMusic();
				StartMusic();
			}
			monsterDeathCount--;
		}

		private IEnumerator RemoveVisual(BaseCharacter character)
		{
			// WaitForSeconds uses scaled time, so while a pause holds Time.timeScale at 0 the
			// removal does not happen.
			yield return new WaitForSeconds(3f);
			if (character != null)
				character.RemoveVisual();
		}

		/// <summary>
		/// Shows the healing surge hint only while at least one surge is left.
		/// </summary>
		public void OnHeroDied()
		{
			if (healingSurgeNb > 0)
			{ 
				// Display hint
				var hudScreen = screenModule.GetScreen<HudScreen>(EScreen.Hud);
				hudScreen.DisplayHealingSurgeTutorialHint();
			}
		}

		/// <summary>
		/// Unlike AddHealingSurgeQuantity this does not clamp, so callers must check HealingSurgeNb
		/// first; the event reports the current hero and -1.
		/// </summary>
		public void UseHealingSurge()
		{
			healingSurgeNb--;
			OnHealingSurgeQuantityChanged(CurrentHero, -1);
		}

		/// <summary>
		/// Example: 1 surge plus -3 gives -2, clamped to 0, while the event still reports -3.
		/// </summary>
		public void AddHealingSurgeQuantity(int quantity)
		{
			healingSurgeNb += quantity;
			healingSurgeNb = Mathf.Clamp(healingSurgeNb, 0, int.MaxValue);
			OnHealingSurgeQuantityChanged(null, quantity);
		}

		/// <summary>
		/// Loads the selected heroes, makes one InitiativeThrow each, sorts them lowest first and
		/// copies them in reverse, so heroes runs from highest roll to lowest. Example: rolls 7,
		/// 15, 12 sort to 7, 12, 15 and give a turn order of 15, 12, 7.
		/// </summary>
		public IEnumerator CreateHeroesWithInitiative()
		{
			List<BaseHero> selectedHerores = new List<BaseHero>();

			yield return CreateHeroesEntities(delegate (List<BaseHero> list)
			{
				selectedHerores = list;
			});

			heroes = new List<BaseHero>();
			heroesInitiative = new List<InitiativeThrow>();
			heroIndex = -1;

			foreach (var hero in selectedHerores)
			{
				var init = new InitiativeThrow(hero);
				heroesInitiative.Add(init);
			}


			heroesInitiative.Sort(InitiativeSort);
			// Listeners receive the ascending list, which is the reverse of the turn order.
			OnInitiativeDraw(heroesInitiative);

			for (int i = heroesInitiative.Count - 1; i >= 0; i--)
			{
				heroes.Add(heroesInitiative[i].Entity as BaseHero);
				// Dictionary.Add throws on a key already present, so monsterPerHero must not hold
				// these heroes; UnloadMonsters clears it.
				monsterPerHero.Add(heroesInitiative[i].Entity as BaseHero, new List<IEntity>());
			}

			// Every hero starts unplaced, in turn order; OnConfirmPositionClick waits for this
			// list to be empty.
			heroToPlace = new List<BaseHero>(heroes);

		}

		/// <summary>
		/// Ascending comparison on the roll. List.Sort is not stable, so heroes with equal rolls
		/// can end up in either order.
		/// </summary>
		private int InitiativeSort(InitiativeThrow a, InitiativeThrow b)
		{
			if (a.Initiative > b.Initiative)
			{
				return 1;
			}
			if (a.Initiative < b.Initiative)
			{
				return -1;
			}
			return 0;
		}

		/// <summary>
		/// Loads the entity, lets OnEntitySpawn subscribers cancel it, then places it; a cancelled
		/// or unplaceable entity is disposed and the callback gets null.
		/// </summary>
		public IEnumerator SpawnEntity(EntityId entityId, SquareId squareId, Action<IEntity> callback = null)
		{

			IEntityModule entityModule = GameEngine.Module<IEntityModule>();
			IEntityRequest request = entityModule.GetEntityRequest(entityId);
			yield return request;
			var entity = request.entity;


			if(IsEntitySpawnCanceled(entity))
			{
				entity.Dispose();
				entity = null;
			}
			else
			{
				bool success = false;
				yield return SetupNewEntity(entity, squareId, delegate (bool x) { success = x; });

				if (!success)
				{
					entity.Dispose();
					entity = null;
				}
			}

			if (callback != null) callback(entity);
		}

		/// <summary>
		/// Places a loaded entity on the given square or, failing that, on the nearest free square
		/// of the same tile, then turns it and plays its intro. The callback gets false when no
		/// square fits, and the caller disposes the entity.
		/// </summary>
		IEnumerator SetupNewEntity(IEntity entity, SquareId position, Action<bool> callback)
		{
			var dest = boardModule.GetPositionFromSquareId(position);
			var obj = entity.AddVisual();

			// entity visual has not been initalized yet.
			yield return obj;

			// Centres an entity spanning several squares on its footprint: Size 2 with
			// SquareLength 1 gives an offset of 0.5 on x and z; Size 1 gives 0.
			float offset = (entity.Size - 1) / 2f * boardModule.SquareLength;
			dest.x += offset;
			dest.z += offset;

			entity.Position = dest;

			bool success = false;

			// Only 1 attempt spawn: the one given.
			var spawnRequest = (Func<IEnumerator>)null; 
			if (CanEntitySpawnOnSquare(entity, position))
			{
				success = true;
				spawnRequest = boardModule.SpawnEntityOnSquare(position, entity);
			}
			else
			{
				var tileId = boardModule.GetTileIdFromSquare(position);
				var squares = boardModule.GetSquareIdsFromTile(tileId);
				// Candidate squares are sorted by Manhattan distance to the requested square: for
				// (3,3), square (3,4) scores 1 and (5,5) scores 4, so (3,4) is tried first.
				squares.Sort((s1, s2) => (Mathf.Abs(s1.x - position.x) + Mathf.Abs(s1.y - position.y)).CompareTo(Mathf.Abs(s2.x - position.x) + Mathf.Abs(s2.y - position.y)));
				foreach (var square in squares)
				{

					if (CanEntitySpawnOnSquare(entity, square))
					{
						spawnRequest = boardModule.SpawnEntityOnSquare(square, entity);
						
						dest = boardModule.GetPositionFromSquareId(square);
						offset = (entity.Size - 1) / 2f * boardModule.SquareLength;
						dest.x += offset;
						dest.z += offset;

						entity.Position = dest;
						success = true;
						break;
					}
				}
			}

			// The board's spawn coroutine runs before the rotation and intro animation below.
			if (spawnRequest != null)
			{
				yield return spawnRequest();
			}

			if (!success)
			{
				if (callback != null) callback(success);
				yield break;
			}

			// Turns the entity relative to the current hero; with no hero selected its rotation is
			// left as it was.
			SetEntityRotation(entity as BaseEntity);

			BaseCharacter character = entity as BaseCharacter;
			if (character != null)
			{
				if (character.HasIntroAnimation)
				{
					yield return character.PlayIntroAnim();
				}
				else
				{
					character.OnCharacterSpawnWithoutAnimation();
				}
			}

			if (callback != null) callback(success);
		}

		/// <summary>
		/// Every square the entity would own from this anchor must exist and hold no other entity
		/// that occupies squares; the entity itself and non-occupying entities do not block.
		/// </summary>
		private bool CanEntitySpawnOnSquare(IEntity entity, SquareId square)
		{
			var squares = PathfindingUtil.GetEntityOwnedSquares(entity, square);
			foreach(var s in squares)
			{
				Debug.Log(s);
				if (!boardModule.SquareExist(s))
				{
					return false;
				}

				var entitiesOnSquare = boardModule.GetEntityOnSquare(s);
				var occupant = entitiesOnSquare.FirstOrDefault(e => e.OccupySquare && e != entity);
				if (occupant != null)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Asks OnEntitySpawn subscribers in order; the first true cancels the spawn and later
		/// subscribers are not called. No subscribers means no cancellation.
		/// </summary>
		private bool IsEntitySpawnCanceled(IEntity spawned)
		{
			bool resultPositive = false;
			if (OnEntitySpawn != null)
			{
				var toInvoke = OnEntitySpawn.GetInvocationList();
				foreach (var call in toInvoke)
				{
					resultPositive |= (bool)call.DynamicInvoke(spawned);

					if (resultPositive)
					{
						break;
					}
				}
			}

			return resultPositive;
		}

		/// <summary>
		/// Same first-true-wins rule as IsEntitySpawnCanceled, applied to OnEncounterSpawn with the
		/// hard-tile flag.
		/// </summary>
		public bool IsEncounterSpawnCanceled(bool isHardTile)
		{
			bool resultPositive = false;
			if (OnEncounterSpawn != null)
			{
				var toInvoke = OnEncounterSpawn.GetInvocationList();
				foreach (var call in toInvoke)
				{
					resultPositive |= (bool)call.DynamicInvoke(isHardTile);

					if (resultPositive)
					{
						break;
					}
				}
			}

			return resultPositive;
		}

		/// <summary>
		/// Turns the entity according to how its tile lies from the current hero's tile. Example:
		/// hero on tile x 2 and entity on x 1 gives 90 degrees; on the same x, a hero tile with a
		/// larger y gives 0, otherwise 180, which includes the same tile.
		/// </summary>
		public void SetEntityRotation(BaseEntity entity)
		{
			if (heroIndex < 0)
				return;

			var boardModule = GameEngine.Module<IBoardModule>();
			TileId tileId = boardModule.GetTileIdFromPosition(CurrentHero.Position);
			TileId entityTileId = boardModule.GetTileIdFromPosition(entity.Position);

			float angle = 0;
			if (tileId.x != entityTileId.x)
				angle = tileId.x > entityTileId.x ? 90f : -90f;
			else
				angle = tileId.y > entityTileId.y ? 0f : 180f;

			var q = Quaternion.identity;
			q.eulerAngles = new Vector3(0, angle, 0);
			entity.transform.localRotation = q;
		}

		/// <summary>
		/// Loads each selected hero one after another, with its chosen spells and item spells, and
		/// passes the list to the callback in selection order.
		/// </summary>
		private IEnumerator CreateHeroesEntities(Action<List<BaseHero>> callback)
		{
			IEntityModule entityModule = GameEngine.Module<IEntityModule>();
			List<BaseHero> heroEntities = new List<BaseHero>();

			var globalDatabase = GameEngine.Module<IProgressionModule>();
			IInventoryModule inventoryModule = GameEngine.Module<IInventoryModule>();
			var selectedHeroes = globalDatabase.HeroesProgression.GetSelectedHero();
			foreach (var hero in selectedHeroes)
			{
				var heroEntityId = HeroUtil.GetEntityId(hero);
				IEntityRequest request = entityModule.GetEntityRequest(heroEntityId);

				yield return request;


				var heroEntity = request.entity as BaseHero;
				yield return heroEntity.LoadSpells(globalDatabase.HeroesProgression.GetHeroPowerConfiguration(heroEntityId).GetSelectedSpellList());
				yield return heroEntity.LoadItemSpells(inventoryModule.GetItemSpellsForHero(hero));

				heroEntities.Add(heroEntity);
			}
			callback(heroEntities);
		}

		/// <summary>
		/// Shared by CreateStartingTile, CreateTile and DemonMouthSwitchFlow: while true, the next
		/// CreateTile treats its tile as the starting tile.
		/// </summary>
		private bool creatingStartingTile = false;
		/// <summary>
		/// Subscribes before asking the board for the tile, so the handler is attached even if the
		/// board raises its event at once, then waits until CreateTile clears the flag.
		/// </summary>
		private IEnumerator CreateStartingTile()
		{
			creatingStartingTile = true;
			boardModule.OnTileCreation += OnTileCreation;
			boardModule.CreateStartingTile();

			while (creatingStartingTile)
				yield return null;
		}

		/// <summary>
		/// Pauses a running hero phase, shows the panel, takes heroes off their squares, disposes
		/// every tile entity, registered entity and monster, and rebuilds the board with the given
		/// starting design. It waits for the new tile, builds it as a starting tile, rebuilds the
		/// hero-to-monster map, places the heroes, waits for the panel animation to finish, then
		/// spawns monsters and resumes the phase.
		/// </summary>
		public IEnumerator DemonMouthSwitchFlow(TileDesignId tileToCreate)
		{
			if(currentPhase is HeroPhase)
			{
				(currentPhase as HeroPhase).PausePhase();
			}
			Hud.demonMouthPanel.SetActive(true);
			bool demonMouthAnimationDone = false;
			TriggerAnimationEvent.AnimationStepReachedEvent triggerEvent = delegate (object sender, string trigger)
			{
				if (trigger == "OnAnimationDone")
				{
					demonMouthAnimationDone = true;
				}
			};
			// The panel's animation reports OnAnimationDone through this handler, which the wait
			// loop further down checks.
			Hud.demonMouthPanel.GetComponent<TriggerAnimationEvent>().AnimationStepReached += triggerEvent;
			
			//Remove Heroes from previous tile
			var heroes = Heroes;
			foreach (var hero in heroes)
			{
				var heroSquareId = boardModule.GetSquareIdFromEntity(hero);
				boardModule.RemoveEntityFromSquare(heroSquareId, hero);
			}

			//Destroy all entities on tiles
			foreach (var oldTile in allTileCreated)
			{
				foreach (var entity in oldTile.EntitiesCreated)
				{
					var mono = entity as BaseEntity;
					// For a destroyed Unity object Equals(null) is true, so entities already
					// destroyed are skipped rather than disposed twice.
					if (entity != null && entity.Equals(null) == false && mono != null && mono.gameObject != null)
						entity.Dispose(); // This takes care to dispose of all the stuff attached to an entity (visual too)
				}
			}

			foreach (var entity in registeredForDestruction)
			{
				if (entity != null)
				{
					entity.Dispose();
				}
			}

			registeredForDestruction.Clear();
			UnloadMonsters();
			RemoveAllHeroMonsters();
			// Raised after the monster lists are emptied, so listeners see no monsters until the
			// second raise below.
			OnMonstersListReady();
			DeactivateSquareSelector();
			allTileCreated.Clear();
			boardModule.DisposeBoard();

			// Create new sequence to start a new board (monster and others will be added in the position phase.
			TileCreated tile = null;
			isTileCreationInProgress = true;
			// A local handler only captures the new tile, so the flow can wait for it and then run
			// OnTileCreation itself.
			BoardModule.OnTileCreatedEvent onSpecialTileCreated = (TileCreated newTile) => { tile = newTile; };
			boardModule.OnTileCreation += onSpecialTileCreated;
		
			boardModule.SetupBoard(adventureSetupCache, rootCache);
			// With this set, CreateTile treats the new tile as the starting tile: it stores
			// startingTileId and raises OnTileDiscovered with true.
			creatingStartingTile = true;
			boardModule.CreateStartingTile(tileToCreate);

			// Wait for tile
			while (tile == null)
			{
				yield return null;
			}

			OnTileCreation(tile);
			while (isTileCreationInProgress)
			{
				yield return null;
			}

			// Recreate the hero monster relation
			for (int i = heroesInitiative.Count - 1; i >= 0; i--)
			{
				monsterPerHero.Add(heroesInitiative[i].Entity as BaseHero, new List<IEntity>());
			}

			//Move Heroes to tile
			HeroPositioningUtil util = new HeroPositioningUtil();
			yield return util.PlaceHeroesOnTile(tile, new List<BaseHero>(heroes), false);

			while (!demonMouthAnimationDone)
			{
				yield return null;
			}
			Hud.demonMouthPanel.GetComponent<TriggerAnimationEvent> ().AnimationStepReached -= triggerEvent;
			Hud.demonMouthPanel.SetActive(false);

			//Spawn the monsters
			ExplorationUtil explorationUtil = new ExplorationUtil();
			yield return explorationUtil.SpawnMonstersOnNewTile(true);

			OnMonstersListReady();

			if (currentPhase is HeroPhase)
			{
				(currentPhase as HeroPhase).ContinuePhase();
			}
			yield return null;
		}

		/// <summary>
		/// Force-cancels the current phase, turns on SkipEncounter, hooks a one-time pre-villain
		/// routine and enters the villain phase a frame later.
		/// </summary>
		public IEnumerator StartAcererakSecondPhase()
		{
			yield return currentPhase.ForceCancelPhase();
			GameEngine.Module<IGamePhasesModule>().SkipEncounter = true;
			OnPreVilainPhase += AcererakSecondPhasePreVillainTurn;
			yield return null;
			yield return SetPhase(EPhase.Villain_Phase);
		}

		/// <summary>
		/// Reads the first boss, so Bosses must be non-empty and hold a BaseCharacter. The
		/// narrative is shown only if that boss has an intro animation. The routine unsubscribes
		/// itself and turns SkipEncounter off again, so it runs once.
		/// </summary>
		private IEnumerator AcererakSecondPhasePreVillainTurn()
		{
			BaseCharacter character = (BaseCharacter)Bosses[0];
			if (character.HasIntroAnimation)
			{
				yield return character.PlayIntroAnim(() =>
				{
					Narrative narrative = new Narrative("MapScreen/Quest/Main/Narrative_InGame_12/Text_02_ID", ENarrativeTeller.Acererak, true);
					GameEngine.Module<IGamePhasesModule>().ShowNarrative(narrative, 0f);
				}, false);
			}

			OnPreVilainPhase -= AcererakSecondPhasePreVillainTurn;
			GameEngine.Module<IGamePhasesModule>().SkipEncounter = false;
		}

		public void RegisterEntityForDestruction(IEntity entity)
		{
			registeredForDestruction.Add(entity);
		}

		private void RemoveAllHeroMonsters()
		{
			foreach (var hero in heroes)
			{
				hero.RemoveAllMonsters();
			}
		}

		/// <summary>
		/// Tears the game down in order: music, the current phase's exit (without raising
		/// OnPhaseEnd), encounters, board, selector, heroes, monsters, registered entities,
		/// tutorial steps and the entity container. It then stops any moving coroutine and disables
		/// the main camera, which InitGame turns back on through the camera module.
		/// </summary>
		public IEnumerator UnloadGame()
		{
			StopMusic();
			if (currentPhase != null)
			{
				yield return StartCoroutine(currentPhase.ExitPhase());
				currentPhase = null;
			}

			GameEngine.Module<IEncounterModule>().DisposeEncounters();
			boardModule.DisposeBoard();

			if(squareRaySelector != null)
				squareRaySelector.Destroy();

			
			UnloadHeroes();
			UnloadMonsters();
			UnloadRegisteredEntities();

			GameEngine.Module<ITutorialModule>().StopTutorialQuestSteps();
			GameEngine.Module<IEntityModule>().DisposeEntityContainer();

			if (movingCoroutine != null)
			{
				GameEngine.CoroutineStopper.Invoke(movingCoroutine);
				movingCoroutine = null;
			}

			if (UnityEngine.Camera.main != null)
			{
				UnityEngine.Camera.main.enabled = false;
			}
		}

		/// <summary>
		/// Disposes every hero, empties the list, and resets the selection and placement state so a
		/// new game starts with no hero selected.
		/// </summary>
		private void UnloadHeroes()
		{
			if (heroes != null)
			{
				foreach (var hero in heroes)
				{
					hero.Dispose();
				}
			}

			heroes.Clear();
			// No hero is selected until the next game's first hero phase, as SetEntityRotation
			// expects while a restarted board is laid.
			heroIndex = -1;
			// HeroToPlace returns null from here until CreateHeroesWithInitiative sets it again.
			heroToPlace = null;
			heroToPlaceInProgress = null;
			UnregisterBoardModuleEvent();
			UnregisterScreenEvent();
		}

		/// <summary>
		/// Disposes every monster listed under a hero and every unlinked monster, then empties
		/// those collections. bossesVillainPhase is cleared, but its entries are not disposed here.
		/// </summary>
		private void UnloadMonsters()
		{
			if (monsterPerHero != null)
			{
				foreach (var monstersPerHeroKpv in monsterPerHero)
				{
					if (monstersPerHeroKpv.Value != null)
					{
						foreach (var monster in monstersPerHeroKpv.Value)
						{
							monster.Dispose();
						}
					}
				}
				monsterPerHero.Clear();
			}

			if (unlinkedMonsters != null)
			{
				foreach (var monster in unlinkedMonsters)
				{
					monster.Dispose();
				}
				unlinkedMonsters.Clear();
			}
			bossesVillainPhase.Clear();
		}

		private void UnloadRegisteredEntities()
		{
			foreach (var entity in registeredForDestruction)
			{
				if (entity != null)
				{
					entity.Dispose();
				}
			}
			registeredForDestruction.Clear();
		}

		private void UnregisterBoardModuleEvent()
		{
			boardModule.OnTileCreation -= OnTileCreation;
		}

		private void UnregisterScreenEvent()
		{
			HudScreen hudScreen = screenModule.GetScreen<HudScreen>(EScreen.Hud);

			hudScreen.OnEndTurnButtonClickEvent -= OnEndTurnClick;
		}

		/// <summary>
		/// Config must load first, because GridManager takes its highlight from it. The level-up
		/// subscription made here is removed in Dispose.
		/// </summary>
		protected override IEnumerator Initialize_Internal()
		{
			configRequest = AssetBundleModule.GetAsset<GamePhasesModuleConfig>(moduleConfigPath);
			yield return configRequest;
			config = configRequest.Asset;

			boardModule = GameEngine.Module<IBoardModule>();
			gameSessionModule = GameEngine.Module<IGameSessionModule>();
			screenModule = GameEngine.Module<IScreenModule>();
			progressionModule = GameEngine.Module<IProgressionModule>();

			alignementSystem = new AlignementSystem();
			alignementSystem.DefaultTeamInit();

			gridManager = new GridManager();
			gridManager.moveRangeHightlight = config.moveHighlight;

			progressionModule.PlayerProgression.OnLevelUp += OnLevelUp;

		}

		bool canEndTurn = false;
		/// <summary>
		/// Setting true attaches the HUD's end-turn handler and shows the button, and setting false
		/// detaches it. Setting true twice attaches the handler twice, and one false then leaves
		/// one attached.
		/// </summary>
		public bool CanEndTurn
		{
			get
			{
				return canEndTurn;
			}


			set
			{
				var hud = Hud;

				canEndTurn = value;
				if(value)
				{
					hud.OnEndTurnButtonClickEvent += OnEndTurnClick;
					hud.ShowEndTurnButton();
				}
				else
				{
					hud.OnEndTurnButtonClickEvent -= OnEndTurnClick;
				}
			}
		}

		bool canQuit = false;
		public bool CanQuit
		{
			get
			{
				return canQuit;
			}


			set
			{
				canQuit = value;
			}
		}

		public bool IsPaused { get { return isPaused; } }

		bool canConfirm = false;
		public bool CanConfirm
		{
			get
			{
				return canConfirm;
			}
			set
			{
				canConfirm = value;
			}
		}

		/// <summary>
		/// Fetched from the screen module on first use and cached after that.
		/// </summary>
		public HudScreen Hud
		{
			get
			{
				if (hudCache != null)
				{
					return hudCache;
				}

				hudCache = screenModule.GetScreen<HudScreen>(EScreen.Hud);
				return hudCache;
			}
		}




		/// <summary>
		/// Unlike CurrentHero, this checks only for a negative index, not the upper bound.
		/// </summary>
		public IEntity GetCurrentTurnHero()
		{
			if (heroIndex < 0)
				return null;
			else
				return heroes[heroIndex];
		}

		public EEntitySide GetAlignement(IEntity e1, IEntity e2)
		{
			return alignementSystem.GetAlignement(e1, e2);
		}

		public EEntitySide GetAlignement(TeamId team1, TeamId team2)
		{
			return alignementSystem.GetAlignement(team1, team2);
		}

		public int HealingSurgeNb
		{
			get
			{
				return healingSurgeNb;
			}
		}

		bool heroCanMove = false;
		public bool HeroCanMove
		{
			get
			{
				return heroCanMove;
			}


			set
			{
				heroCanMove = value;
			}
		}

		bool heroCanDoAction = false;
		public bool HeroCanDoAction
		{
			get
			{
				return heroCanDoAction;
			}


			set
			{
				heroCanDoAction = value;
			}
		}

		/// <summary>
		/// Advances the turn and wraps around: with three heroes, index 2 becomes 0, and from -1
		/// the first call selects 0. heroes must not be empty, or heroes[0] throws.
		/// </summary>
		public void SelectNextHero()
		{
			heroIndex++;
			if (heroIndex > heroes.Count - 1)
			{
				heroIndex = 0;
			}
			Hud.SelectHero(heroes[heroIndex]);
		}

		public BaseHero CurrentHero
		{
			get
			{
				if (heroIndex >= 0 && heroIndex < heroes.Count)
				{
					return heroes[heroIndex];
				}

				return null;
			}
		}

		public void ActivateSquareSelector()
		{
			squareRaySelector.SetActive(true);
		}

		public void DeactivateSquareSelector()
		{
			squareRaySelector.SetActive(false);
		}

		public GamePhasesModuleConfig Config
		{
			get
			{
				return config;
			}
		}

		public bool TileFoundInExplorationPhase
		{
			get
			{
				return tileFoundInExplorationPhase;
			}

			set
			{
				tileFoundInExplorationPhase = value;
			}
		}

		public bool SkipEncounter { get; set; }

		/// <summary>
		/// Setting this also appends the tile to allTileCreated, so tiles set from outside are
		/// disposed by DemonMouthSwitchFlow too; setting the same tile twice lists it twice.
		/// </summary>
		public TileCreated LastCreatedTiles
		{
			get
			{
				return lastCreatedTiles;
			}
			set
			{
				lastCreatedTiles = value;
				allTileCreated.Add(value);
			}
		}

		/// <summary>
		/// Changes the caller's list: nulls and villains are removed from it. Every monster gets
		/// the death handlers, the spawn event and the current hero as owner, and villains also go
		/// to analytics. Villains then move to bossesVillainPhase and the rest go to the current
		/// hero, so CurrentHero must be set and have a map entry.
		/// </summary>
		public void AddMonsterToCurrentHero(List<IEntity> monsters)
		{
			if (monsters != null)
			{
				monsters.RemoveAll(x => x == null);

				foreach (var monster in monsters)
				{
					(monster as BaseCharacter).DeadAnimationOver += OnMonsterDeadAnimationOver;
					(monster as BaseCharacter).OnDie += OnMonsterDies;
					if(OnMonsterSpawn != null)
					{
						OnMonsterSpawn(monster as BaseCharacter);
					}
					if (monster.Type == EEntityType.Villain)
						AnalyticsManager.BossEngaged(monster.Id.ToString().ToLower());

					(monster as BaseMonster).AssignHero(HeroUtil.GetHero(CurrentHero.Id));
				}

				List<IEntity> temp = monsters.FindAll(x => x is BaseVillain);
				bossesVillainPhase.AddRange(temp);
				monsters.RemoveAll(x => x is BaseVillain);
				monsterPerHero[CurrentHero].AddRange(monsters);
				CurrentHero.AddMonsters(monsters);
				// Raised once per call, with null rather than a particular monster.
				OnAllMonstersSpawn(null);
			}

		}

		/// <summary>
		/// Unlike AddMonsterToCurrentHero, this does not drop nulls, raise the spawn event or
		/// separate villains. An index other than -1 inserts the monsters at that position in both
		/// the map and the hero.
		/// </summary>
		public void AddMonsterToHero(BaseHero hero, List<IEntity> monsters, int index = -1)
		{
			if(monsters != null)
			{
				
				foreach(var monster in monsters)
				{
					(monster as BaseCharacter).DeadAnimationOver += OnMonsterDeadAnimationOver;
					(monster as BaseCharacter).OnDie += OnMonsterDies;
				}
				if(index != -1)
				{
					monsterPerHero[hero].InsertRange(index, monsters);
					hero.AddMonsters(monsters, index);
				}
				else
				{
					monsterPerHero[hero].AddRange(monsters);
					hero.AddMonsters(monsters);
				}
				
				
			}
		}

		/// <summary>
		/// Ignores null and monsters already in the unlinked list.
		/// </summary>
		public void AddMonsterToUnlinked(IEntity monster)
		{
			if(monster == null)
			{
				return;
			}

			if (!unlinkedMonsters.Contains(monster))
			{
				unlinkedMonsters.Add(monster);
			}
		}

		/// <summary>
		/// Counts the kill against the source's id, so source must be non-null. It queues the
		/// monster for the turn's loot pass and frees its square, running the board's removal
		/// coroutine only if one is returned. The kill reward is only logged here; loot is given
		/// later by LootKilledMonsters.
		/// </summary>
		private void OnMonsterDies(BaseCharacter monster, IEntity source)
		{
			monsterDeathCount++;
			progressionModule.CurrentQuestProgression.AddCounter(CurrentQuestProgression.ECounterType.EMonsterKilled, source.Id, 1);
			monstersKilledInTurn.Add(monster);
			var square = boardModule.GetSquareIdFromEntity(monster);
			var removeRoutine = boardModule.RemoveEntityFromSquare(square, monster);
			if (removeRoutine != null)
				GameEngine.CoroutineRunner.Invoke(removeRoutine());

			var reward = monster.KillReward;
			Debug.Log("Monsted killed : " + monster.NameLocId);
			Debug.Log("Received XP :" + reward.Exp);
			Debug.Log("Received Gold :" + reward.Gold);
			OnMonsterDefeated(monster as BaseMonster);
		}

		/// <summary>
		/// Attaches the death handlers and hands the monsters to the current phase, which must not
		/// be null.
		/// </summary>
		public void AddMonstersToVillainPhase(List<IEntity> monsters)
		{
			foreach (var monster in monsters)
			{
				(monster as BaseCharacter).DeadAnimationOver += OnMonsterDeadAnimationOver;
				(monster as BaseCharacter).OnDie += OnMonsterDies;
			}

			currentPhase.AddMonsters(monsters);
		}

		/// <summary>
		/// Detaches death handlers and removes the monsters from every hero's list and from the
		/// hero itself. Each list is walked through a copy because it is changed during the walk.
		/// Bosses and unlinked monsters are left alone.
		/// </summary>
		public void RemoveMonstersFromPlayPhase(List<IEntity> monsters)
		{
			if (monsters != null)
			{
				foreach (var monster in monsters)
				{
					(monster as BaseCharacter).DeadAnimationOver -= OnMonsterDeadAnimationOver;
					(monster as BaseCharacter).OnDie -= OnMonsterDies;
				}

				foreach (var hero in heroes)
				{
					IEntity[] monstersCopy = new IEntity[monsterPerHero[hero].Count];
					monsterPerHero[hero].CopyTo(monstersCopy);

					foreach (var monster in monstersCopy)
					{
						foreach (var monsterToRemove in monsters)
						{
							if (monsterToRemove.Equals(monster))
							{
								monsterPerHero[hero].Remove(monsterToRemove);
								hero.RemoveMonster(monsterToRemove);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Gathers the hero's living monsters plus every living monster of the same id under any
		/// hero, without duplicates. Example: hero A and hero B each hold a goblin with one id;
		/// processing A's goblin adds B's as well.
		/// </summary>
		public List<IEntity> GetMonstersOfVillainPhase(BaseHero currentHero)
		{
			List<IEntity> temp = new List<IEntity>();
			foreach (var monster in currentHero.Monsters)
			{
				if (!temp.Contains(monster) && !(monster as BaseMonster).IsDead())
				{
					temp.Add(monster);
					List<IEntity> linkedMonsters = GetMonstersEntity(monster.Id);
					foreach (var linkedMonster in linkedMonsters)
					{
						if (!temp.Contains(linkedMonster) && !(linkedMonster as BaseMonster).IsDead())
						{
							temp.Add(linkedMonster);
						}
					}
				}
			}
			return temp;
		}

		public EntityId DrawMonster()
		{
			return randomMonsterSystem.DrawElement(true);
		}

		private int nbHeroPlaced = 0;
		private List<BaseHero> heroToPlace = new List<BaseHero>();
		public List<BaseHero> HeroToPlace
		{
			get
			{
				return heroToPlace;
			}
		}
		/// <summary>
		/// Builds a camera context for the given point and yields until the camera module has
		/// applied it.
		/// </summary>
		public IEnumerator FocusCameraOnPosition(Vector3 position)
		{
			var context = new Modules.Camera.CameraPositionContext(false, position, 7f);
			yield return cameraModule.SetPositionContext(context);
		}

		Coroutine movingCoroutine = null;

		List<VfxObject> monsterTargetHighlightVFX = new List<VfxObject>();

		/// <summary>
		/// Handles one looted item in one of three ways. A bundle is opened and shown. An instant
		/// item is shown and its attack spell is cast on the current hero. Anything else is added
		/// to the hero's inventory: on success it is logged, item spells are refreshed and it is
		/// shown; on NoSpace the player picks an item to scrap; any other add result does nothing.
		/// </summary>
		public IEnumerator ShowLoot(ItemLoot loot, bool fromChest = false)
		{
			var currentHero = CurrentHero;
			var rewardModule = GameEngine.Module<IRewardModule>();
			var inventoryModule = GameEngine.Module<IInventoryModule>();

			var itemData = inventoryModule.GetItemData(loot.ItemId);

			if (itemData.IsBundle)
			{
				Debug.Log("ShowLoot: Loot is bundle");
				AnalyticsManager.RewardGoldBundleItem(itemData.AnalyticId);
				inventoryModule.OpenBundle(itemData);
				yield return Hud.ShowLoot(loot);
			}
			else if (itemData.UseImmediately)
			{
				Debug.Log("ShowLoot: Item show immediately");
				AnalyticsManager.UseInstantItem(loot.Quantity, fromChest);
				yield return Hud.ShowLoot(loot);

				var dbHolder = GameEngine.Module<IDatabasesHolder>();
				var request = dbHolder.GetAttackSpellRequest(itemData.AttackSpellId);
				yield return request;
				var uAttackSpell = new Modules.AttackSpell.UsableHeroAttackSpell(request);
				CurrentHero.SetCurrentAttackSpell(uAttackSpell, itemData);
				uAttackSpell.Init(CurrentHero);
				yield return GameEngine.CoroutineRunner.Invoke(uAttackSpell.UseAttackSpell(CurrentHero, new List<IEntity>() { CurrentHero }));
			}
			else
			{
				Debug.Log("ShowLoot: Add item to inventory");
				var addResult = rewardModule.AddItem(loot, currentHero.InventoryId);

				if (addResult == ITEM_ADD_RESULT.ItemAdded)
				{
					Debug.Log("ShowLoot: item added");
					if (itemData.IsQuestItem)
					{
						AnalyticsManager.RewardQuestItem(itemData.AnalyticId);
					}
					else if (fromChest)
					{
						AnalyticsManager.LootFromInGameChest(itemData, loot.Quantity);
					}
					else
					{
						AnalyticsManager.LootFromMonsterOrReward(itemData, loot.Quantity);
					}
					

					yield return currentHero.UpdateItemAttackSpell();
					yield return Hud.ShowLoot(loot);
					OnLootAquiredByHero(currentHero, loot);
				}
				else if (addResult == ITEM_ADD_RESULT.NoSpace)
				{
					Debug.Log("ShowLoot: no space for item");
					yield return screenModule.LoadScreen(EScreen.FullInventoryPopup);
					ItemData selectedItemToScrap = null;

					var info = new FullInventoryPopupInfo();
					info.newItem = inventoryModule.GetItemData(loot.ItemId);
					info.itemChoices = new List<ItemData>();
					
					info.OnItemToScrapSelected = delegate (ItemData itemChoice)
					{
						selectedItemToScrap = itemChoice;
					};

					var currentHeroInventory = inventoryModule.GetItemsInInventory(currentHero.InventoryId);
					foreach (var it in currentHeroInventory)
					{
						// Equipment is always offered for scrapping; other items only if the hero
						// can use them or their item spell cannot be refunded.
						var isItemEquipment = (it.ItemData is Modules.Armory.EquipmentData);
						var canHeroWearItem = currentHero.CanUseItem(it.ItemData);

						// We need to consider shadow duplicate when this is not the last one
						if (it.ItemData.AttackSpellId != null && it.ItemData.AttackSpellId != AttackSpellId.Invalid)
						{
							var f = currentHero.GetUsableItemAttackSpellById(it.ItemData.AttackSpellId);
							canHeroWearItem = canHeroWearItem || !f.CanBeRefund; 
						}

						if (isItemEquipment || canHeroWearItem)
							info.itemChoices.Add(it.ItemData);
					}

					Debug.Log("ShowLoot: no space for item -> show full inventory screen");
					yield return screenModule.ShowScreen(EScreen.FullInventoryPopup, info);

					// Waits a frame at a time, with no time limit, until the popup's callback
					// reports a choice.
					while (selectedItemToScrap == null)
					{
						yield return null;
					}

					screenModule.UnloadScreen(EScreen.FullInventoryPopup);


					var lootInfo = new LootInfo();
					// Choosing the new item scraps it once, and it is never added.
					if(selectedItemToScrap.Id == loot.ItemId)
					{
						lootInfo.Merge(rewardModule.Scrap(selectedItemToScrap.Id, CurrentHero.InventoryId));
						yield return StartCoroutine(ShowScrapLoot(lootInfo));
					}
					else
					{
						// Scraps and removes every copy of the chosen item: with 3 copies, the
						// loop runs for i = 1, 2, 3. ShowLoot is then tried again, and it can ask
						// once more if space is still short.
						int qntToScrap = inventoryModule.GetQuantity(selectedItemToScrap.Id, CurrentHero.InventoryId);
						for (int i = 1; i <= qntToScrap; i++)
						{
							lootInfo.Merge(rewardModule.Scrap(selectedItemToScrap.Id, CurrentHero.InventoryId));
							inventoryModule.RemoveItemFromInventory(selectedItemToScrap.Id, currentHero.InventoryId, 1, false);
						}

						yield return StartCoroutine(ShowScrapLoot(lootInfo));
						yield return StartCoroutine(ShowLoot(loot, fromChest));
					}
				}
			}
		}

		/// <summary>
		/// Adds every scrap result to the player inventory, not the hero's, before showing the loot
		/// screen once per item, each shown and hidden in turn.
		/// </summary>
		private IEnumerator ShowScrapLoot(LootInfo lootInfo)
		{
			var inventoryModule = GameEngine.Module<IInventoryModule>();
			Core.Interface.IScreenModule screenModule = GameEngine.Module<Core.Interface.IScreenModule>();
			yield return screenModule.LoadScreen(EScreen.ScrapLootScreen);
			ScrapLootScreenInfo scrapLootScreenInfo = new ScrapLootScreenInfo();

			foreach(var sCraplLoot in lootInfo.Items)
			{
				inventoryModule.AddItemToInventory(sCraplLoot.ItemId, inventoryModule.GetPlayerInventoryId(), sCraplLoot.Quantity);
			}

			foreach (var loot in lootInfo.Items)
			{
				
				scrapLootScreenInfo.itemLoot = loot;
				yield return screenModule.ShowScreen(EScreen.ScrapLootScreen, scrapLootScreenInfo);
				yield return screenModule.HideScreen(EScreen.ScrapLootScreen);
			}

			screenModule.UnloadScreen(EScreen.ScrapLootScreen);

		}

		public void ResetMonsterKilledInTurn()
		{
			monstersKilledInTurn.Clear();
			monsterLootReceived = false;
		}

		/// <summary>
		/// Draws lootToDraw times from the monster's table, stopping after one draw when the table
		/// has a single entry. With the hero alive in the hero phase, more items than lootToKeep
		/// and no loot yet this turn, a popup lets the player choose. Quest items are always shown;
		/// a non-quest item only until the first one this turn. Example: draw 2, keep 1, 2 items
		/// gives the popup; a second kill that turn shows only quest items.
		/// </summary>
		private IEnumerator LootKilledMonster(BaseCharacter monster)
		{
			var reward = monster.KillReward;
			Debug.Log("Loot table : " + (reward.LootTable !=  null? reward.LootTable.name : "None for " + monster.Id));
			int lootToDraw = CurrentHero.GetStat(EStat.LootToDraw);
			int lootToKeep = CurrentHero.GetStat(EStat.LootToKeep);
			Debug.Log("Loot to Draw : " + lootToDraw + " / Loot to Keep : " + lootToKeep);
			if (reward.LootTable != null)
			{
				var rewardModule = GameEngine.Module<IRewardModule>();
				var inventoryModule = GameEngine.Module<IInventoryModule>();

				var lootInfo = new LootInfo();
				for (int i = 0; i < lootToDraw; i++)
				{
					var regularLoot = rewardModule.GetLootFromLootTable(reward.LootTable);
					Debug.Log("Loot item : " + regularLoot.Items[0].ItemId);
					lootInfo.Merge(regularLoot);
					if(reward.LootTable.ItemProbabilities.Count == 1)
					{
						break;
					}
				}

				// Outside the hero phase or with the current hero dead, only quest items are
				// given.
				if (!CurrentHero.IsDead() && currentPhase is HeroPhase)
				{
					int totalQuantity = lootInfo.TotalItemQuantity;
					if (totalQuantity > lootToKeep && !monsterLootReceived)
					{
						Debug.Log("Loot Bardic Lore case (2 items)");
						var popupInfo = new SelectItemPopupInfo();
						popupInfo.lootInfo = lootInfo;
						popupInfo.lootToKeep = lootToKeep;
						LootInfo selectedLoot = null;

						popupInfo.OnLootSelected = delegate (LootInfo loot)
						{

							selectedLoot = loot;
						};
						var hudScreen = GameEngine.Module<IScreenModule>().GetScreen<HudScreen>(EScreen.Hud);

						hudScreen.ShowLootSelection(popupInfo);
						while (selectedLoot == null)
						{
							yield return null;
						}

						lootInfo = selectedLoot;

						hudScreen.HideLootSelection();
					}


					Debug.Log("Loot show loot time");
					foreach (var item in lootInfo.Items)
					{
						var itemData = inventoryModule.GetItemData(item.ItemId);
						if (itemData.IsQuestItem || !monsterLootReceived)
						{
							if(!itemData.IsQuestItem)
							{
								monsterLootReceived = true;
							}
							yield return ShowLoot(item, false);
						}
						// The inventory is saved after each drawn item, whether or not it was
						// shown.
						inventoryModule.SaveInventory();
					}

				}
				else
				{
					foreach (var item in lootInfo.Items)
					{
						var itemData = inventoryModule.GetItemData(item.ItemId);
						if (itemData.IsQuestItem)
						{
							yield return ShowLoot(item, false);
						}
					}
				}
			}
		}

		/// <summary>
		/// Loots the turn's kills in kill order, then empties the list. A death during this loop
		/// would change the list being walked, which List&lt;T&gt; stops with an exception.
		/// </summary>
		public IEnumerator LootKilledMonsters()
		{
			foreach (var monster in monstersKilledInTurn)
			{
				yield return LootKilledMonster(monster);
			}

			monstersKilledInTurn.Clear();
		}

		public bool Win
		{
			get
			{
				return win;
			}


			set
			{
				win = value;
			}
		}

		public bool GameOver
		{
			get
			{
				return gameOver;
			}


			set
			{
				gameOver = value;
			}
		}

		/// <summary>
		/// Returns a copy, so callers cannot change the recorded chests.
		/// </summary>
		public List<ERarity> ChestOpened
		{
			get
			{
				return new List<ERarity>(chestOpened);
			}
		}

		public string LastPlayedAmbience
		{
			get
			{
				return lastPlayedAmbience;
			}
		}

		/// <summary>
		/// Returns the live list, which CreatePhase replaces on Game_Over and Hero_Positioning.
		/// </summary>
		public List<EntityId> NextMonsterSpawn
		{
			get
			{
				return nextMonsterSpawn;
			}
		}

		public void AddOpenedChest(ERarity chestRarity)
		{
			chestOpened.Add(chestRarity);
		}

		/// <summary>
		/// Pending spells are played first in, first out.
		/// </summary>
		private List<SpellCardWithPosition> pendingSpellsId = new List<SpellCardWithPosition>();
		public IEnumerator ActivatePendingSpells()
		{
			var db = GameEngine.Module<IDatabasesHolder>();
			while (pendingSpellsId.Count > 0)
			{
				var scwp = pendingSpellsId[0];
				var eRequest = GameEngine.Module<IEntityModule>().GetEntityRequest("EncounterFakeEntity");
				yield return eRequest;
				var fakeEntity = eRequest.entity;
				fakeEntity.Position = scwp.position;
				var request = db.GetSpellCardRequest(scwp.id, null);
				yield return request;
				if (scwp.source != null)
				{
					request.spellCard.Source = scwp.source;
				}
				else
				{
					request.spellCard.Source = fakeEntity;
				}
				if(OnSpellCardCast != null)
				{
					OnSpellCardCast(scwp, (BaseSpellCard)request.spellCard);
				}
				yield return request.spellCard.PlaySpell();
				pendingSpellsId.RemoveAt(0);
			}
		}

		public void AddPendingSpellId(SpellCardWithPosition scwp)
		{
			pendingSpellsId.Add(scwp);
		}

		public void AddPendingSpellsId(List<SpellCardWithPosition> scwps)
		{
			pendingSpellsId.AddRange(scwps);
		}

		/// <summary>
		/// Lists every boss first, dead or alive, then the current hero's living monsters and their
		/// same-id living kin under any hero, logging the ids that will play.
		/// </summary>
		public List<BaseMonster> GetMonsterListVilainPhase()
		{
			List<BaseMonster> temp = new List<BaseMonster>();
			foreach (var boss in bossesVillainPhase)
			{
				temp.Add(boss as BaseMonster);
			}
			foreach (var monster in CurrentHero.Monsters)
			{
				if (!temp.Contains(monster as BaseMonster) && !(monster as BaseMonster).IsDead())
				{
					temp.Add(monster as BaseMonster);
					List<IEntity> linkedMonsters = GetMonstersEntity(monster.Id);
					foreach (var linkedMonster in linkedMonsters)
					{
						if (!temp.Contains(linkedMonster as BaseMonster) && !(linkedMonster as BaseMonster).IsDead())
						{
							temp.Add(linkedMonster as BaseMonster);
						}
					}
				}
			}

			Debug.Log("---WILL PLAY---");
			foreach (var baseMonster in temp)
			{
				Debug.Log(baseMonster.Id);
			}
			Debug.Log("---------------");

			return temp;
		}

		public List<EntityId> GetMonstersToSpawn(int amount, List<EntityId> forbiddenMonsters)
		{
			return monsterSpawner.GetMonstersToSpawn(amount, forbiddenMonsters);
		}

		public List<EntityId> GetMonstersToSpawn(int amount)
		{
			return monsterSpawner.GetMonstersToSpawn(amount);
		}

		/// <summary>
		/// Lists every monster under each hero plus the unlinked ones; villains added through
		/// AddMonsterToCurrentHero are not in these lists.
		/// </summary>
		public List<IEntity> GetAllMonstersSpawned()
		{
			List<IEntity> temp = new List<IEntity>();
			foreach (var monsterPerHeroKpv in monsterPerHero)
			{
				temp.AddRange(monsterPerHeroKpv.Value);
			}

			temp.AddRange(unlinkedMonsters);

			return temp;
		}

		/// <summary>
		/// Returns the live list for the current hero; a null CurrentHero makes the dictionary
		/// indexer throw.
		/// </summary>
		public List<IEntity> GetMonstersLinkedToCurrentHero()
		{
			return monsterPerHero[CurrentHero];
		}

		private List<IEntity> unlinkedMonsters = new List<IEntity>();



		public void AddNextMonsterSpawn(EntityId monsterId)
		{

			nextMonsterSpawn.Add(monsterId);
		}

		/// <summary>
		/// Adds the rules to both the draw system and the spawner's copy; before
		/// InitializeMonsterRandomSystem has run, the rules are dropped.
		/// </summary>
		public void AddRules(List<IDrawRule<EntityId>> rules)
		{
			if (randomMonsterSystem != null)
			{
				randomMonsterSystem.AddRules(rules);
				monsterSpawner.AddRules(rules);
			}
		}


		/// <summary>
		/// Copies the invocation list before running each subscriber's coroutine in order, so a
		/// subscriber that unsubscribes itself, as AcererakSecondPhasePreVillainTurn does, does not
		/// disturb the loop.
		/// </summary>
		private IEnumerator PreVilainPhaseRoutine()
		{
			if (OnPreVilainPhase == null)
			{
				yield break;
			}

			var toInvoke = OnPreVilainPhase.GetInvocationList();
			foreach (var call in toInvoke)
			{
				yield return (IEnumerator)call.DynamicInvoke();
			}
		}

		private bool isPaused = false;
		/// <summary>
		/// Holds the time scales to restore after pauses; a pause pushes only when time is running.
		/// </summary>
		private Stack<float> timeScaleStack = new Stack<float>();

		private bool isLevelUpLoading = false;

		private Queue<LevelUpScreenInfo> levelUpsToShow = new Queue<LevelUpScreenInfo>();

		/// <summary>
		/// Pauses, queues the level-up screen, and on the screen's done callback dismisses it.
		/// </summary>
		private void OnLevelUp(int level, List<PlayerProgressionReward> rewards)
		{
			TogglePause(true);

			GameEngine.CoroutineRunner.Invoke(ShowLevelUpScreen(level, rewards, () =>
			{
				HideLevelUpScreen();
			}));
		}

		/// <summary>
		/// Example: at scale 1.5 a pause pushes 1.5 and sets 0; a second pause while at 0 pushes
		/// nothing; the first unpause restores 1.5, and an unpause with an empty stack sets 1.
		/// </summary>
		private void TogglePause(bool isPaused)
		{
			this.isPaused = isPaused;

			if (isPaused && Time.timeScale != 0)
			{
				timeScaleStack.Push(Time.timeScale);
				Time.timeScale = 0;
			}
			else if (!isPaused)
			{
				Time.timeScale = timeScaleStack.Count > 0 ? timeScaleStack.Pop() : 1;
			}
		}

		/// <summary>
		/// Only opens the menu, and only if it is not already showing; closing goes through the
		/// screen's close request.
		/// </summary>
		public void TogglePauseMenu()
		{
			if (isPauseMenuShowing == false)
			{
				isPauseMenuShowing = true;
				StartCoroutine(ShowPauseMenu());
			}
		}

		/// <summary>
		/// Queues every level-up, but loads and shows the screen only for the first while none is
		/// loaded; later entries are shown by HideLevelUpScreen.
		/// </summary>
		private IEnumerator ShowLevelUpScreen(int level, List<PlayerProgressionReward> rewards, System.Action onDone)
		{
			var info = new LevelUpScreenInfo
			{
				rewards = rewards,
				OnDone = onDone,
				Level = level
			};
			levelUpsToShow.Enqueue(info);
			if (isLevelUpLoading == false && !screenModule.IsScreenLoaded(EScreen.LevelUpScreen))
			{
				isLevelUpLoading = true;
				yield return screenModule.LoadScreen(EScreen.LevelUpScreen);

				yield return screenModule.ShowScreen(EScreen.LevelUpScreen, levelUpsToShow.Peek());
			}
		}

		/// <summary>
		/// Dismisses the head entry: if others remain, the screen moves to the next one; the last
		/// dismissal unpauses, unloads the screen and allows a new load.
		/// </summary>
		private void HideLevelUpScreen()
		{
			levelUpsToShow.Dequeue();
			if (levelUpsToShow.Count == 0)
			{
				TogglePause(false);
				screenModule.UnloadScreen(EScreen.LevelUpScreen);
				isLevelUpLoading = false;
			}
			else
			{
				var levelUpScreen = screenModule.GetScreen<LevelUpScreen>(EScreen.LevelUpScreen);
				levelUpScreen.ShowNextLevel(levelUpsToShow.Peek());
			}
		}

		/// <summary>
		/// The pause is applied after the show request, not after the screen has finished showing.
		/// </summary>
		private IEnumerator ShowPauseMenu()
		{
			yield return screenModule.LoadScreen(EScreen.PauseMenu);

			var pauseMenuScreen = screenModule.GetScreen<PauseMenuScreen>(EScreen.PauseMenu);
			pauseMenuScreen.OnCloseRequest += PauseMenuScreenOnOnCloseRequest;
			screenModule.ShowScreen(EScreen.PauseMenu);

			TogglePause(true);
		}

		private void PauseMenuScreenOnOnCloseRequest(Action callback)
		{
			TogglePause(false);

			var pauseMenuScreen = screenModule.GetScreen<PauseMenuScreen>(EScreen.PauseMenu);
			pauseMenuScreen.OnCloseRequest -= PauseMenuScreenOnOnCloseRequest;
			screenModule.UnloadScreen(EScreen.PauseMenu);
			isPauseMenuShowing = false;

			if (callback != null)
			{
				callback();
			}
		}


		/// <summary>
		/// Pauses before the narrative screen starts loading, and the close handler unpauses.
		/// </summary>
		public void ShowNarrative(Narrative narrative, float delay)
		{
			TogglePause(true);
			CoroutineRunner.Invoke(ShowNarrativeScreen(narrative, delay));
		}

		public void UnloadNarrative()
		{
			NarrativeScreenOnOnCloseRequest();
		}

		/// <summary>
		/// If a narrative is already showing it logs a warning and waits a frame, then loads, sets
		/// up and shows the screen anyway.
		/// </summary>
		private IEnumerator ShowNarrativeScreen(Narrative narrative, float delay)
		{
			if (isNarrativeScreeenShowing)
			{
				Debug.LogWarning("GamePhasesModule: ShowNarrative - A narrative screen is already displayed, there should not be another one.");
				yield return null;
			}

			isNarrativeScreeenShowing = true;

			yield return screenModule.LoadScreen(EScreen.Narrative);

			var narrativeScreen = screenModule.GetScreen<NarrativeScreen>(EScreen.Narrative);
			narrativeScreen.OnCloseRequest += NarrativeScreenOnOnCloseRequest;
			narrativeScreen.InitScreen(narrative, delay);
			screenModule.ShowScreen(EScreen.Narrative);
		}

		/// <summary>
		/// The flag check makes a second close, whether from the screen or UnloadNarrative, do
		/// nothing, so the screen is unloaded and time unpaused once.
		/// </summary>
		private void NarrativeScreenOnOnCloseRequest()
		{
			if (!isNarrativeScreeenShowing) return;
			isNarrativeScreeenShowing = false;
			var narrativeScreen = screenModule.GetScreen<NarrativeScreen>(EScreen.Narrative);
			narrativeScreen.OnCloseRequest -= NarrativeScreenOnOnCloseRequest;
			screenModule.UnloadScreen(EScreen.Narrative);
			TogglePause(false);
		}

		/// <summary>
		/// Only the level-up subscription made in Initialize_Internal is undone here.
		/// </summary>
		public override void Dispose()
		{
			progressionModule.PlayerProgression.OnLevelUp -= OnLevelUp;
		}

		/// <summary>
		/// Stops current music, plays the intro, and waits until it is ready so its length can be
		/// read. It then starts the loop delayed by that length minus the fade: an 8 second intro
		/// with a 0.2 fade starts the loop at 7.8 seconds. Both ids are recorded so StopMusic stops
		/// both, and bossIn ends up pointing at the loop.
		/// </summary>
		public IEnumerator StartBossMusic()
		{
			StopMusic();
			var soundModule = GameEngine.Module<ISoundModule>();
			float fadeValue = 0.2f;
			var music = "MUSIC_BossFight_In";
			lastPlayedMusics.Add(music);
			bossIn = soundModule.PlaySound(new SoundId( music), new SoundArguments()
			{
				delayBeforeActivation = 0f,
				fadeDuration = fadeValue
			});

			while(!bossIn.IsInit)
			{
				yield return null;
			}
			var delay = bossIn.ClipDuration - fadeValue;
			
			music = musicBossLoopId;
			lastPlayedMusics.Add(music);
			bossIn = soundModule.PlaySound(new SoundId(music), new SoundArguments()
			{
				delayBeforeActivation = delay,
				fadeDuration = fadeValue,
				fadeOutDuration = 1.5f
			});
		}

		/// <summary>
		/// Returns true only if a listener received the game-over call.
		/// </summary>
		public bool OnGameOver(bool win)
		{
			if(OnGameOverOccured != null)
			{
				OnGameOverOccured(win);
				return true;
			}
			return false;

		}

		public event Action<bool> OnGameOverOccured;

		public void SetSpecificSquareClick(SquareId id)
		{
			squareRaySelector.SetSpecificSquareClick(id);
		}

		public void ToggleBoardInputLock(bool isLocked)
		{
			squareRaySelector.ToggleBoardInputLock(isLocked);
		}

		/// <summary>
		/// Collects each hero found on any of the starting tile's tiles, counting each once, and
		/// returns true when that count equals the hero count.
		/// </summary>
		public bool AreAllHeroOnStartingTile()
		{
			var boardModule = GameEngine.Module<IBoardModule>();

			var heroes = new List<BaseHero>();
			foreach (var tileId in startingTileId.Tiles)
			{
				var entitiesOnTile = boardModule.GetEntityOnTile(tileId);
				if (entitiesOnTile == null || entitiesOnTile.Count <= 0)
					continue;
				foreach (var hero in Heroes)
				{
					if (heroes.Contains(hero))
						continue;
					if (entitiesOnTile.Contains(hero))
						heroes.Add(hero);
				}
			}

			return heroes.Count == this.heroes.Count;
		}

		public bool IsMonsterDeadAnimationInProgress()
		{
			return monsterDeathCount != 0;
		}

		/// <summary>
		/// Adds each hero's gold multiplier stat to a base of 100, as percentages: stats 10 and 25
		/// give 135, returned as 1.35.
		/// </summary>
		public float GetHeroGoldMultiplier()
		{
			float multiplier = 100f;
			foreach (var hero in heroes)
			{
				multiplier += hero.GetStat(EStat.GoldMultiplier);
			}

			return multiplier / 100f;
		}
	}
}
