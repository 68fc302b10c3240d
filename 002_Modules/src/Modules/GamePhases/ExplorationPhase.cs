/*
 * Runs the exploration step of a turn. On entry it waits for the HUD and tutorial and tries to
 * draw a tile in a random explorable direction from the current hero's square. It then waits for
 * the new tiles, spawns and introduces monsters, and requests the villain or game-over phase. Tile
 * creation is event driven: ExploreSquare subscribes to the board's OnTileCreation before drawing,
 * and CreateTile unsubscribes, builds visuals and entities, records LastCreatedTiles and clears
 * isTileCreationInProgress, which StartPhase polls. ExplorationUtil performs the monster spawning
 * from LastCreatedTiles and the module's spawn queue.
 */
using Core;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Board;
using Modules.Character;
using Modules.Progression;
using Modules.Tutorial;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Modules.GamePhases
{
    public class ExplorationPhase : Phase
    {
        /// <summary>
        /// Raised at the end of CreateTile, and from StartPhase when no tile could be drawn.
        /// </summary>
        public Action OnTileDiscoveredEvent = delegate { };
        public Action OnNoTileDiscoveredEvent = delegate { };

        private IBoardModule boardModule;
        /// <summary>
        /// True from the moment a draw is requested until CreateTile finishes; StartPhase waits on
        /// it, and FreeExplorationPhase ignores clicks while it is set.
        /// </summary>
        protected bool isTileCreationInProgress = false;

        public ExplorationPhase(IGamePhasesModule gamePhasesModule) : base(gamePhasesModule)
        {
            boardModule = GameEngine.Module<IBoardModule>();
        }

        public override IEnumerator EnterPhase()
        {
            yield return base.EnterPhase();
            // Started without being awaited, so EnterPhase finishes while the phase keeps running
            // on the coroutine runner.
            GameEngine.CoroutineRunner.Invoke(StartPhase());
        }

        /// <summary>
        /// Read from the module on every access, so it follows changes of the current hero.
        /// </summary>
        BaseHero CurrentHero { get { return gamePhasesModule.CurrentHero; } }

        /// <summary>
        /// Both branches report the tutorial's MonsterSpawned event and end by requesting the next
        /// phase, with game over taking precedence over the villain phase. The next phase is
        /// requested without waiting, so this coroutine ends right after.
        /// </summary>
        IEnumerator StartPhase()
        {
            HudScreen hudScreen = GameEngine.Module<IScreenModule>().GetScreen<HudScreen>(EScreen.Hud);
            // The HUD phase switch is awaited before registering for tile events and notifying the
            // tutorial.
            yield return GameEngine.CoroutineRunner.Invoke(hudScreen.SetPhase(EPhase.Exploration_Phase));
            hudScreen.RegisterExplorationPhaseTileCreated(this);
            yield return GameEngine.Module<ITutorialModule>().NotifyTutorialEvent(ETutorialEvent.ExplorationPhaseStart);
            SquareId currentHeroSquareId = boardModule.GetSquareIdFromEntity(CurrentHero);
            if (ExploreRandomDirection(currentHeroSquareId))
            {
                gamePhasesModule.TileFoundInExplorationPhase = true;
                // The draw only starts tile creation; this waits until CreateTile has stored
                // LastCreatedTiles, which the monster spawning reads next.
                while (isTileCreationInProgress)
                {
                    yield return null;
                }
                ExplorationUtil explorationUtil = new ExplorationUtil();
                // Passing true makes heroes and the first villain turn to face each other as the
                // villains appear.
                yield return GameEngine.CoroutineRunner.Invoke(explorationUtil.SpawnMonstersOnNewTile(true));
                yield return GameEngine.Module<ITutorialModule>().NotifyTutorialEvent(ETutorialEvent.MonsterSpawned);
                if (gamePhasesModule.GameOver)
                {
                    GameEngine.CoroutineRunner.Invoke(gamePhasesModule.SetPhase(EPhase.Game_Over));
                }
                else
                {
                    GameEngine.CoroutineRunner.Invoke(gamePhasesModule.SetPhase(EPhase.Villain_Phase));
                }
            }
            else
            {
                if (OnNoTileDiscoveredEvent != null)
                {
                    OnNoTileDiscoveredEvent();
                }
                // Short pause after the no-tile notice before the flag is cleared and the turn
                // moves on.
                yield return new WaitForSeconds(0.5f);
                gamePhasesModule.TileFoundInExplorationPhase = false;
                
                yield return GameEngine.Module<ITutorialModule>().NotifyTutorialEvent(ETutorialEvent.MonsterSpawned);
                if (gamePhasesModule.GameOver)
                {
                    GameEngine.CoroutineRunner.Invoke(gamePhasesModule.SetPhase(EPhase.Game_Over));
                }
                else
                {
                    GameEngine.CoroutineRunner.Invoke(gamePhasesModule.SetPhase(EPhase.Villain_Phase));
                }
            }
        }

        private IEnumerator SpawnMonstersOnNewTile()
        {
            List<SquareId> monsterSpawner = new List<SquareId>();
            foreach (TileId tileId in gamePhasesModule.LastCreatedTiles.Tiles)
            {
                monsterSpawner.AddRange(boardModule.GetSquareWithEntity(tileId, new List<TargetValidation>() { new TargetValidation(EEntityType.MonsterSpawner) }));
            }

            yield return AddMonsterFromTileData();

            List<IEntity> monsterSpawned = new List<IEntity>();
            int nbMonsterToSpawn = monsterSpawner.Count;
            List<EntityId> monstersToSpawn = gamePhasesModule.GetMonstersToSpawn(nbMonsterToSpawn);
            nbMonsterToSpawn = monstersToSpawn.Count;
            for(int i = 0; i < monstersToSpawn.Count; ++i)
            {
                EntityId monsterId = monstersToSpawn[i];
                SquareId monsterPos = monsterSpawner[i];
                if (monsterId == EntityId.Invalid)
                {
                    nbMonsterToSpawn--;
                    continue;
                }
                GameEngine.CoroutineRunner.Invoke(gamePhasesModule.SpawnEntity(
                monsterId, monsterPos, (entity) =>
                {
                    if (entity != null)
                    {
                        monsterSpawned.Add(entity as BaseMonster);
                    }
                    else
                    {
                        nbMonsterToSpawn--;
                    }
                }));
            }
            while (monsterSpawned.Count != nbMonsterToSpawn)
            {
                yield return null;
            }
            gamePhasesModule.AddMonsterToCurrentHero(monsterSpawned);
            yield return new WaitForSeconds(0.5f);
            GameEngine.CoroutineRunner.Invoke(gamePhasesModule.SetPhase(EPhase.Villain_Phase));
        }
        private IEnumerator AddMonsterFromTileData()
        {
            List<IEntity> villains = gamePhasesModule.LastCreatedTiles.GetEntitiesByType(EEntityType.Villain);
            List<IEntity> monsters = gamePhasesModule.LastCreatedTiles.GetEntitiesByType(EEntityType.Monster);
            foreach (IEntity monster in monsters)
            {
                if (villains.Contains(monster))
                {
                    continue;
                }
                villains.Add(monster);
            }
            foreach (IEntity entity in villains)
            {
                yield return entity.AddVisual();
                BaseCharacter character = ((BaseCharacter)entity);
                if (character.HasIntroAnimation)
                {
                    yield return character.PlayIntroAnim();
                }
                else
                {
                    character.OnCharacterSpawnWithoutAnimation();
                }
            }
            gamePhasesModule.AddMonsterToCurrentHero(villains);
        }


        IEnumerator RemoveVisual(BaseCharacter character)
        {
            yield return new WaitForSeconds(3f);
            if (character != null)
            {
                character.RemoveVisual();
            }
        }

        /// <summary>
        /// Returns false without side effects when the square is unknown or has no explorable
        /// direction. Otherwise it picks one returned direction uniformly (index 0 to 2 for three
        /// directions), marks creation as in progress and starts the draw, returning true before
        /// the tile exists.
        /// </summary>
        protected bool ExploreRandomDirection(SquareId squareId)
        {
            if (boardModule.SquareExist(squareId))
            {
                List<EDirection> possibleDirection = boardModule.GetExplorableDirection(squareId);
                if (possibleDirection != null && possibleDirection.Count > 0)
                {
                    int Rand = UnityEngine.Random.Range(0, possibleDirection.Count);
                    // Set before drawing so the flag is already up whenever OnTileCreation fires
                    // and CreateTile clears it.
                    isTileCreationInProgress = true;
                    ExploreSquare(squareId, possibleDirection[Rand]);
                    return true;
                }
            }
            return false;
        }
        void ExploreSquare(SquareId squareId, EDirection eDirection)
        {
            // Counts one explored tile for the current hero in quest progression for each draw
            // request.
            GameEngine.Module<IProgressionModule>().CurrentQuestProgression.AddCounter(CurrentQuestProgression.ECounterType.ETileExplored, CurrentHero.Id, 1);
            // Subscribed before DrawTile so the creation event is not missed; CreateTile removes
            // the handler, so each subscription serves a single draw.
            boardModule.OnTileCreation += OnTileCreation;
            boardModule.DrawTile(squareId, eDirection);
        }
        void OnTileCreation(TileCreated newTiles)
        {
            // Runs CreateTile as a separate coroutine because an event handler cannot yield.
            GameEngine.CoroutineRunner.Invoke(CreateTile(newTiles));
        }

        /// <summary>
        /// Steps run in order: focus the camera, build tile visuals (the callback reports the
        /// discovery to the module), create the tile's entities and show VFX. The tiles are
        /// published and the flag cleared last, so StartPhase resumes only once LastCreatedTiles
        /// holds these tiles.
        /// </summary>
        IEnumerator CreateTile(TileCreated newTiles)
        {
            Action callback = () => gamePhasesModule.NotifyOnTileDiscovered(newTiles);
            // Unsubscribed first so later tile creations do not re-enter this handler.
            boardModule.OnTileCreation -= OnTileCreation;
            yield return gamePhasesModule.FocusCameraOnPosition(newTiles.VisualInfo.VisualPosition);
            yield return boardModule.InstantiateTileVisual(newTiles.VisualInfo, newTiles.Difficulty, callback);
            yield return newTiles.CreateEntitiesOnTile();
            boardModule.DisplayTileVfxs(newTiles.Tiles);
            gamePhasesModule.LastCreatedTiles = newTiles;
            isTileCreationInProgress = false;
            OnTileDiscoveredEvent();
        }

        public override IEnumerator ExitPhase()
        {
            yield return base.ExitPhase();
            HudScreen hudScreen = GameEngine.Module<IScreenModule>().GetScreen<HudScreen>(EScreen.Hud);
            // Undoes the HUD registration made in StartPhase.
            hudScreen.UnregisterExplorationPhaseTileCreated(this);
        }
    }
}

/// <summary>
/// Stateless helper that fetches the game phases and board modules on each call.
/// </summary>
public class ExplorationUtil
{
    public ExplorationUtil()
    {
    }
    /// <summary>
    /// Gathers every monster-spawner square across LastCreatedTiles and first reveals the entities
    /// already placed on those tiles. It then fills the spawner squares with monsters and hands
    /// them to the current hero. A 0.5 second pause follows in every case.
    /// </summary>
    public IEnumerator SpawnMonstersOnNewTile(bool makeHeroAndVillainFace = false)
    {
        IGamePhasesModule gamePhasesModule = GameEngine.Module<IGamePhasesModule>();
        IBoardModule boardModule = GameEngine.Module<IBoardModule>();
        List<SquareId> monsterSpawner = new List<SquareId>();
        foreach (TileId tileId in gamePhasesModule.LastCreatedTiles.Tiles)
        {
            monsterSpawner.AddRange(boardModule.GetSquareWithEntity(tileId, new List<TargetValidation>() { new TargetValidation(EEntityType.MonsterSpawner) }));
        }

        yield return AddMonsterFromTileData(makeHeroAndVillainFace);

        List<IEntity> monsterSpawned = new List<IEntity>();
        int nbMonsterToSpawn = monsterSpawner.Count;

        if (nbMonsterToSpawn > 0)
        {

            List<EntityId> monstersToSpawn = new List<EntityId>();
            List<EntityId> nextMonsters = gamePhasesModule.NextMonsterSpawn;

            // Queued NextMonsterSpawn ids are used first, taken from the front and removed, and
            // the remainder comes from GetMonstersToSpawn. For example, 3 spawners and 1 queued id
            // give the queued id plus 2 generated ones.
            while (gamePhasesModule.NextMonsterSpawn.Count > 0 && nbMonsterToSpawn > 0)
            {
                monstersToSpawn.Add(nextMonsters[0]);
                gamePhasesModule.NextMonsterSpawn.RemoveAt(0);
                nbMonsterToSpawn--;
            }
            monstersToSpawn.AddRange(gamePhasesModule.GetMonstersToSpawn(nbMonsterToSpawn));
            // The expected count is reset to the list length and then lowered for each Invalid id
            // and each spawn that returns null, so the wait below ends once every real spawn has
            // reported back.
            nbMonsterToSpawn = monstersToSpawn.Count;

            for (int i = 0; i < monstersToSpawn.Count; ++i)
            {
                EntityId monsterId = monstersToSpawn[i];
                // Ids pair with spawner squares by index, so the list must not be longer than
                // monsterSpawner.
                SquareId monsterPos = monsterSpawner[i];
                if (monsterId == EntityId.Invalid)
                {
                    nbMonsterToSpawn--;
                    continue;
                }
                // Spawns run concurrently; their callbacks fill monsterSpawned while the loop
                // below polls each frame.
                GameEngine.CoroutineRunner.Invoke(gamePhasesModule.SpawnEntity(
                monsterId, monsterPos, (entity) =>
                {
                    if (entity != null)
                    {
                        monsterSpawned.Add(entity as BaseMonster);
                    }
                    else
                    {
                        nbMonsterToSpawn--;
                    }
                }));
            }
            while (monsterSpawned.Count != nbMonsterToSpawn)
            {
                yield return null;
            }
            gamePhasesModule.AddMonsterToCurrentHero(monsterSpawned);
        }

        yield return new WaitForSeconds(0.5f);
    }
    /// <summary>
    /// Merges the tile's villains and monsters into one list, villains first and duplicates
    /// skipped. It then shows each entity with its intro animation or the no-animation hook,
    /// awaiting each in turn, before adding all of them to the current hero. Every entity must be a
    /// BaseCharacter, since it is cast directly.
    /// </summary>
    private IEnumerator AddMonsterFromTileData(bool makeHeroAndVillainFace = false)
    {
        IGamePhasesModule gamePhasesModule = GameEngine.Module<IGamePhasesModule>();
        List<IEntity> villains = gamePhasesModule.LastCreatedTiles.GetEntitiesByType(EEntityType.Villain);
        List<IEntity> monsters = gamePhasesModule.LastCreatedTiles.GetEntitiesByType(EEntityType.Monster);
        foreach (IEntity monster in monsters)
        {
            if (villains.Contains(monster))
            {
                continue;
            }
            villains.Add(monster);
        }

        // Each hero turns toward the first villain before any visual appears; each villain later
        // turns toward the first hero once its visual is added.
        if (makeHeroAndVillainFace && villains.Count > 0)
        {
            foreach (BaseHero hero in gamePhasesModule.Heroes)
            {
                Vector3 diff = villains[0].Position - hero.Position;
                hero.Transform.rotation = Quaternion.LookRotation(diff);
            }
        }

        foreach (IEntity entity in villains)
        {
            yield return entity.AddVisual();
            if (makeHeroAndVillainFace)
            {
                if (gamePhasesModule.Heroes.Count > 0)
                {
                    Vector3 diff = gamePhasesModule.Heroes[0].Position - entity.Position;
                    entity.Transform.rotation = Quaternion.LookRotation(diff);
                }
            }
            BaseCharacter character = ((BaseCharacter)entity);
            if (character.HasIntroAnimation)
            {
                yield return character.PlayIntroAnim();
            }
            else
            {
                character.OnCharacterSpawnWithoutAnimation();
            }
        }
        gamePhasesModule.AddMonsterToCurrentHero(villains);
    }
}
