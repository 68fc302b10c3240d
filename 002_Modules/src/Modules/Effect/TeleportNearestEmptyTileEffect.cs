/*
 * A teleport variant that aims for the tile closest to the source's current tile. GetNearestTiles
 * orders every other board tile by squared distance. FindTileToTeleport then keeps the tiles that
 * exist and hold no entity to avoid, preserving that order so the base class can scan them for an
 * empty square.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core.DataTypes;
using Core.Interface;

namespace Modules.Effect
{
    public class TeleportNearestEmptyTileEffect : TeleportEffect
    {
        public override IEnumerator PerformEffect(BaseEffectArgs args = null)
        {
            yield return base.PerformEffect(args);
        }

        protected override List<TileId> FindTileToTeleport(IEntity source)
        {
            IBoardModule boardModule = GameEngine.Module<IBoardModule>();
            List<TileId> tiles = new List<TileId>();
            TileId sourceTileId = boardModule.GetTileIdFromSquare(boardModule.GetSquareIdFromEntity(source));

            foreach (TileId tile in GetNearestTiles(sourceTileId))
            {
                if (boardModule.TileExist(tile) && !IsThereEntityToAvoidOnTile(source, tile))
                {
                    tiles.Add(tile);
                }
            }

            return tiles;
        }

        private List<TileId> GetNearestTiles(TileId sourceTile)
        {
            IBoardModule boardModule = GameEngine.Module<IBoardModule>();
            var tileList = boardModule.GetAllTilesOnBoard();
            var sortedList = new List<KeyValuePair<TileId, float>>();
            foreach (TileId tile in tileList)
            {
                if (sourceTile == tile)
                {
                    continue;
                }

                // Squared distance keeps the same order as true distance without taking a square
                // root; for example, tiles at squared distances 4, 1 and 2 come out as 1, 2, 4.
                var dist = sourceTile.SqrDistanceTo(tile);
                sortedList.Add(new KeyValuePair<TileId, float>(tile, dist));
            }

            // List.Sort is not stable, so tiles at equal distance may come out in any order.
            sortedList.Sort((pair1, pair2) => { return pair1.Value.CompareTo(pair2.Value); });

            var retList = new List<TileId>();
            foreach (KeyValuePair<TileId, float> pair in sortedList)
            {
                retList.Add(pair.Key);
            }

            return retList;
        }
    }
}
