/*
 * Keeps the board as a map from tile ids to tiles, builds new tiles when a square is explored in a
 * direction, and places, moves and removes entities on squares. Placement first finds a reference
 * square with GetTileCreationRefSquare and a quarter-turn with GetRotationOperation. Data
 * coordinates are then rotated and offset by that square, and CanPlaceTile, CreateNewTile,
 * GetTileCenter and InitEntitiesOnTile all rely on this same mapping. Square existence and path
 * queries go through the BoardPathfinding instance, which learns about each tile when
 * CreateNewTile registers it, while tile lookups use the dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Core.DataTypes;
using Core.Interface;
using Modules.Entity;
using UnityEngine;

namespace Modules.Board
{
    internal class Board : IBoard
    {
        /// <summary>
        /// Keyed by the id the board module computes for a square. CreateNewTile uses
        /// Dictionary.Add, so a tile id produced twice throws instead of replacing the old tile.
        /// Dispose sets this to null.
        /// </summary>
        private Dictionary<TileId, ITile> tiles;
        private IBoardModule boardModule;
        /// <summary>
        /// Root GameObject for every tile container and square object, so destroying it in Dispose
        /// takes them all down with it.
        /// </summary>
        private GameObject boardContainer;
        /// <summary>
        /// Answers SquareExist and every path and range query, and only knows the tiles passed to
        /// AddTileToGraphs.
        /// </summary>
        private IBoardPathfinding pathfinding;

        private const string boardName = "Board";
        
        /// <summary>
        /// Side of a tile in squares, copied from the board module. CreateNewTile cuts tile data
        /// into blocks of this size.
        /// </summary>
        private int tileLength;
        
        private float squareLength;

        /// <summary>
        /// When a scene root is given, the container is parented under it with unit scale and zero
        /// local position, so the board follows the root's transform. Otherwise it stays at the
        /// scene's top level.
        /// </summary>
        public Board(IBoardModule module, GameObject sceneRoot = null)
        {
            this.boardModule = module;
            tiles = new Dictionary<TileId, ITile>();
            boardContainer = new GameObject(boardName);
            if (sceneRoot != null)
            {
                this.boardContainer.transform.SetParent(sceneRoot.transform);
                this.boardContainer.transform.localScale = Vector3.one;
                this.boardContainer.transform.localPosition = Vector3.zero;
            }

            pathfinding = new BoardPathfinding(this);
            
            this.tileLength = this.boardModule.TileLength;
            this.squareLength = this.boardModule.SquareLength;
        }

        public float SquareLength => squareLength;
        public int TileLength => tileLength;

        /// <summary>
        /// Maps the data's far corner (Dimension - 1) through the same rotation and reference
        /// square used for creation, scans the whole bounding box, and returns false as soon as any
        /// square in it already exists. Example: Dimension (6, 3), Right, reference (10, 4): (5, 2)
        /// rotates to (2, -5), so the far corner is (12, -1), and x 10..12 with y -1..4 are
        /// checked.
        /// </summary>
        public bool CanPlaceTile(TileData data, SquareId exploredFrom, EDirection exploreDirection)
        {
            SquareId squareRef = GetTileCreationRefSquare(data, exploredFrom, exploreDirection);

            Func<SquareId, SquareId> rotationOperation = GetRotationOperation(exploreDirection);
            SquareId topRight = rotationOperation(new SquareId(data.Dimension.x - 1, data.Dimension.y - 1));

            topRight += squareRef;

            // Rotation can put the far corner below or left of the reference, so the box is
            // rebuilt from the minima and maxima.
            int xmin = Mathf.Min(squareRef.x, topRight.x);
            int ymin = Mathf.Min(squareRef.y, topRight.y);
            int xmax = Mathf.Max(squareRef.x, topRight.x);
            int ymax = Mathf.Max(squareRef.y, topRight.y);

            // check right up corner to see if in bound
            for (int x = xmin; x <= xmax; ++x)
			for (int y = ymin; y <= ymax; ++y)
				if (SquareExist(new SquareId(x, y)))
                    return false;

            return true;
        }

        /// <summary>
        /// Scans every square of every tile for the lowest and highest ids, converts those two
        /// corner squares to world positions, and builds a Rect in the x/z plane. With no tiles,
        /// int.MaxValue and int.MinValue are what get passed to the module.
        /// </summary>
        public Rect GetBoardBorders()
        {
            int xmin = int.MaxValue;
            int zmin = int.MaxValue;
            int xmax = int.MinValue;
            int zmax = int.MinValue;

            foreach (var tilePair in this.tiles)
            {
                ReadOnlyCollection<ISquare> squares = tilePair.Value.GetSquares();
				foreach (ISquare square in squares)
				{
					if (xmin > square.Id.x)
						xmin = square.Id.x;
					if (zmin > square.Id.y)
						zmin = square.Id.y;
					if (xmax < square.Id.x)
						xmax = square.Id.x;
					if (zmax < square.Id.y)
						zmax = square.Id.y;
				}
            }

            Vector3 boardmin = this.boardModule.GetPositionFromSquareId(new SquareId(xmin, zmin));
            Vector3 boardmax = this.boardModule.GetPositionFromSquareId(new SquareId(xmax, zmax));
            // The Rect's x and y take world x and z, so its width and height are the spread
            // between the two square positions.
            return new Rect(boardmin.x, boardmin.z, boardmax.x - boardmin.x, boardmax.z - boardmin.z);
        }

        /// <summary>
        /// Cuts the tile data into Dimension / tileLength blocks per axis, using integer division
        /// so a remainder never becomes a tile. It creates one Tile per block at the rotated,
        /// offset position, registers each in the dictionary and the pathfinding graphs, then
        /// passes the result to onTileCreated. Entities are not created here: the callback receives
        /// a function that starts InitEntitiesOnTile with the caller's list.
        /// </summary>
        public void CreateNewTile(TileData data, SquareId exploredFrom, EDirection exploreDirection, Action<TileCreated> onTileCreated, TileDesignId tileDesignId, bool forceHardTile)
        {
            SquareId boardRef = GetTileCreationRefSquare(data, exploredFrom, exploreDirection);

            int nbTitleX = data.Dimension.x / tileLength;
            int nbTitleY = data.Dimension.y / tileLength;
            Func<SquareId, SquareId> rotation = GetRotationOperation(exploreDirection);


            List<TileId> tileIds = new List<TileId>(data.Dimension.x * data.Dimension.y);
            Vector3 tileCenter = GetTileCenter(data, boardRef, rotation);
            TileVisualInfo visualInfo = null;
            
            for (int y = 0; y < nbTitleY; y++)
            for (int x = 0; x < nbTitleX; x++)
            {
                // Block origin in data coordinates. Example: Dimension (6, 3) with tileLength 3
                // gives two blocks at (0, 0) and (3, 0). Under Right, (3, 0) becomes (0, -3), so
                // the second tile starts three squares below boardRef.
                SquareId startSquare = new SquareId(x * tileLength, y * tileLength);
                Tile newTile = new Tile(tileLength);
                SquareId textCreationSquare = new SquareId(startSquare.x, startSquare.y);
                textCreationSquare = rotation(textCreationSquare);
                textCreationSquare = new SquareId(boardRef.x + textCreationSquare.x, boardRef.y + textCreationSquare.y);

                // After rotation and offset, the block's origin is a board square inside the new
                // tile, so it yields that tile's id.
                TileId tileId = boardModule.GetTileIdFromSquare(textCreationSquare);
                tileIds.Add(tileId);

                // The tile's squares are built here, before it is added to the dictionary.
                // tiles.Add throws on a duplicate id.
                newTile.InitTile(tileId, data, startSquare, boardRef, rotation, boardContainer.transform);
                tiles.Add(newTile.Id, newTile);
                pathfinding.AddTileToGraphs(newTile.Id);
                
                // Visual info is built once, from the first block's container, but it uses
                // tileCenter, which is the middle of the whole data area.
                if (y == 0 && x == 0)
                    visualInfo = GetTileVisualInfo(newTile, data, tileCenter, exploreDirection);
            }
            
            // Difficulty is forced to Hard when forceHardTile is set and otherwise comes from the
            // data. The lambda captures data, boardRef and rotation so that entities are placed
            // later with the same mapping.
            onTileCreated(new TileCreated(tileDesignId, tileIds, forceHardTile ? ETileDifficulty.Hard : data.Difficulty, visualInfo, (entities) =>
            {
                return InitEntitiesOnTile(data, boardRef, rotation, entities);
            }));
        }

        /// <summary>
        /// Turns the direction into Euler angles via BoardUtil and packs them with the given
        /// position, the tile's container and the data's visual.
        /// </summary>
        public TileVisualInfo GetTileVisualInfo(Tile tile, TileData data, Vector3 position, EDirection exploreDirection)
        {
            Vector3 tileRotation = BoardUtil.GetRotationForDirection(exploreDirection);
            return new TileVisualInfo(position, Quaternion.Euler(tileRotation), tile.TileContainer, data.Visual);
        }

        /// <summary>
        /// Initialize the entities of a tile after the tile position has been found.
        /// </summary>
        /// <param name="data">The tile data.</param>
        /// <param name="boardRef">The placement square</param>
        /// <param name="rotation">The rotation applied to the tile data coordinates</param>
        /// <param name="entityCreated">Receives every entity created on the tile</param>
        /// <returns></returns>
        private IEnumerator InitEntitiesOnTile(TileData data, SquareId boardRef, Func<SquareId, SquareId> rotation, List<IEntity> entityCreated)
        {
            IEntityModule entityModule = GameEngine.Module<IEntityModule>();
            // Squares are stored row by row, so data square (x, y) sits at index x + y *
            // Dimension.x. For Dimension (4, 2), square (1, 1) is index 5.
            for (var y = 0; y < data.Dimension.y; ++y)
            {
                for (var x = 0; x < data.Dimension.x; ++x)
                {
                    SquareData squareData = data.Squares[x + y * data.Dimension.x];
                    if (squareData.Entities.Count == 0) continue;

                    foreach (var entityId in squareData.Entities)
                    {
                        // Get the entity instance
                        IEntityRequest request = entityModule.GetEntityRequest(entityId);
                        // The request is yielded first, and request.entity is read only once the
                        // coroutine resumes.
                        yield return request;
                        IEntity entity = request.entity;

                        // Each entity goes into the caller's list as soon as it is obtained,
                        // before it is placed.
                        entityCreated.Add(entity); 
                        
                        // Same mapping as tile creation: rotate the data square, then add the
                        // reference square.
                        SquareId squareId = rotation(new SquareId(x, y)) + boardRef;
                        // Runs each completion callback returned by the spawn as a coroutine.
                        foreach (Func<IEnumerator> onComplete in SpawnEntityOnSquare(squareId, entity))
                            yield return onComplete();
                        
                        // Set the Position in World
                        entity.Position = boardModule.GetEntityPositionFromSquareId(squareId, entity);
                        
                        // Chests get their rotation from the game phases module after their
                        // squares and position are set.
                        if (entity is Modules.Reward.RandomChestEntity chest)
                        {
                            GameEngine.Module<IGamePhasesModule>().SetEntityRotation(chest);
                        }

                        // Entities implementing ISpawnFromBoardInit run their own spawn coroutine
                        // last, after squares and position are set.
                        if (entity is ISpawnFromBoardInit bInit)
                        {
                            yield return bInit.SpawnFromBoardInit();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Get the left corner of the tile belonging to the square given.
        /// </summary>
        /// <param name="data"> The tile data</param>
        /// <param name="exploredFrom">The square from which we place the tile</param>
        /// <param name="exploreDirection">The direction</param>
        /// <returns></returns>
        private SquareId GetTileCreationRefSquare(TileData data, SquareId exploredFrom, EDirection exploreDirection)
        {
            SquareId boardRef = exploredFrom;
            // If the explored square belongs to a known tile, the reference becomes the first
            // square outside that tile in the explore direction (Tile.GetPlacementRefSquare).
            // Otherwise the explored square itself is used.
            TileId tileId = boardModule.GetTileIdFromSquare(exploredFrom);
            if (this.tiles.ContainsKey(tileId))
            {
                ITile tile = this.tiles[tileId];
                boardRef = tile.GetPlacementRefSquare(exploreDirection);
            }

            // Get the offset to add to the selected square to get the first tile in the top left corner.
            SquareId offset = new SquareId(data.BottomTilePlacement * tileLength, 0);

            // The idiot's guide (!!):
            // offset is the offset we use from the selected square to get the actual reference square to place the tiles at.
            // Since what we place is not a tile, but rather a tile datafile, which itself could not be square, we need to 
            // offset the tiles around according to the selected tile, which in this case is the tile at the bottom-right.
            // The first square of this template is actually the square on top. Here's an example with a tile with size (3, 2).
            // Top square is the first tile in this template; right square is the second tile. We want to offset both the bottom
            // tile and load them, so our truly final board's top-left corner tile must be one the bottom (nothing on the top),
            // and since we use the bottom right square to attach our new tile (since the bottom is the square we explored),
            // the board's in editor position offset it at its bottm 1 to the right (where the offset is BottomTilePlacement = 1).
            // We effectively want to offset it by its vector the other direction.
            // Therefore we subtract for the right direction, offseting it to the top left.

            switch (exploreDirection)
            {
                // Each case equals boardRef minus the rotated offset, so data square
                // (BottomTilePlacement * tileLength, 0) lands exactly on boardRef. Example:
                // BottomTilePlacement 1, tileLength 3, Top, boardRef (6, 9) gives (3, 9), and data
                // (3, 0) maps back to (6, 9). Under Right the same inputs give (6, 12).
                case EDirection.Top:
                    return new SquareId(boardRef.x - offset.x, boardRef.y - offset.y);

                case EDirection.Right:
                    return new SquareId(boardRef.x - offset.y, boardRef.y + offset.x);

                case EDirection.Bottom:
                    return new SquareId(boardRef.x + offset.x, boardRef.y + offset.y);

                case EDirection.Left:
                    return new SquareId(boardRef.x + offset.y, boardRef.y - offset.x);
                
                // Any other direction is treated like Top, matching the identity rotation that
                // GetRotationOperation uses as its default.
                default:
                    return new SquareId(boardRef.x - offset.x, boardRef.y - offset.y);
            }
        }

        /// <summary>
        /// Get the method to rotate the data coordinate according the the tile rotation
        /// </summary>
        /// <param name="exploreDirection">The Direction from which we place the tile</param>
        /// <returns>The method</returns>
        private Func<SquareId, SquareId> GetRotationOperation(EDirection exploreDirection)
        {
            // Quarter turns about the data origin. Top keeps coordinates, Right turns (x, y) into
            // (y, -x), Bottom negates both, and Left gives (-y, x). Example: data square (2, 1)
            // becomes (1, -2) under Right and (-1, 2) under Left.
            switch (exploreDirection)
            {
                case EDirection.Top:
                    return (id) => new SquareId(id.x, id.y);
                case EDirection.Right:
                    return (id) => new SquareId(id.y, -id.x);
                case EDirection.Bottom:
                    return (id) => new SquareId(-id.x, -id.y);
                case EDirection.Left:
                    return (id) => new SquareId(-id.y, id.x);
                default: 
                    return (id) => new SquareId(id.x, id.y);
            }
        }

        /// <summary>
        /// Returns the point halfway between the world positions of the reference square and the
        /// rotated far corner, which is the middle of the whole data area whatever the rotation.
        /// </summary>
        private Vector3 GetTileCenter(TileData data, SquareId squareRef, Func<SquareId, SquareId> rotationOperation)
        {
            SquareId topRight = new SquareId(data.Dimension.x - 1, data.Dimension.y - 1);
            topRight = rotationOperation(topRight);

            SquareId topIndex = squareRef + topRight;

            Vector3 botPos = boardModule.GetPositionFromSquareId(squareRef);
            Vector3 topPos = boardModule.GetPositionFromSquareId(topIndex);

            return Vector3.Lerp(botPos, topPos, 0.5f);
        }

        /// <summary>
        /// Throws KeyNotFoundException when the square's tile was never created. FindSquare and
        /// every square-based entity getter share this rule.
        /// </summary>
        public ITile FindTileWithSquare(SquareId squareId)
        {
            TileId tileId = boardModule.GetTileIdFromSquare(squareId);
            return this.tiles[tileId];
        }

        private ISquare FindSquare(SquareId squareId)
        {
            return FindTileWithSquare(squareId).GetSquare(squareId);
        }

        public ITile FindTile(TileId tileId)
        {
            return this.tiles[tileId];
        }

        /// <summary>
        /// Concatenates each tile's filtered entities. An entity spanning several squares is listed
        /// once per square it was added to.
        /// </summary>
        public ReadOnlyCollection<IEntity> GetAllEntity(List<TargetValidation> validations, TeamId teamRef = null)
        {
            List<IEntity> result = new List<IEntity>();

            foreach (var tile in this.tiles)
                result.AddRange(tile.Value.GetEntityOnTile(validations, teamRef));

            return new ReadOnlyCollection<IEntity>(result);
        }

        /// <summary>
        /// Returns a snapshot of the current tile keys.
        /// </summary>
        public ReadOnlyCollection<TileId> GetAllTiles()
        {
            List<TileId> result = new List<TileId>();

            foreach (var tile in this.tiles)
                result.Add(tile.Key);

            return new ReadOnlyCollection<TileId>(result);
        }

        /// <summary>
        /// Keeps only the squares where at least one entity passes the validations.
        /// </summary>
        public List<SquareId> GetAllSquaresWithEntity(List<TargetValidation> validations, TeamId teamRef = null)
        {
            List<SquareId> result = new List<SquareId>();

            foreach (var tilePair in this.tiles)
            {
                ReadOnlyCollection<ISquare> squares = tilePair.Value.GetSquares();
                foreach (ISquare square in squares)
                    if (square.GetEntityOnSquare(validations, teamRef).Count > 0)
				        result.Add(square.Id);
            }

            return result;
        }

        public List<SquareId> GetSquareWithEntity(TileId id, List<TargetValidation> validations, TeamId teamRef = null)
        {
            List<SquareId> result = new List<SquareId>();

            ReadOnlyCollection<ISquare> squares = this.tiles[id].GetSquares();
            foreach (ISquare square in squares)
                if (square.GetEntityOnSquare(validations, teamRef).Count > 0)
				    result.Add(square.Id);

            return result;
        }

        /// <summary>
        /// The check is unfiltered, so a square holding any entity at all is left out.
        /// </summary>
        public List<SquareId> GetEmptySquares(TileId id)
        {
            List<SquareId> result = new List<SquareId>();

            ReadOnlyCollection<ISquare> squares = this.tiles[id].GetSquares();
            foreach (ISquare square in squares)
                if (square.GetEntityOnSquare().Count == 0)
				    result.Add(square.Id);

            return result;
        }

        //---- ENTITY GETTER ------

        public ReadOnlyCollection<IEntity> GetEntityOnSquare(SquareId squareId)
        {
            return FindSquare(squareId).GetEntityOnSquare();
        }

        public ReadOnlyCollection<IEntity> GetEntityOnSquare(SquareId squareId, List<TargetValidation> validation, TeamId teamRef = null)
        {
            return FindSquare(squareId).GetEntityOnSquare(validation, teamRef);
        }

        public ReadOnlyCollection<IEntity> GetEntityOnTile(TileId tileId)
        {
            return this.tiles[tileId].GetEntityOnTile();
        }

        public ReadOnlyCollection<IEntity> GetEntityOnTile(TileId tileId, List<TargetValidation> validation, TeamId teamRef = null)
        {
            return this.tiles[tileId].GetEntityOnTile(validation, teamRef);
        }

        public ReadOnlyCollection<ISquare> GetSquaresOnTile(TileId tileId)
        {
            return this.tiles[tileId].GetSquares();
        }

        public void Dispose()
        {
            // After this, every tile lookup throws NullReferenceException. Destroying the
            // container also removes the tile and square GameObjects parented under it.
            this.tiles = null;
            UnityEngine.Object.Destroy(boardContainer);
        }

        //--- ENTITY MANAGER ----

        public List<Func<IEnumerator>> SpawnEntityOnSquare(SquareId target, IEntity entity)
        {
            // The returned callbacks are not run here. Callers such as InitEntitiesOnTile run each
            // one as a coroutine.
            return ManageEntityOnSquare(target, entity, (id, e) => FindSquare(id).AddEntity(e));
        }

        public List<Func<IEnumerator>> MoveEntityToSquare(SquareId start, SquareId end, IEntity entity)
        {
            // Removal from the start block happens before adding to the end block. Where the two
            // blocks overlap, the entities there get both a left and an entered notification.
            List<Func<IEnumerator>> result = ManageEntityOnSquare(start, entity, (id, e) => FindSquare(id).RemoveEntity(e));
            result.AddRange(ManageEntityOnSquare(end, entity, (id, e) => FindSquare(id).AddEntity(e)));
            return result;
        }

        public List<Func<IEnumerator>> RemoveEntityFromSquare(SquareId target, IEntity entity)
        {
            return ManageEntityOnSquare(target, entity, (id, e) => FindSquare(id).RemoveEntity(e));
        }

        /// <summary>
        /// Applies the operation to the Size × Size block that extends from the given square toward
        /// +x and +y, collecting every returned callback in order. Example: Size 2 at (4, 5)
        /// touches (4, 5), (4, 6), (5, 5) and (5, 6). Size 0 touches nothing. A square outside all
        /// tiles makes FindSquare throw partway through, after earlier squares have already
        /// changed.
        /// </summary>
        private List<Func<IEnumerator>> ManageEntityOnSquare(SquareId square, IEntity entity, Func<SquareId, IEntity, List<Func<IEnumerator>>> operation)
        {
            List<Func<IEnumerator>> onCompletes = new List<Func<IEnumerator>>();
            for (var x = 0; x < entity.Size; ++x)
            for (var y = 0; y < entity.Size; ++y)
            {
                SquareId id = new SquareId(square.x + x, square.y + y);
                onCompletes.AddRange(operation(id, entity));
            }
            return onCompletes;
        }

        /// <summary>
        /// This and the path, range and line-of-sight queries below forward unchanged to the
        /// BoardPathfinding instance.
        /// </summary>
        public List<SquareId> GetAvailableSquaresForMovement(
            IEntity source, SquareId origin, 
            PathfindingRange minRange, PathfindingRange maxRange, 
            PathfindingFilter filter, bool clearCache, bool excludeSelf)
        { 
            return this.pathfinding.GetAvailableSquaresForMovement(source, origin, minRange, maxRange, filter, clearCache, excludeSelf);
        }

        public PathfindingTarget SearchForEntity(IEntity source, SquareId origin, PathfindingFilter filter, 
            List<TargetValidation> targetValidations, bool squareIsFree, bool clearCache)
        {
            return this.pathfinding.SearchForEntity(source, origin, filter, 
                targetValidations, squareIsFree, clearCache);
        }

        public List<SquareId> GetSquaresInRange(IEntity source, SquareId origin, bool useLos,
            PathfindingRange minRange, PathfindingRange maxRange,                                
            PathfindingFilter filter = null, bool clearCache = true, bool excludeSelf = true)
        {
        return this.pathfinding.GetSquaresInRange(source, origin, useLos, minRange, 
            maxRange, filter, clearCache, excludeSelf);
        }

        public List<SquareId> GetPath(IEntity source, SquareId start, SquareId end, PathfindingFilter filter, PathfindingRange maxRange)
        {
            return this.pathfinding.GetPath(source, start, end, filter, maxRange);
        }

        public List<SquareId> GetLimitedPath(IEntity source, SquareId start, SquareId end, 
            PathfindingRange range, PathfindingFilter filter)
        {
            return this.pathfinding.GetLimitedPath(source, start, end, range, filter);
        }

        public bool HasLineOfSight(SquareId start, SquareId end, IEntity source, PathfindingFilter filter)
        {
            return this.pathfinding.HasLineOfSight(start, end, source, filter);
        }

        public void ClearPathfindingCaches()
        {
            this.pathfinding.ClearCaches();
        }

        public void ClearPathfindingRangeAvailableCache()
        {
            this.pathfinding.ClearRangeAvailableCache();
        }

        public List<EDirection> GetExplorableDirection(SquareId id)
        {
            return this.pathfinding.GetExplorableDirection(id);
        }

        public bool SquareExist(SquareId id)
        {
            // Existence comes from the pathfinding graphs, whereas TileExist checks the tiles
            // dictionary.
            return this.pathfinding.SquareExist(id);
        }

        public bool TileExist(TileId id)
        {
            return this.tiles.ContainsKey(id);
        }
    }
}
