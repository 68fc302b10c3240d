/*
 * Holds the serialized settings BoardModule loads by path: the tile database, the safety tile for
 * each environment, the spawn animation prefab and two VFX ids, plus the grid sizes, the board
 * origin and the two weight-draw rates. Every setting is exposed through a read-only accessor.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace Modules.Board
{
    class BoardModuleConfig : ScriptableObject
    {
        #region Assets
        [SerializeField] TileDatabase tilesDatabase = null;
        [SerializeField] TileEditorConfig tileEditorConfig = null;
        [SerializeField] List<SafetyTileEntry> safetyTileEntry = null;
        [SerializeField] GameObject tileAnimation = null; 
        [SerializeField] Core.DataTypes.GenericId tileSeparationVfx;
        [SerializeField] Core.DataTypes.GenericId tileExplorationVfx;
        #endregion

        #region Parameters
        [SerializeField] float squareLength = 1f;
        /// <summary>
        /// Squares per tile side; BoardModule copies it at initialisation.
        /// </summary>
        [SerializeField] int tileLength = 4;
        [SerializeField] Vector2 boardStartingPos = new Vector2(0f, 0f);
        /// <summary>
        /// Range only limits the inspector slider; both rates go unchanged to the WeightSystem
        /// constructor.
        /// </summary>
        [SerializeField, Range(-1, 1)] float tileWeightRefreshRate = 0.2f;
        [SerializeField, Range(-1, 1)] float tileWeightOnDrawReduceWeight = 1f;
        /// <summary>
        /// World point of square (0,0); its y is ignored by the square and position conversions.
        /// </summary>
        [SerializeField] Vector3 boardOrigin = Vector3.zero;
        #endregion

        #region Accessors
        public TileDatabase TilesDatabase => tilesDatabase;
        public float SquareLength => squareLength;
        public int TileLength => tileLength;
        public Vector2 BoardStartingPos => boardStartingPos;
        public float TileWeightOnDrawReduceWeight => tileWeightOnDrawReduceWeight;
        public float TileWeightRefreshRate => tileWeightRefreshRate;
        public Vector3 BoardOrigin => boardOrigin;
        public TileEditorConfig TileEditorConfig => tileEditorConfig;
        /// <summary>
        /// Wraps the list in a new read-only view on each access; a null list makes the constructor
        /// throw ArgumentNullException.
        /// </summary>
        public ReadOnlyCollection<SafetyTileEntry> SafetyTileEntry => new ReadOnlyCollection<SafetyTileEntry>(safetyTileEntry);
        public GameObject TileAnimationPrefab => tileAnimation;

        public Core.DataTypes.GenericId TileSeparationVfx => tileSeparationVfx;
        public Core.DataTypes.GenericId TileExplorationVfx => tileExplorationVfx;
        #endregion
    }
}
