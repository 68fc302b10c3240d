/*
 * Pairs an environment with the tile DrawTile places when a drawn tile is refused; the first entry
 * matching the adventure's environment is used.
 */
using System;
using UnityEngine;

namespace Modules.Board
{
    [Serializable]
    class SafetyTileEntry
    {
        [SerializeField] EEnvironment environment = default;
        [SerializeField, IdFromDatabase(typeof(Core.DataTypes.TileDesignId))] Core.DataTypes.TileDesignId safetyTile = null;

        public EEnvironment Environment => environment;
        public Core.DataTypes.TileDesignId SafetyTile => safetyTile;
    }
}
