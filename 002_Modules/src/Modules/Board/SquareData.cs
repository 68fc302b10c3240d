/*
 * Serialized list of the entity ids placed on one board square.
 */
using Core.DataTypes;
using System;
using System.Collections.ObjectModel;
using UnityEngine;

namespace Modules.Board
{
    [Serializable]
    public class SquareData
    {
        [SerializeField]
        EntityId[] entities;

        /// <summary>
        /// Each access builds a new read-only wrapper over the same array, so later changes to the
        /// array show through it.
        /// </summary>
        public ReadOnlyCollection<EntityId> Entities => new ReadOnlyCollection<EntityId>(entities);
    }
}
