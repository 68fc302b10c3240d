/*
 * Tracks which edges of the placed tiles can still be explored and shows a marker effect on each.
 * For every new tile it checks the four sides. If no tile exists beyond a side and at least one
 * square along that side is free of chests, holes, walls and interactable quest items, a marker is
 * spawned. If a neighbour tile now exists, the old marker there is removed. Markers are keyed by
 * edge position, start visible only during the hero phase, and ToggleVfxs shows or hides them all.
 */
using Core.DataTypes;
using Modules.Vfx;
using System.Collections.Generic;
using Core.Interface;
using Core.Enum;
using Modules.GamePhases;
using UnityEngine;

namespace Modules.Board {
    /// <summary>
    /// Système d'exploration de la carte.
    /// </summary>
    internal class TileExplorationSystem : ITileExplorationSystem {

        private IBoardModule boardModule;
        private float tileLength;
        private GenericId tileExplorationVfx;
        private Transform container;

        /// <summary>
        /// One marker per open edge position. Its count is what GetExplorationCount reports.
        /// </summary>
        private Dictionary<Vector3, VfxObject> explorationVfx = new Dictionary<Vector3, VfxObject>();

        public TileExplorationSystem(IBoardModule boardModule, BoardModuleConfig config) {
            this.boardModule = boardModule;
            this.tileLength = config.TileLength;
            this.tileExplorationVfx = config.TileExplorationVfx;
            this.container = new GameObject("TileExplorationContainer").transform;
        }

        /// <summary>
        /// Rechecks all four sides of each new tile, which also clears markers left on a
        /// neighbour's edge that the new tile now covers.
        /// </summary>
        public void OnTileCreated(List<TileId> newTiles) {
            foreach (var tileId in newTiles) {
                CheckBorderForExploration(EDirection.Top, tileId);
                CheckBorderForExploration(EDirection.Right, tileId);
                CheckBorderForExploration(EDirection.Left, tileId);
                CheckBorderForExploration(EDirection.Bottom, tileId);
            }
        }

        public void ToggleVfxs(bool isActive) {
            foreach (var effect in explorationVfx) {
                effect.Value.gameObject.SetActive(isActive);
            }
        }

        /// <summary>
        /// Uses the same rule as marker creation but spawns nothing, and stops at the first open
        /// side.
        /// </summary>
        public bool IsOnTileWithUnexploredEdge(TileId source) {
            return IsOneBorderUnexplored(EDirection.Top, source) 
                || IsOneBorderUnexplored(EDirection.Right, source) 
                || IsOneBorderUnexplored(EDirection.Left, source) 
                || IsOneBorderUnexplored(EDirection.Bottom, source);
        }

        public int GetExplorationCount() {
            return explorationVfx.Count;
        }

        /// <summary>
        /// A side counts as unexplored only when no tile exists beyond it and at least one of its
        /// border squares is free.
        /// </summary>
        private bool IsOneBorderUnexplored(EDirection exploreDirection, TileId source) {
            TileId adjacentTiles = GetAdjacentTiles(exploreDirection, source);
            if (!boardModule.TileExist(adjacentTiles)) {
                List<SquareId> borderSquares = GetBorderSquares(exploreDirection, source);
                if (IsOneSquareFree(borderSquares)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Cette méthode check si tu dois spawn un vfx d'exploration ou pas.
        /// </summary>
        /// <param name="exploreDirection">La direction que tu veux explorer (Top, Left, Buttom, Right)</param>
        /// <param name="source">La source qui vérifie</param>
        private void CheckBorderForExploration(EDirection exploreDirection, TileId source) {
            TileId adjacentTiles = GetAdjacentTiles(exploreDirection, source);
            Vector3 vfxPos = GetVfxPosition(exploreDirection, source);
            // A tile now exists on this side, so the marker is disposed with false and its key
            // removed.
            if (boardModule.TileExist(adjacentTiles) && explorationVfx.ContainsKey(vfxPos)) {
                explorationVfx[vfxPos].Dispose(false);
                explorationVfx.Remove(vfxPos);
            }
            else if (!boardModule.TileExist(adjacentTiles)) {
                List<SquareId> borderSquares = GetBorderSquares(exploreDirection, source);
                if (IsOneSquareFree(borderSquares)) {
                    VfxObject effect = CreateExplorationVfx(vfxPos, GetVfxOrientation(exploreDirection, source));
                    // New markers are shown only if the current phase is the hero phase. Otherwise
                    // they stay hidden until ToggleVfxs turns them on.
                    bool isHeroPhase = GameEngine.Module<IGamePhasesModule>().CurrentPhase is HeroPhase;
                    effect.gameObject.SetActive(isHeroPhase);
                    explorationVfx.Add(vfxPos, effect);
                }
            }
        }

        private Vector3 GetVfxPosition(EDirection exploreDirection, TileId source) {
            Vector3 pos = boardModule.GetPositionFromTileId(source);
            switch (exploreDirection) {
                case EDirection.Top:
                    return pos + new Vector3(0, 0, tileLength / 2);
                case EDirection.Right:
                    return pos + new Vector3(tileLength / 2, 0, 0);
                case EDirection.Bottom:
                    return pos + new Vector3(0, 0, -tileLength / 2);
                case EDirection.Left:
                    return pos + new Vector3(-tileLength / 2, 0, 0);
                default:
                    return pos;
            }
        }

        private Vector3 GetVfxOrientation(EDirection exploreDirection, TileId source) {
            Vector3 pos = boardModule.GetPositionFromTileId(source);
            switch (exploreDirection) {
                case EDirection.Top:
                    return new Vector3(0, 180, 0);
                case EDirection.Right:
                    return new Vector3(0, -90, 0);
                case EDirection.Bottom:
                    return new Vector3(0, 0, 0);
                case EDirection.Left:
                    return new Vector3(0, 90, 0);
                default:
                    return pos;
            }
        }

        /// <summary>
        /// Neighbour one tile step in tile coordinates. Top is +y and Right is +x. Other directions
        /// give null.
        /// </summary>
        private TileId GetAdjacentTiles(EDirection exploreDirection, TileId source) {
            switch (exploreDirection) {
                case EDirection.Top:
                    return new TileId(source.x, source.y + 1);
                case EDirection.Right:
                    return new TileId(source.x + 1, source.y);
                case EDirection.Bottom:
                    return new TileId(source.x, source.y - 1);
                case EDirection.Left:
                    return new TileId(source.x - 1, source.y);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Lists the squares along one inner edge of the tile, with square coordinates equal to the
        /// tile coordinate times the length. Example with a length of 4 and tile (2,1): Top is y=7
        /// for x 8–11, Right is x=11 for y 4–7, Bottom is y=4, and Left is x=8.
        /// </summary>
        private List<SquareId> GetBorderSquares(EDirection exploreDirection, TileId source) {
            List<SquareId> borderSquares = new List<SquareId>(4);
            // The length is truncated to an int for square maths. The loops still compare against
            // the float value.
            int textTileLenght = ((int)tileLength);
            int xPos = source.x * textTileLenght;
            int yPos = source.y * textTileLenght;
            switch (exploreDirection) {
                case EDirection.Top:
                    yPos += textTileLenght - 1;
                    for (int i = 0; i < tileLength; i++) {
                        borderSquares.Add(new SquareId(xPos + i, yPos));
                    }
                    break;
                case EDirection.Right:
                    xPos += textTileLenght - 1;
                    for (int i = 0; i < tileLength; i++) {
                        borderSquares.Add(new SquareId(xPos, yPos + i));
                    }
                    break;
                case EDirection.Bottom:
                    for (int i = 0; i < tileLength; i++) {
                        borderSquares.Add(new SquareId(xPos + i, yPos));
                    }
                    break;
                case EDirection.Left:
                    for (int i = 0; i < tileLength; i++) {
                        borderSquares.Add(new SquareId(xPos, yPos + i));
                    }
                    break;
            }
            return borderSquares;
        }

        /// <summary>
        /// Vérifie si une case est libre pas exempled ouverture, hole, chest, wall
        /// </summary>
        /// <param name="squares">Tableau des ids des cases</param>
        private bool IsOneSquareFree(List<SquareId> squares) {
            // A square is free when none of these four entity types is found on it. Each type is
            // queried separately.
            List<EEntityType> validations = new List<EEntityType>() {
                EEntityType.Chest,
                EEntityType.Hole,
                EEntityType.Wall,
                EEntityType.InteractableQuestItem
            };

            // Returns true at the first free square. An empty list returns false.
            foreach (var id in squares) {
                bool result = true;
                foreach (var validation in validations) {
                    result &= boardModule.GetEntityOnSquare(id, new List<TargetValidation>() {
                        new TargetValidation(validation)
                    }).Count == 0;
                }                
                if (result) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Créer un vfx qui sert pour l'exploration.
        /// </summary>
        /// <param name="pos">Position local de la tuile séparé en 4</param>
        /// <param name="orientation">L'orientation de la vfx</param>
        /// <returns>VfxObject</returns>
        private VfxObject CreateExplorationVfx(Vector3 pos, Vector3 orientation) {
            VfxArguments vfxArgs = new VfxArguments() {
                positionOffset = pos,
                rotationOffset = orientation
            };
            return GameEngine.Module<IVfxModule>().SpawnVfx(container, tileExplorationVfx, vfxArgs);
        }

        /// <summary>
        /// Disposes each marker with true and destroys the container. No marker should be created
        /// afterwards.
        /// </summary>
        public void Dispose() {
            foreach (var element in explorationVfx) {
                element.Value.Dispose(true);
            }
            Object.Destroy(container.gameObject);
            container = null;
        }
    }
}
