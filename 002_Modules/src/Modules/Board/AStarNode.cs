/*
 * Per-square bookkeeping for an A* path search: the cost reached so far, a heuristic estimate, and
 * the predecessor node used to walk the path back.
 */
using Core.DataTypes;
using UnityEngine;

namespace Modules.Board
{
    internal class AStarNode
    {
        public SquareId id;
        /// <summary>
        /// MaxValue marks a square as not yet reached, so any real cost compares lower.
        /// </summary>
        public float cost = float.MaxValue;
        public float heuristic;
        public AStarNode cameFrom;

        public AStarNode(SquareId id)
        {
            this.id = id;
        }

        public AStarNode(SquareId id, float cost, float heuristic, AStarNode cameFrom)
        {
            this.id = id;
            this.cost = cost;
            this.heuristic = heuristic;
            this.cameFrom = cameFrom;
        }
    }
}
