/*
 * Keeps targets whose tile, found from their world Position, is reported by the board module as a
 * tile with an unexplored edge, and returns whether any remain.
 */
using System.Collections.Generic;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Behaviours;
using UnityEngine;

namespace Modules.Behaviours.Conditions
{
    public class TargetNearUnexploredEdgeFilter : BaseBehaviourCondition
    {
        private IBoardModule boardModule;

        public override bool ValidateCondition(IEntity source, List<IEntity> targets)
        {
            boardModule = GameEngine.Module<IBoardModule>();
            for (int i = targets.Count - 1; i >= 0; i--)
            {
                TileId tileId = boardModule.GetTileIdFromPosition(targets[i].Position);
                bool isOnEdge = boardModule.IsOnTileWithUnexploredEdge(tileId);
                if (!isOnEdge)
                {
                    targets.RemoveAt(i);
                }
            }
            return targets.Count > 0;
        }
    }
}
