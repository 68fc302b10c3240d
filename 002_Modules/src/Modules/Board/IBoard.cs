/*
 * Board enums and the internal board contract: tiles are created from TileData through a callback,
 * entities are found per tile, square or whole board through target validations with an optional
 * team, and spawn, move and remove return coroutine factories for the caller to run. Pathfinding,
 * range, line-of-sight and cache methods share IBoardPathfinding's signatures.
 */
using Core;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.AttackSpell;
using Modules.AlbeTiaStats;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace Modules.Board
{
    public enum EDistanceUnit
    {
        Square,
        Tile
    }

    public enum ETileType
    {
        Classic,
        Special
    }

    public enum ETileDifficulty
    {
        Normal,
        Hard
    }

    /// <summary>
    /// ETileSkin and EEnvironment list Jungle and Dungeon in opposite order, so ETileSkin.Dungeon
    /// and EEnvironment.Jungle are both 0; converting one to the other by number swaps them.
    /// </summary>
    public enum ETileSkin
    {
        Dungeon,
        Jungle
    }

    public enum EEnvironment
    {
        Jungle,
        Dungeon
    }

    interface IBoard
    {
        float SquareLength { get; }

        int TileLength { get; }

        /// <summary>
        /// The created tile comes through onTileCreated, not a return value, so callers continue
        /// their work in that callback.
        /// </summary>
        void CreateNewTile(TileData data, SquareId exploredFrom, EDirection exploreDirection, Action<TileCreated> onTileCreated, TileDesignId tileDesignId, bool forceHardTile);

        ReadOnlyCollection<ISquare> GetSquaresOnTile(TileId tileId);

        ReadOnlyCollection<IEntity> GetAllEntity(List<TargetValidation> validations, TeamId teamRef = null);

        List<SquareId> GetAllSquaresWithEntity(List<TargetValidation> validations, TeamId teamRef = null);

        List<SquareId> GetSquareWithEntity(TileId id, List<TargetValidation> validations, TeamId teamRef = null);

        List<SquareId> GetEmptySquares(TileId id);

        ReadOnlyCollection<IEntity> GetEntityOnTile(TileId tileId);

        ReadOnlyCollection<IEntity> GetEntityOnTile(TileId tileId, List<TargetValidation> validation, TeamId teamRef = null);

        ReadOnlyCollection<IEntity> GetEntityOnSquare(SquareId squareId);

        ReadOnlyCollection<IEntity> GetEntityOnSquare(SquareId squareId, List<TargetValidation> validation, TeamId teamRef = null);

        ReadOnlyCollection<TileId> GetAllTiles();

        /// <summary>
        /// These return Func&lt;IEnumerator&gt; steps instead of running them; nothing in a step
        /// starts until the caller invokes it and steps its enumerator.
        /// </summary>
        List<Func<IEnumerator>> SpawnEntityOnSquare(SquareId target, IEntity entity);

        List<Func<IEnumerator>> MoveEntityToSquare(SquareId start, SquareId end, IEntity entity);

        List<Func<IEnumerator>> RemoveEntityFromSquare(SquareId target, IEntity entity);

        List<SquareId> GetAvailableSquaresForMovement(IEntity source, SquareId origin, PathfindingRange minRange, PathfindingRange maxRange, PathfindingFilter filter, bool clearCache, bool excludeSelf);

        PathfindingTarget SearchForEntity(IEntity source, SquareId origin, PathfindingFilter filter, List<TargetValidation> targetValidations, bool squareIsFree, bool clearCache);

        List<SquareId> GetPath(IEntity source, SquareId start, SquareId end, PathfindingFilter filter, PathfindingRange maxRange);

        List<SquareId> GetLimitedPath(IEntity source, SquareId start, SquareId end, PathfindingRange range, PathfindingFilter filter);

        /// <summary>
        /// These default arguments apply only to calls made through an IBoard reference.
        /// </summary>
        List<SquareId> GetSquaresInRange(IEntity source, SquareId origin, bool useLos, PathfindingRange minRange, PathfindingRange maxRange, PathfindingFilter filter = null, bool clearCache = true, bool excludeSelf = true);

        bool HasLineOfSight(SquareId start, SquareId end, IEntity source, PathfindingFilter filter);

        void ClearPathfindingCaches();

        void ClearPathfindingRangeAvailableCache();

        List<EDirection> GetExplorableDirection(SquareId id);

        bool SquareExist(SquareId id);

        bool TileExist(TileId id);

        bool CanPlaceTile(TileData data, SquareId exploredFrom, EDirection exploreDirection);

        Rect GetBoardBorders();

        /// <summary>
        /// Declared as a plain method, so a using statement cannot dispose an IBoard.
        /// </summary>
        void Dispose();
    }
}
