/*
 * Placeholder board entity that swaps itself for a weighted random pick from its id list. After
 * one frame it removes itself from its square and spawns the chosen entity on that same square. It
 * then runs the new entity's own spawn init, if it has one, and disposes itself.
 */
using Core;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Modules.Entity
{
    public class RandomEntity : BaseEntity, ISpawnFromBoardInit
    {
        [SerializeField] List<RandomEntityIdWrapper> ids = null;

        public IEnumerator SpawnFromBoardInit()
        {
            yield return null;
            IBoardModule boardModule = GameEngine.Module<IBoardModule>();
            // The square is captured before removal and reused as the spawn position.
            SquareId square = boardModule.GetSquareIdFromEntity(this);
            Func<IEnumerator> routine = boardModule.RemoveEntityFromSquare(square, this);
            if (routine != null)
            {
                yield return routine();
            }
            yield return SetupEntity(square);
            Dispose();
        }
        IEnumerator SetupEntity(SquareId square)
        {
            EntityId entityId = GetRandomPredeterminedEntity();
            IEntity entity = null;
            yield return GameEngine.Module<IGamePhasesModule>().SpawnEntity(entityId, square, (e) => entity = e);
            ISpawnFromBoardInit init = entity as ISpawnFromBoardInit;
            if (init != null)
            {
                // Chains the init, so a spawned RandomEntity resolves itself in turn.
                yield return init.SpawnFromBoardInit();
            }
        }
        /// <summary>
        /// Weighted pick: with weights 1 and 3 the sum is 4, and a roll of 2.5 passes the first
        /// running sum of 1 and stops at 4, choosing the second id. The list must not be empty,
        /// since the final fallback returns ids[0].
        /// </summary>
        EntityId GetRandomPredeterminedEntity()
        {
            float weightSum = ComputeWeightSum();
            float randomValue = UnityEngine.Random.Range(0.0f, weightSum);
            float currentSum = 0.0f;
            for (int i = 0; i < ids.Count; i++)
            {
                currentSum += ids[i].Weight;
                if (randomValue <= currentSum)
                {
                    return ids[i].Id;
                }
            }
            return ids[0].Id;
        } 
        private float ComputeWeightSum()
        {
            float currentSum = 0.0f;
            foreach (RandomEntityIdWrapper idWrapper in ids)
            {
                currentSum += idWrapper.Weight;
            }
            return currentSum;
        }

    }

    /// <summary>
    /// Serializable id and weight pair; the integer weights are summed as floats during the pick.
    /// </summary>
    [Serializable]
    public class RandomEntityIdWrapper
    {
        // Public Field
        public EntityId Id { get { return id; } }
        public int Weight { get { return weight; } }

        // Component Reference
        [SerializeField][IdFromDatabase(typeof(EntityId))] EntityId id = null;
        [SerializeField] int weight;
    }
}
