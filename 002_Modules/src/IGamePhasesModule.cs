/*
 * Game phases module contract: the central game-flow interface. It loads and unloads a game with
 * coroutines, tracks the current hero and current IPhase, and moves between phases. It assigns
 * monsters to heroes or to the villain phase, spawns entities on squares, and manages loot,
 * healing surges and pause. Events report phase changes, spawns, tile discovery, loot and game
 * over. Most long operations return IEnumerator or Coroutine, so callers drive them from Unity
 * coroutines.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Core.Enum;
using Modules.Board;
using Modules.AttackSpell;
using Modules.Character;
using Core.Interface;
using Core.DataTypes;
using Modules.Quest;
using Modules.SpellCard;
using Modules.Reward;
using Modules.GamePhases;
using Util.Weight;
using Modules.Entity;

public interface IGamePhasesModule : IBaseModule
{
    GridManager GridManager { get; }

    event Action<IPhase> OnPhaseStart;
    event Action<IPhase> OnPhaseEnd;
    /// <summary>
    /// OnPreVilainPhase, OnEntitySpawn and OnEncounterSpawn are Func events. When several handlers
    /// are attached, invoking the delegate returns only the last handler's result, so a raiser that
    /// needs every answer must walk the invocation list.
    /// </summary>
    event Func<IEnumerator> OnPreVilainPhase;
    event Action<SpellCardWithPosition, BaseSpellCard> OnSpellCardCast;
    event Action<IEntity, int> OnInitiativeRollLog;
    event Action<BaseHero, int> OnHealingSurgeQuantityChanged;
    event Action<List<InitiativeThrow>> OnInitiativeDraw;
    event Func<IEntity, bool> OnEntitySpawn;
    event Action<BaseMonster> OnAllMonstersSpawn;
    event Func<bool, bool> OnEncounterSpawn;
    event Action<BaseCharacter> OnMonsterSpawn;
    event Action<BaseMonster> OnMonsterDefeated;
    event Action<TileCreated, bool> OnTileDiscovered;
    event Action OnHeroesPositioningOver;
    event Action<BaseHero, ItemLoot> OnLootAquiredByHero;
    event Action<bool> OnGameOverOccured;

    /// <summary>
    /// InitGame and UnloadGame are IEnumerator coroutines and only run when driven, for example by
    /// being yielded. StartGame is an ordinary call.
    /// </summary>
    IEnumerator InitGame(AdventureSetup adventureSetup, GameObject root);
    void StartGame();
    IEnumerator UnloadGame();

    /// <summary>
    /// Two overloads answer the same side question, one from two entities and one from two team
    /// ids. The result is an EEntitySide, a Flags enum.
    /// </summary>
    EEntitySide GetAlignement(IEntity e1, IEntity e2);
    EEntitySide GetAlignement(TeamId team1, TeamId team2);

    int HealingSurgeNb { get; }
    bool HeroCanMove { get; set; }
    bool HeroCanDoAction { get; set; }
    int MaxMoveActionSpentPerInstance { get; }

    IEnumerator StartBossMusic();

    /// <summary>
    /// The ReadOnlyCollection properties let callers read items without adding or removing any
    /// through them.
    /// </summary>
    ReadOnlyCollection<Material> MoveSquareMaterial { get; }
    ReadOnlyCollection<Color> MoveHighlightColor { get; }

    ReadOnlyCollection<BaseHero> Heroes { get; }
    ReadOnlyCollection<IEntity> Bosses { get; }

    IEnumerator ShowLoot(ItemLoot loot, bool fromChest = false);

    HudScreen Hud { get; }

    /// <summary>
    /// SetPhase is a coroutine, while CurrentPhase exposes the active IPhase.
    /// </summary>
    IEnumerator SetPhase(EPhase phase);
    void SelectNextHero();
    void ResetMonsterKilledInTurn();

    BaseHero CurrentHero { get; }

    IPhase CurrentPhase { get; }

    /// <summary>
    /// These permission flags can be both read and written by callers.
    /// </summary>
    bool CanEndTurn { get; set; }
    bool CanConfirm { get; set; }
    bool CanQuit { get; set; }

    bool IsPaused { get; }

    void OnHeroDied();
    void UseHealingSurge();
    void AddHealingSurgeQuantity(int quantity);
    void TogglePauseMenu();
    void ShowNarrative(Narrative narrative, float delay);
    void UnloadNarrative();

    SquareRaySelector SquareRaySelector { get; }
    void ActivateSquareSelector();
    void DeactivateSquareSelector();

    GamePhasesModuleConfig Config { get; }

    IEnumerator CreateHeroesWithInitiative();

    bool TileFoundInExplorationPhase { get; set; }
    bool SkipEncounter { get; set; }
    TileCreated LastCreatedTiles { get; set; }

    void NotifyOnTileDiscovered(TileCreated tiles);

    void AddMonsterToCurrentHero(List<IEntity> monsters);
    /// <summary>
    /// The index defaults to -1 when the caller gives no position.
    /// </summary>
    void AddMonsterToHero(BaseHero hero, List<IEntity> monsters, int index = -1);
    void AddMonstersToVillainPhase(List<IEntity> monsters);
    List<IEntity> GetMonstersOfVillainPhase(BaseHero currentHero);
    void RemoveMonstersFromPlayPhase(List<IEntity> monsters);

    /// <summary>
    /// DrawMonster only returns an id. SpawnEntity is the coroutine that places an entity on a
    /// square and passes it to the callback when one is given.
    /// </summary>
    EntityId DrawMonster();
    IEnumerator SpawnEntity(EntityId entityId, SquareId squareId, Action<IEntity> callback = null);

    List<IEntity> GetMonstersEntity(EntityId entityId);

    List<BaseHero> HeroToPlace { get; }

    IEnumerator FocusCameraOnPosition(Vector3 position);

    IEnumerator LootKilledMonsters();

    void AddNextMonsterSpawn(EntityId monsterId);

    bool Win { get; set; }
    bool GameOver { get; set; }

    List<EntityId> NextMonsterSpawn { get; }

    void SetEntityRotation(BaseEntity entity);

    void AddMonsterToUnlinked(IEntity monster);
    List<BaseMonster> GetMonsterListVilainPhase();

    List<ERarity> ChestOpened { get; }
    void AddOpenedChest(ERarity chestRarity);

    IEnumerator StartFirstHeroPhase();

    /// <summary>
    /// OnGameOver takes the win flag and returns a bool.
    /// </summary>
    bool OnGameOver(bool win);

    void AddPendingSpellId(SpellCardWithPosition scwp);

    IEnumerator ActivatePendingSpells();

    List<EntityId> GetMonstersToSpawn(int amount);
    /// <summary>
    /// This overload also takes ids passed as forbiddenMonsters, alongside the amount.
    /// </summary>
    List<EntityId> GetMonstersToSpawn(int amount, List<EntityId> forbiddenMonsters);
    List<IEntity> GetAllMonstersSpawned();
    List<IEntity> GetMonstersLinkedToCurrentHero();

    string LastPlayedAmbience { get; }
    
    /// <summary>
    /// Adds draw rules that work over EntityId values.
    /// </summary>
    void AddRules(List<IDrawRule<EntityId>> rules);

    void RegisterEntityForDestruction(IEntity entity);

    IEnumerator DemonMouthSwitchFlow(TileDesignId tileToCreate);
    IEnumerator StartAcererakSecondPhase();

    void StopMusic();

    /// <summary>
    /// The caller passes whether the tile is hard; the result is a bool.
    /// </summary>
    bool IsEncounterSpawnCanceled(bool isHardTile);

    void SetSpecificSquareClick(SquareId id);

    void ToggleBoardInputLock(bool isLocked);

    bool AreAllHeroOnStartingTile();
    bool IsMonsterDeadAnimationInProgress();

    float GetHeroGoldMultiplier();
}
