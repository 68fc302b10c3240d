/*
 * Builds a small board game for phase rules that shipped content lacks. The constructor writes one
 * local bundle, the shared Common members followed by the subclass's assets, then starts the
 * engine, adds the modules one by one and lays the starting tile from the Adventure asset. The
 * board and phases fields keep those module instances for the helpers and tests. Spawn loads an
 * entity through the entity module and places it through the board. PlayHero then writes a party
 * straight into the phases module's private heroes and heroIndex fields, so a test can act as that
 * hero without a real turn order.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Achievement;
using Modules.Armory;
using Modules.Board;
using Modules.Camera;
using Modules.Character;
using Modules.Database;
using Modules.Entity;
using Modules.GamePhases;
using Modules.GameSession;
using Modules.Inventory;
using Modules.Pool;
using Modules.Progression;
using Modules.Quest;
using Modules.Save;
using Modules.Screen;
using Modules.Sound;
using Modules.Vfx;
using Torrotor.Framework.AssetBundle;
using UnityEngine;

namespace Tests.Phases
{
    /// <summary>
    /// The modules a board game's phases call, built as GameEngine builds them, over one
    /// adventure's board whose starting tile is laid as GamePhasesModule.InitGame lays it, for the
    /// rules that no shipped content holds. Each test adds its rule's assets to the bundle.
    /// </summary>
    public abstract class PhasesGame : TestGame
    {
        /// <summary>
        /// JSON members shared by every subclass, placed inside the "$bundle" object ahead of the
        /// subclass's own; "$ref" names a child of the same object and assetName names another
        /// member of the "phases" bundle. Bolt always hits and applies 2 damage on a hit or a crit.
        /// Start and Crypt are both 4 by 4 tiles of 16 empty squares, matching tileLength 4, and
        /// Crypt is the Dungeon's safety tile. The Adventure starts on Start and draws Collapse
        /// with probability 1. The HeroConfigs, spells, progression and stats pieces are spliced in
        /// as strings.
        /// </summary>
        private static readonly string Common = @"
  ""SaveModuleConfig"": {""$type"": ""SaveModuleConfig"", ""gameSaveId"": {""id"": ""Game""}},
  ""ScreenModuleConfig"": {""$type"": ""ScreenModuleConfig"", ""permanentScreens"": [], ""states"": [],
    ""screens"": [{""screen"": ""Hud"", ""prefab"": {""assetBundle"": ""phases"", ""assetName"": ""Hud""}},
      {""screen"": ""SaveSpinner"", ""prefab"": {""assetBundle"": ""phases"", ""assetName"": ""SaveSpinner""}}]},
  ""SaveSpinner"": {""$type"": ""GameObject"", ""name"": ""SaveSpinner"", ""components"": [{""$type"": ""SaveSpinner"", ""spinner"": {""$ref"": ""Spinner""}}],
    ""children"": [{""name"": ""Spinner"", ""active"": false}]},
  ""Hud"": {""$type"": ""GameObject"", ""name"": ""Hud"", ""components"": [{""$type"": ""HudScreen"", ""floatingTextSystem"": {""$ref"": ""Texts""}, ""powerSelector"": {""$ref"": ""Powers""}}],
    ""children"": [{""name"": ""Texts"", ""components"": [{""$type"": ""FloatingTextSystem"", ""itemPrefab"": ""FloatingText""}]},
      {""name"": ""Powers"", ""components"": [{""$type"": ""PowerSelector""}]}]},
  " + FloatingTextAsset + @"
  " + CameraAssets("phases") + @"
  " + DatabasesAssets("phases") + @"
  ""Statuses"": {""$type"": ""StatusDatabase"", ""database"": []},
  ""SoundModuleConfig"": {""$type"": ""SoundModuleConfig"", ""sounds"": []},
  ""VfxModuleConfig"": {""$type"": ""VfxModuleConfig"", ""vfxDatabase"": {""assetBundle"": ""phases"", ""assetName"": ""Vfxs""}, ""autoPool"": false},
  ""Vfxs"": {""$type"": ""VfxDatabase"", ""vfxdatas"": [
    {""id"": ""FX_Border"", ""prefab"": {""assetBundle"": ""phases"", ""assetName"": ""FX""}, ""duration"": 0},
    {""id"": ""FX_Explore"", ""prefab"": {""assetBundle"": ""phases"", ""assetName"": ""FX""}, ""duration"": 0}]},
  ""FX"": {""$type"": ""GameObject"", ""name"": ""FX""},
  ""Bolt"": {""$type"": ""GameObject"", ""name"": ""Bolt"",
    ""components"": [{""$type"": ""AttackSpell"", ""id"": {""id"": ""Bolt""}, ""autoHit"": true, ""targetValidation"": [], ""baseEffects"": [], ""missEffects"": [],
      ""hitEffects"": [{""$ref"": ""Damage""}], ""critEffects"": [{""$ref"": ""Damage""}]}],
    ""children"": [{""name"": ""Damage"", ""components"": [{""$type"": ""ApplyDamage"", ""entity"": ""Target"", ""damage"": 2}]}]},
  ""Fake"": {""$type"": ""GameObject"", ""name"": ""Fake"", ""components"": [
    {""$type"": ""BaseEntity"", ""id"": {""id"": ""EncounterFakeEntity""}, ""teamId"": {""id"": ""Monsters""}, ""type"": ""Marker"", ""genericToolTipInfos"": {}}]},
  ""BoardModuleConfig"": {""$type"": ""BoardModuleConfig"", ""tilesDatabase"": ""Tiles"", ""tileLength"": 4, ""squareLength"": 1,
    ""tileWeightRefreshRate"": 0, ""tileWeightOnDrawReduceWeight"": 0,
    ""safetyTileEntry"": [{""environment"": ""Dungeon"", ""safetyTile"": {""id"": ""Crypt""}}], ""tileSeparationVfx"": {""id"": ""FX_Border""}, ""tileExplorationVfx"": {""id"": ""FX_Explore""}},
  ""Tiles"": {""$type"": ""TileDatabase"", ""tiles"": [{""id"": {""id"": ""Start""}, ""data"": ""StartTile""}, {""id"": {""id"": ""Crypt""}, ""data"": ""CryptTile""}]},
  ""StartTile"": {""$type"": ""TileData"", ""tileEnvironment"": ""Dungeon"", ""type"": ""Special"", ""dimension"": {""xValue"": 4, ""yValue"": 4},
    ""encounters"": [], ""visual"": [], ""squares"": [
    {""entities"": []}, {""entities"": []}, {""entities"": []}, {""entities"": []}, {""entities"": []}, {""entities"": []}, {""entities"": []}, {""entities"": []},
    {""entities"": []}, {""entities"": []}, {""entities"": []}, {""entities"": []}, {""entities"": []}, {""entities"": []}, {""entities"": []}, {""entities"": []}]},
  ""CryptTile"": {""$type"": ""TileData"", ""tileEnvironment"": ""Dungeon"", ""type"": ""Classic"", ""difficulty"": ""Normal"", ""drawProbality"": 1, ""dimension"": {""xValue"": 4, ""yValue"": 4},
    ""encounters"": [], ""visual"": [], ""squares"": [
    {""entities"": []}, {""entities"": []}, {""entities"": []}, {""entities"": []}, {""entities"": []}, {""entities"": []}, {""entities"": []}, {""entities"": []},
    {""entities"": []}, {""entities"": []}, {""entities"": []}, {""entities"": []}, {""entities"": []}, {""entities"": []}, {""entities"": []}, {""entities"": []}]},
  ""Adventure"": {""$type"": ""GameObject"", ""name"": ""Adventure"", ""components"": [
    {""$type"": ""AdventureSetup"", ""environment"": ""Dungeon"", ""startingTile"": {""id"": ""Start""}, ""rulesPerDifficulty"": [], ""requiredTiles"": [],
      ""encounterProbabilityTable"": {""$type"": ""EncounterProbabilityTable"", ""encountersTables"": [{""difficulty"": ""Normal"",
        ""encountersProbability"": [{""encounterId"": {""id"": ""Collapse""}, ""drawProbability"": 1, ""occurenceCount"": 1}]}]}}]},
  ""EntityModuleConfig"": {""$type"": ""EntityModuleConfig"", ""monsterConfigs"": [],
    ""heroConfigs"": " + HeroConfigs + @",
    ""entityDatabase"": {""assetBundle"": ""phases"", ""assetName"": ""Entities""}},
  " + NoSpellsAsset + @"
  ""AchievementModuleConfig"": {""$type"": ""AchievementModuleConfig""},
  ""ArmoryModuleConfig"": {""$type"": ""ArmoryModuleConfig"", ""heroConfig"": [], ""craftingConfig"": {""autoSuccesPercent"": 100, ""rarityCosts"": []}},
  " + ProgressionAsset + @"
  ""GameSessionModuleConfig"": {""$type"": ""GameSessionModuleConfig""},
  ""GamePhasesModuleConfig"": {""$type"": ""GamePhasesModuleConfig""},
  " + HeroStatsAsset + @"
  ""ArtusCimber"": {""$type"": ""GameObject"", ""name"": ""ArtusCimber"", ""components"": [
    {""$type"": ""StatsSystem"", ""defaultStatsSets"": [""HeroStats""]},
    {""$type"": ""BaseHero"", ""id"": {""id"": ""ArtusCimber""}, ""teamId"": {""id"": ""Heroes""}, ""type"": ""Hero"", ""occupySquare"": true, ""blockMovement"": ""Enemy"", ""genericToolTipInfos"": {}}]},
";

        /// <summary>
        /// Held as the concrete module types so tests can call SetupBoard, CreateStartingTile and
        /// ActivatePendingSpells, and so PlayHero's reflection writes into the same instance the
        /// engine uses.
        /// </summary>
        protected readonly BoardModule board;
        protected readonly GamePhasesModule phases;

        /// <summary>
        /// The AdventureSetup on the instantiated Adventure object, set once by the constructor and
        /// passed to SetupBoard.
        /// </summary>
        protected AdventureSetup Adventure { get; }

        /// <param name="assets">The job's own assets, JSON members of the bundle: the Entities,
        /// AttackSpells, SpellCards and InventoryModuleConfig assets and what they name.</param>
        protected PhasesGame(string assets) : base("phases")
        {
            SignIn();
            // The bundle is written before StartEngine, so every Asset lookup after it resolves
            // against Common plus the subclass's assets.
            WriteLocalCopy("{\"$bundle\": {" + Common + assets + "}}");
            StartEngine();

            // In GameEngine's order, the modules the phases call; a new game in the first slot
            // gives each hero an inventory, before the modules that would reload their progress.
            var save = (SaveModule)Add<ISaveModule>(new SaveModule(Asset("SaveModuleConfig")));
            Add<IScreenModule>(new ScreenModule(Asset("ScreenModuleConfig")));
            // Run drives the coroutine to its end, so the SaveSpinner screen is loaded before the
            // next module is added.
            Run(GameEngine.Module<IScreenModule>().LoadScreen(EScreen.SaveSpinner));
            Add<IInventoryModule>(new InventoryModule(Asset("InventoryModuleConfig")));
            Add<IArmoryModule>(new ArmoryModule(Asset("ArmoryModuleConfig")));
            // Sits after the inventory and armory modules and before the entity and progression
            // ones, as the comment above requires; moving it changes which modules see the fresh
            // slot.
            SelectNewSlot(save);
            Add<IEntityModule>(new EntityModule(Asset("EntityModuleConfig")));
            Add<IProgressionModule>(new ProgressionModule(Asset("ProgressionModuleConfig")));
            Add<IDatabasesHolder>(new DatabasesHolder(Asset("DatabasesHolderConfig")));
            Add<IPoolModule>(new PoolModule());
            Add<ISoundModule>(new SoundModule(Asset("SoundModuleConfig")));
            Add<IVfxModule>(new VfxModule(Asset("VfxModuleConfig")));
            board = (BoardModule)Add<IBoardModule>(new BoardModule(Asset("BoardModuleConfig")));
            Register<IGameSessionModule>(new GameSessionModule(Asset("GameSessionModuleConfig")));
            phases = (GamePhasesModule)Add<IGamePhasesModule>(new GamePhasesModule(Asset("GamePhasesModuleConfig")));
            Add<ICameraModule>(new CameraModule(Asset("CameraModuleConfig")));
            // Achievements only look at a natural 20, which no roll here gives.
            Register<IAchievementModule>(new AchievementModule(Asset("AchievementModuleConfig")));
            // The Hud is loaded only after every module, the camera included, has been added.
            Run(GameEngine.Module<IScreenModule>().LoadScreen(EScreen.Hud));

            // As GamePhasesModule.InitGame sets the board up.
            IAssetRequest<GameObject> adventure = GameEngine.AssetBundleModule.GetAsset<GameObject>(Asset("Adventure"));
            // The asset request is run to completion before its Asset is read and instantiated.
            Run(adventure);
            Adventure = Object.Instantiate(adventure.Asset).GetComponent<AdventureSetup>();
            board.SetupBoard(Adventure);
            GameEngine.Module<IEntityModule>().SetupEntityContainer();
            // Subscribed before CreateStartingTile, so the starting tile's entities are created
            // too; Run finishes each tile's creation coroutine inside the event.
            board.OnTileCreation += tiles => Run(tiles.CreateEntitiesOnTile());
            board.CreateStartingTile();
        }

        /// <summary>Spawns the entity on the square, as GamePhasesModule.SpawnEntity places it.</summary>
        protected T Spawn<T>(string id, SquareId square) where T : class, IEntity
        {
            // The request is run to completion before its entity is read.
            IEntityRequest request = GameEngine.Module<IEntityModule>().GetEntityRequest(new EntityId(id));
            Run(request);
            IEntity entity = request.entity;
            // The world position is set from the square before the board registers the entity
            // there.
            entity.Position = board.GetPositionFromSquareId(square);
            // The board may hand back no entry routine; a null means there is nothing to run.
            System.Func<IEnumerator> entered = board.SpawnEntityOnSquare(square, entity);
            if (entered != null)
                Run(entered());
            // Null when the spawned entity is not a T.
            return entity as T;
        }

        /// <summary>
        /// The party of one hero in play with its turn, and any others given, as
        /// CreateHeroesWithInitiative and SelectNextHero leave the module.
        /// </summary>
        protected BaseHero PlayHero(SquareId square, params BaseHero[] others)
        {
            // The hero is always ArtusCimber, spawned on the given square, and goes first in the
            // party, ahead of the others in the order given.
            BaseHero hero = Spawn<BaseHero>("ArtusCimber", square);
            var party = new List<BaseHero> { hero };
            party.AddRange(others);
            // Private fields set by name: if one is renamed, GetField returns null and SetValue
            // throws a NullReferenceException.
            typeof(GamePhasesModule).GetField("heroes", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(phases, party);
            // Index 0 makes the spawned hero the current one.
            typeof(GamePhasesModule).GetField("heroIndex", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(phases, 0);
            return hero;
        }
    }
}
