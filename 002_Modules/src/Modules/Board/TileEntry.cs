/*
 * One database record that ties a tile design id to its tile data asset.
 */
using Core.DataTypes;
using System;
using UnityEngine;

namespace Modules.Board
{
    [Serializable]
    public class TileEntry
    {
        /// <summary>
        /// Hidden string copy of the id, filled only by the constructor; it is serialized alongside
        /// the id itself.
        /// </summary>
        [SerializeField, HideInInspector]
        string debugId;

        [SerializeField]
        TileDesignId id;

        [SerializeField]
        TileData data;

        public TileEntry(TileDesignId id, TileData data)
        {
            this.debugId = id.ToString();
            this.id = id;
            this.data = data;
        }

        #region Properties

        public TileDesignId Id => id;

        public TileData Data => data;

        #endregion Properties
    }
}
