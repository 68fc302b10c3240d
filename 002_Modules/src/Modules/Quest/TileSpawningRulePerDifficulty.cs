/*
 * Draw-percent rule per difficulty whose affected id is a tile design chosen from the database.
 */
using Core.DataTypes;
using UnityEngine;
using Util.Weight;

namespace Modules.Quest
{
    public class TileSpawningRulePerDifficulty : DrawPercentRulePerDifficulty<TileDesignId>
    {
        [SerializeField, IdFromDatabase(typeof(TileDesignId))] private TileDesignId affectedTile;

        public override TileDesignId Id { get { return affectedTile; } }
    }
}
