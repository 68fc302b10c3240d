/*
 * Loads a board settings asset, builds a tile lookup and a weighted random tile draw, then places
 * tiles on a square grid and answers questions about it. Initialize_Internal must finish before
 * SetupBoard. SetupBoard creates the board and its border and exploration systems and seeds the
 * draw with tiles and difficulty rules. CreateStartingTile and DrawTile then place tiles through
 * the board, which reports each placement back through OnTileCreated to the OnTileCreation
 * listeners. Most query, movement and pathfinding calls go straight to the board, while the
 * coordinate helpers convert between world positions, square ids and tile ids using the configured
 * origin, square length and tile length.
 */
using Torrotor.Framework.AssetBundle;
using Torrotor.Framework.Diagnostics;
using Core.DataTypes;
using Core.Interface;
using Modules.Board;
using Modules.Quest;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;
using Util.Weight;

namespace Modules.Board
{
    public class BoardModule : BaseModule, IBoardModule
    {
        /// <summary>
        /// Raised from OnTileCreated, which is handed to every board.CreateNewTile call as its
        /// completion callback.
        /// </summary>
        public delegate void OnTileCreatedEvent(TileCreated newTiles);
        public event OnTileCreatedEvent OnTileCreation;

        /// <summary>
        /// Each handler votes on whether a newly created tile's difficulty stays unknown;
        /// GetForcedTileDifficulty combines the votes.
        /// </summary>
        public delegate bool OnTileDifficultyEvent();
        public event OnTileDifficultyEvent OnTileDifficulty;

        /// <summary>
        /// Null until Initialize_Internal has loaded the asset; SetupBoard, tile creation and every
        /// coordinate helper read it.
        /// </summary>
        BoardModuleConfig config = null;
        /// <summary>
        /// A tile is TileLength by TileLength squares, as GetSquareIdsFromTile shows.
        /// </summary>
        public int TileLength => tileLength;
        public float SquareLength => squareLength;

        /// <summary>
        /// Drawn ids that were refused a placement; GetRandomTile hands them out first-in-first-out
        /// before drawing new ones, and SetupBoard empties the list.
        /// </summary>
        readonly List<TileDesignId> waitingTiles = new List<TileDesignId>();
        /// <summary>
        /// Every visual asset request InstantiateTileVisual has waited on, kept so DisposeBoard can
        /// unload it.
        /// </summary>
        readonly List<IAssetRequest<GameObject>> visualsRequest = new List<IAssetRequest<GameObject>>();

        /// <summary>
        /// Keyed by tile id; looking up an id that is not in the database throws
        /// KeyNotFoundException.
        /// </summary>
        Dictionary<TileDesignId, TileData> tileDatabase;

        IAssetRequest<BoardModuleConfig> configRequest = null;

        /// <summary>
        /// Created once in Initialize_Internal and re-initialised with a new pool and rules by
        /// every SetupBoard.
        /// </summary>
        IWeightSystem<TileDesignId> randomTileSystem;

        IBoard board;

        AdventureSetup currentAdventureSetup;

        int tileLength;
        float squareLength;

        TileEditorConfig tileEditorConfig;

        /// <summary>
        /// The path is kept by the base class and read back as moduleConfigPath in
        /// Initialize_Internal.
        /// </summary>
        public BoardModule(AssetPath moduleConfigPath) : base(moduleConfigPath)
        {
        }

        protected override IEnumerator Initialize_Internal()
        {
            this.configRequest = AssetBundleModule.GetAsset<BoardModuleConfig>(moduleConfigPath );
            // Waits for the asset request to complete before reading its Asset.
            yield return configRequest;
            config = configRequest.Asset;
            this.tileLength = config.TileLength;
            this.squareLength = config.SquareLength;

            // ToDictionary throws ArgumentException if two database entries share an Id.
            this.tileDatabase = config.TilesDatabase.Tiles.ToDictionary(
                    t => t.Id,
                    t => t.Data
                );

            this.randomTileSystem = new WeightSystem<TileDesignId>(config.TileWeightRefreshRate, config.TileWeightOnDrawReduceWeight, true);
        }
        /// <summary>
        /// Both systems are replaced by each SetupBoard call, so DisplayTileVfxs, ToggleVfxs,
        /// IsOnTileWithUnexploredEdge and DisposeBoard need SetupBoard to have run first.
        /// </summary>
        ITileBorderSystem tileBorderSystem;
        ITileExplorationSystem tileExplorationSystem;
        /// <summary>
        /// Replaces the board and both systems on every call. Without a probability table, the pool
        /// is the environment's non-special tiles plus the adventure's required tiles, each
        /// weighted by its database DrawProbality. Example: environment tiles A and B plus required
        /// tile C give three entries. Concat keeps duplicates, so a required tile that also belongs
        /// to the environment enters the pool twice. A required tile missing from the database
        /// throws when its weight is looked up.
        /// </summary>
        public void SetupBoard(global::Modules.Quest.AdventureSetup setup, GameObject root = null)
        {
            // Read here only for its Difficulty, which picks the draw rules.
            IGameSessionModule session = GameEngine.Module<IGameSessionModule>();
            this.currentAdventureSetup = setup;
            this.board = new Board(this, root);
            this.tileBorderSystem = new TileBorderSystem(this, config);
            this.tileExplorationSystem = new TileExplorationSystem(this, config);
            WeightSystem<TileDesignId>.WeightData[] tiles= null;
            if (setup.TileProbabilityTable == null) {
                #region Fill possible tiles from ScriptableObject
                // Get all TileDesignIds possible for the chosen biom.
                TileDesignId[] tilesId = GetTilesForEnvironment(setup.Environment);
                // Select Element from TileDesignId (all tiles of the environment + the required tiles for the adventure
                tilesId = tilesId.Concat(setup.RequiredTiles).ToArray();

                // Use Linq to Select TileDesignId and make it a weighted selection data with it base probability. 
                tiles = tilesId.Select(t => new WeightSystem<TileDesignId>.WeightData(t, GetTileDrawWeight(t))).ToArray();
                #endregion
            }
            else
            {
                #region Fill possible tiles from ScriptableObject
                // The adventure's own table is used as given, with no environment filter and no
                // database lookup, so its ids and probabilities decide the draws.
                tiles = setup.TileProbabilityTable.TilesProbability.Select(t => new WeightSystem<TileDesignId>.WeightData(t.Id, t.DrawProbability)).ToArray();
                #endregion
            }
            // Get available rule by difficulty for this adventure.
            var rules =  setup.GetRuleByDifficulty(session.Difficulty);
            // Cast them into interface.
            var interfaces = rules.OfType<IDrawRule<TileDesignId>>().ToList();


            // Cleared before Init so ids queued on a previous board are not placed on this one.
            this.waitingTiles.Clear();

            // Create a weight system with the weighted tiles and the draw rules.
            this.randomTileSystem.Init(tiles, interfaces);
        }
            
        /// <summary>
        /// Does nothing if called before Initialize_Internal has created the weight system.
        /// </summary>
        public void AddRules(List<IDrawRule<TileDesignId>> rules)
        {
            if(randomTileSystem != null)
            {
                randomTileSystem.AddRules(rules);
            }
        }

        /// <summary>
        /// Get All TileDesignIds that match the environment
        /// </summary>
        TileDesignId[] GetTilesForEnvironment(global::Modules.Board.EEnvironment env)
        {
            // Special tiles are left out of random draws; the result follows the dictionary's
            // enumeration order.
            return tileDatabase.Where(t => t.Value.TileEnvironment == env && t.Value.Type != ETileType.Special).Select(t => t.Key).ToArray();
        }

        /// <summary>
        /// Get the DrawWeight for the TileDesignId
        /// </summary>
        float GetTileDrawWeight(TileDesignId id) 
            => this.tileDatabase[id].DrawProbality;

        #region Creation
        /// <summary>
        /// Create the starting tile of the connected adventure
        /// </summary>
        public void CreateStartingTile()
        {
            // Uses the square under BoardOrigin, which GetSquareIdFromPosition maps to (0,0) since
            // the offset from the origin is zero. The tile faces Top. Needs SetupBoard first for
            // the board and the adventure setup.
            this.board.CreateNewTile(tileDatabase[currentAdventureSetup.StartingTile], GetSquareIdFromPosition(config.BoardOrigin), EDirection.Top, OnTileCreated, currentAdventureSetup.StartingTile, GetForcedTileDifficulty());
        }

        public void CreateStartingTile(TileDesignId tileId) 
        {
            // Places the given id directly, leaving the draw system and the waiting list
            // untouched.
            this.board.CreateNewTile(tileDatabase[tileId], GetSquareIdFromPosition(config.BoardOrigin), EDirection.Top, OnTileCreated, tileId, GetForcedTileDifficulty());
        }

        /// <summary>
        /// Notify the listeners that tiles were created
        /// </summary>
        void OnTileCreated(TileCreated tiles) 
        {
            // An event with no subscribers is null, so it is checked before raising.
            if (OnTileCreation != null)
            {
                OnTileCreation(tiles);
            }
        }
        
        /// <summary>
        /// Is the difficulty must stay unknown 
        /// </summary>
        bool GetForcedTileDifficulty()
        {
            // Calling the multicast delegate directly would return only the last handler's result.
            // So each handler is invoked on its own and the results are ORed, stopping at the
            // first true. Example: with handlers returning false, true, false, the third is never
            // called and the result is true. With no handlers the result is false.
            bool isUnknown = false;
            if (OnTileDifficulty != null)
            {
                var tab = OnTileDifficulty.GetInvocationList();
                foreach(System.Delegate del in tab)
                {
                    // DynamicInvoke wraps any exception the handler throws in a
                    // TargetInvocationException.
                    isUnknown |= (bool)del.DynamicInvoke();
                    if(isUnknown)
                    {
                        break;
                    }
                }
            }
            return isUnknown;
        }

        /// <summary>
        /// Draw a random tiles and place it on the specified direction
        /// </summary>
        public void DrawTile(SquareId exploreFrom, EDirection direction)
        {
            // Get a Random tile.
            TileDesignId newId = GetRandomTile();

            // Get the tile data (from BoardModule's tile database) associated with the random id.
            TileData tile = tileDatabase[newId];

            // Store this value into another variable to enforce it if the tile can't be placed.
            TileDesignId final = newId;

            // If the board can't accept to place the tile on this position, It will be put into the waiting list.
            if (!board.CanPlaceTile(tileDatabase[newId], exploreFrom, direction) || tileExplorationSystem.GetExplorationCount() <= 1)
            {
                // The drawn id is rejected when the board refuses it here or at most one
                // exploration has been counted. It is then queued for the next draw and replaced
                // by the first safety tile for the adventure's environment. First throws
                // InvalidOperationException when no entry matches. Example: A is rejected, so A is
                // queued and safety tile S is placed; the next DrawTile takes A from the queue,
                // and if A is refused again it goes back to the end of the queue.
                waitingTiles.Add(newId);
                // Generally it will be a safety tile, because we assume that they are never going to be reject for placement.
                TileDesignId safetyTile = config.SafetyTileEntry.First(t => t.Environment == currentAdventureSetup.Environment).SafetyTile;
                // The safety tile is not checked with CanPlaceTile before it is created.
                tile = tileDatabase[safetyTile];
                final = safetyTile;
            }

            // Both paths end here with the id actually placed, so listeners see the safety tile
            // rather than the queued one.
            board.CreateNewTile(
                tile,
                exploreFrom,
                direction,
                OnTileCreated,
                final,
                GetForcedTileDifficulty()
            );
        }

        /// <summary>
        /// Get a Random tile , by first checking if the waitingTile list has some if waiting.
        /// </summary>
        TileDesignId GetRandomTile()
        {
            // Queued ids take priority over any fresh draw, oldest first.
            if (waitingTiles.Count > 0)
            {
                var waiting = waitingTiles[0];
                waitingTiles.RemoveAt(0);
                return waiting;
            }
            return this.randomTileSystem.DrawElement(true);
        }
        
        /// <summary>
        /// Loads each visual path in turn, waiting for each load before instantiating it. With
        /// spawnAnimation, every visual gets its own animation prefab instance carrying the
        /// difficulty, and onTileAnimationOver is assigned to each of those instances. Without it,
        /// the visual goes straight into the container and the callback is never used.
        /// </summary>
        public IEnumerator InstantiateTileVisual(TileVisualInfo info, ETileDifficulty difficulty, System.Action onTileAnimationOver, bool spawnAnimation = true)
        {
            foreach (AssetPath assetPath in info.Visuals)
            {
                IAssetRequest<GameObject> request = GameEngine.AssetBundleModule.GetAsset<GameObject>(assetPath);

                yield return request;

                // Recorded only after the load has completed.
                visualsRequest.Add(request);

                Transform visual = GameObject.Instantiate(request.Asset).transform;
                if (spawnAnimation)
                {
                    var tileVis = visual.GetComponent<TileVisual>();
                    GameObject anim = GameObject.Instantiate(config.TileAnimationPrefab);

                    TileAnimation animComponent = anim.GetComponent<TileAnimation>();
                    animComponent.SetDifficulty(difficulty);
                    // The spawn VFX is set only when the visual carries a TileVisual component.
                    if (tileVis != null)
                    {
                        animComponent.SetSpawnVfx(tileVis.VFX);
                    }

                    anim.transform.SetParent(info.VisualContainer);
                    // Set after parenting, so the animation sits at world zero whatever the
                    // container's transform is.
                    anim.transform.position = Vector3.zero;

                    // Parented to the anchor so the animation moves the visual with it.
                    visual.SetParent(animComponent.TileAnchor.transform);

                    // Set after SetParent, so this is the visual's world position regardless of
                    // the anchor's offset.
                    visual.position = info.VisualPosition;

                    // Added to the prefab's own rotation rather than replacing it.
                    visual.eulerAngles += info.VisualRotation.eulerAngles;

                    animComponent.OnTileAnimationEnd = onTileAnimationOver;
                }
                else
                {
                    // Without an animation, the visual sits directly in the container with the
                    // same world placement.
                    visual.SetParent(info.VisualContainer);

                    visual.position = info.VisualPosition;

                    visual.eulerAngles += info.VisualRotation.eulerAngles;
                }
            }
            yield break;
        }

        /// <summary>
        /// Passes the same tile list to the border system first, then to the exploration system.
        /// </summary>
        public void DisplayTileVfxs(List<TileId> newTiles)
        {
            this.tileBorderSystem.OnTileCreated(newTiles);
            this.tileExplorationSystem.OnTileCreated(newTiles);
        }
        #endregion

        #region Board Information

        /// <summary>
        /// These query methods pass straight through to the board; teamRef is forwarded as given
        /// and defaults to null.
        /// </summary>
        public ReadOnlyCollection<IEntity> GetAllEntity(List<TargetValidation> validations, TeamId teamRef = null) 
            => board.GetAllEntity(validations, teamRef);

        public List<SquareId> GetAllSquaresWithEntity(List<TargetValidation> validations, TeamId teamRef = null)
            => board.GetAllSquaresWithEntity(validations, teamRef);

        public List<SquareId> GetSquareWithEntity(TileId id, List<TargetValidation> validations, TeamId teamRef = null)
            => board.GetSquareWithEntity(id, validations, teamRef);

        public List<SquareId> GetEmptySquares(TileId id)
            => this.board.GetEmptySquares(id);

        public ReadOnlyCollection<TileId> GetAllTilesOnBoard()
            => this.board.GetAllTiles();

        public ReadOnlyCollection<IEntity> GetEntityOnSquare(SquareId squareId) 
            => board.GetEntityOnSquare(squareId);

        public ReadOnlyCollection<IEntity> GetEntityOnSquare(SquareId squareId, List<TargetValidation> validations, TeamId teamRef = null)
            => board.GetEntityOnSquare(squareId, validations, teamRef);

        public ReadOnlyCollection<IEntity> GetEntityOnTile(TileId tileId)
            => board.GetEntityOnTile(tileId);

        public ReadOnlyCollection<IEntity> GetEntityOnTile(TileId tileId, List<TargetValidation> validations, TeamId teamRef = null)
            => board.GetEntityOnTile(tileId, validations, teamRef);
        


        /// <summary>
        /// Builds a new list on each call, ordered as the dictionary enumerates.
        /// </summary>
        public ReadOnlyCollection<TileData> GetAllTileData()
            => new ReadOnlyCollection<TileData>(this.tileDatabase.Select(kvp => kvp.Value).ToList());

        /// <summary>
        /// Square x maps to world x and square y to world z, and the result's height is always 0.
        /// Example: origin (10,0,5), square length 2 and square (3,1) give (16,0,7).
        /// </summary>
        public Vector3 GetPositionFromSquareId(SquareId id) 
            => new Vector3
                (
                    x: this.config.BoardOrigin.x + id.x * this.config.SquareLength,
                    y: 0,
                    z: this.config.BoardOrigin.z + id.y * this.config.SquareLength
                );

        /// <summary>
        /// Returns the midpoint between the tile's first and last square centres. Example: with
        /// tile length 4, square length 1 and origin zero, tile (1,0) covers squares (4,0) to
        /// (7,3), so its centre is (5.5,0,1.5).
        /// </summary>
        public Vector3 GetPositionFromTileId(TileId id)
        {
            SquareId first = new SquareId(id.x * this.config.TileLength, id.y * this.config.TileLength);
            SquareId last = new SquareId(first.x + this.config.TileLength - 1, first.y + this.config.TileLength - 1);

            return Vector3.Lerp
                (
                    GetPositionFromSquareId(first),
                    GetPositionFromSquareId(last),
                    0.5f
                );
        }

        /// <summary>
        /// An entity covers Size by Size squares, with id as its lowest corner, and is centred on
        /// them. Example: Size 2 at (0,0) with square length 1 gives (0.5,0,0.5).
        /// </summary>
        public Vector3 GetEntityPositionFromSquareId(SquareId id, IEntity entity)
        {
            if (entity.Size == 1)
                return GetPositionFromSquareId(id);

            Vector3 first = GetPositionFromSquareId(id);
            Vector3 last = GetPositionFromSquareId(new SquareId(id.x + entity.Size - 1, id.y + entity.Size - 1));

            return Vector3.Lerp(first, last, 0.5f);
        }

        /// <summary>
        /// FloorToInt keeps negative squares in the right tile. Example: square x -1 with tile
        /// length 4 gives -0.25, floored to tile -1, where integer division would give 0.
        /// </summary>
        public TileId GetTileIdFromSquare(SquareId id) 
            => new TileId
                (
                    x: Mathf.FloorToInt((float)id.x / (float)this.tileLength),
                    y: Mathf.FloorToInt((float)id.y / (float)this.tileLength)
                );

        /// <summary>
        /// Lists all tileLength squared squares, with x in the outer loop. Example: tile (0,1) with
        /// length 4 gives x 0 to 3 and y 4 to 7, 16 squares in all.
        /// </summary>
        public List<SquareId> GetSquareIdsFromTile(TileId id)
        {
            var squares = new List<SquareId>();
            for (int x = id.x * tileLength; x < (id.x + 1) * tileLength; x++)
            {
                for(int y = id.y * tileLength; y < (id.y + 1 ) * tileLength; y++)
                {
                    SquareId squareId = new SquareId(x, y);
                    squares.Add(squareId);
                }
            }

            return squares;
        }

        /// <summary>
        /// Rounds to the nearest square first, then floors to its tile.
        /// </summary>
        public TileId GetTileIdFromPosition(Vector3 position)
        {
            SquareId squareId = this.GetSquareIdFromPosition(position);

            return GetTileIdFromSquare(squareId);
        }

        /// <summary>
        /// Rounds to the nearest square centre and ignores height; Mathf.RoundToInt sends exact
        /// halves to the even integer. Example: with origin zero and length 1, x 2.4 gives 2, x 2.6
        /// gives 3 and x 2.5 gives 2.
        /// </summary>
        public SquareId GetSquareIdFromPosition(Vector3 position) 
            => new SquareId
            (
                x: Mathf.RoundToInt((position.x - config.BoardOrigin.x) / config.SquareLength),
                y: Mathf.RoundToInt((position.z - config.BoardOrigin.z) / config.SquareLength)
            );

        /// <summary>
        /// Reverses GetEntityPositionFromSquareId by moving half the extra footprint back towards
        /// the corner. Example: Size 2 at (0.5,0,0.5) with length 1 shifts by 0.5 to (0,0,0),
        /// giving square (0,0).
        /// </summary>
        public SquareId GetSquareIdFromEntity(IEntity entity)
        {
            Vector3 pos = entity.Position;

            float distToSubtract = (entity.Size - 1) / 2f * this.config.SquareLength;

            pos.x -= distToSubtract;
            pos.z -= distToSubtract;

            return GetSquareIdFromPosition(pos);
        }
        #endregion

        #region Utility

        /// <summary>
        /// Returns null when the board produced no routines, so callers must check for null.
        /// Otherwise each call of the returned function starts a fresh run of the routines in
        /// order.
        /// </summary>
        public System.Func<IEnumerator> SpawnEntityOnSquare(SquareId target, IEntity entity) 
        {
            List<System.Func<IEnumerator>> routines = this.board.SpawnEntityOnSquare(target, entity);

            if (routines.Count > 0)
            {
                return () => { return RoutineRunner(routines); };
            }

            return null;
        }
        /// <summary>
        /// Same wrapping and null result as SpawnEntityOnSquare, applied to a move.
        /// </summary>
        public System.Func<IEnumerator> MoveEntityToSquare(SquareId start, SquareId end, IEntity entity)
        {
            List<System.Func<IEnumerator>> routines = this.board.MoveEntityToSquare(start, end, entity);

            if (routines.Count > 0)
            {
                return () => { return RoutineRunner(routines); };
            }

            return null;
        }
        /// <summary>
        /// Same wrapping and null result as SpawnEntityOnSquare, applied to a removal.
        /// </summary>
        public System.Func<IEnumerator> RemoveEntityFromSquare(SquareId target, IEntity entity)
        {
            List<System.Func<IEnumerator>> routines = this.board.RemoveEntityFromSquare(target, entity);

            if (routines.Count > 0)
            {
                return () => { return RoutineRunner(routines); };
            }

            return null;
        }

        /// <summary>
        /// Each factory is called only when the loop reaches it, so a routine's enumerator is
        /// created after the previous one has been yielded.
        /// </summary>
        IEnumerator RoutineRunner(List<System.Func<IEnumerator>> routines) 
        {
            if (routines.Count > 0)
            {
                foreach (var routine in routines)
                {
                    yield return routine();
                }
            }
        }

        /// <summary>
        /// The minimum range is 0 in the same unit as the given maximum.
        /// </summary>
        public List<SquareId> GetAvailableSquaresForMovement(IEntity source, SquareId origin, PathfindingRange range, PathfindingFilter filter = null, bool clearCache = true, bool excludeSelf = true) 
            => GetAvailableSquaresForMovement(source, origin, new PathfindingRange(0, range.unit), range, filter, clearCache, excludeSelf);
            
        public List<SquareId> GetAvailableSquaresForMovement(IEntity source, SquareId origin, PathfindingRange minRange, PathfindingRange maxRange, PathfindingFilter filter, bool clearCache = true, bool excludeSelf = true)
        {
            // A null filter is replaced by a default PathfindingFilter here and in the pathfinding
            // wrappers below.
            if (filter == null)
                filter = new PathfindingFilter();

            return board.GetAvailableSquaresForMovement(source, origin, minRange, maxRange, filter, clearCache, excludeSelf);
        }

        public PathfindingTarget SearchForEntity(IEntity source, SquareId origin, List<TargetValidation> targetValidations, bool squareIsFree, PathfindingFilter filter = null, bool clearCache = true)
        {
            if (filter == null)
                filter = new PathfindingFilter();

            return this.board.SearchForEntity(source, origin, filter, targetValidations, squareIsFree, clearCache);
        }

        public List<SquareId> GetPath(IEntity source, SquareId start, SquareId end, PathfindingFilter filter = null, PathfindingRange maxRange = null)
        {
            if (filter == null)
                filter = new PathfindingFilter();

            // maxRange may stay null; it is passed through unchanged.
            return this.board.GetPath(source, start, end, filter, maxRange);
        }
        public List<SquareId> GetLimitedPath(IEntity source, SquareId start, SquareId end, PathfindingRange range, PathfindingFilter filter = null)
        {
            if (filter == null)
                filter = new PathfindingFilter();

            return this.board.GetLimitedPath(source, start, end, range, filter);
        }

        public List<SquareId> GetSquaresInRange(IEntity source, SquareId origin, bool useLos, PathfindingRange range, PathfindingFilter filter = null, bool clearCache = true, bool excludeSelf = true)
        {
            if (filter == null)
                filter = new PathfindingFilter();

            // The minimum is 0 squares whatever unit range uses, unlike the movement overload,
            // which copies range.unit.
            return this.board.GetSquaresInRange(source, origin, useLos, new PathfindingRange(0, EDistanceUnit.Square), range, filter, clearCache, excludeSelf);
        }
        public List<SquareId> GetSquaresInRange(IEntity source, SquareId origin, bool useLos, PathfindingRange minRange, PathfindingRange maxRange, PathfindingFilter filter = null, bool clearCache = true, bool excludeSelf = true)
        {
            if (filter == null)
                filter = new PathfindingFilter();

            return this.board.GetSquaresInRange(source, origin, useLos,minRange, maxRange, filter, clearCache, excludeSelf);
        }

        public bool HasLineOfSight(SquareId start, SquareId end, IEntity source, PathfindingFilter filter = null)
        {
            if (filter == null)
                filter = new PathfindingFilter();

            return board.HasLineOfSight(start, end, source, filter);
        }

        public void ClearPathfindingCaches()
        {
            board.ClearPathfindingCaches();
        }

        /// <summary>
        /// Collects targets from every square the source can move to, plus its origin. The movement
        /// search and each per-square search run with clearCache false, so the caches built during
        /// this call are reused across squares. An entity in range of several squares appears once
        /// per square, each time tagged with that square as its origin. The pathfinding caches are
        /// cleared only when clearCache is set; the range-available cache is always cleared.
        /// </summary>
        public List<PathfindingTarget> GetTargets(PathfindingTargetArgs args, bool clearCache = true, bool excludeSelf = true)
        {
            List<PathfindingTarget> ret = new List<PathfindingTarget>();
            List<SquareId> availableSquares = GetAvailableSquaresForMovement(args.source, args.origin, args.moveRange, args.moveFilter, false, excludeSelf);
            // Added so targets reachable without moving are also gathered.
            availableSquares.Add(args.origin);

            foreach (SquareId square in availableSquares)
            {
                GetTargetsInRange(args, square, ret, excludeSelf);
            }

            if(clearCache)
                ClearPathfindingCaches();

            board.ClearPathfindingRangeAvailableCache();

            return ret;
        }

        /// <summary>
        /// Like GetTargets but searches only from the origin, with the same cache clearing.
        /// </summary>
        public List<PathfindingTarget> GetTargetsInRange(PathfindingTargetArgs args, bool clearCache = true, bool excludeSelf = true)
        {
            List<PathfindingTarget> ret = new List<PathfindingTarget>();

            GetTargetsInRange(args, args.origin, ret, excludeSelf);

            if (clearCache)
                ClearPathfindingCaches();

            board.ClearPathfindingRangeAvailableCache();

            return ret;
        }

        /// <summary>
        /// Appends to the caller's list; entities on each square in range are filtered by the
        /// validations, judged against the source's team.
        /// </summary>
        void GetTargetsInRange(PathfindingTargetArgs args, SquareId origin, List<PathfindingTarget> targets, bool excludeSelf = true)
        {
            List<SquareId> squaresInRange = GetSquaresInRange(args.source, origin, args.useLos, args.targetMinRange, args.targetMaxRange, args.targetFilter, false, excludeSelf);

            foreach (SquareId squareInRange in squaresInRange)
            {
                var entities = board.GetEntityOnSquare(squareInRange, args.targetValidations, args.source.TeamId);

                foreach (IEntity e in entities)
                {
                    targets.Add(new PathfindingTarget(e, origin));
                }
            }
        }

        public List<EDirection> GetExplorableDirection(SquareId id) => 
            board.GetExplorableDirection(id);

        public bool SquareExist(SquareId id)=> 
            board.SquareExist(id);

        public bool TileExist(TileId id)=>
            board.TileExist(id);

        public Rect GetBoardBorders()=> 
            board.GetBoardBorders();

        /// <summary>
        /// Only the exploration system's VFX are toggled; the border system is not.
        /// </summary>
        public void ToggleVfxs(bool isActive)
        {
            this.tileExplorationSystem.ToggleVfxs(isActive);
        }

        public bool IsOnTileWithUnexploredEdge(TileId source) => 
            this.tileExplorationSystem.IsOnTileWithUnexploredEdge(source);

        #endregion


        #region Unload/Dispose
        /// <summary>
        /// Disposes the two systems before the board; the fields still point at the disposed
        /// objects, so SetupBoard must run again before the board is used.
        /// </summary>
        public void DisposeBoard()
        {
            this.tileBorderSystem.Dispose();
            this.tileExplorationSystem.Dispose();
            this.board.Dispose();

            // Requests are removed from the list once unloaded, so a later call unloads only newer ones.
            foreach (IAssetRequest<GameObject> request in visualsRequest)
            {
                request.Unload();
            }           
            visualsRequest.Clear();
        }
        #endregion
    }
}
