/*
 * Tracks exploration: takes new tiles, toggles its effects, counts explorations and checks a tile
 * for unexplored edges.
 */
using Core.DataTypes;
using Core.Enum;
using System.Collections.Generic;

namespace Modules.Board
{
    interface ITileExplorationSystem
    {
        void OnTileCreated(List<TileId> newTiles);

        void ToggleVfxs(bool isActive);

        bool IsOnTileWithUnexploredEdge(TileId source);

        int GetExplorationCount();

        void Dispose();
    }
}
