/*
 * A teleport effect whose destination candidates are board tiles at least two tiles away from the
 * source entity. PerformEffect defers to TeleportEffect, which calls FindTileToTeleport. That
 * method ranks every board tile by distance from the source's tile through GetNearestTiles. It
 * then keeps existing tiles that hold no entity to avoid and lie at BoardUtil distance two or
 * more, in nearest-first order.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Core.DataTypes;
using Core.Interface;

namespace Modules.Effect
{
    public class TeleportTwoTilesAwayEmptyTileEffect : TeleportEffect
    {
        public override IEnumerator PerformEffect(BaseEffectArgs args = null)
        {
            yield return base.PerformEffect(args);
        }

        protected override List<TileId> FindTileToTeleport(IEntity source)
        {
            IBoardModule boardModule = GameEngine.Module<IBoardModule>();

            List<TileId> tiles = new List<TileId>();
            
            TileId sourceTile = boardModule.GetTileIdFromSquare(boardModule.GetSquareIdFromEntity(source));
            List<TileId> nearestTiles = GetNearestTiles(sourceTile);
            foreach (TileId tileId in nearestTiles)
            {
                // The ordering comes from SqrDistanceTo, while this cut-off uses
                // BoardUtil.DistanceBetweenTiles, so the two measures are separate. When no tile
                // passes, an empty list is returned.
                if (boardModule.TileExist(tileId) && !IsThereEntityToAvoidOnTile(source, tileId) && BoardUtil.DistanceBetweenTiles(sourceTile, tileId) >= 2)
                {
                    tiles.Add(tileId);
                }
            }

            return tiles;
        }

        private List<TileId> GetNearestTiles(TileId sourceTile)
        {
            // Get all the available tiles on board
            IBoardModule boardModule = GameEngine.Module<IBoardModule>();
            ReadOnlyCollection<TileId> allTilesOnBoard = boardModule.GetAllTilesOnBoard();

            // Create a list to store tiles along with their distances
            List<KeyValuePair<TileId, float>> tilesWithDistances = new List<KeyValuePair<TileId, float>>();

            // Iterate over all tiles on board (ignore source Tile)
            foreach (TileId tileId in allTilesOnBoard)
            {
                // Skips the source's own tile so it never appears among the candidates.
                if (sourceTile == tileId)
                { 
                    continue;
                }

                // Calculate the distance
                float squareDistance = sourceTile.SqrDistanceTo(tileId);
                // The list is sorted below by this value in ascending order, so values 4, 1, 2
                // come out as 1, 2, 4. List.Sort is not stable, so tiles at equal distance may
                // come out in any order.
                tilesWithDistances.Add(new KeyValuePair<TileId, float>(tileId, squareDistance));
            }


            // Sort tilesWithDistances based on distances
            tilesWithDistances.Sort((pair1, pair2) => pair1.Value.CompareTo(pair2.Value));


            // Convert the sorted list of tiles to a separate list
            List<TileId> nearestTiles = new List<TileId>();
            foreach (KeyValuePair<TileId, float> pair in tilesWithDistances)
            {
                nearestTiles.Add(pair.Key);
            }

            return nearestTiles;
        }     
    }
}
