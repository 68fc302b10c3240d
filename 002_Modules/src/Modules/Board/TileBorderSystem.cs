/*
 * Spawns one border effect at the middle of each edge of every new tile, all parented under a
 * container it creates. Effects are keyed by world position, so a position that already has an
 * effect is skipped rather than doubled. Dispose releases every effect and the container and
 * should be the last call.
 */
using System.Collections.Generic;
using Core.DataTypes;
using Core.Interface;
using Modules.Vfx;
using UnityEngine;

namespace Modules.Board {
    /// <summary>
    /// Système de management des bordures entre les tuiles.
    /// </summary>
    internal class TileBorderSystem : ITileBorderSystem {
        private IBoardModule boardModule;

        private float tileLength;
        private GenericId tileSeparationVfx;

        private Transform container;

        /// <summary>
        /// Keyed by the exact edge midpoint, so duplicate checks need positions computed the same
        /// way.
        /// </summary>
        private Dictionary<Vector3, VfxObject> separationVfx = new Dictionary<Vector3, VfxObject>();

        public TileBorderSystem(IBoardModule boardModule, BoardModuleConfig config) {
            this.boardModule = boardModule;

            this.tileLength = config.TileLength;
            this.tileSeparationVfx = config.TileSeparationVfx;
            
            this.container = new GameObject("TileBorderContainer").transform;
        }

        public void OnTileCreated(List<TileId> newTiles) {
            foreach (var tileId in newTiles) {
                CreateTileBorders(tileId);
            }
        }

        /// <summary>
        /// Creation des bordures autour de la tuile.
        /// </summary>
        /// <param name="id">Id de la tuile</param>
        private void CreateTileBorders(TileId id) {
            // The four edge midpoints: ±x at half a tile length, then ±z. Index i pairs with
            // orientationList[i].
            Vector3 position = boardModule.GetPositionFromTileId(id);
            List<Vector3> posList = new List<Vector3>(4) {
                position + new Vector3(tileLength / 2, 0, 0),
                position + new Vector3(-tileLength / 2, 0, 0),

                position + new Vector3(0, 0, tileLength / 2),
                position + new Vector3(0, 0, -tileLength / 2),
            };
            // Edges on the x sides are turned 90° about y. Edges on the z sides keep the default
            // rotation.
            List<Vector3> orientationList = new List<Vector3>(4) {
                new Vector3(0, 90f, 0),
                new Vector3(0, 90f, 0),

                Vector3.zero,
                Vector3.zero
            };
            for (int i = 0; i < posList.Count; i++) {
                if (!separationVfx.ContainsKey(posList[i])) {
                    separationVfx.Add(posList[i], CreateNewBorder(posList[i], orientationList[i]));
                }
            }
        }

        /// <summary>
        /// Créer une bordure qui separe les deux tuiles.
        /// </summary>
        /// <param name="pos">Position local de la tuile séparé en 4</param>
        /// <param name="orientation">L'orientation de la bordure.</param>
        /// <returns>VfxObject</returns>
        private VfxObject CreateNewBorder(Vector3 pos, Vector3 orientation) {
            VfxArguments vfxArgs = new VfxArguments() {
                positionOffset = pos,
                rotationOffset = orientation
            };
            return GameEngine.Module<IVfxModule>().SpawnVfx(container, tileSeparationVfx, vfxArgs);
        }

        /// <summary>
        /// Disposes each effect with true and then destroys the container. After this the container
        /// is null, so nothing else should be spawned.
        /// </summary>
        public void Dispose() {
            foreach (var element in separationVfx) {
                element.Value.Dispose(true);
            }
            Object.Destroy(container.gameObject);
            container = null;
        }
    }
}
