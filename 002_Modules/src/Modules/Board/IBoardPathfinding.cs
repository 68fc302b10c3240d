/*
 * Internal pathfinding contract: tiles are added to its graphs one at a time, squares are queried
 * for movement, range, paths, line of sight, entity search and explorable directions, and caches
 * are cleared either fully or only for range availability.
 */
using Core.DataTypes;
using Core.Interface;
using System.Collections.Generic;
using UnityEngine;

namespace Modules.Board
{

    interface IBoardPathfinding
    {
        void AddTileToGraphs(TileId tile);

        List<SquareId> GetAvailableSquaresForMovement(IEntity source,SquareId origin, PathfindingRange minRange, PathfindingRange maxRange, PathfindingFilter filter, bool clearCache, bool excludeSelf);

        PathfindingTarget SearchForEntity(IEntity source, SquareId origin, PathfindingFilter filter, List<TargetValidation> targetValidations, bool squareIsFree, bool clearCache);

        List<SquareId> GetPath(IEntity source, SquareId start, SquareId end, PathfindingFilter filter, PathfindingRange maxRange);

        List<SquareId> GetLimitedPath(IEntity source, SquareId start, SquareId end, PathfindingRange range, PathfindingFilter filter);

        /// <summary>
        /// Only this method has defaults: no filter, a cleared cache and self excluded.
        /// </summary>
        List<SquareId> GetSquaresInRange(IEntity source, SquareId origin, bool useLos, PathfindingRange minRange, PathfindingRange maxRange, PathfindingFilter filter = null, bool clearCache = true, bool excludeSelf = true);

        bool HasLineOfSight(SquareId start, SquareId end, IEntity source, PathfindingFilter filter);

        void ClearCaches();

        void ClearRangeAvailableCache();

        List<EDirection> GetExplorableDirection(SquareId id);

        bool SquareExist(SquareId id);
    }
}
