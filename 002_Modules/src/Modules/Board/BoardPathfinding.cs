/*
 * Builds an adjacency graph of board squares as tiles are added, then answers grid queries on it:
 * squares reachable for movement, squares in range with or without line of sight, A* paths cut to
 * a range, a breadth-first search for a matching entity, and the open edges of the board. Searches
 * expand ring by ring or by A*. Both consult per-square movement and line-of-sight caches, whose
 * entries are computed for whichever source and filter asked first, so callers pass clearCache or
 * call ClearCaches between queries for different entities or filters. A diagonal step is admitted
 * only when one of its two corner squares passes the same check as the step. Multi-square entities
 * are tested on every square PathfindingUtil.GetEntityOwnedSquares returns for a position.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using UnityEngine;

namespace Modules.Board
{
    internal class BoardPathfinding : IBoardPathfinding
    {
        /// <summary>
        /// Supplies the squares of a tile, the entities on a square and TileLength.
        /// </summary>
        private IBoard board;
        /// <summary>
        /// Read only by SearchForEntity, to get the alignment between the source and each candidate
        /// entity.
        /// </summary>
        private IGamePhasesModule gamePhasesModule;
        /// <summary>
        /// Static, so it is shared by every instance; LogPathfinding writes it out and then empties
        /// it.
        /// </summary>
        private static string pathfindingLog = string.Empty;

        /// <summary>
        /// Holds every square added through AddTileToGraphs, each with links to its existing
        /// 8-neighbours; a square counts as on the board exactly when it is a key here.
        /// </summary>
        private Dictionary<SquareId, GraphNode> squareGraph;
        /// <summary>
        /// Keyed by square alone, so an entry holds the answer for the source and filter that first
        /// asked; only ClearCaches empties it.
        /// </summary>
        private Dictionary<SquareId, bool> lineOfSightCache;
        /// <summary>
        /// Keyed by square alone like the line-of-sight cache, so it must be cleared before a
        /// different source or filter reuses it.
        /// </summary>
        private Dictionary<SquareId, bool> movementCache;
        /// <summary>
        /// Used only for sources with Size &gt; 1: maps each covered square to the squares seen
        /// from it. The key ignores range and filter, and only ClearRangeAvailableCache empties it.
        /// </summary>
        private Dictionary<SquareId, List<SquareId>> rangeAvailableCache;

        public BoardPathfinding(IBoard board)
        {
            this.board = board;
            // Resolved once here, so this instance keeps the module returned at construction.
            this.gamePhasesModule = GameEngine.Module<IGamePhasesModule>();
            // 1000 is only the initial capacity; the dictionaries grow past it.
            this.squareGraph = new Dictionary<SquareId, GraphNode>(1000);
            this.lineOfSightCache = new Dictionary<SquareId, bool>(1000);
            this.movementCache = new Dictionary<SquareId, bool>(1000);
            this.rangeAvailableCache = new Dictionary<SquareId, List<SquareId>>(1000);
        }

        public void AddTileToGraphs(TileId tile)
        {
            // Squares are linked one at a time, so each one links to graph squares already
            // present, including squares of this tile added before it.
            var squares = board.GetSquaresOnTile(tile);
            foreach (var square in squares)
            {
                // Dictionary.Add inside throws if a square is already in the graph, so a tile can
                // be added only once.
                LinkNewIdsToGraph(square.Id);
            }
        }

        private void LinkNewIdsToGraph(SquareId newId)
        {
            // Only neighbours already in the graph are returned; links to squares added later come
            // from their own call, which back-links them here.
            var adjacentIds = GetAdjacentIds(newId);
            var graphNode = new GraphNode(adjacentIds);
            // Refiltered with the node's own id after every link change, both here and on each
            // neighbour below.
            graphNode.FilterNonDiagonalLinks(newId);

            squareGraph.Add(newId, graphNode);
            foreach (var adjacent in adjacentIds)
            {
                // A neighbour's existing node gets the back-link, which keeps links symmetric
                // between the two squares.
                squareGraph[adjacent].AddLink(newId);
                squareGraph[adjacent].FilterNonDiagonalLinks(adjacent);
            }
        }

        private List<SquareId> GetAdjacentIds(SquareId id)
        {
            var adjacents = new List<SquareId>(8);
            // Scans the 3x3 block around id and skips its centre.
            for (int x = id.x - 1; x <= id.x + 1; ++x)
            {
                for (int y = id.y - 1; y <= id.y + 1; ++y)
                {
                    if (id.x == x && id.y == y)
                    {
                        continue;
                    }

                    var adjacentId = new SquareId(x, y);
                    if (squareGraph.ContainsKey(adjacentId))
                    {
                        adjacents.Add(adjacentId);
                    }
                }
            }
            return adjacents;
        }

        private ReadOnlyCollection<SquareId> GetAdjacentIdsOptimised(SquareId id, bool useDiagonals)
        {
            // The indexer throws KeyNotFoundException when id is not in the graph, so callers may
            // only pass graph squares.
            return useDiagonals ? squareGraph[id].Links : squareGraph[id].NoDiagonalLinks;
        }

        public void ClearCaches()
        {
            // Only the line-of-sight and movement caches are emptied; rangeAvailableCache
            // survives.
            lineOfSightCache.Clear();
            movementCache.Clear();
        }

        public void ClearRangeAvailableCache()
        {
            rangeAvailableCache.Clear();
        }

        private bool CanMoveThroughSquare(SquareId square, IEntity source, PathfindingFilter filter)
        {
            // Tests every square the source would cover if placed on square. It returns false at
            // the first off-board or blocked square and caches each verdict, so covered squares
            // after a failure stay uncached.
            var squares = PathfindingUtil.GetEntityOwnedSquares(source, square);
            foreach (var currentSquare in squares)
            {
                if (movementCache.ContainsKey(currentSquare))
                {
                    if (!movementCache[currentSquare])
                    {
                        return false;
                    }
                }
                else
                {
                    // A square missing from the graph counts as blocked.
                    if (!squareGraph.ContainsKey(currentSquare) || AreEntitiesBlockingSource(currentSquare, source, (e) => e.BlockMovement, filter))
                    {
                        movementCache.Add(currentSquare, false);
                        return false;
                    }

                    movementCache.Add(currentSquare, true);
                }
            }

            return true;
        }

        private bool CanSeeThroughSquare(SquareId square, IEntity source, PathfindingFilter filter)
        {
            if (lineOfSightCache.ContainsKey(square))
            {
                return lineOfSightCache[square];
            }

            // Off-board squares count as opaque.
            var canSee = squareGraph.ContainsKey(square) && !AreEntitiesBlockingSource(square, source, (e) => e.BlockLineOfSight, filter);
            lineOfSightCache.Add(square, canSee);
            return canSee;
        }

        /// <summary>
        /// getEntitySide chooses which property, BlockMovement or BlockLineOfSight, is passed to
        /// PathfindingUtil.IsEntityBlockingSource; the result is true if any entity on the square
        /// matches.
        /// </summary>
        private bool AreEntitiesBlockingSource(SquareId square, IEntity source, Func<IEntity, Core.Enum.EEntitySide> getEntitySide, PathfindingFilter filter)
        {
            var entities = board.GetEntityOnSquare(square);
            return entities.FirstOrDefault(e => PathfindingUtil.IsEntityBlockingSource(source, e, getEntitySide(e), filter)) != null;
        }

        private bool CanStayOnSquare(SquareId square, IEntity source)
        {
            // Sources that do not occupy squares fit anywhere, whether or not the square exists.
            if (!source.OccupySquare)
            {
                return true;
            }

            var squares = PathfindingUtil.GetEntityOwnedSquares(source, square);
            foreach (var currentSquare in squares)
            {
                var entities = board.GetEntityOnSquare(currentSquare);
                // Other occupants are compared by reference here, while CanStayOnSquareUnique
                // compares by Id.
                if (entities.FirstOrDefault(e => e.OccupySquare && e != source) != null)
                {
                    return false;
                }
            }

            return true;
        }

        public List<SquareId> GetAvailableSquaresForMovement(IEntity source, SquareId origin, PathfindingRange minRange, PathfindingRange maxRange, PathfindingFilter filter, bool clearCache, bool excludeSelf)
        {
            // First collects every square reachable through passable squares within the ranges,
            // then drops those where the source cannot end its move.
            var availableNodes = GetAvailableNodes(source, origin, CanMoveThroughSquare, minRange, maxRange, filter);
            // Walking backwards keeps RemoveAt from shifting squares that are still to be checked.
            for (int i = availableNodes.Count - 1; i >= 0; --i)
            {
                if (!CanStayOnSquare(availableNodes[i], source))
                {
                    availableNodes.RemoveAt(i);
                }
            }

            var selfSquares = PathfindingUtil.GetEntityOwnedSquares(source, origin);
            if (excludeSelf)
            {
                ExcludeEntityOwnedSquares(selfSquares, availableNodes);
            }

            // clearCache empties only the movement and line-of-sight caches.
            if (clearCache)
            {
                ClearCaches();
            }

            return availableNodes;
        }

        /// <summary>
        /// Expands level by level from origin through passable squares. Returns the first entity
        /// that passes targetValidations on a square next to the explored area, paired with the
        /// explored square it was seen from, or null once nothing is left to expand.
        /// </summary>
        public PathfindingTarget SearchForEntity(IEntity source, SquareId origin, PathfindingFilter filter, List<TargetValidation> targetValidations, bool squareIsFree, bool clearCache)
        {
            var closedSet = new HashSet<SquareId>();
            // openSet holds this level's squares; openSetCopy marks every square already inspected
            // for targets, so each is inspected once; closedSet marks squares already queued for
            // expansion.
            var openSet = new List<SquareId>() { origin };
            var openSetCopy = new HashSet<SquareId>();
            var nextStepNodes = new List<SquareId>();
            List<SquareId> currentSquares = new List<SquareId>();
            do
            {
                for (int i = openSet.Count - 1; i >= 0; --i)
                {
                    var openSquare = openSet[i];
                    currentSquares = PathfindingUtil.GetEntityOwnedSquares(source, openSquare);
                    nextStepNodes.Clear();
                    foreach (var current in currentSquares)
                    {
                        // Validation always passes here, so every unseen neighbour is inspected
                        // for targets, even one that blocks movement.
                        FindAvailableAdjacentNodes(openSetCopy, nextStepNodes, current, source, (id, e, a) => true, filter);
                        for (int j = 0; j < nextStepNodes.Count; ++j)
                        {
                            var entities = board.GetEntityOnSquare(nextStepNodes[j]);
                            foreach (var entity in entities)
                            {
                                if (targetValidations.Validate(entity, gamePhasesModule.GetAlignement(source, entity)))
                                {
                                    // With squareIsFree, the target's square must hold no
                                    // occupying entity other than the source, compared by Id.
                                    if (!squareIsFree || CanStayOnSquareUnique(source, nextStepNodes[j]))
                                    {
                                        if (clearCache)
                                        {
                                            ClearCaches();
                                        }

                                        // The returned square is the open square the search
                                        // reached, not the square the target stands on.
                                        return new PathfindingTarget(entity, openSquare);
                                    }
                                }
                            }
                        }
                    }

                    // Only passable neighbours are queued for the next level.
                    FindAvailableAdjacentNodes(closedSet, openSet, openSquare, source, CanMoveThroughSquare, filter);
                    openSet.RemoveAt(i);
                }
            } while (openSet.Count > 0);

            if (clearCache)
            {
                ClearCaches();
            }

            return null;
        }

        /// <summary>
        /// Marks each examined neighbour in closedSet before validating it, so a square rejected
        /// once is not retried from another direction. A diagonal rejected by IsDiagonalValid is
        /// skipped without marking, so another route can still reach it.
        /// </summary>
        private void FindAvailableAdjacentNodes(HashSet<SquareId> closedSet, List<SquareId> nextStepNodes, SquareId current, IEntity source, Func<SquareId, IEntity, PathfindingFilter, bool> nodeValidation, PathfindingFilter filter)
        {
            ReadOnlyCollection<SquareId> links = GetAdjacentIdsOptimised(current, filter.useDiagonals);
            foreach (var adjacent in links)
            {
                if (closedSet.Contains(adjacent))
                {
                    continue;
                }

                if (filter.useDiagonals && adjacent.x != current.x && adjacent.y != current.y && !IsDiagonalValid(current, adjacent, source, nodeValidation, filter))
                {
                    continue;
                }

                closedSet.Add(adjacent);
                if (nodeValidation(adjacent, source, filter))
                {
                    nextStepNodes.Add(adjacent);
                }
            }
        }

        public List<SquareId> GetSquaresInRange(IEntity source, SquareId origin, bool useLos, PathfindingRange minRange, PathfindingRange maxRange, PathfindingFilter filter = null, bool clearCache = true, bool excludeSelf = true)
        {
            // A null filter becomes a default PathfindingFilter.
            filter = filter ?? new PathfindingFilter();
            var squares = useLos ? GetSquaresInRangeAndLos(source, origin, minRange, maxRange, filter, excludeSelf) : GetSquaresInRange(source, origin, minRange, maxRange, filter, excludeSelf);
            if (clearCache)
            {
                ClearCaches();
            }
            return squares;
        }

        /// <summary>
        /// Ignores blockers. For a multi-square source it merges the ranges measured from each
        /// covered square and drops duplicates through uniqueSquares, keeping the order of first
        /// discovery.
        /// </summary>
        private List<SquareId> GetSquaresInRange(IEntity source, SquareId origin, PathfindingRange minRange, PathfindingRange maxRange, PathfindingFilter filter, bool excludeSelf)
        {
            var squaresInRange = new List<SquareId>();
            var uniqueSquares = new HashSet<SquareId>();
            var selfSquares = PathfindingUtil.GetEntityOwnedSquares(source, origin);
            foreach (var square in selfSquares)
            {
                // The always-true validation lets the search pass through every graph square.
                var availableNodes = GetAvailableNodes(source, square, (id, entity, arg3) => true, minRange, maxRange, filter);
                for (int i = availableNodes.Count - 1; i >= 0; --i)
                {
                    if (uniqueSquares.Contains(availableNodes[i]))
                    {
                        continue;
                    }

                    squaresInRange.Add(availableNodes[i]);
                    uniqueSquares.Add(availableNodes[i]);
                }
            }

            if (excludeSelf)
            {
                ExcludeEntityOwnedSquares(selfSquares, squaresInRange);
            }

            return squaresInRange;
        }

        /// <summary>
        /// Expands only through see-through squares, then keeps a square only if HasLineOfSight
        /// holds from the covered square it was measured from.
        /// </summary>
        private List<SquareId> GetSquaresInRangeAndLos(IEntity source, SquareId origin, PathfindingRange minRange, PathfindingRange maxRange, PathfindingFilter filter, bool excludeSelf)
        {
            var squaresInRange = new List<SquareId>();
            var uniqueSquares = new HashSet<SquareId>();
            var selfSquares = PathfindingUtil.GetEntityOwnedSquares(source, origin);
            foreach (var square in selfSquares)
            {
                // The cache is used only for Size > 1 and is read whatever the current ranges or
                // filter are.
                var fromCache = source.Size > 1 && rangeAvailableCache.ContainsKey(square);
                var availableNodes = fromCache ? rangeAvailableCache[square] : GetAvailableNodes(source, square, CanSeeThroughSquare, minRange, maxRange, filter);

                if (!fromCache)
                {
                    List<SquareId> cachedSquares = null;
                    if (source.Size > 1)
                    {
                        rangeAvailableCache.Add(square, new List<SquareId>(availableNodes.Count));
                        cachedSquares = rangeAvailableCache[square];
                    }

                    for (int i = availableNodes.Count - 1; i >= 0; --i)
                    {
                        if (!HasLineOfSight(square, availableNodes[i], source, filter))
                        {
                            continue;
                        }

                        // Visible squares go into the per-square cache before deduplication, so
                        // that entry stays complete for later calls.
                        cachedSquares?.Add(availableNodes[i]);
                        if (uniqueSquares.Contains(availableNodes[i]))
                        {
                            continue;
                        }

                        squaresInRange.Add(availableNodes[i]);
                        uniqueSquares.Add(availableNodes[i]);
                    }
                }
                else
                {
                    for (int i = availableNodes.Count - 1; i >= 0; --i)
                    {
                        if (uniqueSquares.Contains(availableNodes[i]))
                        {
                            continue;
                        }

                        squaresInRange.Add(availableNodes[i]);
                        uniqueSquares.Add(availableNodes[i]);
                    }
                }
            }

            if (excludeSelf)
            {
                ExcludeEntityOwnedSquares(selfSquares, squaresInRange);
            }

            return squaresInRange;
        }

        private void ExcludeEntityOwnedSquares(List<SquareId> entitySquares, List<SquareId> squares)
        {
            for (int i = squares.Count - 1; i >= 0; --i)
            {
                if (entitySquares.Contains(squares[i]))
                {
                    squares.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Expands outward in passes, one cost step per pass, and reports each popped node whose
        /// cost reaches minRangeDist. In square units with max 2: pass 0 pops start, pass 1 pops
        /// cost-1 nodes, pass 2 pops cost-2 nodes, and then movementCost becomes 3 and stops the
        /// loop, so the cost-3 nodes queued in pass 2 are never reported.
        /// </summary>
        private List<SquareId> GetAvailableNodes(IEntity source, SquareId start, Func<SquareId, IEntity, PathfindingFilter, bool> nodeValidation, PathfindingRange minRange, PathfindingRange maxRange, PathfindingFilter filter)
        {
            var closedSet = new HashSet<SquareId>();
            var resultNodes = new List<SquareId>();
            var openSet = new List<AStarNode>() { new AStarNode(start, 0f, 0f, null) };
            int movementCost = 0;
            // Assuming tiles are 2x2, (1,1) and (0,0) should be the same tile, thus we need to reduce the min range by 1
            int minRangeDist = minRange.unit == EDistanceUnit.Tile ? minRange.amount - 1 : minRange.amount;
            do
            {
                // The count is taken before expanding, so nodes appended during this pass wait for
                // the next pass.
                int length = openSet.Count;
                if (length == 0)
                {
                    break;
                }

                for (int i = length - 1; i >= 0; --i)
                {
                    var current = openSet[i];
                    FindAvailableAdjacentNodes(closedSet, openSet, current, source, nodeValidation, maxRange, filter);
                    // Cost counts squares in square mode and tile crossings in tile mode.
                    if (current.cost >= minRangeDist)
                    {
                        resultNodes.Add(current.id);
                    }
                    openSet.RemoveAt(i);
                }

                ++movementCost;
            } while (maxRange.unit == EDistanceUnit.Tile || movementCost <= maxRange.amount);

            return resultNodes;
        }

        /// <summary>
        /// Builds the next ring from current's links. In tile mode a step costs 1 only when it
        /// enters another tile, and a neighbour is dropped when the footprint there would reach
        /// maxRange.amount crossings.
        /// </summary>
        private void FindAvailableAdjacentNodes(HashSet<SquareId> closedSet, List<AStarNode> nextStepNodes, AStarNode current, IEntity source, Func<SquareId, IEntity, PathfindingFilter, bool> nodeValidation, PathfindingRange maxRange, PathfindingFilter filter)
        {
            var sourceSquares = new List<SquareId>(source.Size * source.Size);
            ReadOnlyCollection<SquareId> links = GetAdjacentIdsOptimised(current.id, filter.useDiagonals);
            foreach (var adjacent in links)
            {
                var addedCost = current.cost;
                if (maxRange.unit == EDistanceUnit.Tile)
                {
                    PathfindingUtil.GetEntityOwnedSquares(source, adjacent, sourceSquares);
                    // The step is free only if every square the source would cover at adjacent
                    // lies on current's tile. With maxRange 2 tiles, one crossing gives 1 and is
                    // allowed, and a second crossing gives 2 and is dropped.
                    var newMovementCost = addedCost + (IsOnSameTile(current.id, sourceSquares) ? 0 : 1);
                    if (newMovementCost >= maxRange.amount)
                    {
                        continue;
                    }
                    // The stored cost compares only the two single squares, not the footprint.
                    addedCost += IsOnSameTile(current.id, adjacent) ? 0 : 1;
                }
                else
                {
                    ++addedCost;
                }

                if (closedSet.Contains(adjacent))
                {
                    continue;
                }

                if (filter.useDiagonals && adjacent.x != current.id.x && adjacent.y != current.id.y && !IsDiagonalValid(current.id, adjacent, source, nodeValidation, filter))
                {
                    continue;
                }

                closedSet.Add(adjacent);
                if (nodeValidation(adjacent, source, filter))
                {
                    nextStepNodes.Add(new AStarNode(adjacent, addedCost, 0f, null));
                }
            }
        }

        /// <summary>
        /// Floor division maps coordinates to tile indices, also for negatives: with TileLength 2,
        /// x = -1 gives floor(-0.5) = -1, a different tile from x = 0.
        /// </summary>
        private bool IsOnSameTile(SquareId s1, SquareId s2)
        {
            int tileLength = board.TileLength;
            int x = Mathf.FloorToInt(s1.x / (float)tileLength);
            int y = Mathf.FloorToInt(s1.y / (float)tileLength);
            int s2x = Mathf.FloorToInt(s2.x / (float)tileLength);
            int s2y = Mathf.FloorToInt(s2.y / (float)tileLength);
            return x == s2x && y == s2y;
        }

        /// <summary>
        /// True only when every listed square lies on s1's tile; an empty list gives true.
        /// </summary>
        private bool IsOnSameTile(SquareId s1, List<SquareId> squares)
        {
            int tileLength = board.TileLength;
            int x = Mathf.FloorToInt(s1.x / (float)tileLength);
            int y = Mathf.FloorToInt(s1.y / (float)tileLength);

            for (int i = squares.Count, count = 0; count < i; ++count)
            {
                int squareX = Mathf.FloorToInt(squares[count].x / (float)tileLength);
                int squareY = Mathf.FloorToInt(squares[count].y / (float)tileLength);

                if (x != squareX || y != squareY)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Clears the caches on both sides of the search. The result starts with start, and an
        /// unreachable end yields an empty list.
        /// </summary>
        public List<SquareId> GetPath(IEntity source, SquareId start, SquareId end, PathfindingFilter filter, PathfindingRange maxRange)
        {
            ClearCaches();
            var result = GetPath(source, start, end, CanMoveThroughSquare, filter, maxRange);
            var resultAsSquareIds = result?.Select(n => n.id).ToList() ?? new List<SquareId>();

            ClearCaches();
            return resultAsSquareIds;
        }

        /// <summary>
        /// Finds an unrestricted path, then cuts it to range and to the last square the source can
        /// stop on. If no path exists, it logs an error and returns only start.
        /// </summary>
        public List<SquareId> GetLimitedPath(IEntity source, SquareId start, SquareId end, PathfindingRange range, PathfindingFilter filter)
        {
            ClearCaches();

            var sourceOccupySquare = source.OccupySquare;
            // OccupySquare is cleared only for the search and restored right after it.
            source.OccupySquare = false;

            // The search uses this filter: the source's MoveFilter merged with bypassValidation
            // entries for the Enemy and Ally sides.
            PathfindingFilter ignoreEntitiesFilter = new PathfindingFilter()
            {
                bypassValidation = new List<TargetValidation>()
                {
                    new TargetValidation(EEntitySide.Enemy),
                    new TargetValidation(EEntitySide.Ally),
                }
            };
            ignoreEntitiesFilter.Merge(source.MoveFilter);

            // A null maxRange imposes no step limit.
            var pathAsNodes = GetPath(source, start, end, CanMoveThroughSquare, ignoreEntitiesFilter, null);
            source.OccupySquare = sourceOccupySquare;
            if (pathAsNodes == null)
            {
                // This should never happen, it means there was no valid path between given squares
                Debug.LogErrorFormat("Pathfinding.GetLimitedPath: could not find a path between start {0} / end {1}. Entity = {2}", start, end, source.Id);
                return new List<SquareId>() { start };
            }

            List<SquareId> resultAsSquareIds = pathAsNodes.Select(n => n.id).ToList();


            // The path is first cut to range and then at blocked or unstoppable squares.
            resultAsSquareIds = range.unit == EDistanceUnit.Square ? TruncatePathMaxRangeSquare(resultAsSquareIds, range) : TruncatePathMaxRangeTile(resultAsSquareIds, range);
            resultAsSquareIds = TruncatePathWithInvalidSquare(source, resultAsSquareIds, filter);

            ClearCaches();
            return resultAsSquareIds;
        }

        /// <summary>
        /// Start is path[0], so Count - 1 is the step count. With amount 3 and 6 entries, entries 4
        /// and 5 are removed, leaving start and three steps.
        /// </summary>
        private List<SquareId> TruncatePathMaxRangeSquare(List<SquareId> path, PathfindingRange range)
        {
            if (path.Count - 1 > range.amount)
            {
                path.RemoveRange(range.amount + 1, path.Count - 1 - range.amount);
            }
            return path;
        }

        /// <summary>
        /// Counts tile crossings along the path and cuts at the step where they reach amount. With
        /// amount 1, the first step into a new tile is removed, so the path stays on the start
        /// tile, the same limit GetAvailableNodes applies.
        /// </summary>
        private List<SquareId> TruncatePathMaxRangeTile(List<SquareId> path, PathfindingRange range)
        {
            int movementCost = 0;
            int index = 1;
            for (int i = 1, count = path.Count; i < count; ++i)
            {
                movementCost += IsOnSameTile(path[i - 1], path[i]) ? 0 : 1;
                if (movementCost >= range.amount)
                {
                    break;
                }
                index++;
            }

            if (index < path.Count)
            {
                path.RemoveRange(index, path.Count - index);
            }
            return path;
        }

        private List<SquareId> TruncatePathWithInvalidSquare(IEntity source, List<SquareId> path, PathfindingFilter filter)
        {
            // Starting at 0 keeps start even if the source could not stay there.
            int lastValid = 0;
            for (int i = 0, count = path.Count; i < count; ++i)
            {
                // Walking stops at the first square the source cannot pass, and the path ends at
                // the last stoppable square before it.
                if (!CanMoveThroughSquare(path[i], source, filter))
                {
                    break;
                }

                if (CanStayOnSquare(path[i], source))
                {
                    lastValid = i;
                }
            }

            if (lastValid < path.Count - 1)
            {
                path.RemoveRange(lastValid + 1, path.Count - 1 - lastValid);
            }

            return path;
        }

        /// <summary>
        /// A* over graph links with unit step cost. The start node's cameFrom points to itself,
        /// which is the stop mark for ReconstructPath.
        /// </summary>
        private List<AStarNode> GetPath(IEntity source, SquareId start, SquareId end, Func<SquareId, IEntity, PathfindingFilter, bool> nodeValidation, PathfindingFilter filter, PathfindingRange maxRange)
        {
            List<AStarNode> closedSet = new List<AStarNode>();
            List<AStarNode> openSet = new List<AStarNode>();
            AStarNode startNode = new AStarNode(start, 0f, start.SqrDistanceTo(end), null);
            startNode.cameFrom = startNode;
            openSet.Add(startNode);

            while (openSet.Count > 0)
            {
                // Sorted on every loop; the goal test happens only once end is the best open node.
                openSet.Sort((AStarNode n1, AStarNode n2) => n1.heuristic < n2.heuristic ? -1 : 1);
                if (openSet[0].id == end)
                {
                    return ReconstructPath(closedSet, openSet[0]);
                }

                var current = openSet[0];
                closedSet.Add(openSet[0]);
                openSet.RemoveAt(0);

                ReadOnlyCollection<SquareId> links = GetAdjacentIdsOptimised(current.id, filter.useDiagonals);
                var neighbourCost = current.cost + 1;
                foreach (var adjacent in links)
                {
                    // A closed node is reopened only if this route is strictly cheaper.
                    var closedNode = closedSet.FirstOrDefault((n) => n.id == adjacent);
                    if (closedNode != null)
                    {
                        if (neighbourCost >= closedNode.cost)
                        {
                            continue;
                        }

                        closedSet.Remove(closedNode);
                    }

                    if (filter.useDiagonals && adjacent.x != current.id.x && adjacent.y != current.id.y && !IsDiagonalValid(current.id, adjacent, source, nodeValidation, filter))
                    {
                        continue;
                    }

                    if (!nodeValidation(adjacent, source, filter))
                    {
                        // A rejected square is closed with maximum cost, so any later finite cost
                        // removes it and it is validated again.
                        closedSet.Add(new AStarNode(adjacent, float.MaxValue, float.MaxValue, current));
                        continue;
                    }

                    // Only maxRange.amount is compared, against the step count; its unit is not
                    // read here.
                    if (maxRange != null && neighbourCost > maxRange.amount)
                    {
                        continue;
                    }

                    var openNode = openSet.FirstOrDefault((n) => n.id == adjacent);
                    if (openNode == null)
                    {
                        openNode = new AStarNode(adjacent);
                        openSet.Add(openNode);
                    }
                    else if (openNode.cost <= neighbourCost)
                    {
                        continue;
                    }

                    openNode.cost = neighbourCost;
                    // The dodge penalty of 10 goes only into the heuristic, so it reorders the
                    // search without changing the cost of steps.
                    int dodgeCost = filter.ShouldDodge(openNode.id) ? 10 : 0;
                    openNode.heuristic = neighbourCost + openNode.id.SqrDistanceTo(end) + dodgeCost;
                    openNode.cameFrom = current;
                }
            }

            return null;
        }

        /// <summary>
        /// Walks back from end by looking up each cameFrom id in the closed list, inserting at the
        /// front, until it reaches the node whose cameFrom is itself.
        /// </summary>
        private List<AStarNode> ReconstructPath(List<AStarNode> nodes, AStarNode end)
        {
            List<AStarNode> path = new List<AStarNode>() { end };
            while (path[0].id != path[0].cameFrom.id)
            {
                path.Insert(0, nodes.Find(n => n.id == path[0].cameFrom.id));
            }

            return path;
        }

        /// <summary>
        /// Checks the two squares that share an edge with both start and end: from (0,0) to (1,1)
        /// these are (1,0) and (0,1). The diagonal is refused only when both fail.
        /// </summary>
        private bool IsDiagonalValid(SquareId start, SquareId end, IEntity source, Func<SquareId, IEntity, PathfindingFilter, bool> nodeValidation, PathfindingFilter filter)
        {
            var columnDelta = end.x - start.x;
            var lineDelta = end.y - start.y;

            SquareId horizontalAdjacent = new SquareId(start.x + columnDelta, start.y);
            SquareId verticalAdjacent = new SquareId(start.x, start.y + lineDelta);
            return nodeValidation(horizontalAdjacent, source, filter) || nodeValidation(verticalAdjacent, source, filter);
        }

        /// <summary>
        /// Integer grid walk from start to end that tests every square the segment passes through,
        /// both ends included. Start (0,0), end (2,1): error 1 steps x to (1,0) with error -1; y
        /// steps to (1,1) with error 3; x steps to (2,1), the end.
        /// </summary>
        public bool HasLineOfSight(SquareId start, SquareId end, IEntity source, PathfindingFilter filter)
        {
            // At most one square per unit of x or y distance, plus the start square.
            var N = 1 + Mathf.Abs(end.x - start.x) + Mathf.Abs(end.y - start.y);
            int x = start.x;
            int y = start.y;
            var x_inc = (end.x > start.x) ? 1 : -1;
            var y_inc = (end.y > start.y) ? 1 : -1;

            var dx = Mathf.Abs(end.x - start.x);
            var dy = Mathf.Abs(end.y - start.y);
            var error = dx - dy;
            dx *= 2;
            dy *= 2;

            for (; N > 0; N--)
            {
                var currentSquareId = new SquareId(x, y);

                if ((lineOfSightCache.ContainsKey(currentSquareId) && !lineOfSightCache[currentSquareId]) || !CanSeeThroughSquare(currentSquareId, source, filter))
                {
                    return false;
                }

                if (currentSquareId == end)
                {
                    break;
                }

                // The error term compares the distances left in x and y: positive steps in x,
                // negative steps in y.
                if (error > 0)
                {
                    x += x_inc;
                    error -= dy;
                }
                else if (error < 0)
                {
                    y += y_inc;
                    error += dx;
                }
                else
                {
                    // Zero error means the segment crosses exactly through a corner, so both
                    // coordinates advance at once.
                    x += x_inc;
                    y += y_inc;
                    error = error + dx - dy;
                    // A corner crossing also needs one of the two side squares to be see-through.
                    if (!IsDiagonalValid(currentSquareId, new SquareId(x, y), source, (id, e, arg3) => CanSeeThroughSquare(id, e, arg3), filter))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Lists orthogonal directions whose neighbouring square is not in the graph yet; Top is y
        /// + 1 and Bottom is y - 1.
        /// </summary>
        public List<EDirection> GetExplorableDirection(SquareId id)
        {
            List<EDirection> directions = new List<EDirection>();
            if (!squareGraph.ContainsKey(new SquareId(id.x - 1, id.y)))
            {
                directions.Add(EDirection.Left);
            }
            if (!squareGraph.ContainsKey(new SquareId(id.x + 1, id.y)))
            {
                directions.Add(EDirection.Right);
            }
            if (!squareGraph.ContainsKey(new SquareId(id.x, id.y + 1)))
            {
                directions.Add(EDirection.Top);
            }
            if (!squareGraph.ContainsKey(new SquareId(id.x, id.y - 1)))
            {
                directions.Add(EDirection.Bottom);
            }
            return directions;
        }

        public bool SquareExist(SquareId id)
        {
            return squareGraph.ContainsKey(id);
        }

        /// <summary>
        /// A source that does not occupy squares is accepted without checking that the squares
        /// exist; otherwise each covered square must exist and hold no other occupying entity.
        /// </summary>
        public bool ValidatePositionForEntity(IEntity source, SquareId square, PathfindingFilter filter)
        {
            if (!source.OccupySquare)
            {
                return true;
            }

            var squares = PathfindingUtil.GetEntityOwnedSquares(source, square);
            foreach (var currentSquare in squares)
            {
                if (!squareGraph.ContainsKey(currentSquare) || !CanStayOnSquareUnique(source, currentSquare))
                {
                    return false;
                }
            }

            return true;
        }

        private bool CanStayOnSquareUnique(IEntity source, SquareId square)
        {
            var entities = board.GetEntityOnSquare(square);
            // Occupants are compared by Id, not by reference.
            return entities.FirstOrDefault(e => e.OccupySquare && e.Id != source.Id) == null;
        }

        public static void LogPathfinding()
        {
            // The relative path resolves against the working directory, and File.CreateText throws
            // if the Logs folder is missing.
            string filePath = "Logs/pathfindingLog.txt";
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }

            StreamWriter sw = File.CreateText(filePath);
            sw.Write(pathfindingLog);
            sw.Close();

            // The log is emptied once it has been written.
            pathfindingLog = string.Empty;
        }
    }
}
