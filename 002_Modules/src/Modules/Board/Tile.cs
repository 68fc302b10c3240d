/*
 * Represents one tileLength × tileLength block of squares. InitTile creates the block's container
 * GameObject and all its squares at board coordinates, and the board calls GetPlacementRefSquare
 * to decide where a neighbouring tile starts. Squares are keyed by board square id, so lookups
 * take board coordinates, not positions inside the tile.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Core.DataTypes;
using UnityEngine;
using UObject = UnityEngine.Object;
using Core.Interface;

namespace Modules.Board
{
    internal class Tile : ITile
    {
        private const string tileName = "Tile_{0}x{1}";
        
        private readonly int tileLength;
        private Dictionary<SquareId, ISquare> squares;

        public Tile(int tileLength)
        {
            this.tileLength = tileLength;
            squares = new Dictionary<SquareId, ISquare>(tileLength * tileLength);    
        }

        public TileId Id { get; private set; }
        public Transform TileContainer { get; private set; }


        public void InitTile(TileId id, TileData data, SquareId startingSquare, SquareId boardRef,
            Func<SquareId, SquareId> rotation, Transform container)
        {
            Id = id;
            TileContainer = new GameObject(string.Format(tileName, Id.x, Id.y)).transform;
            TileContainer.transform.SetParent(container);

            for (var i = 0; i < tileLength; ++i)
            {
                for (var j = 0; j < tileLength; ++j)
                {
                    // Row i and column j of the block in data coordinates are rotated and offset
                    // exactly as Board does, so the square keys are board ids. Dictionary.Add
                    // throws if two squares map to the same id.
                    SquareId id_matrix = new SquareId(startingSquare.x + j, startingSquare.y + i);
                    id_matrix = rotation(id_matrix) + boardRef;
                   
                    Square newSquare = new Square(id_matrix, TileContainer);
                    squares.Add(id_matrix, newSquare);
                }
            }
        }

        /// <summary>
        /// Takes Id * tileLength as the tile's lowest corner and returns the first square outside
        /// the tile in the given direction, so the rotated data origin starts a block aligned with
        /// this tile. Example: tileLength 3, Id (2, 1) gives corner (6, 3), and Top (6, 6), Right
        /// (9, 5), Bottom (8, 2), Left (5, 3). Under Right, data x runs toward -y from (9, 5),
        /// covering rows 5 down to 3 beside the tile.
        /// </summary>
        public SquareId GetPlacementRefSquare(EDirection exploreDirection)
        {
            SquareId center = new SquareId(Id.x * tileLength, Id.y * tileLength);
            switch (exploreDirection)
            {
                case (EDirection.Top):
                    return new SquareId(center.x, center.y + tileLength);
                case (EDirection.Right):
                    return new SquareId(center.x + tileLength, center.y + tileLength - 1);
                case (EDirection.Bottom):
                    return new SquareId(center.x + tileLength - 1, center.y - 1);
                case (EDirection.Left):
                    return new SquareId(center.x - 1, center.y);
                default:
                    return new SquareId(center.x - 1, center.y);
            }
        }

        public ReadOnlyCollection<ISquare> GetSquares()
        {
            // Returns a copied list, so later changes to the tile do not alter it.
            return new ReadOnlyCollection<ISquare>(this.squares.Select(kvp => kvp.Value).ToList());
        }

        public bool ContainSquare(SquareId id)
        {
            return this.squares.ContainsKey(id);
        }

        public ISquare GetSquare(SquareId squareId)
        {
            // Throws KeyNotFoundException for a square outside this tile.
            return this.squares[squareId];
        }

        //—-- Entity Getter ----

        public ReadOnlyCollection<IEntity> GetEntityOnTile()
        {
            // An entity standing on several squares of this tile appears once per square.
            List<IEntity> result = new List<IEntity>();
            foreach (var square in this.squares)
                result.AddRange(square.Value.GetEntityOnSquare());

            return new ReadOnlyCollection<IEntity>(result);
        }

        public ReadOnlyCollection<IEntity> GetEntityOnTile(List<TargetValidation> validation, TeamId teamRef = null)
        {
            List<IEntity> result = new List<IEntity>();
            foreach (var square in this.squares)
                result.AddRange(square.Value.GetEntityOnSquare(validation, teamRef));

            return new ReadOnlyCollection<IEntity>(result);
        }
    }
}
