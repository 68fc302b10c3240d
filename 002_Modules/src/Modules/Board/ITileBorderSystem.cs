/*
 * Receives each list of newly created tiles; disposed by an explicit call.
 */
using Core.DataTypes;
using Core.Enum;
using System.Collections.Generic;

namespace Modules.Board
{
    interface ITileBorderSystem
    {
        void OnTileCreated(List<TileId> newTiles);

        void Dispose();
    }
}
