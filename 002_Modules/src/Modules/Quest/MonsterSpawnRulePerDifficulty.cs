/*
 * Draw-percent rule per difficulty whose affected id is an entity chosen from the database in the
 * inspector.
 */
using Core.DataTypes;
using UnityEngine;
using Util.Weight;

namespace Modules.Quest
{
    public class MonsterSpawnRulePerDifficulty : DrawPercentRulePerDifficulty<EntityId>
    {
        [SerializeField, IdFromDatabase(typeof(EntityId))] private EntityId affectedId;

        public override EntityId Id
        {
            get { return affectedId; }
        }
    }
}
