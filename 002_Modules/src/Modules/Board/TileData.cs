/*
 * Read-only asset data for one board tile: its environment, type and difficulty, its grid size,
 * the contents of each square, its encounters, its visual asset paths, and two integer settings.
 * TileDimension holds the grid's square count along each side.
 */
using Torrotor.Framework.AssetBundle;
using Core.DataTypes;
using System;
using System.Collections.ObjectModel;
using UnityEngine;

namespace Modules.Board
{
    public class TileData : ScriptableObject
    {
        [SerializeField] EEnvironment tileEnvironment;

        [SerializeField] ETileType type;

        [SerializeField] ETileDifficulty difficulty;

        /// <summary>
        /// New assets start as a grid of 4 by 4 squares.
        /// </summary>
        [SerializeField] TileDimension dimension = new TileDimension(4, 4);

        [SerializeField] SquareData[] squares;

        [SerializeField] EncounterId[] encounters;

        [SerializeField] AssetPath[] visual;

        /// <summary>
        /// The chance to get this tile. 
        /// </summary>
        [SerializeField] int drawProbality;

        [SerializeField] int bottomTilePlacement;

        #region Properties

        public EEnvironment TileEnvironment => tileEnvironment;

        public ETileType Type => type;

        public ETileDifficulty Difficulty => difficulty;

        public TileDimension Dimension => dimension;

        /// <summary>
        /// Like the other collection properties, this returns a new read-only wrapper over the
        /// serialized array on every access, so callers cannot replace or reorder the elements.
        /// </summary>
        public ReadOnlyCollection<SquareData> Squares => new ReadOnlyCollection<SquareData>(squares);

        public ReadOnlyCollection<EncounterId> Encounters => new ReadOnlyCollection<EncounterId>(encounters);

        public ReadOnlyCollection<AssetPath> Visual => new ReadOnlyCollection<AssetPath>(visual);

        public int DrawProbality => drawProbality;

        public int BottomTilePlacement => bottomTilePlacement;

        #endregion Properties
    }

    /// <summary>
    /// How many squares the tile can contain on each side
    /// </summary>
    [Serializable]
    public class TileDimension
    {
        /// <summary>
        /// Kept as serialized private fields so Unity can persist them, while x and y expose them
        /// read-only.
        /// </summary>
        [SerializeField] int xValue;
        [SerializeField] int yValue;

        /// <summary>
        /// The values are stored as given, with no range check.
        /// </summary>
        public TileDimension(int x, int y)
        {
            this.xValue = x;
            this.yValue = y;
        }

        public int x => xValue;

        public int y => yValue;
    }
}
