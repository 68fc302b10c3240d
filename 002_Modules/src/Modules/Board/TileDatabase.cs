/*
 * Asset listing the tile entries, each pairing a design id with its tile data.
 */
using System.Collections.ObjectModel;
using Core.DataTypes;
using UnityEngine;

namespace Modules.Board
{
    public class TileDatabase : ScriptableObject
    {
        [SerializeField]
        TileEntry[] tiles;

        public ReadOnlyCollection<TileEntry> Tiles => new ReadOnlyCollection<TileEntry>(tiles);
    }
}
