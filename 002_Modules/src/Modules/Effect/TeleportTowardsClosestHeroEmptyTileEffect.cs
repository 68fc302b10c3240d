using System.Collections.Generic;
using Core.DataTypes;
using Core.Interface;
using Modules.Character;
using UnityEngine;

namespace Modules.Effect
{
    /// <summary>
    /// Teleport target candidates: in-board tiles orthogonally adjacent to each hero, grouped by
    /// hero from nearest to farthest.
    /// </summary>
    public class TeleportTowardsClosestHeroEmptyTileEffect : TeleportEffect
    {
        public override System.Collections.IEnumerator PerformEffect(BaseEffectArgs args = null)
        {
            yield return (base.PerformEffect(args));
        }

        protected override List<TileId> FindTileToTeleport(IEntity source)
        {
            IBoardModule boardModule = GameEngine.Module<IBoardModule>();
            List<IEntity> closestHeroes = FindClosestHeroes(source);

            List<TileId> tiles = new List<TileId>();

            // Heroes come sorted by distance, so tiles next to the nearest hero come first in the
            // result; a tile shared by two heroes is added once per hero.
            foreach (IEntity hero in closestHeroes)
            {
                // Obtention de la case (bloc correspondant au model) du hero
                TileId heroTileid = boardModule.GetTileIdFromSquare(boardModule.GetSquareIdFromEntity(hero));

                foreach (TileId adjacentTile in GetAdjacentTiles(heroTileid))
                {
                    // Tiles off the board or holding an entity the source must avoid are dropped;
                    // if every hero is boxed in, the list is empty.
                    if (boardModule.TileExist(adjacentTile) && !IsThereEntityToAvoidOnTile(source, adjacentTile))
                    {
                        tiles.Add(adjacentTile);
                    }
                }
            }

            return tiles;
        }

        /// <summary>
        /// Renvoi les cases adjacentes sans prendre en compte les diagonales
        /// </summary>
        /// <param name="source">Case dont on souhaite connaitre les cases adjacentes</param>
        /// <returns>Les cases adjacentes a la case fournie</returns>
        private List<TileId> GetAdjacentTiles(TileId source)
        {
            // Order is up, right, down, left; for (3,3) this yields (3,4), (4,3), (3,2), (2,3).
            // Diagonals are excluded.
            List<TileId> adjacents = new List<TileId>();

            // Dessus
            adjacents.Add(new TileId(source.x, source.y + 1));

            // Droite
            adjacents.Add(new TileId(source.x + 1, source.y));

            // Dessous
            adjacents.Add(new TileId(source.x, source.y - 1));

            // Gauche
            adjacents.Add(new TileId(source.x - 1, source.y));

            return adjacents;
        }


        /// <summary>
        /// Renvoi la liste des heros du plus proche au plus loin du source en terme de distance
        /// </summary>
        /// <param name="source">La source par rapport a laquelle on cherche les heros</param>
        /// <returns>Les heros du plus proche au plus loin</returns>
        private List<IEntity> FindClosestHeroes(IEntity source)
        {
            IBoardModule boardModule = GameEngine.Module<IBoardModule>();
            SquareId sourceSquareId = boardModule.GetSquareIdFromEntity(source);

            List<KeyValuePair<IEntity, float>> heroAndDistance = new List<KeyValuePair<IEntity, float>>();

            IGamePhasesModule gamePhaseModule = GameEngine.Module<IGamePhasesModule>();
            foreach (BaseHero baseHero in gamePhaseModule.Heroes)
            {
                SquareId heroSquareId = boardModule.GetSquareIdFromEntity(baseHero);

                // Squared distance is enough for ordering and avoids a square root; for a 3 by 4
                // offset it gives 25 rather than 5.
                float distance = sourceSquareId.SqrDistanceTo(heroSquareId);

                heroAndDistance.Add(new KeyValuePair<IEntity, float>(baseHero, distance));
            }

            // Sort the list using the CompareTo method of the float values
            heroAndDistance.Sort((pair1, pair2) => pair1.Value.CompareTo(pair2.Value));

            List<IEntity> heroList = new List<IEntity>();

            // Collect the sorted heroes
            foreach (KeyValuePair<IEntity, float> pair in heroAndDistance)
            {
                heroList.Add(pair.Key);
            }

            return heroList;
        }
    }
}
