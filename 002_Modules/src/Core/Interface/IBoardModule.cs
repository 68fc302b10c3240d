/*
 * Declares the board service: building a board from an AdventureSetup, adding tiles, converting
 * between SquareId, TileId and world positions, placing and moving entities on squares, and
 * pathfinding, range and line-of-sight queries. Tiles contain squares, so most lookups go square
 * to tile or tile to squares. Many pathfinding queries take a clearCache flag that defaults to
 * true, and ClearPathfindingCaches resets the same cache on demand. The module is disposable
 * through IDisposable and also exposes DisposeBoard.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Core.DataTypes;
using Core.Enum;
using Modules.Board;
using Modules.Quest;
using UnityEngine;
using Util.Weight;
using Object = System.Object;
using System.Collections;

namespace Core.Interface
{
    public interface IBoardModule : IBaseModule, IDisposable
    {
        int TileLength { get; }

        float SquareLength { get; }

        /// <summary>
        /// root is optional and defaults to null, so callers may set up the board without passing a
        /// parent GameObject.
        /// </summary>
        void SetupBoard(AdventureSetup setup, GameObject root = null);
        void AddRules(List<IDrawRule<TileDesignId>> rules);
        void CreateStartingTile();
        /// <summary>
        /// Overload of CreateStartingTile that names the tile design to use instead of leaving the
        /// choice to the module.
        /// </summary>
        void CreateStartingTile(TileDesignId tileId);
        /// <summary>
        /// The new tile is placed by exploring from an existing square in the given direction.
        /// </summary>
        void DrawTile(SquareId exploreFrom, EDirection direction);

        /// <summary>
        /// Returned as an enumerator so a coroutine can yield on it, and onTileAnimationOver lets
        /// the caller react when the animation ends; spawnAnimation defaults to true.
        /// </summary>
        IEnumerator InstantiateTileVisual(TileVisualInfo info, ETileDifficulty difficulty, Action onTileAnimationOver,
            bool spawnAnimation = true);

        void DisplayTileVfxs(List<TileId> newTiles);
        void ToggleVfxs(bool isActive);
        bool IsOnTileWithUnexploredEdge(TileId source);
        /// <summary>
        /// Both events use delegate types declared on BoardModule, so their signatures live there.
        /// </summary>
        event BoardModule.OnTileCreatedEvent OnTileCreation;
        event BoardModule.OnTileDifficultyEvent OnTileDifficulty;

        #region EntityGetter

        /// <summary>
        /// Callers get read-only collections, and teamRef defaults to null when no team reference
        /// is needed for the validations.
        /// </summary>
        ReadOnlyCollection<IEntity> GetAllEntity(List<TargetValidation> validations, TeamId teamRef = null);
        List<SquareId> GetAllSquaresWithEntity(List<TargetValidation> validations, TeamId teamRef = null);
        List<SquareId> GetSquareWithEntity(TileId id, List<TargetValidation> validations, TeamId teamRef = null);
        List<SquareId> GetEmptySquares(TileId id);
        ReadOnlyCollection<IEntity> GetEntityOnTile(TileId tileId);
        ReadOnlyCollection<IEntity> GetEntityOnTile(TileId tileId, List<TargetValidation> validations, TeamId teamRef = null);
        ReadOnlyCollection<IEntity> GetEntityOnSquare(SquareId squareId);
        ReadOnlyCollection<IEntity> GetEntityOnSquare(SquareId squareId, List<TargetValidation> validations, TeamId teamRef = null);
       
        #endregion

        #region Board

        ReadOnlyCollection<TileId> GetAllTilesOnBoard();
        Vector3 GetPositionFromSquareId(SquareId id);
        Vector3 GetPositionFromTileId(TileId id);
        Vector3 GetEntityPositionFromSquareId(SquareId id, IEntity entity);
        TileId GetTileIdFromSquare(SquareId id);
        List<SquareId> GetSquareIdsFromTile(TileId id);
        TileId GetTileIdFromPosition(Vector3 position);
        SquareId GetSquareIdFromPosition(Vector3 position);

        #endregion


        #region Spawn-Move-Delete Entity

        SquareId GetSquareIdFromEntity(IEntity entity);
        /// <summary>
        /// Each of the three calls returns a factory rather than a running coroutine: the caller
        /// invokes the delegate and iterates the enumerator it yields.
        /// </summary>
        Func<IEnumerator> SpawnEntityOnSquare(SquareId target, IEntity entity);
        Func<IEnumerator> MoveEntityToSquare(SquareId start, SquareId end, IEntity entity);
        Func<IEnumerator> RemoveEntityFromSquare(SquareId target, IEntity entity);

        #endregion

        #region Pathfinding

        ReadOnlyCollection<TileData> GetAllTileData();

        List<SquareId>
            GetAvailableSquaresForMovement(IEntity source, SquareId start, PathfindingRange range, PathfindingFilter filter = null, bool clearCache = true, bool excludeSelf = true);

        /// <summary>
        /// Unlike the single-range overload, this one takes a lower and an upper range bound, and
        /// filter has no default here.
        /// </summary>
        List<SquareId> GetAvailableSquaresForMovement(IEntity source, SquareId origin, PathfindingRange minRange,
            PathfindingRange maxRange, PathfindingFilter filter, bool clearCache = true, bool excludeSelf = true);

        /// <summary>
        /// Returns one PathfindingTarget rather than a list; squareIsFree is a required flag passed
        /// along with the validations.
        /// </summary>
        PathfindingTarget SearchForEntity(IEntity source, SquareId origin,
            List<TargetValidation> targetValidations,
            bool squareIsFree,
            PathfindingFilter filter = null, bool clearCache = true);

        List<SquareId> GetPath(IEntity source, SquareId start, SquareId end, PathfindingFilter filter = null,
            PathfindingRange maxRange = null);

        /// <summary>
        /// Unlike GetPath, whose maxRange is optional and defaults to null, the range here is
        /// required.
        /// </summary>
        List<SquareId> GetLimitedPath(IEntity source, SquareId start, SquareId end, PathfindingRange range,
            PathfindingFilter filter = null);

        /// <summary>
        /// useLos selects whether line of sight is part of the range check; excludeSelf defaults to
        /// true.
        /// </summary>
        List<SquareId>
            GetSquaresInRange(IEntity source, SquareId origin, bool useLos, PathfindingRange range,
                PathfindingFilter filter = null, bool clearCache = true, bool excludeSelf = true);

        List<SquareId> GetSquaresInRange(IEntity source, SquareId origin, bool useLos, PathfindingRange minRange,
            PathfindingRange maxRange, PathfindingFilter filter = null, bool clearCache = true, bool excludeSelf = true);

        List<PathfindingTarget> GetTargets(PathfindingTargetArgs args, bool clearCache = true, bool excludeSelf = true);
        List<PathfindingTarget> GetTargetsInRange(PathfindingTargetArgs args, bool clearCache = true, bool excludeSelf = true);

        bool HasLineOfSight(SquareId start, SquareId end, IEntity source,
            PathfindingFilter filter = null);

        void ClearPathfindingCaches();

        #endregion

        List<EDirection> GetExplorableDirection(SquareId id);
        
        bool SquareExist(SquareId id);
        
        bool TileExist(TileId id);
        
        Rect GetBoardBorders();

        /// <summary>
        /// Declared alongside the Dispose that IDisposable requires.
        /// </summary>
        void DisposeBoard();
    }
}
